/*
 * Configures the favourite articles shown per section: it loads the sections into a collection
 * view and the selected section's favourites into SourceArticulo, then adds, removes, reorders,
 * restyles, recolours and sets images on them. Initialize must run first, because it creates the
 * source and picks the section through ChangeSeccion. ChangeSeccion stores the active section id
 * in the field idSeccion, and every later data-service call uses that id. Each change is written
 * through the data service first and then applied to the in-memory source. Exceptions are shown in
 * a message box instead of being thrown. Article editing is a pair of calls:
 * IniciarEdicionArticulo takes an anchor, and FinalizarEdicionArticulo uses it to reload the
 * favourites only if they changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.ComponentModel;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;

namespace DRADEVO.Model
{
    public class ModelConfiguracionFavorito : NotifyPropertyClass, IModelConfiguracionFavorito, IModelPantallaVentaCompleta
    {
        private ISourceFavorito sourceArticulo;
        /// <summary>
        /// Id of the section whose favourites are loaded; set only by ChangeSeccion and the forcing
        /// step in Initialize(int).
        /// </summary>
        private int idSeccion;
        private ICollectionView secciones;
        /// <summary>
        /// Anchor taken from the service when editing starts, compared in FinalizarEdicionArticulo
        /// to detect changes.
        /// </summary>
        private long anchorEdicionArticulo;

        public ISourceFavorito SourceArticulo
        {
            get
            {
                return sourceArticulo;
            }
            private set
            {
                if (sourceArticulo != value)
                {
                    sourceArticulo = value;
                    SendPropertyChanged("SourceArticulo");
                }
            }
        }

        public IViewManager ViewManager
        {
            // Resolved from the container on every access rather than cached.
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public IDataServiceArticulo Service
        {
            get { return Container.Instance.Get<IDataServiceArticulo>(); }
        }

        public ICollectionView Secciones
        {
            get { return secciones; }
            private set
            {
                if (secciones != value)
                {
                    secciones = value;
                    SendPropertyChanged("Secciones");
                }
            }
        }

        public IModelEdicionArticulo ModelEdicionArticulo { get; private set; }

        /// <summary>
        /// If the default-section lookup throws or returns null, section 0 is used; on a throw the
        /// error is shown first.
        /// </summary>
        public void Initialize()
        {
            int idSeccion = 0;
            try
            {
                Seccion seccion = Service.GetSeccionDefecto();
                idSeccion = seccion != null? seccion.IdSeccion : 0;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                idSeccion = 0;
            }

            Initialize(idSeccion);
        }
        
        public void Initialize(int idSeccion)
        {
            // The source is created before the service calls, so SourceArticulo exists even when
            // loading the sections fails.
            this.SourceArticulo = new SourceFavorito();
            try
            {
                // The result is cast to IList<Seccion>; any other collection type throws
                // InvalidCastException, which the catch below reports.
                IList<Seccion> modelSource = (IList<Seccion>)Service.GetSecciones(new FiltroSeccion(true));
                this.Secciones = CollectionViewSource.GetDefaultView(modelSource);
                // ChangeSeccion loads favourites only when the id differs from the section held in
                // the field, so the field is first set to a different value to force the load.
                this.idSeccion = ~idSeccion;
                // The bitwise complement never equals its input (5 becomes -6, 0 becomes -1), so
                // the guard in ChangeSeccion always passes here.
                ChangeSeccion(idSeccion);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }
        /// <summary>
        /// Returns the stored favourite, or null when the article is already a favourite or any
        /// step fails.
        /// </summary>
        public Articulo AddFavorito(int idArticulo)
        {
            Articulo nuevoArticulo = null;
            try
            {
                if (!SourceArticulo.ExistsFavorito(idArticulo))
                {
                    EstiloFamilia estilo = GetEstiloFavoritos();

                    // The current count is passed as the new favourite's position, e.g. with 3
                    // favourites the new one gets 3; its style matches the first favourite's.
                    int numArticulos = SourceArticulo.NumeroTotalRegistros;
                    Service.AddFavorito(idSeccion, idArticulo, numArticulos, estilo.Id);
                    // The record is read back from the service before it is added to the source,
                    // so memory holds what was stored.
                    nuevoArticulo = Service.GetFavorito(idArticulo, idSeccion);
                    SourceArticulo.AddFavorito(nuevoArticulo);
                }
                else
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sArticuloYaExiste"), 3);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            return nuevoArticulo;
        }

        /// <summary>
        /// Does nothing when there is no current article. The service removes it first, so a
        /// failing call leaves the in-memory list unchanged.
        /// </summary>
        public void RemoveFavorito()
        {
            try
            {
                Articulo articulo = null;
                if (this.SourceArticulo != null)
                    articulo = SourceArticulo.Current as Articulo;

                if (articulo != null)
                {
                    Service.RemoveFavorito(idSeccion, articulo);
                    SourceArticulo.RemoveFavorito(articulo);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Persists positions as SourceArticulo currently holds them; it does not reorder anything
        /// itself. Every article whose Posicion lies in the inclusive range is sent; moving 5 to 2
        /// sends those at 2, 3, 4 and 5. A repeated IdArticulo in that range makes Dictionary.Add
        /// throw, which is reported.
        /// </summary>
        public void ChangePosicionArticulo(int oldPosicion, int newPosicion)
        {
            try
            {
                Dictionary<int, int> updates = new Dictionary<int, int>();
                for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                {
                    Articulo articulo = SourceArticulo.GetFavoritoAt(i);
                    if (articulo != null)
                        if (articulo.Posicion >= Math.Min(oldPosicion, newPosicion) && articulo.Posicion <= Math.Max(oldPosicion, newPosicion))
                            updates.Add(articulo.IdArticulo, articulo.Posicion);
                }
                Service.UpdatePosicionFavoritos(idSeccion, updates);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }
        
        public void ChangeEstilo(short idEstilo)
        {
            try
            {
                // The database is updated first; loaded favourites get the new IdEstilo only if
                // that call succeeds. Null entries are skipped.
                Service.UpdateEstiloFavoritos(idEstilo, idSeccion);
                for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                {
                    Articulo articulo = SourceArticulo.GetFavoritoAt(i);
                    if (articulo != null)
                        articulo.IdEstilo = idEstilo;
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Takes the style of the first favourite. Style 0 is used when the list is empty, its
        /// first entry is null, or that style's lookup returns null.
        /// </summary>
        public EstiloFamilia GetEstiloFavoritos()
        {
            EstiloFamilia estilo = null; 
            if (SourceArticulo.NumeroTotalRegistros > 0)
            {
                Articulo articulo = SourceArticulo.GetFavoritoAt(0);
                if(articulo != null)
                    estilo = EstiloFamilia.GetEstiloFamilia(articulo.IdEstilo);
            }

            if (estilo == null)
                estilo = EstiloFamilia.GetEstiloFamilia(0);

            return estilo;
        }

        public void ChangeColor(string hexColor)
        {
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo != null)
            {
                try
                {
                    // The colour is set in memory only after the service accepts it, so a failure
                    // keeps the old colour.
                    Service.AsignarColorArticulo(articulo.IdArticulo, hexColor);
                    articulo.Color = hexColor;
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        public void ChangeImagen(FicheroImagen ficheroImagen)
        {
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo == null)
                return;

            try
            {
                // A null file clears the image. In both branches an ArticuloImagen is created if
                // missing, so there is always an object to save.
                if (ficheroImagen != null)
                {
                    if (articulo.ArticuloImagen == null)
                        articulo.ArticuloImagen = new ArticuloImagen();

                    articulo.ArticuloImagen.AsignarImagenFromFichero(ficheroImagen.FullName);
                }
                else
                {
                    if (articulo.ArticuloImagen == null)
                        articulo.ArticuloImagen = new ArticuloImagen();

                    articulo.ArticuloImagen.Imagen = null;
                }

                // The article id is set on every save, so a newly created image object is linked
                // to its article.
                articulo.ArticuloImagen.IdArticulo = articulo.IdArticulo;
                Service.SaveArticuloImagen(articulo.ArticuloImagen);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the id is found in Secciones. If the id equals the current one,
        /// it does nothing and returns false. Favourites are loaded even when no section matches,
        /// and the field keeps the new id even if loading throws.
        /// </summary>
        public bool ChangeSeccion(int idSeccion)
        {
            bool result = false;
            if (this.idSeccion != idSeccion)
            {
                try
                {
                    this.idSeccion = idSeccion;
                    // Iterates the field set by Initialize(int); before that it is null, and the
                    // resulting exception is reported by the catch.
                    foreach (Seccion seccion in secciones)
                    {
                        if (seccion.IdSeccion == idSeccion)
                        {
                            Secciones.MoveCurrentTo(seccion);
                            result = true;
                            break;
                        }
                    }

                    SourceArticulo.Load(idSeccion);
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Exposes the same favourites source through the sale-screen interface as a plain virtual
        /// source.
        /// </summary>
        IVirtualSource IModelPantallaVentaCompleta.SourceArticulo
        {
            get { return sourceArticulo; }
        }

        /// <summary>
        /// Returns false when no article is selected, or when initialization returns false or
        /// throws. On a throw the edit model is cleared.
        /// </summary>
        public bool IniciarEdicionArticulo()
        {
            bool result = false;
            Articulo articulo = SourceArticulo.Current as Articulo;
            if (articulo != null)
            {
                try
                {
                    // The anchor is taken before the edit model exists, so every change made while
                    // editing is newer than it.
                    anchorEdicionArticulo = Service.GetNewAnchor();
                    ModelEdicionArticulo = new ModelEdicionArticulo();
                    result = ModelEdicionArticulo.Inicializar(TipoEdicionArticulo.Articulo, articulo.IdArticulo);
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    ModelEdicionArticulo = null;
                }
            }
            return result;
        }
        public void FinalizarEdicionArticulo()
        {
            try
            {
                // The favourites are reloaded only when the service reports changes since the
                // anchor for this section.
                bool isDirty = Service.IsFavoritosDirty(anchorEdicionArticulo, idSeccion);
                if (isDirty)
                {
                    // Current is captured before the reload. The entry with the same IdArticulo is
                    // then reselected; if none matches, Current is left as the reload set it.
                    Articulo articulo = sourceArticulo.Current as Articulo;
                    SourceArticulo.Load(idSeccion);
                    SourceArticulo.Refresh();
                    
                    if (articulo != null)
                    {
                        for (int i = 0; i < SourceArticulo.NumeroTotalRegistros; i++)
                        {
                            Articulo fav = SourceArticulo.GetFavoritoAt(i);
                            if (fav != null && fav.IdArticulo == articulo.IdArticulo)
                            {
                                SourceArticulo.Current = fav;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                // Runs on every path, so the edit model never outlives a finished edit.
                ModelEdicionArticulo = null;
            }
        }
    }
}
