/*
 * Shows one of two lazily created regions in the host content area: terminal selection or splash.
 * ShowRegion places the chosen region in host first, then initializes or shows it. The splash
 * removes itself from host and drops its cached instance when it closes, so the next request
 * builds a new one.
 */
using EPELSA;
using DRADEVO.Base;
using DRADEVO.Utils;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Inicializacion
{
    /// <summary>
    /// Interaction logic for ViewInicializacion.xaml
    /// </summary>
    public partial class ViewInicializacion : UserControl, IViewInicializacion
    {

		IRegionSeleccionTerminal regionSeleccionTerminal = null;
		ISplash splash = null;

		public ViewInicializacion()
		{
            InitializeComponent();
		}

        #region Children
        public UIElementCollection Children
        {
            get { return this.root.Children; }
        }
        #endregion

        public IRegionSeleccionTerminal RegionSeleccionTerminal
		{
			get
			{
				if (regionSeleccionTerminal == null)
				{
					regionSeleccionTerminal = new RegionSeleccionTerminal();
				}
				return regionSeleccionTerminal;
			}
		}

		public ISplash Splash
		{
			get
			{
				if (splash == null)
				{
					splash = new RegionSplash();
					// Host is cleared only if it still shows this splash, so a region shown since
					// then stays in place.
					splash.OnClose += (sender, e) =>
					{
						if (host.Content == splash)
						{
							host.Content = null;
						}
						splash = null;
					};
				}
				return splash;
			}
		}


		public void ShowRegion(TipoRegionInicializacion region, object param)
		{
			switch (region)
			{
				case TipoRegionInicializacion.SeleccionTerminal:
					this.host.Content = this.RegionSeleccionTerminal;
					this.RegionSeleccionTerminal.Initialize();
					break;
				case TipoRegionInicializacion.Splash:
					this.host.Content = Splash;
					// A null param means no restart; a boxed true asks for one.
					bool reinicia = (param != null && (bool)param) ? true : false;
                    (Splash as RegionSplash).Show(reinicia);
					break;
			}
		}

		/// <summary>
		/// The explicit implementation routes IRegion's DataContext to the control's own
		/// DataContext.
		/// </summary>
		object IRegion.DataContext
		{
			get { return this.DataContext; }
			set { this.DataContext = value; }
		}

    }
}
