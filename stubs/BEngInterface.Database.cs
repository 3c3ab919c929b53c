// Engine stand-in, Database family: the in-memory engine answering src/'s database calls.
using System;
using System.Collections.Generic;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using SearchOption = BoardSharedStructures.SearchOption;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        private static bool Matches(string text, SearchOption searchOption, string pattern, bool isRegex)
        {
            text = text ?? string.Empty;
            if (isRegex)
            {
                return System.Text.RegularExpressions.Regex.IsMatch(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            switch (searchOption)
            {
                case SearchOption.StartsWith:
                    return text.StartsWith(pattern, StringComparison.OrdinalIgnoreCase);
                case SearchOption.Exact:
                    return string.Equals(text, pattern, StringComparison.OrdinalIgnoreCase);
                default:
                    return text.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        private static Entity KnownEntity(EngineDatabase db, int entityIdx)
        {
            Entity entity;
            if (!db.DD.Entities.TryGetValue(entityIdx, out entity))
            {
                throw new InvalidOperationException("Unknown entity " + entityIdx);
            }
            return entity;
        }

        private static Cube KnownCube(EngineDatabase db, string cubeName)
        {
            Cube cube = db.FindCube(cubeName);
            if (cube == null)
            {
                throw new InvalidOperationException("Unknown cube " + cubeName);
            }
            return cube;
        }

        /// <summary>
        /// The copy of each cube's cells that its variances compare with, by cube name.
        /// </summary>
        private static Dictionary<string, Dictionary<string, double>> Variances(EngineDatabase db)
        {
            return db.Store<Dictionary<string, Dictionary<string, double>>>("variances");
        }

        private static EngineRelation FindRelation(EngineDatabase db, int lessEntityIdx, int moreEntityIdx)
        {
            return db.Relations.FirstOrDefault(r => r.LessEntityIdx == lessEntityIdx && r.MoreEntityIdx == moreEntityIdx);
        }

        /// <summary>
        /// How many levels of less entities lie below the entity (0 for a lowest one).
        /// </summary>
        private static int Level(EngineDatabase db, int entityIdx, int depth)
        {
            // The depth bound stops a loop of relations.
            IEnumerable<EngineRelation> below = db.Relations.Where(r => r.MoreEntityIdx == entityIdx);
            return depth > db.Relations.Count || !below.Any() ? 0 : 1 + below.Max(r => Level(db, r.LessEntityIdx, depth + 1));
        }

        /// <summary>
        /// Drops the cells of the cube that name an element its entities no longer have; answers
        /// how many were dropped.
        /// </summary>
        private static int AlignCells(EngineDatabase db, Cube cube)
        {
            Dictionary<string, double> cells = db.CellsOf(cube.Name);
            List<string> dropped = cells.Keys.Where(k => EngineDatabase.Coordinates(k)
                .Where((idx, i) => !db.ElementsOf(cube.EntityIdxs[i]).Any(e => e.Idx == idx)).Any()).ToList();
            dropped.ForEach(k => cells.Remove(k));
            return dropped.Count;
        }

        /// <summary>
        /// Adds a line to one of the database's logs ("Database", "Federator").
        /// </summary>
        private static void WriteLog(EngineDatabase db, string log, string line)
        {
            GenericSerializableHashtable<string, string> logs = db.Store<GenericSerializableHashtable<string, string>>("log");
            string text;
            logs.TryGetValue(log, out text);
            logs[log] = text + line + Environment.NewLine;
        }

        /// <summary>
        /// Drops the relation links whose less (bottom-up) or more (top-down) element no longer
        /// exists, on the relations of the entity (0: all); with implicit relations required,
        /// adds the relations that chains of relations imply, their links composed.
        /// </summary>
        private ActionResponse AdjustRelations(ClientRequest request, string step, bool implicitRelsRequired, int entityIdx, bool bottomUp)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                int dropped = 0;
                foreach (EngineRelation relation in db.Relations.Where(r => entityIdx == 0 || entityIdx == (bottomUp ? r.LessEntityIdx : r.MoreEntityIdx)))
                {
                    List<int> gone = relation.Links.Where(l => !db.ElementsOf(bottomUp ? relation.LessEntityIdx : relation.MoreEntityIdx)
                        .Any(e => e.Idx == (bottomUp ? l.Key : l.Value))).Select(l => l.Key).ToList();
                    gone.ForEach(k => relation.Links.Remove(k));
                    dropped += gone.Count;
                }
                int added = 0;
                for (bool more = implicitRelsRequired; more; )
                {
                    more = false;
                    foreach (EngineRelation low in db.Relations.ToList())
                    {
                        foreach (EngineRelation high in db.Relations.Where(r => r.LessEntityIdx == low.MoreEntityIdx && r.MoreEntityIdx != low.LessEntityIdx).ToList())
                        {
                            if (FindRelation(db, low.LessEntityIdx, high.MoreEntityIdx) == null)
                            {
                                EngineRelation implied = new EngineRelation { LessEntityIdx = low.LessEntityIdx, MoreEntityIdx = high.MoreEntityIdx };
                                foreach (KeyValuePair<int, int> link in low.Links.Where(l => high.Links.ContainsKey(l.Value)))
                                {
                                    implied.Links.Add(link.Key, high.Links[link.Value]);
                                }
                                db.Relations.Add(implied);
                                added++;
                                more = true;
                            }
                        }
                    }
                }
                db.Changed();
                string message = step + " on " + db.Name + ": " + dropped + " links dropped, " + added + " implicit relations added";
                WriteLog(db, "Database", message);
                return new ActionResponse { Message = message };
            }
        }

        public ServerResponse ATO_ElementDescritionSave(ClientRequest request, int entityIdx, int elementIdx, string description)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Element element = db.ElementsOf(entityIdx).FirstOrDefault(e => e.Idx == elementIdx);
                if (element == null)
                {
                    throw new InvalidOperationException("Unknown element " + elementIdx + " of entity " + entityIdx);
                }
                element.Description = description;
                return db.ChangedResponse();
            }
        }

        public NewElementIdxServerResponse ATO_ElementSave(ClientRequest request, ATONewElement elements)
        {
            lock (SyncRoot)
            {
                // The new element gets the next Idx; a code the entity already has is refused.
                EngineDatabase db = Database(request);
                KnownEntity(db, elements.EntityIdx);
                List<Element> list = db.ElementsOf(elements.EntityIdx);
                if (list.Any(e => string.Equals(e.Code, elements.Code, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException("Code " + elements.Code + " exists");
                }
                Element element = new Element { Idx = list.Count == 0 ? 1 : list.Max(e => e.Idx) + 1, Code = elements.Code, Description = elements.Description };
                list.Add(element);
                return new NewElementIdxServerResponse { NewElementIdx = element.Idx, DD = db.ChangedResponse().DD };
            }
        }

        public GenericSerializableHashtable<int, int> ATO_RelationsMoreAggregateGetIdxs(ClientRequest request, int entityIdx, int elementIdx)
        {
            lock (SyncRoot)
            {
                // Every more aggregate entity the element reaches through the relations, with the
                // element it reaches there.
                EngineDatabase db = Database(request);
                GenericSerializableHashtable<int, int> result = new GenericSerializableHashtable<int, int>();
                Queue<TypedPair<int, int>> pending = new Queue<TypedPair<int, int>>();
                pending.Enqueue(new TypedPair<int, int>(entityIdx, elementIdx));
                while (pending.Count > 0)
                {
                    TypedPair<int, int> at = pending.Dequeue();
                    foreach (EngineRelation relation in db.Relations.Where(r => r.LessEntityIdx == at.First))
                    {
                        int more;
                        if (relation.Links.TryGetValue(at.Second, out more) && relation.MoreEntityIdx != entityIdx && !result.ContainsKey(relation.MoreEntityIdx))
                        {
                            result.Add(relation.MoreEntityIdx, more);
                            pending.Enqueue(new TypedPair<int, int>(relation.MoreEntityIdx, more));
                        }
                    }
                }
                return result;
            }
        }

        public List<string> DBM_GetQueryMessages(ClientRequest request)
        {
            // No ROLAP source is connected here, so no query has left a message.
            return new List<string>();
        }

        public void DBM_LockDBManager(ClientRequest request, string database, DbManagerLockType dbManagerLockType)
        {
            Lock(request, "DB manager " + database + " " + dbManagerLockType);
        }

        public void DBM_LockDBProcedure(ClientRequest request, string database, string name)
        {
            Lock(request, "Procedure " + database + " " + name);
        }

        public void DBM_UnlockDBManager(ClientRequest request, string database, DbManagerLockType dbManagerLockType)
        {
            Unlock(request, "DB manager " + database + " " + dbManagerLockType);
        }

        public void DBM_UnlockDBProcedure(ClientRequest request, string database, string name)
        {
            Unlock(request, "Procedure " + database + " " + name);
        }

        public bool DTB_CodeExists(ClientRequest request, int entityIdx, int elementIdx, string elementCode)
        {
            lock (SyncRoot)
            {
                return Database(request).ElementsOf(entityIdx).Any(e => e.Idx != elementIdx && string.Equals(e.Code, elementCode, StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool DTB_CubeAlign(ClientRequest request, Cube cube)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube known = db.FindCube(cube.Name);
                if (known != null)
                {
                    AlignCells(db, known);
                }
                return known != null;
            }
        }

        public ServerResponse DTB_CubeCopy(ClientRequest request, Cube cubeFrom, Cube cubeTo, List<DB_Group> groupList, bool beamCalling, bool beamAutoComplete)
        {
            lock (SyncRoot)
            {
                // The copy keeps the entities of cubeTo (those of cubeFrom when it names none); its
                // cells are those of cubeFrom summed onto them.
                EngineDatabase db = Database(request);
                Cube from = KnownCube(db, cubeFrom.Name);
                Cube to = new Cube { Name = cubeTo.Name, EntityIdxs = new List<int>(cubeTo.EntityIdxs.Count > 0 ? cubeTo.EntityIdxs : from.EntityIdxs) };
                List<int> positions = to.EntityIdxs.Select(e => from.EntityIdxs.IndexOf(e)).ToList();
                if (positions.Contains(-1))
                {
                    throw new InvalidOperationException("Cube " + to.Name + " has an entity that cube " + from.Name + " has not");
                }
                Dictionary<string, double> cells = new Dictionary<string, double>();
                foreach (KeyValuePair<string, double> cell in db.CellsOf(from.Name))
                {
                    int[] coordinates = EngineDatabase.Coordinates(cell.Key);
                    string key = EngineDatabase.CellKey(positions.Select(p => coordinates[p]));
                    double sum;
                    cells.TryGetValue(key, out sum);
                    cells[key] = sum + cell.Value;
                }
                db.Cells[DefineCube(db, to.Name, to.EntityIdxs).Name] = cells;
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_CubeDefine(ClientRequest request, Cube cube, CubeVersionsCreationMode cubeVersionsCreationMode, List<DB_Group> groupList, bool beamCalling, bool beamAutoComplete)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                // Empty collections (and a redefinition that changes the cube's entities) drop the cells.
                Cube defined = DefineCube(db, cube.Name, new List<int>(cube.EntityIdxs));
                if (cubeVersionsCreationMode == CubeVersionsCreationMode.EmptyCollection || cubeVersionsCreationMode == CubeVersionsCreationMode.RemoveAllAndCreateOne)
                {
                    db.Cells.Remove(defined.Name);
                }
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_CubeDefineVariances(ClientRequest request, Cube cube)
        {
            lock (SyncRoot)
            {
                // The variances compare the cube's cells with the copy taken here.
                EngineDatabase db = Database(request);
                Cube known = KnownCube(db, cube.Name);
                Variances(db)[known.Name] = new Dictionary<string, double>(db.CellsOf(known.Name));
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_CubeDelete(ClientRequest request, string cubeName, List<DB_Group> groupList)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Cube cube = db.FindCube(cubeName);
                if (cube != null)
                {
                    db.DD.Cubes.Remove(cube.Name);
                    db.Cells.Remove(cube.Name);
                    Variances(db).Remove(cube.Name);
                }
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_CubeGroupsDefine(ClientRequest request, List<DB_Group> groupList)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.DD.Groups = groupList ?? new List<DB_Group>();
                return db.ChangedResponse();
            }
        }

        public GenericSerializableHashtable<int, double> DTB_CubeVerify(ClientRequest request, Cube cube)
        {
            lock (SyncRoot)
            {
                // The sum of each version of the cube: 1 its cells, 2 the copy its variances compare
                // with, when it has one. An unknown cube has none.
                EngineDatabase db = Database(request);
                GenericSerializableHashtable<int, double> sums = new GenericSerializableHashtable<int, double>();
                Cube known = db.FindCube(cube.Name);
                Dictionary<string, double> variances;
                if (known != null)
                {
                    sums.Add(1, db.CellsOf(known.Name).Values.Sum());
                    if (Variances(db).TryGetValue(known.Name, out variances))
                    {
                        sums.Add(2, variances.Values.Sum());
                    }
                }
                return sums;
            }
        }

        public ServerResponse DTB_CubesClearAll(ClientRequest request, PageSize pageSize)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Cells.Clear();
                Variances(db).Clear();
                return new ServerResponse();
            }
        }

        public ServerResponse DTB_CubesMigrate(ClientRequest request, bool extractCubes)
        {
            lock (SyncRoot)
            {
                // Every cube is aligned to the elements of its entities; the log tells what each
                // cube kept, with its cells when they are extracted.
                EngineDatabase db = Database(request);
                foreach (Cube cube in db.DD.Cubes.Values.OrderBy(c => c.Name))
                {
                    int dropped = AlignCells(db, cube);
                    Dictionary<string, double> cells = db.CellsOf(cube.Name);
                    string extract = extractCubes ? ": " + string.Join("; ", cells.Select(c => c.Key + "=" + c.Value)) : string.Empty;
                    WriteLog(db, "Database", "Migrate " + cube.Name + ": " + cells.Count + " cells kept, " + dropped + " dropped" + extract);
                }
                return db.ChangedResponse();
            }
        }

        public GenericSerializableHashtable<int, TypedPair<CubeSize, CubesLoadedPeriodsType>> DTB_CubesSizeAndPeriods(ClientRequest request)
        {
            lock (SyncRoot)
            {
                // By the cube's position in name order: its number of cells, and whether any is loaded.
                EngineDatabase db = Database(request);
                GenericSerializableHashtable<int, TypedPair<CubeSize, CubesLoadedPeriodsType>> sizes = new GenericSerializableHashtable<int, TypedPair<CubeSize, CubesLoadedPeriodsType>>();
                foreach (Cube cube in db.DD.Cubes.Values.OrderBy(c => c.Name))
                {
                    int cells = db.CellsOf(cube.Name).Count;
                    sizes.Add(sizes.Count, new TypedPair<CubeSize, CubesLoadedPeriodsType>(new CubeSize { CubeName = cube.Name, Cells = cells },
                        cells == 0 ? CubesLoadedPeriodsType.None : CubesLoadedPeriodsType.Loaded));
                }
                return sizes;
            }
        }

        public ServerResponse DTB_EntitiesClearAll(ClientRequest request, PageSize pageSize)
        {
            lock (SyncRoot)
            {
                // Without elements no cell or relation link has anything to stand on.
                EngineDatabase db = Database(request);
                foreach (List<Element> elements in db.Elements.Values)
                {
                    elements.Clear();
                }
                db.Cells.Clear();
                db.Relations.ForEach(r => r.Links.Clear());
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_EntitiesDefinitionSet(ClientRequest request, List<DB_Group> groupList, GenericSerializableHashtable<CoreEntity, DBActionEnum> entitiesChanged, int entitiesCutOff, bool entitiesBooster)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                foreach (KeyValuePair<CoreEntity, DBActionEnum> change in entitiesChanged)
                {
                    CoreEntity entity = change.Key;
                    if (change.Value == DBActionEnum.Delete)
                    {
                        db.DD.Entities.Remove(entity.Idx);
                        db.Elements.Remove(entity.Idx);
                        continue;
                    }
                    // An added entity keeps a free Idx it asks for, or gets the next one.
                    if (change.Value == DBActionEnum.Add && (entity.Idx <= 0 || db.DD.Entities.ContainsKey(entity.Idx)))
                    {
                        entity.Idx = db.DD.Entities.Count == 0 ? 1 : db.DD.Entities.Keys.Max() + 1;
                    }
                    db.DD.Entities[entity.Idx] = new Entity { Idx = entity.Idx, Name = entity.Name, Caching = entity.Caching, MaxItemNr = entity.MaxItemNr };
                }
                if (groupList != null)
                {
                    db.DD.Groups = groupList;
                }
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_EntityElementsSet(ClientRequest request, int entityIdx, List<TypedPair<Element, DBActionEnum>> elementsChanges)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<Element> elements = db.ElementsOf(entityIdx);
                foreach (TypedPair<Element, DBActionEnum> change in elementsChanges)
                {
                    Element element = change.First;
                    elements.RemoveAll(e => e.Idx == element.Idx && change.Second != DBActionEnum.Add);
                    if (change.Second == DBActionEnum.Delete)
                    {
                        continue;
                    }
                    // An added element keeps a free Idx it asks for, or gets the next one.
                    if (change.Second == DBActionEnum.Add && (element.Idx <= 0 || elements.Any(e => e.Idx == element.Idx)))
                    {
                        element.Idx = elements.Count == 0 ? 1 : elements.Max(e => e.Idx) + 1;
                    }
                    elements.Add(new Element { Idx = element.Idx, Code = element.Code, Description = element.Description });
                }
                elements.Sort((a, b) => a.Idx.CompareTo(b.Idx));
                return db.ChangedResponse();
            }
        }

        public ServerResponse DTB_EntityRowsFormatDelete(ClientRequest request, int entityIdx, string styleName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Store<Dictionary<string, GenericSerializableHashtable<int, RowFormat>>>("row formats").Remove(entityIdx + "|" + styleName);
                Dictionary<int, string> defaults = db.Store<Dictionary<int, string>>("row format defaults");
                string style;
                if (defaults.TryGetValue(entityIdx, out style) && style == styleName)
                {
                    defaults.Remove(entityIdx);
                }
                return new ServerResponse();
            }
        }

        public GenericSerializableHashtable<int, RowFormat> DTB_EntityRowsFormatLoad(ClientRequest request, int entityIdx, string styleName)
        {
            lock (SyncRoot)
            {
                // No style name asks for the entity's default style.
                EngineDatabase db = Database(request);
                if (string.IsNullOrEmpty(styleName))
                {
                    db.Store<Dictionary<int, string>>("row format defaults").TryGetValue(entityIdx, out styleName);
                }
                GenericSerializableHashtable<int, RowFormat> formats;
                db.Store<Dictionary<string, GenericSerializableHashtable<int, RowFormat>>>("row formats").TryGetValue(entityIdx + "|" + styleName, out formats);
                return formats == null ? new GenericSerializableHashtable<int, RowFormat>() : Cloner.Clone(formats);
            }
        }

        public ServerResponse DTB_EntityRowsFormatSave(ClientRequest request, int entityIdx, string styleName, GenericSerializableHashtable<int, RowFormat> rowsFormat, bool isDefault)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Store<Dictionary<string, GenericSerializableHashtable<int, RowFormat>>>("row formats")[entityIdx + "|" + styleName] = Cloner.Clone(rowsFormat);
                if (isDefault)
                {
                    db.Store<Dictionary<int, string>>("row format defaults")[entityIdx] = styleName;
                }
                return new ServerResponse();
            }
        }

        public ServerResponse DTB_ExpressionSave(ClientRequest request, CoreLayout coreLayout, Guid blockID)
        {
            lock (SyncRoot)
            {
                // An expression may only name cubes that exist.
                EngineDatabase db = Database(request);
                coreLayout.Blocks.ForEach(b => KnownCube(db, b.CubeName));
                return new ServerResponse();
            }
        }

        public string DTB_LoadDatabaseFederator(ClientRequest request)
        {
            lock (SyncRoot)
            {
                object federator;
                Database(request).Stores.TryGetValue("federator", out federator);
                return federator as string;
            }
        }

        public GenericSerializableHashtable<string, string> DTB_Log(ClientRequest request, bool onlyFederator)
        {
            lock (SyncRoot)
            {
                GenericSerializableHashtable<string, string> logs = Database(request).Store<GenericSerializableHashtable<string, string>>("log").Clone();
                if (onlyFederator)
                {
                    logs.Keys.Where(k => k != "Federator").ToList().ForEach(k => logs.Remove(k));
                }
                return logs;
            }
        }

        public List<TypedPair<string, bool>> DTB_LogModeGet(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Store<List<TypedPair<string, bool>>>("log modes"));
            }
        }

        public bool DTB_LogModeSet(ClientRequest request, List<TypedPair<string, bool>> logs)
        {
            lock (SyncRoot)
            {
                // Each log named keeps its new mode; the others stay as they were.
                List<TypedPair<string, bool>> modes = Store<List<TypedPair<string, bool>>>("log modes");
                foreach (TypedPair<string, bool> log in logs)
                {
                    modes.RemoveAll(m => m.First == log.First);
                    modes.Add(new TypedPair<string, bool>(log.First, log.Second));
                }
                return true;
            }
        }

        public ServerResponse DTB_MaxItemNrMaximize(ClientRequest request, float multiplier)
        {
            lock (SyncRoot)
            {
                // Each entity's maximum grows to its maximum (or its number of elements, if more)
                // times the multiplier; it never shrinks.
                EngineDatabase db = Database(request);
                foreach (Entity entity in db.DD.Entities.Values)
                {
                    int wanted = (int)Math.Ceiling(Math.Max(entity.MaxItemNr, db.ElementsOf(entity.Idx).Count) * multiplier);
                    entity.MaxItemNr = Math.Max(entity.MaxItemNr, wanted);
                }
                return db.ChangedResponse();
            }
        }

        public bool DTB_NormalizeExec(ClientRequest request, List<NormalizationPath> normalizationPaths)
        {
            lock (SyncRoot)
            {
                // Each path divides the cube's cells by their total along the entity, so they add
                // up to 1 there. No paths given runs the saved ones; a path on an unknown cube, or
                // on an entity the cube has not, is skipped and answers false.
                EngineDatabase db = Database(request);
                bool done = true;
                foreach (NormalizationPath path in normalizationPaths ?? db.Store<List<NormalizationPath>>("normalization paths"))
                {
                    Cube cube = db.FindCube(path.CubeName);
                    int position = cube == null ? -1 : cube.EntityIdxs.IndexOf(path.EntityIdx);
                    if (position < 0)
                    {
                        done = false;
                        continue;
                    }
                    Dictionary<string, double> cells = db.CellsOf(cube.Name);
                    foreach (IGrouping<string, KeyValuePair<string, double>> line in cells.ToList().GroupBy(c => EngineDatabase.CellKey(EngineDatabase.Coordinates(c.Key).Where((x, i) => i != position))))
                    {
                        double total = line.Sum(c => c.Value);
                        foreach (KeyValuePair<string, double> cell in line.Where(c => total != 0))
                        {
                            cells[cell.Key] = cell.Value / total;
                        }
                    }
                    WriteLog(db, "Database", request.TaskDescription + " " + cube.Name + " along entity " + path.EntityIdx);
                }
                return done;
            }
        }

        public List<NormalizationPath> DTB_NormalizeLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<List<NormalizationPath>>("normalization paths"));
            }
        }

        public bool DTB_NormalizeSave(ClientRequest request, List<NormalizationPath> normalizationPaths)
        {
            lock (SyncRoot)
            {
                Database(request).Stores["normalization paths"] = Cloner.Clone(normalizationPaths ?? new List<NormalizationPath>());
                return true;
            }
        }

        public DB_Name DTB_OpenByName(ClientRequest request)
        {
            lock (SyncRoot)
            {
                // The dictionary travels only when the client's cached version differs.
                EngineDatabase db = Database(request);
                DB_Name response = new DB_Name { DbSecuritySettings = db.Store<DbSecuritySettings>("security") };
                if (request.CacheVersion != db.DD.CacheVersion)
                {
                    response.DD = Cloner.Clone(db.DD);
                }
                return response;
            }
        }

        public ServerResponse DTB_RelationDefine(ClientRequest request, int lessEntityIdx, List<int> moreEntitiesIdx)
        {
            lock (SyncRoot)
            {
                // The less entity's relations become those to the entities given; a relation kept
                // keeps its links.
                EngineDatabase db = Database(request);
                KnownEntity(db, lessEntityIdx);
                moreEntitiesIdx.ForEach(e => KnownEntity(db, e));
                db.Relations.RemoveAll(r => r.LessEntityIdx == lessEntityIdx && !moreEntitiesIdx.Contains(r.MoreEntityIdx));
                foreach (int more in moreEntitiesIdx.Distinct().Where(m => FindRelation(db, lessEntityIdx, m) == null))
                {
                    db.Relations.Add(new EngineRelation { LessEntityIdx = lessEntityIdx, MoreEntityIdx = more });
                }
                return db.ChangedResponse();
            }
        }

        public GenericSerializableHashtable<Element, Element> DTB_RelationElementsGetAll(ClientRequest request, int lessEntityIdx, int moreEntityIdx, int row, int rowsNeeded, bool residualOnly)
        {
            lock (SyncRoot)
            {
                // Each less element with the more element it points to (null when none), paged;
                // residualOnly keeps the elements that point to none.
                EngineDatabase db = Database(request);
                GenericSerializableHashtable<Element, Element> pairs = new GenericSerializableHashtable<Element, Element>();
                EngineRelation relation = FindRelation(db, lessEntityIdx, moreEntityIdx);
                if (relation == null)
                {
                    return pairs;
                }
                IEnumerable<Element> less = db.ElementsOf(lessEntityIdx).Where(e => !residualOnly || !relation.Links.ContainsKey(e.Idx)).Skip(row);
                foreach (Element element in rowsNeeded > 0 ? less.Take(rowsNeeded) : less)
                {
                    int more;
                    relation.Links.TryGetValue(element.Idx, out more);
                    pairs.Add(element, db.ElementsOf(moreEntityIdx).FirstOrDefault(e => e.Idx == more));
                }
                return Cloner.Clone(pairs);
            }
        }

        public int[] DTB_RelationElementsGetIdx(ClientRequest request, int lessEntityIdx, int moreEntityIdx)
        {
            lock (SyncRoot)
            {
                // Indexed by less element Idx: the more element Idx it points to, 0 for none.
                EngineDatabase db = Database(request);
                EngineRelation relation = FindRelation(db, lessEntityIdx, moreEntityIdx);
                List<Element> less = db.ElementsOf(lessEntityIdx);
                int[] idxs = new int[relation == null || less.Count == 0 ? 0 : less.Max(e => e.Idx) + 1];
                foreach (Element element in relation == null ? new List<Element>() : less)
                {
                    relation.Links.TryGetValue(element.Idx, out idxs[element.Idx]);
                }
                return idxs;
            }
        }

        public bool DTB_RelationElementsSetIdx(ClientRequest request, int lessEntityIdx, int moreEntityIdx, GenericSerializableHashtable<int, int> relatedElements)
        {
            lock (SyncRoot)
            {
                // A more element Idx of 0 or less removes the link.
                EngineDatabase db = Database(request);
                EngineRelation relation = FindRelation(db, lessEntityIdx, moreEntityIdx);
                if (relation == null)
                {
                    return false;
                }
                foreach (KeyValuePair<int, int> link in relatedElements)
                {
                    relation.Links.Remove(link.Key);
                    if (link.Value > 0)
                    {
                        relation.Links.Add(link.Key, link.Value);
                    }
                }
                db.Changed();
                return true;
            }
        }

        public List<TypedPair<int, int>> DTB_RelationsBottomUpScan(ClientRequest request)
        {
            lock (SyncRoot)
            {
                // Pairs (less, more), the lowest less entities first.
                EngineDatabase db = Database(request);
                return db.Relations.OrderBy(r => Level(db, r.LessEntityIdx, 0)).ThenBy(r => r.LessEntityIdx).ThenBy(r => r.MoreEntityIdx)
                    .Select(r => new TypedPair<int, int>(r.LessEntityIdx, r.MoreEntityIdx)).ToList();
            }
        }

        public List<TypedPair<int, int>> DTB_RelationsTopDownScan(ClientRequest request)
        {
            List<TypedPair<int, int>> pairs = DTB_RelationsBottomUpScan(request);
            pairs.Reverse();
            return pairs;
        }

        public ServerResponse DTB_Replicate(ClientRequest request, int entityIdx)
        {
            lock (SyncRoot)
            {
                // A new entity with the next Idx and a copy of the entity's elements.
                EngineDatabase db = Database(request);
                Entity replica = Cloner.Clone(KnownEntity(db, entityIdx));
                replica.Idx = db.DD.Entities.Keys.Max() + 1;
                replica.Name += " replica";
                db.DD.Entities.Add(replica.Idx, replica);
                db.ElementsOf(replica.Idx).AddRange(Cloner.Clone(db.ElementsOf(entityIdx)));
                return db.ChangedResponse();
            }
        }

        public RulesXmlList DTB_RulesLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                object rules;
                Database(request).Stores.TryGetValue("rules", out rules);
                return rules == null ? new RulesXmlList() : Cloner.Clone((RulesXmlList)rules);
            }
        }

        public ServerResponse DTB_RulesSave(ClientRequest request, RulesXmlList rulesList)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Stores["rules"] = Cloner.Clone(rulesList ?? new RulesXmlList());
                return db.ChangedResponse();
            }
        }

        public void DTB_SaveDatabaseFederator(ClientRequest request, string federator)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Stores["federator"] = federator;
                WriteLog(db, "Federator", request.Username + " saved the federator");
            }
        }

        public List<Sparsity> DTB_SparsityLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<List<Sparsity>>("sparsities"));
            }
        }

        public void DTB_SparsitySave(ClientRequest request, List<SparsityOperation> operations)
        {
            lock (SyncRoot)
            {
                // Each operation replaces (or with Delete removes) the sparsity of that name.
                List<Sparsity> sparsities = Database(request).Store<List<Sparsity>>("sparsities");
                foreach (SparsityOperation operation in operations)
                {
                    sparsities.RemoveAll(s => s.Name == operation.Sparsity.Name);
                    if (operation.Action != DBActionEnum.Delete)
                    {
                        sparsities.Add(Cloner.Clone(operation.Sparsity));
                    }
                }
            }
        }

        public DBManager_TimeProperties DTB_TimeGet(ClientRequest request)
        {
            lock (SyncRoot)
            {
                object timeRange;
                Database(request).Stores.TryGetValue("time range", out timeRange);
                return timeRange == null ? null : Cloner.Clone((DBManager_TimeProperties)timeRange);
            }
        }

        public ServerResponse DTB_TimeSet(ClientRequest request, DBManager_TimeProperties timeRange, bool replace)
        {
            lock (SyncRoot)
            {
                // Replace stores the range given; merge widens the stored range to cover it too.
                EngineDatabase db = Database(request);
                object stored;
                DBManager_TimeProperties merged = Cloner.Clone(timeRange);
                if (!replace && db.Stores.TryGetValue("time range", out stored))
                {
                    merged.FirstYear = Math.Min(merged.FirstYear, ((DBManager_TimeProperties)stored).FirstYear);
                    merged.LastYear = Math.Max(merged.LastYear, ((DBManager_TimeProperties)stored).LastYear);
                }
                db.Stores["time range"] = merged;
                return db.ChangedResponse();
            }
        }

        public bool DTB_Unload(ClientRequest request, bool currentDbOnly)
        {
            lock (SyncRoot)
            {
                // Unloading drops databases from memory: nothing is kept on disk, so a later
                // request finds the database empty. Answers whether anything was unloaded.
                List<string> names = (currentDbOnly ? new List<string> { request.DbName } : DatabaseNames).Where(DatabaseExists).ToList();
                names.ForEach(RemoveDatabase);
                return names.Count > 0;
            }
        }

        public ActionResponse FLW_RelationsBottomUpAdjust(ClientRequest request, bool implicitRelsRequired, string procedureName, string userName, int entityIdx)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, userName);
                return AdjustRelations(request, "RelationsBottomUpAdjust", implicitRelsRequired, entityIdx, true);
            }
        }

        public ActionResponse FLW_RelationsTopDownAdjust(ClientRequest request, bool implicitRelsRequired, string procedureName, string userName, int entityIdx)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, userName);
                return AdjustRelations(request, "RelationsTopDownAdjust", implicitRelsRequired, entityIdx, false);
            }
        }

        public ActionResponse FLW_VariationsReset(ClientRequest request, string cubeName, VarianceModeEnum variance)
        {
            lock (SyncRoot)
            {
                // Commit takes the cells as the new copy the variances compare with; Rollback puts
                // the copy back into the cells.
                RegisterTask(request, null, null);
                EngineDatabase db = Database(request);
                Dictionary<string, Dictionary<string, double>> variances = Variances(db);
                Dictionary<string, double> copy;
                if (!variances.TryGetValue(cubeName ?? string.Empty, out copy))
                {
                    return new ActionResponse { Message = "VariationsReset on " + db.Name + ": cube " + cubeName + " has no variances" };
                }
                if (variance == VarianceModeEnum.Commit)
                {
                    variances[cubeName] = copy = new Dictionary<string, double>(db.CellsOf(cubeName));
                }
                else if (variance == VarianceModeEnum.Rollback)
                {
                    db.Cells[cubeName] = new Dictionary<string, double>(copy);
                }
                WriteLog(db, "Database", "VariationsReset " + variance + " on " + cubeName);
                return new ActionResponse { Message = "VariationsReset " + variance + " on " + db.Name + "." + cubeName + ": " + copy.Count + " cells" };
            }
        }

        public List<string> NET_DbRestoreGetList(ClientRequest request, object arg2/*only null passed; type unknown*/)
        {
            lock (SyncRoot)
            {
                // The databases that have a backup (the engine-wide store "backups", by folder and database name).
                return Store<Dictionary<string, EngineDatabase>>("backups").Keys.OrderBy(n => n).ToList();
            }
        }

        public Element NET_ElementByIdx(ClientRequest request, int entityIdx, int elementIdx)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).ElementsOf(entityIdx).FirstOrDefault(e => e.Idx == elementIdx));
            }
        }

        public ElementListServerResponse NET_EntityElements(ClientRequestWithFilters request, int entityIdx, int startIndex, int rowsNeeded, SearchOption searchOption, string searchPattern, bool isRegex, bool returnInactiveElements)
        {
            lock (SyncRoot)
            {
                // The filters keep the entity's selected elements.
                IEnumerable<Element> elements = SelectedElements(Database(request), entityIdx, request.ClientFilters);
                if (!string.IsNullOrEmpty(searchPattern))
                {
                    elements = elements.Where(e => Matches(e.Code, searchOption, searchPattern, isRegex) || Matches(e.Description, searchOption, searchPattern, isRegex));
                }
                // RowsNeeded 0 asks for every row from StartIndex on.
                elements = elements.Skip(startIndex);
                if (rowsNeeded > 0)
                {
                    elements = elements.Take(rowsNeeded);
                }
                return new ElementListServerResponse { Elements = Cloner.Clone(elements.ToList()), ArrayPosition = startIndex };
            }
        }
    }

}
