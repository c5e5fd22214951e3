/*
 * Serves pages of an in-memory entity list to a virtual data source, while subclasses do the
 * filtering in the background. Filtrar queues ExecuteFiltro on the thread pool with the filter
 * text as its state and returns at once. The paging, count and index members all read whatever
 * list cache currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRADEVO.Base
{
    public abstract class TextFilteredVirtualSource<TEntidad> : VirtualSource
        where TEntidad: IEntidad
    {
        protected IList<TEntidad> cache;

        public void Filtrar(string text)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(ExecuteFiltro, text);
        }

        /// <summary> Ejecuta el filtrado </summary>
        protected abstract void ExecuteFiltro(object state);
	
	public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // registroFinal is exclusive. With 50 cached items, rows 10 to 30 return items 10..29,
            // but rows 40 to 60 return an empty list because 50 < 60.
            if(cache != null && cache.Count >= registroFinal)
            {
                List<object> datos = cache.Skip(registroInicial).Take(registroFinal - registroInicial).Cast<object>().ToList();

                SendBloqueDatosLoaded(registroInicial, registroFinal, datos, idPeticion);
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
                    return cache.Count;

                return 0;
            }
        }

        public override int GetNumeroRegistro(object registro)
        {
            int indice = -1;
            if (registro != null && cache != null)
            {
                // Throws InvalidCastException if registro is not a TEntidad, and returns -1 when
                // the entity is not found or when registro or cache is null.
                indice = cache.IndexOf((TEntidad)registro);
            }

            return indice;
        }

        public void Clear()
        {
            // Empties the existing list in place, so NumeroTotalRegistros reads 0 afterwards.
            if (cache != null)
                cache.Clear();
        }
    }
}
