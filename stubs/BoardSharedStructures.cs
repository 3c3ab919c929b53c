// Stand-in for the BoardSharedStructures namespace of the product's other assemblies, which are not here.
using System;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BoardBaseClasses;
using BoardServerInterface.Security;
using BoardSharedStructures.DBManagement;
using BoardSharedStructures.Security.FolderEnum;
using BoardUtilities;
using BoardUtilities.Exceptions;
using BoardUtilities.Globalization;
using SearchOption = BoardSharedStructures.SearchOption;

namespace BoardSharedStructures
{
    public interface IServerActionResponse
    {
    }

    [Serializable]
    public class ServerResponse : IServerActionResponse
    {
        public DataDictionary DD { get; set; }
        public DbSecuritySettings DbSecuritySettings { get; set; }
        public string MachineCookie { get; set; }
    }

    [Serializable]
    public class ActionResponse : IServerActionResponse
    {
        /// <summary>
        /// What ran, on what, and what it did.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The filters a selection step answers.
        /// </summary>
        public ClientFilters ClientFilters { get; set; }
    }

    [Serializable]
    public class DbVerifyActionResponse : ActionResponse
    {
    }

    [Serializable]
    public class SelectResponse : ServerResponse
    {
        public ClientFilters ClientFilters { get; set; }
        public ServerFilters ServerFilters { get; set; }
        public static SelectResponse Create(UserSelection userSelection, string dbName, int entityIdx)
        {
            // The selection answered for one entity becomes the database's selection in new filters.
            UserSelectionList list = new UserSelectionList();
            if (userSelection != null)
            {
                userSelection.EntityIdx = entityIdx;
                list.Items.Add(userSelection);
            }
            ClientFilters filters = new ClientFilters();
            filters.Selections[dbName] = list;
            return new SelectResponse { ClientFilters = filters, ServerFilters = new ServerFilters() };
        }
    }

    [Serializable]
    public class LayoutResponse : SelectResponse
    {
        public TimeSpan ServerExecutionTime { get; set; }
        public ErrorCode ErrorCode { get; set; }
        public List<LayoutRow> Rows { get; set; } = new List<LayoutRow>();
    }

    [Serializable]
    public class ConnectResponse : ServerResponse
    {
        public string ServerCultureInfo { get; set; }
        public bool IsBigBeng { get; set; }
        public bool CrawlerStatus { get; set; }
        public bool DenyLayout { get; set; }
        public bool DenySelect { get; set; }
        public bool DenyExportAndPrint { get; set; }
        public bool DenyProcedureEditing { get; set; }
        public bool IsBroadcastingEnabled { get; set; }
        public bool IsAdmin { get; set; }
        public List<string> AvailableDatabases { get; set; }
        public BoardServerInterface.Security.LicenseType License { get; set; }
        public string BackupDirectory { get; set; }
        public string UserCapsuleLanguage { get; set; }
        public bool BeamEnabled { get; set; }
        public bool NexelEnabled { get; set; }
        public bool BlockStatisticalFunctionsEnablingProp { get; set; }
        public bool ClusteringEnabled { get; set; }
        public string CorporateColors { get; set; }
        public string ToolboxCustomization { get; set; }
        public bool AllowCorporateIdentityDesign { get; set; }
        public bool AllowValet { get; set; }
        public GenericSerializableHashtable<string, BoardSharedStructures.Security.FolderEnum.FolderRight> FolderRights { get; set; }
        public bool IsSecurityFolderProfileEnabled { get; set; }
        public bool ForceNewPasswordAfterLogin { get; set; }
        public List<string> OldPasswords { get; set; }
        public bool ManagePassword { get; set; }
    }

    [Serializable]
    public class ElementsResponse : IServerActionResponse
    {
        public List<Element> Elements { get; set; }
        public int ArrayPosition { get; set; }
    }

    [Serializable]
    public class ElementListServerResponse : ServerResponse
    {
        public List<Element> Elements { get; set; }
        public int ArrayPosition { get; set; }
    }

    [Serializable]
    public class NewElementIdxServerResponse : ServerResponse
    {
        public int NewElementIdx { get; set; }
    }

    [Serializable]
    public class CellResponse : IServerActionResponse
    {
        public double Value { get; set; }
    }

    [Serializable]
    public class ParseFileResponse : IServerActionResponse
    {
        public List<string> Lines { get; set; } = new List<string>();
    }

