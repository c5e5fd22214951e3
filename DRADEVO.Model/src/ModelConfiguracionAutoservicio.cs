/*
 * Keeps the self-service (autoservicio) article list in step with the data service: each change is
 * sent to IDataServiceArticulo and mirrored in the in-memory SourceArticulo, which the screen
 * reads through IModelPantallaVentaCompleta. Initialize must run first, because it creates and
 * loads SourceArticulo and caches the default section id that later fetches use. Adding, removing,
 * reordering, restyling and recolouring act on SourceArticulo.Current or on the whole list. Errors
 * are caught and shown in an error message box instead of being rethrown. Article editing is
 * bracketed by IniciarEdicionArticulo and FinalizarEdicionArticulo, which share a change anchor to
 * decide whether the list must be reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelConfiguracionAutoservicio : NotifyPropertyClass, IModelConfiguracionAutoservicio, IModelPantallaVentaCompleta
    {
        #region Variables
        /// <summary>
        /// Backing field for SourceArticulo; the explicit
        /// IModelPantallaVentaCompleta.SourceArticulo property also returns this field, typed as
        /// IVirtualSource.
        /// </summary>
        private ISourceArticuloAutoservicio sourceArticulo;
        /// <summary>
        /// Id of the default section read in Initialize, or 0 when the service returns no section;
        /// used when fetching single articles and family articles.
        /// </summary>
        private int idSeccionDefecto;
        /// <summary>
        /// Anchor taken from the service when editing starts; FinalizarEdicionArticulo passes it
        /// back to ask whether the self-service articles changed since then.
        /// </summary>
        private long anchorEdicionArticulo;

        /// <summary>
        /// Id of the pending "remove all" confirmation box, so the shared OnMessageBoxClosed
        /// handler reacts only to that box.
        /// </summary>
        private Guid idMsgBoxRemoveAllArticulos;
        #endregion

        #region Propiedades
        public ISourceArticuloAutoservicio SourceArticulo
        {
            get { return sourceArticulo; }
            set
            {
                if (sourceArticulo != value)
                {
                    sourceArticulo = value;
                    SendPropertyChanged("SourceArticulo");
                }
            }
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        public IDataServiceArticulo Service
        {
            get { return Container.Instance.Get<IDataServiceArticulo>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public IModelEdicionArticulo ModelEdicionArticulo
        {
            get;
            private set;
        }

        #endregion

        #region Metodos

        public void Initialize()
        {
            // The source is created before the try block, so it exists even when Load or the
            // section lookup fails and the error box is shown.
            SourceArticulo = new SourceArticuloAutoservicio();
            try
            {
                SourceArticulo.Load();

                Seccion seccion = Service.GetSeccionDefecto();
                // A null section leaves idSeccionDefecto at 0 instead of throwing.
                idSeccionDefecto = seccion != null ? seccion.IdSeccion : 0;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        public Articulo AddArticulo(int idArticulo)
        {
            Articulo autoservicio = null;
            try
            {
                if (!SourceArticulo.ExistsArticulo(idArticulo)) // Si el artículo no existe
                {
                    EstiloFamilia estilo = GetEstiloAutoservicio();

                    // The new article goes after the existing ones: with 4 articles loaded it is
                    // saved with position 4.
                    int posicion = SourceArticulo.NumeroTotalRegistros;

                    // The service row is written first and then read back with the default
                    // section, so the in-memory copy holds what the service stored. Returns null
                    // when the article already exists or when any call fails.
                    Service.AddArticuloAutoservicio(idArticulo, posicion, estilo.Id);

                    autoservicio = Service.GetArticuloAutoservicio(idArticulo, idSeccionDefecto);

                    SourceArticulo.AddArticulo(autoservicio);
                }
                else
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sArticuloYaExiste"), 3);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }

            return autoservicio;
        }

        public void AddArticulosFamilia(int idFamilia)
        {
            try
            {
                FiltroArticulo filtro = new FiltroArticulo
                {
                    IdFamilia = idFamilia,
                    IdSeccionFamilia = idSeccionDefecto,
                    IncluirImagen = true,
                    IncluirReferencias = true,
                    OrdenarPorPosicion = true,
                    VerDescatalogados = false
                };
                IList<Articulo> articulos = Service.GetArticulos(filtro);

                // Maps article id to position for the articles not yet in the list; it is built
                // before anything is written, so the service gets one bulk insert.
                Dictionary<int, int> dict = new Dictionary<int, int>();
                int posicion;
                for (int i = 0; i < articulos.Count; i++)
                {
                    if (!SourceArticulo.ExistsArticulo(articulos[i].IdArticulo))
                    {
                        // The position is the current count plus the index in the fetched list,
                        // including skipped indices: with 5 loaded and 3 fetched where the second
                        // already exists, the other two get 5 and 7.
                        posicion = SourceArticulo.NumeroTotalRegistros + i;
                        dict.Add(articulos[i].IdArticulo, posicion);
                    }
                }

                // Every new row takes the style of the first listed article, or style 0 when the
                // list is empty (see GetEstiloAutoservicio).
                EstiloFamilia estilo = GetEstiloAutoservicio();

                Service.AddArticuloAutoservicio(dict, estilo.Id);

                // The whole fetched list is handed to the source, not only the entries placed in
                // dict.
                SourceArticulo.AddArticulos(articulos);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        public void RemoveArticulo()
        {
            try
            {
                Articulo articulo = null;
                if (SourceArticulo != null)
                {
                    // Only the selected article is removed; nothing happens when there is no
                    // selection.
                    articulo = SourceArticulo.Current as Articulo;
                }

                if (articulo != null)
                {
                    Service.RemoveArticuloAutoservicio(articulo);
                    SourceArticulo.RemoveArticulo(articulo);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        public void RemoveAllArticulos()
        {
            // Without a source or with an empty list no confirmation is shown and no handler is
            // attached.
            if (SourceArticulo == null || SourceArticulo.NumeroTotalRegistros == 0)
            {
                return;
            }

            // The handler is attached before the box is shown and is detached only when this box's
            // id comes back, so other boxes closing in between leave it attached.
            ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
            idMsgBoxRemoveAllArticulos = ViewManager.ShowMessageBox(MessageType.INPUT, Strings.Get("sQuitar"), MessageBoxColorButton.Green_Red, Strings.Get("sDeseaQuitarTodosArticulosAutoservicio"));
        }

        void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            if (idMsgBoxRemoveAllArticulos == e.IdMessageBox)
            {
                // Detached before checking for cancel, so it is also removed when the user
                // cancels.
                ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                if (e.IsCancelled)
                {
                    return;
                }

                try
                {
                    // Service first, then memory: if the service call throws, the in-memory list
                    // stays as it was.
                    Service.RemoveAllArticulosAutoservicio();
                    SourceArticulo.Clear();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends the stored positions of every article whose Posicion lies between the two values,
        /// inclusive; it does not change any position itself, so the source must already hold the
        /// reordered positions. Example: old 2 and new 5 collect the articles at positions 2, 3, 4
        /// and 5.
        /// </summary>
        public void ChangePosicionArticulo(int oldPosicion, int newPosicion)
        {
            try
            {
                Dictionary<int, int> dict = new Dictionary<int, int>();

                for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                {
                    Articulo articulo = SourceArticulo.GetArticuloAt(i);

                    if (articulo != null && articulo.Posicion >= Math.Min(oldPosicion, newPosicion) && articulo.Posicion <= Math.Max(oldPosicion, newPosicion))
                    {
                        dict.Add(articulo.IdArticulo, articulo.Posicion);
                    }
                }

                Service.UpdatePosicionArticuloAutoservicio(dict);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        public void ChangeEstilo(short idEstilo)
        {
            try
            {
                // The style is saved for all self-service articles in one call, then copied onto
                // every loaded article; a failure in the service skips the in-memory update.
                Service.UpdateEstiloArticulosAutoservicio(idEstilo);

                for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                {
                    Articulo articulo = SourceArticulo.GetArticuloAt(i);
                    if (articulo != null)
                    {
                        articulo.IdEstilo = idEstilo;
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Returns the style of the article at index 0, which stands for the whole list; when the
        /// list is empty, that element is null, or no style matches its id, style 0 is used.
        /// </summary>
        public EstiloFamilia GetEstiloAutoservicio()
        {
            EstiloFamilia estilo = null;
            if (SourceArticulo.NumeroTotalRegistros > 0)
            {
                Articulo articulo = SourceArticulo.GetArticuloAt(0);

                if (articulo != null) 
                {
                    estilo = EstiloFamilia.GetEstiloFamilia(articulo.IdEstilo);
                }
            }
            if (estilo == null)
            {
                estilo = EstiloFamilia.GetEstiloFamilia(0);
            }

            return estilo;
        }

        public void ChangeColor(string hexColor)
        {
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo != null)
            {
                try
                {
                    // The colour is saved before it is set on the article, so a failed save leaves
                    // the displayed colour unchanged.
                    Service.AsignarColorArticulo(articulo.IdArticulo, hexColor);

                    articulo.Color = hexColor;
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                }
            }
        }

        public void ChangeImagen(FicheroImagen ficheroImagen)
        {
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo == null)
            {
                return;
            }

            try
            {
                // A file assigns its image; a null file clears the image. In both cases an
                // ArticuloImagen is created when missing, so the id assignment and save below
                // never meet a null object.
                if (ficheroImagen != null)
                {
                    if (articulo.ArticuloImagen == null)
                    {
                        articulo.ArticuloImagen = new ArticuloImagen();
                    }

                    articulo.ArticuloImagen.AsignarImagenFromFichero(ficheroImagen.FullName);
                }
                else
                {
                    if (articulo.ArticuloImagen == null)
                    {
                        articulo.ArticuloImagen = new ArticuloImagen();
                    }

                    articulo.ArticuloImagen.Imagen = null;
                }

                articulo.ArticuloImagen.IdArticulo = articulo.IdArticulo;
                Service.SaveArticuloImagen(articulo.ArticuloImagen);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        public bool IniciarEdicionArticulo()
        {
            bool ret = false;
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo != null)
            {
                try
                {            
                    // The anchor is taken before the edit model is built, so any change made
                    // during the edit is later seen as newer than it.
                    anchorEdicionArticulo = Service.GetNewAnchor();
                    ModelEdicionArticulo = new ModelEdicionArticulo();
                    ret = ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.Articulo, articulo.IdArticulo);
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
                    // On failure the edit model is dropped and false is returned.
                    ModelEdicionArticulo = null;
                }
            }

            return ret;
        }

        public void FinalizarEdicionArticulo()
        {
            try
            {
                // Only reloads when the service reports changes after the anchor taken in
                // IniciarEdicionArticulo.
                bool existenCambios = Service.IsArticulosAutoservicioDirty(anchorEdicionArticulo);

                if (existenCambios)
                {
                    // The selected article is kept before Load replaces the list; it is found
                    // again by IdArticulo, because the reloaded list holds other instances.
                    Articulo articulo = this.sourceArticulo.Current as Articulo;
                    SourceArticulo.Load();
                    SourceArticulo.Refresh();

                    if (articulo != null)
                    {
                        for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                        {
                            Articulo art = SourceArticulo.GetArticuloAt(i);
                            if (art != null && art.IdArticulo == articulo.IdArticulo)
                            {
                                SourceArticulo.Current = art;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
            finally
            {
                // The edit model is cleared whether or not the reload succeeded.
                ModelEdicionArticulo = null;
            }
        }

        /// <summary>
        /// Static and not wrapped in try/catch, so service errors reach the caller. When the
        /// terminal's sale type has a default family (id not 0), that family's article ids are
        /// imported as self-service articles with the family's style in the default section, or in
        /// section 0 when there is none.
        /// </summary>
        public static void TraspasarFamiliaAutoservicioToArticulosAutoservicio()
        {
            IDataServiceArticulo serviceArticulo = Container.Instance.Get<IDataServiceArticulo>();
            IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();

            TipoVenta tipoVenta = serviceSistema.GetTipoVentaTerminal();
            if (tipoVenta != null && tipoVenta.IdFamiliaPorDefecto != 0)
            {
                List<int> idsArticulos = serviceArticulo.GetIdsArticulosFamilia(tipoVenta.IdFamiliaPorDefecto, true);

                Seccion seccion = serviceArticulo.GetSeccionDefecto();
                int idSeccion = seccion != null ? seccion.IdSeccion : 0;

                short idEstilo = serviceArticulo.GetEstiloFamilia(idSeccion, tipoVenta.IdFamiliaPorDefecto);
                serviceArticulo.ImportarArticulosAutoservicio(idsArticulos, idEstilo);
            }
        }
        #endregion

        #region IModelPantallaVentaCompleta

        IVirtualSource IModelPantallaVentaCompleta.SourceArticulo { get { return sourceArticulo; } }

        #endregion
    }
}
