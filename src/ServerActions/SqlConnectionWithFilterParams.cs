/*
 * Adds a filter string to the connection parameters for table-listing requests.
 */
namespace BoardServerInterface.ServerActions
{
    class SqlConnectionWithFilterParams : SqlConnectionParams
    {
        public string Filter { get; set; }
    }
}
