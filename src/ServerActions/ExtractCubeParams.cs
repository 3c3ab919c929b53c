/*
 * Extraction arguments for one cube: which cube and version, the output file, and two format
 * flags, on top of the request fields inherited from ClientRequestWithFiltersParams.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
	class ExtractCubeParams : ClientRequestWithFiltersParams
	{
		#region Properties
		public bool FloatingPoint { get; set; }
        public string CubeName { get; set; }
        public int CubeVersion { get; set; }
        public string OutputFileName { get; set; }
        public bool TabDelimited { get; set; }
        #endregion
	}
}
