/*
 * Holds a WPF ControlTemplate together with an enumEstiloCampo value and has no behavior of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base.Informes
{
    public class BodyCampo
    {
        public ControlTemplate Template { get; set; }
        public enumEstiloCampo Estilo { get; set; }
    }
}
