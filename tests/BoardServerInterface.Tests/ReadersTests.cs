/*
 * Tests the server's data-reader calls through the static BSI alias: protocol stores kept per
 * kind, refusals while the server is faulted, file listing and parsing from a temporary folder,
 * SQL connections and tables built on TestDatabase, connector queries, and Valet detection and
 * blending. Each test uses its own database name, so protocols and connections stored by one test
 * do not show up in another's assertions. xUnit builds a new class instance for each test, so each
 * test gets its own temp folder, which Dispose deletes. Tests that change shared context (faulted
 * flag, culture, Valet folder) restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using ValetSharedStructures.TYPES_VLT;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Data readers and connectors: protocols, files, SQL tables, connector queries, Valet.
    /// </summary>
    public class ReadersTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. The folder is only created when
        /// TempFolder runs, so tests that never call it leave nothing on disk.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ReadersTests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check is needed because the folder exists only if TempFolder was called; the
            // recursive delete removes the written files with it.
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        /// <summary>
        /// The test's own temp folder, with the files given (name, text, name, text...).
        /// </summary>
        private string TempFolder(params string[] fileAndText)
        {
            // CreateDirectory does nothing when the folder already exists, so a second call in the
            // same test adds files to the same folder.
            Directory.CreateDirectory(m_Folder);
            // Arguments are read in pairs, so their count must be even; file names are relative to
            // the test folder.
            for (int i = 0; i < fileAndText.Length; i += 2)
            {
                // WriteAllText overwrites a file of the same name, so a later call can replace
                // earlier content.
                File.WriteAllText(Path.Combine(m_Folder, fileAndText[i]), fileAndText[i + 1]);
            }
            return m_Folder;
        }

        [Fact]
        public void ProtocolsAreKeptByKindAndIndex()
        {
            const string db = "ProtocolsDb";
            var groups = new List<DB_Group> { new DB_Group { Name = "Readers" } };
            // A protocol with no Idx is numbered after the last one of its kind: csv gets 1, txt
            // gets 2. Setting Idx = 1 then replaces csv in place and returns 1. The groups given
            // with csv are the ones read back under "Ascii".
            Assert.Equal(1, BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Name = "csv" }, groups));
            Assert.Equal(2, BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Name = "txt" }, null));
            Assert.Equal(1, BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Idx = 1, Name = "csv2" }, null));
            // A Theobald protocol goes to the SAP store, which numbers its own.
            Assert.Equal(1, BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Name = "sap", TheobaldConnector = true }, null));
            // Board connector, ODBC, drill-through and ROLAP protocols are each numbered from 1 in
            // their own store, so index 1 repeats across kinds.
            Assert.Equal(1, BSI.DataReader_SetBoardConnectorProtocol(db, new AsciiDataReadProtocol { Name = "bc" }, null));
            Assert.Equal(1, BSI.DataReader_SetODBCProtocol(db, new ODBCDataReadProtocol { Name = "odbc", Table = "T" }, null));
            Assert.Equal(1, BSI.DataReader_SetDTProtocol(db, new DrillThroughDataReadProtocol { Name = "dt" }, null));
            Assert.Equal(1, BSI.DataReader_SetROLAPProtocol(db, new ROLAPDataReadProtocol { Name = "rolap" }));
            // Drill-through groups are set by their own call, not through the protocol setter.
            BSI.DataReader_SetDTGroups(db, groups);
            Assert.Equal("Readers", BSI.DataReader_GetProtocols(db, true).Groups["DT"].Single().Name);

            Assert.Equal("csv2", BSI.DataReader_GetAsciiProtocol(db, 1).Name);
            Assert.Equal("sap", BSI.DataReader_GetSAPProtocol(db, 1).Name);
            Assert.Equal("bc", BSI.DataReader_GetBoardConnectorProtocol(db, 1).Name);
            Assert.Equal("T", BSI.DataReader_GetODBCProtocol(db, 1).Table);
            Assert.Equal("dt", BSI.DataReader_GetDTProtocol(db, 1).Name);
            Assert.Equal("rolap", BSI.DataReader_GetROLAPProtocol(db, 1).Name);
            // Index 3 was never assigned, so the lookup yields null rather than throwing.
            Assert.Null(BSI.DataReader_GetAsciiProtocol(db, 3));

            DataReadProtocols all = BSI.DataReader_GetProtocols(db, false);
            // Only csv2 and txt are listed, in index order; the Theobald protocol "sap" lives in
            // the SAP store and is absent here.
            Assert.Equal(new[] { "csv2", "txt" }, all.Protocols["Ascii"].Select(p => p.Name));
            Assert.Equal("Readers", all.Groups["Ascii"].Single().Name);
            // With true, only the drill-through kind is returned, under the single key "DT".
            Assert.Equal(new[] { "DT" }, BSI.DataReader_GetProtocols(db, true).Protocols.Keys);

            // Removal is matched by index and name; csv2 at index 1 is left.
            Assert.True(BSI.DataReader_RemoveProtocol(db, new AsciiDataReadProtocol { Idx = 2, Name = "txt" }));
            Assert.Single(BSI.DataReader_GetProtocols(db, false).Protocols["Ascii"]);

            // A SAP protocol and an ASCII one of the same index and name are removed each on its own.
            Assert.Equal(1, BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol { Idx = 1, Name = "sap" }, null));
            // The TheobaldConnector flag on the removal request selects the SAP store, so only the
            // SAP entry goes and the ASCII protocol "sap", which just replaced csv2 at index 1,
            // stays.
            Assert.True(BSI.DataReader_RemoveProtocol(db, new AsciiDataReadProtocol { Idx = 1, Name = "sap", TheobaldConnector = true }));
            Assert.Null(BSI.DataReader_GetSAPProtocol(db, 1));
            Assert.Equal("sap", BSI.DataReader_GetAsciiProtocol(db, 1).Name);
        }

        [Fact]
        public void SetCallsAreRefusedInFaultedState()
        {
            const string db = "FaultedReadersDb";
            // The faulted flag lives in shared context, so the finally block clears it even when
            // an assertion fails; otherwise later tests would be refused.
            BoardContext.Current.IsFaultedState = true;
            try
            {
                Assert.Throws<BoardClientException>(() => BSI.DataReader_SetTextProtocol(db, new AsciiDataReadProtocol(), null));
                Assert.Throws<BoardClientException>(() => BSI.DataReader_SetODBCProtocol(db, new ODBCDataReadProtocol(), null));
                Assert.Throws<BoardClientException>(() => BSI.DataReader_SetROLAPProtocol(db, new ROLAPDataReadProtocol()));
                Assert.Throws<BoardClientException>(() => BSI.DataReader_SetASCIIGroups(db, null));
                Assert.Throws<BoardClientException>(() => BSI.DataReader_SaveConnection(db, new ProtocolConnection { Name = "c" }));
                // Parsing a file is refused as well, not only the calls that store something.
                Assert.Throws<BoardClientException>(() => BSI.DataReader_ParseFile(db, ".", "f", 0));
            }
            finally
            {
                BoardContext.Current.IsFaultedState = false;
            }
            // Nothing reached the store: every protocol list is empty and there are no connections
            // under this unique database name.
            Assert.All(BSI.DataReader_GetProtocols(db, false).Protocols.Values, Assert.Empty);
            Assert.Empty(BSI.DataReader_GetConnectionsList(db));
        }

        [Fact]
        public void FilesAreListedAndParsed()
        {
            const string db = "FilesDb";
            // a.csv holds a header line and three data rows; b.txt is only there to be filtered
            // out by the pattern.
            string folder = TempFolder("a.csv", "Code;Amount\nC1;1\nC2;2\nC3;3\n", "b.txt", "x");
            // The "*.csv" pattern keeps only a.csv, a null pattern lists both files, and a folder
            // that does not exist gives an empty list instead of an error.
            Assert.Equal(new[] { "a.csv" }, BSI.DataReader_GetFileList(db, folder, "*.csv").Select(f => f.Name));
            Assert.Equal(2, BSI.DataReader_GetFileList(db, folder, null).Count);
            Assert.Empty(BSI.DataReader_GetFileList(db, Path.Combine(folder, "none"), "*"));

            // With 2, the first two lines (header and C1) are left out, and the trailing newline
            // adds no empty line.
            Assert.Equal(new[] { "C2;2", "C3;3" }, BSI.DataReader_ParseFile(db, folder, "a.csv", 2).Lines);

            // With the header flag, the first line becomes Headers and TotalRows counts only the
            // three data rows; skipping 1 and taking 1 returns the C2 row split on ';'.
            CSVParseFileResponse page = BSI.DataReader_ParseCSVFile(db, folder, "a.csv", 1, 1, ';', true);
            Assert.Equal(new[] { "Code", "Amount" }, page.Headers);
            Assert.Equal(3, page.TotalRows);
            Assert.Equal(new[] { "C2", "2" }, page.Rows.Single());
            // Without the header flag there are no headers and the header line counts as data, so
            // zero for both numbers returns all 4 lines as rows.
            CSVParseFileResponse all = BSI.DataReader_ParseCSVFile(db, folder, "a.csv", 0, 0, ';', false);
            Assert.Empty(all.Headers);
            Assert.Equal(4, all.Rows.Count);
        }

        [Fact]
        public void SqlConnectionsAndTablesAreStored()
        {
            const string db = "SqlDb";
            // Cells are filled in TestDatabase order: (C1,P1)=1, (C1,P2)=2, (C2,P1)=3.
            TestDatabase.Create(db, 1, 2, 3);
            Assert.True(BSI.DataReader_SaveConnection(db, new ProtocolConnection { Name = "erp", ConnectionString = "dsn=erp" }));
            Assert.True(BSI.DataReader_SaveConnection(db, new ProtocolConnection { Name = "crm" }));
            // A connection with no name is refused with false and nothing is stored.
            Assert.False(BSI.DataReader_SaveConnection(db, new ProtocolConnection()));
            // Names come back sorted, crm before erp; the service instance gives the same list as
            // the static call.
            Assert.Equal(new[] { "crm", "erp" }, new BoardServerService().DataReader_GetConnectionsList(db));
            Assert.Equal("dsn=erp", BSI.DataReader_GetConnection(db, "erp").ConnectionString);

            // The table is named after the cube plus the given number (Sales_2). The flags add the
            // User_id and Date_Custom columns after the dimensions and Value, and "yyyy" formats
            // the custom date, so it holds the current year.
            string[] columns = BSI.DataReader_CreateSqlTable(db, "erp", new Cube { Name = "Sales" }, 2, true, false, false, true, "yyyy");
            Assert.Equal(new[] { "Customer", "Product", "Value", "User_id", "Date_Custom" }, columns);
            // The search "sales" finds Sales_2, so matching ignores case; "cost" finds nothing.
            Assert.Equal(new[] { "Sales_2" }, new BoardServerService().DataReader_GetSqlTablesList(db, "erp", "sales").Tables);
            Assert.Empty(BSI.DataReader_GetSqlTablesList(db, "erp", "cost").Tables);
            // Fields come back qualified as table.column.
            Assert.Equal("Sales_2.Customer", BSI.DataReader_GetSqlTablesFields(db, "erp", new[] { "Sales_2" })[0]);

            DataTable table = BSI.DataReader_GetSqlDataTable(db, new ODBCDataReadProtocol { Connection = "erp", Table = "Sales_2" });
            Assert.Equal(3, table.Rows.Count);
            // One row per stored cell, so row 2 is C2, P1 with 3. Every value is text, and the
            // user column holds an empty string when there is no current user.
            Assert.Equal(new object[] { "C2", "P1", "3", BoardContext.Current.GetCurrentUsername() ?? "", DateTime.Now.Year.ToString() }, table.Rows[2].ItemArray);

            Dictionary<string, List<string>> dimensions = BSI.DataReader_GetMdxDimensions(db, "erp", "Sales");
            // Each dimension maps to its element codes; Product has P1 and P2.
            Assert.Equal(new[] { "P1", "P2" }, dimensions["Product"]);

            Assert.True(BSI.DataReader_RemoveSqlTable(db, "erp", "Sales_2"));
            // DeleteConnection returns the connections that are left, and reading the deleted one
            // afterwards gives null.
            Assert.Equal(new[] { "crm" }, BSI.DataReader_DeleteConnection(db, "erp"));
            Assert.Null(BSI.DataReader_GetConnection(db, "erp"));
        }

        [Fact]
        public void SqlDataTableIsLocalizedWhileQueryAnswersItAsGiven()
        {
            const string db = "LocalizeDb";
            // One cell, (C1,P1) = 1.5.
            TestDatabase.Create(db, 1.5);
            // This flag set adds Date_Created instead of the user and custom-date columns.
            BSI.DataReader_CreateSqlTable(db, "erp", new Cube { Name = "Sales" }, 0, false, true, false, false, null);
            var protocol = new ODBCDataReadProtocol { Connection = "erp", Table = "Sales_0" };
            // The culture is shared context and is restored in finally.
            string old = BoardContext.Current.ServerCultureInfo;
            try
            {
                BoardContext.Current.ServerCultureInfo = "de-DE";
                object[] row = BSI.DataReader_GetSqlDataTable(db, protocol).Rows[0].ItemArray;
                // Under de-DE the value 1.5 reads "1,5" and the creation date uses the German
                // short date pattern "d".
                Assert.Equal(new object[] { "C1", "P1", "1,5", DateTime.Now.ToString("d", new CultureInfo("de-DE")) }, row);

                // An unknown culture is ignored: the thread's own culture formats.
                BoardContext.Current.ServerCultureInfo = "no-such-culture";
                // The expected text comes from 1.5.ToString() under the thread's current culture,
                // whatever that culture is.
                Assert.Equal(1.5.ToString(), BSI.DataReader_GetSqlDataTable(db, protocol).Rows[0][2]);
            }
            finally
            {
                BoardContext.Current.ServerCultureInfo = old;
            }

            // A query whose statement is just the table name returns typed values: Value stays the
            // double 1.5 and Date_Created a DateTime, with no culture formatting.
            DataTable raw = BSI.ExecuteQuery(db, null, new BoardConnectorQuery { Statement = "Sales_0" }, new BoardConnectorConnection { Name = "erp" });
            Assert.Equal(1.5, raw.Rows[0]["Value"]);
            Assert.IsType<DateTime>(raw.Rows[0]["Date_Created"]);
        }

        [Fact]
        public void SapAndConnectorMetadataComeFromStoredQueries()
        {
            const string db = "MetadataDb";
            TestDatabase.Create(db, 1);
            // Sales_0 is created on sap1, so the q1 select has a table to run against.
            BSI.DataReader_CreateSqlTable(db, "sap1", new Cube { Name = "Sales" }, 0, false, false, false, false, null);
            BSI.DataReader_TheobaldSaveConnection(db, new TheobaldConnection { Name = "sap1", Url = "http://old" });
            BSI.DataReader_TheobaldSaveConnection(db, new TheobaldConnection { Name = "sap1", Url = "http://sap" });
            BSI.DataReader_TheobaldSaveConnection(db, new TheobaldConnection { Name = "sap2", Url = "http://other" });
            BSI.BoardConnector_SetQueries(db, new List<BoardConnectorQuery>
            {
                new BoardConnectorQuery { Name = "q1", Statement = "select Customer, Value from Sales_0", Connection = "sap1" },
                new BoardConnectorQuery { Name = "q2", Statement = "Sales_0", Connection = "sap2" },
            });

            Assert.Equal(new[] { "http://sap", "http://other" }, BSI.DataReader_TheobaldGetConnections(db).Select(c => c.Url));
            // Queries are found by the URL of their connection, so only q1, bound to sap1, is
            // listed for this URL.
            Assert.Equal(new[] { "q1" }, BSI.DataReader_GetSAPQueries(db, "http://sap").Queries);
            // The fields are the columns named in q1's select list.
            Assert.Equal(new[] { "Customer", "Value" }, BSI.DataReader_ParseSAPQuery(db, "http://sap", "q1").Fields);
            // q2 gives no fields here; it is bound to sap2, which has another URL, and its
            // statement is only a table name.
            Assert.Empty(BSI.DataReader_ParseSAPQuery(db, "http://sap", "q2").Fields);
            Assert.Equal(new[] { "q1", "q2" }, BSI.DataReader_GetBoardConnectorQueries(db).Queries);
            // Connector queries are looked up by name alone, with no URL.
            Assert.Equal(new[] { "Customer", "Value" }, BSI.DataReader_ParseBoardConnectorQuery(db, "q1").Fields);

            BSI.DataReader_TheobaldRemoveConnection(db, new TheobaldConnection { Name = "sap1" });
            // Once sap1 is removed, no query is left under its URL.
            Assert.Empty(BSI.DataReader_GetSAPQueries(db, "http://sap").Queries);
        }

        [Fact]
        public void ConnectorQueriesRunOnTheConnectionTables()
        {
            const string db = "ConnectorDb";
            // Four cells: (C1,P1)=1, (C1,P2)=2, (C2,P1)=3, (C2,P2)=4.
            TestDatabase.Create(db, 1, 2, 3, 4);
            // Sales_0 has three columns here: Customer, Product and Value.
            BSI.DataReader_CreateSqlTable(db, "shop", new Cube { Name = "Sales" }, 0, false, false, false, false, null);
            var shop = new BoardConnectorConnection { Name = "shop" };
            BSI.BoardConnector_SetConnections(db, new List<BoardConnectorConnection> { shop });
            BSI.BoardConnector_SetQueries(db, new List<BoardConnectorQuery> { new BoardConnectorQuery { Name = "all", Statement = "select * from Sales_0" } });
            Assert.Equal("shop", BSI.BoardConnector_GetConnections(db).Single().Name);
            Assert.Equal("all", BSI.BoardConnector_GetQueries(db).Single().Name);

            // Logging out before logging in returns false; after Login the same logout returns
            // true.
            Assert.False(BSI.Logout(db, null, shop));
            Assert.True(BSI.Login(db, null, shop));
            Assert.True(BSI.Logout(db, null, shop));

            var query = new BoardConnectorQuery { Statement = "select Product, Value from Sales_0" };
            DataTable result = BSI.ExecuteQuery(db, null, query, shop);
            // Row 3 is (C2,P2); Value is typed as a double, hence 4.0.
            Assert.Equal(new object[] { "P2", 4.0 }, result.Rows[3].ItemArray);
            Assert.Equal(new[] { "Product:String", "Value:Double" }, BSI.QueryFields(db, null, query, shop).Select(f => f.Name + ":" + f.Type));
            // A query with only a Name is resolved from the stored queries, so "all" runs select *
            // and gives the three columns.
            Assert.Equal(3, BSI.ExecuteQuery(db, null, new BoardConnectorQuery { Name = "all" }, shop).Columns.Count);
            // The count comes back as text.
            Assert.Equal("4", BSI.ExecuteCount(db, null, query, shop));
            Assert.Equal("Sales_0", BSI.GetAllTables(db, null, shop).Single().Name);
            Assert.Equal(3, BSI.GetAllFields(db, null, new BoardConnectorTable { Name = "Sales_0" }, shop).Count);
        }

        [Fact]
        public void ValetDetectsAndBlendsFiles()
        {
            const string db = "ValetDb";
            // The Valet folder is shared engine state; the finally block puts the old one back.
            string old = BEngInterface.Current.ValetFolder;
            // ';' separates the fields and '.' marks decimals; only Amount holds numbers.
            BEngInterface.Current.ValetFolder = TempFolder("sales.csv", "Region;Product;Amount\nNorth;A;1.5\nSouth;A;2\nNorth;B;3\n");
            try
            {
                Assert.Equal(new[] { "sales.csv" }, BSI.GetValetRemoteFiles());
                ValetClass file = BSI.ValetDetectRemoteFile(db, "sales.csv", true, true, null);
                Assert.Equal(';', file.Detection.Delimiter);
                // Region and Product hold text, so Amount is the only number column.
                Assert.Equal(new[] { "Amount" }, file.Detection.NumberColumns);

                // Blending makes one entity per text column and one cube per number column, named
                // after it; the cube is dimensioned by the two new entities, 1 and 2.
                ServerResponse blended = BSI.ValetBlend(db, file.Detection, true);
                Assert.Equal(new[] { "Region", "Product" }, blended.DD.Entities.Values.Select(e => e.Name));
                Assert.Equal(new List<int> { 1, 2 }, blended.DD.Cubes["Amount"].EntityIdxs);
                // Loading again without replacing adds the values up.
                BSI.ExecuteValetProcedure(db, "sales.csv", "p", false, null);
                // Rows are Region (entity 1). The blend loaded North 1.5 + 3 = 4.5 and South 2;
                // the second load adds the same again, giving 9 and 4.
                var layout = new CoreLayout { DatabaseName = db, RowEntityIdx = 1, Blocks = { new LayoutBlock { CubeName = "Amount" } } };
                LayoutResponse response = BSI.ExecuteLayoutToSpread(layout, Guid.Empty, db, new ClientFilters(), null, null, null, Guid.Empty);
                Assert.Equal(new[] { 9.0, 4.0 }, response.Rows.Select(r => r.Values.Single()));

                // Every column is text now: renewing the detection sees it.
                File.WriteAllText(Path.Combine(BEngInterface.Current.ValetFolder, "sales.csv"), "Region,Amount\nNorth,n/a\n");
                // Renewing reads the rewritten file again: the delimiter is now ',' and "n/a"
                // leaves no number column.
                ValetParamsClass renewed = BSI.ValetDetectRenew(db, file.Detection);
                Assert.Equal(',', renewed.Delimiter);
                Assert.Empty(renewed.NumberColumns);

                // The uploaded content is written under the given file name and detected like a
                // file already in the folder; the test expects one number column, A.
                ValetParamsClass uploaded = BSI.ValetUploadAndDetect(db, new ValetClass { FileName = "up.csv", Content = new byte[] { 65, 10, 49 } });
                Assert.Equal(new[] { "A" }, uploaded.NumberColumns);

                BSI.DataReader_CreateSqlTable(db, "dw", new Cube { Name = "Amount" }, 0, false, false, false, false, null);
                // The Amount cube's SQL table is written to a CSV file and its path returned;
                // North, A holds 1.5 loaded twice, so 3.
                string csv = BSI.ValetSQLToCSV(db, new ODBCDataReadProtocol { Connection = "dw" }, "Amount_0", true);
                Assert.Equal("North,A,3", File.ReadAllLines(csv)[1]);
                // A table that does not exist gives null instead of a file path.
                Assert.Null(BSI.ValetSQLToCSV(db, new ODBCDataReadProtocol { Connection = "dw" }, "none", true));

                Assert.True(BSI.SaveValetProtocol(db, "valet-filter"));
                Assert.Contains("valet-filter", BSI.GetProtocolList());
            }
            finally
            {
                BEngInterface.Current.ValetFolder = old;
            }
        }
    }
}
