// Stand-in for the Procedures namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BoardSharedStructures;
using Procedures.Action;

namespace Procedures
{
    [Serializable]
    public class ProcedureContext
    {
        /// <summary>
        /// Identifies a run: its checkpoint and its frozen state are kept by this id.
        /// </summary>
        public Guid Id { get; set; }
        public Dictionary<string, string> DataDictionaryVersions { get; set; }
        public ClientFilters Filters { get; set; }
        public Procedure Procedure { get; set; }
        public string User { get; set; }
        public void UpdateClientFilters(ClientFilters filters)
        {
            Filters = filters;
        }
    }

    public class ProcedureRunner
    {
        public ProcedureContext Context { get; set; }
    }

    [Serializable]
    public class Procedure
    {
        public string Description { get; set; }
        public string DefaultDatabase { get; set; }
        public AdvancedObservableDataModel AdvancedObservableDataModel { get; set; } = new AdvancedObservableDataModel();
    }

    [Serializable]
    public class AdvancedObservableDataModel
    {
        public List<ProcedureActionRow> ObservableDataModel { get; set; } = new List<ProcedureActionRow>();
    }

    [Serializable]
    public class ProcedureActionRow
    {
        public System.Collections.ObjectModel.ObservableCollection<Procedures.Action.ProcedureAction> ObservableCollection { get; set; }
    }
}
