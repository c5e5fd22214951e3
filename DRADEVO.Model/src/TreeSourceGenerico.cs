/*
 * Fixed root level of the general configuration tree with four items. Each item's numeric Id is
 * its key in the permissions string. InitializePermisos reads that string into each item's
 * IsEnabled, and UpdatePermisos writes the IsEnabled values back into it.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class TreeSourceGenerico
        : TreeSourceConfigBase
    {
        private ItemConfiguracion cambiarTipoVenta;
        private ItemConfiguracion salirPrograma;
        private ItemConfiguracion controlPresencia;
        private ItemConfiguracion arqueoZ;

        public TreeSourceGenerico()
        {
            cambiarTipoVenta = new ItemConfiguracion(45, Strings.Get("sCambiarModoVenta"), "", "Img_BConfigRegional", true);
            controlPresencia = new ItemConfiguracion(120, Strings.Get("sControlPresencia"), "", "Img_BControlPresencia", true);
            arqueoZ = new ItemConfiguracion(125, Strings.Get("sArqueoZ"), "", "Img_BArqueoZ", true);
            salirPrograma = new ItemConfiguracion(46, Strings.Get("sSalirPrograma"), "", "Img_MainCerrar", true);
        }

        public override List<object> GetRootLevel()
        {
            // The display order is set here and differs from the order the items are created in
            // the constructor.
            return new List<object>() { cambiarTipoVenta, controlPresencia, arqueoZ, salirPrograma };
        }

        public override void InitializePermisos(string permisos)
        {
            PermisosParser parser = new PermisosParser(permisos);
            cambiarTipoVenta.IsEnabled = parser.GetPermiso(cambiarTipoVenta.Id);
            salirPrograma.IsEnabled = parser.GetPermiso(salirPrograma.Id);
            controlPresencia.IsEnabled = parser.GetPermiso(controlPresencia.Id);
            arqueoZ.IsEnabled = parser.GetPermiso(arqueoZ.Id);
        }

        /// <summary>
        /// Only the four ids of this tree are set, on top of the string passed in, and the
        /// rewritten string is returned for the caller to store.
        /// </summary>
        public override string UpdatePermisos(string permisos)
        {
            PermisosParser parser = new PermisosParser(permisos);
            parser.SetPermiso(cambiarTipoVenta.Id, cambiarTipoVenta.IsEnabled);
            parser.SetPermiso(salirPrograma.Id, salirPrograma.IsEnabled);
            parser.SetPermiso(controlPresencia.Id, controlPresencia.IsEnabled);
            parser.SetPermiso(arqueoZ.Id, arqueoZ.IsEnabled);
            return parser.Permisos;
        }
    }
}
