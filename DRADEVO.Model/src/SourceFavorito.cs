/*
 * Keeps per-section lists of favourite articles for a paged virtual view, caching each section's
 * list and refetching it only when the data service reports changes since the anchor stored for
 * that section. Load selects the current section, refreshes its cache if needed, renumbers
 * Posicion to match list order and writes changed positions back. The other members act on the
 * current section's cached list: paging serves blocks ordered by Posicion, and adding or removing
 * a favourite adjusts positions and raises a change notification without calling the data service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Data.Common;

namespace DRADEVO.Model
{    
    public class SourceFavorito : VirtualSource, ISourceFavorito
    {        
        private int idSeccion;
        /// <summary>
        /// Favourite lists keyed by section id; idSeccion selects the one every other member uses.
        /// </summary>
        private Dictionary<int, IList<Articulo>> cache = new Dictionary<int, IList<Articulo>>();
        /// <summary>
        /// Change anchor per section; 0 forces a fetch on the next Load.
        /// </summary>
        private Dictionary<long, long> anchorFavoritos = new Dictionary<long, long>();
        
        public override int NumeroTotalRegistros
        {
            get
            {                                
                int result = 0;
                if (cache.ContainsKey(this.idSeccion) && cache[this.idSeccion] != null)
                {
                    result = cache[this.idSeccion].Count;
                }
                return result;
            }
        }

        public void Load(int idSeccion)
        {
            try
            {
                this.idSeccion = idSeccion;                
                if (!this.anchorFavoritos.ContainsKey(idSeccion))
                {
                    this.anchorFavoritos.Add(idSeccion, 0);
                }     
                IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();                
                // Si el anchor es 0 o ha habido modificacoines en los favoritos (comparamos con el anchor del último update de los favoritos), entonces obtenemos una lista nueva
                if (this.anchorFavoritos[idSeccion] == 0 || dataService.IsFavoritosDirty(this.anchorFavoritos[idSeccion], idSeccion))
                {
                    this.anchorFavoritos[idSeccion] = dataService.GetNewAnchor();
                    // A null list is stored as empty so later members can count and index it.
                    IList<Articulo> lista = dataService.GetFavoritos(idSeccion) ?? new List<Articulo>();
                    if (!cache.ContainsKey(idSeccion))
                    {
                        cache.Add(idSeccion, lista);
                    }
                    else
                    {
                        cache[idSeccion] = lista;
                    }                                        
                }                
                Dictionary<int, int> posiciones = new Dictionary<int,int>();
                // Positions are renumbered 0 to n-1 in list order and only the ones that differ
                // are written back: stored positions 0, 2, 3 become 0, 1, 2 and two updates are
                // sent.
                for (int i = 0; i < cache[this.idSeccion].Count; i++)
                {
                    Articulo articulo = cache[this.idSeccion][i];                    
                    if (articulo.Posicion != i)
                    {
                        articulo.Posicion = i;
                        posiciones.Add(articulo.IdArticulo, i);
                    }
                }
                if (posiciones.Count > 0)
                {
                    dataService.UpdatePosicionFavoritos(idSeccion, posiciones);
                }
            }
            catch
            {
                // Any failure resets the anchor so the next Load refetches, and leaves the section
                // with an empty list.
                this.anchorFavoritos[this.idSeccion] = 0;
                if (!cache.ContainsKey(this.idSeccion))
                {
                    cache.Add(this.idSeccion, new List<Articulo>());
                }
                else
                {
                    cache[this.idSeccion] = new List<Articulo>();                    
                }
            }      
            finally
            {
                // Every Load, successful or not, clears the current item and notifies listeners.
                Current = null;
                this.SendSourceChanged();    
            }
        }

        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion) 
        {
            // A block is served only if the list holds at least registroFinal items, otherwise an
            // empty block is sent. For 10 to 20 the items at indexes 10 through 19 are returned,
            // after re-sorting by Posicion so position changes show in paging order.
            if (cache.ContainsKey(this.idSeccion) && cache[this.idSeccion].Count >= registroFinal)
            {
                // Ordenamos la lista por posición por si se han realizado cambios de posición
                this.cache[this.idSeccion] = this.cache[this.idSeccion].OrderBy(a => a.Posicion).ToList();
                List<Object> lista = cache[this.idSeccion].Skip(registroInicial).Take(registroFinal - registroInicial).Cast<Object>().ToList();                
                this.SendBloqueDatosLoaded(registroInicial, registroFinal, lista, idPeticion);
            }
            else
            {
                this.SendBloqueDatosLoaded(registroInicial, registroFinal, new List<Object>(), idPeticion);
            }
        }
        
        public override int GetNumeroRegistro(object registro)
        {
            int result = -1;
            Articulo articulo = registro as Articulo;
            if (articulo != null && cache.ContainsKey(this.idSeccion))
            {
                // Index in the list's current order; -1 when the object is absent or no list
                // exists.
                result = cache[this.idSeccion].IndexOf(articulo);
            }
            return result;
        }

        public void AddFavorito(Articulo articulo)
        {
            if (cache.ContainsKey(this.idSeccion) && articulo != null)
            {
                // New favourites go to the end: with 4 stored, the new one gets Posicion 4.
                // Nothing happens if no list has been loaded for the section.
                articulo.Posicion = cache[this.idSeccion].Count;
                cache[this.idSeccion].Add(articulo);

                Current = articulo;
                this.SendSourceChanged(SourceChangedAction.add, articulo);
            }
        }

        public void RemoveFavorito(Articulo articulo)
        {
            if (cache.ContainsKey(this.idSeccion) && articulo != null && cache[this.idSeccion].Contains(articulo))
            {
                cache[this.idSeccion].Remove(articulo);
                Current = null;

                foreach (Articulo item in cache[this.idSeccion])
                {
                    // Later items move down one place to keep positions contiguous: removing
                    // Posicion 1 from 0, 1, 2, 3 leaves 0, 1, 2.
                    if (item.Posicion > articulo.Posicion)
                    {
                        item.Posicion = item.Posicion - 1;
                    }
                }
                this.SendSourceChanged(SourceChangedAction.remove, articulo);
            }
        }

        public Articulo GetFavoritoAt(int index)
        {
            Articulo result = null;
            if (cache.ContainsKey(this.idSeccion) && index >= 0 && index < cache[this.idSeccion].Count)
            {
                result = cache[this.idSeccion][index];
            }
            return result;
        }

        public bool ExistsFavorito(int idArticulo)
        {
            // Matches by IdArticulo, whereas RemoveFavorito and GetNumeroRegistro search with the
            // list's own equality check.
            if (cache.ContainsKey(this.idSeccion) )
            {
                foreach (Articulo item in cache[this.idSeccion])
                {
                    if (item.IdArticulo == idArticulo)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void Refresh() 
        {
            // Notifies listeners without reloading or re-reading the data service.
            this.SendSourceChanged();
        }
    }
}
