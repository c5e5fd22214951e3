using System;
using System.Collections.Generic;
using System.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Datos basicos del sistema: tarifa y mostrador por defecto, un vendedor en ese mostrador, el
    /// perfil de administrador y la terminal enlazada al mostrador. Cada paso usa el id del
    /// anterior.
    /// </summary>
    public class ModelInicializacionSistema : ModelInicializacionBase, IModelInicializacionSistema
    {
        public void InicializarAsync()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoInicializar));
        }

        private void DoInicializar(object input)
        {
            try
            {
                SendOnProgress(10, 100);
                int idTarifa = InsertTarifaDefecto();
                SendOnProgress(30, 100);
                int idMostrador = InsertMostradorDefecto(idTarifa);
                SendOnProgress(50, 100);
                InsertVendedoresDefecto(idMostrador);
                SendOnProgress(70, 100);
                InsertarPerfilesSeguridad();
                SendOnProgress(85, 100);
                UpdateTerminal(idMostrador, 1);
                SendOnProgress(100, 100);
                SendOnInicializacionCompleted(true);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                SendOnInicializacionCompleted(false);
            }
        }

        public int InsertTarifaDefecto()
        {
            Tarifa tarifa = new Tarifa();
            tarifa.IsNew = true;
            tarifa.Descripcion = Strings.Get("sTarifa");
            ServiceInicializacion.InsertTarifaDefecto(tarifa);
            // InsertTarifaDefecto asigna el IdTarifa a la tarifa dada.
            return tarifa.IdTarifa;
        }

        public int InsertMostradorDefecto(int idTarifa)
        {
            Seccion mostrador = new Seccion();
            mostrador.IsNew = true;
            mostrador.IdTarifa = idTarifa;
            mostrador.Nombre = Strings.Get("sMostrador");
            mostrador.Codigo = Container.Instance.Get<IDataServiceArticulo>().GetNextCodigoSeccion();
            ServiceInicializacion.InsertSeccion(mostrador);
            return mostrador.IdSeccion;
        }

        public void InsertVendedoresDefecto(int idMostradorDefecto)
        {
            Usuario vendedor = new Usuario();
            vendedor.IsNew = true;
            vendedor.Codigo = 1;
            vendedor.Nombre = Strings.Get("sVendedor") + " 1";
            ServiceInicializacion.InsertVendedores(new List<Usuario> { vendedor }, idMostradorDefecto);
        }

        public void InsertarPerfilesSeguridad()
        {
            ServiceInicializacion.InsertPerfilSeguridad(new PerfilSeguridad(true));
        }

        public void UpdateTerminal(int idMostradorDefecto, int idTipoVentaDefecto)
        {
            Terminal terminal = ServiceSistema.GetTerminal();
            if (terminal != null)
            {
                terminal.IdSeccion = idMostradorDefecto;
                terminal.IdTipoVenta = idTipoVentaDefecto;
                ServiceSistema.UpdateTerminal(terminal);
            }
        }
    }
}
