/*
 * Statistics report contract: paper size flag plus a printable report.
 */
namespace DRADEVO.Model.Estadistica
{
    public interface IInformeEstadistica
    {
        bool IsInformePapelA4 { get;}

        IInformeEstadistica GetInformeImpresion();
    }
}
