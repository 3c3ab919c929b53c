/*
 * Extracts the tree of one entity to an output file through FLW_ExtractTree. Its arguments mirror
 * entity extraction exactly.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class ExtractTreeAction : IServerAction
	{
		#region Private Data

		private ExtractTreeParams m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new ExtractTreeParams() );
			}
			set
			{
				m_InputParams = (ExtractTreeParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall( string DbName )
		{
            // The request comes prebuilt from ExtractTreeParams, so it must be set before Execute
            // runs. The entity index, file name and tab flag are forwarded unchanged.
            return ( BEngInterface.Current.FLW_ExtractTree( ((ExtractTreeParams)InputParams).ClientRequestWithFilters, ((ExtractTreeParams)InputParams).ProcedureDescription, ((ExtractTreeParams)InputParams).UserName, ((ExtractTreeParams)InputParams).EntityIdx,
                                                                            ((ExtractTreeParams)InputParams).OutputFileName, ((ExtractTreeParams)InputParams).TabDelimited ) );
		}

		#endregion
	}
}
