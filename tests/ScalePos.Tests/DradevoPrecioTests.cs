using System;
using DRADEVO.Entities;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoPrecioTests
    {
        static Precio NuevoPrecio(decimal minimo, decimal maximo, decimal precio)
        {
            return new Precio { UnidadesMinimo = minimo, UnidadesMaximo = maximo, PrecioDefecto = precio };
        }

        [Fact]
        public void OfferPriceAppliesOnlyWhileItsPeriodLasts()
        {
            var precioArticulo = new PrecioArticulo();
            Precio precio = NuevoPrecio(0, 999999, 10m);
            precio.PrecioOferta = 8m;
            precioArticulo.Precios.Add(precio);

            Assert.Equal(10m, precioArticulo.GetPrecio(1));

            precio.FechaInicioOferta = DateTime.Today.AddDays(-1);
            Assert.Equal(8m, precioArticulo.GetPrecio(1));

            precio.FechaFinOferta = DateTime.Today.AddDays(-1);
            Assert.Equal(10m, precioArticulo.GetPrecio(1));

            precio.FechaInicioOferta = DateTime.Today.AddDays(1);
            precio.FechaFinOferta = DateTime.MinValue;
            Assert.Equal(10m, precioArticulo.GetPrecio(1));
        }

        [Fact]
        public void WeightRangesPickTheirPriceAndFallBackToTheFirst()
        {
            var precioArticulo = new PrecioArticulo();
            precioArticulo.Precios.Add(NuevoPrecio(0, 1, 12m));
            precioArticulo.Precios.Add(NuevoPrecio(1.001m, 5, 10m));

            Assert.Equal(12m, precioArticulo.GetPrecio(1));
            Assert.Equal(10m, precioArticulo.GetPrecio(2.5m));
            Assert.Equal(12m, precioArticulo.GetPrecio(7));
        }
    }
}
