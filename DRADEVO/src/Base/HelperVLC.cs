using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.IO;

namespace DRADEVO.Base
{
    /// <summary>
    /// Helper con utilidades para manejar el reproductor VideoLan Client
    /// </summary>
    public static class HelperVLC
    {

        #region Metodos Publicos

        /// <summary>
        /// Obtener el directorio donde está instalado el reproductor VLC
        /// </summary>
        /// <returns>Directorio de la instalación</returns>
        public static string GetVLCDirectory()
        {
            // Only the ProgramFiles special folder is checked. On 64-bit Windows a 32-bit process
            // gets the x86 folder here. The result ends in a backslash, or is "" when the folder
            // is missing.
            string programFileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string VLCFolder = programFileFolder + "\\VideoLAN\\VLC\\";
            if (!Directory.Exists(VLCFolder))
            {
                VLCFolder = "";
            }

            return VLCFolder;
        }


        /// <summary>
        /// Obtener el directorio de plugins del reproductor VLC
        /// </summary>
        /// <returns>Directorio de plugins</returns>
        public static string GetVLCPluginsDirectory()
        {
            // Same convention as GetVLCDirectory: a trailing backslash when the folder exists, and
            // "" otherwise.
            string programFileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string VLCFolder = programFileFolder + "\\VideoLAN\\VLC\\plugins\\";
            if (!Directory.Exists(VLCFolder))
            {
                VLCFolder = "";
            }

            return VLCFolder;
        }

        /// <summary>
        /// Verificar si VLC está instalado comprobando que existe su ejecutable.
        /// </summary>
        /// <returns>Si VLC está instalado</returns>
        public static bool IsVLCInstalled()
        {
            bool isInstalled = File.Exists(GetVLCDirectory() + "vlc.exe");
            return isInstalled;            
        }

        /// <summary>
        /// Reproducir el contenido de un fichero de vídeo usando el reproductor VideoLan Client.
        /// </summary>
        /// <param name="pathVideo">Ruta del fichero de video</param>
        /// <param name="position">Posición en pantalla</param>
        /// <param name="size">Tamaño del video</param>
        /// <param name="displayName">Identificador de la pantalla donde se va a reproducir</param>
        /// <returns>Proceso del reproductor o null si VLC no está instalado</returns>
        public static Process ExecuteVLC(string pathVideo, Point position, Size size, string displayName)
        {
            // Stays null when vlc.exe is not found. Callers must check before waiting on, killing
            // or reading the process.
            Process processVLC = null;

            if (IsVLCInstalled())
            {

                // Every switch starts with a space, so the pieces can be appended without
                // separators.
                System.Text.StringBuilder arguments = new System.Text.StringBuilder();

                arguments.Append(" --repeat");                                                  //Para que se repita el vídeo y no termine nunca                
                arguments.Append(" --no-video-title-show");
                arguments.Append(" --logo-delay=0");
                arguments.Append(" --video-on-top");   
                arguments.Append(" --video-title-timeout=0");
                arguments.Append(" --no-embedded-video");
                arguments.Append(" --no-qt-fs-controller");
                arguments.Append(" --qt-minimal-view");
                arguments.Append(" --disable-screensaver");
                arguments.Append(" --no-video-deco");
                arguments.Append(" --logo-opacity=0");
                arguments.Append(" --no-qt-notification");
                arguments.Append(" --no-qt-system-tray");
                arguments.Append(" --qt-start-minimized");
                arguments.Append(" --no-qt-error-dialogs");
                arguments.Append(" --no-qt-updates-notif");
                // Wrapped in quotes so a display name with spaces stays one argument. The value's
                // own quotes are removed first.
                arguments.Append(" --directx-device=\"" + QuitarComillas(displayName) + "\"");

                // Coordinates and size are truncated to int, so 100.7 becomes 100 and -0.5 becomes
                // 0.
                arguments.Append(" --video-x=" + ((int)position.X).ToString());
                arguments.Append(" --video-y=" + ((int)position.Y).ToString());
                arguments.Append(" --width=" + ((int)size.Width).ToString());
                arguments.Append(" --height=" + ((int)size.Height).ToString());


                //Iniciar proceso
                processVLC = Process.Start(HelperVLC.GetVLCDirectory() + "\\vlc.exe", arguments.ToString() + " \"" + QuitarComillas(pathVideo) + "\"");                
            }                        

            return processVLC;
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Quitar las comillas de un valor para que no pueda añadir argumentos a la línea de comandos
        /// </summary>
        /// <param name="value">Valor a limpiar</param>
        /// <returns>Valor sin comillas</returns>
        static string QuitarComillas(string value)
        {
            return value == null ? "" : value.Replace("\"", "");
        }

        #endregion
    }
}
