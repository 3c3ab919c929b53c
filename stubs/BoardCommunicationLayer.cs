// Stand-in for the BoardCommunicationLayer namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public static class RemoteChannelUtils<TChannel>
    {
        /// <summary>
        /// A factory for the contract's endpoint on the host: net.tcp://{Host}:{BasePort}/{contract
        /// name}, timeout in seconds.
        /// </summary>
        public static ChannelFactory<TChannel> GetWcfChannelFactory(HostDescription host, int timeout)
        {
            return new ChannelFactory<TChannel>(Binding(timeout), new EndpointAddress(Address(host)));
        }

        /// <summary>
        /// Hosts a service of the contract where GetWcfChannelFactory looks for it: the tests and the
        /// example serve the stand-in services this way.
        /// </summary>
        public static ServiceHost Open(TChannel service, HostDescription host)
        {
            ServiceHost serviceHost = new ServiceHost(service);
            serviceHost.AddServiceEndpoint(typeof(TChannel), Binding(300), Address(host));
            serviceHost.Open();
            return serviceHost;
        }

        private static Uri Address(HostDescription host)
        {
            return new Uri(string.Format("net.tcp://{0}:{1}/{2}", host.Host, host.BasePort, typeof(TChannel).Name));
        }

        /// <summary>
        /// No transport security, and quotas large enough for whole databases as byte[].
        /// </summary>
        private static NetTcpBinding Binding(int timeout)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.SendTimeout = TimeSpan.FromSeconds(timeout);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(timeout);
            return binding;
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
