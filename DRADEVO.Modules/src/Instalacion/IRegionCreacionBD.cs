/*
 * Installation region holding the database-creation model and the call that creates the database.
 */
using DRADEVO.Base;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionCreacionBD : IRegion
    {
        IModelCreacionBD ModelCreacionBD { get; }

        void CrearDatabase();
    }
}
