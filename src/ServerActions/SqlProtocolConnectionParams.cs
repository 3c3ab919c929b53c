/*
 * Holds the ProtocolConnection object sent when a connection is saved.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class SqlProtocolConnectionParams : IInputParameters
    {
        public ProtocolConnection Connection { get; set; }        
    }
}
