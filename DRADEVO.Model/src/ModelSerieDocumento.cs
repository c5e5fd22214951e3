/*
 * Wraps the document series data service, which is resolved from the container on each access.
 * SetSerieActiva does nothing and returns null for a null or empty series name. Otherwise it sets
 * the active series and then reads it back from the service.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
   public class ModelSerieDocumento : IModelSerieDocumento
   {
      public IDataServiceSerieDocumento DataService
      {
         get
         {
            return Container.Instance.Get<IDataServiceSerieDocumento>();
         }
      }

      public SerieDocumento GetSerieActiva()
      {
         SerieDocumento serie = DataService.GetSerieActiva();
         return serie;
      }

      public SerieDocumento SetSerieActiva(string serie)
      {
         SerieDocumento serieObtenida = null;
         if (!string.IsNullOrEmpty(serie))
         {
            DataService.SetSerieActiva(serie);
            // The series is read back after setting it, so the caller gets the object the service
            // now reports as active.
            serieObtenida = DataService.GetSerieActiva();
         }
         return serieObtenida;
      }
   }
}
