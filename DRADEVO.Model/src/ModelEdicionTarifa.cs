/*
 * Edits one tariff and the prices it holds for articles. Prices are loaded into a virtual source,
 * filtered by a family or by a single article, and each price is saved as the selection moves off
 * it. Initialize must run first: it fetches the system currency, creates the source and hooks its
 * CurrentChanging event, picks a default family from the terminal's section and loads prices.
 * Finalizar saves pending work, tears all of this down and raises OnEdicionTarifaFinalizada.
 * Changes to a checked article's prices or offer can be copied to the other checked articles, and
 * a tariff can be deleted; both happen only after the user confirms a message box, and the pending
 * work waits in fields until ViewManager's OnMessageBoxClosed arrives.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADEVO.Model
{
    /// <summary>
    ///  Clase que permite gestionar la edición de una tarifa
    /// </summary>
    public class ModelEdicionTarifa : NotifyPropertyClass, IModelEdicionTarifa
    {
        #region Enumeracions

        /// <summary>
        /// Kinds of change that AplicarCambioEnBloque can copy to checked articles. PrecioDefecto
        /// and PrecioOferta are copied only to rows with the same UnidadesMinimo as the edited row.
        /// FechaOferta and RemoveOferta apply to every row of each checked article.
        /// </summary>
        public enum TipoCambioEnBloque
        {
            PrecioDefecto,
            PrecioOferta,
            FechaOferta,
            RemoveOferta
        }

        #endregion

        #region Clases ionternas

        /// <summary>
        /// Holds a block change between ShowConfirmacionCambioEnBloque and the user's answer.
        /// Precio is the edited row whose values are copied, and NumeroElementosBloque is used only
        /// in the confirmation header.
        /// </summary>
        public class InfoCambioEnBloque
        {
            public InfoCambioEnBloque(TipoCambioEnBloque tipo, int numeroElementosBloque, Precio precio)
            {
                Tipo = tipo;
                NumeroElementosBloque = numeroElementosBloque;
                Precio = precio;
            }

            public TipoCambioEnBloque Tipo { get; private set; }
            public int NumeroElementosBloque { get; private set; }
            public Precio Precio { get; private set; }
        }

        #endregion

        #region Vars

        private Tarifa tarifa;

        /// <summary>
        /// Family used when no other filter applies. Initialize sets it to the first family of the
        /// terminal's section, and NewTarifa, the FiltroArticulo setter and QuitarFiltroArticulo
        /// reuse it.
        /// </summary>
        private Familia familiaFiltroDefecto;
        /// <summary>
        /// System currency, fetched once in Initialize and stamped on every loaded price row.
        /// </summary>
        private Moneda monedaDefecto;
        
        private GenericVirtualSource<Precio> virtualSourcePrecios;
        private IModelEdicionRangosPrecio modelEdicionRangosPrecio;

        private Familia filtroFamilia;
        private Articulo filtroArticulo;

        /// <summary>
        /// Set just before the confirmation box is shown and read back only in
        /// ViewManager_OnMessageBoxClosed; a later block change overwrites it.
        /// </summary>
        private InfoCambioEnBloque infoCambioEnBloquePendienteConfirmacion;
        /// <summary>
        /// Ids returned by ShowMessageBox, compared with MessageBoxClosedEventArgs.IdMessageBox to
        /// tell which question was answered.
        /// </summary>
        private Guid idMsgBoxConfirmacionCambioEnBloque;
        private Guid idMsgBoxConfirmacionBorradoTarifa;
        #endregion

        #region Propiedades

        public Tarifa Tarifa
        {
            get { return tarifa; }
            set
            {
                if (tarifa != value)
                {
                    tarifa = value;
                    SendPropertyChanged("Tarifa");
                }
            }
        }

        public GenericVirtualSource<Precio> VirtualSourcePrecios
        {
            get { return virtualSourcePrecios; }
            private set
            {
                if (virtualSourcePrecios != value)
                {
                    virtualSourcePrecios = value;
                    SendPropertyChanged("VirtualSourcePrecios");
                }
            }
        }

        public Familia FiltroFamilia
        {
            get { return filtroFamilia; }
            set
            {
                if (filtroFamilia != value)
                {
                    // The field is assigned before the article filter is cleared, so the
                    // FiltroArticulo setter sees a non-null family and does not fall back to
                    // familiaFiltroDefecto.
                    filtroFamilia = value;
                    // Picking a family drops the article filter, but setting a null family leaves
                    // the article filter as it is.
                    if (value != null && FiltroArticulo != null)
                    {
                        FiltroArticulo = null;
                    }
                    SendPropertyChanged("FiltroFamilia");
                }
            }
        }

        public Articulo FiltroArticulo
        {
            get { return filtroArticulo; }
            set
            {
                if (filtroArticulo != value)
                {
                    filtroArticulo = value;
                    if (value != null)
                    {
                        try
                        {
                            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
                            // Assigned through the field, not the FiltroFamilia setter, which
                            // would clear the article just set, so the notification is raised by
                            // hand. Choosing an article then shows its family in the selector,
                            // while RefreshPrecios still loads by article because it checks the
                            // article filter first.
                            filtroFamilia = dataService.GetFamiliaContainsArticulo(filtroArticulo.IdArticulo);
                            SendPropertyChanged("FiltroFamilia");
                        }
                        catch (Exception ex)
                        {
                            // A failed family lookup is shown to the user, and the article filter
                            // stays set.
                            ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                        }
                    }
                    else if (FiltroFamilia == null)
                    {
                        // Clearing the article while no family is set falls back to the default
                        // family, so RefreshPrecios still has a filter to load from.
                        FiltroFamilia = familiaFiltroDefecto;
                    }
                    SendPropertyChanged("FiltroArticulo");
                }
            }
        }


        public IModelEdicionRangosPrecio ModelEdicionRangosPrecio
        {
            get
            {
                // Created on first access and wired to this model's handlers. Finalizar detaches
                // and drops it, so the next access builds a fresh one.
                if (modelEdicionRangosPrecio == null)
                {
                    modelEdicionRangosPrecio = new ModelEdicionRangosPrecio();
                    modelEdicionRangosPrecio.OnException += modelEdicionRangosPrecio_OnException;
                    modelEdicionRangosPrecio.OnRangoPrecioChanged += modelEdicionRangosPrecio_OnRangoPrecioChanged;
                }
                return modelEdicionRangosPrecio;
            }
        }

        public Precio CurrentPrecio
        {
            get
            {
                // Null until Initialize has created the source, and again after Finalizar has
                // dropped it.
                Precio currentPrecio = null;
                if (virtualSourcePrecios != null)
                {
                    currentPrecio = virtualSourcePrecios.Current as Precio;
                }
                return currentPrecio;
            }
        }
        
        /// <summary>
        /// Backing value for a three-state header check box: true or false means every row has that
        /// state, and null means a mixed selection.
        /// </summary>
        private bool? areAllPreciosChecked = false;
        public bool? AreAllPreciosChecked
        {
            get { return areAllPreciosChecked; }
            set
            {
                if (areAllPreciosChecked != value)
                {
                    areAllPreciosChecked = value;
                    // Null, as MarcarPreciosArticulo sets for a partial selection, only updates
                    // the bound value and leaves the rows alone; true or false is pushed to every
                    // row.
                    if (value.HasValue)
                    {
                        foreach(Precio precio in Precios)
                        {
                            precio.IsChecked = value.Value;
                        }
                    }
                    SendPropertyChanged("AreAllPreciosChecked");
                }
            }
        }

        /// <summary>
        /// Iterator that is evaluated again on each enumeration. It walks the source by index from
        /// zero to NumeroTotalRegistros and skips null elements, so it can yield fewer rows than
        /// NumeroTotalRegistros.
        /// </summary>
        private IEnumerable<Precio> Precios
        {
            get 
            {
                if(virtualSourcePrecios != null)
                {
                    for(int i = 0; i < virtualSourcePrecios.NumeroTotalRegistros; i++)
                    {
                        Precio precio = virtualSourcePrecios.GetElementAt(i);
                        if(precio != null)
                        {
                            yield return precio;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private IViewManager ViewManager { get { return Container.Instance.Get<IViewManager>(); } }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Método para inicializar el modelo.
        /// </summary>
        /// <param name="tarifa"></param>
        public void Initialize(Tarifa tarifa)
        {
            try
            {
                // Tarifa is set first because loading prices reads Tarifa.IdTarifa.
                Tarifa = tarifa;
                //Cojemos la moneda por defecto.
                IDataServiceSistema dsSistema = Container.Instance.Get<IDataServiceSistema>();
                monedaDefecto = dsSistema.GetMonedaSistema();
                //Inicializamos el "virtual source"
                VirtualSourcePrecios = new GenericVirtualSource<Precio>();
                // This hook is what saves a row, and checks it for a block change, whenever the
                // selection moves off it.
                VirtualSourcePrecios.CurrentChanging += VirtualSourcePrecios_CurrentChanging;
                //Establecemos la familia prefiltro
                ModelTerminal modelTerminal = new ModelTerminal();
                Terminal terminal = modelTerminal.GetTerminal();
                IDataServiceArticulo dsArticulo = Container.Instance.Get<IDataServiceArticulo>();
                int idFamilia = dsArticulo.GetIdPrimeraFamilia(terminal.IdSeccion);
                familiaFiltroDefecto = dsArticulo.GetFamiliaById(idFamilia);
                //Establecemos filtros iniciales y realizamos la búsqueda.
                FiltroFamilia = familiaFiltroDefecto;
                FiltroArticulo = null;//POr defecto el filtro artículo queda desactivado.
                RefreshPrecios();
                AreAllPreciosChecked = false;
            }
            catch (Exception ex)
            {
                 // Any failure, including the service lookups, is shown to the user and leaves the
                 // model partly initialized; RefreshPrecios returns early when the source was
                 // never created.
                 HandleException(ex);
            }
        }

        /// <summary>
        /// Finalizar. Devuelve false si se han producido errores y se han avisado al usuario. Normalmente no debería pasar pero hay que evitar que las excepciones no tratadas lleguen a la vista.
        /// </summary>
        /// <returns></returns>
        public bool Finalizar()
        {
            try
            {
                // The row under the cursor is saved first, because no CurrentChanging fires for it
                // when editing ends.
                SavePrecio(CurrentPrecio);
                bool borradoTarifa = false;
                // A tariff with no description is deleted only when the data service reports it
                // has no prices. A tariff that has prices but no description falls through to
                // SaveTarifa, which rejects it and makes Finalizar return false.
                if(string.IsNullOrEmpty(tarifa.Descripcion))//No grabamos tarifas sin descripción, ya que nunca llegarán a ser tarifas de negocio, la descripción de la tarifa es obligatoria
                {
                    //Sólo si la tarifa no tiene precios la borramos
                    IDataServiceTarifa dataService = Container.Instance.Get<IDataServiceTarifa>();
                    borradoTarifa = dataService.IsTarifaSinPrecios(tarifa);
                    if(borradoTarifa)
                    {
                        dataService.DeleteTarifa(tarifa.IdTarifa);
                    }
                }
                if(!borradoTarifa)
                {
                    if(!SaveTarifa(tarifa))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
            // Teardown and the OnEdicionTarifaFinalizada event are reached only after saving
            // succeeded. The early returns above skip both and leave the model usable.
            try
            {
                if (virtualSourcePrecios != null)
                {
                    // Fields are cleared directly, so no PropertyChanged is raised and the filter
                    // setters' data lookups are not run; afterwards RefreshPrecios returns at once
                    // because the source is null.
                    virtualSourcePrecios.CurrentChanging -= VirtualSourcePrecios_CurrentChanging;
                    virtualSourcePrecios.Clear();
                    virtualSourcePrecios = null;
                }
                if (modelEdicionRangosPrecio != null)
                {
                    modelEdicionRangosPrecio.OnException -= modelEdicionRangosPrecio_OnException;
                    modelEdicionRangosPrecio.OnRangoPrecioChanged -= modelEdicionRangosPrecio_OnRangoPrecioChanged;
                    modelEdicionRangosPrecio = null;
                }
                filtroArticulo = null;
                filtroFamilia = null;
                return true;
            }
            finally
            {
                // Raised from finally, so listeners are told even if teardown throws.
                SendOnEdicionTarifaFinalizada();
            }
        }

        /// <summary>
        /// Crea una nueva tarifa.
        /// </summary>
        /// <param name="editarTarifa">Si es true se establece la nueva tarifa en edición</param>
        /// <returns></returns>
        public Tarifa NewTarifa(bool editarTarifa)
        {
            //Grabamos la tarifa anterior
            if(editarTarifa && Tarifa != null)
            {
                // Before switching to a new tariff, the current one must pass SaveTarifa's checks;
                // if it fails, the method returns null and the current tariff stays loaded.
                if (!SaveTarifa(Tarifa))
                {
                    return null;
                }
            }
            Tarifa newTarifa = new Tarifa();
            newTarifa.IsNew = true;
            try
            {
                IDataServiceTarifa dataService = Container.Instance.Get<IDataServiceTarifa>();
                // The blank tariff is stored straight through the data service, bypassing
                // SaveTarifa's description checks, so it exists with an empty description until
                // edited. Finalizar deletes it if it still has no description and no prices.
                dataService.SaveTarifa(newTarifa);
                // Tarifa is replaced whether or not editarTarifa is true; only the filter reset
                // and reload below depend on that flag.
                Tarifa = newTarifa;
                tarifa.ClearState();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // On failure the caller receives null and Tarifa keeps its previous value.
                newTarifa = null;
            }
            // This still runs when creation failed, and then reloads prices for the tariff Tarifa
            // still holds.
            if (editarTarifa)
            {
                try
                {
                    //Establecemos filtros iniciales y realizamos la búsqueda.
                    FiltroFamilia = familiaFiltroDefecto;
                    FiltroArticulo = null;//POr defecto el filtro artículo queda desactivado.
                    RefreshPrecios();
                    AreAllPreciosChecked = false;
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            return newTarifa;
        }

        public void DeleteTarifa(int idTarifa)
        {
            try
            {
                IDataServiceTarifa dataService = Container.Instance.Get<IDataServiceTarifa>();
                // A tariff assigned to a section is not deleted; the user only gets a popup.
                if(!dataService.IsTarifaAsignadaSeccion(idTarifa))
                {
                    // Deletion takes two steps: the id is parked here, and
                    // DeleteTarifaPendienteConfirmacion deletes it once
                    // ViewManager_OnMessageBoxClosed reports this box closed without cancel.
                    idTarifaBorrarPendienteConfirmacion = idTarifa;

                    //Establecemos el borrado de la tarifa a la confirmación del mensaje de confirmación
                    ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                    this.idMsgBoxConfirmacionBorradoTarifa = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.RedGreen, Strings.Get("sSeBorraranTodosPreciosTarifa"), Strings.Get("sDeseaBorrarTarifa"));
                }
                else
                {
                    ViewManager.ShowMessagePopup(Recursos.Strings.Get("sNoSePuedeBorrarTarifaDefectoMostrador"), 3);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Tariff awaiting confirmation; null means nothing is pending, and then
        /// DeleteTarifaPendienteConfirmacion does nothing.
        /// </summary>
        private int? idTarifaBorrarPendienteConfirmacion = null;
        private void DeleteTarifaPendienteConfirmacion()
        {
            if(!idTarifaBorrarPendienteConfirmacion.HasValue)
            {
                return;
            }
            try
            {
                IDataServiceTarifa dataService = Container.Instance.Get<IDataServiceTarifa>();
                dataService.DeleteTarifa(idTarifaBorrarPendienteConfirmacion.Value);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // The pending id is cleared and OnEdicionTarifaFinalizada is raised even when the
                // delete threw, so the view learns that editing ended either way.
                idTarifaBorrarPendienteConfirmacion = null;
                SendOnEdicionTarifaFinalizada();
            }
        }

        public bool SaveTarifa(Tarifa tarifa)
        {
            // A null tariff counts as nothing to save and reports success, so NewTarifa and
            // Finalizar can call this without checking first.
            if (tarifa == null)
            {
                return true;
            }
            if(string.IsNullOrEmpty(tarifa.Descripcion))
            {
                ViewManager.ShowMessagePopup(Strings.Get("sDebeEntrarUnaDescripcion"), 3);
                return false;
            }
            // The description must not match any other stored tariff, ignoring case; see
            // ExisteDescripcionTarifa.
            if(ExisteDescripcionTarifa(tarifa))
            {
                ViewManager.ShowMessagePopup(Strings.Get("sDescripcionTarifaExiste"), 3);
                return false;
            }
            try
            {
                IDataServiceTarifa dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
                dsTarifa.SaveTarifa(tarifa);
                // ClearState runs only after a successful save, so a failed save keeps the
                // tariff's change flags.
                tarifa.ClearState();
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Comprueba si existe la descripción de la tarifa
        /// </summary>
        /// <param name="tarifa"></param>
        /// <returns>Devuelve true si la tarifa tiene una descripción que existe ya en otra tarifa</returns>
        private bool ExisteDescripcionTarifa(Tarifa tarifa)
        {
            // An empty description never counts as a clash here; SaveTarifa rejects it separately
            // before calling this.
            if(tarifa == null || string.IsNullOrEmpty(tarifa.Descripcion))
            {
                return false;
            }
            //Buscamos la tarifa con esa descripción.
            IDataServiceTarifa dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
            // A newly built FiltroTarifa is passed, and the returned list is scanned in memory.
            FiltroTarifa filtro = new FiltroTarifa();
            List<Tarifa> listaTarifas = dsTarifa.GetTarifas(filtro);
            foreach(Tarifa tarifaAux in listaTarifas)
            {
                // The tariff itself is skipped by IdTarifa, so saving it again with its own
                // description is not a clash.
                if (tarifaAux.IdTarifa == tarifa.IdTarifa)
                    continue;
                // Both sides are lowercased, so "Mayorista" and "MAYORISTA" count as the same
                // description.
                if (!string.IsNullOrEmpty(tarifaAux.Descripcion) && tarifaAux.Descripcion.ToLower().Equals(tarifa.Descripcion.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recarga los precios en función de los filtros establecidos.
        /// </summary>
        public void RefreshPrecios()
        {
            if(virtualSourcePrecios == null)
            {
                //Puede ser null si se produce algún error en la carga de la página y en el page.Unloaded se llama a FInalizar
                return;
            }
            try
            {
                // The article filter wins over the family filter. With neither set, the source is
                // not reloaded and keeps its current rows.
                if (FiltroArticulo != null)
                {
                    CargarPreciosArticulo(filtroArticulo.IdArticulo);
                }
                else if (FiltroFamilia != null)
                {
                    CargarPreciosFamilia(filtroFamilia.IdFamilia);
                }
                // The first row becomes current only when nothing is current yet and at least one
                // row exists.
                if (virtualSourcePrecios.Current == null && virtualSourcePrecios.NumeroTotalRegistros > 0)
                {
                    virtualSourcePrecios.Current = virtualSourcePrecios.GetFirst();
                }
                // Resets the header check box after each load; the setter only touches the rows
                // when the stored value was not already false.
                AreAllPreciosChecked = false;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // On a load failure the list is emptied rather than left showing rows from the
                // previous filter.
                virtualSourcePrecios.Clear();
            }
        }

        private void CargarPreciosArticulo(int idArticulo)
        {
            IDataServiceArticulo dsArticulo = Container.Instance.Get<IDataServiceArticulo>();
            Articulo articulo = dsArticulo.GetCabeceraArticulo(FiltroArticulo.IdArticulo);
            // When the article header or its price data is missing, the source is emptied below.
            if (articulo != null)
            {
                PrecioArticulo precioArticulo = dsArticulo.GetPrecioArticulo(idArticulo, Tarifa.IdTarifa);
                if (precioArticulo != null && precioArticulo.Precios != null)
                {
                    //Si sólo tiene uno no tiene ofertas en bloque
                    if (precioArticulo.Precios.Count == 0)
                    {
                        // An article with no price rows in this tariff gets one blank Precio, so
                        // there is a row to type into; its IsNew is set below from IdPrecio == 0.
                        precioArticulo.Precios.Add(new Precio());
                    }
                    foreach (Precio precio in precioArticulo.Precios)
                    {
                        precio.DescripcionArticulo = articulo.Descripcion;
                        precio.CodigoArticulo = articulo.Codigo;
                        precio.IdArticulo = articulo.IdArticulo;
                        precio.IdTarifa = Tarifa.IdTarifa;
                        // AplicarCambioPrecio runs before ClearState, so whatever it sets is not
                        // counted as a user edit.
                        precio.AplicarCambioPrecio();
                        precio.ClearState();
                        // IsNew is assigned after ClearState, so rows not yet stored still reach
                        // dataService.SavePrecio through SavePrecio's IsNew branch.
                        precio.IsNew = precio.IdPrecio == 0;
                        precio.Moneda = monedaDefecto;
                        precio.TipoVenta = (int)articulo.TipoVenta;//para la gestión de los márgenes mínimos
                    }
                    // FormatearPrecios is applied to the whole list before the list is handed to
                    // the source.
                    Precio.FormatearPrecios(precioArticulo.Precios);
                    virtualSourcePrecios.SetValues(precioArticulo.Precios);
                    return;
                }
            }
            virtualSourcePrecios.Clear();
        }

        /// <summary>
        /// Prepares all prices of a family in this tariff the same way as CargarPreciosArticulo,
        /// but copies no article header fields or TipoVenta; a null list empties the source.
        /// </summary>
        private void CargarPreciosFamilia(int idFamilia)
        {
            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
            IList<Precio> precios = dataService.GetPreciosFamilia(idFamilia, this.Tarifa.IdTarifa);
            if (precios != null)
            {
                foreach (Precio precio in precios)
                {
                    precio.AplicarCambioPrecio();
                    precio.ClearState();
                    precio.IsNew = precio.IdPrecio == 0;
                    precio.Moneda = monedaDefecto;
                }
                Precio.FormatearPrecios(precios);
                virtualSourcePrecios.SetValues(precios);
                return;
            }
            virtualSourcePrecios.Clear();
        }

        public void QuitarFiltroArticulo()
        {
            if(FiltroArticulo == null)
            {
                return;
            }
            try
            {
                IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
                // The filter falls back to the article's own family, or to the default family when
                // the article has none.
                Familia familia = dataService.GetFamiliaContainsArticulo(FiltroArticulo.IdArticulo);
                if(familia == null)
                {
                    familia = familiaFiltroDefecto;
                }
                // Both filters are changed before a single RefreshPrecios call reloads the list.
                FiltroArticulo = null;
                FiltroFamilia = familia;
                AreAllPreciosChecked = false;
                RefreshPrecios();
            }
            catch(Exception ex)
            {
                // Errors here are shown directly, not through HandleException, with the same
                // visible result.
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        #endregion

        #region Eventos

        private void VirtualSourcePrecios_CurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            // Fires before the selection moves. The row being left is checked for a block change
            // of either price (null argument), then saved, so edits are stored one row at a time.
            if (virtualSourcePrecios != null || CurrentPrecio != null)
            {
                //Comprobamos si se debe aplicar el cambio de este precio en bloque.
                ComprobarCambioPrecioEnBloque(CurrentPrecio, null);
                SavePrecio(CurrentPrecio);
            }
        }

        public void SavePrecio(Precio precio)
        {
            if(precio == null)
            {
                return;
            }
            // Rows that are not new, modified or deleted are skipped, so calling this on every
            // selection change costs no service call.
            if (!precio.IsNew && !precio.IsModified && !precio.IsDeleted)
            {
                return;
            }
            IDataServiceTarifa dataService = Container.Instance.Get<IDataServiceTarifa>();
            try
            {
                // A row flagged both modified and deleted is saved, not deleted.
                if (precio.IsNew || precio.IsModified)
                {
                    dataService.SavePrecio(precio);
                }
                else if (precio.IsDeleted)
                {
                    dataService.DeletePrecio(precio.IdPrecio);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            // ClearState runs outside the try, so the row's flags are cleared even when the
            // service threw and the error was shown.
            precio.ClearState();
        }

        /// <summary>
        /// Cuando cambia un precio de un artículo se añaden o desaparecen los rangos de precio.
        /// </summary>
        private void modelEdicionRangosPrecio_OnRangoPrecioChanged(object sender, RangoPrecioChangedEventArgs e)
        {
            if (e.Precio == null)
            {
                return;
            }
            if (virtualSourcePrecios != null)
            {
                // A new range row takes the check state of the article's existing rows and is
                // inserted after the last of them; a removed row is taken out of the source.
                // Either way, SavePrecio then stores the row according to its flags.
                if (e.IsAdded)
                {
                    e.Precio.IsChecked = IsArticuloChecked(e.Precio.IdArticulo);
                    virtualSourcePrecios.Add(e.Precio, GetPosicionNuevoPrecio(e.Precio));
                }
                else if (e.IsRemoved)
                {
                    virtualSourcePrecios.Remove(e.Precio);
                }
                //Grabamos los cambios del precio
                SavePrecio(e.Precio);
            }
        }

        /// <summary>
        /// Counts positions up to and including the last row of the given article. With articles
        /// [A, A, B, C] and a new row for A: i=0 counts 1 (next is A); i=1 counts 2 and stops
        /// because the next is B, so 2 is returned. If A is last or absent, the loop runs out and
        /// NumeroTotalRegistros is returned.
        /// </summary>
        private int GetPosicionNuevoPrecio(Precio precio)
        {
            int numeroRegistro = 0;
            for (int i = 0; i < virtualSourcePrecios.NumeroTotalRegistros; i++)
            {
                numeroRegistro++;
                if (i + 1 < virtualSourcePrecios.NumeroTotalRegistros)
                {
                    Precio prc = virtualSourcePrecios.GetElementAt(i);
                    Precio prcSiguiente = virtualSourcePrecios.GetElementAt(i + 1);
                    if (prc != null && prcSiguiente != null && prc.IdArticulo == precio.IdArticulo && prc.IdArticulo != prcSiguiente.IdArticulo)
                    {
                        break;
                    }
                }
            }
            return numeroRegistro;
        }

        private void modelEdicionRangosPrecio_OnException(object sender, ExceptionEventArgs e)
        {
            // Errors from the range editor are shown like this model's own errors.
            HandleException(e.Exception);
        }

        /// <summary>
        /// Para saber los artículos que debemos marcar o desmarcar en función de si está seleccionado el primer precio de un grupo.
        /// </summary>
        /// <param name="idArticulo"></param>
        /// <param name="marcar"></param>
        public void MarcarPreciosArticulo(int idArticulo, bool marcar)
        {
            // Updates the article's rows, counts checked rows over the whole list, then sets the
            // header: 0 checked gives false, all checked gives true, and anything else gives null.
            // With 3 rows and 2 checked, the result is null, which leaves the rows as they are.
            int numeroChecked = 0;
            foreach (Precio precio in Precios)
            {
                if (precio.IdArticulo == idArticulo)
                {
                    precio.IsChecked = marcar;
                }
                if (precio.IsChecked)
                {
                    numeroChecked++;
                }
            }
            if (numeroChecked == 0)
            {
                AreAllPreciosChecked = false;
            }
            else if (numeroChecked == Precios.Count())
            {
                AreAllPreciosChecked = true;
            }
            else
            {
                AreAllPreciosChecked = null;
            }
        }

        /// <summary>
        /// Indica si un artículo es que están seleccionados.
        /// </summary>
        /// <param name="idArticulo"></param>
        /// <returns></returns>
        private bool IsArticuloChecked(int idArticulo)
        {
            // Returns IsChecked of the first row found for the article; false when no source
            // exists or the article has no rows.
            if (virtualSourcePrecios != null)
            {
                for (int i = 0; i < virtualSourcePrecios.NumeroTotalRegistros; i++)
                {
                    Precio precio = virtualSourcePrecios.GetElementAt(i);
                    if (precio != null && precio.IdArticulo == idArticulo)
                    {
                        return precio.IsChecked;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only rows with both IsPrimerPrecioTarifa and IsChecked set add their IdArticulo; this
        /// list drives every block-change decision.
        /// </summary>
        public List<int> GetArticulosMarcados()
        {
            List<int> listaArticulosMarcados = new List<int>();
            foreach (Precio precio in Precios)
            {
                if (precio.IsPrimerPrecioTarifa && precio.IsChecked)
                {
                    listaArticulosMarcados.Add(precio.IdArticulo);
                }
            }
            return listaArticulosMarcados;
        }

        /// <summary>
        /// Offer dates are set on every row of the edited article, not just the row passed in, and
        /// saved in one SavePrecios call; the block question follows only when
        /// verificarCambioEnBloque is true.
        /// </summary>
        public void AsignarPeriodoOferta(Precio precio, DateTime fechaInicio, DateTime fechaFin, bool verificarCambioEnBloque)
        {
            List<Precio> preciosModificados = new List<Precio>();
            foreach (Precio precioArt in Precios)
            {
                if (precioArt.IdArticulo == precio.IdArticulo)
                {
                    precioArt.FechaInicioOferta = fechaInicio;
                    precioArt.FechaFinOferta = fechaFin;
                    preciosModificados.Add(precioArt);
                }
            }
            try
            {
                if (preciosModificados.Count > 0)
                {
                    IDataServiceTarifa dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
                    dsTarifa.SavePrecios(preciosModificados);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            if (verificarCambioEnBloque)
            {
                //Comprobacion de si se tiene que replicar los cambios a los artículos seleccionados
                int numeroArticulos;
                if (IsCambioEnArticuloUnCambioEnBloque(precio.IdArticulo, out numeroArticulos))
                {
                    InfoCambioEnBloque info = new InfoCambioEnBloque(TipoCambioEnBloque.FechaOferta, numeroArticulos, precio);
                    ShowConfirmacionCambioEnBloque(info);
                }
            }
        }

        /// <summary>
        /// Clears the offer on every row of the article and saves them in one call. Unlike
        /// AsignarPeriodoOferta, it always considers asking about a block change.
        /// </summary>
        public void RemoveOferta(Precio precio)
        {
            List<Precio> preciosModificados = new List<Precio>();
            foreach (Precio precioArt in Precios)
            {
                if (precioArt.IdArticulo == precio.IdArticulo)
                {
                    precioArt.RemoveOferta();
                    preciosModificados.Add(precioArt);
                }
            }
            try
            {
                if (preciosModificados.Count > 0)
                {
                    IDataServiceTarifa dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
                    dsTarifa.SavePrecios(preciosModificados);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            //Comprobacion de si se tiene que replicar los cambios a los artículos seleccionados
            int numeroArticulos = 0;
            if (IsCambioEnArticuloUnCambioEnBloque(precio.IdArticulo, out numeroArticulos))
            {
                InfoCambioEnBloque info = new InfoCambioEnBloque(TipoCambioEnBloque.RemoveOferta, numeroArticulos, precio);
                ShowConfirmacionCambioEnBloque(info);
            }
        }

        /// <summary>
        /// Comprubea si cambia el precio de defecto de un precio y si se debe cambiar en todos los artículos seleccionados.
        /// </summary>
        /// <param name="precio"></param>
        /// <param name="comprobarPrecioDefecto">En caso de null se comprueban el precio de defecto y el de oferta</param>
        public void ComprobarCambioPrecioEnBloque(Precio precio, bool? comprobarPrecioDefecto)
        {
            if (precio == null)
            {
                return;
            }
            // Unmodified rows return early; SavePrecio clears the flag, so a row that was already
            // saved is not checked twice.
            if (!precio.IsModified)
            {
                return;
            }
            //Comprobacion de si se tiene que replicar los cambios a los artículos seleccionados
            int numeroArticulos = 0;
            // Goes on only when the article is checked together with at least one other article.
            if (IsCambioEnArticuloUnCambioEnBloque(precio.IdArticulo, out numeroArticulos))
            {
                Precio precioBd = null;
                IDataServiceTarifa dsTarifa;
                try
                {
                    dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
                    // The stored row is read before SavePrecio overwrites it, so it still holds
                    // the old values to compare with; if the calls were swapped, every comparison
                    // would find the values equal.
                    precioBd = dsTarifa.GetPrecio(precio.IdPrecio);
                    SavePrecio(precio);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    precioBd = null;
                }
                if (precioBd == null)
                {
                    // If the read or the save failed, no block change is offered.
                    return;
                }
                bool hayQueNotificarCambio = false;
                
                //Se puede indicar que sólo compruebe uno de los precios.
                if(comprobarPrecioDefecto != null)
                {
                    if(comprobarPrecioDefecto.Value)
                    {
                        hayQueNotificarCambio = precioBd.PrecioDefecto != precio.PrecioDefecto;
                    }
                    else
                    {
                        hayQueNotificarCambio = precioBd.PrecioOferta != precio.PrecioOferta;
                    }
                }
                else
                {
                    hayQueNotificarCambio = precioBd.PrecioDefecto != precio.PrecioDefecto || precioBd.PrecioOferta != precio.PrecioOferta;
                }
                
                if(hayQueNotificarCambio)
                {
                    // A block change is offered only when all checked articles have the same
                    // UnidadesMinimo ranges; otherwise a popup is shown instead.
                    if (HasArticulosMarcadosMismosRangos())
                    {
                        // When both prices changed, only the default-price change is offered as a
                        // block.
                        if (precioBd.PrecioDefecto != precio.PrecioDefecto)
                        {
                            InfoCambioEnBloque info = new InfoCambioEnBloque(TipoCambioEnBloque.PrecioDefecto, numeroArticulos, precio);
                            ShowConfirmacionCambioEnBloque(info);
                        }
                        else
                        {
                            InfoCambioEnBloque info = new InfoCambioEnBloque(TipoCambioEnBloque.PrecioOferta, numeroArticulos, precio);
                            ShowConfirmacionCambioEnBloque(info);
                        }
                    }
                    else
                    {
                        if (ViewManager != null)
                        {
                            ViewManager.ShowMessagePopup(Strings.Get("sNoCambioEnBloqueDiferentesRangos"), 3);
                        }
                    }
                }
            }
        }

        private void AplicarCambioEnBloque(InfoCambioEnBloque infoCambioEnBloque)
        {
            // Every row of each checked article is collected, including the rows of the article
            // that was edited.
            List<int> listaArticulosMarcados = GetArticulosMarcados();
            List<Precio> preciosModificados = new List<Precio>();
            foreach (Precio precio in Precios)
            {
                if (listaArticulosMarcados.Contains(precio.IdArticulo))
                {
                    preciosModificados.Add(precio);
                    // For the price kinds, continue jumps to the next row when UnidadesMinimo
                    // differs, so only the matching range is changed; those skipped rows are still
                    // in preciosModificados and go to SavePrecios unchanged.
                    switch (infoCambioEnBloque.Tipo)
                    {
                        case TipoCambioEnBloque.RemoveOferta:
                            precio.RemoveOferta();
                            break;
                        case TipoCambioEnBloque.PrecioOferta:
                            if(precio.UnidadesMinimo != infoCambioEnBloque.Precio.UnidadesMinimo)
                            {//Para que se cambie el mismo rango de precios
                                continue;
                            }
                            precio.PrecioOferta = infoCambioEnBloque.Precio.PrecioOferta;
                            break;
                        case TipoCambioEnBloque.PrecioDefecto:
                            if (precio.UnidadesMinimo != infoCambioEnBloque.Precio.UnidadesMinimo)
                            {//Para que se cambie el mismo rango de precios
                                continue;
                            }
                            precio.PrecioDefecto = infoCambioEnBloque.Precio.PrecioDefecto;
                            break;
                        case TipoCambioEnBloque.FechaOferta:
                            precio.FechaInicioOferta = infoCambioEnBloque.Precio.FechaInicioOferta;
                            precio.FechaFinOferta = infoCambioEnBloque.Precio.FechaFinOferta;
                            break;
                    }
                }
            }
            try
            {
                IDataServiceTarifa dsTarifa = Container.Instance.Get<IDataServiceTarifa>();
                dsTarifa.SavePrecios(preciosModificados);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // ClearState runs in finally, so the copied values are marked clean even if the
                // batch save threw.
                foreach (Precio precio in preciosModificados)
                {
                    precio.ClearState();
                }
            }
        }

        /// <summary>
        /// Comprueba si el artículo tiene seleccionado el mismo rango de precios
        /// </summary>
        /// <param name="idArticulo"></param>
        /// <param name="numeroArticulosSeleccionados"></param>
        /// <returns></returns>
        private bool IsCambioEnArticuloUnCambioEnBloque(int idArticulo, out int numeroArticulosSeleccionados)
        {
            // With marked articles [5, 7] and idArticulo 5, the result is true with a count of 2;
            // with [5] alone or [7, 9], it is false. The count is set in every case.
            bool isCambieEnArticulo = false;
            List<int> listaArticulosMarcados = GetArticulosMarcados();
            if (listaArticulosMarcados != null)
            {
                isCambieEnArticulo = listaArticulosMarcados.Contains(idArticulo) && listaArticulosMarcados.Count > 1;
            }
            numeroArticulosSeleccionados = listaArticulosMarcados.Count;
            return isCambieEnArticulo;
        }

        /// <summary>
        /// Comprueba si entre los artículos seleccionados se han seleccionado los mismos rangos de precio.
        /// </summary>
        /// <returns></returns>
        private bool HasArticulosMarcadosMismosRangos()
        {
            // Compares each checked article's UnidadesMinimo list with the first article's, by
            // count and membership, ignoring order. A {1, 10} matches B {10, 1} but not B {1, 5}
            // or B {1}. With fewer than two checked articles the result is true.
            List<int> listaArticulosMarcados = GetArticulosMarcados();
            if (listaArticulosMarcados.Count > 1)
            {
                //Obtenemos el rango de precios del primer artículo
                List<decimal> listaRangosPrimerArticulo = GetRangosArticulo(listaArticulosMarcados[0]);
                for (int i = 1; i < listaArticulosMarcados.Count; i++)
                {
                    List<decimal> listaRangosOtroArticulo = GetRangosArticulo(listaArticulosMarcados[i]);
                    if (listaRangosOtroArticulo.Count == listaRangosPrimerArticulo.Count)
                    {
                        foreach (decimal rango in listaRangosPrimerArticulo)
                        {
                            if (!listaRangosOtroArticulo.Contains(rango))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects the UnidadesMinimo of every loaded row of the article, one entry per row.
        /// </summary>
        private List<decimal> GetRangosArticulo(int idArticulo)
        {
            List<decimal> listaRangos = new List<decimal>();
            foreach (Precio precio in Precios)
            {
                if (precio.IdArticulo == idArticulo)
                {
                    listaRangos.Add(precio.UnidadesMinimo);
                }
            }
            return listaRangos;
        }

        private void ShowConfirmacionCambioEnBloque(InfoCambioEnBloque info)
        {
            if (ViewManager != null)
            {
                // The pending info is stored before the box is shown, so the close handler can
                // apply it; the subscription is removed again in ViewManager_OnMessageBoxClosed.
                infoCambioEnBloquePendienteConfirmacion = info;
                ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                string msgCabecera = string.Format("Hay {0} artículos seleccionados", infoCambioEnBloquePendienteConfirmacion.NumeroElementosBloque);
                string msgParrafo = Strings.Get("sDeseaAplicarCambiosArticulosSeleccionados");
                idMsgBoxConfirmacionCambioEnBloque = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sAplicar"), MessageBoxColorButton.RedGreen, msgCabecera, msgParrafo);
            }
        }

        private void HandleException(Exception exception)
        {
            // Only displays the message; callers go on after it, so each caller returns a failure
            // value or clears state itself where needed.
            if (ViewManager == null || exception == null)
            {
                return;
            }
            ViewManager.ShowMessageBox(MessageType.Error, exception.Message);
        }

        /// <summary>
        /// Both confirmation flows share this handler. It unsubscribes on the first close it
        /// receives, then acts only if that box's id matches a pending question and the box was not
        /// cancelled.
        /// </summary>
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            (sender as IViewManager).OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
            if (e.IdMessageBox == idMsgBoxConfirmacionCambioEnBloque)
            {
                if (!e.IsCancelled)
                {
                    AplicarCambioEnBloque(infoCambioEnBloquePendienteConfirmacion);
                }
            }
            else if(e.IdMessageBox == idMsgBoxConfirmacionBorradoTarifa)
            {
                if (!e.IsCancelled)
                {
                    DeleteTarifaPendienteConfirmacion();
                }
            }
        }

        public event EventHandler<EventArgs> OnEdicionTarifaFinalizada;
        /// <summary>
        /// Raised by Finalizar after a successful save and after a confirmed tariff deletion,
        /// whether or not the deletion succeeded.
        /// </summary>
        public void SendOnEdicionTarifaFinalizada()
        {
            if (OnEdicionTarifaFinalizada != null)
            {
                OnEdicionTarifaFinalizada(this, new EventArgs());
            }
        }
        #endregion
    }
}
