/*
 * Runs a drill-through on the engine for the protocol index and client filters in
 * DrillThroughParams, and returns the resulting DataTable wrapped in a DataTableWrapper.
 */
using System.Data;
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class DrillThroughAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new DrillThroughParams()); }
            set { m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the field directly, so InputParams must be set or read beforehand; the third
            // engine argument is always false.
            DataTable drillThroughResult  = BEngInterface.Current.NET_DrillThrough(ClientRequestWithFilters.CreateRequest(DbName, ((DrillThroughParams)m_InputParams).Filters), ((DrillThroughParams)m_InputParams).ProtocolIdx, false);
            return new DataTableWrapper(drillThroughResult, true, false);
        }
    }
}
