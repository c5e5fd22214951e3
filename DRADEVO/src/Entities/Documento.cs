/*
 * Sales document entity serialized as a data contract: header fields, totals, currency and change
 * data, plus editable collections of lines, payment methods and taxes, each paired with a list of
 * deleted ids. Most persistent setters act only when the value changes, then set IsModified and
 * raise change notifications for the property and for each display label computed from it. The
 * Label properties format totals with the currency's mask and fall back to fixed numeric formats
 * when no currency is set. Icon and brush properties pick application resources by document type,
 * and the Hay methods combine dirty state from the header and child collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    [DataContract]
    public class Documento : Entidad
    {
        #region Constantes

        public const int ID_DOCUMENTO_VISTA_PREVIA = -10000000;

        #endregion



        #region Atributos & Propiedades

        /// <summary>
        /// The child collections are created once in the constructor and exposed through
        /// getter-only properties, so callers add and remove items in place and bindings keep the
        /// same instance.
        /// </summary>
        private ObservableCollection<LineaDocumento> lineas;
        /// <summary>
        /// Ids of removed lines are kept apart from Lineas so HayLineasBorradas can still report a
        /// deletion after the item has left the collection; the payment and tax lists below follow
        /// the same rule.
        /// </summary>
        private List<int> lineasBorradas;
        private ObservableCollection<MedioPagoDocumento> mediosPago;
        private List<int> mediosPagoBorrados;
        private ObservableCollection<ImpuestoDocumento> impuestos;
        private List<int> impuestosBorrados;
        /// <summary>
        /// Backing fields for the four totals; each setter also refreshes the Label texts derived
        /// from its value.
        /// </summary>
        private decimal totalBruto;
        private decimal totalDescuento;
        private decimal totalImpuestos;
        private decimal totalNeto;
        private decimal porcentajeDescuento;
        private decimal importeCambio;
        private int idMonedaCambio;
        private decimal cotizacionCambio;
        private Moneda moneda;
        private Usuario vendedor;
        private Seccion mostrador;
        private Cliente contacto;
        private DateTime fecha;
        private int hora;
        private Guid idArqueo;
        private int idUsuario;
        private int idContacto;
        private int idMoneda;
        private int numero;
        private int idSeccion;
        private int numeroTerminal;
        private int idPlantilla;
        private int tipoDocumento;
        private bool isLocal;
        private bool isSincronizado;
        private short numCopias;
        private Guid idBalanza;
        private bool modoTraining;
        private bool isCancelado;
        private string serie;
        private int numeroSerie;


        #region Propiedades Persistentes

        /// <summary>
        /// Auto-property: assigning it neither sets IsModified nor notifies bindings.
        /// </summary>
        [DataMember]
        public int IdDocumento { get; set; } //Identificador del documento

        [DataMember]
        public Guid IdGlobal { get; set; } //Identificador del documento

        /// <summary>
        /// Unlike most persistent setters this one does not set IsModified; it refreshes Color and
        /// Imagen, which are chosen from the type.
        /// </summary>
        [DataMember]
        public int TipoDocumento
        {
            get { return tipoDocumento; }
            set
            {
                if (tipoDocumento != value)
                {
                    tipoDocumento = value;
                    this.SendPropertyChanged("Color");
                    this.SendPropertyChanged("Imagen");
                    this.SendPropertyChanged("TipoDocumento");
                }
            }
        }

        /// <summary>
        /// Pattern shared by the persistent setters below: an equal value is ignored, so assigning
        /// the same value neither marks the document modified nor raises a notification.
        /// </summary>
        [DataMember]
        public int IdSeccion
        {
            get { return idSeccion; }
            set
            {
                if (idSeccion != value)
                {
                    idSeccion = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdSeccion");
                }
            }
        }

        [DataMember]
        public int NumeroTerminal
        {
            get { return numeroTerminal; }
            set
            {
                if (numeroTerminal != value)
                {
                    numeroTerminal = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("NumeroTerminal");
                }
            }
        }

        [DataMember]
        public int Numero
        {
            get { return numero; }
            set
            {
                if (numero != value)
                {
                    numero = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Numero");
                }
            }
        }

        [DataMember]
        public int IdUsuario
        {
            get { return idUsuario; }
            set
            {
                if (idUsuario != value)
                {
                    idUsuario = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdUsuario");
                }
            }
        }

        [DataMember]
        public int IdContacto
        {
            get { return idContacto; }
            set
            {
                if (idContacto != value)
                {
                    idContacto = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdContacto");
                }
            }
        }

        [DataMember]
        public Guid IdArqueo
        {
            get { return idArqueo; }
            set
            {
                if (idArqueo != value)
                {
                    idArqueo = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdArqueo");
                }
            }
        }

        [DataMember]
        public int IdMoneda
        {
            get { return idMoneda; }
            set
            {
                if (idMoneda != value)
                {
                    idMoneda = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdMoneda");
                }
            }
        }

        [DataMember]
        public DateTime Fecha
        {
            get { return fecha; }
            set
            {
                if (fecha != value)
                {
                    fecha = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Fecha");
                }
            }
        }

        [DataMember]
        public int Hora
        {
            get { return hora; }
            set
            {
                if (hora != value)
                {
                    hora = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Hora");
                }
            }
        }

        /// <summary>
        /// Auto-property, so a change is not tracked by IsModified; IsFinalizado, IdDocumentoAbono
        /// and IdRegistroEntrada below behave the same way.
        /// </summary>
        [DataMember]
        public bool ImpuestosIncluidos { get; set; } //Indica si el documento es de impuestos incluidos al momento

        /// <summary>
        /// Also refreshes LabelPorcentajeDescuento, which shows the value with its sign inverted.
        /// </summary>
        [DataMember]
        public decimal PorcentajeDescuento
        {
            get { return porcentajeDescuento; }
            set
            {
                if (porcentajeDescuento != value)
                {
                    porcentajeDescuento = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("PorcentajeDescuento");
                    this.SendPropertyChanged("LabelPorcentajeDescuento");
                }
            }
        }

        /// <summary>
        /// LabelBaseImponible is refreshed too because it is TotalBruto minus TotalDescuento.
        /// </summary>
        [DataMember]
        public decimal TotalBruto
        {
            get { return totalBruto; }
            set
            {
                if (totalBruto != value)
                {
                    totalBruto = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("TotalBruto");
                    this.SendPropertyChanged("LabelTotalBruto");
                    this.SendPropertyChanged("LabelTotalBrutoSinIniciales");
                    this.SendPropertyChanged("LabelBaseImponible");
                }
            }
        }

        /// <summary>
        /// Refreshes LabelBaseImponible as well, for the same subtraction.
        /// </summary>
        [DataMember]
        public decimal TotalDescuento
        {
            get { return totalDescuento; }
            set
            {
                if (totalDescuento != value)
                {
                    totalDescuento = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("TotalDescuento");
                    this.SendPropertyChanged("LabelTotalDescuento");
                    this.SendPropertyChanged("LabelTotalDescuentoSinIniciales");
                    this.SendPropertyChanged("LabelBaseImponible");
                }
            }
        }

        [DataMember]
        public decimal TotalImpuestos
        {
            get { return totalImpuestos; }
            set
            {
                if (totalImpuestos != value)
                {
                    totalImpuestos = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("TotalImpuestos");
                    this.SendPropertyChanged("LabelTotalImpuestos");
                    this.SendPropertyChanged("LabelTotalImpuestosSinIniciales");
                }
            }
        }

        [DataMember]
        public decimal TotalNeto
        {
            get { return totalNeto; }
            set
            {
                if (totalNeto != value)
                {
                    totalNeto = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("TotalNeto");
                    this.SendPropertyChanged("LabelTotalNeto");
                    this.SendPropertyChanged("LabelTotalNetoSinIniciales");
                }
            }
        }

        /// <summary>
        /// Refreshes both change labels; LabelImporteCambio shows this amount negated and
        /// LabelImporteCambioSinIniciales shows it as stored.
        /// </summary>
        [DataMember]
        public decimal ImporteCambio
        {
            get { return importeCambio; }
            set
            {
                if (importeCambio != value)
                {
                    importeCambio = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("ImporteCambio");
                    this.SendPropertyChanged("LabelImporteCambio");
                    this.SendPropertyChanged("LabelImporteCambioSinIniciales");
                }
            }
        }

        /// <summary>
        /// Compared with IdMoneda in TieneCambioEnOtraMoneda to tell whether the change is given in
        /// another currency.
        /// </summary>
        [DataMember]
        public int IdMonedaCambio
        {
            get { return idMonedaCambio; }
            set
            {
                if (idMonedaCambio != value)
                {
                    idMonedaCambio = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdMonedaCambio");
                }
            }
        }

        [DataMember]
        public decimal CotizacionCambio
        {
            get { return cotizacionCambio; }
            set
            {
                if (cotizacionCambio != value)
                {
                    cotizacionCambio = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("CotizacionCambio");
                }
            }
        }

        [DataMember]
        public bool IsFinalizado { get; set; }   //Indica si el documento se ha finalizado

        [DataMember]
        public int IdDocumentoAbono { get; set; }   //Indica la id del documento a abonar en caso de que no sea cero

        [DataMember]
        public Guid IdRegistroEntrada { get; set; }

        [DataMember]
        public int IdPlantilla
        {
            get { return idPlantilla; }
            set
            {
                if (idPlantilla != value)
                {
                    idPlantilla = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdPlantilla");
                }
            }
        }

        /// <summary>
        /// Also refreshes ImagenDesconexion, which returns an icon only while this is true.
        /// </summary>
        [DataMember]
        public bool IsLocal
        {
            get { return isLocal; }
            set
            {
                if (isLocal != value)
                {
                    isLocal = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("ImagenDesconexion");
                    this.SendPropertyChanged("IsLocal");
                }
            }
        }

        [DataMember]
        public bool IsSincronizado
        {
            get { return isSincronizado; }
            set
            {
                if (isSincronizado != value)
                {
                    isSincronizado = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IsSincronizado");
                }
            }
        }

        [DataMember]
        public short NumCopias
        {
            get { return numCopias; }
            set
            {
                if (numCopias != value)
                {
                    numCopias = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("NumCopias");
                }
            }
        }

        [DataMember]
        public Guid IdBalanza
        {
            get { return idBalanza; }
            set
            {
                if (idBalanza != value)
                {
                    idBalanza = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdBalanza");
                }
            }
        }

        [DataMember]
        public bool ModoTraining
        {
            get { return modoTraining; }
            set
            {
                if (modoTraining != value)
                {
                    modoTraining = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("ModoTraining");
                }
            }
        }

        /// <summary>
        /// Notifies but does not set IsModified, so changing only this value does not make
        /// HayModificaciones return true.
        /// </summary>
        [DataMember]
        public bool IsCancelado
        {
            get { return isCancelado; }
            set
            {
                if (isCancelado != value)
                {
                    isCancelado = value;
                    this.SendPropertyChanged("IsCancelado");
                }
            }
        }

        /// <summary>
        /// String != compares text, so assigning an equal string with a different reference is
        /// ignored.
        /// </summary>
        [DataMember]
        public string Serie
        {
            get { return serie; }
            set
            {
                if (serie != value)
                {
                    serie = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Serie");
                }
            }
        }

        [DataMember]
        public int NumeroSerie
        {
            get { return numeroSerie; }
            set
            {
                if (numeroSerie != value)
                {
                    numeroSerie = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("NumeroSerie");
                }
            }
        }

        #endregion



        #region Propiedades NO Persistentes
        /// <summary>
        /// Only lines are counted: a document with payments or taxes but no lines is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.Lineas.Count == 0; }
        }

        public bool IsLoadedOnLine { get; set; }

        public ObservableCollection<LineaDocumento> Lineas
        {
            get { return lineas; }
        }

        public List<int> LineasBorradas
        {
            get { return lineasBorradas; }
        }

        public ObservableCollection<MedioPagoDocumento> MediosPago
        {
            get { return mediosPago; }
        }

        public List<int> MediosPagoBorrados
        {
            get { return mediosPagoBorrados; }
        }

        public ObservableCollection<ImpuestoDocumento> Impuestos
        {
            get { return impuestos; }         
        }
        /// <summary>
        /// Linear search that returns the first tax whose IdTipoImpuesto matches, or null when none
        /// does; later duplicates are never reached.
        /// </summary>
        public ImpuestoDocumento GetImpuestoByTipoImpuesto(int idTipoImpuesto)
        {
            foreach (ImpuestoDocumento imp in impuestos)
            {
                if (imp.IdTipoImpuesto == idTipoImpuesto)
                    return imp;
            }
            return null;
        }

        public List<int> ImpuestosBorrados
        {
            get { return impuestosBorrados; }
        }

        /// <summary>
        /// Not persistent; only the id in IdMoneda is serialized. Changing it refreshes the four
        /// labels that take their mask from it with GetMascara(false, true).
        /// </summary>
        public Moneda Moneda
        {
            get { return moneda; }
            set
            {
                if (moneda != value)
                {
                    moneda = value;
                    this.SendPropertyChanged("Moneda");
                    this.SendPropertyChanged("LabelTotalBruto");
                    this.SendPropertyChanged("LabelTotalDescuento");
                    this.SendPropertyChanged("LabelTotalImpuestos");
                    this.SendPropertyChanged("LabelTotalNeto");
                }
            }
        }

        /// <summary>
        /// Notifies on every assignment, even when the same user is set again.
        /// </summary>
        public Usuario Vendedor
        {
            get { return vendedor; }
            set
            {
                vendedor = value;
                this.SendPropertyChanged("Vendedor");
            }
        }

        /// <summary>
        /// Stores only the object; IdContacto is a separate persistent field and is not updated
        /// here.
        /// </summary>
        public Cliente Contacto
        {
            get { return contacto; }
            set
            {
                if (contacto != value)
                {
                    contacto = value;
                    this.SendPropertyChanged("Contacto");
                }
            }
        }

        /// <summary>
        /// Holds the object only; the persistent IdSeccion is left as it is.
        /// </summary>
        public Seccion Mostrador
        {
            get { return mostrador; }
            set
            {
                if (mostrador != value)
                {
                    mostrador = value;
                    this.SendPropertyChanged("Mostrador");
                }
            }
        }

        /// <summary>
        /// Auto-property without notification; the change labels read it each time they are
        /// evaluated.
        /// </summary>
        public Moneda MonedaCambio { get; set; }

        /// <summary>
        /// Formats Numero through HelperString.FillTextWithCharacter with fill text "0" and length
        /// 8.
        /// </summary>
        public string LabelNumero
        {
            get { return HelperString.FillTextWithCharacter(this.Numero.ToString(), "0", 8); }
        }

        /// <summary>
        /// With a currency the mask from GetMascara(false, true) is used; without one "#0" shows no
        /// decimals, e.g. 12.4 gives "12".
        /// </summary>
        public string LabelTotalBruto
        {
            get
            {
                if (this.Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, true);
                    return this.TotalBruto.ToString(mascara);
                }
                else
                {
                    return this.TotalBruto.ToString("#0");
                }

            }
        }

        /// <summary>
        /// The SinIniciales labels differ from their partners only in passing false as the second
        /// GetMascara argument; the no-currency fallback is the same.
        /// </summary>
        public string LabelTotalBrutoSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, false);
                    return TotalBruto.ToString(mascara);
                }
                else
                {
                    return this.TotalBruto.ToString("#0");
                }

            }
        }

        /// <summary>
        /// A positive value is a discount shown with a minus and a negative one a surcharge shown
        /// with a plus: 12.5 gives "-12.5%", -5 gives "+5%", and 0 gives an empty string.
        /// </summary>
        public string LabelPorcentajeDescuento
        {
            get
            {
                if (this.PorcentajeDescuento > 0)
                    return "-" + this.PorcentajeDescuento.ToString("0.##") + "%";
                else if (this.PorcentajeDescuento < 0)
                    return "+" + Math.Abs(this.PorcentajeDescuento).ToString("0.##") + "%";
                else
                    return "";
            }
        }

        /// <summary>
        /// Same sign inversion as the percentage when a currency is set, with an empty string for
        /// zero; without a currency the raw value is shown through "#0" with no sign inversion,
        /// e.g. 5 gives "5".
        /// </summary>
        public string LabelTotalDescuento
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, true);
                    if (this.TotalDescuento > 0)
                        return "-" + this.TotalDescuento.ToString(mascara);
                    else if (this.TotalDescuento < 0)
                        return "+" + Math.Abs(this.TotalDescuento).ToString(mascara);
                    else
                        return "";
                }
                else
                {
                    return this.TotalDescuento.ToString("#0");
                }
            }
        }

        /// <summary>
        /// The no-currency fallback here is "#", which prints nothing for zero: 0 gives "" and 7
        /// gives "7".
        /// </summary>
        public string LabelTotalDescuentoSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, false);
                    if (this.TotalDescuento > 0)
                        return "-" + this.TotalDescuento.ToString(mascara);
                    else if (this.TotalDescuento < 0)
                        return "+" + Math.Abs(this.TotalDescuento).ToString(mascara);
                    else
                        return "";
                }
                else
                {
                    return this.TotalDescuento.ToString("#");
                }
            }
        }

        public string LabelTotalImpuestos
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, true);
                    return this.TotalImpuestos.ToString(mascara);
                }
                else
                {
                    return this.TotalImpuestos.ToString("#0");
                }

            }
        }

        public string LabelTotalImpuestosSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, false);
                    return this.TotalImpuestos.ToString(mascara);
                }
                else
                {
                    return this.TotalImpuestos.ToString("#0");
                }

            }
        }

        /// <summary>
        /// Shows TotalNeto as stored; nothing here recomputes it from the other totals.
        /// </summary>
        public string LabelTotalNeto
        {
            get
            {
                if (this.Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, true);
                    return this.TotalNeto.ToString(mascara);
                }
                else
                {
                    return this.TotalNeto.ToString("#0");
                }

            }
        }

        public string LabelTotalNetoSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, false);
                    return this.TotalNeto.ToString(mascara);
                }
                else
                {
                    return this.TotalNeto.ToString("#0");
                }

            }
        }

        public string LabelMostrador { get; set; }

        /// <summary>
        /// The amount is negated before formatting and the mask comes from MonedaCambio, not
        /// Moneda: ImporteCambio -2.5 is formatted as 2.5, and without MonedaCambio 3 gives "-3".
        /// </summary>
        public string LabelImporteCambio
        {
            get
            {
                decimal importe = -ImporteCambio;
                if (this.MonedaCambio != null)
                {
                    string mascara = MonedaCambio.GetMascara(false, true);
                    return importe.ToString(mascara);
                }
                else
                {
                    return importe.ToString("#0");
                }
            }
        }

        /// <summary>
        /// Not negated, so the same amount appears with opposite signs in the two change labels;
        /// without MonedaCambio 3 gives "3".
        /// </summary>
        public string LabelImporteCambioSinIniciales
        {
            get
            {
                if (MonedaCambio != null)
                {
                    string mascara = MonedaCambio.GetMascara(false, false);
                    return this.ImporteCambio.ToString(mascara);
                }
                else
                {
                    return this.ImporteCambio.ToString("#0");
                }
            }
        }

        /// <summary>
        /// Taxable base is bruto minus descuento, e.g. 100 and 10 give 90, shown as "90.00" when no
        /// currency is set.
        /// </summary>
        public string LabelBaseImponible
        {
            get
            {
                decimal baseImponible = TotalBruto - TotalDescuento;

                if (this.Moneda != null)
                {
                    string mascara = this.Moneda.GetMascara(false, true);
                    return baseImponible.ToString(mascara);
                }
                else
                {
                    return baseImponible.ToString("#0.00");
                }
            }
        }

        /// <summary>
        /// Tickets and invoices share one icon, orders and quotes another; any other type gives
        /// null, and so does a missing resource, since TryFindResource then returns null.
        /// </summary>
        public BitmapImage Imagen
        {
            get
            {
                BitmapImage logo = null;

                switch (this.TipoDocumento)
                {
                    case (int)Constantes.TiposDocumentos.TICKET:
                    case (int)Constantes.TiposDocumentos.FACTURA:
                        logo = (BitmapImage)Application.Current.TryFindResource("Img_IconoTicket");
                        break;

                    case (int)Constantes.TiposDocumentos.PEDIDO:
                    case (int)Constantes.TiposDocumentos.PRESUPUESTO:
                        logo = (BitmapImage)Application.Current.TryFindResource("Img_IconoEtiqueta");
                        break;
                    default:
                        logo = null;
                        break;
                }

                return logo;
            }
        }

        /// <summary>
        /// Same grouping of types as Imagen, returning a brush resource; other types give null.
        /// </summary>
        public Brush Color
        {
            get
            {
                Brush color = null;

                switch (this.TipoDocumento)
                {
                    case (int)Constantes.TiposDocumentos.TICKET:
                    case (int)Constantes.TiposDocumentos.FACTURA:
                        color = (Brush)Application.Current.TryFindResource("Magenta50");
                        break;

                    case (int)Constantes.TiposDocumentos.PEDIDO:
                    case (int)Constantes.TiposDocumentos.PRESUPUESTO:
                        color = (Brush)Application.Current.TryFindResource("Naranja50");
                        break;

                    default:
                        color = null;
                        break;
                }

                return color;
            }
        }

        /// <summary>
        /// Null unless IsLocal is true.
        /// </summary>
        public BitmapImage ImagenDesconexion
        {
            get
            {
                BitmapImage imagen = null;
                if (this.IsLocal)
                {
                    imagen = (BitmapImage)Application.Current.TryFindResource("Img_CercleFail");
                }
                return imagen;
            }
        }

        /// <summary>
        /// Covers the header flag, lines and payment methods; tax changes are checked only by
        /// HayImpuestosModificados and HayImpuestosBorrados, which this method does not call.
        /// </summary>
        public bool HayModificaciones()
        {
            if (this.IsModified || this.HayLineasModificadas() || this.HayLineasBorradas() || HayMediosPagoModificados() || HayMediosPagoBorrados())
                return true;
            else
                return false;
        }

        /// <summary>
        /// IsNew counts as a change, so a freshly added line makes this true even before any edit.
        /// </summary>
        public bool HayLineasModificadas()
        {
            foreach (LineaDocumento linea in this.Lineas)
            {
                if (linea.IsModified || linea.IsNew)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HayLineasBorradas()
        {
            return LineasBorradas.Count > 0;
        }

        public bool HayMediosPagoModificados()
        {
            foreach (MedioPagoDocumento medioPago in MediosPago)
            {
                if (medioPago.IsModified || medioPago.IsNew)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HayMediosPagoBorrados()
        {
            return MediosPagoBorrados.Count > 0;
        }

        /// <summary>
        /// Same test as for lines, applied to the taxes; it is only reached through direct calls.
        /// </summary>
        public bool HayImpuestosModificados()
        {
            foreach (ImpuestoDocumento impuesto in Impuestos)
            {
                if (impuesto.IsModified || impuesto.IsNew)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HayImpuestosBorrados()
        {
            return impuestosBorrados.Count > 0;
        }

        /// <summary>
        /// A negative percentage, shown as a surcharge, also counts as a discount here.
        /// </summary>
        public bool HayDescuento
        {
            get { return this.PorcentajeDescuento != 0; }
        }

        /// <summary>
        /// With no currency set this returns true whatever the payments are; otherwise true when
        /// any payment's IdMoneda differs from the document's IdMoneda, and false for an empty
        /// list.
        /// </summary>
        public bool TieneMediosPagoConOtrasMonedas
        {
            get
            {
                if (this.Moneda == null)
                    return true;
                foreach (MedioPagoDocumento mp in this.MediosPago)
                {

                    if (mp.IdMoneda != this.IdMoneda)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True only when there is a change amount and its currency id differs from the document's;
        /// zero change is never in another currency.
        /// </summary>
        public bool TieneCambioEnOtraMoneda
        {
            get
            {
                if (this.ImporteCambio != 0 && this.IdMonedaCambio != this.IdMoneda)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True when any tax has no TipoImpuesto object attached; an empty tax list gives false.
        /// </summary>
        public bool TieneImpuestosSinReferencia()
        {
            foreach (ImpuestoDocumento imp in this.Impuestos)
            {
                if (imp.TipoImpuesto == null)
                    return true;
            }
            return false;
        }
        #endregion

        #endregion



        #region Constructores

        /// <summary>
        /// The only place the collections and deleted-id lists are created, so the getters return
        /// these same instances for the object's whole life.
        /// </summary>
        public Documento()
        {
            lineas = new ObservableCollection<LineaDocumento>();
            lineasBorradas = new List<int>();

            mediosPago = new ObservableCollection<MedioPagoDocumento>();
            mediosPagoBorrados = new List<int>();

            impuestos = new ObservableCollection<ImpuestoDocumento>();
            impuestosBorrados = new List<int>();
        }


        #endregion
    }
}
