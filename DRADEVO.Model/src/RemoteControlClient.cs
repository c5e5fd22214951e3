/*
 * Holds a client channel to a remote control service on a given host. The constructor creates the
 * channel straight away. It uses a BasicHttpBinding with MTOM encoding, buffered transfer, limits
 * of 10,000,000 and a 10-second send timeout. A null or empty address leaves the channel null, so
 * TestConnection returns false and CloseService does nothing. Callers reach the service operations
 * through Service and release the connection with CloseService.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DRADEVO.Model
{
    public class RemoteControlClient : IRemoteControlClient
    {
        IRemoteControlService service;
        public RemoteControlClient(string direccionIP)
        {
            service = GetService(direccionIP);
        }

        private IRemoteControlService GetService(string direccionIP)
        {
            IRemoteControlService channel = null;

            if (!String.IsNullOrEmpty(direccionIP))
            {
                string sURI = string.Format("http://{0}:8020/RemoteControlService/RemoteControlService", direccionIP);

                EndpointAddress address = new EndpointAddress(sURI);
                BasicHttpBinding binding = new BasicHttpBinding();

                binding.MessageEncoding = WSMessageEncoding.Mtom;
                // In buffered mode the whole message is held in memory, and WCF requires
                // MaxBufferSize to match MaxReceivedMessageSize, which is why both are set to the
                // same value.
                binding.TransferMode = TransferMode.Buffered;

                binding.MaxReceivedMessageSize = 10000000;   
                binding.MaxBufferSize = 10000000;
                binding.MaxReceivedMessageSize = 10000000;
                binding.ReaderQuotas.MaxDepth = 10000000;
                binding.ReaderQuotas.MaxStringContentLength = 10000000;
                binding.ReaderQuotas.MaxArrayLength = 10000000;

                //Ponemos tiempo de espera aquí para ganar tiempo en las comprobaciones si el servicio no está arrancado.
                binding.SendTimeout = new TimeSpan(0, 0, 0, 10);      //hasta que no se envía el mensaje
                // That is 15 minutes, so long-running replies are not cut off.
                binding.ReceiveTimeout = new TimeSpan(0, 0, 15, 0);   //pendiente a recibirlo

                // The factory is not kept, and only the channel is used afterwards.
                ChannelFactory<IRemoteControlService> channelFactoty = new ChannelFactory<IRemoteControlService>(binding, address);
                channel = channelFactoty.CreateChannel();
            }

            return channel;
        }

        public void CloseService()
        {
            // Channels from CreateChannel implement IChannel, so closing through it (or aborting it
            // when faulted) releases the connection.
            if (service != null && service is IChannel)
            {
                // Closing a faulted channel throws, so a faulted channel is aborted instead.
                if (((IChannel)service).State == CommunicationState.Faulted)
                    ((IChannel)service).Abort();
                else
                    ((IChannel)service).Close();
            }
        }

        public bool TestConnection()
        {
            if (service == null)
                return false;

            try
            {
                // Any failure, such as a timeout or an unreachable endpoint, is reported as false
                // rather than thrown.
                return (service.IsOnLine());
            }
            catch 
            { 
                return false;
            }
        }

        public IRemoteControlService Service
        {
            get{return service;}
        }
    }
}
