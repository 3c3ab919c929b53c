/*
 * Lists SQL tables for a connection, narrowed by a Filter string, and returns the engine's
 * response unwrapped; both values come from SqlConnectionWithFilterParams.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class GetDataReadSqlTablesListAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new SqlConnectionWithFilterParams()); }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The lazy getter means a never-set InputParams sends a null connection and a null
            // filter.
            return BEngInterface.Current.RED_GetSqlTables(
                ClientRequest.CreateRequest(DbName), 
                ((SqlConnectionWithFilterParams)InputParams).Connection,
                ((SqlConnectionWithFilterParams)InputParams).Filter);
        }
    }
}
