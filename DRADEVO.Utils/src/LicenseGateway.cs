/*
 * Opens a WCF client channel to ILicenciaService using BasicHttpBinding with text message
 * encoding, and exposes it as Service; Direccion holds the endpoint address string.
 */
using System.ServiceModel;

namespace DRADEVO.Utils
{
    public class LicenseGateway
    {
        #region Propiedades

        private ILicenciaService FService;
        private string FDireccion;

        public ILicenciaService Service { get { return FService; } }

        public string Direccion
        {
            get { return FDireccion; }
            set
            {
                FDireccion = value;
            }
        }

        #endregion

        #region Constructores

        public LicenseGateway()
        {
            FDireccion = "http://key.licensing.example";
            var address = new EndpointAddress(FDireccion);
            var binding = new BasicHttpBinding { MessageEncoding = WSMessageEncoding.Text };
            // The channel is built once here, from the default address, and the ChannelFactory is
            // not kept.
            FService = new ChannelFactory<ILicenciaService>(binding, address).CreateChannel();
        }


        #endregion

        #region Metodos

        /// <summary>
        /// Closes the proxy when it is an IChannel, then sets FService to null so Service returns
        /// null afterwards.
        /// </summary>
        private void Close()
        {
            if (FService != null)
            {
                if (FService is System.ServiceModel.Channels.IChannel)
                {
                    (FService as System.ServiceModel.Channels.IChannel).Close();
                }
                FService = null;
            }
        }

        #endregion
    }
}
