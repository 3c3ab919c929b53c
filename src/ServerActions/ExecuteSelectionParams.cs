/*
 * Holds two selection actions and their argument types. ExecuteSelectionParams feeds the keep
 * selection. ExecuteCutIronSelectionAction reads ExecuteCutIronSelectionParams and passes an
 * entity index, cube name, word, distance and keep flag to NET_GetElementsCutIronOnCube. Both
 * actions copy only selections and pages into a fresh filters object before building the request.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class ExecuteSelectionParams : IInputParameters
	{
		#region Properties
		public ClientFilters Filters { get; set; }
        public int CrossSparsityEntityIdx { get; set; }
		#endregion
	}

    /// <summary>
    /// Because it is a ServerActionWithSource, ServerActionEngine.Execute routes the filters of a
    /// SelectResponse it returns to its source.
    /// </summary>
    class ExecuteCutIronSelectionAction : ServerActionWithSource
    {
        #region Private Data

        ExecuteCutIronSelectionParams m_InputParams;

        #endregion
        #region ServerActionWithSource

        public override IInputParameters InputParams
        {
            get
            {
                // Created empty on first read; the setter accepts only
                // ExecuteCutIronSelectionParams.
                return m_InputParams ?? (m_InputParams = new ExecuteCutIronSelectionParams());
            }
            set
            {
                m_InputParams = (ExecuteCutIronSelectionParams)value;
            }
        }

        #endregion
        #region IServerAction

        public override IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Unlike ExecuteSelectionAction, this accepts missing Filters by sending an empty
            // ClientFilters. Otherwise only Selections and Pages are copied.
            ClientFilters filtersToSend = null;
            if (((ExecuteCutIronSelectionParams)InputParams).Filters != null)
            {
                filtersToSend = new ClientFilters(((ExecuteCutIronSelectionParams)InputParams).Filters.Selections, ((ExecuteCutIronSelectionParams)InputParams).Filters.Pages);
            }
            else
            {
                filtersToSend = new ClientFilters();
            }

            return BEngInterface.Current.NET_GetElementsCutIronOnCube(ClientRequestWithFilters.CreateRequest(DbName, filtersToSend),
                                                                      ((ExecuteCutIronSelectionParams)InputParams).EntityIdx,
                                                                      ((ExecuteCutIronSelectionParams)InputParams).CubeName,
                                                                      ((ExecuteCutIronSelectionParams)InputParams).Word,
                                                                      ((ExecuteCutIronSelectionParams)InputParams).Distance,
                                                                      ((ExecuteCutIronSelectionParams)InputParams).KeepMode);
        }

        #endregion
    }

    class ExecuteCutIronSelectionParams : IInputParameters
    {
        #region Properties
        public ClientFilters Filters { get; set; }
        public int EntityIdx { get; set; }
        public string CubeName { get; set; }
        public string Word { get; set; }
        public int Distance { get; set; }
        public bool KeepMode { get; set; }
        #endregion
    }

}
