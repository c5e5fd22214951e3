using DRADEVO.Modules.Venta;
using Xunit;

namespace ScalePos.Tests.Modules
{
    /// <summary>
    /// The sale screen's regions: one popup at a time, regions themselves stay.
    /// </summary>
    public class ModulesVentaTests
    {
        [Fact]
        public void AlMostrarUnPopup_SeOcultanLosDemasPopups_NoLasRegiones()
        {
            var layout = new LayoutList();
            layout.AddItem(1, false);
            layout.AddItem(2, true);
            layout.AddItem(3, true);
            layout.AddItem(2, false);   // repeated id keeps its first flag
            layout.SetVisible(1, true);
            layout.SetVisible(2, true);
            layout.SetVisible(3, true);

            layout.HidePopupsWithException(3);

            Assert.True(layout.IsRegionVisible(1));
            Assert.False(layout.IsRegionVisible(2));
            Assert.True(layout.IsRegionVisible(3));
            Assert.True(layout.IsAnyPopupVisible());

            layout.HidePopups();
            Assert.False(layout.IsAnyPopupVisible());
            Assert.True(layout.IsRegionVisible(1));
            Assert.False(layout.IsRegionVisible(99));
        }
    }
}
