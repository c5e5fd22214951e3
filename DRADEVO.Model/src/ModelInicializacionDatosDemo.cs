using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	/// <summary>
	/// Seeds demo sections and items from the given families, reporting progress and always raising
	/// the completion event, with false if any step throws.
	/// </summary>
	public class ModelInicializacionDatosDemo : ModelInicializacionBase, IModelInicializacionDatosDemo
	{
		#region IModelInicializacionBase interface
		/// <summary>
		/// Returns at once; the work runs on a thread-pool thread, so progress and completion
		/// events arrive off the UI thread.
		/// </summary>
		public void InicializarAsync(IList<Familia> familias)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(Inicializar, familias);
		}

		private void Inicializar(object input)
		{
			IList<Familia> familias = (IList<Familia>)input;
			InsertarArticulosDemostracion(familias);
		}
		#endregion

		public void InsertarArticulosDemostracion(IList<Familia> familias)
		{
			bool isOk = false;

			try
			{
				// A null or empty list inserts nothing but still reports 100/100 and completes as
				// successful.
				if (familias != null && familias.Count > 0)
				{
					Sistema sistema = ServiceSistema.GetSistema();
					
					// Maps each family group to its section id, and each group to the next
					// position for a family inside that section.
					var dictGruposFamilias = new Dictionary<string, int>();
					var dictItems = new Dictionary<string, int>();
					int numReg = 0;
					
					foreach (Familia familia in familias)
					{
						// Convertir los 'grupos de familia' a secciones
						int idSeccion;
						if (!dictGruposFamilias.ContainsKey(familia.GrupoFamilias))
						{
							// Only the very first family creates its section by renaming the
							// terminal's default section; every later new group inserts a fresh
							// section.
							idSeccion = CrearSeccionGrupoFamilias(familia.GrupoFamilias, numReg == 0);
							dictGruposFamilias.Add(familia.GrupoFamilias, idSeccion);
							dictItems.Add(familia.GrupoFamilias, 0);
						}
						else
						{
							idSeccion = dictGruposFamilias[familia.GrupoFamilias];
						}

						// Positions restart at 0 in each group: groups A, A, B give positions 0,
						// 1, 0.
						familia.Posicion = dictItems[familia.GrupoFamilias];
						dictItems[familia.GrupoFamilias]++;

						familia.IdGlobal = Guid.NewGuid();
						// Codes follow overall order across all groups, starting at "1".
						familia.Codigo = (numReg + 1).ToString();

						List<Articulo> articulos = GestorData.LoadArticulosFamilia(familia.IdFamilia);

						int pos = 0;

						foreach (Articulo articulo in articulos)
						{
							articulo.Posicion = pos;
							articulo.IdGlobal = Guid.NewGuid();
							articulo.IdImpuestoVenta = sistema.IdImpuestoDefecto;
							articulo.IdImpuestoTakeAway = sistema.IdImpuestoDefecto;
							articulo.Codigo = articulo.IdArticulo.ToString();

							articulo.TipoEtiqueta = Articulo.TIPOETIQUETA_DEFECTO;
							pos++;
						}

						ServiceInicializacion.InsertArticulosFamilia(idSeccion, familia, articulos);

						numReg++;

                        // Progress is reported as families done over total, e.g. 3 of 12.
                        SendOnProgress(numReg, familias.Count);
                    }
				}

                // This final 100/100 is sent even when the loop already reached the total.
                SendOnProgress(100,100);

                isOk = true;
			}
			catch (Exception e)
			{
				ShowMessageError(e);
			}
			finally
			{
				SendOnInicializacionCompleted(isOk);
			}
		}

		private int CrearSeccionGrupoFamilias(string grupoFamilias, bool asignarSeccionDefecto)
		{
			int idSeccion = 0;
			string nombre = "";

			// Only these four plural group names get a singular section name; any other group name
			// is used unchanged.
			switch (grupoFamilias.ToLower())
			{
				case "carnicerías": nombre = "Carnicería"; break;
				case "fruterías": nombre = "Frutería"; break;
				case "panaderías": nombre = "Panadería"; break;
				case "pescaderías": nombre = "Pescadería"; break;
				default: nombre = grupoFamilias; break;
			}

			if (asignarSeccionDefecto)
			{
				idSeccion = ServiceSistema.GetIdSeccionDefectoTerminal();
				ServiceInicializacion.UpdateNombreSeccion(idSeccion, nombre);
			}
			else
			{
				Tarifa tarifa = ServiceSistema.GetTarifaDefectoMostrador();
				var sec = new Seccion();
				sec.IsNew = true;
				// With no default counter rate the section is stored with rate id 0.
				sec.IdTarifa = tarifa != null ? tarifa.IdTarifa : 0;
				sec.Nombre = nombre;
				IDataServiceArticulo serviceArticulo = Container.Instance.Get<IDataServiceArticulo>();
				sec.Codigo = serviceArticulo.GetNextCodigoSeccion();
				ServiceInicializacion.InsertSeccion(sec);
				// Relies on InsertSeccion filling IdSeccion on the object it was given.
				idSeccion = sec.IdSeccion;
			}

			return idSeccion;
		}		
	}
}
