/*
 * Shows the startup splash. In test mode it reports each startup check (library checksum, scale
 * access, version, calibration, database) with an ok or error icon, plus a spinner and an optional
 * error message. The control is its own DataContext, and its properties raise PropertyChanged so
 * the XAML bindings refresh. The expected order is: Show(true) resets the panel, CheckTest is
 * called once per check, and InitializationCompleted stops the spinner. The accept button appears
 * only if some check failed, and pressing it raises OnClose. Outside test mode only the basic
 * layout is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using EPELSA;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Interaction logic for RegionSplash.xaml
    /// </summary>
    public partial class RegionSplash : UserControl, ISplash, INotifyPropertyChanged
    {
        #region Local variables
        private FirmwareInfo firmwareInfo;
        private string libraryChecksum;

        private string portInfo;
        private string firmwareVersion;
        private string scaleCalibration;
        private string databaseConnection;

        private BitmapImage imageOk;
        private BitmapImage imageError;

        /// <summary>
        /// Set by any failed CheckTest and reset only by Clear. It decides whether
        /// InitializationCompleted shows the accept button.
        /// </summary>
        private bool existeError = false;

        #endregion

        #region Public events
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OnClose;
        #endregion

        #region Constructors
        public RegionSplash()
        {
            InitializeComponent();

            // The bindings in the XAML read the public properties below from this same instance.
            this.DataContext = this;

            this.FirmwareInfo = new FirmwareInfo();

            btAceptar.Click += new RoutedEventHandler(btAceptar_Click);
            // The error text can wrap after it is set, so the grid height is recalculated whenever
            // the text block changes size.
            tbErrorMessage.SizeChanged += (sender, e) =>
            {
                RefreshHeightGridInfo();
            };

            // TryFindResource gives null when a key is missing. The cast then yields null, and
            // CheckTest shows no icon for that result.
            imageOk = (BitmapImage)Application.Current.TryFindResource("Img_Ok");
            imageError = (BitmapImage)Application.Current.TryFindResource("Img_Error");
            // The control starts in the plain layout until Show decides the mode.
            RefreshVisibility(false);
        }
        #endregion

        #region Public properties

        public FirmwareInfo FirmwareInfo
        {
            get
            {
                return firmwareInfo;
            }
            set
            {
                firmwareInfo = value;
                SendPropertyChanged("FirmwareInfo");
            }
        }

        public string LibraryChecksum
        {
            get
            {
                return libraryChecksum;
            }
            set
            {
                libraryChecksum = value;
                SendPropertyChanged("LibraryChecksum");
            }
        }

        public string PortInfo
        {
            get
            {
                return portInfo;
            }
            set
            {
                portInfo = value;
                SendPropertyChanged("PortInfo");
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                firmwareVersion = value;
                SendPropertyChanged("FirmwareVersion");
            }
        }

        public string ScaleCalibration
        {
            get
            {
                return scaleCalibration;
            }
            set
            {
                scaleCalibration = value;
                SendPropertyChanged("ScaleCalibration");
            }
        }
       
        public string DatabaseConnection
        {
            get
            {
                return databaseConnection;
            }
            set
            {
                databaseConnection = value;
                SendPropertyChanged("DatabaseConnection");
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The parameterless Show always uses test mode.
        /// </summary>
        public void Show()
        {
            this.Show(true);
        }

        /// <summary>
        /// Order matters here: RefreshVisibility(true) makes the accept button and error panel
        /// visible, then Clear collapses them again. They reappear only through
        /// InitializationCompleted or ShowMessageError.
        /// </summary>
        public void Show(bool showSplashInTestMode)
        {
            TraducirEtiquetas();
            if (showSplashInTestMode)
            {
                RefreshVisibility(true);
                Clear();
                spin.IsActive = true;
            }
            else
            {
                RefreshVisibility(false);
            }
        }

        private void TraducirEtiquetas()
        {
            tbLibraryCheckSum.Text = Recursos.Strings.Get("sLibreriaChecksum");
            tbScaleAccess.Text = Recursos.Strings.Get("sAccesoBalanza");
            tbScaleVersion.Text = Recursos.Strings.Get("sVersionBalanza");
            tbScaleCalibration.Text = Recursos.Strings.Get("sCalibracionBalanza");
            tbDatabaseAccess.Text = Recursos.Strings.Get("sAcceosBaseDatos");
            tbVersionDateLabel.Text = Recursos.Strings.Get("sFechaVersion");
            tbPasswordIdLabel.Text = Recursos.Strings.Get("sPasswordId");
            tbAccessCountLabel.Text = Recursos.Strings.Get("sNumeroAcceso");
            tbAccessDateLabel.Text = Recursos.Strings.Get("sUltimoDiaAcceso");
            tbAction.Text = Recursos.Strings.Get("sInicializando");
            btAceptar.Content = Recursos.Strings.Get("sAceptar");
        }

        /// <summary>
        /// Switches all six test-mode elements together, so they are never partly shown.
        /// </summary>
        private void RefreshVisibility(bool testMode)
        {
            GridLibraryCheckSum.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
            infoTest.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
            infoFirmwarePanel.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
            panelSpin.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
            btAceptar.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
            PanelErrorMessage.Visibility = testMode ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Resets the previous run's results: icons removed, bound texts emptied, FirmwareInfo null
        /// and the error flag cleared.
        /// </summary>
        private void Clear()
        {
            this.btAceptar.Visibility = System.Windows.Visibility.Collapsed;
            this.PanelErrorMessage.Visibility = Visibility.Collapsed;
            existeError = false;
            FirmwareInfo = null;
            LibraryChecksum = "";
            PortInfo = "";
            FirmwareVersion = "";
            ScaleCalibration = "";
            imgLibraryChecksum.Source = null;
            imgScaleAccess.Source = null;
            imgScaleVersion.Source = null;
            imgScaleCalibration.Source = null;
            imgDatabaseConnection.Source = null;
        }

        /// <summary>
        /// Test types not listed in the switch set no icon, but a false result still sets
        /// existeError. One failure stays recorded even if a later call for the same test passes.
        /// </summary>
        public void CheckTest(TestType testType, bool result)
        {
            var image = (result ? imageOk : imageError);

            switch (testType)
            {
                case TestType.CompareChecksum:
                    imgLibraryChecksum.Source = image;
                    break;
                case TestType.ScaleAccess:
                    imgScaleAccess.Source = image;
                    break;
                case TestType.ScaleVersion:
                    imgScaleVersion.Source = image;
                    break;
                case TestType.ScaleCalibration:
                    imgScaleCalibration.Source = image;
                    break;
                case TestType.DatabaseAccess:
                    imgDatabaseConnection.Source = image;
                    break;
            }

            if (!result)
            {
                existeError = true;
            }
        }

        /// <summary>
        /// When every check passed, the accept button stays hidden, so this control never raises
        /// OnClose.
        /// </summary>
        public void InitializationCompleted()
        {
            panelSpin.Visibility = Visibility.Collapsed;
            spin.IsActive = false;
            if (existeError)
            {
                btAceptar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The height is refreshed here as well as on SizeChanged, so the grid grows even if the
        /// text block's size does not change.
        /// </summary>
        public void ShowMessageError(string message)
        {
            PanelErrorMessage.Visibility = Visibility.Visible;
            tbErrorMessage.Text = message;
            RefreshHeightGridInfo();
        }

        public void HideMessageError()
        {
            PanelErrorMessage.Visibility = Visibility.Collapsed;
            tbErrorMessage.Text = "";
            RefreshHeightGridInfo();
        }

        /// <summary>
        /// An explicit Height is preferred, because it is NaN when the height is automatic;
        /// otherwise ActualHeight is used. The extra height is capped at 220: a hidden panel gives
        /// 300, a 150-high message gives 450, and a 400-high message gives 520.
        /// </summary>
        private void RefreshHeightGridInfo()
        {
            double messageHeight = 0;

            if (PanelErrorMessage.Visibility == Visibility.Visible)
            {
                if (!double.IsNaN(tbErrorMessage.Height))
                {
                    messageHeight = tbErrorMessage.Height;
                }
                else if (!double.IsNaN(tbErrorMessage.ActualHeight))
                {
                    messageHeight = tbErrorMessage.ActualHeight;
                }
            }

            this.GridInfo.Height = 300 + Math.Min(messageHeight, 220);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The only path that raises OnClose.
        /// </summary>
        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            SendOnClose();
        }
        protected void SendPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void SendOnClose()
        {
            if (OnClose != null)
            {
                OnClose(this, new EventArgs());
            }
        }
        #endregion
    }
}
