/*
 * Runs a single-cell operation against a cube. The action's parameters are created on first access
 * if none were set, and they supply the cube, coordinates, functions, new value, filters, screen
 * and capsule path. ServerFunctionCall combines them with the database name into a filtered
 * request, hands it to BEngInterface.Current.XLS_BCube and returns that reply as the action
 * response.
 */
using System.Linq.Expressions;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardServerInterface.ServerActions
{
    class ExecuteCellAction : IServerAction
    {
        private ExecuteCellActionParams m_InputParams;
        
        /// <summary>
        /// Creates empty parameters on first access so callers can fill them through the getter.
        /// The setter casts, so any other IInputParameters type throws InvalidCastException.
        /// </summary>
        public IInputParameters InputParams
        {
            get
            {
                if (m_InputParams == null)
                {
                    m_InputParams = new ExecuteCellActionParams();
                }
                return m_InputParams;
            }
            set 
            {
                m_InputParams = (ExecuteCellActionParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Read through the property, so an action whose parameters were never set sends an
            // empty parameter object instead of failing on null.
            var cellParams = (ExecuteCellActionParams)this.InputParams;

            var reqWithFilters = ClientRequestWithFilters.CreateRequest(DbName, cellParams.Filters, cellParams.ScreenName,cellParams.CapsulePath);

            return BEngInterface.Current.XLS_BCube(reqWithFilters, cellParams.CubeName, cellParams.Coordinates, cellParams.Functions, cellParams.NewValue);

        }

     
    }

    /// <summary>
    /// Plain holder; every value stays null until a caller sets it.
    /// </summary>
    class ExecuteCellActionParams : IInputParameters
    {
        private string m_cubeName;
        private string[] m_coordinates;
        private string m_functions;
        private object m_newValue;
        private ClientFilters m_filters;
        private string m_CapsulePath;
        private string m_ScreenName;

        public string ScreenName
        {
            get { return m_ScreenName; }
            set { m_ScreenName = value; }
        }

        public string CapsulePath
        {
            get { return m_CapsulePath; }
            set { m_CapsulePath = value; }
        }

        
        public string CubeName
        {
            get { return m_cubeName; }
            set { m_cubeName = value; }
        }

        public ClientFilters Filters
        {
            get { return m_filters; }
            set { m_filters = value; }
        }

        public string[] Coordinates
        {
            get { return m_coordinates; }
            set { m_coordinates = value; }
        }

        public string Functions
        {
            get { return m_functions; }
            set { m_functions = value; }
        }

        public object NewValue
        {
            get { return m_newValue; }
            set { m_newValue = value; }
        }

        

    }
}
