/*
 * Describes a sales mode and its settings: numeric mode constants with localized names, options
 * for printing a label per sale and a ticket or label at the total, cash drawer, item zoom,
 * default family and display position. Each editable setter does nothing when the value is
 * unchanged; otherwise it stores the value, sets IsModified and raises PropertyChanged. The
 * printer setters also announce the Label property derived from them. Description texts kept
 * beside the ids are filled by the Set methods and never mark the entity modified.
 */
using DRADEVO.Recursos;

namespace DRADEVO.Entities
{
    public class TipoVenta : DRADEVO.Base.Entidad
    {
        /// <summary>
        /// Mode ids used by IdTipoVenta, GetDescripcion and the Mostrar properties; there is no
        /// constant for 6.
        /// </summary>
        public const int MODO_VENTA = 1;
        public const int MODO_MIXTO = 2;
        public const int MODO_SUPER = 3;
        public const int MODO_TPV = 4;
        public const int MODO_ENVASADO = 5;
        public const int MODO_AUTOSERVICIO = 7;
        /// <summary>
        /// Alias of MODO_AUTOSERVICIO with the same value, 7.
        /// </summary>
        public const int TIPOVENTA_AUTOSERVICIO = MODO_AUTOSERVICIO;

        public const int DISPLAY_ARRIBA = 0;
        public const int DISPLAY_ABAJO = 1;

        public TipoVenta() { }

        /// <summary>
        /// Setting IdTipoVenta raises no notification and doesn't mark the entity modified, yet
        /// Descripcion and the Mostrar properties depend on it.
        /// </summary>
        public int IdTipoVenta { get; set; }

