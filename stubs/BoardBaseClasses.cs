// Stand-in for the BoardBaseClasses namespace of the product's other assemblies, which are not here.
using System;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BoardCapsuleManager;
using BoardServerInterface.Security;
using BoardSharedStructures;
using BoardSharedStructures.Security.FolderEnum;
using BoardUtilities;
using KeyFileController;
using PageDesigner;
using Procedures;

namespace BoardBaseClasses
{
    public class BoardContext
    {
        public static BoardContext Current { get; } = new BoardContext();
        public static readonly object DDLock = new object();
        public bool IsServer { get; set; }
        public bool IsProxyService { get; set; }
        public bool IsDesignMode { get; set; }
        public bool IsFaultedState { get; set; }
        public string InstanceUniqueID { get; set; } = Guid.NewGuid().ToString();
        public Guid SessionID { get; set; }
        public string MachineCookie { get; set; }
        public HostDescription SelectedHost { get; set; }
        public bool RedirectedConnection { get; set; }
        public string RedirectedHostName { get; set; }
        public KeyFileController.ClientLicenseInfo ClientLicense { get; set; }
        public BoardCapsuleManager.Capsule CurrentCapsule { get; set; }
        public Guid? CurrentLayoutOnNexelDesigner { get; set; }
        public ProcedureRunnersContext ProcedureRunnersContext { get; set; } = new ProcedureRunnersContext();
        public string ServerCultureInfo { get; set; }
        public bool IsBigBeng { get; set; }
        public bool CrawlerStatus { get; set; }
        public bool DenyLayout { get; set; }
        public bool DenySelect { get; set; }
        public bool DenyExportAndPrint { get; set; }
        public bool DenyProcedureEditing { get; set; }
        public bool IsBroadcastingEnabled { get; set; }
        public bool IsAdministrator { get; set; }
        public ObservableCollection<string> AvailableDatabases { get; set; }
        public BoardServerInterface.Security.LicenseType AssignedLicenseType { get; set; }
        public string BackupDirectory { get; set; }
        public string UserProfileCulture { get; set; }
        public bool BeamEnabled { get; set; }
        public bool NexelEnabled { get; set; }
        public bool BlockStatisticalFunctionsEnablingProp { get; set; }
        public bool ClusteringEnabled { get; set; }
        public string CorporateColors { get; set; }
        public string ToolboxCustomization { get; set; }
        public bool AllowCorporateIdentityDesign { get; set; }
        public bool AllowValet { get; set; }
        public GenericSerializableHashtable<string, FolderRight> FolderAccessRights { get; set; }
        public bool IsSecurityFolderProfileEnabled { get; set; }
        public string CurrentUsername { get; set; } = Environment.UserName;
        public Dictionary<Guid, Screen> Screens { get; } = new Dictionary<Guid, Screen>();

        private readonly Dictionary<string, DataDictionary> m_DataDictionaries = new Dictionary<string, DataDictionary>();
        private readonly Dictionary<string, DbSecuritySettings> m_DbSecuritySettings = new Dictionary<string, DbSecuritySettings>();

        public DbSecuritySettings GetDbSecuritySettings(string dbName)
        {
            DbSecuritySettings settings;
            m_DbSecuritySettings.TryGetValue(dbName, out settings);
            return settings;
        }

