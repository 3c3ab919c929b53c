/*
 * Drives each database operation through the static BoardServerInterface calls or a shared
 * BoardServerService. It checks either the result the engine returns or the state the engine
 * leaves in the context. Each test builds its own database with TestDatabase.Create under a
 * distinct name, so no test sees another's data. Two helpers turn element lists and cube sums into
 * plain values, so a whole result is compared in one assertion. Worked sums below are traced from
 * the numbers passed to Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BoardBaseClasses;
using BoardServerInterface.ServerActions;
using BoardServerInterface.ServerActions.Workspace;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;
using static BoardServerInterface.Tests.TestDatabase;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// The database calls: structure, dictionary, elements, cubes, relations, settings
    /// and administration, each through its public call.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// One service instance serves every test in the class, for the calls made on the service
        /// directly.
        /// </summary>
        private static readonly BoardServerService Service = new BoardServerService();

        /// <summary>
        /// Projects a response to its element codes in the order returned, so order is part of each
        /// comparison.
        /// </summary>
        private static string[] Codes(ElementsResponse response)
        {
            return response.Elements.Select(e => e.Code).ToArray();
        }

        /// <summary>
        /// Renders sums as "key:value" pairs ordered by key, with values rounded to 9 decimals so
        /// floating-point noise can't change the string; for example {2:21, 1:30} becomes "1:30
        /// 2:21".
        /// </summary>
        private static string Sums(GenericSerializableHashtable<int, double> sums)
        {
            return string.Join(" ", sums.OrderBy(s => s.Key).Select(s => s.Key + ":" + Math.Round(s.Value, 9)));
        }

        [Fact]
        public void DataDictionaryComesFromTheContextTheEngineOrNowhere()
        {
            const string db = "DictionaryDb";
            Create(db);
            // Loaded and current: the engine sends no dictionary and the context's copy is kept.
            DataDictionary loaded = BoardContext.Current.GetDataDictionary(db);
            // Same instance: when the context already holds the current dictionary, the ask
            // returns it instead of a new object.
            Assert.Same(loaded, BSI.AskDataDictionary(db));
            Assert.Equal(new[] { "Customer", "Product" }, loaded.Entities.Values.Select(e => e.Name).OrderBy(n => n));

            // Only a stale copy on disk: the engine's dictionary replaces it in the context.
            new DataDictionary { CacheVersion = "stale" }.SaveInCache("StaleDictionaryDb");
            // Before this ask, only a disk-cached dictionary with version "stale" was put in place
            // for the name.
            DataDictionary fresh = BSI.AskDataDictionary("StaleDictionaryDb");
            Assert.NotEqual("stale", fresh.CacheVersion);
            Assert.Same(fresh, BoardContext.Current.GetDataDictionary("StaleDictionaryDb"));

            // A name no cache file can have fails the ask, but the check swallows every failure.
            Assert.Throws<BoardClientException>(() => BSI.AskDataDictionary("Bad\0Db"));
            // No assertion follows: the call returning without an exception is the check.
            Service.CheckIfThereIsANewDataDictionary("Bad\0Db");
        }

        [Fact]
        public void EntitiesAreChangedMaximizedReplicatedAndCleared()
        {
            const string db = "EntitiesDb";
            Create(db, 1, 2);
            var changes = new EntitiesManagementParams();
            // An added entity needs no Idx. With Customer (1) deleted and Product (2) kept, Region
            // gets Idx 3, as the expected list shows.
            changes.EntitiesChanged.Add(new CoreEntity { Name = "Region" }, DBActionEnum.Add);
            // The update renames Product to Item and sets MaxItemNr to 10, the starting point for
            // MaximizeItemNr below.
            changes.EntitiesChanged.Add(new CoreEntity { Idx = Product, Name = "Item", MaxItemNr = 10 }, DBActionEnum.Update);
            changes.EntitiesChanged.Add(new CoreEntity { Idx = Customer }, DBActionEnum.Delete);
            // The response carries the new dictionary, and the context then holds that same
            // instance.
            DataDictionary dd = BSI.CommitEntitiesChanges(db, changes).DD;
            Assert.Equal(new[] { "2 Item", "3 Region" }, dd.Entities.Values.Select(e => e.Idx + " " + e.Name).OrderBy(n => n));
            Assert.Same(dd, BoardContext.Current.GetDataDictionary(db));

            // Starting from MaxItemNr 10, MaximizeItemNr with argument 2 yields 20.
            Assert.Equal(20, BSI.MaximizeItemNr(db, 2).DD.Entities[Product].MaxItemNr);
            // The replica takes the next free Idx, 4, and gets " replica" appended to its name;
            // the next assertion shows it also holds Item's elements P1 and P2.
            Assert.Equal("Item replica", BSI.ReplicateEntity(db, Product).DD.Entities[4].Name);
            Assert.Equal(new[] { "P1", "P2" }, Codes(BSI.RetrieveElements(new ClientFilters(), 4, db)));

            // Clearing all entities removes their elements, and the first cube reported by size is
            // then left with no cells.
            BSI.EntitiesClearAllAction(db, PageSize.None);
            Assert.Empty(BSI.RetrieveElements(new ClientFilters(), Product, db).Elements);
            Assert.Equal(0, BSI.CubeSizesAndPeriodsRequest(db)[0].First.Cells);
        }

        [Fact]
        public void ElementsAreChangedInsertedDescribedAndChecked()
        {
            const string db = "ElementsDb";
            Create(db);
            var changes = new ElementsManagementParams { EntityIdx = Customer };
            // Add, Update and Delete go in one commit: C4 is added, element 1 gets the description
            // First, and element 2 is removed.
            changes.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Code = "C4" }, DBActionEnum.Add));
            changes.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Idx = 1, Code = "C1", Description = "First" }, DBActionEnum.Update));
            changes.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Idx = 2 }, DBActionEnum.Delete));
            BSI.CommitElementsChanges(db, changes);
            // Idx 2 is not reused: C4 took 4, so this insert returns 5.
            Assert.Equal(5, BSI.InsertNewElement(db, new ATONewElement { EntityIdx = Customer, Code = "C5", Description = "Fifth" }));
            BSI.EditElementDescription(db, Customer, 3, "Third");

            // C4 was added without a description, hence the trailing space in its expected string.
            Assert.Equal(new[] { "1 C1 First", "3 C3 Third", "4 C4 ", "5 C5 Fifth" },
                BSI.RetrieveElements(new ClientFilters(), Customer, db).Elements.Select(e => e.Idx + " " + e.Code + " " + e.Description));
            // Codes match regardless of case: "c3" finds C3 when Idx 1 is passed, but not when Idx
            // 3, C3's own Idx, is passed.
            Assert.True(BSI.CodeExists(db, Customer, 1, "c3"));
            Assert.False(BSI.CodeExists(db, Customer, 3, "C3"));
            // A duplicate code is refused on insert, and editing the description of the deleted
            // element 2 fails.
            Assert.Throws<BoardClientException>(() => BSI.InsertNewElement(db, new ATONewElement { EntityIdx = Customer, Code = "C1" }));
            Assert.Throws<BoardClientException>(() => BSI.EditElementDescription(db, Customer, 2, "Gone"));
        }

        [Fact]
        public void ElementsArePagedSearchedAndFoundByIdx()
        {
            const string db = "RetrieveDb";
            Create(db);
            // Start index 1 with one row needed returns only the second customer, and
            // ArrayPosition reports that start.
            ElementsResponse page = BSI.RetrieveElements(db, new RetrieveElementsParams(Customer, null, 1, 1));
            Assert.Equal(new[] { "C2" }, Codes(page));
            Assert.Equal(1, page.ArrayPosition);
            // The pattern is lowercase, yet it matches C1 and C3, so the regex search ignores
            // case.
            var search = new RetrieveElementsParams(Customer, null, 0, 0, "^c[13]$", SearchOption.Contains) { IsRegex = true };
            Assert.Equal(new[] { "C1", "C3" }, Codes(BSI.RetrieveElements(db, search)));
            // An exact search for "p2" finds P2, again without regard to case.
            Assert.Equal(new[] { "P2" }, Codes(BSI.RetrieveElements(db, new RetrieveElementsParams(Product, null, 0, 0, "p2", SearchOption.Exact))));
            Assert.Equal("P2", Service.GetElementByIdx(db, Product, 2).Code);
            // An Idx with no element gives null rather than an exception.
            Assert.Null(Service.GetElementByIdx(db, Product, 9));

            // The filters keep the selected elements; what comes back is a copy of the engine's.
            ElementsResponse selected = BSI.RetrieveElements(db, new RetrieveElementsParams(Customer, AnalysisTests.Selected(db, Customer, 1, 3), 0, 0));
            Assert.Equal(new[] { "C1", "C3" }, Codes(selected));
            // Changing both the returned element and the one from GetElementByIdx leaves the
            // engine's description as it was.
            selected.Elements[0].Description = "changed";
            Service.GetElementByIdx(db, Customer, 1).Description = "changed";
            Assert.Equal("C1 description", Service.GetElementByIdx(db, Customer, 1).Description);
            Assert.Equal("C1 description", BSI.RetrieveElements(db, new RetrieveElementsParams(Customer, null, 0, 1)).Elements[0].Description);
        }

        [Fact]
        public void ElementsBasedOnACubeFollowTheRetrievedListAndUnknownEntitiesGiveNone()
        {
            const string db = "BasedOnDb";
            // Read as three pairs, only the third pair has a nonzero second value, and customer 3
            // is the only one returned for product 2.
            TestDatabase.Create(db, 1, 0, 0, 0, 5, 6);
            var filters = new ClientFilters();
            filters.Selections[db] = new UserSelectionList { Items = { new UserSelection { EntityIdx = Product, ElementsList = { new UserSelectionItem { ElementIdx = 2 } } } } };
            Assert.Equal(new[] { 3 }, Service.GetElementsBasedOn(db, filters, Customer, "Sales", false).Select(e => e.Idx));
            // GetFiltersBasedOn gives the same answer, as a Customer selection inside the returned
            // filters.
            SelectResponse selected = Service.GetFiltersBasedOn(db, filters, Customer, "Sales", false);
            Assert.Equal(new[] { 3 }, selected.ClientFilters.Selections[db].Items.Single(s => s.EntityIdx == Customer).ElementsList.Select(i => i.ElementIdx));
            // An unknown entity Idx, 9, yields an empty list rather than a failure.
            Assert.Empty(Service.GetElementsBasedOn(db, filters, 9, "Sales", false));
        }

        [Fact]
        public void RetrieveElementsRefusesUnknownEntitiesAndCachesCachingOnes()
        {
            const string db = "CachingDb";
            var entities = new EntitiesManagementParams();
            // Caching is set on Customer, which the second half of the test relies on.
            entities.EntitiesChanged.Add(new CoreEntity { Idx = Customer, Name = "Customer", Caching = true }, DBActionEnum.Add);
            BSI.CommitEntitiesChanges(db, entities);
            AddElements(db, Customer, "C1", "C2", "C3");

            // Entity 9 does not exist, so the call fails with this message; a database never
            // opened fails as well.
            var unknown = Assert.Throws<BoardClientException>(() => BSI.RetrieveElements(db, new RetrieveElementsParams(9, null, 0, 0)));
            Assert.Equal("Entity not available", unknown.Message);
            Assert.Throws<BoardClientException>(() => BSI.RetrieveElements("NeverOpenedDb", new RetrieveElementsParams(Customer, null, 0, 0)));

            // A caching entity is fetched whole, whatever was asked, then served from the cache.
            var asked = new RetrieveElementsParams(Customer, new ClientFilters(), 1, 1, "C1", SearchOption.Exact);
            ElementsResponse first = BSI.RetrieveElements(db, asked);
            Assert.Equal(new[] { "C1", "C2", "C3" }, Codes(first));
            // The call rewrites the passed parameters in place, dropping filters, paging and
            // search. That is why all three codes came back despite the exact search for C1.
            Assert.True(asked.Filters == null && asked.StartIndex == 0 && asked.RowsNeeded == 0 && asked.SearchPattern == null);
            // A different page request returns the very same response object, so the answer is
            // served from the cache.
            Assert.Same(first, BSI.RetrieveElements(db, new RetrieveElementsParams(Customer, null, 2, 1)));
            // Unlike non-caching entities, the element here is the cached instance itself, not a
            // copy.
            Assert.Same(first.Elements[1], Service.GetElementByIdx(db, Customer, 2));
        }

        [Fact]
        public void CubesAreCopiedVerifiedVariedSizedGroupedDeletedAndCleared()
        {
            const string db = "CubesDb";
            Create(db, 1, 2, 3, 4, 5, 6);
            var sales = new Cube { Name = "Sales" };
            BSI.CubeCopy(db, sales, new Cube { Name = "SalesByCustomer", EntityIdxs = { Customer } }, null);
            // The six values given to Create sum to 21 (1+2+3+4+5+6), the total the copy to
            // SalesByCustomer reports under key 1.
            Assert.Equal("1:21", Sums(BSI.DBManagement_CubeVerify(db, new Cube { Name = "SalesByCustomer" })));
            // Copying SalesByCustomer, which is defined on Customer alone, to a cube on Product is
            // refused.
            Assert.Throws<BoardClientException>(() => BSI.CubeCopy(db, new Cube { Name = "SalesByCustomer" }, new Cube { Name = "X", EntityIdxs = { Product } }, null));

            // After variances are defined, verify reports a key 2 beside key 1.
            Service.CubeDefineVariances(db, sales);
            var cell = new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { 1, 1 }, NewValue = 10 };
            // Setting cell (1,1) to 10 moves key 1 from 21 to 30, a rise of 9, while key 2 keeps
            // 21; the rollback brings key 1 back to 21.
            BSI.UpdateCells(Guid.Empty, new List<SpreadCellChangedClass> { cell }, Layout(db), new ClientFilters(), null, null, null, false, false, Guid.Empty);
            Assert.Equal("1:30 2:21", Sums(BSI.DBManagement_CubeVerify(db, sales)));
            Assert.Equal("VariationsReset Rollback on CubesDb.Sales: 6 cells", Service.ClearVariance(db, "Sales", VarianceModeEnum.Rollback).Message);
            Assert.Equal("1:21 2:21", Sums(BSI.DBManagement_CubeVerify(db, sales)));
            Assert.Empty(BSI.DBManagement_CubeVerify(db, new Cube { Name = "Missing" }));

            // Defining a group that names Sales writes "Finance" into that cube's Groups in the
            // context's dictionary.
            BSI.CubeGroupsDefine(db, new List<DB_Group> { new DB_Group { Name = "Finance", CubeNames = { "Sales" } } });
            Assert.Equal(new[] { "Finance" }, BoardContext.Current.GetDataDictionary(db).Cubes["Sales"].Groups);
            Assert.Equal(new[] { "Sales 6 Loaded", "SalesByCustomer 3 Loaded" },
                BSI.CubeSizesAndPeriodsRequest(db).OrderBy(s => s.Key).Select(s => s.Value.First.CubeName + " " + s.Value.First.Cells + " " + s.Value.Second));
            // Deleting SalesByCustomer leaves Sales as the only cube in the returned dictionary.
            Assert.Equal(new[] { "Sales" }, BSI.CubeDelete(db, "SalesByCustomer", null).DD.Cubes.Keys);

            // A deleted cube, and one defined again, has no variance copy left.
            BSI.CubeDelete(db, "Sales", null);
            Assert.Equal("VariationsReset on CubesDb: cube Sales has no variances", Service.ClearVariance(db, "Sales", VarianceModeEnum.Rollback).Message);
            Service.CubeDefine(db, new Cube { Name = "Sales", EntityIdxs = { Customer, Product } }, CubeVersionsCreationMode.DoNotAlignToTimeRange, null, false, false);
            BSI.UpdateCells(Guid.Empty, new List<SpreadCellChangedClass> { cell }, Layout(db), new ClientFilters(), null, null, null, false, false, Guid.Empty);
            // After the new definition and the same cell update, only key 1 appears and it holds
            // 10: nothing of the old values is left.
            Assert.Equal("1:10", Sums(BSI.DBManagement_CubeVerify(db, sales)));
            Service.CubeDefineVariances(db, sales);
            BSI.CubesClearAllAction(db, PageSize.None);
            Assert.Equal(CubesLoadedPeriodsType.None, BSI.CubeSizesAndPeriodsRequest(db)[0].Second);
            // Clearing all cubes brings key 1 to 0 and sets the first cube's loaded periods to
            // None.
            Assert.Equal("1:0", Sums(BSI.DBManagement_CubeVerify(db, sales)));
            // A null database name gives null rather than an exception.
            Assert.Null(BSI.CubeSizesAndPeriodsRequest(null));
        }

        [Fact]
        public void CubesAreAlignedMigratedAndDefinedAndExpressionsNeedKnownCubes()
        {
            const string db = "AlignDb";
            Create(db, 1, 2, 3, 4, 5, 6);
            var changes = new ElementsManagementParams { EntityIdx = Customer };
            changes.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Idx = 3 }, DBActionEnum.Delete));
            BSI.CommitElementsChanges(db, changes);
            Assert.True(BSI.DBManagement_CubeAlign(db, new Cube { Name = "Sales" }));
            // Deleting customer 3 and aligning takes 21 less the last two values, 5 and 6, leaving
            // the 10 that verify reports.
            Assert.Equal("1:10", Sums(BSI.DBManagement_CubeVerify(db, new Cube { Name = "Sales" })));
            // Aligning a cube that does not exist returns false.
            Assert.False(BSI.DBManagement_CubeAlign(db, new Cube { Name = "Missing" }));

            // The same params object is reused with element 2 in place of 3, so the second commit
            // deletes customer 2.
            changes.ElementsChanges[0].First = new Element { Idx = 2 };
            BSI.CommitElementsChanges(db, changes);
            BSI.MigrateCubes(db, true);
            // The migrate log reports 2 cells kept and 2 dropped, and lists the kept values 1 and
            // 2.
            Assert.Contains("Migrate Sales: 2 cells kept, 2 dropped: 1|1=1; 1|2=2", BSI.GetLog(db, false)["Database"]);

            // A redefinition with other entities starts empty, without its variance copy.
            Service.CubeDefineVariances(db, new Cube { Name = "Sales" });
            Service.CubeDefine(db, new Cube { Name = "Sales", EntityIdxs = { Product } }, CubeVersionsCreationMode.AlignToTimeRange, null, false, false);
            Assert.Equal("1:0", Sums(BSI.DBManagement_CubeVerify(db, new Cube { Name = "Sales" })));

            // A layout on Sales saves, while one whose block names an unknown cube is refused.
            BSI.SaveExpression(Layout(db), Guid.NewGuid());
            var missing = new CoreLayout { DatabaseName = db, Blocks = { new LayoutBlock { CubeName = "Missing" } } };
            Assert.Throws<BoardClientException>(() => BSI.SaveExpression(missing, Guid.NewGuid()));
        }

        [Fact]
        public void RelationsAreDefinedLinkedScannedAndAdjusted()
        {
            const string db = "RelationsDb";
            Create(db);
            var entities = new EntitiesManagementParams();
            entities.EntitiesChanged.Add(new CoreEntity { Idx = 3, Name = "Region" }, DBActionEnum.Add);
            entities.EntitiesChanged.Add(new CoreEntity { Idx = 4, Name = "World" }, DBActionEnum.Add);
            BSI.CommitEntitiesChanges(db, entities);
            AddElements(db, 3, "R1", "R2");
            AddElements(db, 4, "W1");
            // Customer rolls up to Region (3), and Region rolls up to World (4).
            BSI.RelationDefine(db, Customer, new List<int> { 3 });
            BSI.RelationDefine(db, 3, new List<int> { 4 });
            // Customers 1 and 2 map to region 1 and customer 3 to region 2; Product has no
            // relation to Region, so setting that mapping returns false.
            Assert.True(BSI.RelationElementsSetIdx(db, Customer, 3, new GenericSerializableHashtable<int, int> { { 1, 1 }, { 2, 1 }, { 3, 2 } }));
            Assert.True(BSI.RelationElementsSetIdx(db, 3, 4, new GenericSerializableHashtable<int, int> { { 1, 1 }, { 2, 1 } }));
            Assert.False(BSI.RelationElementsSetIdx(db, Product, 3, new GenericSerializableHashtable<int, int>()));
            // Relating to entity 9, which does not exist, throws.
            Assert.Throws<BoardClientException>(() => BSI.RelationDefine(db, Customer, new List<int> { 9 }));

            // The array is indexed by customer Idx, with slot 0 unused: customers 1, 2 and 3 give
            // 1, 1 and 2.
            Assert.Equal(new[] { 0, 1, 1, 2 }, BSI.RelationElementsGetIdx(db, Customer, 3));
            // Start 1 with one row returns only the pair for C2.
            var pairs = BSI.RelationElementsGetAll(db, Customer, 3, 1, 1, false);
            Assert.Equal(new[] { "C2 R1" }, pairs.Select(p => p.Key.Code + " " + p.Value.Code));
            // Renaming a returned key doesn't change the next call's result, so the pairs are
            // copies.
            pairs.Keys.Single().Code = "changed";
            Assert.Equal("C2", BSI.RelationElementsGetAll(db, Customer, 3, 1, 1, false).Keys.Single().Code);

            // Bottom-up lists the Customer>Region link first; top-down lists the same links in
            // reverse.
            Assert.Equal(new[] { "1>3", "3>4" }, BSI.RelationsScanBottomUp(db).Select(p => p.First + ">" + p.Second));
            Assert.Equal(new[] { "3>4", "1>3" }, BSI.RelationsScanTopDown(db).Select(p => p.First + ">" + p.Second));
            // Customer 2 reaches region 1 and, through it, world 1.
            Assert.Equal(new[] { "3:1", "4:1" }, Service.RelationsMoreAggregateGetIdxs(db, Customer, 2).Select(p => p.Key + ":" + p.Value).OrderBy(s => s));

            // Region R2 goes: top-down its link from C3 drops, bottom-up its link to W1; and the
            // implied Customer > World is added.
            var gone = new ElementsManagementParams { EntityIdx = 3 };
            gone.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Idx = 2 }, DBActionEnum.Delete));
            BSI.CommitElementsChanges(db, gone);
            BSI.RelationsAdjustTopDown(db, false, "Adjust", "Admin", 3);
            BSI.RelationsAdjustBottomUp(db, true, "Adjust", "Admin");
            // C3 now has no region, so its pair comes back with a null value.
            Assert.Equal(new[] { "C3" }, BSI.RelationElementsGetAll(db, Customer, 3, 0, 0, true).Where(p => p.Value == null).Select(p => p.Key.Code));
            // From Customer to World, C1 and C2 reach W1 through R1, while C3 reaches nothing and
            // gets 0 in its slot.
            Assert.Equal(new[] { 0, 1, 1, 0 }, BSI.RelationElementsGetIdx(db, Customer, 4));
            string log = BSI.GetLog(db, false)["Database"];
            Assert.Contains("RelationsTopDownAdjust on RelationsDb: 1 links dropped, 0 implicit relations added", log);
            Assert.Contains("RelationsBottomUpAdjust on RelationsDb: 1 links dropped, 1 implicit relations added", log);
        }

        [Fact]
        public void SettingsAreStoredMergedAndApplied()
        {
            const string db = "SettingsDb";
            Create(db, 1, 2, 3, 4, 5, 6);
            // Before any time range is created, the call gives null.
            Assert.Null(BSI.GetTimeRange(db));
            BSI.CreateNewTimeRange(new DBManager_TimeProperties { FirstYear = 2020, LastYear = 2022 }, db);
            // Merging 2018-2019 into 2020-2022 widens the range to 2018-2022; a later create
            // replaces the range outright with 2024-2025.
            BSI.MergeTimeRange(new DBManager_TimeProperties { FirstYear = 2018, LastYear = 2019 }, db);
            DBManager_TimeProperties time = BSI.GetTimeRange(db);
            Assert.Equal("2018-2022", time.FirstYear + "-" + time.LastYear);
            BSI.CreateNewTimeRange(new DBManager_TimeProperties { FirstYear = 2024, LastYear = 2025 }, db);
            Assert.Equal(2024, BSI.GetTimeRange(db).FirstYear);

            Assert.Empty(BSI.GetRules(db).Rules);
            BSI.SetRules(new RulesXmlList { Rules = { "<rule/>" } }, db);
            Assert.Equal(new[] { "<rule/>" }, BSI.GetRules(db).Rules);

            BSI.SaveSparsities(db, new List<SparsityOperation>
            {
                new SparsityOperation { Action = DBActionEnum.Add, Sparsity = new Sparsity { Name = "S1", EntityIdxs = { Customer, Product } } },
                new SparsityOperation { Action = DBActionEnum.Add, Sparsity = new Sparsity { Name = "S2", EntityIdxs = { Customer } } },
            });
            // A delete needs only the name, and a null list afterwards changes nothing, leaving
            // S2.
            BSI.SaveSparsities(db, new List<SparsityOperation> { new SparsityOperation { Action = DBActionEnum.Delete, Sparsity = new Sparsity { Name = "S1" } } });
            BSI.SaveSparsities(db, null);
            Assert.Equal(new[] { "S2" }, BSI.GetSparsities(db).Select(s => s.Name));

            // Saved paths run when none are given: each product's sales become shares summing to 1.
            Assert.True(BSI.NormalizeSave(db, new List<NormalizationPath> { new NormalizationPath { CubeName = "Sales", EntityIdx = Customer } }));
            Assert.Equal("Sales", BSI.NormalizeLoad(db).Single().CubeName);
            // Two products, each normalized to shares summing to 1, give a Sales total of 2 under
            // key 1.
            Assert.True(BSI.NormalizeExec(db, null));
            Assert.Equal("1:2", Sums(BSI.DBManagement_CubeVerify(db, new Cube { Name = "Sales" })));
            // A path on the unknown entity 9 makes the run return false.
            Assert.False(BSI.NormalizeExec(db, new List<NormalizationPath> { new NormalizationPath { CubeName = "Sales", EntityIdx = 9 } }));

            Service.EntityRowsFormatSave(db, Customer, "Alert", new GenericSerializableHashtable<int, RowFormat> { { 1, new RowFormat { Color = "Red" } } }, true);
            // Loading with a null name returns the format saved under Alert, with entry 1 Red.
            Assert.Equal("Red", Service.EntityRowsFormatLoad(db, Customer, null)[1].Color);
            Service.EntityRowsFormatDelete(db, Customer, "Alert");
            // After Alert is deleted, loading by that name returns nothing.
            Assert.Empty(Service.EntityRowsFormatLoad(db, Customer, "Alert"));

            // No federator is stored until the save.
            Assert.Null(BSI.LoadDatabaseFederator(db));
            BSI.SaveDatabaseFederator(db, "SELECT 1");
            Assert.Equal("SELECT 1", BSI.LoadDatabaseFederator(db));
            // With true, the log holds only the Federator key after the save.
            Assert.Equal(new[] { "Federator" }, BSI.GetLog(db, true).Keys);
        }

        [Fact]
        public void ServerIsAdministeredAndLocksRefuseOtherSessions()
        {
            const string db = "AdminDb";
            Create(db);
            // "Errors" set to true is then listed as enabled in the configuration.
            Assert.True(Service.SetLogConfigurationList(new List<TypedPair<string, bool>> { new TypedPair<string, bool>("Errors", true) }));
            Assert.Contains(Service.GetLogConfigurationList(), l => l.First == "Errors" && l.Second);

            // Both locks are taken under the context's InstanceUniqueID. Switching the id to
            // "other" makes the same locks refuse, while a procedure nobody holds can still be
            // locked and unlocked.
            Service.LockDbManager(db, DbManagerLockType.None);
            Service.LockDatabaseProcedure(db, "Load");
            string instance = BoardContext.Current.InstanceUniqueID;
            BoardContext.Current.InstanceUniqueID = "other";
            try
            {
                Assert.Throws<BoardClientException>(() => Service.LockDbManager(db, DbManagerLockType.None));
                Assert.Throws<BoardClientException>(() => Service.LockDatabaseProcedure(db, "Load"));
                Service.LockDatabaseProcedure(db, "Other");
                Service.UnlockDatabaseProcedure(db, "Other");
            }
            finally
            {
                // The id is restored in finally, so the unlocks below, and later tests, run as the
                // lock owner.
                BoardContext.Current.InstanceUniqueID = instance;
            }
            Service.UnlockDbManager(db, DbManagerLockType.None);
            Service.UnlockDatabaseProcedure(db, "Load");

            // The first unload succeeds, and a second on the same name returns false.
            Assert.True(BSI.UnloadDatabase(db, true));
            Assert.False(BSI.UnloadDatabase(db, true));
        }
    }
}
