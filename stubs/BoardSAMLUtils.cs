// Stand-in for the BoardSAMLUtils namespace of the product's other assemblies, which are not here.
using System;

namespace BoardSAMLUtils
{
    [Serializable]
    public class SAMLAuthenticationRequest
    {
        /// <summary>
        /// Where the sign-in request is sent.
        /// </summary>
        public string Url { get; set; }
    }
}
