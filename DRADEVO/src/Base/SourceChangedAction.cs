/*
 * Three kinds of change; every other name is an alias that shares one of their values.
 */
namespace DRADEVO.Base
{
	public enum SourceChangedAction { ItemAdded, ItemRemoved, SourceChanged, Add = ItemAdded, add = ItemAdded, Agregar = ItemAdded, Remove = ItemRemoved, remove = ItemRemoved, Eliminar = ItemRemoved, Reset = SourceChanged };
}
