using System;
using System.Collections.Generic;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;
using BoardSharedStructures.FastTrack;

namespace BoardServerInterface
{
    /// <summary>
    /// Each public method wraps one procedure step. It builds a server action or engine request
    /// tagged with the database, procedure description, user name and a task description, then
    /// hands it to the engine. The engine's response is returned untouched.
    /// </summary>
    public class BoardServerProcedureInterface
    {
        /// <summary>
        /// On the server the cache version comes from the procedure context's per-database
        /// dictionary; on a client it comes from the current board context. A server-side lookup
        /// for a database that is not in the dictionary falls through to an empty string, so the
        /// request carries no cache version at all.
        /// </summary>
        private static string GetCacheVersion(Procedures.ProcedureContext context, string dbName)
        {
            if (BoardBaseClasses.BoardContext.Current.IsServer)
            {
                if (context.DataDictionaryVersions.ContainsKey(dbName))
                    return context.DataDictionaryVersions[dbName];
            }
            else
                return BoardBaseClasses.BoardContext.Current.GetCacheVersion(dbName);
            return string.Empty;
        }

        /// <summary>
        /// Every request built here starts with the placeholder task description "Client task".
        /// Callers overwrite it after creation, and any caller that does not, such as ClearEntity,
        /// sends the placeholder.
        /// </summary>
        private static ClientRequest GenerateClientRequest(Procedures.ProcedureContext context,string dbName)
        {
            return ClientRequest.CreateRequest(dbName, "Client task",false,GetCacheVersion(context,dbName));
        }

        /// <summary>
        /// Same as GenerateClientRequest, but the filters object is attached to the request and the
        /// cache version is resolved for the given database.
        /// </summary>
        private static ClientRequestWithFilters GenerateClientRequestWithFilters(Procedures.ProcedureContext context,string dbName, ClientFilters filters)
        {
            return ClientRequestWithFilters.CreateRequest(dbName, "Client task", false, filters, GetCacheVersion(context, dbName));        
        }

        public static DbVerifyActionResponse  DBVerify(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, bool optimize)
        {
            ServerActions.ProcedureDBVerifyAction dbVerifyAction = new ServerActions.ProcedureDBVerifyAction();
            dbVerifyAction.InputParams.ClientRequest = GenerateClientRequest(context, dbName);
            // The task description reflects the optimize flag, so it reads "DB Verify and
            // optimize" or just "DB Verify". Optimize is also sent as a separate parameter.
            dbVerifyAction.InputParams.ClientRequest.TaskDescription = (optimize) ? "DB Verify and optimize" : "DB Verify";
            dbVerifyAction.InputParams.ProcedureDescription = procedureName;
            dbVerifyAction.InputParams.UserName = userName;
            dbVerifyAction.InputParams.Optimize = optimize;

            // The `as` cast yields null rather than throwing when the engine returns a response of
            // a different type, so callers must check for null.
            return ServerActionEngine.Execute(dbVerifyAction, dbName) as DbVerifyActionResponse;
        }