    [Serializable]
    public class CSVParseFileResponse
    {
        public List<string> Headers { get; set; } = new List<string>();
        public List<string[]> Rows { get; set; } = new List<string[]>();
        public int TotalRows { get; set; }
    }

    [Serializable]
    public class DataReadSqlTablesResponse : IServerActionResponse
    {
        public List<string> Tables { get; set; } = new List<string>();
    }

    [Serializable]
    public class UserSelectionList : IServerActionResponse
    {
        public List<UserSelection> Items { get; set; } = new List<UserSelection>();
    }

    [Serializable]
    public class RulesXmlList : IServerActionResponse
    {
        public List<string> Rules { get; set; } = new List<string>();
    }

    [Serializable]
    public class DataReadProtocols : IServerActionResponse
    {
        /// <summary>
        /// The protocols and the groups of each kind ("Ascii", "SAP", "BoardConnector", "ODBC", "DT", "ROLAP").
        /// </summary>
        public Dictionary<string, List<DataReadProtocol>> Protocols { get; set; } = new Dictionary<string, List<DataReadProtocol>>();
        public Dictionary<string, List<DB_Group>> Groups { get; set; } = new Dictionary<string, List<DB_Group>>();
    }

    [Serializable]
    public class ProtocolConnection : IServerActionResponse
    {
        public string Name { get; set; }
        public string ConnectionString { get; set; }
    }

    [Serializable]
    public class ClientRequest
    {
        public ClientRequest()
        {
        }
        public static ClientRequest EmptyRequest
        {
            get { return CreateRequest(string.Empty); }
        }
        public static ClientRequest CreateRequest(string dbName)
        {
            return CreateRequest(dbName, string.Empty, false);
        }
        public static ClientRequest CreateRequest(string dbName, bool watchProgress)
        {
            return CreateRequest(dbName, string.Empty, watchProgress);
        }
        public static ClientRequest CreateRequest(string dbName, Guid screenId)
        {
            return ClientRequestWithFilters.CreateRequest(dbName, new ClientFilters(), screenId);
        }
        public static ClientRequest CreateRequest(string dbName, string taskDescription, bool watchProgress)
        {
            return CreateRequest(dbName, taskDescription, watchProgress, BoardContext.Current.GetCacheVersion(dbName));
        }
        public static ClientRequest CreateRequest(string dbName, string taskDescription, bool watchProgress, string cacheVersion)
        {
            ClientRequest request = new ClientRequest();
            request.Fill(dbName, taskDescription, watchProgress, cacheVersion);
            return request;
        }
        public string DbName { get; set; }
        public Guid TaskID { get; set; }
        public string TaskDescription { get; set; }
        public bool WatchProgress { get; set; }
        public string MachineCookie { get; set; }
        public string InstanceUniqueID { get; set; }
        public string CacheVersion { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Fills what every request carries: its database, a new task, and the session's cookie,
        /// instance, user and cached dictionary version.
        /// </summary>
        internal void Fill(string dbName, string taskDescription, bool watchProgress, string cacheVersion)
        {
            DbName = dbName;
            TaskID = Guid.NewGuid();
            TaskDescription = taskDescription;
            WatchProgress = watchProgress;
            MachineCookie = BoardContext.Current.MachineCookie;
            InstanceUniqueID = BoardContext.Current.InstanceUniqueID;
            CacheVersion = cacheVersion;
            Username = BoardContext.Current.GetCurrentUsername();
        }
    }

    [Serializable]
    public class ClientRequestWithFilters : ClientRequest
    {
        public ClientRequestWithFilters()
        {
        }
        public static ClientRequestWithFilters CreateRequest(string dbName, ClientFilters filters)
        {
            return CreateRequest(dbName, filters, null, null, Guid.Empty);
        }
        public static ClientRequestWithFilters CreateRequest(string dbName, ClientFilters filters, Guid screenId)
        {
            return CreateRequest(dbName, filters, null, null, screenId);
        }
        public static ClientRequestWithFilters CreateRequest(string dbName, ClientFilters filters, string screenName, string capsulePath)
        {
            return CreateRequest(dbName, filters, screenName, capsulePath, Guid.Empty);
        }
        public static ClientRequestWithFilters CreateRequest(string dbName, ClientFilters filters, string screenName, string capsulePath, Guid screenId)
        {
            ClientRequestWithFilters request = CreateRequest(dbName, string.Empty, false, filters, BoardContext.Current.GetCacheVersion(dbName));
            request.ScreenName = screenName;
            request.CapsulePath = capsulePath;
            request.ScreenID = screenId.ToString();
            return request;
        }
        public static ClientRequestWithFilters CreateRequest(string dbName, string taskDescription, bool watchProgress, ClientFilters filters, string cacheVersion)
        {
            ClientRequestWithFilters request = new ClientRequestWithFilters();
            request.Fill(dbName, taskDescription, watchProgress, cacheVersion);
            request.ClientFilters = filters;
            return request;
        }
        public ClientFilters ClientFilters { get; set; }
        public string ScreenID { get; set; }
        public bool IsNexelDesigner { get; set; }
        public string ScreenName { get; set; }
        public string CapsulePath { get; set; }
    }

