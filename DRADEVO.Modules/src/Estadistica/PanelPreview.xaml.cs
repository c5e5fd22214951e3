/*
 * Backs a WPF user control that adds no logic of its own and only builds the visual tree declared
 * in its markup.
 */
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Utils;
using System.Drawing.Printing;
using ConfigurationManager = System.Configuration.ConfigurationManager;
using DRADEVO.Base;
namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Lógica de interacción para PanelPreview.xaml
    /// </summary>
    public partial class PanelPreview : UserControl
    {
        public PanelPreview()
        {
            // This must run before anything else in the constructor, because named elements from
            // the markup stay null until it does.
            InitializeComponent();
        }
    }
}
