/*
 * Hosts the replication WCF service inside this process. Open builds a ServiceHost on localhost
 * port 8021 with one MTOM basic-HTTP endpoint and HTTP GET metadata, and Close shuts it down. A
 * single shared object is exposed through Instance, and the host is kept in a field so Close can
 * reach it.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Windows;
using System.Windows.Threading;

namespace DRADEVO.Replicacion
{
    public class ReplicationServer
    {
        public static readonly ReplicationServer Instance = new ReplicationServer();

        private ServiceHost serviceHost;

        public static Dispatcher Dispatcher { get; set; }

        public void Open()
        {  
            string IPserver = "localhost";          
            // The endpoint below is added with the relative address ReplicationService, so its
            // full address is this base plus that segment, which is the doubled path
            // ServiceFactoryRemote dials.
            Uri relativeAddress = new Uri(string.Format ("http://{0}:8021/ReplicationService", IPserver));
            serviceHost = new ServiceHost(typeof(ReplicationService), relativeAddress);
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            binding.TransferMode    = TransferMode.Buffered;
            // Buffer, message and reader quota limits are all 10,000,000, matching the client
            // binding in ServiceFactoryRemote. With buffered transfer, WCF requires MaxBufferSize
            // to equal MaxReceivedMessageSize.
            binding.MaxBufferSize   = 10000000;
            binding.MaxReceivedMessageSize = 10000000;
            binding.ReaderQuotas.MaxDepth  = 10000000;
            binding.ReaderQuotas.MaxStringContentLength = 10000000;
            binding.ReaderQuotas.MaxArrayLength = 10000000;
            serviceHost.AddServiceEndpoint(typeof(IReplicationService), binding, "ReplicationService");

            // Enable metadata publishing over HTTP GET.
            ServiceMetadataBehavior behavior = new ServiceMetadataBehavior();
            behavior.HttpGetEnabled = true;
            serviceHost.Description.Behaviors.Add(behavior);

            // Open the ServiceHostBase to create listeners and start listening for messages.
            serviceHost.Open();
        }

        public void Close()
        {
            // Close may be called before Open or twice. Clearing the field lets a later Open
            // create a fresh host, since a closed ServiceHost cannot be reopened.
            if (serviceHost != null && serviceHost.State != CommunicationState.Closed)
            {
                serviceHost.Close();
                serviceHost = null;
            }
        }       
    }
}