    [Serializable]
    public class ClientFilters
    {
        public ClientFilters()
            : this(new GenericSerializableHashtable<string, UserSelectionList>(), new GenericSerializableHashtable<string, UserSelectionList>())
        {
        }
        public ClientFilters(GenericSerializableHashtable<string, UserSelectionList> selections, GenericSerializableHashtable<string, UserSelectionList> pages)
        {
            Selections = selections;
            Pages = pages;
            ActiveCountSelection = new GenericSerializableHashtable<string, int>();
        }
        public GenericSerializableHashtable<string, UserSelectionList> Selections { get; set; }
        public GenericSerializableHashtable<string, UserSelectionList> Pages { get; set; }
        public bool IsInitialized
        {
            get { return Selections != null && Pages != null; }
        }
        public GenericSerializableHashtable<string, int> ActiveCountSelection { get; set; }
    }

    [Serializable]
    public class ServerFilters
    {
    }

    public static class ClientFiltersExtension
    {
        /// <summary>
        /// One set of filters from several responses: each database's selections and pages as the
        /// last response carrying them gives them.
        /// </summary>
        public static Tuple<ClientFilters, ServerFilters> PackFilters(this IEnumerable<LayoutResponse> responses)
        {
            ClientFilters packed = new ClientFilters();
            foreach (ClientFilters filters in responses.Select(r => r.ClientFilters).Where(f => f != null && f.IsInitialized))
            {
                filters.Selections.ToList().ForEach(s => packed.Selections[s.Key] = s.Value);
                filters.Pages.ToList().ForEach(p => packed.Pages[p.Key] = p.Value);
            }
            return Tuple.Create(packed, new ServerFilters());
        }
    }

    [Serializable]
    public class UserSelection
    {
        public int EntityIdx { get; set; }
        public List<UserSelectionItem> ElementsList { get; set; } = new List<UserSelectionItem>();
    }

    [Serializable]
    public class UserSelectionItem
    {
        public int ElementIdx { get; set; }
    }

    [Serializable]
    public class MasterSelection
    {
        public Guid MasterGuid { get; set; }
    }

    [Serializable]
    public class CoreLayout
    {
        public string DatabaseName { get; set; }
        public bool AutoAlignCubeVersions { get; set; }
        public int RowEntityIdx { get; set; }
        public List<LayoutBlock> Blocks { get; set; } = new List<LayoutBlock>();
        /// <summary>
        /// The layout as the control's tuners leave it: a control here carries no tuner, so it is unchanged.
        /// </summary>
        public static CoreLayout ModifyLayoutForATOTuners(CoreLayout layout, IBoardToolboxControlWithLayout control)
        {
            return layout;
        }
        /// <summary>
        /// The layout as the screen's master selection leaves it: a MasterSelection here names only
        /// its master control and carries no selection to apply, so it is unchanged.
        /// </summary>
        public static CoreLayout ModifyLayoutForMasterSelection(Guid controlId, MasterSelection masterSelection, CoreLayout layout, string dbName, ClientFilters filters, bool flag)
        {
            return layout;
        }
    }

    [Serializable]
    public class LayoutBlock
    {
        public string CubeName { get; set; }
    }

    [Serializable]
    public class LayoutRow
    {
        public Element Element { get; set; }
        public List<double> Values { get; set; } = new List<double>();
    }

