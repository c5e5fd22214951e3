using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Tipo del control que edita un campo de las líneas de un VirtualViewer.
    /// </summary>
    public enum TypeControl
    {
        TextBox,
        Button,
        CheckBox,
        ComboBox
    }

    /// <summary>
    /// Campos editables de cada línea de un VirtualViewer y cómo se pasa de uno a otro con el
    /// teclado.
    /// </summary>
    public interface IFieldNavigator
    {
        ObservableCollection<string> FieldsName { get; }
        bool CanCreateNewRecord { get; set; }

        void AddField(string rootPanelName, string fieldName, TypeControl typeControl, IEnumerable itemsSource = null);
        TypeControl GetTypeControl(string fieldName);
        IEnumerable GetItemsSourceField(string fieldName);
        string GetRootPanelName(string fieldName);
        string GetFirstEditableField();
        bool IsNavigationKey(Key key);
        FieldNavigationAction GetActionFromKey(object currentItem, string field, Key key, bool isLastItem);
        void NotificarEdicionFinalizada(object item, string fieldName);
        void NotificarButtonClicked(string fieldName, object item);

        event EventHandler<FieldClickedEventArgs> OnButtonClick;
        event EventHandler<CreateNewRecordRequieredEventArgs> OnNewRecord;
        event EventHandler<FieldEditionFinishedEventArgs> OnEditionFinished;
    }

    /// <summary>
    /// Navegación por defecto: Intro pasa al siguiente campo editable de la línea y, desde el último,
    /// al primero de la línea siguiente (en la última línea pide un registro nuevo si se puede
    /// crear, y si no confirma la edición). Arriba y Abajo cambian de línea en el mismo campo.
    /// </summary>
    public class FieldNavigator : IFieldNavigator
    {
        private readonly Dictionary<string, TypeControl> tiposControl = new Dictionary<string, TypeControl>();
        private readonly Dictionary<string, string> panelesRaiz = new Dictionary<string, string>();
        private readonly Dictionary<string, IEnumerable> itemsSources = new Dictionary<string, IEnumerable>();

        public FieldNavigator()
        {
            FieldsName = new ObservableCollection<string>();
            CanCreateNewRecord = true;
        }

        public ObservableCollection<string> FieldsName { get; private set; }
        public bool CanCreateNewRecord { get; set; }

        public void AddField(string rootPanelName, string fieldName, TypeControl typeControl, IEnumerable itemsSource = null)
        {
            tiposControl[fieldName] = typeControl;
            panelesRaiz[fieldName] = rootPanelName;
            itemsSources[fieldName] = itemsSource;
            if (!FieldsName.Contains(fieldName))
                FieldsName.Add(fieldName);
        }

        public TypeControl GetTypeControl(string fieldName)
        {
            return tiposControl[fieldName];
        }

        public IEnumerable GetItemsSourceField(string fieldName)
        {
            IEnumerable itemsSource;
            return itemsSources.TryGetValue(fieldName, out itemsSource) ? itemsSource : null;
        }

        public string GetRootPanelName(string fieldName)
        {
            string panel;
            return panelesRaiz.TryGetValue(fieldName, out panel) ? panel : "";
        }

        /// <summary>
        /// Primer campo que se edita con teclado (TextBox o ComboBox), o cadena vacía si no hay.
        /// </summary>
        public string GetFirstEditableField()
        {
            foreach (string fieldName in FieldsName)
            {
                if (IsEditable(fieldName))
                    return fieldName;
            }
            return "";
        }

        public virtual bool IsNavigationKey(Key key)
        {
            return key == Key.Return || key == Key.Up || key == Key.Down;
        }

        public virtual FieldNavigationAction GetActionFromKey(object currentItem, string field, Key key, bool isLastItem)
        {
            switch (key)
            {
                case Key.Return:
                    return GetActionFromKeyEnter(field, isLastItem);
                case Key.Up:
                    return GetActionFromKeyUp(field, isLastItem);
                case Key.Down:
                    return GetActionFromKeyDown(field, isLastItem);
                default:
                    return new FieldNavigationAction();
            }
        }

        protected FieldNavigationAction GetActionFromKeyEnter(string field, bool isLastItem)
        {
            for (int i = FieldsName.IndexOf(field) + 1; i > 0 && i < FieldsName.Count; i++)
            {
                if (IsEditable(FieldsName[i]))
                    return new FieldNavigationAction(FieldNavigationAction.TypeAction.EditField, FieldsName[i]);
            }

            string primerCampo = GetFirstEditableField();
            if (!isLastItem)
                return new FieldNavigationAction(FieldNavigationAction.TypeAction.EditNextRegister, primerCampo);

            if (CanCreateNewRecord && SendOnCreateNewRecordRequiered())
                return new FieldNavigationAction(FieldNavigationAction.TypeAction.EditLastRegister, primerCampo);

            return new FieldNavigationAction(FieldNavigationAction.TypeAction.ConfirmEdition, field);
        }

        protected FieldNavigationAction GetActionFromKeyUp(string field, bool isLastItem)
        {
            return new FieldNavigationAction(FieldNavigationAction.TypeAction.EditPreviousRegister, field);
        }

        protected FieldNavigationAction GetActionFromKeyDown(string field, bool isLastItem)
        {
            if (isLastItem)
                return new FieldNavigationAction(FieldNavigationAction.TypeAction.ConfirmEdition, field);
            return new FieldNavigationAction(FieldNavigationAction.TypeAction.EditNextRegister, field);
        }

        public void NotificarEdicionFinalizada(object item, string fieldName)
        {
            if (OnEditionFinished != null)
                OnEditionFinished(this, new FieldEditionFinishedEventArgs(item, fieldName));
        }

        public void NotificarButtonClicked(string fieldName, object item)
        {
            if (OnButtonClick != null)
                OnButtonClick(this, new FieldClickedEventArgs(fieldName, GetTypeControl(fieldName), item));
        }

        public event EventHandler<FieldClickedEventArgs> OnButtonClick;
        public event EventHandler<CreateNewRecordRequieredEventArgs> OnNewRecord;
        public event EventHandler<FieldEditionFinishedEventArgs> OnEditionFinished;

        private bool IsEditable(string fieldName)
        {
            TypeControl tipo = GetTypeControl(fieldName);
            return tipo == TypeControl.TextBox || tipo == TypeControl.ComboBox;
        }

        /// <summary>
        /// Pide el registro nuevo; devuelve false si algún manejador lo cancela.
        /// </summary>
        protected bool SendOnCreateNewRecordRequiered()
        {
            CreateNewRecordRequieredEventArgs args = new CreateNewRecordRequieredEventArgs();
            if (OnNewRecord != null)
                OnNewRecord(this, args);
            return !args.Cancel;
        }
    }
}
