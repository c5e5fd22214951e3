/*
 * Article entity with change tracking. Most scalar setters act only when the value differs, store
 * it, set IsModified and ExistePropiedadArticuloModificada, and raise PropertyChanged;
 * display-only properties skip both flags. The barcode, extended description, reference and price
 * collections, plus Stock and the image, are observed, so changes in those children mark the
 * article modified. Price editability is recomputed from the first price whenever prices change.
 * ClearState resets the article's flags and those of all its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DRADEVO.Entities
{
    public class Articulo: DRADEVO.Base.Entidad, DRADEVO.Base.IPosicionable, DRADEVO.Base.ISeleccionable
    {
        /// <summary> Al peso. En casos normales suele ser por peso, pero puede darse el caso de artículos
        /// que se venden por unidades, pero su precio sea por peso (ej. Flores) </summary>
        public const short TIPOVENTA_PORPESO = 0;

        /// <summary> Al peso y por unidades simultáneamente (en casos muy excepcionales pasa) </summary>
        public const short TIPOVENTA_PORUNIDADES = 1;

        /// <summary> El peso es aproximado, pero se comercializa por unidades (ej. jabalíes). Adelantan el importe
        /// que pagará el cliente, pero el ticket lleva las unidades únicamente y el total es 0.
        /// </summary>
        public const short TIPOVENTA_PORPESOAPROXIMADO = 2;

        /// <summary>
        /// LabelPreseleccion switches on the literal values 0, 1 and 2, which match these three
        /// constants.
        /// </summary>
        public const short TIPOPRESELECCION_UNIDADES = 0;
        public const short TIPOPRESELECCION_PESO = 1;
        public const short TIPOPRESELECCION_IMPORTE = 2;

        /// <summary>
        /// Values for TipoEtiqueta; only TIPOETIQUETA_SELECCIONADA_POR_USUARIO makes
        /// IdPlantillaEtiqueta meaningful.
        /// </summary>
        public const short TIPOETIQUETA_SIN_ETIQUETA = 0;
        public const short TIPOETIQUETA_DEFECTO = 1;
        public const short TIPOETIQUETA_SELECCIONADA_POR_USUARIO = 2;

        /// <summary>
        /// Currency initials appended to LabelPreseleccion when the preselection is by amount.
        /// </summary>
        private string inicialesMoneda;

        public Articulo() : this(true)
        {
        }

        /// <summary>
        /// Passing false leaves CodigosBarra, DescripcionExtendida, Referencias and Precios null.
        /// ClearState iterates all four and AddDescripcionExtendida counts DescripcionExtendida, so
        /// both expect the lists to exist. Stock is created either way. isPrecioEditable starts
        /// true, which matches what RefreshIsPrecioEditable gives for an empty price list.
        /// </summary>
        public Articulo(bool crearListas)
        {
            this.isPrecioEditable = true;

            if (crearListas)
            {
                codigosBarra = new ObservableCollection<CodigoBarra>();
                // Every list gets the same handler, so any add or remove sets IsModified and
                // subscribes or unsubscribes the item's PropertyChanged.
                CodigosBarra.CollectionChanged += EntidadesRelacionadas_CollectionChanged;

                descripcionExtendida = new ObservableCollection<ArticuloDescripcion>();
                DescripcionExtendida.CollectionChanged += EntidadesRelacionadas_CollectionChanged;

                Referencias = new ObservableCollection<DRADEVO.Base.ArticuloReferencia>();
                Referencias.CollectionChanged += EntidadesRelacionadas_CollectionChanged;

                precios = new ObservableCollection<Precio>();
                Precios.CollectionChanged += EntidadesRelacionadas_CollectionChanged;
            }

            stock = new Stock();
            this.Stock.PropertyChanged += EntidadRelacionada_PropertyChanged;
        }

        /// <summary>
        /// Indica si alguna propiedad de la entidad ha cambiado para poder identificar que se debe actualizar el artículo en la BD
        /// </summary>
        public bool ExistePropiedadArticuloModificada { get; set; }

        public int IdArticulo { get; set; }

        private string codigo;
        public string Codigo
        {
            get
            {
                return codigo;
            }
            set
            {
                // The incoming value is formatted before it is stored. Setting "00450" stores
                // "450", and ExistePropiedadArticuloModificada marks a change to the article's own
                // columns as opposed to its children.
                if(codigo != value)
                {
                    codigo = FormatearCodigoArticulo(value);

                    ExistePropiedadArticuloModificada = true;
                    IsModified = true;
                    SendPropertyChanged("Codigo");
                }
            }
        }

        /// <summary>
        /// Strips leading zeros only: "000450" becomes "450" and "1020" stays "1020", because once
        /// a non-zero character is seen isCero stays false and every later character is kept. An
        /// all-zero code such as "000" becomes "", and null or "" is returned unchanged.
        /// </summary>
        private string FormatearCodigoArticulo(string codigo)
        {
            if (!String.IsNullOrEmpty(codigo))
            {
                string cod = "";
                bool isCero = true;

                for (int i = 0; i < codigo.Length; i++)
                {
                    if (codigo[i] != '0')
                        isCero = false;

                    if (!isCero)
                        cod += codigo[i];
                }

                return cod;
            }

            return codigo;
        }

        private string descripcion;
        public string Descripcion
        {
            get
            {
                return descripcion;
            }
            set
            {
                if(descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }

        public Guid IdGlobal { get; set; }

        private int idImpuestoVenta;
        public int IdImpuestoVenta
        {
            get
            {
                return idImpuestoVenta;
            }
            set
            {
                if(idImpuestoVenta != value)
                {
                    idImpuestoVenta = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("IdImpuestoVenta");
                }
            }
        }

        /// <summary>
        /// The tax description is display text: its setter raises PropertyChanged but sets neither
        /// modification flag.
        /// </summary>
        private string descripcionImpuestoVenta;
        public string DescripcionImpuestoVenta
        {
            get { return descripcionImpuestoVenta; }
            set
            {
                if (descripcionImpuestoVenta != value)
                {
                    descripcionImpuestoVenta = value;
                    SendPropertyChanged("DescripcionImpuestoVenta");
                }
            }
        }

        private int idImpuestoTakeAway;
        public int IdImpuestoTakeAway
        {
            get
            {
                return idImpuestoTakeAway;
            }
            set
            {
                if (idImpuestoTakeAway != value)
                {
                    idImpuestoTakeAway = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("IdImpuestoTakeAway");
                }
            }
        }

        private string descripcionImpuestoTakeAway;
        public string DescripcionImpuestoTakeAway
        {
            get { return descripcionImpuestoTakeAway; }
            set
            {
                if (descripcionImpuestoTakeAway != value)
                {
                    descripcionImpuestoTakeAway = value;
                    SendPropertyChanged("DescripcionImpuestoTakeAway");
                }
            }
        }

        private int idImpuestoCompra;
        public int IdImpuestoCompra
        {
            get
            {
                return idImpuestoCompra;
            }
            set
            {
                if (idImpuestoCompra != value)
                {
                    idImpuestoCompra = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("IdImpuestoCompra");
                }
            }
        }

        private short tipoVenta;
        /// <summary> Indica la forma de venta del artículo, si es por peso, por unidades o por peso aproximado 
        /// </summary>
        public short TipoVenta
        {
            get
            {
                return tipoVenta;
            }
            set
            {
                // A new sale type is copied to every Precio so their calculations agree with the
                // article. Switching to TIPOVENTA_PORUNIDADES zeroes both tares through their
                // setters, which flag and notify on their own. IsPorPeso and DescripcionTipoVenta
                // are derived from tipoVenta, so they are raised here as well.
                if (tipoVenta != value)
                {
                    tipoVenta = value;
                    if (Precios != null)
                    {
                        foreach (Precio precio in Precios)
                        {
                            precio.TipoVenta = value;
                        }
                    }

                    if (value == TIPOVENTA_PORUNIDADES)
                    {
                        // no admiten tara
                        TaraEnvasado = 0.0M;
                        TaraVenta = 0.0M;
                    }
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("IsPorPeso");
                    SendPropertyChanged("DescripcionTipoVenta");
                    SendPropertyChanged("TipoVenta");
                }
            }
        }

        /// <summary> Devuelve si el artículo se vende por peso o por unidades </summary>
        public bool IsPorPeso
        {
            get
            {
                // True for TIPOVENTA_PORPESO, TIPOVENTA_PORPESOAPROXIMADO and any value other than
                // TIPOVENTA_PORUNIDADES.
                return tipoVenta != TIPOVENTA_PORUNIDADES;
            }
        }

        private short tipoPreseleccion;
        /// <summary>
        /// TIPOPRESELECCION_PESO,
        /// TIPOPRESELECCION_UNIDADES,
        /// TIPOPRESELECCION_IMPORTE
        /// </summary>
        public short TipoPreseleccion
        {
            get
            {
                return tipoPreseleccion;
            }
            set
            {
                if (tipoPreseleccion != value)
                {
                    tipoPreseleccion = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("TipoPreseleccion");
                }
            }
        }

        private decimal unidadesPreseleccion;
        public decimal UnidadesPreseleccion
        {
            get
            {
                return unidadesPreseleccion;
            }
            set
            {
                if (unidadesPreseleccion != value)
                {
                    unidadesPreseleccion = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("UnidadesPreseleccion");
                }
            }
        }

        /// <summary> Texto descriptivo para el tipo de venta del artículo </summary>
        public string DescripcionTipoVenta
        {
            get 
            {
                // An unknown TipoVenta value gives an empty string instead of throwing.
                switch (TipoVenta)
                {
                    case TIPOVENTA_PORPESO:
                        return Recursos.Strings.Get("sPorPeso");
                    case TIPOVENTA_PORUNIDADES:
                        return Recursos.Strings.Get("sPorUnidades");
                    case TIPOVENTA_PORPESOAPROXIMADO:
                        return Recursos.Strings.Get("sMixto");
                    default:
                        return "";
                }
            }
        }

        private decimal taraVenta;
        public decimal TaraVenta
        {
            get
            {
                return taraVenta;
            }
            set
            {
                if (taraVenta != value)
                {
                    taraVenta = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("TaraVenta");
                }
            }
        }

        private decimal taraEnvasado;
        public decimal TaraEnvasado
        {
            get
            {
                return taraEnvasado;
            }
            set
            {
                if (taraEnvasado != value)
                {
                    taraEnvasado = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("TaraEnvasado");
                }
            }
        }

        /// <summary>
        /// Caducidad and ConsumoPreferente are counts of days; the setters apply no range check.
        /// </summary>
        private int caducidad;
        /// <summary>
        /// Unidad de tiempo: días
        /// </summary>
        public int Caducidad
        {
            get
            {
                return caducidad;
            }
            set
            {
                if (caducidad != value)
                {
                    caducidad = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("Caducidad");
                }
            }
        }

        private int consumoPreferente;
        /// <summary>
        /// Unidad de tiempo: días
        /// </summary>
        public int ConsumoPreferente
        {
            get
            {
                return consumoPreferente;
            }
            set
            {
                if (consumoPreferente != value)
                {
                    consumoPreferente = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("ConsumoPreferente");
                }
            }
        }
        
        private decimal pesoAproximado;
        public decimal PesoAproximado
        {
            get
            {
                return pesoAproximado;
            }
            set
            {
                if (pesoAproximado != value)
                {
                    pesoAproximado = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("PesoAproximado");
                }
            }
        }

        private decimal merma;
        public decimal Merma
        {
            get
            {
                return merma;
            }
            set
            {
                if (merma != value)
                {
                    merma = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("Merma");
                }
            }
        }

        private string color;
        public string Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("Color");
                }
            }
        }

        private bool isDescatalogado;
        public bool IsDescatalogado
        {
            get
            {
                return isDescatalogado;
            }
            set
            {
                if (isDescatalogado != value)
                {
                    isDescatalogado = value;
                    ExistePropiedadArticuloModificada = true;
                    IsModified = true;
                    SendPropertyChanged("IsDescatalogado");
                }
            }
        }

        /// <summary> Flag utilizado en QSTART. Cuando estemos editando un artículo nuevo, si insertamos códigos de barras
        /// se llamará al método del dataservice SetIdArticulo. Este RPC nos devolverá si el idArticulo es definitivo y
        /// podemos insertar en BD los código de barras.
        /// </summary>
        public bool IsIdArticuloDefinitivo { get; set; }

        /// <summary>
        /// DescripcionFamilia is display-only: it is not flagged as modified.
        /// </summary>
        private string descripcionFamilia;
        public string DescripcionFamilia
        {
            get
            {
                return descripcionFamilia;
            }
            set
            {
                if (descripcionFamilia != value)
                {
                    descripcionFamilia = value;
                    SendPropertyChanged("DescripcionFamilia");
                }
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // SelectedChanged fires before PropertyChanged. Selection is UI state, so it never
                // marks the article modified.
                if (isSelected != value)
                {
                    isSelected = value;
                    if (this.SelectedChanged != null)
                    {
                        this.SelectedChanged(this, new DRADEVO.Base.SelectedChangedEventArgs(value));
                    }
                    SendPropertyChanged("IsSelected");
                }
            }
        }

        // Implementación de ISeleccionable.SelectedChanged
        public event EventHandler<DRADEVO.Base.SelectedChangedEventArgs> SelectedChanged;

        private int posicion;
        public int Posicion
        {
            get
            {
                return posicion;
            }
            set
            {
                if (posicion != value)
                {
                    posicion = value;
                    SendPropertyChanged("Posicion");
                }
            }
        }

        /// <summary>
        /// This price field is display-only: it is not flagged as modified, unlike the entries in
        /// Precios.
        /// </summary>
        private decimal precio;
        public decimal Precio
        {
            get
            {
                return precio;
            }
            set
            {
                if (precio != value)
                {
                    precio = value;
                    SendPropertyChanged("Precio");
                }
            }
        }

        private string ingredientes;
        public string Ingredientes
        {
            get
            {
                return ingredientes;
            }
            set
            {
                if(ingredientes != value)
                {
                    ingredientes = value;
                    ExistePropiedadArticuloModificada = true;
                    IsModified = true;
                    SendPropertyChanged("Ingredientes");
                }
            }
        }

        private Stock stock;
        /// <summary>
        /// Stock has no setter, so the instance created in the constructor, and the PropertyChanged
        /// handler attached there, stay for the article's whole life.
        /// </summary>
        public Stock Stock
        {
            get
            {
                return stock;
            }
        }

        private short tipoEtiqueta;
        public short TipoEtiqueta
        {
            get
            {
                return tipoEtiqueta;
            }
            set
            {
                if (tipoEtiqueta != value)
                {
                    tipoEtiqueta = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("TipoEtiqueta");
                }
            }
        }

        private int idPlantillaEtiqueta;
        /// <summary>
        /// IdPlantillaEtiqueta puede ser 0. Si TipoEtiqueta = TIPOETIQUETA_SELECCIONADA_POR_USUARIO
        /// entonces IdPlantillaEtiqueta contiene el identificador de la plantilla seleccionada por el usuario.
        /// DescripcionPlantillaEtiqueta contiene la descripción de la plantilla seleccionada.
        /// </summary>
        public int IdPlantillaEtiqueta
        {
            get
            {
                return idPlantillaEtiqueta;
            }
            set
            {
                if (idPlantillaEtiqueta != value)
                {
                    idPlantillaEtiqueta = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("IdPlantillaEtiqueta");
                }
            }
        }

        private string descripcionPlantillaEtiqueta;
        /// <summary>
        /// Descripción de la plantilla etiqueta. IdPlantillaEtiqueta tiene el identificador de la plantilla
        /// </summary>
        public string DescripcionPlantillaEtiqueta
        {
            get
            {
                return descripcionPlantillaEtiqueta;
            }
            set
            {
                if (descripcionPlantillaEtiqueta != value)
                {
                    descripcionPlantillaEtiqueta = value;
                    IsModified = true;
                    ExistePropiedadArticuloModificada = true;
                    SendPropertyChanged("DescripcionPlantillaEtiqueta");
                }
            }
        }

        /// <summary> Flag que indica que el artículo ha cargado su información de edición del artículo
        /// desde la base de datos y no tiene que ir a la BD para cargarla cuando se accede a sus propiedades
        /// como pueden ser CodigosBarra, Precios, Referencias, etc.
        /// </summary>
        public bool IsInfoEdicionLoaded { get; set; }

        private ObservableCollection<DRADEVO.Base.ArticuloReferencia> referencias;
        public ObservableCollection<DRADEVO.Base.ArticuloReferencia> Referencias
        {
            get { return referencias; }
            // The setter attaches no CollectionChanged handler, so adds and removes in an assigned
            // collection do not reach IsModified, unlike the one created in the constructor.
            set { referencias = value; }
        }

        private ObservableCollection<Precio> precios;
        public ObservableCollection<Precio> Precios
        {
            get { return precios; }
        }

        private ObservableCollection<CodigoBarra> codigosBarra;
        public ObservableCollection<CodigoBarra> CodigosBarra
        {
            get { return codigosBarra; }
        }

        /// <summary>
        /// Returns the first barcode, or null when the list is null or empty. The collection
        /// handler raises "CodigoBarra" whenever barcodes are added or removed so bindings refresh.
        /// </summary>
        public CodigoBarra CodigoBarra
        {
            get 
            {
                CodigoBarra codigoBarra = null;
                if(codigosBarra != null && codigosBarra.Count > 0)
                    codigoBarra = codigosBarra[0];

                return codigoBarra;
            }
        }

        private ArticuloImagen articuloImagen;
        public ArticuloImagen ArticuloImagen
        {
            get { return articuloImagen; }
            set
            {
                if (articuloImagen != value)
                {
                    // The handler is moved from the old image to the new one, so a replaced image
                    // can no longer mark this article modified. Assigning the image does not set
                    // IsModified by itself.
                    if (articuloImagen != null)
                    {
                        articuloImagen.PropertyChanged -= articuloImagen_PropertyChanged;
                    }

                    articuloImagen = value;

                    if (articuloImagen != null)
                    {
                        articuloImagen.PropertyChanged += articuloImagen_PropertyChanged;
                    }
                    SendPropertyChanged("ArticuloImagen");
                }
            }
        }

        /// <summary>
        /// Only an image change that leaves the image flagged IsModified is passed up to the
        /// article.
        /// </summary>
        private void articuloImagen_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ArticuloImagen ai = sender as ArticuloImagen;
            if (ai.IsModified)
            {
                this.IsModified = true;
            }
        }

        private ObservableCollection<ArticuloDescripcion> descripcionExtendida;
        public ObservableCollection<ArticuloDescripcion> DescripcionExtendida
        {
            get { return descripcionExtendida; }
        }

        private const short MAX_DESCRIPCIONES_EXTENDIDAS = 40;
        /// <summary> Crea una nueva nueva línea de descripción extendida al artículo. Devuelve null si no se puede añadir
        /// porque ya tenemos el máximo de descripciones extendidas.</summary>
        public ArticuloDescripcion AddDescripcionExtendida(string descripcion)
        {
            ArticuloDescripcion articuloDescripcion = null;

            if (DescripcionExtendida.Count < MAX_DESCRIPCIONES_EXTENDIDAS)
            {
                articuloDescripcion = new ArticuloDescripcion();
                articuloDescripcion.IsNew = true;
                articuloDescripcion.IdArticulo = this.IdArticulo;
                articuloDescripcion.NumLinea = (short)DescripcionExtendida.Count;
                DescripcionExtendida.Add(articuloDescripcion);
                IsModified = true;
            }

            return articuloDescripcion;
        }

        /// <summary> Elimina una una línea de descripción extendida al artículo </summary>
        public void RemoveDescripcionExtendida(int numeroLinea)
        {
            if (numeroLinea >= 0 && numeroLinea < DescripcionExtendida.Count)
            {
                DescripcionExtendida.RemoveAt(numeroLinea);
                // Hay que tocar la propiedad NumeroLinea de el resto de líneas
                foreach (ArticuloDescripcion linea in DescripcionExtendida)
                {
                    if (linea.NumLinea > numeroLinea)
                    {
                        linea.NumLinea = (short)(linea.NumLinea - 1);
                    }
                }
                SendPropertyChanged("DescripcionExtendida");
                IsModified = true;
            }
        }

        private void EntidadesRelacionadas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            bool sendPrecioEditable = false;
            bool sendCodigoBarra = false;

            if (e.NewItems != null)
            {
                // Every added or removed item must implement IEntidad, since the foreach casts
                // each one.
                foreach (DRADEVO.Base.IEntidad item in e.NewItems)
                {
                    if (item is Precio)
                        sendPrecioEditable = true;
                    else if (item is CodigoBarra)
                        sendCodigoBarra = true;

                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EntidadRelacionada_PropertyChanged);
                }
            }

            if (e.OldItems != null)
            {
                foreach (DRADEVO.Base.IEntidad item in e.OldItems)
                {
                    if (item is Precio)
                        sendPrecioEditable = true;
                    else if (item is CodigoBarra)
                        sendCodigoBarra = true;

                    item.PropertyChanged -= EntidadRelacionada_PropertyChanged;
                }
            }

            // The derived CodigoBarra and IsPrecioEditable are refreshed only when a barcode or a
            // price actually took part in the change.
            if (sendCodigoBarra)
                SendPropertyChanged("CodigoBarra");

            if (sendPrecioEditable)
                RefreshIsPrecioEditable();

            this.IsModified = true;
        }

        /// <summary>
        /// Handles Stock and every collection item. A price change recomputes editability, and a
        /// child flagged modified or deleted marks the article modified.
        /// </summary>
        private void EntidadRelacionada_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DRADEVO.Base.IEntidad entidad = sender as DRADEVO.Base.IEntidad;

            if(entidad is Precio)
                RefreshIsPrecioEditable();

            if (entidad.IsModified || entidad.IsDeleted)
                this.IsModified = true;
        }

        public void SetPeriodoPrecioEdicion(DateTime fechaInicio, DateTime fechaFin)
        {
            // Applies the period to the first selected price only. The other overload then copies
            // it to every price sharing that price's IdTarifa.
            if (Precios == null || Precios.Count == 0) return;

            foreach (Precio precio in Precios)
            {
                if (precio.IsSelected)
                {
                    SetPeriodoPrecioEdicion(precio, fechaInicio, fechaFin);
                    break;
                }
            }
        }

        public void SetPeriodoPrecioEdicion(Precio precio, DateTime fechaInicio, DateTime fechaFin)
        {
            if (Precios == null || Precios.Count == 0 || precio == null) return;

            // Matching is by IdTarifa, so precio need not be an entry of Precios; with prices for
            // tariffs 1, 1 and 2 and precio in tariff 1, the first two get the dates.
            foreach (Precio p in Precios)
            {
                if (p.IdTarifa == precio.IdTarifa)
                {
                    p.FechaInicioOferta = fechaInicio;
                    p.FechaFinOferta = fechaFin;
                }
            }
        }

        private bool isPrecioEditable;
        public bool IsPrecioEditable
        {
            get { return isPrecioEditable; }
            set
            {
                if (isPrecioEditable != value)
                {
                    isPrecioEditable = value;
                    SendPropertyChanged("IsPrecioEditable");
                }
            }
        }

        private void RefreshIsPrecioEditable()
        {
            if (Precios != null && Precios.Count > 0)
            {
                decimal unidadesMin = Precios[0].UnidadesMinimo;
                decimal unidadesMax = Precios[0].UnidadesMaximo;

                // Editable only when the first price has a minimum of 0 and a maximum of 0 or
                // MAX_UNIDADES, which is a single unbounded range. A first price from 0 to 10
                // units gives false; an empty list gives true.
                IsPrecioEditable = ((unidadesMin == 0.0M) && (unidadesMax == 0.0M || unidadesMax == MAX_UNIDADES));
            }
            else
                IsPrecioEditable = true;
        }

        public void FormatearRangoPrecios()
        {
            if (Precios == null)
                return;

            List<Precio> preciosOrdenados;

            // Groups prices by tariff, in order of first appearance, and copies the article's
            // TipoVenta into each price before Precio.FormatearPrecios formats that group.
            foreach (int idTarifaPrecio in GetIdsTarifaPrecios())
            {
                preciosOrdenados = new List<Precio>();

                foreach (Precio precio in Precios)
                {
                    if (precio.IdTarifa == idTarifaPrecio)
                    {
                        preciosOrdenados.Add(precio);
                        precio.TipoVenta = TipoVenta;
                    }
                }

                DRADEVO.Entities.Precio.FormatearPrecios(preciosOrdenados);
            }
        }

        /// <summary>
        /// Maximum value a price's UnidadesMaximo can hold and still count as an open upper bound
        /// in RefreshIsPrecioEditable.
        /// </summary>
        static readonly decimal MAX_UNIDADES = 999999M;

        /// <summary>
        /// Distinct tariff ids in first-seen order: prices in tariffs 3, 1, 3 give [3, 1]. Precios
        /// must not be null here.
        /// </summary>
        private List<int> GetIdsTarifaPrecios()
        {
            List<int> ids = new List<int>();
            foreach (Precio precio in Precios)
            {
                if (!ids.Contains(precio.IdTarifa))
                    ids.Add(precio.IdTarifa);
            }

            return ids;
        }

        public void RemoveOfertas(int idTarifa)
        {
            if (Precios == null)
                return;

            // Calls RemoveOferta on each price of the given tariff; prices of other tariffs are
            // left untouched.
            foreach (Precio precio in Precios)
            {
                if (precio.IdTarifa == idTarifa)
                {
                    precio.RemoveOferta();
                }
            }
        }
        /// <summary>
        /// Actualiza las propiedades que dependen del código del artículo
        /// </summary>
        public void RefreshCodigoArticulo()
        {
            // Re-applies the leading-zero formatting to the stored code. The setter only notifies
            // when the result differs, for example "123" reformatted stays "123", so the explicit
            // raise still refreshes Codigo bindings.
            this.Codigo = FormatearCodigoArticulo(codigo);
            SendPropertyChanged("Codigo");
        }

        public string InicialesMoneda
        {
            get
            {
                return inicialesMoneda;
            }
            set
            {
                // The initials appear only in LabelPreseleccion, so that is the change raised
                // here, not InicialesMoneda itself.
                inicialesMoneda = value;
                this.SendPropertyChanged("LabelPreseleccion");
            }
        }

        public string LabelPreseleccion
        {
            get
            {
                // With TipoPreseleccion 1 and UnidadesPreseleccion 2.6, format "0" rounds the
                // amount and the label is the localized prefix followed by "3 kg". Zero or
                // negative units give "".
                if (this.UnidadesPreseleccion > 0)
                {
                    switch (this.TipoPreseleccion)
                    {
                        case 2:
                            return Recursos.Strings.Get("sAlEnvasar") + " " + this.UnidadesPreseleccion.ToString("0") + " " + this.InicialesMoneda;
                        case 1:
                            return Recursos.Strings.Get("sAlEnvasar") + " " + this.UnidadesPreseleccion.ToString("0") + " kg";
                        case 0:
                            return Recursos.Strings.Get("sAlEnvasar") + " " + this.UnidadesPreseleccion.ToString("0") + " " + Recursos.Strings.Get("sUnidades");
                        default:
                            return "";
                    }
                }
                else
                    return "";
            }
        }

        public bool IsPreseleccionEnabled
        {
            get
            {
                // Same threshold as LabelPreseleccion, so the label is non-empty exactly when this
                // is true, apart from unknown TipoPreseleccion values.
                return this.UnidadesPreseleccion > 0;
            }
        }

        public short IdEstilo { get; set; }

        public override void ClearState()
        {
            // The base reset runs first. Every child list, the image and Stock are then cleared as
            // well, so no child stays flagged and marks the article modified again.
            base.ClearState();

            this.ExistePropiedadArticuloModificada = false;

            foreach(DRADEVO.Entities.CodigoBarra codigoBarra in this.CodigosBarra)
                codigoBarra.ClearState();

            foreach (DRADEVO.Entities.ArticuloDescripcion descripcion in this.DescripcionExtendida)
                descripcion.ClearState();

            foreach (DRADEVO.Entities.Precio precio in this.precios)
                precio.ClearState();

            foreach (DRADEVO.Base.ArticuloReferencia referencia in this.Referencias)
                referencia.ClearState();

            if (this.articuloImagen != null)
                this.articuloImagen.ClearState();

            if (this.stock != null)
                this.stock.ClearState();
        }

        /// <summary>
        /// The description is written as the literal "null" when missing, so the text always
        /// includes the id.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            if (this.Descripcion != null)
            {
                str = string.Format("Id: {0} - Descripción: {1}", this.IdArticulo, this.Descripcion);
            }
            else
            {
                str = string.Format("Id: {0} - Descripción: null", this.IdArticulo);
            }

            return str;
        }
    }
}
