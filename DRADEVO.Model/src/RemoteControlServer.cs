/*
 * Hosts the IRemoteControlService WCF endpoint on localhost and lets remote-control calls act on
 * the UI thread. Instance is the shared object, and the static Dispatcher must be set before
 * HideViewControlRemoto, ShowError or ReStartReplication is used, because each queues its work on
 * it with BeginInvoke and returns before that work runs. ShowViewControlRemoto runs on the
 * caller's thread.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Replicacion;
using System.ServiceModel;
using DRADEVO.Entities;
using System.Threading;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class RemoteControlServer 
    {
        private ServiceHost serviceHost;
        public static readonly RemoteControlServer Instance = new RemoteControlServer();
        public static Dispatcher Dispatcher { get; set; }

        public void Open()
        {
            string hostName =  "localhost";

            Uri baseAddress = new Uri(string.Format("http://{0}:8020/RemoteControlService", hostName));
            serviceHost = new ServiceHost(typeof(RemoteControlService), new Uri[] { baseAddress });

            BasicHttpBinding binding = new BasicHttpBinding();
            // MTOM encoding with buffered transfer; buffered mode needs MaxBufferSize to match
            // MaxReceivedMessageSize, and both are 10,000,000 bytes.
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            binding.TransferMode = TransferMode.Buffered;
            binding.MaxReceivedMessageSize = 10000000;
            binding.MaxBufferSize = 10000000;
            binding.MaxReceivedMessageSize = 10000000;
            binding.ReaderQuotas.MaxDepth = 10000000;
            binding.ReaderQuotas.MaxStringContentLength = 10000000;
            binding.ReaderQuotas.MaxArrayLength = 10000000;
            // Lets an idle connection stay open for up to 15 minutes.
            binding.ReceiveTimeout = new TimeSpan(0, 15, 0);
            serviceHost.AddServiceEndpoint(typeof(IRemoteControlService), binding, "RemoteControlService");

             // Enable metadata publishing.
            System.ServiceModel.Description.ServiceMetadataBehavior smb = new System.ServiceModel.Description.ServiceMetadataBehavior();
            // Serves the service metadata over HTTP GET at the base address.
            smb.HttpGetEnabled = true;
            serviceHost.Description.Behaviors.Add(smb);
            serviceHost.Open();
         }

        public void Close()
        {
            // Clearing serviceHost after closing lets Open build a fresh host later; calling Close
            // again does nothing.
            if (serviceHost != null && serviceHost.State != CommunicationState.Closed)
            {
                serviceHost.Close();
                serviceHost = null;
            }
        }

        public void ShowViewControlRemoto()
        {
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            viewManager.ShowControlRemoto();
        }

        public void HideViewControlRemoto()
        {
            // Send is the highest dispatcher priority, so the view is hidden ahead of other queued
            // UI work.
            RemoteControlServer.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                    new ThreadStart(() =>
                    {
                        IViewManager viewManager = Container.Instance.Get<IViewManager>();
                        viewManager.HideControlRemoto();
                    })
                 );     
        }

        public void ShowError(string message)
        {
            RemoteControlServer.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                new ThreadStart(() =>
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowErrorControlRemoto(message);
                })
                );  
        }

        public void ReStartReplication()
        {
            RemoteControlServer.Dispatcher.BeginInvoke(DispatcherPriority.Send,
                                    new ThreadStart(() =>
                                    {
                                        Replication.Instance.Start();
                                    })
                                 );
        }
    }

    /// <summary>
    /// Holds a terminal before and after a change, as a pair of old and new values.
    /// </summary>
    public class InfoCambiosRed
    {
        public DRADEVO.Entities.Terminal OldTerminal { get; set; }
        public DRADEVO.Entities.Terminal NewTerminal { get; set; }
    }

    public class InfoServidorToDesconectado
    { 
        public DRADEVO.Entities.Terminal Terminal { get; set; }
        public bool hayCambioServidorEnLaRed { get; set; }
    }
}
