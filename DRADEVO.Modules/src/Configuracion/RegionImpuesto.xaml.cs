/*
 * Two types are defined here. StyleSelectorImpuesto gives each Impuesto row an edit style or a
 * plain style depending on IsSelected, looking the styles up in the enclosing RegionImpuesto.
 * RegionImpuesto is a tax editing panel: Inicializar creates the model, makes it the DataContext,
 * subscribes to its end-of-edit event and binds viewerImpuesto to SourceImpuesto. Until then Model
 * is null and every handler does nothing. Closing from the title bar only asks the model to
 * finish; the region drops the model and raises OnClosed when the model reports that editing has
 * ended.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Configuracion
{
    public class StyleSelectorImpuesto : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Styles are resolved from the RegionImpuesto ancestor, so resources declared in that
            // control are found. If there is no such ancestor or the item is not an Impuesto, null
            // is returned and no style is chosen.
            FrameworkElement region = HelperView.GetParent(container as FrameworkElement, typeof(RegionImpuesto));
            Impuesto impuesto = item as Impuesto;

            if (region != null && impuesto != null)
            {
                if (impuesto.IsSelected)
                {
                    return region.TryFindResource("StyleEdicionImpuesto") as Style;
                }
                else
                {
                    return region.TryFindResource("StyleImpuesto") as Style;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Interaction logic for RegionImpuesto.xaml
    /// </summary>
    public partial class RegionImpuesto : UserControl, IRegionImpuesto
    {
        #region Propiedades y Atributos
        public IModelEdicionImpuesto Model { get; private set; }
        #endregion

        #region Constructor

        public RegionImpuesto()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            this.Loaded += (sender, e) => viewerImpuesto.SetFocusToField("tBoxDescripcion");

            // Each entry pairs a panel name with the control inside it and its kind. These control
            // names are the strings used by SetFocusToField and FieldNavigator_OnButtonClick.
            this.viewerImpuesto.FieldNavigator.AddField("PanelDescripcion", "tBoxDescripcion", TypeControl.TextBox);
            this.viewerImpuesto.FieldNavigator.AddField("PanelPorcentaje", "tBoxPorcentaje", TypeControl.TextBox);
            this.viewerImpuesto.FieldNavigator.AddField("PanelBorrarImpuesto", "btBorrarImpuesto", TypeControl.Button);
            this.viewerImpuesto.FieldNavigator.OnNewRecord += new EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);
            this.viewerImpuesto.FieldNavigator.OnButtonClick += new EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);

            BarraTitulo.Titulo = Strings.Get("sImpuestos");
            this.btNuevoImpuesto.Content = Strings.Get("sNuevoImpuesto");
            this.tbTituloDescripcion.Text = Strings.Get("sDescripcion");
            this.tbTituloPorcentaje.Text = Strings.Get("sPorcentaje");
        }
        #endregion



        #region Control Eventos

        private void Model_OnEdicionFinalizada(object sender, EventArgs e)
        {
            if (Model != null)
            {
                // Unsubscribing before dropping the reference keeps this handler from running
                // again for the old model. Inicializar must be called again before the region is
                // used afresh.
                Model.OnEdicionFinalizada -= Model_OnEdicionFinalizada;
                Model = null;
            }
            SendOnClosed();
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            if (Model != null)
            {
                // OnClosed is not raised here. It is raised only when the model answers with
                // OnEdicionFinalizada.
                Model.Finalizar();
            }
        }

        private void btNuevoImpuesto_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                Model.Nuevo();
                if (Model.SourceImpuesto != null)
                {
                    // Scrolls the viewer to the source's Current item after Nuevo, so the added
                    // record is visible.
                    viewerImpuesto.ScrollIntoView(Model.SourceImpuesto.Current);
                }
            }
        }

        private void FieldNavigator_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            if (Model != null)
            {
                // Same steps as the new-tax button, triggered when the field navigator asks for a
                // new record.
                Model.Nuevo();
                if (Model.SourceImpuesto != null)
                {
                    viewerImpuesto.ScrollIntoView(Model.SourceImpuesto.Current);
                }
            }
        }

        private void FieldNavigator_OnButtonClick(object sender, FieldClickedEventArgs e)
        {
            if (Model == null) return;

            switch (e.FieldName)
            {
                // This is the only button name handled; clicks on any other registered field are
                // ignored.
                case "btBorrarImpuesto":
                    Model.Borrar();
                    break;
            }
        }

        #endregion


        #region IRegionImpuesto

        public event EventHandler<EventArgs> OnClosed;

        public void Inicializar()
        {
            Model = new ModelEdicionImpuesto();
            this.DataContext = Model;
            Model.OnEdicionFinalizada += Model_OnEdicionFinalizada;
            Model.Inicializar();
            // If OnEdicionFinalizada fires while the model is initializing, its handler sets Model
            // to null. This check stops the binding from running in that case.
            if (Model == null) return;
            viewerImpuesto.ItemsSource = this.Model.SourceImpuesto;

            viewerImpuesto.SetFocusToField("tBoxDescripcion");
        }
        #endregion

        #region Métodos Privados

        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
        #endregion
    }
}
