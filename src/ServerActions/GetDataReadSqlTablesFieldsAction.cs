/*
 * Requests the fields of the given SQL tables over one connection, using the Connection string and
 * Tables array from SqlTablesFieldsParams, and wraps the returned strings.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class GetDataReadSqlTablesFieldsAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new SqlTablesFieldsParams()); }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Going through the property turns unset parameters into an empty
            // SqlTablesFieldsParams, so a null connection and null tables reach the engine.
            return new GenericArrayWrapper<string>(BEngInterface.Current.RED_GetSqlTableFields(
                ClientRequest.CreateRequest(DbName),
                ((SqlTablesFieldsParams)InputParams).Connection,
                ((SqlTablesFieldsParams)InputParams).Tables));
        }
    }
}
