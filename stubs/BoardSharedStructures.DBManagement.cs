// Stand-in for the BoardSharedStructures.DBManagement namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using BoardSharedStructures;

namespace BoardSharedStructures.DBManagement
{
    [Serializable]
    public class DB_Group
    {
        public string Name { get; set; }
        public List<int> EntityIdxs { get; set; } = new List<int>();
        public List<string> CubeNames { get; set; } = new List<string>();
    }

    [Serializable]
    public class DB_Name : BoardSharedStructures.ServerResponse
    {
    }

    [Serializable]
    public class DBManager_TimeProperties : BoardSharedStructures.IServerActionResponse
    {
        public int FirstYear { get; set; }
        public int LastYear { get; set; }
    }

    public enum DbManagerLockType
    {
        None
    }
}
