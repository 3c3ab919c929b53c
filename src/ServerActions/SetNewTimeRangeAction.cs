/*
 * Defines several server actions and their parameter holders, each of which turns its inputs into
 * one call on BEngInterface.Current. Each action builds a client request from the database name,
 * reads values from its lazily created parameters object and, except ScreenClosedAction, returns
 * the engine's response. The three time actions share TimePropertiesParams, and setting and
 * merging differ only in a boolean. ScreenClosedAction and the two data-entry actions derive from
 * ServerActionWithSource and keep their parameters in typed fields whose setters cast, so a wrong
 * parameter type fails at assignment. If InputParams is never set, the getters supply empty
 * defaults.
 */
using System;
using System.Collections.Generic;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Sets a new time dimension
    /// </summary>
    internal class SetNewTimeRangeAction : IServerAction
    {
        /// <summary>
        /// The field is typed as the interface, but the setter casts, so assigning anything other
        /// than TimePropertiesParams throws InvalidCastException; null passes, and the getter later
        /// replaces it.
        /// </summary>
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = (TimePropertiesParams)value; }
            get { if (m_InputParams == null) { m_InputParams = new TimePropertiesParams(); } return m_InputParams; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The final true is the only difference from MergeTimeRangeAction, which sends the
            // same request and TimeRange with false.
            return BEngInterface.Current.DTB_TimeSet(ClientRequest.CreateRequest(DbName), ((TimePropertiesParams)InputParams).TimeRange, true);
        }      
    }

    /// <summary>
    /// Merges the actual time dimension with the given
    /// </summary>
    internal class MergeTimeRangeAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = (TimePropertiesParams)value; }
            get { if (m_InputParams == null) { m_InputParams = new TimePropertiesParams(); } return m_InputParams; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.DTB_TimeSet(ClientRequest.CreateRequest(DbName), ((TimePropertiesParams)InputParams).TimeRange, false);
        }
    }

    /// <summary>
    /// Gets the time dimension
    /// </summary>
    internal class GetTimeRangeAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            set { m_InputParams = (TimePropertiesParams)value; }
            get { if (m_InputParams == null) { m_InputParams = new TimePropertiesParams(); } return m_InputParams; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Ignores InputParams and sends only the request.
            return BEngInterface.Current.DTB_TimeGet(ClientRequest.CreateRequest(DbName));
        }
    }

    /// <summary>
    /// Stores the <see cref="DBManager_TimeProperties"/> parameter
    /// </summary>
    internal class TimePropertiesParams: IInputParameters
    {
        /// <summary>
        /// Has no default value, so an unset TimeRange is passed to the engine as its type's
        /// default.
        /// </summary>
        DBManager_TimeProperties m_TimeRange;

        /// <summary>
        /// Gets or sets the <see cref="DBManager_TimeProperties"/>
        /// </summary>
        public DBManager_TimeProperties TimeRange
        {
            get { return m_TimeRange; }
            set { m_TimeRange = value; }
        }
    }

    /// <summary>
    /// Server action that gives to server side the source of the client call<br/>
    /// - <see cref="ActionSource.Leave"/><br/>
    /// - <see cref="ActionSource.NewScreen"/><br/>
    /// - <see cref="ActionSource.Other"/>
    /// </summary>
    internal abstract class ServerActionWithSource : IServerAction
    {
        ActionSource m_Source;

        /// <summary>
        /// Gets or sets the input parameters of the server action
        /// </summary>
        public abstract IInputParameters InputParams { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ActionSource"/>
        /// </summary>
        public ActionSource Source
        {
            get { return m_Source; }
            set { m_Source = value; }
        }

        /// <summary>
        /// Does the server action call on the given database.
        /// </summary>
        /// <returns>The server response.</returns>
        public abstract IServerActionResponse ServerFunctionCall(string DbName);        
    }


    /// <summary>
    /// This action removes all DataEntries referenced by the clientSideId.
    /// </summary>
    internal class ScreenClosedAction : ServerActionWithSource
    {
        /// <summary>
        /// Typed field behind the abstract property; the setter's cast rejects any other parameter
        /// type at assignment.
        /// </summary>
        private ScreenClosedParams m_InputParams;

        public override IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new ScreenClosedParams()); }
            set { m_InputParams = (ScreenClosedParams)value; }
        }

        public override IServerActionResponse ServerFunctionCall(string DbName)
        {
            ScreenClosedParams screenParams = (ScreenClosedParams)InputParams;

            // The screen ID goes into the request and is also passed separately to the engine.
            ClientRequest clientRequest = ClientRequest.CreateRequest(DbName,screenParams.ScreenID);

            BEngInterface.Current.NET_ScreenClosed(clientRequest, screenParams.ScreenID);

            // Callers get null back and must not dereference the response.
            return null;// This function doesn't need a response.
        }
    }

    class ScreenClosedParams : IInputParameters
    {
        public Guid ScreenID { get; set; }
    }

    /// <summary>
    /// Filters, ScreenName, CapsulePath and ScreenID build the request, while CoreLayout,
    /// ControlID, BasedOnBlocks and AutoAlignCubeVersions go to the commit call.
    /// </summary>
    internal class CommitDataEntryParams : IInputParameters
    {
        public string ScreenName { get; set; }
        public string CapsulePath { get; set; }
        public CoreLayout CoreLayout { set; get; }
        public bool AutoAlignCubeVersions { set; get; }
        public ClientFilters Filters { set; get; }
        public Guid ControlID { set; get; }
        /// <summary>
        /// No default is created here, unlike Cells in UpdateCellsParams, so an unset value reaches
        /// the engine as null.
        /// </summary>
        public GenericSerializableHashtable<Int16, TypedPair<string, bool>> BasedOnBlocks { get; set; }
        public Guid ScreenID { get; set; }
    }

    /// <summary>
    /// Instructs the block set to save data entered on the Spreadsheet.
    /// </summary>
    internal class DataEntryCommitChangesAction : ServerActionWithSource
    {
        private CommitDataEntryParams m_InputParams;

        public override IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new CommitDataEntryParams()); }
            set { m_InputParams = (CommitDataEntryParams)value; }
        }

        public override IServerActionResponse ServerFunctionCall(string DbName)
        {
            CommitDataEntryParams pars = (CommitDataEntryParams)InputParams;

            ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest(DbName, pars.Filters, pars.ScreenName, pars.CapsulePath, pars.ScreenID);
            // Uses the same task label as UpdateCellsAction.
            request.TaskDescription = "Data Entry";

            return BEngInterface.Current.NET_DataEntryCommitChanges(request, pars.CoreLayout, pars.ControlID, pars.BasedOnBlocks, pars.AutoAlignCubeVersions);            
        }
    }

    /// <summary>
    /// Holds one cell-edit round trip: the same request fields as CommitDataEntryParams, plus the
    /// changed cells and an AvoidSaving switch.
    /// </summary>
    internal class UpdateCellsParams : IInputParameters
    {
        private List<SpreadCellChangedClass> m_cells ;

        public string ScreenName { get; set; }
        public string CapsulePath { get; set; }
        public CoreLayout CoreLayout { set; get; }
        public bool AutoAlignCubeVersions { get; set; }
        /// <summary>
        /// Lazily creates an empty list, so the ToArray call in UpdateCellsAction gets an empty
        /// array instead of a null reference.
        /// </summary>
        public List<SpreadCellChangedClass> Cells { get { return m_cells ?? (m_cells = new List<SpreadCellChangedClass>()); } set { m_cells = value; } }
        public ClientFilters Filters { set; get; }
        public Guid ControlID { set; get; }
        /// <summary>
        /// Passed unchanged as the last engine argument.
        /// </summary>
        public bool AvoidSaving { set; get; }
        public Guid ScreenID { get; set; }
    }

    /// <summary>
    /// This action sends all cells included in the data entry of cols 4 and 5 to validate the block before save the block
    /// </summary>
    internal class UpdateCellsAction : ServerActionWithSource
    {
        private UpdateCellsParams m_InputParams;

        public override IInputParameters InputParams
        {
            get { return m_InputParams ?? (m_InputParams = new UpdateCellsParams()); }
            set { m_InputParams = (UpdateCellsParams)value; }
        }

        public override IServerActionResponse ServerFunctionCall(string DbName)
        {
            UpdateCellsParams pars = (UpdateCellsParams)InputParams;

            ClientRequestWithFilters request = 
                ClientRequestWithFilters.CreateRequest(DbName, pars.Filters, pars.ScreenName, pars.CapsulePath, pars.ScreenID);

            request.TaskDescription = "Data Entry";

            // True only when the context holds a designer layout ID equal to this control's ID;
            // for example, null gives false and a matching Guid gives true.
            request.IsNexelDesigner = BoardContext.Current.CurrentLayoutOnNexelDesigner.HasValue && BoardContext.Current.CurrentLayoutOnNexelDesigner == pars.ControlID;
                                            
            // The sixth argument is fixed to false here.
            return BEngInterface.Current.NET_DataEntry(request, pars.CoreLayout, pars.ControlID, pars.Cells.ToArray(), pars.AutoAlignCubeVersions, false,pars.AvoidSaving);
        }

    }
}