        public static ActionResponse AlignCube(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string cubeName, short version,
            ClientFilters filters, RamBoosterLevel ramBoosterLevel, bool useFilters)
        {
            ServerActions.AlignCubeAction alignCubeAction = new ServerActions.AlignCubeAction();
            // The filters are attached to the request whether or not useFilters is set. The flag
            // travels separately so the action can ignore them.
            alignCubeAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            alignCubeAction.InputParams.ClientRequestWithFilters.TaskDescription = "Aligning Cube";
            alignCubeAction.InputParams.ProcedureDescription = procedureName;
            alignCubeAction.InputParams.UserName = userName;
            alignCubeAction.InputParams.CubeName = cubeName;
            // The version is a short here, while ExtractCube takes an int cube version.
            alignCubeAction.InputParams.Version = version;
            alignCubeAction.InputParams.RamBoosterLevel = ramBoosterLevel;
            alignCubeAction.InputParams.UseFilters = useFilters;
            return ServerActionEngine.Execute(alignCubeAction,dbName);
        }
        public static ActionResponse Mdx(Procedures.ProcedureContext context,  string dbName, string procedureName, string userName, string cubeName, string connection, bool entitiesDefsMerge, bool entitiesMembersMerge,
            bool cubesDefsMerge, List<string> forcedBaseEntities, int membersCutoff, Dictionary<string, List<string>> includedEntities, List<string> forcedMeasures,
            bool isBW, bool useMembersCount, bool joinHierarchies, short codeDescWidth, bool rollUpHierarchies, short codeDescIncrement, bool checkHierarchiesConsistency, short membersToSample)
        {
            ServerActions.MdxAction mdxAction = new ServerActions.MdxAction();
            mdxAction.InputParams.ClientRequest = GenerateClientRequest(context, dbName);
            mdxAction.InputParams.ClientRequest.TaskDescription = "MDX";
            mdxAction.InputParams.UserName = userName;
            mdxAction.InputParams.ProcedureDescription = procedureName;
            mdxAction.InputParams.CubeName = cubeName;
            mdxAction.InputParams.Connection = connection;
            mdxAction.InputParams.EntitiesDefsMerge = entitiesDefsMerge;
            mdxAction.InputParams.EntitiesMembersMerge = entitiesMembersMerge;
            mdxAction.InputParams.CubesDefsMerge = cubesDefsMerge;
            mdxAction.InputParams.ForcedBaseEntities = forcedBaseEntities;
            mdxAction.InputParams.ForcedMeasures = forcedMeasures;
            mdxAction.InputParams.MembersCutoff = membersCutoff;
            mdxAction.InputParams.IncludedEntities = includedEntities;
            mdxAction.InputParams.JoinHierarchies = joinHierarchies;
            mdxAction.InputParams.UseMembersCount = useMembersCount;
            mdxAction.InputParams.IsBW = isBW;
            mdxAction.InputParams.CodeDescWidth = codeDescWidth;
            mdxAction.InputParams.RollUpHierarchies = rollUpHierarchies;
            mdxAction.InputParams.CodeDescIncrement = codeDescIncrement;
            mdxAction.InputParams.CheckHierarchiesConsistency = checkHierarchiesConsistency;
            mdxAction.InputParams.MembersToSample = membersToSample;

            return ServerActionEngine.Execute(mdxAction, dbName);
        }
        public static ActionResponse ClearCube(Procedures.ProcedureContext context, ClientFilters filters, string dbName, string procedureName, string userName, string cubeName, bool useFilters)
        {
            ServerActions.ClearCubeAction clearCubeAction = new ServerActions.ClearCubeAction();
            // As with AlignCube, the filters always ride on the request and useFilters decides
            // whether they apply.
            clearCubeAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context,dbName,filters);
            clearCubeAction.InputParams.ClientRequestWithFilters.TaskDescription = "Clear cube";
            clearCubeAction.InputParams.ProcedureDescription = procedureName;
            clearCubeAction.InputParams.CubeName = cubeName;
            clearCubeAction.InputParams.UserName = userName;
            clearCubeAction.InputParams.UseFilters = useFilters;
            return ServerActionEngine.Execute(clearCubeAction, dbName);
        }

