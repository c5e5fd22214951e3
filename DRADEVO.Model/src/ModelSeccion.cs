/*
 * Gives callers the section list, the counter's default section and the counter's default rate,
 * fetching each through a data service resolved from the container on every call. Any exception is
 * shown to the user as an error message box through the view manager. After such an error,
 * GetSecciones returns an empty list and the other two methods return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelSeccion
    {
        #region Propiedades

        /// <summary>
        /// Resolved from the container on each access; it is only used when an error has to be
        /// shown.
        /// </summary>
        private DRADEVO.Base.IViewManager ViewManager
        {
            get
            {
                return DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IViewManager>();
            }
        }

        #endregion

        #region Métodos Públicos

        /// <summary>
        /// Devuelve la lista de secciones
        /// </summary>
        /// <returns></returns>
        public List<Seccion> GetSecciones()
        {
            List<Seccion> listaSecciones = null; ;
            try
            { 
                FiltroSeccion filtro = new FiltroSeccion(true);
                DRADEVO.Base.IDataServiceArticulo articuloServ = Base.Container.Instance.Get<DRADEVO.Base.IDataServiceArticulo>();
                // ToList copies the service result into a new list that the caller can modify
                // freely.
                listaSecciones = articuloServ.GetSecciones(filtro).ToList();
            }
            catch (Exception ex)
            {
                // This method never returns null; on failure the caller gets an empty list.
                listaSecciones = new List<Seccion>();
                ViewManager.ShowMessageBox(DRADEVO.Base.MessageType.Error, ex.Message);
            }

            return listaSecciones;
        }

        /// <summary>
        /// Devuelve la sección por defecto del mostrador
        /// </summary>
        /// <returns></returns>
        public Seccion GetSeccionDefecto()
        {
            Seccion seccion = null;
            try
 
            {
                DRADEVO.Base.IDataServiceArticulo articuloServ = Base.Container.Instance.Get<DRADEVO.Base.IDataServiceArticulo>();
                seccion = articuloServ.GetSeccionDefecto();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(DRADEVO.Base.MessageType.Error, ex.Message);
            }

            return seccion;
        }

        /// <summary>
        /// Devuelve la tarifa de la seccion por defecto del mostrador
        /// </summary>
        /// <returns></returns>
        public Tarifa GetTarifaSeccionDefecto()
        {
            Tarifa tarifa = null;
            try
            {
                DRADEVO.Base.IDataServiceSistema sistemaServ = Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();
                // Comes from the system service, not the article service used by the other two
                // methods.
                tarifa = sistemaServ.GetTarifaDefectoMostrador();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(DRADEVO.Base.MessageType.Error, ex.Message);
            }

            return tarifa;
        }
        #endregion
    }

}
