/*
 * Hosts three editing sub-regions (family, articles and sales screen) on one canvas and shows at
 * most one of them at a time, according to a visibility table. The sub-regions are created lazily
 * by their properties, which also add them to the canvas and hook their OnClosed. Actions from the
 * article-edit model switch to the article or sales-screen region. Closing either of those returns
 * to the family region, while closing the family region unhooks everything and raises this
 * control's OnClosed. The controller always comes from DataContext.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionFamilia : UserControl, IRegionFamilia, IRegion
    {
        private enum TipoRegion{EdicionFamilia, EdicionArticulos, EdicionPantallaVenta}
        /// <summary>
        /// Wanted visibility per region. Every assignment sets exactly one entry to true, and
        /// RefreshRegions applies the table only to regions that already exist.
        /// </summary>
        private Dictionary<TipoRegion, bool> visibleRegions;
        IRegionEdicionArticulo regionEdicionArticulo;
        IRegionEdicionFamilia regionEdicionFamilia;
        IRegionEdicionPantallaVenta regionEdicionPantallaVenta;

        public RegionFamilia()
        {
            InitializeComponent();
            // All three keys are added up front because RefreshRegions and the handlers index by
            // key, and a missing key would throw KeyNotFoundException.
            this.visibleRegions = new Dictionary<TipoRegion, bool>();
            this.visibleRegions.Add(TipoRegion.EdicionFamilia, true);
            this.visibleRegions.Add(TipoRegion.EdicionArticulos, false);
            this.visibleRegions.Add(TipoRegion.EdicionPantallaVenta, false);
        }

        /// <summary>
        /// Subscribes to the model's actions (skipped when the model is null) and forces the family
        /// view. On first use the family region is created by the property after RefreshRegions has
        /// run, so it keeps WPF's default Visible.
        /// </summary>
        public void Initialize(IModelEdicionArticulo model)
        {
            if (model != null)
            {
                model.OnAction += new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
            }
            this.visibleRegions[TipoRegion.EdicionFamilia] = true;
            this.visibleRegions[TipoRegion.EdicionArticulos] = false;
            this.visibleRegions[TipoRegion.EdicionPantallaVenta] = false;

            RefreshRegions();
            this.RegionEdicionFamilia.Initialize(model); 
        }

        /// <summary>
        /// Unhooks OnClosed from each sub-region created so far and OnAction from the model, then
        /// raises OnClosed. The sub-regions stay on the canvas.
        /// </summary>
        void Finalizar()
        {
            if (this.regionEdicionArticulo != null)
            {
                this.regionEdicionArticulo.OnClosed -= new EventHandler<EventArgs>(regionEdicionArticulo_OnClosed);  
            }
            if (this.regionEdicionFamilia != null)
            {
                this.regionEdicionFamilia.OnClosed -= new EventHandler<EventArgs>(regionEdicionFamilia_OnClosed);  
            }
            if (this.regionEdicionPantallaVenta != null)
            {
                this.regionEdicionPantallaVenta.OnClosed -= new EventHandler<EventArgs>(regionEdicionPantallaVenta_OnClosed);  
            }
            // The handler is removed from the model the controller exposes now, so it comes off
            // only if that is the instance passed to Initialize.
            if (this.Controller != null && this.Controller.ModelEdicionArticulo != null)
            {
                this.Controller.ModelEdicionArticulo.OnAction -= new EventHandler<ActionEdicionArticuloEventArgs>(ModelEdicionArticulo_OnAction);
            }
            SendOnClosed();
        }

        /// <summary>
        /// Null whenever DataContext is not an IControllerEdicionArticulo, which makes the action
        /// handler and Finalizar skip the model.
        /// </summary>
        public IControllerEdicionArticulo Controller
        {
            get { return this.DataContext as IControllerEdicionArticulo; }
        }

        /// <summary>
        /// Created on first read, added to CanvasRoot and subscribed once; later reads return the
        /// same instance.
        /// </summary>
        public IRegionEdicionArticulo RegionEdicionArticulo
        {
            get
            {
                if (this.regionEdicionArticulo == null)
                {
                    this.regionEdicionArticulo = new RegionEdicionArticulo();
                    this.CanvasRoot.Children.Add(this.regionEdicionArticulo as UIElement);
                    this.regionEdicionArticulo.OnClosed += new EventHandler<EventArgs>(regionEdicionArticulo_OnClosed);
                }
                return this.regionEdicionArticulo;                
            }
        }

        public IRegionEdicionFamilia RegionEdicionFamilia
        {
            get
            {
                if (this.regionEdicionFamilia == null)
                {
                    this.regionEdicionFamilia = new RegionEdicionFamilia();
                    this.CanvasRoot.Children.Add(this.regionEdicionFamilia as UIElement);
                    this.regionEdicionFamilia.OnClosed += new EventHandler<EventArgs>(regionEdicionFamilia_OnClosed);
                }
                return this.regionEdicionFamilia;
            }
        }

        public IRegionEdicionPantallaVenta RegionEdicionPantallaVenta
        {
            get
            {
                if (this.regionEdicionPantallaVenta == null)
                {
                    this.regionEdicionPantallaVenta = new RegionEdicionPantallaVenta();
                    this.CanvasRoot.Children.Add(this.regionEdicionPantallaVenta as UIElement);
                    this.regionEdicionPantallaVenta.OnClosed += new EventHandler<EventArgs>(regionEdicionPantallaVenta_OnClosed);
                }
                return this.regionEdicionPantallaVenta;
            }
        }

        /// <summary>
        /// Closing the family region ends the whole control.
        /// </summary>
        void regionEdicionFamilia_OnClosed(object sender, EventArgs e)
        {
            Finalizar();
        }

        /// <summary>
        /// Returns to the family view without re-initializing the family region.
        /// </summary>
        void regionEdicionPantallaVenta_OnClosed(object sender, EventArgs e)
        {            
            this.visibleRegions[TipoRegion.EdicionFamilia] = true;
            this.visibleRegions[TipoRegion.EdicionArticulos] = false;
            this.visibleRegions[TipoRegion.EdicionPantallaVenta] = false;

            RefreshRegions();
        }

        void regionEdicionArticulo_OnClosed(object sender, EventArgs e)
        {
            this.visibleRegions[TipoRegion.EdicionFamilia] = true;
            this.visibleRegions[TipoRegion.EdicionArticulos] = false;
            this.visibleRegions[TipoRegion.EdicionPantallaVenta] = false;

            RefreshRegions();
        }

        void ModelEdicionArticulo_OnAction(object sender, ActionEdicionArticuloEventArgs e)
        {
            // Only the two start actions are handled and others are ignored. RefreshRegions runs
            // before the property creates the target region on first use, so a new region is not
            // collapsed by it and shows with the default Visible while the others are collapsed.
            if (this.Controller == null || this.Controller.ModelEdicionArticulo == null) { return; }

            switch (e.Action)
            {
                case ActionEdicionArticulo.EdicionArticulosIniciada:
                    this.visibleRegions[TipoRegion.EdicionFamilia] = false;
                    this.visibleRegions[TipoRegion.EdicionArticulos] = true;
                    this.visibleRegions[TipoRegion.EdicionPantallaVenta] = false;
                    RefreshRegions();
                    this.RegionEdicionArticulo.Initialize(this.Controller.ModelEdicionArticulo);                    
                    break;

                case ActionEdicionArticulo.EdicionPantallaVentaIniciada:
                        this.visibleRegions[TipoRegion.EdicionFamilia] = false;
                        this.visibleRegions[TipoRegion.EdicionArticulos] = false;
                        this.visibleRegions[TipoRegion.EdicionPantallaVenta] = true;
                        RefreshRegions();
                        this.RegionEdicionPantallaVenta.Initialize(this.Controller.ModelEdicionArticulo);                    
                    break;
            }
        }

        /// <summary>
        /// Regions not created yet are skipped, so the table only takes effect on them at a later
        /// refresh.
        /// </summary>
        void RefreshRegions()
        {
            if (this.regionEdicionFamilia != null)
            {
                (this.regionEdicionFamilia as UIElement).Visibility = this.visibleRegions[TipoRegion.EdicionFamilia] ? Visibility.Visible : Visibility.Collapsed;
            }

            if (this.regionEdicionArticulo != null)
            {
                (this.regionEdicionArticulo as UIElement).Visibility = this.visibleRegions[TipoRegion.EdicionArticulos] ? Visibility.Visible : Visibility.Collapsed;
            }

            if (this.regionEdicionPantallaVenta != null)
            {
                (this.regionEdicionPantallaVenta as UIElement).Visibility = this.visibleRegions[TipoRegion.EdicionPantallaVenta] ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public event EventHandler OnClosed;

        void SendOnClosed()
        {
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Explicit IRegion implementation forwarding to the element's DataContext, so setting it
        /// through IRegion changes what Controller returns.
        /// </summary>
        object IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }      
}
