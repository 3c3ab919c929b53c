// Engine stand-in: the analysis engine that src/ reaches through BEngInterface.Current and
// BEngStreamInterface.Current is not here, so one in-process, in-memory engine answers in its place.
// This file holds its model; each family of engine calls is written in its own BEngInterface.*.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public static BEngInterface Current { get; } = new BEngInterface();

        private readonly Dictionary<string, EngineDatabase> m_Databases = new Dictionary<string, EngineDatabase>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> m_Stores = new Dictionary<string, object>();

        /// <summary>
        /// Every call runs under this lock: the engine's state is shared by the whole process.
        /// </summary>
        internal readonly object SyncRoot = new object();

        /// <summary>
        /// The database the request names, created empty the first time a request names it.
        /// </summary>
        internal EngineDatabase Database(ClientRequest request)
        {
            return Database(request.DbName);
        }

        internal EngineDatabase Database(string dbName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db;
                if (!m_Databases.TryGetValue(dbName ?? string.Empty, out db))
                {
                    db = new EngineDatabase(dbName ?? string.Empty);
                    m_Databases.Add(db.Name, db);
                }
                return db;
            }
        }

        internal bool DatabaseExists(string dbName)
        {
            lock (SyncRoot)
            {
                return dbName != null && m_Databases.ContainsKey(dbName);
            }
        }

        internal void RemoveDatabase(string dbName)
        {
            lock (SyncRoot)
            {
                m_Databases.Remove(dbName);
            }
        }

        /// <summary>
        /// The databases the engine holds, unsorted.
        /// </summary>
        internal List<string> DatabaseNames
        {
            get
            {
                lock (SyncRoot)
                {
                    return m_Databases.Keys.ToList();
                }
            }
        }

        /// <summary>
        /// An engine-wide store (capsules, security, messages, ...), created empty on first use.
        /// </summary>
        internal T Store<T>(string name) where T : new()
        {
            lock (SyncRoot)
            {
                object store;
                if (!m_Stores.TryGetValue(name, out store))
                {
                    store = new T();
                    m_Stores.Add(name, store);
                }
                return (T)store;
            }
        }

        /// <summary>
        /// The elements of an entity that the filters keep: the selection of that entity in the
        /// database's filters, or every element when the entity has no selection.
        /// </summary>
        internal static List<Element> SelectedElements(EngineDatabase db, int entityIdx, ClientFilters filters)
        {
            UserSelection selection = SelectionsOf(db, filters).LastOrDefault(s => s.EntityIdx == entityIdx);
            HashSet<int> kept = selection == null ? null : new HashSet<int>(selection.ElementsList.Select(i => i.ElementIdx));
            return db.ElementsOf(entityIdx).Where(e => kept == null || kept.Contains(e.Idx)).ToList();
        }

        /// <summary>
        /// The database's selections in the filters (a copy of the list), none without filters.
        /// </summary>
        internal static List<UserSelection> SelectionsOf(EngineDatabase db, ClientFilters filters)
        {
            UserSelectionList list;
            return filters != null && filters.Selections != null && filters.Selections.TryGetValue(db.Name, out list) && list != null ? list.Items.ToList() : new List<UserSelection>();
        }

        /// <summary>
        /// Computes a layout: one row per selected element of its row entity, one value per block,
        /// each the sum of that block's cube cells for the element that the selections of the cube's
        /// other entities keep. A block on an unknown cube, or a cube not dimensioned by the row
        /// entity, answers an error code and no rows.
        /// </summary>
        internal static LayoutResponse Layout(EngineDatabase db, CoreLayout layout, ClientFilters filters)
        {
            LayoutResponse response = new LayoutResponse { ClientFilters = filters ?? new ClientFilters(), ServerFilters = new ServerFilters() };
            List<Cube> cubes = layout.Blocks.Select(b => db.FindCube(b.CubeName)).ToList();
            if (cubes.Any(c => c == null || !c.EntityIdxs.Contains(layout.RowEntityIdx)))
            {
                response.ErrorCode = ErrorCode.UnknownCube;
                return response;
            }
            foreach (Element element in SelectedElements(db, layout.RowEntityIdx, filters))
            {
                LayoutRow row = new LayoutRow { Element = element };
                foreach (Cube cube in cubes)
                {
                    int position = cube.EntityIdxs.IndexOf(layout.RowEntityIdx);
                    row.Values.Add(CellsKept(db, cube, cube.EntityIdxs.Select(e => KeptIdxs(db, e, filters)).ToList()).Where(c => c.Key[position] == element.Idx).Sum(c => c.Value));
                }
                response.Rows.Add(row);
            }
            return response;
        }
    }

    public partial class BEngStreamInterface
    {
        public static BEngStreamInterface Current { get; } = new BEngStreamInterface();
    }

    /// <summary>
    /// A relation between two entities: each element of the less aggregate entity points to one
    /// element of the more aggregate entity.
    /// </summary>
    [Serializable]
    internal class EngineRelation
    {
        public int LessEntityIdx { get; set; }
        public int MoreEntityIdx { get; set; }
        public Dictionary<int, int> Links { get; } = new Dictionary<int, int>();
    }

    /// <summary>
    /// One database of the engine: its dictionary, the elements of each entity, the cells of each
    /// cube, its relations and the stores of the engine's families.
    /// </summary>
    [Serializable]
    internal class EngineDatabase
    {
        public EngineDatabase(string name)
        {
            Name = name;
            DD = new DataDictionary();
            Changed();
        }

        public string Name { get; set; }
        public DataDictionary DD { get; set; }

        /// <summary>
        /// Elements of each entity, by entity Idx.
        /// </summary>
        public Dictionary<int, List<Element>> Elements { get; } = new Dictionary<int, List<Element>>();

        /// <summary>
        /// Cells of each cube, by cube name: the key is the cube's coordinates (element Idx per
        /// entity of the cube, in the cube's entity order), see CellKey.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> Cells { get; } = new Dictionary<string, Dictionary<string, double>>(StringComparer.OrdinalIgnoreCase);

        public List<EngineRelation> Relations { get; } = new List<EngineRelation>();

        /// <summary>
        /// The stores of the families (rules, time range, protocols, procedures, ...), by name.
        /// </summary>
        public Dictionary<string, object> Stores { get; } = new Dictionary<string, object>();

        public T Store<T>(string name) where T : new()
        {
            object store;
            if (!Stores.TryGetValue(name, out store))
            {
                store = new T();
                Stores.Add(name, store);
            }
            return (T)store;
        }

        public List<Element> ElementsOf(int entityIdx)
        {
            List<Element> elements;
            if (!Elements.TryGetValue(entityIdx, out elements))
            {
                elements = new List<Element>();
                Elements.Add(entityIdx, elements);
            }
            return elements;
        }

        public Dictionary<string, double> CellsOf(string cubeName)
        {
            Dictionary<string, double> cells;
            if (!Cells.TryGetValue(cubeName, out cells))
            {
                cells = new Dictionary<string, double>();
                Cells.Add(cubeName, cells);
            }
            return cells;
        }

        public Cube FindCube(string cubeName)
        {
            return DD.Cubes.Values.FirstOrDefault(c => string.Equals(c.Name, cubeName, StringComparison.OrdinalIgnoreCase));
        }

        public static string CellKey(IEnumerable<int> coordinates)
        {
            return string.Join("|", coordinates);
        }

        public static int[] Coordinates(string cellKey)
        {
            return cellKey.Length == 0 ? new int[0] : cellKey.Split('|').Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Marks a change of structure: the dictionary gets a new CacheVersion, unique across
        /// processes, so a dictionary cached on disk by an earlier run never passes for this one.
        /// </summary>
        public void Changed()
        {
            DD.CacheVersion = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The answer of a call that changed the structure: it carries a copy of the new dictionary.
        /// </summary>
        public ServerResponse ChangedResponse()
        {
            Changed();
            return new ServerResponse { DD = Cloner.Clone(DD) };
        }
    }
}
