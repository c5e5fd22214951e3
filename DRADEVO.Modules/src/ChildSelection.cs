/*
 * Three-state value for a set of children: All of them, Some of them, or None.
 */
namespace DRADEVO.Modules
{
    public enum ChildSelection
    {
        All,
        Some,
        None
    }
}
