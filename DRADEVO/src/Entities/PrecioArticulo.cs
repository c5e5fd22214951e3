/*
 * Works out an article's price for a tariff from its Precio entries. No entries give 0, and a
 * single entry is used whatever the weight. With several entries, the first whose range holds the
 * weight is used, or else the first entry. The chosen entry gives its offer price when the offer
 * applies, otherwise its default price.
 */
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public class PrecioArticulo : DRADEVO.Base.Entidad
    {
        //
        // Campos simples
        //
        public int IdTarifa
        {
            get;
            set;
        }

        //
        // Listas de objetos asociados.
        //
        List<Precio> precios = new List<Precio>();
        public List<Precio> Precios
        {
            get
            {
                return precios;
            }
        }

        //
        // Metodos
        //
        public decimal GetPrecio(decimal peso)
        {
            if (precios.Count == 0)
                return (decimal)0;
            if (precios.Count == 1)
                return GetValorPrecioByFecha(precios[0]);
            return GetValorPrecioByPeso(peso);
        }

        private decimal GetValorPrecioByFecha(Precio precio)
        {
            if (precio.IsOfertaAplicable)
                return precio.PrecioOferta;
            return precio.PrecioDefecto;
        }

        private decimal GetValorPrecioByPeso(decimal peso)
        {
            foreach (Precio precio in precios)
            {
                // Both bounds are inclusive: with ranges 0–1 and 1–2, a weight of 1 takes the
                // first.
                if ((peso >= precio.UnidadesMinimo) && (peso <= precio.UnidadesMaximo))
                    return GetValorPrecioByFecha(precio);
            }
            return GetValorPrecioByFecha(precios[0]);
        }
    }
}
