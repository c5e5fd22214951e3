/*
 * Drives a two-step overlay for regenerating article references. Show places a numeric balloon
 * seeded with 1. A confirmed number is stored and swaps the input panel for an
 * overwrite-confirmation panel, while a cancel hides the region. Continuing passes the stored
 * number to the controller's article model, and both buttons end by hiding the region and clearing
 * the balloon. Visibility changes of the confirmation panel are re-raised as
 * IsPanelConfirmacionVisibleChanged.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionGeneracionReferencias : IRegionGeneracionReferencias
    {
        #region atributos

        /// <summary>
        /// Starting number handed to GenerarReferenciasArticulo. Show always resets it to 1, and
        /// a confirmed balloon entry sets it to the chosen number.
        /// </summary>
        private long referenciaInicial;

        #endregion

        public RegionGeneracionReferencias()
        {
            InitializeComponent();

            balloonEntradaNumerica.NumeroSeleccionado += balloonEntradaNumerica_NumeroSeleccionado;
            // IsVisible also depends on ancestors, so collapsing the whole region in Hide raises
            // this handler too when the confirmation panel was showing.
            this.PanelConfirmacionSobreescrituraReferencias.IsVisibleChanged += PanelConfirmacionSobreescrituraReferencias_IsVisibleChanged;

            this.btIniciarGeneracionReferenciasSinComprobacion.Content = Strings.Get("sContinuar");
            this.btCancelarGeneracionReferenciasSinComprobacion.Content = Strings.Get("sCancelar");

            this.balloonEntradaNumerica.Caption = Strings.Get("sEntrePLUInicial");

            this.tbAviso.Text = Strings.Get("sAviso");
        }


        #region IRegion Members

        public bool IsRegionVisible
        {
            get { return this.Visibility == Visibility.Visible; }
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Uses IsVisible, not Visibility, so it reads false while the region itself is hidden even
        /// if the panel's own Visibility is Visible.
        /// </summary>
        public bool IsPanelConfirmacionVisible
        {
            get
            {
                return this.PanelConfirmacionSobreescrituraReferencias.IsVisible;
            }
        }

        /// <summary>
        /// May be null; the continue button checks it before use.
        /// </summary>
        private IControllerConfiguracion Controller
        {
            get
            {
                return this.DataContext as IControllerConfiguracion;
            }
        }

        #endregion

        #region Metodos públicos

        /// <summary>
        /// Resets both panels on every call, so a reopened region always starts at the input step
        /// whatever state Hide left.
        /// </summary>
        public void Show(Point posicionEntradaReferencia, PosicionFlecha posicionFlechaEntradaReferencia)
        {
            this.PanelIntroduccionReferenciaInicial.Visibility = Visibility.Visible;
            this.PanelConfirmacionSobreescrituraReferencias.Visibility = Visibility.Collapsed;

            this.Visibility = Visibility.Visible;

            // Reset before ShowInput so the balloon opens at 1 rather than at the previous run's
            // number.
            this.referenciaInicial = 1;

            this.balloonEntradaNumerica.PosicionFlecha = posicionFlechaEntradaReferencia;
            // Canvas.SetTop and SetLeft only place the balloon when its parent is a Canvas; the
            // point is used as given, X for left and Y for top.
            Canvas.SetTop(this.balloonEntradaNumerica, posicionEntradaReferencia.Y);
            Canvas.SetLeft(this.balloonEntradaNumerica, posicionEntradaReferencia.X);

            this.balloonEntradaNumerica.ShowInput(this.referenciaInicial);
        }

        /// <summary>
        /// Leaves the panel visibilities untouched; Show is what restores the input step.
        /// </summary>
        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            this.balloonEntradaNumerica.Clear();
        }

        #endregion

        #region Handlers

        #region balloonEntradaNumerica

        private void balloonEntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            // Only a cancelled entry hides the region here. A confirmed entry keeps the number
            // and swaps to the confirmation panel.
            if (e.Cancelado == false)
            {
                // For example, confirming 250 stores 250 here, and Continue later generates
                // references starting from 250.
                this.referenciaInicial = (long)e.Value;
                this.PanelIntroduccionReferenciaInicial.Visibility = Visibility.Collapsed;
                this.PanelConfirmacionSobreescrituraReferencias.Visibility = Visibility.Visible;
                return;
            }

            this.Hide();
        }

        #endregion

        #region botones popUp

        #region GeneracionReferenciasSinComprobacion

        private void btIniciarGeneracionReferenciasSinComprobacion_Click(object sender, RoutedEventArgs e)
        {
            // With no controller or no article model, generation is skipped but the region is
            // still hidden.
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
            {
                // Generation runs on the number confirmed in the balloon.
                this.Controller.ModelEdicionArticulo.GenerarReferenciasArticulo(this.referenciaInicial);
            }

            this.Hide();
        }

        /// <summary>
        /// Only hides; the stored number is replaced with 1 by the next Show.
        /// </summary>
        private void btCancelarGeneracionReferenciasSinComprobacion_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        #endregion

        #endregion

        private void PanelConfirmacionSobreescrituraReferencias_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.SendIsPanelConfirmacionVisibleChanged();
        }

        #endregion

        #region Eventos

        public event EventHandler<EventArgs> IsPanelConfirmacionVisibleChanged;
        private void SendIsPanelConfirmacionVisibleChanged()
        {
            // The null check lets the event be raised safely when nobody has subscribed.
            if (this.IsPanelConfirmacionVisibleChanged != null)
            {
                this.IsPanelConfirmacionVisibleChanged(this, new EventArgs());
            }
        }

        #endregion
    }
}
