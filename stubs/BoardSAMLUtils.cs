// Stand-in for the BoardSAMLUtils namespace of the product's other assemblies, which are not here.
using System;

namespace BoardSAMLUtils
{
    [Serializable]
    public class SAMLAuthenticationRequest
    {
    }
}
