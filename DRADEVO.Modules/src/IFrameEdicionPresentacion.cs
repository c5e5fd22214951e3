/*
 * Presentation editing frame initialized with an editing model that can move focus to the
 * description editor.
 */
using DRADEVO.Model;

namespace DRADEVO.Modules
{
    public interface IFrameEdicionPresentacion
    {
        void Initialize(IModelEdicionPresentacion model);

        void SetFocusEdicionDescripcion();
    }
}
