/*
 * A field whose value comes from one column of a DataRow, picked by IndicePropiedadIndexada.
 */
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using DRADEVO.Recursos;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoDataset : FormatoCampo
    {
        #region Propiedades
        public int IndicePropiedadIndexada { get; set; }
        #endregion Propiedades


        #region Constructor
        public FormatoCampoDataset(double width, int numCaracteres, enumEstiloCampo estilo, TextAlignment textAlignment, string valor, int indicePropiedadIndexada)
            : base(width, numCaracteres, textAlignment, estilo, valor)
        {
            IndicePropiedadIndexada = indicePropiedadIndexada;
        }
        #endregion Constructor


        #region Métodos
        public override object Clone()
        {
            return MemberwiseClone() as FormatoCampoDataset;
        }

        protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion helper = new HelperReflexion();
            // Only a DataRow context is handled; with any other context, including null, no
            // binding is made, and the converter is ignored in every case. The element's
            // DataContext becomes the column value, and pathValue is used as the raw path without
            // GetBindingPath, so it resolves against that value; for example, "." binds the value
            // itself.
            if (DataContext is DataRow)
            {
                helper.SetValueByPropertyName(element, "DataContext", (this.DataContext as DataRow)[this.IndicePropiedadIndexada]);
                Binding newBinding = new Binding(pathValue);
                BindingOperations.SetBinding(element, dp, newBinding);
            }
        }

        #endregion Métodos
    }
}
