/*
 * Serves a ticket template's elements to a virtual list. SetPlantilla loads them into the cache,
 * GetBloqueDatos returns blocks sorted by Posicion, and GetElementoMasCercano finds the element at
 * or after a position.
 */
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class SourceElementosPlantillaTiquet : GenericVirtualSource<ElementoTiquet>
    {
        public void SetPlantilla(PlantillaTiquet plantilla)
        {
            this.SetValues(plantilla.Elementos);
        }

        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // A block is served only when the cache holds at least registroFinal items; otherwise
            // an empty block goes back with the same request id. The range excludes its end, so 2
            // to 5 returns sorted indexes 2, 3 and 4.
            if (this.cache != null && this.cache.Count >= registroFinal)
            {
                List<ElementoTiquet> lElementosSource = this.cache.OrderBy(t => t.Posicion).ToList();
                List<object> lElementosReturned = lElementosSource.Skip(registroInicial).Take(registroFinal - registroInicial).Cast<object>().ToList();
                this.SendBloqueDatosLoaded(registroInicial, registroFinal, lElementosReturned, idPeticion);
            }
            else
            {
                this.SendBloqueDatosLoaded(registroInicial, registroFinal, new List<object>(), idPeticion);
            }
        }

        /// <summary>
        /// Returns the first element whose Posicion is at least the given one, the last element if
        /// all are lower, or null if the cache is empty. Example: with positions 1, 4 and 7,
        /// position 5 gives 7 and position 9 gives 7.
        /// </summary>
        public ElementoTiquet GetElementoMasCercano(int posicion)
        {
            List<ElementoTiquet> lElementos = this.cache.OrderBy(t => t.Posicion).ToList();
            if (lElementos.Count == 0)
            {
                return null;
            }

            foreach (ElementoTiquet elementoCache in lElementos)
            {
                if (elementoCache.Posicion == posicion)
                {
                    return elementoCache;
                }
                else if (elementoCache.Posicion > posicion)
                {
                    return elementoCache;
                }
            }
            return lElementos[lElementos.Count - 1];
        }
    }
}
