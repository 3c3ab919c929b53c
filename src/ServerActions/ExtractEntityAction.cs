/*
 * Extracts one entity, identified by index, to an output file through FLW_ExtractEntity. It passes
 * the prebuilt request, procedure description and user name from ExtractEntityParams.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class ExtractEntityAction : IServerAction
	{
		#region Private Data

		private ExtractEntityParams m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new ExtractEntityParams() );
			}
			set
			{
				m_InputParams = (ExtractEntityParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall( string DbName )
		{
            // As with cube extraction, the caller must have set ClientRequestWithFilters in the
            // params. The entity index, file name and tab flag are forwarded unchanged.
            return ( BEngInterface.Current.FLW_ExtractEntity( ((ExtractEntityParams)InputParams).ClientRequestWithFilters, ((ExtractEntityParams)InputParams).ProcedureDescription, ((ExtractEntityParams)InputParams).UserName, ((ExtractEntityParams)InputParams).EntityIdx,
                                                                               ((ExtractEntityParams)InputParams).OutputFileName, ((ExtractEntityParams)InputParams).TabDelimited ) );
		}

		#endregion
	}
}
