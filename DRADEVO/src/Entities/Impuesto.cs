/*
 * Tax entity with a description and up to three tax-type slots, each kept both as an id and as an
 * object reference. Setting the description or an id marks the entity modified and raises
 * notification. The TipoImpuesto references are plain properties, so assigning them does neither.
 */
namespace DRADEVO.Entities
{
	using DRADEVO.Base;

	public class Impuesto : EntidadSeleccionable
	{
		public int IdImpuesto { get; set; }

		private string descripcion;
		public string Descripcion
		{
			get
			{
				return descripcion;
			}
			set
			{
				if (descripcion != value)
				{
					descripcion = value;
					IsModified = true;
					SendPropertyChanged("Descripcion");
				}
			}
		}

		private int idTipoImpuesto1;
		public int IdTipoImpuesto1
		{
			get
			{
				return idTipoImpuesto1;
			}
			set
			{
				if (idTipoImpuesto1 != value)
				{
					idTipoImpuesto1 = value;
					IsModified = true;
					SendPropertyChanged("IdTipoImpuesto1");
				}
			}
		}

		private int idTipoImpuesto2;
		public int IdTipoImpuesto2
		{
			get
			{
				return idTipoImpuesto2;
			}
			set
			{
				if (idTipoImpuesto2 != value)
				{
					idTipoImpuesto2 = value;
					IsModified = true;
					SendPropertyChanged("IdTipoImpuesto2");
				}
			}
		}

		private int idTipoImpuesto3;
		public int IdTipoImpuesto3
		{
			get
			{
				return idTipoImpuesto3;
			}
			set
			{
				if (idTipoImpuesto3 != value)
				{
					idTipoImpuesto3 = value;
					IsModified = true;
					SendPropertyChanged("IdTipoImpuesto3");
				}
			}
		}

		/// <summary>
		/// Counts non-null references only. The ids are ignored, and nothing here keeps ids and
		/// references in step.
		/// </summary>
		public short NumeroTiposImpuesto
		{
			get
			{
				short numeroImpuestos = 0;
				if (TipoImpuesto1 != null)
				{
					numeroImpuestos++;
				}
				if (TipoImpuesto2 != null)
				{
					numeroImpuestos++;
				}
				if (TipoImpuesto3 != null)
				{
					numeroImpuestos++;
				}
				return numeroImpuestos;
			}
		}

		public TipoImpuesto TipoImpuesto1 { get; set; }
		public TipoImpuesto TipoImpuesto2 { get; set; }
		public TipoImpuesto TipoImpuesto3 { get; set; }

		/// <summary>
		/// Empty only when the description is empty and every assigned tax type is itself empty.
		/// Ids play no part.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if (string.IsNullOrEmpty(descripcion))
				{
					if (TipoImpuesto1 != null && !TipoImpuesto1.IsEmpty)
					{
						return false;
					}
					if (TipoImpuesto2 != null && !TipoImpuesto2.IsEmpty)
					{
						return false;
					}
					if (TipoImpuesto3 != null && !TipoImpuesto3.IsEmpty)
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}
	}
}
