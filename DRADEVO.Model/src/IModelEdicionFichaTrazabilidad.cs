/*
 * Contract for traceability sheets. Nueva takes a type id and Editar an existing
 * FichaTrazabilidad, while Guardar takes the sheet and returns a bool. Look-up tables are fetched
 * by id and filter string. Two events mark a data-copy confirmation and the end of editing.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionFichaTrazabilidad
    {
        void Nueva(int idTipoFicha);
		void Editar(FichaTrazabilidad fichaTrazabilidad);
		void Borrar();
		void Finalizar();
		GenericVirtualSource<CampoFichaTrazabilidad> SourceCampos { get; }
		IViewManager ViewManager { get; }
		IDataServiceTrazabilidad Service { get; }
		TipoFichaTrazabilidad TipoFicha {get;}
		FichaTrazabilidad Current { get; }

        bool Guardar(FichaTrazabilidad fichaTrazabilidad);

        TablaValoresTrazabilidad GetLookUp(int idLookUp, string filtroValues);
        /// <summary>
        /// Takes one CampoFichaTrazabilidad and works with the same look-up filtering as GetLookUp.
        /// </summary>
        void SetLookUpFirstValueCumpleFiltro(CampoFichaTrazabilidad campoFicha);

		event EventHandler<EventArgs> OnConfirmacionCopiaDatosRealizada;

		event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
