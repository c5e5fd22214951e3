using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceEmpresa
    {
        Empresa GetEmpresa();
        void SaveEmpresa(Empresa empresa);
    }
}
