/*
 * Drives the settings screen: Execute resolves the view, binds it to this controller and shows the
 * overview area. ShowRegion then moves between areas by first releasing the models held for the
 * area being left (FreeRegionData), recording the new area in currentRegion, running that area's
 * setup with the caller's parameter, and finally telling the view which area to display. The
 * record-editing models and the sales-type model are created lazily through their properties and
 * set back to null when their area is left, so every visit rebuilds them. Failures during setup
 * send the user back to the overview and show the exception message through the view manager.
 */
using System;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Etiquetas;
using DRADEVO.Recursos;



namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Opens the settings view and switches between its areas, loading each area's data and
    /// releasing what the previous one held.
    /// </summary>
    public class ControllerConfiguracion : Controller, IControllerConfiguracion, IController, System.ComponentModel.INotifyPropertyChanged, IControllerEdicionArticulo, IControllerTipoVenta
    {
        /// <summary>
        /// Set by Execute and read by ShowRegion, Close and RegionArticulo_OnClosed without a null
        /// check, so Execute must run before any of them.
        /// </summary>
        public IViewConfiguracion ViewConfiguracion { get; set; }

        /// <summary>
        /// Backing field for ModelTipoVenta; FreeRegionData calls Free on it and sets it to null.
        /// </summary>
        private DRADEVO.Model.IModelTipoVenta modelTipoVenta;
        public IModelTipoVenta ModelTipoVenta
        {
            get
            {
                // Lazily recreated after FreeRegionData nulls it, so each visit to the sales-type
                // area starts with a fresh model.
                if (modelTipoVenta == null)
                    modelTipoVenta = new DRADEVO.Model.ModelTipoVenta();
                return modelTipoVenta;
            }
        }

        /// <summary>
        /// Holds the area whose data is currently loaded, which is the one FreeRegionData releases
        /// on the next ShowRegion call. Execute shows the overview on the view directly and does
        /// not change this field.
        /// </summary>
        private TipoRegionConfiguracion currentRegion;

        /// <summary>
        /// Backing field shared by the family, counter, article and sales-screen editors;
        /// FreeRegionData releases it only when leaving one of the first three.
        /// </summary>
        private IModelEdicionArticulo modelEdicionArticulo;
        public IModelEdicionArticulo ModelEdicionArticulo
        {
            get
            {
                // Same lazy pattern: nulled when leaving a record-editing area and rebuilt on next
                // access.
                if (modelEdicionArticulo == null)
                    modelEdicionArticulo = new ModelEdicionArticulo();
                return modelEdicionArticulo;
            }
        }

        private IControllerEtiqueta controllerEtiqueta;
        /// <summary>
        /// Lazily created on first access and kept for the controller's lifetime, because
        /// FreeRegionData never resets it.
        /// </summary>
        public IControllerEtiqueta ControllerEtiqueta
        {
            get
            {
                if (controllerEtiqueta == null)
                    controllerEtiqueta = new ControllerEtiqueta();
                return controllerEtiqueta;
            }
        }

        private IModelMoneda modelMoneda;
        /// <summary>
        /// Lazily created like the other models; no area switch resets it, so one instance serves
        /// every visit.
        /// </summary>
        public IModelMoneda ModelMoneda
        {
            get
            {
                if(modelMoneda == null)
                    modelMoneda = new ModelMoneda();
                return modelMoneda;
            }
        }

        public void Execute()
        {
            // The view is resolved from the container on every Execute and takes this controller
            // as its data context.
            ViewConfiguracion = Container.Instance.Get<IViewConfiguracion>();
            ViewConfiguracion.DataContext = this;
            ViewManager.ShowView(ViewConfiguracion);
            // Always opens on the settings overview area.
            ViewConfiguracion.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
        }

        /// <summary>
        /// Leaves the loaded area models in place and only detaches and hides the view before the
        /// base close runs.
        /// </summary>
        public override void Close(object args)
        {
            // Clearing the data context before hiding drops the view's bindings to this
            // controller.
            ViewConfiguracion.DataContext = null;
            ViewManager.HideView(ViewConfiguracion);
            base.Close(args);
        }

        /// <summary>
        /// param must match the area: Familia, int item id, Tarifa, Usuario, MedioPago, Moneda,
        /// Cliente or Presentacion; a wrong type throws an invalid cast inside the try and sends
        /// the user back to the overview.
        /// </summary>
        public void ShowRegion(TipoRegionConfiguracion region, object param)
        {
            // The previous area's models are released before the new one is recorded, so
            // currentRegion always names the area whose data is loaded.
            FreeRegionData(currentRegion);
            currentRegion = region;
            // Covers every area's setup, so a bad cast, a null view region or an exception from a
            // model lands in the same catch block.
            try
            {
                switch (region)
                {
                    case TipoRegionConfiguracion.RegionTiposVenta:
                        {
                            // The view gets no explicit initialize call for this area. The loaded
                            // model is reachable through this controller's ModelTipoVenta
                            // property, and this controller is the view's data context.
                            ModelTipoVenta.Initialize();                                                            
                            break;
                        }

                    case TipoRegionConfiguracion.RegionEdicionMostradores:
                        {
                            // The counters area loads the full edit mode with no parameter but
                            // reuses the family view region and its close handler. Each visit adds
                            // one more subscription to OnClosed.
                            ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.Completa, null);
                            ViewConfiguracion.RegionFamilia.Initialize(this.ModelEdicionArticulo);
                            ViewConfiguracion.RegionFamilia.OnClosed += RegionArticulo_OnClosed;
                            break;
                        }

                    // Worked example: going from the sales types to a family with
                    // ShowRegion(RegionFamilia, f). FreeRegionData frees and nulls modelTipoVenta,
                    // and currentRegion becomes RegionFamilia. The getter builds a new edit model,
                    // which loads f. The family region receives that model and the close handler
                    // is attached, and the view then shows RegionFamilia.
                    case TipoRegionConfiguracion.RegionFamilia:
                        {
                            // A null param passes this reference cast and reaches Inicializar as
                            // null; only a non-null object of another type throws here.
                            ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.Familia, (Familia)param);
                            ViewConfiguracion.RegionFamilia.Initialize(this.ModelEdicionArticulo);
                            ViewConfiguracion.RegionFamilia.OnClosed += RegionArticulo_OnClosed;
                            break;
                        }

                    case TipoRegionConfiguracion.RegionEdicionArticulo:
                        {
                            // A failed load falls back to the overview, as the catch below does.
                            if (!ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.Articulo, (int)param))
                            {
                                currentRegion = TipoRegionConfiguracion.RegionEsquemaConfiguracion;
                                break;
                            }
                            // No close handler is attached for the article editor, so its model is
                            // released only when FreeRegionData runs on the next area switch.
                            ViewConfiguracion.RegionEdicionArticulo.Initialize(this.ModelEdicionArticulo);
                            break;
                        }
                        
                    case TipoRegionConfiguracion.RegionEdicionPantallaVenta:
                        {
                            // Uses the same model instance as the other editors, but
                            // FreeRegionData has no case for this area, so leaving it keeps the
                            // model.
                            ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.PantallaVenta, null);
                            ViewConfiguracion.RegionEdicionPantallaVenta.Initialize(this.ModelEdicionArticulo);
                            break;
                        }

                    // From this case on, each area sets up its own view region and no model is
                    // kept in this controller. Only the Tarifa, Usuario, MedioPago, Moneda,
                    // Cliente and Presentacion areas read param.
                    case TipoRegionConfiguracion.RegionTrazabilidad:
                        {
                            ViewConfiguracion.RegionTrazabilidad.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionCodigosBarra:
                        {
                            ViewConfiguracion.RegionCodigosBarra.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionTiquets:
                        {
                            ViewConfiguracion.RegionTiquets.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionSeguridad:
                        {
                            ViewConfiguracion.RegionSeguridad.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionConfiguracionVenta:
                        {
                            ViewConfiguracion.RegionConfiguracionVenta.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionTarifa:
                        {
                            // As with the other reference casts, a null param reaches the region
                            // as null instead of failing.
                            ViewConfiguracion.RegionTarifa.Initialize((Tarifa)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionEmpresa:
                        {
                            ViewConfiguracion.RegionEmpresa.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionCopiaSeguridad:
                        {
                            ViewConfiguracion.RegionCopiaSeguridad.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionUsuario:
                        {
                            ViewConfiguracion.RegionUsuario.Initialize((Usuario)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionMedioPago:
                        {
                            ViewConfiguracion.RegionEdicionMedioPago.Initialize((MedioPago)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionCobroElectronico:
                        {
                            ViewConfiguracion.RegionCobroElectronico.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionDispositivos:
                        {
                            ViewConfiguracion.RegionDispositivos.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionMoneda:
                        {
                            ViewConfiguracion.RegionMoneda.Initialize((Moneda)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionEdicionCotizacion:
                        {
                            // Same fallback when the rate editor refuses to initialize.
                            if (!ViewConfiguracion.RegionEdicionCotizacion.Initialize())
                                currentRegion = TipoRegionConfiguracion.RegionEsquemaConfiguracion;
                            break;
                        }
                    case TipoRegionConfiguracion.RegionImpuesto:
                        {
                            ViewConfiguracion.RegionImpuesto.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionConfiguracionRegional:
                        {
                            ViewConfiguracion.RegionConfiguracionRegional.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionConfiguracionSistema:
                        {
                            ViewConfiguracion.RegionConfiguracionSistema.Initialize();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionEdicionCliente:
                        {
                            ViewConfiguracion.RegionEdicionCliente.Inicializar((Cliente)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionBorradoVentas:
                        {
                            ViewConfiguracion.RegionBorradoVentas.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionEtiquetas:
                        {
                            ViewConfiguracion.RegionEtiquetas.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionLogReplicacion:
                        {
                            ViewConfiguracion.RegionLogReplicacion.Inicializar();
                            break;
                        }
                    case TipoRegionConfiguracion.RegionEdicionPresentacion:
                        {
                            ViewConfiguracion.RegionEdicionPresentacion.Initialize((Presentacion)param);
                            break;
                        }
                    case TipoRegionConfiguracion.RegionInventario:
                        {
                            ViewConfiguracion.RegionInventario.Inicializar();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading falls back to the overview and reports the message.
                currentRegion = TipoRegionConfiguracion.RegionEsquemaConfiguracion;
                ShowMessageException(ex);
            }
            
            // Runs for every area, including those with no case above, which are shown without
            // initialization.
            ViewConfiguracion.ShowRegion(currentRegion);
        }

        /// <summary>
        /// Resolves the view manager from the container here, not through the base controller's
        /// ViewManager property.
        /// </summary>
        private void ShowMessageException(Exception ex)
        {
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            // Without a view manager the error is dropped silently.
            if (viewManager == null) return;

            string msg = "";
            // Both branches read Message; the first reads it through the EdicionArticuloException
            // type.
            if (ex is EdicionArticuloException)
                msg = (ex as EdicionArticuloException).Message;
            else
                msg = ex.Message;

            viewManager.ShowMessageBox(MessageType.Error, msg);
        }


        /// <summary>
        /// Called with the area being left, before currentRegion changes. Areas without a case
        /// here, including the overview, release nothing.
        /// </summary>
        private void FreeRegionData(TipoRegionConfiguracion region)
        {
            // Only the record-editing areas and the sales-type area hold models that need freeing;
            // others keep nothing here.
            switch (region)
            {
                // These three cases fall through to one block because all three areas load the
                // same modelEdicionArticulo.
                case TipoRegionConfiguracion.RegionFamilia:
                case TipoRegionConfiguracion.RegionEdicionArticulo:
                case TipoRegionConfiguracion.RegionEdicionMostradores:
                    {
                        // The check avoids building a model just to finalize it, which would
                        // happen if the property were used here.
                        if (modelEdicionArticulo != null)
                        {
                            // Finalizar runs before the reference is dropped so the next access
                            // builds a new model.
                            modelEdicionArticulo.Finalizar();
                            modelEdicionArticulo = null;
                        }
                        break;
                    }
                // Free runs before the reference is cleared, so the next read of ModelTipoVenta
                // builds a new model.
                case TipoRegionConfiguracion.RegionTiposVenta:
                    {
                        if (modelTipoVenta != null)
                        {
                            modelTipoVenta.Free();
                            modelTipoVenta = null;
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Raised when the family region closes, for the family and counter areas.
        /// </summary>
        private void RegionArticulo_OnClosed(object sender, EventArgs e)
        {
            // Unsubscribes itself so the handler runs once per subscription.
            ViewConfiguracion.RegionFamilia.OnClosed -= RegionArticulo_OnClosed;
            // Goes through the property, so when the field is already null a new model is built
            // and finalized at once. The reference is kept, so FreeRegionData still finds the
            // model when the area is left.
            ModelEdicionArticulo.Finalizar();
        }


        #region IController Members

        /// <summary>
        /// Explicit interface members forward to the base controller.
        /// </summary>
        IViewManager IController.ViewManager
        {
            // Exposes the base controller's view manager through the interface.
            get { return base.ViewManager; }
        }

        /// <summary>
        /// Forwards subscriptions to the base controller's OnClosed, so handlers added through the
        /// interface are raised by the base class.
        /// </summary>
        event ClosedEventHandler IController.OnClosed
        {
            add { base.OnClosed += value; }
            remove { base.OnClosed -= value; }
        }

        #endregion IController Members


    }
}
