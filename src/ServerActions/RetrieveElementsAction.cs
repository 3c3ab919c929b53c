/*
 * Retrieves a slice of an entity's elements from the engine, with search options, a pattern that
 * may be a regular expression, and a flag for inactive elements. The result is repackaged as an
 * ElementsResponse. The params give the filters, entity index, start index and row count.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class RetrieveElementsAction : IServerAction
	{
		#region Private Data

		private RetrieveElementsParams m_InputParams;

		#endregion

		#region IServerAction

		public IInputParameters InputParams
		{
			get 
			{ 
				return m_InputParams ?? ( m_InputParams = new RetrieveElementsParams() );
			}
			
			set
			{
				m_InputParams = (RetrieveElementsParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall( string DbName )
		{
			// StartIndex and RowsNeeded are forwarded as given; nothing here checks them against
			// the element count.
			ElementListServerResponse response = BEngInterface.Current.NET_EntityElements( ClientRequestWithFilters.CreateRequest( DbName, ((RetrieveElementsParams)InputParams).Filters ), 
                                                                                           ((RetrieveElementsParams)InputParams).EntityIdx, 
                                                                                           ((RetrieveElementsParams)InputParams).StartIndex, 
                                                                                           ((RetrieveElementsParams)InputParams).RowsNeeded,
                                                                                           ((RetrieveElementsParams)InputParams).SearchOption, 
                                                                                           ((RetrieveElementsParams)InputParams).SearchPattern, 
                                                                                           ((RetrieveElementsParams)InputParams).IsRegex, 
                                                                                           ((RetrieveElementsParams)InputParams).ReturnInactiveElements);
            // Always returns a non-null ElementsResponse. When the engine returns null, the
            // elements and position keep their defaults, so ServerActionEngine.Execute never takes
            // its null-response path for this action.
            ElementsResponse lRes = new ElementsResponse();
            if (response != null )
            {
                // Only Elements and ArrayPosition are carried over from the engine response.
                lRes.Elements = response.Elements;
                lRes.ArrayPosition = response.ArrayPosition;
            }
			return lRes;
		}

		#endregion
	}
}
