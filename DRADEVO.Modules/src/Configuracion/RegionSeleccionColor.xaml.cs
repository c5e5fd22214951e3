/*
 * Shows the shared color palette in a list and raises OnColorSelected with the chosen palette
 * entry when the list reports a selection. Code can preselect a color by palette object or by hex
 * code, or clear the selection. NumeroFilas sets the list width through its change callback.
 */
using DRADEVO.Base;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DRADEVO.Modules.Configuracion
{   
    public partial class RegionSeleccionColor : UserControl, IRegionSeleccionColor
    {
        /// <summary>
        /// Default is 4. WPF does not run the callback for the default value, so the width is set
        /// only once NumeroFilas is given a different value.
        /// </summary>
        public static readonly DependencyProperty NumeroFilasProperty =
          DependencyProperty.Register("NumeroFilas", typeof(int), typeof(RegionSeleccionColor), 
          new PropertyMetadata(int.Parse("4"), new PropertyChangedCallback(NumeroFilas_changed)));

        public RegionSeleccionColor()
        {
            InitializeComponent();
            this.listBoxColores.ItemsSource = ColorPaleta.Colores;            
            this.listBoxColores.ItemSelected += new ItemSelectedEventHandler(listBoxColores_ItemSelelected);
        }

        public int NumeroFilas
        {
            get { return (int)this.GetValue(NumeroFilasProperty); }
            set { this.SetValue(NumeroFilasProperty, value); }
        }

        private static void NumeroFilas_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionSeleccionColor ctrl = (RegionSeleccionColor)d;
            int numeroFilas = (int)e.NewValue;
            // Integer division before the cast: 4 gives 320, and 3 gives 426 with the fraction
            // dropped; 0 throws DivideByZeroException.
            ctrl.listBoxColores.Width = (double)(1280 / numeroFilas);
        }

        /// <summary>
        /// Case-insensitive match on the hex code, and the first match wins. Null, empty or
        /// unmatched codes leave the current selection unchanged.
        /// </summary>
        public void SeleccionarColor(string hexCodigo)
        {
            if (!string.IsNullOrEmpty(hexCodigo))
            {
                foreach (ColorPaleta color in ColorPaleta.Colores)
                {
                    if (hexCodigo.ToLower().Equals(color.HexCodigo.ToLower()))
                    {
                        this.listBoxColores.SelectedItem = color;
                        return;
                    }
                }
            }
        }

        public void SeleccionarColor(ColorPaleta color)
        {
            this.listBoxColores.SelectedItem = color;
        }

        public void DeseleccionarColor()
        {
            this.listBoxColores.SelectedItem = null;
        }

        private void listBoxColores_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // A value that is not a ColorPaleta is passed on as null.
            SendOnColorSelected(e.Value as ColorPaleta);
        }

        public event EventHandler<ColorSelectedEventArgs> OnColorSelected;

        private void SendOnColorSelected(ColorPaleta color)
        {
            if (this.OnColorSelected != null)
            {
                this.OnColorSelected(this, new ColorSelectedEventArgs(color));
            }
        }
    }

    public class ColorSelectedEventArgs : EventArgs
    {
        public ColorSelectedEventArgs(ColorPaleta color)
        {
            this.Color = color;
        }

        public ColorPaleta Color { get; private set; }
    }
}
