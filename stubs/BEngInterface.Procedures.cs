// Engine stand-in, Procedures family: the in-memory engine answering src/'s procedures calls.
using System;
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public bool BEAM_ClusteringRemove(ClientRequest request, string name)
        {
            throw new NotSupportedException("BEAM_ClusteringRemove: not written yet");
        }

        public void BEAM_ClusteringRename(ClientRequest request, string oldName, string newName)
        {
            throw new NotSupportedException("BEAM_ClusteringRename: not written yet");
        }

        public void BEAM_ClusteringSave(ClientRequest request, BeamClusteringModel beamScenario, string scenarioName)
        {
            throw new NotSupportedException("BEAM_ClusteringSave: not written yet");
        }

        public List<BeamClusteringModel> BEAM_ClusteringsLoad(ClientRequest request)
        {
            throw new NotSupportedException("BEAM_ClusteringsLoad: not written yet");
        }

        public string BEAM_ClusteringsLoadResults(ClientRequest request, string name)
        {
            throw new NotSupportedException("BEAM_ClusteringsLoadResults: not written yet");
        }

        public bool BEAM_PredictiveScenarioRemove(ClientRequest request, string name)
        {
            throw new NotSupportedException("BEAM_PredictiveScenarioRemove: not written yet");
        }

        public void BEAM_PredictiveScenarioRename(ClientRequest request, string oldName, string newName)
        {
            throw new NotSupportedException("BEAM_PredictiveScenarioRename: not written yet");
        }

        public void BEAM_PredictiveScenarioSave(ClientRequest request, BeamScenarioModel beamScenario, string scenarioName)
        {
            throw new NotSupportedException("BEAM_PredictiveScenarioSave: not written yet");
        }

        public List<BeamScenarioModel> BEAM_PredictiveScenariosLoad(ClientRequest request)
        {
            throw new NotSupportedException("BEAM_PredictiveScenariosLoad: not written yet");
        }

        public string BEAM_PredictiveScenariosLoadResults(ClientRequest request, string name)
        {
            throw new NotSupportedException("BEAM_PredictiveScenariosLoadResults: not written yet");
        }

        public Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CRW_Find(ClientRequest request, string text)
        {
            throw new NotSupportedException("CRW_Find: not written yet");
        }

        public List<string> CRW_GetDbList(ClientRequest request)
        {
            throw new NotSupportedException("CRW_GetDbList: not written yet");
        }

        public ActionResponse FLW_AlignCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, short version, RamBoosterLevel ramBoosterLevel, bool useFilters)
        {
            throw new NotSupportedException("FLW_AlignCube: not written yet");
        }

        public ActionResponse FLW_AllCubesExtract(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string outputFileName, bool floatingPoint, bool allVersions)
        {
            throw new NotSupportedException("FLW_AllCubesExtract: not written yet");
        }

        public ActionResponse FLW_AllCubesReload(ClientRequest request, string procedureDescription, string userName, string outputFileName, bool clearBeforeLoad, bool deleteASCIIFiles)
        {
            throw new NotSupportedException("FLW_AllCubesReload: not written yet");
        }

        public ActionResponse FLW_AllTreesExtract(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string outputFileName, bool allVersions)
        {
            throw new NotSupportedException("FLW_AllTreesExtract: not written yet");
        }

        public ActionResponse FLW_AllTreesReload(ClientRequest request, string procedureDescription, string userName, string outputFileName, bool clearBeforeLoad, bool deleteASCIIFiles)
        {
            throw new NotSupportedException("FLW_AllTreesReload: not written yet");
        }

        public ActionResponse FLW_BeamClusteringRun(ClientRequestWithFilters request, bool useBeamFilters, BeamClusteringModel beamClustering, string procedureName, string userName)
        {
            throw new NotSupportedException("FLW_BeamClusteringRun: not written yet");
        }

        public ActionResponse FLW_BeamClusteringRunByClusteringName(ClientRequestWithFilters request, bool useBeamFilters, string beamClusteringName, string procedureName, string userName)
        {
            throw new NotSupportedException("FLW_BeamClusteringRunByClusteringName: not written yet");
        }

        public ActionResponse FLW_BeamPredictiveRun(ClientRequestWithFilters request, bool useBeamFilters, BeamScenarioModel scenario, bool isForcastOnly, string procedureName, string userName)
        {
            throw new NotSupportedException("FLW_BeamPredictiveRun: not written yet");
        }

        public ActionResponse FLW_BeamPredictiveRunByScenarioName(ClientRequestWithFilters request, bool useBeamFilters, string beamScenarioName, bool isForcastOnly, string procedureName, string userName)
        {
            throw new NotSupportedException("FLW_BeamPredictiveRunByScenarioName: not written yet");
        }

        public ActionResponse FLW_ClearCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, bool useFilters)
        {
            throw new NotSupportedException("FLW_ClearCube: not written yet");
        }

        public ActionResponse FLW_ClearCubes(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, List<string> cubes, bool useFilters)
        {
            throw new NotSupportedException("FLW_ClearCubes: not written yet");
        }

        public ActionResponse FLW_ClearEntity(ClientRequest request, string procedureDescription, string userName, int entityIdx)
        {
            throw new NotSupportedException("FLW_ClearEntity: not written yet");
        }

        public ActionResponse FLW_ClusterSlaveUploadToMaster(ClientRequest request, string procedureName, string serverSideProcedureUserName)
        {
            throw new NotSupportedException("FLW_ClusterSlaveUploadToMaster: not written yet");
        }

        public void FLW_CrawlerScan(ClientRequest request, string procedureName, string userName, object arg4/*only null passed; type unknown*/, bool waitForJoin)
        {
            throw new NotSupportedException("FLW_CrawlerScan: not written yet");
        }

        public DbVerifyActionResponse FLW_DTBVerify(ClientRequest request, string procedureDescription, string userName, bool optimize)
        {
            throw new NotSupportedException("FLW_DTBVerify: not written yet");
        }

        public ActionResponse FLW_DataFlow(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, CoreLayout coreLayout, bool loopOverAllMembers, bool tryForceHBMPMode, bool backCompatible)
        {
            throw new NotSupportedException("FLW_DataFlow: not written yet");
        }

        public ActionResponse FLW_DataMartCreate(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string dataMartName, int entityIdx, List<string> users, string dataMartPath, short yearFrom, short yearTo, bool replaceDB, bool useDataMartFolders)
        {
            throw new NotSupportedException("FLW_DataMartCreate: not written yet");
        }

        public ActionResponse FLW_DataRead(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, int protocolIdx, DataReadProtocolType protocolType, string fileName, bool onErrorStop, bool logFileDo, bool useFilters)
        {
            throw new NotSupportedException("FLW_DataRead: not written yet");
        }

        public ActionResponse FLW_DbBackup(ClientRequest request, string procedureDescription, string userName, string folderName, short backupExpirationDays)
        {
            throw new NotSupportedException("FLW_DbBackup: not written yet");
        }

        public void FLW_DbExclusive(ClientRequest request, string procedureName, string userName, bool lockDb)
        {
            throw new NotSupportedException("FLW_DbExclusive: not written yet");
        }

        public ActionResponse FLW_DbRestore(ClientRequest request, string procedureDescription, string userName, string folderName)
        {
            throw new NotSupportedException("FLW_DbRestore: not written yet");
        }

        public ActionResponse FLW_ExtractCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, int cubeVersion, string outputFileName, bool floatingPoint, bool tabDelimited, object arg9/*only null passed; type unknown*/)
        {
            throw new NotSupportedException("FLW_ExtractCube: not written yet");
        }

        public ActionResponse FLW_ExtractEntity(ClientRequestWithFilters request, string procedureDescription, string userName, int entityIdx, string outputFileName, bool tabDelimited)
        {
            throw new NotSupportedException("FLW_ExtractEntity: not written yet");
        }

        public ActionResponse FLW_ExtractTree(ClientRequestWithFilters request, string procedureDescription, string userName, int entityIdx, string outputFileName, bool tabDelimited)
        {
            throw new NotSupportedException("FLW_ExtractTree: not written yet");
        }

        public ActionResponse FLW_FastTrackEXEC(ClientRequest request, string procedureDescription, string userName, FastTrackConfiguration configuration, string fileName)
        {
            throw new NotSupportedException("FLW_FastTrackEXEC: not written yet");
        }

        public ActionResponse FLW_Federator(ClientRequest request, string procedureDescription, string userName, string connection, string cubeName, bool entitiesDefsMerge, bool entitiesMembersMerge, bool cubesDefsMerge, List<string> forcedBaseEntities, List<string> forcedMeasures, int membersCutoff, Dictionary<string, List<string>> includedEntities, bool isBW, bool useMembersCount, bool joinHierarchies, short codeDescWidth, short codeDescIncrement, bool rollUpHierarchies, bool checkHierarchiesConsistency, short membersToSample)
        {
            throw new NotSupportedException("FLW_Federator: not written yet");
        }

        public object FLW_GetCubeValue(ClientRequestWithFilters request, string procedureName, string userName, string cubeName)
        {
            throw new NotSupportedException("FLW_GetCubeValue: not written yet");
        }

        public List<int> FLW_GetEntitiesByTree(ClientRequest request, string procedureName, string userName, int eIdx)
        {
            throw new NotSupportedException("FLW_GetEntitiesByTree: not written yet");
        }

        public ActionResponse FLW_NexelWriteBack(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string configurationName, bool useConfigurationPages, bool useConfigurationSelections)
        {
            throw new NotSupportedException("FLW_NexelWriteBack: not written yet");
        }

        public ActionResponse FLW_Normalize(ClientRequest request, string procedureDescription, string userName, int entityIdx)
        {
            throw new NotSupportedException("FLW_Normalize: not written yet");
        }

        public ActionResponse FLW_SavePendingChanges(ClientRequest request, string procedureDescription, string userName, bool allDatabases)
        {
            throw new NotSupportedException("FLW_SavePendingChanges: not written yet");
        }

        public ActionResponse FLW_SelectBasedOnCube(ClientRequestWithFilters clientRequestWithFilters, bool runAsAdministrator, string procedureDescription, string userName, int entityIdx, string cubeName, bool keepMode)
        {
            throw new NotSupportedException("FLW_SelectBasedOnCube: not written yet");
        }

        public ActionResponse FLW_Selection(ClientRequestWithFilters clientRequestWithFilters, bool runAsAdministrator, string procedureDescription, string userName)
        {
            throw new NotSupportedException("FLW_Selection: not written yet");
        }

        public FastTrackConfiguration FTK_FastTrackLoad(ClientRequest request, string name)
        {
            throw new NotSupportedException("FTK_FastTrackLoad: not written yet");
        }

        public List<string> FTK_FastTrackLoadProtocols(ClientRequest request)
        {
            throw new NotSupportedException("FTK_FastTrackLoadProtocols: not written yet");
        }

        public bool FTK_FastTrackRemove(ClientRequest request, string name)
        {
            throw new NotSupportedException("FTK_FastTrackRemove: not written yet");
        }

        public void FTK_FastTrackSave(ClientRequest request, FastTrackConfiguration configuration, string name)
        {
            throw new NotSupportedException("FTK_FastTrackSave: not written yet");
        }

        public void NXL_ConfigurationRemove(ClientRequest request, string configurationName)
        {
            throw new NotSupportedException("NXL_ConfigurationRemove: not written yet");
        }

        public void NXL_ConfigurationSave(ClientRequest request, NexelConfiguration configuration, string name)
        {
            throw new NotSupportedException("NXL_ConfigurationSave: not written yet");
        }

        public List<NexelConfiguration> NXL_ConfigurationsLoad(ClientRequest request)
        {
            throw new NotSupportedException("NXL_ConfigurationsLoad: not written yet");
        }

        public void PRO_DeleteCapsuleProcedure(ClientRequest request, string path, string procedurePath)
        {
            throw new NotSupportedException("PRO_DeleteCapsuleProcedure: not written yet");
        }

        public void PRO_DeleteCheckPoint(ClientRequest request, string id)
        {
            throw new NotSupportedException("PRO_DeleteCheckPoint: not written yet");
        }

        public void PRO_DeleteDatabaseProcedure(ClientRequest request, string procedurePath, string dbName)
        {
            throw new NotSupportedException("PRO_DeleteDatabaseProcedure: not written yet");
        }

        public void PRO_DeleteFrozenProcedure(ClientRequest request, Guid id)
        {
            throw new NotSupportedException("PRO_DeleteFrozenProcedure: not written yet");
        }

        public void PRO_DeleteMessage(ClientRequest request, Guid id)
        {
            throw new NotSupportedException("PRO_DeleteMessage: not written yet");
        }

        public List<DataReaderFile> PRO_GetBatchFiles(ClientRequest request)
        {
            throw new NotSupportedException("PRO_GetBatchFiles: not written yet");
        }

        public string PRO_GetCheckPoint(ClientRequest request, string id)
        {
            throw new NotSupportedException("PRO_GetCheckPoint: not written yet");
        }

        public List<string> PRO_GetDatabaseProcedures(ClientRequest request, string dbName)
        {
            throw new NotSupportedException("PRO_GetDatabaseProcedures: not written yet");
        }

        public string PRO_GetFrozenProcedure(ClientRequest request, Guid id)
        {
            throw new NotSupportedException("PRO_GetFrozenProcedure: not written yet");
        }

        public List<MailboxMessage> PRO_GetMessages(ClientRequest request)
        {
            throw new NotSupportedException("PRO_GetMessages: not written yet");
        }

        public string PRO_LoadCapsuleProcedure(ClientRequest request, string path, string procedurePath)
        {
            throw new NotSupportedException("PRO_LoadCapsuleProcedure: not written yet");
        }

        public string PRO_LoadDatabaseProcedure(ClientRequest request, string procedurePath, string dbName)
        {
            throw new NotSupportedException("PRO_LoadDatabaseProcedure: not written yet");
        }

        public void PRO_ReportFailedProcedure(ClientRequest request, string name, string lastedit, string lastaction, string comment, Guid contextID)
        {
            throw new NotSupportedException("PRO_ReportFailedProcedure: not written yet");
        }

        public void PRO_RunFrozenProcedure(ClientRequest request, string context)
        {
            throw new NotSupportedException("PRO_RunFrozenProcedure: not written yet");
        }

        public void PRO_SaveCapsuleProcedure(ClientRequest request, string capsulePath, string procedurePath, string procedure)
        {
            throw new NotSupportedException("PRO_SaveCapsuleProcedure: not written yet");
        }

        public void PRO_SaveDatabaseProcedure(ClientRequest request, string procedurePath, string dbName, string procedure)
        {
            throw new NotSupportedException("PRO_SaveDatabaseProcedure: not written yet");
        }

        public void PRO_UpdateCheckPoint(ClientRequest request, string context)
        {
            throw new NotSupportedException("PRO_UpdateCheckPoint: not written yet");
        }

        public List<BoardTaskInfo> TSK_GetAllTasks(ClientRequest request)
        {
            throw new NotSupportedException("TSK_GetAllTasks: not written yet");
        }

        public void TSK_TaskStop(ClientRequest request, Guid taskGuid)
        {
            throw new NotSupportedException("TSK_TaskStop: not written yet");
        }
    }

    public partial class BEngStreamInterface
    {
        public BLOBFileInfo BEAM_PredictiveGetFile(BeamFileRequest request)
        {
            throw new NotSupportedException("BEAM_PredictiveGetFile: not written yet");
        }

        public BLOBFileInfo NXL_GetExcelCheckFile(ExcelFileRequest request)
        {
            throw new NotSupportedException("NXL_GetExcelCheckFile: not written yet");
        }
    }

}
