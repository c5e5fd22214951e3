/*
 * Contract with a settable current PerfilSeguridad, a Nuevo factory that returns one, and Guardar.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IFichaPerfilSeguridad
    {
        PerfilSeguridad Current { get; set; }
        PerfilSeguridad Nuevo();
        void Guardar();
    }
}
