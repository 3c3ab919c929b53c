/*
 * Sends a select-to request for one entity to the engine through NET_SelectTo, together with the
 * cross-sparsity flag.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class ExecuteSelectionToAction : ServerActionWithSource
	{
		#region Private Data

		ExecuteSelectionToParams m_InputParams;

		#endregion

	#region ServerActionWithSource

        public override IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new ExecuteSelectionToParams() );
			}
			set
			{
                m_InputParams = ( ExecuteSelectionToParams )value;
			}
		}

		#endregion

		#region IServerAction

		public override IServerActionResponse ServerFunctionCall( string DbName )
		{
            // Copies only Selections, not Pages, into the filters sent, so Filters must be
            // non-null. The request carries no screen context.
            ClientFilters filtersToSend = new ClientFilters() { Selections = ( ( ExecuteSelectionToParams )this.InputParams ).Filters.Selections };
			return BEngInterface.Current.NET_SelectTo( ClientRequestWithFilters.CreateRequest( DbName, filtersToSend ),
                                                        ( ( ExecuteSelectionToParams )this.InputParams ).EntityIdx,
                                                        ( ( ExecuteSelectionToParams )this.InputParams ).CrossSparsitySelect );
		}

		#endregion
	}
}
