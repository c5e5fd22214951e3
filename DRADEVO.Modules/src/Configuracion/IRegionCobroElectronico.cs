/*
 * Describes an electronic-payment region with initialize, dispose and close members.
 */
using System;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionCobroElectronico
    {
        void Initialize();
        void Dispose();

        event EventHandler<EventArgs> OnClosed;
    }
}
