/*
 * Describes one report field: its width, character count, alignment and style, plus Header, Body
 * and Footer parts whose templates are built from the field instance. Valor is either a binding
 * expression or a literal. SetBinding either hands a binding expression to the virtual
 * CrearBinding, which subclasses override to add converters or multibindings, or pushes a literal
 * straight into the property. SetEstilo applies the body style's font settings to a TextBlock, and
 * AddCampo forwards to the owning row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Entities;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampo : ICloneable
    {
        #region Constantes
        private const string FUNCION_SUMATORIO = "sum";
        private const string FUNCION_MEDIA = "avg";
        #endregion Constantes

        #region Atributos
        private bool isVisible;
        /// <summary>
        /// Holds the grouping function names "sum" and "avg", added by the parameterless
        /// constructor.
        /// </summary>
        private List<string> funcionesAgrupacion;
        #endregion Atributos

        #region Eventos
        public event RoutedEventHandler OnVisibilityChanged;
        #endregion Eventos
        
        #region Propiedades
        public HeaderCampo Header{get;private set;}
        public BodyCampo Body { get; set; }
        public FooterCampo Footer { get; private set; }
        public double Width { get;set;}
        public int NumCaracteres { get; set; }
        public string Valor { get; set; }
        public TextAlignment TextAlignment { get; set; }
        /// <summary>
        /// When set, CrearBinding copies it onto the target element's DataContext before binding,
        /// so the path resolves against this object.
        /// </summary>
        public object DataContext { get; set; }
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                // Raises OnVisibilityChanged only on a real change; assigning the current value
                // does nothing.
                if (isVisible != value)
                {
                    isVisible = value;
                    if (OnVisibilityChanged != null)
                    {
                        OnVisibilityChanged(this, new RoutedEventArgs());
                    }
                }
            }
        }
        #endregion Propiedades

        #region Constructor
        public FormatoCampo()
        {
            Body = new BodyCampo();
            Body.Template = TemplatesCampos.GetTemplateCampoString;
            Header = new HeaderCampo();
            // Header and footer templates receive this instance; subclasses such as
            // FormatoCampoDecimal and FormatoCampoCurrency rebuild them in their own constructors.
            Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            Footer = new FooterCampo();
            Footer.Template = TemplatesCampos.GetFooterTemplate(this);
            // isVisible starts false, so this assignment passes the setter's change check; no
            // handler can be attached yet at this point.
            IsVisible = true;
            funcionesAgrupacion = new List<string>();
            funcionesAgrupacion.Add(FUNCION_SUMATORIO);
            funcionesAgrupacion.Add(FUNCION_MEDIA);
        }

        /// <summary>
        /// Runs the parameterless constructor first, so Body exists before Body.Estilo is assigned.
        /// </summary>
        public FormatoCampo(double width, int numCaracteres, TextAlignment textAlignment, enumEstiloCampo estilo, string valor)
            : this()
        {
            this.Width = width;
            this.NumCaracteres = numCaracteres;
            this.TextAlignment = textAlignment;
            this.Body.Estilo = estilo;
            this.Valor = valor;
        }
        #endregion Constructor

        #region Métodos
        /// <summary>
        /// Takes one of three paths. A binding expression goes to CrearBinding, and a literal on a
        /// FrameworkElement is bound as a constant source. Any other element gets SetValue, through
        /// the converter when one is given. An empty literal on a FrameworkElement leaves the
        /// property untouched.
        /// </summary>
        internal void SetBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter = null)
        {
            HelperReflexion helper = new HelperReflexion();
            if (HelperBinding.IsBinding(pathValue))
            {
                CrearBinding(element, dp, pathValue, converter);
            }
            else if (element is FrameworkElement)//Como no es un binding, MI valor se establece directamente
            {
                if (!string.IsNullOrEmpty(pathValue))
                {
                    Binding newBinding;
                    // String and Object properties take the text as it is. Any other property type
                    // must expose a public static Parse(string), which is called through
                    // reflection, so "12.5" on a double property becomes 12.5.
                    if (dp.PropertyType.Name == "String" || dp.PropertyType.Name == "Object")
                    {
                        newBinding = new Binding(".");
                        //Ahora le pongo mi valor de clase como source y él solo no me hará bindig, pues pathvalue no es un binding
                        newBinding.Source = pathValue;
                        BindingOperations.SetBinding(element, dp, newBinding);
                    }
                    else
                    {
                        MethodInfo info = dp.PropertyType.GetMethod("Parse", new Type[] { typeof(string) });
                        newBinding = new Binding(".");
                        newBinding.Source = info.Invoke(null, new object[] { pathValue });
                        BindingOperations.SetBinding(element, dp, newBinding);
                    }
                }
            }
            else//No es un frameworkelement así que establecemos en el sistema de propiedades del elemento los valores de forma clásica.
            {
                if (converter != null)
                {
                    // The converter must implement IValueConverter; it is called with string as
                    // the target type and with no parameter or culture.
                    element.SetValue(dp, (converter as IValueConverter).Convert(pathValue, typeof(string), null, null));
                }
                else
                {
                    element.SetValue(dp, pathValue);
                }
            }
        }
        
        /// <summary>
        /// Subclasses override this to attach their own converters. The converter is cast with as,
        /// so an object that is not an IValueConverter leaves the binding without one.
        /// </summary>
        protected virtual void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion helper = new HelperReflexion();
            if (DataContext != null)//Indico que el dataobject será el valor indicado en el contexto.
            {
                helper.SetValueByPropertyName(element, "DataContext", this.DataContext);
            }
            string path = HelperBinding.GetBindingPath(pathValue);
            Binding newBinding = new Binding(path);
            newBinding.Converter = converter as IValueConverter;
            BindingOperations.SetBinding(element, dp, newBinding);
        }

        internal virtual void SetEstilo(TextBlock textBlock, bool isParaImpresion)
        {
            // EstiloCampo supplies the font family, weight, size and height for the body style and
            // the print flag.
            EstiloCampo estiloCampo = new EstiloCampo(this.Body.Estilo, isParaImpresion);
            textBlock.FontFamily = estiloCampo.FontFamily;
            textBlock.FontWeight = estiloCampo.FontWeight;
            textBlock.FontSize = estiloCampo.FontSize;
            textBlock.Height = estiloCampo.Height;
            textBlock.TextAlignment = this.TextAlignment;
            textBlock.VerticalAlignment = VerticalAlignment.Bottom;
            if (this.Body.Estilo == enumEstiloCampo.Subrayado)
            {
                // Subrayado adds a black underline, 0.5 thick, at an offset of 2 font-recommended
                // units.
                textBlock.TextDecorations.Add(new TextDecoration(TextDecorationLocation.Underline,
                                                                 new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 0.5),
                                                                 2, TextDecorationUnit.FontRecommended,
                                                                 TextDecorationUnit.FontRecommended));
            }
        }
        #endregion Métodos

        #region Interfaz ICloneable

        /// <summary>
        /// Rebuilds through the five-argument constructor, so only Width, NumCaracteres,
        /// TextAlignment, Body.Estilo and Valor carry over. DataContext, IsVisible, Fila and event
        /// handlers start fresh.
        /// </summary>
        public virtual object Clone()
        {
            return new FormatoCampo(this.Width, this.NumCaracteres, this.TextAlignment, this.Body.Estilo, this.Valor);
        }

        /// <summary>
        /// Fila a la que se ha añadido el campo; permite encadenar fila.AddCampo(a).AddCampo(b).
        /// </summary>
        internal FormatoFila Fila { get; set; }

        /// <summary>
        /// Fila must be set before this is called; the call goes to that row's AddCampo and returns
        /// its result.
        /// </summary>
        public FormatoCampo AddCampo(FormatoCampo campo)
        {
            return Fila.AddCampo(campo);
        }
        
        #endregion
    }
}
