/*
 * Tells a list of traceability-sheet fields what a key press does and which text box to edit in
 * the row it moves to. The row's field type decides which of three registered text boxes that is.
 * The constructor registers the three text box names and turns off record creation.
 * GetActionFromKey finds the current row's index in the shared virtual source and looks up the
 * neighbouring row. It then sets the action's field to that row's text box through
 * GetTextBoxNameFromTipoCampo.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using System.Windows;
using System.Windows.Input;


namespace DRADEVO.Modules.Configuracion
{
    public class FieldNavigatorFichaTrazabilidad: FieldNavigator
    {
        public const string TEXT_BOX_VALOR_NUMERICO = "tBoxValorNumerico";
        public const string TEXT_BOX_VALOR_TEXTO = "tBoxValorTexto";
        public const string TEXT_BOX_FILTRO_LOOKUP = "tBoxFiltroLookUp";

        /// <summary>
        /// Holds the rows being navigated; GetActionFromKey reads indexes and neighbouring rows
        /// from it.
        /// </summary>
        private GenericVirtualSource<CampoFichaTrazabilidad> sourceCampos;

        public FieldNavigatorFichaTrazabilidad(GenericVirtualSource<CampoFichaTrazabilidad> sourceCampos)
        {
            this.sourceCampos = sourceCampos;
            base.CanCreateNewRecord = false;

            // These are the only names GetTextBoxNameFromTipoCampo can return, so every field it
            // picks is registered here.
            base.AddField("", FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_NUMERICO, TypeControl.TextBox);
            base.AddField("", FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_TEXTO, TypeControl.TextBox);
            base.AddField("", FieldNavigatorFichaTrazabilidad.TEXT_BOX_FILTRO_LOOKUP, TypeControl.TextBox);             
        }

        public override FieldNavigationAction GetActionFromKey(object currentItem,
                                                               string field,
                                                               Key key,
                                                               bool isLastItem)
        {
            // Starts as ConfirmEdition on the current field and stays so unless a key below moves
            // to another row, for example Up on row 0 or Down on the last item.
            FieldNavigationAction action = new FieldNavigationAction(FieldNavigationAction.TypeAction.ConfirmEdition, field);

            // Index of the current row, used to reach the rows before and after it.
            int numeroregistroActual = this.sourceCampos.GetNumeroRegistro((currentItem as CampoFichaTrazabilidad));
            CampoFichaTrazabilidad siguienteCampo = null;

            switch (key)
            {
                // Return and Down both move forward: from index 3 the next field is read at index
                // 4, unless the current row is the last.
                case Key.Return:
                case Key.Down:
                    if (!isLastItem)
                    {
                        action.Action = FieldNavigationAction.TypeAction.EditNextRegister;
                        siguienteCampo = this.sourceCampos.GetElementAt(numeroregistroActual + 1);
                    }
                    break;
                // On the first row (index 0) Up leaves the action as ConfirmEdition and
                // siguienteCampo null.
                case Key.Up:
                    if (numeroregistroActual != 0)
                    {
                        action.Action = FieldNavigationAction.TypeAction.EditPreviousRegister;
                        siguienteCampo = this.sourceCampos.GetElementAt(numeroregistroActual - 1);
                    }
                    break;                
            }

            //El action.Field por no ser el mismo en cada registro del listbox con este metodo lo actualiizo cuanto tengo al 
            //campo de la siguiente fila
            if (siguienteCampo != null)
            {
                // The target row can have a different type, so the field is swapped to its text
                // box; a neighbour with TipoCampo 4 gives tBoxFiltroLookUp.
                action.Field = GetTextBoxNameFromTipoCampo(siguienteCampo.TipoCampo);
            }

            return action;
        }

        /// <summary>
        /// Maps a field type to a text box name: 2 gives the numeric box, 4 the lookup filter box,
        /// and any other value, 0 included, the text box.
        /// </summary>
        public string GetTextBoxNameFromTipoCampo(int tipoCampo)
        {
            switch (tipoCampo)
            {
                case 2:
                    return FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_NUMERICO;

                case 4:
                    return FieldNavigatorFichaTrazabilidad.TEXT_BOX_FILTRO_LOOKUP;

                default:
                    return FieldNavigatorFichaTrazabilidad.TEXT_BOX_VALOR_TEXTO;
            }
        }
    }
}
