// Stand-in for the BEng.WCF_ImplementsSender namespace of the product's other assemblies, which are not here:
// the client of the cluster service, and a stand-in cluster service that a test or the example hosts.
using System;
using System.ServiceModel;
using BEng.WCF_ServiceObjectTypes;
using BoardCommunicationLayer;
using BoardSharedStructures;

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

        /// <summary>
        /// Asks the cluster service at Host:Port over WCF; throws when nothing answers there.
        /// </summary>
        public BEng.WCF_ServiceObjectTypes.GetServerAddressResponse GetServerAddress(BEng.WCF_ServiceObjectTypes.GetServerAddressRequest request)
        {
            ChannelFactory<IClusterService> factory = RemoteChannelUtils<IClusterService>.GetWcfChannelFactory(new HostDescription { Host = Host, BasePort = Port }, 10);
            try
            {
                return factory.CreateChannel().GetServerAddress(request);
            }
            finally
            {
                factory.Abort();
            }
        }
    }

    /// <summary>
    /// The cluster service's contract: the node a user is sent to.
    /// </summary>
    [ServiceContract]
    public interface IClusterService
    {
        [OperationContract]
        GetServerAddressResponse GetServerAddress(GetServerAddressRequest request);
    }

    /// <summary>
    /// Stand-in cluster service: it sends every user to the address, port and slave name it holds.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ClusterService : IClusterService
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string SlaveName { get; set; }

        public GetServerAddressResponse GetServerAddress(GetServerAddressRequest request)
        {
            return new GetServerAddressResponse { Address = Address, Port = Port, SlaveName = SlaveName };
        }
    }
}
