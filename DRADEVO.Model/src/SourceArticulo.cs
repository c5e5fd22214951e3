using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;

namespace DRADEVO.Model
{
    /// <summary>
    /// Product list for one family at a time. Every family already loaded stays in cacheFamilias,
    /// so going back to it skips the database, and when OrdenarPorPosicion is set, cache order
    /// follows Posicion.
    /// </summary>
    public class SourceArticulo : FilteredVirtualSource<Articulo, FiltroArticulo>, ISourceArticulo
    {
        /// <summary>
        /// Indica que la lista de articulos está desordenada
        /// </summary>
        private bool articulosDesordenados = false;
        private IDataServiceArticulo service;
        /// <summary>
        /// Indica que la lista de articulos de la cache tiene que ordenarse por el campo Posicion
        /// </summary>
        private bool ordenarPorPosicion;
        /// <summary>
        /// Key is the family id. The value is the same list object as cache while that family is
        /// active, so edits to cache also show up here until cache is replaced.
        /// </summary>
        private Dictionary<int, IList<Articulo>> cacheFamilias = new Dictionary<int, IList<Articulo>>();

        public SourceArticulo(bool ordenarPorPosicion) 
       {
           this.ordenarPorPosicion = ordenarPorPosicion;
           service = Container.Instance.Get<IDataServiceArticulo>();
           this.CurrentChanged += (sender, e) =>
           {
           };
       }


       /// <summary>
        /// Obtiene si el articulo actual es el primero de una lista o no, necesario para el ordenamiento
        /// </summary>
        public Boolean IsFirstArticulo
        {
            get
            {
                Boolean first = false;
                // Sorts first so the comparison uses Posicion order, not a list that a pending
                // position change has left out of date.
                ReordenarArticulosCache();
                if (cache != null && cache.Count > 0 && Current != null)
                {
                    first = cache[0] == Current;
                }
                return first;
            }
        }

        /// <summary>
        /// Obtiene si el articulo actual es el último de una lista o no, necesario para el ordenamiento
        /// </summary>
        public Boolean IsLastArticulo
        {
            get
            {
                Boolean last = false;
                ReordenarArticulosCache();
                if (cache != null && cache.Count > 0 && Current != null)
                {
                    last = cache[cache.Count - 1] == Current;
                }
                return last;
            }
        }

        protected override void ExecuteFiltro(object state)
        {

            FiltroArticulo filtro = state as FiltroArticulo;

            IList<Articulo> articulos = service.GetArticulos(filtro);
            Dictionary<int, Articulo> indice = new Dictionary<int,Articulo>();

            // The data is read off the UI thread, and the cache is applied on the dispatcher so it
            // changes on the thread that owns the source.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
               {
                   //Si el filtro ha cambiado ya no procede cargar los registros
                   if (Filtro.Id != filtro.Id)
                   {
                       return;
                   }

                   // Copied into a new list, so a list the service keeps is not sorted or edited
                   // in place.
                   cache = new List<Articulo>(articulos);
                   if (cache != null && Filtro.OrdenarPorPosicion)
                   {
                       foreach (Articulo articulo in cache)
                       {
                           //Solo pondremos el observador de propiedades a los Articulos de la cache
                           articulo.PropertyChanged += articulo_PropertyChanged;
                       }
                   }

                   List<Articulo> articulosModificadosUnaFamilia = new List<Articulo>();
                   // Renumbers Posicion to 0..n-1 in the order the service returned; for example,
                   // stored positions 0,2,5 become 0,1,2, and only the two changed items are
                   // saved.
                   for (int i = 0; i < cache.Count; i++)
                   {
                       indice.Add(articulos[i].IdArticulo, articulos[i]);
                       // si los articulos deben ordenarse por posicion
                       if (filtro.OrdenarPorPosicion)
                       {
                           // Si han cambiado las posiciones, actualizar
                            if (articulos[i].Posicion != i)
                            {
                               articulos[i].Posicion = i;
                               articulosModificadosUnaFamilia.Add(articulos[i]);
                           }
                       }
                   }

                   // Si han cambiado las posiciones, guardar
                   if (articulosModificadosUnaFamilia.Count > 0)
                   {
                       IDataServiceArticulo _service = Container.Instance.Get<IDataServiceArticulo>();
                       // Only the items whose Posicion changed are sent. This needs
                       // filtro.IdFamilia to have a value, or .Value throws.
                       _service.ChangePosicionArticulo(filtro.IdFamilia.Value, articulosModificadosUnaFamilia);
               }

                   // Añadir la familia a la cache de familias
                   if (!cacheFamilias.ContainsKey(filtro.IdFamilia.Value))
            {
                       cacheFamilias.Add(filtro.IdFamilia.Value, cache);
                   }
                   else
                   {
                       cacheFamilias[filtro.IdFamilia.Value] = cache;
                   }
                   SendSourceChanged();

               }));

