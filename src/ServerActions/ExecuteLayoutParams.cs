/*
 * Arguments for a single-layout action: the layout to run, the filters to apply, the screen name
 * and capsule path, and the IDs of its control and screen.
 */
using System;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions 
{ 
   class ExecuteLayoutParams : IInputParameters 
   { 
    #region Properties
        public string ScreenName           { get; set; }
        public string CapsulePath          { get; set; }
        public CoreLayout CoreLayout       { get; set; }
        public ClientFilters Filters       { get; set; }
        public Guid ControlID              { get; set; }
        public Guid ScreenID               { get; set; }
    #endregion
   } 
} 
