/*
 * Holds the request parameters for element retrieval and selection, and defines two server actions
 * that pass selection requests to the engine. Each action creates its own parameter object the
 * first time InputParams is read. Its setter casts the assigned object to the action's concrete
 * parameter type, so any other IInputParameters implementation throws InvalidCastException.
 * ServerFunctionCall reads those parameters and passes their fields to a method on
 * BEngInterface.Current, returning that method's response unchanged. SelectionCubeParams derives
 * from RunAsAdministratorParams, so the cube action receives the selection fields plus the entity,
 * cube and keep-mode values.
 */
using BoardSharedStructures;
using BoardUtilities;
using BoardCommunicationLayer;



namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Carries paging and search criteria as plain field-backed properties, with no validation on
    /// any setter.
    /// </summary>
    public class RetrieveElementsParams : IInputParameters
    {
        #region Attributes

        BoardSharedStructures.ClientFilters m_filters;
        public ClientFilters Filters
        {
            get { return m_filters; }
            set { m_filters = value; }
        }

        int m_entityIdx;
        public int EntityIdx 
        {
            get { return m_entityIdx; }
            set { m_entityIdx = value; }
        }

        
        /// <summary>
        /// StartIndex and RowsNeeded are stored as given, so negative or zero values pass through
        /// unchanged.
        /// </summary>
        int startIndex;
        public int StartIndex
        {
            get { return startIndex; }
            set { startIndex = value; }
        }

        int rowsNeeded;
        public int RowsNeeded
        {
            get { return rowsNeeded; }
            set { rowsNeeded = value; }
        }

        string searchPattern;
        public string SearchPattern
        {
            get { return searchPattern; }
            set { searchPattern = value; }
        }

        /// <summary>
        /// Neither constructor sets IsRegex, so it stays false unless the property is assigned.
        /// </summary>
        bool isregex;
        public bool IsRegex
        {
            get { return isregex; }
            set { isregex = value; }
        }

        SearchOption searchOption;
        public SearchOption SearchOption
        {
            get { return searchOption; }
            set { searchOption = value; }
        }

        /// <summary>
        /// Like IsRegex, this is only set through the property and defaults to false.
        /// </summary>
        bool returnInactiveElements;
        public bool ReturnInactiveElements
        {
            get { return returnInactiveElements; }
            set { returnInactiveElements = value; }
        }



        #endregion



        #region Constructors

        public RetrieveElementsParams()
        {
        }

        public RetrieveElementsParams(
                int entityIdx,
                ClientFilters filters,
                int startIndex,
                int rowsNeeded,
                string searchPattern,
                SearchOption searchOption)
        {
            EntityIdx = entityIdx;
            StartIndex = startIndex;
            RowsNeeded = rowsNeeded;
            Filters = filters;
            SearchPattern = searchPattern;
            SearchOption = searchOption;
        }

        /// <summary>
        /// This overload leaves SearchPattern null and SearchOption at its type's default value.
        /// </summary>
        public RetrieveElementsParams(
                int entityIdx,
                ClientFilters filters,
                int startIndex,
                int rowsNeeded)
        {
            EntityIdx = entityIdx;
            StartIndex = startIndex;
            RowsNeeded = rowsNeeded;
            Filters = filters;
        }

        #endregion
    }


    
    /// <summary>
    /// Adds a RunAsAdministrator flag, which defaults to false, to the inherited filtered-request
    /// parameters.
    /// </summary>
    class RunAsAdministratorParams : ClientRequestWithFiltersParams, IInputParameters
    {
        #region Attributes

        bool m_RunAsAdministrator;
        public bool RunAsAdministrator
        {
            get { return m_RunAsAdministrator; }
            set { m_RunAsAdministrator = value; }
        }
        
        #endregion

        #region Constructors

        public RunAsAdministratorParams() : base()
        {
        }

        #endregion
    }
    class SelectionAction : IServerAction
    {
        #region Attributes

        /// <summary>
        /// The field is typed as the concrete class so ServerFunctionCall can read
        /// RunAsAdministrator and the inherited request fields.
        /// </summary>
        RunAsAdministratorParams m_InputParams;

        #endregion


        #region Properties

        /// <summary>
        /// Reading this before anything is assigned creates and keeps an empty parameter object, so
        /// the action never sees null here. Assigning null clears the field, and the next read
        /// creates a fresh object.
        /// </summary>
        public IInputParameters InputParams
        {
            get
            {
                if (m_InputParams == null)
                {
                    m_InputParams = new RunAsAdministratorParams();
                }
                return m_InputParams;
            }
            set
            {
                m_InputParams = (RunAsAdministratorParams)value;
            }
        }

        #endregion


        #region Constructors

        #endregion

        #region Methods

        public BoardSharedStructures.IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Each argument re-reads and re-casts InputParams. If nothing was assigned, the first
            // read creates default parameters and every argument then comes from that object.
            // DbName is not used.
            return BEngInterface.Current.FLW_Selection(
                ((RunAsAdministratorParams)InputParams).ClientRequestWithFilters,
                ((RunAsAdministratorParams)InputParams).RunAsAdministrator,
                ((RunAsAdministratorParams)InputParams).ProcedureDescription,
                ((RunAsAdministratorParams)InputParams).UserName
                );
        }

        #endregion
    }

    class SelectionCubeAction : IServerAction
    {
        #region Attributes

        SelectionCubeParams m_InputParams;

        #endregion


        #region Properties

        public IInputParameters InputParams
        {
            get
            {
                if (m_InputParams == null)
                {
                    m_InputParams = new SelectionCubeParams();
                }
                return m_InputParams;
            }
            set
            {
                m_InputParams = (SelectionCubeParams)value;
            }
        }

        #endregion


        #region Constructors

        #endregion

        #region Methods

        public BoardSharedStructures.IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Passes the same four selection values as SelectionAction, followed by EntityIdx,
            // CubeName and KeepMode. With unassigned parameters these are 0, null and false.
            return BEngInterface.Current.FLW_SelectBasedOnCube(
                ((SelectionCubeParams)InputParams).ClientRequestWithFilters,
                ((SelectionCubeParams)InputParams).RunAsAdministrator,
                ((SelectionCubeParams)InputParams).ProcedureDescription,
                ((SelectionCubeParams)InputParams).UserName,
                ((SelectionCubeParams)InputParams).EntityIdx,
                ((SelectionCubeParams)InputParams).CubeName,
                ((SelectionCubeParams)InputParams).KeepMode
                );
        }
        #endregion
    }

    /// <summary>
    /// Because it inherits from RunAsAdministratorParams, one object carries both the selection and
    /// the cube arguments for SelectionCubeAction.
    /// </summary>
    class SelectionCubeParams : RunAsAdministratorParams, IInputParameters
    {

        #region Attributes

        public int EntityIdx { get; set; }
        public string CubeName { get; set; }
        public bool KeepMode { get; set; }

        #endregion

        #region Constructors


        public SelectionCubeParams()
        {
        }

        #endregion
    }
}
