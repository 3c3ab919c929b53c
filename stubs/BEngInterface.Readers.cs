// Engine stand-in, Readers family: the in-memory engine answering src/'s readers calls.
using System;
using System.Collections.Generic;
using System.Data;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using ValetSharedStructures.TYPES_VLT;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public ActionResponse FLW_ValetDetectAndBlend(ClientRequest request, string fileToLoad, string protocol, bool cubeReplace, string encoding)
        {
            throw new NotSupportedException("FLW_ValetDetectAndBlend: not written yet");
        }

        public string RED_BoardConnectorExecuteCount(ClientRequest request, BoardConnectorAdapter adapter, string statement, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorExecuteCount: not written yet");
        }

        public DataTable RED_BoardConnectorExecuteQuery(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorExecuteQuery: not written yet");
        }

        public BoardConnectorField[] RED_BoardConnectorGetAllFields(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorTable table, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorGetAllFields: not written yet");
        }

        public BoardConnectorTable[] RED_BoardConnectorGetAllTables(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorGetAllTables: not written yet");
        }

        public List<BoardConnectorConnection> RED_BoardConnectorGetConnections(ClientRequest request)
        {
            throw new NotSupportedException("RED_BoardConnectorGetConnections: not written yet");
        }

        public List<BoardConnectorQuery> RED_BoardConnectorGetQueries(ClientRequest request)
        {
            throw new NotSupportedException("RED_BoardConnectorGetQueries: not written yet");
        }

        public bool RED_BoardConnectorLogin(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorLogin: not written yet");
        }

        public bool RED_BoardConnectorLogout(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorLogout: not written yet");
        }

        public List<BoardConnectorField> RED_BoardConnectorQueryFields(ClientRequest request, BoardConnectorAdapter adapter, BoardConnectorQuery query, BoardConnectorConnection connection)
        {
            throw new NotSupportedException("RED_BoardConnectorQueryFields: not written yet");
        }

        public void RED_BoardConnectorSetConnections(ClientRequest request, List<BoardConnectorConnection> connections)
        {
            throw new NotSupportedException("RED_BoardConnectorSetConnections: not written yet");
        }

        public void RED_BoardConnectorSetQueries(ClientRequest request, List<BoardConnectorQuery> queries)
        {
            throw new NotSupportedException("RED_BoardConnectorSetQueries: not written yet");
        }

        public ParseFileResponse RED_GetAsciiParseFile(ClientRequest request, string path, string file, int row)
        {
            throw new NotSupportedException("RED_GetAsciiParseFile: not written yet");
        }

        public AsciiDataReadProtocol RED_GetAsciiProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetAsciiProtocol: not written yet");
        }

        public List<DataReaderFile> RED_GetAsciiProtocolFileList(ClientRequest request, string path, string pattern)
        {
            throw new NotSupportedException("RED_GetAsciiProtocolFileList: not written yet");
        }

        public AsciiDataReadProtocol RED_GetBoardConnectorProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetBoardConnectorProtocol: not written yet");
        }

        public BoardConnectorRepositoryMetadata RED_GetBoardConnectorQueries(ClientRequest request)
        {
            throw new NotSupportedException("RED_GetBoardConnectorQueries: not written yet");
        }

        public BoardConnectorQueryMetaData RED_GetBoardConnectorQueryFields(ClientRequest request, string query)
        {
            throw new NotSupportedException("RED_GetBoardConnectorQueryFields: not written yet");
        }

        public CSVParseFileResponse RED_GetCSVparseFile(ClientRequest request, string path, string file, int row, int rowsNeeded, char delimiter, bool hasHeaders)
        {
            throw new NotSupportedException("RED_GetCSVparseFile: not written yet");
        }

        public string[] RED_GetConnectionsList(ClientRequest request, object arg2/*only null passed; type unknown*/)
        {
            throw new NotSupportedException("RED_GetConnectionsList: not written yet");
        }

        public DrillThroughDataReadProtocol RED_GetDTProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetDTProtocol: not written yet");
        }

        public Dictionary<string, List<string>> RED_GetMdxDimensions(ClientRequest request, string conName, string cubeName)
        {
            throw new NotSupportedException("RED_GetMdxDimensions: not written yet");
        }

        public ODBCDataReadProtocol RED_GetOdbcProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetOdbcProtocol: not written yet");
        }

        public DataReadProtocols RED_GetProtocols(ClientRequest request, bool drillThroughOnly)
        {
            throw new NotSupportedException("RED_GetProtocols: not written yet");
        }

        public ROLAPDataReadProtocol RED_GetRolapProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetRolapProtocol: not written yet");
        }

        public AsciiDataReadProtocol RED_GetSAPProtocol(ClientRequest request, int idx)
        {
            throw new NotSupportedException("RED_GetSAPProtocol: not written yet");
        }

        public DataTable RED_GetSqlDataTable(ClientRequest request, ODBCDataReadProtocol protocol)
        {
            throw new NotSupportedException("RED_GetSqlDataTable: not written yet");
        }

        public string[] RED_GetSqlTableFields(ClientRequest request, string connection, string[] tables)
        {
            throw new NotSupportedException("RED_GetSqlTableFields: not written yet");
        }

        public DataReadSqlTablesResponse RED_GetSqlTables(ClientRequest request, string connection, string filter)
        {
            throw new NotSupportedException("RED_GetSqlTables: not written yet");
        }

        public SAPRepositoryMetadata RED_GetTheobaldQueries(ClientRequest request, string theobaldUrl)
        {
            throw new NotSupportedException("RED_GetTheobaldQueries: not written yet");
        }

        public SAPQueryMetaData RED_GetTheobaldQueryFields(ClientRequest request, string theobaldUrl, string query)
        {
            throw new NotSupportedException("RED_GetTheobaldQueryFields: not written yet");
        }

        public bool RED_RemoveProtocol(ClientRequest request, DataReadProtocol protocol)
        {
            throw new NotSupportedException("RED_RemoveProtocol: not written yet");
        }

        public bool RED_SetAsciiGroups(ClientRequest request, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetAsciiGroups: not written yet");
        }

        public int RED_SetAsciiProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            throw new NotSupportedException("RED_SetAsciiProtocol: not written yet");
        }

        public bool RED_SetBoardConnectorGroups(ClientRequest request, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetBoardConnectorGroups: not written yet");
        }

        public int RED_SetBoardConnectorProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            throw new NotSupportedException("RED_SetBoardConnectorProtocol: not written yet");
        }

        public bool RED_SetDTGroups(ClientRequest request, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetDTGroups: not written yet");
        }

        public int RED_SetDTProtocol(ClientRequest request, DrillThroughDataReadProtocol protocol, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetDTProtocol: not written yet");
        }

        public bool RED_SetOdbcGroups(ClientRequest request, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetOdbcGroups: not written yet");
        }

        public int RED_SetOdbcProtocol(ClientRequest request, ODBCDataReadProtocol protocol, List<DB_Group> odbcGroups)
        {
            throw new NotSupportedException("RED_SetOdbcProtocol: not written yet");
        }

        public int RED_SetRolapProtocol(ClientRequest request, ROLAPDataReadProtocol protocol)
        {
            throw new NotSupportedException("RED_SetRolapProtocol: not written yet");
        }

        public bool RED_SetSAPGroups(ClientRequest request, List<DB_Group> groups)
        {
            throw new NotSupportedException("RED_SetSAPGroups: not written yet");
        }

        public int RED_SetSAPProtocol(ClientRequest request, AsciiDataReadProtocol protocol, List<DB_Group> asciiGroups)
        {
            throw new NotSupportedException("RED_SetSAPProtocol: not written yet");
        }

        public string[] RED_SqlCreateTable(ClientRequest request, Cube cube, short cubeVersion, string connection, bool userId, bool dateCreated, bool dateModified, bool dateCustom, string dateFormat)
        {
            throw new NotSupportedException("RED_SqlCreateTable: not written yet");
        }

        public ProtocolConnection RED_SqlGetConnection(ClientRequest request, string connection)
        {
            throw new NotSupportedException("RED_SqlGetConnection: not written yet");
        }

        public string[] RED_SqlRemoveConnection(ClientRequest request, string connection)
        {
            throw new NotSupportedException("RED_SqlRemoveConnection: not written yet");
        }

        public bool RED_SqlRemoveTable(ClientRequest request, string connection, string table)
        {
            throw new NotSupportedException("RED_SqlRemoveTable: not written yet");
        }

        public bool RED_SqlSaveConnection(ClientRequest request, ProtocolConnection connection)
        {
            throw new NotSupportedException("RED_SqlSaveConnection: not written yet");
        }

        public List<TheobaldConnection> RED_TheobaldGetConnections(ClientRequest request)
        {
            throw new NotSupportedException("RED_TheobaldGetConnections: not written yet");
        }

        public void RED_TheobaldRemoveConnection(ClientRequest request, TheobaldConnection connection)
        {
            throw new NotSupportedException("RED_TheobaldRemoveConnection: not written yet");
        }

        public void RED_TheobaldSaveConnection(ClientRequest request, TheobaldConnection connection)
        {
            throw new NotSupportedException("RED_TheobaldSaveConnection: not written yet");
        }

        public ValetParamsClass VLT_DetectRenew(ClientRequest request, ValetParamsClass valetParams)
        {
            throw new NotSupportedException("VLT_DetectRenew: not written yet");
        }

        public ServerResponse VLT_DtbBlend(ClientRequest request, ValetParamsClass valetParams, bool replace)
        {
            throw new NotSupportedException("VLT_DtbBlend: not written yet");
        }

        public List<string> VLT_GetValetFilesAtConnect(ClientRequest request)
        {
            throw new NotSupportedException("VLT_GetValetFilesAtConnect: not written yet");
        }

        public ValetClass VLT_ManageSharedFile(ClientRequest request, string filename, bool showall, bool flatMode, bool notFlatMode, bool arg6, string encoding)
        {
            throw new NotSupportedException("VLT_ManageSharedFile: not written yet");
        }

        public string VLT_SQLtoCSV(ClientRequest request, ODBCDataReadProtocol protocol, string tablename, bool flatMode, bool notFlatMode)
        {
            throw new NotSupportedException("VLT_SQLtoCSV: not written yet");
        }

        public bool VLT_SharedFilterSave(ClientRequest request, string valetFilterName)
        {
            throw new NotSupportedException("VLT_SharedFilterSave: not written yet");
        }

        public List<string> VLT_SharedFiltersGetProtocolNames(ClientRequest request)
        {
            throw new NotSupportedException("VLT_SharedFiltersGetProtocolNames: not written yet");
        }

        public ValetParamsClass VLT_UploadAndDetect(ClientRequest request, ValetClass valetclass)
        {
            throw new NotSupportedException("VLT_UploadAndDetect: not written yet");
        }
    }

}
