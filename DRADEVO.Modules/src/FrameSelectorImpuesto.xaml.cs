/*
 * Provides a balloon-style picker that lists Impuesto entries and raises OnImpuestoSelected with
 * the chosen one. The list is fetched from a ModelImpuesto on the first Loaded event, and a fetch
 * error is reported through the IViewManager taken from Container. Show places the balloon's arrow
 * and moves the content to match, and Hide collapses the whole control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Base;

namespace DRADEVO.Modules
{
    #region Impuesto selected event
    /// <summary>
    /// Carries the Impuesto picked in the list. It is read-only once constructed.
    /// </summary>
    public class ImpuestoSelectedEventArgs : EventArgs
    {
        public ImpuestoSelectedEventArgs(Impuesto impuesto)
        {
            Impuesto = impuesto;
        }

        public Impuesto Impuesto { get; private set; }
    }
    #endregion
    /// <summary>
    /// Interaction logic for FrameSelectorImpuesto.xaml
    /// </summary>
    public partial class FrameSelectorImpuesto : UserControl, IFrameSelectorImpuesto
    {
        #region Events
        public event EventHandler<ImpuestoSelectedEventArgs> OnImpuestoSelected;
        #endregion

        #region Constructors
        public FrameSelectorImpuesto()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(FrameSelectorImpuesto_Loaded);
            listBoxImpuestos.ItemSelected += new ItemSelectedEventHandler(listBoxImpuestos_ItemSelected);
            tbTituloSelectorImpuestos.Text = Recursos.Strings.Get("sImpuestos");
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// WPF can raise Loaded more than once, so the null check limits the fetch to the first
        /// time. The model is assigned before the try, so a failed fetch shows one message and is
        /// not retried on later Loaded events.
        /// </summary>
        private void FrameSelectorImpuesto_Loaded(object sender, RoutedEventArgs e)
        {
            if (ModelImpuesto == null)
            {
                //creacion de modelo impuesto
                ModelImpuesto = new ModelImpuesto();
                try
                {
                    listBoxImpuestos.ItemsSource = ModelImpuesto.GetImpuestos(false);
                }
                catch (Exception ex)
                {
                    var viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }
        #endregion

        #region Public properties

        public IModelImpuesto ModelImpuesto
        {
            get;
            private set;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// For any top arrow position the content gets a top margin of 38 instead of 8, so it sits
        /// 30 units lower than with the arrow elsewhere.
        /// </summary>
        public void Show(PosicionFlecha posicionFlecha)
        {
            this.Visibility = Visibility.Visible;
            this.BalloonSeleccionImpuesto.Show();
            this.BalloonSeleccionImpuesto.PosicionFlecha = posicionFlecha;
            switch (posicionFlecha)
            {
                case PosicionFlecha.Arriba:
                case PosicionFlecha.ArribaDerecha:
                case PosicionFlecha.ArribaIzquierda:
                    PanelContentBalloon.Margin = new System.Windows.Thickness(10, 38, 0, 0);
                    break;
                default:
                    PanelContentBalloon.Margin = new System.Windows.Thickness(10, 8, 0, 0);
                    break;
            }
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            this.BalloonSeleccionImpuesto.Hide();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Ignores items that are not Impuesto, including null.
        /// </summary>
        private void listBoxImpuestos_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            var impuesto = e.Value as Impuesto;
            if (impuesto != null)
                this.SendOnImpuestoSelected(impuesto);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// With no subscribers the selection is dropped.
        /// </summary>
        private void SendOnImpuestoSelected(Impuesto impuesto)
        {
            if (OnImpuestoSelected != null)
                OnImpuestoSelected(this, new ImpuestoSelectedEventArgs(impuesto));
        }
        #endregion
    }
}
