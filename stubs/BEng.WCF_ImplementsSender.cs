// Stand-in for the BEng.WCF_ImplementsSender namespace of the product's other assemblies, which are not here.
using System;
using BEng.WCF_ServiceObjectTypes;

namespace BEng.WCF_ImplementsSender
{
    public class RemoteClusterService
    {
        public int Port { get; set; }
        public string Host { get; set; }
        public RemoteClusterService(string host, int port)
        {
            Host = host;
            Port = port;
        }
        public BEng.WCF_ServiceObjectTypes.GetServerAddressResponse GetServerAddress(BEng.WCF_ServiceObjectTypes.GetServerAddressRequest request)
        {
            throw new NotSupportedException("GetServerAddress: not written yet");
        }
    }
}
