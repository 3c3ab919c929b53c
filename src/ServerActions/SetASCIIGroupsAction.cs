/*
 * Sends the group list from GroupsParams to the engine's ASCII-groups setter and wraps its boolean
 * result in a BoolWrapper.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class SetASCIIGroupsAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new GroupsParams()); }
            set { m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Needs InputParams set or read beforehand, because the field is read without the lazy
            // getter.
            return new BoolWrapper(BEngInterface.Current.RED_SetAsciiGroups(ClientRequest.CreateRequest(DbName),((GroupsParams)m_InputParams).Groups));
        }
    }
}
