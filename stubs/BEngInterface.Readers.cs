// Engine stand-in, Readers family: the in-memory engine answering src/'s readers calls.
// Outside sources are not rebuilt: SQL tables are kept per connection in the database, and
// files are read from disk.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using ValetSharedStructures.TYPES_VLT;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        private static readonly string[] ProtocolKinds = { "Ascii", "SAP", "BoardConnector", "ODBC", "DT", "ROLAP" };

        /// <summary>
        /// A statement on the tables of a connection: "table", or "select * | col, col from table".
        /// </summary>
        private static readonly Regex SqlStatement = new Regex(@"^\s*(select\s+(?<columns>.+?)\s+from\s+)?(?<table>\S+?)\s*;?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The folder of the files that Valet detects and blends.
        /// </summary>
        public string ValetFolder { get; set; } = Path.Combine(Path.GetTempPath(), "BoardValet");

        private static TValue Entry<TValue>(Dictionary<string, TValue> dictionary, string key) where TValue : new()
        {
            TValue value;
            if (!dictionary.TryGetValue(key ?? string.Empty, out value))
            {
                value = new TValue();
                dictionary.Add(key ?? string.Empty, value);
            }
            return value;
        }

        private static Dictionary<int, DataReadProtocol> Protocols(EngineDatabase db, string kind)
        {
            return Entry(db.Store<Dictionary<string, Dictionary<int, DataReadProtocol>>>("protocols"), kind);
        }

        private static List<string> TheobaldConnections(EngineDatabase db, string url)
        {
            return db.Store<List<TheobaldConnection>>("theobald").Where(c => c.Url == url).Select(c => c.Name).ToList();
        }

        private static Dictionary<string, List<DB_Group>> ProtocolGroups(EngineDatabase db)
        {
            return db.Store<Dictionary<string, List<DB_Group>>>("protocolGroups");
        }

        /// <summary>
        /// Stores a protocol: a new one gets the next free index, a stored index is replaced.
        /// </summary>
        private int SetProtocol(ClientRequest request, string kind, DataReadProtocol protocol, List<DB_Group> groups)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Dictionary<int, DataReadProtocol> protocols = Protocols(db, kind);
                DataReadProtocol stored = Cloner.Clone(protocol);
                if (!protocols.ContainsKey(stored.Idx))
                {
                    stored.Idx = protocols.Count == 0 ? 1 : protocols.Keys.Max() + 1;
                }
                protocols[stored.Idx] = stored;
                if (groups != null)
                {
                    ProtocolGroups(db)[kind] = groups;
                }
                return stored.Idx;
            }
        }

        private T GetProtocol<T>(ClientRequest request, string kind, int idx) where T : DataReadProtocol
        {
            lock (SyncRoot)
            {
                DataReadProtocol protocol;
                return Protocols(Database(request), kind).TryGetValue(idx, out protocol) ? (T)Cloner.Clone(protocol) : null;
            }
        }

        private bool SetGroups(ClientRequest request, string kind, List<DB_Group> groups)
        {
            lock (SyncRoot)
            {
                ProtocolGroups(Database(request))[kind] = groups ?? new List<DB_Group>();
                return true;
            }
        }

        /// <summary>
        /// The SQL tables of a connection, by name (the tables the connector queries read too).
        /// </summary>
        private static Dictionary<string, DataTable> SqlTables(EngineDatabase db, string connection)
        {
            return Entry(db.Store<Dictionary<string, Dictionary<string, DataTable>>>("sqlTables"), connection);
        }

        /// <summary>
        /// Runs a statement on the tables of a connection; an absent table answers an empty table.
        /// </summary>
        private static DataTable RunStatement(EngineDatabase db, string connection, string statement)
        {
            Match match = SqlStatement.Match(statement ?? string.Empty);
            if (!match.Success)
            {
                throw new ArgumentException("Statement not understood: " + statement);
            }
            DataTable table;
            if (!SqlTables(db, connection).TryGetValue(match.Groups["table"].Value, out table))
            {
                return new DataTable();
            }
            string columns = match.Groups["columns"].Value.Trim();
            if (columns.Length == 0 || columns == "*")
            {
                return table.Copy();
            }
            return table.DefaultView.ToTable(table.TableName, false, columns.Split(',').Select(c => c.Trim()).ToArray());
        }

        private static List<BoardConnectorField> Fields(DataTable table)
        {
            return table.Columns.Cast<DataColumn>().Select(c => new BoardConnectorField { Name = c.ColumnName, Type = c.DataType.Name }).ToList();
        }

        private static List<BoardConnectorQuery> ConnectorQueries(EngineDatabase db)
        {
            return db.Store<List<BoardConnectorQuery>>("connectorQueries");
        }

        /// <summary>
        /// A query's statement, or that of the stored query of its name when it carries none.
        /// </summary>
        private static string QueryStatement(EngineDatabase db, BoardConnectorQuery query)
        {
            return query.Statement ?? ConnectorQueries(db).Where(q => q.Name == query.Name).Select(q => q.Statement).FirstOrDefault();
        }

        /// <summary>
        /// The fields of the stored query of that name that the filter keeps (none when there is no such query).
        /// </summary>
        private static List<string> StoredQueryFields(EngineDatabase db, string queryName, Func<BoardConnectorQuery, bool> filter)
        {
            BoardConnectorQuery query = ConnectorQueries(db).FirstOrDefault(q => q.Name == queryName && filter(q));
            return query == null ? new List<string>() : Fields(RunStatement(db, query.Connection, query.Statement)).Select(f => f.Name).ToList();
        }

        private static Encoding TextEncoding(string encoding)
        {
            return string.IsNullOrEmpty(encoding) ? Encoding.UTF8 : Encoding.GetEncoding(encoding);
        }

        private static List<string[]> ReadRows(string path, char delimiter, string encoding)
        {
            return File.ReadAllLines(path, TextEncoding(encoding)).Where(l => l.Length > 0).Select(l => l.Split(delimiter)).ToList();
        }

        /// <summary>
        /// Detects a CSV file of the Valet folder: the delimiter most found in its header, its columns,
        /// and the columns whose every value is a number.
        /// </summary>
        private ValetParamsClass ValetDetect(string fileName, string encoding)
        {
            string path = Path.Combine(ValetFolder, fileName);
            string header = File.ReadLines(path, TextEncoding(encoding)).FirstOrDefault(l => l.Length > 0) ?? string.Empty;
            char delimiter = new[] { ',', ';', '\t', '|' }.OrderByDescending(d => header.Count(c => c == d)).First();
            List<string[]> rows = ReadRows(path, delimiter, encoding).Skip(1).ToList();
            List<string> columns = header.Split(delimiter).ToList();
            double number;
            return new ValetParamsClass
            {
                FileName = fileName,
                Encoding = encoding,
                Delimiter = delimiter,
                Columns = columns,
                NumberColumns = columns.Where((c, i) => rows.Count > 0
                    && rows.All(r => i < r.Length && double.TryParse(r[i], NumberStyles.Float, CultureInfo.InvariantCulture, out number))).ToList(),
            };
        }

        /// <summary>
        /// Loads a detected file: an entity per text column (its values become elements), a cube per
        /// number column, dimensioned by those entities, whose cells add up the file's values.
        /// </summary>
        private ServerResponse ValetBlend(ClientRequest request, ValetParamsClass valet, bool replace)
        {
            EngineDatabase db = Database(request);
            List<string[]> rows = ReadRows(Path.Combine(ValetFolder, valet.FileName), valet.Delimiter, valet.Encoding).Skip(1).ToList();
            List<int> textColumns = Enumerable.Range(0, valet.Columns.Count).Where(i => !valet.NumberColumns.Contains(valet.Columns[i])).ToList();
            List<int> entityIdxs = textColumns.Select(i => EntityNamed(db, valet.Columns[i]).Idx).ToList();
            foreach (string cubeName in valet.NumberColumns)
            {
                // A new cube, or one dimensioned otherwise, starts empty.
                Dictionary<string, double> cells = db.CellsOf(DefineCube(db, cubeName, new List<int>(entityIdxs)).Name);
                if (replace)
                {
                    cells.Clear();
                }
                int column = valet.Columns.IndexOf(cubeName);
                foreach (string[] row in rows)
                {
                    string key = EngineDatabase.CellKey(textColumns.Select((c, i) => ElementCoded(db, entityIdxs[i], row[c]).Idx));
                    double value;
                    cells.TryGetValue(key, out value);
                    cells[key] = value + double.Parse(row[column], CultureInfo.InvariantCulture);
                }
            }
            return db.ChangedResponse();
        }

        /// <summary>
        /// Detects and loads a file of the Valet folder (or a full path); the protocol is not
        /// needed, the file's own columns say what to load.
        /// </summary>
        public ActionResponse FLW_ValetDetectAndBlend(ClientRequest request, string fileToLoad, string protocol, bool cubeReplace, string encoding)
        {
            lock (SyncRoot)
            {
                ValetBlend(request, ValetDetect(fileToLoad, encoding), cubeReplace);
                return Step(request, null, null, "Valet detect and blend of " + fileToLoad + " into " + request.DbName);
            }
        }

        public string RED_BoardConnectorExecuteCount(ClientRequest request, BoardConnectorAdapter adapter, string statement, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                return RunStatement(Database(request), connection.Name, statement).Rows.Count.ToString(CultureInfo.InvariantCulture);
            }
        }

        public DataTable RED_BoardConnectorExecuteQuery(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                return RunStatement(db, connection.Name, QueryStatement(db, query));
            }
        }

        public BoardConnectorField[] RED_BoardConnectorGetAllFields(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorTable table, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                return Fields(RunStatement(Database(request), connection.Name, table.Name)).ToArray();
            }
        }

        public BoardConnectorTable[] RED_BoardConnectorGetAllTables(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                return SqlTables(Database(request), connection.Name).Keys.OrderBy(t => t).Select(t => new BoardConnectorTable { Name = t }).ToArray();
            }
        }

        public List<BoardConnectorConnection> RED_BoardConnectorGetConnections(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<List<BoardConnectorConnection>>("connectorConnections"));
            }
        }

        public List<BoardConnectorQuery> RED_BoardConnectorGetQueries(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(ConnectorQueries(Database(request)));
            }
        }

        /// <summary>
        /// Opens a session on a stored connection; an unknown connection answers false.
        /// </summary>
        public bool RED_BoardConnectorLogin(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                if (!db.Store<List<BoardConnectorConnection>>("connectorConnections").Any(c => c.Name == connection.Name))
                {
                    return false;
                }
                db.Store<HashSet<string>>("connectorSessions").Add(connection.Name);
                return true;
            }
        }

        /// <summary>
        /// Closes the session of a connection; answers false when none was open.
        /// </summary>
        public bool RED_BoardConnectorLogout(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                return Database(request).Store<HashSet<string>>("connectorSessions").Remove(connection.Name);
            }
        }

        public List<BoardConnectorField> RED_BoardConnectorQueryFields(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                return Fields(RunStatement(db, connection.Name, QueryStatement(db, query)));
            }
        }

        public void RED_BoardConnectorSetConnections(ClientRequest request, List<BoardConnectorConnection> connections)
        {
            lock (SyncRoot)
            {
                Database(request).Stores["connectorConnections"] = Cloner.Clone(connections ?? new List<BoardConnectorConnection>());
            }
        }

        public void RED_BoardConnectorSetQueries(ClientRequest request, List<BoardConnectorQuery> queries)
        {
            lock (SyncRoot)
            {
                Database(request).Stores["connectorQueries"] = Cloner.Clone(queries ?? new List<BoardConnectorQuery>());
            }
        }

        /// <summary>
        /// The lines of a file from the given row on.
        /// </summary>
        public ParseFileResponse RED_GetAsciiParseFile(ClientRequest request, string path, string file, int row)
        {
            lock (SyncRoot)
            {
                return new ParseFileResponse { Lines = File.ReadLines(Path.Combine(path, file)).Skip(row).ToList() };
            }
        }

        public AsciiDataReadProtocol RED_GetAsciiProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<AsciiDataReadProtocol>(request, "Ascii", idx);
        }

        public List<DataReaderFile> RED_GetAsciiProtocolFileList(ClientRequest request, string path, string pattern)
        {
            lock (SyncRoot)
            {
                if (!Directory.Exists(path))
                {
                    return new List<DataReaderFile>();
                }
                return new DirectoryInfo(path).GetFiles(string.IsNullOrEmpty(pattern) ? "*" : pattern).OrderBy(f => f.Name)
                    .Select(f => new DataReaderFile { Name = f.Name, Size = f.Length }).ToList();
            }
        }

        public AsciiDataReadProtocol RED_GetBoardConnectorProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<AsciiDataReadProtocol>(request, "BoardConnector", idx);
        }

        public BoardConnectorRepositoryMetadata RED_GetBoardConnectorQueries(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return new BoardConnectorRepositoryMetadata { Queries = ConnectorQueries(Database(request)).Select(q => q.Name).ToList() };
            }
        }

        public BoardConnectorQueryMetaData RED_GetBoardConnectorQueryFields(ClientRequest request, string query)
        {
            lock (SyncRoot)
            {
                return new BoardConnectorQueryMetaData { Query = query, Fields = StoredQueryFields(Database(request), query, q => true) };
            }
        }

        /// <summary>
        /// A page of a delimited file: rows from row on (rowsNeeded of them, 0 = all), after the header row if any.
        /// </summary>
        public CSVParseFileResponse RED_GetCSVparseFile(ClientRequest request, string path, string file, int row, int rowsNeeded, char delimiter, bool hasHeaders)
        {
            lock (SyncRoot)
            {
                List<string[]> rows = ReadRows(Path.Combine(path, file), delimiter, null);
                CSVParseFileResponse response = new CSVParseFileResponse();
                if (hasHeaders && rows.Count > 0)
                {
                    response.Headers = rows[0].ToList();
                    rows.RemoveAt(0);
                }
                response.TotalRows = rows.Count;
                response.Rows = rows.Skip(row).Take(rowsNeeded > 0 ? rowsNeeded : rows.Count).ToList();
                return response;
            }
        }

        public string[] RED_GetConnectionsList(ClientRequest request, object arg2/*only null passed; type unknown*/)
        {
            lock (SyncRoot)
            {
                return Database(request).Store<Dictionary<string, ProtocolConnection>>("sqlConnections").Keys.OrderBy(n => n).ToArray();
            }
        }

        public DrillThroughDataReadProtocol RED_GetDTProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<DrillThroughDataReadProtocol>(request, "DT", idx);
        }

        /// <summary>
        /// The entities of the database's cube of that name, each with its element codes.
        /// </summary>
        public Dictionary<string, List<string>> RED_GetMdxDimensions(ClientRequest request, string conName, string cubeName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube cube = db.FindCube(cubeName);
                return cube == null ? new Dictionary<string, List<string>>()
                    : cube.EntityIdxs.ToDictionary(idx => db.DD.Entities[idx].Name, idx => db.ElementsOf(idx).Select(e => e.Code).ToList());
            }
        }

        public ODBCDataReadProtocol RED_GetOdbcProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<ODBCDataReadProtocol>(request, "ODBC", idx);
        }

        public DataReadProtocols RED_GetProtocols(ClientRequest request, bool drillThroughOnly)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                DataReadProtocols response = new DataReadProtocols();
                foreach (string kind in ProtocolKinds.Where(k => !drillThroughOnly || k == "DT"))
                {
                    response.Protocols[kind] = Protocols(db, kind).Values.OrderBy(p => p.Idx).ToList();
                    List<DB_Group> groups;
                    if (ProtocolGroups(db).TryGetValue(kind, out groups))
                    {
                        response.Groups[kind] = groups;
                    }
                }
                return Cloner.Clone(response);
            }
        }

        public ROLAPDataReadProtocol RED_GetRolapProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<ROLAPDataReadProtocol>(request, "ROLAP", idx);
        }

        public AsciiDataReadProtocol RED_GetSAPProtocol(ClientRequest request, int idx)
        {
            return GetProtocol<AsciiDataReadProtocol>(request, "SAP", idx);
        }

        /// <summary>
        /// The table the protocol names on its connection, with its typed values.
        /// </summary>
        public DataTable RED_GetSqlDataTable(ClientRequest request, ODBCDataReadProtocol protocol)
        {
            lock (SyncRoot)
            {
                return RunStatement(Database(request), protocol.Connection, protocol.Table);
            }
        }

        /// <summary>
        /// The fields of the given tables, as "table.field".
        /// </summary>
        public string[] RED_GetSqlTableFields(ClientRequest request, string connection, string[] tables)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                return tables.SelectMany(t => Fields(RunStatement(db, connection, t)).Select(f => t + "." + f.Name)).ToArray();
            }
        }

        /// <summary>
        /// The tables of a connection whose name contains the filter (all when there is none).
        /// </summary>
        public DataReadSqlTablesResponse RED_GetSqlTables(ClientRequest request, string connection, string filter)
        {
            lock (SyncRoot)
            {
                return new DataReadSqlTablesResponse
                {
                    Tables = SqlTables(Database(request), connection).Keys
                        .Where(t => string.IsNullOrEmpty(filter) || t.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(t => t).ToList(),
                };
            }
        }

        /// <summary>
        /// The stored connector queries on the Theobald connections of that address.
        /// </summary>
        public SAPRepositoryMetadata RED_GetTheobaldQueries(ClientRequest request, string theobaldUrl)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<string> connections = TheobaldConnections(db, theobaldUrl);
                return new SAPRepositoryMetadata { Queries = ConnectorQueries(db).Where(q => connections.Contains(q.Connection)).Select(q => q.Name).ToList() };
            }
        }

        public SAPQueryMetaData RED_GetTheobaldQueryFields(ClientRequest request, string theobaldUrl, string query)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<string> connections = TheobaldConnections(db, theobaldUrl);
                return new SAPQueryMetaData { Query = query, Fields = StoredQueryFields(db, query, q => connections.Contains(q.Connection)) };
            }
        }

        /// <summary>
        /// Removes the stored protocol of the same type, index, name and connector (a SAP protocol
        /// is a text protocol on a Theobald connector), of whichever kind holds it.
        /// </summary>
        public bool RED_RemoveProtocol(ClientRequest request, DataReadProtocol protocol)
        {
            lock (SyncRoot)
            {
                foreach (string kind in ProtocolKinds)
                {
                    Dictionary<int, DataReadProtocol> protocols = Protocols(Database(request), kind);
                    DataReadProtocol stored;
                    if (protocols.TryGetValue(protocol.Idx, out stored) && stored.GetType() == protocol.GetType() && stored.Name == protocol.Name
                        && (stored as AsciiDataReadProtocol)?.TheobaldConnector == (protocol as AsciiDataReadProtocol)?.TheobaldConnector)
                    {
                        return protocols.Remove(protocol.Idx);
                    }
                }
                return false;
            }
        }

        public bool RED_SetAsciiGroups(ClientRequest request, List<DB_Group> groups)
        {
            return SetGroups(request, "Ascii", groups);
        }

        public int RED_SetAsciiProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            return SetProtocol(request, "Ascii", protocol, asciiGroups);
        }

        public bool RED_SetBoardConnectorGroups(ClientRequest request, List<DB_Group> groups)
        {
            return SetGroups(request, "BoardConnector", groups);
        }

        public int RED_SetBoardConnectorProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            return SetProtocol(request, "BoardConnector", protocol, asciiGroups);
        }

        public bool RED_SetDTGroups(ClientRequest request, List<DB_Group> groups)
        {
            return SetGroups(request, "DT", groups);
        }

        public int RED_SetDTProtocol(ClientRequest request, DrillThroughDataReadProtocol protocol, List<DB_Group> groups)
        {
            return SetProtocol(request, "DT", protocol, groups);
        }

        public bool RED_SetOdbcGroups(ClientRequest request, List<DB_Group> groups)
        {
            return SetGroups(request, "ODBC", groups);
        }

        public int RED_SetOdbcProtocol(ClientRequest request, ODBCDataReadProtocol protocol, List<DB_Group> odbcGroups)
        {
            return SetProtocol(request, "ODBC", protocol, odbcGroups);
        }

        public int RED_SetRolapProtocol(ClientRequest request, ROLAPDataReadProtocol protocol)
        {
            return SetProtocol(request, "ROLAP", protocol, null);
        }

        public bool RED_SetSAPGroups(ClientRequest request, List<DB_Group> groups)
        {
            return SetGroups(request, "SAP", groups);
        }

        public int RED_SetSAPProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            return SetProtocol(request, "SAP", protocol, asciiGroups);
        }

        /// <summary>
        /// Creates the table "cube_version" on a connection: a column per entity of the cube (element
        /// codes), the value, and the audit columns asked for; a row per cell of the cube. Answers its columns.
        /// </summary>
        public string[] RED_SqlCreateTable(ClientRequest request, Cube cube, short cubeVersion, string connection, bool userId, bool dateCreated, bool dateModified, bool dateCustom, string dateFormat)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube stored = KnownCube(db, cube.Name);
                DateTime now = DateTime.Now;
                Dictionary<string, object> audit = new Dictionary<string, object>();
                if (userId)
                {
                    audit.Add("User_id", request.Username ?? string.Empty);
                }
                if (dateCreated)
                {
                    audit.Add("Date_Created", now);
                }
                if (dateModified)
                {
                    audit.Add("Date_Modified", now);
                }
                if (dateCustom)
                {
                    audit.Add("Date_Custom", now.ToString(dateFormat));
                }
                DataTable table = new DataTable(stored.Name + "_" + cubeVersion);
                foreach (int entityIdx in stored.EntityIdxs)
                {
                    table.Columns.Add(db.DD.Entities[entityIdx].Name);
                }
                table.Columns.Add("Value", typeof(double));
                foreach (KeyValuePair<string, object> column in audit)
                {
                    table.Columns.Add(column.Key, column.Value.GetType());
                }
                foreach (KeyValuePair<string, double> cell in db.CellsOf(stored.Name).OrderBy(c => c.Key))
                {
                    int[] coordinates = EngineDatabase.Coordinates(cell.Key);
                    DataRow row = table.NewRow();
                    for (int i = 0; i < coordinates.Length; i++)
                    {
                        row[i] = Code(db, stored.EntityIdxs[i], coordinates[i]);
                    }
                    row["Value"] = cell.Value;
                    foreach (KeyValuePair<string, object> column in audit)
                    {
                        row[column.Key] = column.Value;
                    }
                    table.Rows.Add(row);
                }
                SqlTables(db, connection)[table.TableName] = table;
                return table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            }
        }

        public ProtocolConnection RED_SqlGetConnection(ClientRequest request, string connection)
        {
            lock (SyncRoot)
            {
                ProtocolConnection stored;
                return Database(request).Store<Dictionary<string, ProtocolConnection>>("sqlConnections").TryGetValue(connection ?? string.Empty, out stored)
                    ? Cloner.Clone(stored) : null;
            }
        }

        /// <summary>
        /// Removes a connection and its tables; answers the names of the connections left.
        /// </summary>
        public string[] RED_SqlRemoveConnection(ClientRequest request, string connection)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Store<Dictionary<string, ProtocolConnection>>("sqlConnections").Remove(connection ?? string.Empty);
                db.Store<Dictionary<string, Dictionary<string, DataTable>>>("sqlTables").Remove(connection ?? string.Empty);
                return RED_GetConnectionsList(request, null);
            }
        }

        public bool RED_SqlRemoveTable(ClientRequest request, string connection, string table)
        {
            lock (SyncRoot)
            {
                return SqlTables(Database(request), connection).Remove(table ?? string.Empty);
            }
        }

        /// <summary>
        /// Creates or replaces the connection of that name; a connection without a name is refused.
        /// </summary>
        public bool RED_SqlSaveConnection(ClientRequest request, ProtocolConnection connection)
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrEmpty(connection?.Name))
                {
                    return false;
                }
                Database(request).Store<Dictionary<string, ProtocolConnection>>("sqlConnections")[connection.Name] = Cloner.Clone(connection);
                return true;
            }
        }

        public List<TheobaldConnection> RED_TheobaldGetConnections(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<List<TheobaldConnection>>("theobald"));
            }
        }

        public void RED_TheobaldRemoveConnection(ClientRequest request, TheobaldConnection connection)
        {
            lock (SyncRoot)
            {
                Database(request).Store<List<TheobaldConnection>>("theobald").RemoveAll(c => c.Name == connection.Name);
            }
        }

        /// <summary>
        /// Creates or replaces the Theobald connection of that name.
        /// </summary>
        public void RED_TheobaldSaveConnection(ClientRequest request, TheobaldConnection connection)
        {
            lock (SyncRoot)
            {
                RED_TheobaldRemoveConnection(request, connection);
                Database(request).Store<List<TheobaldConnection>>("theobald").Add(Cloner.Clone(connection));
            }
        }

        public ValetParamsClass VLT_DetectRenew(ClientRequest request, ValetParamsClass valetParams)
        {
            lock (SyncRoot)
            {
                return ValetDetect(valetParams.FileName, valetParams.Encoding);
            }
        }

        public ServerResponse VLT_DtbBlend(ClientRequest request, ValetParamsClass valetParams, bool replace)
        {
            lock (SyncRoot)
            {
                return ValetBlend(request, valetParams, replace);
            }
        }

        public List<string> VLT_GetValetFilesAtConnect(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Directory.Exists(ValetFolder) ? Directory.GetFiles(ValetFolder).Select(Path.GetFileName).OrderBy(n => n).ToList() : new List<string>();
            }
        }

        /// <summary>
        /// A file of the Valet folder with its detected columns (every row is read: the display
        /// flags change nothing here).
        /// </summary>
        public ValetClass VLT_ManageSharedFile(ClientRequest request, string filename, bool showall, bool flatMode, bool notFlatMode, bool arg6, string encoding)
        {
            lock (SyncRoot)
            {
                return new ValetClass { FileName = filename, Detection = ValetDetect(filename, encoding) };
            }
        }

        /// <summary>
        /// Writes a stored table of the protocol's connection to a CSV file of the Valet folder and
        /// answers its path; an absent table writes nothing and answers null.
        /// </summary>
        public string VLT_SQLtoCSV(ClientRequest request, ODBCDataReadProtocol protocol, string tablename, bool flatMode, bool notFlatMode)
        {
            lock (SyncRoot)
            {
                DataTable table;
                if (!SqlTables(Database(request), protocol.Connection).TryGetValue(tablename ?? string.Empty, out table))
                {
                    return null;
                }
                Directory.CreateDirectory(ValetFolder);
                string path = Path.Combine(ValetFolder, tablename + ".csv");
                File.WriteAllLines(path, new[] { string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) }
                    .Concat(table.Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))))));
                return path;
            }
        }

        /// <summary>
        /// Saves a shared filter name (engine-wide, with the database it was saved from).
        /// </summary>
        public bool VLT_SharedFilterSave(ClientRequest request, string valetFilterName)
        {
            lock (SyncRoot)
            {
                if (string.IsNullOrEmpty(valetFilterName))
                {
                    return false;
                }
                Store<HashSet<string>>("valetFilters").Add(valetFilterName);
                return true;
            }
        }

        public List<string> VLT_SharedFiltersGetProtocolNames(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Store<HashSet<string>>("valetFilters").OrderBy(n => n).ToList();
            }
        }

        /// <summary>
        /// Writes the uploaded bytes (if any) into the Valet folder and detects the file.
        /// </summary>
        public ValetParamsClass VLT_UploadAndDetect(ClientRequest request, ValetClass valetclass)
        {
            lock (SyncRoot)
            {
                string fileName = Path.GetFileName(valetclass.FileName);
                if (valetclass.Content != null)
                {
                    Directory.CreateDirectory(ValetFolder);
                    File.WriteAllBytes(Path.Combine(ValetFolder, fileName), valetclass.Content);
                }
                return ValetDetect(fileName, valetclass.Detection?.Encoding);
            }
        }
    }

}