        public string GetCacheVersion(string dbName)
        {
            DataDictionary dd = GetDataDictionary(dbName);
            return dd == null ? string.Empty : dd.CacheVersion;
        }
        public DataDictionary GetDataDictionary(string dbName)
        {
            DataDictionary dd;
            m_DataDictionaries.TryGetValue(dbName ?? string.Empty, out dd);
            return dd;
        }
        public void SetDataDictionary(string dbName, DataDictionary dd)
        {
            m_DataDictionaries[dbName] = dd;
        }
        public Dictionary<string, DataDictionary> GetLoadedDictionaries()
        {
            return new Dictionary<string, DataDictionary>(m_DataDictionaries);
        }
        public void SetDbSecuritySettings(string dbName, DbSecuritySettings settings)
        {
            m_DbSecuritySettings[dbName] = settings;
        }
        public bool DoesTheScreenExist(Guid screenId)
        {
            return Screens.ContainsKey(screenId);
        }
        public Screen GetScreen(Guid screenId)
        {
            Screen screen;
            Screens.TryGetValue(screenId, out screen);
            return screen;
        }
        public IEnumerable<Screen> GetAllScreens()
        {
            return Screens.Values;
        }
        public string GetCurrentUsername()
        {
            return CurrentUsername;
        }
        public string GetCurrentUsername(HostDescription host)
        {
            return string.IsNullOrEmpty(host.Username) ? CurrentUsername : host.Username;
        }
    }

    public class Screen
    {
        public string ScreenName { get; set; }
        public ScreenType ScreenType { get; set; }
        public ClientFilters Filters { get; set; } = new ClientFilters();
        public ServerFilters ServerFilters { get; set; }
        public MasterSelection CurrentMasterSelection { get; set; }
        public PageDesigner.BoardPageDesigner PageDesigner { get; set; }
        public void UpdateFilters(ClientFilters filters, ServerFilters serverFilters)
        {
            Filters = filters;
            ServerFilters = serverFilters;
        }
    }

    public class ProcedureRunnersContext
    {
        public Dictionary<Guid, Procedures.ProcedureRunner> ClientProcedureRunners { get; } = new Dictionary<Guid, Procedures.ProcedureRunner>();
        public bool Contains(Guid id)
        {
            return ClientProcedureRunners.ContainsKey(id);
        }
        public Procedures.ProcedureRunner GetClientProcedureRunner(Guid id)
        {
            return ClientProcedureRunners[id];
        }
        public Dictionary<Guid, Procedures.ProcedureRunner> ServerSideProcedureRunners { get; set; } = new Dictionary<Guid, Procedures.ProcedureRunner>();
    }

    public interface IRefreshableControl
    {
        void Refresh(ClientFilters filters, ServerFilters serverFilters);
    }

    public interface IBoardToolboxControlWithLayout
    {
        Guid ID { get; }
    }

    public static class Utils
    {
        public static IEnumerable<DesignerControl> GetAllContainers(IEnumerable<DesignerControl> children)
        {
            // Every control holding children, at any depth.
            foreach (DesignerControl control in children.Where(c => c.Children.Count > 0))
            {
                yield return control;
                foreach (DesignerControl inner in GetAllContainers(control.Children))
                {
                    yield return inner;
                }
            }
        }
    }

    public class ClientSettings
    {
        public static ClientSettings Default { get; } = new ClientSettings();
        public List<HostDescription> Hosts { get; set; } = new List<HostDescription>();
        public string EntityGlobalizationLanguage { get; set; }
    }

    public class ServerSettings
    {
        public static ServerSettings Default { get; } = new ServerSettings();
        public string LicenseFile { get; set; }
    }

    public static class BoardMessageBox
    {
        /// <summary>
        /// The messages shown, newest last: no window opens here.
        /// </summary>
        public static List<string> Shown { get; } = new List<string>();

        public static void Show(string message)
        {
            Show(message, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }
        public static void Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            Shown.Add(message);
            System.Diagnostics.Trace.WriteLine(caption + ": " + message);
        }
    }

    public class LayoutResponseEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
        public Guid ControlId { get; set; }
        public LayoutResponse Response { get; set; }
        public LayoutResponseEventArgs(LayoutResponse response, Guid controlId)
        {
            Response = response;
            ControlId = controlId;
        }
        public LayoutResponseEventArgs(LayoutResponse response, Guid controlId, string errorMessage)
        {
            Response = response;
            ControlId = controlId;
            ErrorMessage = errorMessage;
        }
    }
}
