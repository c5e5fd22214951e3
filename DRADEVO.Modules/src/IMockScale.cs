/*
 * Lets a caller push a weight, as an integer, into the scale.
 */
namespace DRADEVO.Modules
{
    public interface IMockScale
    {
        void SetPeso(int peso);
    }
}
