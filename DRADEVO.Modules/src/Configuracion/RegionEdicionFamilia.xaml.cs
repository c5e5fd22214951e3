using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Base;
using System;
using System.Collections.Generic;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for RegionEdicionFamilia.xaml
    /// </summary>
    public partial class RegionEdicionFamilia : UserControl, IRegionEdicionFamilia
    {
        public enum TipoRegion
        {
            RegionTreeSecciones,
            RegionFichaFamilia,
            RegionFichaSeccion
        }

        private IRegionFichaSeccion regionFichaSeccion;
        private IRegionFichaFamilia regionFichaFamilia;
        private IRegionTreeSecciones regionTreeSecciones;
        /// <summary>
        /// Holds the wanted visibility of each region. RefreshRegions applies it only to regions
        /// already created, so a region built later keeps its own default until the next refresh.
        /// </summary>
        private Dictionary<TipoRegion, bool> visibleRegions = new Dictionary<TipoRegion, bool>();

        public RegionEdicionFamilia()
        {
            InitializeComponent();
            InitializeRegions();
        }

        public IControllerEdicionArticulo Controller
        {
            get { return DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Region para la edición de la ficha de una familia
        /// </summary>
        public IRegionFichaFamilia RegionFichaFamilia
        {
            get
            {
                // Built on first access and added to the canvas once. Reading the property
                // therefore has the side effect of creating the control and subscribing OnClosed.
                if (regionFichaFamilia == null)
                {
                    regionFichaFamilia = new RegionFichaFamilia();
                    CanvasRoot.Children.Add(regionFichaFamilia as RegionFichaFamilia);
                    regionFichaFamilia.OnClosed += new EventHandler<EventArgs>(regionFichaFamilia_OnClosed);
                }
                return regionFichaFamilia;
            }
        }
        /// <summary>
        /// Region para la edición de la ficha de una sección
        /// </summary>
        public IRegionFichaSeccion RegionFichaSeccion
        {
            get
            {
                if (regionFichaSeccion == null)
                {
                    regionFichaSeccion = new RegionFichaSeccion();
                    CanvasRoot.Children.Add(regionFichaSeccion as RegionFichaSeccion);
                    regionFichaSeccion.OnClosed += new EventHandler<EventArgs>(regionFichaSeccion_OnClosed);
                }
                return regionFichaSeccion;
            }
        }
        /// <summary>
        /// Region del Tree de secciones/familias
        /// </summary>
        public IRegionTreeSecciones RegionTreeSecciones
        {
            get
            {
                // Built on first access, like the other regions. The two edit-request events are
                // wired only here, so they are never subscribed if the tree is never read.
                if (regionTreeSecciones == null)
                {
                    regionTreeSecciones = new RegionTreeSecciones();
                    CanvasRoot.Children.Add(regionTreeSecciones as RegionTreeSecciones);
                    regionTreeSecciones.OnClosed += new EventHandler<EventArgs>(regionTreeSecciones_OnClosed);
                    regionTreeSecciones.OnEdicionSeccionRequiered += new EventHandler<EventArgs>(regionTreeSecciones_OnEdicionSeccionRequiered);
                    regionTreeSecciones.OnEdicionFamiliaRequiered += new EventHandler<EventArgs>(regionTreeSecciones_OnEdicionFamiliaRequiered);
                }
                return regionTreeSecciones;
            }
        }
        /// <summary>
        /// Inicializar la edición de una familia/sección
        /// </summary>
        public void Initialize(IModelEdicionArticulo model)
        {
            //Si estamos añadiendo una sección nueva, nos saltamos todos los demás controles visuales
            if (model != null && model.TreeSourceSeccion != null && model.TreeSourceSeccion.CurrentSeccion != null && model.TreeSourceSeccion.CurrentSeccion.IsNew)
            {
                // A new section goes straight to its form. The tree and family form are never
                // built, so their lazy getters never run.
                ShowFichaSeccion();
                return;
            }
                        
            // Reached only when the current section is not new. A null model passes the check
            // above and fails here.
            switch (model.TipoEdicion)
            {
                    //Mostrar el tree de secciones por defecto. No tenemos todavía información sobre familias o artículos
                case TipoEdicionArticulo.Completa:
                    {
                        RegionTreeSecciones.Initialize(model);
                        ShowTreeSecciones();                        
                        break;
                    }
                    //Insertar directamente una familia, sin tree de secciones
                case TipoEdicionArticulo.Familia:
                    ShowFichaFamilia(model);
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Evento para indicar que se ha terminado la edición
        /// </summary>
        public event EventHandler<EventArgs> OnClosed;
        /// <summary>
        /// Enviar mensaje de cierre
        /// </summary>
        private void Finalizar()
        {
            SendOnClosed();
        }

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #region Metodos para inicializar regiones
        /// <summary>
        /// Inicializar las 3 regiones utilizadas en este frame
        /// </summary>
        private void InitializeRegions()
        {            
            // All three keys must exist before any Show method runs, because those methods index
            // the dictionary directly.
            visibleRegions.Add(TipoRegion.RegionFichaFamilia, false);
            visibleRegions.Add(TipoRegion.RegionFichaSeccion, false);
            visibleRegions.Add(TipoRegion.RegionTreeSecciones, false);
            // No region exists yet at construction, so this call changes nothing. It is harmless.
            RefreshRegions();
        }
        /// <summary>
        /// Actualizar visibilidad de las regiones
        /// </summary>
        private void RefreshRegions()
        {
            // A null check is needed because regions are created lazily. Skipping a null region
            // keeps RefreshRegions from building controls that were never shown.
            if (regionFichaFamilia != null)
            {
				regionFichaFamilia.IsRegionVisible = visibleRegions[TipoRegion.RegionFichaFamilia];
            }

            if (regionFichaSeccion != null)
            {
                regionFichaSeccion.IsRegionVisible = visibleRegions[TipoRegion.RegionFichaSeccion];
            }

            if (regionTreeSecciones != null)
            {
                regionTreeSecciones.IsRegionVisible = visibleRegions[TipoRegion.RegionTreeSecciones];
            }
        }
        #endregion

        /// <summary>
        /// Mostrar la región del fichero de sección
        /// </summary>
        public void ShowFichaSeccion()
        {
            visibleRegions[TipoRegion.RegionFichaSeccion] = true;
            visibleRegions[TipoRegion.RegionFichaFamilia] = false;
            visibleRegions[TipoRegion.RegionTreeSecciones] = false;

            // Refresh runs before RegionFichaSeccion is first read, so on first use the section
            // form is created after the refresh and keeps its own initial visibility.
            RefreshRegions();
            // Controller is read from DataContext. If DataContext is not an
            // IControllerEdicionArticulo, this line throws.
            RegionFichaSeccion.Initialize(Controller.ModelEdicionArticulo);
        }
        /// <summary>
        /// Clic para aceptar en la Región de ficha sección
        /// </summary>
        private void regionFichaSeccion_OnClosed(object sender, EventArgs e)
        {
            visibleRegions[TipoRegion.RegionFichaSeccion] = false;
            visibleRegions[TipoRegion.RegionFichaFamilia] = false;
            visibleRegions[TipoRegion.RegionTreeSecciones] = true;
            // The tree is refreshed before it becomes visible, so it reflects the section just
            // edited.
            RegionTreeSecciones.Refresh();
            RefreshRegions();
        }
        /// <summary>
        /// Iniciar la edición de una sección
        /// </summary>
        private void regionTreeSecciones_OnEdicionSeccionRequiered(object sender, EventArgs e)
        {
            ShowFichaSeccion();
        }
        /// <summary>
        /// Iniciar la edición de una familia
        /// </summary>
        private void regionTreeSecciones_OnEdicionFamiliaRequiered(object sender, EventArgs e)
        {
            IModelEdicionArticulo modelEdicionArticulo = null;

            if (Controller != null)
            {
                modelEdicionArticulo = Controller.ModelEdicionArticulo;
            }

            ShowFichaFamilia(modelEdicionArticulo);
        }

        /// <summary>
        /// Mostrar ficha de una familia
        /// </summary>
        public void ShowFichaFamilia(IModelEdicionArticulo model)
        {
            visibleRegions[TipoRegion.RegionFichaFamilia] = true;
            visibleRegions[TipoRegion.RegionTreeSecciones] = false;
            visibleRegions[TipoRegion.RegionFichaSeccion] = false;
            // Unlike ShowFichaSeccion, the region is created before the refresh, so the new family
            // form gets its visibility in this same call.
            RegionFichaFamilia.Initialize(model);
            RefreshRegions();
        }
        /// <summary>
        /// Evento de la ficha de familias que indica que se ha terminado con la edición de una familia
        /// </summary>
        private void regionFichaFamilia_OnClosed(object sender, EventArgs e)
        {
            // Without a controller or model there is no way to tell where to return, so the close
            // is ignored and the family form stays visible.
            if (Controller == null || Controller.ModelEdicionArticulo == null)
            {
                return;
            }

            switch (Controller.ModelEdicionArticulo.TipoEdicion)
            {
                // A direct family edit has no tree behind it, so closing the form ends the whole
                // edition.
                case TipoEdicionArticulo.Familia:
                    {
                        SendOnClosed();
                        break;
                    }
                default:
                    {
                        // In section/family mode the user returns to the tree.
                        ShowTreeSecciones();                        
                        break;
                    }
            }
        }

        #region Tree de secciones
        /// <summary>
        /// Mostrar la región del treeview de secciones
        /// </summary>
        public void ShowTreeSecciones()
        {
            visibleRegions[TipoRegion.RegionFichaFamilia] = false;
            visibleRegions[TipoRegion.RegionTreeSecciones] = true;
            visibleRegions[TipoRegion.RegionFichaSeccion] = false;
            RefreshRegions();
            RegionTreeSecciones.Refresh();
        }
        /// <summary>
        /// Salir de la edición de artículos
        /// </summary>
        private void regionTreeSecciones_OnClosed(object sender, EventArgs e)
        {
            visibleRegions[TipoRegion.RegionFichaFamilia] = false;
            visibleRegions[TipoRegion.RegionTreeSecciones] = false;
            visibleRegions[TipoRegion.RegionFichaSeccion] = false;
            RefreshRegions();
            // The flags are cleared first so that every region is hidden before listeners handle
            // OnClosed.
            Finalizar();
        }
        #endregion
    }
}
