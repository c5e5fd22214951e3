/*
 * Supplies a fixed colour palette as hex strings. Each ColorPaleta wraps one code, and the static
 * Colores property builds a list of 32 of them on its first read. Every later read returns that
 * same list instance, so an entry one caller adds or removes is seen by all others.
 */
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public class ColorPaleta
    {
        /// <summary>
        /// Backing store for Colores; it stays null until the first read of Colores fills it.
        /// </summary>
        private static List<ColorPaleta> colores;

        public ColorPaleta(string hexCodigo)
        {
            this.HexCodigo = hexCodigo;
        }

        /// <summary>
        /// Stored as given with no format check; the palette's own entries all use '#' followed by
        /// eight hex digits starting with FF.
        /// </summary>
        public string HexCodigo
        {
            get;
            set;
        }

        public static List<ColorPaleta> Colores
        {
            get
            {
                // The null check makes the list get built only once; later reads go straight to
                // the return and never rebuild or reset it.
                if (colores == null)
                {
                    colores = new List<ColorPaleta>();
                    // Entries are added in four blocks of eight, and this order is the order
                    // callers see when they index or enumerate the list.
                    colores.Add(new ColorPaleta("#FFE0E0E0"));
                    colores.Add(new ColorPaleta("#FFC1C1C1"));
                    colores.Add(new ColorPaleta("#FFA2A2A2"));
                    colores.Add(new ColorPaleta("#FF6d6f81"));
                    colores.Add(new ColorPaleta("#FF838383"));
                    colores.Add(new ColorPaleta("#FF646464"));
                    colores.Add(new ColorPaleta("#FF454545"));
                    colores.Add(new ColorPaleta("#FF000000"));

                    colores.Add(new ColorPaleta("#FFF0FF00"));
                    colores.Add(new ColorPaleta("#FFc7de28"));
                    colores.Add(new ColorPaleta("#FFFFDA28"));
                    colores.Add(new ColorPaleta("#FFbba125"));
                    colores.Add(new ColorPaleta("#FFFFA500"));
                    colores.Add(new ColorPaleta("#FFFF7E34"));
                    colores.Add(new ColorPaleta("#FFFF7400"));
                    colores.Add(new ColorPaleta("#FF974500"));

                    colores.Add(new ColorPaleta("#FFC2FF49"));
                    colores.Add(new ColorPaleta("#FF4EFB22"));
                    colores.Add(new ColorPaleta("#FF16C700"));
                    colores.Add(new ColorPaleta("#FF00B761"));
                    colores.Add(new ColorPaleta("#FF00C7B4"));
                    colores.Add(new ColorPaleta("#FF00BAFF"));
                    colores.Add(new ColorPaleta("#FF005CFF"));
                    colores.Add(new ColorPaleta("#FF242da3"));

                    colores.Add(new ColorPaleta("#FFC088FF"));
                    colores.Add(new ColorPaleta("#FFE082FF"));
                    colores.Add(new ColorPaleta("#FFD555FF"));
                    colores.Add(new ColorPaleta("#FFC518FF"));
                    colores.Add(new ColorPaleta("#FFFF00BE"));
                    colores.Add(new ColorPaleta("#FFFF005F"));
                    colores.Add(new ColorPaleta("#FFE20000"));
                    colores.Add(new ColorPaleta("#FFb70000"));
                }
                return colores;
            }
        }
    }
}