    [Serializable]
    public class ExecuteLayoutArgument
    {
        public ExecuteLayoutArgument(string dbName, Guid ownerScreen, CoreLayout layout, ClientFilters filters, MasterSelection masterSelection)
        {
            DBName = dbName;
            OwnerScreen = ownerScreen;
            Layout = layout;
            Filters = filters;
            MasterSelection = masterSelection;
        }
        public string DBName { get; set; }
        public Guid OwnerScreen { get; set; }
        public CoreLayout Layout { get; set; }
        public ClientFilters Filters { get; set; }
        public MasterSelection MasterSelection { get; set; }
    }

    [Serializable]
    public class DataDictionary
    {
        public string CacheVersion { get; set; }
        public GenericSerializableHashtable<int, Entity> Entities { get; set; } = new GenericSerializableHashtable<int, Entity>();
        public GenericSerializableHashtable<string, Cube> Cubes { get; set; } = new GenericSerializableHashtable<string, Cube>();
        public List<DB_Group> Groups { get; set; } = new List<DB_Group>();

        [NonSerialized]
        private Dictionary<string, ElementsResponse> m_CachedElements;

        private static string CacheFile(string dbName)
        {
            string folder = Path.Combine(Path.GetTempPath(), "BoardServerInterfaceCache");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, dbName + ".dd");
        }

        private Dictionary<string, ElementsResponse> CachedElements
        {
            get { return m_CachedElements ?? (m_CachedElements = new Dictionary<string, ElementsResponse>()); }
        }

        public void SaveInCache(string dbName)
        {
            File.WriteAllBytes(CacheFile(dbName), this.SerializeToBytes());
        }
        public void AssignEntityGroups()
        {
            foreach (Entity entity in Entities.Values)
            {
                entity.Groups = Groups.Where(g => g.EntityIdxs.Contains(entity.Idx)).Select(g => g.Name).ToList();
            }
        }
        public void AssignCubesGroups()
        {
            foreach (Cube cube in Cubes.Values)
            {
                cube.Groups = Groups.Where(g => g.CubeNames.Contains(cube.Name)).Select(g => g.Name).ToList();
            }
        }
        public static DataDictionary Deserialize(string dbName)
        {
            // Nothing cached, or a file that cannot be read, answers null.
            string file = CacheFile(dbName);
            try
            {
                return File.Exists(file) ? (DataDictionary)File.ReadAllBytes(file).DeserializeFromBytes() : null;
            }
            catch (SerializationException)
            {
                return null;
            }
        }
        public bool HasCachedElements(string dbName, int entityIdx)
        {
            return CachedElements.ContainsKey(dbName + "|" + entityIdx);
        }
        public ElementsResponse GetCachedElements(string dbName, int entityIdx)
        {
            ElementsResponse elements;
            CachedElements.TryGetValue(dbName + "|" + entityIdx, out elements);
            return elements;
        }
        public void WriteCachedElements(ElementsResponse elements, string dbName, int entityIdx)
        {
            CachedElements[dbName + "|" + entityIdx] = elements;
        }
    }

    [Serializable]
    public class Entity : CoreEntity
    {
        public List<string> Groups { get; set; } = new List<string>();
    }

    [Serializable]
    public class CoreEntity
    {
        public int Idx { get; set; }
        public string Name { get; set; }
        public bool Caching { get; set; }
        public int MaxItemNr { get; set; }
    }

