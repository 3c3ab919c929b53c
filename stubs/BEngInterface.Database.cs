// Engine stand-in, Database family: the in-memory engine answering src/'s database calls.
using System;
using System.Collections.Generic;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using SearchOption = BoardSharedStructures.SearchOption;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        private static bool Matches(string text, SearchOption searchOption, string pattern, bool isRegex)
        {
            text = text ?? string.Empty;
            if (isRegex)
            {
                return System.Text.RegularExpressions.Regex.IsMatch(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            switch (searchOption)
            {
                case SearchOption.StartsWith:
                    return text.StartsWith(pattern, StringComparison.OrdinalIgnoreCase);
                case SearchOption.Exact:
                    return string.Equals(text, pattern, StringComparison.OrdinalIgnoreCase);
                default:
                    return text.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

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
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube existing = db.FindCube(cube.Name);
                if (existing != null)
                {
                    db.DD.Cubes.Remove(existing.Name);
                }
                db.DD.Cubes[cube.Name] = new Cube { Name = cube.Name, EntityIdxs = new List<int>(cube.EntityIdxs) };
                // Empty collections (and a redefinition that changes the cube's entities) drop the cells.
                if (existing == null || cubeVersionsCreationMode == CubeVersionsCreationMode.EmptyCollection
                    || cubeVersionsCreationMode == CubeVersionsCreationMode.RemoveAllAndCreateOne
                    || !existing.EntityIdxs.SequenceEqual(cube.EntityIdxs))
                {
                    db.Cells.Remove(cube.Name);
                }
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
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
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                foreach (KeyValuePair<CoreEntity, DBActionEnum> change in entitiesChanged)
                {
                    CoreEntity entity = change.Key;
                    if (change.Value == DBActionEnum.Delete)
                    {
                        db.DD.Entities.Remove(entity.Idx);
                        db.Elements.Remove(entity.Idx);
                        continue;
                    }
                    // An added entity keeps a free Idx it asks for, or gets the next one.
                    if (change.Value == DBActionEnum.Add && (entity.Idx <= 0 || db.DD.Entities.ContainsKey(entity.Idx)))
                    {
                        entity.Idx = db.DD.Entities.Count == 0 ? 1 : db.DD.Entities.Keys.Max() + 1;
                    }
                    db.DD.Entities[entity.Idx] = new Entity { Idx = entity.Idx, Name = entity.Name, Caching = entity.Caching, MaxItemNr = entity.MaxItemNr };
                }
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_EntityElementsSet(ClientRequest request, int entityIdx, List<TypedPair<Element, DBActionEnum>> elementsChanges)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<Element> elements = db.ElementsOf(entityIdx);
                foreach (TypedPair<Element, DBActionEnum> change in elementsChanges)
                {
                    Element element = change.First;
                    elements.RemoveAll(e => e.Idx == element.Idx && change.Second != DBActionEnum.Add);
                    if (change.Second == DBActionEnum.Delete)
                    {
                        continue;
                    }
                    // An added element keeps a free Idx it asks for, or gets the next one.
                    if (change.Second == DBActionEnum.Add && (element.Idx <= 0 || elements.Any(e => e.Idx == element.Idx)))
                    {
                        element.Idx = elements.Count == 0 ? 1 : elements.Max(e => e.Idx) + 1;
                    }
                    elements.Add(new Element { Idx = element.Idx, Code = element.Code, Description = element.Description });
                }
                elements.Sort((a, b) => a.Idx.CompareTo(b.Idx));
                return db.ChangedResponse();
            }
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
            lock (SyncRoot)
            {
                // The dictionary travels only when the client's cached version differs.
                EngineDatabase db = Database(request);
                DB_Name response = new DB_Name { DbSecuritySettings = db.Store<DbSecuritySettings>("security") };
                if (request.CacheVersion != db.DD.CacheVersion)
                {
                    response.DD = Cloner.Clone(db.DD);
                }
                return response;
            }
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
            lock (SyncRoot)
            {
                return Database(request).ElementsOf(entityIdx).FirstOrDefault(e => e.Idx == elementIdx);
            }
        }

        public ElementListServerResponse NET_EntityElements(ClientRequestWithFilters request, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, string searchPattern, bool isRegex, bool returnInactiveElements)
        {
            lock (SyncRoot)
            {
                IEnumerable<Element> elements = Database(request).ElementsOf(entityIdx);
                if (!string.IsNullOrEmpty(searchPattern))
                {
                    elements = elements.Where(e => Matches(e.Code, searchOption, searchPattern, isRegex) || Matches(e.Description, searchOption, searchPattern, isRegex));
                }
                // RowsNeeded 0 asks for every row from StartIndex on.
                elements = elements.Skip(startIndex);
                if (rowsNeeded > 0)
                {
                    elements = elements.Take(rowsNeeded);
                }
                return new ElementListServerResponse { Elements = elements.ToList(), ArrayPosition = startIndex };
            }
        }
    }

}
