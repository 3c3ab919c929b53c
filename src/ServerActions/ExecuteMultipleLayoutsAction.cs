/*
 * Sends several layouts of one screen to the engine in a single call. ExecuteMultipleLayoutParams
 * carries the shared filters and screen context, plus a Guid-keyed table of layout arguments and a
 * master Guid. The action turns these into one ClientRequestWithFilters for NET_LayoutToScreen.
 */
using System;
using BoardSharedStructures;
using BoardCommunicationLayer;
using BoardUtilities;


namespace BoardServerInterface.ServerActions
{
    class ExecuteMultipleLayoutParams : IInputParameters
    {
        #region Properties
        public string ScreenName { get; set; }
        public string CapsulePath { get; set; }
        public ClientFilters Filters { get; set; }
        public GenericSerializableHashtable<Guid, ExecuteLayoutArgument> Layouts { get; set; }
        public Guid CliLayMasterGuid { get; set; }
        public Guid ScreenID { get; set; }
        #endregion
    }

	/// <summary>
	/// Implements IServerAction directly rather than ServerActionWithSource, so
	/// ServerActionEngine.Execute never routes returned filters back to a source for this action.
	/// </summary>
	class ExecuteMultipleLayoutsAction : IServerAction
	{
		#region Private Data

        ExecuteMultipleLayoutParams m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get
			{
                // Creates empty params on first read; the setter rejects any other parameter type
                // with InvalidCastException.
                return m_InputParams ?? ( m_InputParams = new ExecuteMultipleLayoutParams() );
			}
			set
			{
                m_InputParams = (ExecuteMultipleLayoutParams)value;
			}
		}

        public IServerActionResponse ServerFunctionCall( string DbName )
		{
            var request = ClientRequestWithFilters.CreateRequest(DbName, 
                                                                 ((ExecuteMultipleLayoutParams)InputParams).Filters, 
                                                                 ((ExecuteMultipleLayoutParams)InputParams).ScreenName, 
                                                                 ((ExecuteMultipleLayoutParams)InputParams).CapsulePath,
                                                                 ((ExecuteMultipleLayoutParams)InputParams).ScreenID);

            request.TaskDescription = "Multiple Layouts";

            return BEngInterface.Current.NET_LayoutToScreen( request,
                                                             ((ExecuteMultipleLayoutParams)InputParams).Layouts,
                                                             ((ExecuteMultipleLayoutParams)InputParams).CliLayMasterGuid);
		}

		#endregion
	}
}
