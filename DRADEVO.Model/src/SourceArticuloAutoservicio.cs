/*
 * A virtual list source of self-service articles kept in an in-memory cache. Load fetches the
 * articles for the default section and renumbers their Posicion values to match list order, saving
 * only the changed positions. Reads in blocks return the cache sorted by Posicion. The add and
 * remove methods keep positions contiguous from 0 and raise source-changed notifications so bound
 * views reload.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRADEVO.Model
{
    public class SourceArticuloAutoservicio : VirtualSource, ISourceArticuloAutoservicio
    {
        #region Fields

        /// <summary>
        /// While the cache is null, the count is 0 and every mutating method does nothing;
        /// idSeccionDefecto is 0 when no default section exists.
        /// </summary>
        private List<Articulo> cache;
        private int idSeccionDefecto;

        #endregion

        #region Properties

        public override int NumeroTotalRegistros
        {
            get { return cache == null ? 0 : cache.Count; }
        }

        #endregion

        #region Methods

        public void Load()
        {
            try
            {
                IDataServiceArticulo dataServiceArticulo = DRADEVO.Base.Container.Instance.Get<IDataServiceArticulo>();

                Seccion seccion = dataServiceArticulo.GetSeccionDefecto();
                idSeccionDefecto = seccion != null ? seccion.IdSeccion : 0;

                cache = dataServiceArticulo.GetArticulosAutoservicio(idSeccionDefecto);

                //Actualización posiciones.
                Dictionary<int, int> posiciones = new Dictionary<int, int>();
                // Positions are made equal to list indexes. For example, stored positions 0, 2, 5
                // become 0, 1, 2, and only the second and third articles' ids go into the
                // dictionary. A repeated IdArticulo among changed articles would make
                // Dictionary.Add throw, which is handled by the catch.
                for (int i = 0; i < cache.Count; i++)
                {
                    Articulo articulo = cache[i];
                    if (articulo.Posicion != i)
                    {
                        articulo.Posicion = i;
                        posiciones.Add(articulo.IdArticulo, i);
                    }
                }
                if (posiciones.Count > 0)
                {
                    // The data service is called only when at least one position changed.
                    dataServiceArticulo.UpdatePosicionArticuloAutoservicio(posiciones);
                }
            }
            catch (Exception ex)
            {
                // On failure the cache becomes an empty list, so the source reports 0 records, and
                // the exception is still thrown to the caller.
                cache = new List<Articulo>();
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike, so no stale Current survives a reload.
                Current = null;
            }
        }

        /// <summary>
        /// A block is served only when the cache holds at least registroFinal items. Otherwise an
        /// empty list is sent, for example for a request of 10 to 20 against 15 items, rather than
        /// a partial block.
        /// </summary>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            if (cache != null && cache.Count >= registroFinal)
            {
                // The cache is replaced by a copy sorted by Posicion, so the index-based lookups
                // used elsewhere follow display order.
                cache = cache.OrderBy(a=>a.Posicion).ToList();
                // Skip and Take select the half-open range: (10, 20) yields the articles at
                // indexes 10 to 19.
                List<object> bloque = cache.Skip(registroInicial).Take(registroFinal - registroInicial).Cast<object>().ToList();

                SendBloqueDatosLoaded(registroInicial, registroFinal, bloque, idPeticion);
            }
            else
            {
                SendBloqueDatosLoaded(registroInicial, registroFinal, new List<object>(), idPeticion);
            }
        }    

        /// <summary>
        /// Returns -1 for a non-Articulo value, a null cache or an article not in the cache.
        /// Because IndexOf is used, the match relies on Articulo's equality.
        /// </summary>
        public override int GetNumeroRegistro(object registro)
        {
            int indice = -1;
            Articulo articulo = registro as Articulo;
            if (articulo != null && cache != null)
            {
                indice = cache.IndexOf(articulo);
            }

            return indice;
        }

        public void AddArticulo(Articulo articulo)
        {
            if(cache == null || articulo == null)
            {
                return;
            }

            // The new article gets the next position after the current last one and becomes
            // Current.
            articulo.Posicion = cache.Count;
            cache.Add(articulo);            
            Current = articulo;
            SendSourceChanged(SourceChangedAction.Agregar, articulo);
        }

        /// <summary>
        /// The articles receive consecutive positions after the existing ones. A single general
        /// change notification is raised, and Current is not set.
        /// </summary>
        public void AddArticulos(IList<Articulo> articulos)
        {           
            if (cache == null || articulos == null || articulos.Count == 0)
            {
                return;
            }

            int posicion = cache.Count;
            foreach (Articulo articulo in articulos)
            {
                articulo.Posicion = posicion;
                cache.Add(articulo);
                posicion++;
            }
            
            SendSourceChanged();
        }

        public void RemoveArticulo(Articulo articulo)
        {
            if(cache == null || articulo == null)
            {
                return;
            }

            if (cache.Contains(articulo))
            {
                cache.Remove(articulo);
                Current = null;
              
                // After the removal, every article positioned after the removed one moves up by
                // one. Removing position 2 from 0 to 4 turns 3 and 4 into 2 and 3, keeping
                // positions contiguous.
                foreach (Articulo articuloAux in cache)
			    {
			        if(articuloAux.Posicion > articulo.Posicion)
                    {
                        articuloAux.Posicion--;
                    }                    
			    }

                SendSourceChanged(SourceChangedAction.Eliminar, articulo);
            }
        }

        public Articulo GetArticuloAt(int index)
        {
            Articulo articulo = null;
            if (cache != null && index >= 0 && index < cache.Count)
            {
                articulo = cache[index];
            }
            
            return articulo;
        }

        /// <summary>
        /// A linear search by IdArticulo that returns true at the first match.
        /// </summary>
        public bool ExistsArticulo(int idArticulo)
        {
            bool sePuedeRealizarLaVenta = false;
            if (cache != null)
            {
                foreach (Articulo articuloAux in cache)
                {
                    if (articuloAux.IdArticulo == idArticulo)
                    {
                        sePuedeRealizarLaVenta = true;
                        break;
	                }
                }
                
                    
            }

            return sePuedeRealizarLaVenta;
        }

        /// <summary>
        /// Empties the cache but keeps the list object, so later adds still work. It then clears
        /// Current and notifies views.
        /// </summary>
        public void Clear()
        {
            if(cache != null)
            {
                cache.Clear();
            }

            Current = null;
            Refresh();
        }

        public void Refresh()
        {
            SendSourceChanged();
        }
       
        #endregion
    }

}
