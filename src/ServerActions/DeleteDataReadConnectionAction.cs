/*
 * Removes a stored data-read connection identified by the Connection string in
 * SqlConnectionParams, and wraps the engine's returned string array in a GenericArrayWrapper.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Removes connection (protocol) from Board repository
    /// </summary>
    class DeleteDataReadConnectionAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set            
            { 
                m_InputParams = value; 
            }
            get
            {
                return m_InputParams ?? (m_InputParams = new SqlConnectionParams());
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the backing field directly, so InputParams must be set or read first, and any
            // other parameter type throws InvalidCastException here.
            return new GenericArrayWrapper<string>(BEngInterface.Current.RED_SqlRemoveConnection(
                ClientRequest.CreateRequest(DbName),
                ((SqlConnectionParams)m_InputParams).Connection));
        }
    }
}
