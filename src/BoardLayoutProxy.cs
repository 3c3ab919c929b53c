/*
 * Batches layout executions for screen controls, sends them to the server on a background worker,
 * and reports each result back by control ID through two static events. Callers announce upcoming
 * layouts with AddRequest and then hand each one to AddLayout. Once the number stored matches the
 * number announced, the batch runs as a single-layout or multi-layout call, and the shared static
 * count and table are reset. While a batch runs, every child of its owner screens' page designer
 * is disabled, and it is re-enabled when the worker completes or fails. BoardLayoutDirectProxy
 * makes a similar multi-layout call synchronously and returns the responses and packed filters
 * instead of raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace BoardServerInterface
{
    using BoardBaseClasses;
    using BoardCommunicationLayer;
    using BoardSharedStructures;
    using BoardUtilities;
    using BoardUtilities.Exceptions;
    using BoardUtilities.Globalization;
    using PageDesigner;
    using ServerActions;

    public class BoardLayoutProxy
    {
        /// <summary>
        /// Guards the expected count and the pending table. AddRequest and AddLayout both take it,
        /// and the batch runners reset that state while AddLayout still holds it.
        /// </summary>
        private static object myLock = new object();

        /// <summary>
        /// How many layouts the current batch waits for before it runs. AddRequest raises it;
        /// repeats and empty-screen calls lower it; storing a layout forces it to at least 1; every
        /// run sets it back to 0.
        /// </summary>
        private static int m_ExpectedLayoutRequests;

        /// <summary>
        /// Layouts waiting to run, keyed by control ID. A new empty table replaces it after every
        /// run, so a running batch works from its own copy.
        /// </summary>
        private static GenericSerializableHashtable<Guid, ExecuteLayoutArgument> m_Layouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();

        public delegate void LayoutResponseReceivedHandler(LayoutResponseEventArgs args);

        /// <summary>
        /// Raised once per successful layout, with the server response and the control ID.
        /// </summary>
        public static event LayoutResponseReceivedHandler LayoutResponseReceived;

        /// <summary>
        /// Raised once per failed layout, with a null response and the control ID, plus a localized
        /// message wherever one is built.
        /// </summary>
        public static event LayoutResponseReceivedHandler LayoutFailed;

        /// <summary>
        /// Announces one more layout for the next batch, so it must come before the matching
        /// AddLayout. Example: three AddRequest calls followed by three AddLayout calls run one
        /// multi-layout batch when the third layout arrives.
        /// </summary>
        public static void AddRequest()
        {
            lock (myLock)
            {
                m_ExpectedLayoutRequests++;
            }
        }

        /// <summary>
        /// A call with an empty owner screen stores nothing and only withdraws one expected slot,
        /// which can complete a batch already waiting. Without a prior AddRequest the count is
        /// raised to 1, so the layout runs alone at once.
        /// </summary>
        public static void AddLayout(IBoardToolboxControlWithLayout control, Guid ownerScreenId, string dbName, CoreLayout originalCoreLayout, ClientFilters filters, bool dontApplyScreenFilters, bool ignoreMaster)
        {
            lock (myLock)
            {
                if (ownerScreenId == Guid.Empty)
                {
                    // Example: with 3 expected and 2 stored, this drops the expected count to 2,
                    // and the two stored layouts run together.
                    m_ExpectedLayoutRequests--;
                    // When it was the last one expected, the layouts already stored run now.
                    if (m_Layouts.Count > 1 && m_ExpectedLayoutRequests == m_Layouts.Count)
                    {
                        ExecuteMultipleLayouts(dbName, filters);
                    }
                    else if (m_Layouts.Count == 1 && m_ExpectedLayoutRequests == 1)
                    {
                        // A lone stored layout runs with its stored screen, DB name, layout and
                        // master selection, but with this call's filters and screen-filter flag.
                        Guid id = m_Layouts.Keys.First();
                        ExecuteSingleLayout(id, m_Layouts[id].OwnerScreen, m_Layouts[id].DBName, m_Layouts[id].Layout, filters, m_Layouts[id].MasterSelection, dontApplyScreenFilters);
                        m_Layouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();
                        m_ExpectedLayoutRequests = 0;
                    }
                    return;
                }

                // A repeat for the same control replaces the stored entry, and removing it also
                // drops one expected slot. Example: with 3 expected and control A stored, adding A
                // again leaves 1 stored and 2 expected.
                if (m_Layouts.ContainsKey(control.ID))
                {
                    m_Layouts.Remove(control.ID);
                    m_ExpectedLayoutRequests--;
                }

                // With ignoreMaster the layout runs without the screen's current master selection;
                // otherwise GetScreen must resolve the owner screen here.
                MasterSelection masterSelection = ignoreMaster ? null : BoardContext.Current.GetScreen(ownerScreenId).CurrentMasterSelection;

                // ATO tuner changes are applied now, when the layout is stored, while
                // master-selection changes are applied later on the worker.
                CoreLayout modifiedCoreLayout = CoreLayout.ModifyLayoutForATOTuners(originalCoreLayout, control);

                m_Layouts.Add(control.ID, new ExecuteLayoutArgument(dbName, ownerScreenId, modifiedCoreLayout, null, masterSelection));

                // Makes sure a layout stored without any announced request still reaches the run
                // check below.
                if (m_ExpectedLayoutRequests < 1)
                {
                    m_ExpectedLayoutRequests = 1;
                }

                if (m_ExpectedLayoutRequests == m_Layouts.Count)
                {
                    // ExecuteMultipleLayouts resets the table and count itself; the single path
                    // has to reset them here.
                    if (m_Layouts.Count > 1)
                    {
                        ExecuteMultipleLayouts(dbName, filters);
                    }
                    else
                    {
                        ExecuteSingleLayout(control.ID, ownerScreenId, dbName, modifiedCoreLayout, filters, masterSelection, dontApplyScreenFilters);
                        m_Layouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();
                        m_ExpectedLayoutRequests = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one layout on a background worker and reports it under the given control ID. The
        /// owner screen's page designer children are disabled before the worker starts, and both
        /// the completed and failed handlers re-enable them, so any new exit path must do the same.
        /// </summary>
        private static void ExecuteSingleLayout(Guid id, Guid ownerScreenId, string dbName, CoreLayout coreLayout, ClientFilters filters, MasterSelection masterSelection, bool dontApplyScreenFilters)
        {
            // Skipped when the screen does not exist or has no page designer; the same check is
            // repeated in both handlers before re-enabling.
            if (BoardContext.Current.DoesTheScreenExist(ownerScreenId) && BoardContext.Current.GetScreen(ownerScreenId).PageDesigner != null)
            {

                    BoardContext.Current.GetScreen(ownerScreenId).PageDesigner.AllChildren.ForEach(x =>
                                           {
                                               if (x != null)
                                               {
                                                   x.IsEnabled = false;
                                               }
                                           });
            }

            BoardBackgroundWorker<Guid, LayoutResponse> bw = new BoardBackgroundWorker<Guid, LayoutResponse>();

            // Master-selection changes are applied on the worker, and the result replaces the
            // captured coreLayout.
            bw.DoWork += (sender, e) =>
                {
                    coreLayout = CoreLayout.ModifyLayoutForMasterSelection(id, masterSelection, coreLayout, dbName, filters, true);
                    // The worker argument is the owner screen ID, so e.Argument serves as that
                    // screen for the action source and the screen name. With
                    // dontApplyScreenFilters the action source is null. A missing screen gives an
                    // empty name, and a missing capsule gives an empty path.
                    e.Result = BoardServerInterface.ExecuteLayoutToSpread(
                             coreLayout,
                             id,
                             dbName,
                             filters,
                             dontApplyScreenFilters ? null : new ActionSource(ContextType.SCREEN, e.Argument),
                             BoardContext.Current.DoesTheScreenExist(ownerScreenId) ? BoardContext.Current.GetScreen(e.Argument).ScreenName : string.Empty,
                             BoardContext.Current.CurrentCapsule == null ? string.Empty : BoardContext.Current.CurrentCapsule.Path,
                             ownerScreenId);
                };
            bw.RunWorkerCompleted += (sender, e) =>
                {
                    if (BoardContext.Current.DoesTheScreenExist(ownerScreenId) && BoardContext.Current.GetScreen(ownerScreenId).PageDesigner != null)
                    {
                            BoardContext.Current.GetScreen(ownerScreenId).PageDesigner.AllChildren.ForEach(x =>
                                                   {
                                                       if (x != null)
                                                       {
                                                           x.IsEnabled = true;
                                                       }
                                                   });
                        
                    }

                    // Raised with the same id that was passed in, so subscribers can match the
                    // response to their control.
                    if (LayoutResponseReceived != null)
                    {
                        LayoutResponseReceived(new LayoutResponseEventArgs(e.Result, id));
                    }
                };
            bw.RunWorkerFailed += (sender, e) =>
                {
                    if (BoardContext.Current.DoesTheScreenExist(ownerScreenId) && BoardContext.Current.GetScreen(ownerScreenId).PageDesigner != null)
                    {
                            BoardContext.Current.GetScreen(ownerScreenId).PageDesigner.AllChildren.ForEach(x =>
                                                   {
                                                       if (x != null)
                                                       {
                                                           x.IsEnabled = true;
                                                       }
                                                   });
                        
                    }

                    // Walks inward from the worker's error to the first BoardException, or to the
                    // innermost exception if there is none. A BoardException found this way is
                    // then repackaged by PackServerException.
                    var thrown = e.Error;
                    while (thrown.InnerException != null && !(thrown is BoardException))
                    {
                        thrown = thrown.InnerException;
                    }

                    if (thrown is BoardException)
                    {
                        thrown = ExceptionManagement.PackServerException(thrown, null);
                    }

                    if (LayoutFailed != null)
                    {
                        // Add the description of the inner most exception
                        // to distinguish between different exceptions returned by the server from expression building.
                        Exception inner = thrown;
                        // Finds the innermost exception of the possibly repackaged one. Its
                        // message is appended only when it differs from the outer exception: an
                        // outer "X" over an innermost "Y" gives the localized "X", a line break,
                        // then "Y".
                        while (inner.InnerException != null)
                        {
                            inner = inner.InnerException;
                        }
                        string builderMsg = string.Empty;
                        if (inner != thrown)
                        {
                            builderMsg = string.Format("\r\n{0}", inner.Message);
                        }

                        LayoutFailed(new LayoutResponseEventArgs(null, id, Localize.Me(thrown.Message) + builderMsg));
                    }
                };
            // Starts the worker with the owner screen ID as its argument.
            bw.RunWorkerAsync(ownerScreenId);
        }

        /// <summary>
        /// Runs every pending layout in one server call on a background worker, then clears the
        /// pending state. It is called only from AddLayout, under myLock. The synchronized server
        /// call is used when all layouts share dbName, and the general one otherwise; per-layout
        /// results are raised as events afterwards.
        /// </summary>
        private static void ExecuteMultipleLayouts(string dbName, ClientFilters filters)
        {
            Guid screenId;

            // Disables the children of every stored owner screen, skipping screens that no longer
            // exist or have no page designer.
            foreach (Guid key in m_Layouts.Keys)
            {
                screenId = m_Layouts[key].OwnerScreen;
                if (BoardContext.Current.DoesTheScreenExist(screenId) && BoardContext.Current.GetScreen(screenId).PageDesigner != null)
                {
                    BoardContext.Current.GetScreen(screenId).PageDesigner.AllChildren.ForEach(x =>
                        {
                            if (x != null)
                            {
                                x.IsEnabled = false;
                            }
                        });
                }
            }

            BoardBackgroundWorker<GenericSerializableHashtable<Guid, ExecuteLayoutArgument>, LayoutResult> bw = new BoardBackgroundWorker<GenericSerializableHashtable<Guid, ExecuteLayoutArgument>, LayoutResult>();

            // Decided before the worker starts, from the pending table as it is at this point.
            bool isSync = IsSyncronized(dbName, m_Layouts);
            // Kept for the failure handler, which has no result to read the batch from.
            var originalLayouts = m_Layouts.Clone();
            bw.DoWork += (sender, e) =>
                {
                    // The result carries the input batch, so the completion handler can map each
                    // result key back to its owner screen and DB name.
                    e.Result = new LayoutResult() { Layouts = e.Argument };
                    Guid ownerScreenID = Guid.Empty;
                    Guid masterGuid = Guid.Empty;
                    if (isSync)
                    {
                        // The synchronized path builds a separate table of modified layouts, all
                        // modified with the batch's shared filters.
                        GenericSerializableHashtable<Guid, CoreLayout> layouts = new GenericSerializableHashtable<Guid, CoreLayout>();
                        foreach (Guid key in e.Argument.Keys)
                        {
                            layouts.Add(key, CoreLayout.ModifyLayoutForMasterSelection(key, e.Argument[key].MasterSelection, e.Argument[key].Layout, e.Argument[key].DBName, filters, true));
                            // ownerScreenID ends up as the owner of the last layout iterated, and
                            // that screen's name is sent for the whole batch.
                            ownerScreenID = e.Argument[key].OwnerScreen;
                            // The master's ID is sent when the master's own layout is in the batch.
                            if (e.Argument[key].MasterSelection != null && e.Argument.ContainsKey(e.Argument[key].MasterSelection.MasterGuid))
                            {
                                masterGuid = e.Argument[key].MasterSelection.MasterGuid;
                            }
                        }

                        e.Result.Results = BoardServerInterface.ExecuteMultipleSyncLayoutToSpread(
                            dbName,
                            layouts,
                            filters,
                            BoardContext.Current.GetScreen(ownerScreenID).ScreenName,
                            BoardContext.Current.CurrentCapsule == null ? string.Empty : BoardContext.Current.CurrentCapsule.Path,
                            masterGuid,
                            ownerScreenID);
                    }
                    else
                    {
                        foreach (Guid key in e.Argument.Keys)
                        {
                            var layout = e.Argument[key];
                            ownerScreenID = layout.OwnerScreen;
                            // The general path writes each modified layout back into its argument
                            // entry, using that entry's own DB name and filters, and sends the
                            // argument table itself.
                            layout.Layout = CoreLayout.ModifyLayoutForMasterSelection(key, layout.MasterSelection, layout.Layout, layout.DBName, layout.Filters, true);
                            if (layout.MasterSelection != null && e.Argument.ContainsKey(layout.MasterSelection.MasterGuid))
                            {
                                masterGuid = layout.MasterSelection.MasterGuid;
                            }
                        }

                        e.Result.Results = BoardServerInterface.ExecuteMultipleLayoutToSpread(
                            dbName,
                            e.Argument,
                            filters,
                            BoardContext.Current.GetScreen(ownerScreenID).ScreenName,
                            BoardContext.Current.CurrentCapsule == null ? string.Empty : BoardContext.Current.CurrentCapsule.Path,
                            masterGuid,
                            ownerScreenID);
                    }
                };
            bw.RunWorkerCompleted += (sender, e) =>
                {

                    Guid ownerScreenId;
                    // Re-enables the owner screens of the layouts that returned a result, looked
                    // up through each result's key in the input batch.
                    foreach (var res in e.Result.Results.Values)
                    {
                        ownerScreenId = e.Result.Layouts[e.Result.Results.GetKey(res)].OwnerScreen;
                        if (BoardContext.Current.DoesTheScreenExist(ownerScreenId) && BoardContext.Current.GetScreen(ownerScreenId).PageDesigner != null)
                        {
                                BoardContext.Current.GetScreen(ownerScreenId).PageDesigner.AllChildren.ForEach(x =>
                                                                             {
                                                                                 if (x != null)
                                                                                 {
                                                                                     x.IsEnabled = true;
                                                                                 }
                                                                             });
                        }
                    }

                    if (isSync)
                    {
                        // for remote env all client filters need to be updated
                        foreach (var res in e.Result.Results.Values)
                        {
                            var layoutDbName = e.Result.Layouts[e.Result.Results.GetKey(res)].DBName;
                            // Each result is checked for new DD or security settings until the
                            // loop stops. The first result with initialized client filters and an
                            // existing owner screen updates the client filters, and the break ends
                            // the loop there, so later results are not checked.
                            ServerActionEngine.CheckServerResponseForNewDDOrSecuritySettings(layoutDbName, res);

                            ownerScreenId = e.Result.Layouts[e.Result.Results.GetKey(res)].OwnerScreen;
                            if (res.ClientFilters.IsInitialized && BoardContext.Current.DoesTheScreenExist(ownerScreenId))
                            {
                                ServerActionEngine.UpdateClientFilters(res.ClientFilters, res.ServerFilters, new ActionSource(ContextType.SCREEN, ownerScreenId));
                                break;
                            }
                        }
                    }
                    else
                    {
                        ownerScreenId = Guid.Empty;
                        // Filters from all responses are packed into one client/server pair and
                        // applied once, to the owner screen of the last result iterated, if that
                        // screen exists.
                        var filtersTuple = ClientFiltersExtension.PackFilters(e.Result.Results.Values.OfType<LayoutResponse>());
                        foreach (var res in e.Result.Results.Values)
                        {
                            var layoutDbName = e.Result.Layouts[e.Result.Results.GetKey(res)].DBName;
                            ServerActionEngine.CheckServerResponseForNewDDOrSecuritySettings(layoutDbName, res);

                            ownerScreenId = e.Result.Layouts[e.Result.Results.GetKey(res)].OwnerScreen;
                        }

                        if (BoardContext.Current.DoesTheScreenExist(ownerScreenId))
                        {
                            ServerActionEngine.UpdateClientFilters(filtersTuple.Item1, filtersTuple.Item2, new ActionSource(ContextType.SCREEN, ownerScreenId));
                        }
                    }

                    // Each result is reported separately. A non-None ErrorCode becomes a packed
                    // server exception whose localized message goes to LayoutFailed; any other
                    // result goes to LayoutResponseReceived.
                    foreach (var id in e.Result.Results.Keys)
                    {
                        if (e.Result.Results[id].ErrorCode != ErrorCode.None)
                        {
                            var serverException = new BoardServerException(e.Result.Results[id].ErrorCode);
                            var clientException = ExceptionManagement.PackServerException(serverException, null);
                            if (LayoutFailed != null)
                            {
                                LayoutFailed(new LayoutResponseEventArgs(null, id, Localize.Me(clientException.Message)));
                            }
                        }
                        else if (LayoutResponseReceived != null)
                        {
                            LayoutResponseReceived(new LayoutResponseEventArgs(e.Result.Results[id], id));
                        }
                    }
                };
            // On worker failure no results exist, so screens are re-enabled from the saved copy of
            // the batch.
            bw.RunWorkerFailed += (sender, e) =>
                {

                    Guid ownerScreenId;
                    foreach (var id in originalLayouts.Keys)
                    {
                        ownerScreenId = originalLayouts[id].OwnerScreen;
                        if (BoardContext.Current.DoesTheScreenExist(ownerScreenId) && BoardContext.Current.GetScreen(ownerScreenId).PageDesigner != null)
                        {
                            BoardContext.Current.GetScreen(ownerScreenId).PageDesigner.AllChildren.ForEach(x =>
                                                   {
                                                       if (x != null)
                                                       {
                                                           x.IsEnabled = true;
                                                       }
                                                   });
                        }
                    }

                    ////still only supporting single-spread on failed responses, but need 
                    ////to call LayoutFailed for all layoutIds since we don't know which ones fault vs. faulted by default
                    if (originalLayouts != null)
                    {
                        // With more than one layout, each one is retried alone through
                        // ExecuteSingleLayout with screen filters applied, so each gets its own
                        // success or failure event.
                        if (originalLayouts.Count > 1)
                        {
                            foreach (var key in originalLayouts.Keys)
                            {
                                ExecuteSingleLayout(key, originalLayouts[key].OwnerScreen, originalLayouts[key].DBName, originalLayouts[key].Layout, originalLayouts[key].Filters, originalLayouts[key].MasterSelection, false);
                            }
                        }
                        else
                        {
                            // A single layout gets LayoutFailed with no message. The worker error
                            // is then rethrown if present, so the message box shows only when
                            // there is no error object.
                            foreach (var key in originalLayouts.Keys)
                            {
                                LayoutFailed(new LayoutResponseEventArgs(null, key));
                            }

                            if (e != null && e.Error != null)
                            {
                                throw e.Error;
                            }

                            BoardMessageBox.Show("Layout execution failed.", "Server Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                };
            // The worker gets its own copy of the table, so layouts added after the reset below
            // start a new batch.
            bw.RunWorkerAsync(m_Layouts.Clone());
            m_Layouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();
            m_ExpectedLayoutRequests = 0;
        }

        /// <summary>
        /// True when every entry's DBName equals dbname under string.Equals, which compares
        /// ordinally; an empty table also gives true.
        /// </summary>
        public static bool IsSyncronized(string dbname, GenericSerializableHashtable<Guid, ExecuteLayoutArgument> layout)
        {
            return layout.Values.Cast<ExecuteLayoutArgument>().All(arg => dbname.Equals(arg.DBName));
        }

    }

    /// <summary>
    /// Pairs a batch's inputs with the server's results, both keyed by the same control IDs.
    /// </summary>
    public sealed class LayoutResult
    {
        public GenericSerializableHashtable<Guid, ExecuteLayoutArgument> Layouts;

        public GenericSerializableHashtable<Guid, LayoutResponse> Results;
    }

    /// <summary>
    /// This is basically a copy of BoardLayoutProxy, but executes layouts directly
    /// instead of using background workers.
    /// </summary>
    public class BoardLayoutDirectProxy
    {
        /// <summary>
        /// Execute layout(s) synchronously output layout results and filters.
        /// </summary>
        public BoardLayoutDirectProxyResult DirectlyExecuteLayouts(List<DirectlyExecLayoutArg> layouts, ClientFilters filters, MasterSelection masterSelection, string screenName, string capsulePath, Guid ScreenID)
        {
            // Null or empty input returns a result whose three properties are all null, without
            // calling the server.
            if (layouts == null || layouts.Count == 0)
            {
                return new BoardLayoutDirectProxyResult();
            }

            GenericSerializableHashtable<Guid, ExecuteLayoutArgument> tmpLayouts = new GenericSerializableHashtable<Guid, ExecuteLayoutArgument>();

            // The DB name for the call comes from the first layout; each entry still carries its
            // own layout's DB name.
            string dbName = null;
            foreach (var layout in layouts)
            {
                if (dbName == null)
                {
                    dbName = layout.originalCoreLayout.DatabaseName;
                }
                // Here master-selection changes come before the ATO tuner changes, the reverse of
                // the order used by AddLayout and the background workers.
                CoreLayout cLayout = CoreLayout.ModifyLayoutForMasterSelection(layout.control.ID, masterSelection, layout.originalCoreLayout, layout.originalCoreLayout.DatabaseName, filters, true);
                cLayout = CoreLayout.ModifyLayoutForATOTuners(cLayout, layout.control);
                // The owner screen is empty, so no screen is looked up, disabled or re-enabled.
                tmpLayouts.Add(layout.control.ID, new ExecuteLayoutArgument(cLayout.DatabaseName, Guid.Empty, cLayout, null, masterSelection));
            }

            // Always uses the general multi-layout call, even for one layout, and blocks the
            // caller until the server returns. The master GUID is sent whenever a master selection
            // is given, whether or not the master is among the layouts.
            GenericSerializableHashtable<Guid, LayoutResponse> res = BoardServerInterface.ExecuteMultipleLayoutToSpread(dbName, tmpLayouts, filters, screenName, capsulePath, masterSelection == null ? Guid.Empty : masterSelection.MasterGuid, ScreenID);

            // Packs the filters the same way as the general path of ExecuteMultipleLayouts, into
            // one client/server pair.
            var tmpFilters = ClientFiltersExtension.PackFilters(res.Values.OfType<LayoutResponse>());

            return new BoardLayoutDirectProxyResult()
            {
                layoutResponses = res,
                clientFilters = tmpFilters.Item1,
                serverFilters = tmpFilters.Item2,
            };
        }

    }

    /// <summary>
    /// Output of DirectlyExecuteLayouts; all three properties are null when no layouts were passed.
    /// </summary>
    public class BoardLayoutDirectProxyResult
    {
        public GenericSerializableHashtable<Guid, LayoutResponse> layoutResponses { get; set; }

        public ClientFilters clientFilters { get; set; }

        public ServerFilters serverFilters { get; set; }
    }

    /// <summary>
    /// One input for DirectlyExecuteLayouts. The control's ID keys both the layout and its result
    /// and is used for the ATO tuner changes, while originalCoreLayout supplies the layout and its
    /// DatabaseName.
    /// </summary>
    public class DirectlyExecLayoutArg
    {
        public IBoardToolboxControlWithLayout control { get; set; }

        public CoreLayout originalCoreLayout { get; set; }
    }
}
