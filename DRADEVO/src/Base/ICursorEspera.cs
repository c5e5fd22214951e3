/*
 * Shows a wait cursor with a caption and a text, and hides it again.
 */
namespace DRADEVO.Base
{
    public interface ICursorEspera
    {
        void Show(string caption, string textoCursor);
        void Hide();
    }
}