        /// <summary>
        /// Maps a mode id to its localized name through resource keys; any id outside the six
        /// constants, such as 0 or 6, returns an empty string.
        /// </summary>
        public static string GetDescripcion(int idTipoVenta)
        {
            switch (idTipoVenta)
            {
                case MODO_VENTA:
                    return Strings.Get("sModoVenta");
                case MODO_MIXTO:
                    return Strings.Get("sModoMixto");
                case MODO_SUPER:
                    return Strings.Get("sModoSuper");
                case MODO_TPV:
                    return Strings.Get("sModoTPV");
                case MODO_ENVASADO:
                    return Strings.Get("sModoEnvasado");
                case MODO_AUTOSERVICIO:
                    return Strings.Get("sModoAutoServicio");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Computed from IdTipoVenta on every read; the empty setter accepts and discards any
        /// assigned value.
        /// </summary>
        public string Descripcion
        {
            get
            {
                return GetDescripcion(IdTipoVenta);
            }
            set { }
        }

        //
        // campos simples
        //
        #region campos simples

        bool cobrarVenta;
        /// <summary>
        /// These backing fields are assigned only in the property setters below, which keeps
        /// IsModified in step with them.
        /// </summary>
        bool abrirCajon;
        int idFamiliaPorDefecto;
        short zoomArticulos;
        short posicionDisplay;

        #endregion

        //
        // campos relación uno a muchos
        //
        #region campos relación uno a muchos

        bool venta_ImprimirEtiqueta;
        /// <summary>
        /// Printer number: the Label properties turn 1 and 2 into localized printer names and any
        /// other value into an empty string.
        /// </summary>
        short venta_ImpresoraEtiqueta;
        /// <summary>
        /// Template id; SetEtiquetaArticulo stores 0 here when no template is given.
        /// </summary>
        int venta_FormatoEtiqueta;

        bool total_ImprimirTiquet;
        short total_ImpresoraTiquet;
        int total_FormatoTiquet;

        bool total_ImprimirEtiqueta;
        short total_ImpresoraEtiqueta;
        int total_FormatoEtiqueta;

        #endregion

        //
        // propiedades
        //
        #region propiedades

        public bool Venta_ImprimirEtiqueta
        {
            get { return venta_ImprimirEtiqueta; }
            set
            {
                if (venta_ImprimirEtiqueta != value)
                {
                    venta_ImprimirEtiqueta = value;
                    // IsModified is set before the notification, so a handler reacting to this
                    // property already sees the entity as modified.
                    IsModified = true;
                    SendPropertyChanged("Venta_ImprimirEtiqueta");
                }
            }
        }

        public short Venta_ImpresoraEtiqueta
        {
            get { return venta_ImpresoraEtiqueta; }
            set
            {
                if (venta_ImpresoraEtiqueta != value)
                {
                    venta_ImpresoraEtiqueta = value;
                    IsModified = true;
                    SendPropertyChanged("Venta_ImpresoraEtiqueta");
                    // LabelImpresoraEtiquetaVenta is read from this field, so bindings to it are
                    // told to refresh too.
                    SendPropertyChanged("LabelImpresoraEtiquetaVenta");
                }
            }
        }

        public int Venta_FormatoEtiqueta
        {
            get { return venta_FormatoEtiqueta; }
            set
            {
                if (venta_FormatoEtiqueta != value)
                {
                    venta_FormatoEtiqueta = value;
                    IsModified = true;
                    SendPropertyChanged("Venta_FormatoEtiqueta");
                }
            }
        }

        public bool Total_ImprimirTiquet
        {
            get { return total_ImprimirTiquet; }
            set
            {
                if (total_ImprimirTiquet != value)
                {
                    total_ImprimirTiquet = value;
                    IsModified = true;
                    SendPropertyChanged("Total_ImprimirTiquet");
                }
            }
        }

        public short Total_ImpresoraTiquet
        {
            get { return total_ImpresoraTiquet; }
            set
            {
                if (total_ImpresoraTiquet != value)
                {
                    total_ImpresoraTiquet = value;
                    IsModified = true;
                    SendPropertyChanged("Total_ImpresoraTiquet");
                    // Also refreshes LabelImpresoraTiquet, which is derived from this field.
                    SendPropertyChanged("LabelImpresoraTiquet");
                }
            }
        }

        public int Total_FormatoTiquet
        {
            get { return total_FormatoTiquet; }
            set
            {
                if (total_FormatoTiquet != value)
                {
                    total_FormatoTiquet = value;
                    IsModified = true;
                    SendPropertyChanged("Total_FormatoTiquet");
                }
            }
        }

        public bool Total_ImprimirEtiqueta
        {
            get { return total_ImprimirEtiqueta; }
            set
            {
                if (total_ImprimirEtiqueta != value)
                {
                    total_ImprimirEtiqueta = value;
                    IsModified = true;
                    SendPropertyChanged("Total_ImprimirEtiqueta");
                }
            }
        }

        public short Total_ImpresoraEtiqueta
        {
            get { return total_ImpresoraEtiqueta; }
            set
            {
                if (total_ImpresoraEtiqueta != value)
                {
                    total_ImpresoraEtiqueta = value;
                    IsModified = true;
                    SendPropertyChanged("Total_ImpresoraEtiqueta");
                    // Also refreshes LabelImpresoraEtiquetaTotal, which is derived from this
                    // field.
                    SendPropertyChanged("LabelImpresoraEtiquetaTotal");
                }
            }
        }

        public int Total_FormatoEtiqueta
        {
            get { return total_FormatoEtiqueta; }
            set
            {
                if (total_FormatoEtiqueta != value)
                {
                    total_FormatoEtiqueta = value;
                    IsModified = true;
                    SendPropertyChanged("Total_FormatoEtiqueta");
                }
            }
        }

        /// <summary>
        /// Public route to the protected SendPropertyChanged, so outside code can ask bindings to
        /// refresh any property; it changes no field and leaves IsModified as it is.
        /// </summary>
        public void ReSendPropertyChanged(string property)
        {
            SendPropertyChanged(property);
        }

        public bool CobrarVenta
        {
            get { return cobrarVenta; }
            set
            {
                if (cobrarVenta != value)
                {
                    cobrarVenta = value;
                    IsModified = true;
                    SendPropertyChanged("CobrarVenta");
                }
            }
        }

        public bool AbrirCajon
        {
            get { return abrirCajon; }
            set
            {
                if (abrirCajon != value)
                {
                    abrirCajon = value;
                    IsModified = true;
                    SendPropertyChanged("AbrirCajon");
                }
            }
        }

        public short ZoomArticulos
        {
            get { return zoomArticulos; }
            set
            {
                if (zoomArticulos != value)
                {
                    zoomArticulos = value;
                    IsModified = true;
                    SendPropertyChanged("ZoomArticulos");
                }
            }
        }

        public int IdFamiliaPorDefecto
        {
            get { return idFamiliaPorDefecto; }
            set
            {
                if (idFamiliaPorDefecto != value)
                {
                    idFamiliaPorDefecto = value;
                    IsModified = true;
                    SendPropertyChanged("IdFamiliaPorDefecto");
                }
            }
        }

        public short PosicionDisplay
        {
            get { return posicionDisplay; }
            set
            {
                // There is no range check; any short is stored and marks the entity modified.
                if (posicionDisplay != value)
                {
                    posicionDisplay = value;
                    IsModified = true;
                    SendPropertyChanged("PosicionDisplay");
                }
            }
        }

        #endregion

        //
        // sobreescribe metodos base de entidad
        //
        #region sobreescribe metodos base de entidad

        public override void ClearState()
        {
            // Resets only the base flags; settings and descriptions keep their values.
            base.ClearState();
        }

        #endregion


        /// <summary>
        /// Plain flag with no notification; this class neither sets nor reads it.
        /// </summary>
        public bool AreDescripcionesLoaded { get; set; }

        string descripcionFamilia;
        public string DescripcionFamilia
        {
            get { return descripcionFamilia; }
            set
            {
                // Description setters notify but never touch IsModified, so filling them after a
                // load leaves the entity unmodified.
                if (descripcionFamilia != value)
                {
                    descripcionFamilia = value;
                    SendPropertyChanged("DescripcionFamilia");
                }
            }
        }

        string descripcionEtiquetaVenta;
        public string DescripcionEtiquetaVenta
        {
            get { return descripcionEtiquetaVenta; }
            set
            {
                if (descripcionEtiquetaVenta != value)
                {
                    descripcionEtiquetaVenta = value;
                    SendPropertyChanged("DescripcionEtiquetaVenta");
                }
            }
        }

        string descripcionEtiquetaTotal;
        public string DescripcionEtiquetaTotal
        {
            get { return descripcionEtiquetaTotal; }
            set
            {
                if (descripcionEtiquetaTotal != value)
                {
                    descripcionEtiquetaTotal = value;
                    SendPropertyChanged("DescripcionEtiquetaTotal");
                }
            }
        }

        string descripcionTiquetTotal;
        public string DescripcionTiquetTotal
        {
            get { return descripcionTiquetTotal; }
            set
            {
                if (descripcionTiquetTotal != value)
                {
                    descripcionTiquetTotal = value;
                    SendPropertyChanged("DescripcionTiquetTotal");
                }
            }
        }

        /// <summary>
        /// For example, venta_ImpresoraEtiqueta 2 returns the text for key sImpresoraEtiquetas,
        /// while 0 returns an empty string.
        /// </summary>
        public string LabelImpresoraEtiquetaVenta
        {
            get
            {
                if( venta_ImpresoraEtiqueta == 1 )
                    return Strings.Get("sImpresoraTiquets");
                if( venta_ImpresoraEtiqueta == 2 )
                    return Strings.Get("sImpresoraEtiquetas");
                return "";
            }
        }

        public string LabelImpresoraEtiquetaTotal
        {
            get
            {
                if (total_ImpresoraEtiqueta == 1)
                    return Strings.Get("sImpresoraTiquets");
                if (total_ImpresoraEtiqueta == 2)
                    return Strings.Get("sImpresoraEtiquetas");
                return "";
            }
        }

        public string LabelImpresoraTiquet
        {
            get
            {
                if (total_ImpresoraTiquet == 1)
                    return Strings.Get("sImpresoraTiquets");
                if (total_ImpresoraTiquet == 2)
                    return Strings.Get("sImpresoraEtiquetas");
                return "";
            }
        }

        public bool MostrarFamilias
        {
            get
            {
                // Only the self-service mode hides the family list; every other id, even an
                // unknown one, shows it.
                switch (IdTipoVenta)
                {
                    case MODO_AUTOSERVICIO:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool MostrarTecladoNumerico
        {
            get
            {
                // Same rule as MostrarFamilias: only self-service hides the numeric keypad.
                switch (IdTipoVenta)
                {
                    case MODO_AUTOSERVICIO:
                        return false;
                    default:
                        return true;
                }
            }
        }
        
        public void SetFamilia(Familia familia)
        {
            // familia must not be null. The id setter marks the entity modified only if the id
            // differs; the description setter never does.
            IdFamiliaPorDefecto = familia.IdFamilia;
            DescripcionFamilia = familia.Descripcion;
        }

        public void SetEtiquetaArticulo(PlantillaEtiqueta plantilla)
        {
            if (plantilla == null)
            {
                // A null template stores format 0 with an empty description, so 0 is the value
                // this class uses for no template.
                Venta_FormatoEtiqueta = 0;
                DescripcionEtiquetaVenta = "";
            }
            else
            {
                // The id and its shown description are updated together so they stay paired; each
                // raises its own PropertyChanged only if it differs.
                Venta_FormatoEtiqueta = plantilla.Id;
                DescripcionEtiquetaVenta = plantilla.Descripcion;
            }                        
        }

        public void SetEtiquetaTotal(PlantillaEtiqueta plantilla)
        {
            if (plantilla == null)
            {
                // Same null handling as SetEtiquetaArticulo, applied to the label printed at the
                // total.
                Total_FormatoEtiqueta = 0;
                DescripcionEtiquetaTotal = "";
            }
            else
            {
                Total_FormatoEtiqueta = plantilla.Id;
                DescripcionEtiquetaTotal = plantilla.Descripcion;
            }
        }

        public void SetTiquetTotal(PlantillaTiquet plantilla)
        {
            if (plantilla == null)
            {
                Total_FormatoTiquet = 0;
                DescripcionTiquetTotal = "";
            }
            else
            {
                // Ticket templates expose their id as IdPlantillaTiquet, unlike
                // PlantillaEtiqueta.Id.
                Total_FormatoTiquet = plantilla.IdPlantillaTiquet;
                DescripcionTiquetTotal = plantilla.Descripcion;
            }
        }
        /// <summary>
        /// Two modes count as the same view when mode id, default family, display position and zoom
        /// all match; null gives false.
        /// </summary>
        public bool IsSameVisualization(TipoVenta other)
        {
            if (other == null)
                return false;

            // Printing, drawer and payment settings are ignored. For example, two objects both in
            // mode 3 with family 12, display 0 and zoom 2 compare equal even if only one prints
            // tickets.
            return IdTipoVenta == other.IdTipoVenta &&
                    IdFamiliaPorDefecto == other.IdFamiliaPorDefecto &&
                    PosicionDisplay == other.PosicionDisplay &&
                    ZoomArticulos == other.ZoomArticulos;
        }

    }
}
