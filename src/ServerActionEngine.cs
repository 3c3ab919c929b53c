/*
 * Runs a server action for a named database and applies what the response carries back to client
 * state. Execute calls the action's ServerFunctionCall inside diagnostic tracing and rethrows any
 * exception in the form packed by ExceptionManagement. For ServerResponse results outside the
 * server process, it installs a newer data dictionary and any security settings. For
 * SelectResponse results of actions that have a source, the returned filters go to the matching
 * screen or procedure runner, and a screen's refreshable controls are then refreshed on the UI
 * thread. filtersLock is shared by every filter update, so only one runs at a time.
 */
using System;
using System.Linq;
using BoardUtilities;
using BoardSharedStructures;
using BoardServerInterface.ServerActions;
using BoardBaseClasses;
using System.Windows.Threading;
using System.Windows;
using ViewModelUtils;
using GalaSoft.MvvmLight.Messaging;

namespace BoardServerInterface
{
	public class ServerActionEngine
	{
        /// <summary>
        /// Serializes filter updates on screens and procedure runners across threads. It is held
        /// only around the update itself, not during the UI refresh.
        /// </summary>
        private static readonly object filtersLock = new object();

        #region Internal Interface( BoardServerInterface.cs only )

		/// <summary>
		/// Returns null without tracing or calling the action when DbName is null or empty. The
		/// data dictionary check runs before any filter update, so a response carrying both is
		/// applied in that order.
		/// </summary>
		internal static IServerActionResponse Execute( IServerAction action, string DbName )
		{
            if ( String.IsNullOrEmpty( DbName ) )
            {
                return null;
            }

			BoardDiagnostic.TraceEnter( );
            BoardDiagnostic.TraceEnter( "ServerFunctionCall" );

			IServerActionResponse response = null;
			try
			{
				response = action.ServerFunctionCall( DbName );
			}
			catch ( Exception e )
			{
				throw ExceptionManagement.PackServerException( e );
			}
			finally
			{
				// In the finally block, so the named trace is closed whether the call returns or
				// throws.
				BoardDiagnostic.TraceExit( "ServerFunctionCall" );
			}
            // A null response skips all post-processing; the outer trace is closed before
            // returning.
            if ( response == null )
            {
                BoardDiagnostic.TraceExit( );
                return (null) ;
            }

            if ( response is ServerResponse )
            {
                // Skipped inside the server process itself; only clients apply the data dictionary
                // and security settings carried by the response.
                if ( !BoardContext.Current.IsServer )
                {
                    CheckServerResponseForNewDDOrSecuritySettings( DbName, ( ServerResponse )response );
                }

                if ( response is SelectResponse )
                {
                    SelectResponse selResp = ( SelectResponse )response;
                    if ( action is ServerActionWithSource )
                    {
                        ServerActionWithSource serverActionWithSource = ( ServerActionWithSource )action;
                        // Filters are applied only when the action names a source and the server
                        // returned initialized client filters; otherwise the response is returned
                        // unchanged.
                        if ( ( serverActionWithSource.Source != null ) &&
                            ( selResp.ClientFilters.IsInitialized ) )
                        {
                            UpdateClientFilters( selResp.ClientFilters, selResp.ServerFilters, serverActionWithSource.Source );
                        }
                    }
                }
            }

            BoardDiagnostic.TraceExit( );

			return response;
		}
        #endregion

        #region Public operation
        //CheckServerResponseForNewDDOrSecuritySettings
        public static void CheckServerResponseForNewDDOrSecuritySettings(string DbName, ServerResponse serverResp)
        {
                // The version comparison and the cache write both happen under DDLock, so they
                // form one step with respect to other holders of that lock. Example: cached
                // version 5 and response version 6 updates the cache and broadcasts, while a
                // response at version 5 changes nothing. Security settings are applied whenever
                // present, independently of the dictionary version.
                lock ( BoardContext.DDLock )
                {
                    if ( ( serverResp.DD != null ) &&
                        ( serverResp.DD.CacheVersion != BoardContext.Current.GetCacheVersion( DbName ) ) )
                    {
                        // Entity and cube groups are assigned before the dictionary is cached and
                        // broadcast, so cache readers and message subscribers receive it with
                        // groups already set.
                        serverResp.DD.AssignEntityGroups( );
                        serverResp.DD.AssignCubesGroups( );
                        BoardDiagnostic.TraceDataDictionaryUpdate( DbName, serverResp.DD );
                        BoardServerInterface.UpdateCache( serverResp.DD, DbName );

                        Messenger.Default.Send( new UpdatedDataDictionaryMessage(DbName, serverResp.DD) );
                    }

                    if ( serverResp.DbSecuritySettings != null )
                    {
                        BoardContext.Current.SetDbSecuritySettings( DbName, serverResp.DbSecuritySettings );
                    }
                }
        }


