/*
 * Exercises the two layout runners against small test databases. BoardLayoutProxy is fed through
 * static calls: each AddRequest announces one more expected layout, and AddLayout supplies one.
 * Results arrive through the static LayoutResponseReceived and LayoutFailed events, raised from a
 * background worker, so tests register a collector and block until enough events have come in.
 * Tests register a screen whose page designer holds a disabled control, and check that a finished
 * batch re-enables it and fills the screen's filters. BoardLayoutDirectProxy instead returns its
 * results from the call itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BoardBaseClasses;
using BoardSharedStructures;
using PageDesigner;
using Xunit;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// The layout batching for screens: BoardLayoutProxy runs its batches on a background
    /// worker and reports through its events; BoardLayoutDirectProxy runs them at once.
    /// </summary>
    public class LayoutProxyTests
    {
        /// <summary>
        /// A minimal layout-owning control: it has only a fresh ID, which the events report back as
        /// ControlId.
        /// </summary>
        private class Control : IBoardToolboxControlWithLayout
        {
            public Guid ID { get; } = Guid.NewGuid();
        }

        /// <summary>
        /// Collects the proxy's events until disposed.
        /// </summary>
        private sealed class Events : IDisposable
        {
            public readonly List<LayoutResponseEventArgs> Received = new List<LayoutResponseEventArgs>();
            public readonly List<LayoutResponseEventArgs> Failed = new List<LayoutResponseEventArgs>();

            /// <summary>
            /// The handlers are added in the constructor and removed in Dispose, which limits
            /// collection to one using block; the events are static, so a leftover handler would
            /// gather later tests' results.
            /// </summary>
            public Events()
            {
                BoardLayoutProxy.LayoutResponseReceived += OnReceived;
                BoardLayoutProxy.LayoutFailed += OnFailed;
            }

            private void OnReceived(LayoutResponseEventArgs args)
            {
                // Events come from the worker thread, so the lock guards the lists and PulseAll
                // wakes WaitFor.
                lock (this) { Received.Add(args); Monitor.PulseAll(this); }
            }

            private void OnFailed(LayoutResponseEventArgs args)
            {
                lock (this) { Failed.Add(args); Monitor.PulseAll(this); }
            }

            public void WaitFor(int count)
            {
                lock (this)
                {
                    // Received and failed events both count, so WaitFor(2) returns after one of
                    // each, as in the batch test.
                    while (Received.Count + Failed.Count < count)
                    {
                        // Each wait is bounded to 20 seconds, so a timeout fails the test instead
                        // of hanging it.
                        Assert.True(Monitor.Wait(this, 20000), "no layout event");
                    }
                }
            }

            public void Dispose()
            {
                BoardLayoutProxy.LayoutResponseReceived -= OnReceived;
                BoardLayoutProxy.LayoutFailed -= OnFailed;
            }
        }

        private static void WithScreen(Action<Guid, Screen, DesignerControl> test)
        {
            // The control starts disabled so a test can see a finished batch enable it.
            var control = new DesignerControl { IsEnabled = false };
            var screen = new Screen { ScreenName = "Sales", PageDesigner = new BoardPageDesigner { AllChildren = { control } } };
            Guid id = Guid.NewGuid();
            BoardContext.Current.Screens.Add(id, screen);
            try
            {
                test(id, screen, control);
            }
            finally
            {
                // The screen is removed in finally so it does not stay in the shared context.
                BoardContext.Current.Screens.Remove(id);
            }
        }

        [Fact]
        public void LoneLayoutRunsAtOnceAfterDroppedAndReplacedOnes()
        {
            const string db = "ProxyLoneDb";
            TestDatabase.Create(db, 1, 2, 0, 4);
            WithScreen((id, screen, designerControl) =>
            {
                using (var events = new Events())
                {
                    var control = new Control();
                    CoreLayout unknown = TestDatabase.Layout(db);
                    unknown.Blocks[0].CubeName = "Costs";
                    ClientFilters filters = AnalysisTests.Selected(db, TestDatabase.Customer, 2);

                    // Three expected; one without owner screen is dropped, a second for the same
                    // control replaces the first: the batch is then complete with one layout.
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    // Guid.Empty has no owner screen, so this layout is dropped, yet it still
                    // counts toward the three expected.
                    BoardLayoutProxy.AddLayout(new Control(), Guid.Empty, db, TestDatabase.Layout(db), filters, false, false);
                    BoardLayoutProxy.AddLayout(control, id, db, unknown, filters, false, false);
                    // No event yet: the batch waits for its third layout, and the Costs layout
                    // never reports because the next one replaces it.
                    Assert.Empty(events.Received);
                    BoardLayoutProxy.AddLayout(control, id, db, TestDatabase.Layout(db), filters, false, false);
                    events.WaitFor(1);

                    Assert.Equal(control.ID, events.Received.Single().ControlId);
                    // The filters select customer 2, whose value comes out as 4.
                    Assert.Equal(new[] { 4.0 }, AnalysisTests.Values(events.Received[0].Response));
                    // The screen now holds the very filters object that was passed in.
                    Assert.Same(filters, screen.Filters);
                    Assert.True(designerControl.IsEnabled);

                    // Without AddRequest a layout runs alone at once.
                    BoardLayoutProxy.AddLayout(control, id, db, TestDatabase.Layout(db), null, true, false);
                    // Null filters give all three customers: 1+2 is 3, 0+4 is 4, and the third has
                    // 0.
                    events.WaitFor(2);
                    Assert.Equal(new[] { 3.0, 4.0, 0.0 }, AnalysisTests.Values(events.Received[1].Response));
                }
            });
        }

        [Fact]
        public void BatchOnOneDatabaseReportsEachLayoutOnItsOwn()
        {
            const string db = "ProxyBatchDb";
            TestDatabase.Create(db, 1, 2, 0, 4);
            WithScreen((id, screen, designerControl) =>
            {
                using (var events = new Events())
                {
                    Control failing = new Control(), working = new Control();
                    CoreLayout unknown = TestDatabase.Layout(db);
                    unknown.Blocks[0].CubeName = "Costs";
                    ClientFilters filters = AnalysisTests.Selected(db, TestDatabase.Customer, 1);
                    // The failing layout's screen has no page designer.
                    Guid bare = Guid.NewGuid();
                    BoardContext.Current.Screens.Add(bare, new Screen { ScreenName = "Bare" });

                    // The last request expected has no owner screen: the stored layouts run then.
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    // The failing layout names cube Costs and belongs to the bare screen.
                    BoardLayoutProxy.AddLayout(failing, bare, db, unknown, filters, false, false);
                    BoardLayoutProxy.AddLayout(working, id, db, TestDatabase.Layout(db), filters, false, false);
                    BoardLayoutProxy.AddLayout(new Control(), Guid.Empty, db, TestDatabase.Layout(db), filters, false, false);
                    // Two events are expected, one failure and one response; the owner-less third
                    // layout reports nothing.
                    events.WaitFor(2);
                    BoardContext.Current.Screens.Remove(bare);

                    Assert.Equal(failing.ID, events.Failed.Single().ControlId);
                    // The failure event comes with an error message.
                    Assert.False(string.IsNullOrEmpty(events.Failed[0].ErrorMessage));
                    Assert.Equal(working.ID, events.Received.Single().ControlId);
                    // Customer 1 is selected, and 1+2 gives 3.
                    Assert.Equal(new[] { 3.0 }, AnalysisTests.Values(events.Received[0].Response));
                    Assert.True(designerControl.IsEnabled);
                }
            });
        }

        [Fact]
        public void FailedBatchRerunsEachLayoutAndKeepsTheNextBatch()
        {
            const string db = "ProxyRerunDb";
            TestDatabase.Create(db, 1, 2, 0, 4);
            WithScreen((id, screen, designerControl) =>
            {
                using (var events = new Events())
                {
                    Control first = new Control(), second = new Control(), third = new Control(), fourth = new Control();
                    ClientFilters filters = AnalysisTests.Selected(db, TestDatabase.Customer, 2);

                    // The screen of the first batch is closed, so the batch call fails and each of
                    // its layouts runs again on its own while the next batch is gathered.
                    Guid closed = Guid.NewGuid();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddLayout(first, closed, db, TestDatabase.Layout(db), null, false, true);
                    BoardLayoutProxy.AddLayout(second, closed, db, TestDatabase.Layout(db), null, false, true);
                    // The next batch is announced right after the first batch's second layout,
                    // before waiting on any event.
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddLayout(third, id, db, TestDatabase.Layout(db), filters, false, false);
                    // The first batch's two layouts report on their own, while the second batch
                    // still waits for its second layout.
                    events.WaitFor(2);
                    BoardLayoutProxy.AddLayout(fourth, id, db, TestDatabase.Layout(db), filters, false, false);
                    // The fourth layout completes the second batch, bringing the total to four
                    // events.
                    events.WaitFor(4);

                    Assert.Equal(new[] { first, second, third, fourth }.Select(c => c.ID).OrderBy(g => g), events.Received.Select(e => e.ControlId).OrderBy(g => g));
                    // The first layout ran with null filters and gives all three customers; the
                    // fourth ran with customer 2 selected and gives only 4.
                    Assert.Equal(new[] { 3.0, 4.0, 0.0 }, AnalysisTests.Values(events.Received.Single(e => e.ControlId == first.ID).Response));
                    Assert.Equal(new[] { 4.0 }, AnalysisTests.Values(events.Received.Single(e => e.ControlId == fourth.ID).Response));
                }
            });
        }

        [Fact]
        public void BatchOnSeveralDatabasesRunsEachOnItsOwnAndPacksTheFilters()
        {
            const string db = "ProxyMixedDb";
            const string other = "ProxyMixedOtherDb";
            TestDatabase.Create(db, 1, 2);
            TestDatabase.Create(other, 0, 5);
            WithScreen((id, screen, designerControl) =>
            {
                using (var events = new Events())
                {
                    Control first = new Control(), second = new Control();
                    ClientFilters filters = AnalysisTests.Selected(db, TestDatabase.Customer, 1);
                    // One filters object carries selections for both databases.
                    filters.Selections[other] = AnalysisTests.Selected(other, TestDatabase.Customer, 1).Selections[other];

                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddRequest();
                    BoardLayoutProxy.AddLayout(first, id, db, TestDatabase.Layout(db), filters, false, false);
                    // The two layouts of this batch name different databases.
                    BoardLayoutProxy.AddLayout(second, id, other, TestDatabase.Layout(other), filters, false, false);
                    events.WaitFor(2);

                    Assert.Equal(new[] { 3.0 }, AnalysisTests.Values(events.Received.Single(e => e.ControlId == first.ID).Response));
                    Assert.Equal(new[] { 5.0 }, AnalysisTests.Values(events.Received.Single(e => e.ControlId == second.ID).Response));
                    // The screen's filters end up with selections for both databases, packed into
                    // one object.
                    Assert.Equal(new[] { db, other }, screen.Filters.Selections.Keys.OrderBy(k => k));
                    Assert.True(designerControl.IsEnabled);
                }
            });
        }

        [Fact]
        public void DirectProxyRunsTheLayoutsAtOnce()
        {
            const string db = "ProxyDirectDb";
            TestDatabase.Create(db, 1, 2, 0, 4);
            var proxy = new BoardLayoutDirectProxy();
            // Null layouts give null responses.
            Assert.Null(proxy.DirectlyExecuteLayouts(null, null, null, "s", "c", Guid.Empty).layoutResponses);

            Control first = new Control(), second = new Control();
            CoreLayout products = TestDatabase.Layout(db);
            // The second layout takes Product as its row entity.
            products.RowEntityIdx = TestDatabase.Product;
            var layouts = new List<DirectlyExecLayoutArg>
            {
                new DirectlyExecLayoutArg { control = first, originalCoreLayout = TestDatabase.Layout(db) },
                new DirectlyExecLayoutArg { control = second, originalCoreLayout = products },
            };
            BoardLayoutDirectProxyResult result = proxy.DirectlyExecuteLayouts(layouts, AnalysisTests.Selected(db, TestDatabase.Customer, 2), null, "s", "c", Guid.Empty);

            Assert.Equal(new[] { 4.0 }, AnalysisTests.Values(result.layoutResponses[first.ID]));
            // With customer 2 selected, the products give 0 and 4.
            Assert.Equal(new[] { 0.0, 4.0 }, AnalysisTests.Values(result.layoutResponses[second.ID]));
            // The returned filters still select customer 2.
            Assert.Equal(new[] { 2 }, AnalysisTests.Idxs(result.clientFilters.Selections[db].Items, TestDatabase.Customer));
        }
    }
}
