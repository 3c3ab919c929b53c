/*
 * Aligns a cube on the server. AlignCubeAction reads an AlignCubeParams object, created empty on
 * first access, and forwards its request, procedure description, user name, cube name, version,
 * RAM booster level and filter flag to BEngInterface.Current.FLW_AlignCube. The parameter classes
 * form a chain that other actions share: user name and description first, then the filtered client
 * request, then the cube-specific fields.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;

namespace BoardServerInterface.ServerActions
{
    class AlignCubeAction : IServerAction
    {
        private AlignCubeParams m_InputParams;
        public IInputParameters InputParams
        {
                get
                {
                    if (m_InputParams == null)
                        {
                            m_InputParams = new AlignCubeParams();
                        }
                    return m_InputParams;
                }
                set 
                { m_InputParams = (AlignCubeParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {            
            // Each argument is read again through InputParams and cast; the cast succeeds because
            // the setter accepts only AlignCubeParams.
            return BEngInterface.Current.FLW_AlignCube(((AlignCubeParams)InputParams).ClientRequestWithFilters, ((AlignCubeParams)InputParams).ProcedureDescription, ((AlignCubeParams)InputParams).UserName, ((AlignCubeParams)InputParams).CubeName,
                ((AlignCubeParams) InputParams).Version, ((AlignCubeParams) InputParams).RamBoosterLevel, ((AlignCubeParams)InputParams).UseFilters);
        }
    }

    class UserNameParams : IInputParameters
    {
        private string m_userName;

        public string ProcedureDescription { get; set; }

        /// <summary>
        /// Never returns null: a missing or null-assigned name reads back as an empty string.
        /// </summary>
        public string UserName
        {
            get
            {
                if (m_userName == null)
                {
                    m_userName = string.Empty;
                }
                return m_userName;
            }
            set
            {
                m_userName = value;
            }
        }

    }

    class ClientRequestWithFiltersParams : UserNameParams
    {
        public ClientRequestWithFilters ClientRequestWithFilters { get; set; }

    }

    class AlignCubeParams : ClientRequestWithFiltersParams
    {
        public short Version { get; set; }

        public RamBoosterLevel RamBoosterLevel { get; set; }

        public string CubeName { get; set; }
        
        public bool UseFilters { get; set; }
    }
}
