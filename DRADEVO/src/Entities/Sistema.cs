using System;
using DRADEVO.Recursos;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Configuración general de la tienda (fila única de la tabla Sistema). Los setters marcan la entidad
    /// como modificada y notifican solo cuando el valor cambia.
    /// </summary>
    public class Sistema : DRADEVO.Base.Entidad
    {
        public Guid IdSistema { get; set; }

        private int idMonedaPrincipal;
        public int IdMonedaPrincipal
        {
            get { return idMonedaPrincipal; }
            set
            {
                if (idMonedaPrincipal != value)
                {
                    idMonedaPrincipal = value;
                    IsModified = true;
                    SendPropertyChanged("IdMonedaPrincipal");
                }
            }
        }

        private int idImpuestoDefecto;
        public int IdImpuestoDefecto
        {
            get { return idImpuestoDefecto; }
            set
            {
                if (idImpuestoDefecto != value)
                {
                    idImpuestoDefecto = value;
                    IsModified = true;
                    SendPropertyChanged("IdImpuestoDefecto");
                }
            }
        }

        private int idTiquetDefecto;
        public int IdTiquetDefecto
        {
            get { return idTiquetDefecto; }
            set
            {
                if (idTiquetDefecto != value)
                {
                    idTiquetDefecto = value;
                    IsModified = true;
                    SendPropertyChanged("IdTiquetDefecto");
                }
            }
        }

        private int idEtiquetaDefecto;
        public int IdEtiquetaDefecto
        {
            get { return idEtiquetaDefecto; }
            set
            {
                if (idEtiquetaDefecto != value)
                {
                    idEtiquetaDefecto = value;
                    IsModified = true;
                    SendPropertyChanged("IdEtiquetaDefecto");
                }
            }
        }

        private bool impuestosIncluidos;
        public bool ImpuestosIncluidos
        {
            get { return impuestosIncluidos; }
            set
            {
                if (impuestosIncluidos != value)
                {
                    impuestosIncluidos = value;
                    IsModified = true;
                    SendPropertyChanged("ImpuestosIncluidos");
                }
            }
        }

        private short tipoNumeracionTiquets;
        public short TipoNumeracionTiquets
        {
            get { return tipoNumeracionTiquets; }
            set
            {
                if (tipoNumeracionTiquets != value)
                {
                    tipoNumeracionTiquets = value;
                    IsModified = true;
                    SendPropertyChanged("DescripcionTipoNumeracionTiquets");
                    SendPropertyChanged("TipoNumeracionTiquets");
                }
            }
        }

        private string permisosVenta;
        public string PermisosVenta
        {
            get { return permisosVenta; }
            set
            {
                if (permisosVenta != value)
                {
                    permisosVenta = value;
                    IsModified = true;
                    SendPropertyChanged("PermisosVenta");
                }
            }
        }

        private string permisosSubTotal;
        public string PermisosSubTotal
        {
            get { return permisosSubTotal; }
            set
            {
                if (permisosSubTotal != value)
                {
                    permisosSubTotal = value;
                    IsModified = true;
                    SendPropertyChanged("PermisosSubTotal");
                }
            }
        }

        private bool usarControlPresencia;
        public bool UsarControlPresencia
        {
            get { return usarControlPresencia; }
            set
            {
                if (usarControlPresencia != value)
                {
                    usarControlPresencia = value;
                    IsModified = true;
                    SendPropertyChanged("UsarControlPresencia");
                }
            }
        }

        private short destinoPresentacion;
        public short DestinoPresentacion
        {
            get { return destinoPresentacion; }
            set
            {
                if (destinoPresentacion != value)
                {
                    destinoPresentacion = value;
                    IsModified = true;
                    SendPropertyChanged("DescripcionDestinoPresentacion");
                    SendPropertyChanged("DestinoPresentacion");
                }
            }
        }

        private bool mostrarConInactividad;
        public bool MostrarConInactividad
        {
            get { return mostrarConInactividad; }
            set
            {
                if (mostrarConInactividad != value)
                {
                    mostrarConInactividad = value;
                    IsModified = true;
                    SendPropertyChanged("MostrarConInactividad");
                }
            }
        }

        private short minutosInactividad;
        public short MinutosInactividad
        {
            get { return minutosInactividad; }
            set
            {
                if (minutosInactividad != value)
                {
                    minutosInactividad = value;
                    IsModified = true;
                    SendPropertyChanged("MinutosInactividad");
                }
            }
        }

        private bool ocultarDisplayConInactividad;
        public bool OcultarDisplayConInactividad
        {
            get { return ocultarDisplayConInactividad; }
            set
            {
                if (ocultarDisplayConInactividad != value)
                {
                    ocultarDisplayConInactividad = value;
                    IsModified = true;
                    SendPropertyChanged("OcultarDisplayConInactividad");
                }
            }
        }

        private string descripcionImpuestoDefecto;
        public string DescripcionImpuestoDefecto
        {
            get { return descripcionImpuestoDefecto; }
            set
            {
                if (descripcionImpuestoDefecto != value)
                {
                    descripcionImpuestoDefecto = value;
                    SendPropertyChanged("DescripcionImpuestoDefecto");
                }
            }
        }

        private string descripcionTiquetDefecto;
        public string DescripcionTiquetDefecto
        {
            get { return descripcionTiquetDefecto; }
            set
            {
                if (descripcionTiquetDefecto != value)
                {
                    descripcionTiquetDefecto = value;
                    SendPropertyChanged("DescripcionTiquetDefecto");
                }
            }
        }

        private string descripcionEtiquetaDefecto;
        public string DescripcionEtiquetaDefecto
        {
            get { return descripcionEtiquetaDefecto; }
            set
            {
                if (descripcionEtiquetaDefecto != value)
                {
                    descripcionEtiquetaDefecto = value;
                    SendPropertyChanged("DescripcionEtiquetaDefecto");
                }
            }
        }

        /// <summary>
        /// Texto del tipo de numeración de tiquets (0 por sistema, 1 por mostrador, 2 por balanza).
        /// </summary>
        public string DescripcionTipoNumeracionTiquets
        {
            get { return GetDescripcionAmbito(TipoNumeracionTiquets); }
        }

        /// <summary>
        /// Texto del destino de la presentación, con los mismos ámbitos que la numeración.
        /// </summary>
        public string DescripcionDestinoPresentacion
        {
            get { return GetDescripcionAmbito(DestinoPresentacion); }
        }

        private static string GetDescripcionAmbito(short ambito)
        {
            switch (ambito)
            {
                case 0:
                    return Strings.Get("sPorSistema");
                case 1:
                    return Strings.Get("sPorMostrador");
                case 2:
                    return Strings.Get("sPorBalanza");
            }
            return "";
        }
    }
}
