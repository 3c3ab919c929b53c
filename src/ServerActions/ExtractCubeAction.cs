/*
 * Asks the engine to extract one cube version to an output file through FLW_ExtractCube. It uses
 * the request, procedure description and user name carried by ExtractCubeParams.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
    class ExtractCubeAction : IServerAction
	{
		#region Private Data

		private ExtractCubeParams m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new ExtractCubeParams() );
			}
			set
			{
				m_InputParams = (ExtractCubeParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall( string DbName )
		{
            // The request is taken ready-made from the params rather than built here, so the
            // caller must fill ClientRequestWithFilters before execution. FloatingPoint and
            // TabDelimited are passed through as given.
            return ( BEngInterface.Current.FLW_ExtractCube( ((ExtractCubeParams)InputParams).ClientRequestWithFilters, ((ExtractCubeParams)InputParams).ProcedureDescription, ((ExtractCubeParams)InputParams).UserName,
                                                                        ((ExtractCubeParams)InputParams).CubeName, ((ExtractCubeParams)InputParams).CubeVersion,
                                                                        ((ExtractCubeParams)InputParams).OutputFileName, ((ExtractCubeParams)InputParams).FloatingPoint, ((ExtractCubeParams)InputParams).TabDelimited, null ) );
		}

		#endregion
	}
}
