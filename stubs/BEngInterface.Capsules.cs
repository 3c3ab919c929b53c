// Engine stand-in, Capsules family: the in-memory engine answering src/'s capsules calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        internal const string CubeFile = ".cube";

        internal CapsuleStore CapsuleTree
        {
            get { return Store<CapsuleStore>("capsules"); }
        }

        /// <summary>
        /// The capsule file at the path; refused when there is none.
        /// </summary>
        internal CapsuleFile CapsuleAt(string path)
        {
            CapsuleFile file = FindCapsule(path);
            if (file == null)
            {
                throw new InvalidOperationException("There is no capsule file " + path);
            }
            return file;
        }

        /// <summary>
        /// The capsule file at the path; null when there is none.
        /// </summary>
        internal CapsuleFile FindCapsule(string path)
        {
            CapsuleFile file;
            return path != null && CapsuleTree.Files.TryGetValue(path, out file) ? file : null;
        }

        /// <summary>
        /// The stored screen (its stream and modified time), or null.
        /// </summary>
        internal TypedPair<byte[], DateTime> ScreenAt(string capsulePath, Guid screenGuid)
        {
            CapsuleFile file = FindCapsule(capsulePath);
            TypedPair<byte[], DateTime> screen = null;
            if (file != null)
            {
                file.Screens.TryGetValue(screenGuid, out screen);
            }
            return screen;
        }

        /// <summary>
        /// Stores the file under the path; the capsule it holds names that path (an uploaded file
        /// that holds no capsule keeps its bytes).
        /// </summary>
        private void Place(string path, CapsuleFile file)
        {
            try
            {
                BoardCapsuleManager.Capsule capsule = SerializationHelper.DeserializeCapsuleFromStream(new MemoryStream(file.Bytes));
                if (capsule != null)
                {
                    capsule.Path = path;
                    file.Bytes = capsule.SerializeToBytes();
                }
            }
            catch (SerializationException)
            {
            }
            CapsuleTree.Files.Add(path, file);
        }

        private void RefuseExisting(string path)
        {
            if (CapsuleTree.Entries.Any(e => CapsuleStore.Within(e, path)))
            {
                throw new InvalidOperationException(path + " already exists");
            }
        }

        private void RefuseOlderThan(string capsulePath, Guid screenGuid, DateTime clientTime)
        {
            TypedPair<byte[], DateTime> screen = ScreenAt(capsulePath, screenGuid);
            if (screen != null && clientTime < screen.Second)
            {
                throw new InvalidOperationException("The screen has a newer version, saved on " + screen.Second.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Takes a lock for the request's client instance; that instance may take it again (the
        /// answer counts its locks), another is refused.
        /// </summary>
        private int Lock(ClientRequest request, string key)
        {
            lock (SyncRoot)
            {
                TypedPair<string, int> holder;
                if (!CapsuleTree.Locks.TryGetValue(key, out holder))
                {
                    holder = new TypedPair<string, int>(request.InstanceUniqueID, 0);
                    CapsuleTree.Locks.Add(key, holder);
                }
                if (holder.First != request.InstanceUniqueID)
                {
                    throw new InvalidOperationException(key + " is locked by another client");
                }
                return ++holder.Second;
            }
        }

        private void Unlock(ClientRequest request, string key)
        {
            lock (SyncRoot)
            {
                TypedPair<string, int> holder;
                if (CapsuleTree.Locks.TryGetValue(key, out holder) && holder.First == request.InstanceUniqueID && --holder.Second == 0)
                {
                    CapsuleTree.Locks.Remove(key);
                }
            }
        }

        private CapsuleTreeRenderingInfo Tree()
        {
            return new CapsuleTreeRenderingInfo { Directories = CapsuleTree.Directories.ToList(), Capsules = CapsuleTree.Files.Keys.OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToList() };
        }

        /// <summary>
        /// The parts of a database, as the files of its image: its dictionary, elements, relations
        /// and stores, and the cells of each cube.
        /// </summary>
        internal static Dictionary<string, object> DatabaseFiles(EngineDatabase db)
        {
            Dictionary<string, object> files = new Dictionary<string, object> { { "Dictionary", db.DD }, { "Elements", db.Elements }, { "Relations", db.Relations }, { "Stores", db.Stores } };
            foreach (KeyValuePair<string, Dictionary<string, double>> cells in db.Cells)
            {
                files.Add(cells.Key + CubeFile, cells.Value);
            }
            return files;
        }

        internal static void LoadDatabaseFile(EngineDatabase db, string name, object part)
        {
            switch (name)
            {
                case "Dictionary":
                    db.DD = (DataDictionary)part;
                    break;
                case "Elements":
                    Replace(db.Elements, (Dictionary<int, List<Element>>)part);
                    break;
                case "Relations":
                    db.Relations.Clear();
                    db.Relations.AddRange((List<EngineRelation>)part);
                    break;
                case "Stores":
                    Replace(db.Stores, (Dictionary<string, object>)part);
                    break;
                default:
                    db.Cells[name.Substring(0, name.Length - CubeFile.Length)] = (Dictionary<string, double>)part;
                    break;
            }
        }

        private static void Replace<TKey, TValue>(Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source)
        {
            target.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in source)
            {
                target.Add(pair.Key, pair.Value);
            }
        }

        public void CPS_CheckScreenHasNewVersion(ClientRequest request, string capsulePath, Guid screenGuid, DateTime clientOpenedTime)
        {
            lock (SyncRoot)
            {
                RefuseOlderThan(capsulePath, screenGuid, clientOpenedTime);
            }
        }

        public void CPS_CopyCapsuleFile(ClientRequest request, string sourcePath, string destinationPath)
        {
            lock (SyncRoot)
            {
                CapsuleFile file = CapsuleAt(sourcePath);
                RefuseExisting(destinationPath);
                Place(destinationPath, Cloner.Clone(file));
            }
        }

        public void CPS_DbRename(ClientRequest request, string capsulePath, List<RenameDatabaseName> renameDbList)
        {
            lock (SyncRoot)
            {
                CapsuleFile file = CapsuleAt(capsulePath);
                BoardCapsuleManager.Capsule capsule = SerializationHelper.DeserializeCapsuleFromStream(new MemoryStream(file.Bytes));
                foreach (RenameDatabaseName rename in renameDbList)
                {
                    capsule.Databases = capsule.Databases.Select(n => string.Equals(n, rename.OldName, StringComparison.OrdinalIgnoreCase) ? rename.NewName : n).ToList();
                }
                file.Bytes = capsule.SerializeToBytes();
            }
        }

        public CapsuleTreeRenderingInfo CPS_DeleteCapsule(ClientRequest request, string path)
        {
            lock (SyncRoot)
            {
                CapsuleTree.Files.Remove(path);
                return Tree();
            }
        }

        public CapsuleTreeRenderingInfo CPS_DeleteDirectory(ClientRequest request, string path)
        {
            lock (SyncRoot)
            {
                // The directory goes with everything under it.
                CapsuleTree.Directories.RemoveWhere(d => CapsuleStore.Within(d, path));
                foreach (string file in CapsuleTree.Files.Keys.Where(f => CapsuleStore.Within(f, path)).ToList())
                {
                    CapsuleTree.Files.Remove(file);
                }
                return Tree();
            }
        }

        public void CPS_DeleteMedia(ClientRequest request, string capsulePath, Guid guid)
        {
            lock (SyncRoot)
            {
                CapsuleAt(capsulePath).Media.Remove(guid);
            }
        }

        public void CPS_DeleteScreen(ClientRequest request, string cpsPath, Guid screenGuid)
        {
            lock (SyncRoot)
            {
                CapsuleAt(cpsPath).Screens.Remove(screenGuid);
            }
        }

        public CapsuleTileProperties CPS_GetCapsuleTileProperties(ClientRequest request, string path)
        {
            lock (SyncRoot)
            {
                CapsuleFile file = FindCapsule(path);
                return file == null ? null : Cloner.Clone(file.Tile);
            }
        }

        /// <summary>
        /// No tree preferences are kept here, so ignoring them gives the same tree.
        /// </summary>
        public CapsuleTreeRenderingInfo CPS_GetCapsulesTree(ClientRequest request, bool ignorePreferences)
        {
            lock (SyncRoot)
            {
                return Tree();
            }
        }

        public CapsuleTreeRenderingInfo CPS_GetFullCapsulesTree(ClientRequest request, bool arg2)
        {
            lock (SyncRoot)
            {
                return Tree();
            }
        }

        public string CPS_GetScreenModifiedDate(ClientRequest request, string capsulePath, Guid screenGuid)
        {
            lock (SyncRoot)
            {
                TypedPair<byte[], DateTime> screen = ScreenAt(capsulePath, screenGuid);
                return screen == null ? string.Empty : screen.Second.ToString("o", CultureInfo.InvariantCulture);
            }
        }

        public int CPS_LockCapsule(ClientRequest request, string capsulePath)
        {
            return Lock(request, capsulePath);
        }

        public void CPS_LockProcedure(ClientRequest request, string capsulePath, string coreProcedureName, string coreProcedureDescription, DateTime deserializerdDateTime)
        {
            Lock(request, capsulePath + "|" + coreProcedureName);
        }

        public void CPS_LockScreen(ClientRequest request, string capsulePath, Guid screenGuid, DateTime deserializerdDateTime)
        {
            lock (SyncRoot)
            {
                // A client holding an older copy than the stored screen gets no lock.
                RefuseOlderThan(capsulePath, screenGuid, deserializerdDateTime);
                Lock(request, capsulePath + "|" + screenGuid);
            }
        }

        public CapsuleTreeRenderingInfo CPS_MakeDirectory(ClientRequest request, string path)
        {
            lock (SyncRoot)
            {
                CapsuleTree.Directories.Add(path);
                return Tree();
            }
        }

        public void CPS_RenameCapsule(ClientRequest request, string oldPath, string newPath)
        {
            lock (SyncRoot)
            {
                CapsuleFile file = CapsuleAt(oldPath);
                RefuseExisting(newPath);
                CapsuleTree.Files.Remove(oldPath);
                Place(newPath, file);
            }
        }

        public CapsuleTreeRenderingInfo CPS_RenameDirectory(ClientRequest request, string oldPath, string newPath)
        {
            lock (SyncRoot)
            {
                // The directory moves with everything under it.
                RefuseExisting(newPath);
                Func<string, string> moved = p => newPath + p.Substring(oldPath.Length);
                foreach (string directory in CapsuleTree.Directories.Where(d => CapsuleStore.Within(d, oldPath)).ToList())
                {
                    CapsuleTree.Directories.Remove(directory);
                    CapsuleTree.Directories.Add(moved(directory));
                }
                foreach (string path in CapsuleTree.Files.Keys.Where(f => CapsuleStore.Within(f, oldPath)).ToList())
                {
                    Place(moved(path), CapsuleTree.Files[path]);
                    CapsuleTree.Files.Remove(path);
                }
                return Tree();
            }
        }

        public void CPS_SaveCapsuleTileProperties(ClientRequest request, string path, CapsuleTileProperties properties)
        {
            lock (SyncRoot)
            {
                CapsuleAt(path).Tile = Cloner.Clone(properties);
            }
        }

        public void CPS_UnlockCapsule(ClientRequest request, string capsulePath)
        {
            Unlock(request, capsulePath);
        }

        public void CPS_UnlockProcedure(ClientRequest request, string capsulePath, string coreProcedureName, string coreProcedureDescription)
        {
            Unlock(request, capsulePath + "|" + coreProcedureName);
        }

        public void CPS_UnlockScreen(ClientRequest request, string capsulePath, Guid screenGuid)
        {
            Unlock(request, capsulePath + "|" + screenGuid);
        }

        public bool NET_Ping()
        {
            return true;
        }

        /// <summary>
        /// Times a copy of every database's dictionary.
        /// </summary>
        public string NET_SpeedTest(ClientRequest request)
        {
            lock (SyncRoot)
            {
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                int bytes = m_Databases.Values.Select(d => d.DD).ToList().SerializeToBytes().Length;
                watch.Stop();
                return string.Format(CultureInfo.InvariantCulture, "{0} dictionaries ({1} bytes) copied in {2:0.###} ms", m_Databases.Count, bytes, watch.Elapsed.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Answers the result of the last image loaded into the database, once.
        /// </summary>
        public string TRP_DbImageSetGetResult(ClientRequest request)
        {
            lock (SyncRoot)
            {
                Dictionary<string, string> results = Store<Dictionary<string, string>>("imageresults");
                string result;
                results.TryGetValue(request.DbName, out result);
                results.Remove(request.DbName);
                return result;
            }
        }

        /// <summary>
        /// The files of the database with their sizes; a file keeps its time until its content
        /// changes.
        /// </summary>
        public GenericSerializableHashtable<string, TypedPair<int, DateTime>> TRP_GetDbListOfFiles(ClientRequest request)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                Dictionary<string, TypedPair<string, DateTime>> seen = Store<Dictionary<string, TypedPair<string, DateTime>>>("imagefiles");
                GenericSerializableHashtable<string, TypedPair<int, DateTime>> list = new GenericSerializableHashtable<string, TypedPair<int, DateTime>>();
                foreach (KeyValuePair<string, object> file in DatabaseFiles(db))
                {
                    byte[] bytes = file.Value.SerializeToBytes();
                    string hash = Convert.ToBase64String(MD5.Create().ComputeHash(bytes));
                    TypedPair<string, DateTime> last;
                    if (!seen.TryGetValue(db.Name + "/" + file.Key, out last) || last.First != hash)
                    {
                        last = new TypedPair<string, DateTime>(hash, DateTime.Now);
                        seen[db.Name + "/" + file.Key] = last;
                    }
                    list.Add(file.Key, new TypedPair<int, DateTime>(bytes.Length, last.Second));
                }
                return list;
            }
        }
    }

    public partial class BEngStreamInterface
    {
        private static BEngInterface Engine
        {
            get { return BEngInterface.Current; }
        }

        private static MemoryStream Bytes(Stream stream)
        {
            using (stream)
            {
                return stream.ToMemoryStream();
            }
        }

        /// <summary>
        /// Reads the upload to its end; a stream shorter or longer than announced is refused.
        /// </summary>
        public void CPS_NetworkBenchmark(DummyStreamInfo info)
        {
            long read = info.Stream.ToMemoryStream().Length;
            if (read != info.Length)
            {
                throw new InvalidOperationException("Received " + read + " bytes of " + info.Length);
            }
        }

        /// <summary>
        /// The capsule file's bytes; an empty stream when there is none.
        /// </summary>
        public CapsuleFileInfo CPS_GetCapsule(CapsuleFileRequest request)
        {
            lock (Engine.SyncRoot)
            {
                CapsuleFile file = Engine.FindCapsule(request.Path);
                byte[] bytes = file == null ? new byte[0] : file.Bytes;
                return new CapsuleFileInfo(new MemoryStream(bytes), request.Path, bytes.Length, false);
            }
        }

        /// <summary>
        /// The screen's stream with its modified time; an empty stream when there is none.
        /// </summary>
        public ScreenFileInfo CPS_GetScreen(ScreenFileRequest request)
        {
            lock (Engine.SyncRoot)
            {
                TypedPair<byte[], DateTime> screen = Engine.ScreenAt(request.CapsulePath, request.ScreenGuid) ?? new TypedPair<byte[], DateTime>(new byte[0], DateTime.MinValue);
                return new ScreenFileInfo(new MemoryStream(screen.First), request.CapsulePath, request.ScreenGuid, screen.First.Length) { DeserializeDateTime = screen.Second };
            }
        }

        /// <summary>
        /// The media's stream; an empty stream when there is none.
        /// </summary>
        public MediaFileInfo CPS_GetMedia(MediaFileRequest request)
        {
            lock (Engine.SyncRoot)
            {
                CapsuleFile file = Engine.FindCapsule(request.CapsulePath);
                byte[] bytes = null;
                if (file != null)
                {
                    file.Media.TryGetValue(request.Guid, out bytes);
                }
                bytes = bytes ?? new byte[0];
                return new MediaFileInfo(new MemoryStream(bytes), request.CapsulePath, request.Guid, bytes.Length);
            }
        }

        public void CPS_AddMedia(MediaFileInfo info)
        {
            byte[] bytes = Bytes(info.Stream).ToArray();
            lock (Engine.SyncRoot)
            {
                Engine.CapsuleAt(info.CapsulePath).Media[info.Guid] = bytes;
            }
        }

        /// <summary>
        /// Stores the capsule's bytes at its path; over an existing file only when Overwrite is
        /// set (its screens, media and tile stay).
        /// </summary>
        public void CPS_SaveCapsule(CapsuleFileInfo info)
        {
            byte[] bytes = Bytes(info.Stream).ToArray();
            lock (Engine.SyncRoot)
            {
                CapsuleFile file;
                if (!Engine.CapsuleTree.Files.TryGetValue(info.Path, out file))
                {
                    Engine.CapsuleTree.Files.Add(info.Path, file = new CapsuleFile());
                }
                else if (!info.Overwrite)
                {
                    throw new InvalidOperationException(info.Path + " already exists");
                }
                file.Bytes = bytes;
            }
        }

        public void CPS_SaveScreen(ScreenFileInfo info)
        {
            byte[] bytes = Bytes(info.Stream).ToArray();
            lock (Engine.SyncRoot)
            {
                Engine.CapsuleAt(info.CapsulePath).Screens[info.ScreenGuid] = new TypedPair<byte[], DateTime>(bytes, DateTime.Now);
            }
        }

        public void CPS_UploadCapsuleFile(CapsuleFileInfo info)
        {
            CPS_SaveCapsule(info);
        }

        public CapsuleFileInfo CPS_DownloadCapsuleFile(CapsuleFileRequest request)
        {
            lock (Engine.SyncRoot)
            {
                byte[] bytes = Engine.CapsuleAt(request.Path).Bytes;
                return new CapsuleFileInfo(new MemoryStream(bytes), request.Path, bytes.Length, false);
            }
        }

        /// <summary>
        /// An image of the files asked for (all when none is named) of an existing database; the
        /// files asked for that it lacks are named in MoreActions, for the receiver to remove.
        /// </summary>
        public DatabaseFileInfo TRP_DbImageGet(DatabaseFileRequest request)
        {
            lock (Engine.SyncRoot)
            {
                if (!Engine.DatabaseExists(request.DbName))
                {
                    throw new InvalidOperationException("There is no database " + request.DbName);
                }
                Dictionary<string, object> files = BEngInterface.DatabaseFiles(Engine.Database(request.DbName));
                List<string> asked = request.Files == null || request.Files.Count == 0 ? files.Keys.ToList() : request.Files.Distinct().ToList();
                MemoryStream image = new MemoryStream(asked.Where(files.ContainsKey).ToDictionary(f => f, f => files[f]).SerializeToBytes());
                return new DatabaseFileInfo(request.DbName, image, image.Length, asked.Where(f => !files.ContainsKey(f)).ToList());
            }
        }

        /// <summary>
        /// Loads the image's files into the named database and removes the cube files MoreActions
        /// names; the result is kept for TRP_DbImageSetGetResult.
        /// </summary>
        public void TRP_DbImageSet(DatabaseFileInfo info)
        {
            Dictionary<string, object> image = (Dictionary<string, object>)Bytes(info.Stream).ToArray().DeserializeFromBytes();
            List<string> removed = (info.MoreActions ?? new List<string>()).Where(f => f.EndsWith(BEngInterface.CubeFile, StringComparison.Ordinal)).ToList();
            lock (Engine.SyncRoot)
            {
                EngineDatabase db = Engine.Database(info.DbName);
                foreach (KeyValuePair<string, object> file in image)
                {
                    BEngInterface.LoadDatabaseFile(db, file.Key, file.Value);
                }
                foreach (string file in removed)
                {
                    db.Cells.Remove(file.Substring(0, file.Length - BEngInterface.CubeFile.Length));
                }
                db.Changed();
                Engine.Store<Dictionary<string, string>>("imageresults")[db.Name] = "Loaded " + string.Join(", ", image.Keys) + " into " + db.Name + "; removed " + string.Join(", ", removed);
            }
        }

        /// <summary>
        /// Puts a language's globalization dictionary in place, dated now.
        /// </summary>
        public void AddGlobalizationDictionary(string language, byte[] dictionary)
        {
            lock (Engine.SyncRoot)
            {
                Engine.Store<Dictionary<string, TypedPair<byte[], DateTime>>>("globalization")[language] = new TypedPair<byte[], DateTime>(dictionary, DateTime.Now);
            }
        }

        /// <summary>
        /// The language's dictionary with its date when it is newer than the date asked; else an
        /// empty stream with the date asked.
        /// </summary>
        public GlobalizationDictionaryFileInfo CPS_GetGlobalizationDictionary(GlobalizationDictionaryRequest request)
        {
            lock (Engine.SyncRoot)
            {
                TypedPair<byte[], DateTime> stored;
                Engine.Store<Dictionary<string, TypedPair<byte[], DateTime>>>("globalization").TryGetValue(request.Language, out stored);
                bool newer = stored != null && stored.Second > request.LastUpdateDateTime;
                return new GlobalizationDictionaryFileInfo { Stream = new MemoryStream(newer ? stored.First : new byte[0]), LastUpdateDateTime = newer ? stored.Second : request.LastUpdateDateTime };
            }
        }
    }

    /// <summary>
    /// The capsule tree: its directories and the capsule files in it, by path, and the locks held
    /// on capsules, screens and capsule procedures.
    /// </summary>
    [Serializable]
    internal class CapsuleStore
    {
        public SortedSet<string> Directories { get; } = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, CapsuleFile> Files { get; } = new Dictionary<string, CapsuleFile>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The client instance holding each lock, and how many times it took it.
        /// </summary>
        public Dictionary<string, TypedPair<string, int>> Locks { get; } = new Dictionary<string, TypedPair<string, int>>(StringComparer.OrdinalIgnoreCase);

        public IEnumerable<string> Entries
        {
            get { return Directories.Concat(Files.Keys); }
        }

        /// <summary>
        /// Whether the path is the directory or under it.
        /// </summary>
        public static bool Within(string path, string directory)
        {
            return string.Equals(path, directory, StringComparison.OrdinalIgnoreCase) || path.StartsWith(directory.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A file of the capsule tree (a capsule or an uploaded file): its bytes, and for a capsule
    /// its tile, its screens (stream and modified time) and its media.
    /// </summary>
    [Serializable]
    internal class CapsuleFile
    {
        public byte[] Bytes { get; set; }
        public CapsuleTileProperties Tile { get; set; }
        public Dictionary<Guid, TypedPair<byte[], DateTime>> Screens { get; } = new Dictionary<Guid, TypedPair<byte[], DateTime>>();
        public Dictionary<Guid, byte[]> Media { get; } = new Dictionary<Guid, byte[]>();
    }
}
