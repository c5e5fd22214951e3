/*
 * Side panel that lists the fields a label can insert, grouped either by document part (article
 * detail lines or totals) or by traceability record type. Picking a group reloads the one shared
 * field source. Picking a field raises OnCampoDisponibleSeleccionado at most once per Show or
 * Loaded. Show reads the label type from the ControllerEtiqueta in DataContext before loading, so
 * that context must be set first. Close only raises OnClosed, and hiding is left to Hide.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    public partial class RegionCamposDisponibles : UserControl
    {
        /// <summary>
        /// Each command's Id equals its index in this list, which LoadCamposDocumento relies on to
        /// reselect it.
        /// </summary>
        private IList<Comando> gruposDocumento;
        private SourceTipoFichaTrazabilidad gruposTrazabilidad;
        private SourceCamposDisponibles camposDisponibles;
        /// <summary>
        /// Latch that lets only one field selection through. It is reset by Show and by the Loaded
        /// event.
        /// </summary>
        private bool yaSeleccionado;

        public RegionCamposDisponibles()
        {
            this.InitializeComponent();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            // Agregar comandos a la lista para mostrar posteriormente los campos a utilizar
            gruposDocumento = new List<Comando>();
            var comandoLinea = new Comando {Id = 0, Titulo = Strings.Get("sDetalleArticulo")};
            var comandoCabecera = new Comando {Id = 1, Titulo = Strings.Get("sTotales")};
            gruposDocumento.Add(comandoLinea);
            gruposDocumento.Add(comandoCabecera);
            this.ListBoxGruposDocumento.ItemsSource = gruposDocumento;
            this.ListBoxGruposDocumento.ItemSelected += ListBoxGruposDocumento_ItemSelected;

            // Agregar comandos a la lista para mostrar posteriormente los campos a utilizar
            gruposTrazabilidad = new SourceTipoFichaTrazabilidad();
            this.ListBoxGruposTrazabilidad.ItemsSource = gruposTrazabilidad;
            this.ListBoxGruposTrazabilidad.ItemSelected += ListBoxGruposTrazabilidad_ItemSelected;

            // Seleccionar líneas de Detalle por defecto
            camposDisponibles = new SourceCamposDisponibles();
            this.ListBoxCampos.ItemsSource = camposDisponibles;
            this.ListBoxCampos.ItemSelelected += ListBoxCampos_ItemSelelected;
            ListBoxGruposDocumento.SelectedItem = comandoLinea;

            this.Loaded += RegionCamposDisponibles_Loaded;

            BarraTitulo.Titulo = Strings.Get("sCamposDisponibles");
            tbDocumento.Text = Strings.Get("sDocumento");
            tbTrazabilidad.Text = Strings.Get("sTrazabilidad");
        }

        void RegionCamposDisponibles_Loaded(object sender, RoutedEventArgs e)
        {
            yaSeleccionado = false;
        }

        private void LoadCampos()
        {
            // Throws if DataContext is not a ControllerEtiqueta. The label type filters which
            // fields the source offers, and loading always starts on the detail-line group.
            camposDisponibles.TipoEtiqueta = (this.DataContext as ControllerEtiqueta).ModelEtiqueta.Ficha.Current.Tipo;
            LoadCamposDocumento(gruposDocumento[0]);
        }

        private void ListBoxGruposDocumento_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Clearing the other list keeps only one group highlighted across both lists.
            ListBoxGruposTrazabilidad.SelectedItem = null;
            LoadCamposDocumento(e.Value as Comando);
        }

        void ListBoxGruposTrazabilidad_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // Any value that is not a TipoFichaTrazabilidad, null included, is ignored.
            if (e.Value is TipoFichaTrazabilidad)
            {
                LoadCamposTrazabilidad(e.Value as TipoFichaTrazabilidad);
            }
        }

        public void Show()
        {
            yaSeleccionado = false;
            Visibility = Visibility.Visible;
            LoadCampos();
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

         private void LoadCamposDocumento(Comando comando)
        {
            // Id 0 loads detail-line fields and Id 1 loads totals fields. Any other Id loads
            // nothing.
            switch (comando.Id)
            {
                case 0:
                    camposDisponibles.LoadCamposLineaTiquet();
                    break;
                case 1:
                    camposDisponibles.LoadCamposCabeceraTiquet();
                    break;
            }
            // Reselects by index so the highlight matches even when called from LoadCampos. For
            // example, Id 1 selects the totals command.
            ListBoxGruposDocumento.SelectedItem = gruposDocumento[comando.Id];
        }

        private void LoadCamposTrazabilidad(TipoFichaTrazabilidad tipoFicha)
        {
            camposDisponibles.LoadCamposTrazabilidad(tipoFicha.IdTipoFicha);
        }
        
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Close();
        }

        public event EventHandler OnClosed;

        /// <summary>
        /// Does not hide the panel. Subscribers decide what closing means.
        /// </summary>
        public void Close()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        private void ListBoxCampos_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            if (e.Value != null)
            {
                // A value that is not a CampoDisponible becomes null and is dropped by the null
                // check in the sender.
                SendCampoDisponibleSeleccionado(e.Value as CampoDisponible);
            }
        }

        public void SendCampoDisponibleSeleccionado(CampoDisponible campo)
        {
            // The latch is set only when a subscriber exists and the field is non-null, so an
            // ignored call does not block the next one.
            if (yaSeleccionado == true)
            {
                return;
            }
            if (OnCampoDisponibleSeleccionado != null && campo != null)
            {
                yaSeleccionado = true;
                OnCampoDisponibleSeleccionado(this, new CampoDisponibleSeleccionadoEventArgs(campo));
            }
        }
        public event EventHandler<CampoDisponibleSeleccionadoEventArgs> OnCampoDisponibleSeleccionado;
    }
}
