/*
 * Builds one filtered request for the screen and passes a Guid-keyed table of core layouts, with a
 * master Guid, to NET_LayoutToScreenSync. Because it is a ServerActionWithSource,
 * ServerActionEngine.Execute can route the filters of a SelectResponse it returns to the action's
 * source.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
	class ExecuteMultipleSyncLayoutsAction : ServerActionWithSource
	{
		#region Private Data

        ExecuteMultipleSyncLayoutParams m_InputParams;

		#endregion

		#region ServerActionWithSource

        public override IInputParameters InputParams
		{
			get
			{
                // Created empty on first read; the setter accepts only
                // ExecuteMultipleSyncLayoutParams.
                return m_InputParams ?? (m_InputParams = new ExecuteMultipleSyncLayoutParams());
			}
			set
			{
                m_InputParams = (ExecuteMultipleSyncLayoutParams)value;
			}
		}

		#endregion

		#region IServerAction

        public override IServerActionResponse ServerFunctionCall(string DbName)
		{
            var request = ClientRequestWithFilters.CreateRequest(DbName, 
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).Filters, 
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).ScreenName, 
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).CapsulePath,
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).ScreenID);

            // Same label as ExecuteMultipleLayoutsAction, so this description alone does not tell
            // the two apart.
            request.TaskDescription = "Multiple Layouts";

			return BEngInterface.Current.NET_LayoutToScreenSync( request,
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).Layouts,
                                                                 ((ExecuteMultipleSyncLayoutParams)InputParams).CliLayMasterGuid);

        }

		#endregion
	}
}