        public static ActionResponse ClearCubes(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, List<string> cubes, bool useFilters)
        {
            ServerActions.ClearCubesAction clearCubesAction = new ServerActions.ClearCubesAction();
            clearCubesAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context,dbName,filters);
            clearCubesAction.InputParams.ClientRequestWithFilters.TaskDescription = "Clear cubes";
            clearCubesAction.InputParams.ProcedureDescription = procedureName;
            // The list of cube names is handed over as-is. No check for null, empty or duplicate
            // names is made here.
            clearCubesAction.InputParams.Cubes = cubes;
            clearCubesAction.InputParams.UserName = userName;
            clearCubesAction.InputParams.UseFilters = useFilters;
            return ServerActionEngine.Execute(clearCubesAction, dbName);
        }
        public static ActionResponse ClearEntity(Procedures.ProcedureContext context,string dbName,  string procedureName, string userName, int entityIdx)
        {
            ServerActions.ClearEntityAction clearEntityAction = new ServerActions.ClearEntityAction();
            // No task description is set here, so this request keeps the "Client task"
            // placeholder.
            clearEntityAction.InputParams.ClientRequest = GenerateClientRequest(context,dbName);
            clearEntityAction.InputParams.ProcedureDescription = procedureName;
            clearEntityAction.InputParams.UserName = userName;
            clearEntityAction.InputParams.EntityIdx = entityIdx;
            return ServerActionEngine.Execute(clearEntityAction, dbName);
        }

        public static ActionResponse DataFlow(Procedures.ProcedureContext context, string dbName, CoreLayout coreLayout, bool loopOverAllMembers, bool TryForceHBMPMode, bool BackCompatible)
        {
            ServerActions.DataFlowAction dataFlowAction = new ServerActions.DataFlowAction();
            // DataFlow takes its filters, procedure description and user from the context, not
            // from parameters. The same filters object goes both on the request and in the
            // separate Filters input.
            dataFlowAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            dataFlowAction.InputParams.ClientRequestWithFilters.TaskDescription = "DataFlow";
            dataFlowAction.InputParams.ProcedureDescription = context.Procedure.Description;
            dataFlowAction.InputParams.UserName = context.User;
            dataFlowAction.InputParams.CoreLayout = coreLayout;
            dataFlowAction.InputParams.Filters = context.Filters;
            dataFlowAction.InputParams.TryForceHBMPMode = TryForceHBMPMode;
            dataFlowAction.InputParams.BackCompatible = BackCompatible;
            dataFlowAction.InputParams.LoopOverAllMembers = loopOverAllMembers;
            return ServerActionEngine.Execute(dataFlowAction, dbName);
        }
        public static ActionResponse NexelWriteBack(Procedures.ProcedureContext context, string dbName, string configurationName, bool useConfigurationPages, bool useConfigurationSelections)
        {
            ServerActions.NexelWriteBackAction nexelWriteBackAction = new ServerActions.NexelWriteBackAction();
            // Like DataFlow, the procedure description and user name come from the context rather
            // than from arguments.
            nexelWriteBackAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            nexelWriteBackAction.InputParams.ClientRequestWithFilters.TaskDescription = "Nexel WriteBack";
            nexelWriteBackAction.InputParams.ProcedureDescription = context.Procedure.Description;
            nexelWriteBackAction.InputParams.UserName = context.User;
            nexelWriteBackAction.InputParams.ConfigurationName = configurationName;
            nexelWriteBackAction.InputParams.UseConfigurationPages = useConfigurationPages;
            nexelWriteBackAction.InputParams.UseConfigurationSelections = useConfigurationSelections;
            return ServerActionEngine.Execute(nexelWriteBackAction, dbName);
        }

        public static ActionResponse DataRead(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName,
            string userName, int protocolIdx, DataReadProtocolType protocolType, string fileName, bool onErrorStop, bool logFileDo, bool useFilters)
        {
            ServerActions.ProcedureDataReadAction dataReadAction = new ServerActions.ProcedureDataReadAction();
            dataReadAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            dataReadAction.InputParams.ClientRequestWithFilters.TaskDescription = "Data Reader";
            dataReadAction.InputParams.ProcedureDescription = procedureName;
            dataReadAction.InputParams.UserName = userName;
            // The protocol is identified both by index and by type. The file name, the error-stop
            // flag and the logging flag are forwarded unchanged.
            dataReadAction.InputParams.ProtocolIdx = protocolIdx;
            dataReadAction.InputParams.ProtocolType = protocolType;
            dataReadAction.InputParams.FileName = fileName;
            dataReadAction.InputParams.OnErrorStop = onErrorStop;
            dataReadAction.InputParams.LogFileDo = logFileDo;
            dataReadAction.InputParams.UseFilters = useFilters;
            return ServerActionEngine.Execute(dataReadAction, dbName);
        }

        public static ActionResponse ExtractCube(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, 
            string cubeName, int cubeVersion, string outputFileName, bool floatingPoint, bool tabDelimited)
        {
            ServerActions.ExtractCubeAction extractCubeAction = new ServerActions.ExtractCubeAction();
            extractCubeAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            extractCubeAction.InputParams.ClientRequestWithFilters.TaskDescription = "Extract Cube";
            extractCubeAction.InputParams.ProcedureDescription = procedureName;
            extractCubeAction.InputParams.UserName = userName;
            extractCubeAction.InputParams.CubeName = cubeName;
            extractCubeAction.InputParams.CubeVersion = cubeVersion;
            extractCubeAction.InputParams.OutputFileName = outputFileName;
            extractCubeAction.InputParams.FloatingPoint = floatingPoint;
            extractCubeAction.InputParams.TabDelimited = tabDelimited;
            return ServerActionEngine.Execute(extractCubeAction, dbName);
        }

        public static ActionResponse ExtractEntity(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, int entityIdx, 
            string outputFileName, bool tabDelimited)
        {
            ServerActions.ExtractEntityAction extractEntityAction = new ServerActions.ExtractEntityAction();
            extractEntityAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            extractEntityAction.InputParams.ClientRequestWithFilters.TaskDescription = "Extract Entity";
            extractEntityAction.InputParams.ProcedureDescription = procedureName;
            extractEntityAction.InputParams.UserName = userName;
            extractEntityAction.InputParams.EntityIdx = entityIdx;
            extractEntityAction.InputParams.OutputFileName = outputFileName;
            extractEntityAction.InputParams.TabDelimited = tabDelimited;
            return ServerActionEngine.Execute(extractEntityAction, dbName);
        }
        public static ActionResponse ExtractTree(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, int entityIdx, 
            string outputFileName, bool tabDelimited)
        {
            ServerActions.ExtractTreeAction extractTreeAction = new ServerActions.ExtractTreeAction();
            extractTreeAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            extractTreeAction.InputParams.ClientRequestWithFilters.TaskDescription = "Extract Tree";
            extractTreeAction.InputParams.ProcedureDescription = procedureName;
            extractTreeAction.InputParams.UserName = userName;
            extractTreeAction.InputParams.EntityIdx = entityIdx;
            extractTreeAction.InputParams.OutputFileName = outputFileName;
            extractTreeAction.InputParams.TabDelimited = tabDelimited;
            return ServerActionEngine.Execute(extractTreeAction, dbName);
        }

        public static ActionResponse BackupDatabase(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, string folderName, short BackupExpirationDays)
        {
            ServerActions.BackupDatabaseAction backupDatabaseAction = new ServerActions.BackupDatabaseAction();
            backupDatabaseAction.InputParams.ClientRequest = GenerateClientRequest(context,dbName);
            backupDatabaseAction.InputParams.ClientRequest.TaskDescription = "Backup database";
            backupDatabaseAction.InputParams.ProcedureDescription = procedureName;
            backupDatabaseAction.InputParams.UserName = userName;
            backupDatabaseAction.InputParams.FolderName = folderName;
            // The expiration count is a short, so its range is limited to what a short can hold.
            backupDatabaseAction.InputParams.BackupExpirationDays = BackupExpirationDays;

            return ServerActionEngine.Execute(backupDatabaseAction, dbName);
        }
        public static ActionResponse RestoreDatabase(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string folderName)
        {
            ServerActions.RestoreDatabaseAction restore = new ServerActions.RestoreDatabaseAction();
            restore.InputParams.ClientRequest = GenerateClientRequest(context,dbName);
            restore.InputParams.ClientRequest.TaskDescription = "Restore database";
            restore.InputParams.ProcedureDescription = procedureName;
            restore.InputParams.UserName = userName;
            restore.InputParams.FolderName = folderName;
            return ServerActionEngine.Execute(restore, dbName);
        }

        public static ActionResponse Normalize(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.NormalizeAction normalizeAction = new ServerActions.NormalizeAction();
            normalizeAction.InputParams.ClientRequest = GenerateClientRequest(context,dbName);
            normalizeAction.InputParams.ClientRequest.TaskDescription = "Normalize";
            normalizeAction.InputParams.ProcedureDescription = procedureName;
            normalizeAction.InputParams.UserName = userName;
            normalizeAction.InputParams.EntityIdx = entityIdx;
            return ServerActionEngine.Execute(normalizeAction, dbName);
        }
        /// <summary>
        /// ImplicitRelsRequired is forwarded to the bottom-up relation adjustment. The task
        /// description labels it as a bottom-up normalize.
        /// </summary>
        public static ActionResponse RelationsBottomUpAdjust(Procedures.ProcedureContext context,bool ImplicitRelsRequired, string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.RelationsBottomUpAdjustAction normalizeBottomUpAction = new ServerActions.RelationsBottomUpAdjustAction();
            normalizeBottomUpAction.InputParams.ClientRequest = GenerateClientRequest(context,dbName);
            normalizeBottomUpAction.InputParams.ClientRequest.TaskDescription = "Normalize Bottom Up";
            normalizeBottomUpAction.InputParams.ProcedureDescription = procedureName;
            normalizeBottomUpAction.InputParams.UserName = userName;
            normalizeBottomUpAction.InputParams.EntityIdx = entityIdx;
            normalizeBottomUpAction.InputParams.ImplicitRelsRequired = ImplicitRelsRequired;
            return ServerActionEngine.Execute(normalizeBottomUpAction, dbName);
        }
        /// <summary>
        /// This is the top-down counterpart of RelationsBottomUpAdjust, with the same parameters
        /// and its own task description.
        /// </summary>
        public static ActionResponse RelationsTopDonwAdjust(Procedures.ProcedureContext context, bool ImplicitRelsRequired, string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.RelationsTopDownAdjustAction normalizeTopDownAction = new ServerActions.RelationsTopDownAdjustAction();
            normalizeTopDownAction.InputParams.ClientRequest = GenerateClientRequest(context, dbName);
            normalizeTopDownAction.InputParams.ClientRequest.TaskDescription = "Normalize Top Down";
            normalizeTopDownAction.InputParams.ProcedureDescription = procedureName;
            normalizeTopDownAction.InputParams.UserName = userName;
            normalizeTopDownAction.InputParams.EntityIdx = entityIdx;
            normalizeTopDownAction.InputParams.ImplicitRelsRequired = ImplicitRelsRequired;
            return ServerActionEngine.Execute(normalizeTopDownAction, dbName);
        }
        /// <summary>
        /// context, dbName and the cache version play no part in this request.
        /// </summary>
        public static void CrawlerScan(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, bool waitForJoin)
        {
            // The crawler scan is called directly on the engine interface rather than through
            // ServerActionEngine, and it returns nothing to the caller. The request is not built
            // from dbName or the cache version.
            ClientRequest clientRequest = ClientRequest.EmptyRequest;
            clientRequest.TaskDescription = "Crawler scan";
            // waitForJoin is passed straight through to the engine call.
            BEngInterface.Current.FLW_CrawlerScan(clientRequest, procedureName, userName, null,waitForJoin);
        }

        public static ActionResponse BeamPredictiveRun(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, BeamScenarioModel scenario, bool useBeamFilters, bool isForcastOnly)
        {
            // The Beam runs call the engine interface directly and build the request without a
            // cache version, always using the context's filters.
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Predictive run";
            return BEngInterface.Current.FLW_BeamPredictiveRun(clientRequest, useBeamFilters, scenario, isForcastOnly, procedureName, userName);

        }

        /// <summary>
        /// Identical to BeamPredictiveRun except that the scenario is identified by name instead of
        /// by model.
        /// </summary>
        public static ActionResponse BeamPredictiveRunByName(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string beamScenarioName, bool useBeamFilters, bool isForcastOnly)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Predictive run";
            return BEngInterface.Current.FLW_BeamPredictiveRunByScenarioName(clientRequest, useBeamFilters, beamScenarioName, isForcastOnly, procedureName, userName);

        }

        public static ActionResponse BeamClusteringRun(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, BeamClusteringModel beamClustering, bool useBeamFilters)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Clustering run";
            return BEngInterface.Current.FLW_BeamClusteringRun(clientRequest, useBeamFilters, beamClustering, procedureName, userName);

        }

        /// <summary>
        /// Identical to BeamClusteringRun except that the clustering is identified by name.
        /// </summary>
        public static ActionResponse BeamClusteringRunByName(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string beamClusteringName, bool useBeamFilters)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Clustering run";
            return BEngInterface.Current.FLW_BeamClusteringRunByClusteringName(clientRequest, useBeamFilters, beamClusteringName, procedureName, userName);

        }


        public static ActionResponse Selection(Procedures.ProcedureContext context,  string dbName, string procedureName, string userName, bool runAsAdmin)
        {
            ServerActions.SelectionAction selectionAction = new ServerActions.SelectionAction();
            // Selection always uses the context's current filters, so any earlier ResetToAll or
            // selection change in the same context is reflected here.
            selectionAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters); ;
            selectionAction.InputParams.ClientRequestWithFilters.TaskDescription = "Selection";
            selectionAction.InputParams.ProcedureDescription = procedureName;
            selectionAction.InputParams.UserName = userName;
            selectionAction.InputParams.RunAsAdministrator = runAsAdmin;
            return ServerActionEngine.Execute(selectionAction, dbName);
        }
        public static ActionResponse ResetToAll(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, bool fullReset, bool runAsAdmin)
        {
            if (runAsAdmin)
            {
                if (fullReset)
                {
                    context.Filters.Selections = null;
                    context.Filters.Pages = null;
                }
                else
                {
                    // The administrator's partial reset removes this database's entries from both
                    // dictionaries. The non-administrator path below keeps the keys and sets their
                    // values to null.
                    if (context.Filters.Selections.ContainsKey(dbName))
                        context.Filters.Selections.Remove(dbName);
                    if (context.Filters.Pages.ContainsKey(dbName))
                        context.Filters.Pages.Remove(dbName);
                }
            }
            ServerActions.SelectionAction selectionAction = new ServerActions.SelectionAction();
            if (fullReset)
            {
                // The keys are copied into a list before the loop because assigning through the
                // indexer while enumerating the live key collection would invalidate the
                // enumerator. Every key is kept and its value is set to null, so for two databases
                // both entries stay and both become null.
                List<string> keys = context.Filters.Selections.Keys.Cast<string>().ToList();
                foreach (string key in keys)
                    context.Filters.Selections[key] = null;
                keys =  context.Filters.Pages.Keys.Cast<string>().ToList();
                foreach (string key in keys)
                    context.Filters.Pages[key] = null;
            }
            else
            {
                // Only this database's selection and page entries are cleared. Entries for other
                // databases are left untouched, and a missing key is skipped rather than added.
                if (context.Filters.Selections.ContainsKey(dbName))
                    context.Filters.Selections[dbName] = null;
                if (context.Filters.Pages.ContainsKey(dbName))
                    context.Filters.Pages[dbName] = null;
            }
            // The request is built after the filters have been cleared, so it carries the reset
            // state. Building it first would send the old selections.
            selectionAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            selectionAction.InputParams.ClientRequestWithFilters.TaskDescription = "Reset to all";
            selectionAction.InputParams.UserName = userName;
            selectionAction.InputParams.ProcedureDescription = procedureName;
            selectionAction.InputParams.RunAsAdministrator = runAsAdmin;
            return ServerActionEngine.Execute(selectionAction, dbName);
        }

        public static ActionResponse SelectBasedOnCube(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, int entityIdx, string cubeName, bool runAsAdmin, bool keepMode)
        {
            ServerActions.SelectionCubeAction selectionAction = new ServerActions.SelectionCubeAction();
            // The selection is based on the named cube for the given entity index. keepMode and
            // runAsAdmin are passed straight to the action.
            selectionAction.InputParams.ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters); ;
            selectionAction.InputParams.ClientRequestWithFilters.TaskDescription = "Select Based On";
            selectionAction.InputParams.ProcedureDescription = procedureName;
            selectionAction.InputParams.UserName = userName;
            selectionAction.InputParams.EntityIdx = entityIdx;
            selectionAction.InputParams.CubeName = cubeName;
            selectionAction.InputParams.RunAsAdministrator = runAsAdmin;
            selectionAction.InputParams.KeepMode = keepMode;
            return ServerActionEngine.Execute(selectionAction, dbName);
        }
        public static ActionResponse ExtractAllCubes( Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string outputFileName, bool floatingPoint, bool allVersions)
        {
            ServerActions.ExtractAllCubesAction extractAction = new ServerActions.ExtractAllCubesAction();
            // The bulk extract, data mart, save and FastTrack requests are built without a cache
            // version, unlike the per-object actions above.
            extractAction.InputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            extractAction.InputParams.ClientRequestWithFilters.TaskDescription = "Extract All Cubes";
            extractAction.InputParams.ProcedureDescription = procedureName;
            extractAction.InputParams.UserName = userName;
            extractAction.InputParams.OutputFileName = outputFileName;
            extractAction.InputParams.FloatingPoint = floatingPoint;
            extractAction.InputParams.AllVersions = allVersions;
            return ServerActionEngine.Execute(extractAction, dbName);
        }
        public static ActionResponse ExtractAllTrees( Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string outputFileName, bool replaceAllFiles)
        {
            ServerActions.ExtractAllTreesAction extractAction = new ServerActions.ExtractAllTreesAction();
            extractAction.InputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            extractAction.InputParams.ClientRequestWithFilters.TaskDescription = "Extract All Trees";
            extractAction.InputParams.ProcedureDescription = procedureName;
            extractAction.InputParams.UserName = userName;
            extractAction.InputParams.OutputFileName = outputFileName;
            extractAction.InputParams.AllVersions = replaceAllFiles;
            return ServerActionEngine.Execute(extractAction, dbName);
        }
        public static ActionResponse ReloadAllCubes(string dbName, string procedureName, string userName, bool clearBeforeLoad, bool deleteASCIIfiles, string outputFileName)
        {
            ServerActions.ReloadAllCubesAction reloadAction = new ServerActions.ReloadAllCubesAction();
            // The reload requests take no context and carry neither filters nor a cache version.
            reloadAction.InputParams.ClientRequest = ClientRequest.CreateRequest(dbName);
            reloadAction.InputParams.ClientRequest.TaskDescription = "Reload All Cubes";
            reloadAction.InputParams.ProcedureDescription = procedureName;
            reloadAction.InputParams.UserName = userName;
            reloadAction.InputParams.OutputFileName = outputFileName;
            reloadAction.InputParams.ClearBeforeLoad = clearBeforeLoad;
            reloadAction.InputParams.DeleteASCIIFiles = deleteASCIIfiles;
            return ServerActionEngine.Execute(reloadAction, dbName);
        }
        public static ActionResponse ReloadAllTrees(string dbName, string procedureName, string userName, bool clearBeforeLoad, bool deleteASCIIfiles, string outputFileName)
        {
            ServerActions.ReloadAllTreesAction reloadAction = new ServerActions.ReloadAllTreesAction();
            reloadAction.InputParams.ClientRequest = ClientRequest.CreateRequest(dbName);
            reloadAction.InputParams.ClientRequest.TaskDescription = "Reload All Tree";
            reloadAction.InputParams.ProcedureDescription = procedureName;
            reloadAction.InputParams.UserName = userName;
            reloadAction.InputParams.OutputFileName = outputFileName;
            reloadAction.InputParams.ClearBeforeLoad = clearBeforeLoad;
            reloadAction.InputParams.DeleteASCIIFiles = deleteASCIIfiles;
            return ServerActionEngine.Execute(reloadAction, dbName);
        }

        public static ActionResponse CreateDataMart(Procedures.ProcedureContext context, string procedureName, string userName, 
            string dbName, bool replaceDB, int entityIdx, short yearFrom, short yearTo, string dataMartName, string dataMartPath, List<string>users,
            bool useDataMartFolders)
        {
            ServerActions.DataMartCreateAction createAction = new ServerActions.DataMartCreateAction();
            createAction.InputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName,context.Filters);
            createAction.InputParams.ClientRequestWithFilters.TaskDescription = "Create DataMart";
            createAction.InputParams.ProcedureDescription = procedureName;
            createAction.InputParams.UserName = userName;
            createAction.InputParams.ReplaceDB = replaceDB;
            createAction.InputParams.EntityIdx = entityIdx;
            // The year range is sent as two shorts and is not checked here, so an inverted range
            // is passed to the engine as given.
            createAction.InputParams.YearFrom = yearFrom;
            createAction.InputParams.YearTo = yearTo;
            createAction.InputParams.DataMartName = dataMartName;
            createAction.InputParams.DataMartPath = dataMartPath;
            // The user list is handed over as-is. No check for null, empty or duplicate entries is
            // made here.
            createAction.InputParams.Users = users;
            createAction.InputParams.UseDataMartFolders = useDataMartFolders;
            return ServerActionEngine.Execute(createAction, dbName);
        }

        public static ActionResponse SaveDatabaseToDisk(Procedures.ProcedureContext context, string procedureName, string userName, string dbName, bool allDatabases)
        {
            ServerActions.SaveDatabaseToDiskAction saveDatabaseToDisk = new ServerActions.SaveDatabaseToDiskAction();
            saveDatabaseToDisk.InputParams.ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            saveDatabaseToDisk.InputParams.ClientRequestWithFilters.TaskDescription = "Save Database to Disk";
            saveDatabaseToDisk.InputParams.ProcedureDescription = procedureName;
            saveDatabaseToDisk.InputParams.UserName = userName;
            // The request targets dbName, but allDatabases asks the action to cover every
            // database.
            saveDatabaseToDisk.InputParams.AllDatabases = allDatabases;
            return ServerActionEngine.Execute(saveDatabaseToDisk, dbName);
        }
        /// <summary>
        /// A null database name makes the lock call a silent no-op. No request is sent and nothing
        /// signals the skip to the caller.
        /// </summary>
        public static void ExclusiveLock(string dbName, bool lockDb, Procedures.ProcedureContext context,string userName, string procedureName)
        {
            if (dbName == null)
                return;
            // lockDb chooses between taking and releasing the exclusive lock on the database.
            BEngInterface.Current.FLW_DbExclusive(GenerateClientRequest(context,dbName),procedureName,userName, lockDb);        
        }
        public static List<int> GetEntitiesByTree(Procedures.ProcedureContext context, string dbName,string userName, string procedureName,int eIdx)
        {
            // A null database name returns null rather than an empty list, so callers must handle
            // null.
            if (dbName == null)
                return null;
            ClientRequest clientRequest = GenerateClientRequest(context,dbName);
            // The task description reads "Reset Tree" even though the call retrieves entities by
            // tree.
            clientRequest.TaskDescription = "Reset Tree";
            return BEngInterface.Current.FLW_GetEntitiesByTree(clientRequest,procedureName,userName,eIdx);            
        }

        public static object GetCubeValue(Procedures.ProcedureContext context,string dbName, string userName, string cubeName,ClientFilters filters, string procedureName)
        {
            // A null database name returns null without contacting the engine. The value type
            // otherwise depends on the engine's response for the cube.
            if (dbName == null)
                return null;
            ClientRequestWithFilters clientRequest = GenerateClientRequestWithFilters(context,dbName,filters);
            // The description labels this request as coming from an if-then-else step.
            clientRequest.TaskDescription = "If then else";
            return BEngInterface.Current.FLW_GetCubeValue(clientRequest, procedureName, userName, cubeName);            
        }

        public static ActionResponse RunFastTrack(Procedures.ProcedureContext context, string procedureName, string userName, string dbName, FastTrackConfiguration configuration, string fileName)
        {
            ServerActions.RunFastTrackAction runFastTrack = new ServerActions.RunFastTrackAction();
            // FastTrack uses a plain request without filters or a cache version. The configuration
            // object and file name are passed through unchanged.
            runFastTrack.InputParams.ClientRequest = ClientRequest.CreateRequest(dbName);
            runFastTrack.InputParams.ClientRequest.TaskDescription = "FastTrack";
            runFastTrack.InputParams.ProcedureDescription = procedureName;
            runFastTrack.InputParams.UserName = userName;
            runFastTrack.InputParams.Configuration = configuration;
            runFastTrack.InputParams.FileName = fileName;
            return ServerActionEngine.Execute(runFastTrack, dbName);
        }
    }

}
