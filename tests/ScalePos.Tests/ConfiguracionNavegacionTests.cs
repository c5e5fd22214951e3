using System.Collections.Generic;
using System.Windows.Input;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Modules.Configuracion;
using Xunit;

namespace ScalePos.Tests.Configuracion
{
    public class ConfiguracionNavegacionTests
    {
        // Traceability record: the box to edit on the next row depends on that row's field type
        // (2 numeric, 4 lookup filter, others text); past either end the edit is confirmed.
        [Fact]
        public void FichaTrazabilidadTargetsTheNeighboursBoxAndConfirmsAtTheEnds()
        {
            GenericVirtualSource<CampoFichaTrazabilidad> campos = new GenericVirtualSource<CampoFichaTrazabilidad>();
            CampoFichaTrazabilidad texto = new CampoFichaTrazabilidad { TipoCampo = 1 };
            CampoFichaTrazabilidad numerico = new CampoFichaTrazabilidad { TipoCampo = 2 };
            CampoFichaTrazabilidad lookUp = new CampoFichaTrazabilidad { TipoCampo = 4 };
            campos.SetValues(new List<CampoFichaTrazabilidad> { texto, numerico, lookUp });
            FieldNavigatorFichaTrazabilidad navigator = new FieldNavigatorFichaTrazabilidad(campos);
            const string campoActual = FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_TEXTO;

            FieldNavigationAction abajo = navigator.GetActionFromKey(texto, campoActual, Key.Return, false);
            Assert.Equal(FieldNavigationAction.TypeAction.EditNextRegister, abajo.Action);
            Assert.Equal(FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_NUMERICO, abajo.Field);

            FieldNavigationAction arriba = navigator.GetActionFromKey(numerico, FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_NUMERICO, Key.Up, false);
            Assert.Equal(FieldNavigationAction.TypeAction.EditPreviousRegister, arriba.Action);
            Assert.Equal(FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_TEXTO, arriba.Field);

            Assert.Equal(FieldNavigatorFichaTrazabilidad.TEXT_BOX_FILTRO_LOOKUP,
                navigator.GetActionFromKey(numerico, FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_NUMERICO, Key.Down, false).Field);

            FieldNavigationAction primera = navigator.GetActionFromKey(texto, campoActual, Key.Up, false);
            Assert.Equal(FieldNavigationAction.TypeAction.ConfirmEdition, primera.Action);
            Assert.Equal(campoActual, primera.Field);
            Assert.Equal(FieldNavigationAction.TypeAction.ConfirmEdition,
                navigator.GetActionFromKey(lookUp, FieldNavigatorFichaTrazabilidad.TEXT_BOX_FILTRO_LOOKUP, Key.Return, true).Action);
        }
    }
}
