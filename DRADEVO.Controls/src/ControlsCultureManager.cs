using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Aplica la cultura elegida al hilo de la aplicación y a la ventana principal, para que fechas
    /// y números se muestren y se tecleen con ella; con aplicarCulturaTeclado también cambia la
    /// distribución de los teclados de pantalla.
    /// </summary>
    public class ControlsCultureManager : IControlsCultureManager
    {
        private readonly Window window;

        public ControlsCultureManager(Window window)
        {
            this.window = window;
        }

        /// <summary>
        /// Cultura de la distribución de los teclados de pantalla.
        /// </summary>
        public static string CulturaTeclado { get; internal set; }

        public void SetCurrentCulture(string codigoCultura, bool aplicarCulturaTeclado)
        {
            CultureInfo cultura = CultureInfo.GetCultureInfo(codigoCultura);
            Thread.CurrentThread.CurrentCulture = cultura;
            Thread.CurrentThread.CurrentUICulture = cultura;
            if (window != null)
                window.Language = XmlLanguage.GetLanguage(cultura.IetfLanguageTag);
            if (aplicarCulturaTeclado)
                CulturaTeclado = codigoCultura;
        }
    }
}
