/*
 * Client-side wrapper over a remote board service. Each public method takes the shared WCF channel
 * from GetConnection and builds a request carrying the session cookie, instance id, per-database
 * cache version and, when the host supplies them, credentials. It then sends serialized bytes and
 * deserializes the reply. Connect must come first, because it sets the host that every later call
 * needs. Replies pass through ProcessResponse, which keeps the cookie, data dictionaries, cache
 * versions and security settings per database; element lists are cached per database and entity.
 * Disconnect ends the session and empties these caches, and most server failures are rethrown
 * through PackServerException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BoardCommunicationLayer;
using BoardServiceContract;
using System.ServiceModel;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using KeyFileController;
using Procedures;
using Procedures.Action;

namespace BoardServerInterface
{
    public class AngryBoardServerService : IAngryBoardServerService
    {
        /// <summary>
        /// Static, so every service instance in the process sends the same id.
        /// </summary>
        private static readonly string _instanceUniqueID = Guid.NewGuid().ToString();

        /// <summary>
        /// Cache version of the last data dictionary received for each database. It is sent back in
        /// every later request for that database and stays empty until a dictionary arrives.
        /// </summary>
        private readonly Dictionary<string, string> _cacheVersions = new Dictionary<string, string>();

        /// <summary>
        /// The channel factory paired with the host it was built for, so GetConnection can tell
        /// when the host has changed.
        /// </summary>
        private TypedPair<HostDescription, ChannelFactory<IBoardService>> _connection;

        private IBoardService _channel;

        private readonly Dictionary<string, DataDictionary> _dds = new Dictionary<string, DataDictionary>();

        private readonly Dictionary<string, DbSecuritySettings> _dbSecuritySettings = new Dictionary<string, DbSecuritySettings>();

        /// <summary>
        /// Element caches keyed by database name, then by entity index. GetElementsInCache fills
        /// them and only Disconnect empties them.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, AngryBoardElementsCache>> _elements = new Dictionary<string, Dictionary<int, AngryBoardElementsCache>>();

        /// <summary>
        /// Session cookie from the last reply that carried a non-empty one; Disconnect clears it
        /// first.
        /// </summary>
        private string _machineCookie;

        private HostDescription _host;

        /// <summary>
        /// Builds a factory for the host and pairs it with that host; GetConnection creates the
        /// channel from it later.
        /// </summary>
        private static TypedPair<HostDescription, ChannelFactory<IBoardService>> InitConnection(HostDescription selectedHost)
        {
            var channelFactory = RemoteChannelUtils<IBoardService>.GetWcfChannelFactory(selectedHost, 300);
            return new TypedPair<HostDescription, ChannelFactory<IBoardService>>(selectedHost, channelFactory);
        }

        /// <summary>
        /// Returns the channel of the cached factory, rebuilding the factory first when the
        /// selected host has changed, and the channel when it is new or faulted. Throws when no
        /// host is set, so every server call requires a prior Connect.
        /// </summary>
        private IBoardService GetConnection()
        {
            // The lock guards only the factory and channel swap. The caches and the cookie are
            // read and written outside it.
            lock (this)
            {
                if (_host == null)
                {
                    throw new ArgumentNullException();
                }

                // No factory yet: either this is the first call, or Disconnect or CloseConnection
                // dropped the previous one.
                if (_connection == null)
                {
                    _connection = InitConnection(_host);
                    // Drops the old channel so the step below creates one from the new factory
                    // instead of keeping one tied to the previous factory.
                    _channel = null;
                }
                else if (_connection.First != _host)
                {
                    _connection.Second.Close();
                    _connection = InitConnection(_host);
                    _channel = null;
                }

                // One channel serves every call until it faults; closing the factory closes it.
                if (_channel == null || ((ICommunicationObject)_channel).State == CommunicationState.Faulted)
                {
                    _channel = _connection.Second.CreateChannel();
                }

                return _channel;
            }
        }

        /// <summary>
        /// Every caller calls GetConnection first, which throws when no host is set; otherwise the
        /// _host dereference below would fail instead. Each request gets a new TaskID.
        /// </summary>
        private ClientRequest CreateClientRequest(string dbName)
        {
            var output = new ClientRequest
            {
                DbName = dbName,
                TaskID = Guid.NewGuid(),
                WatchProgress = false,
                MachineCookie = _machineCookie,
                InstanceUniqueID = _instanceUniqueID,
                CacheVersion = _cacheVersions.ContainsKey(dbName) ? _cacheVersions[dbName] : string.Empty
            };

            // Credentials are attached only when the host provides a password; otherwise Username
            // and Password stay unset.
            if (_host.ProvidesPassword)
            {
                output.Username = _host.Username;
                output.Password = _host.GetPassword();
            }

            return output;
        }


        /// <summary>
        /// Builds the same request as the two-argument overload, then sets ScreenID; ExecuteLayout
        /// uses this to tag each layout run.
        /// </summary>
        private ClientRequestWithFilters CreateClientRequestWithFilters(string dbName, ClientFilters filters, string ScreenId)
        {
            var result = CreateClientRequestWithFilters(dbName, filters);
            result.ScreenID = ScreenId;
            return result;
        }

        /// <summary>
        /// Mirrors CreateClientRequest field for field and adds the filters. A null filter is
        /// passed on as is, which is how GetElementsInCache calls it.
        /// </summary>
        private ClientRequestWithFilters CreateClientRequestWithFilters(string dbName, ClientFilters filters)
        {
            var output = new ClientRequestWithFilters
            {
                DbName = dbName,
                ClientFilters = filters,
                TaskID = Guid.NewGuid(),
                WatchProgress = false,
                MachineCookie = _machineCookie,
                InstanceUniqueID = _instanceUniqueID,
                CacheVersion =
                    _cacheVersions.ContainsKey(dbName) ? _cacheVersions[dbName] : string.Empty
            };

            if (_host.ProvidesPassword)
            {
                output.Username = _host.Username;
                output.Password = _host.GetPassword();
            }

            return output;
        }

        /// <summary>
        /// Folds a reply into the session state. An empty or missing cookie keeps the old one. A
        /// reply without a data dictionary leaves both the cached dictionary and its cache version
        /// untouched, so the two always change together.
        /// </summary>
        private void ProcessResponse(string dbName, ServerResponse response)
        {
            if (!string.IsNullOrEmpty(response.MachineCookie))
            {
                _machineCookie = response.MachineCookie;
            }

            if (response.DD != null)
            {
                _cacheVersions[dbName] = response.DD.CacheVersion;
                _dds[dbName] = response.DD;
            }
            if (response.DbSecuritySettings != null)
            {
                _dbSecuritySettings[dbName] = response.DbSecuritySettings;
            }
        }

        public ConnectResponse Connect(HostDescription host)
        {
            // Ending any earlier session first also empties every cache before the new host is
            // set.
            Disconnect();

            _host = host;

            var conn = GetConnection();
            var clientRequest = CreateClientRequest(string.Empty);
            var response = (ConnectResponse)
                conn.NET_Connect(clientRequest.SerializeToBytes(), false, false, LicenseEnum.GALARIA, true, true, true, true,
                    string.Empty.SerializeToBytes(), 0f, CultureInfo.CurrentUICulture.SerializeToBytes()).
                    DeserializeFromBytes();
            // Connect uses the empty database name, so any dictionary or settings in its reply are
            // cached under that key.
            ProcessResponse(string.Empty, response);
            return response;
        }

        /// <summary>
        /// Clears the cookie before anything else, so the disconnect request itself is sent without
        /// it. Caches are cleared even when no host was set or the server cannot end the session,
        /// and the method always returns true.
        /// </summary>
        public bool Disconnect()
        {
            _machineCookie = null;
            if (_host != null)
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);

                try
                {
                    conn.NET_Disconnect(clientRequest.SerializeToBytes());
                    // A successful disconnect closes the factory normally.
                    _connection.Second.Close();
                }
                catch (CommunicationException)
                {
                    // The server cannot be reached or refuses: the session ends here all the same.
                    _connection.Second.Abort();
                }
                catch (TimeoutException)
                {
                    // A timeout is handled like a refused call: Abort tears the factory down
                    // without the close handshake that a failed channel may not complete.
                    _connection.Second.Abort();
                }
                // Only CommunicationException and TimeoutException are absorbed here; any other
                // exception leaves Disconnect before these fields and the caches are reset.
                _connection = null;
                _host = null;
            }

            _cacheVersions.Clear();
            _dds.Clear();
            _elements.Clear();
            _dbSecuritySettings.Clear();

            return true;
        }

        /// <summary>
        /// Unlike Disconnect, this sends nothing to the server and leaves the cookie and caches in
        /// place until the next Connect or Disconnect clears them.
        /// </summary>
        public void CloseConnection()
        {
            if (_connection != null)
            {
                _connection.Second.Close();
                _connection = null;
                _host = null;
            }
        }

        /// <summary>
        /// True between Connect and a later Disconnect or CloseConnection. It only reports that a
        /// host is set, not that the server is reachable.
        /// </summary>
        public bool IsConnected
        {
            get { return _host != null; }
        }

        public LayoutResponse ExecuteLayout(string dbName, CoreLayout coreLayout, ClientFilters filters)
        {
            try
            {
                var conn = GetConnection();

                // A fresh screen id is created for each call, so every layout run is tagged
                // separately.
                var screenId = Guid.NewGuid();
                var clientRequestWithFilters = CreateClientRequestWithFilters(dbName, filters, screenId.ToString());
                var response = (LayoutResponse)conn.NET_LayoutToSpread(
                    clientRequestWithFilters.SerializeToBytes(), coreLayout.SerializeToBytes(), Guid.Empty).
                    DeserializeFromBytes();

                // The layout reply may carry a new cookie, dictionary or security settings, and
                // these are stored before returning.
                ProcessResponse(dbName, response);
                return response;
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CrawlerFind(string dbName,
            string text)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbName);
                return (Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>>)conn.CRW_Find(
                    clientRequest.SerializeToBytes(), text.SerializeToBytes()).
                    DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public void CrawlerScan(string dbName)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbName);
                conn.FLW_CrawlerScan(clientRequest.SerializeToBytes(), string.Empty.SerializeToBytes(),string.Empty.SerializeToBytes(), null, true);
            }
            catch (Exception exception)
            {
                throw exception.PackServerException(); 
            }
        }

        /// <summary>
        /// Returns the cached dictionary unless skipCache is true; otherwise it opens the database
        /// on the server and caches what comes back. If the reply has no dictionary and none was
        /// cached before, the lookup after ProcessResponse throws KeyNotFoundException, which is
        /// packed like any server error.
        /// </summary>
        public DataDictionary GetDataDictionary(string dbName, bool skipCache = false)
        {
            if (_dds.ContainsKey(dbName) && !skipCache)
            {
                return _dds[dbName];
            }

            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbName);
                var response = (ServerResponse)
                    conn.DTB_OpenByName(clientRequest.SerializeToBytes()).DeserializeFromBytes();

                ProcessResponse(dbName, response);
                return _dds[dbName];
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// Settings arrive only as part of a database-open reply, so a miss forces a fresh
        /// GetDataDictionary. If the server still sends none, a new default instance is returned
        /// without being cached, and the next call asks the server again.
        /// </summary>
        public DbSecuritySettings GetDbSecuritySettings(string dbName)
        {
            if (_dbSecuritySettings.ContainsKey(dbName))
            {
                return _dbSecuritySettings[dbName];
            }

            GetDataDictionary(dbName, true);
            if (!_dbSecuritySettings.ContainsKey(dbName))
            {
                return new DbSecuritySettings();
            }
            return _dbSecuritySettings[dbName];
        }

        public GenericSerializableHashtable<string, BoardSecurityProfile> GetSecurityProfiles()
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                return (GenericSerializableHashtable<string, BoardSecurityProfile>)
                    conn.SEC_ProfilesLoad(clientRequest.SerializeToBytes()).DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public GenericSerializableHashtable<string, BoardAuthenticationObject> GetUsers()
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                return (GenericSerializableHashtable<string, BoardAuthenticationObject>)
                    conn.SEC_AuthenticationObjectsLoad(clientRequest.SerializeToBytes()).DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public void SaveSecurity(GenericSerializableHashtable<string, BoardAuthenticationObject> users,
            GenericSerializableHashtable<string, BoardSecurityProfile> profiles,
            GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>> dbProfiles)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                conn.SEC_SecuritySave(clientRequest.SerializeToBytes(), users.SerializeToBytes(), profiles.SerializeToBytes(), dbProfiles.SerializeToBytes());
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public GenericSerializableHashtable<string, BoardDbProfile> GetDbProfiles(string dbName)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbName);
                return (GenericSerializableHashtable<string, BoardDbProfile>)
                    conn.DTB_SecurityLoad(clientRequest.SerializeToBytes()).DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// Loads the whole element list of an entity once per database and entity index and keeps
        /// it until Disconnect. Later calls, including those from GetElementsFromString, reuse the
        /// same cache object and its remembered lookups.
        /// </summary>
        private AngryBoardElementsCache GetElementsInCache(string dbName, int entityIdx)
        {
            if (_elements.ContainsKey(dbName) && _elements[dbName].ContainsKey(entityIdx))
            {
                return _elements[dbName][entityIdx];
            }

            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequestWithFilters(dbName, null);
                var response = new ElementsResponse
                {
                    Elements =
                        (List<Element>)
                            conn.NET_EntityElements(clientRequest.SerializeToBytes(), entityIdx, 0, 0,
                                SearchOption.Contains, null, false, false).DeserializeFromBytes()
                };

                if (!_elements.ContainsKey(dbName))
                {
                    _elements[dbName] = new Dictionary<int, AngryBoardElementsCache>();
                }
                // If an entry already exists it is kept, and the freshly loaded list is discarded.
                if (!_elements[dbName].ContainsKey(entityIdx))
                {
                    _elements[dbName][entityIdx] = new AngryBoardElementsCache(response);
                }

                return _elements[dbName][entityIdx];
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public ElementsResponse RetrieveElements(string dbName, int entityIdx)
        {
            return GetElementsInCache(dbName, entityIdx).ElementsResponse;
        }

        /// <summary>
        /// Resolves each string in order through the entity's cache, so the result lines up with
        /// members and repeats an element for a repeated string. The first string that matches
        /// nothing aborts the whole call with an InvalidOperationException that is not packed; an
        /// empty list returns an empty result.
        /// </summary>
        public List<Element> GetElementsFromString(string dbName, int entityIdx, List<string> members)
        {
            var entityElements = GetElementsInCache(dbName, entityIdx);
            var ret = new List<Element>();

            foreach (var elementString in members)
            {
                var element = entityElements.FindElement(elementString);
                if (element == null)
                {
                    throw new InvalidOperationException(string.Format("No member found for text '{0}'", elementString));
                }
                ret.Add(element);
            }

            return ret;
        }

        public List<string> GetDatabaseProcedures(string dbname)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbname);

                return (List<string>)conn.PRO_GetDatabaseProcedures(clientRequest.SerializeToBytes(), dbname.SerializeToBytes()).DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// Returns null on any failure, including a missing host, a server error or a procedure
        /// that fails to deserialize, instead of packing the exception.
        /// </summary>
        public Procedure LoadDatabaseProcedure(string dbname, string procedurePath)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(dbname);

                var serializedProcedure = (string)conn.PRO_LoadDatabaseProcedure(clientRequest.SerializeToBytes(), procedurePath.SerializeToBytes(), dbname.SerializeToBytes()).DeserializeFromBytes();

                var proc = SerializationHelper.DeserializeProcedureFromString(serializedProcedure);

                //Load Default Database with the database where the procedure is located.
                //Because default procedures recorded in the Database do not have a Default Database.
                if (proc.DefaultDatabase != dbname)
                {
                    proc.DefaultDatabase = dbname;
                    // When the stored default differs from dbname, every action in every row is
                    // repointed as well; when it already matches, the actions are left as loaded.
                    foreach (var act in proc.AdvancedObservableDataModel.ObservableDataModel.SelectMany(row => row.ObservableCollection))
                    {
                        act.DatabaseName = dbname;
                    }
                }

                return proc;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Message and frozen-procedure calls send an empty database name, as other session-wide
        /// requests do.
        /// </summary>
        public void DeleteMessage(Guid id)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                conn.PRO_DeleteMessage(clientRequest.SerializeToBytes(), id);
            }
            catch (Exception exception)
            {
                throw exception.PackServerException(); 
            }
        }

        public void DeleteFrozenProcedure(Guid id)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                conn.PRO_DeleteFrozenProcedure(clientRequest.SerializeToBytes(), id);
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public List<MailboxMessage> GetMessages()
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                return (List<MailboxMessage>)conn.PRO_GetMessages(clientRequest.SerializeToBytes()).DeserializeFromBytes();
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        public void UpdateCells(List<SpreadCellChangedClass> cells, CoreLayout cLayout, ClientFilters filters)
        {
            try
            {
                var conn = GetConnection();
                // The database name comes from the layout rather than from a parameter.
                var clientRequest = CreateClientRequestWithFilters(cLayout.DatabaseName, filters);

                conn.NET_DataEntry(ToBytes(clientRequest), cLayout.SerializeToBytes(), Guid.Empty, cells.ToArray().SerializeToBytes(), cLayout.AutoAlignCubeVersions, false, false);
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// Serializes through the same extension used elsewhere; the procedure calls use this short
        /// helper.
        /// </summary>
        private static byte[] ToBytes(object obj)
        {
            return obj.SerializeToBytes();
        }

        public void RunFrozenProcedure(string serializeProcedureContextToString)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                conn.PRO_RunFrozenProcedure(ToBytes(clientRequest), ToBytes(serializeProcedureContextToString));
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// Each text argument is serialized separately, while contextID is passed as a raw Guid.
        /// </summary>
        public void ReportFailedProcedure(Guid contextID, string name, string lastedit, string lastaction, string comment)
        {
            try
            {
                var conn = GetConnection();
                var clientRequest = CreateClientRequest(string.Empty);
                conn.PRO_ReportFailedProcedure(ToBytes(clientRequest), ToBytes(name), ToBytes(lastedit), ToBytes(lastaction), ToBytes(comment), contextID);
            }
            catch (Exception exception)
            {
                throw exception.PackServerException();
            }
        }

        /// <summary>
        /// This method and DeleteCheckpointProcedure call the server without a try block, so their
        /// exceptions reach the caller unpacked.
        /// </summary>
        public void UpdateCheckpointProcedure(string p)
        {
            var conn = GetConnection();
            var clientRequest = CreateClientRequest(string.Empty);
            conn.PRO_UpdateCheckPoint(ToBytes(clientRequest), ToBytes(p));
        }

        public void DeleteCheckpointProcedure(Guid guid)
        {
            var conn = GetConnection();
            var clientRequest = CreateClientRequest(string.Empty);
            // The checkpoint id is sent in its string form.
            conn.PRO_DeleteCheckPoint(ToBytes(clientRequest), ToBytes(guid.ToString()));
        }
    }
}
