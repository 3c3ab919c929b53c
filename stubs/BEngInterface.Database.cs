// Engine stand-in, Database family: the in-memory engine answering src/'s database calls.
using System;
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using SearchOption = BoardSharedStructures.SearchOption;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public ServerResponse ATO_ElementDescritionSave(ClientRequest request, int entityIdx, int elementIdx, string description)
        {
            throw new NotSupportedException("ATO_ElementDescritionSave: not written yet");
        }

        public NewElementIdxServerResponse ATO_ElementSave(ClientRequest request, ATONewElement elements)
        {
            throw new NotSupportedException("ATO_ElementSave: not written yet");
        }

        public GenericSerializableHashtable<int, int> ATO_RelationsMoreAggregateGetIdxs(ClientRequest request, int entityIdx, int elementIdx)
        {
            throw new NotSupportedException("ATO_RelationsMoreAggregateGetIdxs: not written yet");
        }

        public List<string> DBM_GetQueryMessages(ClientRequest request)
        {
            throw new NotSupportedException("DBM_GetQueryMessages: not written yet");
        }

        public void DBM_LockDBManager(ClientRequest request, string database, DbManagerLockType dbManagerLockType)
        {
            throw new NotSupportedException("DBM_LockDBManager: not written yet");
        }

        public void DBM_LockDBProcedure(ClientRequest request, string database, string name)
        {
            throw new NotSupportedException("DBM_LockDBProcedure: not written yet");
        }

        public void DBM_UnlockDBManager(ClientRequest request, string database, DbManagerLockType dbManagerLockType)
        {
            throw new NotSupportedException("DBM_UnlockDBManager: not written yet");
        }

        public void DBM_UnlockDBProcedure(ClientRequest request, string database, string name)
        {
            throw new NotSupportedException("DBM_UnlockDBProcedure: not written yet");
        }

        public bool DTB_CodeExists(ClientRequest request, int entityIdx, int elementIdx, string elementCode)
        {
            throw new NotSupportedException("DTB_CodeExists: not written yet");
        }

        public bool DTB_CubeAlign(ClientRequest request, Cube cube)
        {
            throw new NotSupportedException("DTB_CubeAlign: not written yet");
        }

        public ServerResponse DTB_CubeCopy(ClientRequest request, Cube cubeFrom, Cube cubeTo, List<DB_Group> groupList, bool beamCalling, bool beamAutoComplete)
        {
            throw new NotSupportedException("DTB_CubeCopy: not written yet");
        }

        public ServerResponse DTB_CubeDefine(ClientRequest request, Cube cube, CubeVersionsCreationMode cubeVersionsCreationMode, List<DB_Group> groupList, bool beamCalling, bool beamAutoComplete)
        {
            throw new NotSupportedException("DTB_CubeDefine: not written yet");
        }

        public ServerResponse DTB_CubeDefineVariances(ClientRequest request, Cube cube)
        {
            throw new NotSupportedException("DTB_CubeDefineVariances: not written yet");
        }

        public ServerResponse DTB_CubeDelete(ClientRequest request, string cubeName, List<DB_Group> groupList)
        {
            throw new NotSupportedException("DTB_CubeDelete: not written yet");
        }

        public ServerResponse DTB_CubeGroupsDefine(ClientRequest request, List<DB_Group> groupList)
        {
            throw new NotSupportedException("DTB_CubeGroupsDefine: not written yet");
        }

        public GenericSerializableHashtable<int, double> DTB_CubeVerify(ClientRequest request, Cube cube)
        {
            throw new NotSupportedException("DTB_CubeVerify: not written yet");
        }

        public ServerResponse DTB_CubesClearAll(ClientRequest request, PageSize pageSize)
        {
            throw new NotSupportedException("DTB_CubesClearAll: not written yet");
        }

        public ServerResponse DTB_CubesMigrate(ClientRequest request, bool extractCubes)
        {
            throw new NotSupportedException("DTB_CubesMigrate: not written yet");
        }

        public GenericSerializableHashtable<int, TypedPair<CubeSize, CubesLoadedPeriodsType>> DTB_CubesSizeAndPeriods(ClientRequest request)
        {
            throw new NotSupportedException("DTB_CubesSizeAndPeriods: not written yet");
        }

        public ServerResponse DTB_EntitiesClearAll(ClientRequest request, PageSize pageSize)
        {
            throw new NotSupportedException("DTB_EntitiesClearAll: not written yet");
        }

        public ServerResponse DTB_EntitiesDefinitionSet(ClientRequest request, List<DB_Group> groupList, GenericSerializableHashtable<CoreEntity, DBActionEnum> entitiesChanged, int entitiesCutOff, bool entitiesBooster)
        {
            throw new NotSupportedException("DTB_EntitiesDefinitionSet: not written yet");
        }

        public ServerResponse DTB_EntityElementsSet(ClientRequest request, int entityIdx, List<TypedPair<Element, DBActionEnum>> elementsChanges)
        {
            throw new NotSupportedException("DTB_EntityElementsSet: not written yet");
        }

        public ServerResponse DTB_EntityRowsFormatDelete(ClientRequest request, int entityIdx, string styleName)
        {
            throw new NotSupportedException("DTB_EntityRowsFormatDelete: not written yet");
        }

        public GenericSerializableHashtable<int, RowFormat> DTB_EntityRowsFormatLoad(ClientRequest request, int entityIdx, string styleName)
        {
            throw new NotSupportedException("DTB_EntityRowsFormatLoad: not written yet");
        }

        public ServerResponse DTB_EntityRowsFormatSave(ClientRequest request, int entityIdx, string styleName, GenericSerializableHashtable<int, RowFormat> rowsFormat, bool isDefault)
        {
            throw new NotSupportedException("DTB_EntityRowsFormatSave: not written yet");
        }

        public ServerResponse DTB_ExpressionSave(ClientRequest request, CoreLayout coreLayout, Guid blockID)
        {
            throw new NotSupportedException("DTB_ExpressionSave: not written yet");
        }

        public string DTB_LoadDatabaseFederator(ClientRequest request)
        {
            throw new NotSupportedException("DTB_LoadDatabaseFederator: not written yet");
        }

        public GenericSerializableHashtable<string, string> DTB_Log(ClientRequest request, bool onlyFederator)
        {
            throw new NotSupportedException("DTB_Log: not written yet");
        }

        public List<TypedPair<string, bool>> DTB_LogModeGet(ClientRequest request)
        {
            throw new NotSupportedException("DTB_LogModeGet: not written yet");
        }

        public bool DTB_LogModeSet(ClientRequest request, List<TypedPair<string, bool>> logs)
        {
            throw new NotSupportedException("DTB_LogModeSet: not written yet");
        }

        public ServerResponse DTB_MaxItemNrMaximize(ClientRequest request, float multiplier)
        {
            throw new NotSupportedException("DTB_MaxItemNrMaximize: not written yet");
        }

        public bool DTB_NormalizeExec(ClientRequest request, List<NormalizationPath> normalizationPaths)
        {
            throw new NotSupportedException("DTB_NormalizeExec: not written yet");
        }

        public List<NormalizationPath> DTB_NormalizeLoad(ClientRequest request)
        {
            throw new NotSupportedException("DTB_NormalizeLoad: not written yet");
        }

        public bool DTB_NormalizeSave(ClientRequest request, List<NormalizationPath> normalizationPaths)
        {
            throw new NotSupportedException("DTB_NormalizeSave: not written yet");
        }

        public DB_Name DTB_OpenByName(ClientRequest request)
        {
            throw new NotSupportedException("DTB_OpenByName: not written yet");
        }

        public ServerResponse DTB_RelationDefine(ClientRequest request, int lessEntityIdx, List<int> moreEntitiesIdx)
        {
            throw new NotSupportedException("DTB_RelationDefine: not written yet");
        }

        public GenericSerializableHashtable<Element, Element> DTB_RelationElementsGetAll(ClientRequest request, int lessEntityIdx, int moreEntityIdx, int row, int rowsNeeded, bool residualOnly)
        {
            throw new NotSupportedException("DTB_RelationElementsGetAll: not written yet");
        }

        public int[] DTB_RelationElementsGetIdx(ClientRequest request, int lessEntityIdx, int moreEntityIdx)
        {
            throw new NotSupportedException("DTB_RelationElementsGetIdx: not written yet");
        }

        public bool DTB_RelationElementsSetIdx(ClientRequest request, int lessEntityIdx, int moreEntityIdx, GenericSerializableHashtable<int, int> relatedElements)
        {
            throw new NotSupportedException("DTB_RelationElementsSetIdx: not written yet");
        }

        public List<TypedPair<int, int>> DTB_RelationsBottomUpScan(ClientRequest request)
        {
            throw new NotSupportedException("DTB_RelationsBottomUpScan: not written yet");
        }

        public List<TypedPair<int, int>> DTB_RelationsTopDownScan(ClientRequest request)
        {
            throw new NotSupportedException("DTB_RelationsTopDownScan: not written yet");
        }

        public ServerResponse DTB_Replicate(ClientRequest request, int entityIdx)
        {
            throw new NotSupportedException("DTB_Replicate: not written yet");
        }

        public RulesXmlList DTB_RulesLoad(ClientRequest request)
        {
            throw new NotSupportedException("DTB_RulesLoad: not written yet");
        }

        public ServerResponse DTB_RulesSave(ClientRequest request, RulesXmlList rulesList)
        {
            throw new NotSupportedException("DTB_RulesSave: not written yet");
        }

        public void DTB_SaveDatabaseFederator(ClientRequest request, string federator)
        {
            throw new NotSupportedException("DTB_SaveDatabaseFederator: not written yet");
        }

        public List<Sparsity> DTB_SparsityLoad(ClientRequest request)
        {
            throw new NotSupportedException("DTB_SparsityLoad: not written yet");
        }

        public void DTB_SparsitySave(ClientRequest request, List<SparsityOperation> operations)
        {
            throw new NotSupportedException("DTB_SparsitySave: not written yet");
        }

        public DBManager_TimeProperties DTB_TimeGet(ClientRequest request)
        {
            throw new NotSupportedException("DTB_TimeGet: not written yet");
        }

        public ServerResponse DTB_TimeSet(ClientRequest request, DBManager_TimeProperties timeRange, bool arg3)
        {
            throw new NotSupportedException("DTB_TimeSet: not written yet");
        }

        public bool DTB_Unload(ClientRequest request, bool currentDbOnly)
        {
            throw new NotSupportedException("DTB_Unload: not written yet");
        }

        public ActionResponse FLW_RelationsBottomUpAdjust(ClientRequest request, bool implicitRelsRequired, string procedureName, string serverSideProcedureName, int entityIdx)
        {
            throw new NotSupportedException("FLW_RelationsBottomUpAdjust: not written yet");
        }

        public ActionResponse FLW_RelationsTopDownAdjust(ClientRequest request, bool implicitRelsRequired, string procedureName, string serverSideProcedureName, int entityIdx)
        {
            throw new NotSupportedException("FLW_RelationsTopDownAdjust: not written yet");
        }

        public ActionResponse FLW_VariationsReset(ClientRequest request, string cubeName, VarianceModeEnum variance)
        {
            throw new NotSupportedException("FLW_VariationsReset: not written yet");
        }

        public List<string> NET_DbRestoreGetList(ClientRequest request, object arg2/*only null passed; type unknown*/)
        {
            throw new NotSupportedException("NET_DbRestoreGetList: not written yet");
        }

        public Element NET_ElementByIdx(ClientRequest request, int entityIdx, int elementIdx)
        {
            throw new NotSupportedException("NET_ElementByIdx: not written yet");
        }

        public ElementListServerResponse NET_EntityElements(ClientRequestWithFilters request, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, string searchPattern, bool isRegex, bool returnInactiveElements)
        {
            throw new NotSupportedException("NET_EntityElements: not written yet");
        }
    }

}
