// Stand-in for the BoardCommunicationLayer namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public static class RemoteChannelUtils<TChannel>
    {
        public static ChannelFactory<TChannel> GetWcfChannelFactory(HostDescription host, int timeout)
        {
            throw new NotSupportedException("GetWcfChannelFactory: not written yet");
        }
    }

    public interface IBoardServerService
    {
        LayoutResponse CommitDataEntryChanges(Guid controlID, CoreLayout coreLayout, ClientFilters filters, string screenName, string capsulePath, bool autoAlignCubeVersions, GenericSerializableHashtable<short, TypedPair<string, bool>> basedOnBlocks, Guid ScreenID);
        void ScreenClosed(Guid ScreenID, string dbName);
        LayoutResponse ExecuteLayout(CoreLayout coreLayout, ClientFilters filters, string cpsPath, Guid ScreenID, string screenName);
        SelectResponse GetFiltersBasedOn(string dbName, ClientFilters filters, int entityIdx, string cubeName, bool keepMode);
        List<Element> GetElementsBasedOn(string dbName, ClientFilters filters, int entityIdx, string cubeName, bool keepMode);
        Element GetElementByIdx(string dbName, int entityIdx, int elementIdx);
        void LockDbManager(string database, DbManagerLockType dbManagerLockType);
        void UnlockDbManager(string database, DbManagerLockType dbManagerLockType);
        void LockDatabaseProcedure(string database, string name);
        void UnlockDatabaseProcedure(string database, string name);
        void CheckIfThereIsANewDataDictionary(string dbName);
        ActionResponse ClearEntity(string dbName, string procedureName, string userName, int entityIdx);
        ActionResponse ClearCube(string dbName, string cubeName, bool useFilters, ClientFilters filters);
        ServerResponse CubeDefine(string dbName, Cube cube, CubeVersionsCreationMode cubeVersionsCreationMode, List<DB_Group> groupList, bool beamCalling, bool beamAutocomplete);
        ServerResponse CubeDefineVariances(string dbName, Cube cube);
        string[] DataReader_GetConnectionsList(string dbName);
        DataReadSqlTablesResponse DataReader_GetSqlTablesList(string dbName, string conName, string filter);
        Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CrawlerFind(string dbName, string text);
        void CrawlerScan(string dbName);
        long GetScreenSize(string capsule, string screen);
        List<string> CrawlerGetDbList();
        List<string> GetSQLFederatorProtocols();
        List<BeamScenarioModel> GetBeamScenarios(string dbname);
        void SaveBeamScenario(BeamScenarioModel beamScenario, string dbName, string scenarioName);
        bool RemoveBeamScenario(string dbname, string name);
        void RenameBeamScenario(string dbname, string oldName, string newName);
        string LoadBeamScenarioResults(string dbname, string name);
        string GetBeamXls(string dbName, string scenarioName);
        string GetPaCExcel(string dbName);
        BLOBFileInfo GetBeamImage(string dbName, string scenarioName);
        List<BeamClusteringModel> GetBeamClusterings(string dbname);
        void SaveBeamClustering(BeamClusteringModel beamScenario, string dbName, string scenarioName);
        bool RemoveBeamClustering(string dbname, string name);
        void RenameBeamClustering(string dbname, string oldName, string newName);
        string LoadBeamClusteringResults(string dbname, string name);
        GenericSerializableHashtable<int, RowFormat> EntityRowsFormatLoad(string dbName, int entityIdx, string styleName);
        void EntityRowsFormatSave(string dbName, int entityIdx, string styleName, GenericSerializableHashtable<int, RowFormat> rowsFormat, bool isDefault);
        void EntityRowsFormatDelete(string dbName, int entityIdx, string styleName);
        GenericSerializableHashtable<int, int> RelationsMoreAggregateGetIdxs(string dbName, int entityIdx, int elementIdx);
        GlobalizationDictionaryFileInfo GetGlobalizationDictionary(string language, DateTime lastUpdateDateTime);
        List<TypedPair<string, bool>> GetLogConfigurationList();
        bool SetLogConfigurationList(List<TypedPair<string, bool>> logs);
        ActionResponse ClearCubes(string dbName, bool useFilters, ClientFilters filters, List<string> cubes);
        ActionResponse ClearVariance(string dbName, string cubeName, VarianceModeEnum variance);
        LayoutResponse NexelWriteInplace(ClientFilters filters, Guid ScreenID, Guid controlId, CoreLayout cLayout);
        void SaveNexelConfiguration(string dbName, NexelConfiguration configuration);
        List<NexelConfiguration> GetNexelConfigurations(string dbName);
        void RemoveNexelConfiguration(string dbName, string configurationName);
    }
}
