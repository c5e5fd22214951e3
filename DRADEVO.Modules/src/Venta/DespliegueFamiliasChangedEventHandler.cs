/*
 * Delegate signature for handlers of family-display change events.
 */
namespace DRADEVO.Modules.Venta
{
    public delegate void DespliegueFamiliasChangedEventHandler(object sender, DespliegueFamiliasChangedEventArgs e);
}