    [Serializable]
    public class Element
    {
        public int Idx { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class Cube
    {
        public string Name { get; set; }
        public List<int> EntityIdxs { get; set; } = new List<int>();
        public List<string> Groups { get; set; } = new List<string>();
    }

    [Serializable]
    public class ATONewElement
    {
        public int EntityIdx { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class SpreadCellChangedClass
    {
        public string CubeName { get; set; }
        public List<int> Coordinates { get; set; } = new List<int>();
        public double NewValue { get; set; }
    }

    [Serializable]
    public class RowFormat
    {
        public string Color { get; set; }
    }

    /// <summary>
    /// Normalizes a cube along one of its entities.
    /// </summary>
    [Serializable]
    public class NormalizationPath
    {
        public string CubeName { get; set; }
        public int EntityIdx { get; set; }
    }

    [Serializable]
    public class Sparsity
    {
        public string Name { get; set; }
        public List<int> EntityIdxs { get; set; } = new List<int>();
    }

    [Serializable]
    public class SparsityOperation
    {
        public DBActionEnum Action { get; set; }
        public Sparsity Sparsity { get; set; }
    }

    [Serializable]
    public class CubeSize
    {
        public string CubeName { get; set; }
        public int Cells { get; set; }
    }

    public enum CubesLoadedPeriodsType
    {
        None,
        Loaded
    }

    [Serializable]
    public class CrawlerResult
    {
        public string DbName { get; set; }
        public string Name { get; set; }
    }

    public enum CrawlerSourceEnum
    {
        Entity,
        Cube,
        Procedure
    }

    public enum CubeVersionsCreationMode
    {
        EmptyCollection,
        RemoveAllAndCreateOne,
        AlignToTimeRange,
        DoNotAlignToTimeRange
    }

    public enum DBActionEnum
    {
        Add,
        Update,
        Delete
    }

    public enum RamBoosterLevel
    {
        None
    }

    public enum SearchOption
    {
        Contains,
        StartsWith,
        Exact
    }

    public enum VarianceModeEnum
    {
        None,
        Commit,
        Rollback
    }

    public enum ErrorCode
    {
        None,
        UnknownCube,
        WrongCoordinates
    }

    public enum ScreenType
    {
        Standard,
        LinkingPage
    }

    [Serializable]
    public class DbSecuritySettings
    {
        /// <summary>
        /// The database's security profiles, by name.
        /// </summary>
        public GenericSerializableHashtable<string, BoardSharedStructures.Security.BoardDbProfile> Profiles { get; set; } = new GenericSerializableHashtable<string, BoardSharedStructures.Security.BoardDbProfile>();
    }

    [Serializable]
    public class DataReadProtocol : IServerActionResponse
    {
        public int Idx { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class AsciiDataReadProtocol : DataReadProtocol
    {
        public bool TheobaldConnector { get; set; }
        public string FilePath { get; set; }
        public char Delimiter { get; set; }
        public bool HasHeader { get; set; }
        public string CubeName { get; set; }

        /// <summary>
        /// The entity each leading column names by element code; the column after them is the value.
        /// </summary>
        public List<int> EntityIdxs { get; set; } = new List<int>();
    }

    [Serializable]
    public class ODBCDataReadProtocol : DataReadProtocol
    {
        public string Connection { get; set; }
        public string Table { get; set; }
    }

    [Serializable]
    public class ROLAPDataReadProtocol : DataReadProtocol
    {
    }

    [Serializable]
    public class DrillThroughDataReadProtocol : DataReadProtocol
    {
    }

    [Serializable]
    public class DataReaderFile
    {
        public string Name { get; set; }
        public long Size { get; set; }
    }

    [Serializable]
    public class TheobaldConnection
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    [Serializable]
    public class SAPRepositoryMetadata
    {
        public List<string> Queries { get; set; } = new List<string>();
    }

    [Serializable]
    public class SAPQueryMetaData
    {
        public string Query { get; set; }
        public List<string> Fields { get; set; } = new List<string>();
    }

    [Serializable]
    public class BoardConnectorAdapter
    {
    }

    [Serializable]
    public class BoardConnectorConnection
    {
        public string Name { get; set; }
    }

    [Serializable]
    public class BoardConnectorQuery
    {
        public string Name { get; set; }

        /// <summary>
        /// "[select * | col, col from] table", on the tables of the connection.
        /// </summary>
        public string Statement { get; set; }
        public string Connection { get; set; }
    }

    [Serializable]
    public class BoardConnectorField
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    [Serializable]
    public class BoardConnectorTable
    {
        public string Name { get; set; }
    }

    [Serializable]
    public class BoardConnectorRepositoryMetadata
    {
        public List<string> Queries { get; set; } = new List<string>();
    }

    [Serializable]
    public class BoardConnectorQueryMetaData
    {
        public string Query { get; set; }
        public List<string> Fields { get; set; } = new List<string>();
    }

    [Serializable]
    public class BeamScenarioModel
    {
        public string Name { get; set; }
        public string CubeName { get; set; }
        public int EntityIdx { get; set; }
    }

    [Serializable]
    public class BeamClusteringModel
    {
        public string Name { get; set; }
        public string CubeName { get; set; }
        public int EntityIdx { get; set; }
        public int Clusters { get; set; }
    }

    [Serializable]
    public class NexelConfiguration
    {
        public string Name { get; set; }

        /// <summary>
        /// The layout written back: its last block is the target cube.
        /// </summary>
        public CoreLayout Layout { get; set; }
        public ClientFilters Filters { get; set; }
    }

    [Serializable]
    public class MailboxMessage
    {
        public Guid Id { get; set; }
        public DateTime Date { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
    }

    public class MessageComparer : IComparer<MailboxMessage>
    {
        public int Compare(MailboxMessage x, MailboxMessage y)
        {
            // Newest first, as a mailbox reads.
            return y.Date.CompareTo(x.Date);
        }
    }

    [Serializable]
    public class BoardTaskInfo
    {
        public Guid TaskID { get; set; }
        public string DbName { get; set; }
        public string Description { get; set; }
        public string ProcedureName { get; set; }
        public string UserName { get; set; }
    }

    [Serializable]
    public class CapsuleTileProperties
    {
        public string Title { get; set; }
    }

    [Serializable]
    public class RenameDatabaseName
    {
        public string OldName { get; set; }
        public string NewName { get; set; }
    }

    /// <summary>
    /// A directory of the capsule tree: its subdirectories and the paths of its capsules.
    /// </summary>
    [Serializable]
    public class FullSelectableDirectory
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public List<FullSelectableDirectory> Directories { get; set; } = new List<FullSelectableDirectory>();
        public List<string> Capsules { get; set; } = new List<string>();
    }

    /// <summary>
    /// The capsule tree as the server sends it: the paths of its directories and of its capsules.
    /// </summary>
    [Serializable]
    public class CapsuleTreeRenderingInfo
    {
        public List<string> Directories { get; set; } = new List<string>();
        public List<string> Capsules { get; set; } = new List<string>();

        /// <summary>
        /// The tree of directories from the root "/": each path hangs under the directory its
        /// parent path names (a directory named only in a longer path is made on the way).
        /// </summary>
        public FullSelectableDirectory DeleteBoardCapsules()
        {
            FullSelectableDirectory root = new FullSelectableDirectory { Name = string.Empty, Path = "/" };
            foreach (string path in Directories)
            {
                DirectoryOf(root, path);
            }
            foreach (string path in Capsules)
            {
                DirectoryOf(root, path.Substring(0, Math.Max(path.LastIndexOf('/'), 0))).Capsules.Add(path);
            }
            return root;
        }

        private static FullSelectableDirectory DirectoryOf(FullSelectableDirectory root, string path)
        {
            FullSelectableDirectory directory = root;
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string childPath = directory.Path.TrimEnd('/') + "/" + name;
                FullSelectableDirectory child = directory.Directories.FirstOrDefault(d => string.Equals(d.Path, childPath, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    child = new FullSelectableDirectory { Name = name, Path = childPath };
                    directory.Directories.Add(child);
                }
                directory = child;
            }
            return directory;
        }
    }

    [Serializable]
    public class HostDescription
    {
        public string Host { get; set; }
        public int BasePort { get; set; }
        public bool IsRemoteHost { get; set; }
        public bool IsConnected { get; set; }
        public bool ProvidesPassword { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string GetPassword()
        {
            return Password;
        }
    }

    [Serializable]
    public class BLOBType
    {
        public string Name { get; set; }
    }

    [Serializable]
    public class BoardServerException : BoardUtilities.Exceptions.BoardException
    {
        public BoardServerException(ErrorCode errorCode)
            : base(Localize.Me("The server answered with error " + errorCode))
        {
        }
        protected BoardServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class BoardClientException : BoardUtilities.Exceptions.BoardException
    {
        public ExceptionTypeEnum Type { get; set; }
        public BoardClientException(string message)
            : base(message)
        {
        }
        public BoardClientException(string message, ExceptionTypeEnum type)
            : base(message)
        {
            Type = type;
        }
        internal BoardClientException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected BoardClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    public enum ExceptionTypeEnum
    {
        Critical,
        MessageBox
    }

    public class BLOBFileInfo
    {
        public Stream Stream { get; set; }
    }

    public class BLOBFileWriteInfo
    {
        public BLOBType BlobType { get; set; }
        public SpreadCellChangedClass Cell { get; set; }
        public CoreLayout Layout { get; set; }
        public Stream Stream { get; set; }
        public ClientRequestWithFilters Request { get; set; }
        public BLOBFileWriteInfo(ClientRequestWithFilters request, Stream stream, CoreLayout layout, SpreadCellChangedClass cell, BLOBType blobType)
        {
            Request = request;
            Stream = stream;
            Layout = layout;
            Cell = cell;
            BlobType = blobType;
        }
    }

    public class BLOBFileRequest
    {
        public BLOBType BlobType { get; set; }
        public string DbName { get; set; }
        public BLOBFileRequest(string dbName, BLOBType blobType)
        {
            DbName = dbName;
            BlobType = blobType;
        }
    }

    public class BLOBFileNameRequest
    {
        public string FileName { get; set; }
        public BLOBFileNameRequest(string fileName)
        {
            FileName = fileName;
        }
    }

    public class DummyStreamInfo
    {
        public long Length { get; set; }
        public Stream Stream { get; set; }
        public DummyStreamInfo(Stream stream, long length)
        {
            Stream = stream;
            Length = length;
        }
    }

    public class CapsuleFileRequest
    {
        public string Path { get; set; }
        public CapsuleFileRequest(string path)
        {
            Path = path;
        }
    }

    public class CapsuleFileInfo
    {
        public bool Overwrite { get; set; }
        public long Length { get; set; }
        public string Path { get; set; }
        public CapsuleFileInfo(Stream stream, string path, long length, bool overwrite)
        {
            Stream = stream;
            Path = path;
            Length = length;
            Overwrite = overwrite;
        }
        public Stream Stream { get; set; }
    }

    public class ScreenFileRequest
    {
        public string InstanceUniqueID { get; set; }
        public Guid ScreenGuid { get; set; }
        public string CapsulePath { get; set; }
        public ScreenFileRequest(string capsulePath, Guid screenGuid, string instanceUniqueID)
        {
            CapsulePath = capsulePath;
            ScreenGuid = screenGuid;
            InstanceUniqueID = instanceUniqueID;
        }
    }

    public class ScreenFileInfo
    {
        public long Length { get; set; }
        public Guid ScreenGuid { get; set; }
        public string CapsulePath { get; set; }
        public ScreenFileInfo(Stream stream, string capsulePath, Guid screenGuid, long length)
        {
            Stream = stream;
            CapsulePath = capsulePath;
            ScreenGuid = screenGuid;
            Length = length;
        }
        public Stream Stream { get; set; }
        public DateTime DeserializeDateTime { get; set; }
    }

    public class MediaFileRequest
    {
        public Guid Guid { get; set; }
        public string CapsulePath { get; set; }
        public MediaFileRequest(string capsulePath, Guid guid)
        {
            CapsulePath = capsulePath;
            Guid = guid;
        }
    }

    public class MediaFileInfo
    {
        public long Length { get; set; }
        public Guid Guid { get; set; }
        public string CapsulePath { get; set; }
        public MediaFileInfo(Stream stream, string capsulePath, Guid guid, long length)
        {
            Stream = stream;
            CapsulePath = capsulePath;
            Guid = guid;
            Length = length;
        }
        public Stream Stream { get; set; }
    }

    public class DatabaseFileRequest
    {
        public List<string> Files { get; set; }
        public string DbName { get; set; }
        public DatabaseFileRequest(string dbName, List<string> files)
        {
            DbName = dbName;
            Files = files;
        }
    }

    public class DatabaseFileInfo
    {
        public long Length { get; set; }
        public string DbName { get; set; }
        public DatabaseFileInfo(string dbName, Stream stream, long length, List<string> moreActions)
        {
            DbName = dbName;
            Stream = stream;
            Length = length;
            MoreActions = moreActions;
        }
        public Stream Stream { get; set; }
        public List<string> MoreActions { get; set; }
    }

    public class BeamFileRequest
    {
        public BeamFileType FileType { get; set; }
        public string ScenarioName { get; set; }
        public string DbName { get; set; }
        public BeamFileRequest(string dbName, string scenarioName, BeamFileType fileType)
        {
            DbName = dbName;
            ScenarioName = scenarioName;
            FileType = fileType;
        }
    }

    public enum BeamFileType
    {
        Excel,
        Image
    }

    public class ExcelFileRequest
    {
        public ClientRequest Request { get; set; }
        public ExcelFileRequest(ClientRequest request)
        {
            Request = request;
        }
    }

    public class GlobalizationDictionaryRequest
    {
        public DateTime LastUpdateDateTime { get; set; }
        public string Language { get; set; }
        public GlobalizationDictionaryRequest(string language, DateTime lastUpdateDateTime)
        {
            Language = language;
            LastUpdateDateTime = lastUpdateDateTime;
        }
    }

    public class GlobalizationDictionaryFileInfo
    {
        public Stream Stream { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
