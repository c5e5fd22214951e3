using DRADEVO.Entities;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoFiltroTests
    {
        [Fact]
        public void PriceListFilterKeepsSectionOrFamilyAndItsCloneIsANewQuery()
        {
            var filtro = new FiltroListadoPrecios();
            filtro.Familia = new Familia { IdFamilia = 4 };
            filtro.Seccion = new Seccion { IdSeccion = 2, Nombre = "Charcutería" };
            filtro.Tarifa = new Tarifa { IdTarifa = 1, Descripcion = "General" };

            // Section and family exclude each other.
            Assert.Null(filtro.Familia);

            FiltroListadoPrecios clone = filtro.Clone();
            Assert.NotEqual(filtro.Id, clone.Id);
            Assert.Equal(2, clone.Seccion.IdSeccion);
            Assert.Equal("Charcutería", clone.Seccion.Nombre);
            Assert.Equal("General", clone.Tarifa.Descripcion);
            Assert.NotSame(filtro.Seccion, clone.Seccion);

            clone.Clear();
            Assert.True(clone.IsEmpty);
            Assert.False(filtro.IsEmpty);
        }
    }
}
