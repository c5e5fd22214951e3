/*
 * Field footer kinds, from SinPie (0, the default) to Sumatorio (3).
 */
namespace DRADEVO.Base.Informes
{
    public enum enumTipoPieCampo
    {
        SinPie,
        Etiqueta,
        EtiquetaSinFondo,
        Sumatorio
    }
}
