/*
 * Arguments for the synchronous multi-layout action: screen name, capsule path, shared filters,
 * screen ID, a master Guid, and a Guid-keyed table of core layouts.
 */
using System;
using BoardUtilities;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class ExecuteMultipleSyncLayoutParams : IInputParameters
    {
        #region Properties
        public string ScreenName { get; set; }
        public string CapsulePath { get; set; }
        public GenericSerializableHashtable<Guid, CoreLayout> Layouts { get; set; }
        public ClientFilters Filters { get; set; }
        public Guid CliLayMasterGuid { get; set; }
        public Guid ScreenID { get; set; }
        #endregion
    }
}
