/*
 * A client-listing filter form with three fields: postal code, NIF and phone. Typing into any
 * field blanks the other two, so the filter carries at most one criterion. Accept wraps the three
 * texts in a FiltroListadoCliente and raises OnClosed as not cancelled. Closing from the title bar
 * raises it as cancelled with a null filter. Inicializar empties all three fields and focuses the
 * postal code box, ready for reuse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Result of closing the filter region. Subscribers should check IsCancelled before reading
    /// Filtro, which is null on a title-bar close.
    /// </summary>
    public class RegionFiltroListadoClienteClosed : EventArgs
    {
        public RegionFiltroListadoClienteClosed(bool isCancelled, FiltroListadoCliente filtro)
        {
            Filtro = filtro;
            IsCancelled = isCancelled;
        }

        public bool IsCancelled { get; private set; }

        public FiltroListadoCliente Filtro { get; private set; }
    }

    public partial class RegionFiltroListadoCliente : UserControl, IRegionFiltroListadoCliente
    {
        public event EventHandler<RegionFiltroListadoClienteClosed> OnClosed;

        public RegionFiltroListadoCliente()
        {
            InitializeComponent();

            BarraTitulo.OnClose += BarraTitulo_OnClose;

            tBoxCodigoPostal.TextChanged += tBoxCodigoPostal_TextChanged;

            tBoxNIF.TextChanged += tBoxNIF_TextChanged;

            tBoxTelefono.TextChanged += tBoxTelefono_TextChanged;

            BarraTitulo.Titulo = Recursos.Strings.Get("sFiltroListadoCliente");
            tbCodigoPostal.Text = Recursos.Strings.Get("sCodigoPostal");
            tbNIF.Text = Recursos.Strings.Get("sNIF");
            tbTelefono.Text = Recursos.Strings.Get("sTelefono");
            btAceptar.Content = Recursos.Strings.Get("sAceptar");
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnClosed(true, null);
        }

        public void Inicializar()
        {
            tBoxCodigoPostal.UnMaskedText = "";
            tBoxNIF.UnMaskedText = "";
            tBoxTelefono.UnMaskedText = "";

            HelperView.SetFocus(tBoxCodigoPostal, true);
        }

        void tBoxTelefono_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only non-empty text clears the others. For example, typing a phone after entering a
            // postal code blanks both the postal code and the NIF.
            if (!string.IsNullOrEmpty(tBoxTelefono.Text))
            {
                tBoxNIF.UnMaskedText = "";
                tBoxCodigoPostal.UnMaskedText = "";
            }
        }

        void tBoxNIF_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tBoxNIF.Text))
            {
                tBoxTelefono.UnMaskedText = "";
                tBoxCodigoPostal.UnMaskedText = "";
            }
        }

        void tBoxCodigoPostal_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tBoxCodigoPostal.Text))
            {
                tBoxTelefono.UnMaskedText = "";
                tBoxNIF.UnMaskedText = "";
            }
        }

        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            FiltroListadoCliente filtro = new FiltroListadoCliente();
            // All three texts are copied as they stand, so the two fields that were cleared arrive
            // as empty strings.
            filtro.CodigoPostal = tBoxCodigoPostal.Text;
            filtro.NIF = tBoxNIF.Text;
            filtro.Telefono = tBoxTelefono.Text;

            SendOnClosed(false, filtro);
        }

        private void SendOnClosed(bool isCancelled, FiltroListadoCliente filtro)
        {
            if (OnClosed != null)
            {
                OnClosed(this, new RegionFiltroListadoClienteClosed(isCancelled, filtro));
            }
        }
    }
}
