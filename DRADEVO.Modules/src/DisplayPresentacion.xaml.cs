/*
 * Shows the scale's price readout for a presentation and keeps it current. The static Initialize
 * subscribes once to a scale's Refresh and keeps the latest DisplayInfo in a shared field. Each
 * instance uses that field to fill its view model when its own Initialize runs. After that, the
 * instance's own Refresh subscription and the description source's change event push updates into
 * a DisplayPresentacionVisualization, which is held as the DataContext. Initialize reads capacity,
 * currency and decimals from the container, and Dispose unhooks both event sources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using EPELSA;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Interaction logic for DisplayPresentacion.xaml
    /// </summary>
    public partial class DisplayPresentacion : UserControl, IDisplayPresentacion
    {
        #region ATRIBUTOS

        private DisplayPresentacionVisualization visualization;
        private IScale scale;
        private IDescriptionDisplay descriptionDisplay;

        #endregion

        /// <summary>
        /// Shared by every instance and null until the static Initialize runs; it then holds the
        /// last DisplayInfo delivered by Refresh, so a control created later can show current data
        /// before its own Refresh arrives.
        /// </summary>
        private static DisplayInfo displayInfo;
        /*INICIALIZACION DE LA BALANZA PARA VISUALIZACION DE DATOS (PRECIO)*/
        public static void Initialize(IScale scale)
        {
            // Only the first call subscribes; later calls change nothing, even if they pass a
            // different scale.
            if (displayInfo == null)
            {
                displayInfo = new DisplayInfo();
                scale.Refresh += new EventHandler<RefreshEventArgs>(
                    delegate(object sender, RefreshEventArgs e)
                    {
                        displayInfo = e.DisplayInfo;
                    }
                    );
            }
        }

        /* CONSTRUCTOR */
        public DisplayPresentacion()
        {
            InitializeComponent();
            DescriptionDisplay = Container.Instance.Get<IDescriptionDisplay>();
            visualization = new DisplayPresentacionVisualization();
            // These defaults stay in use until Initialize replaces them from the configuration and
            // the scale.
            visualization.CurrencyInitials = "€";
            visualization.CurrencyDecimals = 2;

            /* RESPECTO AL BINDING CON EL VIEWMODEL */
            DataContextChanged += DisplayPantallaTrasera_DataContextChanged;
            DataContext = visualization;
        }

        /// <summary>
        /// Any DataContext set from outside is replaced by the visualization; setting the same
        /// object again raises no further change, so this does not loop.
        /// </summary>
        private void DisplayPantallaTrasera_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            /* Si no se establece la fuente de datos */
            DataContext = visualization;
        }

        #region IDisplayPresentacion

        public void Dispose()
        {
            try
            {
                // Going through the property setters removes the Refresh and OnDescriptionChanged
                // subscriptions; any exception is swallowed.
                Scale = null;
                DescriptionDisplay = null;
                DataContextChanged -= DisplayPantallaTrasera_DataContextChanged;
                DataContext = null;
            }
            catch { }
        }

        public IScale Scale
        {
            get { return scale; }
            set
            {
                // Moves the Refresh subscription from the old scale to the new one; assigning the
                // same instance does nothing, so the handler is never attached twice.
                if (scale != value)
                {
                    if (scale != null)
                        scale.Refresh -= scale_Refresh;
                    scale = value;
                    if (scale != null)
                        scale.Refresh += scale_Refresh;
                }
            }
        }

        public IDescriptionDisplay DescriptionDisplay
        {
            get { return descriptionDisplay; }
            private set
            {
                if (descriptionDisplay != value)
                {
                    if (descriptionDisplay != null)
                        descriptionDisplay.OnDescriptionChanged -= descriptionDisplay_OnDescriptionChanged;
                    descriptionDisplay = value;
                    if (descriptionDisplay != null)
                        descriptionDisplay.OnDescriptionChanged += descriptionDisplay_OnDescriptionChanged;
                }
            }
        }

        private void scale_Refresh(object sender, RefreshEventArgs e)
        {
            // A full update happens when the reading is Ok or the scale is disconnected; otherwise
            // only the description text changes and the previous figures stay.
            if (e.DisplayInfo.Ok || !e.DisplayInfo.IsConnected)
                visualization.AssignDisplayInfo(e.DisplayInfo, DescriptionDisplay.Description);
            else
                visualization.SetDescription(DescriptionDisplay.Description);
        }

        private void descriptionDisplay_OnDescriptionChanged(object sender, EventArgs e)
        {
            visualization.SetDescription(DescriptionDisplay.Description);
        }

        public void Initialize()
        {
            // Scale is set first because the decimals below read Scale.Configuration; any
            // exception in the try block is swallowed, and whatever was applied before it stays.
            Scale = Container.Instance.Get<IScale>();
            try
            {
                Configuration configDisplay = Container.Instance.Get<Configuration>();
                SetCapacity(configDisplay.Capacity);
                if (displayInfo != null)
                {
                    if (displayInfo.Ok || !displayInfo.IsConnected)
                        visualization.AssignDisplayInfo(displayInfo, DescriptionDisplay.Description);
                    else
                        visualization.SetDescription(DescriptionDisplay.Description);
                }

                visualization.CurrencyInitials = configDisplay.CurrencyInitials;
                // Falls back to 2 decimals when the scale has no configuration.
                visualization.CurrencyDecimals = (Scale.Configuration != null ? Scale.Configuration.DecimalPoint : 2);
            }
            catch { }
        }

        private void SetCapacity(int index)
        {
            // The capacity index picks the maximum, minimum and step texts shown beside the
            // display.
            tbScaleMax.Text = HelperInfoEscalon.GetInfoScaleMax(index);
            tbScaleMin.Text = HelperInfoEscalon.GetInfoScaleMin(index);
            tbStep.Text = HelperInfoEscalon.GetInfoStep(index);
        }

        #endregion
    }
}
