/*
 * Drives a lookup of traceability records and the report for the selected one. The constructor
 * builds a search filtered by the given record type's id, or 0 when no type is given, and a
 * virtual source that holds its results. When the search finishes, the results go into the source
 * and the first one becomes current. Each change of the current record runs RefreshInforme, which
 * re-reads the full record from the data service, appends any fields the type defines that the
 * record lacks, and wraps it in a new report. Dispose detaches both handlers and drops the
 * references.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Linq;

namespace DRADEVO.Model
{
    public class ModelConsultaFichasTrazabilidad: IModelConsultaFichasTrazabilidad
    {
        /// <summary>
        /// TipoFicha may be null. In that case the search gets id 0, and RefreshInforme later
        /// leaves Informe null because it requires a type.
        /// </summary>
        public ModelConsultaFichasTrazabilidad(TipoFichaTrazabilidad tipoFichaTrazabilidad)
        {
            Informe = null;
            TipoFicha = tipoFichaTrazabilidad;
            int idtpFicha=(TipoFicha != null) ? TipoFicha.IdTipoFicha : 0;
            Busqueda = new BusquedaFichaTrazabilidad(idtpFicha);
            Busqueda.OnBusquedaFinalizada += Busqueda_OnBusquedaFinalizada;
            SourceBusqueda = new GenericVirtualSource<FichaTrazabilidad>();
            SourceBusqueda.CurrentChanged += SourceBusqueda_CurrentChanged;
        }
        /// <summary>
        /// Null until a current record has been loaded. It goes back to null when there is no
        /// current record, the record can't be read, TipoFicha is null, or RefreshInforme catches
        /// an exception.
        /// </summary>
        public InformeFichaTrazabilidad Informe
        {
            get;
            private set;
        }
        public BusquedaFichaTrazabilidad Busqueda
        {
            get;
            private set;
        }
        /// <summary>
        /// Handlers are detached before the references are dropped, so the search and the source
        /// stop calling back into this model. A second call does nothing more because of the null
        /// checks.
        /// </summary>
        public void Dispose()
        {
            Informe = null;
            TipoFicha = null;
            if (Busqueda != null)
            {
                Busqueda.OnBusquedaFinalizada -= Busqueda_OnBusquedaFinalizada;
                Busqueda = null;
            }
            if (SourceBusqueda != null)
            {
                SourceBusqueda.CurrentChanged -= SourceBusqueda_CurrentChanged;
                SourceBusqueda = null;
            }
        }

        public GenericVirtualSource<FichaTrazabilidad> SourceBusqueda
        {
            get;
            private set;
        }
        public TipoFichaTrazabilidad TipoFicha
        {
            get;
            private set;
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached, as is ViewManager below.
        /// </summary>
        public IDataServiceTrazabilidad Service
        {
            get
            {
                return Container.Instance.Get<IDataServiceTrazabilidad>();
            }
        }

        public IViewManager ViewManager
        {
            get
            {
                return Container.Instance.Get<IViewManager>();
            }
        }

        private void Busqueda_OnBusquedaFinalizada(object sender, DRADEVO.Base.BusquedaEntidadFinalizadaEventArgs e)
        {
            // Cast throws if any result is not a FichaTrazabilidad.
            var lista = e.Result.Cast<FichaTrazabilidad>().ToList();
            this.SourceBusqueda.SetValues(lista);
            // An empty result sets Current to null, so the report is cleared rather than left
            // showing a record from an earlier search.
            if (lista!=null && lista.Count>0)
            {
                SourceBusqueda.Current=lista[0];
            }
            else
            {
                SourceBusqueda.Current = null;
            }
        }

        private void SourceBusqueda_CurrentChanged(object sender, EventArgs e)
        {
            this.RefreshInforme();
        }

        /// <summary>
        /// The list entry is used only for its id. The record is fetched again through
        /// Service.GetFicha so the report uses the field data stored for it. Any exception clears
        /// the report and is shown to the user as an error message instead of propagating.
        /// </summary>
        public void RefreshInforme()
        {
            try
            {
                FichaTrazabilidad fichaSource = SourceBusqueda.Current as FichaTrazabilidad;
                if (fichaSource != null)
                {
                    //se lee la ficha seleccionada con los datos de sus campos
                    FichaTrazabilidad fichaInforme =Service.GetFicha(fichaSource.IdFicha);
                    if (fichaInforme != null && TipoFicha!=null)
                    {
                        // The fields are completed before the report is built, so the report
                        // includes type fields that were added after the record was created.
                        RellenarCamposTipoFicha(fichaInforme);
                        this.Informe = new InformeFichaTrazabilidad(fichaInforme);
                    }
                    else
                    {
                        this.Informe = null;
                    }
                }
                else
                {
                    this.Informe = null;
                }
            }
            catch (Exception ex)
            {
                this.Informe = null;
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// For each field of the type whose IdCampoTipoFicha the record doesn't have, a new field
        /// copying the description, lookup id and field type is appended, and existing fields are
        /// left alone. Example: the type has fields A, B and C and the record has A and C, so a
        /// field built from B is added at the end.
        /// </summary>
        private void RellenarCamposTipoFicha(FichaTrazabilidad ficha)
        {
            if (TipoFicha == null || TipoFicha.Campos == null ||
                ficha == null || ficha.Campos == null)
                return;
            // Makes sure the type's field list is loaded before it is walked.
            CargarCamposTipoFicha();
            //siempre busca los campos que tiene el tipo de ficha...para por si algún
            //campo del tipo de ficha se modificó posteriormente a la generación de la ficha del informe
            foreach (CampoTipoFichaTrazabilidad campoTipoFicha in TipoFicha.Campos)
            {
                if (!ficha.ExisteTipoCampoFicha(campoTipoFicha.IdCampoTipoFicha))
                {
                    //si el campo no pertenece a la ficha, se añade con los datos del tipo
                    var campoFicha = new CampoFichaTrazabilidad();
                    campoFicha.Descripcion = campoTipoFicha.Descripcion;
                    campoFicha.IdLookUp = campoTipoFicha.IdLookUp;
                    campoFicha.TipoCampo = campoTipoFicha.TipoCampo;
                    ficha.Campos.Add(campoFicha);
                }
            }
        }

        /// <summary>
        /// Runs only when the type's field list exists but is empty. It fetches the type from the
        /// service and copies its fields into that same list, so later calls skip the fetch once
        /// fields are present. ClearState is called whenever the list was empty, even if the
        /// service returned no fields.
        /// </summary>
        private void CargarCamposTipoFicha()
        {
            if (TipoFicha != null && TipoFicha.Campos != null
                && TipoFicha.Campos.Count == 0)
            {
                TipoFichaTrazabilidad tipoFicha= Service.GetTipoFicha(TipoFicha.IdTipoFicha);
                if (tipoFicha != null && tipoFicha.Campos != null)
                {
                    foreach (CampoTipoFichaTrazabilidad campo in tipoFicha.Campos)
                    {
                        TipoFicha.Campos.Add(campo);

                    }
                }
                TipoFicha.ClearState();
            }
        }
    }
}
