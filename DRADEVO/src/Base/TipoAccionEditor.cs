/*
 * Editor actions numbered 0 to 3 by declaration order: Add, Delete, Mover and Span.
 */
namespace DRADEVO.Base
{
    public enum TipoAccionEditor
    {
        Add,        //0
        Delete,     //1
        Mover,       //2
        Span        //3
    }
}
