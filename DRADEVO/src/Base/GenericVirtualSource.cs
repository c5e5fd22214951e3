using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase auxiliar base para elementos de seleccion basados en IScrollController y IEntity.
    /// </summary>
    /// <typeparam name="TEntidad">Tipo de la entidad.</typeparam>
    public class GenericVirtualSource<TEntidad> : VirtualSource
        where TEntidad : IEntidad
    {
        /// <summary>
        /// Listado de la carga de los datos.
        /// </summary>
        protected IList<TEntidad> cache;

        /// <summary>
        /// Obtiene el número de registros.
        /// </summary>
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

        /// <summary>
        /// Establece los datos que se van a mostrar cuando se soliciten.
        /// </summary>
        /// <param name="values">Datos.</param>
        public virtual void SetValues(IList<TEntidad> values)
        {
            // Si la cache ya contiene los mismos datos que los
            // que se desean establecer, ignorar la petición.
            if (cache != null && cache == values)
            {
                return;
            }

            // Clear empties the previous list object in place, so any other holder of that list
            // sees it empty. The new list is then kept by reference, not copied.
            this.Clear();
            cache = values;
            Current = null;
            this.SendSourceChanged();
        }

        /// <summary>
        /// Obtiene un bloque de datos.
        /// </summary>
        /// <param name="registroInicial">Posición del registro inicial.</param>
        /// <param name="registroFinal">Posición del registro final.</param>
        /// <param name="idPeticion">Identificador asociado a la petición.</param>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // A block is served only when the cache holds at least registroFinal items. Otherwise
            // an empty block is sent, not a partial one. Example: a request for 0 to 20 with 15
            // items cached returns an empty block.
            if (cache != null && cache.Count >= registroFinal)
            {
                List<object> bloqueDatos = cache
                    .Skip(registroInicial)
                    .Take(registroFinal - registroInicial)
                    .Cast<object>()
                    .ToList();

                this.SendBloqueDatosLoaded(registroInicial, registroFinal, bloqueDatos, idPeticion);
                return;
            }

            this.SendBloqueDatosLoaded(registroInicial, registroFinal, new List<object>(), idPeticion);
        }

        /// <summary>
        /// Obtiene el primer elemento.
        /// </summary>
        public TEntidad GetFirst()
        {
            if (cache != null && cache.Count > 0)
            {
                return cache[0];
            }

            return default(TEntidad);
        }

        /// <summary>
        /// Obtiene el elemento de la posicion indicada.
        /// </summary>
        public TEntidad GetElementAt(int index)
        {
            if (cache != null && index >= 0 && index < cache.Count)
            {
                return cache[index];
            }

            return default(TEntidad);
        }

        /// <summary>
        /// Añade la entidad al listado.
        /// </summary>
        /// <param name="entidad">Entidad.</param>
        public virtual void Add(TEntidad entidad)
        {
            if (cache == null)
            {
                // The cache is created on first Add, so Add works before SetValues.
                cache = new List<TEntidad>();
            }

            if (cache != null && entidad != null)
            {
                cache.Add(entidad);
                Current = entidad;
                this.SendSourceChanged(SourceChangedAction.ItemAdded, entidad);
            }
        }

        /// <summary>
        /// This overload does nothing until a cache exists. The position must lie within 0 to
        /// Count.
        /// </summary>
        public void Add(TEntidad entidad, int position)
        {
            if (cache != null && entidad != null)
            {
                cache.Insert(position, entidad);
                Current = entidad;
                this.SendSourceChanged(SourceChangedAction.ItemAdded, entidad);
            }
        }

        /// <summary>
        /// Elimina la entidad del listado.
        /// </summary>
        /// <param name="entidad">Entidad.</param>
        public void Remove(TEntidad entidad)
        {
            if (cache != null && entidad != null)
            {
                var index = cache.IndexOf(entidad);
                if (index >= 0)
                {
                    cache.Remove(entidad);

                    if (Current != null && Current.Equals(entidad))
                    {

                        if (cache.Count > 0)
                        {
                            // Selection moves to the previous item, or to the new first item when
                            // the head was removed. Example: removing index 3 selects the item now
                            // at index 2.
                            Current = index == 0 ? cache[0] : cache[index - 1];
                        }
                        else
                        {
                            Current = null;
                        }
                    }

                    this.SendSourceChanged(SourceChangedAction.ItemRemoved, entidad);
                }
            }
        }

        /// <summary>
        /// Obtiene el número de registro del registro solicitado.
        /// </summary>
        /// <param name="registro">Registro solicitado.</param>
        /// <returns>número de registro en la fuente de datos.</returns>
        public override int GetNumeroRegistro(object registro)
        {
            var index = -1;

            if (registro != null && cache != null)
            {
                // The cast throws if registro is not a TEntidad.
                index = cache.IndexOf((TEntidad)registro);
            }

            return index;
        }

        /// <summary>
        /// Elimina el listado.
        /// </summary>
        public virtual void Clear()
        {
            if (cache != null)
            {
                cache.Clear();
            }

            this.SendSourceChanged();
        }
    }
}
