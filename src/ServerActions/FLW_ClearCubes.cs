/*
 * Clears a list of cubes on the server. ClearCubesAction creates ClearCubesParams on first access
 * and passes its filtered request, description, user name, cube names and filter flag to
 * BEngInterface.Current.FLW_ClearCubes, returning that reply.
 */
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardUtilities;
using Procedures;


namespace BoardServerInterface.ServerActions
{
    class ClearCubesAction : IServerAction
    {
        private ClearCubesParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (m_InputParams == null)
                {
                    m_InputParams = new ClearCubesParams();
                }
                return m_InputParams;
            }
            set { m_InputParams = (ClearCubesParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.FLW_ClearCubes(((ClearCubesParams)InputParams).ClientRequestWithFilters, ((ClearCubesParams)InputParams).ProcedureDescription, ((ClearCubesParams)InputParams).UserName, ((ClearCubesParams)InputParams).Cubes,
                ((ClearCubesParams)InputParams).UseFilters);
        }
    }

    class ClearCubesParams : ClientRequestWithFiltersParams
    {
        /// <summary>
        /// Names of the cubes to clear; null until a caller sets it, and passed on unchanged.
        /// </summary>
        public List<string> Cubes { get; set; }

        public bool UseFilters { get; set; }
    }
}
