// Engine stand-in, Analysis family: the in-memory engine answering src/'s analysis calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        /// <summary>
        /// A crawler layout of an entity: its elements by every cube dimensioned by it.
        /// </summary>
        public CoreLayout CRW_GetLayout(ClientRequest request, Guid arg2, int entityIdx)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                CoreLayout layout = new CoreLayout { DatabaseName = db.Name, RowEntityIdx = entityIdx };
                foreach (Cube cube in db.DD.Cubes.Values.Where(c => c.EntityIdxs.Contains(entityIdx)).OrderBy(c => c.Name))
                {
                    layout.Blocks.Add(new LayoutBlock { CubeName = cube.Name });
                }
                return layout;
            }
        }

        /// <summary>
        /// The selection of one element of an entity; empty when the entity has no such element.
        /// </summary>
        public UserSelection CRW_GetSelect(ClientRequest request, Guid arg2, int entityIdx, int elementIdx)
        {
            lock (SyncRoot)
            {
                return NewSelection(entityIdx, Database(request).ElementsOf(entityIdx).Where(e => e.Idx == elementIdx));
            }
        }

        public LayoutResponse FLW_LayoutToPivotTable(ClientRequestWithFilters request, CoreLayout coreLayout, string procedureName, string serverSideProcedureUserName)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, serverSideProcedureUserName);
                return Layout(Database(request), coreLayout, request.ClientFilters);
            }
        }

        /// <summary>
        /// Writes the changed cells, or with avoidSaving holds them for the screen's control until a
        /// commit (NET_DataEntryCommitChanges, NXL_NexelWriteInplace) or NET_ScreenClosed. A cell on
        /// an unknown cube, or without one coordinate per entity of its cube, refuses them all with
        /// an error code.
        /// </summary>
        public LayoutResponse NET_DataEntry(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID, SpreadCellChangedClass[] cells, bool autoAlignCubeVersions, bool flag, bool avoidSaving)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                SpreadCellChangedClass unfit = cells.FirstOrDefault(c => db.FindCube(c.CubeName) == null || db.FindCube(c.CubeName).EntityIdxs.Count != c.Coordinates.Count);
                if (unfit != null)
                {
                    return new LayoutResponse { ClientFilters = request.ClientFilters ?? new ClientFilters(), ServerFilters = new ServerFilters(),
                        ErrorCode = db.FindCube(unfit.CubeName) == null ? ErrorCode.UnknownCube : ErrorCode.WrongCoordinates };
                }
                if (avoidSaving)
                {
                    HeldCells(db, request.ScreenID, controlID).AddRange(Cloner.Clone(cells));
                }
                else
                {
                    Write(db, cells);
                }
                return Layout(db, coreLayout, request.ClientFilters);
            }
        }

        public LayoutResponse NET_DataEntryCommitChanges(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID, GenericSerializableHashtable<short, TypedPair<string, bool>> basedOnBlocks, bool autoAlignCubeVersions)
        {
            lock (SyncRoot)
            {
                return CommitHeld(Database(request), request, coreLayout, controlID);
            }
        }

        /// <summary>
        /// The cells under the filters, one row each: the cube, the element code of each entity of
        /// the cube (a column per entity of the database) and the value.
        /// </summary>
        public DataTable NET_DrillThrough(ClientRequestWithFilters request, int protocolIdx, bool arg3)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                DataTable table = new DataTable("DrillThrough");
                table.Columns.Add("Cube");
                List<Entity> entities = db.DD.Entities.Values.OrderBy(e => e.Idx).ToList();
                entities.ForEach(e => table.Columns.Add(e.Name));
                table.Columns.Add("Value", typeof(double));
                foreach (Cube cube in db.DD.Cubes.Values.OrderBy(c => c.Name))
                {
                    foreach (KeyValuePair<int[], double> cell in CellsKept(db, cube, cube.EntityIdxs.Select(e => KeptIdxs(db, e, request.ClientFilters)).ToList()))
                    {
                        DataRow row = table.NewRow();
                        row["Cube"] = cube.Name;
                        for (int i = 0; i < cell.Key.Length; i++)
                        {
                            row[db.DD.Entities[cube.EntityIdxs[i]].Name] = Code(db, cube.EntityIdxs[i], cell.Key[i]);
                        }
                        row["Value"] = cell.Value;
                        table.Rows.Add(row);
                    }
                }
                return table;
            }
        }

        /// <summary>
        /// The elements of the entity that have data in the cube under the other selections; with
        /// keepMode, only those the entity's own selection keeps.
        /// </summary>
        public UserSelection NET_GetElementsBasedOn(ClientRequestWithFilters request, int entityIdx, string cubeName, bool keepMode)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                return NewSelection(entityIdx, ElementsWithData(db, entityIdx, new[] { db.FindCube(cubeName) }, request.ClientFilters, keepMode));
            }
        }

        /// <summary>
        /// The elements based on the cube (see NET_GetElementsBasedOn) whose code or description has
        /// a word within the given edit distance of the word.
        /// </summary>
        public UserSelectionList NET_GetElementsCutIronOnCube(ClientRequestWithFilters request, int entityIdx, string cubeName, string word, int distance, bool keepMode)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                IEnumerable<Element> matches = ElementsWithData(db, entityIdx, new[] { db.FindCube(cubeName) }, request.ClientFilters, keepMode)
                    .Where(e => (e.Code + " " + e.Description).Split(' ').Any(w => EditDistance(w.ToUpperInvariant(), (word ?? string.Empty).ToUpperInvariant()) <= distance));
                return new UserSelectionList { Items = { NewSelection(entityIdx, matches) } };
            }
        }

        /// <summary>
        /// A layout script: each word names the row entity, a cube (a block) or an element code
        /// (selected on its entity); any other word is taken for a cube, which the layout rule
        /// then reports as unknown.
        /// </summary>
        public LayoutResponse NET_GetLayoutResponse(ClientRequest request, string query, bool arg3)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                CoreLayout layout = new CoreLayout { DatabaseName = db.Name };
                List<string> codes = new List<string>();
                foreach (string word in (query ?? string.Empty).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Entity entity = db.DD.Entities.Values.FirstOrDefault(e => string.Equals(e.Name, word, StringComparison.OrdinalIgnoreCase));
                    if (entity != null && layout.RowEntityIdx == 0)
                    {
                        layout.RowEntityIdx = entity.Idx;
                    }
                    else if (db.FindCube(word) == null && CodedElements(db, new[] { word }).Count > 0)
                    {
                        codes.Add(word);
                    }
                    else
                    {
                        layout.Blocks.Add(new LayoutBlock { CubeName = word });
                    }
                }
                ClientFilters filters = new ClientFilters();
                filters.Selections[db.Name] = new UserSelectionList { Items = CodedElements(db, codes) };
                return Layout(db, layout, filters);
            }
        }

        /// <summary>
        /// The codes of the selected elements of the entity, comma separated.
        /// </summary>
        public string NET_GetSelectionAsText(ClientRequestWithFilters request, int entityIdx)
        {
            lock (SyncRoot)
            {
                return string.Join(", ", SelectedElements(Database(request), entityIdx, request.ClientFilters).Select(e => e.Code));
            }
        }

        /// <summary>
        /// Writes a row: each cube's value at the element the axis gives for each of its entities.
        /// Answers false, writing nothing, when a cube is unknown or an entity of it has no element.
        /// </summary>
        public bool NET_InsertRows(ClientRequestWithFilters request, GenericSerializableHashtable<int, int> axis, GenericSerializableHashtable<string, object> cubeValues, bool autoAlignCubeVersions)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<Cube> cubes = cubeValues.Keys.Select(db.FindCube).ToList();
                if (cubes.Any(c => c == null || !c.EntityIdxs.All(axis.ContainsKey)))
                {
                    return false;
                }
                foreach (Cube cube in cubes)
                {
                    db.CellsOf(cube.Name)[EngineDatabase.CellKey(cube.EntityIdxs.Select(e => axis[e]))] = Convert.ToDouble(cubeValues[cube.Name], CultureInfo.InvariantCulture);
                }
                return true;
            }
        }

        public LayoutResponse NET_LayoutToPivotTable(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID)
        {
            lock (SyncRoot)
            {
                return Layout(Database(request), coreLayout, request.ClientFilters);
            }
        }

        /// <summary>
        /// One response per layout, each on its own database and filters (the request's when it has none).
        /// </summary>
        public GenericSerializableHashtable<Guid, LayoutResponse> NET_LayoutToScreen(ClientRequestWithFilters request, GenericSerializableHashtable<Guid, ExecuteLayoutArgument> layouts, Guid cliLayMasterGuid)
        {
            lock (SyncRoot)
            {
                GenericSerializableHashtable<Guid, LayoutResponse> responses = new GenericSerializableHashtable<Guid, LayoutResponse>();
                foreach (KeyValuePair<Guid, ExecuteLayoutArgument> layout in layouts)
                {
                    responses.Add(layout.Key, Layout(Database(layout.Value.DBName ?? request.DbName), layout.Value.Layout, layout.Value.Filters ?? request.ClientFilters));
                }
                return responses;
            }
        }

        public GenericSerializableHashtable<Guid, LayoutResponse> NET_LayoutToScreenSync(ClientRequestWithFilters request, GenericSerializableHashtable<Guid, CoreLayout> layouts, Guid cliLayMasterGuid)
        {
            lock (SyncRoot)
            {
                GenericSerializableHashtable<Guid, LayoutResponse> responses = new GenericSerializableHashtable<Guid, LayoutResponse>();
                foreach (KeyValuePair<Guid, CoreLayout> layout in layouts)
                {
                    responses.Add(layout.Key, Layout(Database(request), layout.Value, request.ClientFilters));
                }
                return responses;
            }
        }

        public LayoutResponse NET_LayoutToSpread(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID)
        {
            lock (SyncRoot)
            {
                return Layout(Database(request), coreLayout, request.ClientFilters);
            }
        }

        /// <summary>
        /// Kept engine-wide in the "customization" store, which the connect reply reads.
        /// </summary>
        public bool NET_SaveColorCustomization(ClientRequest request, string colors)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<string, string>>("customization")["colors"] = colors;
                return true;
            }
        }

        public bool NET_SaveToolboxCustomization(ClientRequest request, string toolbox)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<string, string>>("customization")["toolbox"] = toolbox;
                return true;
            }
        }

        /// <summary>
        /// Drops the data entries held for the screen's controls.
        /// </summary>
        public void NET_ScreenClosed(ClientRequest request, Guid screenID)
        {
            lock (SyncRoot)
            {
                Dictionary<string, List<SpreadCellChangedClass>> held = Database(request).Store<Dictionary<string, List<SpreadCellChangedClass>>>("dataEntries");
                foreach (string key in held.Keys.Where(k => k.StartsWith(screenID + "|")).ToList())
                {
                    held.Remove(key);
                }
            }
        }

        /// <summary>
        /// Keeps the selected elements of each selected entity that exist; a cross-sparsity entity
        /// is selected down to its elements having data under the other selections.
        /// </summary>
        public SelectResponse NET_SelectKeep(ClientRequestWithFilters request, int crossSparsityEntityIdx)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<UserSelection> selections = SelectionsOf(db, request.ClientFilters).Select(s => s.EntityIdx).Distinct()
                    .Where(e => e != crossSparsityEntityIdx)
                    .Select(e => NewSelection(e, SelectedElements(db, e, request.ClientFilters))).ToList();
                if (crossSparsityEntityIdx != 0)
                {
                    selections.Add(NewSelection(crossSparsityEntityIdx, ElementsWithData(db, crossSparsityEntityIdx, db.DD.Cubes.Values, request.ClientFilters, true)));
                }
                return Reselected(request, db, selections);
            }
        }

        public SelectResponse NET_SelectResetAll(ClientRequestWithFilters request)
        {
            lock (SyncRoot)
            {
                return Reselected(request, Database(request), new List<UserSelection>());
            }
        }

        /// <summary>
        /// Selects the elements of the entity related (through the relations, either way) to every
        /// current selection; a selection with no relation path to the entity does not restrict it.
        /// With crossSparsitySelect, only those having data under the selections are kept.
        /// </summary>
        public SelectResponse NET_SelectTo(ClientRequestWithFilters request, int entityIdx, bool crossSparsitySelect)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<UserSelection> selections = SelectionsOf(db, request.ClientFilters);
                List<HashSet<int>> related = selections.Select(s => RelatedIdxs(db, s, entityIdx)).Where(r => r != null).ToList();
                IEnumerable<Element> elements = crossSparsitySelect ? ElementsWithData(db, entityIdx, db.DD.Cubes.Values, request.ClientFilters, false) : db.ElementsOf(entityIdx);
                selections = selections.Where(s => s.EntityIdx != entityIdx).ToList();
                selections.Add(NewSelection(entityIdx, elements.Where(e => related.All(r => r.Contains(e.Idx)))));
                return Reselected(request, db, selections);
            }
        }

        /// <summary>
        /// Writes in place what the Nexel control's data entry held, and answers its layout.
        /// </summary>
        public LayoutResponse NXL_NexelWriteInplace(ClientRequestWithFilters request, CoreLayout cLayout, Guid controlId)
        {
            lock (SyncRoot)
            {
                return CommitHeld(Database(request), request, cLayout, controlId);
            }
        }

        /// <summary>
        /// The cube's value at the coordinates (element codes of its leading entities; the others
        /// summed over their selection), after writing newValue when given with every coordinate.
        /// An unknown cube or code answers the empty cell.
        /// </summary>
        public CellResponse XLS_BCube(ClientRequestWithFilters request, string cubeName, string[] coordinates, string functions, object newValue)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube cube = db.FindCube(cubeName);
                coordinates = coordinates ?? new string[0];
                if (cube == null || coordinates.Length > cube.EntityIdxs.Count)
                {
                    return new CellResponse();
                }
                List<Element> at = coordinates.Select((code, i) => db.ElementsOf(cube.EntityIdxs[i]).FirstOrDefault(e => e.Code == code)).ToList();
                if (at.Contains(null))
                {
                    return new CellResponse();
                }
                if (newValue != null && at.Count == cube.EntityIdxs.Count)
                {
                    db.CellsOf(cube.Name)[EngineDatabase.CellKey(at.Select(e => e.Idx))] = Convert.ToDouble(newValue, CultureInfo.InvariantCulture);
                }
                List<HashSet<int>> kept = cube.EntityIdxs.Select((e, i) => i < at.Count ? new HashSet<int> { at[i].Idx } : KeptIdxs(db, e, request.ClientFilters)).ToList();
                return new CellResponse { Value = CellsKept(db, cube, kept).Sum(c => c.Value) };
            }
        }

        /// <summary>
        /// The selections the coordinates (element codes) make, one per entity.
        /// </summary>
        public List<UserSelection> XLS_GetFiltersFromScript(ClientRequest request, string[] coordinates)
        {
            lock (SyncRoot)
            {
                return CodedElements(Database(request), coordinates ?? new string[0]);
            }
        }

        private static UserSelection NewSelection(int entityIdx, IEnumerable<Element> elements)
        {
            return new UserSelection { EntityIdx = entityIdx, ElementsList = elements.Select(e => new UserSelectionItem { ElementIdx = e.Idx }).ToList() };
        }

        /// <summary>
        /// The answer of a selection: the request's filters with the database's selections replaced.
        /// </summary>
        private static SelectResponse Reselected(ClientRequestWithFilters request, EngineDatabase db, List<UserSelection> selections)
        {
            ClientFilters filters = request.ClientFilters ?? new ClientFilters();
            ClientFilters answer = new ClientFilters(filters.Selections == null ? new GenericSerializableHashtable<string, UserSelectionList>() : filters.Selections.Clone(),
                filters.Pages == null ? new GenericSerializableHashtable<string, UserSelectionList>() : filters.Pages.Clone());
            answer.Selections[db.Name] = new UserSelectionList { Items = selections };
            return new SelectResponse { ClientFilters = answer, ServerFilters = new ServerFilters() };
        }

        /// <summary>
        /// The elements of each entity having an element coded as one of the codes, one selection per entity.
        /// </summary>
        private static List<UserSelection> CodedElements(EngineDatabase db, IEnumerable<string> codes)
        {
            return db.DD.Entities.Keys.OrderBy(e => e)
                .Select(e => NewSelection(e, db.ElementsOf(e).Where(x => codes.Contains(x.Code, StringComparer.OrdinalIgnoreCase))))
                .Where(s => s.ElementsList.Count > 0).ToList();
        }

        private static HashSet<int> KeptIdxs(EngineDatabase db, int entityIdx, ClientFilters filters)
        {
            return new HashSet<int>(SelectedElements(db, entityIdx, filters).Select(e => e.Idx));
        }

        /// <summary>
        /// The cube's cells whose coordinates each fall in the kept set of their position (null keeps all).
        /// </summary>
        private static List<KeyValuePair<int[], double>> CellsKept(EngineDatabase db, Cube cube, List<HashSet<int>> kept)
        {
            return db.CellsOf(cube.Name).Select(c => new KeyValuePair<int[], double>(EngineDatabase.Coordinates(c.Key), c.Value))
                .Where(c => c.Key.Select((idx, i) => kept[i] == null || kept[i].Contains(idx)).All(k => k)).ToList();
        }

        /// <summary>
        /// The elements of the entity with a non-zero cell, in a cube by it, under the selections of
        /// the other entities (and its own with keepMode).
        /// </summary>
        private static List<Element> ElementsWithData(EngineDatabase db, int entityIdx, IEnumerable<Cube> cubes, ClientFilters filters, bool keepMode)
        {
            HashSet<int> found = new HashSet<int>();
            foreach (Cube cube in cubes.Where(c => c != null && c.EntityIdxs.Contains(entityIdx)))
            {
                List<HashSet<int>> kept = cube.EntityIdxs.Select(e => e == entityIdx && !keepMode ? null : KeptIdxs(db, e, filters)).ToList();
                found.UnionWith(CellsKept(db, cube, kept).Where(c => c.Value != 0).Select(c => c.Key[cube.EntityIdxs.IndexOf(entityIdx)]));
            }
            return db.ElementsOf(entityIdx).Where(e => found.Contains(e.Idx)).ToList();
        }

        /// <summary>
        /// The elements of the entity that the selection reaches by following the relations from
        /// the selected entity, either way; null when no relation path leads there.
        /// </summary>
        private static HashSet<int> RelatedIdxs(EngineDatabase db, UserSelection selection, int entityIdx)
        {
            Dictionary<int, HashSet<int>> reached = new Dictionary<int, HashSet<int>> { { selection.EntityIdx, new HashSet<int>(selection.ElementsList.Select(i => i.ElementIdx)) } };
            Queue<int> queue = new Queue<int>(reached.Keys);
            while (queue.Count > 0)
            {
                int from = queue.Dequeue();
                foreach (EngineRelation relation in db.Relations)
                {
                    bool up = relation.LessEntityIdx == from;
                    int to = up ? relation.MoreEntityIdx : relation.LessEntityIdx;
                    if ((up || relation.MoreEntityIdx == from) && !reached.ContainsKey(to))
                    {
                        reached[to] = new HashSet<int>(relation.Links.Where(l => reached[from].Contains(up ? l.Key : l.Value)).Select(l => up ? l.Value : l.Key));
                        queue.Enqueue(to);
                    }
                }
            }
            HashSet<int> related;
            return reached.TryGetValue(entityIdx, out related) ? related : null;
        }

        private static int EditDistance(string a, string b)
        {
            int[] row = Enumerable.Range(0, b.Length + 1).ToArray();
            for (int i = 1; i <= a.Length; i++)
            {
                int diagonal = row[0];
                row[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int above = row[j];
                    row[j] = Math.Min(Math.Min(above, row[j - 1]) + 1, diagonal + (a[i - 1] == b[j - 1] ? 0 : 1));
                    diagonal = above;
                }
            }
            return row[b.Length];
        }

        /// <summary>
        /// The cells a screen's control holds from a data entry with AvoidSaving.
        /// </summary>
        private static List<SpreadCellChangedClass> HeldCells(EngineDatabase db, string screenID, Guid controlID)
        {
            Dictionary<string, List<SpreadCellChangedClass>> held = db.Store<Dictionary<string, List<SpreadCellChangedClass>>>("dataEntries");
            List<SpreadCellChangedClass> cells;
            if (!held.TryGetValue(screenID + "|" + controlID, out cells))
            {
                cells = new List<SpreadCellChangedClass>();
                held.Add(screenID + "|" + controlID, cells);
            }
            return cells;
        }

        private static LayoutResponse CommitHeld(EngineDatabase db, ClientRequestWithFilters request, CoreLayout layout, Guid controlID)
        {
            List<SpreadCellChangedClass> cells = HeldCells(db, request.ScreenID, controlID);
            Write(db, cells);
            cells.Clear();
            return Layout(db, layout, request.ClientFilters);
        }

        private static void Write(EngineDatabase db, IEnumerable<SpreadCellChangedClass> cells)
        {
            foreach (SpreadCellChangedClass cell in cells)
            {
                db.CellsOf(cell.CubeName)[EngineDatabase.CellKey(cell.Coordinates)] = cell.NewValue;
            }
        }
    }

    public partial class BEngStreamInterface
    {
        /// <summary>
        /// Stores the BLOB in the database under its type's name, or under its cell (cube[coordinates]).
        /// </summary>
        public void NET_SetBLOBtoDatabase(BLOBFileWriteInfo info)
        {
            lock (BEngInterface.Current.SyncRoot)
            {
                Blobs(info.Request.DbName)[BlobName(info.BlobType, info.Cell)] = info.Stream.ToMemoryStream().ToArray();
            }
        }

        public BLOBFileInfo NET_GetBLOBfromDatabase(BLOBFileRequest request)
        {
            lock (BEngInterface.Current.SyncRoot)
            {
                byte[] bytes;
                Blobs(request.DbName).TryGetValue(BlobName(request.BlobType, null), out bytes);
                return new BLOBFileInfo { Stream = new MemoryStream(bytes ?? new byte[0]) };
            }
        }

        /// <summary>
        /// The BLOB stored under that name in any database; empty when none holds one.
        /// </summary>
        public BLOBFileInfo NET_GetBLOBfromFileName(BLOBFileNameRequest request)
        {
            lock (BEngInterface.Current.SyncRoot)
            {
                byte[] bytes = BEngInterface.Current.DatabaseNames.Select(n => Blobs(n)).Where(b => b.ContainsKey(request.FileName ?? string.Empty)).Select(b => b[request.FileName]).FirstOrDefault();
                return new BLOBFileInfo { Stream = new MemoryStream(bytes ?? new byte[0]) };
            }
        }

        private static Dictionary<string, byte[]> Blobs(string dbName)
        {
            return BEngInterface.Current.Database(dbName).Store<Dictionary<string, byte[]>>("blobs");
        }

        private static string BlobName(BLOBType blobType, SpreadCellChangedClass cell)
        {
            if (blobType != null)
            {
                return blobType.Name ?? string.Empty;
            }
            return cell == null ? string.Empty : cell.CubeName + "[" + EngineDatabase.CellKey(cell.Coordinates) + "]";
        }
    }

}
