/*
 * Runs a search over traceability records of one type and shows a report for the record currently
 * selected in the results. Each change to the entry box re-runs the model's search. The current
 * item of the result list decides whether the edit command is enabled and which report the viewer
 * shows. Initialize creates the model and must run before the search does anything. Every way out
 * (toolbar command, accept button or title-bar close) ends in one OnClosed event carrying an
 * action and the selected record, and only the accept and close paths dispose the model.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class FrameConsultaFichasTrazabilidad : UserControl, IFrameConsultaFichasTrazabilidad
    {
        /// <summary>
        /// Passed to the command set in Initialize; the accept button is collapsed in Configuracion
        /// mode and visible in the other two.
        /// </summary>
        public enum Modo { Configuracion, Estadistica, Venta };
        private ComandosConsultaFichas comandos;

        public IModelConsultaFichasTrazabilidad Model { get; private set; }
        /// <summary>
        /// Backing delegate for OnClosed; the explicit add/remove accessors below write it under a
        /// lock.
        /// </summary>
        EventHandler<ConsultaFichasTrazabilidadClosedEventArgs> el;

        public FrameConsultaFichasTrazabilidad()
        {
            InitializeComponent();
            this.comandos = new ComandosConsultaFichas();
            this.ToolBarConsulta.ItemsSource = this.comandos;
            this.ToolBarConsulta.ComandoSelected += new ComandoSelectedEventHandler(ToolBarConsulta_ComandoSelected);
            BarraTitulo.Titulo = Strings.Get("sConsultaFichas");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            btAceptar.Content = Strings.Get("sAceptar");
            tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");
            btAceptar.Click += new RoutedEventHandler(btAceptar_Click);
            tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            this.Loaded += new RoutedEventHandler(FrameConsultaFichasTrazabilidad_Loaded);
        }

        /// <summary>
        /// Runs each time the control enters the visual tree: it re-reads the title, asks the model
        /// to rebuild its report and hands it to the viewer. With no model yet, the title and
        /// report are cleared instead.
        /// </summary>
        void FrameConsultaFichasTrazabilidad_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshEstadoComandoEditarFicha();            
            if (this.Model != null && this.Model.TipoFicha != null)
            {
                tbTitle.Text = this.Model.TipoFicha.Descripcion;
            }
            else
            {
                tbTitle.Text = "";
            }
            HelperView.SetFocus(tbEntrada);

            if (this.Model != null)
            {
                this.Model.RefreshInforme();
                visualizadorInforme.Informe = this.Model.Informe;
            }
            else
            {
                visualizadorInforme.Informe = null;
            }
        }


        /// <summary>
        /// Builds a fresh model for the given record type and resets the search. The text handler
        /// is detached while the entry box is cleared so that clearing does not start a second
        /// search, and the finally block re-attaches it even if a step throws.
        /// </summary>
        public void Initialize(TipoFichaTrazabilidad tipoFicha, Modo modo)
        {
            try
            {
                tbEntrada.TextChanged -= new TextChangedEventHandler(tbEntrada_TextChanged);
                comandos.SetModo(modo);
                btAceptar.Visibility = modo == Modo.Configuracion ? Visibility.Collapsed : Visibility.Visible;
                this.Model = new ModelConsultaFichasTrazabilidad(tipoFicha);
                Model.SourceBusqueda.CurrentChanged += new EventHandler(SourceBusqueda_CurrentChanged);
                ListBoxFichas.ItemsSource = this.Model.SourceBusqueda;
                tbTitle.Text = this.Model.TipoFicha != null ? this.Model.TipoFicha.Descripcion : null;
                tbEntrada.UnMaskedText = "";
                HelperView.SetFocus(tbEntrada, true);
                // The initial search with empty text must be run by hand here, because the text
                // handler is detached at this point.
                this.Model.Busqueda.Buscar("");
                RefreshEstadoComandoEditarFicha();
                visualizadorInforme.Informe = this.Model.Informe;
            }
            finally
            {
                tbEntrada.TextChanged += new TextChangedEventHandler(tbEntrada_TextChanged);
            }
        }

        /// <summary>
        /// Each keystroke re-runs the search with the full current text; it is ignored before
        /// Initialize has created a model.
        /// </summary>
        void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Model != null)
            {
                this.Model.Busqueda.Buscar(tbEntrada.Text);
            }
        }

        void SourceBusqueda_CurrentChanged(object sender, EventArgs e)
        {
            RefreshEstadoComandoEditarFicha();
            visualizadorInforme.Informe = this.Model != null ? this.Model.Informe : null;
        }

        /// <summary>
        /// Command 30 (edit) is enabled only while the result list has a current item; with no
        /// model or no source it stays disabled.
        /// </summary>
        void RefreshEstadoComandoEditarFicha()
        {
            bool editarFichaEnabled = false;
            if (this.Model != null && this.Model.SourceBusqueda != null)
            {
                editarFichaEnabled = !(this.Model.SourceBusqueda.Current == null);
            }
            comandos.SetComandoEnabled(30, editarFichaEnabled);
        }

        void ToolBarConsulta_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            FichaTrazabilidad fichaTrazabilidadSeleccionada = null;
            if (this.Model != null && this.Model.SourceBusqueda != null)
            {
                fichaTrazabilidadSeleccionada = this.Model.SourceBusqueda.Current as FichaTrazabilidad;
            }

            // Command ids map 10 to Configurar, 20 to Nuevo and 30 to Editar, and any other id is
            // ignored. The selected record, which may be null, is passed in all three cases, and
            // the model stays alive for the host.
            switch (e.Comando.Id)
            {
                case 10:
                    SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Configurar, fichaTrazabilidadSeleccionada);
                    break;
                
                case 30:
                    SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Editar, fichaTrazabilidadSeleccionada);
                    break;
                
                case 20:
                    SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Nuevo, fichaTrazabilidadSeleccionada);
                    break;
            }
        }

        /// <summary>
        /// The current record is read before the model is disposed and set to null, since it cannot
        /// be reached afterwards. Removing with a new delegate works because delegates compare
        /// equal by target and method.
        /// </summary>
        void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            FichaTrazabilidad fichaTrazabilidadSeleccionada = null;
            if (this.Model != null)
            {
                if (this.Model.SourceBusqueda != null)
                {
                    fichaTrazabilidadSeleccionada = this.Model.SourceBusqueda.Current as FichaTrazabilidad;
                    this.Model.SourceBusqueda.CurrentChanged -= new EventHandler(SourceBusqueda_CurrentChanged);
                }
                this.Model.Dispose();
                this.Model = null;
            }
            SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Salir, fichaTrazabilidadSeleccionada);
        }

        /// <summary>
        /// Same teardown as the accept button, but the event always reports no record.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (this.Model != null)
            {
                if (this.Model.SourceBusqueda != null)
                {
                    this.Model.SourceBusqueda.CurrentChanged -= new EventHandler(SourceBusqueda_CurrentChanged);
                }
                this.Model.Dispose();
                this.Model = null;
            }
            SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Salir, null);
        }

        /// <summary>
        /// Locks on the instance so that concurrent subscribe and unsubscribe calls do not lose
        /// handlers.
        /// </summary>
        public event EventHandler<ConsultaFichasTrazabilidadClosedEventArgs> OnClosed
        {
            add { lock (this) el += value; }
            remove { lock (this) el -= value; }
        }


        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        void SendOnClosed(ConsultaFichasTrazabilidadClosedEventArgs.ActionType action, FichaTrazabilidad fichaTrazabilidadSeleccionada)
        {
            if (el != null)
            {
                el(this, new ConsultaFichasTrazabilidadClosedEventArgs(action, fichaTrazabilidadSeleccionada));
            }
        }
    }
}
