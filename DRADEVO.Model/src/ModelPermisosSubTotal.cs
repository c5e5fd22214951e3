using System.Collections.Generic;
using EPELSA;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Controla los permisos del subtotal en la configuración del sistema
    /// Se encarga de cargar la información que viene codificada en una cadena de 30 caracteres
    /// en el sistema.
    /// </summary>
    public class ModelPermisosSubTotal
    {

        // estos defines deben estar igual en el dataservice
        public const int AplicarDescuentoLinea = 0;
        public const int InvitarLinea = 1;
        public const int CambiarPrecioLinea = 2;
        public const int CambiarUnidadesLinea = 3;
        public const int BorrarLinea = 4;
        public const int AbonarLinea = 5;
        public const int CambiarTarifa = 6;
        public const int AplicarDescuentoTotal = 7;

        // permisos por id
        private Dictionary<int, bool> permisos;

        // control de cambios
        private bool isModified;

        public ModelPermisosSubTotal()
        {
            permisos = new Dictionary<int, bool>();
        }

        public void Load()
        {
            IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
            Sistema s = dataService.GetSistema();

            // normalizar
            string value = NormalizarA30Caracteres(s.PermisosSubTotal);
            
            // Cleared first so reloading does not throw on duplicate keys.
            permisos.Clear();

            int id = AplicarDescuentoLinea;
            permisos.Add(id, value[id] == '1');

            id = InvitarLinea;
            permisos.Add(id, value[id] == '1');

            id = CambiarPrecioLinea;
            permisos.Add(id, value[id] == '1');

            id = CambiarUnidadesLinea;
            permisos.Add(id, value[id] == '1');

            id = BorrarLinea;
            permisos.Add(id, value[id] == '1');

            id = AbonarLinea;
            permisos.Add(id, value[id] == '1');

            id = CambiarTarifa;
            permisos.Add(id, value[id] == '1');

            id = AplicarDescuentoTotal;
            permisos.Add(id, value[id] == '1');

            isModified = false;
        }

        private string NormalizarA30Caracteres(string value)
        {
            if (value == null)
            {
                return HelperString.FillTextWithCharacter("", "0", 30);
            }
            else if (value.Length < 30)
            {
                return HelperString.FillTextWithCharacterRight(value, "0", 30);
            }
            else if (value.Length > 30)
            {
                return value.Substring(0, 30);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Obtiene si un permiso está activado o no
        /// </summary>
        /// <param name="id"></param>
        public bool GetPermiso(int id)
        {
            bool val = false;

            if (permisos.ContainsKey(id))
            {
                val = permisos[id];
            }

            return val;
        }

        /// <summary>
        /// Establece si un permiso está activado o no
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        public void SetPermiso(int id, bool value)
        {
            // Unknown ids are ignored and do not mark the set as modified.
            if (permisos.ContainsKey(id))
            {
                permisos[id] = value;
                isModified = true;
            }
        }

        /// <summary>
        /// Guarda los cambios, si es que hay
        /// </summary>
        public void GuardarCambios()
        {
            if (isModified)
            {
                // generar cadena de bits
                string bits = NormalizarA30Caracteres(null);

                foreach (KeyValuePair<int, bool> par in permisos)
                {
                    if (par.Value)
                    {
                        bits = HelperString.ReplaceChar(bits, par.Key, "1");
                    }
                }

                // guardar configuración
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                dataService.SetPermisosSubTotal(bits);

                // resetear estado control de cambios
                isModified = false;
            }
        }
    }
}
