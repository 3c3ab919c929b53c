/*
 * Holds one connection string and serves as the base of the other SQL parameter classes.
 */
namespace BoardServerInterface.ServerActions
{
    class SqlConnectionParams : IInputParameters
    {
        public string Connection { get; set; }
    }
}
