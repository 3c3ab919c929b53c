/*
 * Fetches the engine's protocol list through RED_GetProtocols with a plain, filterless request for
 * the database. GetProtocolsInputParameters adds only a drill-through flag.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
    class GetDataReadersAction : IServerAction
	{
		#region Private Data

		private   GetProtocolsInputParameters m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get 
			{ 
				// Created on first read, so an unset flag defaults to false.
				return m_InputParams ?? ( m_InputParams = new GetProtocolsInputParameters() );
			}
			set
			{
				m_InputParams = (GetProtocolsInputParameters)value;
			}
		}

        public IServerActionResponse ServerFunctionCall( string DbName )
        {
            return ( BEngInterface.Current.RED_GetProtocols( ClientRequest.CreateRequest( DbName ), ((GetProtocolsInputParameters)InputParams).DrillThroughOnly) );
		}
		#endregion
    }

    class GetProtocolsInputParameters : IInputParameters
    {
        #region Properties
        public bool DrillThroughOnly { get; set; }
        #endregion
    }

}
