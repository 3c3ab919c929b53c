/*
 * Extends the connection parameters with the table names whose fields are requested.
 */
namespace BoardServerInterface.ServerActions
{
    class SqlTablesFieldsParams : SqlConnectionParams
    {
        public string[] Tables { get; set; }
    }
}
