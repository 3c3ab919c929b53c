/*
 * Arguments for tree extraction: entity index, output file name and a tab-delimited flag, plus the
 * inherited request fields.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
	class ExtractTreeParams : ClientRequestWithFiltersParams
	{
		#region Properties
		public int EntityIdx { get; set; }
        public string OutputFileName { get; set; }
        public bool TabDelimited { get; set; }
		#endregion
	}
}
