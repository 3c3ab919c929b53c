/*
 * Asks the engine to create a SQL table for a cube version over a connection, passing every field
 * of SqlCreateTableParams, and wraps the returned strings in a GenericArrayWrapper.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class SqlCreateTableAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new SqlCreateTableParams()); }
            set { m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Each argument re-casts the field, which is read directly, so InputParams must be set
            // or read first; the four booleans and DateFormat pass through unchecked.
            return new GenericArrayWrapper<string>(BEngInterface.Current.RED_SqlCreateTable(
                ClientRequest.CreateRequest(DbName),
                ((SqlCreateTableParams)m_InputParams).Cube, 
                ((SqlCreateTableParams)m_InputParams).CubeVersion, 
                ((SqlCreateTableParams)m_InputParams).Connection, 
                                ((SqlCreateTableParams)m_InputParams).User_id,
                                ((SqlCreateTableParams)m_InputParams).Date_Created,
                                ((SqlCreateTableParams)m_InputParams).Date_Modified,
                                ((SqlCreateTableParams)m_InputParams).Date_Custom,
                                ((SqlCreateTableParams)m_InputParams).DateFormat));               
        }
    }
}
