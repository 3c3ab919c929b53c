/*
 * Plain argument bag holding a procedure name, a server-side procedure user name, a core layout
 * and client filters, with no logic of its own.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class ExecuteFlowLayoutParams : IInputParameters
    {
        #region Properties
        public string ProcedureName { get; set; }
        public string ServerSideProcedureUserName { get; set; }
        public CoreLayout CoreLayout { get; set; }
        public ClientFilters Filters { get; set; }
        #endregion
    }
}
