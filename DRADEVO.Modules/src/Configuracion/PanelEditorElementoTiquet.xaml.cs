/*
 * Edits a single ticket element. Initialize binds the element to four sub-panels, collapses all of
 * them, and then shows only the panel that matches TipoElemento: 1 shows the header panel, 4 shows
 * the total panel in training mode only, 8 shows the barcode panel and 9 shows the free-text
 * panel. Every user edit raises ElementoTiquetChanged for the owner. The barcode lookup raises
 * OnSeleccionCodigoBarras, and ChangeCodigoBarras writes a chosen barcode into the element. The
 * header radio buttons store their short value in the element's TextAlignment.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelEditorElementoTiquet : UserControl
    {    
        /// <summary>
        /// The element passed to the last Initialize call, which the handlers write into. It is
        /// null if Initialize was given null.
        /// </summary>
        private ElementoTiquet currentElemento;
        public event EventHandler ElementoTiquetChanged;
        public event EventHandler OnSeleccionCodigoBarras;
           
        public PanelEditorElementoTiquet()
        {
            this.InitializeComponent();
            rbTiposCabecera.OnRadioButtonClick += new EventHandler<RadioButtonListSelectionChangedEventArgs>(rbTiposCabecera_OnRadioButtonClick);
            chkMostrarLogo.Click += new RoutedEventHandler(chkMostrarLogo_Click);
            tBoxTextoLibre.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxTextoLibre_OnExitPorTeclado);
            chkMostrarTotalTraining.Click += new RoutedEventHandler(chkMostrarTotalTraining_Click);
            lookUpCodigoBarras.Click += new EventHandler<EventArgs>(lookUpCodigoBarras_Click);
            
            // constantes
            tbTextoLibre.Text = Strings.Get("sIntroduzcaTexto");
            tCodigoBarras.Text = Strings.Get("sCodigoBarras");
            // The item values 0, 1 and 2 are added as short. The click handler casts the value
            // back to short and stores it in TextAlignment.
            rbTiposCabecera.AddItem((short)0, Strings.Get("sNinguna"));
            rbTiposCabecera.AddItem((short)1, Strings.Get("sSimplificada"));
            rbTiposCabecera.AddItem((short)2, Strings.Get("sCompleta"));
            chkMostrarLogo.Content = Strings.Get("sMostrarLogo");

            chkMostrarTotalTraining.Content = Strings.Get("sMostrarTotalTraining");
        }

        public void Initialize(ElementoTiquet elemento)
        {
            currentElemento = elemento;
            // DataContext is assigned before the null check, so passing null also clears the
            // bindings of all four panels.
            PanelCabecera.DataContext = elemento;
            PanelTextoLibre.DataContext = elemento;
            PanelCodigoBarras.DataContext = elemento;
            PanelTotalTiquet.DataContext = elemento;
            
            // All panels are collapsed first so that only the panel for the current type is
            // visible. Any type other than 1, 4, 8 or 9 leaves every panel hidden.
            HidePanels();

            if (elemento == null)
                return;

            switch (elemento.TipoElemento)
            {
                case 1:
                    ShowPanelCabeceraEmpresa();
                    break;
                case 4:
                    // Type 4 shows nothing unless training mode is on.
                    if (HelperConfigManager.UseTrainingMode)
                        ShowPanelTotalTiquet();
                    break;
                case 8:
                    ShowPanelCodigoBarras();
                    break;
                case 9:
                    // The free-text type forces TextAlignment to 2 on every load, overwriting any
                    // earlier value.
                    elemento.TextAlignment = 2;
                    ShowPanelTextoLibre();
                    HelperView.SetFocus(tBoxTextoLibre);
                    // Puts the caret after the existing text with nothing selected; for example, 7
                    // characters of text puts the caret at 7.
                    tBoxTextoLibre.Select(tBoxTextoLibre.Text.Length, 0);
                    break;
            }
        }

        public void HidePanels()
        {
            PanelCabecera.Visibility = Visibility.Collapsed;
            PanelTextoLibre.Visibility = Visibility.Collapsed;
            PanelCodigoBarras.Visibility = Visibility.Collapsed;
            PanelTotalTiquet.Visibility = Visibility.Collapsed;
        }

        private void ShowPanelTextoLibre()
        {
            PanelTextoLibre.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Free-text edits are reported only when the box is left by keyboard, not on each
        /// keystroke.
        /// </summary>
        private void tBoxTextoLibre_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            SendElementoTiquetChanged();
        }

        private void ShowPanelCabeceraEmpresa()
        {
            PanelCabecera.Visibility = Visibility.Visible;
        }

        private void ShowPanelTotalTiquet()
        {
            PanelTotalTiquet.Visibility = Visibility.Visible;
        }

        private void rbTiposCabecera_OnRadioButtonClick(object sender, RadioButtonListSelectionChangedEventArgs e)
        {
            // Writes the clicked item's value into the element, so choosing the item added with 2
            // stores 2. This assumes Initialize has set currentElemento.
            currentElemento.TextAlignment = (short)e.Value;
            SendElementoTiquetChanged();
        }

        private void chkMostrarLogo_Click(object sender, RoutedEventArgs e)
        {
             // Only notifies the owner; this handler does not write to the element itself.
             SendElementoTiquetChanged();
        }

        private void chkMostrarTotalTraining_Click(object sender, RoutedEventArgs e)
        {
            SendElementoTiquetChanged();
        }

        private void ShowPanelCodigoBarras()
        {
            PanelCodigoBarras.Visibility = Visibility.Visible;
        }

        private void lookUpCodigoBarras_Click(object sender, EventArgs e)
        {
            SendOnSeleccionCodigoBarras();
        }

        public void ChangeCodigoBarras(ConfigCodigoBarras codigoBarras)
        {
            if (currentElemento != null)
            {
                // Ignored when no element is loaded. The id is stored as text; for example,
                // IdCodigoBarras 12 becomes "12" in ValorTexto, and the description goes to
                // DescripcionAuxiliar.
                currentElemento.ValorTexto = codigoBarras.IdCodigoBarras.ToString();
                currentElemento.DescripcionAuxiliar = codigoBarras.Descripcion;
                SendElementoTiquetChanged();
            }
        }

        /// <summary>
        /// Shared by every edit handler, and does nothing when there is no subscriber.
        /// </summary>
        private void SendElementoTiquetChanged()
        {
            if (ElementoTiquetChanged != null)
                ElementoTiquetChanged(this, new EventArgs());
        }

        private void SendOnSeleccionCodigoBarras()
        {
            if (OnSeleccionCodigoBarras != null)
                OnSeleccionCodigoBarras(this, new EventArgs());
        }
    }
}
