/*
 * Describes a document-type selector that is shown in a balloon. It can be enabled or disabled and
 * can select or deselect types. It raises an event that reports the selected types.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Estadistica
{
    public interface IFrameSelectorTipoDocumento
    {
        void ShowBalloonTiposDocumento();
        void HideBalloonTiposDocumento();

        void SetEnabled(bool enable);

        void SeleccionarTipoDocumento(TipoDocumento tipo, bool seleccionar);
        void SeleccionarTipoDocumento(bool seleccionar);


        event EventHandler<TiposDocumentoSeleccionadosEventArgs> OnTiposDocumentoSeleccionados;
    }
}
