// Stand-in for the ValetSharedStructures.TYPES_VLT namespace of the product's other assemblies, which are not here.
using System;

namespace ValetSharedStructures.TYPES_VLT
{
    [Serializable]
    public class ValetClass
    {
    }

    [Serializable]
    public class ValetParamsClass
    {
    }
}
