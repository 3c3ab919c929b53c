/*
 * Client-side gateway through which the UI reaches the server. Each public method either packs its
 * arguments into a typed server action and runs it with ServerActionEngine.Execute against a
 * database name, or calls BEngInterface.Current for plain requests or BEngStreamInterface.Current
 * for streamed files, then unwraps the result. Most direct calls catch every exception and rethrow
 * it through ExceptionManagement.PackServerException. Connect picks the target host, fills the
 * shared BoardContext.Current with the session's rights, license and feature flags, and announces
 * the connection over the MvvmLight messenger. Disconnect announces the closing and clears the
 * connected flag of every configured host. Many writing methods first refuse to run in faulted
 * state, and capsule, screen and file methods also require design mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using BEng;
using BEng.WCF_ImplementsSender;
using BEng.WCF_ServiceObjectTypes;
using BoardBaseClasses;
using BoardCapsuleManager;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardSharedStructures.FastTrack;
using BoardSharedStructures.Security;
using BoardSharedStructures.Security.FolderEnum;
using BoardSAMLUtils;
using BoardServiceContract;
using BoardServerInterface.ServerActions;
using BoardUtilities;
using BoardUtilities.Globalization;
using ValetSharedStructures.TYPES_VLT;
using BoardServerInterface.ServerActions.Workspace;
using ViewModelUtils;
using GalaSoft.MvvmLight.Messaging;

namespace BoardServerInterface
{
    /// <summary>
    /// Static class with no instance state. Its only own field is the connect callback below.
    /// Session state lives in BoardContext.Current, ClientSettings.Default and
    /// ServiceLocator.SecurityService, which these methods read and write.
    /// </summary>
    public static class BoardServerInterface
    {
        
        /// <summary>
        /// Callback that Connect runs on the WPF dispatcher once the context has been filled, so
        /// ServerConnectedMessage reaches its listeners on the UI thread while the new BoardContext
        /// values are already readable. The callback returns null because a
        /// DispatcherOperationCallback must return an object.
        /// </summary>
        static DispatcherOperationCallback ClientConnect = new DispatcherOperationCallback(param =>
            {
                Messenger.Default.Send(new ServerConnectedMessage());
                return null;
            });

        /// <summary>
        /// The purpose of this method is to ensure that the indicated DD is the one in the BoardContext.
        ///In particular:
        ///- If you read the DD with BoardClient and than you call this this function your 
        ///  BoardClient DD will be outdated with respect to the one in the BoardContext
        ///- Screen will complain during fiters validation because the filters will not have the right DD up to date
        /// etc.
        /// </summary>
        public static void UpdateCache(DataDictionary dd, string dbName)
        {
            BoardDiagnostic.TraceEnter();
            // A null dictionary leaves the context, the cache and every screen untouched. The
            // method returns before TraceExit is written, so that trace has an enter without a
            // matching exit.
            if (dd == null)
            {
                return;
            }
            // Replacing the context entry first matters because RetrieveElements reads the
            // dictionary back with GetDataDictionary(dbName) when its caller passes none.
            // SaveInCache then stores the same object under the same database name.
            BoardContext.Current.SetDataDictionary(dbName, dd);
            dd.SaveInCache(dbName);


            // The sweep over screens runs only while a capsule is open. Without a capsule, only
            // the context and the cache are updated.
            if (BoardContext.Current.CurrentCapsule != null)
            {
                // Every screen drops its active count selection for this database and keeps the
                // entries of other databases. Example: with entries for "Sales" and "HR",
                // UpdateCache(dd, "Sales") leaves only "HR". The ContainsKey test avoids calling
                // Remove on a missing key.
                foreach (Screen screen in BoardContext.Current.GetAllScreens())
                {
                    if (screen.Filters.ActiveCountSelection.ContainsKey(dbName))
                        screen.Filters.ActiveCountSelection.Remove(dbName);
                }
            }
            BoardDiagnostic.TraceExit();
        }

        /// <summary>
        /// Notifies the server when a screen has been closed.
        /// </summary>
        public static void ScreenClosed(Guid ScreenID, string dbName)
        {
            try
            {
                // Only the screen id goes into the parameters. dbName selects the database the
                // action runs against and is not part of the payload.
                ScreenClosedAction action = new ScreenClosedAction
                {
                    InputParams = new ScreenClosedParams { ScreenID = ScreenID },
                };
                ServerActionEngine.Execute(action, dbName);
            }
            catch (Exception e)
            {
                // Any failure, including one raised inside ServerActionEngine, is rethrown as the
                // packed server exception. On success the method returns nothing and leaves no
                // local state changed.
                throw ExceptionManagement.PackServerException(e);
            }
        }


        public static bool SaveToolboxCustomization(string toolbox)
        {
            // The toolbox string is sent as given, and the server's answer comes back in a
            // BoolWrapper. The action runs under the literal name "N/A" instead of a
            // caller-supplied database. There is no try/catch, so errors reach the caller exactly
            // as ServerActionEngine raises them.
            SaveToolboxCustomizationAction action = new SaveToolboxCustomizationAction
            {
                InputParams = new ToolboxCustomizationParams { Toolbox = toolbox },
            };
            BoolWrapper response = (BoolWrapper)ServerActionEngine.Execute(action, "N/A");
            return response.Value;
        }

        public static bool SaveColorCustomization(string colors)
        {
            // Same pattern as SaveToolboxCustomization, for the colors string: it runs under
            // "N/A", returns the server's boolean and does not repack errors.
            SaveColorCustomizationAction action = new SaveColorCustomizationAction
            {
                InputParams = new ColorCustomizationParams { Colors = colors },
            };
            BoolWrapper response = (BoolWrapper)ServerActionEngine.Execute(action, "N/A");
            return response.Value;
        }

        public static DataDictionary AskDataDictionary(string dbName)
        {
            // The action carries no parameters, so the database is chosen by dbName alone. The
            // dictionary is read from the DD field of the ServerResponse.
            AskDataDictionaryAction action = new AskDataDictionaryAction
            {
            };
            ServerResponse response = (ServerResponse)ServerActionEngine.Execute(action, dbName);
            // The returned dictionary is not stored here. UpdateCache is the method that places a
            // dictionary into the context and the cache.
            return response.DD;
        }

        /// <summary>
        /// Asks the cluster service of a remote host which server address to use for the current
        /// user. The service is reached five ports above the host's base port: BasePort 8000 gives
        /// 8005. Any failure, such as an unreachable service, yields null, which Connect treats as
        /// "use the host as given".
        /// </summary>
        private static GetServerAddressResponse GetHostToConnectTo(HostDescription host, ClientRequest request)
        {
            try
            {
                RemoteClusterService svc = new RemoteClusterService(host.Host, host.BasePort + 5);
                // The user name is resolved for this particular host before it is sent to the
                // cluster service.
                string username = BoardContext.Current.GetCurrentUsername(host);
                return svc.GetServerAddress(new GetServerAddressRequest { UserName = username });
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Connect follows a set order. It picks the final host (following a cluster redirection
        /// for remote hosts), initialises the in-process server for a local host, calls
        /// NET_Connect, copies the response into BoardContext.Current and
        /// ServiceLocator.SecurityService, and then notifies the UI. The same response is returned
        /// to the caller. Every exception, including those rethrown from the culture retry, leaves
        /// through PackServerException.
        /// </summary>
        public static ConnectResponse Connect(string machineCookie, bool isOffice, HostDescription host)
        {
            try
            {
                // The request has no database. The same request object serves both the redirection
                // query and both NET_Connect attempts.
                ClientRequest clientReq = ClientRequest.CreateRequest(string.Empty, false);
                // The redirection flags are cleared up front, so a redirection from an earlier
                // Connect does not survive a connection made directly.
                BoardContext.Current.RedirectedConnection = false;
                BoardContext.Current.RedirectedHostName = string.Empty;

                if (host.IsRemoteHost)
                {
                    GetServerAddressResponse redirection;
                    redirection = GetHostToConnectTo(host, clientReq);
                    if (redirection != null)
                    {
                        BoardContext.Current.RedirectedConnection = true;
                        // The local variable is reassigned to the result of Cloner.Clone before
                        // its address and port are overwritten. The edits therefore land on that
                        // result and not directly on the HostDescription the caller passed in.
                        host = Cloner.Clone(host);
                        host.Host = redirection.Address;
                        host.BasePort = redirection.Port;
                        // RedirectedHostName is set only when the redirection names a slave.
                        // Otherwise it stays empty even though RedirectedConnection is now true.
                        if (!string.IsNullOrEmpty(redirection.SlaveName))
                        {
                            BoardContext.Current.RedirectedHostName = redirection.SlaveName;
                        }
                    }
                }

                // From here on, the possibly redirected host is read from the context. That
                // includes the local-host test just below and the IsConnected flag set after the
                // connect.
                BoardContext.Current.SelectedHost = host;

                // For a local host the server is initialised in-process with the license file from
                // ServerSettings before the connect call. Remote hosts skip this step.
                if (!BoardContext.Current.SelectedHost.IsRemoteHost)
                {
                    BEng.Net_Interface.NET_ServerInitialize(ServerSettings.Default.LicenseFile);
                }

                // An empty cookie leaves the stored MachineCookie as it was. Either way, the
                // stored value is replaced by response.MachineCookie after a successful connect.
                if (!string.IsNullOrEmpty(machineCookie))
                {
                    BoardContext.Current.MachineCookie = machineCookie;
                }

                ConnectResponse response = null;
                try
                {
                    // The first attempt sends the full current culture, for example "pt-BR",
                    // together with the client license switches and the globalization language
                    // from ClientSettings.
                    response = BEngInterface.Current.NET_Connect(clientReq, isOffice, false, BoardContext.Current.ClientLicense.License, BoardContext.Current.ClientLicense.MDBenabled, BoardContext.Current.ClientLicense.RDBenabled, BoardContext.Current.ClientLicense.MSOfficeForAll, BoardContext.Current.ClientLicense.MobileForAll, ClientSettings.Default.EntityGlobalizationLanguage, 0f, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch (Exception ex)
                {
                    // The retry is considered only for a BoardServerException, and only when its
                    // second-level inner exception (InnerException.InnerException) is a
                    // CultureNotFoundException. Both inner levels must be non-null for the test to
                    // pass.
                    if (ex is BoardServerException)
                    {
                        //this is achieved when we connect to a big beng machine
                        if ((((BoardServerException)ex).InnerException != null) &&
                            (((BoardServerException)ex).InnerException.InnerException != null) &&
                             ((BoardServerException)ex).InnerException.InnerException is System.Globalization.CultureNotFoundException)
                        {
                            // The retry sends the neutral culture built from
                            // TwoLetterISOLanguageName, so "pt-BR" becomes "pt" and "it-IT"
                            // becomes "it". If this second call fails too, its exception goes
                            // straight to the outer catch and is packed.
                            response = BEngInterface.Current.NET_Connect(clientReq, isOffice, false, BoardContext.Current.ClientLicense.License, BoardContext.Current.ClientLicense.MDBenabled, BoardContext.Current.ClientLicense.RDBenabled, BoardContext.Current.ClientLicense.MSOfficeForAll, BoardContext.Current.ClientLicense.MobileForAll, ClientSettings.Default.EntityGlobalizationLanguage, 0f, new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName));
                        }
                        else
                        {
                            // Any other server exception is rethrown unchanged here and packed by
                            // the outer catch.
                            throw ex;
                        }
                    }
                    else
                    {
                        throw ex;
                    }
                }

                // From here on, the response is copied field by field into the shared context.
                // These values carry the session's rights (the Deny flags and IsAdministrator),
                // license type, feature switches and folder rights.
                BoardContext.Current.ServerCultureInfo = response.ServerCultureInfo;
                BoardContext.Current.IsBigBeng = response.IsBigBeng;
                BoardContext.Current.MachineCookie = response.MachineCookie;
                BoardContext.Current.CrawlerStatus = response.CrawlerStatus;
                BoardContext.Current.DenyLayout = response.DenyLayout;
                BoardContext.Current.DenySelect = response.DenySelect;
                BoardContext.Current.DenyExportAndPrint = response.DenyExportAndPrint;
                BoardContext.Current.DenyProcedureEditing = response.DenyProcedureEditing;
                BoardContext.Current.IsBroadcastingEnabled = response.IsBroadcastingEnabled;
                BoardContext.Current.IsAdministrator = response.IsAdmin;
                // A new ObservableCollection is built from the response list, so the context holds
                // its own collection object rather than the response's list.
                BoardContext.Current.AvailableDatabases = new ObservableCollection<string>(response.AvailableDatabases);
                BoardContext.Current.AssignedLicenseType = response.License;
                BoardContext.Current.BackupDirectory = response.BackupDirectory;
                // The connected flag is set on SelectedHost, the possibly redirected host chosen
                // above. DisconnectCore later clears the flag on the hosts in
                // ClientSettings.Default.Hosts.
                BoardContext.Current.SelectedHost.IsConnected = true;

                // Every successful Connect starts a new SessionID, even a reconnection to the same
                // host.
                BoardContext.Current.SessionID = Guid.NewGuid();
                BoardContext.Current.UserProfileCulture = response.UserCapsuleLanguage;
                BoardContext.Current.BeamEnabled = response.BeamEnabled;
                BoardContext.Current.NexelEnabled = response.NexelEnabled;
                BoardContext.Current.BlockStatisticalFunctionsEnablingProp = response.BlockStatisticalFunctionsEnablingProp;
                BoardContext.Current.ClusteringEnabled = response.ClusteringEnabled;
                BoardContext.Current.CorporateColors = response.CorporateColors;
                BoardContext.Current.ToolboxCustomization = response.ToolboxCustomization;
                BoardContext.Current.AllowCorporateIdentityDesign = response.AllowCorporateIdentityDesign;
                BoardContext.Current.AllowValet = response.AllowValet;
                BoardContext.Current.FolderAccessRights = response.FolderRights;
                BoardContext.Current.IsSecurityFolderProfileEnabled = response.IsSecurityFolderProfileEnabled;
                // The password policy from the response goes to the security service instead of
                // the context: the forced change after login, the old passwords and the
                // ManagePassword flag.
                ServiceLocator.SecurityService.NeedForceNewPassword = response.ForceNewPasswordAfterLogin;
                ServiceLocator.SecurityService.LastUsedPasswords = response.OldPasswords;
                ServiceLocator.SecurityService.ManagePassword = response.ManagePassword;
                
                // Application.Current is null when no WPF Application object exists. In that case
                // no ServerConnectedMessage is sent, but the context is still filled and the
                // response is returned.
                if (Application.Current != null)
                {
                    // Invoke is synchronous, and Send is the highest dispatcher priority, so
                    // Connect returns only after the callback has sent the message on the UI
                    // thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ClientConnect, null);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions from every step above are packed here, including NET_ServerInitialize
                // and the rethrown culture failures. Context values assigned before the failure,
                // such as SelectedHost and the redirection flags, keep their new values.
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ConnectResponse Connect(bool isOffice, HostDescription host)
        {
            // Overload without a machine cookie. The context keeps its stored cookie until a
            // successful response replaces it.
            return Connect(string.Empty, isOffice, host);
        }

        public static void Disconnect()
        {
            // When a WPF application exists, the closing is announced on the UI thread before the
            // connection is dropped. Otherwise the disconnect runs directly without a message.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                    (DispatcherOperationCallback)delegate
                    {
                        try
                        {
                            // If a listener throws, the finally block still runs DisconnectCore,
                            // and the listener's exception then propagates out of Invoke to the
                            // caller of Disconnect.
                            Messenger.Default.Send(new ServerDisconnectingMessage());
                        }
                        finally
                        {
                            DisconnectCore();
                        }
                        return null;
                    }, null);
            }
            else
            {
                DisconnectCore();
            }

        }
        
        /// <summary>
        /// Errors from NET_Disconnect are swallowed, so the host flags below are reset even when
        /// the server call fails. Every configured host, not only SelectedHost, ends up marked as
        /// not connected.
        /// </summary>
        private static void DisconnectCore()
        {
            try
            {
                BEngInterface.Current.NET_Disconnect(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception)
            {
            }
            foreach (HostDescription host in ClientSettings.Default.Hosts)
            {
                host.IsConnected = false;
            }
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static LayoutResponse ExecuteLayoutToPivotTable(CoreLayout coreLayout, string dbName, 
            ClientFilters filters, global::BoardServerInterface.ServerActions.ActionSource source, 
            string screenName, string capsulePath, Guid ScreenID)
        {
            // The action comes with its own InputParams object. The casts assume it is an
            // ExecuteLayoutParams, and a different type would raise InvalidCastException. Unlike
            // the direct BEngInterface calls, this method adds no PackServerException wrapping.
            ExecuteLayoutActionPivotTable action = new ExecuteLayoutActionPivotTable();
            action.Source = source;
            ((ExecuteLayoutParams)action.InputParams).ScreenName = screenName;
            ((ExecuteLayoutParams)action.InputParams).CapsulePath = capsulePath;
            ((ExecuteLayoutParams)action.InputParams).CoreLayout = coreLayout;
            ((ExecuteLayoutParams)action.InputParams).Filters = filters;
            ((ExecuteLayoutParams)action.InputParams).ScreenID = ScreenID;

            return (LayoutResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static LayoutResponse FlowExecuteLayoutToPivotTable(CoreLayout coreLayout, string dbName, ClientFilters filters, global::BoardServerInterface.ServerActions.ActionSource source, string ProcedureName, string ServerSideProcedureUserName, Guid ScreenID)
        {
            // Flow variant: the run is identified by procedure name and server-side procedure user
            // instead of screen name and capsule path. Layout, filters and source are set as in
            // the screen variants.
            Flow_ExecuteLayoutAction action = new Flow_ExecuteLayoutAction();
            action.Source = source;
            ((ExecuteFlowLayoutParams)action.InputParams).ProcedureName = ProcedureName;
            ((ExecuteFlowLayoutParams)action.InputParams).ServerSideProcedureUserName = ServerSideProcedureUserName;
            ((ExecuteFlowLayoutParams)action.InputParams).CoreLayout = coreLayout;
            ((ExecuteFlowLayoutParams)action.InputParams).Filters = filters;

            return (LayoutResponse)ServerActionEngine.Execute(action, dbName);

        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static LayoutResponse ExecuteLayoutToSpread(CoreLayout coreLayout, Guid controlID, string dbName, 
            ClientFilters filters, global::BoardServerInterface.ServerActions.ActionSource source, string screenName, 
            string capsulePath, Guid ScreenID)
        {
            // Spread variant: besides the screen and capsule data, it also sends the control id of
            // the target spread.
            ExecuteLayoutAction action = new ExecuteLayoutAction
            {
                Source = source,
            };
            ((ExecuteLayoutParams)action.InputParams).CoreLayout = coreLayout;
            ((ExecuteLayoutParams)action.InputParams).Filters = filters;
            ((ExecuteLayoutParams)action.InputParams).ScreenName = screenName;
            ((ExecuteLayoutParams)action.InputParams).CapsulePath = capsulePath;
            ((ExecuteLayoutParams)action.InputParams).ControlID = controlID;
            ((ExecuteLayoutParams)action.InputParams).ScreenID = ScreenID;

            // The elapsed time is measured on the client around the whole Execute call, so it
            // includes transfer and waiting as well as server work. It is stored in the response's
            // ServerExecutionTime: a call returning 1.25 s after the start gives 00:00:01.25.
            DateTime clientExecute = DateTime.Now;
            LayoutResponse response = (LayoutResponse)ServerActionEngine.Execute(action, dbName);
            response.ServerExecutionTime = DateTime.Now.Subtract(clientExecute);
            return response;
        }

        public static GenericSerializableHashtable<Guid, LayoutResponse> ExecuteMultipleLayoutToSpread(string dbName,
            GenericSerializableHashtable<Guid, ExecuteLayoutArgument> layouts, 
            BoardSharedStructures.ClientFilters filters, string screenName,
            string capsulePath, Guid masterId, Guid ScreenID)
        {
            // Several layouts are sent in one action as a table keyed by Guid. They all share the
            // same filters, screen, capsule, master id (CliLayMasterGuid) and screen id. The
            // returned table is keyed by Guid as well.
            ExecuteMultipleLayoutsAction action = new ExecuteMultipleLayoutsAction();
            ((ExecuteMultipleLayoutParams)action.InputParams).Layouts = layouts;
            ((ExecuteMultipleLayoutParams)action.InputParams).Filters = filters;
            ((ExecuteMultipleLayoutParams)action.InputParams).ScreenName = screenName;
            ((ExecuteMultipleLayoutParams)action.InputParams).CapsulePath = capsulePath;
            ((ExecuteMultipleLayoutParams)action.InputParams).CliLayMasterGuid = masterId;
            ((ExecuteMultipleLayoutParams)action.InputParams).ScreenID = ScreenID;

            return (GenericSerializableHashtable<Guid, LayoutResponse>)ServerActionEngine.Execute(action, dbName);
        }

        public static GenericSerializableHashtable<Guid, LayoutResponse> ExecuteMultipleSyncLayoutToSpread(string dbName,
            GenericSerializableHashtable<Guid, CoreLayout> layouts,
            BoardSharedStructures.ClientFilters filters, string screenName,
            string capsulePath, Guid masterId, Guid ScreenID)
        {
            // Synchronised variant: it carries CoreLayout values directly instead of
            // ExecuteLayoutArgument wrappers. Otherwise it is filled like the non-sync action.
            ExecuteMultipleSyncLayoutsAction action = new ExecuteMultipleSyncLayoutsAction();
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).Layouts = layouts;
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).Filters = filters;
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).ScreenName = screenName;
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).CapsulePath = capsulePath;
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).CliLayMasterGuid = masterId;
            ((ExecuteMultipleSyncLayoutParams)action.InputParams).ScreenID = ScreenID;

            DateTime clientExecute = DateTime.Now;
            GenericSerializableHashtable<Guid, LayoutResponse> response = (GenericSerializableHashtable<Guid, LayoutResponse>)ServerActionEngine.Execute(action, dbName);
            // All entries share one start time, but each difference is taken when the loop reaches
            // that entry. Entries visited later get a slightly larger ServerExecutionTime than
            // earlier ones.
            foreach(LayoutResponse lres in response.Values)
            {
                lres.ServerExecutionTime = DateTime.Now.Subtract(clientExecute);
            }
            return response;
        }

        public static void SaveBLOBFile(string dbName, Stream file, ClientFilters filters, CoreLayout layout, SpreadCellChangedClass cell)
        {
            // Overload that passes null as the BLOBType.
            SaveBLOBFile(dbName, file, filters, layout, cell, null);
        }

        public static void SaveBLOBFile(string dbName, Stream file, ClientFilters filters, CoreLayout layout, SpreadCellChangedClass cell, BLOBType blobToSave)
        {
            try
            {
                // Each write uses a new request Guid. The file stream goes out inside
                // BLOBFileWriteInfo and is not disposed here, so the caller still owns it and must
                // close it.
                BEngStreamInterface.Current.NET_SetBLOBtoDatabase(new BLOBFileWriteInfo(ClientRequestWithFilters.CreateRequest(dbName, filters, Guid.NewGuid()), file, layout, cell, blobToSave));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static MemoryStream GetBLOBFile(string dbName, BLOBType blobFile)
        {
            try
            {
                // The BLOB is located by database and BLOBType. ToMemoryStream copies the server
                // stream into a local MemoryStream, which the caller receives.
                BLOBFileInfo file = BEngStreamInterface.Current.NET_GetBLOBfromDatabase(new BLOBFileRequest(dbName, blobFile));
                return file.Stream.ToMemoryStream();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static MemoryStream GetBLOBFile(string fileName)
        {
            try
            {
                // Same as the database overload, but the BLOB is located by file name only,
                // without a database.
                BLOBFileInfo file = BEngStreamInterface.Current.NET_GetBLOBfromFileName(new BLOBFileNameRequest(fileName));
                return file.Stream.ToMemoryStream();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<MailboxMessage> GetMessages()
        {
            try
            {
                // Progress watching is switched off on the request before the call, as in the
                // other mailbox and procedure helpers.
                ClientRequest req = ClientRequest.EmptyRequest;
                req.WatchProgress = false;
                List<MailboxMessage> list = BEngInterface.Current.PRO_GetMessages(req);
                // A null list is returned as null. Lists with zero or one message are returned as
                // they came. Longer lists are sorted in place with MessageComparer before they are
                // returned.
                if (list != null && list.Count > 1)
                {
                    list.Sort(new MessageComparer());
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteMessage(Guid id)
        {
            try
            {
                // The message is removed by its Guid. There is no return value, so failures show
                // up only as the packed exception.
                ClientRequest req = ClientRequest.EmptyRequest;
                req.WatchProgress = false;
                BEngInterface.Current.PRO_DeleteMessage(req, id);

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<DataReaderFile> GetBatchFiles(string dbName)
        {
            GetBatchFilesAction action = new GetBatchFilesAction { };
            // The batch-file list comes back inside a GenerciListWrapper and is unwrapped here.
            // Errors are not repacked.
            GenerciListWrapper<DataReaderFile> res = (GenerciListWrapper<DataReaderFile>)ServerActionEngine.Execute(action, dbName);
            return res.List;
        }

        public static void ReportFailedProcedure(Guid contextID, string name, string lastedit, string lastaction, string comment)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;

                // The procedure name, last edit, last action and user comment are sent as given,
                // tied to contextID, on a request with progress watching off.
                BEngInterface.Current.PRO_ReportFailedProcedure(request, name, lastedit, lastaction, comment, contextID);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ActionResponse ClusterSlaveUploadToMaster(string dbName, string procedureName, string serverSideProcedureUserName)
        {
            // Direct call without a try/catch: exceptions from the server call reach the caller
            // unpacked. The server's ActionResponse is returned as is.
            return BEngInterface.Current.FLW_ClusterSlaveUploadToMaster(ClientRequest.CreateRequest(dbName), procedureName, serverSideProcedureUserName);
        }

        public static ActionResponse ExecuteValetProcedure(string dbName, string fileToLoad, string protocol, bool cubeReplace, string Encoding)
        {
            // Same as the cluster upload: a direct call on a database request, with errors not
            // repacked. cubeReplace and Encoding are forwarded unchanged.
            return BEngInterface.Current.FLW_ValetDetectAndBlend(ClientRequest.CreateRequest(dbName), fileToLoad, protocol, cubeReplace, Encoding);
        }

        public static void DeleteCheckpointProcedure(Guid id)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;

                // Checkpoint calls send the Guid as its default string form, 32 hex digits in
                // hyphenated groups, rather than as a Guid.
                BEngInterface.Current.PRO_DeleteCheckPoint(request, id.ToString());
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string GetCheckpointProcedure(Guid id)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;
                // Returns the checkpoint content as the server gives it, addressed by the Guid's
                // string form.
                return BEngInterface.Current.PRO_GetCheckPoint(request, id.ToString());
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void UpdateCheckpointProcedure(string context)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;

                // The update takes the whole context string and no separate id.
                BEngInterface.Current.PRO_UpdateCheckPoint(request, context);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteFrozenProcedure(Guid id)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;

                // Frozen-procedure calls send the Guid itself, unlike the checkpoint calls, which
                // send its string form.
                BEngInterface.Current.PRO_DeleteFrozenProcedure(request, id);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string GetFrozenProcedure(Guid id)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;

                // Returns the frozen procedure's content as a string, with progress watching off
                // on the request.
                return BEngInterface.Current.PRO_GetFrozenProcedure(request, id);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void RunFrozenProcedure(string context)
        {
            try
            {
                // Unlike the neighbouring get and delete calls, this request keeps EmptyRequest's
                // default WatchProgress.
                ClientRequest request = ClientRequest.EmptyRequest;

                BEngInterface.Current.PRO_RunFrozenProcedure(request, context);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveCapsuleProcedure(string capsulePath, string procedurePath, string procedure)
        {
            // In faulted state the save is refused before any server call. The Critical
            // BoardClientException is thrown outside the try block, so it reaches the caller as is
            // and is not repacked. The same guard opens many writing methods below.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                // The procedure is saved under the capsule path and procedure path, on a request
                // with no database.
                BEngInterface.Current.PRO_SaveCapsuleProcedure(request, capsulePath, procedurePath, procedure);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveSQLFederator(FastTrackConfiguration configuration, string targetDatabaseName, string name)
        {
            // The SQL federator methods pass straight through to the FTK server calls without
            // repacking errors. Save targets a database request built with false as second
            // argument. Load, protocol listing and removal use EmptyRequest.
            BEngInterface.Current.FTK_FastTrackSave(ClientRequest.CreateRequest(targetDatabaseName, false), configuration, name);
        }

        public static FastTrackConfiguration LoadSQLFederator(string name)
        {
            return BEngInterface.Current.FTK_FastTrackLoad(ClientRequest.EmptyRequest, name);
        }

        public static List<string> GetSQLFederatorProtocols()
        {
            return BEngInterface.Current.FTK_FastTrackLoadProtocols(ClientRequest.EmptyRequest);
        }

        public static bool RemoveSQLFederatorProtocol(string name)
        {
            // Returns the server's boolean for removing the named protocol.
            return BEngInterface.Current.FTK_FastTrackRemove(ClientRequest.EmptyRequest, name);
        }

        public static List<BeamScenarioModel> GetBeamScenarios(string dbname)
        {
            // The BEAM scenario and clustering methods below are plain pass-throughs on a request
            // for the given database, with no error packing. The Remove methods return the
            // server's boolean. The Load*Results methods return the results as a string.
            return BEngInterface.Current.BEAM_PredictiveScenariosLoad(ClientRequest.CreateRequest(dbname));
        }

        public static void SaveBeamScenario(BeamScenarioModel beamScenario, string dbName, string scenarioName)
        {
            BEngInterface.Current.BEAM_PredictiveScenarioSave(ClientRequest.CreateRequest(dbName), beamScenario, scenarioName);
        }

        public static bool RemoveBeamScenario(string dbname, string name)
        {
            return BEngInterface.Current.BEAM_PredictiveScenarioRemove(ClientRequest.CreateRequest(dbname), name);
        }

        public static void RenameBeamScenario(string dbname, string oldName, string newName)
        {
            BEngInterface.Current.BEAM_PredictiveScenarioRename(ClientRequest.CreateRequest(dbname), oldName, newName);
        }

        public static string LoadBeamScenarioResults(string dbname, string name)
        {
            return BEngInterface.Current.BEAM_PredictiveScenariosLoadResults(ClientRequest.CreateRequest(dbname), name);
        }

        public static List<BeamClusteringModel> GetBeamClusterings(string dbname)
        {
            return BEngInterface.Current.BEAM_ClusteringsLoad(ClientRequest.CreateRequest(dbname));
        }

        public static void SaveBeamClustering(BeamClusteringModel beamScenario, string dbName, string scenarioName)
        {
            // The clustering model is saved under scenarioName; apart from the model type, this
            // mirrors SaveBeamScenario.
            BEngInterface.Current.BEAM_ClusteringSave(ClientRequest.CreateRequest(dbName), beamScenario, scenarioName);
        }

        public static bool RemoveBeamClustering(string dbname, string name)
        {
            return BEngInterface.Current.BEAM_ClusteringRemove(ClientRequest.CreateRequest(dbname), name);
        }

        public static void RenameBeamClustering(string dbname, string oldName, string newName)
        {
            BEngInterface.Current.BEAM_ClusteringRename(ClientRequest.CreateRequest(dbname), oldName, newName);
        }

        public static string LoadBeamClusteringResults(string dbname, string name)
        {
            return BEngInterface.Current.BEAM_ClusteringsLoadResults(ClientRequest.CreateRequest(dbname), name);
        }
        public static void SaveDatabaseFederator(string dbname, string federator)
        {
            // Faulted-state guard before the federator is written. The federator itself is sent as
            // a string.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            try
            {
                BEngInterface.Current.DTB_SaveDatabaseFederator(ClientRequest.CreateRequest(dbname), federator);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string LoadDatabaseFederator(string dbname)
        {
            try
            {
                // Reads the federator string for the database, repacking errors like the save.
                return BEngInterface.Current.DTB_LoadDatabaseFederator(ClientRequest.CreateRequest(dbname));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveDatabaseProcedure(string dbname, string procedurePath, string procedure)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            try
            {
                // The database name is sent twice: once to build the request and once as an
                // explicit argument next to the procedure path.
                BEngInterface.Current.PRO_SaveDatabaseProcedure(ClientRequest.CreateRequest(dbname), procedurePath, dbname, procedure);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string LoadDatabaseProcedure(string dbname, string procedurePath)
        {
            // The params' Path field is set to the database name, not to a file path. The
            // procedure text is read from the returned StringWrapper.
            LoadDatabaseProcedureAction action = new LoadDatabaseProcedureAction { };
            ((ProcedureParams)action.InputParams).Path = dbname;
            ((ProcedureParams)action.InputParams).ProcedurePath = procedurePath;
            StringWrapper res = (StringWrapper)ServerActionEngine.Execute(action, dbname);
            return res.String;
        }

        public static string LoadCapsuleProcedure(string path, string procedurePath)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;

                // Capsule procedures are addressed by capsule path plus procedure path on a
                // request with no database.
                return BEngInterface.Current.PRO_LoadCapsuleProcedure(request, path, procedurePath);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteDatabaseProcedure(string dbName, string procedurePath)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbName);

                // Database procedures use a request for the database and repeat dbName as an
                // argument after the procedure path.
                BEngInterface.Current.PRO_DeleteDatabaseProcedure(request, procedurePath, dbName);

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteCapsuleProcedure(string path, string procedurePath)
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;

                // Mirrors the capsule save, with the same capsule-path and procedure-path pair.
                BEngInterface.Current.PRO_DeleteCapsuleProcedure(request, path, procedurePath);

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<string> GetDatabaseProcedures(string dbname)
        {
            GetDatabaseProceduresAction action = new GetDatabaseProceduresAction { };
            // Procedure names come back in a GenerciListWrapper of strings, and errors are not
            // repacked.
            GenerciListWrapper<string> res = (GenerciListWrapper<string>)ServerActionEngine.Execute(action, dbname);
            return res.List;

        }

        public static List<UserSelection> Script_GetFiltersFromScript(string db, string[] Coordinates)
        {
            try
            {
                // The script helpers tag their request with the fixed description "Layout Script
                // Test". This one forwards the coordinate array and returns the server's list of
                // UserSelection.
                return BEngInterface.Current.XLS_GetFiltersFromScript(ClientRequest.CreateRequest(db, "Layout Script Test", false), Coordinates);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static LayoutResponse Script_GetLayoutResponse(string db, string query)
        {
            try
            {
                // Sends the query text on a "Layout Script Test" request and returns the server's
                // LayoutResponse.
                return BEngInterface.Current.NET_GetLayoutResponse(ClientRequest.CreateRequest(db, "Layout Script Test", false), query, true);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }
        /// <summary>
        /// Writes bytes to filePath and replaces any file already there. Null input returns false
        /// and leaves an existing file untouched. An empty array still creates an empty file and
        /// returns true.
        /// </summary>
        private static bool WriteBytes(string filePath, byte[] bytes)
        {
            if (bytes == null)
            {
                return false;
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // The FileStream is closed by the using block, after the explicit Flush, before true
            // is returned.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
            return true;
        }

        public static int InsertNewElement(string dbName, ATONewElement newElement)
        {
            try
            {
                // The new element goes in the params' Elements field. The server answers with the
                // index it assigned to the element.
                InsertNewElementAction action = new InsertNewElementAction { };
                ((InsertNewElementActionParams)action.InputParams).Elements = newElement;
                NewElementIdxServerResponse response = (NewElementIdxServerResponse)ServerActionEngine.Execute(action, dbName);
                return response.NewElementIdx;
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void EditElementDescription(string dbName, int entityIdx, int elementIdx, string description)
        {
            try
            {
                // The element is addressed by entity index and element index, and only its
                // description is changed.
                EditElementDescriptionAction action = new EditElementDescriptionAction { };
                ((EditElementDescriptionActionParams)action.InputParams).EntityIdx = entityIdx;
                ((EditElementDescriptionActionParams)action.InputParams).ElementIdx = elementIdx;
                ((EditElementDescriptionActionParams)action.InputParams).Description = description;
                ServerActionEngine.Execute(action, dbName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static CoreLayout CrawlerGetLayout(string dbName, int entityIdx)
        {
            try
            {
                // Both crawler calls send Guid.Empty as their Guid argument, together with the
                // database request and the entity index.
                return BEngInterface.Current.CRW_GetLayout(ClientRequest.CreateRequest(dbName), Guid.Empty, entityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static UserSelection CrawlerGetSelect(string dbName, int entityIdx, int elementIdx)
        {
            try
            {
                // Asks for the selection of one element of one entity, returned as a
                // UserSelection.
                return BEngInterface.Current.CRW_GetSelect(ClientRequest.CreateRequest(dbName), Guid.Empty, entityIdx, elementIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static int LockCapsule(string capsulePath)
        {
            try
            {
                // Returns the server's integer result for the capsule lock unchanged.
                return BEngInterface.Current.CPS_LockCapsule(ClientRequest.EmptyRequest, capsulePath);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }


        public static void UnlockCapsule(string capsulePath)
        {
            try
            {
                BEngInterface.Current.CPS_UnlockCapsule(ClientRequest.EmptyRequest, capsulePath);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }


        public static void LockScreen(string capsulePath, Guid screenGuid, DateTime deserializerdDateTime)
        {
            try
            {
                // The DateTime sent here has the same meaning as the DeserializeDateTime that
                // GetScreen hands back through its out parameter.
                BEngInterface.Current.CPS_LockScreen(ClientRequest.EmptyRequest, capsulePath, screenGuid, deserializerdDateTime);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void UnlockScreen(string capsulePath, Guid screenGuid)
        {
            try
            {
                // The unlock needs only the capsule path and screen Guid, without the time the
                // lock carried.
                BEngInterface.Current.CPS_UnlockScreen(ClientRequest.EmptyRequest, capsulePath, screenGuid);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void CheckScreenHasNewVersion(string capsulePath, Guid screenGuid, DateTime clientOpenedTime)
        {
            try
            {
                // There is no return value, so any outcome of the check can reach the caller only
                // as the packed exception.
                BEngInterface.Current.CPS_CheckScreenHasNewVersion(ClientRequest.EmptyRequest, capsulePath, screenGuid, clientOpenedTime);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void LockCapsuleProcedure(string capsulePath, string coreProcedureName, string coreProcedureDescription, DateTime deserializerdDateTime)
        {
            try
            {
                // Procedure locks are keyed by capsule path, procedure name and description, and
                // carry a deserialization time like screen locks.
                BEngInterface.Current.CPS_LockProcedure(ClientRequest.EmptyRequest, capsulePath, coreProcedureName, coreProcedureDescription, deserializerdDateTime);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void UnlockCapsuleProcedure(string capsulePath, string coreProcedureName, string coreProcedureDescription)
        {
            try
            {
                // The unlock repeats the name and description pair used for the lock, without the
                // time.
                BEngInterface.Current.CPS_UnlockProcedure(ClientRequest.EmptyRequest, capsulePath, coreProcedureName, coreProcedureDescription);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static SelectResponse ExecuteSelection(ClientFilters filters, string dbName, global::BoardServerInterface.ServerActions.ActionSource source)
        {
            // Overload that passes 0 as crossSparsityEntityIdx.
            return ExecuteSelection(filters, dbName, 0, source);
        }

        public static SelectResponse ExecuteSelection(ClientFilters filters, string dbName, int crossSparsityEntityIdx, global::BoardServerInterface.ServerActions.ActionSource source)
        {
            // The source goes on the action itself. Filters and cross-sparsity entity go in
            // ExecuteSelectionParams. The result is cast to SelectResponse.
            ExecuteSelectionAction action = new ExecuteSelectionAction
            {
                Source = source,
            };
            ((ExecuteSelectionParams)action.InputParams).Filters = filters;
            ((ExecuteSelectionParams)action.InputParams).CrossSparsityEntityIdx = crossSparsityEntityIdx;
            return (SelectResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static UserSelectionList ExecuteCutIronSelection(ClientFilters filters, string dbName, int EntityIdx, string CubeName, string Word, int Distance, bool KeepMode, global::BoardServerInterface.ServerActions.ActionSource source)
        {
            // Each argument is copied one-to-one into ExecuteCutIronSelectionParams. The result is
            // cast to UserSelectionList rather than SelectResponse.
            ExecuteCutIronSelectionAction action = new ExecuteCutIronSelectionAction
            {
                Source = source,
            };

            ((ExecuteCutIronSelectionParams)action.InputParams).CubeName = CubeName;
            ((ExecuteCutIronSelectionParams)action.InputParams).Distance = Distance;
            ((ExecuteCutIronSelectionParams)action.InputParams).EntityIdx = EntityIdx;
            ((ExecuteCutIronSelectionParams)action.InputParams).Filters = filters;
            ((ExecuteCutIronSelectionParams)action.InputParams).KeepMode = KeepMode;
            ((ExecuteCutIronSelectionParams)action.InputParams).Word = Word;

            return (UserSelectionList)ServerActionEngine.Execute(action, dbName);
        }

        public static SelectResponse ResetAllSelection(string dbName, global::BoardServerInterface.ServerActions.ActionSource source)
        {
            // The reset carries only the source and the database, with no filters.
            ResetAllSelectionAction action = new ResetAllSelectionAction
            {
                Source = source,
            };
            return (SelectResponse)ServerActionEngine.Execute(action, dbName);
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static SelectResponse ExecuteSelectionTo(ClientFilters filters, int entityIdx, string dbName, bool crossSparsitySelect, global::BoardServerInterface.ServerActions.ActionSource source)
        {
            // The target entity and the crossSparsitySelect flag go with the filters. The result
            // is a SelectResponse like the other selection calls.
            ExecuteSelectionToAction action = new ExecuteSelectionToAction
            {
                Source = source,
            };
            ((ExecuteSelectionToParams)action.InputParams).Filters = filters;
            ((ExecuteSelectionToParams)action.InputParams).EntityIdx = entityIdx;
            ((ExecuteSelectionToParams)action.InputParams).CrossSparsitySelect = crossSparsitySelect;
            return (SelectResponse)ServerActionEngine.Execute(action, dbName);
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static ElementsResponse RetrieveElements(ClientFilters filters, int entityIdx, string dbName)
        {
            // Goes straight to the server with filters and entity index. Unlike the overload
            // below, it never reads or fills the element cache.
            RetrieveElementsAction action = new RetrieveElementsAction
            {
            };
            ((RetrieveElementsParams)action.InputParams).Filters = filters;
            ((RetrieveElementsParams)action.InputParams).EntityIdx = entityIdx;
            return (ElementsResponse)ServerActionEngine.Execute(action, dbName);
        }
        
        /// <summary>
        /// Cache-aware element retrieval. Without a dictionary argument, the context's dictionary
        /// for dbName is used. A missing dictionary or unknown entity index raises "Entity not
        /// available". For entities marked Caching, a cached list is served locally when available,
        /// and otherwise the full list is fetched and cached.
        /// </summary>
        public static ElementsResponse RetrieveElements(string dbName, RetrieveElementsParams parameters, DataDictionary dataDictionary = null)
        {
            if (dataDictionary == null)
            {
                dataDictionary = BoardContext.Current.GetDataDictionary(dbName);
            }
            if (dataDictionary == null || !dataDictionary.Entities.ContainsKey(parameters.EntityIdx))
            {
                throw new BoardClientException(Localize.Me("Entity not available"));
            }
            Entity entity = dataDictionary.Entities[parameters.EntityIdx];

            //If the entity is .Caching then check if all its elements are cached
            if (entity.Caching && dataDictionary.HasCachedElements(dbName, entity.Idx))
            {
                // If GetCachedElements returns null even though HasCachedElements was true, the
                // method falls through to a server call.
                ElementsResponse response = dataDictionary.GetCachedElements(dbName, entity.Idx);
                if (response != null)
                    return response;
            }
            RetrieveElementsAction action = new RetrieveElementsAction {};
            // Entities marked Caching always fetch their full list. Filters, search pattern and
            // paging are cleared on the caller's own parameters object, so the caller sees them
            // reset after the call. StartIndex 200 with RowsNeeded 50 both become 0, and the
            // caller's window is no longer sent.
            if (entity.Caching)
            {
                //If the entity is .Caching then get all its elements
                parameters.Filters = null;
                parameters.RowsNeeded = 0;
                parameters.SearchPattern = null;
                parameters.StartIndex = 0;
            }
            // The caller's parameters object itself becomes the action input and replaces the
            // params the action was created with.
            action.InputParams = parameters;


            ElementsResponse result = (ElementsResponse)ServerActionEngine.Execute(action, dbName);
            if (entity.Caching)
            {
                // The result fetched without filters or paging is written to the cache, so the
                // next call for this entity can be answered by the cache branch above.
                dataDictionary.WriteCachedElements(result, dbName, entity.Idx);
            }
            return result;
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static string GetSelectionAsText(string dbName, int entityIdx, ClientFilters filters)
        {
            try
            {
                // The selection is rendered as text on the server for the given entity. The
                // filters travel inside a ClientRequestWithFilters.
                return BEngInterface.Current.NET_GetSelectionAsText(ClientRequestWithFilters.CreateRequest(dbName, filters), entityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static bool InsertRows(string dbName, ClientFilters filters, string screenName, string capsulePath,
            GenericSerializableHashtable<int, int> axis, GenericSerializableHashtable<string, object> cubeValues, bool autoAlignCubeVersions)
        {
            try
            {
                // The request carries filters, screen name and capsule path. The axis table, cube
                // values and version-alignment flag are forwarded unchanged, and the boolean
                // result is the server's.
                return BEngInterface.Current.NET_InsertRows(ClientRequestWithFilters.CreateRequest(dbName, filters, screenName, capsulePath), axis, cubeValues, autoAlignCubeVersions);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static LayoutResponse UpdateCells(Guid controlID, List<SpreadCellChangedClass> cells, 
            CoreLayout coreLayout, ClientFilters filters, global::BoardServerInterface.ServerActions.ActionSource source, 
            string screenName, string capsulePath, bool autoAlignCubeVersions, bool avoidSaving, Guid screenID)
        {
            // All arguments go into UpdateCellsParams, including the avoidSaving and
            // autoAlignCubeVersions flags and the list of changed cells.
            UpdateCellsAction action = new UpdateCellsAction
            {
                Source = source,
            };
            ((UpdateCellsParams)action.InputParams).ScreenName = screenName;
            ((UpdateCellsParams)action.InputParams).CapsulePath = capsulePath;
            ((UpdateCellsParams)action.InputParams).CoreLayout = coreLayout;
            ((UpdateCellsParams)action.InputParams).Cells = cells;
            ((UpdateCellsParams)action.InputParams).Filters = filters;
            ((UpdateCellsParams)action.InputParams).ControlID = controlID;
            ((UpdateCellsParams)action.InputParams).AutoAlignCubeVersions = autoAlignCubeVersions;
            ((UpdateCellsParams)action.InputParams).AvoidSaving = avoidSaving;
            ((UpdateCellsParams)action.InputParams).ScreenID = screenID;
            // The database comes from coreLayout.DatabaseName, not from a parameter, so a null
            // coreLayout fails here with a NullReferenceException.
            return (LayoutResponse)ServerActionEngine.Execute(action, coreLayout.DatabaseName);
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is deleted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static CellResponse ExcelCellUserDefinedFunction(string dbName, string cubeName, ClientFilters filters, string[] coordinates, string functions, object newValue, string screenName, string capsulePath)
        {
            // Sends one cell request: the cube, coordinate strings, function text and optional new
            // value, with screen and capsule. The result is cast to CellResponse.
            ExecuteCellAction action = new ExecuteCellAction
            {
            };
            ((ExecuteCellActionParams)action.InputParams).ScreenName = screenName;
            ((ExecuteCellActionParams)action.InputParams).CapsulePath = capsulePath;
            ((ExecuteCellActionParams)action.InputParams).CubeName = cubeName;
            ((ExecuteCellActionParams)action.InputParams).Filters = filters;
            ((ExecuteCellActionParams)action.InputParams).Coordinates = coordinates;
            ((ExecuteCellActionParams)action.InputParams).Functions = functions;
            ((ExecuteCellActionParams)action.InputParams).NewValue = newValue;
            return (CellResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static void CreateNewTimeRange(DBManager_TimeProperties properties, string dbName)
        {
            // Faulted-state guard, then the time properties go into TimePropertiesParams for a new
            // time range. Nothing is returned.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetNewTimeRangeAction action = new SetNewTimeRangeAction
            {
            };
            ((TimePropertiesParams)action.InputParams).TimeRange = properties;
            ServerActionEngine.Execute(action, dbName);
        }

        public static void MergeTimeRange(DBManager_TimeProperties properties, string dbName)
        {
            // Same parameters as CreateNewTimeRange, but run as a merge action.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            MergeTimeRangeAction action = new MergeTimeRangeAction
            {
            };
            ((TimePropertiesParams)action.InputParams).TimeRange = properties;
            ServerActionEngine.Execute(action, dbName);
        }

        public static DBManager_TimeProperties GetTimeRange(string dbName)
        {
            GetTimeRangeAction action = new GetTimeRangeAction { };
            // The server's time properties are returned directly as the action result, with no
            // wrapper to unwrap.
            return (DBManager_TimeProperties)ServerActionEngine.Execute(action, dbName);
        }

        public static RulesXmlList GetRules(string dbName)
        {
            LoadRulesAction action = new LoadRulesAction { };
            // The rules come back directly as a RulesXmlList.
            return (RulesXmlList)ServerActionEngine.Execute(action, dbName);
        }

        public static void SetRules(RulesXmlList rules, string dbName)
        {
            // The rules list is replaced only outside faulted state and is sent whole in
            // RulesParams.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetRulesAction action = new SetRulesAction
            {
            };
            ((RulesParams)action.InputParams).RulesList = rules;
            ServerActionEngine.Execute(action, dbName);
        }

        public static DataTable ExecuteQuery(string dbName, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            // Runs a connector query on the server with adapter, query and connection. The
            // DataTable is unwrapped from DataTableWrapper.
            BoardConnectorExecuteQueryAction action = new BoardConnectorExecuteQueryAction
            {
            };
            ((AdapterQueryParams)action.InputParams).Adapter = adapter;
            ((AdapterQueryParams)action.InputParams).Query = query;
            ((AdapterQueryParams)action.InputParams).Connection = connection;


            DataTableWrapper table = (DataTableWrapper)ServerActionEngine.Execute(action, dbName);
            return table.DataTable;
        }

        public static List<BoardConnectorField> QueryFields(string dbName, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            // Same inputs as ExecuteQuery, but returns the query's field list from a
            // GenerciListWrapper.
            BoardConnectorQueryFieldsAction action = new BoardConnectorQueryFieldsAction { };
            ((AdapterQueryParams)action.InputParams).Adapter = adapter;
            ((AdapterQueryParams)action.InputParams).Query = query;
            ((AdapterQueryParams)action.InputParams).Connection = connection;
            return ((GenerciListWrapper<BoardConnectorField>)ServerActionEngine.Execute(action, dbName)).List;

        }

        public static bool Login(string dbName, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            // Login and Logout both return the server's boolean from a BoolWrapper. Login's action
            // carries AdapterConnectionParams, Logout's carries AdapterParams.
            BoardConnectorLoginAction action = new BoardConnectorLoginAction { };
            ((AdapterConnectionParams)action.InputParams).Connection = connection;
            ((AdapterConnectionParams)action.InputParams).Adapter = adapter;
            BoolWrapper wrapper = (BoolWrapper)ServerActionEngine.Execute(action, dbName);
            return wrapper.Value;
        }

        public static bool Logout(string dbName, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            BoardConnectorLogoutAction action = new BoardConnectorLogoutAction { };
            ((AdapterParams)action.InputParams).Adapter = adapter;
            ((AdapterParams)action.InputParams).Connection = connection;
            BoolWrapper wrapper = (BoolWrapper)ServerActionEngine.Execute(action, dbName);
            return wrapper.Value;
        }

        public static ObservableCollection<BoardConnectorTable> GetAllTables(string dbName, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            // The returned list is wrapped in a new ObservableCollection. A null list would make
            // that constructor throw ArgumentNullException.
            BoardConnectorGetAllTablesAction action = new BoardConnectorGetAllTablesAction { };
            ((AdapterParams)action.InputParams).Adapter = adapter;
            ((AdapterParams)action.InputParams).Connection = connection;
            return new ObservableCollection<BoardConnectorTable>(((GenerciListWrapper<BoardConnectorTable>)ServerActionEngine.Execute(action, dbName)).List);
        }

        public static ObservableCollection<BoardConnectorField> GetAllFields(string dbName, BoardConnectorAdapter adapter, BoardConnectorTable table, BoardConnectorConnection connection)
        {
            // Same wrapping as GetAllTables, with the table added to the adapter and connection
            // parameters.
            BoardConnectorGetAllFieldsAction action = new BoardConnectorGetAllFieldsAction { };
            ((AdapterTableParams)action.InputParams).Adapter = adapter;
            ((AdapterTableParams)action.InputParams).Table = table;
            ((AdapterTableParams)action.InputParams).Connection = connection;
            return new ObservableCollection<BoardConnectorField>(((GenerciListWrapper<BoardConnectorField>)ServerActionEngine.Execute(action, dbName)).List);
        }

        public static string ExecuteCount(string dbName, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            // The count comes back as a string in a StringWrapper, not as a number.
            BoardConnectorExecuteCountAction action = new BoardConnectorExecuteCountAction
            {
            };
            ((AdapterQueryParams)action.InputParams).Adapter = adapter;
            ((AdapterQueryParams)action.InputParams).Query = query;
            ((AdapterQueryParams)action.InputParams).Connection = connection;
            StringWrapper res = (StringWrapper)ServerActionEngine.Execute(action, dbName);
            return res.String;
        }

        public static List<BoardConnectorQuery> BoardConnector_GetQueries(string dbName)
        {
            // The connector query and connection lists below are read and replaced whole per
            // database. The setters return nothing, and none of these methods repacks errors.
            BoardConnectorGetQueriesAction action = new BoardConnectorGetQueriesAction { };
            return ((GenerciListWrapper<BoardConnectorQuery>)ServerActionEngine.Execute(action, dbName)).List;
        }

        public static void BoardConnector_SetQueries(string dbName, List<BoardConnectorQuery> queries)
        {
            BoardConnectorSetQueriesAction action = new BoardConnectorSetQueriesAction
            {
            };
            ((SetQueriesParams)action.InputParams).Queries = queries;
            ServerActionEngine.Execute(action, dbName);
        }

        public static List<BoardConnectorConnection> BoardConnector_GetConnections(string dbName)
        {
            BoardConnectorGetConnectionsAction action = new BoardConnectorGetConnectionsAction { };
            return ((GenerciListWrapper<BoardConnectorConnection>)ServerActionEngine.Execute(action, dbName)).List;

        }

        public static void BoardConnector_SetConnections(string dbName, List<BoardConnectorConnection> connections)
        {
            BoardConnectorSetConnectionsAction action = new BoardConnectorSetConnectionsAction
            {
            };
            ((SetConnectionsParams)action.InputParams).Connections = connections;
            ServerActionEngine.Execute(action, dbName);
        }

        public static DataReadProtocols DataReader_GetProtocols(string dbName, bool drillThroughOnly)
        {
            // The drillThroughOnly flag is the only parameter. The protocols come back as a
            // DataReadProtocols object.
            GetDataReadersAction action = new GetDataReadersAction
            {
            };
            ((GetProtocolsInputParameters)action.InputParams).DrillThroughOnly = drillThroughOnly;
            return (DataReadProtocols)ServerActionEngine.Execute(action, dbName);
        }

        public static AsciiDataReadProtocol DataReader_GetSAPProtocol(string dbName, int Idx)
        {
            // The three Get*Protocol methods here all return an AsciiDataReadProtocol for the
            // protocol at Idx. They differ only in the action type sent.
            GetSAPProtocolAction action = new GetSAPProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (AsciiDataReadProtocol)ServerActionEngine.Execute(action, dbName);
        }

        public static AsciiDataReadProtocol DataReader_GetAsciiProtocol(string dbName, int Idx)
        {
            GetAsciiProtocolAction action = new GetAsciiProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (AsciiDataReadProtocol)ServerActionEngine.Execute(action, dbName);
        }

        public static AsciiDataReadProtocol DataReader_GetBoardConnectorProtocol(string dbName, int Idx)
        {
            GetBoardConnectorProtocolAction action = new GetBoardConnectorProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (AsciiDataReadProtocol)ServerActionEngine.Execute(action, dbName);
        }

        public static int DataReader_SetTextProtocol(string dbName, AsciiDataReadProtocol p, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            // The action is chosen by the protocol's TheobaldConnector flag: when set,
            // SetSAPProtocolAction; otherwise SetAsciiProtocolAction. Both get the same protocol
            // and groups and return the integer from IntWrapper.
            if (p.TheobaldConnector)
            {
                SetSAPProtocolAction action = new SetSAPProtocolAction
                {
                };
                ((AsciiDataReaderParams)action.InputParams).Protocol = p;
                ((AsciiDataReaderParams)action.InputParams).AsciiGroups = group;
                return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
            }
            else
            {
                SetAsciiProtocolAction action = new SetAsciiProtocolAction
                {
                };
                ((AsciiDataReaderParams)action.InputParams).Protocol = p;
                ((AsciiDataReaderParams)action.InputParams).AsciiGroups = group;
                return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
            }
        }

        public static int DataReader_SetBoardConnectorProtocol(string dbName, AsciiDataReadProtocol p, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            // Same shape as the text setter, with BoardConnectorDataReaderParams and no branching
            // on the protocol.
            SetBoardConnectorProtocolAction action = new SetBoardConnectorProtocolAction
            {
            };
            ((BoardConnectorDataReaderParams)action.InputParams).Protocol = p;
            ((BoardConnectorDataReaderParams)action.InputParams).AsciiGroups = group;
            return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static ODBCDataReadProtocol DataReader_GetODBCProtocol(string dbName, int Idx)
        {
            // The ODBC, drill-through and ROLAP getters each cast the action result to their own
            // protocol type.
            GetODBCProtocolAction action = new GetODBCProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (ODBCDataReadProtocol)ServerActionEngine.Execute(action, dbName);

        }

        public static DrillThroughDataReadProtocol DataReader_GetDTProtocol(string dbName, int Idx)
        {
            GetDTProtocolAction action = new GetDTProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (DrillThroughDataReadProtocol)ServerActionEngine.Execute(action, dbName);

        }

        public static ROLAPDataReadProtocol DataReader_GetROLAPProtocol(string dbName, int Idx)
        {
            GetROLAPProtocolAction action = new GetROLAPProtocolAction
            {
            };
            ((IdxDataReaderParams)action.InputParams).Idx = Idx;
            return (ROLAPDataReadProtocol)ServerActionEngine.Execute(action, dbName);

        }

        public static int DataReader_SetODBCProtocol(string dbName, ODBCDataReadProtocol p, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            // The ODBC protocol is saved with its groups in the ODBCGroups field. The server
            // returns an integer.
            SetODBCProtocolAction action = new SetODBCProtocolAction
            {
            };
            ((ODBCDataReaderParams)action.InputParams).Protocol = p;
            ((ODBCDataReaderParams)action.InputParams).ODBCGroups = group;
            return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static int DataReader_SetDTProtocol(string dbName, DrillThroughDataReadProtocol p, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }


            // The drill-through setter uses the Groups field of DTDataReaderParams instead of a
            // protocol-specific field name.
            SetDTProtocolAction action = new SetDTProtocolAction
            {
            };
            ((DTDataReaderParams)action.InputParams).Protocol = p;
            ((DTDataReaderParams)action.InputParams).Groups = group;
            return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static int DataReader_SetROLAPProtocol(string dbName, ROLAPDataReadProtocol p)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The ROLAP setter is the only protocol setter without a group list.
            SetROLAPProtocolAction action = new SetROLAPProtocolAction
            {
            };
            ((ROLAPDataReaderParams)action.InputParams).Protocol = p;
            return ((IntWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_RemoveProtocol(string dbName, DataReadProtocol p)
        {
            // Removal works for any DataReadProtocol subtype and returns the server's boolean.
            RemoveDataReadProtocolAction action = new RemoveDataReadProtocolAction { };
            ((AbstractDataReaderParams)action.InputParams).Protocol = p;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;

        }

        public static ParseFileResponse DataReader_ParseFile(string dbName, string path, string file, int row)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }
            // Faulted-state guard, then path, file name and starting row go to the server. The
            // result is a ParseFileResponse.
            ParseFileAction action = new ParseFileAction
            {
            };
            ((ParseFileDataReaderParams)action.InputParams).Path = path;
            ((ParseFileDataReaderParams)action.InputParams).File = file;
            ((ParseFileDataReaderParams)action.InputParams).Row = row;
            return (ParseFileResponse)ServerActionEngine.Execute(action, dbName);
        }
        public static CSVParseFileResponse DataReader_ParseCSVFile(string dbName, string path, string file, int row, int rowsNeeded, char delimiter, bool hasHeaders)
        {
            try
            {
                // The CSV variant goes directly to BEngInterface, with rowsNeeded, delimiter and
                // the header flag forwarded unchanged, and repacks errors.
                return BEngInterface.Current.RED_GetCSVparseFile(ClientRequest.CreateRequest(dbName), path, file, row, rowsNeeded, delimiter, hasHeaders);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static SAPRepositoryMetadata DataReader_GetSAPQueries(string dbName, string theobaldUrl)
        {
            try
            {
                // The connector metadata calls below each forward a database request and, where
                // present, a URL or query string. They repack any failure.
                return BEngInterface.Current.RED_GetTheobaldQueries(ClientRequest.CreateRequest(dbName), theobaldUrl);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static SAPQueryMetaData DataReader_ParseSAPQuery(string dbName, string theobaldUrl, string query)
        {
            try
            {
                return BEngInterface.Current.RED_GetTheobaldQueryFields(ClientRequest.CreateRequest(dbName), theobaldUrl, query);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static BoardConnectorRepositoryMetadata DataReader_GetBoardConnectorQueries(string dbName)
        {
            try
            {
                return BEngInterface.Current.RED_GetBoardConnectorQueries(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static BoardConnectorQueryMetaData DataReader_ParseBoardConnectorQuery(string dbName, string query)
        {
            try
            {
                return BEngInterface.Current.RED_GetBoardConnectorQueryFields(ClientRequest.CreateRequest(dbName), query);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<TheobaldConnection> DataReader_TheobaldGetConnections(string dbName)
        {
            try
            {
                // Connection listing, saving and removal for this connector type go straight to
                // the server on a database request and are not guarded by faulted state.
                return BEngInterface.Current.RED_TheobaldGetConnections(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DataReader_TheobaldSaveConnection(string dbName, TheobaldConnection connection)
        {
            try
            {
                BEngInterface.Current.RED_TheobaldSaveConnection(ClientRequest.CreateRequest(dbName), connection);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DataReader_TheobaldRemoveConnection(string dbName, TheobaldConnection connection)
        {
            try
            {
                BEngInterface.Current.RED_TheobaldRemoveConnection(ClientRequest.CreateRequest(dbName), connection);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }
        
        public static List<DataReaderFile> DataReader_GetFileList(string dbName, string path, string pattern)
        {
            // The file list is filtered by path and pattern as given. The result comes back as
            // DataReaderFile entries in a GenerciListWrapper.
            GetAsciiFileListAction action = new GetAsciiFileListAction
            {
            };
            ((GetFileDataReaderParams)action.InputParams).Path = path;
            ((GetFileDataReaderParams)action.InputParams).Pattern = pattern;
            GenerciListWrapper<DataReaderFile> wrapper = (GenerciListWrapper<DataReaderFile>)ServerActionEngine.Execute(action, dbName);
            return wrapper.List;
        }

        public static string[] DataReader_GetConnectionsList(string dbName)
        {
            GetDataReadConnectionsListAction action = new GetDataReadConnectionsListAction { };
            // Connection names come back as a plain string array from GenericArrayWrapper.
            GenericArrayWrapper<string> res = (GenericArrayWrapper<string>)ServerActionEngine.Execute(action, dbName);
            return res.Array;
        }

        public static DataReadSqlTablesResponse DataReader_GetSqlTablesList(string dbName, string conName, string filter)
        {
            // Tables of the named connection are listed with the filter text. The whole
            // DataReadSqlTablesResponse is returned.
            GetDataReadSqlTablesListAction action = new GetDataReadSqlTablesListAction
            {
            };
            ((SqlConnectionWithFilterParams)action.InputParams).Connection = conName;
            ((SqlConnectionWithFilterParams)action.InputParams).Filter = filter;
            return (DataReadSqlTablesResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static Dictionary<string, List<string>> DataReader_GetMdxDimensions(string dbName, string conName, string cubeName)
        {
            try
            {
                // MDX dimensions come back as a dictionary of names to string lists, through a
                // direct call with error packing.
                return BEngInterface.Current.RED_GetMdxDimensions(ClientRequest.CreateRequest(dbName), conName, cubeName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string[] DataReader_GetSqlTablesFields(string dbName, string conName, string[] tables)
        {
            // Fields of the given tables come back as one flat string array.
            GetDataReadSqlTablesFieldsAction action = new GetDataReadSqlTablesFieldsAction
            {
            };
            ((SqlTablesFieldsParams)action.InputParams).Connection = conName;
            ((SqlTablesFieldsParams)action.InputParams).Tables = tables;
            GenericArrayWrapper<string> res = (GenericArrayWrapper<string>)ServerActionEngine.Execute(action, dbName);
            return res.Array;
        }

        public static DataTable DataReader_GetSqlDataTable(string dbName, ODBCDataReadProtocol p)
        {
            // A preview table for an ODBC protocol is unwrapped from DataTableWrapper.
            GetDataReadSqlDataTableAction action = new GetDataReadSqlDataTableAction
            {
            };
            ((ODBCDataReaderParams)action.InputParams).Protocol = p;
            DataTableWrapper wrapper =  (DataTableWrapper)ServerActionEngine.Execute(action, dbName);
            return wrapper.DataTable;
        }

        public static DataTable ExecuteDrillThrough(string dbName, int idx, ClientFilters filters)
        {

            // Drill-through runs the protocol at idx under the given filters and returns a
            // DataTable.
            DrillThroughAction action = new DrillThroughAction { };
            ((DrillThroughParams)action.InputParams).Filters = filters;
            ((DrillThroughParams)action.InputParams).ProtocolIdx = idx;
            DataTableWrapper wrapper = (DataTableWrapper)ServerActionEngine.Execute(action, dbName);
            return wrapper.DataTable;

        }

        public static string[] DataReader_DeleteConnection(string dbName, string connectionName)
        {
            DeleteDataReadConnectionAction action = new DeleteDataReadConnectionAction
            {
            };
            ((SqlConnectionParams)action.InputParams).Connection = connectionName;
            // After deleting the named connection, the method returns the string array the server
            // sends back.
            GenericArrayWrapper<string> res = (GenericArrayWrapper<string>)ServerActionEngine.Execute(action, dbName);
            return res.Array;
        }

        public static ProtocolConnection DataReader_GetConnection(string dbName, string connectionName)
        {
            GetDataReadConnectionAction action = new GetDataReadConnectionAction
            {
            };
            ((SqlConnectionParams)action.InputParams).Connection = connectionName;
            // The connection's details come back as a ProtocolConnection object.
            return (ProtocolConnection)ServerActionEngine.Execute(action, dbName);
        }

        public static bool DataReader_SaveConnection(string dbName, ProtocolConnection connection)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The save is refused in faulted state and returns the server's boolean.
            SaveDataReadConnectionAction action = new SaveDataReadConnectionAction { };
            ((SqlProtocolConnectionParams)action.InputParams).Connection = connection;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_RemoveSqlTable(string dbName, string conName, string table)
        {
            SqlRemoveTableAction action = new SqlRemoveTableAction
            {
            };
            ((SqlRemoveTableParams)action.InputParams).Connection = conName;
            ((SqlRemoveTableParams)action.InputParams).Table = table;
            // The named table on the named connection is dropped, and the server's boolean is
            // returned.
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
            
        }

        public static string[] DataReader_CreateSqlTable(string dbName, string conName, Cube cube, short cubeVersion, bool userid, bool datecreated, bool datemodified, bool datecustom, string dateformat)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // Every argument is copied unchanged into SqlCreateTableParams: the cube, its short
            // version number, the four column flags and the date format. The server returns a
            // string array.
            SqlCreateTableAction action = new SqlCreateTableAction
            {
            };
            ((SqlCreateTableParams)action.InputParams).Connection = conName;
            ((SqlCreateTableParams)action.InputParams).Cube = cube;
            ((SqlCreateTableParams)action.InputParams).CubeVersion = cubeVersion;
            ((SqlCreateTableParams)action.InputParams).User_id = userid;
            ((SqlCreateTableParams)action.InputParams).Date_Created = datecreated;
            ((SqlCreateTableParams)action.InputParams).Date_Modified = datemodified;
            ((SqlCreateTableParams)action.InputParams).Date_Custom = datecustom;
            ((SqlCreateTableParams)action.InputParams).DateFormat = dateformat;
            GenericArrayWrapper<string> res = (GenericArrayWrapper<string>)ServerActionEngine.Execute(action, dbName);
            return res.Array;
        }

        public static bool DataReader_SetODBCGroups(string dbName, List<DB_Group> group)
        {
            // The five Set*Groups methods below share one shape: faulted-state guard, groups in
            // GroupsParams, and the server's boolean. Only the action type differs.
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetODBCGroupsAction action = new SetODBCGroupsAction
            {
            };
            ((GroupsParams)action.InputParams).Groups = group;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_SetASCIIGroups(string dbName, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetASCIIGroupsAction action = new SetASCIIGroupsAction
            {
            };
            ((GroupsParams)action.InputParams).Groups = group;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_SetDTGroups(string dbName, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetDTGroupsAction action = new SetDTGroupsAction
            {
            };
            ((GroupsParams)action.InputParams).Groups = group;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_SetSAPGroups(string dbName, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetSAPGroupsAction action = new SetSAPGroupsAction { };
            ((GroupsParams)action.InputParams).Groups = group;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static bool DataReader_SetBoardConnectorGroups(string dbName, List<DB_Group> group)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            SetBoardConnectorGroupsAction action = new SetBoardConnectorGroupsAction { };
            ((GroupsParams)action.InputParams).Groups = group;
            return ((BoolWrapper)ServerActionEngine.Execute(action, dbName)).Value;
        }

        public static ServerResponse CommitEntitiesChanges(string dbName, EntitiesManagementParams parameters)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The caller's parameters object becomes the action input directly, so the server
            // reads exactly what the caller built.
            EntitiesManagementAction action = new EntitiesManagementAction
            {
                InputParams = parameters,
            };
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }
        public static ServerResponse CommitElementsChanges(string dbName, ElementsManagementParams parameters)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // Same as CommitEntitiesChanges, for element changes.
            ElementsManagementAction action = new ElementsManagementAction
            {
                InputParams = parameters,
            };
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static ServerResponse EntitiesClearAllAction(string dbName, PageSize pageSize)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The entities clear-all action also takes CubesClearAllParams, so its page size
            // travels in the same parameter type as CubesClearAllAction.
            EntitiesClearAllAction action = new EntitiesClearAllAction
            {
            };
            ((CubesClearAllParams)action.InputParams).PageSize = pageSize;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static bool ExtractEntity(string dbName, int entityIdx, bool tabDelimited)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The null-name check comes after the faulted-state check, so in faulted state a null
            // name still gets the faulted-state error.
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // The extraction runs with fresh empty ClientFilters, the fixed task name
                // "EntityExtraction", the current user name and an empty string argument. The
                // method returns true on success and never false: failures arrive as packed
                // exceptions.
                BEngInterface.Current.FLW_ExtractEntity(ClientRequestWithFilters.CreateRequest(dbName, new ClientFilters()),
                    "EntityExtraction", BoardContext.Current.GetCurrentUsername(), entityIdx, string.Empty, tabDelimited);
                return true;
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool ExtractTree(string dbName, int entityIdx, bool tabDelimited)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // Same as ExtractEntity, with the task name "TreeExtraction" and the tree
                // extraction call.
                BEngInterface.Current.FLW_ExtractTree(ClientRequestWithFilters.CreateRequest(dbName, new ClientFilters()),
                    "TreeExtraction", BoardContext.Current.GetCurrentUsername(), entityIdx, string.Empty, tabDelimited);
                return true;
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool CodeExists(string dbName, int entityIdx, int elementIdx, string elementCode)
        {
            // Read-only check: only a null database name is rejected, and faulted state is not
            // tested. The server's boolean is returned.
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                return BEngInterface.Current.DTB_CodeExists(ClientRequest.CreateRequest(dbName), entityIdx, elementIdx, elementCode);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ServerResponse MaximizeItemNr(string dbName, float multiplier)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // The float multiplier is the only parameter, and the result is a ServerResponse.
            MaximizeItemNrAction action = new MaximizeItemNrAction
            {
            };
            ((MaximizeItemNrParams)action.InputParams).Multiplier = multiplier;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static List<Sparsity> GetSparsities(string dbName)
        {
            try
            {
                // Sparsities are loaded through a direct call on a database request and returned
                // as a list.
                return BEngInterface.Current.DTB_SparsityLoad(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveSparsities(string dbName, List<SparsityOperation> operations)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // A null or empty operation list returns without calling the server. This test comes
            // after the faulted-state check, so in faulted state even an empty list throws.
            if (operations == null || operations.Count == 0) return;
            try
            {
                BEngInterface.Current.DTB_SparsitySave(ClientRequest.CreateRequest(dbName), operations);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ServerResponse MigrateCubes(string dbName, bool extractCubes)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }
            // The parameters are built inline; extractCubes is the only input.
            return (ServerResponse)ServerActionEngine.Execute(
                new MigrateCubesAction
                {
                    InputParams =
                        new MigrateCubesParams
                        {
                            ExtractCubes = extractCubes
                        }
                },
                dbName);
        }

        public static ServerResponse CubeDelete(string dbName, string cubeName, List<DB_Group> groupList)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // Like the other cube operations below, this checks faulted state first and the null
            // database name second, and only then builds the action.
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            // The cube name and group list go into CubeDeleteParams, and the server's
            // ServerResponse is returned.
            CubeDeleteAction action = new CubeDeleteAction();
            ((CubeDeleteParams)action.InputParams).CubeName = cubeName;
            ((CubeDeleteParams)action.InputParams).GroupList = groupList;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static ServerResponse CubeCopy(string dbName, Cube cubeFrom, Cube cubeTo, List<DB_Group> groupList)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            // Source and target cubes are passed as Cube objects, together with the group list.
            CubeCopyAction action = new CubeCopyAction();
            ((CubeCopyParams)action.InputParams).CubeFrom = cubeFrom;
            ((CubeCopyParams)action.InputParams).CubeTo = cubeTo;
            ((CubeCopyParams)action.InputParams).GroupList = groupList;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static ServerResponse CubeGroupsDefine(string dbName, List<DB_Group> groupList)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            // Only the group list is sent, replacing the database's cube group definition.
            CubeGroupsDefineAction action = new CubeGroupsDefineAction();
            ((CubeGroupsDefineParams)action.InputParams).GroupList = groupList;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static ServerResponse CubesClearAllAction(string dbName, PageSize pageSize)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            // Clears all cubes with the given page size.
            CubesClearAllAction action = new CubesClearAllAction();
            ((CubesClearAllParams)action.InputParams).PageSize = pageSize;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static GenericSerializableHashtable<int, TypedPair<CubeSize, CubesLoadedPeriodsType>> CubeSizesAndPeriodsRequest(string dbName)
        {
            try
            {
                // With a null database name, no call is made and the method returns null.
                // Otherwise the server's table of sizes and loaded periods, keyed by int, is
                // returned.
                if (dbName != null)
                    return BEngInterface.Current.DTB_CubesSizeAndPeriods(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
            return null;
        }

        public static bool DBManagement_CubeAlign(string dbName, Cube cube)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            try
            {
                // Align and verify both forward the Cube object. Verify returns a table of int to
                // double, align returns a boolean.
                return BEngInterface.Current.DTB_CubeAlign(ClientRequest.CreateRequest(dbName), cube);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<int, double> DBManagement_CubeVerify(string dbName, Cube cube)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            try
            {
                return BEngInterface.Current.DTB_CubeVerify(ClientRequest.CreateRequest(dbName), cube);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ServerResponse RelationDefine(string dbName, int lessEntityIdx, List<int> moreEntitiesIdx)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            RelationDefineAction action = new RelationDefineAction();
            // If the action starts without a params object, one is created here, so the casts
            // below cannot dereference null.
            if (action.InputParams == null)
            {
                action.InputParams = new RelationDefineParams();
            }
            ((RelationDefineParams)action.InputParams).LessEntityIdx = lessEntityIdx;
            ((RelationDefineParams)action.InputParams).MoreEntitiesIdx = moreEntitiesIdx;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static GenericSerializableHashtable<Element, Element> RelationElementsGetAll(string dbName, int lessEntityIdx, int moreEntityIdx, int row, int rowsNeeded, bool residualOnly)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            try
            {
                // row, rowsNeeded and residualOnly are forwarded unchanged, and the pairs come
                // back as a table of Element to Element.
                return BEngInterface.Current.DTB_RelationElementsGetAll(ClientRequest.CreateRequest(dbName), lessEntityIdx, moreEntityIdx, row, rowsNeeded, residualOnly);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static int[] RelationElementsGetIdx(string dbName, int lessEntityIdx, int moreEntityIdx)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // Returns the relation as an int array for the given pair of entities.
                return BEngInterface.Current.DTB_RelationElementsGetIdx(ClientRequest.CreateRequest(dbName), lessEntityIdx, moreEntityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool RelationElementsSetIdx(string dbName, int lessEntityIdx, int moreEntityIdx, GenericSerializableHashtable<int, int> relatedElements)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            try
            {
                // The relation pairs are sent as an int-to-int table, and the server's boolean is
                // returned.
                return BEngInterface.Current.DTB_RelationElementsSetIdx(ClientRequest.CreateRequest(dbName), lessEntityIdx, moreEntityIdx, relatedElements);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ServerResponse ReplicateEntity(string dbName, int eIdx)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }

            // Replication needs only the entity index and is not guarded by faulted state.
            ReplicateEntityAction action = new ReplicateEntityAction();
            ((ReplicateEntityParams)action.InputParams).EntityIdx = eIdx;
            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        public static List<TypedPair<int, int>> RelationsScanBottomUp(string dbName)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // The scans return lists of int pairs, bottom-up here and top-down below.
                return BEngInterface.Current.DTB_RelationsBottomUpScan(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<TypedPair<int, int>> RelationsScanTopDown(string dbName)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                return BEngInterface.Current.DTB_RelationsTopDownScan(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void RelationsAdjustBottomUp(string dbName, bool implicitRelsRequired, string procedureName, string serverSideProcedureName, int entityIdx = 0)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // entityIdx defaults to 0 when omitted, and the procedure and server-side names
                // are forwarded unchanged.
                BEngInterface.Current.FLW_RelationsBottomUpAdjust(ClientRequest.CreateRequest(dbName), implicitRelsRequired, procedureName, serverSideProcedureName, entityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void RelationsAdjustTopDown(string dbName, bool implicitRelsRequired, string procedureName, string serverSideProcedureName, int entityIdx = 0)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // Top-down counterpart of RelationsAdjustBottomUp, with the same parameters and
                // the same default entity index of 0.
                BEngInterface.Current.FLW_RelationsTopDownAdjust(ClientRequest.CreateRequest(dbName), implicitRelsRequired, procedureName,
                    serverSideProcedureName, entityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }


        public static bool NormalizeExec(string dbName, List<NormalizationPath> normalizationPaths)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbName);
                // The request is labelled "Normalize" before the call, unlike NormalizeSave, which
                // sends an unlabelled request.
                request.TaskDescription = "Normalize";
                return BEngInterface.Current.DTB_NormalizeExec(request, normalizationPaths);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool NormalizeSave(string dbName, List<NormalizationPath> normalizationPaths)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                // Save and Load exchange the same List of NormalizationPath that NormalizeExec
                // runs.
                return BEngInterface.Current.DTB_NormalizeSave(ClientRequest.CreateRequest(dbName), normalizationPaths);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<NormalizationPath> NormalizeLoad(string dbName)
        {
            if (dbName == null)
            {
                throw new BoardClientException(Localize.Me("Database name cannot be null"));
            }
            try
            {
                return BEngInterface.Current.DTB_NormalizeLoad(ClientRequest.CreateRequest(dbName));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<string> GetROLAPMessages()
        {
            try
            {
                // The query messages are read on EmptyRequest, not tied to any database.
                return BEngInterface.Current.DBM_GetQueryMessages(ClientRequest.EmptyRequest);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, string> GetLog(string dbName, bool onlyFederator)
        {

            try
            {
                // The log is returned as a string-to-string table, and onlyFederator is forwarded
                // unchanged.
                return BEngInterface.Current.DTB_Log(ClientRequest.CreateRequest(dbName), onlyFederator);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool UnloadDatabase(string dbName, bool currentDbOnly)
        {
            try
            {
                // A null database name sends EmptyRequest instead of a database request.
                // currentDbOnly is forwarded unchanged.
                return BEngInterface.Current.DTB_Unload(dbName != null ? ClientRequest.CreateRequest(dbName) : ClientRequest.EmptyRequest, currentDbOnly);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<string> GetAvailableDatabasesToRestore()
        {
            try
            {
                // null is passed as the second argument, and the server's list of names is
                // returned.
                return BEngInterface.Current.NET_DbRestoreGetList(ClientRequest.EmptyRequest, null);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void StopTask(Guid taskGuid)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // Faulted-state guard, then the task is stopped by its Guid on EmptyRequest.
                BEngInterface.Current.TSK_TaskStop(ClientRequest.EmptyRequest, taskGuid);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<BoardTaskInfo> GetAllTasks()
        {
            try
            {
                ClientRequest req = ClientRequest.EmptyRequest;
                // Progress watching is switched off before all tasks are listed.
                req.WatchProgress = false;
                return BEngInterface.Current.TSK_GetAllTasks(req);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Perform Global Ping to server
        /// </summary>
        /// <exception cref="BoardSharedStructures.BoardNetworkException">Appens when the connection or channel is closed.</exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static bool Ping()
        {
            try
            {
                // Returns the server's boolean, repacking any communication failure.
                return BEngInterface.Current.NET_Ping();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Execute a speed benchmark on the server and return the result
        /// </summary>
        /// <exception cref="BoardSharedStructures.BoardNetworkException">Appens when the connection or channel is closed.</exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static string ServerBenchmark()
        {
            try
            {
                // The benchmark request has no database and true as its second argument. The
                // result is the server's text.
                return BEngInterface.Current.NET_SpeedTest(ClientRequest.CreateRequest(string.Empty, true));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Execute a bandwidth benchmark on the client/server connection
        /// </summary>
        /// <exception cref="BoardSharedStructures.BoardNetworkException">Appens when the connection or channel is closed.</exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static System.TimeSpan NetworkBenchmark(int kbytes)
        {
            try
            {
                // One kilobyte filled with the value 4 is written kbytes times: kbytes 512 gives
                // 512 × 1024 = 524288 bytes. Zero or a negative count leaves the stream empty.
                byte[] buffer = new byte[1024];
                for (int i = 0; i < buffer.Length; ++i)
                {
                    buffer[i] = 4;
                }
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    for (int i = 0; i < kbytes; ++i)
                    {
                        memoryStream.Write(buffer, 0, buffer.Length);
                    }
                    // The stream is rewound so the upload starts from its first byte.
                    memoryStream.Position = 0;

                    DummyStreamInfo dummy = new DummyStreamInfo(memoryStream, memoryStream.Length);
                    // Timing covers only the upload call, not building the buffer. The elapsed
                    // TimeSpan is returned.
                    System.DateTime start = System.DateTime.Now;
                    BEngStreamInterface.Current.CPS_NetworkBenchmark(dummy);
                    return System.DateTime.Now.Subtract(start);
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Give the capsule in path as result.
        /// The root directory starts with '/'
        /// </summary>
        /// <exception cref="BoardSharedStructures.BoardNetworkException">Appens when the connection or channel is closed.</exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static Capsule GetCapsule(string capsulePath)
        {
            try
            {
                Capsule res = null;
                // The capsule stream comes from the stream interface, not the request interface.
                CapsuleFileInfo capsuleFile = BEngStreamInterface.Current.CPS_GetCapsule(new CapsuleFileRequest(capsulePath));
                using (Stream stream = capsuleFile.Stream)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // The server stream is copied into memory in 1024-byte chunks until Read
                        // returns 0, then deserialized from the buffer. Both streams are disposed
                        // when the using blocks end.
                        byte[] buffer = new byte[1024];
                        int bytesRead = 0;
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            memoryStream.Write(buffer, 0, bytesRead);
                        }
                        res = SerializationHelper.DeserializeCapsuleFromStream(memoryStream);
                    }
                }
                return res;
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="BoardSharedStructures.BoardNetworkException">Appens when the connection or channel is closed.</exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static CapsuleTileProperties GetCapsuleTileProperties(string path)
        {
            try
            {
                // Tile properties are read and saved by capsule path on EmptyRequest.
                return BEngInterface.Current.CPS_GetCapsuleTileProperties(ClientRequest.EmptyRequest, path);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Save the tile properties of the capsule in the indicated path;
        /// </summary>
        /// <exception cref="BoardSharedStructures.BoardServerException"></exception>
        /// <exception cref="BoardSharedStructures.BoardNetworkException"></exception>
        /// <exception cref="System.TimeoutException">Appens when: Crawler is enabled, the connection with the server is delted and the Board client has not any gotten a response from server yet.</exception>
        /// <exception cref="System.Exception">Original exception that came from client - server communication</exception>
        public static void SaveCapsuleTileProperties(string path, CapsuleTileProperties properties)
        {
            try
            {
                BEngInterface.Current.CPS_SaveCapsuleTileProperties(ClientRequest.EmptyRequest, path, properties);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static Stream GetScreen(string capsulePath, Guid screenGuid, out DateTime deserializedDateTime)
        {
            try
            {
                // The request carries the context's InstanceUniqueID next to the capsule path and
                // screen Guid.
                ScreenFileInfo screenFile = BEngStreamInterface.Current.CPS_GetScreen(new ScreenFileRequest(capsulePath, screenGuid, BoardContext.Current.InstanceUniqueID));
                // The out parameter is assigned before the stream is buffered. It is the DateTime
                // that LockScreen expects.
                deserializedDateTime = screenFile.DeserializeDateTime;
                return screenFile.Stream.ToMemoryStream();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string GetScreenModifiedDate(string capsulePath, Guid screenGuid)
        {
            try
            {
                // The modified date comes back as a string, not a DateTime.
                return BEngInterface.Current.CPS_GetScreenModifiedDate(ClientRequest.EmptyRequest, capsulePath, screenGuid);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void GetMedia(string capsulePath, Guid guid)
        {
            try
            {
                // Nothing is returned. The media content is handed to
                // DeserializeMediaFileFromStream under guid, and the server stream is disposed
                // afterwards.
                MediaFileInfo mediaFile = BEngStreamInterface.Current.CPS_GetMedia(new MediaFileRequest(capsulePath, guid));
                using (Stream stream = mediaFile.Stream)
                {
                    SerializationHelper.DeserializeMediaFileFromStream(stream, guid);
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void AddMedia(string capsulePath, string filePath, Guid guid, bool force = false)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // Faulted state always blocks the upload. User mode blocks it only when force is
            // false.
            if (!BoardContext.Current.IsDesignMode && !force) //User mode ignored unless forced
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }
            try
            {
                using (Stream stream = SerializationHelper.SerializeMediaFileToStream(filePath))
                {
                    // The serialized media stream is rewound and uploaded with its full length. It
                    // is disposed when the using block ends.
                    stream.Position = 0;
                    BEngStreamInterface.Current.CPS_AddMedia(new MediaFileInfo(stream, capsulePath, guid, stream.Length));
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteMedia(string capsulePath, Guid guid)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // Faulted-state guard, then the media is removed by capsule path and Guid.
                BEngInterface.Current.CPS_DeleteMedia(ClientRequest.EmptyRequest, capsulePath, guid);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeletePrintTemplate(string capsulePath, Guid guid)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }
        }

        public static void SaveCapsule(Capsule cps)
        {
            try
            {
                using (Stream stream = SerializationHelper.SerializeCapsuleToStream(cps))
                {
                    stream.Position = 0;
                    // The serialized capsule is rewound, then uploaded with cps.Path, its length
                    // and cps.Overwrite.
                    BEngStreamInterface.Current.CPS_SaveCapsule(new CapsuleFileInfo(stream, cps.Path, stream.Length, cps.Overwrite));
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void RenameCapsuleDatabases(string capsulePath, List<RenameDatabaseName> renameDbList)
        {
            try
            {
                // Every rename in the list is sent in one call for the capsule.
                BEngInterface.Current.CPS_DbRename(ClientRequest.EmptyRequest, capsulePath, renameDbList);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveScreen(Guid scrGuid, Stream stream, string capsulePath)
        {
            // In user mode only screens of type LinkingPage may be saved. Because &&
            // short-circuits, the screen is looked up only when not in design mode.
            if (!BoardContext.Current.IsDesignMode && BoardContext.Current.GetScreen(scrGuid).ScreenType != ScreenType.LinkingPage)
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // The using block disposes the stream the caller passed in, so the caller must not
                // use it after this call.
                using (stream)
                {
                    stream.Position = 0;
                    BEngStreamInterface.Current.CPS_SaveScreen(new ScreenFileInfo(stream, capsulePath, scrGuid, stream.Length));
                }

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Upload a capsule file to the server under the specified path
        /// </summary>
        public static void UploadCapsuleFile(string localSourcePath, string destinationPath, bool overwrite)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            if (!BoardContext.Current.IsDesignMode)
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // The local file is opened for reading, sent with its length and the overwrite
                // flag, and closed after the upload.
                using (Stream stream = new FileInfo(localSourcePath).OpenRead())
                {
                    CapsuleFileInfo ci = new CapsuleFileInfo(stream, destinationPath, stream.Length, overwrite);
                    BEngStreamInterface.Current.CPS_UploadCapsuleFile(ci);
                }

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Download the specified file under the specified path
        /// </summary>
        /// <param name="sourcePath">The file to download</param>
        public static void DownloadCapsuleFile(string sourcePath, string localDestinationPath)
        {
            if (!BoardContext.Current.IsDesignMode)
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }
            // An existing local file is never overwritten: a message box is shown and the method
            // returns normally without downloading, so the return value does not signal it.
            if (File.Exists(localDestinationPath))
            {
                BoardMessageBox.Show("The given file already exists.");
            }
            else
            {
                try
                {
                    using (Stream stream = new FileStream(localDestinationPath, FileMode.Create))
                    {
                        CapsuleFileInfo downloadingStreamInfo = BEngStreamInterface.Current.CPS_DownloadCapsuleFile(new CapsuleFileRequest(sourcePath));
                        // Only a seekable download stream is rewound. A non-seekable one is read
                        // from its current position.
                        if (downloadingStreamInfo.Stream.CanSeek)
                        {
                            downloadingStreamInfo.Stream.Position = 0;
                        }
                        int bytesRead = 0;
                        byte[] buffer = new byte[1024];
                        while ((bytesRead = downloadingStreamInfo.Stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            stream.Write(buffer, 0, bytesRead);
                        }
                        stream.Flush();
                    }

                }
                catch (Exception ex)
                {
                    throw ExceptionManagement.PackServerException(ex);
                }
            }
        }

        public static void CopyCapsuleFile(string sourcePath, string destinationPath)
        {
            if (!BoardContext.Current.IsDesignMode)
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // The copy happens on the server between the two capsule paths. Only design mode
                // is required.
                BEngInterface.Current.CPS_CopyCapsuleFile(ClientRequest.EmptyRequest, sourcePath, destinationPath);

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void RenameCapsule(string oldPath, string newPath)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // Faulted-state guard, then the server renames the capsule from oldPath to
                // newPath.
                BEngInterface.Current.CPS_RenameCapsule(ClientRequest.EmptyRequest, oldPath, newPath);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }

        }

        public static FullSelectableDirectory DeleteCapsule(string path)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // Every directory-returning call below passes the server's FullSelectableDirectory
                // through DeleteBoardCapsules before returning it.
                return BEngInterface.Current.CPS_DeleteCapsule(ClientRequest.EmptyRequest, path).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory GetCapsulesTree()
        {
            try
            {
                return BEngInterface.Current.CPS_GetCapsulesTree(ClientRequest.EmptyRequest, false).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory GetFullCapsulesTree()
        {
            try
            {
                // The full tree uses its own server call, with the same false flag as
                // GetCapsulesTree.
                return BEngInterface.Current.CPS_GetFullCapsulesTree(ClientRequest.EmptyRequest, false).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory GetCapsulesTreeIgnorePreferences()
        {
            try
            {
                // For any license except BEngOnly, this falls back to the ordinary tree (flag
                // false). Only BEngOnly asks the server with the flag set to true.
                if (BoardContext.Current.AssignedLicenseType != Security.LicenseType.BEngOnly)
                {
                    return GetCapsulesTree();
                }
                else
                {
                    return BEngInterface.Current.CPS_GetCapsulesTree(ClientRequest.EmptyRequest, true).DeleteBoardCapsules();
                }
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory MakeDirectory(string path)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // The directory operations below return the updated tree after the change, and
                // each is guarded by faulted state.
                return BEngInterface.Current.CPS_MakeDirectory(ClientRequest.EmptyRequest, path).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory DeleteDirectory(string path)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                return BEngInterface.Current.CPS_DeleteDirectory(ClientRequest.EmptyRequest, path).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static FullSelectableDirectory RenameDirectory(string oldPath, string newPath)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                return BEngInterface.Current.CPS_RenameDirectory(ClientRequest.EmptyRequest, oldPath, newPath).DeleteBoardCapsules();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void DeleteScreen(string cpsPath, Guid screenGuid, ScreenType scrType)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            // In user mode only LinkingPage screens may be deleted. The type comes from the caller
            // instead of a lookup.
            if (!BoardContext.Current.IsDesignMode && scrType != ScreenType.LinkingPage)
            {
                throw new BoardClientException(Localize.Me("If you are in user mode you cannot perform this operation, please switch to design mode"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                BEngInterface.Current.CPS_DeleteScreen(ClientRequest.EmptyRequest, cpsPath, screenGuid);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static Tuple<string, List<string>> TRPDbImageGet(string dbName, List<string> files)
        {
            // Path.GetRandomFileName gives a bare name, so the image file is created in the
            // current working directory. On success the caller receives and owns that file. On
            // failure it is deleted before the exception is repacked.
            string tempPath = Path.GetRandomFileName();
            try   //Ensure the temporary file is cleared in case of exception
            {
                List<string> moreActions = null;
                using (Stream fs = new FileStream(tempPath, FileMode.Create))
                {

                    DatabaseFileInfo downloadingStreamInfo = BEngStreamInterface.Current.TRP_DbImageGet(new DatabaseFileRequest(dbName, files));
                    // MoreActions is captured before the stream is read and is returned next to
                    // the file path.
                    moreActions = downloadingStreamInfo.MoreActions;
                    // As in DownloadCapsuleFile, only a seekable stream is rewound, and it is
                    // copied in 1024-byte chunks.
                    if (downloadingStreamInfo.Stream.CanSeek)
                    {
                        downloadingStreamInfo.Stream.Position = 0;
                    }
                    int bytesRead = 0;
                    byte[] buffer = new byte[1024];
                    while ((bytesRead = downloadingStreamInfo.Stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, bytesRead);
                    }
                    fs.Flush();
                }
                return new Tuple<string, List<string>>(tempPath, moreActions);
            }
            catch (Exception ex)
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                throw ExceptionManagement.PackServerException(ex);
            }
        }
        public static void TRPDbImageSet(string dbName, string filePath, List<string> moreActions)
        {
            try
            {
                // The file is opened for reading and its length is sent with moreActions, the same
                // list shape that TRPDbImageGet returns.
                FileStream fs = File.OpenRead(filePath);
                BEngStreamInterface.Current.TRP_DbImageSet(new DatabaseFileInfo(dbName, fs, fs.Length, moreActions));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, TypedPair<int, System.DateTime>> TRPGetDbListOfFiles(string dbName)
        {
            try
            {
                // Returns a table from file name to a pair of int and DateTime, built on a request
                // with false as its second argument.
                return BEngInterface.Current.TRP_GetDbListOfFiles(ClientRequest.CreateRequest(dbName, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Retrieves the resulting only once. This means that if you call this ones
        /// you will receive the resut. If you call it a second time you will receive a null
        /// string or a generic error if the firs time you received a null string. It depends
        /// on implementation.
        /// </summary>
        public static string TRP_DbImageSetGetResult(string dbName)
        {
            try
            {
                return BEngInterface.Current.TRP_DbImageSetGetResult(ClientRequest.CreateRequest(dbName, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<string> GetPlainUsersList()
        {
            try
            {
                // Security calls use a request with no database and false as second argument.
                // Loaders return the server's tables or lists, and errors are repacked.
                return BEngInterface.Current.SEC_GetUsersList(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, BoardAuthenticationObject> GetUsers()
        {
            try
            {
                return BEngInterface.Current.SEC_AuthenticationObjectsLoad(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, BoardSecurityProfile> GetSecurityProfiles()
        {
            try
            {
                return BEngInterface.Current.SEC_ProfilesLoad(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtableFast<string, FolderProfile> GetFolderProfiles()
        {
            try
            {
                return BEngInterface.Current.SEC_FolderProfilesLoad(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, BoardDbProfile> GetDbProfiles(string dbName)
        {
            try
            {
                // Unlike the other security loaders, database profiles are requested for a
                // specific database.
                return BEngInterface.Current.DTB_SecurityLoad(ClientRequest.CreateRequest(dbName, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void SaveSecurity(GenericSerializableHashtable<string, BoardAuthenticationObject> users, GenericSerializableHashtable<string, BoardSecurityProfile> profiles,
            GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>> dbProfiles, GenericSerializableHashtableFast<string, FolderProfile> folderProfiles)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }

            try
            {
                // Users, profiles and database profiles are saved first, then folder profiles in a
                // separate call. If the first call throws, the second is never made. If the second
                // throws, the first save has already happened.
                BEngInterface.Current.SEC_SecuritySave(ClientRequest.CreateRequest(string.Empty, false), users, profiles, dbProfiles);
                BEngInterface.Current.SEC_FolderProfilesSave(ClientRequest.CreateRequest(string.Empty, false), folderProfiles);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void FolderProfileStatusSave(bool isFolderProfileSecurityEnabled)
        {
            if (BoardContext.Current.IsFaultedState)
            {
                throw new BoardClientException(Localize.Me("This operation cannot be performed when Board is in faulted state"),
                    ExceptionTypeEnum.Critical);
            }
            try
            {
                // Faulted-state guard, then the folder-profile security switch is sent to the
                // server.
                BEngInterface.Current.SEC_FolderProfileStatusSave(ClientRequest.CreateRequest(string.Empty, false), isFolderProfileSecurityEnabled);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static GenericSerializableHashtable<string, Security.UserStat> GetUserStats()
        {
            try
            {
                return BEngInterface.Current.SEC_UsersStats(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// This method is used to determine lower bound for available users and stat: for instance if we have unlimited 
        /// licenses we can avoid sending authentications and stats that tell us how many licenses are available
        /// </summary>
        public static GetAvailableLicensesResponse GetAvailableLicenses()
        {
            try
            {
                // The available-license response is returned as the server builds it.
                return BEngInterface.Current.SEC_LicensesAvailable(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<TypedPair<string, string>> GetServerLicenseDescription()
        {
            try
            {
                // The server key parameters come back as a list of string pairs.
                return BEngInterface.Current.SEC_GetServerKeyParams(ClientRequest.CreateRequest(string.Empty, false));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static void ChangePassword(string oldPasswordHash, string newPasswordHash)
        {
            try
            {
                // The values arrive already named as hashes and are forwarded unchanged on a
                // request with progress watching off.
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;
                BEngInterface.Current.SEC_ChangePassword(request, oldPasswordHash, newPasswordHash);

            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Return the url to send SAML request to it. 
        /// This method should be with client.
        /// </summary>
        public static SAMLAuthenticationRequest GetSAMLAuthRequest(HostDescription host)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(string.Empty, false);
                // SelectedHost is set to the given host without Connect's redirection step, and it
                // stays set after this call returns or fails.
                BoardContext.Current.SelectedHost = host;
                request.WatchProgress = false;
                return BEngInterface.Current.NET_GetSAMLAuthRequest(request);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }
        
        public static string ValidateSAMLResponse(string samlResponse)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(string.Empty, false);
                request.WatchProgress = false;
                // The SAML response text goes to the server for validation, and the server's
                // string is returned.
                return BEngInterface.Current.NET_ValidateSAMLResponse(request, samlResponse);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }
       

        public static ServerResponse SaveExpression(CoreLayout coreLayout, Guid blockID)
        {
            // The database comes from coreLayout.DatabaseName, and the block Guid identifies which
            // expression is saved.
            SaveExpressionAction action = new SaveExpressionAction { };
            ((SaveExpressionParams)action.InputParams).CoreLayout = coreLayout;
            ((SaveExpressionParams)action.InputParams).BlockID = blockID;
            return (ServerResponse)ServerActionEngine.Execute(action, coreLayout.DatabaseName);
            
        }

        /* Valet */

        public static List<string> GetValetRemoteFiles()
        {
            // The Valet calls below run with progress watching off. This one lists the remote
            // files on EmptyRequest.
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;
                return BEngInterface.Current.VLT_GetValetFilesAtConnect(request);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static List<string> GetProtocolList()
        {
            try
            {
                ClientRequest request = ClientRequest.EmptyRequest;
                request.WatchProgress = false;
                // Returns the names of the shared filter protocols.
                return BEngInterface.Current.VLT_SharedFiltersGetProtocolNames(request);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ValetClass ValetDetectRemoteFile(string dbname, string filename, bool showall, bool flatMode, string Encoding)
        {
            try
            {
                // The database is opened by name first, then the remote Valet files are requested
                // (their result is not kept), and finally the shared file is processed. flatMode
                // is sent together with its negation.
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                BEngInterface.Current.DTB_OpenByName(request);
                BEngInterface.Current.VLT_GetValetFilesAtConnect(request);
                return BEngInterface.Current.VLT_ManageSharedFile(request, filename, showall, flatMode, !flatMode, true, Encoding);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ValetParamsClass ValetDetectRenew(string dbname, ValetParamsClass valetParams)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                // The database is opened by name before the detection parameters are renewed.
                BEngInterface.Current.DTB_OpenByName(request);


                return BEngInterface.Current.VLT_DetectRenew(request, valetParams);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ServerResponse ValetBlend(string dbname, ValetParamsClass valetParams, bool replace)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                // The database is opened, then blended with the parameters. replace is forwarded
                // unchanged.
                BEngInterface.Current.DTB_OpenByName(request);
                return BEngInterface.Current.VLT_DtbBlend(request, valetParams, replace);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static bool SaveValetProtocol(string dbname, string valetFilterName)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                // Returns the server's boolean for saving the shared filter under valetFilterName.
                return BEngInterface.Current.VLT_SharedFilterSave(ClientRequest.CreateRequest(dbname), valetFilterName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static ValetParamsClass ValetUploadAndDetect(string dbname, ValetClass valetclass)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                // The database is opened before the Valet data is uploaded and detected.
                BEngInterface.Current.DTB_OpenByName(request);

                return BEngInterface.Current.VLT_UploadAndDetect(request, valetclass);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        public static string ValetSQLToCSV(string dbname, ODBCDataReadProtocol protocol, string tablename, bool flatMode)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbname);
                request.WatchProgress = false;
                // The database is opened, then the table is converted to CSV, with flatMode sent
                // together with its negation.
                BEngInterface.Current.DTB_OpenByName(request);

                return BEngInterface.Current.VLT_SQLtoCSV(request, protocol, tablename, flatMode, !flatMode);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

    }
}
