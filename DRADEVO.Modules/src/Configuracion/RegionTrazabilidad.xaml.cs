/*
 * Hosts one of four traceability frames at a time in the `host` content area and switches between
 * them as each frame reports a selection or closes. Initialize opens the search frame. Picking a
 * new record type there opens configuration, and picking an existing one opens the record list.
 * From the list, the user can go to configuration or to the record editor, and closing those
 * returns to the list or to the search. Each frame is built lazily on first access and then
 * reused, apart from the search frame, which is discarded when it closes. The selected record type
 * is shared state read by every transition.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using System.Windows.Controls;
using System.Windows;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionTrazabilidad : UserControl, IRegionTrazabilidad
    {
        
        public RegionTrazabilidad()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Showing the search frame goes through the FrameBusquedaTipoFicha getter, so the frame is
        /// created and its events are wired before it appears.
        /// </summary>
        public void Initialize()
        {
            ShowFrame(TipoFrameTrazabilidad.BusquedaTipoFicha);
        }

        /// <summary>
        /// Set only from the search frame's selection and cleared when configuration closes for a
        /// missing, deleted or new type. The list, configuration and editor frames are initialized
        /// from it.
        /// </summary>
        public TipoFichaTrazabilidad TipoFichaTrazabilidad { get; private set; }

        #region IFrameBusquedaTipoFichaTrazabilidad

        IFrameBusquedaTipoFichaTrazabilidad frameBusquedaTipoFicha;

        public IFrameBusquedaTipoFichaTrazabilidad FrameBusquedaTipoFicha
        {
            get
            {
                if (frameBusquedaTipoFicha == null)
                {
                    frameBusquedaTipoFicha = new FrameBusquedaTipoFichaTrazabilidad();
                    // With CanCreateTipoFicha set, the search can hand back a new type, which the
                    // selection handler recognizes through IsNew.
                    frameBusquedaTipoFicha.CanCreateTipoFicha = true;
                    frameBusquedaTipoFicha.OnTipoFichaSeleccionada += new EventHandler<TipoFichaTrazabilidadSeleccionadaEventArgs>(frameBusqueda_OnTipoFichaSeleccionada);
                    frameBusquedaTipoFicha.OnClosed += new EventHandler(frameBusqueda_OnClosed);
                }

                return frameBusquedaTipoFicha;
            }
        }

        private void frameBusqueda_OnTipoFichaSeleccionada(object sender, TipoFichaTrazabilidadSeleccionadaEventArgs e)
        {
            this.TipoFichaTrazabilidad = e.TipoFicha;

            // A new type goes to configuration with the flag set, so that closing configuration
            // returns to the search instead of listing records of that type.
            if (e.TipoFicha.IsNew)
            {
                isEditingNuevoTipoFicha = true;
                ShowFrame(TipoFrameTrazabilidad.ConfiguracionTipoFicha);
                this.FrameConfiguracion.Initialize(TipoFichaTrazabilidad);
            }
            else
            {
                ShowFrame(TipoFrameTrazabilidad.ConsultaFichas);
                this.FrameConsultaFichas.Initialize(TipoFichaTrazabilidad, FrameConsultaFichasTrazabilidad.Modo.Configuracion);
            }
        }

        private void frameBusqueda_OnClosed(object sender, EventArgs e)
        {
            // Removal with freshly built delegates still matches the handlers added in the getter,
            // because delegates compare by target and method. Nulling the field makes the next
            // visit to the search build a new frame.
            frameBusquedaTipoFicha.OnClosed -= new EventHandler(frameBusqueda_OnClosed);
            frameBusquedaTipoFicha.OnTipoFichaSeleccionada -= new EventHandler<TipoFichaTrazabilidadSeleccionadaEventArgs>(frameBusqueda_OnTipoFichaSeleccionada);
            frameBusquedaTipoFicha = null;


            // SendOnClosed clears this control's DataContext before raising OnClosed.
            this.SendOnClosed();
        }
        #endregion
        #region IFrameTipoFichaTrazabilidad

        IFrameTipoFichaTrazabilidad frameConfiguracion;
        /// <summary>
        /// True from the selection of a new type until configuration next closes. Configuration
        /// opened from the list leaves it false.
        /// </summary>
        bool isEditingNuevoTipoFicha;

        public IFrameTipoFichaTrazabilidad FrameConfiguracion
        {
            get
            {
                if (frameConfiguracion == null)
                {
                    frameConfiguracion = new FrameTipoFichaTrazabilidad();
                    frameConfiguracion.OnClosed += new EventHandler(frameConfiguracion_OnClosed);
                }

                return frameConfiguracion;
            }
        }

        private void frameConfiguracion_OnClosed(object sender, EventArgs e)
        {
            // For example, if configuration was reached through the list's Configurar action and
            // the type was not deleted, the flag is false and the list is shown again with its
            // existing state.
            if (this.TipoFichaTrazabilidad == null || TipoFichaTrazabilidad.IsDeleted == true || isEditingNuevoTipoFicha == true)
            {
                isEditingNuevoTipoFicha = false;
                TipoFichaTrazabilidad = null;
                ShowFrame(TipoFrameTrazabilidad.BusquedaTipoFicha);
            }
            else
            {
                ShowFrame(TipoFrameTrazabilidad.ConsultaFichas);
            }
        }
        #endregion
        #region FrameConsultaFichasTrazabilidad

        IFrameConsultaFichasTrazabilidad frameConsultaFichas;

        public IFrameConsultaFichasTrazabilidad FrameConsultaFichas
        {
            get
            {
                if (frameConsultaFichas == null)
                {
                    frameConsultaFichas = new FrameConsultaFichasTrazabilidad();
                    frameConsultaFichas.OnClosed += new EventHandler<ConsultaFichasTrazabilidadClosedEventArgs>(frameConsultaFichas_OnClosed);
                }

                return frameConsultaFichas;
            }
        }

        private void frameConsultaFichas_OnClosed(object sender, ConsultaFichasTrazabilidadClosedEventArgs e)
        {

            // Actions not listed here leave the current frame shown. Editar passes the chosen
            // record to the editor, while Nuevo passes only the current type's id.
            switch (e.Action)
            {
                case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Salir:
                    ShowFrame(TipoFrameTrazabilidad.BusquedaTipoFicha);
                    break;
                case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Configurar:
                    ShowFrame(TipoFrameTrazabilidad.ConfiguracionTipoFicha);
                    FrameConfiguracion.Initialize(this.TipoFichaTrazabilidad);
                    break;
                case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Editar:
                    ShowFrame(TipoFrameTrazabilidad.EdicionFicha);
                    FrameFicha.Initialize(e.FichaTrazabilidadSeleccionada);
                    break;
                case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Nuevo:
                    ShowFrame(TipoFrameTrazabilidad.EdicionFicha);
                    FrameFicha.Initialize(this.TipoFichaTrazabilidad.IdTipoFicha);
                    break;
            }

        }


        #endregion
        #region FrameFichaTrazabilidad

        IFrameFichaTrazabilidad frameFicha;

        public IFrameFichaTrazabilidad FrameFicha
        {
            get
            {
                if (frameFicha == null)
                {
                    frameFicha = new FrameFichaTrazabilidad();
                    // Unlike the search frame, the editor is never unsubscribed or discarded, so
                    // later visits reuse the same instance.
                    frameFicha.OnClosed += frameFicha_OnClosed;
                }

                return frameFicha;
            }
        }

        private void frameFicha_OnClosed(object sender, ClosedEventArgs e)
        {
            // The list is re-initialized in configuration mode with the current type, matching the
            // call made after an existing type is picked.
            ShowFrame(TipoFrameTrazabilidad.ConsultaFichas);
            FrameConsultaFichas.Initialize(TipoFichaTrazabilidad, FrameConsultaFichasTrazabilidad.Modo.Configuracion);
        }


        #endregion

        /// <summary>
        /// Each case reads the frame's getter, so first use creates the frame. Callers show the
        /// frame before calling its Initialize. A value outside these four cases leaves the current
        /// content unchanged.
        /// </summary>
        public void ShowFrame(TipoFrameTrazabilidad frame)
        {
            switch (frame)
            {
                case TipoFrameTrazabilidad.BusquedaTipoFicha: host.Content = this.FrameBusquedaTipoFicha; break;
                case TipoFrameTrazabilidad.ConfiguracionTipoFicha: host.Content = this.FrameConfiguracion; break;
                case TipoFrameTrazabilidad.ConsultaFichas: host.Content = this.FrameConsultaFichas; break;
                case TipoFrameTrazabilidad.EdicionFicha: host.Content = this.FrameFicha; break;
            }
        }

        #region OnClosed event implementation

        private void SendOnClosed()
        {
            this.DataContext = null;

            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }

        public event EventHandler OnClosed;

        #endregion

        #region IRegion Members

        /// <summary>
        /// Explicit implementation of the region interface that forwards to the control's own
        /// FrameworkElement DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion
    }

}
