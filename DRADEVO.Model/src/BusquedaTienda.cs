/*
 * Looks up shops by name for a description search. The shop list is loaded into a cache on the
 * first search, reused by later searches, and dropped only by Clear. Each search filters that
 * cached list. A one-character query is first matched against the start of names and falls back to
 * a substring match only when nothing starts with it. Longer queries use substring matching
 * directly.
 */
using System;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class BusquedaTienda : GenericBusquedaDescripcion<Tienda>, IBusquedaTienda
    {
        /// <summary>
        /// Shared by every search until Clear empties it and sets it to null.
        /// </summary>
        private List<Tienda> cache;

        protected override IList<Tienda> GetValues(string textoABuscar)
        {
            try
            {
                if (cache == null)
                {
                    var data = new GestorDataTienda();
                    cache = data.Load();
                }

                // Length 1 selects StartsWith and any other length selects Contains. For example,
                // "x" against "Box" finds nothing at the start, so the next step retries with
                // Contains and returns that shop.
                var resultado = FiltrarTiendas(textoABuscar, textoABuscar.Length != 1 ? true : false);
                if (resultado.Count == 0 && textoABuscar.Length == 1)
                {
                    resultado = FiltrarTiendas(textoABuscar, true);
                }
                return resultado;
            }
            catch (Exception ex)
            {
                // Any failure, including the load, is reported through the base class, and the
                // search yields an empty list instead of throwing.
                base.ShowMessageError(ex);
                return new List<Tienda>();
            }           
        }

        /// <summary>
        /// Filtra los tipos de tiendas según el texto a buscar y el algoritmo por el que ha de buscar
        /// </summary>
        /// <param name="textoABuscar">Cadena a buscar</param>
        /// <param name="usarContains">Si es true, utiliza el método Contains, si es false, utiliza el método StartsWith</param>
        /// <returns>Lista de tiendas filtrada</returns>
        private IList<Tienda> FiltrarTiendas(string textoABuscar, bool usarContains)
        {
            List<Tienda> resultado = new List<Tienda>();
            // Both sides are compared in lower case; shop names are also trimmed, the query is
            // not.
            string textoBuscado = textoABuscar != null ? textoABuscar.ToLower() : "";
            string descripcion;
            foreach (var t in cache)
            {
                descripcion = t.Nombre != null ? t.Nombre.ToLower().Trim() : "";
                // An empty query matches every shop, including those without a name.
                if (string.IsNullOrEmpty(textoBuscado)) //mostramos todas las tiendas
                {
                    resultado.Add(t);
                }
                else if (!string.IsNullOrEmpty(descripcion))
                {
                    if (usarContains)
                    {
                        if (descripcion.Contains(textoBuscado)) 
                        {
                            resultado.Add(t); 
                        }
                    }
                    else
                    {
                        if (descripcion.StartsWith(textoBuscado)) 
                        {
                            resultado.Add(t); 
                        }
                    }
                }
            }

            return resultado;
        }
        
        public void Clear()
        {
            // Setting the cache to null makes the next GetValues reload the shops from
            // GestorDataTienda.
            if (cache != null)
            {
                cache.Clear();
                cache = null;
            }
        }
    }
}
