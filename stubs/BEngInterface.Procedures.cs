// Engine stand-in, Procedures family: the in-memory engine answering src/'s procedures calls.
// Procedures, messages, checkpoints, tasks, FastTrack, Beam and Nexel configurations live in its
// stores; the steps (FLW_*) apply their plain effect on the model, and their text files go to a
// real folder per database under the temp folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using BoardUtilities;
using Procedures;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public bool BEAM_ClusteringRemove(ClientRequest request, string name)
        {
            return BeamRemove<BeamClusteringModel>(request, "beamClusterings", name);
        }

        public void BEAM_ClusteringRename(ClientRequest request, string oldName, string newName)
        {
            BeamRename<BeamClusteringModel>(request, "beamClusterings", oldName, newName, (m, n) => m.Name = n);
        }

        public void BEAM_ClusteringSave(ClientRequest request, BeamClusteringModel beamClustering, string clusteringName)
        {
            BeamSave(request, "beamClusterings", beamClustering, clusteringName, (m, n) => m.Name = n);
        }

        public List<BeamClusteringModel> BEAM_ClusteringsLoad(ClientRequest request)
        {
            return BeamLoad<BeamClusteringModel>(request, "beamClusterings");
        }

        public string BEAM_ClusteringsLoadResults(ClientRequest request, string name)
        {
            return BeamResults(request.DbName, "beamClusterings", name);
        }

        public bool BEAM_PredictiveScenarioRemove(ClientRequest request, string name)
        {
            return BeamRemove<BeamScenarioModel>(request, "beamScenarios", name);
        }

        public void BEAM_PredictiveScenarioRename(ClientRequest request, string oldName, string newName)
        {
            BeamRename<BeamScenarioModel>(request, "beamScenarios", oldName, newName, (m, n) => m.Name = n);
        }

        public void BEAM_PredictiveScenarioSave(ClientRequest request, BeamScenarioModel beamScenario, string scenarioName)
        {
            BeamSave(request, "beamScenarios", beamScenario, scenarioName, (m, n) => m.Name = n);
        }

        public List<BeamScenarioModel> BEAM_PredictiveScenariosLoad(ClientRequest request)
        {
            return BeamLoad<BeamScenarioModel>(request, "beamScenarios");
        }

        public string BEAM_PredictiveScenariosLoadResults(ClientRequest request, string name)
        {
            return BeamResults(request.DbName, "beamScenarios", name);
        }

        /// <summary>
        /// Finds the text in the names the last crawler scan indexed, in the request's database
        /// (every database when the request names none).
        /// </summary>
        public Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> CRW_Find(ClientRequest request, string text)
        {
            lock (SyncRoot)
            {
                return Store<Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>>>("crawler")
                    .Select(p => new { p.Key, Found = p.Value.Where(r => (string.IsNullOrEmpty(request.DbName) || r.Second.DbName == request.DbName)
                        && r.Second.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).ToList() })
                    .Where(p => p.Found.Count > 0)
                    .ToDictionary(p => p.Key, p => p.Found);
            }
        }

        public List<string> CRW_GetDbList(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return DatabaseNames.Where(n => n.Length > 0).ToList();
            }
        }

        /// <summary>
        /// Aligns the cube to its entities: drops the cells of elements that no longer exist.
        /// </summary>
        public ActionResponse FLW_AlignCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, short version, RamBoosterLevel ramBoosterLevel, bool useFilters)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                Cube cube = db.FindCube(cubeName);
                int dropped = cube == null ? 0 : AlignCells(db, cube);
                return Step(clientRequestWithFilters, procedureDescription, userName, "Align cube " + cubeName + " of " + db.Name + ": " + dropped + " cell(s) dropped");
            }
        }

        /// <summary>
        /// One line per cell of every cube: the cube's name, the element codes, the value.
        /// </summary>
        public ActionResponse FLW_AllCubesExtract(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string outputFileName, bool floatingPoint, bool allVersions)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                List<string> lines = db.DD.Cubes.Values
                    .SelectMany(c => CubeLines(db, c, clientRequestWithFilters.ClientFilters, ",", floatingPoint).Select(l => c.Name + "," + l)).ToList();
                string path = WriteLines(db, outputFileName, "AllCubes.txt", lines);
                return Step(clientRequestWithFilters, procedureDescription, userName, "Extract all cubes of " + db.Name + ": " + lines.Count + " line(s) into " + path);
            }
        }

        /// <summary>
        /// Reads back the lines of FLW_AllCubesExtract into the cubes they name.
        /// </summary>
        public ActionResponse FLW_AllCubesReload(ClientRequest request, string procedureDescription, string userName, string outputFileName, bool clearBeforeLoad, bool deleteASCIIFiles)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                string path = BatchFile(db, string.IsNullOrEmpty(outputFileName) ? "AllCubes.txt" : outputFileName);
                int written = 0;
                int rejected = 0;
                foreach (IGrouping<string, string[]> rows in ReadRows(path, ',', false).GroupBy(r => r[0]))
                {
                    Cube cube = db.FindCube(rows.Key);
                    if (cube == null)
                    {
                        rejected += rows.Count();
                        continue;
                    }
                    if (clearBeforeLoad)
                    {
                        db.Cells.Remove(cube.Name);
                    }
                    int cubeRejected;
                    written += LoadRows(db, cube, cube.EntityIdxs, rows.Select(r => r.Skip(1).ToArray()), false, null, false, out cubeRejected);
                    rejected += cubeRejected;
                }
                DeleteIf(deleteASCIIFiles, path);
                return Step(request, procedureDescription, userName,
                    "Reload all cubes of " + db.Name + " from " + path + ": " + written + " line(s) read, " + rejected + " rejected");
            }
        }

        /// <summary>
        /// One line per element of every entity: the entity's name, then its tree line.
        /// </summary>
        public ActionResponse FLW_AllTreesExtract(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string outputFileName, bool allVersions)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                List<string> lines = db.DD.Entities.Values
                    .SelectMany(e => TreeLines(db, e.Idx, clientRequestWithFilters.ClientFilters, ",").Select(l => e.Name + "," + l)).ToList();
                string path = WriteLines(db, outputFileName, "AllTrees.txt", lines);
                return Step(clientRequestWithFilters, procedureDescription, userName, "Extract all trees of " + db.Name + ": " + lines.Count + " line(s) into " + path);
            }
        }

        /// <summary>
        /// Reads back the lines of FLW_AllTreesExtract: the codes missing from each entity of a tree
        /// are added and each element is linked to the parent its line names.
        /// </summary>
        public ActionResponse FLW_AllTreesReload(ClientRequest request, string procedureDescription, string userName, string outputFileName, bool clearBeforeLoad, bool deleteASCIIFiles)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                string path = BatchFile(db, string.IsNullOrEmpty(outputFileName) ? "AllTrees.txt" : outputFileName);
                List<string[]> rows = ReadRows(path, ',', false);
                List<Entity> entities = rows.Select(r => db.DD.Entities.Values.FirstOrDefault(e => string.Equals(e.Name, r[0], StringComparison.OrdinalIgnoreCase))).ToList();
                if (clearBeforeLoad)
                {
                    entities.Where(e => e != null).Distinct().ToList().ForEach(e => ClearEntity(db, e.Idx));
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    if (entities[i] == null || rows[i].Length < 2)
                    {
                        continue;
                    }
                    List<EngineRelation> chain = Chain(db, entities[i].Idx);
                    Element element = ElementCoded(db, entities[i].Idx, rows[i][1]);
                    for (int level = 0; level < chain.Count && level + 2 < rows[i].Length && rows[i][level + 2].Length > 0; level++)
                    {
                        Element parent = ElementCoded(db, chain[level].MoreEntityIdx, rows[i][level + 2]);
                        chain[level].Links[element.Idx] = parent.Idx;
                        element = parent;
                    }
                }
                db.Changed();
                DeleteIf(deleteASCIIFiles, path);
                return Step(request, procedureDescription, userName,
                    "Reload all trees of " + db.Name + " from " + path + ": " + entities.Count(e => e != null) + " line(s) read, " + entities.Count(e => e == null) + " rejected");
            }
        }

        public ActionResponse FLW_BeamClusteringRun(ClientRequestWithFilters request, bool useBeamFilters, BeamClusteringModel beamClustering, string procedureName, string userName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                string results = null;
                if (beamClustering != null && db.FindCube(beamClustering.CubeName) != null)
                {
                    // Elements ranked by their value, highest first, fall into Clusters groups of equal size.
                    List<LayoutRow> rows = BeamRows(db, beamClustering.CubeName, beamClustering.EntityIdx, useBeamFilters ? request.ClientFilters : null)
                        .OrderByDescending(r => r.Values[0]).ToList();
                    int clusters = Math.Max(1, beamClustering.Clusters);
                    results = string.Join("\n", rows.Select((r, rank) => r.Element.Code + "\t" + (rank * clusters / rows.Count + 1)));
                    db.Store<Dictionary<string, string>>("beamClusteringsResults")[beamClustering.Name ?? string.Empty] = results;
                }
                return Step(request, procedureName, userName, BeamMessage("clustering", beamClustering == null ? null : beamClustering.Name, db, results));
            }
        }

        public ActionResponse FLW_BeamClusteringRunByClusteringName(ClientRequestWithFilters request, bool useBeamFilters, string beamClusteringName, string procedureName, string userName)
        {
            lock (SyncRoot)
            {
                BeamClusteringModel clustering;
                Database(request).Store<Dictionary<string, BeamClusteringModel>>("beamClusterings").TryGetValue(beamClusteringName, out clustering);
                return FLW_BeamClusteringRun(request, useBeamFilters, clustering ?? new BeamClusteringModel { Name = beamClusteringName }, procedureName, userName);
            }
        }

        public ActionResponse FLW_BeamPredictiveRun(ClientRequestWithFilters request, bool useBeamFilters, BeamScenarioModel scenario, bool isForcastOnly, string procedureName, string userName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                string results = null;
                if (scenario != null && db.FindCube(scenario.CubeName) != null)
                {
                    // The actual value of each element, then the forecast: their mean.
                    List<LayoutRow> rows = BeamRows(db, scenario.CubeName, scenario.EntityIdx, useBeamFilters ? request.ClientFilters : null);
                    List<string> lines = isForcastOnly ? new List<string>() : rows.Select(r => r.Element.Code + "\t" + Number(r.Values[0], true)).ToList();
                    lines.Add("Forecast\t" + Number(rows.Count == 0 ? 0 : rows.Average(r => r.Values[0]), true));
                    results = string.Join("\n", lines);
                    db.Store<Dictionary<string, string>>("beamScenariosResults")[scenario.Name ?? string.Empty] = results;
                }
                return Step(request, procedureName, userName, BeamMessage("predictive scenario", scenario == null ? null : scenario.Name, db, results));
            }
        }

        public ActionResponse FLW_BeamPredictiveRunByScenarioName(ClientRequestWithFilters request, bool useBeamFilters, string beamScenarioName, bool isForcastOnly, string procedureName, string userName)
        {
            lock (SyncRoot)
            {
                BeamScenarioModel scenario;
                Database(request).Store<Dictionary<string, BeamScenarioModel>>("beamScenarios").TryGetValue(beamScenarioName, out scenario);
                return FLW_BeamPredictiveRun(request, useBeamFilters, scenario ?? new BeamScenarioModel { Name = beamScenarioName }, isForcastOnly, procedureName, userName);
            }
        }

        public ActionResponse FLW_ClearCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, bool useFilters)
        {
            return FLW_ClearCubes(clientRequestWithFilters, procedureDescription, userName, new List<string> { cubeName }, useFilters);
        }

        /// <summary>
        /// Clears the cells of the cubes: all of them, or those the request's filters keep.
        /// </summary>
        public ActionResponse FLW_ClearCubes(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, List<string> cubes, bool useFilters)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                int cleared = 0;
                foreach (Cube cube in (cubes ?? new List<string>()).Select(db.FindCube).Where(c => c != null))
                {
                    foreach (string key in CellsIn(db, cube, useFilters ? clientRequestWithFilters.ClientFilters : null))
                    {
                        db.CellsOf(cube.Name).Remove(key);
                        cleared++;
                    }
                }
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "Clear cube(s) " + string.Join(", ", cubes ?? new List<string>()) + " of " + db.Name + (useFilters ? " (filtered)" : string.Empty) + ": " + cleared + " cell(s) cleared");
            }
        }

        public ActionResponse FLW_ClearEntity(ClientRequest request, string procedureDescription, string userName, int entityIdx)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                int cleared = ClearEntity(db, entityIdx);
                db.Changed();
                return Step(request, procedureDescription, userName, "Clear entity " + EntityName(db, entityIdx) + " of " + db.Name + ": " + cleared + " element(s) cleared");
            }
        }

        /// <summary>
        /// Uploads a copy of the database to the cluster's master, kept in the "clusterMaster" store.
        /// </summary>
        public ActionResponse FLW_ClusterSlaveUploadToMaster(ClientRequest request, string procedureName, string serverSideProcedureUserName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Store<Dictionary<string, EngineDatabase>>("clusterMaster")[db.Name] = Cloner.Clone(db);
                return Step(request, procedureName, serverSideProcedureUserName, "Cluster upload of " + db.Name + " to the master: " + db.DD.Cubes.Count + " cube(s)");
            }
        }

        /// <summary>
        /// Indexes the names of the entities, cubes and procedures of the request's database (of
        /// every database when the request names none) for CRW_Find.
        /// </summary>
        public void FLW_CrawlerScan(ClientRequest request, string procedureName, string userName, object arg4/*only null passed; type unknown*/, bool waitForJoin)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, userName);
                Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> index = Store<Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>>>("crawler");
                foreach (string dbName in string.IsNullOrEmpty(request.DbName) ? CRW_GetDbList(request) : new List<string> { request.DbName })
                {
                    EngineDatabase db = Database(dbName);
                    CrawlerIndex(index, CrawlerSourceEnum.Entity, db, db.DD.Entities.Values.Select(e => e.Name));
                    CrawlerIndex(index, CrawlerSourceEnum.Cube, db, db.DD.Cubes.Values.Select(c => c.Name));
                    CrawlerIndex(index, CrawlerSourceEnum.Procedure, db, db.Store<Dictionary<string, string>>("procedures").Keys);
                }
            }
        }

        /// <summary>
        /// Counts the cubes and cells; optimizing drops the cells holding zero.
        /// </summary>
        public DbVerifyActionResponse FLW_DTBVerify(ClientRequest request, string procedureDescription, string userName, bool optimize)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                int cells = db.DD.Cubes.Values.Sum(c => db.CellsOf(c.Name).Count);
                int dropped = 0;
                foreach (Dictionary<string, double> cubeCells in db.DD.Cubes.Values.Where(c => optimize).Select(c => db.CellsOf(c.Name)))
                {
                    foreach (string key in cubeCells.Where(c => c.Value == 0).Select(c => c.Key).ToList())
                    {
                        cubeCells.Remove(key);
                        dropped++;
                    }
                }
                string message = "DB Verify of " + db.Name + ": " + db.DD.Cubes.Count + " cube(s), " + cells + " cell(s)" + (optimize ? ", " + dropped + " empty cell(s) dropped" : string.Empty);
                return (DbVerifyActionResponse)Step(request, procedureDescription, userName, message, new DbVerifyActionResponse());
            }
        }

        public ActionResponse FLW_DataFlow(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, CoreLayout coreLayout, bool loopOverAllMembers, bool tryForceHBMPMode, bool backCompatible)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                int written = Flow(db, coreLayout, clientRequestWithFilters.ClientFilters);
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "DataFlow into " + coreLayout.Blocks.Last().CubeName + " of " + db.Name + ": " + written + " cell(s) written");
            }
        }

        /// <summary>
        /// A new database named dataMartName: a copy of the structure and cells of the request's
        /// database, the entity cut to the elements its filters keep.
        /// </summary>
        public ActionResponse FLW_DataMartCreate(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string dataMartName, int entityIdx, List<string> users, string dataMartPath, short yearFrom, short yearTo, bool replaceDB, bool useDataMartFolders)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                if (DatabaseExists(dataMartName) && !replaceDB)
                {
                    return Step(clientRequestWithFilters, procedureDescription, userName,
                        "Create DataMart " + dataMartName + " from " + db.Name + ": the database exists and is not replaced");
                }
                EngineDatabase mart = Cloner.Clone(db);
                mart.Name = dataMartName;
                mart.Stores.Clear();
                HashSet<int> kept = new HashSet<int>(SelectedElements(db, entityIdx, clientRequestWithFilters.ClientFilters).Select(e => e.Idx));
                mart.ElementsOf(entityIdx).RemoveAll(e => !kept.Contains(e.Idx));
                foreach (Cube cube in mart.DD.Cubes.Values.Where(c => c.EntityIdxs.Contains(entityIdx)))
                {
                    int position = cube.EntityIdxs.IndexOf(entityIdx);
                    Dictionary<string, double> cells = mart.CellsOf(cube.Name);
                    cells.Keys.Where(k => !kept.Contains(EngineDatabase.Coordinates(k)[position])).ToList().ForEach(k => cells.Remove(k));
                }
                mart.Changed();
                RemoveDatabase(dataMartName);
                m_Databases.Add(mart.Name, mart);
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "Create DataMart " + dataMartName + " from " + db.Name + ": " + kept.Count + " element(s) of " + EntityName(db, entityIdx) + ", " + mart.DD.Cubes.Count + " cube(s)");
            }
        }

        /// <summary>
        /// Reads a file through the database's text protocol into the protocol's cube (the lines
        /// the request's filters keep, with useFilters).
        /// </summary>
        public ActionResponse FLW_DataRead(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, int protocolIdx, DataReadProtocolType protocolType, string fileName, bool onErrorStop, bool logFileDo, bool useFilters)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                Dictionary<int, DataReadProtocol> protocols;
                DataReadProtocol protocol = null;
                if (db.Store<Dictionary<string, Dictionary<int, DataReadProtocol>>>("protocols").TryGetValue(protocolType.ToString(), out protocols))
                {
                    protocols.TryGetValue(protocolIdx, out protocol);
                }
                // Only text protocols read files.
                AsciiDataReadProtocol ascii = protocolType == DataReadProtocolType.Ascii ? protocol as AsciiDataReadProtocol : null;
                Cube cube = ascii == null ? null : db.FindCube(ascii.CubeName);
                if (cube == null)
                {
                    return Step(clientRequestWithFilters, procedureDescription, userName,
                        "Data Reader " + protocolType + " protocol " + protocolIdx + " of " + db.Name + ": no text protocol on a cube, nothing read");
                }
                string path = BatchFile(db, string.IsNullOrEmpty(fileName) ? ascii.FilePath : fileName);
                int rejected;
                List<string[]> rows = ReadRows(path, ascii.Delimiter, ascii.HasHeader);
                int written = LoadRows(db, cube, ascii.EntityIdxs, rows, false, useFilters ? clientRequestWithFilters.ClientFilters : null, onErrorStop, out rejected);
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "Data Reader protocol " + protocolIdx + " of " + db.Name + " from " + path + " into " + cube.Name + ": " + written + " line(s) read, " + rejected + " rejected");
            }
        }

        /// <summary>
        /// Keeps a copy of the database under the folder name, in the "backups" store.
        /// </summary>
        public ActionResponse FLW_DbBackup(ClientRequest request, string procedureDescription, string userName, string folderName, short backupExpirationDays)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Store<Dictionary<string, EngineDatabase>>("backups")[Path.Combine(folderName ?? string.Empty, db.Name)] = Cloner.Clone(db);
                return Step(request, procedureDescription, userName, "Backup of " + db.Name + " into " + folderName);
            }
        }

        /// <summary>
        /// Takes or releases the database's exclusive lock; a lock held by another user is refused.
        /// </summary>
        public void FLW_DbExclusive(ClientRequest request, string procedureName, string userName, bool lockDb)
        {
            lock (SyncRoot)
            {
                List<string> holder = Database(request).Store<List<string>>("exclusive");
                if (lockDb && holder.Count > 0 && holder[0] != userName)
                {
                    throw new InvalidOperationException(request.DbName + " is locked exclusively by " + holder[0]);
                }
                holder.Remove(userName);
                if (lockDb)
                {
                    holder.Add(userName);
                }
                RegisterTask(request, procedureName, userName);
            }
        }

        /// <summary>
        /// Puts back the copy kept under the folder name; the restored database gets a new CacheVersion.
        /// </summary>
        public ActionResponse FLW_DbRestore(ClientRequest request, string procedureDescription, string userName, string folderName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                EngineDatabase backup;
                if (!Store<Dictionary<string, EngineDatabase>>("backups").TryGetValue(Path.Combine(folderName ?? string.Empty, db.Name), out backup))
                {
                    return Step(request, procedureDescription, userName, "Restore of " + db.Name + " from " + folderName + ": no backup there, nothing restored");
                }
                EngineDatabase restored = Cloner.Clone(backup);
                restored.Changed();
                m_Databases[db.Name] = restored;
                return Step(request, procedureDescription, userName, "Restore of " + db.Name + " from " + folderName);
            }
        }

        /// <summary>
        /// One line per cell the filters keep: the element codes, then the value.
        /// </summary>
        public ActionResponse FLW_ExtractCube(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string cubeName, int cubeVersion, string outputFileName, bool floatingPoint, bool tabDelimited, object arg9/*only null passed; type unknown*/)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                Cube cube = db.FindCube(cubeName);
                List<string> lines = cube == null ? new List<string>() : CubeLines(db, cube, clientRequestWithFilters.ClientFilters, tabDelimited ? "\t" : ",", floatingPoint);
                string path = WriteLines(db, outputFileName, cubeName + ".txt", lines);
                return Step(clientRequestWithFilters, procedureDescription, userName, "Extract cube " + cubeName + " of " + db.Name + ": " + lines.Count + " line(s) into " + path);
            }
        }

        /// <summary>
        /// One line per element the filters keep: its code, then its description.
        /// </summary>
        public ActionResponse FLW_ExtractEntity(ClientRequestWithFilters request, string procedureDescription, string userName, int entityIdx, string outputFileName, bool tabDelimited)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<string> lines = SelectedElements(db, entityIdx, request.ClientFilters).Select(e => e.Code + (tabDelimited ? "\t" : ",") + e.Description).ToList();
                string path = WriteLines(db, outputFileName, EntityName(db, entityIdx) + ".txt", lines);
                return Step(request, procedureDescription, userName,
                    "Extract entity " + EntityName(db, entityIdx) + " of " + db.Name + ": " + lines.Count + " line(s) into " + path);
            }
        }

        /// <summary>
        /// One line per element the filters keep: its code, then the code of its parent at each
        /// level of its tree.
        /// </summary>
        public ActionResponse FLW_ExtractTree(ClientRequestWithFilters request, string procedureDescription, string userName, int entityIdx, string outputFileName, bool tabDelimited)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<string> lines = TreeLines(db, entityIdx, request.ClientFilters, tabDelimited ? "\t" : ",");
                string path = WriteLines(db, outputFileName, EntityName(db, entityIdx) + ".tree.txt", lines);
                return Step(request, procedureDescription, userName, "Extract tree " + EntityName(db, entityIdx) + " of " + db.Name + ": " + lines.Count + " line(s) into " + path);
            }
        }

        /// <summary>
        /// Loads the file's rows into the configuration's cube, defining the entities, elements
        /// and cube they name when missing.
        /// </summary>
        public ActionResponse FLW_FastTrackEXEC(ClientRequest request, string procedureDescription, string userName, FastTrackConfiguration configuration, string fileName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<int> entityIdxs = configuration.EntityNames.Select(n => EntityNamed(db, n).Idx).ToList();
                Cube cube = DefineCube(db, configuration.CubeName, entityIdxs);
                string path = BatchFile(db, fileName);
                int rejected;
                int written = LoadRows(db, cube, entityIdxs, ReadRows(path, ',', false), true, null, false, out rejected);
                db.Changed();
                return Step(request, procedureDescription, userName,
                    "FastTrack of " + path + " into " + cube.Name + " of " + db.Name + ": " + written + " line(s) read, " + rejected + " rejected");
            }
        }

        /// <summary>
        /// Defines the cube named with the entities asked for, their members added as elements
        /// (no more than membersCutoff of each, when it is set); the MDX source is not read.
        /// </summary>
        public ActionResponse FLW_Federator(ClientRequest request, string procedureDescription, string userName, string connection, string cubeName, bool entitiesDefsMerge, bool entitiesMembersMerge, bool cubesDefsMerge, List<string> forcedBaseEntities, List<string> forcedMeasures, int membersCutoff, Dictionary<string, List<string>> includedEntities, bool isBW, bool useMembersCount, bool joinHierarchies, short codeDescWidth, short codeDescIncrement, bool rollUpHierarchies, bool checkHierarchiesConsistency, short membersToSample)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                List<int> entityIdxs = new List<int>();
                int members = 0;
                foreach (KeyValuePair<string, List<string>> included in includedEntities ?? new Dictionary<string, List<string>>())
                {
                    int entityIdx = EntityNamed(db, included.Key).Idx;
                    entityIdxs.Add(entityIdx);
                    foreach (string member in (included.Value ?? new List<string>()).Take(membersCutoff > 0 ? membersCutoff : int.MaxValue))
                    {
                        ElementCoded(db, entityIdx, member);
                        members++;
                    }
                }
                DefineCube(db, cubeName, entityIdxs);
                db.Changed();
                return Step(request, procedureDescription, userName,
                    "MDX federator of " + connection + " into " + cubeName + " of " + db.Name + ": " + entityIdxs.Count + " entities, " + members + " member(s)");
            }
        }

        /// <summary>
        /// The sum of the cube's cells the request's filters keep; null for an unknown cube.
        /// </summary>
        public object FLW_GetCubeValue(ClientRequestWithFilters request, string procedureName, string userName, string cubeName)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, userName);
                EngineDatabase db = Database(request);
                Cube cube = db.FindCube(cubeName);
                return cube == null ? (object)null : CellsIn(db, cube, request.ClientFilters).Sum(k => db.CellsOf(cube.Name)[k]);
            }
        }

        /// <summary>
        /// The entity and the more aggregate entities above it, up its tree.
        /// </summary>
        public List<int> FLW_GetEntitiesByTree(ClientRequest request, string procedureName, string userName, int eIdx)
        {
            lock (SyncRoot)
            {
                RegisterTask(request, procedureName, userName);
                return new[] { eIdx }.Concat(Chain(Database(request), eIdx).Select(r => r.MoreEntityIdx)).ToList();
            }
        }

        /// <summary>
        /// Writes back the stored configuration's layout (as a data flow), under its pages and
        /// selections or the request's.
        /// </summary>
        public ActionResponse FLW_NexelWriteBack(ClientRequestWithFilters clientRequestWithFilters, string procedureDescription, string userName, string configurationName, bool useConfigurationPages, bool useConfigurationSelections)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                NexelConfiguration configuration;
                int written = 0;
                if (db.Store<Dictionary<string, NexelConfiguration>>("nexel").TryGetValue(configurationName, out configuration))
                {
                    ClientFilters own = configuration.Filters ?? new ClientFilters();
                    ClientFilters requested = clientRequestWithFilters.ClientFilters ?? new ClientFilters();
                    ClientFilters filters = new ClientFilters(useConfigurationSelections ? own.Selections : requested.Selections, useConfigurationPages ? own.Pages : requested.Pages);
                    written = Flow(db, configuration.Layout, filters);
                }
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "Nexel WriteBack of " + configurationName + " on " + db.Name + ": " + written + " cell(s) written");
            }
        }

        /// <summary>
        /// Moves the cells of each cube holding the entity and a more aggregate entity of its
        /// relations to the aggregate element each element now belongs to.
        /// </summary>
        public ActionResponse FLW_Normalize(ClientRequest request, string procedureDescription, string userName, int entityIdx)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                int moved = 0;
                foreach (EngineRelation relation in db.Relations.Where(r => r.LessEntityIdx == entityIdx))
                {
                    foreach (Cube cube in db.DD.Cubes.Values.Where(c => c.EntityIdxs.Contains(entityIdx) && c.EntityIdxs.Contains(relation.MoreEntityIdx)))
                    {
                        int less = cube.EntityIdxs.IndexOf(entityIdx);
                        int more = cube.EntityIdxs.IndexOf(relation.MoreEntityIdx);
                        Dictionary<string, double> cells = db.CellsOf(cube.Name);
                        foreach (KeyValuePair<string, double> cell in cells.ToList())
                        {
                            int[] coordinates = EngineDatabase.Coordinates(cell.Key);
                            int parent;
                            if (relation.Links.TryGetValue(coordinates[less], out parent) && parent != coordinates[more])
                            {
                                coordinates[more] = parent;
                                string key = EngineDatabase.CellKey(coordinates);
                                cells.Remove(cell.Key);
                                cells[key] = (cells.ContainsKey(key) ? cells[key] : 0) + cell.Value;
                                moved++;
                            }
                        }
                    }
                }
                return Step(request, procedureDescription, userName, "Normalize " + EntityName(db, entityIdx) + " of " + db.Name + ": " + moved + " cell(s) moved");
            }
        }

        /// <summary>
        /// Saves an image of the database (of every database) to its folder on disk.
        /// </summary>
        public ActionResponse FLW_SavePendingChanges(ClientRequest request, string procedureDescription, string userName, bool allDatabases)
        {
            lock (SyncRoot)
            {
                List<string> saved = allDatabases ? CRW_GetDbList(request) : new List<string> { request.DbName };
                foreach (string dbName in saved)
                {
                    EngineDatabase db = Database(dbName);
                    File.WriteAllBytes(Path.Combine(Folder(db), db.Name + ".bdb"), db.SerializeToBytes());
                }
                return Step(request, procedureDescription, userName, "Save to disk: " + string.Join(", ", saved));
            }
        }

        /// <summary>
        /// Selects, for the entity, the elements holding a value in the cube among the cells the
        /// other selections keep (and, in keep mode, the entity's own); answers the new filters.
        /// </summary>
        public ActionResponse FLW_SelectBasedOnCube(ClientRequestWithFilters clientRequestWithFilters, bool runAsAdministrator, string procedureDescription, string userName, int entityIdx, string cubeName, bool keepMode)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                ClientFilters filters = Cloner.Clone(clientRequestWithFilters.ClientFilters) ?? new ClientFilters();
                filters.Selections = filters.Selections ?? new GenericSerializableHashtable<string, UserSelectionList>();
                UserSelectionList list;
                if (!filters.Selections.TryGetValue(db.Name, out list) || list == null)
                {
                    filters.Selections[db.Name] = list = new UserSelectionList();
                }
                UserSelection selection = NET_GetElementsBasedOn(clientRequestWithFilters, entityIdx, cubeName, keepMode);
                list.Items.RemoveAll(s => s.EntityIdx == entityIdx);
                list.Items.Add(selection);
                return Step(clientRequestWithFilters, procedureDescription, userName, "Select based on cube " + cubeName + " of " + db.Name + ": " + SelectionText(db, filters),
                    new ActionResponse { ClientFilters = filters });
            }
        }

        /// <summary>
        /// Applies the request's filters and answers them.
        /// </summary>
        public ActionResponse FLW_Selection(ClientRequestWithFilters clientRequestWithFilters, bool runAsAdministrator, string procedureDescription, string userName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(clientRequestWithFilters);
                ClientFilters filters = Cloner.Clone(clientRequestWithFilters.ClientFilters);
                return Step(clientRequestWithFilters, procedureDescription, userName,
                    "Selection on " + db.Name + ": " + SelectionText(db, filters), new ActionResponse { ClientFilters = filters });
            }
        }

        public FastTrackConfiguration FTK_FastTrackLoad(ClientRequest request, string name)
        {
            lock (SyncRoot)
            {
                FastTrackConfiguration configuration;
                Store<Dictionary<string, FastTrackConfiguration>>("fastTrack").TryGetValue(name, out configuration);
                return Cloner.Clone(configuration);
            }
        }

        public List<string> FTK_FastTrackLoadProtocols(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Store<Dictionary<string, FastTrackConfiguration>>("fastTrack").Keys.OrderBy(n => n).ToList();
            }
        }

        public bool FTK_FastTrackRemove(ClientRequest request, string name)
        {
            lock (SyncRoot)
            {
                return Store<Dictionary<string, FastTrackConfiguration>>("fastTrack").Remove(name);
            }
        }

        public void FTK_FastTrackSave(ClientRequest request, FastTrackConfiguration configuration, string name)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<string, FastTrackConfiguration>>("fastTrack")[name] = Cloner.Clone(configuration);
            }
        }

        public void NXL_ConfigurationRemove(ClientRequest request, string configurationName)
        {
            lock (SyncRoot)
            {
                Database(request).Store<Dictionary<string, NexelConfiguration>>("nexel").Remove(configurationName);
            }
        }

        public void NXL_ConfigurationSave(ClientRequest request, NexelConfiguration configuration, string name)
        {
            lock (SyncRoot)
            {
                NexelConfiguration copy = Cloner.Clone(configuration);
                copy.Name = name;
                Database(request).Store<Dictionary<string, NexelConfiguration>>("nexel")[name] = copy;
            }
        }

        /// <summary>
        /// The database's configurations in the order they were saved.
        /// </summary>
        public List<NexelConfiguration> NXL_ConfigurationsLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<Dictionary<string, NexelConfiguration>>("nexel").Values.ToList());
            }
        }

        public void PRO_DeleteCapsuleProcedure(ClientRequest request, string path, string procedurePath)
        {
            lock (SyncRoot)
            {
                CapsuleProcedures(path).Remove(procedurePath);
            }
        }

        public void PRO_DeleteCheckPoint(ClientRequest request, string id)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<string, string>>("checkpoints").Remove(id);
            }
        }

        public void PRO_DeleteDatabaseProcedure(ClientRequest request, string procedurePath, string dbName)
        {
            lock (SyncRoot)
            {
                Database(dbName).Store<Dictionary<string, string>>("procedures").Remove(procedurePath);
            }
        }

        public void PRO_DeleteFrozenProcedure(ClientRequest request, Guid id)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<Guid, string>>("frozen").Remove(id);
            }
        }

        public void PRO_DeleteMessage(ClientRequest request, Guid id)
        {
            lock (SyncRoot)
            {
                Store<List<MailboxMessage>>("messages").RemoveAll(m => m.Id == id);
            }
        }

        /// <summary>
        /// One entry per file of the database's batch folder.
        /// </summary>
        public List<DataReaderFile> PRO_GetBatchFiles(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Directory.GetFiles(BatchFile(Database(request), string.Empty)).Select(f => new DataReaderFile { Name = Path.GetFileName(f), Size = new FileInfo(f).Length }).ToList();
            }
        }

        public string PRO_GetCheckPoint(ClientRequest request, string id)
        {
            lock (SyncRoot)
            {
                string context;
                Store<Dictionary<string, string>>("checkpoints").TryGetValue(id, out context);
                return context;
            }
        }

        public List<string> PRO_GetDatabaseProcedures(ClientRequest request, string dbName)
        {
            lock (SyncRoot)
            {
                return Database(dbName).Store<Dictionary<string, string>>("procedures").Keys.OrderBy(p => p).ToList();
            }
        }

        public string PRO_GetFrozenProcedure(ClientRequest request, Guid id)
        {
            lock (SyncRoot)
            {
                string context;
                Store<Dictionary<Guid, string>>("frozen").TryGetValue(id, out context);
                return context;
            }
        }

        /// <summary>
        /// The mailbox in the order the messages arrived.
        /// </summary>
        public List<MailboxMessage> PRO_GetMessages(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Store<List<MailboxMessage>>("messages").ToList();
            }
        }

        public string PRO_LoadCapsuleProcedure(ClientRequest request, string path, string procedurePath)
        {
            lock (SyncRoot)
            {
                string procedure;
                CapsuleProcedures(path).TryGetValue(procedurePath, out procedure);
                return procedure;
            }
        }

        public string PRO_LoadDatabaseProcedure(ClientRequest request, string procedurePath, string dbName)
        {
            lock (SyncRoot)
            {
                string procedure;
                Database(dbName).Store<Dictionary<string, string>>("procedures").TryGetValue(procedurePath, out procedure);
                return procedure;
            }
        }

        /// <summary>
        /// Posts the failure to the mailbox under the context's id: a new report of the same run
        /// replaces the previous one.
        /// </summary>
        public void PRO_ReportFailedProcedure(ClientRequest request, string name, string lastedit, string lastaction, string comment, Guid contextID)
        {
            lock (SyncRoot)
            {
                AddMessage(contextID, "Procedure " + name + " failed", "Last action: " + lastaction + "; last edit: " + lastedit + "; " + comment);
            }
        }

        /// <summary>
        /// Runs a frozen procedure: its context is kept by id and the run is registered as a task.
        /// </summary>
        public void PRO_RunFrozenProcedure(ClientRequest request, string context)
        {
            lock (SyncRoot)
            {
                ProcedureContext procedureContext = ReadContext(context);
                Store<Dictionary<Guid, string>>("frozen")[procedureContext.Id] = context;
                RegisterTask(request, procedureContext.Procedure == null ? null : procedureContext.Procedure.Description, procedureContext.User);
            }
        }

        public void PRO_SaveCapsuleProcedure(ClientRequest request, string capsulePath, string procedurePath, string procedure)
        {
            lock (SyncRoot)
            {
                CapsuleProcedures(capsulePath)[procedurePath] = procedure;
            }
        }

        public void PRO_SaveDatabaseProcedure(ClientRequest request, string procedurePath, string dbName, string procedure)
        {
            lock (SyncRoot)
            {
                Database(dbName).Store<Dictionary<string, string>>("procedures")[procedurePath] = procedure;
            }
        }

        /// <summary>
        /// Keeps the context as the checkpoint of its run, under the string of its id.
        /// </summary>
        public void PRO_UpdateCheckPoint(ClientRequest request, string context)
        {
            lock (SyncRoot)
            {
                Store<Dictionary<string, string>>("checkpoints")[ReadContext(context).Id.ToString()] = context;
            }
        }

        public List<BoardTaskInfo> TSK_GetAllTasks(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Store<List<BoardTaskInfo>>("tasks").ToList();
            }
        }

        public void TSK_TaskStop(ClientRequest request, Guid taskGuid)
        {
            lock (SyncRoot)
            {
                Store<List<BoardTaskInfo>>("tasks").RemoveAll(t => t.TaskID == taskGuid);
            }
        }

        /// <summary>
        /// A procedure context travels as the Base64 text of its serialized bytes.
        /// </summary>
        private static ProcedureContext ReadContext(string context)
        {
            return (ProcedureContext)Convert.FromBase64String(context).DeserializeFromBytes();
        }

        private Dictionary<string, string> CapsuleProcedures(string capsulePath)
        {
            Dictionary<string, Dictionary<string, string>> capsules = Store<Dictionary<string, Dictionary<string, string>>>("capsuleProcedures");
            Dictionary<string, string> procedures;
            if (!capsules.TryGetValue(capsulePath, out procedures))
            {
                capsules[capsulePath] = procedures = new Dictionary<string, string>();
            }
            return procedures;
        }

        private void RegisterTask(ClientRequest request, string procedureName, string userName)
        {
            Store<List<BoardTaskInfo>>("tasks").Add(new BoardTaskInfo
            {
                TaskID = request.TaskID, DbName = request.DbName, Description = request.TaskDescription, ProcedureName = procedureName, UserName = userName
            });
        }

        /// <summary>
        /// Posts a message; the mailbox keeps the order of arrival in strictly increasing dates.
        /// </summary>
        private void AddMessage(Guid id, string subject, string text)
        {
            List<MailboxMessage> messages = Store<List<MailboxMessage>>("messages");
            DateTime date = DateTime.Now;
            if (messages.Count > 0 && date <= messages.Max(m => m.Date))
            {
                date = messages.Max(m => m.Date).AddTicks(1);
            }
            messages.RemoveAll(m => m.Id == id);
            messages.Add(new MailboxMessage { Id = id, Date = date, Subject = subject, Text = text });
        }

        /// <summary>
        /// Ends a step: registers its task, posts what it did to the mailbox and answers it (in
        /// the response given, or a plain one).
        /// </summary>
        private ActionResponse Step(ClientRequest request, string procedureName, string userName, string message, ActionResponse response = null)
        {
            RegisterTask(request, procedureName, userName);
            AddMessage(Guid.NewGuid(), request.TaskDescription, message);
            response = response ?? new ActionResponse();
            response.Message = message;
            return response;
        }

        /// <summary>
        /// The database's folder on disk, created on first use.
        /// </summary>
        private static string Folder(EngineDatabase db)
        {
            string folder = Path.Combine(Path.GetTempPath(), "BoardEngine", db.Name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The file of the database's batch folder (the folder itself for an empty name); a
        /// rooted name stays as it is.
        /// </summary>
        private static string BatchFile(EngineDatabase db, string fileName)
        {
            string folder = Path.Combine(Folder(db), "Batch");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName ?? string.Empty);
        }

        private static string WriteLines(EngineDatabase db, string fileName, string defaultName, List<string> lines)
        {
            string path = BatchFile(db, string.IsNullOrEmpty(fileName) ? defaultName : fileName);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// The file's non-empty lines split into columns; an absent file has none.
        /// </summary>
        private static List<string[]> ReadRows(string path, char delimiter, bool hasHeader)
        {
            return File.Exists(path) ? ReadRows(path, delimiter, null).Skip(hasHeader ? 1 : 0).ToList() : new List<string[]>();
        }

        private static void DeleteIf(bool delete, string path)
        {
            if (delete)
            {
                File.Delete(path);
            }
        }

        internal static string Number(double value, bool floatingPoint)
        {
            return (floatingPoint ? value : Math.Round(value)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes each row into the cube: its leading columns name an element of each entity by
        /// code, the next one is the value. A row naming an unknown element (unless addElements
        /// adds it), an element the filters leave out, or no number is rejected; onErrorStop stops
        /// at the first. Answers the rows written.
        /// </summary>
        private static int LoadRows(EngineDatabase db, Cube cube, List<int> entityIdxs, IEnumerable<string[]> rows, bool addElements, ClientFilters filters, bool onErrorStop, out int rejected)
        {
            int written = 0;
            rejected = 0;
            foreach (string[] columns in rows)
            {
                Dictionary<int, int> elements = new Dictionary<int, int>();
                double value = 0;
                bool valid = columns.Length > entityIdxs.Count && double.TryParse(columns[entityIdxs.Count], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                for (int i = 0; valid && i < entityIdxs.Count; i++)
                {
                    string code = columns[i];
                    Element element = addElements ? ElementCoded(db, entityIdxs[i], code) : db.ElementsOf(entityIdxs[i]).FirstOrDefault(e => e.Code == code);
                    if (element != null && (filters == null || SelectedElements(db, entityIdxs[i], filters).Any(e => e.Idx == element.Idx)))
                    {
                        elements[entityIdxs[i]] = element.Idx;
                    }
                }
                if (!valid || !cube.EntityIdxs.All(elements.ContainsKey))
                {
                    rejected++;
                    if (onErrorStop)
                    {
                        break;
                    }
                    continue;
                }
                db.CellsOf(cube.Name)[EngineDatabase.CellKey(cube.EntityIdxs.Select(e => elements[e]))] = value;
                written++;
            }
            return written;
        }

        /// <summary>
        /// The keys of the cube's cells whose every coordinate is an element the filters keep; all
        /// of them without filters.
        /// </summary>
        private static List<string> CellsIn(EngineDatabase db, Cube cube, ClientFilters filters)
        {
            return CellsKept(db, cube, cube.EntityIdxs.Select(e => filters == null ? null : KeptIdxs(db, e, filters)).ToList())
                .Select(c => EngineDatabase.CellKey(c.Key)).ToList();
        }

        private static List<string> CubeLines(EngineDatabase db, Cube cube, ClientFilters filters, string delimiter, bool floatingPoint)
        {
            return CellsIn(db, cube, filters).OrderBy(k => k).Select(k => string.Join(delimiter,
                EngineDatabase.Coordinates(k).Select((idx, i) => Code(db, cube.EntityIdxs[i], idx)).Concat(new[] { Number(db.CellsOf(cube.Name)[k], floatingPoint) }))).ToList();
        }

        private static List<string> TreeLines(EngineDatabase db, int entityIdx, ClientFilters filters, string delimiter)
        {
            List<EngineRelation> chain = Chain(db, entityIdx);
            return SelectedElements(db, entityIdx, filters).Select(element =>
            {
                List<string> codes = new List<string> { element.Code };
                int idx = element.Idx;
                foreach (EngineRelation relation in chain)
                {
                    relation.Links.TryGetValue(idx, out idx);
                    codes.Add(Code(db, relation.MoreEntityIdx, idx));
                }
                return string.Join(delimiter, codes);
            }).ToList();
        }

        /// <summary>
        /// The relations up the entity's tree: from the entity to its more aggregate entity, and
        /// on from there.
        /// </summary>
        private static List<EngineRelation> Chain(EngineDatabase db, int entityIdx)
        {
            List<EngineRelation> chain = new List<EngineRelation>();
            HashSet<int> seen = new HashSet<int> { entityIdx };
            EngineRelation relation;
            while ((relation = db.Relations.FirstOrDefault(r => r.LessEntityIdx == entityIdx)) != null && seen.Add(relation.MoreEntityIdx))
            {
                chain.Add(relation);
                entityIdx = relation.MoreEntityIdx;
            }
            return chain;
        }

        private static string Code(EngineDatabase db, int entityIdx, int elementIdx)
        {
            Element element = db.ElementsOf(entityIdx).FirstOrDefault(e => e.Idx == elementIdx);
            return element == null ? string.Empty : element.Code;
        }

        private static string EntityName(EngineDatabase db, int entityIdx)
        {
            Entity entity;
            return db.DD.Entities.TryGetValue(entityIdx, out entity) ? entity.Name : entityIdx.ToString();
        }

        /// <summary>
        /// Removes the entity's elements and the cells of the cubes it dimensions; answers the
        /// elements removed.
        /// </summary>
        private static int ClearEntity(EngineDatabase db, int entityIdx)
        {
            int cleared = db.ElementsOf(entityIdx).Count;
            db.ElementsOf(entityIdx).Clear();
            db.DD.Cubes.Values.Where(c => c.EntityIdxs.Contains(entityIdx)).ToList().ForEach(c => db.Cells.Remove(c.Name));
            return cleared;
        }

        private static Entity EntityNamed(EngineDatabase db, string name)
        {
            Entity entity = db.DD.Entities.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            if (entity == null)
            {
                entity = new Entity { Idx = db.DD.Entities.Count == 0 ? 1 : db.DD.Entities.Keys.Max() + 1, Name = name };
                db.DD.Entities.Add(entity.Idx, entity);
            }
            return entity;
        }

        private static Element ElementCoded(EngineDatabase db, int entityIdx, string code)
        {
            List<Element> elements = db.ElementsOf(entityIdx);
            Element element = elements.FirstOrDefault(e => e.Code == code);
            if (element == null)
            {
                element = new Element { Idx = elements.Count == 0 ? 1 : elements.Max(e => e.Idx) + 1, Code = code, Description = code };
                elements.Add(element);
            }
            return element;
        }

        /// <summary>
        /// The cube with these entities: kept as it is when it has them, otherwise (re)defined empty,
        /// with no variance copy.
        /// </summary>
        private static Cube DefineCube(EngineDatabase db, string name, List<int> entityIdxs)
        {
            Cube cube = db.FindCube(name);
            if (cube == null || !cube.EntityIdxs.SequenceEqual(entityIdxs))
            {
                db.DD.Cubes.Remove(cube == null ? name : cube.Name);
                db.Cells.Remove(name);
                Variances(db).Remove(cube == null ? name : cube.Name);
                cube = new Cube { Name = name, EntityIdxs = entityIdxs };
                db.DD.Cubes[name] = cube;
            }
            return cube;
        }

        /// <summary>
        /// Writes a layout into its target cube, the last block, dimensioned by the row entity
        /// alone: each row element the filters keep gets the sum of the other blocks' values.
        /// Answers the cells written.
        /// </summary>
        private static int Flow(EngineDatabase db, CoreLayout layout, ClientFilters filters)
        {
            Cube target = layout.Blocks.Count == 0 ? null : db.FindCube(layout.Blocks.Last().CubeName);
            if (target == null || !target.EntityIdxs.SequenceEqual(new[] { layout.RowEntityIdx }))
            {
                throw new InvalidOperationException("The target cube of a data flow must be dimensioned by its row entity alone");
            }
            CoreLayout sources = new CoreLayout { RowEntityIdx = layout.RowEntityIdx, Blocks = layout.Blocks.Take(layout.Blocks.Count - 1).ToList() };
            LayoutResponse values = Layout(db, sources, filters);
            foreach (LayoutRow row in values.Rows)
            {
                db.CellsOf(target.Name)[EngineDatabase.CellKey(new[] { row.Element.Idx })] = row.Values.Sum();
            }
            return values.Rows.Count;
        }

        /// <summary>
        /// Each element of the entity the filters keep, with the cube's total for it; none for an
        /// unknown cube.
        /// </summary>
        private static List<LayoutRow> BeamRows(EngineDatabase db, string cubeName, int entityIdx, ClientFilters filters)
        {
            return Layout(db, new CoreLayout { RowEntityIdx = entityIdx, Blocks = { new LayoutBlock { CubeName = cubeName } } }, filters).Rows;
        }

        private static string BeamMessage(string kind, string name, EngineDatabase db, string results)
        {
            return "Beam " + kind + " " + name + " of " + db.Name + ": " + (results == null ? "no such model or cube, nothing run" : results.Split('\n').Length + " result line(s)");
        }

        private static string SelectionText(EngineDatabase db, ClientFilters filters)
        {
            return string.Join(", ", db.DD.Entities.Values.Select(e => e.Name + " " + SelectedElements(db, e.Idx, filters).Count + " of " + db.ElementsOf(e.Idx).Count));
        }

        private void CrawlerIndex(Dictionary<CrawlerSourceEnum, List<TypedPair<Guid, CrawlerResult>>> index, CrawlerSourceEnum source, EngineDatabase db, IEnumerable<string> names)
        {
            List<TypedPair<Guid, CrawlerResult>> found;
            if (!index.TryGetValue(source, out found))
            {
                index[source] = found = new List<TypedPair<Guid, CrawlerResult>>();
            }
            found.RemoveAll(r => r.Second.DbName == db.Name);
            found.AddRange(names.Select(n => new TypedPair<Guid, CrawlerResult>(Guid.NewGuid(), new CrawlerResult { DbName = db.Name, Name = n })));
        }

        private void BeamSave<T>(ClientRequest request, string kind, T model, string name, Action<T, string> setName)
        {
            lock (SyncRoot)
            {
                T copy = Cloner.Clone(model);
                setName(copy, name);
                Database(request).Store<Dictionary<string, T>>(kind)[name] = copy;
            }
        }

        private List<T> BeamLoad<T>(ClientRequest request, string kind)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<Dictionary<string, T>>(kind).Values.ToList());
            }
        }

        /// <summary>
        /// Removes the model and its results; false when there was none.
        /// </summary>
        private bool BeamRemove<T>(ClientRequest request, string kind, string name)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                db.Store<Dictionary<string, string>>(kind + "Results").Remove(name);
                return db.Store<Dictionary<string, T>>(kind).Remove(name);
            }
        }

        /// <summary>
        /// Renames the model and moves its results along.
        /// </summary>
        private void BeamRename<T>(ClientRequest request, string kind, string oldName, string newName, Action<T, string> setName)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Dictionary<string, T> models = db.Store<Dictionary<string, T>>(kind);
                Dictionary<string, string> results = db.Store<Dictionary<string, string>>(kind + "Results");
                T model;
                string result;
                if (models.TryGetValue(oldName, out model))
                {
                    models.Remove(oldName);
                    setName(model, newName);
                    models[newName] = model;
                }
                if (results.TryGetValue(oldName, out result))
                {
                    results.Remove(oldName);
                    results[newName] = result;
                }
            }
        }

        internal string BeamResults(string dbName, string kind, string name)
        {
            lock (SyncRoot)
            {
                string results;
                Database(dbName).Store<Dictionary<string, string>>(kind + "Results").TryGetValue(name, out results);
                return results;
            }
        }
    }

    public partial class BEngStreamInterface
    {
        /// <summary>
        /// The stored results of the scenario: a sheet of their lines (Excel) or a bar chart of
        /// their values (an SVG image). A scenario with no results is an error.
        /// </summary>
        public BLOBFileInfo BEAM_PredictiveGetFile(BeamFileRequest request)
        {
            string results = BEngInterface.Current.BeamResults(request.DbName, "beamScenarios", request.ScenarioName);
            if (results == null)
            {
                throw new KeyNotFoundException("No results for the Beam scenario " + request.ScenarioName + " of " + request.DbName);
            }
            string text = results;
            if (request.FileType == BeamFileType.Image)
            {
                double[] values = results.Split('\n').Select(l => double.Parse(l.Split('\t').Last(), CultureInfo.InvariantCulture)).ToArray();
                double max = Math.Max(1, values.Max(v => Math.Abs(v)));
                text = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"" + values.Length * 20 + "\" height=\"100\">"
                    + string.Concat(values.Select(v => (int)(Math.Abs(v) * 100 / max)).Select((h, i) => "<rect x=\"" + i * 20 + "\" y=\"" + (100 - h) + "\" width=\"16\" height=\"" + h + "\"/>"))
                    + "</svg>";
            }
            return new BLOBFileInfo { Stream = new MemoryStream(Encoding.UTF8.GetBytes(text)) };
        }

        /// <summary>
        /// A check sheet of the request's database: each cube with its cell count and total.
        /// </summary>
        public BLOBFileInfo NXL_GetExcelCheckFile(ExcelFileRequest request)
        {
            BEngInterface engine = BEngInterface.Current;
            lock (engine.SyncRoot)
            {
                EngineDatabase db = engine.Database(request.Request);
                IEnumerable<string> lines = db.DD.Cubes.Values.Select(c => c.Name + "\t" + db.CellsOf(c.Name).Count + "\t" + BEngInterface.Number(db.CellsOf(c.Name).Values.Sum(), true));
                string text = string.Join(Environment.NewLine, lines);
                return new BLOBFileInfo { Stream = new MemoryStream(Encoding.UTF8.GetBytes(text)) };
            }
        }
    }

}
