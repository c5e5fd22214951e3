/*
 * Base class for a virtual data source whose rows come from an in-memory cache that a derived
 * class fills by running a filter. Filtrar hands the current filter to ExecuteFiltro on a
 * thread-pool thread. Block requests, the total count and row lookups are all answered from the
 * cache. Clear empties the cache and raises a source change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DRADEVO.Base
{
    public abstract class FilteredVirtualSource<TEntidad, TFiltro> : VirtualSource where TEntidad : IEntidad where TFiltro : IFiltro, new()
    {
        private TFiltro filtro;

        protected IList<TEntidad> cache;

        protected abstract void ExecuteFiltro(object state);

        public TFiltro Filtro
        {
            get
            {
                // Created on first read, so Filtrar always has a filter to pass even if none was
                // set.
                if (filtro == null)
                {
                    filtro = new TFiltro();
                }
                return filtro;
            }
            protected set 
            { 
                filtro = value; 
            }
        }

        public void Filtrar()
        {
            // Returns at once; ExecuteFiltro runs later on a pool thread, so the cache may not be
            // filled yet when this returns.
            ThreadPool.QueueUserWorkItem(ExecuteFiltro, Filtro);
        }

        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // A block is served only when the cache reaches its end index; for example, a cache of
            // 50 with a request for 40 to 60 sends an empty list, not the 10 rows it holds.
            if (cache != null && cache.Count >= registroFinal)
            {
                var list = cache.Skip(registroInicial).Take(registroFinal - registroInicial).Cast<Object>().ToList();
                SendBloqueDatosLoaded(registroInicial, registroFinal, list, idPeticion);
            }
            else
            {
                SendBloqueDatosLoaded(registroInicial, registroFinal, new List<object>(), idPeticion);
            }
        }

        public override int NumeroTotalRegistros
        {
            get 
            {
                if (cache != null)
                {
                    return cache.Count;
                }
                return 0;
            }
        }

        public override int GetNumeroRegistro(object registro)
        {
            int i = -1;
            if (registro != null && cache != null)
            {
                // Gives -1 for a null row, a missing cache or a row not in the cache; a row that
                // is not a TEntidad throws on the cast.
                i = cache.IndexOf((TEntidad)registro);
            }
            return i;
        }

        public virtual void Clear()
        {
            if (cache != null)
            {
                cache.Clear();
            }
            SendSourceChanged();
        }
    }
}
