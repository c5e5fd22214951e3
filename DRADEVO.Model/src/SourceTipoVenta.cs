/*
 * Serves sale types as a paged virtual source. Load fetches the whole list from the service into a
 * cache and signals that the source changed, and data blocks are then cut from that cache.
 * GetTipoVentaTerminal returns the cached entry whose id matches the terminal's configured sale
 * type, or the first cached entry when none matches. Clear drops the cache and signals the change
 * again.
 */
using System;
using DRADEVO.Base;
using System.Collections.Generic;
using DRADEVO.Entities;
using System.Linq;

namespace DRADEVO.Model
{
    public class SourceTipoVenta : VirtualSource, ISourceTipoVenta
    {
        /// <summary>
        /// Null before Load and after Clear, and NumeroTotalRegistros reports 0 while it is null.
        /// </summary>
        private IList<TipoVenta> cache;

        public void Load()
        {
            IDataServiceTipoVenta serviceTipoVenta =
                Container.Instance.Get<IDataServiceTipoVenta>();

            this.cache = serviceTipoVenta.GetTiposVenta();

            base.SendSourceChanged();
        }

        public TipoVenta GetFirst()
        {
            // Null before Load.
            return this.cache == null ? null : this.cache[0];
        }

        /// <summary>
        /// Returns the cached instance rather than the one from the system service, so the caller
        /// gets the same object the source lists and GetNumeroRegistro can locate.
        /// </summary>
        public TipoVenta GetTipoVentaTerminal()
        {
            if (cache != null)
            {
                IDataServiceSistema svcSistema = Container.Instance.Get<IDataServiceSistema>();
                TipoVenta tipoVentaTerminal = svcSistema.GetTipoVentaTerminal();
                foreach (TipoVenta tipo in this.cache)
                {
                    if (tipoVentaTerminal.IdTipoVenta == tipo.IdTipoVenta)
                    {
                        return tipo;
                    }
                }
                //Cogemos el primero que encontremos
                return this.GetFirst();
            }
            return this.GetFirst();
        }

        public void Clear()
        {
            this.cache.Clear();
            this.cache = null;
            base.SendSourceChanged();
        }

        public override int NumeroTotalRegistros
        {
            get
            {
                if (this.cache != null)
                {
                    return this.cache.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// registroFinal is exclusive. Example: 0 to 20 on 25 cached items returns items 0 to 19.
        /// When the cache holds fewer than registroFinal items, as with 20 to 40 on 25, an empty
        /// list is sent. Every request is answered with its own idPeticion.
        /// </summary>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            if (this.cache != null)
            {
                if (this.cache.Count >= registroFinal)
                {
                    var data = this.cache.Skip(registroInicial).
                        Take(registroFinal - registroInicial).Cast<object>().ToList();
                    this.SendBloqueDatosLoaded(registroInicial, registroFinal, data, idPeticion);
                    return;
                }
            }

            this.SendBloqueDatosLoaded(registroInicial, registroFinal,
                new List<object>(), idPeticion);
        }

        public override int GetNumeroRegistro(object registro)
        {
            // -1 is returned when registro is null or nothing has been loaded.
            int index = -1;
            if (registro != null && this.cache != null)
            {
                index = this.cache.IndexOf(registro as TipoVenta);
            }
            return index;
        }
    }
}
