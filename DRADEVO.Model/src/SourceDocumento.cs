/*
 * Filtered virtual source of documents. The constructor loads the system currency and all users
 * once. Each filter run then queries documents, stamps each with that currency and its seller from
 * the user cache, and hands the result to the dispatcher, which replaces the cache and raises
 * SourceChanged. Errors give an empty result and are reported through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceDocumento : FilteredVirtualSource<Documento, FiltroDocumento>, ISourceDocumento
    {
        private Moneda monedaPrincipal;
        /// <summary>
        /// Users keyed by IdUsuario; Dictionary.Add throws if two users share an id.
        /// </summary>
        private Dictionary<int, Usuario> cacheUsuarios = new Dictionary<int, Usuario>();

        public SourceDocumento()
        {
            var serviceSistema = Container.Instance.Get<IDataServiceSistema>();
            monedaPrincipal = serviceSistema.GetMonedaSistema();

            var usersService = Container.Instance.Get<IDataServiceUsuario>();
            // Images are excluded from the users loaded here.
            var usuarios = usersService.GetUsuarios(new FiltroUsuario() { IncluirImagen = false });
            foreach (Usuario user in usuarios)
            {
                cacheUsuarios.Add(user.IdUsuario, user);
            }

        }

        public void Filtrar(FiltroDocumento filtro)
        {
            // ExecuteFiltro runs on the calling thread, but the cache is replaced later through
            // BeginInvoke. GetFirst called right after Filtrar can therefore still see the
            // previous results.
            this.ExecuteFiltro(filtro);
        }

        protected override void ExecuteFiltro(object state)
        {
            FiltroDocumento filtro = state as FiltroDocumento;

            IList<Documento> documentos = null;
            try
            {
                IDataServiceDocumento serviceDocumento = Container.Instance.Get<IDataServiceDocumento>();
                documentos = serviceDocumento.GetDocumentos(filtro);

                foreach (Documento doc in documentos)
                {
                    doc.Moneda = this.monedaPrincipal;
                    // Documents whose user is not cached get an empty Usuario as seller rather
                    // than null.
                    if (this.cacheUsuarios.ContainsKey(doc.IdUsuario))
                        doc.Vendedor = this.cacheUsuarios[doc.IdUsuario];
                    else
                        doc.Vendedor = new Usuario();
                }
            }
            catch (Exception ex)
            {
                documentos = new List<Documento>();

                //mostrar mensaje en el hilo principal
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // A connection failure switches the application offline instead of showing the
                    // message.
                    if (SqlExceptionHelper.IsConnectionException(ex))
                    {
                        ControlConexion.Instance.IsOnLine = false;
                    }
                    else
                    {
                        //mostrar mensaje de error
                        IViewManager viewManager = Container.Instance.Get<IViewManager>();
                        viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    }
                }));
            }
            finally
            {
                //enviar el cambio en la fuente de datos al hilo principal
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // Runs after the error handler posted above at the same priority. Even on
                    // failure, the cache becomes an empty list and listeners are notified.
                    this.cache = new List<Documento>(documentos ?? new List<Documento>());
                    this.SendSourceChanged();
                }));
            }
        }

        /// <summary>
        /// Returns null when the cache is null or empty.
        /// </summary>
        public Documento GetFirst()
        {
            if (this.cache != null && this.cache.Count > 0)
            {
                return this.cache[0];
            }

            return null;
        }
    }
}
