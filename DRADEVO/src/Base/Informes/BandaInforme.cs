/*
 * Models one report band as an ordered list of FormatoFila rows, with helpers that append blank,
 * separator, image, text, label/value and barcode rows. Setting DataContext pushes it into every
 * existing row that has none of its own. A detail row made by AddFilaDetalle is watched: when its
 * DataContext becomes an enumerable, a FilasBuilder runs on this band. Rows flagged IsAutoGenerada
 * can later be removed with RemoveFilasDetalle.
 */
using DRADEVO.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base.Informes
{
    public class BandaInforme : IDisposable
    {
        private IList<FormatoFila> filas;
        private object dataContext;
        /// <summary>
        /// Set while FilasBuilder runs, so DataContext changes raised during a build do not start a
        /// nested build.
        /// </summary>
        private bool isBuilding;

        public BandaInforme()
        {
            Inicializar(new List<FormatoFila>());
        }

        public BandaInforme(IEnumerable<FormatoFila> filas, object dataContext)
        {
            Inicializar(filas);
            DataContext = dataContext;
        }

        private void Inicializar(IEnumerable<FormatoFila> filas)
        {
            // Copies the rows into a new list, so later additions leave the caller's collection
            // untouched; a null argument throws.
            this.filas = new List<FormatoFila>(filas);
        }

        private void SetDataContext(IEnumerable lista)
        {
            // Does nothing while the band has no context; rows that already have a context keep
            // it.
            if (dataContext == null || lista == null)
            {
                return;
            }

            foreach (FormatoFila fila in lista)
            {
                if (fila.DataContext == null)
                {
                    fila.DataContext = DataContext;
                }
            }
        }

        private void UnsetDataContext(IEnumerable lista)
        {
            if (lista == null)
            {
                return;
            }
            
            foreach (FormatoFila fila in lista)
            {
                fila.DataContext = null;
            }
        }

        public IEnumerable<FormatoFila> Filas
        {
            get { return filas; }
        }

        //contexto de datos de todo el informe
        public object DataContext
        {
            get { return dataContext; }
            set 
            { 
                dataContext = value;
                // Reaches only the rows present now; rows added later do not get the context from
                // here.
                SetDataContext(filas);
            }
        }

        //tipo de banda
        public enumTipoBanda Tipo { get; set; }

        //si es visible esta banda
        public bool IsVisible { get; set; }
        //fila tipo detalle
        public FormatoFila FilaDetalle { get; private set; }

        //fila en blanco
        public void AddFilaEnBlanco()
        {
            filas.Add(new FormatoFila
            {
                Tipo = enumTipoFormatoFila.EnBlanco
            });
        }

        //fila tipo separacion
        public void AddFilaSeparacion()
        {
            AddFilaSeparacion(0);
        }

        //fila tipo separacion
        public void AddFilaSeparacion(double margen)
        {
            // A single centred field of 42 characters; the margin is kept in Tag.
            FormatoFila fila = new FormatoFila(new List<FormatoCampo>()
            {
                new FormatoCampo()
                {
                    NumCaracteres = 42,
                    TextAlignment =  TextAlignment.Center
                }
            }, null)
            {
                Tag = margen,
                Tipo = enumTipoFormatoFila.Separacion
            };

            filas.Add(fila);
        }

        //fila tipo separacion
        public void AddFilaSeparacionGuiones()
        {
            string guiones = "";

            // Builds 84 dashes and adds them as one centred Normal text row.
            for (int i = 0; i < 84; i++)
            {
                guiones += "-";
            }

            AddFila(guiones, TextAlignment.Center, enumEstiloCampo.Normal);
        }

        /// <summary>
        /// The height limit is kept in Tag alongside the image.
        /// </summary>
        public void AddImagen(BitmapImage imagen, double maxHeight)
        {
            filas.Add(new FormatoFila
            {
                Tipo = enumTipoFormatoFila.Imagen,
                Imagen = imagen,
                Tag = maxHeight
            });
        }

        public FormatoFila AddFila()
        {
            FormatoFila fila=new FormatoFila();
            filas.Add(fila);
            return fila;
        }
        
        public FormatoFila AddFila(FormatoFila fila)
        {
            filas.Add(fila);
            return fila;
        }

        public FormatoFila AddFila(string texto, TextAlignment alignment = TextAlignment.Left, enumEstiloCampo estilo = enumEstiloCampo.Normal)
        {
            FormatoFila fila = new FormatoFila();
            fila.AddCampo(texto, alignment, estilo);
            filas.Add(fila);
            return fila;
        }
       
        /// <summary>
        /// Each call returns a new row hooked to result_PropertyChanged without adding it to filas;
        /// only the first such row becomes FilaDetalle and gets the band's DataContext.
        /// </summary>
        public FormatoFila AddFilaDetalle()
        {
            FormatoFila fila = new FormatoFila();
            fila.PropertyChanged += result_PropertyChanged;
            if (FilaDetalle == null)
            {
                FilaDetalle=fila;
                FilaDetalle.DataContext = DataContext;
            }
            return fila;
        }
       
        private void result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a DataContext change to an enumerable starts a build; other properties, and
            // changes made during a build, are ignored.
            if (e.PropertyName == "DataContext" && !isBuilding)
            {
                if ((sender as FormatoFila).DataContext is IEnumerable)
                {
                    FilasBuilder builder=new FilasBuilder();

                    // The flag is cleared only after Build returns; if Build throws, it stays set
                    // and later changes are ignored.
                    isBuilding = true;
                    builder.Build(this, (FormatoFila)sender);
                    isBuilding = false;
                }
            }
        }

        public FormatoFila AddFilaEtiquetaValor(string texto, string valor)
        {
            // Both fields have Width NaN; the label is aligned left and the value right.
            var etiqueta = new FormatoCampo()
            {
                Width = Double.NaN,
                TextAlignment = TextAlignment.Left,
                Valor = texto
            };
            var valorCampo = new FormatoCampo()
            {
                Width = Double.NaN,
                TextAlignment = TextAlignment.Right,
                Valor = valor
            };
            // Unlike the other Add helpers, this row gets the band's current DataContext when it
            // is created.
            var fila = new FormatoFila(new List<FormatoCampo>{etiqueta, valorCampo}, DataContext);

            return AddFila(fila);
        }

        public FormatoFila AddFilaCodigoBarras(ConfigCodigoBarras codigoBarras, double width, double height, bool isLabelVisible, Documento documento, bool isOnline)
        {
            // The barcode settings travel to the row in Tag as one ParamsFilaCodigoBarras.
            var paramsCodigoBarras = new ParamsFilaCodigoBarras
            {
                CodigoBarras = codigoBarras,
                Height = height,
                Width = width,
                IsLabelVisible = isLabelVisible,
                Documento = documento
            };

            var fila = new FormatoFila
            {
                Tipo = enumTipoFormatoFila.CodigoBarras,
                Tag = paramsCodigoBarras
            };

            filas.Add(fila);
            return fila;
        }

        
        public FormatoFila GetFila(int numFila)
        {
            // An index outside 0 to count - 1 throws, as List indexing does.
            return filas[numFila];
        }

        public void RemoveFilasDetalle()
        {
            // Matches are collected first and removed in a second pass, because removing from
            // filas while enumerating it would throw.
            List<FormatoFila> list = new List<FormatoFila>();
            foreach(FormatoFila fila in this.filas)
            {
                if (fila.IsAutoGenerada)
                {
                    list.Add(fila);
                }
            }

            foreach(FormatoFila fila in list)
            {
                this.filas.Remove(fila);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion
    }
}
