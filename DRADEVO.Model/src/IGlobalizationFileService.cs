/*
 * Contract that lists the available Pais and Idioma values, each as a List.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public interface IGlobalizationFileService
	{
		List<Pais> GetPaisesDisponibles();
	    List<Idioma> GetIdiomasDisponibles();
	}
}
