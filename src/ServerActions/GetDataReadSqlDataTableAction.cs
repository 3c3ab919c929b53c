/*
 * Asks the engine for a SQL data table for the Protocol held in ODBCDataReaderParams, and returns
 * it in a DataTableWrapper with both flags true.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class GetDataReadSqlDataTableAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new ODBCDataReaderParams()); }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the field directly, so InputParams must be assigned or read before this call.
            System.Data.DataTable res = BEngInterface.Current.RED_GetSqlDataTable(ClientRequest.CreateRequest(DbName), ((ODBCDataReaderParams)m_InputParams).Protocol);
            return new DataTableWrapper(res, true, true);
        }
    }
}
