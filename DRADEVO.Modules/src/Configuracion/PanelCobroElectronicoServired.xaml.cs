/*
 * Fills three labels from localized string keys and, when SaveChanges is called, writes the shared
 * ExternalDevices.Tef object out through a TefXmlSerializer.
 */
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for PanelCobroElectronicoServired.xaml
    /// </summary>
    public partial class PanelCobroElectronicoServired : UserControl
    {
        public PanelCobroElectronicoServired()
        {
            InitializeComponent();

            tbNumeroTerminal.Text = Strings.Get("sNumeroTerminal");
            tbNumeroComercio.Text = Strings.Get("sNumeroComercio");
            tbClaveFirma.Text = Strings.Get("sClaveFirma");
        }

        public void SaveChanges()
        {
            // SaveChanges reads none of this panel's fields; it saves whatever state
            // ExternalDevices.Tef holds at the moment of the call.
            TefXmlSerializer serializer = new TefXmlSerializer();
            serializer.Save(ExternalDevices.Tef);
        }
    }
}
