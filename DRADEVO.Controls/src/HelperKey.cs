using System.Globalization;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Clasifica las teclas para las entradas de texto y da el texto que escribe cada una.
    /// </summary>
    public static class HelperKey
    {
        /// <summary>
        /// Intro y las flechas mueven entre controles o dentro del texto.
        /// </summary>
        public static bool IsTeclaNavegacion(Key key)
        {
            return key == Key.Return || key == Key.Up || key == Key.Down || key == Key.Left || key == Key.Right;
        }

        /// <summary>
        /// Retroceso, Suprimir y Clear (borrar todo).
        /// </summary>
        public static bool IsTeclaBorrado(Key key)
        {
            return key == Key.Back || key == Key.Delete || key == Key.Clear;
        }

        public static bool IsTeclaNumerica(Key key)
        {
            return (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9);
        }

        public static bool IsTeclaNegativo(Key key)
        {
            return key == Key.Subtract || key == Key.OemMinus;
        }

        public static bool IsTeclaPositivo(Key key)
        {
            return key == Key.Add || key == Key.OemPlus;
        }

        /// <summary>
        /// El separador del teclado numérico, que escribe el separador decimal de la cultura.
        /// </summary>
        public static bool IsTeclaSeparadorNumerico(Key key)
        {
            return key == Key.Decimal;
        }

        public static bool IsShiftKeyPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        public static bool IsControlKeyPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        /// <summary>
        /// Texto que escribe la tecla: dígitos, separadores y signos; con soloNumerico false también
        /// las letras (en minúscula) y el espacio. null si la tecla no escribe nada.
        /// </summary>
        public static string GetTextoFromKey(Key key, bool soloNumerico)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return ((int)(key - Key.D0)).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return ((int)(key - Key.NumPad0)).ToString();

            switch (key)
            {
                case Key.Decimal:
                    return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                case Key.OemComma:
                    return ",";
                case Key.OemPeriod:
                    return ".";
                case Key.Subtract:
                case Key.OemMinus:
                    return "-";
                case Key.Add:
                case Key.OemPlus:
                    return "+";
            }

            if (!soloNumerico)
            {
                if (key >= Key.A && key <= Key.Z)
                    return ((char)('a' + (key - Key.A))).ToString();
                if (key == Key.Space)
                    return " ";
            }
            return null;
        }
    }
}
