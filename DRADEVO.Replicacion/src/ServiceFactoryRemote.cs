/*
 * Creates the client-side WCF channel to a remote replication server and keeps one live channel
 * per factory object. GetService closes any previous channel before building a new one, so a
 * channel returned earlier must not be used after the next call. CloseService releases the current
 * channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace DRADEVO.Replicacion
{
    public class ServiceFactoryRemote : IReplicationServiceFactory
    {
        private IReplicationService service;

        public IReplicationService GetService(string ipServer)
        {
            // Each call builds a new channel, even for the same ipServer; the old one is closed
            // first.
            if (service != null)
            {
                CloseService();
            }
            createService(ipServer);
            return service;
        }

        private void createService(string ipServer)
        {
            // The path repeats ReplicationService because the server's base address already ends
            // in it and its endpoint adds the same segment.
            string remoteAddress = string.Format("http://{0}:8021/ReplicationService/ReplicationService", ipServer);
            EndpointAddress ea = new EndpointAddress(remoteAddress);

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            binding.TransferMode = TransferMode.Buffered;
            binding.MaxReceivedMessageSize = 10000000;
            binding.MaxBufferSize = 10000000;
            binding.MaxReceivedMessageSize = 10000000;
            binding.ReaderQuotas.MaxDepth = 10000000;
            binding.ReaderQuotas.MaxStringContentLength = 10000000;
            binding.ReaderQuotas.MaxArrayLength = 10000000;

            // 20 minutes, so long replication runs are not cut off; on the client the send timeout
            // bounds the whole call, reply included.
            binding.SendTimeout = new TimeSpan(0, 20, 0);
            ChannelFactory<IReplicationService> channelFactory = new ChannelFactory<IReplicationService>(binding, ea);
            service = channelFactory.CreateChannel();
        }
        
        #region IReplicationServiceFactory Members

        public void CloseService()
        {
            if (service != null)
            {
                // Channels made by ChannelFactory.CreateChannel implement IChannel, so this branch
                // is the normal path.
                if (service is IChannel)
                {
                    // A faulted channel throws on Close, so it is aborted instead; any other state
                    // is closed gracefully.
                    if ((service as IChannel).State == CommunicationState.Faulted)
                        (service as IChannel).Abort();
                    else
                        (service as IChannel).Close();
                }
                service = null;
            }
        }

        #endregion
    }
}
