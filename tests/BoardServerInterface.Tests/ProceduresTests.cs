/*
 * Runs the procedure layer end to end through the static BoardServerInterface and
 * BoardServerProcedureInterface entry points and a BoardServerService instance, building each
 * scenario on a database from TestDatabase.Create. The private helpers build a ProcedureContext
 * and a customer-only filter, and read back per-customer totals of a cube, so most tests run a
 * step and then check its response message and the totals it leaves behind. Messages, tasks,
 * checkpoints and stored configurations are all reached through the same static interface, so
 * tests pick distinct database names and fresh Guids to keep their entries apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using BoardServerInterface.ServerActions.Workspace;
using BoardUtilities;
using Procedures;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;
using BSPI = BoardServerInterface.BoardServerProcedureInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Procedures: procedure storage and runtime, the procedure steps, the SQL
    /// federator, Beam, Nexel configurations and the crawler. Sales cells of TestDatabase.Create(db,
    /// 1, 2, 3, 4, 5, 6) total 3, 7 and 11 for C1, C2 and C3.
    /// </summary>
    public class ProceduresTests
    {
        /// <summary>
        /// Builds a context with a new Guid on each call, so checkpoint and frozen-run entries
        /// keyed by Id don't collide between tests. The description P and user u are what task
        /// listings are later matched against. A null filter argument becomes an empty
        /// ClientFilters.
        /// </summary>
        private static ProcedureContext Context(ClientFilters filters = null)
        {
            return new ProcedureContext { Id = Guid.NewGuid(), Filters = filters ?? new ClientFilters(), Procedure = new Procedure { Description = "P" }, User = "u", DataDictionaryVersions = new Dictionary<string, string>() };
        }

        /// <summary>
        /// Filters selecting these customers in the database.
        /// </summary>
        private static ClientFilters Customers(string db, params int[] customers)
        {
            var filters = new ClientFilters();
            // Only the Customer entity is selected, keyed by database name. For example,
            // Customers(db, 1, 2) yields one selection with element indexes 1 and 2 and no Product
            // selection.
            var selection = new UserSelection { EntityIdx = TestDatabase.Customer, ElementsList = customers.Select(c => new UserSelectionItem { ElementIdx = c }).ToList() };
            filters.Selections[db] = new UserSelectionList { Items = { selection } };
            return filters;
        }

        private static double[] Totals(string db, string cube = "Sales")
        {
            // The layout gives one row per Customer element and a single block, so each row's
            // Values[0] is that customer's total over products; with the documented data, Sales
            // gives {3, 7, 11}. The empty ClientFilters passed here keep earlier context filters
            // from shaping the read.
            var layout = new CoreLayout { DatabaseName = db, RowEntityIdx = TestDatabase.Customer, Blocks = { new LayoutBlock { CubeName = cube } } };
            return BSI.ExecuteLayoutToSpread(layout, Guid.Empty, db, new ClientFilters(), null, null, null, Guid.Empty).Rows.Select(r => r.Values[0]).ToArray();
        }

        private static string Text(ProcedureContext context)
        {
            // Contexts are compared as Base64 of their serialized bytes, which is also the form
            // the checkpoint and frozen-run calls take and return.
            return Convert.ToBase64String(context.SerializeToBytes());
        }

        private static string TempFile(string name)
        {
            // The prefix keeps this class's files together in the shared temp folder. A test
            // reuses the same name to overwrite or reload a file.
            return Path.Combine(Path.GetTempPath(), "ProceduresTests-" + name);
        }

        [Fact]
        public void ProceduresAreStoredByDatabaseAndCapsule()
        {
            const string db = "ProcStoreDb";
            TestDatabase.Create(db);
            // Saved out of order; the listing is expected sorted by name, with a/Clear before
            // b/Load.
            BSI.SaveDatabaseProcedure(db, "b/Load", "x1");
            BSI.SaveDatabaseProcedure(db, "a/Clear", "x2");
            Assert.Equal(new[] { "a/Clear", "b/Load" }, BSI.GetDatabaseProcedures(db));
            Assert.Equal("x1", BSI.LoadDatabaseProcedure(db, "b/Load"));
            BSI.DeleteDatabaseProcedure(db, "b/Load");
            Assert.Null(BSI.LoadDatabaseProcedure(db, "b/Load"));

            BSI.SaveCapsuleProcedure("/ProcStore", "p", "y");
            Assert.Equal("y", BSI.LoadCapsuleProcedure("/ProcStore", "p"));
            // Capsule procedures are keyed by capsule path as well as name, so the same name under
            // another path is not found.
            Assert.Null(BSI.LoadCapsuleProcedure("/ProcStoreOther", "p"));
            BSI.DeleteCapsuleProcedure("/ProcStore", "p");
            Assert.Null(BSI.LoadCapsuleProcedure("/ProcStore", "p"));

            // An extract with no file name lands in the database's batch folder.
            Assert.True(BSI.ExtractEntity(db, TestDatabase.Customer, false));
            Assert.Single(BSI.GetBatchFiles(db));
        }

        [Fact]
        public void RuntimeKeepsMessagesCheckpointsFrozenRunsAndTasks()
        {
            Guid run = Guid.NewGuid();
            // Two failures with the same run Id fold into one message, and that message must carry
            // text from the later report, a2.
            BSI.ReportFailedProcedure(run, "Load", "e1", "a1", "c1");
            BSI.ReportFailedProcedure(run, "Load", "e2", "a2", "c2");
            MailboxMessage failed = BSI.GetMessages().Single(m => m.Id == run);
            Assert.Equal("Procedure Load failed", failed.Subject);
            Assert.Contains("a2", failed.Text);
            BSI.DeleteMessage(run);
            Assert.DoesNotContain(BSI.GetMessages(), m => m.Id == run);

            ProcedureContext context = Context();
            // A checkpoint is expected to return the serialized text unchanged and to be removed
            // by Id.
            BSI.UpdateCheckpointProcedure(Text(context));
            Assert.Equal(Text(context), BSI.GetCheckpointProcedure(context.Id));
            BSI.DeleteCheckpointProcedure(context.Id);
            Assert.Null(BSI.GetCheckpointProcedure(context.Id));

            // Running a frozen procedure stores it and registers a task under the context's
            // procedure description P and user u.
            BSI.RunFrozenProcedure(Text(context));
            Assert.Equal(Text(context), BSI.GetFrozenProcedure(context.Id));
            Assert.Contains(BSI.GetAllTasks(), t => t.ProcedureName == "P" && t.UserName == "u");
            BSI.DeleteFrozenProcedure(context.Id);
            Assert.Null(BSI.GetFrozenProcedure(context.Id));

            TestDatabase.Create("ClusterDb");
            // Uploading a one-cube database should report 1 cube(s) and leave exactly one task
            // tagged with that database; StopTask must then take it off the task list.
            Assert.Equal("Cluster upload of ClusterDb to the master: 1 cube(s)", BSI.ClusterSlaveUploadToMaster("ClusterDb", "Upload", "u").Message);
            BoardTaskInfo task = BSI.GetAllTasks().Single(t => t.DbName == "ClusterDb");
            Assert.Equal("Upload", task.ProcedureName);
            BSI.StopTask(task.TaskID);
            Assert.DoesNotContain(BSI.GetAllTasks(), t => t.DbName == "ClusterDb");
        }

        [Fact]
        public void GetMessagesSortsOnlyListsOfTwoOrMore()
        {
            // Messages from other tests share the same store, so all of them are deleted first;
            // otherwise the single-element check could fail.
            BSI.GetMessages().ForEach(m => BSI.DeleteMessage(m.Id));
            Assert.Empty(BSI.GetMessages());
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();
            // Null error, action and context texts are accepted; only the Id and procedure name
            // matter for ordering here.
            BSI.ReportFailedProcedure(first, "First", null, null, null);
            Assert.Equal(new[] { first }, BSI.GetMessages().Select(m => m.Id));
            BSI.ReportFailedProcedure(second, "Second", null, null, null);

            // The engine answers in order of arrival; src/ sorts newest first.
            Assert.Equal(new[] { second, first }, BSI.GetMessages().Select(m => m.Id));
        }

        [Fact]
        public void StepsClearAlignAndVerifyCells()
        {
            const string db = "StepsDb";
            // Here C1's second cell is 0, so one of the six cells is empty and the totals start at
            // {1, 7, 11}.
            TestDatabase.Create(db, 1, 0, 3, 4, 5, 6);
            ProcedureContext context = Context(Customers(db, 1, 2));
            DbVerifyActionResponse verify = BSPI.DBVerify(context, db, "P", "u", true);
            Assert.Equal("DB Verify of StepsDb: 1 cube(s), 6 cell(s), 1 empty cell(s) dropped", verify.Message);
            // An empty database name yields null rather than a response.
            Assert.Null(BSPI.DBVerify(context, "", "P", "u", false));

            // Filtering to customer 1 clears only its one non-empty cell, so totals go from {1, 7,
            // 11} to {0, 7, 11}.
            ActionResponse cleared = BSPI.ClearCube(context, Customers(db, 1), db, "P", "u", "Sales", true);
            Assert.Equal("Clear cube(s) Sales of StepsDb (filtered): 1 cell(s) cleared", cleared.Message);
            Assert.Equal(new double[] { 0, 7, 11 }, Totals(db));

            // A deleted element leaves its cells behind until the cube is aligned.
            BSI.CommitElementsChanges(db, new ElementsManagementParams { EntityIdx = TestDatabase.Customer, ElementsChanges = { new TypedPair<Element, DBActionEnum>(new Element { Idx = 3 }, DBActionEnum.Delete) } });
            // Aligning after C3's deletion drops its two cells, 5 and 6.
            Assert.EndsWith("2 cell(s) dropped", BSPI.AlignCube(context, db, "P", "u", "Sales", 0, new ClientFilters(), RamBoosterLevel.None, false).Message);

            // With C3 gone, only C2's two cells remain, so clearing the whole cube clears 2 and
            // leaves {0, 0} for C1 and C2.
            Assert.EndsWith("2 cell(s) cleared", new BoardServerService().ClearCubes(db, false, null, new List<string> { "Sales" }).Message);
            Assert.Equal(new double[] { 0, 0 }, Totals(db));
            // Product has two elements, P1 and P2. The run also leaves a task described as Client
            // task for this database.
            Assert.EndsWith("2 element(s) cleared", BSPI.ClearEntity(context, db, "P", "u", TestDatabase.Product).Message);
            Assert.Contains(BSI.GetAllTasks(), t => t.DbName == db && t.Description == "Client task");
        }

        [Fact]
        public void DataFlowNexelWriteBackAndCubeValue()
        {
            const string db = "FlowDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            // Total is dimensioned by Customer alone, so it holds one value per customer.
            new BoardServerService().CubeDefine(db, new Cube { Name = "Total", EntityIdxs = { TestDatabase.Customer } }, CubeVersionsCreationMode.DoNotAlignToTimeRange, null, false, false);
            ProcedureContext context = Context(Customers(db, 1, 2));
            var layout = new CoreLayout { DatabaseName = db, RowEntityIdx = TestDatabase.Customer, Blocks = { new LayoutBlock { CubeName = "Sales" }, new LayoutBlock { CubeName = "Total" } } };
            // The context filter selects C1 and C2, so only their Sales totals, 3 and 7, are
            // written into Total, and C3's row stays 0.
            Assert.EndsWith("2 cell(s) written", BSPI.DataFlow(context, db, layout, false, false, false).Message);
            Assert.Equal(new double[] { 3, 7, 0 }, Totals(db, "Total"));

            var service = new BoardServerService();
            // The saved configuration carries its own filter for C3, and the write-back is
            // expected to use it rather than the context's C1 and C2, filling in the missing 11.
            service.SaveNexelConfiguration(db, new NexelConfiguration { Name = "N", Layout = layout, Filters = Customers(db, 3) });
            BSPI.NexelWriteBack(context, db, "N", false, true);
            Assert.Equal(new double[] { 3, 7, 11 }, Totals(db, "Total"));

            // Summed over C1 and C2: 3 + 7 = 10. A null database yields null.
            Assert.Equal(10.0, BSPI.GetCubeValue(context, db, "u", "Sales", Customers(db, 1, 2), "P"));
            Assert.Null(BSPI.GetCubeValue(context, null, "u", "Sales", null, "P"));
        }

        [Fact]
        public void ExtractsWriteLinesThatReloadReadsBack()
        {
            const string db = "ExtractDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            ProcedureContext context = Context();
            string cube = TempFile("cube.txt");
            // Only C2's cells are extracted, as tab-separated customer, product and value lines.
            BSPI.ExtractCube(context, Customers(db, 2), db, "P", "u", "Sales", 0, cube, false, true);
            Assert.Equal(new[] { "C2\tP1\t3", "C2\tP2\t4" }, File.ReadAllLines(cube));
            string entity = TempFile("entity.txt");
            // The entity extract writes the code and description separated by a comma. The tree
            // extract for C3 then overwrites the same file with just the code.
            BSPI.ExtractEntity(context, Customers(db, 1), db, "P", "u", TestDatabase.Customer, entity, false);
            Assert.Equal(new[] { "C1,C1 description" }, File.ReadAllLines(entity));
            BSPI.ExtractTree(context, Customers(db, 3), db, "P", "u", TestDatabase.Customer, entity, true);
            Assert.Equal(new[] { "C3" }, File.ReadAllLines(entity));

            string all = TempFile("all.txt");
            // All six Sales cells are written, one line each.
            BSPI.ExtractAllCubes(context, db, "P", "u", all, true, false);
            Assert.Equal(6, File.ReadAllLines(all).Length);
            BSPI.ClearCubes(context, null, db, "P", "u", new List<string> { "Sales" }, false);
            // Reloading after the clear restores {3, 7, 11}, and the file no longer exists
            // afterwards.
            Assert.EndsWith("6 line(s) read, 0 rejected", BSPI.ReloadAllCubes(db, "P", "u", true, true, all).Message);
            Assert.Equal(new double[] { 3, 7, 11 }, Totals(db));
            Assert.False(File.Exists(all));

            // Trees are written as entity,element lines, five in all.
            BSPI.ExtractAllTrees(context, db, "P", "u", all, false);
            Assert.Equal(new[] { "Customer,C1", "Customer,C2", "Customer,C3", "Product,P1", "Product,P2" }, File.ReadAllLines(all));
            // Appending two lines makes seven. C4 is read and adds a fourth customer; Nobody names
            // no entity, so the message counts 6 read and 1 rejected. C4 has no Sales cells, hence
            // its 0 total.
            File.AppendAllLines(all, new[] { "Customer,C4", "Nobody,X" });
            Assert.EndsWith("6 line(s) read, 1 rejected", BSPI.ReloadAllTrees(db, "P", "u", false, false, all).Message);
            Assert.Equal(new double[] { 3, 7, 11, 0 }, Totals(db));
        }

        [Fact]
        public void BackupRestoreDataMartAndSave()
        {
            const string db = "CopyDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            ProcedureContext context = Context(Customers(db, 1));
            // The backup lands under f1 joined with the database name, which the restore listing
            // must report.
            BSPI.BackupDatabase(context, db, "P", "u", "f1", 7);
            Assert.Contains(Path.Combine("f1", db), BSI.GetAvailableDatabasesToRestore());
            BSPI.ClearCubes(context, null, db, "P", "u", new List<string> { "Sales" }, false);
            // Nothing was backed up to f2, so nothing is restored from it; restoring from f1
            // brings back {3, 7, 11} after the clear.
            Assert.EndsWith("nothing restored", BSPI.RestoreDatabase(context, db, "P", "u", "f2").Message);
            BSPI.RestoreDatabase(context, db, "P", "u", "f1");
            Assert.Equal(new double[] { 3, 7, 11 }, Totals(db));

            // The context filter selects only C1, so the mart holds one customer with total 3.
            BSPI.CreateDataMart(context, "P", "u", db, false, TestDatabase.Customer, 2020, 2021, "CopyMartDb", "", new List<string>(), false);
            Assert.Equal(new double[] { 3 }, Totals("CopyMartDb"));
            // A second mart under an existing name is not replaced, even with a fresh context and
            // a null list.
            Assert.EndsWith("not replaced", BSPI.CreateDataMart(Context(), "P", "u", db, false, TestDatabase.Customer, 2020, 2021, "CopyMartDb", "", null, false).Message);
            Assert.Equal("Save to disk: CopyDb", BSPI.SaveDatabaseToDisk(context, "P", "u", db, false).Message);
        }

        [Fact]
        public void SelectionStepsAnswerTheNewFilters()
        {
            const string db = "SelectStepsDb";
            // Sales data is C1 {1, 0}, C2 {0, 0}, C3 {5, 6}, so C2 has no non-zero cell.
            TestDatabase.Create(db, 1, 0, 0, 0, 5, 6);
            ProcedureContext context = Context(Customers(db, 1, 2));
            ActionResponse selection = BSPI.Selection(context, db, "P", "u", false);
            // The message counts the context's selection, 2 of 3 customers, and all products, 2 of
            // 2.
            Assert.Equal("Selection on SelectStepsDb: Customer 2 of 3, Product 2 of 2", selection.Message);

            // Reads the Customer element indexes out of the filters returned with the response.
            Func<ActionResponse, IEnumerable<int>> selected = r => r.ClientFilters.Selections[db].Items.Single(s => s.EntityIdx == TestDatabase.Customer).ElementsList.Select(i => i.ElementIdx);
            // The customers with Sales data are 1 and 3. With the last flag set the answer is {1},
            // which is {1, 3} intersected with the context's {1, 2}.
            Assert.Equal(new[] { 1, 3 }, selected(BSPI.SelectBasedOnCube(context, db, "P", "u", TestDatabase.Customer, "Sales", false, false)));
            Assert.Equal(new[] { 1 }, selected(BSPI.SelectBasedOnCube(context, db, "P", "u", TestDatabase.Customer, "Sales", false, true)));
        }

        [Fact]
        public void ResetToAllClearsSelectionsByAdministratorAndScope()
        {
            // Each case starts from fresh filters holding selections for R1 and R2 and a page for
            // R1, because ResetToAll changes the context's filters in place.
            Func<ProcedureContext> contextWithTwoDatabases = () =>
            {
                ProcedureContext c = Context();
                c.Filters.Selections["R1"] = new UserSelectionList();
                c.Filters.Selections["R2"] = new UserSelectionList();
                c.Filters.Pages["R1"] = new UserSelectionList();
                return c;
            };
            // Not administrator: the keys stay, their values become null (all, or this database's).
            ProcedureContext context = contextWithTwoDatabases();
            BSPI.ResetToAll(context, "R1", "P", "u", true, false);
            Assert.Equal(new[] { "R1", "R2" }, context.Filters.Selections.Keys.OrderBy(k => k));
            Assert.All(context.Filters.Selections.Values.Concat(context.Filters.Pages.Values), v => Assert.Null(v));
            context = contextWithTwoDatabases();
            BSPI.ResetToAll(context, "R1", "P", "u", false, false);
            Assert.Null(context.Filters.Selections["R1"]);
            Assert.NotNull(context.Filters.Selections["R2"]);
            Assert.Null(context.Filters.Pages["R1"]);

            // Administrator, partial: this database's keys are removed.
            context = contextWithTwoDatabases();
            BSPI.ResetToAll(context, "R1", "P", "u", false, true);
            Assert.Equal(new[] { "R2" }, context.Filters.Selections.Keys);
            Assert.Empty(context.Filters.Pages);

            // Administrator, full: both tables are dropped.
            context = contextWithTwoDatabases();
            BSPI.ResetToAll(context, "R1", "P", "u", true, true);
            Assert.Null(context.Filters.Selections);
            Assert.Null(context.Filters.Pages);
        }

        [Fact]
        public void StructureStepsAndLocks()
        {
            const string db = "StructureDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            ProcedureContext context = Context();
            var members = new Dictionary<string, List<string>> { { "Region", new List<string> { "R1", "R2" } }, { "Customer", new List<string> { "C1", "C9" } } };
            // The members dictionary names two entities with two members each, four in all. Sales2
            // gets rows C1, C2, C3 and the new C9, all zero.
            Assert.EndsWith("2 entities, 4 member(s)", BSPI.Mdx(context, db, "P", "u", "Sales2", "mdx", true, true, true, null, 0, members, null, false, false, false, 0, false, 0, false, 0).Message);
            Assert.Equal(new double[] { 0, 0, 0, 0 }, Totals(db, "Sales2"));

            string file = TempFile("fasttrack.txt");
            // Of the three lines, bad is rejected. C4 is new, so the Orders rows run C1, C2, C3,
            // C9, C4, with 5 and 2 at the two ends.
            File.WriteAllLines(file, new[] { "C1,Web,5", "C4,Shop,2", "bad" });
            var configuration = new FastTrackConfiguration { CubeName = "Orders", EntityNames = { "Customer", "Channel" } };
            Assert.EndsWith("2 line(s) read, 1 rejected", BSPI.RunFastTrack(context, "P", "u", db, configuration, file).Message);
            Assert.Equal(new double[] { 5, 0, 0, 0, 2 }, Totals(db, "Orders"));

            Assert.EndsWith("0 cell(s) moved", BSPI.Normalize(context, db, "P", "u", TestDatabase.Customer).Message);
            // Protocol 9 has not been defined, so nothing is read.
            Assert.EndsWith("nothing read", BSPI.DataRead(context, null, db, "P", "u", 9, DataReadProtocolType.Ascii, file, false, false, false).Message);
            File.WriteAllLines(file, new[] { "C2,P1,10", "X9,P1,1" });
            // The protocol reads comma-separated customer, product and value lines into Sales. X9
            // is not a customer, so its line is the one rejected.
            int protocol = BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Delimiter = ',', CubeName = "Sales", EntityIdxs = { TestDatabase.Customer, TestDatabase.Product } }, null);
            Assert.EndsWith("1 line(s) read, 1 rejected", BSPI.DataRead(context, null, db, "P", "u", protocol, DataReadProtocolType.Ascii, file, false, false, false).Message);
            Assert.Equal(new[] { TestDatabase.Customer }, BSPI.GetEntitiesByTree(context, db, "u", "P", TestDatabase.Customer));
            // The lookup by tree returns Customer for its own index, and a null database yields
            // null.
            Assert.Null(BSPI.GetEntitiesByTree(context, null, "u", "P", TestDatabase.Customer));

            int tasks = BSI.GetAllTasks().Count;
            // Without a database the lock registers no task, so the task count is unchanged. With
            // a database it adds a task for this user and procedure.
            BSPI.ExclusiveLock(null, true, context, "u", "P");
            Assert.Equal(tasks, BSI.GetAllTasks().Count);
            BSPI.ExclusiveLock(db, true, context, "u", "P");
            Assert.Contains(BSI.GetAllTasks(), t => t.DbName == db && t.UserName == "u" && t.ProcedureName == "P");
        }

        [Fact]
        public void SqlFederatorConfigurationsAreStoredByName()
        {
            // Federator configurations are stored globally and keyed by name alone. Removal
            // returns true once and false once the name is gone.
            BSI.SaveSQLFederator(new FastTrackConfiguration { CubeName = "Orders" }, "FederatorDb", "Fed-Z");
            BSI.SaveSQLFederator(new FastTrackConfiguration { CubeName = "Lines" }, "FederatorDb", "Fed-A");
            List<string> names = new BoardServerService().GetSQLFederatorProtocols();
            Assert.Contains("Fed-Z", names);
            Assert.Equal("Orders", BSI.LoadSQLFederator("Fed-Z").CubeName);
            Assert.True(BSI.RemoveSQLFederatorProtocol("Fed-Z"));
            Assert.False(BSI.RemoveSQLFederatorProtocol("Fed-Z"));
            Assert.Null(BSI.LoadSQLFederator("Fed-Z"));
        }

        [Fact]
        public void BeamModelsRunStoreResultsAndRename()
        {
            const string db = "BeamDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            var service = new BoardServerService();
            ProcedureContext context = Context();
            service.SaveBeamScenario(new BeamScenarioModel { CubeName = "Sales", EntityIdx = TestDatabase.Customer }, db, "S");
            Assert.Equal("S", service.GetBeamScenarios(db).Single().Name);
            // Running by name stores results under the scenario name. Renaming moves them, so S
            // finds none, and a second run of S runs nothing.
            BSPI.BeamPredictiveRunByName(context, db, "P", "u", "S", false, false);
            service.RenameBeamScenario(db, "S", "T");
            Assert.Null(service.LoadBeamScenarioResults(db, "S"));
            // Results list each customer's total. Forecast 7 matches the mean of 3, 7 and 11,
            // which is 21 / 3.
            Assert.Equal("C1\t3\nC2\t7\nC3\t11\nForecast\t7", service.LoadBeamScenarioResults(db, "T"));
            Assert.EndsWith("nothing run", BSPI.BeamPredictiveRunByName(context, db, "P", "u", "S", false, false).Message);
            Assert.True(service.RemoveBeamScenario(db, "T"));
            Assert.False(service.RemoveBeamScenario(db, "T"));

            BSI.SaveBeamClustering(new BeamClusteringModel { CubeName = "Sales", EntityIdx = TestDatabase.Customer, Clusters = 2 }, db, "K");
            // With two clusters, C3 and C2 share cluster 1 and C1 sits alone in cluster 2.
            BSPI.BeamClusteringRun(context, db, "P", "u", BSI.GetBeamClusterings(db).Single(), false);
            Assert.Equal("C3\t1\nC2\t1\nC1\t2", BSI.LoadBeamClusteringResults(db, "K"));
            BSI.RenameBeamClustering(db, "K", "L");
            Assert.True(BSI.RemoveBeamClustering(db, "L"));
            Assert.Empty(BSI.GetBeamClusterings(db));
        }

        [Fact]
        public void BeamAndCheckFilesStayInTheTempFolder()
        {
            const string db = "BeamFileDb";
            TestDatabase.Create(db, 1, 2, 3, 4, 5, 6);
            var service = new BoardServerService();
            // The scenario is run from a model rather than a stored name, and its spreadsheet
            // F.xls is expected in the temp folder.
            BSPI.BeamPredictiveRun(Context(), db, "P", "u", new BeamScenarioModel { Name = "F", CubeName = "Sales", EntityIdx = TestDatabase.Customer }, false, true);
            string xls = service.GetBeamXls(db, "F");
            Assert.Equal(Path.Combine(Path.GetFullPath(Path.GetTempPath()), "F.xls"), xls);
            Assert.Equal("Forecast\t7", File.ReadAllText(xls));
            // A name that climbs out with .. and a name with no file both give an empty string.
            Assert.Equal(string.Empty, service.GetBeamXls(db, Path.Combine("..", "F")));
            Assert.Equal(string.Empty, service.GetBeamXls(db, "Missing"));

            // The image stream is read as text and must be SVG. A scenario with no image yields
            // null.
            Assert.StartsWith("<svg", new StreamReader(service.GetBeamImage(db, "F").Stream).ReadToEnd());
            Assert.Null(service.GetBeamImage(db, "Missing"));
            // The Sales cube has 6 cells totalling 21, which is 1 + 2 + ... + 6.
            Assert.Equal("Sales\t6\t21", File.ReadAllText(service.GetPaCExcel(db)));
        }

        [Fact]
        public void NexelConfigurationsComeSortedByName()
        {
            var service = new BoardServerService();
            // B is saved before A, but the listing is expected in name order.
            service.SaveNexelConfiguration("NexelDb", new NexelConfiguration { Name = "B" });
            service.SaveNexelConfiguration("NexelDb", new NexelConfiguration { Name = "A" });
            Assert.Equal(new[] { "A", "B" }, service.GetNexelConfigurations("NexelDb").Select(c => c.Name));
            service.RemoveNexelConfiguration("NexelDb", "A");
            Assert.Equal(new[] { "B" }, service.GetNexelConfigurations("NexelDb").Select(c => c.Name));
        }

        [Fact]
        public void CrawlerFindsWhatTheScanIndexed()
        {
            const string db = "CrawlDb";
            TestDatabase.Create(db);
            BSI.SaveDatabaseProcedure(db, "Sales load", "x");
            var service = new BoardServerService();
            // Before a scan the index is empty, even though a matching procedure already exists.
            Assert.Empty(service.CrawlerFind(db, "sales"));
            BSPI.CrawlerScan(Context(), db, "P", "u", true);
            var found = service.CrawlerFind(db, "sales");
            // The lowercase query sales matches the Sales cube and the Sales load procedure; cust
            // matches the Customer entity.
            Assert.Equal(new[] { CrawlerSourceEnum.Cube, CrawlerSourceEnum.Procedure }, found.Keys.OrderBy(k => k).ToArray());
            Assert.Equal("Sales load", found[CrawlerSourceEnum.Procedure].Single().Second.Name);
            Assert.Equal("Customer", service.CrawlerFind(db, "cust")[CrawlerSourceEnum.Entity].Single().Second.Name);

            List<string> databases = service.CrawlerGetDbList();
            Assert.Contains(db, databases);
            // The database list must already be in current-culture order.
            Assert.Equal(databases.OrderBy(n => n, StringComparer.CurrentCulture), databases);
        }
    }
}
