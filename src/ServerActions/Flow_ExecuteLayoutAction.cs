/*
 * Executes a flow layout on the engine and returns its pivot-table response without a wrapper. The
 * filters from ExecuteFlowLayoutParams go into the request, and the layout, procedure name and
 * server-side procedure user name go to the call.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class Flow_ExecuteLayoutAction : ServerActionWithSource
    {        
        private ExecuteFlowLayoutParams m_InputParams;

        public override IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new ExecuteFlowLayoutParams()); }
            // The cast makes any other parameter type throw at assignment rather than when the
            // action runs.
            set { m_InputParams = (ExecuteFlowLayoutParams)value; }
        }

        public override IServerActionResponse ServerFunctionCall(string DbName)
        {           
            // Reads through the property, so an unset InputParams yields empty default parameters
            // instead of a null reference.
            ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest(DbName, ((ExecuteFlowLayoutParams)InputParams).Filters, null, null);
            request.CacheVersion = null;
            request.TaskDescription = "Layout";

            return BEngInterface.Current.FLW_LayoutToPivotTable(request, ((ExecuteFlowLayoutParams)InputParams).CoreLayout, ((ExecuteFlowLayoutParams)InputParams).ProcedureName,((ExecuteFlowLayoutParams)InputParams).ServerSideProcedureUserName);
        }
    }
}
