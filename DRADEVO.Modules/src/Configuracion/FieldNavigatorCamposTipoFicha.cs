/*
 * Drives keyboard navigation through an editable grid of traceability-sheet field definitions.
 * Each row has four columns: a description box, a type combo, a lookup combo and a delete button.
 * The constructor registers these columns and the type combo's four localized choices.
 * GetActionFromKey maps a key pressed in a given row and column to the column to focus next and to
 * a row action. The row action is to stay, move up or down, or ask listeners for a new record when
 * on the last row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
   public class FieldNavigatorCamposTipoFicha : FieldNavigator
   {
      #region MIEMBROS

      /// <summary>
      /// These control names are used both in the AddField registrations and in the field
      /// comparisons in GetActionFromKey, so the two must stay in step.
      /// </summary>
      private static string TEXT_BOX_DESCRIPCION = "tBoxDescripcion";
      private static string COMBO_BOX_TIPO_CAMPO = "comboTipoCampo";
      private static string COMBO_BOX_LOOK_UP = "comboLookUp";
      private static string BOTON_BORRAR_CAMPO = "btBorrarCampo";

      #endregion
      
      #region PUBLIC METHODS

      public FieldNavigatorCamposTipoFicha()
      {
         List<string> datosTipoCampo = new List<string>();
         datosTipoCampo.Add(Strings.Get("sTexto"));
         datosTipoCampo.Add(Strings.Get("sNumero"));
         datosTipoCampo.Add(Strings.Get("sFecha"));
         datosTipoCampo.Add(Strings.Get("sTablaValores"));

         this.AddField("PanelFieldDescripcion", TEXT_BOX_DESCRIPCION, TypeControl.TextBox);
         this.AddField("PanelFieldTipoCampo", COMBO_BOX_TIPO_CAMPO, TypeControl.ComboBox, datosTipoCampo);
         // The lookup combo gets no data list here, unlike the type combo, whose four choices are
         // built above.
         this.AddField("PanelFieldLookUp", COMBO_BOX_LOOK_UP, TypeControl.ComboBox);
         this.AddField("PanelFieldBorrarCampo", BOTON_BORRAR_CAMPO, TypeControl.Button);

      }
      
      public override FieldNavigationAction GetActionFromKey(Object currentItem, String field, Key key, Boolean isLastItem)
      {
         FieldNavigationAction navigationAction = new FieldNavigationAction();
         switch (key)
         {
            case Key.Return:
               // Custom Return handling applies only to a CampoTipoFichaTrazabilidad whose
               // IsTipoLookUp is false; for lookup-type fields and for any other item, the base
               // navigator decides.
               CampoTipoFichaTrazabilidad campo = currentItem as CampoTipoFichaTrazabilidad;
               if (campo != null && campo.IsTipoLookUp == false)
               {
                  // Return in the description moves to the type combo on the same row, because
                  // Action None keeps the current row. Return in any other column goes to the
                  // description of the next row.
                  if (field.Equals(TEXT_BOX_DESCRIPCION))
                  {
                     navigationAction.Action = FieldNavigationAction.TypeAction.None;
                     navigationAction.Field = COMBO_BOX_TIPO_CAMPO;
                  }
                  else
                  {                     
                     navigationAction.Field = TEXT_BOX_DESCRIPCION;
                     if(isLastItem)
                     {
                        // On the last row, SendOnCreateNewRecordRequiered asks listeners for a new
                        // record. If one was created, editing moves to the last register, which is
                        // that new row. Otherwise the description is targeted but the row does not
                        // change.
                        Boolean isNuevoRegistroCreado = this.SendOnCreateNewRecordRequiered();
                        if (isNuevoRegistroCreado == true)
                        {
                           navigationAction.Action = FieldNavigationAction.TypeAction.EditLastRegister;                           
                        }
                        else
                        {
                           navigationAction.Action = FieldNavigationAction.TypeAction.None;
                        }
                     }
                     else
                     {
                        navigationAction.Action = FieldNavigationAction.TypeAction.EditNextRegister;
                     }
                  }
               }
               else
               {
                  navigationAction = base.GetActionFromKey(currentItem, field, key, isLastItem);
               }
               
               break;
            // Up goes to the previous row's description from any column and for any field type.
            case Key.Up:
               navigationAction.Action = FieldNavigationAction.TypeAction.EditPreviousRegister;
               navigationAction.Field = TEXT_BOX_DESCRIPCION;
               break;
            // Down follows the same rules as Return outside the description column, but without
            // the lookup check: the next row's description, or a new-record request on the last
            // row.
            case Key.Down:
               navigationAction.Field = TEXT_BOX_DESCRIPCION;
               if(isLastItem)
               {
                  Boolean isNuevoRegistroCreado = this.SendOnCreateNewRecordRequiered();
                  if (isNuevoRegistroCreado == true)
                  {
                     navigationAction.Action = FieldNavigationAction.TypeAction.EditLastRegister;                                             
                  }
                  else
                  {
                     navigationAction.Action = FieldNavigationAction.TypeAction.None;                     
                  }
               }
               else
               {
                  navigationAction.Action = FieldNavigationAction.TypeAction.EditNextRegister;
               }
               break;
            // Right and any key without a case return the freshly built action with its default
            // values; the base navigator is not consulted.
            case Key.Right:
               //PROCESO POR DEFECTO
               break;
         }

         return navigationAction;
      }  
      #endregion
   }   
}
