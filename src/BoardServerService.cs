/*
 * Exposes the server-side operations of IBoardServerService as thin entry points. Each one either
 * builds a ServerActions action with its input parameters and runs it through
 * ServerActionEngine.Execute against a database name, or forwards directly to
 * BEngInterface.Current, BEngStreamInterface.Current or the static BoardServerInterface helpers.
 * Many methods wrap their call in try/catch and rethrow through
 * ExceptionManagement.PackServerException, so failures reach the caller in packed form; others let
 * exceptions pass as thrown, or turn failures into empty or null results. The cube definition and
 * entity row-format write operations first refuse to run when BoardContext reports a faulted
 * state.
 */
namespace BoardServerInterface {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using BoardBaseClasses;
    using BoardCapsuleManager;
    using BoardCommunicationLayer;
    using BoardSharedStructures;
    using BoardSharedStructures.DBManagement;
    using BoardUtilities;
    using BoardUtilities.Globalization;
    using BoardUtilities.Log;


    /// <summary>
    /// Holds no fields, so each public method works only from its arguments and the shared
    /// contexts, and calls need no particular order on this class's side.
    /// </summary>
    public class BoardServerService : IBoardServerService {
        #region IBoardServerService Implementation
        /// <summary>
        /// Packs the data-entry edits and their context into CommitDataEntryParams and runs
        /// DataEntryCommitChangesAction. The cast to LayoutResponse sits inside the try, so a
        /// result of any other type surfaces as a packed InvalidCastException.
        /// </summary>
        [LogMethod()]
        public LayoutResponse CommitDataEntryChanges(Guid controlID, CoreLayout coreLayout, ClientFilters filters,
            string screenName, string capsulePath, bool autoAlignCubeVersions, GenericSerializableHashtable<short, TypedPair<String, bool>> basedOnBlocks, Guid ScreenID) {
            try
            {
                ServerActions.DataEntryCommitChangesAction action = new ServerActions.DataEntryCommitChangesAction();
                action.InputParams = new ServerActions.CommitDataEntryParams()
                {
                    Filters = filters,
                    CoreLayout = coreLayout,
                    AutoAlignCubeVersions = autoAlignCubeVersions,
                    CapsulePath = capsulePath,
                    ScreenName = screenName,
                    BasedOnBlocks = basedOnBlocks,
                    ControlID = controlID,
                    ScreenID = ScreenID
                };
                // The target database comes from the layout rather than from a separate argument,
                // so a null coreLayout first fails here, and the catch packs the resulting
                // NullReferenceException.
                return (LayoutResponse)ServerActionEngine.Execute(action, coreLayout.DatabaseName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the screen close to the static helper with only the screen id and database
        /// name; any failure is repacked for the client.
        /// </summary>
        [LogMethod()]
        public void ScreenClosed(Guid ScreenID, string dbName)
        {
            try
            {
                BoardServerInterface.ScreenClosed(ScreenID, dbName);
            }
            catch (Exception e)
            {
                throw ExceptionManagement.PackServerException(e);
            }
        }

        /// <summary>
        /// Runs the layout for display, passing Guid.Empty and null for two of the helper's
        /// arguments and taking the database name from the layout itself.
        /// </summary>
        [LogMethod()]
        public LayoutResponse ExecuteLayout(CoreLayout coreLayout, ClientFilters filters, String cpsPath, Guid ScreenID, string screenName) {
            try
            {
                // The helper takes screenName before cpsPath, the reverse of this method's
                // parameter order; keep them aligned when changing either signature.
                return BoardServerInterface.ExecuteLayoutToSpread(coreLayout, Guid.Empty, coreLayout.DatabaseName, filters, null, screenName, cpsPath, ScreenID);
            }
            catch (Exception e)
            {
                throw ExceptionManagement.PackServerException(e);
            }
        }

        /// <summary>
        /// Asks the engine which elements of entityIdx relate to the filters and builds the
        /// SelectResponse straight from the UserSelection, without the data dictionary lookup that
        /// GetElementsBasedOn performs.
        /// </summary>
        [LogMethod()]
        public SelectResponse GetFiltersBasedOn(String dbName, ClientFilters filters, Int32 entityIdx, String cubeName, bool keepMode) {
            try
            {
                ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest(dbName, filters);
                UserSelection userSelection = BEngInterface.Current.NET_GetElementsBasedOn(request, entityIdx, cubeName, keepMode);
                return SelectResponse.Create(userSelection, dbName, entityIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Returns the list of Element of the Entity indicated by the given 
        /// Entity and to which the Elements in the Filters are related.
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="filters"></param>
        /// <param name="entityIdx"></param>
        /// <returns></returns>
        [LogMethod()]
        public List<Element> GetElementsBasedOn(String dbName, ClientFilters filters, Int32 entityIdx, String cubeName, bool keepMode) {
            try
            {
                // Runs the same engine query as GetFiltersBasedOn. Only the element indexes of the
                // selection are kept, and the full Element objects are then taken from the
                // entity's own element list.
                ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest(dbName, filters);
                UserSelection userSelection = BEngInterface.Current.NET_GetElementsBasedOn(request, entityIdx, cubeName, keepMode);
                if (userSelection != null)
                {
                    // The HashSet makes each membership test in the final filter constant time.
                    // For a selection {3, 7} and retrieved elements 1..10, the result holds
                    // elements 3 and 7 in retrieval order, not in selection order.
                    HashSet<Int32> idxToKeep = new HashSet<int>(userSelection.ElementsList.Select(x => x.ElementIdx));
                    DataDictionary dataDictionary = BoardContext.Current.GetDataDictionary(dbName);
                    // If the dictionary is missing or lacks the entity, control falls through to
                    // the empty list rather than throwing.
                    if (dataDictionary != null && dataDictionary.Entities.ContainsKey(entityIdx))
                    {
                        Entity entity = dataDictionary.Entities[entityIdx];
                        // Retrieve filtered element list
                        ServerActions.RetrieveElementsParams retrieveRequest = new ServerActions.RetrieveElementsParams(entity.Idx, new ClientFilters(), 0, entity.Caching ? 0 : 300);
                        // The retrieval uses an empty ClientFilters, so the restriction to related
                        // elements comes only from idxToKeep.
                        ElementsResponse retrieveResponse = BoardServerInterface.RetrieveElements(dbName, retrieveRequest, null);
                        return (retrieveResponse.Elements.Where(x => idxToKeep.Contains(x.Idx)).ToList());
                    }
                }
                // Reached when the engine returns no selection or the entity is unknown. Callers
                // get an empty list, never null.
                return (new List<Element>());
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Resolves one element, preferring the full element list of a cached entity and falling
        /// back to a direct engine lookup otherwise.
        /// </summary>
        [LogMethod()]
        public Element GetElementByIdx(string dbName, int entityIdx, int elementIdx)
        {
            try
            {
                DataDictionary dataDictionary = BoardContext.Current.GetDataDictionary(dbName);
                if (dataDictionary != null && dataDictionary.Entities.ContainsKey(entityIdx))
                {
                    Entity entity = dataDictionary.Entities[entityIdx];
                    if (entity.Caching)
                    {
                        // Fetches the entity's whole element list with null filters and scans it
                        // linearly for the requested index.
                        ElementsResponse retrieveResponse = BoardServerInterface.RetrieveElements(dbName, new ServerActions.RetrieveElementsParams(entityIdx, null, 0, 0), null);
                        if (retrieveResponse != null && retrieveResponse.Elements != null)
                        {
                            Element elem = retrieveResponse.Elements.FirstOrDefault(x => x.Idx == elementIdx);
                            if (elem != null)
                                return (elem);
                        }
                    }
                }
                // Fallback for every miss: an unknown dictionary or entity, an uncached entity, a
                // null response or element list, or an index absent from the cached list.
                return BEngInterface.Current.NET_ElementByIdx(ClientRequest.CreateRequest(dbName), entityIdx, elementIdx);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Forwards the DB manager lock for the given lock type. UnlockDbManager below takes the
        /// same pair of arguments and builds its request the same way.
        /// </summary>
        [LogMethod()]
        public void LockDbManager(string database, DbManagerLockType dbManagerLockType)
        {
            try
            {
                BEngInterface.Current.DBM_LockDBManager(ClientRequest.CreateRequest(database, false), database, dbManagerLockType);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        [LogMethod()]
        public void UnlockDbManager(string database, DbManagerLockType dbManagerLockType)
        {
            try
            {
                BEngInterface.Current.DBM_UnlockDBManager(ClientRequest.CreateRequest(database, false), database, dbManagerLockType);
            }
            catch (Exception e)
            {
                throw ExceptionManagement.PackServerException(e);
            }
        }

        /// <summary>
        /// Procedure-level counterpart of the DB manager lock, identified by procedure name.
        /// UnlockDatabaseProcedure takes the same database and name.
        /// </summary>
        [LogMethod()]
        public void LockDatabaseProcedure(string database, string name)
        {
            try
            {
                BEngInterface.Current.DBM_LockDBProcedure(ClientRequest.CreateRequest(database, false), database, name);
            }
            catch (Exception e)
            {
                throw ExceptionManagement.PackServerException(e);
            }
        }

        [LogMethod()]
        public void UnlockDatabaseProcedure(string database, string name)
        {
            try
            {
                BEngInterface.Current.DBM_UnlockDBProcedure(ClientRequest.CreateRequest(database, false), database, name);
            }
            catch (Exception e)
            {
                throw ExceptionManagement.PackServerException(e);
            }
        }

        /// <summary>
        /// Runs AskDataDictionaryAction with DoNotSerialize set and discards the engine's result.
        /// The empty catch swallows every failure, so this method never throws to its caller.
        /// </summary>
        [LogMethod()]
        public void CheckIfThereIsANewDataDictionary(string dbName) {
            try
            {
                ServerActions.AskDataDictionaryAction action = new ServerActions.AskDataDictionaryAction();
                action.InputParams = new ServerActions.AskDataDictionaryParameters()
                {
                    DoNotSerialize = true
                };

                ServerActionEngine.Execute(action, dbName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the action's own InputParams, which must be ClearEntityParams for the cast to
        /// succeed. There is no try/catch here, so exceptions reach the caller without packing.
        /// </summary>
        [LogMethod()]
        public ActionResponse ClearEntity(string dbName, string procedureName, string userName, Int32 entityIdx)
        {
            ServerActions.ClearEntityAction action = new ServerActions.ClearEntityAction();
            ServerActions.ClearEntityParams inputParams = (ServerActions.ClearEntityParams)action.InputParams;
            inputParams.ClientRequest = ClientRequest.CreateRequest(dbName);
            inputParams.ProcedureDescription = procedureName;
            inputParams.UserName = userName;
            inputParams.EntityIdx = entityIdx;

            return (ActionResponse)ServerActionEngine.Execute(action, dbName);
        }

        [LogMethod()]
        public ActionResponse ClearCube(string dbName, string cubeName, bool useFilters, ClientFilters filters)
        {
            ServerActions.ClearCubeAction action = new ServerActions.ClearCubeAction();
            ServerActions.ClearCubeParams inputParams = (ServerActions.ClearCubeParams)action.InputParams;
            // A null filters argument becomes an empty ClientFilters, so the request always
            // carries an instance. Whether filters apply at all is decided separately by
            // UseFilters.
            inputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, filters == null ? new ClientFilters() : filters);
            inputParams.CubeName = cubeName;
            inputParams.UseFilters = useFilters;

            return (ActionResponse)ServerActionEngine.Execute(action, dbName);
        }

        [LogMethod()]
        public ServerResponse CubeDefine(String dbName, Cube cube, CubeVersionsCreationMode cubeVersionsCreationMode, List<DB_Group> groupList, Boolean beamCalling, Boolean beamAutocomplete)
        {
            // The faulted-state check runs first and is raised as a message box. The null database
            // check follows, so both checks happen before any action is built.
            if (BoardContext.Current.IsFaultedState)
                throw new BoardClientException((Localize.Me("This operation cannot be performed when Board is in faulted state")), ExceptionTypeEnum.MessageBox);
            if (dbName == null)
                throw new BoardClientException(Localize.Me("Database name cannot be null"));

            ServerActions.Workspace.CubeDefineAction action = new ServerActions.Workspace.CubeDefineAction();
            ServerActions.Workspace.CubeDefineParams inputParams = (ServerActions.Workspace.CubeDefineParams)action.InputParams;
            inputParams.Cube = cube;
            inputParams.GroupList = groupList;
            inputParams.CubeVersionsCreationMode = cubeVersionsCreationMode;
            inputParams.BeamCalling = beamCalling;
            inputParams.BeamAutoComplete = beamAutocomplete;

            return (ServerResponse)ServerActionEngine.Execute(action, dbName);
        }

        /// <summary>
        /// Calls the engine directly instead of going through an action as CubeDefine does, and has
        /// no exception packing.
        /// </summary>
        [LogMethod()]
        public ServerResponse CubeDefineVariances(String dbName, Cube cube) {
            return (BEngInterface.Current.DTB_CubeDefineVariances(ClientRequest.CreateRequest(dbName), cube));
        }

        /// <summary>
        /// This pass-through and the SQL tables one below forward to the static helper without
        /// exception packing.
        /// </summary>
        [LogMethod()]
        public String[] DataReader_GetConnectionsList(String dbName)
        {
            return BoardServerInterface.DataReader_GetConnectionsList(dbName);
        }

        [LogMethod()]
        public DataReadSqlTablesResponse DataReader_GetSqlTablesList(String dbName, String conName, String filter)
        {
            return BoardServerInterface.DataReader_GetSqlTablesList(dbName, conName, filter);
        }

        /// <summary>
        /// Searches the crawler index for the given text. Results are grouped by crawler source,
        /// and each hit is paired with a Guid.
        /// </summary>
        [LogMethod()]
        public Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CrawlerFind(String dbName, String text) {
            try
            {
                return BEngInterface.Current.CRW_Find(ClientRequest.CreateRequest(dbName), text);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Starts a crawler scan, passing empty strings, null and true for the remaining engine
        /// arguments.
        /// </summary>
        [LogMethod()]
        public void CrawlerScan(string dbName) {
            try
            {
                BEngInterface.Current.FLW_CrawlerScan(ClientRequest.CreateRequest(dbName), String.Empty, String.Empty, null, true);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Returns the length of a screen's stream, with the screen looked up by name inside the
        /// named capsule.
        /// </summary>
        [LogMethod()]
        public Int64 GetScreenSize(string capsule, string screen)
        {
            Capsule cap = BoardServerInterface.GetCapsule(capsule);
            // GetKey yields Guid.Empty for an unknown name, and that case is turned into a plain
            // Exception that names both the screen and the capsule.
            Guid screenId = cap.ScreenList.GetKey(screen);

            if (screenId == Guid.Empty)
                throw new Exception("Screen '" + screen + "' not found in capsule " + capsule);

            DateTime lastupd;
            using (Stream stream = BoardServerInterface.GetScreen(capsule, screenId, out lastupd))
            {
                // The stream is drained in 1024-byte chunks before Length is read, and the using
                // block disposes it after the return value is taken.
                byte[] buff = new byte[1024];
                while (stream.Read(buff, 0, buff.Length) > 0) ;
                return (stream.Length);
            }
        }

        [LogMethod()]
        public List<String> CrawlerGetDbList()
        {
            try
            {
                List<String> lst = BEngInterface.Current.CRW_GetDbList(ClientRequest.EmptyRequest);
                // Sorts in place with the default string comparer, which is culture-sensitive.
                lst.Sort();
                return (lst);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        [LogMethod()]
        public List<String> GetSQLFederatorProtocols()
        {
            return (BoardServerInterface.GetSQLFederatorProtocols());
        }

        /// <summary>
        /// The Beam scenario methods here forward straight to the static helpers with no exception
        /// packing.
        /// </summary>
        [LogMethod()]
        public List<BeamScenarioModel> GetBeamScenarios(string dbname)
        {
            return BoardServerInterface.GetBeamScenarios(dbname);
        }

        [LogMethod()]
        public void SaveBeamScenario(BeamScenarioModel beamScenario, string dbName, string scenarioName)
        {
            BoardServerInterface.SaveBeamScenario(beamScenario, dbName, scenarioName);
        }

        [LogMethod()]
        public bool RemoveBeamScenario(string dbname, string name)
        {
            return BoardServerInterface.RemoveBeamScenario(dbname, name);
        }

        [LogMethod()]
        public void RenameBeamScenario(string dbname, string oldName, string newName)
        {
            BoardServerInterface.RenameBeamScenario(dbname, oldName, newName);
        }

        [LogMethod()]
        public string LoadBeamScenarioResults(string dbname, string name)
        {
            return BoardServerInterface.LoadBeamScenarioResults(dbname, name);
        }

        /// <summary>
        /// Writes the blob produced by getBlobFunc to path. Returns the path on success and
        /// string.Empty on any failure.
        /// </summary>
        private string SaveBlobToDisk(string path, Func<BLOBFileInfo> getBlobFunc)
        {
            try
            {
                // The fetch runs inside the try, so an engine error or a null result also ends as
                // string.Empty rather than an exception.
                var fileToSave = getBlobFunc();
                // The nested using blocks dispose both streams, and FileMode.Create replaces any
                // existing file at path.
                using (var blobFileStream = fileToSave.Stream)
                using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    blobFileStream.CopyTo(f);
                }
                return path;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves the scenario's Excel file into the temp directory, using the scenario name as the
        /// file name.
        /// </summary>
        [LogMethod()]
        public String GetBeamXls(string dbName, string scenarioName)
        {
            var tempPath = Path.GetTempPath();
            string basePath = Path.GetFullPath(tempPath);
            // Appending the separator makes the prefix test below match only paths inside the
            // directory, not a sibling folder whose name merely starts the same way.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                basePath += Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(basePath, scenarioName + ".xls"));
            // GetFullPath resolves any relative segments in scenarioName. A name such as ..\report
            // resolves outside the temp folder, fails this test and returns string.Empty without
            // fetching anything.
            if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                return string.Empty;
            return SaveBlobToDisk(path, () => BEngStreamInterface.Current.BEAM_PredictiveGetFile(new BeamFileRequest(dbName, scenarioName, BeamFileType.Excel)));
        }
        
        /// <summary>
        /// Saves the Excel check file to a fixed pac.xls in the temp directory, so each call
        /// overwrites the file written by the previous one.
        /// </summary>
        [LogMethod()]
        public String GetPaCExcel(string dbName)
        {
            var tempPath = Path.GetTempPath();
            string path = Path.Combine(tempPath, "pac.xls");
            return SaveBlobToDisk(path, () => BEngStreamInterface.Current.NXL_GetExcelCheckFile(new ExcelFileRequest(ClientRequest.CreateRequest(dbName))));
        }

        /// <summary>
        /// Returns the scenario image blob, or null when the engine call throws, since the catch
        /// discards the exception.
        /// </summary>
        [LogMethod()]
        public BLOBFileInfo GetBeamImage(string dbName, string scenarioName)
        {
            BLOBFileInfo fileToReturn = null;
            try
            {
                fileToReturn = BEngStreamInterface.Current.BEAM_PredictiveGetFile(new BeamFileRequest(dbName, scenarioName, BeamFileType.Image));
            }
            catch (Exception)
            {

            }
            return fileToReturn;
        }

        /// <summary>
        /// The clustering methods mirror the scenario ones and forward to the static helpers
        /// unchanged.
        /// </summary>
        [LogMethod()]
        public List<BeamClusteringModel> GetBeamClusterings(string dbname)
        {
            return BoardServerInterface.GetBeamClusterings(dbname);
        }

        [LogMethod()]
        public void SaveBeamClustering(BeamClusteringModel beamScenario, string dbName, string scenarioName)
        {
            BoardServerInterface.SaveBeamClustering(beamScenario, dbName, scenarioName);
        }

        [LogMethod()]
        public bool RemoveBeamClustering(string dbname, string name)
        {
            return BoardServerInterface.RemoveBeamClustering(dbname, name);
        }

        [LogMethod()]
        public void RenameBeamClustering(string dbname, string oldName, string newName)
        {
            BoardServerInterface.RenameBeamClustering(dbname, oldName, newName);
        }

        [LogMethod()]
        public string LoadBeamClusteringResults(string dbname, string name)
        {
            return BoardServerInterface.LoadBeamClusteringResults(dbname, name);
        }

        /// <summary>
        /// Loads the row formats of an entity for a given style, keyed by Int32. Failures are
        /// packed.
        /// </summary>
        [LogMethod()]
        public GenericSerializableHashtable<Int32, RowFormat> EntityRowsFormatLoad(String dbName, Int32 entityIdx, String styleName) {
            try
            {
                return BEngInterface.Current.DTB_EntityRowsFormatLoad(ClientRequest.CreateRequest(dbName), entityIdx, styleName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        [LogMethod()]
        public void EntityRowsFormatSave(String dbName, Int32 entityIdx, String styleName, GenericSerializableHashtable<Int32, RowFormat> rowsFormat, bool isDefault)
        {
            // Refuses to save while Board is in a faulted state. The save itself runs as
            // EntityRowsFormatSaveAction, and its result is discarded.
            if (BoardContext.Current.IsFaultedState)
                throw new BoardClientException((Localize.Me("This operation cannot be performed when Board is in faulted state")), ExceptionTypeEnum.MessageBox);

            ServerActions.EntityRowsFormatSaveAction action = new ServerActions.EntityRowsFormatSaveAction();
            ServerActions.EntityRowsFormatSaveParams inputParams = (ServerActions.EntityRowsFormatSaveParams)action.InputParams;
            inputParams.EntityIdx = entityIdx;
            inputParams.StyleName = styleName;
            inputParams.RowsFormat = rowsFormat;
            inputParams.IsDefault = isDefault;

            ServerActionEngine.Execute(action, dbName);
        }

        [LogMethod()]
        public void EntityRowsFormatDelete(String dbName, Int32 entityIdx, String styleName)
        {
            // Uses the same faulted-state guard as the save, then runs the delete action for the
            // entity and style.
            if (BoardContext.Current.IsFaultedState)
                throw new BoardClientException((Localize.Me("This operation cannot be performed when Board is in faulted state")), ExceptionTypeEnum.MessageBox);

            ServerActions.EntityRowsFormatDeleteAction action = new ServerActions.EntityRowsFormatDeleteAction();
            ServerActions.EntityRowsFormatDeleteParams inputParams = (ServerActions.EntityRowsFormatDeleteParams)action.InputParams;
            inputParams.EntityIdx = entityIdx;
            inputParams.StyleName = styleName;

            ServerActionEngine.Execute(action, dbName);
        }

        [LogMethod()]
        public GenericSerializableHashtable<Int32, Int32> RelationsMoreAggregateGetIdxs(String dbName, Int32 entityIdx, Int32 elementIdx)
        {
            // The null check sits outside the try, so its BoardClientException reaches the caller
            // as thrown rather than packed.
            if (dbName == null)
                throw new BoardClientException(Localize.Me("Database name cannot be null"));

            try
            {
                return (BEngInterface.Current.ATO_RelationsMoreAggregateGetIdxs(ClientRequest.CreateRequest(dbName), entityIdx, elementIdx));
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Asks the stream interface for a language's dictionary, sending the caller's last update
        /// time with the request.
        /// </summary>
        [LogMethod()]
        public GlobalizationDictionaryFileInfo GetGlobalizationDictionary(String language, DateTime lastUpdateDateTime)
        {
            return BEngStreamInterface.Current.CPS_GetGlobalizationDictionary(new GlobalizationDictionaryRequest(language, lastUpdateDateTime));
        }

        /// <summary>
        /// Both log mode methods send a bare ClientRequest that carries no database name.
        /// </summary>
        [LogMethod()]
        public List<TypedPair<String, Boolean>> GetLogConfigurationList() 
        {
            return BEngInterface.Current.DTB_LogModeGet(new ClientRequest());
        }

        [LogMethod()]
        public Boolean SetLogConfigurationList(List<TypedPair<String, Boolean>> logs) 
        {
            return BEngInterface.Current.DTB_LogModeSet(new ClientRequest(), logs);
        }

        [LogMethod()]
        public ActionResponse ClearCubes(string dbName, bool useFilters, ClientFilters filters, List<string> cubes)
        {
            try
            {
                ServerActions.ClearCubesAction action = new ServerActions.ClearCubesAction();
                ServerActions.ClearCubesParams inputParams = (ServerActions.ClearCubesParams)action.InputParams;
                inputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, filters == null ? new ClientFilters() : filters);
                // Labels the request with a task description before the cube list and filter flag
                // are set. Null filters are replaced by an empty ClientFilters, as in ClearCube.
                inputParams.ClientRequestWithFilters.TaskDescription = "Clear cubes";
                inputParams.Cubes = cubes;
                inputParams.UseFilters = useFilters;

                return (ActionResponse)ServerActionEngine.Execute(action, dbName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Resets the variances of one cube directly through the engine, without an action or
        /// exception packing.
        /// </summary>
        [LogMethod()]
        public ActionResponse ClearVariance(string dbName, string cubeName, VarianceModeEnum variance)
        {
            return BEngInterface.Current.FLW_VariationsReset(ClientRequest.CreateRequest(dbName), cubeName, variance);
        }

        [LogMethod()]
        public LayoutResponse NexelWriteInplace(ClientFilters filters, Guid ScreenID, Guid controlId, CoreLayout cLayout) 
        {
            try
            {
                // This request also carries the screen id, unlike most requests here, which hold
                // only a database name and filters.
                ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest(cLayout.DatabaseName, filters, ScreenID);

                return BEngInterface.Current.NXL_NexelWriteInplace(request, cLayout, controlId);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        [LogMethod()]
        public void SaveNexelConfiguration(string dbName, BoardSharedStructures.NexelConfiguration configuration)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbName);
                // The configuration's own Name is passed to the engine alongside it, so a null
                // configuration fails at this line and the failure is packed.
                BEngInterface.Current.NXL_ConfigurationSave(request, configuration, configuration.Name);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        [LogMethod()]
        public List<NexelConfiguration> GetNexelConfigurations(string dbName)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbName);
                // Orders by Name with the default comparer and returns a new list. A null from the
                // engine would fail in OrderBy, and that failure is packed too.
                return BEngInterface.Current.NXL_ConfigurationsLoad(request).OrderBy(x => x.Name).ToList();
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }

        /// <summary>
        /// Removes a configuration by the given name, passed through unchanged. Failures are
        /// packed.
        /// </summary>
        [LogMethod()]
        public void RemoveNexelConfiguration(string dbName, string configurationName)
        {
            try
            {
                ClientRequest request = ClientRequest.CreateRequest(dbName);
                BEngInterface.Current.NXL_ConfigurationRemove(request, configurationName);
            }
            catch (Exception ex)
            {
                throw ExceptionManagement.PackServerException(ex);
            }
        }
        #endregion
    }
}
