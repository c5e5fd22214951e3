/*
 * Supplies user results to the generic description search by querying users whose name matches the
 * text, and exposes the base search and event through IBusquedaUsuario.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class BusquedaUsuario : GenericBusquedaDescripcion<Usuario>, IBusquedaUsuario
    {
        /// <summary>
        /// Asks for users ordered by name, without images or discontinued ones. Any failure is
        /// shown to the user, and an empty list is returned instead of null.
        /// </summary>
        protected override IList<Usuario> GetValues(string textoABuscar)
        {
            IList<Usuario> lUsuarios = null;
            try
            {
                IDataServiceUsuario service = Container.Instance.Get<IDataServiceUsuario>();

                FiltroUsuario filtro = new FiltroUsuario();
                filtro.IncluirImagen = false;
                filtro.VerDescatalogados = false;                
                filtro.OrdernarPorNombre = true;
                filtro.FiltroNombre = textoABuscar;

                lUsuarios = service.GetUsuarios(filtro);
            }
            catch (Exception exception)
            {
                lUsuarios = new List<Usuario>();
                this.ShowMessageError(exception);
            }
            return lUsuarios;
        }

        /// <summary>
        /// Explicit interface members forward to the base class, so IBusquedaUsuario callers share
        /// the same search state and subscribers.
        /// </summary>
        void IBusquedaUsuario.Buscar(string textoABuscar)
        {
            base.Buscar(textoABuscar);
        }

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> IBusquedaUsuario.OnBusquedaFinalizada
        {
            add
            {
                base.OnBusquedaFinalizada += value;
            }
            remove
            {
                base.OnBusquedaFinalizada -= value;
            }
        }

    }
}
