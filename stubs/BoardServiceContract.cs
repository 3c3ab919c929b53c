// Stand-in for the BoardServiceContract namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.ServiceModel;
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
        byte[] NET_Connect(byte[] clientRequest, bool isOffice, bool flag, LicenseEnum license, bool mdbEnabled, bool rdbEnabled, bool msOfficeForAll, bool mobileForAll, byte[] entityGlobalizationLanguage, float version, byte[] cultureInfo);
        void NET_Disconnect(byte[] clientRequest);
        byte[] NET_LayoutToSpread(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId);
        byte[] CRW_Find(byte[] clientRequest, byte[] text);
        void FLW_CrawlerScan(byte[] clientRequest, byte[] procedureName, byte[] userName, byte[] unknown, bool waitForJoin);
        byte[] DTB_OpenByName(byte[] clientRequest);
        byte[] SEC_ProfilesLoad(byte[] clientRequest);
        byte[] SEC_AuthenticationObjectsLoad(byte[] clientRequest);
        void SEC_SecuritySave(byte[] clientRequest, byte[] users, byte[] profiles, byte[] dbProfiles);
        byte[] DTB_SecurityLoad(byte[] clientRequest);
        byte[] NET_EntityElements(byte[] clientRequestWithFilters, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, byte[] searchPattern, bool isRegex, bool returnInactiveElements);
        byte[] PRO_GetDatabaseProcedures(byte[] clientRequest, byte[] dbName);
        byte[] PRO_LoadDatabaseProcedure(byte[] clientRequest, byte[] procedurePath, byte[] dbName);
        void PRO_DeleteMessage(byte[] clientRequest, Guid id);
        void PRO_DeleteFrozenProcedure(byte[] clientRequest, Guid id);
        byte[] PRO_GetMessages(byte[] clientRequest);
        void NET_DataEntry(byte[] clientRequestWithFilters, byte[] coreLayout, Guid controlId, byte[] cells, bool autoAlignCubeVersions, bool flag, bool avoidSaving);
        void PRO_RunFrozenProcedure(byte[] clientRequest, byte[] context);
        void PRO_ReportFailedProcedure(byte[] clientRequest, byte[] name, byte[] lastEdit, byte[] lastAction, byte[] comment, Guid contextId);
        void PRO_UpdateCheckPoint(byte[] clientRequest, byte[] context);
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
}
