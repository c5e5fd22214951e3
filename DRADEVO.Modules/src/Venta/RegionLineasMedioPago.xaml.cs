/*
 * Shows the payment-method lines of a sale as a keyboard-navigable list bound to the collection
 * model's lines, with a style chosen per line. Each row registers three fields with the list's
 * field navigator: an amount text box, an initials button and a delete button. Finishing an edit
 * or asking for a new row calls ImporteChanged, the delete button removes the line, and the
 * initials button raises OnSeleccionMoneda for the host. Binding and the focus subscription are
 * set up on Loaded and undone on Unloaded, all reached through the IControllerVenta in
 * DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;


namespace DRADEVO.Modules.Venta
{    
    /// <summary>
    /// Gives the selected line the edit style and other lines the normal one. Resources are looked
    /// up from the enclosing RegionLineasMedioPago, so the result is null when the container is
    /// outside one or the item is not a MedioPagoDocumento.
    /// </summary>
    public class StyleSelectorLineasMedioPago: StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement parent = HelperView.GetParent((container as FrameworkElement), typeof(RegionLineasMedioPago),false);            
            MedioPagoDocumento medioPago = item as MedioPagoDocumento;                
            if (parent != null && medioPago != null)
            {
                if (((EntidadSeleccionable)medioPago).IsSelected)
                {
                    return (Style)parent.TryFindResource("StyleLineaMedioPagoEdit");
                }

                return (Style)parent.TryFindResource("StyleLineaMedioPago");
            }
            return null;
        }
    }

    /// <summary>
    /// Reads values[0] as the collected flag and values[1] as the selected flag. Collected wins, so
    /// a line that is both collected and selected gets the green style.
    /// </summary>
    public class StyleLineaEntregadoConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isSelected = false;
            bool isCobrado = false;
            // Only the first value is checked for UnsetValue; when it is unset, both flags stay
            // false and the black style is returned.
            if (values[0] != DependencyProperty.UnsetValue)
            {
                isCobrado = (bool)values[0];                
                isSelected = (bool)values[1];
            }

            if (isCobrado)
            {
                return (Style)Application.Current.Resources["RectCristalVerde"];
            }

            if (isSelected)
            {
                 return (Style)Application.Current.Resources["RectCristalSeleted"];                            
            }                
            return (Style)Application.Current.Resources["RectCristalNegro"];            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way conversion only.
            throw new NotSupportedException();
        }
    }

    public partial class RegionLineasMedioPago : UserControl
    {
        private Teclado teclado;

        public RegionLineasMedioPago()
        {
            InitializeComponent();
            tbMediosPago.Text = Strings.Get("sMediosPago");
            tbCambio.Text = Strings.Get("sCambio");
            // Each field pairs a panel name with a control name, and the control name is what
            // FieldName holds in the button handler.
            this.ListBox.FieldNavigator.AddField("PanelImporte", "tBoxImporte", TypeControl.TextBox);
            this.ListBox.FieldNavigator.AddField("PanelIniciales", "btIniciales", TypeControl.Button);
            this.ListBox.FieldNavigator.AddField("PanelBorrar", "btBorrar", TypeControl.Button);
            this.ListBox.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            this.ListBox.FieldNavigator.OnEditionFinished += new EventHandler<FieldEditionFinishedEventArgs>(FieldNavigator_OnEditionFinished);
            this.ListBox.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);
            this.ListBox.ItemSelelected += new ItemSelectedEventHandler(ListBox_ItemSelelected);
            this.Loaded += new RoutedEventHandler(RegionLineasMedioPago_Loaded);
            this.Unloaded += new RoutedEventHandler(RegionLineasMedioPago_Unloaded);
        }

        /// <summary>
        /// A collected line cannot stay selected, so its selection is cleared at once.
        /// </summary>
        void ListBox_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            if ((e.Value as MedioPagoDocumento).IsCobrado)
            {
                this.ListBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// A new row is allowed only when ImporteChanged returns true; false cancels it.
        /// </summary>
        void FieldNavigator_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            bool canceled = !this.Controller.ModelVenta.ModelDocumento.ModelCobro.ImporteChanged();
            e.Cancel = canceled;
        }

        /// <summary>
        /// Re-applies the amount when an edit ends and there is a current line; the return value is
        /// ignored here.
        /// </summary>
        void FieldNavigator_OnEditionFinished(object sender, FieldEditionFinishedEventArgs e)
        {
            if (this.Controller != null && this.Controller.ModelVenta.ModelDocumento.ModelCobro.CurrentLineaMedioPago != null)
            {
                this.Controller.ModelVenta.ModelDocumento.ModelCobro.ImporteChanged();
            }
        }

        /// <summary>
        /// After a line is deleted, focus goes back to the amount field.
        /// </summary>
        void FieldNavigator_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            if (e.FieldName == "btBorrar")
            {
                this.Controller.ModelVenta.ModelDocumento.ModelCobro.BorrarLinea(e.Item as MedioPagoDocumento);
                this.ListBox.SetFocusToField("tBoxImporte");
            }
            else if (e.FieldName == "btIniciales")
            {
                SendOnSeleccionMoneda();
            }
        }

        public Teclado Teclado
        {
            get { return teclado; }
            set
            {
                teclado = value;
                // The keyboard is also handed to the list so the list's fields can use it.
                this.ListBox.VirtualKeyboard = teclado;
            }
        }

        IControllerVenta Controller
        {
            get { return this.DataContext as IControllerVenta; }
        }

        /// <summary>
        /// May run more than once; each subscription here is matched by the removal in Unloaded.
        /// PanelCambio is bound to the sale document.
        /// </summary>
        void RegionLineasMedioPago_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                this.ListBox.ItemsSource = this.Controller.ModelVenta.ModelDocumento.ModelCobro.MediosPagoDocumento;
                this.Controller.ModelVenta.ModelDocumento.ModelCobro.OnFijarFocoEntrada += new EventHandler(ModelCobro_OnFijarFocoEntrada);
                this.PanelCambio.DataContext = ((DRADEVO.Model.IModelDocumento)this.Controller.ModelVenta.ModelDocumento).Documento;
                this.ListBox.SetFocusToField("tBoxImporte");
            }
            else
            {
                this.ListBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// The model asks for focus to return to the amount entry.
        /// </summary>
        void ModelCobro_OnFijarFocoEntrada(object sender, EventArgs e)
        {
            this.ListBox.SetFocusToField("tBoxImporte");
        }

        /// <summary>
        /// Removing with a new delegate works because delegates compare equal by target and method;
        /// the bindings are cleared even when there is no controller.
        /// </summary>
        void RegionLineasMedioPago_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                this.Controller.ModelVenta.ModelDocumento.ModelCobro.OnFijarFocoEntrada -= new EventHandler(ModelCobro_OnFijarFocoEntrada);
            }
            this.ListBox.ItemsSource = null;
            this.PanelCambio.DataContext = null;
        }

        public event EventHandler OnSeleccionMoneda;

        void SendOnSeleccionMoneda()
        {
            if (this.OnSeleccionMoneda != null)
            {
                this.OnSeleccionMoneda(this, new EventArgs());
            }
        }
    }
}