        #endregion

		#region Private Implementation

        /// <summary>
        /// A source with an empty ID is treated like no source. A SCREEN source whose screen exists
        /// gets its filters updated and its controls refreshed. Any other source, including a
        /// SCREEN whose screen no longer exists, is looked up first among client procedure runners
        /// and then among server-side ones, and is ignored if neither holds it.
        /// </summary>
        public static void UpdateClientFilters( ClientFilters filters, ServerFilters serverFilters, ActionSource source )
		{
            if ( ( source == null ) ||
                ( source.ID == Guid.Empty ) )
            {
                //// We don't have a source, action doesn't depends on any ScreenID 
                return;
            }

            if ( ( source.ContextType == ContextType.SCREEN ) &&
                ( BoardContext.Current.DoesTheScreenExist( source.ID ) ) )
            {
                lock ( filtersLock )
                {
                    BoardContext.Current.GetScreen( source.ID ).UpdateFilters( filters, serverFilters );
                }
                // Called after the lock is released, so the synchronous UI-thread dispatch does
                // not happen while filtersLock is held.
                RefreshAtFunctionsAndIRefreshableControls(source.ID, filters, serverFilters);
                return;
            }

            lock ( filtersLock )
            {
                if ( BoardContext.Current.ProcedureRunnersContext.Contains( source.ID ) )
                {
                    //// Client procedure
                    BoardContext.Current.ProcedureRunnersContext.GetClientProcedureRunner( source.ID ).Context.UpdateClientFilters( filters );
                }
                else if ( BoardContext.Current.ProcedureRunnersContext.ServerSideProcedureRunners.ContainsKey( source.ID ) )
                {
                    //// Server procedure
                    BoardContext.Current.ProcedureRunnersContext.ServerSideProcedureRunners[source.ID].Context.UpdateClientFilters( filters );
                }
            }
		}

        /// <summary>
        /// Does nothing when there is no WPF Application or when the context is a proxy service.
        /// </summary>
        private static void RefreshAtFunctionsAndIRefreshableControls(Guid screenID, ClientFilters filters, ServerFilters serverFilters)
        {
            if ( ( Application.Current != null ) 
                 && !( BoardContext.Current.IsProxyService ) )
            {
                // Dispatcher.Invoke blocks the caller until the refresh has run on the UI thread
                // at Loaded priority.
                Application.Current.Dispatcher.Invoke( DispatcherPriority.Loaded, new DispatcherOperationCallback( delegate( Object o )
                {
                    RefreshAtFunctionsAndIRefreshableControlsDelegate(screenID, filters, serverFilters);
                    return null;
                } ), null );
            }
        }

        /// <summary>
        /// Checks the screen again because this runs later, on the UI thread, and the screen may
        /// have been removed in the meantime. It refreshes refreshable children, then refreshable
        /// containers, then string substitution controls, then template controls. Nothing happens
        /// without a current capsule or page designer.
        /// </summary>
        private static void RefreshAtFunctionsAndIRefreshableControlsDelegate(Guid screenID, ClientFilters filters, ServerFilters serverFilters)
        {
            if ( BoardContext.Current.CurrentCapsule != null )
            {
                if ( BoardContext.Current.DoesTheScreenExist( screenID ) )
                {
                    Screen screen = BoardContext.Current.GetScreen( screenID );
                    if ( screen.PageDesigner != null )
                    {
                        foreach ( IRefreshableControl control in screen.PageDesigner.AllChildren.OfType<IRefreshableControl>( ) )
                        {
                            control.Refresh( filters, serverFilters );
                        }

                        foreach ( IRefreshableControl control in Utils.GetAllContainers( screen.PageDesigner.Children ).OfType<IRefreshableControl>( ) )
                        {
                            control.Refresh( filters, serverFilters );
                        }

                        screen.PageDesigner.RefreshStringSubstitutionControls( );


                        foreach ( IRefreshableControl control in screen.PageDesigner.ScreenTemplateControls.OfType<IRefreshableControl>( ) )
                        {
                            control.Refresh( filters, serverFilters );
                        }
                    }
                }
            }
        }

		#endregion
	}	
}
