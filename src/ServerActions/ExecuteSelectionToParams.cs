/*
 * Arguments for the select-to action: source filters, the target entity index and a cross-sparsity
 * flag.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
	class ExecuteSelectionToParams : IInputParameters
	{
		#region Properties
		public ClientFilters Filters { get; set;}
		public int EntityIdx { get; set;}
        public bool CrossSparsitySelect { get; set; }
		#endregion    
	}
}
