/*
 * Report viewer contract: holds an Informe, shows one through Visualizar and redraws it with
 * Refrescar.
 */
namespace DRADEVO.Base.Informes
{
    public interface IVisualizadorInforme
    {
        Informe Informe { get; set; }

        void Visualizar(Informe informeTexto);
        void Refrescar();
    }
}
