/*
 * Contract for ticket template data: text search, lookup by id, the default template, a template's
 * description, insert, update, delete, and the elements of a template by id.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServicePlantillasTiquet
    {
	    IList<PlantillaTiquet> GetPlantillasTiquet(string texto);

	    PlantillaTiquet GetPlantillaById(int idPlantillaTiquet);

	    PlantillaTiquet GetPlantillaPorDefecto();

	    string GetDescripcionPlantilla(int idPlantillaTiquet);

	    void InsertPlantilla(PlantillaTiquet plantilla);

	    void UpdatePlantilla(PlantillaTiquet plantilla);

	    void DeletePlantilla(PlantillaTiquet plantilla);

	    IList<ElementoTiquet> GetElementosPlantilla(int idPlantillaTiquet);
	}
}
