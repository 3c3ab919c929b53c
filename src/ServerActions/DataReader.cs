/*
 * Reads, writes and removes data-read protocols, and lists or parses import files. Each action
 * forwards one call to BEngInterface.Current with a request built by ClientRequest.CreateRequest
 * from the database name. A caller takes InputParams, which is created on first read as the
 * action's own parameter type, fills it, then calls ServerFunctionCall. That method reads the
 * parameters back through the property and casts them. Get actions take only an index and return
 * the engine's response unwrapped. Set actions wrap an integer result in IntWrapper, removal wraps
 * a boolean in BoolWrapper, and the file list goes into a generic list wrapper.
 */
using System;
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// The setter stores any IInputParameters without a check, so a value of another type fails
    /// only at the cast in ServerFunctionCall, with InvalidCastException.
    /// </summary>
    class GetAsciiProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reading through the property means a call with no parameters set still runs. It uses
            // a new IdxDataReaderParams whose Idx is 0.
            return BEngInterface.Current.RED_GetAsciiProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }

    /// <summary>
    /// Same lazy IdxDataReaderParams and cast as GetAsciiProtocolAction; only the engine method
    /// differs.
    /// </summary>
    class GetSAPProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.RED_GetSAPProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }
    
    /// <summary>
    /// Same pattern again, reading by index through RED_GetBoardConnectorProtocol.
    /// </summary>
    class GetBoardConnectorProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.RED_GetBoardConnectorProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }

    /// <summary>
    /// Protocol and AsciiGroups go to the engine as two separate arguments. Both stay null until
    /// the caller sets them.
    /// </summary>
    class AsciiDataReaderParams : IInputParameters
    {
        public AsciiDataReadProtocol Protocol { get; set; }
        public List<BoardSharedStructures.DBManagement.DB_Group> AsciiGroups { get; set; }
    }

    /// <summary>
    /// The setter does no type check. ServerFunctionCall casts to AsciiDataReaderParams, so any
    /// other parameter type fails only when the call runs.
    /// </summary>
    class SetAsciiProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AsciiDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Both casts read the same cached instance, so Protocol and AsciiGroups come from one
            // parameter object. The engine's integer answer is wrapped in an IntWrapper.
            return new IntWrapper(
                BEngInterface.Current.RED_SetAsciiProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((AsciiDataReaderParams)InputParams).Protocol,
                    ((AsciiDataReaderParams)InputParams).AsciiGroups
                )
            );
        }
    }

    /// <summary>
    /// Has the same members as AsciiDataReaderParams but is a separate type.
    /// SetBoardConnectorProtocolAction casts to exactly this type, so an AsciiDataReaderParams
    /// assigned there fails the cast.
    /// </summary>
    class BoardConnectorDataReaderParams : IInputParameters
    {
        public AsciiDataReadProtocol Protocol { get; set; }
        public List<BoardSharedStructures.DBManagement.DB_Group> AsciiGroups { get; set; }
    }

    /// <summary>
    /// Reuses AsciiDataReaderParams rather than a type of its own, so the ASCII and SAP setters
    /// accept the same parameter object.
    /// </summary>
    class SetSAPProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AsciiDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new IntWrapper(
                BEngInterface.Current.RED_SetSAPProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((AsciiDataReaderParams)InputParams).Protocol,
                    ((AsciiDataReaderParams)InputParams).AsciiGroups
                )
            );
        }
    }

    class SetBoardConnectorProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            // The default here is BoardConnectorDataReaderParams, not AsciiDataReaderParams, even
            // though the protocol property has the same type.
            get { return this.m_InputParams ?? (this.m_InputParams = new BoardConnectorDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new IntWrapper(
                BEngInterface.Current.RED_SetBoardConnectorProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((BoardConnectorDataReaderParams)InputParams).Protocol,
                    ((BoardConnectorDataReaderParams)InputParams).AsciiGroups
                )
            );
        }
    }

    /// <summary>
    /// The group list is named ODBCGroups here and is passed after the protocol, as in the ASCII
    /// setter.
    /// </summary>
    class ODBCDataReaderParams : IInputParameters
    {
        public ODBCDataReadProtocol Protocol { get; set; }
        public List<BoardSharedStructures.DBManagement.DB_Group> ODBCGroups { get; set; }
    }

    class DrillThroughParams : IInputParameters
    {
        public Int32 ProtocolIdx  { get; set; }
        public ClientFilters Filters { get; set; }
    }


    /// <summary>
    /// Same shape as the ASCII setter: protocol and groups are read from one cached
    /// ODBCDataReaderParams, and the integer result goes into IntWrapper.
    /// </summary>
    class SetODBCProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new ODBCDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new IntWrapper(
                BEngInterface.Current.RED_SetOdbcProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((ODBCDataReaderParams)InputParams).Protocol,
                    ((ODBCDataReaderParams)InputParams).ODBCGroups
                )
            );
        }
    }

    /// <summary>
    /// Carries only a protocol, so the ROLAP setter sends no group list to the engine.
    /// </summary>
    class ROLAPDataReaderParams : IInputParameters
    {
        public ROLAPDataReadProtocol Protocol { get; set; }
    }

    class SetROLAPProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new ROLAPDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Only the request and the protocol are passed; a protocol left unset goes as null.
            return new IntWrapper(
                BEngInterface.Current.RED_SetRolapProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((ROLAPDataReaderParams)InputParams).Protocol
                )
            );
        }
    }

    /// <summary>
    /// The group list is named Groups here, but it is passed in the same position as in the other
    /// setters.
    /// </summary>
    class DTDataReaderParams : IInputParameters
    {
        public DrillThroughDataReadProtocol Protocol { get; set; }
        public List<BoardSharedStructures.DBManagement.DB_Group> Groups { get; set; }
    }

    class SetDTProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new DTDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new IntWrapper(
                BEngInterface.Current.RED_SetDTProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((DTDataReaderParams)InputParams).Protocol,
                    ((DTDataReaderParams)InputParams).Groups
                )
            );
        }
    }

    /// <summary>
    /// Reads a single ODBC protocol by index; the engine's response is returned as is.
    /// </summary>
    class GetODBCProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.RED_GetOdbcProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }

    /// <summary>
    /// Reads a drill-through protocol by index with the same lazy IdxDataReaderParams default.
    /// </summary>
    class GetDTProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.RED_GetDTProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }

    /// <summary>
    /// Reads a ROLAP protocol by index, following the other getters.
    /// </summary>
    class GetROLAPProtocolAction : IServerAction
    {
        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new IdxDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.RED_GetRolapProtocol(ClientRequest.CreateRequest(DbName), ((IdxDataReaderParams)InputParams).Idx);
        }
    }

    /// <summary>
    /// The property is typed as DataReadProtocol, so one remove action serves any protocol value of
    /// that type.
    /// </summary>
    class AbstractDataReaderParams : IInputParameters
    {
        public DataReadProtocol Protocol { get; set; }
    }

    class RemoveDataReadProtocolAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new AbstractDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The engine's boolean answer is wrapped in BoolWrapper, unlike the setters, which
            // return an integer.
            return new BoolWrapper(
                BEngInterface.Current.RED_RemoveProtocol(
                    ClientRequest.CreateRequest(DbName),
                    ((AbstractDataReaderParams)InputParams).Protocol
                )
            );
        }
    }

    /// <summary>
    /// Row defaults to 0, and Path and File default to null when left unset.
    /// </summary>
    class ParseFileDataReaderParams : IInputParameters
    {
        public Int32 Row { get; set; }
        public String Path { get; set; }
        public String File { get; set; }
    }

    class ParseFileAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new ParseFileDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The engine takes Path, File and Row in that order, which differs from the order the
            // properties are declared in. The response is returned unwrapped.
            return BEngInterface.Current.RED_GetAsciiParseFile(ClientRequest.CreateRequest(DbName),
                    ((ParseFileDataReaderParams)InputParams).Path,
                    ((ParseFileDataReaderParams)InputParams).File,
                    ((ParseFileDataReaderParams)InputParams).Row);
        }
    }

    /// <summary>
    /// Pattern and Path are both null until they are set.
    /// </summary>
    class GetFileDataReaderParams : IInputParameters
    {
        public String Pattern { get; set; }
        public String Path { get; set; }
    }

    class GetAsciiFileListAction : IServerAction
    {

        private IInputParameters m_InputParams = null;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new GetFileDataReaderParams()); }
            set { this.m_InputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The engine receives Path before Pattern. Its list of DataReaderFile is wrapped in
            // GenerciListWrapper.
            return new GenerciListWrapper<DataReaderFile>(BEngInterface.Current.RED_GetAsciiProtocolFileList(ClientRequest.CreateRequest(DbName), ((GetFileDataReaderParams)InputParams).Path, ((GetFileDataReaderParams)InputParams).Pattern));
        }
    }
}
