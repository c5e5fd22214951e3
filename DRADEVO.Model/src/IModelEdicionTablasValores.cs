/*
 * Contract for editing value tables. Two virtual sources cover the tables and the values of the
 * table being edited, and Editar takes a table. Nuevo and NuevoValorTabla return the created
 * items, while Borrar and BorrarValorTabla take no argument.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface IModelEdicionTablasValores
    {
		GenericVirtualSource<TablaValoresTrazabilidad> SourceTablasValores{get;}
		GenericVirtualSource<ValorTablaValoresTrazabilidad> SourceValoresTablaEdicion{get;}
		IViewManager ViewManager{get;}
		IDataServiceTrazabilidad Service{get;}
		void Inicializar();
		void Finalizar();
		void Editar( TablaValoresTrazabilidad tablaValores );
		void Guardar();
		TablaValoresTrazabilidad Nuevo();
		void Borrar();
		ValorTablaValoresTrazabilidad NuevoValorTabla();
		void BorrarValorTabla();

		event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
