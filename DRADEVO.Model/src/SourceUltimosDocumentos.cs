/*
 * Supplies the recent documents list to a virtual list through its filtered base class. The
 * constructor caches the system currency and all users by id; each filter run queries the document
 * service, stamps every document with that currency and its seller, then replaces cache and raises
 * SendSourceChanged on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceUltimosDocumentos : FilteredVirtualSource<Documento, FiltroUltimosDocumentos>
    {
        private Moneda monedaPrincipal;
        /// <summary>
        /// Keyed by IdUsuario and filled once; a repeated id makes Dictionary.Add throw, which the
        /// constructor's catch turns into a message, leaving the remaining users out.
        /// </summary>
        private Dictionary<int, Usuario> cacheUsuarios = new Dictionary<int, Usuario>();

        public SourceUltimosDocumentos()
        {
            try
            {
                IDataServiceSistema servicioSistema = Container.Instance.Get<IDataServiceSistema>();
                monedaPrincipal = servicioSistema.GetMonedaSistema();

                IDataServiceUsuario dataServiceUsuario = Container.Instance.Get<IDataServiceUsuario>();
                IList<Usuario> usuarios = dataServiceUsuario.GetUsuarios(new FiltroUsuario() { IncluirImagen = false });
                foreach (Usuario usuario in usuarios)
                {
                    cacheUsuarios.Add(usuario.IdUsuario, usuario);
                }
            }
            catch (Exception error)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.Error, error.Message);
            }
        }

        /// <summary>
        /// Runs the query on the caller's thread; the results still reach cache only later, through
        /// the dispatcher.
        /// </summary>
        public void Filtrar(FiltroUltimosDocumentos filtro)
        {
            ExecuteFiltro(filtro);
        }

        protected override void ExecuteFiltro(object state)
        {
            FiltroUltimosDocumentos filtro = state as FiltroUltimosDocumentos;
            IList<Documento> documentos = null;

            try
            {
                documentos = LoadUltimosDocumentos(filtro);
            }
            catch (Exception error)
            {
                // Both dispatcher callbacks use Normal priority and this one is queued first, so a
                // connection-failure retry runs before the finally callback. The retry switches
                // the filter to UbicacionDocumento.Documentos, marks the app offline and reloads;
                // since the lambdas share the documentos variable, its result is what the finally
                // callback copies into cache.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                    if (SqlExceptionHelper.IsConnectionException(error))
                    {
                        try
                        {
                            filtro.Ubicacion = UbicacionDocumento.Documentos;
                            ControlConexion.Instance.IsOnLine = false;

                            documentos = LoadUltimosDocumentos(filtro);
                        }
                        catch(Exception ex)
                        {
                            IViewManager viewManager = Container.Instance.Get<IViewManager>();
                            viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                        }
                    }
                    else
                    {
                        IViewManager viewManager = Container.Instance.Get<IViewManager>();
                        viewManager.ShowMessageBox(MessageType.Error, error.Message);
                    }
                }));
            }
            finally
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // A null result from a failed load becomes an empty list, so cache is never
                    // left null after a run.
                    cache = new List<Documento>(documentos ?? new List<Documento>());
                    SendSourceChanged();
                }));

            }
        }

        private IList<Documento> LoadUltimosDocumentos(FiltroUltimosDocumentos filtro)
        {
            IDataServiceDocumento servicioDocumentos = Container.Instance.Get<IDataServiceDocumento>();
            IList<Documento> documentos = servicioDocumentos.GetUltimosDocumentos(filtro);
            foreach (Documento item in documentos)
            {
                item.Moneda = monedaPrincipal;

                if (cacheUsuarios.ContainsKey(item.IdUsuario))
                {
                    item.Vendedor = cacheUsuarios[item.IdUsuario];
                }
                else
                {
                    item.Vendedor = new Usuario();
                }
            }

            return documentos;
        }

        /// <summary>
        /// Returns the first cached document, or null while nothing has been loaded or the last run
        /// found none.
        /// </summary>
        public Documento GetFirst()
        {
            if (cache != null && cache.Count > 0)
            {
                return cache[0];
            }

            return null;
        }
    }
}
