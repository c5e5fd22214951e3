using System;
using System.Windows;
using DRADEVO.Recursos;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Página de prueba de la impresora de tiquets: su nombre, el número de prueba, fecha y hora.
    /// </summary>
    public class InformeTest : Informe
    {
        public InformeTest()
            : base(280)
        {
        }

        public void Generar(int numeroPrueba)
        {
            Clear();
            BandaInforme banda = AddBanda();
            banda.AddFila(Strings.Get("sImpresoraTiquets"), TextAlignment.Center, enumEstiloCampo.Titulo);
            banda.AddFila(numeroPrueba.ToString(), TextAlignment.Center, enumEstiloCampo.Normal);
            banda.AddFila(DateTime.Now.ToString("G", Strings.Cultura), TextAlignment.Center, enumEstiloCampo.Normal);
            banda.AddFilaSeparacionGuiones();
        }

        /// <summary>
        /// La prueba número 1 como documento de una página del tamaño del papel.
        /// </summary>
        public DocumentoXps GenerarXPS(double width, double height)
        {
            Generar(1);
            return new DocumentoXps(width, height, this, false, true);
        }
    }
}
