/*
 * Builds a small database for tests through the server's own entity, element, cube and cell calls,
 * so tests read back data stored the normal way. Entities are committed first, then their
 * elements, then the Sales cube over them, and last the cell values, which address elements by
 * position. Callers then reach the data through SQL tables, connectors or the Layout below.
 */
using System;
using System.Collections.Generic;
using BoardServerInterface.ServerActions.Workspace;
using BoardSharedStructures;
using BoardUtilities;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Builds a small database through src/'s own database calls: entities Customer (1: C1, C2, C3)
    /// and Product (2: P1, P2), cube Sales(Customer, Product) with the cells given.
    /// </summary>
    internal static class TestDatabase
    {
        public const int Customer = 1;
        public const int Product = 2;

        public static void Create(string dbName, params double[] salesByCustomerAndProduct)
        {
            var entities = new EntitiesManagementParams();
            entities.EntitiesChanged.Add(new CoreEntity { Idx = Customer, Name = "Customer" }, DBActionEnum.Add);
            entities.EntitiesChanged.Add(new CoreEntity { Idx = Product, Name = "Product" }, DBActionEnum.Add);
            BSI.CommitEntitiesChanges(dbName, entities);
            AddElements(dbName, Customer, "C1", "C2", "C3");
            AddElements(dbName, Product, "P1", "P2");
            new BoardServerService().CubeDefine(dbName, new Cube { Name = "Sales", EntityIdxs = { Customer, Product } },
                CubeVersionsCreationMode.DoNotAlignToTimeRange, null, false, false);
            var cells = new List<SpreadCellChangedClass>();
            for (int i = 0; i < salesByCustomerAndProduct.Length; i++)
            {
                // Values go two per customer: i / 2 + 1 picks the customer and i % 2 + 1 the
                // product, so i = 3 lands on (C2,P2) and i = 4 on (C3,P1). A seventh value would
                // name a fourth customer that does not exist.
                cells.Add(new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { i / 2 + 1, i % 2 + 1 }, NewValue = salesByCustomerAndProduct[i] });
            }
            // With no values the update call is skipped and the cube is left empty.
            if (cells.Count > 0)
            {
                // The Sales by Customer layout gives the update its database and cube context.
                BSI.UpdateCells(Guid.Empty, cells, Layout(dbName), new ClientFilters(), null, null, null, false, false, Guid.Empty);
            }
        }

        public static void AddElements(string dbName, int entityIdx, params string[] codes)
        {
            var elements = new ElementsManagementParams { EntityIdx = entityIdx };
            foreach (string code in codes)
            {
                // Each element's description is its code plus " description".
                elements.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Code = code, Description = code + " description" }, DBActionEnum.Add));
            }
            BSI.CommitElementsChanges(dbName, elements);
        }

        /// <summary>
        /// A layout of Sales by Customer.
        /// </summary>
        public static CoreLayout Layout(string dbName)
        {
            return new CoreLayout { DatabaseName = dbName, RowEntityIdx = Customer, Blocks = { new LayoutBlock { CubeName = "Sales" } } };
        }
    }
}
