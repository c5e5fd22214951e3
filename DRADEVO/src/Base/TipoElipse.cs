/*
 * Corner choices for an ellipse; None is 4, so an unset field defaults to IzqSuperior.
 */
namespace DRADEVO.Base
{
    public enum TipoElipse
    {
        IzqSuperior,
        IzqInferior,
        DerSuperior,
        DerInferior,
        None
    }
}
