/*
 * Event data telling which action a trazabilidad consultation was closed with (Configurar, Editar,
 * Nuevo or Salir) and which FichaTrazabilidad was selected. Both values are set once in the
 * constructor and cannot be changed afterwards, and the selected one is stored as passed, with no
 * null check.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class ConsultaFichasTrazabilidadClosedEventArgs : EventArgs
    {
        #region Enumerados

        public enum ActionType { Configurar, Editar, Nuevo, Salir };

        #endregion

        #region Propiedades
        public ActionType Action { get; private set; }
        public FichaTrazabilidad FichaTrazabilidadSeleccionada { get; private set; }

        #endregion
        #region Constructores
        public ConsultaFichasTrazabilidadClosedEventArgs(ActionType action, FichaTrazabilidad fichaTrazabilidadSeleccionada)
        {
            this.Action = action;
            this.FichaTrazabilidadSeleccionada = fichaTrazabilidadSeleccionada;
        }
        #endregion
    }
}
