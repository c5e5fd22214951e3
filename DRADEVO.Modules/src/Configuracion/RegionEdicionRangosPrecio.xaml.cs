/*
 * Balloon-hosted WPF panel for editing an article's price ranges by maximum units. Show makes the
 * panel visible, sets an IModelEdicionRangosPrecio as DataContext, binds the list to
 * model.Precios.View and focuses the max-units entry. FieldRangosPrecioNavigator defines each
 * row's text box and add/delete buttons and maps keys to navigation actions. Add, delete and
 * new-record requests call into the model, then refocus the max-units row. Both close paths commit
 * the pending max-units edit before Hide, which calls Model.Finalizar, and then raise
 * OnEdicionRangosPrecioFinished.
 */
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionEdicionRangosPrecio : UserControl, IRegionEdicionRangosPrecio
    {
        /// <summary>
        /// Raised only after the panel has been hidden, on either the balloon close or the Aceptar
        /// path.
        /// </summary>
        public event System.EventHandler<System.EventArgs> OnEdicionRangosPrecioFinished;

        #region Constructor

        public RegionEdicionRangosPrecio()
        {
            InitializeComponent();
            // The custom navigator is assigned before the handlers are attached, so the handlers
            // bind to that instance.
            listBoxRangos.FieldNavigator = new FieldRangosPrecioNavigator();
            listBoxRangos.FieldNavigator.OnButtonClick += new System.EventHandler<FieldClickedEventArgs>(FieldNavigator_OnButtonClick);
            listBoxRangos.FieldNavigator.OnNewRecord += new System.EventHandler<CreateNewRecordRequieredEventArgs>(FieldNavigator_OnNewRecord);
            BallonEdicionRangos.OnPanelClosed += new System.EventHandler(BallonEdicionRangos_OnPanelClosed);

            //Cadenas estáticas
            tbTituloEntradaRangos.Text = Strings.Get("sRangosUnidades");
            btFinalizar.Content = Strings.Get("sAceptar");
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Null until one of the Show overloads sets the DataContext.
        /// </summary>
        private IModelEdicionRangosPrecio Model
        {
            get { return DataContext as IModelEdicionRangosPrecio; }
        }

        #endregion

        #region Interfaz pública

        /// <summary>
        /// The balloon is shown before the model is initialized; any exception from initializing,
        /// binding or focusing is swallowed and the panel stays open.
        /// </summary>
        public void Show(IModelEdicionRangosPrecio model, Articulo articulo, int idTarifa)
        {
            Visibility = Visibility.Visible;
            this.BallonEdicionRangos.Show();
            try
            {
                DataContext = model;
                model.Inicializar(articulo, idTarifa);
                listBoxRangos.ItemsSource = model.Precios.View;
                SetFocusEntradaMaximoUnidades();
            }
            catch (System.Exception)
            { 
            }
        }

        /// <summary>
        /// Same flow as the article overload, but initializes from an article id plus an existing
        /// precios source.
        /// </summary>
        public void Show(IModelEdicionRangosPrecio model, int idArticulo, int idTarifa, GenericVirtualSource<Precio> precios)
        {
            Visibility = Visibility.Visible;
            this.BallonEdicionRangos.Show();
            try
            {
                DataContext = model;
                model.Inicializar(idArticulo, idTarifa, precios);
                listBoxRangos.ItemsSource = model.Precios.View;
                SetFocusEntradaMaximoUnidades();
            }
            catch (System.Exception)
            { 
            }
        }
        /// <summary>
        /// Binds the list to a new ModelEdicionRangosPrecio without calling Inicializar on it.
        /// </summary>
        public void Show(List<Precio> precios)
        {
            Visibility = Visibility.Visible;
            this.BallonEdicionRangos.Show();
            try
            {
                IModelEdicionRangosPrecio model = new ModelEdicionRangosPrecio();
                DataContext = model;
                listBoxRangos.ItemsSource = model.Precios.View;
                SetFocusEntradaMaximoUnidades();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Finalizar runs on every Hide, and the model stays as the DataContext afterwards.
        /// </summary>
        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            this.BallonEdicionRangos.Hide();

            if (Model != null)
                Model.Finalizar();
        }

        public void AssignKeyboard(IVirtualKeyboard virtualKeyboard)
        {
            listBoxRangos.VirtualKeyboard = virtualKeyboard;
        }

        #endregion

        #region Eventos del navegador

        /// <summary>
        /// Dispatches on the name of the row button that was clicked; e.Item is the Precio of that
        /// row.
        /// </summary>
        private void FieldNavigator_OnButtonClick(object sender, DRADEVO.Controls.FieldClickedEventArgs e)
        {
            switch (e.FieldName)
            {
                case "btBorrarRango":
                    var precio = e.Item as Precio;
                    if (Model != null && precio != null)
                    {
                        // After removal, focus returns to whichever row the model reports as
                        // holding the maximum units.
                        Model.Remove(precio);
                        SetFocusEntradaMaximoUnidades();
                    }
                    break;

                case "btAddRango":
                    // Commits the max-units entry and refocuses only when the model reports that
                    // navigation happened.
                    var hasNavigated= Model.FinalizarEdicionUnidadesMaximo();
                    if (hasNavigated)
                        SetFocusEntradaMaximoUnidades();
                    break;
            }
             
        }

        /// <summary>
        /// A navigator new-record request is handled like the add button, and e.Cancel is left
        /// untouched.
        /// </summary>
        private void FieldNavigator_OnNewRecord(object sender, CreateNewRecordRequieredEventArgs e)
        {
            bool hasNavigated = Model.FinalizarEdicionUnidadesMaximo();
            if (hasNavigated)
                SetFocusEntradaMaximoUnidades();
        }
        #endregion

        #region Eventos

        private void BallonEdicionRangos_OnPanelClosed(object sender, System.EventArgs e)
        {
            // The commit must come before Hide, because Hide finalizes the model.
            if(Model != null)
                Model.FinalizarEdicionUnidadesMaximo();

            Hide();
            SendOnEdicionRangosPrecioFinished();
        }

        private void btFinalizar_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
                Model.FinalizarEdicionUnidadesMaximo();

            Hide();

            SendOnEdicionRangosPrecioFinished();
        }

        #endregion

        #region Asistencia

        /// <summary>
        /// The focus move is queued at ApplicationIdle priority, so it runs after the dispatcher's
        /// higher-priority work such as layout and rendering. Only then are ScrollIntoView and
        /// SetFocusToField applied to the max-units row.
        /// </summary>
        private void SetFocusEntradaMaximoUnidades()
        {
            if (Model != null)
            {
                var precio = Model.GetPrecioUnidadesMaximo();
                if (precio != null)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Threading.ThreadStart(delegate
                    {
                        listBoxRangos.ScrollIntoView(precio, false);
                        listBoxRangos.SetFocusToField("tBoxUnidadesMaximo", precio);
                    }));
                }
            }
        }
        #endregion

        #region Región de salida
        private void SendOnEdicionRangosPrecioFinished()
        {
            if (OnEdicionRangosPrecioFinished != null)
                OnEdicionRangosPrecioFinished(this, new System.EventArgs());
        }

        #endregion
    }

    /// <summary>
    /// Navigator for range rows: a max-units text box followed by add and delete buttons.
    /// </summary>
    public class FieldRangosPrecioNavigator : FieldNavigator
    {
        private const string TEXTBOX_UNIDADES_MAXIMO = "tBoxUnidadesMaximo";
        private const string BUTTON_ADD_RANGO = "btAddRango";
        private const string BUTTON_BORRAR_RANGO = "btBorrarRango";

        public FieldRangosPrecioNavigator()
        {
            CanCreateNewRecord = true;
            AddField("PanelFieldMaximoUnidades", TEXTBOX_UNIDADES_MAXIMO, TypeControl.TextBox);
            AddField("", BUTTON_ADD_RANGO, TypeControl.Button);
            AddField("", BUTTON_BORRAR_RANGO, TypeControl.Button);
        }

        /// <summary>
        /// Starts from Exit on the current field. Up and Down become Move to the max-units text
        /// box, so Down pressed on btBorrarRango yields Move to tBoxUnidadesMaximo. Enter is
        /// resolved by GetActionFromKeyEnter, and Right, like any other key, keeps Exit.
        /// </summary>
        public override FieldNavigationAction GetActionFromKey(object currentItem, string field, System.Windows.Input.Key key, bool isLastItem)
        {
            var action = new FieldNavigationAction(FieldNavigationAction.TypeAction.Exit, field);

            switch (key)
            {
                case System.Windows.Input.Key.Enter:
                    action = GetActionFromKeyEnter(field, isLastItem);
                    break;
                case System.Windows.Input.Key.Up:
                    action.Action = FieldNavigationAction.TypeAction.Move;
                    action.Field = TEXTBOX_UNIDADES_MAXIMO;
                    break;
                case System.Windows.Input.Key.Down:
                    action.Action = FieldNavigationAction.TypeAction.Move;
                    action.Field = TEXTBOX_UNIDADES_MAXIMO;
                    break;
                case System.Windows.Input.Key.Right:
                    break;
            }

            return action;
        }
    }
}
