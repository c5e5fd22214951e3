/*
 * Region set up with a back-office configuration model through Initilize, reporting its closing
 * through OnClosed.
 */
using System;

namespace DRADEVO.Modules.BackOffice
{
    public interface IRegionConfiguracionBackOffice : Base.IRegion
    {
        void Initilize(Model.IModelConfiguracionBackOffice model);

        event EventHandler<System.EventArgs> OnClosed;
    }
}
