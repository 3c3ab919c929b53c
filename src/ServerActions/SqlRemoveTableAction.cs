/*
 * Drops a SQL table over a connection: SqlRemoveTableParams adds the table to the connection
 * string, and the action wraps the engine's boolean result.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class SqlRemoveTableParams : SqlConnectionParams
    {
        public string Table { get; set; }
    }

    class SqlRemoveTableAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new SqlRemoveTableParams()); }
            set { m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The field is read directly, so InputParams must be set or read first.
            return new BoolWrapper(BEngInterface.Current.RED_SqlRemoveTable(
                ClientRequest.CreateRequest(DbName),
                ((SqlRemoveTableParams)m_InputParams).Connection,
                ((SqlRemoveTableParams)m_InputParams).Table));
        }
    }
}
