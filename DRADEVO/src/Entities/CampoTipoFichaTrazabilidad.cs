using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Campo de un tipo de ficha de trazabilidad. Un cambio de TipoCampo se avisa antes con
    /// TipoCampoChanging y no se aplica si un suscriptor lo cancela.
    /// </summary>
    public class CampoTipoFichaTrazabilidad : DRADEVO.Base.EntidadSeleccionable
    {
        public event EventHandler<TipoCampoChangingEventArgs> TipoCampoChanging;

        public int IdCampoTipoFicha { get; set; }

        public int IdTipoFicha { get; set; }

        string descripcion;
        public string Descripcion
        {
            get { return descripcion; }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }

        short tipoCampo;
        public short TipoCampo
        {
            get { return tipoCampo; }
            set
            {
                if (tipoCampo != value)
                {
                    if (TipoCampoChanging != null)
                    {
                        TipoCampoChangingEventArgs e = new TipoCampoChangingEventArgs(tipoCampo, value);
                        TipoCampoChanging(this, e);
                        if (e.Cancel)
                            return;
                    }
                    tipoCampo = value;
                    IsModified = true;
                    SendPropertyChanged("IsTipoLookUp");
                    SendPropertyChanged("TipoCampo");
                }
            }
        }

        int idLookUp;
        public int IdLookUp
        {
            get { return idLookUp; }
            set
            {
                if (idLookUp != value)
                {
                    idLookUp = value;
                    IsModified = true;
                    SendPropertyChanged("IdLookUp");
                }
            }
        }

        short posicion;
        public short Posicion
        {
            get { return posicion; }
            set
            {
                if (posicion != value)
                {
                    posicion = value;
                    IsModified = true;
                    SendPropertyChanged("Posicion");
                }
            }
        }

        public bool IsTipoLookUp
        {
            get { return TipoCampo == (short)TiposCampoTrazabilidad.TablaValores; }
        }

        IList<TablaValoresTrazabilidad> tablaValores;
        /// <summary>
        /// Tablas de valores que se pueden elegir para un campo de tipo tabla de valores.
        /// </summary>
        public IList<TablaValoresTrazabilidad> TablaValores
        {
            get { return tablaValores; }
            set
            {
                if (tablaValores != value)
                {
                    tablaValores = value;
                    SendPropertyChanged("TablaValores");
                }
            }
        }
    }
}
