/*
 * Contract for presentation data keyed by Guid: filtered lists, default lookup with optional
 * slides, saving, deleting, and the slides of each presentation.
 */
using System.Collections.Generic;
using System;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServicePresentacion
    {
	    List<Presentacion> GetPresentaciones(string filtroDescripcion);

	    Presentacion GetPresentacion(Guid idPresentacion);

	    Presentacion GetPresentacionDefecto(bool cargarDiapositivas);

	    /// <summary>
	    /// The default presentation can be set at three levels: terminal, system, or per counter
	    /// through a list of sections.
	    /// </summary>
	    void SetPresentacionDefectoTerminal(Guid idPresentacionDefecto);

	    void SetPresentacionDefectoSistema(Guid idPresentacionDefecto);

	    void SetPresentacionDefectoMostrador(IList<Seccion> mostradores);

	    void Save(Presentacion presentacion);

	    void DeletePresentacion(Guid idPresentacion);

	    List<Diapositiva> GetDiapositivas(Guid idPresentacion);

	    void DeleteDiapositiva(Guid idDiapositiva);
	}
}
