/*
 * Carries a list of groups to the group-setting actions; the list starts out null.
 */
using System.Collections.Generic;
using BoardSharedStructures.DBManagement;

namespace BoardServerInterface.ServerActions
{
    class GroupsParams : IInputParameters
    {
        public List<DB_Group> Groups { get; set; }
    }
}
