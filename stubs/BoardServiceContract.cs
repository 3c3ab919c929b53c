// Stand-in for the BoardServiceContract namespace of the product's other assemblies, which are not here,
// and for the server behind IBoardService: a WCF service that a test or the example hosts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using KeyFileController;
using Procedures;
using SearchOption = BoardSharedStructures.SearchOption;

namespace BoardServiceContract
{
    [ServiceContract]
    public interface IBoardService
    {
        [OperationContract]
        byte[] NET_Connect(byte[] clientRequest, bool isOffice, bool flag, LicenseEnum license, bool mdbEnabled, bool rdbEnabled, bool msOfficeForAll, bool mobileForAll, byte[] entityGlobalizationLanguage, float version, byte[] cultureInfo);
        [OperationContract]
        void NET_Disconnect(byte[] clientRequest);
        [OperationContract]
        byte[] NET_LayoutToSpread(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId);
        [OperationContract]
        byte[] CRW_Find(byte[] clientRequest, byte[] text);
        [OperationContract]
        void FLW_CrawlerScan(byte[] clientRequest, byte[] procedureName, byte[] userName, byte[] unknown, bool waitForJoin);
        [OperationContract]
        byte[] DTB_OpenByName(byte[] clientRequest);
        [OperationContract]
        byte[] SEC_ProfilesLoad(byte[] clientRequest);
        [OperationContract]
        byte[] SEC_AuthenticationObjectsLoad(byte[] clientRequest);
        [OperationContract]
        void SEC_SecuritySave(byte[] clientRequest, byte[] users, byte[] profiles, byte[] dbProfiles);
        [OperationContract]
        byte[] DTB_SecurityLoad(byte[] clientRequest);
        [OperationContract]
        byte[] NET_EntityElements(byte[] clientRequestWithFilters, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, byte[] searchPattern, bool isRegex, bool returnInactiveElements);
        [OperationContract]
        byte[] PRO_GetDatabaseProcedures(byte[] clientRequest, byte[] dbName);
        [OperationContract]
        byte[] PRO_LoadDatabaseProcedure(byte[] clientRequest, byte[] procedurePath, byte[] dbName);
        [OperationContract]
        void PRO_DeleteMessage(byte[] clientRequest, Guid id);
        [OperationContract]
        void PRO_DeleteFrozenProcedure(byte[] clientRequest, Guid id);
        [OperationContract]
        byte[] PRO_GetMessages(byte[] clientRequest);
        [OperationContract]
        void NET_DataEntry(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId, byte[] cells, bool autoAlignCubeVersions, bool flag, bool avoidSaving);
        [OperationContract]
        void PRO_RunFrozenProcedure(byte[] clientRequest, byte[] context);
        [OperationContract]
        void PRO_ReportFailedProcedure(byte[] clientRequest, byte[] name, byte[] lastEdit, byte[] lastAction, byte[] comment, Guid contextId);
        [OperationContract]
        void PRO_UpdateCheckPoint(byte[] clientRequest, byte[] context);
        [OperationContract]
        void PRO_DeleteCheckPoint(byte[] clientRequest, byte[] id);
    }

    public interface IAngryBoardServerService
    {
        ConnectResponse Connect(HostDescription host);
        bool Disconnect();
        void CloseConnection();
        bool IsConnected { get; }
        LayoutResponse ExecuteLayout(string dbName, CoreLayout coreLayout, ClientFilters filters);
        Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CrawlerFind(string dbName, string text);
        void CrawlerScan(string dbName);
        DataDictionary GetDataDictionary(string dbName, bool skipCache = false);
        DbSecuritySettings GetDbSecuritySettings(string dbName);
        GenericSerializableHashtable<string, BoardSecurityProfile> GetSecurityProfiles();
        GenericSerializableHashtable<string, BoardAuthenticationObject> GetUsers();
        void SaveSecurity(GenericSerializableHashtable<string, BoardAuthenticationObject> users, GenericSerializableHashtable<string, BoardSecurityProfile> profiles, GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>> dbProfiles);
        GenericSerializableHashtable<string, BoardDbProfile> GetDbProfiles(string dbName);
        ElementsResponse RetrieveElements(string dbName, int entityIdx);
        List<Element> GetElementsFromString(string dbName, int entityIdx, List<string> members);
        List<string> GetDatabaseProcedures(string dbname);
        Procedures.Procedure LoadDatabaseProcedure(string dbname, string procedurePath);
        void DeleteMessage(Guid id);
        void DeleteFrozenProcedure(Guid id);
        List<MailboxMessage> GetMessages();
        void UpdateCells(List<SpreadCellChangedClass> cells, CoreLayout cLayout, ClientFilters filters);
        void RunFrozenProcedure(string serializeProcedureContextToString);
        void ReportFailedProcedure(Guid contextID, string name, string lastedit, string lastaction, string comment);
        void UpdateCheckpointProcedure(string p);
        void DeleteCheckpointProcedure(Guid guid);
    }

