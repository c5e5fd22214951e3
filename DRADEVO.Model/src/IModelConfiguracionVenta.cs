/*
 * Contract for sale settings, bracketed by Inicializar and Finalizar. Each setting has its own Set
 * or Change method that takes the new value. Read-only properties report the default presentation,
 * numbering, active series, counters and online state, and OnRefreshRequiered is raised with plain
 * EventArgs.
 */
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using System;

namespace DRADEVO.Model
{
    public interface IModelConfiguracionVenta
    {
		void Inicializar();
		/// <summary>
		/// Declared as a plain method, so the interface does not implement IDisposable and a using
		/// statement cannot take it.
		/// </summary>
		void Dispose();

		void Finalizar();

		void SetMostradorDefecto(Seccion seccion);
		void SetTiquetDefecto(PlantillaTiquet tiquet);
		void SetEtiquetaDefecto(PlantillaEtiqueta etiqueta);
		void SetTipoNumeracionTiquets(short idTipoNumeracion);
		void SetImpuestosIncluidos(bool areImpuestosIncluidos);
		void SetUsarControlPresencia(bool usarControlPresencia);
		void SetUsarModoTraining(bool usarModoTraining);
		void SetRepercutirVentasModoTrainingEnStock(bool repercutirModoTrainingStock);
		void SetRepercutirVentasModoEnvasadoEnStock(bool repercutirVentasEnvasadoStock);
		void SetImpuestoDefecto(Impuesto impuesto);
		/// <summary>
		/// Takes the TipoDocumento whose counter is set, along with the new number.
		/// </summary>
		void SetNumeracion(TipoDocumento tipoDocumento, int nuevoNumero);
		/// <summary>
		/// The bool selects server numbering, alongside the settable IsNumeracionServidor.
		/// </summary>
		void LoadNumeracion(bool isNumeracionServidor);
		void SetPresentacionDefecto(Presentacion presentacion);
		void ChangeDestinoPresentacion(DestinoPresentacion newDestino);
		void SetRutaVideo(string rutaVideo);
		void ChangeSerieActiva(string serie);
        void SetIncluirVentasEnvasadoEnArqueo(bool incluirVentasEnvasadoEnArqueo);

        IViewManager ViewManager { get; }

		ModelSistema ModelSistema { get; }

		bool IsNumeracionServidor { get; set; }

		NumeracionDocumentos Numeracion { get; }

		Presentacion PresentacionDefecto { get; }

		SerieDocumento SerieActiva { get; }

		IList<Seccion> Mostradores { get; }

		bool IsOnLine { get; }

	    bool UsarModoTraining { get; }

        bool HasModeTrainingStock { get; }

		event EventHandler<EventArgs> OnRefreshRequiered;
    }
}
