using System;
using System.Runtime.InteropServices;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Oculta y vuelve a mostrar la barra de tareas de Windows (los vídeos del modo inactivo ocupan
    /// las pantallas enteras; al salir de la aplicación se muestra de nuevo).
    /// </summary>
    public class HelperTaskBar
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public void Hide()
        {
            ShowWindow(FindWindow("Shell_TrayWnd", null), SW_HIDE);
        }

        public void Show()
        {
            ShowWindow(FindWindow("Shell_TrayWnd", null), SW_SHOW);
        }
    }
}