    /// <summary>
    /// Stand-in for the server that AngryBoardServerService talks to: each operation deserializes its
    /// arguments, forwards them to the in-process engine and serializes the answer.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class BoardService : IBoardService
    {
        private static BEngInterface Engine
        {
            get { return BEngInterface.Current; }
        }

        private static T Read<T>(byte[] bytes)
        {
            return (T)bytes.DeserializeFromBytes();
        }

        public byte[] NET_Connect(byte[] clientRequest, bool isOffice, bool flag, LicenseEnum license, bool mdbEnabled, bool rdbEnabled, bool msOfficeForAll, bool mobileForAll, byte[] entityGlobalizationLanguage, float version, byte[] cultureInfo)
        {
            return Engine.NET_Connect(Read<ClientRequest>(clientRequest), isOffice, flag, license, mdbEnabled, rdbEnabled, msOfficeForAll, mobileForAll, Read<string>(entityGlobalizationLanguage), version, Read<CultureInfo>(cultureInfo)).SerializeToBytes();
        }

        public void NET_Disconnect(byte[] clientRequest)
        {
            Engine.NET_Disconnect(Read<ClientRequest>(clientRequest));
        }

        public byte[] NET_LayoutToSpread(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId)
        {
            return Engine.NET_LayoutToSpread(Read<ClientRequestWithFilters>(clientRequestWithFilters), Read<CoreLayout>(coreLayout), controlId).SerializeToBytes();
        }

        public byte[] CRW_Find(byte[] clientRequest, byte[] text)
        {
            return Engine.CRW_Find(Read<ClientRequest>(clientRequest), Read<string>(text)).SerializeToBytes();
        }

        public void FLW_CrawlerScan(byte[] clientRequest, byte[] procedureName, byte[] userName, byte[] unknown, bool waitForJoin)
        {
            Engine.FLW_CrawlerScan(Read<ClientRequest>(clientRequest), Read<string>(procedureName), Read<string>(userName), Read<object>(unknown), waitForJoin);
        }

        public byte[] DTB_OpenByName(byte[] clientRequest)
        {
            return Engine.DTB_OpenByName(Read<ClientRequest>(clientRequest)).SerializeToBytes();
        }

        public byte[] SEC_ProfilesLoad(byte[] clientRequest)
        {
            return Engine.SEC_ProfilesLoad(Read<ClientRequest>(clientRequest)).SerializeToBytes();
        }

        public byte[] SEC_AuthenticationObjectsLoad(byte[] clientRequest)
        {
            return Engine.SEC_AuthenticationObjectsLoad(Read<ClientRequest>(clientRequest)).SerializeToBytes();
        }

        public void SEC_SecuritySave(byte[] clientRequest, byte[] users, byte[] profiles, byte[] dbProfiles)
        {
            Engine.SEC_SecuritySave(Read<ClientRequest>(clientRequest), Read<GenericSerializableHashtable<string, BoardAuthenticationObject>>(users), Read<GenericSerializableHashtable<string, BoardSecurityProfile>>(profiles), Read<GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>>>(dbProfiles));
        }

        public byte[] DTB_SecurityLoad(byte[] clientRequest)
        {
            return Engine.DTB_SecurityLoad(Read<ClientRequest>(clientRequest)).SerializeToBytes();
        }

        /// <summary>
        /// Answers the element list alone, as the client reads it.
        /// </summary>
        public byte[] NET_EntityElements(byte[] clientRequestWithFilters, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, byte[] searchPattern, bool isRegex, bool returnInactiveElements)
        {
            return Engine.NET_EntityElements(Read<ClientRequestWithFilters>(clientRequestWithFilters), entityIdx, startIndex, rowsNeeded, searchOption, Read<string>(searchPattern), isRegex, returnInactiveElements).Elements.SerializeToBytes();
        }

        public byte[] PRO_GetDatabaseProcedures(byte[] clientRequest, byte[] dbName)
        {
            return Engine.PRO_GetDatabaseProcedures(Read<ClientRequest>(clientRequest), Read<string>(dbName)).SerializeToBytes();
        }

        public byte[] PRO_LoadDatabaseProcedure(byte[] clientRequest, byte[] procedurePath, byte[] dbName)
        {
            return Engine.PRO_LoadDatabaseProcedure(Read<ClientRequest>(clientRequest), Read<string>(procedurePath), Read<string>(dbName)).SerializeToBytes();
        }

        public void PRO_DeleteMessage(byte[] clientRequest, Guid id)
        {
            Engine.PRO_DeleteMessage(Read<ClientRequest>(clientRequest), id);
        }

        public void PRO_DeleteFrozenProcedure(byte[] clientRequest, Guid id)
        {
            Engine.PRO_DeleteFrozenProcedure(Read<ClientRequest>(clientRequest), id);
        }

        public byte[] PRO_GetMessages(byte[] clientRequest)
        {
            return Engine.PRO_GetMessages(Read<ClientRequest>(clientRequest)).SerializeToBytes();
        }

        public void NET_DataEntry(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId, byte[] cells, bool autoAlignCubeVersions, bool flag, bool avoidSaving)
        {
            Engine.NET_DataEntry(Read<ClientRequestWithFilters>(clientRequestWithFilters), Read<CoreLayout>(coreLayout), controlId, Read<SpreadCellChangedClass[]>(cells), autoAlignCubeVersions, flag, avoidSaving);
        }

        public void PRO_RunFrozenProcedure(byte[] clientRequest, byte[] context)
        {
            Engine.PRO_RunFrozenProcedure(Read<ClientRequest>(clientRequest), Read<string>(context));
        }

        public void PRO_ReportFailedProcedure(byte[] clientRequest, byte[] name, byte[] lastEdit, byte[] lastAction, byte[] comment, Guid contextId)
        {
            Engine.PRO_ReportFailedProcedure(Read<ClientRequest>(clientRequest), Read<string>(name), Read<string>(lastEdit), Read<string>(lastAction), Read<string>(comment), contextId);
        }

        public void PRO_UpdateCheckPoint(byte[] clientRequest, byte[] context)
        {
            Engine.PRO_UpdateCheckPoint(Read<ClientRequest>(clientRequest), Read<string>(context));
        }

        public void PRO_DeleteCheckPoint(byte[] clientRequest, byte[] id)
        {
            Engine.PRO_DeleteCheckPoint(Read<ClientRequest>(clientRequest), Read<string>(id));
        }
    }
}
