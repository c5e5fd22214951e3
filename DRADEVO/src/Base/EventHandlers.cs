/*
 * Declares six event delegate types, each with the usual (object sender, args) shape and its own
 * event-args class, so every handler receives a typed payload.
 */
namespace DRADEVO.Base
{
	public delegate void IsOkEventHandler(object sender, IsOkEventArgs e);
	public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
	public delegate void NotificacionTecladoEventHandler(object sender, NotificacionTecladoEventArgs e);
	public delegate void ObjectSelectedEventHandler(object sender, ObjectSelectedEventArgs e);
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
	public delegate void SelectedChangedEventHandler(object sender, SelectedChangedEventArgs e);
}
