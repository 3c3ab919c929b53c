/*
 * Backs up and restores a database through the server. Both actions share BackupDatabaseParams,
 * created on first access, and send its unfiltered client request, description, user name and
 * folder to BEngInterface.Current. Backup also passes the expiration days, while restore ignores
 * them.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardServerInterface.ServerActions
{
    class BackupDatabaseAction : IServerAction
    {
        private BackupDatabaseParams m_InputParams;

        public IInputParameters InputParams
        {
            // The null-coalescing assignment creates the parameters once and returns the same
            // object on every later access.
            get { return m_InputParams ?? (m_InputParams = new BackupDatabaseParams()); }
            set { m_InputParams = (BackupDatabaseParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            var backupDatabaseParams = (BackupDatabaseParams)InputParams;
            return BEngInterface.Current.FLW_DbBackup(backupDatabaseParams.ClientRequest, backupDatabaseParams.ProcedureDescription, backupDatabaseParams.UserName, backupDatabaseParams.FolderName, backupDatabaseParams.BackupExpirationDays);
        }
    }

    class RestoreDatabaseAction : IServerAction
    {
        private BackupDatabaseParams m_InputParams;

        public IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new BackupDatabaseParams()); }
            set { m_InputParams = (BackupDatabaseParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            var backupDatabaseParams = (BackupDatabaseParams)InputParams;
            return BEngInterface.Current.FLW_DbRestore(backupDatabaseParams.ClientRequest, backupDatabaseParams.ProcedureDescription, backupDatabaseParams.UserName, backupDatabaseParams.FolderName);
        }
    }

    /// <summary>
    /// Counterpart of ClientRequestWithFiltersParams for calls whose request carries no filters.
    /// </summary>
    class ClientRequestParams : UserNameParams
    {
        public ClientRequest ClientRequest { get; set; }

    }

    class BackupDatabaseParams : ClientRequestParams
    {
        /// <summary>
        /// Defaults to an empty folder name and zero expiration days, so a fresh object never
        /// passes a null folder.
        /// </summary>
        public BackupDatabaseParams()
        {
            BackupExpirationDays = 0;
            FolderName = string.Empty;
        }

        public string FolderName { get; set; }

        public short BackupExpirationDays { get; set; }
    }
}
