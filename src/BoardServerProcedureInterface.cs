/*
 * Builds and dispatches server-side jobs for a procedure step, one static method per job kind, so
 * callers pass plain arguments instead of assembling request objects. Most methods create a
 * ServerActions action, cast its InputParams to the matching params type, fill in a client
 * request, task label, procedure description, user name and job fields, then run it through
 * ServerActionEngine.Execute for the given database. The other methods call BEngInterface.Current
 * directly. Requests made through the private helpers carry a cache version taken from the
 * procedure context on the server, or from BoardContext on a client. ResetToAll is the only method
 * that changes the caller's context.Filters before sending.
 */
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
    /// Stateless static facade: it keeps no fields, and everything a call needs comes from its
    /// arguments, the procedure context and the process-wide BoardContext and BEngInterface
    /// singletons.
    /// </summary>
    public class BoardServerProcedureInterface
    {
        /// <summary>
        /// Resolves the cache version stamped onto outgoing requests; which source is used depends
        /// on whether this process is running as the server.
        /// </summary>
        private static string GetCacheVersion(Procedures.ProcedureContext context, string dbName)
        {
            // On the server the version comes from the per-procedure DataDictionaryVersions map; a
            // client process delegates the lookup to its own BoardContext instead.
            if (BoardBaseClasses.BoardContext.Current.IsServer)
            {
                // A database missing from the map is not an error here: control falls through to
                // the empty-string return below rather than throwing KeyNotFoundException from the
                // indexer.
                if (context.DataDictionaryVersions.ContainsKey(dbName))
                    return context.DataDictionaryVersions[dbName];
            }
            else
                return BoardBaseClasses.BoardContext.Current.GetCacheVersion(dbName);
            // Reached only on the server path when dbName has no entry in DataDictionaryVersions.
            return string.Empty;
        }

        /// <summary>
        /// Shared factory for requests without filters; every caller that uses it gets the
        /// placeholder task text "Client task" plus the resolved cache version, and then overwrites
        /// the task text where a specific label is wanted.
        /// </summary>
        private static ClientRequest GenerateClientRequest(Procedures.ProcedureContext context,string dbName)
        {
            // The third argument is passed as false on every request this class builds through
            // this helper.
            return ClientRequest.CreateRequest(dbName, "Client task",false,GetCacheVersion(context,dbName));
        }

        /// <summary>
        /// Filtered variant of GenerateClientRequest; the filters object is handed through as
        /// given, so callers decide whether it is an explicit argument or context.Filters.
        /// </summary>
        private static ClientRequestWithFilters GenerateClientRequestWithFilters(Procedures.ProcedureContext context,string dbName, ClientFilters filters)
        {
            return ClientRequestWithFilters.CreateRequest(dbName, "Client task", false, filters, GetCacheVersion(context, dbName));        
        }

        /// <summary>
        /// Runs a database verify job; the optimize flag is sent both as a params field and in the
        /// task label, so "DB Verify and optimize" appears for optimize = true and "DB Verify" for
        /// false.
        /// </summary>
        public static DbVerifyActionResponse  DBVerify(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, bool optimize)
        {
            // The same action instance is reused through repeated casts of InputParams; each cast
            // throws InvalidCastException if the action's params are not ProcedureDBVerifyParams.
            ServerActions.ProcedureDBVerifyAction dbVerifyAction = new ServerActions.ProcedureDBVerifyAction();
            ((ServerActions.ProcedureDBVerifyParams)dbVerifyAction.InputParams).ClientRequest = GenerateClientRequest(context, dbName);
            ((ServerActions.ProcedureDBVerifyParams)dbVerifyAction.InputParams).ClientRequest.TaskDescription = (optimize) ? "DB Verify and optimize" : "DB Verify";
            ((ServerActions.ProcedureDBVerifyParams)dbVerifyAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ProcedureDBVerifyParams)dbVerifyAction.InputParams).UserName = userName;
            ((ServerActions.ProcedureDBVerifyParams)dbVerifyAction.InputParams).Optimize = optimize;

            // Uses "as" instead of a cast, so a response of another type comes back as null rather
            // than throwing; callers must check for null before reading verify-specific results.
            return ServerActionEngine.Execute(dbVerifyAction, dbName) as DbVerifyActionResponse;
        }

        /// <summary>
        /// Runs a cube alignment job with explicit filters; useFilters is sent as a separate flag,
        /// so filters are always attached to the request whether or not the job is told to apply
        /// them.
        /// </summary>
        public static ActionResponse AlignCube(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string cubeName, short version,
            ClientFilters filters, RamBoosterLevel ramBoosterLevel, bool useFilters)
        {
            // The request must be assigned before the next line, because that line reads
            // ClientRequestWithFilters back from InputParams to replace "Client task" with
            // "Aligning Cube".
            ServerActions.AlignCubeAction alignCubeAction = new ServerActions.AlignCubeAction();
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).ClientRequestWithFilters.TaskDescription = "Aligning Cube";
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).UserName = userName;
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).CubeName = cubeName;
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).Version = version;
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).RamBoosterLevel = ramBoosterLevel;
            ((ServerActions.AlignCubeParams)alignCubeAction.InputParams).UseFilters = useFilters;
            // The direct cast throws InvalidCastException if Execute returns an object that is not
            // an ActionResponse; a null result passes through unchanged.
            return (ActionResponse)ServerActionEngine.Execute(alignCubeAction,dbName);
        }
        /// <summary>
        /// Runs an MDX import job; it takes no filters, so it uses the plain request, and every
        /// remaining argument is copied one-to-one into a same-named MdxParams field with no
        /// validation or defaults applied here.
        /// </summary>
        public static ActionResponse Mdx(Procedures.ProcedureContext context,  string dbName, string procedureName, string userName, string cubeName, string connection, bool entitiesDefsMerge, bool entitiesMembersMerge,
            bool cubesDefsMerge, List<string> forcedBaseEntities, int membersCutoff, Dictionary<string, List<string>> includedEntities, List<string> forcedMeasures,
            bool isBW, bool useMembersCount, bool joinHierarchies, short codeDescWidth, bool rollUpHierarchies, short codeDescIncrement, bool checkHierarchiesConsistency, short membersToSample)
        {
            // List and dictionary arguments such as forcedBaseEntities and includedEntities are
            // assigned by reference, so later changes by the caller to those collections are
            // visible through these params.
            ServerActions.MdxAction mdxAction = new ServerActions.MdxAction();
            ((ServerActions.MdxParams)mdxAction.InputParams).ClientRequest = GenerateClientRequest(context, dbName);
            ((ServerActions.MdxParams)mdxAction.InputParams).ClientRequest.TaskDescription = "MDX";
            ((ServerActions.MdxParams)mdxAction.InputParams).UserName = userName;
            ((ServerActions.MdxParams)mdxAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.MdxParams)mdxAction.InputParams).CubeName = cubeName;
            ((ServerActions.MdxParams)mdxAction.InputParams).Connection = connection;
            ((ServerActions.MdxParams)mdxAction.InputParams).EntitiesDefsMerge = entitiesDefsMerge;
            ((ServerActions.MdxParams)mdxAction.InputParams).EntitiesMembersMerge = entitiesMembersMerge;
            ((ServerActions.MdxParams)mdxAction.InputParams).CubesDefsMerge = cubesDefsMerge;
            ((ServerActions.MdxParams)mdxAction.InputParams).ForcedBaseEntities = forcedBaseEntities;
            ((ServerActions.MdxParams)mdxAction.InputParams).ForcedMeasures = forcedMeasures;
            ((ServerActions.MdxParams)mdxAction.InputParams).MembersCutoff = membersCutoff;
            ((ServerActions.MdxParams)mdxAction.InputParams).IncludedEntities = includedEntities;
            ((ServerActions.MdxParams)mdxAction.InputParams).JoinHierarchies = joinHierarchies;
            ((ServerActions.MdxParams)mdxAction.InputParams).UseMembersCount = useMembersCount;
            ((ServerActions.MdxParams)mdxAction.InputParams).IsBW = isBW;
            ((ServerActions.MdxParams)mdxAction.InputParams).CodeDescWidth = codeDescWidth;
            ((ServerActions.MdxParams)mdxAction.InputParams).RollUpHierarchies = rollUpHierarchies;
            ((ServerActions.MdxParams)mdxAction.InputParams).CodeDescIncrement = codeDescIncrement;
            ((ServerActions.MdxParams)mdxAction.InputParams).CheckHierarchiesConsistency = checkHierarchiesConsistency;
            ((ServerActions.MdxParams)mdxAction.InputParams).MembersToSample = membersToSample;

            // The database name passed to Execute is the same one used to build the request and
            // look up its cache version.
            return (ActionResponse)ServerActionEngine.Execute(mdxAction, dbName);
        }
        /// <summary>
        /// Clears one cube; note the parameter order differs from AlignCube, with filters before
        /// dbName, so positional callers must match this signature exactly.
        /// </summary>
        public static ActionResponse ClearCube(Procedures.ProcedureContext context, ClientFilters filters, string dbName, string procedureName, string userName, string cubeName, bool useFilters)
        {
            ServerActions.ClearCubeAction clearCubeAction = new ServerActions.ClearCubeAction();
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context,dbName,filters);
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).ClientRequestWithFilters.TaskDescription = "Clear cube";
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).CubeName = cubeName;
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).UserName = userName;
            ((ServerActions.ClearCubeParams)clearCubeAction.InputParams).UseFilters = useFilters;
            // Returns whatever ActionResponse the engine produces for the clear; this method adds
            // no handling of its own.
            return (ActionResponse)ServerActionEngine.Execute(clearCubeAction, dbName);
        }

        /// <summary>
        /// Multi-cube form of ClearCube; the cubes list is passed by reference as given, so an
        /// empty list is sent as-is and its handling is left to the action.
        /// </summary>
        public static ActionResponse ClearCubes(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, List<string> cubes, bool useFilters)
        {
            ServerActions.ClearCubesAction clearCubesAction = new ServerActions.ClearCubesAction();
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context,dbName,filters);
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).ClientRequestWithFilters.TaskDescription = "Clear cubes";
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).Cubes = cubes;
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).UserName = userName;
            ((ServerActions.ClearCubesParams)clearCubesAction.InputParams).UseFilters = useFilters;
            return (ActionResponse)ServerActionEngine.Execute(clearCubesAction, dbName);
        }
        /// <summary>
        /// Clears one entity by index; unlike its neighbours it never overwrites the task label, so
        /// the request keeps the "Client task" text set by GenerateClientRequest.
        /// </summary>
        public static ActionResponse ClearEntity(Procedures.ProcedureContext context,string dbName,  string procedureName, string userName, int entityIdx)
        {
            // Only the request, procedure description, user name and entity index are filled; no
            // filters are involved.
            ServerActions.ClearEntityAction clearEntityAction = new ServerActions.ClearEntityAction();
            ((ServerActions.ClearEntityParams)clearEntityAction.InputParams).ClientRequest = GenerateClientRequest(context,dbName);
            ((ServerActions.ClearEntityParams)clearEntityAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ClearEntityParams)clearEntityAction.InputParams).UserName = userName;
            ((ServerActions.ClearEntityParams)clearEntityAction.InputParams).EntityIdx = entityIdx;
            return (ActionResponse)ServerActionEngine.Execute(clearEntityAction, dbName);
        }

        /// <summary>
        /// Runs a data flow using only the context for identity and filters: procedure description
        /// comes from context.Procedure.Description and the user from context.User, not from
        /// arguments.
        /// </summary>
        public static ActionResponse DataFlow(Procedures.ProcedureContext context, string dbName, CoreLayout coreLayout, bool loopOverAllMembers, bool TryForceHBMPMode, bool BackCompatible)
        {
            // context.Filters is used twice, once inside the request and again as
            // DataFlowParams.Filters below, so both fields refer to the same filters object.
            ServerActions.DataFlowAction dataFlowAction = new ServerActions.DataFlowAction();
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).ClientRequestWithFilters.TaskDescription = "DataFlow";
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).ProcedureDescription = context.Procedure.Description;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).UserName = context.User;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).CoreLayout = coreLayout;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).Filters = context.Filters;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).TryForceHBMPMode = TryForceHBMPMode;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).BackCompatible = BackCompatible;
            ((ServerActions.DataFlowParams)dataFlowAction.InputParams).LoopOverAllMembers = loopOverAllMembers;
            // The flags TryForceHBMPMode and BackCompatible are forwarded under their own names
            // with no interpretation here.
            return (ActionResponse)ServerActionEngine.Execute(dataFlowAction, dbName);
        }
        /// <summary>
        /// Same context-driven pattern as DataFlow: filters, procedure description and user all
        /// come from the context, and only the configuration name and two usage flags are supplied
        /// by the caller.
        /// </summary>
        public static ActionResponse NexelWriteBack(Procedures.ProcedureContext context, string dbName, string configurationName, bool useConfigurationPages, bool useConfigurationSelections)
        {
            ServerActions.NexelWriteBackAction nexelWriteBackAction = new ServerActions.NexelWriteBackAction();
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).ClientRequestWithFilters.TaskDescription = "Nexel WriteBack";
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).ProcedureDescription = context.Procedure.Description;
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).UserName = context.User;
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).ConfigurationName = configurationName;
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).UseConfigurationPages = useConfigurationPages;
            ((ServerActions.NexelWriteBackParams)nexelWriteBackAction.InputParams).UseConfigurationSelections = useConfigurationSelections;
            return (ActionResponse)ServerActionEngine.Execute(nexelWriteBackAction, dbName);
        }

        /// <summary>
        /// Runs a data reader job for one protocol; every argument after userName is copied
        /// straight into DataReadParams, and useFilters travels separately from the filters
        /// attached to the request.
        /// </summary>
        public static ActionResponse DataRead(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName,
            string userName, int protocolIdx, DataReadProtocolType protocolType, string fileName, bool onErrorStop, bool logFileDo, bool useFilters)
        {
            ServerActions.ProcedureDataReadAction dataReadAction = new ServerActions.ProcedureDataReadAction();
            ((ServerActions.DataReadParams)dataReadAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            ((ServerActions.DataReadParams)dataReadAction.InputParams).ClientRequestWithFilters.TaskDescription = "Data Reader";
            ((ServerActions.DataReadParams)dataReadAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).UserName = userName;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).ProtocolIdx = protocolIdx;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).ProtocolType = protocolType;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).FileName = fileName;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).OnErrorStop = onErrorStop;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).LogFileDo = logFileDo;
            ((ServerActions.DataReadParams)dataReadAction.InputParams).UseFilters = useFilters;
            return (ActionResponse)ServerActionEngine.Execute(dataReadAction, dbName);
        }

        /// <summary>
        /// Extracts one cube to a file; the cube version here is an int while AlignCube takes a
        /// short for its version, so callers cannot reuse the same variable type for both.
        /// </summary>
        public static ActionResponse ExtractCube(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, 
            string cubeName, int cubeVersion, string outputFileName, bool floatingPoint, bool tabDelimited)
        {
            ServerActions.ExtractCubeAction extractCubeAction = new ServerActions.ExtractCubeAction();
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).ClientRequestWithFilters.TaskDescription = "Extract Cube";
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).UserName = userName;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).CubeName = cubeName;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).CubeVersion = cubeVersion;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).FloatingPoint = floatingPoint;
            ((ServerActions.ExtractCubeParams)extractCubeAction.InputParams).TabDelimited = tabDelimited;
            return (ActionResponse)ServerActionEngine.Execute(extractCubeAction, dbName);
        }

        /// <summary>
        /// Extracts one entity by index to a file with explicit filters attached to the request.
        /// </summary>
        public static ActionResponse ExtractEntity(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, int entityIdx, 
            string outputFileName, bool tabDelimited)
        {
            ServerActions.ExtractEntityAction extractEntityAction = new ServerActions.ExtractEntityAction();
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).ClientRequestWithFilters.TaskDescription = "Extract Entity";
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).UserName = userName;
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ExtractEntityParams)extractEntityAction.InputParams).TabDelimited = tabDelimited;
            return (ActionResponse)ServerActionEngine.Execute(extractEntityAction, dbName);
        }
        /// <summary>
        /// Mirrors ExtractEntity field for field but builds ExtractTreeAction with
        /// ExtractTreeParams and the task label "Extract Tree".
        /// </summary>
        public static ActionResponse ExtractTree(Procedures.ProcedureContext context,  ClientFilters filters, string dbName, string procedureName, string userName, int entityIdx, 
            string outputFileName, bool tabDelimited)
        {
            ServerActions.ExtractTreeAction extractTreeAction = new ServerActions.ExtractTreeAction();
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, filters);
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).ClientRequestWithFilters.TaskDescription = "Extract Tree";
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).UserName = userName;
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ExtractTreeParams)extractTreeAction.InputParams).TabDelimited = tabDelimited;
            return (ActionResponse)ServerActionEngine.Execute(extractTreeAction, dbName);
        }

        /// <summary>
        /// Backs up the database into folderName; BackupExpirationDays is forwarded as a short
        /// without range checking in this method.
        /// </summary>
        public static ActionResponse BackupDatabase(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, string folderName, short BackupExpirationDays)
        {
            ServerActions.BackupDatabaseAction backupDatabaseAction = new ServerActions.BackupDatabaseAction();
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).ClientRequest = GenerateClientRequest(context,dbName);
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).ClientRequest.TaskDescription = "Backup database";
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).UserName = userName;
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).FolderName = folderName;
            ((ServerActions.BackupDatabaseParams)backupDatabaseAction.InputParams).BackupExpirationDays = BackupExpirationDays;

            return (ActionResponse)ServerActionEngine.Execute(backupDatabaseAction, dbName);
        }
        /// <summary>
        /// Restores from folderName; it takes no expiration argument, so that params field is left
        /// at whatever value the action's params already hold.
        /// </summary>
        public static ActionResponse RestoreDatabase(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string folderName)
        {
            // The restore action's InputParams are cast to BackupDatabaseParams below, so the
            // restore and backup requests share one params shape for the fields set here.
            ServerActions.RestoreDatabaseAction restore = new ServerActions.RestoreDatabaseAction();
            ((ServerActions.BackupDatabaseParams)restore.InputParams).ClientRequest = GenerateClientRequest(context,dbName);
            ((ServerActions.BackupDatabaseParams)restore.InputParams).ClientRequest.TaskDescription = "Restore database";
            ((ServerActions.BackupDatabaseParams)restore.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.BackupDatabaseParams)restore.InputParams).UserName = userName;
            ((ServerActions.BackupDatabaseParams)restore.InputParams).FolderName = folderName;
            return (ActionResponse)ServerActionEngine.Execute(restore, dbName);
        }

        /// <summary>
        /// Runs normalization for one entity index with an unfiltered request labelled "Normalize".
        /// </summary>
        public static ActionResponse Normalize(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.NormalizeAction normalizeAction = new ServerActions.NormalizeAction();
            ((ServerActions.NormalizeParams)normalizeAction.InputParams).ClientRequest = GenerateClientRequest(context,dbName);
            ((ServerActions.NormalizeParams)normalizeAction.InputParams).ClientRequest.TaskDescription = "Normalize";
            ((ServerActions.NormalizeParams)normalizeAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.NormalizeParams)normalizeAction.InputParams).UserName = userName;
            ((ServerActions.NormalizeParams)normalizeAction.InputParams).EntityIdx = entityIdx;
            return (ActionResponse)ServerActionEngine.Execute(normalizeAction, dbName);
        }
        /// <summary>
        /// Bottom-up relations adjustment; ImplicitRelsRequired comes second in this signature,
        /// ahead of dbName, and is copied into RelationsAdjustParams.
        /// </summary>
        public static ActionResponse RelationsBottomUpAdjust(Procedures.ProcedureContext context,bool ImplicitRelsRequired, string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.RelationsBottomUpAdjustAction normalizeBottomUpAction = new ServerActions.RelationsBottomUpAdjustAction();
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).ClientRequest = GenerateClientRequest(context,dbName);
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).ClientRequest.TaskDescription = "Normalize Bottom Up";
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).UserName = userName;
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.RelationsAdjustParams)normalizeBottomUpAction.InputParams).ImplicitRelsRequired = ImplicitRelsRequired;
            return (ActionResponse)ServerActionEngine.Execute(normalizeBottomUpAction, dbName);
        }
        /// <summary>
        /// Top-down counterpart of RelationsBottomUpAdjust with the same argument order and params
        /// type; only the action class and the task label differ.
        /// </summary>
        public static ActionResponse RelationsTopDonwAdjust(Procedures.ProcedureContext context, bool ImplicitRelsRequired, string dbName, string procedureName, string userName, int entityIdx)
        {
            ServerActions.RelationsTopDownAdjustAction normalizeTopDownAction = new ServerActions.RelationsTopDownAdjustAction();
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).ClientRequest = GenerateClientRequest(context, dbName);
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).ClientRequest.TaskDescription = "Normalize Top Down";
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).UserName = userName;
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.RelationsAdjustParams)normalizeTopDownAction.InputParams).ImplicitRelsRequired = ImplicitRelsRequired;
            return (ActionResponse)ServerActionEngine.Execute(normalizeTopDownAction, dbName);
        }
        /// <summary>
        /// Starts a crawler scan and returns nothing, so callers get no response object to inspect.
        /// </summary>
        public static void CrawlerScan(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, bool waitForJoin)
        {
            // This path starts from ClientRequest.EmptyRequest rather than GenerateClientRequest,
            // so no database name or cache version is attached to the request here.
            ClientRequest clientRequest = ClientRequest.EmptyRequest;
            clientRequest.TaskDescription = "Crawler scan";
            // Passes null in the fourth argument position and forwards waitForJoin unchanged to
            // the engine call.
            BEngInterface.Current.FLW_CrawlerScan(clientRequest, procedureName, userName, null,waitForJoin);
        }

        /// <summary>
        /// Runs a Beam predictive scenario given as a model object; it bypasses ServerActionEngine
        /// and returns the engine interface's response directly.
        /// </summary>
        public static ActionResponse BeamPredictiveRun(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, BeamScenarioModel scenario, bool useBeamFilters, bool isForcastOnly)
        {
            // Built with the two-argument CreateRequest, so unlike requests from
            // GenerateClientRequestWithFilters no cache version is passed in this call.
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Predictive run";
            return BEngInterface.Current.FLW_BeamPredictiveRun(clientRequest, useBeamFilters, scenario, isForcastOnly, procedureName, userName);

        }

        /// <summary>
        /// Same as BeamPredictiveRun but identifies the scenario by name, leaving the lookup to the
        /// engine call.
        /// </summary>
        public static ActionResponse BeamPredictiveRunByName(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string beamScenarioName, bool useBeamFilters, bool isForcastOnly)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Predictive run";
            return BEngInterface.Current.FLW_BeamPredictiveRunByScenarioName(clientRequest, useBeamFilters, beamScenarioName, isForcastOnly, procedureName, userName);

        }

        /// <summary>
        /// Runs Beam clustering from a model object, with the request built from dbName and
        /// context.Filters as in the predictive methods.
        /// </summary>
        public static ActionResponse BeamClusteringRun(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, BeamClusteringModel beamClustering, bool useBeamFilters)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Clustering run";
            return BEngInterface.Current.FLW_BeamClusteringRun(clientRequest, useBeamFilters, beamClustering, procedureName, userName);

        }

        /// <summary>
        /// Name-based clustering run; apart from the scenario identifier it matches
        /// BeamClusteringRun argument for argument.
        /// </summary>
        public static ActionResponse BeamClusteringRunByName(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string beamClusteringName, bool useBeamFilters)
        {
            ClientRequestWithFilters clientRequest = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            clientRequest.TaskDescription = "Beam Clustering run";
            return BEngInterface.Current.FLW_BeamClusteringRunByClusteringName(clientRequest, useBeamFilters, beamClusteringName, procedureName, userName);

        }


        /// <summary>
        /// Sends the current context filters as a selection job; runAsAdmin is forwarded as
        /// RunAsAdministrator without changing the filters locally.
        /// </summary>
        public static ActionResponse Selection(Procedures.ProcedureContext context,  string dbName, string procedureName, string userName, bool runAsAdmin)
        {
            ServerActions.SelectionAction selectionAction = new ServerActions.SelectionAction();
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters); ;
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ClientRequestWithFilters.TaskDescription = "Selection";
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).UserName = userName;
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).RunAsAdministrator = runAsAdmin;
            return (ActionResponse)ServerActionEngine.Execute(selectionAction, dbName);
        }
        /// <summary>
        /// Resets selections and pages in context.Filters, then sends the modified filters as a
        /// selection job; the context is changed before the request is built, and the changes
        /// remain in the caller's context afterwards.
        /// </summary>
        public static ActionResponse ResetToAll(Procedures.ProcedureContext context,string dbName, string procedureName, string userName, bool fullReset, bool runAsAdmin)
        {
            // With runAsAdmin, entries are removed or whole collections dropped; without it, the
            // later block keeps keys but nulls their values, so the two modes leave different
            // shapes behind.
            if (runAsAdmin)
            {
                // Example with fullReset = true and runAsAdmin = true: both Selections and Pages
                // become null, and neither later branch runs because both test !runAsAdmin.
                if (fullReset)
                {
                    // After this, context.Filters.Selections is null, so any later code that
                    // indexes it needs a null check.
                    context.Filters.Selections = null;
                    context.Filters.Pages = null;
                }
                else
                {
                    // Example with fullReset = false and runAsAdmin = true for database "Sales":
                    // the "Sales" keys are removed from both collections and other databases'
                    // entries stay as they were.
                    if (context.Filters.Selections.ContainsKey(dbName))
                        context.Filters.Selections.Remove(dbName);
                    if (context.Filters.Pages.ContainsKey(dbName))
                        context.Filters.Pages.Remove(dbName);
                }
            }
            // The action is created only after the admin branch, but its params are filled after
            // all filter changes are done, so the request sees the final filter state.
            ServerActions.SelectionAction selectionAction = new ServerActions.SelectionAction();
            // Example with fullReset = true and runAsAdmin = false: every key in Selections and
            // Pages is kept, but each value is set to null.
            if (fullReset && !runAsAdmin)
            {
                // Keys are copied into a list first because writing values while enumerating a
                // collection's own key view can invalidate the enumerator.
                List<string> keys = context.Filters.Selections.Keys.Cast<string>().ToList();
                foreach (string key in keys)
                    context.Filters.Selections[key] = null;
                keys =  context.Filters.Pages.Keys.Cast<string>().ToList();
                foreach (string key in keys)
                    context.Filters.Pages[key] = null;
            }
            else if (!runAsAdmin)
            {
                // Non-admin partial reset: only dbName's entries are nulled, and only if present,
                // so a database with no entries is left untouched rather than gaining null keys.
                if (context.Filters.Selections.ContainsKey(dbName))
                    context.Filters.Selections[dbName] = null;
                if (context.Filters.Pages.ContainsKey(dbName))
                    context.Filters.Pages[dbName] = null;
            }
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters);
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ClientRequestWithFilters.TaskDescription = "Reset to all";
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).UserName = userName;
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.RunAsAdministratorParams)selectionAction.InputParams).RunAsAdministrator = runAsAdmin;
            // Runs the same SelectionAction as Selection; only the task label and the filter
            // changes made above differ.
            return (ActionResponse)ServerActionEngine.Execute(selectionAction, dbName);
        }

        /// <summary>
        /// Selects entity members based on a cube; keepMode and runAsAdmin are forwarded unchanged
        /// and the current context filters are sent with the request.
        /// </summary>
        public static ActionResponse SelectBasedOnCube(Procedures.ProcedureContext context, string dbName, string procedureName, string userName, int entityIdx, string cubeName, bool runAsAdmin, bool keepMode)
        {
            ServerActions.SelectionCubeAction selectionAction = new ServerActions.SelectionCubeAction();
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).ClientRequestWithFilters = GenerateClientRequestWithFilters(context, dbName, context.Filters); ;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).ClientRequestWithFilters.TaskDescription = "Select Based On";
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).UserName = userName;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).CubeName = cubeName;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).RunAsAdministrator = runAsAdmin;
            ((ServerActions.SelectionCubeParams)selectionAction.InputParams).KeepMode = keepMode;
            return (ActionResponse)ServerActionEngine.Execute(selectionAction, dbName);
        }
        /// <summary>
        /// Extracts all cubes to outputFileName; it does not use the cache-versioned helper, so the
        /// request is built from dbName and context.Filters only.
        /// </summary>
        public static ActionResponse ExtractAllCubes( Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string outputFileName, bool floatingPoint, bool allVersions)
        {
            // The caller's context.Filters object is attached directly, so changes made to it
            // before Execute runs are included in the request.
            ServerActions.ExtractAllCubesAction extractAction = new ServerActions.ExtractAllCubesAction();
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).ClientRequestWithFilters.TaskDescription = "Extract All Cubes";
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).UserName = userName;
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).FloatingPoint = floatingPoint;
            ((ServerActions.ExtractAllCubesParams)extractAction.InputParams).AllVersions = allVersions;
            return (ActionResponse)ServerActionEngine.Execute(extractAction, dbName);
        }
        /// <summary>
        /// Extracts all trees; the replaceAllFiles argument is stored in the params field named
        /// AllVersions.
        /// </summary>
        public static ActionResponse ExtractAllTrees( Procedures.ProcedureContext context, string dbName, string procedureName, string userName, string outputFileName, bool replaceAllFiles)
        {
            // Uses ExtractAllParams here, while ExtractAllCubes casts to ExtractAllCubesParams, so
            // the two extract-all actions expose different params types.
            ServerActions.ExtractAllTreesAction extractAction = new ServerActions.ExtractAllTreesAction();
            ((ServerActions.ExtractAllParams)extractAction.InputParams).ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            ((ServerActions.ExtractAllParams)extractAction.InputParams).ClientRequestWithFilters.TaskDescription = "Extract All Trees";
            ((ServerActions.ExtractAllParams)extractAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ExtractAllParams)extractAction.InputParams).UserName = userName;
            ((ServerActions.ExtractAllParams)extractAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ExtractAllParams)extractAction.InputParams).AllVersions = replaceAllFiles;
            return (ActionResponse)ServerActionEngine.Execute(extractAction, dbName);
        }
        /// <summary>
        /// Reloads all cubes; it takes no procedure context, so the request is built directly from
        /// dbName without filters or a cache version.
        /// </summary>
        public static ActionResponse ReloadAllCubes(string dbName, string procedureName, string userName, bool clearBeforeLoad, bool deleteASCIIfiles, string outputFileName)
        {
            // ClearBeforeLoad and DeleteASCIIFiles are set after the output file name; the order
            // of these assignments has no effect, since each writes a separate field.
            ServerActions.ReloadAllCubesAction reloadAction = new ServerActions.ReloadAllCubesAction();
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClientRequest = ClientRequest.CreateRequest(dbName);
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClientRequest.TaskDescription = "Reload All Cubes";
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).UserName = userName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClearBeforeLoad = clearBeforeLoad;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).DeleteASCIIFiles = deleteASCIIfiles;
            return (ActionResponse)ServerActionEngine.Execute(reloadAction, dbName);
        }
        /// <summary>
        /// Tree counterpart of ReloadAllCubes with identical arguments and the same ReloadAllParams
        /// shape; the task label reads "Reload All Tree".
        /// </summary>
        public static ActionResponse ReloadAllTrees(string dbName, string procedureName, string userName, bool clearBeforeLoad, bool deleteASCIIfiles, string outputFileName)
        {
            ServerActions.ReloadAllTreesAction reloadAction = new ServerActions.ReloadAllTreesAction();
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClientRequest = ClientRequest.CreateRequest(dbName);
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClientRequest.TaskDescription = "Reload All Tree";
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).UserName = userName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).OutputFileName = outputFileName;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).ClearBeforeLoad = clearBeforeLoad;
            ((ServerActions.ReloadAllParams)reloadAction.InputParams).DeleteASCIIFiles = deleteASCIIfiles;
            return (ActionResponse)ServerActionEngine.Execute(reloadAction, dbName);
        }

        /// <summary>
        /// Creates a data mart; dbName is the fourth argument, after procedureName and userName,
        /// unlike most methods here, and the year range is forwarded as shorts without checking
        /// that yearFrom is not later than yearTo.
        /// </summary>
        public static ActionResponse CreateDataMart(Procedures.ProcedureContext context, string procedureName, string userName, 
            string dbName, bool replaceDB, int entityIdx, short yearFrom, short yearTo, string dataMartName, string dataMartPath, List<string>users,
            bool useDataMartFolders)
        {
            // The users list is assigned by reference below, so an empty list is sent as-is and
            // its meaning is decided by the action.
            ServerActions.DataMartCreateAction createAction = new ServerActions.DataMartCreateAction();
            ((ServerActions.DataMartCreateParams)createAction.InputParams).ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName,context.Filters);
            ((ServerActions.DataMartCreateParams)createAction.InputParams).ClientRequestWithFilters.TaskDescription = "Create DataMart";
            ((ServerActions.DataMartCreateParams)createAction.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).UserName = userName;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).ReplaceDB = replaceDB;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).EntityIdx = entityIdx;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).YearFrom = yearFrom;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).YearTo = yearTo;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).DataMartName = dataMartName;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).DataMartPath = dataMartPath;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).Users = users;
            ((ServerActions.DataMartCreateParams)createAction.InputParams).UseDataMartFolders = useDataMartFolders;
            return (ActionResponse)ServerActionEngine.Execute(createAction, dbName);
        }

        /// <summary>
        /// Saves to disk; allDatabases is forwarded as a flag, while the request and Execute call
        /// are still scoped to dbName.
        /// </summary>
        public static ActionResponse SaveDatabaseToDisk(Procedures.ProcedureContext context, string procedureName, string userName, string dbName, bool allDatabases)
        {
            ServerActions.SaveDatabaseToDiskAction saveDatabaseToDisk = new ServerActions.SaveDatabaseToDiskAction();
            ((ServerActions.SaveDatabaseToDiskParams)saveDatabaseToDisk.InputParams).ClientRequestWithFilters = ClientRequestWithFilters.CreateRequest(dbName, context.Filters);
            ((ServerActions.SaveDatabaseToDiskParams)saveDatabaseToDisk.InputParams).ClientRequestWithFilters.TaskDescription = "Save Database to Disk";
            ((ServerActions.SaveDatabaseToDiskParams)saveDatabaseToDisk.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.SaveDatabaseToDiskParams)saveDatabaseToDisk.InputParams).UserName = userName;
            ((ServerActions.SaveDatabaseToDiskParams)saveDatabaseToDisk.InputParams).AllDatabases = allDatabases;
            return (ActionResponse)ServerActionEngine.Execute(saveDatabaseToDisk, dbName);
        }
        /// <summary>
        /// Toggles an exclusive lock on the database through the engine interface; lockDb = true
        /// requests the lock and false is forwarded the same way, with no response returned to the
        /// caller.
        /// </summary>
        public static void ExclusiveLock(string dbName, bool lockDb, Procedures.ProcedureContext context,string userName, string procedureName)
        {
            // A null database name is a silent no-op: the method returns without contacting the
            // engine, while an empty string still goes through.
            if (dbName == null)
                return;
            // Sends the plain cache-versioned request with its default "Client task" label, since
            // no TaskDescription is set on this path.
            BEngInterface.Current.FLW_DbExclusive(GenerateClientRequest(context,dbName),procedureName,userName, lockDb);        
        }
        /// <summary>
        /// Returns the entity indexes the engine reports for tree eIdx, or null when dbName is
        /// null, so callers must treat null as "nothing requested".
        /// </summary>
        public static List<int> GetEntitiesByTree(Procedures.ProcedureContext context, string dbName,string userName, string procedureName,int eIdx)
        {
            // Null here means no call was made, which callers cannot tell apart from a null
            // returned by the engine itself.
            if (dbName == null)
                return null;
            // The request is kept in a local so its task label can be set before the engine call
            // below.
            ClientRequest clientRequest = GenerateClientRequest(context,dbName);
            clientRequest.TaskDescription = "Reset Tree";
            return BEngInterface.Current.FLW_GetEntitiesByTree(clientRequest,procedureName,userName,eIdx);            
        }

        /// <summary>
        /// Reads a single cube value under the given filters and returns it untyped as object;
        /// callers must cast the result to the type they expect.
        /// </summary>
        public static object GetCubeValue(Procedures.ProcedureContext context,string dbName, string userName, string cubeName,ClientFilters filters, string procedureName)
        {
            // As with GetEntitiesByTree, a null dbName short-circuits to null without any engine
            // call.
            if (dbName == null)
                return null;
            // Filters come from the argument rather than context.Filters, so the caller controls
            // which slice of the cube is read.
            ClientRequestWithFilters clientRequest = GenerateClientRequestWithFilters(context,dbName,filters);
            clientRequest.TaskDescription = "If then else";
            // The engine's return value is passed back unchanged, including null.
            return BEngInterface.Current.FLW_GetCubeValue(clientRequest, procedureName, userName, cubeName);            
        }

        /// <summary>
        /// Runs a FastTrack configuration against fileName; like the reload methods it builds the
        /// request from dbName alone, so the context passed in is not read here.
        /// </summary>
        public static ActionResponse RunFastTrack(Procedures.ProcedureContext context, string procedureName, string userName, string dbName, FastTrackConfiguration configuration, string fileName)
        {
            // The configuration object is assigned by reference below, so the action reads it as
            // it stands when Execute runs.
            ServerActions.RunFastTrackAction runFastTrack = new ServerActions.RunFastTrackAction();
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).ClientRequest = ClientRequest.CreateRequest(dbName);
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).ClientRequest.TaskDescription = "FastTrack";
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).ProcedureDescription = procedureName;
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).UserName = userName;
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).Configuration = configuration;
            ((ServerActions.RunFastTrackParams)runFastTrack.InputParams).FileName = fileName;
            return (ActionResponse)ServerActionEngine.Execute(runFastTrack, dbName);
        }
    }

}
