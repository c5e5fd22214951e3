/*
 * Holds the sales permissions, which Sistema stores as one 30-character string of '0'/'1' flags;
 * each constant below is a character position. Load reads positions 0 to 5 into the dictionary,
 * and SetPermiso changes them and marks the model modified. GuardarCambios writes a rebuilt string
 * back only after a change. Load must run first: before it, the dictionary is empty, so GetPermiso
 * returns false and SetPermiso does nothing.
 */
using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Model {
	public class ModelPermisosVenta {
		public const int VenderPesadosComoNoPesados		= 0;
		public const int VenderNoPesadosComoPesados		= 1;
		public const int VenderArticulosVarios			= 2;
		public const int FijarPrecioVenta				= 3;
		public const int EntrarPLU						= 4;
		public const int EntrarCodigo					= 5;


		private Dictionary<int, bool> permisos;
		
		private bool isModified = false;

		
		public ModelPermisosVenta() {
			permisos = new Dictionary<int, bool>();
		}

		/// <summary>
		/// Carga los permisos de venta en el campo Permisos_venta de Sistema
		/// </summary>
		public void Load() {
			IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
			
			DRADEVO.Entities.Sistema sistema = service.GetSistema();
			// Normalizing guarantees that indexes 0 to 5 exist. For example, "11" is padded with
			// '0' to length 30, which makes the first two permissions true and the rest false.
			// Null gives all false.
			string permisosVenta = NormalizarA30Caracteres(sistema.PermisosVenta);
			
			// Cleared first so that a second Load does not fail on duplicate keys in Add.
			permisos.Clear();

			//Asignamos los valores de base de datos al array asociativo
			int i = VenderPesadosComoNoPesados;
			permisos.Add(i, (permisosVenta[i] == '1'));

			i = VenderNoPesadosComoPesados;
			permisos.Add(i, (permisosVenta[i] == '1'));

			i = VenderArticulosVarios;
			permisos.Add(i, (permisosVenta[i] == '1'));

			i = FijarPrecioVenta;
			permisos.Add(i, (permisosVenta[i] == '1'));

			i = EntrarPLU;
			permisos.Add(i, (permisosVenta[i] == '1'));

			i = EntrarCodigo;
			permisos.Add(i, (permisosVenta[i] == '1'));

			isModified = false;	//Acabamos de cargar los cambios
		}
		
		public bool GetPermiso(int id) {
			// Unknown ids read as false instead of throwing.
			return permisos.ContainsKey(id) && permisos[id];
		}

		public void SetPermiso(int id, bool value) {
			// Ids that Load did not add are ignored and do not set isModified.
			if(permisos.ContainsKey(id)) {
				permisos[id] = value;
				isModified = true;
			}
		}

		public void GuardarCambios() {
			if(isModified) {
				//Generar el string de 30 caracteres
				string permisosVenta = NormalizarA30Caracteres(null);
				
				// Starts from the base built from null and writes "1" at each granted permission's
				// position. Denied permissions keep the base character.
				foreach(KeyValuePair<int, bool> permiso in permisos) {
					if(permiso.Value) {
						permisosVenta = DRADEVO.Base.HelperString.ReplaceChar(permisosVenta, permiso.Key, "1");
					}
				}
				
				IDataServiceSistema service = Container.Instance.Get<IDataServiceSistema>();
				service.SetPermisosVenta(permisosVenta);
				
				isModified = false; //Hemos guardado los cambios
			}
		}
		
		
		/// <summary>
		/// Forces the value to length 30. Null becomes a string built from "0", shorter values are
		/// filled with "0" on the right, and longer ones are cut to their first 30 characters.
		/// </summary>
		private string NormalizarA30Caracteres(string value) {
			if(value == null) {
				return DRADEVO.Base.HelperString.FillTextWithCharacter("", "0", 30);
			} else if(value.Length < 30) {
				return DRADEVO.Base.HelperString.FillTextWithCharacterRight(value, "0", 30);
			} else if(value.Length > 30) {
				return value.Substring(0, 30);
			} else {
				return value;
			}
		}
	}
}
