/*
 * Contract to read and set a back-office configured flag, plus access to an IModelIdioma.
 */
namespace DRADEVO.Model
{
    public interface IModelConfiguracionBackOffice
    {
        bool IsBackOfficeConfigurado();
        void SetBackOfficeConfigurado(bool isConfigurado);
        IModelIdioma ModelIdioma { get; }
    }
}