            // solicitar las imagenes posteriormente si no se han incluido en el filtro
            if (!filtro.IncluirImagen)
            {
                // Images are fetched after the item list, on this thread, and matched by
                // IdArticulo through the index the dispatcher callback builds.
                IList<ArticuloImagen> imagenes = service.GetImagenesArticulos(filtro);


                // Queued after the cache callback at the same priority, so the index is normally
                // filled by the time this runs; ids not found are skipped.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {

                    foreach (ArticuloImagen articuloImagen in imagenes)
                    {
                        if (indice.ContainsKey(articuloImagen.IdArticulo))
                            indice[articuloImagen.IdArticulo].ArticuloImagen = articuloImagen;
                    }

                }));
            }
        }


        /// <summary>
        /// Sorts before handing out a block, so row numbers match Posicion order.
        /// </summary>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // Cambiar las posiciones de los articulos si así estuviera establecido
            ReordenarArticulosCache();

            // Invocar la función original
            base.GetBloqueDatos(registroInicial, registroFinal, idPeticion);
        }

        /// <summary>
        /// Switches to another family. Handlers are taken off the old items before cache is
        /// swapped, so edits to items that are no longer shown do not mark the new list unsorted.
        /// </summary>
        public void LoadArticulosFamilia(FiltroArticulo filtro)
        {
            Current = null;

            // Dejar de escuchar los cambios en la posicion del articulo
            if (cache != null && Filtro.OrdenarPorPosicion)
            {
                foreach (Articulo articulo in cache)
                {
                    articulo.PropertyChanged -= articulo_PropertyChanged;
                }

                // Y cambiar las posiciones de los articulos
                ReordenarArticulosCache();
            }

            Filtro = filtro;
            // Comprobar que no haya una cache guardada
            if (cacheFamilias.ContainsKey(filtro.IdFamilia.Value))
            {
                cache = cacheFamilias[filtro.IdFamilia.Value];
                if (cache != null && Filtro.OrdenarPorPosicion)
                {
                    foreach (Articulo articulo in cache)
                    {
                        //Solo pondremos el observador de propiedades a los Articulos de la cache
                        articulo.PropertyChanged += articulo_PropertyChanged;
                    }
                }
                SendSourceChanged();
            }
            else
            {
                // Filtrar en la bbdd por la familia
                Filtrar();
            }
        }

        /// <summary>
        /// Cargar un articulo específico de la bbdd
        /// No se reordenan los articulos aunque esté establecido OrdenarPorPosicion como true.
        /// </summary>
        /// <param name="idArticulo">Id del articulo</param>
        public void LoadArticulo(int idArticulo)
        {
            // Points cache at a new empty list instead of clearing it, since the old list may also
            // be a cacheFamilias entry and that family keeps its items.
            if (cache != null)
            {
                if (Filtro != null && Filtro.OrdenarPorPosicion)
                {
                    foreach (Articulo articulo in cache)
                    {
                        articulo.PropertyChanged -= articulo_PropertyChanged;
                    }
                    ReordenarArticulosCache();
                }
                cache = new List<Articulo>();
            }
            Current = service.GetArticulo(idArticulo);
        }

        public override int GetNumeroRegistro(object registro)
        {
            // Cambiar las posiciones de los articulos si así estuviera establecido
            ReordenarArticulosCache();
            int res = base.GetNumeroRegistro(registro);
            
            return res;

        }

        /// <summary>
        /// Cambiar las posiciones de la lista de articulos cacheados si así está establecido
        /// en el atributo OrdenarPorPosicion del filtro.
        /// </summary>
        private void ReordenarArticulosCache()
        {
            // Does nothing unless a Posicion change has been seen since the last sort. Sorting is
            // put off until a read, so the record being edited does not jump while it is changed.
            if (Filtro != null && Filtro.OrdenarPorPosicion && articulosDesordenados && cache != null)
            {
                // OrderBy keeps the current order for equal positions and builds a new list, so
                // the family entry has to be pointed at it again.
                cache = cache.OrderBy(a => a.Posicion).ToList();

                //Copiar los cambios a las cache de las familias
                if (Filtro.IdFamilia != null)
                {
                   if (cacheFamilias.ContainsKey(Filtro.IdFamilia.Value))
                    {
                        cacheFamilias[Filtro.IdFamilia.Value] = cache;
                    }
                }
                articulosDesordenados = false;
            }            
        }

        /// <summary>
        /// Manejador de eventos cuando cambia una propiedad de un articulo.
        /// Sólo entrará aquí en caso de que la lista de articulos de la cache esté ordenada por Posicion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void articulo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Si ha cambiado la posición de un articulo, notificar para restablecer el orden de la lista (no hacemos aún el cambio para que la ficha no se mueva)
            switch (e.PropertyName)
            {
                // Only a change to Posicion matters; any other property keeps the current order.
                case "Posicion":
                    articulosDesordenados = true;
                    break;
            }
        }

        /// <summary>
        /// Limpiar cualquier registro y el cursor, así no se filtrará (útil para cambiar el estado de la ficha)
        /// </summary>
        public void Clear()
        {
            Filtro = new FiltroArticulo();
            // Put back after building a fresh filter, which would otherwise leave ordering off for
            // the viewer.
            Filtro.OrdenarPorPosicion = ordenarPorPosicion; // volver a estableces, sino se establece a false (ordenar el visor de ficha)
            if (cache != null) cache.Clear();
            Current = null;
            // Drops every family list, so the next LoadArticulosFamilia reads from the database
            // again.
            if (cacheFamilias != null) cacheFamilias.Clear();
            articulosDesordenados = false;
            SendSourceChanged();

        }

        /// <summary>
        /// Actualizar la visualización del articulo (cuando se nuevo, por ejemplo, desde otra vista)
        /// </summary>
        public void Refresh()
        {
            SendSourceChanged();
        }

        /// <summary>
        /// Añadir articulo a la fuente del source
        /// </summary>
        /// <param name="articulo"></param>
        public void AddArticulo(Articulo articulo)
        {
            if (articulo == null) return;

            if (cache != null)
            {
                cache.Add(articulo);
            }
            Current = articulo;
            // Sends Reset instead of an add, so the view reloads fully. The new item's Posicion is
            // left as it was.
            SendSourceChanged(SourceChangedAction.Reset, articulo);
        }

        /// <summary>
        /// Remover el articulo
        /// </summary>
        /// <param name="articulo"></param>
        public void RemoveArticulo(Articulo articulo)
        {
            if (articulo == null) return;

            if (cache != null && cache.Contains(articulo))
            {
                cache.Remove(articulo);
                // Actualizar las posiciones ya que el artículo se ha borrado de la cache
                int pos = articulo.Posicion;
                for (int i = 0; i < cache.Count; i++)
                {
                    if (cache[i].Posicion > pos)
                    {
                        cache[i].Posicion = cache[i].Posicion - 1;
                        articulosDesordenados = true;
                    }
                }
                // Comprobar si el articulo eliminado está seleccionado
                if (Current == articulo)
                {
                    // Selects the item that now takes the removed position, or the last one when
                    // the removed item was at the end. GetArticulo returns null if no item has
                    // that Posicion.
                    Current = pos < NumeroTotalRegistros ? GetArticulo(pos) : GetArticulo(NumeroTotalRegistros - 1);
                }

                SendSourceChanged(SourceChangedAction.Remove, articulo);
            }
            else if (articulo == Current)
            {
                //Hemos anulado el articulo pero no está en cache en ese caso enviamos la notificacion para que se desmarque el articulo
                Current = null;
                SendSourceChanged(SourceChangedAction.Remove, articulo);
            }
            

        }

        /// <summary>
        /// Comprobar si un articulo está en la cache
        /// </summary>
        /// <param name="articulo"></param>
        /// <returns></returns>
        public bool ContainsArticulo(Articulo articulo)
        {
            bool contained = false;
            // Throws when cache is null and articulo is not null.
            if (articulo != null && cache.Contains(articulo))
            {
                return true;
            }
            return contained;
        }

        /// <summary>
        /// Actualizar el articulo en la cache para el cambio de familia
        /// </summary>
        /// <param name="articulo"></param>
        public void MoveArticuloToFamilia(Articulo articulo, Familia newFamilia, Familia oldFamilia)
        {
            // The old family's gap is closed the same way as in RemoveArticulo. The new family
            // only gets the item if that family is cached, placed last; if not, it appears at its
            // next database load.
            if (articulo == null || newFamilia == null || oldFamilia==null || cache == null) return;
            // Borrar de la antigua familia
            if (cacheFamilias.ContainsKey(oldFamilia.IdFamilia))
            {
                IList<Articulo> oldCache = cacheFamilias[oldFamilia.IdFamilia];
                if (oldCache.Contains(articulo))
                {
                    oldCache.Remove(articulo);
                    // Actualizar las posiciones ya que el artículo se ha borrado de la cache
                    for (int i = 0; i < oldCache.Count; i++)
                    {
                        if (oldCache[i].Posicion > articulo.Posicion)
                        {
                            oldCache[i].Posicion = oldCache[i].Posicion - 1;
                            articulosDesordenados = true;
                        }
                    }
                }
            }
            // Mostrarlo en la nueva familia si está cacheada
            if (cacheFamilias.ContainsKey(newFamilia.IdFamilia))
            {
                IList<Articulo> newCache = cacheFamilias[newFamilia.IdFamilia];
                if (!newCache.Contains(articulo))
                {
                    newCache.Add(articulo);
                    //Añadimos la posicion en último lugar
                    articulo.Posicion = newCache.Count - 1;
                }
            }

            Current = null;
            SendSourceChanged();
        }

        /// <summary>
        /// Devuelve el artículo que está posicionado en la posición dada. null en caso de que ninguno lo tenga.
        /// </summary>
        /// <param name="posicion"></param>
        /// <returns></returns>
        public Articulo GetArticulo(int posicion)
        {
            Articulo articulo = null;
            if (cache != null)
            {
                foreach (Articulo art in cache)
                {
                    if (art.Posicion == posicion)
                    {
                        articulo = art;
                        break;
                    }
                }
            }
            return articulo;
        }

        

        /// <summary>
        /// Seleccionar el siguiente articulo
        /// </summary>
        public void MoveToNextArticulo()
        {
            Articulo articulo = Current as Articulo;
            // Al siguiente
            if (cache != null && articulo != null)
            {
                ReordenarArticulosCache();
                // IndexOf is taken after sorting so the next item is the next by Posicion; an item
                // not in the list gives -1 and nothing moves.
                int pos = cache.IndexOf(articulo);
                if (pos >= 0 && (pos + 1) < cache.Count)
                {
                    Current = cache[pos + 1];
                    SendMovedToNextArticulo();
                }
            }
        }
        /// <summary>
        /// Seleccionar el anterior articulo
        /// </summary>
        /// <returns></returns>
        public void MoveToPreviousArticulo()
        {
            Articulo articulo = Current as Articulo;
            // Al anterior
            if (cache != null && articulo != null)
            {
                ReordenarArticulosCache();
                int pos = cache.IndexOf(articulo);
                // An item not in the list gives pos -1, and that fails this test too.
                if ((pos - 1) >= 0)
                {
                    Current = cache[pos - 1];
                    SendMovedToPreviousArticulo();
                }
            }
        }

        /// <summary>
        /// Devuelve los artículos de la familia de la cache (o de todas las familias si no se indica ninguna)
        /// </summary>
        /// <param name="idFamilia"></param>
        /// <returns></returns>
        public IEnumerable<Articulo> GetArticulosCache(int? idFamilia)
        {
            // Runs lazily. An id that was never loaded yields nothing, and with no id the families
            // come out in dictionary key order.
            if (cacheFamilias != null)
            {
                // Comprobar si es para todos los articulos
                if (!idFamilia.HasValue)
                {
                    foreach (int IdFamilia in cacheFamilias.Keys)
                    {
                        foreach (Articulo art in cacheFamilias[IdFamilia])
                        {
                            yield return art;
                        }
                    }
                }
                else if (cacheFamilias.ContainsKey(idFamilia.Value))
                {
                    foreach (Articulo art in cacheFamilias[idFamilia.Value])
                    {
                        yield return art;
                    }
                }
            }
        }

        /// <summary>
        /// Evento que notifica que se ha movido el articulo actual al siguiente
        /// </summary>
        public event EventHandler<EventArgs> MovedToNextArticulo;
        /// <summary>
        /// Evento que notifica que se ha movido el articulo actual a su anterior
        /// </summary>
        public event EventHandler<EventArgs> MovedToPreviousArticulo;


        /// <summary>
        /// Envía una notificación de que se ha movido el articulo, al siguiente
        /// </summary>
        private void SendMovedToNextArticulo()
        {
            if (MovedToNextArticulo != null) MovedToNextArticulo(this, new EventArgs());
        }
        /// <summary>
        /// Envía una notificación de que se ha movido el articulo, al anterior
        /// </summary>
        private void SendMovedToPreviousArticulo()
        {
            if (MovedToPreviousArticulo != null) MovedToPreviousArticulo(this, new EventArgs());
        }

        #region ISourceArticulo Members

        FiltroArticulo ISourceArticulo.Filtro
        {
            get { return base.Filtro; }
        }

        void ISourceArticulo.Filtrar()
        {
            base.Filtrar();
        }

        

        #endregion
    }

/// <summary>
/// Argumentos del evento de finalización de la búsqueda de artículos por descripción.
/// </summary>
public class BusquedaDescripcionFinalizadaEventArgs : EventArgs
{
    public BusquedaDescripcionFinalizadaEventArgs(ResultBusquedaDescripcionArticulo result)
    {
        Result = result;
    }

    /// <summary>
    /// Resultado de la búsqueda
    /// </summary>
    public ResultBusquedaDescripcionArticulo Result { get; private set; }
}
}
