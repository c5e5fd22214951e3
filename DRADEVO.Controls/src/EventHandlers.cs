namespace DRADEVO.Controls
{
    public delegate void NumeroSeleccionadoEventHandler(object sender, NumeroSeleccionadoEventArgs e);
    public delegate void NewTreeItemEventHandler(object sender, NewTreeItemEventArgs e);
    public delegate void TreeNodeDragDropEventHandler(object sender, TreeNodeDragDropEventArgs e);
    public delegate void TreeNodeDragDropStartingEventHandler(object sender, TreeNodeDragDropStartingEventArgs e);
    public delegate void GestureCapturedEventHandler(object sender, GestureCapturedEventArgs e);
}
