/*
 * Drives a board connector from the workspace. It reads and replaces stored queries and
 * connections, logs an adapter in and out, lists tables and fields, and runs a query for rows, its
 * fields or a count. Each action forwards to one BEngInterface.Current method with a request from
 * ClientRequest.CreateRequest(DbName), and wraps the answer in a list, table, bool or string
 * wrapper. The two setters are the exception and return null. Actions with parameters create them
 * on first read of InputParams, but ServerFunctionCall reads the backing field directly. The
 * caller must therefore read or assign InputParams before calling it.
 */
using System.Collections.Generic;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Idx defaults to 0, so a protocol getter whose parameters were never filled asks for index 0.
    /// </summary>
    class IdxDataReaderParams : IInputParameters
    {
        public int Idx { get; set; }
    }

    class SetQueriesParams : IInputParameters
    {
        /// <summary>
        /// The list is sent to the engine as held; it is null until assigned.
        /// </summary>
        public List<BoardConnectorQuery> Queries { get; set; }
    }

    class SetConnectionsParams : IInputParameters
    {
        public List<BoardConnectorConnection> Connections { get; set; }
    }

    class AdapterQueryParams : IInputParameters
    {
        /// <summary>
        /// Shared by the execute, field-list and count actions, each of which casts to exactly this
        /// type.
        /// </summary>
        public BoardConnectorAdapter Adapter { get; set; }
        public BoardConnectorQuery Query { get; set; }
        public BoardConnectorConnection Connection { get; set; }
    }

    /// <summary>
    /// Has the same members as AdapterParams, but login casts to this type and logout to
    /// AdapterParams. Each action therefore needs its own exact type.
    /// </summary>
    class AdapterConnectionParams : IInputParameters
    {
        public BoardConnectorAdapter Adapter { get; set; }
        public BoardConnectorConnection Connection { get; set; }
    }

    /// <summary>
    /// Adds a table to the adapter and connection, for the field listing.
    /// </summary>
    class AdapterTableParams : IInputParameters
    {
        public BoardConnectorAdapter Adapter { get; set; }
        public BoardConnectorTable Table { get; set; }
        public BoardConnectorConnection Connection { get; set; }
    }

    class AdapterParams : IInputParameters
    {
        public BoardConnectorAdapter Adapter { get; set; }
        public BoardConnectorConnection Connection { get; set; }
    }

    /// <summary>
    /// Takes no parameters: InputParams always reads as null and assignments are discarded.
    /// </summary>
    class BoardConnectorGetQueriesAction : IServerAction
    {
        public IInputParameters InputParams { get { return null; } set { } }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The engine's list of queries is wrapped in GenerciListWrapper for the response.
            return new GenerciListWrapper<BoardConnectorQuery>(BEngInterface.Current.RED_BoardConnectorGetQueries(ClientRequest.CreateRequest(DbName)));
        }
    }

    class BoardConnectorSetQueriesAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new SetQueriesParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Any result of the engine call is dropped, and null is returned as the response.
            BEngInterface.Current.RED_BoardConnectorSetQueries(ClientRequest.CreateRequest(DbName), ((SetQueriesParams)m_InputParams).Queries);
            return null;
        }
    }

    class BoardConnectorGetConnectionsAction : IServerAction
    {
        /// <summary>
        /// Like the query getter, this has no parameters and wraps the engine's list in
        /// GenerciListWrapper.
        /// </summary>
        public IInputParameters InputParams { get { return null; } set { } }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new GenerciListWrapper<BoardConnectorConnection>(BEngInterface.Current.RED_BoardConnectorGetConnections(ClientRequest.CreateRequest(DbName)));
        }
    }

    class BoardConnectorSetConnectionsAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new SetConnectionsParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {

            // Same pattern as the query setter: the connections list goes as held, null if never
            // assigned, and null is returned.
            BEngInterface.Current.RED_BoardConnectorSetConnections(ClientRequest.CreateRequest(DbName), ((SetConnectionsParams)m_InputParams).Connections);
            return null;
        }
    }

    class BoardConnectorExecuteQueryAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterQueryParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {

            // The engine's result is wrapped in DataTableWrapper with both boolean arguments
            // passed as false.
            return new DataTableWrapper(
                BEngInterface.Current.RED_BoardConnectorExecuteQuery(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterQueryParams)m_InputParams).Adapter,
                    ((AdapterQueryParams)m_InputParams).Query,
                    ((AdapterQueryParams)m_InputParams).Connection
                ),
                false,false);
        }
    }

    class BoardConnectorQueryFieldsAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterQueryParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Takes the same adapter, query and connection as the execute action, but returns the
            // query's fields as a list of BoardConnectorField.
            return new GenerciListWrapper<BoardConnectorField>(
                BEngInterface.Current.RED_BoardConnectorQueryFields(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterQueryParams)m_InputParams).Adapter,
                    ((AdapterQueryParams)m_InputParams).Query,
                    ((AdapterQueryParams)m_InputParams).Connection
                )
            );
        }
    }

    class BoardConnectorLoginAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterConnectionParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The engine's boolean answer is wrapped in BoolWrapper. Adapter and Connection are
            // sent as set, null if left empty.
            return new BoolWrapper(
                BEngInterface.Current.RED_BoardConnectorLogin(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterConnectionParams)m_InputParams).Adapter,
                    ((AdapterConnectionParams)m_InputParams).Connection
                )
            );
        }
    }

    class BoardConnectorLogoutAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Mirrors login with the same two values, but reads them from an AdapterParams.
            return new BoolWrapper(
                BEngInterface.Current.RED_BoardConnectorLogout(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterParams)m_InputParams).Adapter,
                    ((AdapterParams)m_InputParams).Connection
                )
            );
        }
    }

    class BoardConnectorGetAllTablesAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // ToList copies the engine's result into a new List, which GenerciListWrapper is then
            // given.
            return new GenerciListWrapper<BoardConnectorTable>(BEngInterface.Current.RED_BoardConnectorGetAllTables(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterParams)m_InputParams).Adapter,
                    ((AdapterParams)m_InputParams).Connection
                ).ToList()
            );
        }
    }

    class BoardConnectorGetAllFieldsAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterTableParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Table selects whose fields are listed. As with tables, the result is copied into a
            // list before wrapping.
            return new GenerciListWrapper<BoardConnectorField>(
                BEngInterface.Current.RED_BoardConnectorGetAllFields(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterTableParams)m_InputParams).Adapter,
                    ((AdapterTableParams)m_InputParams).Table,
                    ((AdapterTableParams)m_InputParams).Connection
                ).ToList()
            );
        }
    }

    class BoardConnectorExecuteCountAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AdapterQueryParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Only the query's Statement is sent, not the whole query, so Query must be set: a
            // null Query throws NullReferenceException here. The count comes back as a string and
            // is wrapped in StringWrapper.
            return new StringWrapper(
                BEngInterface.Current.RED_BoardConnectorExecuteCount(
                    ClientRequest.CreateRequest(DbName),
                    ((AdapterQueryParams)m_InputParams).Adapter,
                    ((AdapterQueryParams)m_InputParams).Query.Statement,
                    ((AdapterQueryParams)m_InputParams).Connection
                )
            );
        }
    }

}
