/*
 * Defines a fixed catalogue of five family display styles, each with a short id, a localized label
 * and an image looked up in the application's resources. The static Estilos property builds the
 * list the first time it is read and returns that same list on every later read. GetEstiloFamilia
 * finds a style in that list by its id. Application.Current and the resource strings must be
 * available on the first read, because the images and labels are resolved at that moment.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Res = DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Base
{
    public class EstiloFamilia
    {
        public const short ID_ESTILO_DEFECTO_IMAGEN = 0;
        public const short ID_ESTILO_PLU1_COLOR = 1;
        public const short ID_ESTILO_PLU2_IMAGEN = 2;
        public const short ID_ESTILO_DEFECTO_COLOR = 3;
        public const short ID_ESTILO_PLU2_COLOR = 4;

        /// <summary>
        /// Cache for Estilos. It is null until the first read and then holds the shared list.
        /// </summary>
        private static List<EstiloFamilia> estilos;

        public EstiloFamilia(short id, string descripcion, BitmapImage imagen)
        {
            this.Id = id;
            this.Descripcion = descripcion;
            this.Imagen = imagen;
        }

        public short Id { get; private set; }
        public string Descripcion { get; private set; }
        public BitmapImage Imagen { get; private set; }

        public static List<EstiloFamilia> Estilos
        {
            get
            {
                // The list is built only once, so resource and string lookups happen on first
                // access only. Later changes to resources or language are not reflected.
                if (EstiloFamilia.estilos == null)
                {
                    EstiloFamilia.estilos = new List<EstiloFamilia>();
                    // Labels follow the order in which styles are added, not their id values. Ids
                    // 0, 3, 1, 2 and 4 get the suffixes 1 to 5 in that order. If a resource key is
                    // missing, TryFindResource returns null and that style's Imagen is null.
                    EstiloFamilia.estilos.Add(new EstiloFamilia(EstiloFamilia.ID_ESTILO_DEFECTO_IMAGEN,
                        DRADEVO.Recursos.Strings.Get("sTipo") + " 1",
                        (BitmapImage)Application.Current.TryFindResource("Img_EstiloDefectoImagen")));
                    EstiloFamilia.estilos.Add(new EstiloFamilia(EstiloFamilia.ID_ESTILO_DEFECTO_COLOR,
                        DRADEVO.Recursos.Strings.Get("sTipo") + " 2",
                        (BitmapImage)Application.Current.TryFindResource("Img_EstiloDefectoColor")));
                    EstiloFamilia.estilos.Add(new EstiloFamilia(EstiloFamilia.ID_ESTILO_PLU1_COLOR,
                        DRADEVO.Recursos.Strings.Get("sTipo") + " 3",
                        (BitmapImage)Application.Current.TryFindResource("Img_EstiloPLU")));
                    EstiloFamilia.estilos.Add(new EstiloFamilia(EstiloFamilia.ID_ESTILO_PLU2_IMAGEN,
                        DRADEVO.Recursos.Strings.Get("sTipo") + " 4",
                        (BitmapImage)Application.Current.TryFindResource("Img_EstiloPLU2Imagen")));
                    EstiloFamilia.estilos.Add(new EstiloFamilia(EstiloFamilia.ID_ESTILO_PLU2_COLOR,
                        DRADEVO.Recursos.Strings.Get("sTipo") + " 5",
                        (BitmapImage)Application.Current.TryFindResource("Img_EstiloPLU2Color")));
                }
                return EstiloFamilia.estilos;
            }
        }

        public static EstiloFamilia GetEstiloFamilia(short idEstilo)
        {
            // Linear search over the catalogue. It returns the first style whose Id matches, or
            // null when no style has that id.
            foreach (var estilo in EstiloFamilia.Estilos)
                if (idEstilo == estilo.Id)
                    return estilo;
            return null;
        }
    }

}
