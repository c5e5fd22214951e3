/*
 * Contract for looking up document series and for getting or setting the active one.
 */
namespace DRADEVO.Base
{
	public interface IDataServiceSerieDocumento
    {
		SerieDocumento GetSerie(string serie);

		SerieDocumento GetSerieActiva();

        void SetSerieActiva(string serie);
    }
}
