using DRADEVO.DataService;
using Xunit;

namespace ScalePos.Tests.DataService
{
    public class SistemaPermisosTests
    {
        [Fact]
        public void UpdateSistema_NoPisaLosPermisos_QueSiguenLeyendoseEInsertandose()
        {
            string update = SqlHelperSistema.GetUpdate();
            Assert.DoesNotContain("Permisos", update);
            Assert.Contains("MinutosInactividad=@MinutosInactividad", update);
            Assert.Contains("S.PermisosVenta , S.PermisosSubTotal", SqlHelperSistema.GetSelect());
            Assert.Contains("@PermisosVenta , @PermisosSubTotal", SqlHelperSistema.GetInsert());
        }
    }
}
