using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Returns the list of connections (protocols) saved on Board to extract data
    /// </summary>
    class GetDataReadConnectionsListAction : IServerAction
    {
        /// <summary>
        /// Holds the parameters assigned by the caller. The getter falls back to an empty
        /// IdxDataReaderParams when none were assigned.
        /// </summary>
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = value; }
            get { return m_InputParams ?? (m_InputParams = new IdxDataReaderParams()); }
        }

        /// <summary>
        /// Returns the saved connection names wrapped as a string array. The input parameters are
        /// not read.
        /// </summary>
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new GenericArrayWrapper<string>(BEngInterface.Current.RED_GetConnectionsList(ClientRequest.CreateRequest(DbName), null));
        }
    }
}
