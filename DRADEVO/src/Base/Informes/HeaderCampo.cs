/*
 * Describes a report column header: its title, width and optional WPF template. Width starts as
 * NaN, which WPF treats as automatic sizing.
 */
using System.Windows.Controls;

namespace DRADEVO.Base.Informes
{
    public class HeaderCampo
    {
        public HeaderCampo()
        {
            this.Width = double.NaN;
        }

        public string Titulo { get; set; }
        public double Width { get; set; }
        public ControlTemplate Template { get; set; }
    }
}
