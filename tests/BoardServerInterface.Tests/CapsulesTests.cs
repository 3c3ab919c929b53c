/*
 * Exercises the server interface's capsule-related calls from start to finish against the shared
 * process-wide context: directory trees, capsule save, rename and lock counting, procedure locks,
 * screen versioning, media caching, write guards in user, design and faulted modes, database
 * images, globalization dictionaries and server checks. Each test uses its own top-level path or
 * database names, so the tests can share one store without clashing. Two helpers switch a context
 * value around an action and put it back in a finally block. As a result, a failing assertion
 * cannot leave design mode on or the client identity swapped for the next test. The tests that set
 * other context fields restore them the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BoardBaseClasses;
using BoardCapsuleManager;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Capsules, screens, media, database images, globalization dictionaries and server checks,
    /// each path under its own directory.
    /// </summary>
    public class CapsulesTests
    {
        /// <summary>
        /// Runs the action with the context's design-mode flag set, which the write calls for
        /// screens, media and capsule files check. Afterward the flag is cleared rather than
        /// restored to its earlier value, even if the action throws, so it must not be nested
        /// inside code that expects design mode to stay on.
        /// </summary>
        private static void InDesignMode(Action action)
        {
            BoardContext.Current.IsDesignMode = true;
            try
            {
                action();
            }
            finally
            {
                BoardContext.Current.IsDesignMode = false;
            }
        }

        /// <summary>
        /// Runs the action under a fresh random instance ID, so the server sees a different client.
        /// Lock conflicts are provoked this way. The current ID is saved first and put back in
        /// finally, so the outer client keeps the locks it took.
        /// </summary>
        private static void AsAnotherClient(Action action)
        {
            string instance = BoardContext.Current.InstanceUniqueID;
            BoardContext.Current.InstanceUniqueID = Guid.NewGuid().ToString();
            try
            {
                action();
            }
            finally
            {
                BoardContext.Current.InstanceUniqueID = instance;
            }
        }

        /// <summary>
        /// Follows one capsule through save, rename, locking and directory changes, checking the
        /// tree the server returns after each structural call.
        /// </summary>
        [Fact]
        public void CapsulesAreStoredRenamedLockedAndShownAsATree()
        {
            // The empty directory is made first so that the later tree check sees both Empty and
            // Plan under Tree.
            BSI.MakeDirectory("/Tree/Empty");
            BSI.SaveCapsule(new Capsule { Path = "/Tree/Sales", Databases = { "Old", "Other" } });
            // A second save at a path already taken is refused with a client exception instead of
            // replacing the stored capsule.
            Assert.Throws<BoardClientException>(() => BSI.SaveCapsule(new Capsule { Path = "/Tree/Sales" }));
            // A database rename keeps the list order: Old becomes New in first place, and Other
            // stays second.
            BSI.RenameCapsuleDatabases("/Tree/Sales", new List<RenameDatabaseName> { new RenameDatabaseName { OldName = "Old", NewName = "New" } });
            Assert.Equal(new[] { "New", "Other" }, BSI.GetCapsule("/Tree/Sales").Databases);
            // An unknown path yields null rather than an exception.
            Assert.Null(BSI.GetCapsule("/Tree/Missing"));

            BSI.SaveCapsuleTileProperties("/Tree/Sales", new CapsuleTileProperties { Title = "Sales 2024" });
            // Moving the capsule carries its tile properties to the new path, and the tree then
            // shows a Plan directory holding it.
            BSI.RenameCapsule("/Tree/Sales", "/Tree/Plan/Sales");
            Assert.Equal("Sales 2024", BSI.GetCapsuleTileProperties("/Tree/Plan/Sales").Title);
            Assert.Equal("/Tree/Plan/Sales", BSI.GetCapsule("/Tree/Plan/Sales").Path);

            // Locks count per client: the same client locking twice gets 1 and then 2, and another
            // client is refused while the count is above zero.
            Assert.Equal(1, BSI.LockCapsule("/Tree/Plan/Sales"));
            Assert.Equal(2, BSI.LockCapsule("/Tree/Plan/Sales"));
            AsAnotherClient(() => Assert.Throws<BoardClientException>(() => BSI.LockCapsule("/Tree/Plan/Sales")));
            // Two unlocks are needed to bring the count back to zero. Only then can another client
            // lock, and its count starts again at 1.
            BSI.UnlockCapsule("/Tree/Plan/Sales");
            BSI.UnlockCapsule("/Tree/Plan/Sales");
            AsAnotherClient(() => Assert.Equal(1, BSI.LockCapsule("/Tree/Plan/Sales")));
            // A procedure lock is keyed by capsule and procedure. Another client asking for the
            // same one is refused until the first client unlocks it.
            BSI.LockCapsuleProcedure("/Tree/Plan/Sales", "Load", "Loads", DateTime.Now);
            AsAnotherClient(() => Assert.Throws<BoardClientException>(() => BSI.LockCapsuleProcedure("/Tree/Plan/Sales", "Load", "Loads", DateTime.Now)));
            BSI.UnlockCapsuleProcedure("/Tree/Plan/Sales", "Load", "Loads");

            // Subdirectories come back in the order Empty, Plan, so index 1 below is Plan, and its
            // capsules are listed by full path.
            FullSelectableDirectory tree = BSI.GetCapsulesTree().Directories.Single(d => d.Name == "Tree");
            Assert.Equal(new[] { "Empty", "Plan" }, tree.Directories.Select(d => d.Name));
            Assert.Equal(new[] { "/Tree/Plan/Sales" }, tree.Directories[1].Capsules);
            // The full tree also carries each directory's path.
            Assert.Equal("/Tree/Plan", BSI.GetFullCapsulesTree().Directories.Single(d => d.Name == "Tree").Directories[1].Path);
            Assert.Contains(BSI.GetCapsulesTreeIgnorePreferences().Directories, d => d.Name == "Tree");
            // The tree that ignores preferences still lists Tree under the BEngOnly licence. The
            // licence is reset to None in finally so that later tests see the default.
            BoardContext.Current.AssignedLicenseType = Security.LicenseType.BEngOnly;
            try
            {
                Assert.Contains(BSI.GetCapsulesTreeIgnorePreferences().Directories, d => d.Name == "Tree");
            }
            finally
            {
                BoardContext.Current.AssignedLicenseType = Security.LicenseType.None;
            }

            // A directory rename returns the new tree and rewrites the paths of the capsules
            // beneath it, so the capsule is then found under Budget.
            tree = BSI.RenameDirectory("/Tree/Plan", "/Tree/Budget").Directories.Single(d => d.Name == "Tree");
            Assert.Equal(new[] { "/Tree/Budget/Sales" }, tree.Directories.Single(d => d.Name == "Budget").Capsules);
            Assert.Equal("/Tree/Budget/Sales", BSI.GetCapsule("/Tree/Budget/Sales").Path);
            // Deleting the only capsule in Budget also drops that directory, leaving just Empty.
            tree = BSI.DeleteCapsule("/Tree/Budget/Sales").Directories.Single(d => d.Name == "Tree");
            Assert.Equal(new[] { "Empty" }, tree.Directories.Select(d => d.Name));
            // Deleting Tree removes it along with its empty subdirectory.
            Assert.DoesNotContain(BSI.DeleteDirectory("/Tree").Directories, d => d.Name == "Tree");
        }

        [Fact]
        public void ScreensAreStoredWithTheirTimeAndLockedAgainstOlderCopies()
        {
            Guid screen = Guid.NewGuid();
            // The capsule's screen list maps the GUID to the name Main, and the size lookup below
            // goes by that name.
            BSI.SaveCapsule(new Capsule { Path = "/Screens/Capsule", ScreenList = new GenericSerializableHashtable<Guid, string> { { screen, "Main" } } });
            // Saving a screen is a design-mode action.
            InDesignMode(() => BSI.SaveScreen(screen, new MemoryStream(Encoding.UTF8.GetBytes("first")), "/Screens/Capsule"));
            DateTime opened;
            // GetScreen returns the stored bytes and, through the out parameter, the modification
            // time, which equals the round-trip string that GetScreenModifiedDate returns.
            Assert.Equal("first", Encoding.UTF8.GetString(((MemoryStream)BSI.GetScreen("/Screens/Capsule", screen, out opened)).ToArray()));
            Assert.Equal(opened, DateTime.Parse(BSI.GetScreenModifiedDate("/Screens/Capsule", screen), null, System.Globalization.DateTimeStyles.RoundtripKind));
            // The size is the stored byte count: five for the UTF-8 text first.
            Assert.Equal(5, new BoardServerService().GetScreenSize("/Screens/Capsule", "Main"));

            // A lock carries the time the screen was opened, and another client cannot take it
            // while it is held.
            BSI.LockScreen("/Screens/Capsule", screen, opened);
            AsAnotherClient(() => Assert.Throws<BoardClientException>(() => BSI.LockScreen("/Screens/Capsule", screen, opened)));
            BSI.UnlockScreen("/Screens/Capsule", screen);
            // With no newer save since that time, the version check passes without throwing.
            BSI.CheckScreenHasNewVersion("/Screens/Capsule", screen, opened);
            InDesignMode(() => BSI.SaveScreen(screen, new MemoryStream(Encoding.UTF8.GetBytes("second")), "/Screens/Capsule"));
            // After a second save, the old opened time is out of date, so both the version check
            // and a lock taken with it are refused.
            Assert.Throws<BoardClientException>(() => BSI.CheckScreenHasNewVersion("/Screens/Capsule", screen, opened));
            Assert.Throws<BoardClientException>(() => BSI.LockScreen("/Screens/Capsule", screen, opened));

            InDesignMode(() => BSI.DeleteScreen("/Screens/Capsule", screen, ScreenType.Standard));
            // A deleted screen reads back as an empty stream and an empty modified-date string.
            Assert.Equal(0, BSI.GetScreen("/Screens/Capsule", screen, out opened).Length);
            Assert.Equal(string.Empty, BSI.GetScreenModifiedDate("/Screens/Capsule", screen));
        }

        [Fact]
        public void MediaGoesFromAFileToTheServerAndIntoTheMediaCache()
        {
            Guid media = Guid.NewGuid();
            string file = Path.Combine(Path.GetTempPath(), media + "-logo.png");
            // The server writes fetched media into MediaCache under the temp directory, named by
            // the GUID plus the source file's extension.
            string cached = Path.Combine(Path.GetTempPath(), "MediaCache", media + ".png");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            try
            {
                BSI.SaveCapsule(new Capsule { Path = "/Media/Capsule" });
                InDesignMode(() => BSI.AddMedia("/Media/Capsule", file, media));
                BSI.GetMedia("/Media/Capsule", media);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(cached));

                // The cache file is removed first, so the next fetch shows whether the server
                // still has the media: after the delete, nothing is written.
                File.Delete(cached);
                BSI.DeleteMedia("/Media/Capsule", media);
                BSI.GetMedia("/Media/Capsule", media);
                Assert.False(File.Exists(cached));
            }
            finally
            {
                // Both files are deleted in finally, and File.Delete does not throw when one is
                // already gone.
                File.Delete(file);
                File.Delete(cached);
            }
        }

        [Fact]
        public void WriteGuardsOfScreensMediaAndCapsuleFiles()
        {
            Guid standard = Guid.NewGuid(), linking = Guid.NewGuid();
            // The context's screen table gives each GUID its type, which the save guard reads.
            // Both entries are removed in finally.
            BoardContext.Current.Screens.Add(standard, new Screen { ScreenType = ScreenType.Standard });
            BoardContext.Current.Screens.Add(linking, new Screen { ScreenType = ScreenType.LinkingPage });
            string file = Path.GetTempFileName(), local = Path.GetTempFileName();
            File.WriteAllText(file, "capsule file");
            File.WriteAllText(local, "kept");
            try
            {
                BSI.SaveCapsule(new Capsule { Path = "/Guards/Capsule" });
                // User mode: only linking pages and forced media pass.
                Assert.Throws<BoardClientException>(() => BSI.SaveScreen(standard, new MemoryStream(), "/Guards/Capsule"));
                // Outside design mode, a linking page may still be saved.
                BSI.SaveScreen(linking, new MemoryStream(new byte[] { 7 }), "/Guards/Capsule");
                // Deletion is judged by the type passed in, so the same linking page is refused
                // when the call names it Standard.
                Assert.Throws<BoardClientException>(() => BSI.DeleteScreen("/Guards/Capsule", linking, ScreenType.Standard));
                BSI.DeleteScreen("/Guards/Capsule", linking, ScreenType.LinkingPage);
                Assert.Throws<BoardClientException>(() => BSI.AddMedia("/Guards/Capsule", file, Guid.NewGuid()));
                // The trailing true lets media be added outside design mode.
                BSI.AddMedia("/Guards/Capsule", file, Guid.NewGuid(), true);
                Assert.Throws<BoardClientException>(() => BSI.UploadCapsuleFile(file, "/Guards/File", true));
                Assert.Throws<BoardClientException>(() => BSI.DownloadCapsuleFile("/Guards/Capsule", local));
                Assert.Throws<BoardClientException>(() => BSI.CopyCapsuleFile("/Guards/Capsule", "/Guards/Copy"));
                // Deleting a print template goes through outside design mode as long as the state
                // is not faulted.
                BSI.DeletePrintTemplate("/Guards/Capsule", Guid.NewGuid());

                InDesignMode(() =>
                {
                    BSI.UploadCapsuleFile(file, "/Guards/File", false);
                    BSI.CopyCapsuleFile("/Guards/File", "/Guards/Copy");
                    // Copying a capsule path copies the capsule itself, which can then be read at
                    // the new path.
                    BSI.CopyCapsuleFile("/Guards/Capsule", "/Guards/CapsuleCopy");
                    Assert.Equal("/Guards/CapsuleCopy", BSI.GetCapsule("/Guards/CapsuleCopy").Path);
                    string downloaded = local + ".copy";
                    BSI.DownloadCapsuleFile("/Guards/Copy", downloaded);
                    Assert.Equal("capsule file", File.ReadAllText(downloaded));
                    File.Delete(downloaded);

                    // An existing local file is left as it is, and the user is told.
                    BSI.DownloadCapsuleFile("/Guards/Copy", local);
                    Assert.Equal("kept", File.ReadAllText(local));
                    Assert.Equal("The given file already exists.", BoardMessageBox.Shown.Last());
                });

                // In the faulted state even the calls allowed above are refused, including forced
                // media and a design-mode upload. The flag is cleared in finally.
                BoardContext.Current.IsFaultedState = true;
                try
                {
                    Assert.Throws<BoardClientException>(() => BSI.DeletePrintTemplate("/Guards/Capsule", Guid.NewGuid()));
                    Assert.Throws<BoardClientException>(() => BSI.AddMedia("/Guards/Capsule", file, Guid.NewGuid(), true));
                    Assert.Throws<BoardClientException>(() => BSI.DeleteMedia("/Guards/Capsule", Guid.NewGuid()));
                    InDesignMode(() => Assert.Throws<BoardClientException>(() => BSI.UploadCapsuleFile(file, "/Guards/Other", true)));
                }
                finally
                {
                    BoardContext.Current.IsFaultedState = false;
                }
            }
            finally
            {
                BoardContext.Current.Screens.Remove(standard);
                BoardContext.Current.Screens.Remove(linking);
                File.Delete(file);
                File.Delete(local);
            }
        }

        [Fact]
        public void DatabaseImageCarriesTheFilesAskedForIntoAnotherDatabase()
        {
            // Stale is defined only in the target and given one cell, so the image request below
            // asks for a file that the source lacks.
            TestDatabase.Create("ImageSource", 1, 2, 3, 4, 5, 6);
            TestDatabase.Create("ImageTarget", 9, 9);
            new BoardServerService().CubeDefine("ImageTarget", new Cube { Name = "Stale", EntityIdxs = { TestDatabase.Customer } },
                CubeVersionsCreationMode.DoNotAlignToTimeRange, null, false, false);
            BSI.UpdateCells(Guid.Empty, new List<SpreadCellChangedClass> { new SpreadCellChangedClass { CubeName = "Stale", Coordinates = { 1 }, NewValue = 1 } },
                TestDatabase.Layout("ImageTarget"), new ClientFilters(), null, null, null, false, false, Guid.Empty);
            // The list maps each file name to a pair whose First is positive for Sales.cube, and
            // it includes the dictionary.
            var files = BSI.TRPGetDbListOfFiles("ImageSource");
            Assert.Contains("Dictionary", files.Keys);
            Assert.True(files["Sales.cube"].First > 0);

            // Item1 is the path of the image file, which is deleted in finally. Item2 names the
            // requested files the source lacks, here Stale.cube, and applying the image removes
            // them from the target.
            var image = BSI.TRPDbImageGet("ImageSource", new List<string> { "Sales.cube", "Stale.cube" });
            try
            {
                Assert.Equal(new[] { "Stale.cube" }, image.Item2);
                BSI.TRPDbImageSet("ImageTarget", image.Item1, image.Item2);
            }
            finally
            {
                File.Delete(image.Item1);
            }
            // The result of an image set can be read only once: a second read gives null.
            Assert.Equal("Loaded Sales.cube into ImageTarget; removed Stale.cube", BSI.TRP_DbImageSetGetResult("ImageTarget"));
            Assert.Null(BSI.TRP_DbImageSetGetResult("ImageTarget"));
            Assert.DoesNotContain("Stale.cube", BSI.TRPGetDbListOfFiles("ImageTarget").Keys);
            // The target's layout now shows the source's Sales values.
            LayoutResponse layout = new BoardServerService().ExecuteLayout(TestDatabase.Layout("ImageTarget"), new ClientFilters(), null, Guid.Empty, null);
            Assert.Equal(new[] { 3.0, 7, 11 }, layout.Rows.Select(r => r.Values[0]));

            // The engine refuses an image of a database it does not have; the partial file goes.
            string[] before = Directory.GetFiles(".");
            Assert.Throws<BoardClientException>(() => BSI.TRPDbImageGet("NoSuchImageDatabase", null));
            // The working directory's file list is the same before and after, so no partial image
            // file remains.
            Assert.Equal(before, Directory.GetFiles("."));
        }

        [Fact]
        public void GlobalizationDictionaryComesOnlyWhenNewer()
        {
            // The dictionary is registered directly on the engine stream interface, with no save
            // call through the server.
            BEngStreamInterface.Current.AddGlobalizationDictionary("xx-Test", Encoding.UTF8.GetBytes("Save=Salva"));
            // Asking with DateTime.MinValue returns the content and its update time.
            GlobalizationDictionaryFileInfo newer = new BoardServerService().GetGlobalizationDictionary("xx-Test", DateTime.MinValue);
            Assert.Equal("Save=Salva", new StreamReader(newer.Stream).ReadToEnd());
            // Asking with that same time returns an empty stream but still reports the update
            // time.
            GlobalizationDictionaryFileInfo same = new BoardServerService().GetGlobalizationDictionary("xx-Test", newer.LastUpdateDateTime);
            Assert.Equal(0, same.Stream.Length);
            Assert.Equal(newer.LastUpdateDateTime, same.LastUpdateDateTime);
        }

        [Fact]
        public void ServerAnswersPingAndBenchmarks()
        {
            Assert.True(BSI.Ping());
            // The benchmark answer is a single line giving the dictionary count, the byte total
            // and the elapsed milliseconds.
            Assert.Matches(@"^\d+ dictionaries \(\d+ bytes\) copied in [\d.]+ ms$", BSI.ServerBenchmark());
            // The engine refuses an upload whose length differs from the one declared; zero sends none.
            BSI.NetworkBenchmark(64);
            // A zero size must also complete without an exception.
            BSI.NetworkBenchmark(0);
        }
    }
}
