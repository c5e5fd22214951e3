using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    /// <summary>
    /// Lógica de interacción para EditorLineas.xaml
    /// </summary>
    public partial class EditorLineas : UserControl
    {
        public EditorLineas()
        {
            InitializeComponent();

            //asigno textos
            tbPropiedadesTexto.Text = Strings.Get("sPropiedadesLinea");
            // Captions are read once here, so a later culture change does not update them.
            tbPropiedadesRadius.Text = Strings.Get("sPropiedadesRadius");
        }


        public bool IsComboRadiusVisible
        {
            get { return (bool)GetValue(IsComboRadiusVisibleProperty); }
            set { SetValue(IsComboRadiusVisibleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsComboRadiusVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsComboRadiusVisibleProperty =
            DependencyProperty.Register("IsComboRadiusVisible", typeof(bool), typeof(EditorLineas));    
    }
}
