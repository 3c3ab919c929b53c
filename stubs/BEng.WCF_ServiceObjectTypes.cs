// Stand-in for the BEng.WCF_ServiceObjectTypes namespace of the product's other assemblies, which are not here.
using System;

namespace BEng.WCF_ServiceObjectTypes
{
    [Serializable]
    public class GetServerAddressRequest
    {
        public string UserName { get; set; }
    }

    [Serializable]
    public class GetServerAddressResponse
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string SlaveName { get; set; }
    }
}
