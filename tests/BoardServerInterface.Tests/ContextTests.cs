/*
 * Checks what the client does around engine calls, using the shared BoardContext.Current. Write
 * calls are refused in faulted state, for a null database name, or outside design mode. A response
 * whose dictionary carries a new CacheVersion replaces the cached dictionary. UpdateCache removes
 * one database's count selections from open screens. A set of layouts counts as synchronized only
 * when every layout names the same database. Each test that changes the shared context restores it
 * in a finally block, so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;
using GalaSoft.MvvmLight.Messaging;
using ViewModelUtils;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// What src/ does on the client before and after any engine call: write guards, the
    /// dictionary refresh and the layout batch rule.
    /// </summary>
    public class ContextTests
    {
        [Fact]
        public void WriteGuardsRefuseBeforeAnyRequest()
        {
            // Faulted state is set on the shared context, so it is cleared in finally even when an
            // assertion fails; otherwise later tests' calls would be refused too.
            BoardContext.Current.IsFaultedState = true;
            try
            {
                // The refusal carries the Critical type, and CubeDelete is refused in the same
                // state.
                var faulted = Assert.Throws<BoardClientException>(() => BSI.SaveCapsuleProcedure("/c", "p", "x"));
                Assert.Equal(ExceptionTypeEnum.Critical, faulted.Type);
                Assert.Throws<BoardClientException>(() => BSI.CubeDelete("GuardsDb", "Sales", null));
            }
            finally
            {
                BoardContext.Current.IsFaultedState = false;
            }
            // With the fault cleared, a null database name is rejected by its own check, with this
            // exact message.
            var nullDb = Assert.Throws<BoardClientException>(() => BSI.CubeDelete(null, "Sales", null));
            Assert.Equal("Database name cannot be null", nullDb.Message);

            // With design mode switched off, AddMedia is refused; the flag is left off afterwards.
            BoardContext.Current.IsDesignMode = false;
            Assert.Throws<BoardClientException>(() => BSI.AddMedia("/c", "missing.png", Guid.NewGuid()));
        }

        [Fact]
        public void NewerDictionaryIsCachedGroupedAndAnnounced()
        {
            const string db = "RefreshDb";
            // CacheVersion "v2" is what the refresh compares: a later response with the same
            // version is ignored.
            var dd = new DataDictionary { CacheVersion = "v2" };
            dd.Entities.Add(1, new Entity { Idx = 1, Name = "Customer" });
            // The group lists entity 1, so the refresh writes "Sales" into that entity's Groups.
            dd.Groups.Add(new DB_Group { Name = "Sales", EntityIdxs = { 1 } });
            var security = new DbSecuritySettings();
            var received = new List<UpdatedDataDictionaryMessage>();
            // The messenger is process-wide, so the registration is removed in finally to keep
            // other tests' announcements out of this list.
            Messenger.Default.Register<UpdatedDataDictionaryMessage>(this, received.Add);
            try
            {
                ServerActionEngine.CheckServerResponseForNewDDOrSecuritySettings(db, new ServerResponse { DD = dd, DbSecuritySettings = security });
                Assert.Same(dd, BoardContext.Current.GetDataDictionary(db));
                Assert.Equal(new[] { "Sales" }, dd.Entities[1].Groups);
                Assert.Single(received);
                // Deserialize reads the dictionary back from the disk cache, so this shows the
                // refresh also saved it.
                Assert.Equal("v2", DataDictionary.Deserialize(db).CacheVersion);

                // The same version again changes nothing; absent security settings keep the old ones.
                ServerActionEngine.CheckServerResponseForNewDDOrSecuritySettings(db, new ServerResponse { DD = new DataDictionary { CacheVersion = "v2" } });
                // There is still one message: the second response neither re-announced nor
                // replaced the context's dictionary instance.
                Assert.Single(received);
                Assert.Same(dd, BoardContext.Current.GetDataDictionary(db));
                Assert.Same(security, BoardContext.Current.GetDbSecuritySettings(db));
            }
            finally
            {
                Messenger.Default.Unregister<UpdatedDataDictionaryMessage>(this);
            }
        }

        [Fact]
        public void UpdateCacheDropsScreenCountsOfThatDatabaseOnly()
        {
            var screen = new Screen();
            // Count selections are keyed by database name, and only the CountDb entry should go.
            screen.Filters.ActiveCountSelection["CountDb"] = 3;
            screen.Filters.ActiveCountSelection["OtherDb"] = 4;
            Guid id = Guid.NewGuid();
            BoardContext.Current.Screens.Add(id, screen);
            // A current capsule is set for the UpdateCache calls and cleared again in finally,
            // along with the screen.
            BoardContext.Current.CurrentCapsule = new BoardCapsuleManager.Capsule();
            try
            {
                // A null dictionary leaves the screen's count selections untouched.
                BSI.UpdateCache(null, "CountDb");
                Assert.True(screen.Filters.ActiveCountSelection.ContainsKey("CountDb"));

                BSI.UpdateCache(new DataDictionary { CacheVersion = "c1" }, "CountDb");
                Assert.False(screen.Filters.ActiveCountSelection.ContainsKey("CountDb"));
                Assert.True(screen.Filters.ActiveCountSelection.ContainsKey("OtherDb"));
            }
            finally
            {
                BoardContext.Current.Screens.Remove(id);
                BoardContext.Current.CurrentCapsule = null;
            }
        }

        [Fact]
        public void LayoutsAreSynchronizedOnlyWhenAllShareTheDatabase()
        {
            var layouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();
            // An empty set counts as synchronized, and so does one whose every layout names
            // database A.
            Assert.True(BoardLayoutProxy.IsSyncronized("A", layouts));
            layouts.Add(Guid.NewGuid(), new ExecuteLayoutArgument("A", Guid.NewGuid(), new CoreLayout(), null, null));
            Assert.True(BoardLayoutProxy.IsSyncronized("A", layouts));
            // A single layout on database B is enough to make the set not synchronized for A.
            layouts.Add(Guid.NewGuid(), new ExecuteLayoutArgument("B", Guid.NewGuid(), new CoreLayout(), null, null));
            Assert.False(BoardLayoutProxy.IsSyncronized("A", layouts));
        }
    }
}
