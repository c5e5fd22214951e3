/*
 * Reads the active document series and sets it by name, returning a SerieDocumento; DataService is
 * exposed alongside.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public interface IModelSerieDocumento
    {
        IDataServiceSerieDocumento DataService { get; }
        
        SerieDocumento GetSerieActiva();
        SerieDocumento SetSerieActiva(string serie);
    }
}
