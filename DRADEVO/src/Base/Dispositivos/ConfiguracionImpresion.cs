/*
 * Holds the options for one queued print job: a copy count and print-system values for color,
 * quality, paper size, orientation and resolution. All six are set together by the constructor and
 * can be changed afterwards through the properties. The Imprimir overloads that take a
 * configuration pass this object on to the queue port's job writer.
 */
using System.Printing;

namespace DRADEVO.Base.Dispositivos
{
    public class ConfiguracionImpresion
    {
        private int FNumCopias;
        private OutputColor FColor;
        private OutputQuality FCalidad;
        private PageMediaSize FDimensionesPapel;
        private PageOrientation FOrientacionPapel;
        private PageResolution FResolucion;

        public int NumCopias
        {
            get { return FNumCopias; }
            set { FNumCopias = value; }
        }

        public OutputColor Color
        {
            get { return FColor; }
            set { FColor = value; }
        }

        public OutputQuality Calidad
        {
            get { return FCalidad; }
            set { FCalidad = value; }
        }

        public PageMediaSize DimensionesPapel
        {
            get { return FDimensionesPapel; }
            set { FDimensionesPapel = value; }
        }

        public PageOrientation Orientacion
        {
            get { return FOrientacionPapel; }
            set { FOrientacionPapel = value; }
        }

        public PageResolution Resolucion
        {
            get { return FResolucion; }
            set { FResolucion = value; }
        }

        /// <summary>
        /// No value is checked, so a copy count of zero or less and null print-system values are
        /// stored exactly as given.
        /// </summary>
        public ConfiguracionImpresion(int numCopias, OutputColor color, OutputQuality calidad, PageMediaSize dimensionesPapel,
                                       PageOrientation orientacionPapel, PageResolution resolucion)
        {
            FNumCopias = numCopias;
            FColor = color;
            FCalidad = calidad;
            FDimensionesPapel = dimensionesPapel;
            FOrientacionPapel = orientacionPapel;
            FResolucion = resolucion;
        }
    }
}
