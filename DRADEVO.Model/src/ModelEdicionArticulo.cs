/*
 * Edits the catalogue of sections, families and articles for one terminal, in one of four modes
 * that Inicializar chooses: the full section and family tree, a single family, a single article
 * sheet, or the sale-screen grid. Inicializar must run first, because it loads the default
 * currency, default tariff, tariffs, taxes, terminal and traceability types that later steps read;
 * Finalizar detaches the handlers and drops the sources. In tree modes data flows from the data
 * services into TreeSourceSeccion; in sale-screen mode it flows into Secciones, SourceFamilia and
 * SourceArticulo, whose change events chain so that choosing a section loads its families and
 * choosing a family loads its articles. Edits are validated and written through Save when the
 * selection moves away. Deletions wait on a confirmation box matched by its Guid, and view
 * notifications are queued on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// One instance keeps its mode in TipoEdicion and its unfinished work in fields: the entity
    /// waiting for each delete confirmation, the Guid of each open question, and the articles whose
    /// family change is deferred until sheet editing ends.
    /// </summary>
    public class ModelEdicionArticulo : IModelEdicionArticulo, INotifyPropertyChanged, IModelPantallaVentaCompleta
    {
        // Variables para compatibilidad con Silverlight 5

        Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        // Fin Variables para compatibilidad con Silverlight 5

        private Dictionary<Articulo, Familia> articulosPendientesMoverFamilia = new Dictionary<Articulo, Familia>();

        /// <summary>
        /// Created on first read of SourceFamilia and set to null by Finalizar, so a later read
        /// builds a new source with no handlers attached.
        /// </summary>
        private ISourceFamilia sourceFamilia;
        /// <summary>
        /// Created on first read of SourceArticulo. CurrentArticulo and the explicit interface
        /// property read this field directly, so they give null instead of creating a source.
        /// </summary>
        private ISourceArticulo sourceArticulo;
        /// <summary>
        /// Replaced by each Inicializar path and set to null by Finalizar. Only the Completa and
        /// Familia modes attach its change events, and those are the modes Finalizar detaches them
        /// for.
        /// </summary>
        private ITreeSourceSeccion treeSourceSeccion;
        private IModelEdicionRangosPrecio modelEdicionRangosPrecio;
        private IDataServiceArticulo dataServiceArticulo;
        /// <summary>
        /// View over the section list used by the sale-screen flow and by family editing. The
        /// family-edit dialog reads its IsSelected flags as the set of sections a family belongs
        /// to.
        /// </summary>
        private ICollectionView secciones;
        private IList<Familia> familias;
        /// <summary>
        /// Filled by CargarInformacionInicial; NewArticulo creates one price per entry, in this
        /// order, except that the default tariff's price is moved to the front.
        /// </summary>
        private List<Tarifa> tarifas;
        /// <summary>
        /// Taxes keyed by IdImpuesto. When two taxes share an id, the first one read is kept and
        /// the rest are skipped.
        /// </summary>
        private Dictionary<int, Impuesto> impuestos;
        private List<PlantillaEtiqueta> plantillasEtiqueta;
        private IList<TipoFichaTrazabilidad> tipoFichasTrazabilidad;
        /// <summary>
        /// True while a single article is edited as a full sheet. In this mode family changes are
        /// deferred, and Save never discards the last blank new article of the list.
        /// </summary>
        private bool isModoFichaArticulo;
        /// <summary>
        /// True between IniciarEdicionFamilia and a successful FinalizarEdicionFamilia. It enables
        /// syncing the section ticks with the current family and removing a family from the tree
        /// when its section is unticked.
        /// </summary>
        private bool isModoEdicionFamilia;
        private Moneda monedaDefecto;
        private Tarifa tarifaDefecto;
        private Terminal terminal;
        /// <summary>
        /// Re-entry guard. Moving articles can change the current article, and
        /// SourceArticulo_CurrentChanged calls MoverArticulosPendientesCambioFamilia again; this
        /// flag makes that nested call return at once.
        /// </summary>
        private bool isEjecutandoCambioArticulosFamilia;
        /// <summary>
        /// Each Guid is returned by ShowMessageBox when a question opens.
        /// ViewManager_OnMessageBoxClosed compares the closed box's id with these fields to decide
        /// which pending action to run.
        /// </summary>
        private Guid idMsgBoxAvisoReferenciasDuplicadas;
        private Guid idMsgBoxConfirmacionBorradoSeccion;
        private Guid idMsgBoxConfirmacionBorradoFamilia;
        private Guid idMsgBoxConfirmacionBorradoArticulo;
        /// <summary>
        /// These hold the entity between asking the question and the user's answer. Each
        /// pending-delete method sets its field back to null in a finally block.
        /// </summary>
        private Seccion seccionPendienteConfirmacionBorrado;
        private Familia familiaPendienteConfirmacionBorrado;
        private Articulo articuloPendienteConfirmacionBorrado;

        #region IModelEdicionArticulos

        /// <summary>
        /// Loads the shared data, then runs the setup for the requested mode and returns its
        /// result. param is cast by mode: a Familia for Familia mode and an int article id for
        /// Articulo mode, and it is ignored otherwise. A missing default currency or tariff throws
        /// EdicionArticuloException out of this method, and a mode with no case returns false.
        /// </summary>
        public bool Inicializar(TipoEdicionArticulo tipoEdicion, object param)
        {
            bool result = false;
            TipoEdicion = tipoEdicion;

            // Cargamos informacion inicial
            CargarInformacionInicial();

            // TipoEdicion is already set at this point, so the setup methods and later calls such
            // as Finalizar see the current mode.
            switch (tipoEdicion)
            {
                case TipoEdicionArticulo.Completa:
                    result = InicializarTipoEdicionCompleta();
                    break;
                case TipoEdicionArticulo.Familia:
                    result = InicializarEdicionFamilia((Familia)param);
                    break;
                case TipoEdicionArticulo.PantallaVenta:
                    result = InicializarTipoEdicionPantallaVenta();
                    break;
                case TipoEdicionArticulo.Articulo:
                    result = InicializarTipoEdicionArticulo((int)param);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Sets up the full tree mode. It attaches the source and tree handlers, builds the tree,
        /// and marks as selected the root section whose IdSeccion equals the terminal's. Always
        /// returns true.
        /// </summary>
        public bool InicializarTipoEdicionCompleta()
        {
            isModoFichaArticulo = false;

            // Nos subscribimos
            this.SourceFamilia.CurrentChanged += new EventHandler(SourceFamilia_CurrentChanged);
            // CurrentChanging is attached before CurrentChanged. The changing handler validates
            // and saves the outgoing article and can cancel the move; the changed handler then
            // loads the incoming one.
            this.SourceArticulo.CurrentChanging += new EventHandler<CurrentChangingEventArgs>(SourceArticulo_CurrentChanging);
            this.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
            this.SourceArticulo.BloqueDatosLoaded += new BloqueDatosLoadedEventHandler(SourceArticulo_BloqueDatosLoaded);

            // Creamos el TreeSource que contiene la estructura del Arból
            this.TreeSourceSeccion = new TreeSourceSeccion();
            // The section and family Changing handlers save the outgoing entity. The family
            // Changed handler fills lookup descriptions and section ticks for the incoming one.
            this.TreeSourceSeccion.CurrentSeccionChanging += new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentSeccionChanging);
            this.TreeSourceSeccion.CurrentFamiliaChanging += new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
            this.TreeSourceSeccion.CurrentFamiliaChanged += new EventHandler<EventArgs>(TreeSourceSeccion_CurrentFamiliaChanged);
            this.TreeSourceSeccion.MovedNextSeccion += new EventHandler<EventArgs>(TreeSourceSeccion_MovedNextSeccion);
            this.TreeSourceSeccion.MovedPreviousSeccion += new EventHandler<EventArgs>(TreeSourceSeccion_MovedPreviousSeccion);

            // Al iniciar cargamos las secciones
            List<object> listaSecciones = treeSourceSeccion.GetRootLevel();
            // A null root list leaves the tree empty. An empty list instead starts a new section,
            // so the user always has something to fill in.
            if (listaSecciones != null)
            {
                if (listaSecciones.Count > 0)
                {
                    foreach (Seccion seccion in listaSecciones)
                    {
                        // Selection is set on every root section, so at most the section matching
                        // the terminal ends up selected. With no match, none is selected.
                        seccion.IsSelected = (seccion.IdSeccion == terminal.IdSeccion);
                    }
                }
                else
                {
                    // No existen secciones, creamos una seccion nueva;
                    this.NewSeccion();
                }
            }

            return true;
        }

        /// <summary>
        /// Sets up editing of one family. The tree is built with only the family handlers, the
        /// section that should show the family is chosen and opened, and then the family is
        /// selected in it. Always returns true.
        /// </summary>
        private bool InicializarEdicionFamilia(Familia familia)
        {
            isModoFichaArticulo = false;

            // Nos subscribimos
            this.SourceFamilia.CurrentChanged += new EventHandler(SourceFamilia_CurrentChanged);
            this.SourceArticulo.CurrentChanging += new EventHandler<System.ComponentModel.CurrentChangingEventArgs>(SourceArticulo_CurrentChanging);
            this.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
            this.SourceArticulo.BloqueDatosLoaded += new BloqueDatosLoadedEventHandler(SourceArticulo_BloqueDatosLoaded);

            // Creamos el TreeSource que contiene la estructura del Arból
            this.TreeSourceSeccion = new TreeSourceSeccion();
            // nos subscribimos
            this.TreeSourceSeccion.CurrentFamiliaChanging += new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
            this.TreeSourceSeccion.CurrentFamiliaChanged += new EventHandler<EventArgs>(TreeSourceSeccion_CurrentFamiliaChanged);

            // Buscamos la seccion más apropiada referenciada por la familia

            int idSeccion = terminal != null ? terminal.IdSeccion : 0;
            // Picks the section. It defaults to the terminal's section, or 0 with no terminal. If
            // the family belongs to any section, the first such section is used, unless the
            // terminal's section is among them. Example: the family is in sections 4 and 7; with
            // terminal section 7 the result is 7, and with terminal section 2 it is 4.
            List<Seccion> listaSeccionesContainsFamilia = this.DataServiceArticulo.GetSeccionesContainsFamilia(familia.IdFamilia);
            if (listaSeccionesContainsFamilia.Count > 0)
            {
                idSeccion = listaSeccionesContainsFamilia[0].IdSeccion;
                if (terminal != null)
                {
                    foreach (Seccion seccionTmp in listaSeccionesContainsFamilia)
                    {
                        if (seccionTmp.IdSeccion == terminal.IdSeccion)
                        {
                            idSeccion = seccionTmp.IdSeccion;
                            break;
                        }
                    }
                }
            }

            List<object> listaSecciones = treeSourceSeccion.GetRootLevel();
            // Every root section is marked selected or not, and the matching one also becomes the
            // tree's CurrentSeccion before its next level is read.
            if (listaSecciones.Count > 0)
            {
                foreach (Seccion seccion in listaSecciones)
                {
                    if (idSeccion == seccion.IdSeccion)
                    {
                        seccion.IsSelected = true;
                        this.TreeSourceSeccion.CurrentSeccion = seccion;
                    }
                    else
                    {
                        seccion.IsSelected = false;
                    }
                }
            }

            // Leemos la seccionActual
            this.TreeSourceSeccion.GetNextLevel(this.TreeSourceSeccion.CurrentSeccion);

            // For a family flagged IsNew, NewFamilia adds its own fresh Familia object to the
            // tree. The selection step after it still looks up the passed family's IdFamilia.
            if (familia.IsNew)
            {
                // Si es una familia nueva creamos una familia nueva
                NewFamilia();
            }

            // Seleccionamos la familiaActual
            this.TreeSourceSeccion.SeleccionarFamilia(familia.IdFamilia);

            return true;
        }

        /// <summary>
        /// Sets up the single article sheet. A non-zero id loads that article with its family. Id 0
        /// creates a new article in the first family of the terminal's section. Returns false only
        /// when no family exists for a new article.
        /// </summary>
        private bool InicializarTipoEdicionArticulo(int idArticulo)
        {
            isModoFichaArticulo = true;

            // The tree here is only a holder for CurrentFamilia, which Save and NewArticulo read.
            // No tree events are attached in this mode.
            this.TreeSourceSeccion = new TreeSourceSeccion();
            if (idArticulo != 0)
            {
                //Cuando ya existe el articulo a editar
                this.TreeSourceSeccion.CurrentFamilia = this.DataServiceArticulo.GetFamiliaContainsArticulo(idArticulo);
                this.SourceArticulo.LoadArticulo(idArticulo);
                LoadInformacionCompleta(this.SourceArticulo.Current as Articulo);
            }
            else if (terminal != null)
            {
                //Creamos un nuevo articulo
                int idFamilia = DataServiceArticulo.GetIdPrimeraFamilia(terminal.IdSeccion);
                // GetIdPrimeraFamilia returns -1 when the section has no family. The call is then
                // repeated with null to take a family from any section.
                if (idFamilia == -1)
                {
                    idFamilia = DataServiceArticulo.GetIdPrimeraFamilia(null);
                }

                // Zero or a negative id from the second lookup means no family exists at all. A
                // warning popup is shown and setup stops before any handler is attached.
                if (idFamilia <= 0)
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sNoExistenFamilias"), DRADEVO.Base.MessageType.WARNING);
                    return false;
                }

                this.TreeSourceSeccion.CurrentFamilia = DataServiceArticulo.GetFamiliaById(idFamilia);
                NewArticulo();
                Articulo articulo = this.SourceArticulo.Current as Articulo;

                if (articulo != null)
                {
                    LoadInformacionCompleta(articulo);
                    // The fresh article counts as unmodified, so ValidarArticulo skips it and
                    // FinalizarEdicionArticulos can close it without saving it.
                    articulo.IsModified = false;
                }
            }

            // The source handlers are attached only after the load or creation above, so those
            // steps do not run the validate-and-save handler.
            this.SourceArticulo.CurrentChanging += new EventHandler<CurrentChangingEventArgs>(SourceArticulo_CurrentChanging);
            this.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
            this.SourceArticulo.BloqueDatosLoaded += new BloqueDatosLoadedEventHandler(SourceArticulo_BloqueDatosLoaded);

            return true;
        }

        /// <summary>
        /// Sets up the sale-screen mode. It builds Secciones from the filtered section list,
        /// attaches handlers, and moves to the terminal's section; that move starts the chain of
        /// loading families and then articles. Always returns true.
        /// </summary>
        private bool InicializarTipoEdicionPantallaVenta()
        {
            isModoEdicionFamilia = false;

            FiltroSeccion filtroSeccion = new FiltroSeccion(true);
            IList<Seccion> listaSecciones = DataServiceArticulo.GetSecciones(filtroSeccion);
            // The list is wrapped in an ObservableCollection before GetDefaultView, so the view
            // tracks later adds and removals in that collection.
            Secciones = CollectionViewSource.GetDefaultView(new System.Collections.ObjectModel.ObservableCollection<Seccion>(listaSecciones));
            // The view starts with its first item as current. Moving to null first makes the later
            // move to the terminal's section a real change, so secciones_CurrentChanged fires even
            // when that section is the first one.
            Secciones.MoveCurrentTo(null);

            this.SourceFamilia.CurrentChanged += new EventHandler(SourceFamilia_CurrentChanged);
            Secciones.CurrentChanged += new EventHandler(secciones_CurrentChanged);

            // Seleccionamos la seccion actual del control
            foreach (Seccion seccion in Secciones)
            {
                // Buscamos el idSeccion
                if (terminal.IdSeccion == seccion.IdSeccion)
                {
                    // Nos movemos a dicho registro
                    Secciones.MoveCurrentTo(seccion);
                    // Only the first section whose id matches becomes current. When none matches,
                    // Secciones stays at null and no families load.
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the data every mode needs: currency, default tariff, tariffs, taxes, terminal and
        /// traceability sheet types. The two defaults are checked first and throw
        /// EdicionArticuloException when missing, so none of the later data is loaded in that case.
        /// </summary>
        private void CargarInformacionInicial()
        {
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            // Assigning through the MonedaDefecto property raises its change notification.
            // tarifaDefecto below is assigned to the field without one.
            MonedaDefecto = dataServiceSistema.GetMonedaSistema();
            if (MonedaDefecto == null)
            {
                string description = Strings.Get("sNoExisteMonedaDefecto");
                throw new EdicionArticuloException(TypeEdicionArticuloException.NoExisteMonedaDefecto, description);
            }
            this.tarifaDefecto = dataServiceSistema.GetTarifaDefectoMostrador();
            if (tarifaDefecto == null)
            {
                string description = Strings.Get("sNoExisteTarifaDefecto");
                throw new EdicionArticuloException(TypeEdicionArticuloException.NoExisteTarifaDefecto, description);
            }

            //tarifas
            IDataServiceTarifa dataServiceTarifa = Container.Instance.Get<IDataServiceTarifa>();
            tarifas = dataServiceTarifa.GetTarifas(new FiltroTarifa(null, true));

            // Impuestos
            impuestos = new Dictionary<int, Impuesto>();
            ModelImpuesto modelImpuesto = new ModelImpuesto();
            // Taxes come from a new ModelImpuesto. ContainsKey keeps the first tax for any
            // repeated id, so Add never throws on a duplicate key.
            foreach (Impuesto impuesto in modelImpuesto.GetImpuestos())
            {
                if (!impuestos.ContainsKey(impuesto.IdImpuesto))
                {
                    impuestos.Add(impuesto.IdImpuesto, impuesto);
                }
            }
            // Impuestos builds its list from the dictionary on every read, so the notification is
            // raised only once the dictionary is filled.
            SendPropertyChanged("Impuestos");

            // Terminal
            ModelTerminal modelTerminal = new ModelTerminal();
            // The terminal can be null. Some setup paths test it and others read its IdSeccion
            // directly.
            terminal = modelTerminal.GetTerminal();

            // TipoFichaTrazabilidad
            IDataServiceTrazabilidad dataSerTrazabilidad = Container.Instance.Get<IDataServiceTrazabilidad>();
            tipoFichasTrazabilidad = dataSerTrazabilidad.GetTiposFicha();
        }

        /// <summary>
        /// Tears the model down. For the Completa and Familia modes it detaches the tree events and
        /// saves the current section and family. It then detaches and drops both sources and the
        /// price-range model, drops the cached service and lists, and empties the deferred family
        /// moves without running them.
        /// </summary>
        public void Finalizar()
        {
            // El modelEdicion ha de guardar el pendiente
            if (this.TreeSourceSeccion != null)
            {
                // Nos desubscribimos
                switch (TipoEdicion)
                {
                    case TipoEdicionArticulo.Completa:
                        // Detaching with a new delegate works because delegates compare equal when
                        // they share target and method.
                        this.TreeSourceSeccion.CurrentSeccionChanging -= new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentSeccionChanging);
                        this.TreeSourceSeccion.CurrentFamiliaChanging -= new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                        this.TreeSourceSeccion.CurrentFamiliaChanged -= new EventHandler<EventArgs>(TreeSourceSeccion_CurrentFamiliaChanged);
                        this.TreeSourceSeccion.MovedNextSeccion -= new EventHandler<EventArgs>(TreeSourceSeccion_MovedNextSeccion);
                        this.TreeSourceSeccion.MovedPreviousSeccion -= new EventHandler<EventArgs>(TreeSourceSeccion_MovedPreviousSeccion);
                        // SaveSeccion and SaveFamilia do nothing for null or for entities with no
                        // pending changes. A new section or family with no name is removed instead
                        // of being stored.
                        SaveSeccion(this.TreeSourceSeccion.CurrentSeccion);
                        SaveFamilia(this.TreeSourceSeccion.CurrentFamilia);
                        break;
                    case TipoEdicionArticulo.Familia:
                        this.TreeSourceSeccion.CurrentFamiliaChanging -= new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                        this.TreeSourceSeccion.CurrentFamiliaChanged -= new EventHandler<EventArgs>(TreeSourceSeccion_CurrentFamiliaChanged);
                        SaveFamilia(this.TreeSourceSeccion.CurrentFamilia);
                        break;
                }

                // Setting the property to null raises TreeSourceSeccion's change notification, so
                // bound views release the tree.
                this.TreeSourceSeccion = null;
            }

            if (sourceFamilia != null)
            {
                sourceFamilia.CurrentChanged -= new EventHandler(SourceFamilia_CurrentChanged);
                sourceFamilia = null;
            }

            if (sourceArticulo != null)
            {
                sourceArticulo.CurrentChanging -= new EventHandler<CurrentChangingEventArgs>(SourceArticulo_CurrentChanging);
                sourceArticulo.CurrentChanged -= new EventHandler(SourceArticulo_CurrentChanged);
                sourceArticulo.BloqueDatosLoaded -= new BloqueDatosLoadedEventHandler(SourceArticulo_BloqueDatosLoaded);
                sourceArticulo = null;
            }

            if (modelEdicionRangosPrecio != null)
            {
                modelEdicionRangosPrecio.OnException -= new EventHandler<ExceptionEventArgs>(modelEdicionRangosPrecio_OnException);
                modelEdicionRangosPrecio = null;
            }

            if (dataServiceArticulo != null)
            {
                dataServiceArticulo = null;
            }

            if (familias != null)
            {
                familias = null;
            }

            if (secciones != null)
            {
                secciones = null;
            }

            // The dictionary is emptied rather than set to null, because Save and
            // MoverArticuloToFamilia use it without a null test.
            if (articulosPendientesMoverFamilia != null)
            {
                articulosPendientesMoverFamilia.Clear();
            }
        }

        #region Properties

        /// <summary>
        /// The setter is private and raises a notification only when a different instance is
        /// assigned.
        /// </summary>
        public ITreeSourceSeccion TreeSourceSeccion
        {
            get
            {
                return treeSourceSeccion;
            }
            private set
            {
                if (treeSourceSeccion != value)
                {
                    treeSourceSeccion = value;
                    SendPropertyChanged("TreeSourceSeccion");
                }
            }
        }

        /// <summary>
        /// Created on first read, with its filter set to order by position.
        /// </summary>
        public ISourceFamilia SourceFamilia
        {
            get
            {
                if (sourceFamilia == null)
                {
                    sourceFamilia = new SourceFamilia();
                    // Finalizar sets the field to null, so a read after it returns a new source
                    // with no handlers.
                    sourceFamilia.Filtro.OrdenarPorPosicion = true;
                }
                return sourceFamilia;
            }
        }

        public ISourceArticulo SourceArticulo
        {
            get
            {
                if (sourceArticulo == null)
                {
                    // Created on first read; the constructor argument is passed through unchanged.
                    sourceArticulo = new SourceArticulo(true);
                }
                return sourceArticulo;
            }
        }

        /// <summary>
        /// Created on first read. Its OnException event is routed to HandleException, and Finalizar
        /// detaches that handler.
        /// </summary>
        public IModelEdicionRangosPrecio ModelEdicionRangosPrecio
        {
            get
            {
                if (modelEdicionRangosPrecio == null)
                {
                    modelEdicionRangosPrecio = new ModelEdicionRangosPrecio();
                    modelEdicionRangosPrecio.OnException += new EventHandler<ExceptionEventArgs>(modelEdicionRangosPrecio_OnException);
                }

                return modelEdicionRangosPrecio;
            }
        }

        /// <summary>
        /// Resolved from the container on first read and cached. Finalizar drops it, so the next
        /// read resolves it again.
        /// </summary>
        public IDataServiceArticulo DataServiceArticulo
        {
            get
            {
                if (dataServiceArticulo == null)
                {
                    dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                }

                return dataServiceArticulo;
            }
        }

        /// <summary>
        /// Returns a new list built from the dictionary values on each read, or null before
        /// CargarInformacionInicial has run.
        /// </summary>
        public List<Impuesto> Impuestos
        {
            get
            {
                if (impuestos != null)
                {
                    return impuestos.Values.ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the backing field, so it gives null both before any source exists and after
        /// Finalizar. The current item is cast to Articulo, so any other item type also gives null.
        /// </summary>
        private Articulo CurrentArticulo
        {
            get
            {
                Articulo articulo = null;
                if (sourceArticulo != null)
                {
                    articulo = sourceArticulo.Current as Articulo;
                }
                return articulo;
            }
        }

        /// <summary>
        /// Changed only through the private setter, which raises the notification when a different
        /// view is assigned.
        /// </summary>
        public ICollectionView Secciones
        {
            get
            {
                return secciones;
            }

            private set
            {
                if (secciones != value)
                {
                    secciones = value;
                    SendPropertyChanged("Secciones");
                }
            }
        }

        /// <summary>
        /// Loaded on first read. If loading throws, an empty list is kept and the error is shown
        /// once; later reads return that empty list without trying again.
        /// </summary>
        public List<PlantillaEtiqueta> PlantillasEtiqueta
        {
            get
            {
                if (plantillasEtiqueta == null)
                {
                    try
                    {
                        IDataServiceEtiqueta dataServiceEtiqueta = Container.Instance.Get<IDataServiceEtiqueta>();
                        // The current online state from ControlConexion is passed to the lookup.
                        plantillasEtiqueta = dataServiceEtiqueta.GetPlantillas(ControlConexion.Instance.IsOnLine);
                    }
                    catch (Exception ex)
                    {
                        plantillasEtiqueta = new List<PlantillaEtiqueta>();
                        this.HandleException(ex);
                    }
                }
                return plantillasEtiqueta;
            }
        }

        public Moneda MonedaDefecto
        {
            get { return monedaDefecto; }
            private set
            {
                if (monedaDefecto != value)
                {
                    monedaDefecto = value;
                    SendPropertyChanged("MonedaDefecto");
                }
            }
        }

        /// <summary>
        /// Switching between sheet and grid only happens when the current article validates. A
        /// failed validation leaves the mode unchanged, so the view stays where it was.
        /// </summary>
        public bool IsModoFichaArticulo
        {
            get
            {
                return isModoFichaArticulo;
            }
            set
            {
                if (isModoFichaArticulo != value)
                {
                    try
                    {
                        if (ValidarArticulo(this.CurrentArticulo))
                        {
                            // Entering sheet mode first saves the article as it is, then loads its
                            // full edit data. Leaving sheet mode runs the family moves deferred
                            // during the sheet.
                            if (value == true)
                            {
                                this.Save(this.CurrentArticulo);
                                LoadInformacionCompleta(this.CurrentArticulo);
                            }
                            else
                            {
                                // Comprobamos si existe algún artículo a cambiar de familia
                                MoverArticulosPendientesCambioFamilia();
                            }

                            // The field is assigned only after the save or move step succeeds. An
                            // exception reaches the catch first and leaves the old mode in place.
                            isModoFichaArticulo = value;
                        }
                    }
                    catch (Exception ex) { this.HandleException(ex); }
                }
            }
        }

        public TipoEdicionArticulo TipoEdicion { get; private set; }

        /// <summary>
        /// Resolved from the container on every read rather than cached.
        /// </summary>
        private IViewManager ViewManager { get { return Container.Instance.Get<IViewManager>(); } }

        #endregion

        #region Acciones

        /// <summary>
        /// Adds a blank section to the tree after storing the current one. A current section that
        /// is new and unnamed blocks a second blank one, and a current section whose code is taken
        /// blocks the add. Errors are shown in an error box.
        /// </summary>
        public void NewSeccion()
        {
            Seccion seccion = this.TreeSourceSeccion != null ? this.TreeSourceSeccion.CurrentSeccion : null;
            try
            {
                if (seccion != null)
                {
                    if (seccion.IsNew && string.IsNullOrEmpty(seccion.Nombre))
                    {
                        return;
                    }

                    if (!ValidarSeccion(seccion))
                    {
                        return;
                    }
                    // Save deletes or stores the section and always clears its change state, even
                    // when the store throws.
                    Save(seccion);
                }

                Seccion nuevaSeccion = new Seccion();
                nuevaSeccion.IsNew = true;
                // The next free section code is asked for before the section is added, so the new
                // section already has a code to show.
                nuevaSeccion.Codigo = DataServiceArticulo.GetNextCodigoSeccion();
                this.TreeSourceSeccion.AddSeccion(nuevaSeccion);
                SendOnAction(ActionEdicionArticulo.SeccionCreada);
            }
            catch (Exception e)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, e.Message);
            }
        }

        /// <summary>
        /// Deletes a section by one of three routes. A new section with an empty Descripcion is
        /// deleted at once, without a question. A section with no families is deleted only after
        /// the user confirms. A section that has families is refused with a warning.
        /// </summary>
        public void DeleteSeccion(Seccion seccion)
        {
            if (seccion == null) { return; }

            if (seccion.IsNew && string.IsNullOrEmpty(seccion.Descripcion))
            {
                seccionPendienteConfirmacionBorrado = seccion;
                DeleteSeccionPendienteConfirmacion();
                return;
            }

            if (!DataServiceArticulo.IsSeccionConFamilias(seccion.IdSeccion))
            {
                seccionPendienteConfirmacionBorrado = seccion;
                // The handler is attached for each question and detaches itself on close, so each
                // open box yields one callback.
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                idMsgBoxConfirmacionBorradoSeccion = ViewManager.ShowMessageBox(MessageType.QUESTION, Strings.Get("sBorrar"), MessageBoxColorButton.OkCancel, Strings.Get("sDeseaBorrarSeccion"));
            }
            else
            {
                // HandleException shows CanNotDeleteFamilia and CanNotDeleteSeccion the same way,
                // as a warning box with this message.
                EdicionArticuloException exception = new EdicionArticuloException();
                exception.Message = Strings.Get("sMostradorContieneFamilias");
                exception.Type = TypeEdicionArticuloException.CanNotDeleteFamilia;
                HandleException(exception);
            }
        }

        /// <summary>
        /// Runs once the section delete is confirmed, or at once for a blank new section. The
        /// entity is flagged, deleted through Save, taken off the tree, and the views are told.
        /// </summary>
        private void DeleteSeccionPendienteConfirmacion()
        {
            if (seccionPendienteConfirmacionBorrado == null)
            {
                return;
            }

            try
            {
                // IsDeleted makes Save call DeleteSeccion instead of SaveSeccion.
                seccionPendienteConfirmacionBorrado.IsDeleted = true;
                Save(seccionPendienteConfirmacionBorrado);
                this.TreeSourceSeccion.RemoveSeccion(seccionPendienteConfirmacionBorrado);
                SendOnAction(ActionEdicionArticulo.SeccionBorrada);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                seccionPendienteConfirmacionBorrado = null;
            }
        }

        /// <summary>
        /// Stores a section, or discards it when it is new with no name. A discarded section is
        /// removed from the tree and its state cleared, so it never reaches the database.
        /// </summary>
        public void SaveSeccion(Seccion seccion)
        {
            if (seccion == null) { return; }
            if (seccion.IsNew && string.IsNullOrEmpty(seccion.Nombre))
            {
                this.TreeSourceSeccion.RemoveSeccion(seccion);
                seccion.ClearState();
                SendOnAction(ActionEdicionArticulo.SeccionBorrada);
            }
            else
            {
                try
                {
                    if (ValidarSeccion(seccion))
                    {
                        Save(seccion);
                        // UpdateSeccion is sent only when ValidarSeccion passes. A duplicate code
                        // reports CodigoSeccionDuplicado instead.
                        SendOnAction(ActionEdicionArticulo.UpdateSeccion);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Only the code is checked, against other sections through ExisteCodigoSeccion, which
        /// receives the section id with the code. Null and deleted sections pass. A lookup error is
        /// shown, but the result stays true.
        /// </summary>
        public bool ValidarSeccion(Seccion seccion)
        {
            bool result = true;
            if (seccion != null && !seccion.IsDeleted)
            {
                try
                {
                    if (DataServiceArticulo.ExisteCodigoSeccion(seccion.IdSeccion, seccion.Codigo))
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sCodigoSeccionEstaAsignado"), MessageType.WARNING);
                        SendOnAction(ActionEdicionArticulo.CodigoSeccionDuplicado);
                        result = false;
                    }
                }
                catch (Exception e)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, e.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Relays the tree's move-to-previous event to the views as an OnAction notice.
        /// </summary>
        private void TreeSourceSeccion_MovedPreviousSeccion(object sender, EventArgs e)
        {
            SendOnAction(ActionEdicionArticulo.SeccionMovedToPrevious);
        }

        private void TreeSourceSeccion_MovedNextSeccion(object sender, EventArgs e)
        {
            SendOnAction(ActionEdicionArticulo.SeccionMovedToNext);
        }

        /// <summary>
        /// Adds a blank family to the current section after storing the current family. A new
        /// family with no description blocks a second blank one, and a failed validation of the
        /// current family blocks the add.
        /// </summary>
        public void NewFamilia()
        {
            Familia oldFamilia = this.TreeSourceSeccion.CurrentFamilia;
            
            if (oldFamilia != null && oldFamilia.IsNew && string.IsNullOrEmpty(oldFamilia.Descripcion))
            {
                return;
            }
            
            // ValidarFamilia returns true for a null family, so an empty tree still gets its first
            // family.
            if (!ValidarFamilia(oldFamilia))
            {
                return;
            }

            // Guardamos el cambio de familia
            SaveFamilia(oldFamilia);

            try
            {
                // Iniciamos la creación
                Familia nuevaFamilia = new Familia();
                nuevaFamilia.IsNew = true;
                // The family gets a new IdGlobal and the next free code. Its colour is drawn from
                // ColorPaleta with a generator seeded by the current millisecond.
                nuevaFamilia.IdGlobal = Guid.NewGuid();
                nuevaFamilia.Codigo = DataServiceArticulo.GetNextCodigoFamilia();
                Random randomValue = new Random(DateTime.Now.Millisecond);
                nuevaFamilia.Color = ColorPaleta.Colores[randomValue.Next(0, ColorPaleta.Colores.Count - 1)].HexCodigo;
                // The backing field is used here, while the rest of the method goes through the
                // property; both refer to the same tree.
                treeSourceSeccion.AddFamilia(nuevaFamilia);
                SendOnAction(ActionEdicionArticulo.FamiliaCreada);
            }
            catch (Exception e)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, e.Message);
            }
        }

        /// <summary>
        /// Only a family with no articles can be deleted, and only after the user confirms. A
        /// family with articles is refused with a warning box. Lookup errors go to HandleException.
        /// </summary>
        public void DeleteFamilia(Familia familia)
        {
            if (familia == null)
            {
                return;
            }
            try
            {
                if (!DataServiceArticulo.IsFamiliaConArticulos(familia.IdFamilia))
                {
                    familiaPendienteConfirmacionBorrado = familia;
                    ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                    idMsgBoxConfirmacionBorradoFamilia = ViewManager.ShowMessageBox(MessageType.QUESTION, Strings.Get("sBorrar"), MessageBoxColorButton.OkCancel, Strings.Get("sDeseaBorrarFamilia"));
                }
                else
                {
                    EdicionArticuloException exception = new EdicionArticuloException();
                    exception.Message = Strings.Get("sFamiliaContieneArticulos");
                    exception.Type = TypeEdicionArticuloException.CanNotDeleteFamilia;
                    HandleException(exception);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Runs after the family delete is confirmed. It needs a current section in the tree;
        /// without one it returns, and the finally block still clears the pending family.
        /// </summary>
        private void DeleteFamiliaPendienteConfirmacion()
        {
            try
            {
                Seccion seccion = treeSourceSeccion.CurrentSeccion;

                if (familiaPendienteConfirmacionBorrado == null || seccion == null)
                {
                    return;
                }

                // The family is deleted through the data service directly, not through Save, so
                // ClearState is called here by hand before removing it from the tree.
                DataServiceArticulo.DeleteFamilia(familiaPendienteConfirmacionBorrado.IdFamilia);
                familiaPendienteConfirmacionBorrado.ClearState();
                treeSourceSeccion.RemoveFamilia(familiaPendienteConfirmacionBorrado);
                SendOnAction(ActionEdicionArticulo.FamiliaBorrada);
                // In single-family mode the dialog is also closed. FinalizarEdicionFamilia then
                // works on whatever family the tree has made current after the removal.
                if (TipoEdicion == TipoEdicionArticulo.Familia)
                {
                    FinalizarEdicionFamilia();                                        
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                familiaPendienteConfirmacionBorrado = null;
            }
        }

        //---------------------------------------------------------
        //  Edición de Familias utilizando un solo diálogo
        //---------------------------------------------------------
        #region Edición de Familias utilizando un solo diálogo

        public void IniciarEdicionFamilia()
        {
            // Opens the family-edit dialog. It loads every section in alphabetical order into
            // Secciones and ticks the ones that hold the current family. If loading fails,
            // Secciones becomes an empty view so the dialog still has something to bind.
            try
            {
                isModoEdicionFamilia = true;

                // Poblamos las secciones
                FiltroSeccion filtroSeccion = new FiltroSeccion() { OrdenarAlfabeticamente = true };
                IList<Seccion> listaSecciones = DataServiceArticulo.GetSecciones(filtroSeccion);
                // This view wraps a plain list, not an ObservableCollection as the sale-screen
                // path does.
                Secciones = CollectionViewSource.GetDefaultView(listaSecciones);

                // Seleccionamos en función de la seleccion del control
                SeleccionarSeccionesCurrentFamilia();
            }
            catch (Exception ex)
            {
                Secciones = CollectionViewSource.GetDefaultView(new List<Seccion>());
                HandleException(ex);
            }
        }

        /// <summary>
        /// Closes the family-edit dialog. An invalid family returns early; isValido is then false,
        /// so the finally block neither leaves edit mode nor sends EdicionFamiliaFinalizada, and
        /// the dialog stays open. Any other exception is shown, and the dialog still closes.
        /// </summary>
        public void FinalizarEdicionFamilia()
        {
            bool isValido = true;
            try
            {
                Familia familia = treeSourceSeccion != null ? treeSourceSeccion.CurrentFamilia : null;
                Seccion seccion = treeSourceSeccion != null ? treeSourceSeccion.CurrentSeccion : null;
                if (familia != null)
                {
                    isValido = ValidarFamilia(familia);
                    if (!isValido)
                    {
                        return;
                    }

                    // Only dirty families are saved. SaveFamilia repeats the dirty check and
                    // validation itself.
                    if (familia.IsModified || familia.IsNew || familia.IsDeleted)
                    {
                        SaveFamilia(this.TreeSourceSeccion.CurrentFamilia);
                    }

                    // eliminamos la familia del arbol en caso de estar deseleccionada de todas las secciones
                    if (isModoEdicionFamilia && seccion != null)
                    {
                        // When the tree's current section is now unticked, the family no longer
                        // belongs there, so it is taken off the tree.
                        foreach (Seccion s in Secciones)
                        {
                            if (!s.IsSelected && seccion.IdSeccion == s.IdSeccion)
                            {
                                // The Changing handler is detached around RemoveFamilia, so any
                                // CurrentFamiliaChanging raised by the removal does not save or
                                // remove the family again.
                                this.TreeSourceSeccion.CurrentFamiliaChanging -= new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                                this.TreeSourceSeccion.RemoveFamilia(familia);
                                this.TreeSourceSeccion.CurrentFamiliaChanging += new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                if (isValido)
                {
                    isModoEdicionFamilia = false;
                    SendOnAction(ActionEdicionArticulo.EdicionFamiliaFinalizada);
                }
            }
        }

        /// <summary>
        /// Reorders a family inside the section that is current in Secciones. The call is skipped
        /// when the positions match or no section is current. Errors are shown.
        /// </summary>
        public void ChangePosicionFamilia(int idFamilia, int posicionInicial, int posicionFinal)
        {
            try
            {
                if (secciones != null && posicionInicial != posicionFinal)
                {
                    Seccion seccion = secciones.CurrentItem as Seccion;

                    if (seccion != null)
                    {
                        DataServiceArticulo.ChangePosicionFamilia(seccion.IdSeccion, idFamilia, posicionInicial, posicionFinal);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Ticks the target section for the family. For a family already stored, the link is
        /// written at once. For a new family only the tick is set; SaveFamilia writes links for all
        /// ticked sections on its first save.
        /// </summary>
        public void CopiarFamiliaToSeccion(Familia familia, Seccion seccion)
        {
            if (familia == null || seccion == null) { return; }
            try
            {
                if (!familia.IsNew)
                {
                    DataServiceArticulo.AddFamiliaToSeccion(seccion.IdSeccion, familia.IdFamilia);
                }

                seccion.IsSelected = true;
                SendOnAction(ActionEdicionArticulo.FamiliaCopiadaOtraSeccion);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Saves the family first, then moves its section link. The family is then taken off the
        /// current tree view and the target section is ticked.
        /// </summary>
        public void MoverFamiliaToSeccion(Familia familia, Seccion oldSeccion, Seccion newSeccion)
        {
            if (familia == null || oldSeccion == null || newSeccion == null) { return; }
            try
            {
                Save(familia);
                DataServiceArticulo.MoveFamiliaToSeccion(familia.IdFamilia, oldSeccion.IdSeccion, newSeccion.IdSeccion);
                treeSourceSeccion.RemoveFamilia(familia);
                newSeccion.IsSelected = true;
                SendOnAction(ActionEdicionArticulo.FamiliaMovidaOtraSeccion);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Counts the ticked sections before changing anything. With at least one ticked, the given
        /// section is unticked and, for a stored family, its link is removed at once. With none
        /// ticked, the section is ticked again and a warning popup is shown.
        /// </summary>
        public void QuitarFamiliaSeccion(Familia familia, Seccion seccion)
        {
            if (familia == null || seccion == null || Secciones == null) { return; }
            try
            {
                int nSeleccionados = Secciones.Cast<Seccion>().Where(s => s.IsSelected).Count();
                if (nSeleccionados > 0)
                {
                    seccion.IsSelected = false;
                    if (!familia.IsNew)
                    {
                        DataServiceArticulo.RemoveFamiliaFromSeccion(seccion.IdSeccion, familia.IdFamilia);
                    }
                }
                else
                {
                    seccion.IsSelected = true;
                    ViewManager.ShowMessagePopup(Strings.Get("sFamiliaDebePertenecerUnaSeccion"), MessageType.WARNING);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Stores a family that has pending changes. A new family with no description is removed
        /// from the tree instead, and the views are told it was deleted. An invalid family is left
        /// unsaved, and other errors go to HandleException.
        /// </summary>
        public void SaveFamilia(Familia familia)
        {
            if (familia == null || (!familia.IsModified && !familia.IsNew && !familia.IsDeleted)) { return; }

            try
            {
                if (familia.IsNew && string.IsNullOrEmpty(familia.Descripcion))
                {
                    familia.ClearState();
                    if (this.TreeSourceSeccion != null) { this.TreeSourceSeccion.RemoveFamilia(familia); }
                    SendOnAction(ActionEdicionArticulo.FamiliaBorrada);
                }
                else
                {
                    if (!ValidarFamilia(familia))
                    {
                        return;
                    }

                    if (familia.IsNew)
                    {
                        // For a new family the links are written after Save and use
                        // familia.IdFamilia. Secciones must already hold the section list here,
                        // because its ticked items decide which sections get a link.
                        Save(familia);

                        // Creamos las relaciones familia - seccion
                        foreach (Seccion seccion in Secciones)
                        {
                            if (seccion.IsSelected)
                            {
                                DataServiceArticulo.AddFamiliaToSeccion(seccion.IdSeccion, familia.IdFamilia);
                            }
                        }
                    }
                    else
                    {
                        Save(familia);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Syncs the section ticks with the tree's current family, only while the family-edit
        /// dialog is open. Example: a stored family whose sections are 2 and 5, shown with sections
        /// 1, 2 and 5, leaves only 2 and 5 ticked.
        /// </summary>
        private void SeleccionarSeccionesCurrentFamilia()
        {
            if (!isModoEdicionFamilia || Secciones == null) { return; }

            Familia familia = this.TreeSourceSeccion != null ? this.TreeSourceSeccion.CurrentFamilia : null;
            if (familia != null)
            {
                try
                {
                    List<int> ids;
                    // A new family has no stored links yet, so only the tree's current section is
                    // ticked for it.
                    if (familia.IsNew)
                    {
                        ids = new List<int>();
                        if (this.TreeSourceSeccion.CurrentSeccion != null) { ids.Add(this.TreeSourceSeccion.CurrentSeccion.IdSeccion); }
                    }
                    else
                    {
                        ids = DataServiceArticulo.GetIdSeccionesFamilia(familia.IdFamilia);
                    }
                    foreach (Seccion seccion in Secciones)
                    {
                        seccion.IsSelected = ids.Contains(seccion.IdSeccion);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            else     //  No hay nada seleccionado en el tree
            {
                foreach (Seccion seccion in Secciones)
                {
                    seccion.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Checks that the family's code is present and not used by another family, which is tested
        /// through ExisteCodigoFamilia with the family id. Each failure shows a warning popup and
        /// sends its own OnAction code. Null and deleted families pass, and a lookup error leaves
        /// the result true.
        /// </summary>
        public bool ValidarFamilia(Familia familia)
        {
            bool result = true;
            if (familia != null && !familia.IsDeleted)
            {
                try
                {
                    if (string.IsNullOrEmpty(familia.Codigo))
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sDebeExistirCodigoFamilia"), MessageType.WARNING);
                        SendOnAction(ActionEdicionArticulo.CodigoFamiliaVacio);
                        result = false;
                    }
                    else if (DataServiceArticulo.ExisteCodigoFamilia(familia.IdFamilia, familia.Codigo))
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sCodigoFamiliaEstaAsignado"), MessageType.WARNING);
                        SendOnAction(ActionEdicionArticulo.CodigoFamiliaDuplicado);
                        result = false;
                    }
                }
                catch (Exception e)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, e.Message);
                }
            }
            return result;
        }

        #endregion
        //---------------------------------------------------------

        public bool NewArticulo()
        {
            // Appends a blank article to the current family's list and returns true, or returns
            // false when it cannot. It needs a current family in the tree and a current article
            // that validates. A current article with an empty description also blocks it; in sheet
            // mode that case shows a warning and notifies the view.
            if (this.TreeSourceSeccion == null || this.TreeSourceSeccion.CurrentFamilia == null) { return false; }
            if (!ValidarArticulo(CurrentArticulo))
            {
                return false;
            }

            // Comprobamos que el actual es válido
            if (this.CurrentArticulo != null && string.IsNullOrEmpty(this.CurrentArticulo.Descripcion))
            {
                if (isModoFichaArticulo)
                {
                    HandleException(new EdicionArticuloException(TypeEdicionArticuloException.DescripcionArticuloVacia, Strings.Get("sDescripcionArticuloVacia")));
                    SendOnAction(ActionEdicionArticulo.DescripcionArticuloVacia);
                }
                return false;
            }

            // Comprobamos que el ultimo elemento no esté aún pendiente de introducir datos
            Articulo lastArticulo = this.SourceArticulo.GetArticulo(this.SourceArticulo.NumeroTotalRegistros - 1);
            if (lastArticulo == null || !string.IsNullOrEmpty(lastArticulo.Descripcion))
            {
                // Guardamos el anterior
                try
                {
                    // The last article is saved before the new one is added, so it is stored even
                    // though the selection may never move off it. Save ignores null.
                    this.Save(lastArticulo);
                }
                catch (Exception e)
                {
                    HandleException(e);
                }

                // Creamos el nuevo
                lastArticulo = new Articulo();
                lastArticulo.IsNew = true;
                lastArticulo.Color = this.TreeSourceSeccion.CurrentFamilia.Color;
                lastArticulo.DescripcionFamilia = this.TreeSourceSeccion.CurrentFamilia.Descripcion;
                lastArticulo.IdGlobal = Guid.NewGuid();

                // The new article copies its taxes and sale type from a reference article. In
                // Articulo mode that is the current article; otherwise it is the last one in the
                // list. Failing both, it is the family's last stored article, and failing that,
                // the system default tax is used with no sale type copied.
                Articulo articuloAntiguo = TipoEdicion == TipoEdicionArticulo.Articulo ? this.CurrentArticulo : this.SourceArticulo.GetArticulo(this.SourceArticulo.NumeroTotalRegistros - 1);

                if (articuloAntiguo == null)
                {
                    articuloAntiguo = DataServiceArticulo.GetLastArticuloFamilia(this.TreeSourceSeccion.CurrentFamilia.IdFamilia);
                }

                if (articuloAntiguo != null)
                {
                    lastArticulo.IdImpuestoVenta = articuloAntiguo.IdImpuestoVenta;
                    lastArticulo.IdImpuestoTakeAway = articuloAntiguo.IdImpuestoTakeAway;
                    lastArticulo.TipoVenta = articuloAntiguo.TipoVenta;
                }
                else
                {
                    IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                    Sistema sistema = dataServiceSistema.GetSistema();
                    lastArticulo.IdImpuestoVenta = sistema.IdImpuestoDefecto;
                    lastArticulo.IdImpuestoTakeAway = sistema.IdImpuestoDefecto;
                }

                // Both description fields are taken from the tax entry of IdImpuestoVenta. An id
                // missing from the dictionary leaves both descriptions unset.
                if (impuestos.ContainsKey(lastArticulo.IdImpuestoVenta))
                {
                    lastArticulo.DescripcionImpuestoVenta = impuestos[lastArticulo.IdImpuestoVenta].Descripcion;
                    lastArticulo.DescripcionImpuestoTakeAway = impuestos[lastArticulo.IdImpuestoVenta].Descripcion;
                }

                // Imagen
                ArticuloImagen articuloImagen = new ArticuloImagen();
                // A new image holder and an empty barcode go with the article. The first barcode
                // row is then always present for the view to edit.
                articuloImagen.IsNew = true;
                lastArticulo.ArticuloImagen = articuloImagen;

                // Código barra
                CodigoBarra codigoBarra = new CodigoBarra();
                codigoBarra.IsNew = true;
                lastArticulo.CodigosBarra.Add(codigoBarra);

                // Precios
                for (int i = 0; i < tarifas.Count; i++)
                {
                    // One price per tariff in tarifas is created, each flagged new and using the
                    // default currency.
                    CrearPrecio(lastArticulo, tarifas[i]);
                }

                try
                {
                    // The position and code come from the data service. If either call throws, the
                    // error is shown and the code is set to empty; ValidarCodigoArticulo rejects
                    // an empty code unless RefreshCodigoArticulo fills it first.
                    lastArticulo.Posicion = DataServiceArticulo.GetNextPosicionArticulo(this.TreeSourceSeccion.CurrentFamilia.IdFamilia);
                    lastArticulo.Codigo = DataServiceArticulo.GetNextCodigoArticulo();
                }
                catch (Exception e)
                {
                    HandleException(e);
                    lastArticulo.Codigo = "";
                }
                lastArticulo.TipoEtiqueta = 1;
                this.SourceArticulo.AddArticulo(lastArticulo);
                SendOnAction(ActionEdicionArticulo.ArticuloCreado);
                return true;
            }
            else
            {
                this.SourceArticulo.Current = lastArticulo;
            }
            return false;
        }

        /// <summary>
        /// Builds a new price for one tariff. The default tariff's price goes to the front of the
        /// list and the rest are appended in call order. Example: with tariffs A, D and B, where D
        /// is the default, the list ends as D, A, B.
        /// </summary>
        private void CrearPrecio(Articulo articulo, Tarifa tarifa)
        {
            Precio precio = new Precio();
            precio.IsNew = true;
            precio.IdArticulo = articulo.IdArticulo;
            precio.IdTarifa = tarifa.IdTarifa;
            precio.DescripcionTarifa = tarifa.Descripcion;
            precio.TipoVenta = (int)articulo.TipoVenta;
            precio.Moneda = monedaDefecto;

            if (tarifa.IdTarifa == this.tarifaDefecto.IdTarifa)
            {
                articulo.Precios.Insert(0, precio);
                return;
            }

            articulo.Precios.Add(precio);
        }

        /// <summary>
        /// Removes the current article. An article never stored is deleted at once; a stored one
        /// waits for the user to confirm.
        /// </summary>
        public void DeleteArticulo()
        {
            if (CurrentArticulo == null) { return; }

            // The article is recorded now, so the confirmation acts on the article that was
            // current when the question was asked.
            articuloPendienteConfirmacionBorrado = this.CurrentArticulo;

            if (!articuloPendienteConfirmacionBorrado.IsNew)
            {
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                idMsgBoxConfirmacionBorradoArticulo = ViewManager.ShowMessageBox(MessageType.QUESTION, Strings.Get("sBorrar"), MessageBoxColorButton.OkCancel, Strings.Get("sDeseaBorrarArticulo"));
            }
            else
            {
                DeleteArticuloPendienteConfirmacion();
            }
        }

        private void DeleteArticuloPendienteConfirmacion()
        {
            try
            {
                // The article asked for is flagged, saved and removed, even if the selection
                // changed while the confirmation box was open.
                articuloPendienteConfirmacionBorrado.IsDeleted = true;
                Articulo artDelete = articuloPendienteConfirmacionBorrado;
                this.Save(artDelete);
                this.SourceArticulo.RemoveArticulo(artDelete);
                SendOnAction(ActionEdicionArticulo.ArticuloBorrado);

                // After the delete, Articulo mode tears the whole model down because the only
                // article is gone. Sale-screen mode only tells the views that editing ended, and
                // the tree modes stay open.
                switch (TipoEdicion)
                {
                    case TipoEdicionArticulo.Articulo:
                        Finalizar();
                        SendOnAction(ActionEdicionArticulo.EdicionArticulosFinalizada);
                        break;
                    case TipoEdicionArticulo.PantallaVenta:
                        SendOnAction(ActionEdicionArticulo.EdicionArticulosFinalizada);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                articuloPendienteConfirmacionBorrado = null;
            }
        }

        /// <summary>
        /// The family is read from the sale-screen family source, through the backing field; the
        /// reorder is skipped when the positions match or no family is current.
        /// </summary>
        public void ChangePosicionArticulo(int posicionInicial, int posicionFinal)
        {
            try
            {
                Familia familiaActual = sourceFamilia.Current as Familia;

                if (posicionInicial != posicionFinal && familiaActual != null)
                {
                    DataServiceArticulo.ChangePosicionArticulo(familiaActual, posicionInicial, posicionFinal);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Changes an article's family. In sheet mode the change is only recorded and its family
        /// name updated; it runs later in MoverArticulosPendientesCambioFamilia. In grid mode it is
        /// written at once and the article is moved inside the source.
        /// </summary>
        public void MoverArticuloToFamilia(Familia familia, Articulo articulo)
        {
            if (familia == null || articulo == null) { return; }

            // The family the article is in now comes from the tree in sheet mode, and from the
            // sale-screen family source otherwise.
            Familia currentFamilia = this.IsModoFichaArticulo ? this.TreeSourceSeccion.CurrentFamilia : this.SourceFamilia.Current as Familia;

            if (currentFamilia == null) { return; }

            if (this.IsModoFichaArticulo)
            {
                articulo.DescripcionFamilia = familia.Descripcion;
                if (familia.IdFamilia != currentFamilia.IdFamilia)
                {
                    // The dictionary value is the destination family, and the last choice wins.
                    // Example: choosing family 3 and then family 8 leaves only 8 recorded.
                    if (!articulosPendientesMoverFamilia.ContainsKey(articulo))
                    {
                        articulosPendientesMoverFamilia.Add(articulo, familia);
                    }
                    else
                    {
                        articulosPendientesMoverFamilia[articulo] = familia;
                    }
                }
                else
                {
                    // Picking the article's current family again cancels any move recorded
                    // earlier.
                    articulosPendientesMoverFamilia.Remove(articulo);
                }
            }
            else
            {
                if (familia.IdFamilia != currentFamilia.IdFamilia)
                {
                    try
                    {
                        // The database is updated first, with the destination id first and the
                        // current family id second. If that call throws, the source and the family
                        // name stay as they were.
                        DataServiceArticulo.MoveArticuloToFamilia(familia.IdFamilia, currentFamilia.IdFamilia, articulo.IdArticulo);

                        this.SourceArticulo.MoveArticuloToFamilia(articulo, familia, currentFamilia);
                        articulo.DescripcionFamilia = familia.Descripcion;
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the barcode row to edit next, or null with no current article or when the
        /// article fails validation or saving. If the last barcode row is still empty, that row is
        /// returned again instead of adding another.
        /// </summary>
        public CodigoBarra NewCodigoBarra()
        {
            CodigoBarra nuevoCodigoBarra = null;
            if (this.CurrentArticulo != null)
            {
                try
                {
                    // Validamos de forma específica el código de barras del artículo
                    // Si da error no guardamos un nuevocódigo de barras
                    ValidarCodigoBarras(this.CurrentArticulo);
                    // The article is saved before a row is added. Save also drops empty rows past
                    // the first one, through BorrarEmptyCodigosBarra.
                    Save(this.CurrentArticulo);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    return nuevoCodigoBarra;
                }

                //Guardamos el anterior
                CodigoBarra oldCodigoBarra = null;
                if (this.CurrentArticulo.CodigosBarra.Count > 0)
                {
                    oldCodigoBarra = this.CurrentArticulo.CodigosBarra[this.CurrentArticulo.CodigosBarra.Count - 1];
                }

                // Comprobamos que el ultimo elemento no esté aún pendiente de introducir datos
                if (oldCodigoBarra == null || !string.IsNullOrEmpty(oldCodigoBarra.Codigo))
                {
                    // Creamos el nuevo
                    nuevoCodigoBarra = new CodigoBarra();
                    nuevoCodigoBarra.IsNew = true;
                    this.CurrentArticulo.CodigosBarra.Add(nuevoCodigoBarra);
                }
                else
                {
                    nuevoCodigoBarra = oldCodigoBarra;
                }
            }

            return nuevoCodigoBarra;
        }

        /// <summary>
        /// Checks only the field the user just left, then saves the article. Returns false with an
        /// OnAction notice when a typed validation fails. Other errors are shown, and true is still
        /// returned. An article with no changes is not checked or saved.
        /// </summary>
        public bool FinalizarEdicionCampoArticulo(CampoEdicionArticulo campo)
        {
            if (this.CurrentArticulo == null || !CurrentArticulo.IsModified) { return true; }

            try
            {
                // Comprobamos que no exista codigo de barras duplicados
                switch (campo)
                {
                    case CampoEdicionArticulo.CodigoBarra:
                        ValidarCodigoBarras(this.CurrentArticulo);
                        break;
                    case CampoEdicionArticulo.Referencia:
                        ValidarReferencias(this.CurrentArticulo);
                        break;
                    case CampoEdicionArticulo.Codigo:
                        ValidarCodigoArticulo(this.CurrentArticulo);
                        break;
                    case CampoEdicionArticulo.TaraVenta:
                        ValidarTaraVenta(this.CurrentArticulo);
                        break;
                    case CampoEdicionArticulo.TaraEnvasado:
                        ValidarTaraEnvasado(this.CurrentArticulo);
                        break;
                }

                Save(this.CurrentArticulo);
            }
            catch (EdicionArticuloException ex)
            {
                HandleException(ex);

                switch (ex.Type)
                {
                    case TypeEdicionArticuloException.CodigoArticuloDuplicado:
                    case TypeEdicionArticuloException.CodigoArticuloVacio:
                        SendOnAction(ActionEdicionArticulo.DuplicidadCodigoArticuloEncontrada);
                        break;
                    case TypeEdicionArticuloException.CodigoBarraDuplicado:
                        SendOnAction(ActionEdicionArticulo.DuplicidadCodigoBarrasEncontrada);
                        break;
                    case TypeEdicionArticuloException.ReferenciaArticuloDuplicada:
                        SendOnAction(ActionEdicionArticulo.DuplicidadReferenciaEncontrada);
                        break;
                    case TypeEdicionArticuloException.DescripcionArticuloVacia:
                        SendOnAction(ActionEdicionArticulo.DescripcionArticuloVacia);
                        break;
                    case TypeEdicionArticuloException.TaraEnvasadoSobrepasada:
                        SendOnAction(ActionEdicionArticulo.TaraEnvasadoSobrepasada);
                        break;
                    case TypeEdicionArticuloException.TaraVentaSobrepasada:
                        SendOnAction(ActionEdicionArticulo.TaraVentaSobrepesada);
                        break;
                }
                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return true;
        }

        /// <summary>
        /// Loads the sheet-only data for an article, once per article. The IsModified and
        /// ExistePropiedadArticuloModificada flags are read before the load and put back after it,
        /// so loading and formatting never count as user edits.
        /// </summary>
        private void LoadInformacionCompleta(Articulo articulo)
        {
            if (articulo == null || articulo.IsInfoEdicionLoaded) { return; }
            try
            {
                bool isModified = articulo.IsModified;
                bool isArtModified = articulo.ExistePropiedadArticuloModificada;
                DataServiceArticulo.LoadInfoEdicion(articulo);
                FormatearArticulo(articulo, true);
                articulo.IsInfoEdicionLoaded = true;
                articulo.IsModified = isModified;
                articulo.ExistePropiedadArticuloModificada = isArtModified;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Fills the display-only parts of a loaded article: tax descriptions, or empty text for an
        /// unknown tax id, and an empty barcode row when there is none. It also optionally runs
        /// FormatearRangoPrecios, then resets each price's state.
        /// </summary>
        private void FormatearArticulo(Articulo articulo, bool formatearRangoPrecios)
        {
            if (articulo == null) { return; }

            if (impuestos != null)
            {
                if (impuestos.ContainsKey(articulo.IdImpuestoVenta))
                {
                    articulo.DescripcionImpuestoVenta = impuestos[articulo.IdImpuestoVenta].Descripcion;
                }
                else
                {
                    articulo.DescripcionImpuestoVenta = "";
                }

                if (impuestos.ContainsKey(articulo.IdImpuestoTakeAway))
                {
                    articulo.DescripcionImpuestoTakeAway = impuestos[articulo.IdImpuestoTakeAway].Descripcion;
                }
                else
                {
                    articulo.DescripcionImpuestoTakeAway = "";
                }
            }

            // comprobamos que hay codigosBarra
            if (articulo.CodigosBarra != null && articulo.CodigosBarra.Count == 0)
            {
                articulo.CodigosBarra.Add(new CodigoBarra());
            }

            if (formatearRangoPrecios)
            {
                articulo.FormatearRangoPrecios();
            }

            if (articulo.Precios != null)
            {
                foreach (Precio precio in articulo.Precios)
                {
                    precio.AplicarCambioPrecio();
                    precio.Moneda = monedaDefecto;
                    precio.ClearState();
                    // ClearState wipes IsNew, so it is set again afterwards: a price with IdPrecio
                    // 0 has not been stored and must be inserted on the next save.
                    precio.IsNew = precio.IdPrecio == 0;
                }
            }
        }

        /// <summary>
        /// Applies the family changes recorded in sheet mode to the tree's current family. Nothing
        /// happens while already running, with nothing recorded, or with no current family. Every
        /// record is cleared at the end, including skipped ones and those not reached after an
        /// exception.
        /// </summary>
        private void MoverArticulosPendientesCambioFamilia()
        {
            if (isEjecutandoCambioArticulosFamilia || articulosPendientesMoverFamilia == null || articulosPendientesMoverFamilia.Count == 0 || this.TreeSourceSeccion == null || this.TreeSourceSeccion.CurrentFamilia == null) { return; }

            try
            {
                isEjecutandoCambioArticulosFamilia = true;
                foreach (Articulo articulo in articulosPendientesMoverFamilia.Keys)
                {
                    // The stored value is the destination family. Records whose destination equals
                    // the tree's current family are skipped.
                    Familia familiaAnterior = articulosPendientesMoverFamilia[articulo];

                    // Cambiamos la familia
                    if (familiaAnterior.IdFamilia != this.TreeSourceSeccion.CurrentFamilia.IdFamilia)
                    {
                        // The first argument is the recorded family, matching the argument order
                        // MoverArticuloToFamilia uses for the destination.
                        DataServiceArticulo.MoveArticuloToFamilia(familiaAnterior.IdFamilia, this.TreeSourceSeccion.CurrentFamilia.IdFamilia, articulo.IdArticulo);

                        switch (TipoEdicion)
                        {
                            case TipoEdicionArticulo.Articulo:
                                // Comprobamos si el articulo que ha abandonado la familia deber posicionados en las posiciones
                                Articulo currentArticulo = this.SourceArticulo.Current as Articulo;
                                // In Articulo mode, the current article's position drops by one
                                // when the moved article sat before it in the family. Example:
                                // moving the article at position 3 turns a current position of 5
                                // into 4.
                                if (currentArticulo != null && currentArticulo.Posicion > articulo.Posicion)
                                {
                                    currentArticulo.Posicion = currentArticulo.Posicion - 1;
                                }
                                break;
                            case TipoEdicionArticulo.PantallaVenta:
                                this.SourceArticulo.MoveArticuloToFamilia(articulo, familiaAnterior, this.TreeSourceSeccion.CurrentFamilia);
                                break;
                            default:
                                // In the tree modes the moved article no longer belongs to the
                                // listed family, so it is removed from the source.
                                this.SourceArticulo.RemoveArticulo(articulo);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                isEjecutandoCambioArticulosFamilia = false;

                if (articulosPendientesMoverFamilia != null) { articulosPendientesMoverFamilia.Clear(); }
            }
        }

        /// <summary>
        /// Starts article editing: sale-screen mode opens the selected article as a sheet, and
        /// every other mode loads the tree family's articles. Any exception is shown, and false is
        /// returned.
        /// </summary>
        public bool IniciarEdicionArticulos()
        {
            bool result = false;
            try
            {
                switch (TipoEdicion)
                {
                    case TipoEdicionArticulo.PantallaVenta:
                        result = IniciarEdicionArticuloFromPantallaVenta();
                        break;
                    default:
                        result = IniciarEdicionArticulosDefecto();
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Opens the article list of the tree's current family. A new family without a description
        /// is refused first, as is a missing default tariff. The section and family are then
        /// stored, so their ids exist before articles are attached. Returns true even when there is
        /// no family, after clearing the list.
        /// </summary>
        private bool IniciarEdicionArticulosDefecto()
        {
            if (treeSourceSeccion.CurrentFamilia != null && treeSourceSeccion.CurrentFamilia.IsNew && string.IsNullOrEmpty(treeSourceSeccion.CurrentFamilia.Descripcion))
            {
                HandleException(new EdicionArticuloException(TypeEdicionArticuloException.FamiliaSinDescripcion, Strings.Get("sFamiliaSinDescripcion")));
                return false;
            }

            if (this.tarifaDefecto == null)
            {
                HandleException(new EdicionArticuloException(TypeEdicionArticuloException.NoExisteTarifaDefecto, Strings.Get("sNoExisteTarifaDefecto")));
                return false;
            }

            // Guardamos la seccion si es nueva
            SaveSeccion(treeSourceSeccion.CurrentSeccion);

            // Guardamos la familia si es nueva
            SaveFamilia(treeSourceSeccion.CurrentFamilia);

            if (this.TreeSourceSeccion.CurrentFamilia != null)
            {
                // Cargamos el Source de artículos desde la seccion actual
                this.SourceArticulo.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceArticulo_SourceChanged);

                // Configuramos el filtro
                FiltroArticulo filtroArticulo = new FiltroArticulo();
                filtroArticulo.IdFamilia = this.TreeSourceSeccion.CurrentFamilia.IdFamilia;
                filtroArticulo.OrdenarPorPosicion = true;
                this.SourceArticulo.LoadArticulosFamilia(filtroArticulo);

                SendOnAction(ActionEdicionArticulo.EdicionArticulosIniciada);
            }
            else
            {
                this.SourceArticulo.Clear();
            }
            return true;
        }

        /// <summary>
        /// Opens the sale screen's selected article as a sheet. The current family and section are
        /// copied into the tree, because Save stores articles under the tree's current family.
        /// Sheet mode is set through the field, skipping the setter's validation and save. Returns
        /// false when an article, family or section is missing.
        /// </summary>
        private bool IniciarEdicionArticuloFromPantallaVenta()
        {
            bool result = false;

            // Recogemos la familia y sección actual
            Familia familiaOld = this.SourceFamilia.Current as Familia;
            Seccion seccionOld = this.Secciones.CurrentItem as Seccion;
            Articulo articulo = this.SourceArticulo.Current as Articulo;

            if (articulo != null && familiaOld != null && seccionOld != null)
            {
                if (this.TreeSourceSeccion == null)
                {
                    this.TreeSourceSeccion = new TreeSourceSeccion();
                }
                this.TreeSourceSeccion.CurrentFamilia = familiaOld;
                this.TreeSourceSeccion.CurrentSeccion = seccionOld;
                isModoFichaArticulo = true;
                LoadInformacionCompleta(articulo);
                // Only CurrentChanged is attached here, so moving within the sheet loads each
                // article's full data. FinalizarEdicionArticulos detaches it again in this mode.
                this.SourceArticulo.CurrentChanged += new EventHandler(SourceArticulo_CurrentChanged);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Ends article editing. After validation, the list modes and the Articulo and sale-screen
        /// modes store or discard the current article, run deferred moves, close down by mode and
        /// always send EdicionArticulosFinalizada. A sheet opened from a tree list just returns to
        /// the list through IsModoFichaArticulo.
        /// </summary>
        public bool FinalizarEdicionArticulos()
        {
            try
            {
                // validamos
                bool codigoValido = ValidarArticulo(this.CurrentArticulo);
                if (!codigoValido) { return false; }

                if (!this.IsModoFichaArticulo || this.TipoEdicion == TipoEdicionArticulo.Articulo || this.TipoEdicion == TipoEdicionArticulo.PantallaVenta)
                {
                    //Actualizamos el artículo
                    try
                    {
                        // Skips saving only a new, unmodified article with no description, that
                        // is, an untouched placeholder. Example: IsNew true, IsModified false and
                        // an empty description make all four tests false, so nothing is written.
                        if (this.CurrentArticulo == null || !this.CurrentArticulo.IsNew || this.CurrentArticulo.IsModified || !string.IsNullOrEmpty(this.CurrentArticulo.Descripcion))
                        {
                            // On the sale screen a new article left without a description is
                            // flagged and removed from the list instead of being stored.
                            bool articuloNuevoBorrado = this.CurrentArticulo != null && this.CurrentArticulo.IsNew && string.IsNullOrEmpty(this.CurrentArticulo.Descripcion) && this.TipoEdicion == TipoEdicionArticulo.PantallaVenta;
                            if (articuloNuevoBorrado)
                            {
                                this.CurrentArticulo.IsDeleted = true;
                                this.SourceArticulo.RemoveArticulo(this.CurrentArticulo);
                            }
                            else
                            {
                                this.Save(this.CurrentArticulo);
                            }

                            // Comprobamos si existe algún artículo a cambiar de familia
                            MoverArticulosPendientesCambioFamilia();
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }

                    //Finalizamos la edición
                    try
                    {
                        switch (this.TipoEdicion)
                        {
                            case TipoEdicionArticulo.PantallaVenta:
                                this.isModoFichaArticulo = false;
                                this.SourceArticulo.CurrentChanged -= new EventHandler(SourceArticulo_CurrentChanged);
                                break;
                            case TipoEdicionArticulo.Articulo:
                                this.Finalizar();
                                break;
                            default:
                                this.SourceArticulo.Clear();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                    finally
                    {
                        // Sent in the finally block, so the views hear that editing ended even
                        // when the close-down step throws.
                        SendOnAction(ActionEdicionArticulo.EdicionArticulosFinalizada);
                    }
                }
                else
                {
                    this.IsModoFichaArticulo = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs before the article selection moves. The outgoing article must validate and save, or
        /// the move is cancelled and the user stays on it. Every failure path sets Cancel.
        /// </summary>
        private void SourceArticulo_CurrentChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            bool result = false;
            try
            {
                result = ValidarArticulo(this.CurrentArticulo);
                if (result)
                {
                    try
                    {
                        this.Save(this.CurrentArticulo);
                    }
                    catch (Exception ex)
                    {
                        e.Cancel = true;
                        HandleException(ex);
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                HandleException(ex);
            }
        }

        /// <summary>
        /// In sheet mode each newly selected article first applies the deferred family moves, then
        /// loads its full edit data.
        /// </summary>
        private void SourceArticulo_CurrentChanged(object sender, EventArgs e)
        {
            if (IsModoFichaArticulo)
            {
                // Comprobamos si existe algún artículo a cambiar de familia
                try
                {
                    MoverArticulosPendientesCambioFamilia();
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }

                if (this.SourceArticulo != null)
                {
                    this.LoadInformacionCompleta(this.SourceArticulo.Current as Articulo);
                }
            }
        }

        /// <summary>
        /// One-shot handler for the load started in IniciarEdicionArticulosDefecto. It selects the
        /// first article, or creates one when the family is empty.
        /// </summary>
        private void SourceArticulo_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SourceArticulo.SourceChanged -= new EventHandler<SourceChangedEventArgs>(SourceArticulo_SourceChanged);
            if (this.SourceArticulo.NumeroTotalRegistros > 0)
            {
                this.SourceArticulo.Current = this.SourceArticulo.GetArticulo(0);
            }
            else
            {
                NewArticulo();
            }
        }

        /// <summary>
        /// Formats each block the virtual source loads, without price ranges, which
        /// LoadInformacionCompleta does later for the sheet.
        /// </summary>
        void SourceArticulo_BloqueDatosLoaded(object sender, BloqueDatosLoadedEventArgs e)
        {
            foreach (Articulo articulo in e.BloqueDatos)
            {
                FormatearArticulo(articulo, false);
            }
        }

        private void modelEdicionRangosPrecio_OnException(object sender, ExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        /// <summary>
        /// Runs the full article check in this order: code, barcodes, references, then the two tare
        /// limits. It stops at the first failure, shows it and sends its OnAction code, then
        /// returns false. Null, unmodified and deleted articles pass, and an untyped error is shown
        /// but still returns true.
        /// </summary>
        private bool ValidarArticulo(Articulo articulo)
        {
            if (articulo == null || !articulo.IsModified || articulo.IsDeleted) { return true; }
            try
            {
                //Validamos código del artículo
                this.ValidarCodigoArticulo(articulo);

                //Validamos los codigos de barras
                this.ValidarCodigoBarras(articulo);

                //Validamos las referencias
                this.ValidarReferencias(articulo);

                // Validamos las taras
                this.ValidarTaraEnvasado(articulo);
                this.ValidarTaraVenta(articulo);
            }
            catch (EdicionArticuloException ex)
            {
                HandleException(ex);

                switch (ex.Type)
                {
                    case TypeEdicionArticuloException.CodigoArticuloDuplicado:
                    case TypeEdicionArticuloException.CodigoArticuloVacio:
                        SendOnAction(ActionEdicionArticulo.DuplicidadCodigoArticuloEncontrada);
                        break;
                    case TypeEdicionArticuloException.CodigoBarraDuplicado:
                        SendOnAction(ActionEdicionArticulo.DuplicidadCodigoBarrasEncontrada);
                        break;
                    case TypeEdicionArticuloException.ReferenciaArticuloDuplicada:
                        SendOnAction(ActionEdicionArticulo.DuplicidadReferenciaEncontrada);
                        break;
                    case TypeEdicionArticuloException.DescripcionArticuloVacia:
                        SendOnAction(ActionEdicionArticulo.DescripcionArticuloVacia);
                        break;
                    case TypeEdicionArticuloException.TaraEnvasadoSobrepasada:
                        SendOnAction(ActionEdicionArticulo.TaraEnvasadoSobrepasada);
                        break;
                    case TypeEdicionArticuloException.TaraVentaSobrepasada:
                        SendOnAction(ActionEdicionArticulo.TaraVentaSobrepesada);
                        break;
                }
                return false;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return true;
        }

        /// <summary>
        /// Rejects a new article whose description is empty or only whitespace; trimming with an
        /// empty char array trims whitespace. Example: "   " becomes "" and throws
        /// DescripcionArticuloVacia.
        /// </summary>
        private void ValidarDescripcion(Articulo articulo)
        {
            if (articulo == null || !articulo.IsNew) { return; }

            bool vacio = false;
            if (string.IsNullOrEmpty(articulo.Descripcion))
            {
                vacio = true;
            }
            else
            {
                string desc = articulo.Descripcion.TrimEnd(new char[0]).TrimStart(new char[0]);
                vacio = string.IsNullOrEmpty(desc);
            }

            if (vacio)
            {
                string description = Strings.Get("sDescripcionArticuloVacia");
                throw new EdicionArticuloException(TypeEdicionArticuloException.DescripcionArticuloVacia, description);
            }
        }

        /// <summary>
        /// Refreshes the article's code, then rejects an empty code and any code
        /// ExisteCodigoArticulo reports for this article id. Each case throws its own exception
        /// type.
        /// </summary>
        private void ValidarCodigoArticulo(Articulo articulo)
        {
            if (articulo != null)
            {
                articulo.RefreshCodigoArticulo();
            }

            // Validación del código
            if (string.IsNullOrEmpty(articulo.Codigo))
            {
                string description = Strings.Get("sDebeExistirCodigoArticulo");
                throw new EdicionArticuloException(TypeEdicionArticuloException.CodigoArticuloVacio, description);
            }

            // Comprobamos que no existe ya ese código
            bool isDuplicado = DataServiceArticulo.ExisteCodigoArticulo(articulo.IdArticulo, articulo.Codigo);
            if (isDuplicado)
            {
                string description = Strings.Get("sCodigoArticuloEstaAsignado");
                throw new EdicionArticuloException(TypeEdicionArticuloException.CodigoArticuloDuplicado, description);
            }
        }

        /// <summary>
        /// Checks barcodes only when the main barcode has a value, and only those whose Codigo
        /// differs from OldCodigo. Each changed code must be free in the database and unique within
        /// the article, compared without case. Example: "ab12" and "AB12" on the same article throw
        /// CodigoBarraDuplicado.
        /// </summary>
        private void ValidarCodigoBarras(Articulo articulo)
        {
            if (articulo != null && articulo.CodigoBarra != null && !string.IsNullOrEmpty(articulo.CodigoBarra.Codigo))
            {
                // Comprobamos que no exista código de barras duplicado en CodigosBarra
                foreach (CodigoBarra codigoBarra in articulo.CodigosBarra)
                {
                    // Si han cambiado (sino no es necesario compmprobar duplicidad)
                    if (codigoBarra.Codigo != codigoBarra.OldCodigo)
                    {
                        // Ahora en BD
                        bool isDuplicado = DataServiceArticulo.ExisteCodigoBarra(null, codigoBarra.Codigo);
                        if (isDuplicado)
                        {
                            string description = string.Format(Strings.Get("sCodigoBarraEstaAsignado"), codigoBarra.Codigo);
                            throw new EdicionArticuloException(TypeEdicionArticuloException.CodigoBarraDuplicado, description);
                        }

                        // En la colección
                        foreach (CodigoBarra oldCodigoBarra in articulo.CodigosBarra)
                        {
                            if (oldCodigoBarra != codigoBarra && !string.IsNullOrEmpty(oldCodigoBarra.Codigo) && !string.IsNullOrEmpty(codigoBarra.Codigo) && oldCodigoBarra.Codigo.ToLower().Equals(codigoBarra.Codigo.ToLower()))
                            {
                                string description = string.Format(Strings.Get("sCodigoBarraEstaAsignado"), codigoBarra.Codigo);
                                throw new EdicionArticuloException(TypeEdicionArticuloException.CodigoBarraDuplicado, description);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks new or changed, non-empty references against the stored ones, per section. A
        /// duplicate is cleared on the article before throwing, so the field shows empty when the
        /// warning appears.
        /// </summary>
        private void ValidarReferencias(Articulo articulo)
        {
            foreach (ArticuloReferencia referencia in articulo.Referencias)
            {
                if (referencia.IsModified || referencia.IsNew)
                {
                    // Comprobamos que no exista ya esa referencia (guardada, en la sección que está en la base de datos)
                    if (!string.IsNullOrEmpty(referencia.Referencia))
                    {
                        bool isDuplicado = DataServiceArticulo.ExisteReferenciaArticulo(referencia.IdSeccion, referencia.Referencia, referencia.IdArticulo);
                        if (isDuplicado)
                        {
                            string description = string.Format(Strings.Get("sReferenciaEstaDuplicada"), referencia.Referencia);
                            referencia.Referencia = "";
                            throw new EdicionArticuloException(TypeEdicionArticuloException.ReferenciaArticuloDuplicada, description);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the sale tare to the scale maximum and then throws. The article keeps the clamped
        /// value. Example: with a maximum of 3.998, a tare of 5 becomes 3.998 and
        /// TaraVentaSobrepasada is raised.
        /// </summary>
        private void ValidarTaraVenta(Articulo articulo)
        {
            if (articulo == null) { return; }

            decimal taraMaxima = this.GetTaraMaxima();
            if (articulo.TaraVenta > taraMaxima)
            {
                articulo.TaraVenta = taraMaxima;
                string description = Strings.Get("sTaraSuperiorMaximaSoportada");
                throw new EdicionArticuloException(TypeEdicionArticuloException.TaraVentaSobrepasada, description);
            }
        }

        /// <summary>
        /// Same rule as ValidarTaraVenta, applied to TaraEnvasado and raising
        /// TaraEnvasadoSobrepasada.
        /// </summary>
        private void ValidarTaraEnvasado(Articulo articulo)
        {
            if (articulo == null) { return; }

            decimal taraMaxima = this.GetTaraMaxima();
            if (articulo.TaraEnvasado > taraMaxima)
            {
                articulo.TaraEnvasado = taraMaxima;
                string description = Strings.Get("sTaraSuperiorMaximaSoportada");
                throw new EdicionArticuloException(TypeEdicionArticuloException.TaraEnvasadoSobrepasada, description);
            }
        }

        /// <summary>
        /// Maps the scale's Capacity setting to a maximum tare, a thousandth of the listed figure.
        /// With no scale, no configuration or an unlisted setting, the figure stays int.MaxValue,
        /// giving 2147483.647.
        /// </summary>
        private decimal GetTaraMaxima()
        {
            int capacidad = int.MaxValue;
            EPELSA.IScale scale = Container.Instance.Get<EPELSA.IScale>();
            if (scale != null && scale.Configuration != null)
            {
                switch (scale.Configuration.Capacity)
                {
                    case 0: // 3,998
                        capacidad = 3998;
                        break;
                    case 1: // 9,995
                        capacidad = 9995;
                        break;
                    case 2: // 9,990
                        capacidad = 9990;
                        break;
                    case 3: // 3,000
                        capacidad = 3000;
                        break;
                    case 4: // 6,000
                        capacidad = 6000;
                        break;
                    case 5: //7,998
                        capacidad = 7998;
                        break;
                    case 6: // 9,995
                        capacidad = 9995;
                        break;
                    case 7: // 1,999
                        capacidad = 1999;
                        break;
                    case 8: // 3,999
                        capacidad = 3999;
                        break;
                    case 9: // 2,000
                        capacidad = 2000;
                        break;
                }
            }
            // The division is done in double and then converted. Example: setting 0 gives 3998 /
            // 1000.0 = 3.998.
            decimal tara = (decimal)(capacidad / 1000.0);
            return tara;
        }

        /// <summary>
        /// Switches from the tree to the sale-screen layout. A new family without a description is
        /// refused; otherwise the section and family are stored, Secciones is rebuilt, and the
        /// section being edited is selected, or the first one. The finally block sends
        /// EdicionPantallaVentaIniciada on every path, including the early return. No catch is
        /// present, so other exceptions leave the method after that notice.
        /// </summary>
        public void IniciarEdicionPantallaVenta()
        {
            try
            {
                if (treeSourceSeccion.CurrentFamilia != null && treeSourceSeccion.CurrentFamilia.IsNew && string.IsNullOrEmpty(treeSourceSeccion.CurrentFamilia.Descripcion))
                {
                    HandleException(new EdicionArticuloException(TypeEdicionArticuloException.FamiliaSinDescripcion, Strings.Get("sFamiliaSinDescripcion")));
                    return;
                }

                // Guardamos la seccion si es nueva
                Seccion seccion = this.TreeSourceSeccion.CurrentSeccion;
                SaveSeccion(seccion);

                // Guardamos la familia si es nueva
                SaveFamilia(this.TreeSourceSeccion.CurrentFamilia);

                // Actualizamos las secciones del control
                int idSeccion = seccion != null ? seccion.IdSeccion : -1;
                
                // A failed section load is shown, and the view is then built over an empty list.
                IList<Seccion> listaSecciones = null;
                try { listaSecciones = DataServiceArticulo.GetSecciones(new FiltroSeccion(true)); }
                catch (Exception ex)
                {
                    listaSecciones = new List<Seccion>();
                    this.HandleException(ex);
                }
                Secciones = CollectionViewSource.GetDefaultView(new System.Collections.ObjectModel.ObservableCollection<Seccion>(listaSecciones));
                // Moved to null before the handler is attached, so the later selection is a real
                // change that raises secciones_CurrentChanged.
                Secciones.MoveCurrentTo(null);
                Secciones.CurrentChanged += new EventHandler(secciones_CurrentChanged);

                // Seleccionamos la seccion por la que estamos editando
                if (!Secciones.IsEmpty)
                {
                    foreach (Seccion s in Secciones)
                    {
                        // Buscamos el idSeccion
                        if (idSeccion == s.IdSeccion)
                        {
                            // Nos movemos a dicho registro
                            Secciones.MoveCurrentTo(s);
                            break;
                        }
                    }

                    // Buscamos la seccion por defecto
                    if (Secciones.CurrentItem == null)
                    {
                        // When the edited section is not in the list, for example with idSeccion
                        // -1 and no tree section, the first section is selected.
                        Secciones.MoveCurrentToFirst();
                    }
                }
                else
                {
                    // With no sections, both family and article lists are emptied.
                    this.SourceFamilia.Clear();
                    this.SourceArticulo.Clear();
                }
            }
            finally
            {
                SendOnAction(ActionEdicionArticulo.EdicionPantallaVentaIniciada);
            }
        }

        /// <summary>
        /// Leaves the sale-screen layout. Both sources are emptied, and Secciones is detached and
        /// set to null. Pending changes are not saved here. Only in sale-screen mode is the whole
        /// model torn down.
        /// </summary>
        public void FinalizarEdicionPantallaVenta()
        {
            // El modelEdicion deja de ser escuchado y por lo tanto no ha de guardar lo pendiente (eso lo ha de hacer el modelPantallaVenta)
            if (this.SourceFamilia != null)
            {
                this.SourceFamilia.Clear();
            }
            if (this.SourceArticulo != null)
            {
                this.SourceArticulo.Clear();
            }

            if (this.Secciones != null)
            {
                Secciones.CurrentChanged -= new EventHandler(secciones_CurrentChanged);
                this.Secciones = null;
            }

            if (this.TipoEdicion == TipoEdicionArticulo.PantallaVenta)
            {
                this.Finalizar();
            }
        }

        /// <summary>
        /// Sets a display style for the current family within the current section. Nothing happens
        /// when the style is already the same. Otherwise the style is stored, then copied to the
        /// family and to every article the source holds.
        /// </summary>
        public void AsignarEstiloFamilia(short idEstiloFamilia)
        {
            try
            {
                Seccion seccion = this.Secciones.CurrentItem as Seccion;
                Familia familia = this.SourceFamilia.Current as Familia;
                if (seccion != null && familia != null && familia.IdEstilo != idEstiloFamilia)
                {
                    DataServiceArticulo.SaveEstiloFamilia(seccion.IdSeccion, familia.IdFamilia, idEstiloFamilia);
                    familia.IdEstilo = idEstiloFamilia;

                    for (int i = 0; i < this.SourceArticulo.NumeroTotalRegistros ; i++)
                    {
                        Articulo articulo = this.SourceArticulo.GetArticulo(i);
                        if (articulo != null)
                        {
                            articulo.IdEstilo = idEstiloFamilia;
                        }
                    }

                    SendOnAction(ActionEdicionArticulo.EstiloCurrentFamiliaChanged);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Stores an article's colour at once. IsModified is put back to its earlier value, even on
        /// failure, so the colour alone does not make the article count as edited.
        /// </summary>
        public void AsignarColorArticulo(Articulo articulo, string codigoColor)
        {
            if (articulo == null) { return; }

            bool isModified = articulo.IsModified;
            try
            {
                articulo.Color = codigoColor;
                DataServiceArticulo.AsignarColorArticulo(articulo.IdArticulo, articulo.Color);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                articulo.IsModified = isModified;
            }
        }

        /// <summary>
        /// Sets or clears an article's image; a null file marks the image deleted. For a stored
        /// article the image is saved alone and the article's IsModified is put back. A new article
        /// is saved whole through Save, which is expected to carry the image with it.
        /// </summary>
        public void AsignarImagenArticulo(Articulo articulo, FicheroImagen ficheroImagen)
        {
            if (articulo == null) { return; }

            bool isModified = articulo.IsModified;

            if (articulo.ArticuloImagen == null)
            {
                articulo.ArticuloImagen = new ArticuloImagen();
                articulo.ArticuloImagen.IsNew = true;
            }

            articulo.ArticuloImagen.IdArticulo = articulo.IdArticulo;

            if (ficheroImagen == null)
            {
                articulo.ArticuloImagen.IsDeleted = true;
                articulo.ArticuloImagen.Imagen = null;
            }
            else
            {
                articulo.ArticuloImagen.AsignarImagenFromFichero(ficheroImagen.FullName);
            }

            if (!articulo.IsNew)
            {
                try
                {
                    DataServiceArticulo.SaveArticuloImagen(articulo.ArticuloImagen);
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
                finally
                {
                    articulo.ArticuloImagen.ClearState();
                    articulo.IsModified = isModified;
                }
            }
            else
            {
                Save(articulo);
            }
        }

        /// <summary>
        /// The start number for automatic references. It is kept in a field because the pool thread
        /// running GenerarReferencias gets no arguments.
        /// </summary>
        long referenciaInicialGeneracionAuto;

        /// <summary>
        /// Numbers the current family's articles from referenciaInicial. When the range is free in
        /// the section, generation starts at once. Otherwise the user is asked to confirm, and
        /// ViewManager_OnMessageBoxClosed starts generation on OK.
        /// </summary>
        public void GenerarReferenciasArticulo(long referenciaInicial)
        {
            referenciaInicialGeneracionAuto = referenciaInicial;

            //comprobamos si se sobreescriben referencias de otras familias
            long referenciaFinal = 0;
            if (this.CanGenerateReferenciasSinDuplicacion(referenciaInicial, out referenciaFinal))
            {
                GenerarReferenciasAsync();
            }
            else
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                string message = string.Format(Strings.Get("sSeAsignaranPLU"), referenciaInicial, referenciaFinal);
                idMsgBoxAvisoReferenciasDuplicadas = viewManager.ShowMessageBox(MessageType.QUESTION, Strings.Get("sContinuar"), MessageBoxColorButton.OkCancel, message);
            }
        }

        /*
         * Devuelve el máximo número de la primera familia secuencial genera, puesto que asignar a familias posteriores 
         * aumenta la cantidad relue´rida
         */ 
        private bool CanGenerateReferenciasSinDuplicacion(long inicioReferencia, out long referenciaFinal)
        {
            // Checks each reference the family would take against references stored for other
            // families of the section. Example: start 100 with 3 articles covers 100 to 102, so
            // referenciaFinal is 102, and another family holding "101" gives false. An empty
            // article list returns true with referenciaFinal equal to the start. A lookup error is
            // shown, and true is returned.
            referenciaFinal = inicioReferencia;

            if (this.SourceArticulo.NumeroTotalRegistros == 0)
            {
                return true;
            }

            referenciaFinal = 0;

            Seccion seccion = this.Secciones.CurrentItem as Seccion;
            Familia familia = this.SourceFamilia.Current as Familia;

            if (seccion == null || familia == null){
                return true;
            }

            try
            {
                // obtenemos las referencias preasignadas a otras familias
                Dictionary<int, List<string>> idsFamilias = this.DataServiceArticulo.GetReferenciasSeccion(seccion.IdSeccion);

                int numArticulos = 0;

                numArticulos = this.DataServiceArticulo.GetNumeroArticulosFamilia(familia.IdFamilia);

                // The last number is start + count - 1, so each article gets exactly one number in
                // a gap-free range.
                referenciaFinal = inicioReferencia + numArticulos - 1;

                for (int i = 0; i < numArticulos; i++)
                {
                    foreach (int iFam in idsFamilias.Keys)
                    {
                        if (iFam != familia.IdFamilia)
                        {
                            long posIni = i + inicioReferencia;
                            string pos = posIni.ToString();

                            //existe una referncia duplicada >> no se puede generar
                            if (idsFamilias[iFam].Contains(pos))
                            {
                                return false;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return true;
        }

        /// <summary>
        /// Queues GenerarReferencias on the thread pool, so the database writes run off the
        /// caller's thread.
        /// </summary>
        private void GenerarReferenciasAsync()
        {
            ThreadPool.QueueUserWorkItem(GenerarReferencias);
        }

        /// <summary>
        /// Runs on a pool thread. Cursor changes and error messages are posted to the dispatcher,
        /// so they run on its thread. The finally block posts the cursor reset on every path,
        /// including the early return.
        /// </summary>
        private void GenerarReferencias(object state)
        {
            try
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    ViewManager.ActivarCursorEspera("", Strings.Get("sEspere") + " ...");
                }));

                Seccion seccion = this.Secciones.CurrentItem as Seccion;
                Familia familia = this.SourceFamilia.Current as Familia;
                if (seccion == null || familia == null) { return; }

                Dictionary<int, string> referencias = new Dictionary<int,string>();

                int numArticulos = this.DataServiceArticulo.GetNumeroArticulosFamilia(familia.IdFamilia);
                // The ids come back in the order used for numbering, and article i gets start + i.
                List<int> ids = this.DataServiceArticulo.GetIdsArticulosFamilia(familia.IdFamilia, true);

                //asignamos referencias
                for (int i = 0; i < ids.Count; i++)
                {
                    // Example: ids 40, 12 and 33 with start 500 give 40 → "500", 12 → "501", 33 →
                    // "502".
                    referencias.Add(ids[i], (i + referenciaInicialGeneracionAuto).ToString());
                }
               
                // guardamos el PLU
                this.DataServiceArticulo.SaveReferenciasSeccion(seccion.IdSeccion, referencias);

                // Actualizamos las referencias en el cache
                foreach (Articulo articuloTmp in this.SourceArticulo.GetArticulosCache(null))
                {
                    // referencia: dejamos el modifiec a false y actualizamos el cache
                    if (articuloTmp.Referencias != null && articuloTmp.Referencias.Count > 0)
                    {
                        bool isModified = articuloTmp.IsModified;
                        if (referencias.ContainsKey(articuloTmp.IdArticulo))
                        {
                            // The first reference of each cached article is updated in place to
                            // match what was stored, without reloading.
                            articuloTmp.Referencias[0].Referencia = referencias[articuloTmp.IdArticulo];
                        }
                        else
                        {
                            string ref_ = articuloTmp.Referencias[0].Referencia;
                            if(ref_ != null && !string.IsNullOrEmpty(ref_))
                            {
                                // A cached article outside this family whose first reference now
                                // equals a newly assigned number has it blanked.
                                if(referencias.ContainsValue(ref_))
                                {
                                    articuloTmp.Referencias[0].Referencia = "";
                                }
                            }
                        }

                        // Setting the reference marks the article modified. The flag is reset when
                        // it was clear before, so the generated numbers are not saved again as
                        // user edits.
                        if (!isModified) { articuloTmp.IsModified = false; }
                    }
                }

                // A family with IdEstilo 3 or 0 is switched to style 1 through
                // AsignarEstiloFamilia, which also updates the listed articles.
                if (familia.IdEstilo == 3 || familia.IdEstilo == 0)
                {
                    AsignarEstiloFamilia(1);
                }
            }
            catch (Exception ex)
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    HandleException(ex);
                }));
            }
            finally
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    ViewManager.DesactivarCursorEspera();
                }));
            }
        }

        #endregion

        /// <summary>
        /// Reacts to a new section on the sale screen. Only the current section is flagged
        /// selected. The section's families load when they are not already the ones filtered, and
        /// SourceFamilia_SourceChanged then selects one. With no section, both lists are emptied.
        /// </summary>
        private void secciones_CurrentChanged(object sender, EventArgs e)
        {
            Seccion seccionActual = secciones.CurrentItem as Seccion;

            // Mostramos los datos de la seccion
            // Seccion
            foreach (Seccion seccion in secciones)
            {
                seccion.IsSelected = (seccion == seccionActual);
            }

            // Listo, ahora mostramos las familias
            if (seccionActual != null && ( seccionActual.IdSeccion != this.SourceFamilia.Filtro.IdSeccion || !this.SourceFamilia.Filtro.IdSeccion.HasValue) )
            {
                try
                {
                    //Silverlight5 no parece que elimine los items al ejecutar clear
                    SourceArticulo.Clear();

                    // Attached just before the load and removed by the handler itself, so it runs
                    // once for this load.
                    this.SourceFamilia.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceFamilia_SourceChanged);
                    this.SourceFamilia.LoadFamilias(seccionActual.IdSeccion);
                }
                catch (Exception ex)
                {
                    SourceArticulo.Clear();
                    HandleException(ex);
                }
            }
            else
            {
                SourceFamilia.Clear();
                SourceArticulo.Clear();
            }
        }

        /// <summary>
        /// Selects a family after a family load: the section's first family by id, or else the
        /// first row. A failure in the lookup also falls back to the first row.
        /// </summary>
        private void SourceFamilia_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            this.SourceFamilia.SourceChanged -= new EventHandler<SourceChangedEventArgs>(SourceFamilia_SourceChanged);
            try
            {
                Seccion seccion = this.Secciones.CurrentItem as Seccion;
                int idPrimeraFamilia = DataServiceArticulo.GetIdPrimeraFamilia(seccion.IdSeccion);
                if (idPrimeraFamilia >= 0)
                {
                    this.SourceFamilia.SeleccionarFamilia(idPrimeraFamilia);
                }

                if (this.SourceFamilia.Current == null)
                {
                    this.SourceFamilia.Current = this.SourceFamilia.GetFamilia(0);
                }
            }
            catch
            {
                this.SourceFamilia.Current = this.SourceFamilia.GetFamilia(0);
            }
        }

        /// <summary>
        /// Loads the articles of the newly selected family, with images and references, in position
        /// order. Discontinued articles are excluded, and the current section is used when one is
        /// set. With no family, the article list is emptied.
        /// </summary>
        private void SourceFamilia_CurrentChanged(object sender, EventArgs e)
        {
            Familia familiaActual = sourceFamilia.Current as Familia;

            if (familiaActual != null)
            {
                // Creamos filtro para seleccionar los artículos de esta familia
                FiltroArticulo filtroArticulo = new FiltroArticulo();
                filtroArticulo.IdFamilia = familiaActual.IdFamilia;
                filtroArticulo.IncluirImagen = true;
                filtroArticulo.IncluirReferencias = true;
                filtroArticulo.OrdenarPorPosicion = true;
                filtroArticulo.VerDescatalogados = false;
                Seccion sel = Secciones.CurrentItem as Seccion;
                if (sel != null)
                {
                    filtroArticulo.IdSeccionFamilia = sel.IdSeccion;
                }

                // Cargamos los artículos
                this.SourceArticulo.LoadArticulosFamilia(filtroArticulo);
            }
            else
            {
                this.SourceArticulo.Clear();
            }
        }

        #region Refresh

        /// <summary>
        /// Reloads the current family's articles when the data service reports that the section's
        /// articles changed since oldAnchor. The list is emptied first, and stays empty when no
        /// family is selected. Errors are shown in an error box.
        /// </summary>
        public void RefreshDirtyArticulosCache(long oldAnchor)
        {
            try
            {
                Seccion seccionActual = Secciones.CurrentItem as Seccion;

                if (seccionActual != null)
                {
                    bool refresh = DataServiceArticulo.IsArticulosSeccionDirty(seccionActual.IdSeccion, oldAnchor);

                    if (refresh)
                    {
                        this.SourceArticulo.Clear();

                        Familia familiaActual = sourceFamilia.Current as Familia;
                        if (familiaActual != null)
                        {
                            FiltroArticulo filtroArticulo = new FiltroArticulo();
                            filtroArticulo.IdFamilia = familiaActual.IdFamilia;
                            filtroArticulo.IncluirImagen = true;
                            filtroArticulo.IncluirReferencias = true;
                            filtroArticulo.OrdenarPorPosicion = true;
                            filtroArticulo.VerDescatalogados = false;
                            filtroArticulo.IdSeccionFamilia = seccionActual.IdSeccion;
                            this.SourceArticulo.LoadArticulosFamilia(filtroArticulo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        #endregion

        #region events 

        /// <summary>
        /// Saves the outgoing section before the tree selects another. A new section without a name
        /// is dropped by SaveSeccion instead of being stored. The change is never cancelled.
        /// </summary>
        private void TreeSourceSeccion_CurrentSeccionChanging(object sender, CurrentChangingEventArgs e)
        {
            Seccion oldSeccion = treeSourceSeccion.CurrentSeccion;
            if (oldSeccion != null)
            {
                // Cuando ha cambiado la sección y es nuevo no vale la pena meterlo en la base de datos al menos que tenga la descripción correcta (si esta en blanco lo hacemos desaparecer porque significa que lo hemos añadido pero lo queremos quitar)
                if (oldSeccion.IsModified || oldSeccion.IsNew || oldSeccion.IsDeleted)
                {
                    this.SaveSeccion(this.TreeSourceSeccion.CurrentSeccion);
                }
            }
        }

        /// <summary>
        /// Saves the outgoing family before the tree selects another. While the family-edit dialog
        /// is open, a family whose current section is unticked is also taken off the tree.
        /// </summary>
        private void TreeSourceSeccion_CurrentFamiliaChanging(object sender, CurrentChangingEventArgs e)
        {
            Familia oldFamilia = treeSourceSeccion != null ? treeSourceSeccion.CurrentFamilia : null;
            Seccion seccion = treeSourceSeccion != null ? treeSourceSeccion.CurrentSeccion : null;
            if (oldFamilia != null)
            {
                if (oldFamilia.IsModified || oldFamilia.IsNew || oldFamilia.IsDeleted)
                {
                    SaveFamilia(this.TreeSourceSeccion.CurrentFamilia);
                }

                // eliminamos la familia del arbol en caso de estar deseleccionada de todas las secciones
                if (isModoEdicionFamilia && seccion != null)
                {
                    foreach (Seccion s in Secciones)
                    {
                        if (!s.IsSelected && seccion.IdSeccion == s.IdSeccion)
                        {
                            // Detached around RemoveFamilia for the same reason as in
                            // FinalizarEdicionFamilia: any changing event raised by the removal
                            // must not run this handler again.
                            this.TreeSourceSeccion.CurrentFamiliaChanging -= new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                            this.TreeSourceSeccion.RemoveFamilia(oldFamilia);
                            this.TreeSourceSeccion.CurrentFamiliaChanging += new EventHandler<CurrentChangingEventArgs>(TreeSourceSeccion_CurrentFamiliaChanging);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills in the new current family's display names for its traceability sheet type and its
        /// label template, looked up by id, when they are empty. It then refreshes the section
        /// ticks for the family-edit dialog.
        /// </summary>
        private void TreeSourceSeccion_CurrentFamiliaChanged(object sender, EventArgs e)
        {
            // Cargamos la lista de secciones seleccionadas
            Familia familia = this.TreeSourceSeccion.CurrentFamilia;
            if (familia == null) { return; }

            if (tipoFichasTrazabilidad != null && string.IsNullOrEmpty(familia.DescripcionTipoFichaTrazabilidad))
            {
                foreach (TipoFichaTrazabilidad tipoFichaTrazabilidad in tipoFichasTrazabilidad)
                {
                    if (familia.IdTipoFichaTrazabilidad == tipoFichaTrazabilidad.IdTipoFicha)
                    {
                        familia.DescripcionTipoFichaTrazabilidad = tipoFichaTrazabilidad.Descripcion;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(familia.DescripcionPlantillaEtiqueta))
            {
                // Reading PlantillasEtiqueta loads the templates on first use. On failure it
                // yields an empty list, so the name stays empty.
                foreach (PlantillaEtiqueta plantillaEtiqueta in this.PlantillasEtiqueta)
                {
                    if (plantillaEtiqueta.Id == familia.IdPlantillaEtiqueta)
                    {
                        familia.DescripcionPlantillaEtiqueta = plantillaEtiqueta.Descripcion;
                        break;
                    }
                }
            }

            // Tambien seleccionamos las secciones a la que pertenece por si esta en modo familia
            this.SeleccionarSeccionesCurrentFamilia();
        }

        #endregion;

        #region private methods

        /// <summary>
        /// Writes one entity by its type. Sections and families are deleted or stored, with their
        /// state cleared in a finally block. Articles are discarded, stored or deleted under the
        /// rules below. Null does nothing.
        /// </summary>
        private void Save(IEntidad entidad)
        {
            if (entidad == null) { return; }

            if(entidad is Seccion)
            {
                Seccion seccion = entidad as Seccion;
                
                try
                {
                    if (seccion.IsDeleted) // Borrado
                    {
                        DataServiceArticulo.DeleteSeccion(seccion);
                    }
                    else // Insert o Update
                    {
                        DataServiceArticulo.SaveSeccion(seccion);
                    }
                }
                finally
                {
                    seccion.ClearState();
                }
            }
            else if (entidad is Familia)
            {
                Familia familia = entidad as Familia;
                try
                {
                    if (familia.IsDeleted) // Borrado
                    {
                        DataServiceArticulo.DeleteFamilia(familia.IdFamilia);
                    }
                    else // Insert o Update
                    {
                        DataServiceArticulo.SaveFamilia(familia);
                    }
                }
                finally
                {
                    familia.ClearState();
                }
            }
            else if (entidad is Articulo)
            {
                Articulo articuloGuardado = entidad as Articulo;

                // Si es el último artículo de la lista, nuevo y sin descripción, se descarta.
                if (!IsModoFichaArticulo && articuloGuardado == this.SourceArticulo.GetArticulo(sourceArticulo.NumeroTotalRegistros - 1) && articuloGuardado != null && articuloGuardado.IsNew && string.IsNullOrEmpty(articuloGuardado.Descripcion))
                {
                    articuloGuardado.IsDeleted = true;
                    this.SourceArticulo.RemoveArticulo(articuloGuardado);
                }

                // Guardamos cambios
                if (!articuloGuardado.IsDeleted) // Cambios, Inserciones
                {
                    // Guardamos sólo si tiene familia seleccionada
                    Familia familiaActual = this.TreeSourceSeccion.CurrentFamilia;
                    // An article is written only when the tree has a current family and
                    // ValidarArticulo passes.
                    if (familiaActual != null)
                    {
                        // Nos aseguramos que el articulo es válido
                        if (ValidarArticulo(articuloGuardado))
                        {
                            try
                            {
                                this.DataServiceArticulo.SaveArticulo(articuloGuardado, familiaActual);
                            }
                            finally
                            {
                                // State is cleared below only once the save succeeds, so a failed
                                // SaveArticulo keeps the article new or modified for the retry.
                                this.BorrarEmptyCodigosBarra(articuloGuardado);
                            }
                        }
                    }
                }
                else // Borrado
                {
                    try
                    {
                        // ClearState runs in the finally block, so the article leaves the deleted
                        // state even when DeleteArticulo throws.
                        this.DataServiceArticulo.DeleteArticulo(articuloGuardado.IdArticulo);
                    }
                    finally
                    {
                        articuloGuardado.ClearState();
                    }

                    // Comprobamos si el artículo borrado estaba pendiente de mover de familia
                    if (articulosPendientesMoverFamilia.ContainsKey(articuloGuardado))
                    {
                        // A deleted article is dropped from the deferred family moves, so
                        // MoverArticulosPendientesCambioFamilia never moves it.
                        articulosPendientesMoverFamilia.Remove(articuloGuardado);
                    }
                }

                articuloGuardado.ClearState();
            }
        }

        /// <summary>
        /// Elimina los códigos de barra vacios (sólo los intermedios)
        /// </summary>
        /// <param name="articulo">Artículo en proceso</param>
        private void BorrarEmptyCodigosBarra(Articulo articulo)
        {
            // Example: rows "", "X", "", "Y", "" lose positions 4 and 2 in the backward pass,
            // giving "", "X", "Y". The empty first row is then dropped, giving "X", "Y". A single
            // empty row is kept.
            if (articulo == null || articulo.CodigosBarra == null) { return; }

            if (articulo.CodigosBarra.Count > 1)
            {
                // Walking backwards keeps the rows not yet visited at the same index after each
                // RemoveAt. Stopping at 1 leaves the first row for the separate check below.
                for (int i = articulo.CodigosBarra.Count - 1; i >= 1; i--)
                {
                    if (string.IsNullOrEmpty(articulo.CodigosBarra[i].Codigo))
                    {
                        articulo.CodigosBarra.RemoveAt(i);
                    }
                }
            }

            // The first row is dropped only when another row remains, so at least one barcode row
            // always exists.
            if (articulo.CodigosBarra.Count > 1 && string.IsNullOrEmpty(articulo.CodigosBarra[0].Codigo))
            {
                articulo.CodigosBarra.RemoveAt(0);
            }
        }

        /// <summary>
        /// Detaches itself from the box's view manager before anything else, so each question is
        /// answered once. A cancelled box does nothing more. Otherwise the box id is matched
        /// against the stored question ids to run the waiting action.
        /// </summary>
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            (sender as IViewManager).OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
            if (e.IsCancelled) { return; }

            if (e.IdMessageBox == idMsgBoxAvisoReferenciasDuplicadas)
            {
                GenerarReferenciasAsync();
            }
            else if (e.IdMessageBox == idMsgBoxConfirmacionBorradoSeccion)
            {
                DeleteSeccionPendienteConfirmacion();
            }
            else if (e.IdMessageBox == idMsgBoxConfirmacionBorradoFamilia)
            {
                DeleteFamiliaPendienteConfirmacion();
            }
            else if (e.IdMessageBox == idMsgBoxConfirmacionBorradoArticulo)
            {
                DeleteArticuloPendienteConfirmacion();
            }
        }


        /// <summary>
        /// Shows an error to the user. Typed edit exceptions pick a form by type: missing currency
        /// or tariff as an error box with the localized text, refused deletes as a warning box, and
        /// the rest as a warning popup. Any other exception shows its message in an error box.
        /// Nothing is shown when no view manager can be resolved.
        /// </summary>
        private void HandleException(Exception exception)
        {
            if (ViewManager == null || exception == null) { return; }

            // Trataremos especificamente las excepciones EdicionArticuloException, que tienen un tipo asignado y un mensaje asociado a él
            EdicionArticuloException edicionArticuloException = exception as EdicionArticuloException;
            if (edicionArticuloException != null)
            {
                switch ((exception as EdicionArticuloException).Type)
                {
                    case TypeEdicionArticuloException.NoExisteMonedaDefecto:
                        ViewManager.ShowMessageBox(MessageType.ERROR, Strings.Get("sNoExisteMonedaDefecto"));
                        break;
                    case TypeEdicionArticuloException.NoExisteTarifaDefecto:
                        ViewManager.ShowMessageBox(MessageType.ERROR, Strings.Get("sNoExisteTarifaDefecto"));
                        break;
                    case TypeEdicionArticuloException.CanNotDeleteFamilia:
                    case TypeEdicionArticuloException.CanNotDeleteSeccion:
                        ViewManager.ShowMessageBox(MessageType.WARNING, edicionArticuloException.Message);
                        break;
                    default:
                        ViewManager.ShowMessagePopup(edicionArticuloException.Message, MessageType.WARNING);
                        break;
                }
            }
            else
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, exception.Message);
            }
        }

        #endregion

        #region EventPropertyChanged
        // Implemetación de la clase Model
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Posts the notification to the dispatcher captured when the model was built. Handlers
        /// then run later on that dispatcher's thread, not inside the caller.
        /// </summary>
        private void SendPropertyChanged(string propertyName)
        {
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }));
        }
        #endregion

        #region EventOnAction
        // Para avisar a las vistas de determinadas acciones
        public event EventHandler<ActionEdicionArticuloEventArgs> OnAction;
        /// <summary>
        /// Queued the same way as SendPropertyChanged. Notices sent at the same priority reach the
        /// views in the order they were sent.
        /// </summary>
        private void SendOnAction(ActionEdicionArticulo action)
        {
            this.dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate()
            {
                if (OnAction != null)
                {
                    this.OnAction(this, new ActionEdicionArticuloEventArgs(action));
                }
            }));
        }
        #endregion

        #endregion

        #region IModelPantallaVentaCompleta Interface

        /// <summary>
        /// The explicit interface member returns the backing field without creating a source, so it
        /// is null until SourceArticulo has been read and after Finalizar.
        /// </summary>
        IVirtualSource IModelPantallaVentaCompleta.SourceArticulo
        {
            get { return this.sourceArticulo;}
        }

        #endregion
    }
}
