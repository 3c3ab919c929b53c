// Engine stand-in, Analysis family: the in-memory engine answering src/'s analysis calls.
using System;
using System.Collections.Generic;
using System.Data;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public CoreLayout CRW_GetLayout(ClientRequest request, Guid arg2, int entityIdx)
        {
            throw new NotSupportedException("CRW_GetLayout: not written yet");
        }

        public UserSelection CRW_GetSelect(ClientRequest request, Guid arg2, int entityIdx, int elementIdx)
        {
            throw new NotSupportedException("CRW_GetSelect: not written yet");
        }

        public LayoutResponse FLW_LayoutToPivotTable(ClientRequestWithFilters request, CoreLayout coreLayout, string procedureName, string serverSideProcedureUserName)
        {
            throw new NotSupportedException("FLW_LayoutToPivotTable: not written yet");
        }

        public LayoutResponse NET_DataEntry(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID, SpreadCellChangedClass[] cells, bool autoAlignCubeVersions, bool arg6, bool avoidSaving)
        {
            lock (SyncRoot)
            {
                EngineDatabase db = Database(request);
                if (!avoidSaving)
                {
                    foreach (SpreadCellChangedClass cell in cells)
                    {
                        db.CellsOf(cell.CubeName)[EngineDatabase.CellKey(cell.Coordinates)] = cell.NewValue;
                    }
                }
                return Layout(db, coreLayout, request.ClientFilters);
            }
        }

        public LayoutResponse NET_DataEntryCommitChanges(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID, GenericSerializableHashtable<short, TypedPair<string, bool>> basedOnBlocks, bool autoAlignCubeVersions)
        {
            throw new NotSupportedException("NET_DataEntryCommitChanges: not written yet");
        }

        public DataTable NET_DrillThrough(ClientRequestWithFilters request, int protocolIdx, bool arg3)
        {
            throw new NotSupportedException("NET_DrillThrough: not written yet");
        }

        public UserSelection NET_GetElementsBasedOn(ClientRequestWithFilters request, int entityIdx, string cubeName, bool keepMode)
        {
            throw new NotSupportedException("NET_GetElementsBasedOn: not written yet");
        }

        public UserSelectionList NET_GetElementsCutIronOnCube(ClientRequestWithFilters request, int entityIdx, string cubeName, string word, int distance, bool keepMode)
        {
            throw new NotSupportedException("NET_GetElementsCutIronOnCube: not written yet");
        }

        public LayoutResponse NET_GetLayoutResponse(ClientRequest request, string query, bool arg3)
        {
            throw new NotSupportedException("NET_GetLayoutResponse: not written yet");
        }

        public string NET_GetSelectionAsText(ClientRequestWithFilters request, int entityIdx)
        {
            throw new NotSupportedException("NET_GetSelectionAsText: not written yet");
        }

        public bool NET_InsertRows(ClientRequestWithFilters request, GenericSerializableHashtable<int, int> axis, GenericSerializableHashtable<string, object> cubeValues, bool autoAlignCubeVersions)
        {
            throw new NotSupportedException("NET_InsertRows: not written yet");
        }

        public LayoutResponse NET_LayoutToPivotTable(ClientRequestWithFilters request, CoreLayout coreLayout, Guid arg3)
        {
            throw new NotSupportedException("NET_LayoutToPivotTable: not written yet");
        }

        public GenericSerializableHashtable<Guid, LayoutResponse> NET_LayoutToScreen(ClientRequestWithFilters request, GenericSerializableHashtable<Guid, ExecuteLayoutArgument> layouts, Guid cliLayMasterGuid)
        {
            throw new NotSupportedException("NET_LayoutToScreen: not written yet");
        }

        public GenericSerializableHashtable<Guid, LayoutResponse> NET_LayoutToScreenSync(ClientRequestWithFilters request, GenericSerializableHashtable<Guid, CoreLayout> layouts, Guid cliLayMasterGuid)
        {
            throw new NotSupportedException("NET_LayoutToScreenSync: not written yet");
        }

        public LayoutResponse NET_LayoutToSpread(ClientRequestWithFilters request, CoreLayout coreLayout, Guid controlID)
        {
            lock (SyncRoot)
            {
                return Layout(Database(request), coreLayout, request.ClientFilters);
            }
        }

        public bool NET_SaveColorCustomization(ClientRequest request, string colors)
        {
            throw new NotSupportedException("NET_SaveColorCustomization: not written yet");
        }

        public bool NET_SaveToolboxCustomization(ClientRequest request, string toolbox)
        {
            throw new NotSupportedException("NET_SaveToolboxCustomization: not written yet");
        }

        public void NET_ScreenClosed(ClientRequest request, Guid screenID)
        {
            throw new NotSupportedException("NET_ScreenClosed: not written yet");
        }

        public SelectResponse NET_SelectKeep(ClientRequestWithFilters request, int crossSparsityEntityIdx)
        {
            throw new NotSupportedException("NET_SelectKeep: not written yet");
        }

        public SelectResponse NET_SelectResetAll(ClientRequestWithFilters request)
        {
            throw new NotSupportedException("NET_SelectResetAll: not written yet");
        }

        public SelectResponse NET_SelectTo(ClientRequestWithFilters request, int entityIdx, bool crossSparsitySelect)
        {
            throw new NotSupportedException("NET_SelectTo: not written yet");
        }

        public LayoutResponse NXL_NexelWriteInplace(ClientRequestWithFilters request, CoreLayout cLayout, Guid controlId)
        {
            throw new NotSupportedException("NXL_NexelWriteInplace: not written yet");
        }

        public CellResponse XLS_BCube(ClientRequestWithFilters request, string cubeName, string[] coordinates, string functions, object newValue)
        {
            throw new NotSupportedException("XLS_BCube: not written yet");
        }

        public List<UserSelection> XLS_GetFiltersFromScript(ClientRequest request, string[] coordinates)
        {
            throw new NotSupportedException("XLS_GetFiltersFromScript: not written yet");
        }
    }

    public partial class BEngStreamInterface
    {
        public void NET_SetBLOBtoDatabase(BLOBFileWriteInfo info)
        {
            throw new NotSupportedException("NET_SetBLOBtoDatabase: not written yet");
        }

        public BLOBFileInfo NET_GetBLOBfromDatabase(BLOBFileRequest request)
        {
            throw new NotSupportedException("NET_GetBLOBfromDatabase: not written yet");
        }

        public BLOBFileInfo NET_GetBLOBfromFileName(BLOBFileNameRequest request)
        {
            throw new NotSupportedException("NET_GetBLOBfromFileName: not written yet");
        }
    }

}
