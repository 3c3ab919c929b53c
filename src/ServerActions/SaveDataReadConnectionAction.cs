/*
 * Sends the ProtocolConnection from SqlProtocolConnectionParams to the engine's save call and
 * wraps its boolean result in a BoolWrapper.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Create/updates the connection (protocol)
    /// </summary>
    class SaveDataReadConnectionAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new SqlProtocolConnectionParams()); }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the field directly, so InputParams must be set or read first; any other
            // parameter type throws InvalidCastException.
            return new BoolWrapper(BEngInterface.Current.RED_SqlSaveConnection(
                ClientRequest.CreateRequest(DbName), 
                ((SqlProtocolConnectionParams)m_InputParams).Connection));
        }
    }
}
