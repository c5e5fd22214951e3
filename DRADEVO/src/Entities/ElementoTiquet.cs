/*
 * Describes one element of a ticket template: which block it prints, its position, a related id,
 * free text, and bold and alignment settings. The tracked setters act only when the value actually
 * changes; they then set IsModified and raise a change notification, so the element counts as
 * changed for save checks only after a real edit. GetDescripcion turns a type code into its
 * localized caption.
 */
using DRADEVO.Base;

namespace DRADEVO.Entities
{
	public class ElementoTiquet : Entidad, IPosicionable
	{
		/// <summary>
		/// The type codes 1 to 9 are stored in TipoElemento, and GetDescripcion maps each one to a
		/// caption.
		/// </summary>
		public const short TIPO_CABECERA_EMPRESA = 1;
		public const short TIPO_FECHA_NUMERO = 2;
		public const short TIPO_LINEAS = 3;
		public const short TIPO_TOTAL = 4;
		public const short TIPO_DESGLOSE_IMPUESTOS = 5;
		public const short TIPO_VENDEDOR = 6;
		public const short TIPO_MEDIOSPAGO = 7;
		public const short TIPO_CODIGOBARRAS = 8;
		public const short TIPO_TEXTOLIBRE = 9;


		/// <summary>
		/// These two ids are plain auto-properties, so assigning them neither sets IsModified nor
		/// sends a notification.
		/// </summary>
		public int IdElemento { get; set;}
		public int IdPlantillaTiquet { get; set; }
		private short tipoCampo;
		public short TipoElemento
		{
			get { return tipoCampo; }
			set
			{
				if (tipoCampo != value)
				{
					tipoCampo = value;
					IsModified = true;
					SendPropertyChanged("TipoCampo");
				}
			}
		}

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
					IsModified = true;
					SendPropertyChanged("Posicion");
				}
			}
		}

		private int idRelacionado;
		public int IdRelacionado
		{
			get
			{
				return idRelacionado;
			}
			set
			{
				if (idRelacionado != value)
				{
					idRelacionado = value;
					IsModified = true;
					SendPropertyChanged("IdRelacionado");
				}
			}
		}

		private string valorTexto;
		public string ValorTexto
		{
			get
			{
				return valorTexto;
			}
			set
			{
				if (valorTexto != value)
				{
					valorTexto = value;
					IsModified = true;
					SendPropertyChanged("ValorTexto");
				}
			}
		}

		private bool isBold;
		public bool IsBold
		{
			get
			{
				return isBold;
			}
			set
			{
				if (isBold != value)
				{
					isBold = value;
					IsModified = true;
					SendPropertyChanged("IsBold");
				}
			}
		}

		private short textAlignment;
		public short TextAlignment
		{
			get
			{
				return textAlignment;
			}
			set
			{
				if (textAlignment != value)
				{
					textAlignment = value;
					IsModified = true;
					SendPropertyChanged("TextAlignment");
				}
			}
		}

		public static string GetDescripcion(int tipoElemento)
		{
			switch (tipoElemento)
			{
				case TIPO_CABECERA_EMPRESA: return Recursos.Strings.Get("sCabeceraDatosEmpresa");
				case TIPO_FECHA_NUMERO: return Recursos.Strings.Get("sNumeroFechaYHora");
				case TIPO_LINEAS: return Recursos.Strings.Get("sLineasTiquet");
				case TIPO_TOTAL: return Recursos.Strings.Get("sTotalTiquet");
				case TIPO_DESGLOSE_IMPUESTOS: return Recursos.Strings.Get("sDetalleImpuestos");
				case TIPO_VENDEDOR: return Recursos.Strings.Get("sInformacionVendedor");
				case TIPO_MEDIOSPAGO: return Recursos.Strings.Get("sMediosPago");
				case TIPO_CODIGOBARRAS: return Recursos.Strings.Get("sCodigoBarras");
				case TIPO_TEXTOLIBRE: return Recursos.Strings.Get("sTextoLibre");
				// Any code outside 1 to 9, such as 0, gets an empty description rather than an
				// error.
				default: return "";
			}
		}

		public string Descripcion
		{
			get
			{
				return GetDescripcion(TipoElemento);
			}

		}

		private string descripcionAuxiliar;

		/// <summary>
		/// This setter notifies on every assignment but never sets IsModified, so changing it alone
		/// does not mark the element as needing a save.
		/// </summary>
		public string DescripcionAuxiliar
		{
			get { return descripcionAuxiliar; }
			set { descripcionAuxiliar = value; SendPropertyChanged("DescripcionAuxiliar"); }
		}

	}
}
