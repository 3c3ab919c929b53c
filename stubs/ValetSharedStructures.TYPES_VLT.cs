// Stand-in for the ValetSharedStructures.TYPES_VLT namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;

namespace ValetSharedStructures.TYPES_VLT
{
    /// <summary>
    /// A file of the Valet folder: its name, the bytes a client uploads, and what was detected in it.
    /// </summary>
    [Serializable]
    public class ValetClass
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public ValetParamsClass Detection { get; set; }
    }

    /// <summary>
    /// The columns detected in a CSV file: the number columns become cubes, the others entities.
    /// </summary>
    [Serializable]
    public class ValetParamsClass
    {
        public string FileName { get; set; }
        public string Encoding { get; set; }
        public char Delimiter { get; set; }
        public List<string> Columns { get; set; } = new List<string>();
        public List<string> NumberColumns { get; set; } = new List<string>();
    }
}
