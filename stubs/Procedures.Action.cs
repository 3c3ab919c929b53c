// Stand-in for the Procedures.Action namespace of the product's other assemblies, which are not here.
using System;

namespace Procedures.Action
{
    [Serializable]
    public class ProcedureAction
    {
        public string DatabaseName { get; set; }
    }
}
