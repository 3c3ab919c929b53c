/*
 * Fetches one stored connection, identified by the Connection string in SqlConnectionParams, and
 * returns the engine's response without a wrapper.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Returns the connection (protocol) properties
    /// </summary>
    class GetDataReadConnectionAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new SqlConnectionParams()); }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {            
            // Uses the backing field directly, so InputParams must be assigned or read first or
            // this throws NullReferenceException.
            return BEngInterface.Current.RED_SqlGetConnection(
                ClientRequest.CreateRequest(DbName), 
                ((SqlConnectionParams)m_InputParams).Connection);
        }
    }
}
