// Stand-in for the BoardCapsuleManager namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using System.IO;
using BoardUtilities;

namespace BoardCapsuleManager
{
    [Serializable]
    public class Capsule
    {
        public string Path { get; set; }
        public bool Overwrite { get; set; }
        public GenericSerializableHashtable<Guid, string> ScreenList { get; set; }

        /// <summary>
        /// The names of the databases the capsule refers to.
        /// </summary>
        public List<string> Databases { get; set; } = new List<string>();
    }
}
