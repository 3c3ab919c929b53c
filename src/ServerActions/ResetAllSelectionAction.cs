/*
 * Clears every selection on the engine through NET_SelectResetAll and takes no input values.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class ResetAllSelectionAction : ServerActionWithSource
	{
		#region Private Data

        private IInputParameters m_InputParams = null;

		#endregion

		#region ServerActionWithSource

        public override IInputParameters InputParams
		{
            get
            {
                // Unlike the other actions, this has no lazy default: it returns null until a
                // value is set, and it stores any value as is.
                return m_InputParams;
            }
            set
            {
                m_InputParams = value;
            }
        }

		#endregion

		#region IServerAction

		public override IServerActionResponse ServerFunctionCall( string DbName )
		{
            // Sends null filters and no screen context. Because this is a ServerActionWithSource,
            // Execute can route any filters returned in a SelectResponse back to the source.
            return BEngInterface.Current.NET_SelectResetAll( ClientRequestWithFilters.CreateRequest( DbName, null ) );
		}

		#endregion
	}
}
