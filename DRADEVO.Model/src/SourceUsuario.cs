/*
 * Supplies the list of users. LoadUsuarios sets the filter from the system and terminal settings
 * and calls Filtrar. ExecuteFiltro queries the users, then replaces the cache and builds the
 * users' images on the Dispatcher before raising SendSourceChanged. RefreshUsuariosConVentas later
 * marks on the cached users which ones have sales documents, locally or remotely. Errors while
 * loading are shown in an error message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceUsuario : FilteredVirtualSource<Usuario, FiltroUsuario>, ISourceUsuario
    {
        protected override void ExecuteFiltro(object state)
        {
            try
            {
                FiltroUsuario filtro = state as FiltroUsuario;
                
                // With presence control on, the ids of users registered in this terminal's section
                // are stored on base.Filtro before the query. Without a terminal the list is left
                // as it was.
                if (filtro.UsarRegistroEntrada)
                {
                    IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                    Terminal terminal = dataServiceSistema.GetTerminal();
                    if (terminal != null)
                    {
                        IDataServiceRegistroEntrada dataServiceRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
                        base.Filtro.ListaRegistrados = dataServiceRegistroEntrada.GetIdsUsuariosRegistrados(terminal.IdSeccion, ControlConexion.Instance.IsOnLine);
                    }
                }
                
                IDataServiceUsuario dataService = Container.Instance.Get<IDataServiceUsuario>();
                IList<Usuario> usuarios = dataService.GetUsuarios(filtro);
                
                System.Threading.ThreadStart ts = null;
                // The bitmap for each user's picture is built inside the dispatched delegate, on
                // the dispatcher's thread, before listeners are told the source changed. Every
                // user must have a non-null UsuarioImagen here.
                ts = delegate
                {
                    this.cache = new List<Usuario>(usuarios);
                    foreach (Usuario usu in usuarios)
                    {
                        usu.UsuarioImagen.BitmapImage = HelperImagen.GetBitmapImageFromBytes(usu.UsuarioImagen.Imagen);
                    }
                    SendSourceChanged();
                };
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, ts);
            }
            catch (Exception ex)
            {
                // The error is reported through the Dispatcher so the message box is shown on its
                // thread, not on the thread running the query.
                System.Threading.ThreadStart ts = null;
                ts = delegate
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                };
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, ts);
            }
        }

        public void LoadUsuarios()
        {
            try
            {
                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Sistema sistema = dataServiceSistema.GetSistema();
                Terminal terminal = dataServiceSistema.GetTerminal();

                // Registration filtering is on only when a system record exists and it uses
                // presence control. The section falls back to 0 without a terminal, images are
                // always requested and discontinued users are excluded.
                base.Filtro.UsarRegistroEntrada = sistema != null && sistema.UsarControlPresencia;
                base.Filtro.IdSeccion = terminal == null ? 0 : terminal.IdSeccion;
                base.Filtro.IncluirImagen = true;
                base.Filtro.VerDescatalogados = false;

                this.Filtrar();
            }
            catch (Exception ex)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void RefreshUsuariosConVentas(bool isOnline)
        {
            // Does nothing before the first load has filled the cache.
            if (this.cache == null) return;

            IDataServiceDocumento dataServiceDocumento = Container.Instance.Get<IDataServiceDocumento>();
            // A network client first marks local documents from GetUsuariosConVentas(false); a
            // user without local ones also loses HasDocument. When offline it stops after this
            // pass.
            if (ControlConexion.Instance.IsClienteRed)
            {
                IList<int> usuariosConDocumentos = dataServiceDocumento.GetUsuariosConVentas(false);
                foreach (Usuario u in this.cache)
                {
                    if (usuariosConDocumentos.Contains(u.IdUsuario))
                        u.HasDocumentLocal = true;
                    else
                    {
                        u.HasDocumentLocal = false;
                        u.HasDocument = false;
                    }
                }
                if (!isOnline) return;
            }

            // HasDocument is set only for users in the list who have no local document, so this
            // pass never leaves both flags set. Online, with user 3 having local sales and user 4
            // only remote ones: user 3 ends with HasDocumentLocal true and HasDocument false; user
            // 4 with false and true. A non-network client never changes HasDocumentLocal here and
            // uses whatever value it already holds.
            IList<int> usuarios = dataServiceDocumento.GetUsuariosConVentas(isOnline);
            foreach (Usuario u in this.cache)
            {
                if (usuarios.Contains(u.IdUsuario) && !u.HasDocumentLocal)
                    u.HasDocument = true;
                else
                    u.HasDocument = false;
            }
        }

        #region ISourceUsuario
        /// <summary>
        /// Explicit interface members that expose the base class's filter and Filtrar.
        /// </summary>
        FiltroUsuario ISourceUsuario.Filtro
        {
            get { return base.Filtro; }
        }

        void ISourceUsuario.Filtrar()
        {
            Filtrar();
        }
        #endregion ISourceUsuario
    }

}
