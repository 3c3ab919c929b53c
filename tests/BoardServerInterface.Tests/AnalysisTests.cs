/*
 * Drives the server interface end to end against small test databases built by TestDatabase, and
 * checks each answer against sums worked out from the Sales values. Most tests build their own
 * named database, so no test reads another's cells. Screens and procedure runners are registered
 * in the shared BoardContext.Current and removed in a finally block, so a failing assertion leaves
 * no entry behind. Helpers build one-entity filters, read back the element indexes of a selection
 * and take the first value of each layout row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoardBaseClasses;
using BoardServerInterface.ServerActions;
using BoardSharedStructures;
using BoardUtilities;
using Procedures;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Selections, layouts, data entry, screen closing and customization, on
    /// Sales(Customer, Product) with C1P1 = 1, C1P2 = 2, C2P1 = 0, C2P2 = 4, C3 empty.
    /// </summary>
    public class AnalysisTests
    {
        private const int Customer = TestDatabase.Customer;
        private const int Product = TestDatabase.Product;

        /// <summary>
        /// Builds filters holding one selection list for the database, with a single selection on
        /// the entity whose elements are the given indexes in the order given.
        /// </summary>
        internal static ClientFilters Selected(string db, int entityIdx, params int[] idxs)
        {
            var filters = new ClientFilters();
            filters.Selections[db] = new UserSelectionList { Items = { new UserSelection { EntityIdx = entityIdx, ElementsList = idxs.Select(i => new UserSelectionItem { ElementIdx = i }).ToList() } } };
            return filters;
        }

        /// <summary>
        /// Single throws when the entity has no selection or more than one, so a missing or
        /// duplicated selection fails the test here rather than in a later assertion.
        /// </summary>
        internal static int[] Idxs(IEnumerable<UserSelection> selections, int entityIdx)
        {
            return selections.Single(s => s.EntityIdx == entityIdx).ElementsList.Select(i => i.ElementIdx).ToArray();
        }

        /// <summary>
        /// Takes only the first value of each row, which is all a one-block layout gives.
        /// </summary>
        internal static double[] Values(LayoutResponse response)
        {
            return response.Rows.Select(r => r.Values[0]).ToArray();
        }

        private static void Create(string db)
        {
            // The six values fill C1P1, C1P2, C2P1, C2P2, C3P1 and C3P2, leaving C3 at zero.
            TestDatabase.Create(db, 1, 2, 0, 4, 0, 0);
        }

        [Fact]
        public void SelectionsComputeFromTheFiltersAndReachTheSourceScreen()
        {
            const string db = "SelectDb";
            Create(db);
            var screen = new Screen();
            Guid id = Guid.NewGuid();
            // The screen is found through the shared context by this id, which is how the
            // responses below reach screen.Filters.
            BoardContext.Current.Screens.Add(id, screen);
            var source = new ActionSource(ContextType.SCREEN, id);
            try
            {
                // Keep drops the unknown element; Product, cross sparsity, keeps what has data for C2.
                SelectResponse keep = BSI.ExecuteSelection(Selected(db, Customer, 2, 9), db, Product, source);
                Assert.Equal(new[] { 2 }, Idxs(keep.ClientFilters.Selections[db].Items, Customer));
                // Worked example: C2 has 0 on P1 and 4 on P2, so only P2 (index 2) survives on
                // Product.
                Assert.Equal(new[] { 2 }, Idxs(keep.ClientFilters.Selections[db].Items, Product));
                Assert.Same(keep.ClientFilters, screen.Filters);
                // P1 and P2 both have data for some customer, so selecting them directly keeps
                // both.
                Assert.Equal(new[] { 1, 2 }, Idxs(BSI.ExecuteSelection(Selected(db, Product, 1, 2), db, source).ClientFilters.Selections[db].Items, Product));

                SelectResponse to = BSI.ExecuteSelectionTo(Selected(db, Customer, 2), Product, db, true, source);
                Assert.Equal(new[] { 2 }, Idxs(to.ClientFilters.Selections[db].Items, Product));
                // Selecting towards Product leaves the screen's Customer selection as it was, C2
                // alone.
                Assert.Equal(new[] { 2 }, Idxs(screen.Filters.Selections[db].Items, Customer));

                SelectResponse reset = BSI.ResetAllSelection(db, source);
                Assert.Empty(reset.ClientFilters.Selections[db].Items);
                Assert.Same(reset.ClientFilters, screen.Filters);

                // C3 has no data in Sales; "c9" is one edit away from C1 and C2.
                UserSelectionList cutIron = BSI.ExecuteCutIronSelection(null, db, Customer, "Sales", "c9", 1, false, source);
                Assert.Equal(new[] { 1, 2 }, Idxs(cutIron.Items, Customer));

                // The element names are joined with a comma and a space, and C3 is named even
                // though it has no data.
                Assert.Equal("C1, C3", BSI.GetSelectionAsText(db, Customer, Selected(db, Customer, 1, 3)));
            }
            finally
            {
                // Removing the screen in finally keeps a failed assertion from leaving it
                // registered for later tests.
                BoardContext.Current.Screens.Remove(id);
            }
        }

        [Fact]
        public void UpdateClientFiltersIgnoresNoSourceAndPrefersTheClientRunner()
        {
            var filters = new ClientFilters();
            var screen = new Screen();
            ClientFilters before = screen.Filters;
            Guid id = Guid.NewGuid();
            var client = new ProcedureRunner { Context = new ProcedureContext() };
            var server = new ProcedureRunner { Context = new ProcedureContext() };
            // The screen is registered under Guid.Empty, so the SCREEN source below does find a
            // screen and still leaves its filters untouched.
            BoardContext.Current.Screens.Add(Guid.Empty, screen);
            BoardContext.Current.ProcedureRunnersContext.ClientProcedureRunners.Add(id, client);
            // Putting the same id in both runner maps lets the test see which one receives the
            // filters.
            BoardContext.Current.ProcedureRunnersContext.ServerSideProcedureRunners.Add(id, server);
            try
            {
                ServerActionEngine.UpdateClientFilters(filters, null, null);
                ServerActionEngine.UpdateClientFilters(filters, null, new ActionSource(ContextType.SCREEN, Guid.Empty));
                // Neither a null source nor a SCREEN source with Guid.Empty replaced the screen's
                // filters.
                Assert.Same(before, screen.Filters);

                ServerActionEngine.UpdateClientFilters(filters, null, new ActionSource(ContextType.PROCEDURE, id));
                Assert.Same(filters, client.Context.Filters);
                // The server-side runner's context keeps its null filters, so only the client
                // runner was updated.
                Assert.Null(server.Context.Filters);
            }
            finally
            {
                BoardContext.Current.Screens.Remove(Guid.Empty);
                BoardContext.Current.ProcedureRunnersContext.ClientProcedureRunners.Remove(id);
                BoardContext.Current.ProcedureRunnersContext.ServerSideProcedureRunners.Remove(id);
            }
        }

        [Fact]
        public void LayoutCallsAnswerOneRowPerSelectedElementAndOneValuePerBlock()
        {
            const string db = "LayoutDb";
            const string other = "LayoutOtherDb";
            Create(db);
            // In the other database C1P1 = 7 and every other cell is 0, so its customer totals are
            // 7, 0 and 0.
            TestDatabase.Create(other, 7, 0);
            CoreLayout layout = TestDatabase.Layout(db);
            ClientFilters filters = Selected(db, Customer, 1, 2);

            LayoutResponse spread = BSI.ExecuteLayoutToSpread(layout, Guid.NewGuid(), db, filters, null, "s", "c", Guid.Empty);
            // With C1 and C2 selected, each row sums its customer over both products: C1 gives 1 +
            // 2 = 3 and C2 gives 0 + 4 = 4.
            Assert.Equal(new[] { 3.0, 4.0 }, Values(spread));
            Assert.True(spread.ServerExecutionTime > TimeSpan.Zero);
            Assert.Equal(new[] { 3.0, 4.0 }, Values(BSI.ExecuteLayoutToPivotTable(layout, db, filters, null, "s", "c", Guid.Empty)));
            Assert.Equal(new[] { 3.0, 4.0 }, Values(BSI.FlowExecuteLayoutToPivotTable(layout, db, filters, null, "p", "u", Guid.Empty)));
            // With no filters, C3 comes back as well, with 0.
            Assert.Equal(new[] { 3.0, 4.0, 0.0 }, Values(new BoardServerService().ExecuteLayout(layout, null, "c", Guid.Empty, "s")));

            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            var several = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>
            {
                { a, new ExecuteLayoutArgument(db, Guid.Empty, layout, null, null) },
                { b, new ExecuteLayoutArgument(other, Guid.Empty, TestDatabase.Layout(other), null, null) },
            };
            // Filters are keyed by database name, so they cut db's layout to C1 and C2, while
            // other's layout still shows all three customers.
            var multiple = BSI.ExecuteMultipleLayoutToSpread(db, several, filters, "s", "c", Guid.Empty, Guid.Empty);
            Assert.Equal(new[] { 3.0, 4.0 }, Values(multiple[a]));
            Assert.Equal(new[] { 7.0, 0.0, 0.0 }, Values(multiple[b]));

            var sync = BSI.ExecuteMultipleSyncLayoutToSpread(db, new GenericSerializableHashtable<Guid, CoreLayout> { { a, layout }, { b, layout } }, filters, "s", "c", Guid.Empty, Guid.Empty);
            // Both entries run db's layout, so b gives the same 3 and 4 as a.
            Assert.Equal(new[] { 3.0, 4.0 }, Values(sync[b]));
            Assert.True(sync.Values.All(r => r.ServerExecutionTime > TimeSpan.Zero));
        }

        [Fact]
        public void ScriptsAndCrawlerBuildLayoutsAndSelectionsFromNames()
        {
            const string db = "ScriptDb";
            Create(db);
            // C1 totals 1 + 2 = 3, and C3, which is empty, totals 0.
            Assert.Equal(new[] { 3.0, 0.0 }, Values(BSI.Script_GetLayoutResponse(db, "Customer, Sales C1 C3")));

            List<UserSelection> script = BSI.Script_GetFiltersFromScript(db, new[] { "C2", "P1", "X" });
            Assert.Equal(new[] { 2 }, Idxs(script, Customer));
            // C2 is matched as a Customer element and P1 as a Product element, each to its own
            // entity.
            Assert.Equal(new[] { 1 }, Idxs(script, Product));

            CoreLayout crawler = BSI.CrawlerGetLayout(db, Product);
            Assert.Equal(Product, crawler.RowEntityIdx);
            Assert.Equal("Sales", crawler.Blocks.Single().CubeName);
            // Element index 3 is C3.
            Assert.Equal(new[] { 3 }, Idxs(new[] { BSI.CrawlerGetSelect(db, Customer, 3) }, Customer));
        }

        [Fact]
        public void DataEntryWritesHoldsCommitsAndInsertsCells()
        {
            const string db = "EntryDb";
            Create(db);
            CoreLayout layout = TestDatabase.Layout(db);
            Guid screen = Guid.NewGuid(), control = Guid.NewGuid(), nexel = Guid.NewGuid();
            var service = new BoardServerService();
            var c3p1 = new List<SpreadCellChangedClass> { new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { 3, 1 }, NewValue = 6 } };

            // The held change is not in the first answer: C3 stays 0 until the commit shows 6.
            Assert.Equal(new[] { 3.0, 4.0, 0.0 }, Values(BSI.UpdateCells(control, c3p1, layout, null, null, "s", "c", false, true, screen)));
            Assert.Equal(new[] { 3.0, 4.0, 6.0 }, Values(service.CommitDataEntryChanges(control, layout, null, "s", "c", false, null, screen)));

            c3p1[0].NewValue = 8;
            // Writing 8 under another control id and then writing in place replaces the committed
            // 6.
            BSI.UpdateCells(nexel, c3p1, layout, null, null, "s", "c", false, true, screen);
            Assert.Equal(new[] { 3.0, 4.0, 8.0 }, Values(service.NexelWriteInplace(null, screen, nexel, layout)));

            var axis = new GenericSerializableHashtable<int, int> { { Customer, 2 }, { Product, 1 } };
            // Inserting 5 at C2,P1 makes C2's total 5 + 4 = 9, which the cell function then reads
            // back.
            Assert.True(BSI.InsertRows(db, null, "s", "c", axis, new GenericSerializableHashtable<string, object> { { "Sales", 5 } }, false));
            Assert.Equal(9.0, BSI.ExcelCellUserDefinedFunction(db, "Sales", null, new[] { "C2" }, null, null, "s", "c").Value);

            // A cell on an unknown cube, or with other than one coordinate per entity, is refused and not stored.
            var unknown = new List<SpreadCellChangedClass> { new SpreadCellChangedClass { CubeName = "Costs", Coordinates = { 1, 1 }, NewValue = 1 } };
            Assert.Equal(ErrorCode.UnknownCube, BSI.UpdateCells(control, unknown, layout, null, null, "s", "c", false, false, screen).ErrorCode);
            // With a third coordinate, the cell no longer has exactly one coordinate per entity,
            // so WrongCoordinates is returned.
            c3p1[0].Coordinates.Add(1);
            Assert.Equal(ErrorCode.WrongCoordinates, BSI.UpdateCells(control, c3p1, layout, null, null, "s", "c", false, false, screen).ErrorCode);
            // Per product the totals are P1 = 1 + 5 + 8 = 14 and P2 = 2 + 4 + 0 = 6, which match
            // the accepted writes alone.
            CoreLayout byProduct = TestDatabase.Layout(db);
            byProduct.RowEntityIdx = Product;
            Assert.Equal(new[] { 14.0, 6.0 }, Values(BSI.ExecuteLayoutToSpread(byProduct, Guid.NewGuid(), db, null, null, "s", "c", Guid.Empty)));
        }

        [Fact]
        public void DrillThroughAnswersTheLocalizedCellsUnderTheFilters()
        {
            const string db = "DrillDb";
            Create(db);
            // Filtering on C2 leaves the cells C2P1 and C2P2, so there are two rows and the second
            // holds 4.
            var table = BSI.ExecuteDrillThrough(db, 1, Selected(db, Customer, 2));
            Assert.Equal(new[] { "Cube", "Customer", "Product", "Value" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            // Every column, the value included, is typed string, so the value is compared as the
            // text "4".
            Assert.True(table.Columns.Cast<System.Data.DataColumn>().All(c => c.DataType == typeof(string)));
            Assert.Equal(new object[] { "Sales", "C2", "P2", "4" }, table.Rows[1].ItemArray);
            Assert.Equal(2, table.Rows.Count);
        }

        [Fact]
        public void BlobsAreReadBackByteForByte()
        {
            const string db = "BlobDb";
            byte[] bytes = { 0, 1, 2, 255 };
            var cell = new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { 1, 2 } };
            BSI.SaveBLOBFile(db, new MemoryStream(bytes), null, null, null, new BLOBType { Name = "logo" });
            // The second blob is the first one reversed and is saved against the cell Sales at 1
            // and 2, so each read below must find its own bytes.
            BSI.SaveBLOBFile(db, new MemoryStream(bytes.Reverse().ToArray()), null, null, cell);

            Assert.Equal(bytes, BSI.GetBLOBFile(db, new BLOBType { Name = "logo" }).ToArray());
            // The cell's blob is read back by a key made of the cube name and its coordinates in
            // brackets.
            Assert.Equal(bytes.Reverse(), BSI.GetBLOBFile("Sales[1|2]").ToArray());
        }

        [Fact]
        public void ScreenClosedDropsTheDataEntriesItHeld()
        {
            const string db = "ClosedDb";
            Create(db);
            Guid screen = Guid.NewGuid(), control = Guid.NewGuid();
            var cells = new List<SpreadCellChangedClass> { new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { 3, 1 }, NewValue = 6 } };
            BSI.UpdateCells(control, cells, TestDatabase.Layout(db), null, null, "s", "c", false, true, screen);

            // The screen is closed before any commit, so the commit that follows shows C3 still at
            // 0: the held 6 is gone.
            new BoardServerService().ScreenClosed(screen, db);
            Assert.Equal(new[] { 3.0, 4.0, 0.0 }, Values(new BoardServerService().CommitDataEntryChanges(control, TestDatabase.Layout(db), null, "s", "c", false, null, screen)));
        }
    }
}
