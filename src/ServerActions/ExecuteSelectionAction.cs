/*
 * Applies a keep selection on the engine through NET_SelectKeep, sending only the selections and
 * pages of the given filters together with a cross-sparsity entity index.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class ExecuteSelectionAction : ServerActionWithSource
	{
		#region Private Data

		ExecuteSelectionParams m_InputParams;

		#endregion

		#region ServerActionWithSource

        public override IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new ExecuteSelectionParams( ) );
			}
			set
			{
                m_InputParams = ( ExecuteSelectionParams )value;
			}
		}

		#endregion

		#region IServerAction

		public override IServerActionResponse ServerFunctionCall( string DbName )
		{
            // Builds a new ClientFilters from just Selections and Pages, so Filters must be set.
            // The request carries no screen name, capsule path or screen ID.
            ClientFilters filtersToSend = new ClientFilters( ( ( ExecuteSelectionParams )InputParams ).Filters.Selections, ( ( ExecuteSelectionParams )InputParams ).Filters.Pages );
            return BEngInterface.Current.NET_SelectKeep( ClientRequestWithFilters.CreateRequest( DbName, filtersToSend ),
                                                         ( ( ExecuteSelectionParams )InputParams ).CrossSparsityEntityIdx  
                                                       );
		}

		#endregion
	}
}
