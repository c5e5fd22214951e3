/*
 * Contract for stock editing. Stock is loaded by article id or by barcode, set with FijarStock or
 * accumulated with AcumularStock. It exposes an IScale and raises OnPesoEstableChanged with
 * PesoEstableChangedEventArgs, and Dispose is a plain method.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;
using EPELSA;
using System.ComponentModel;

namespace DRADEVO.Model
{
    public interface IModelEdicionInventario
    {
		void Inicializar();

		void Dispose();

		void CargarStock( int idArticulo );

		void CargarStock( string codigoBarras );

		void FijarStock( decimal stock );
		
		void AcumularStock( decimal stock );

        ICollectionView Stocks { get; }

	    IScale Scale { get; }

	    IDataServiceStock DataService { get; }

        IViewManager ViewManager { get; }

        event EventHandler<PesoEstableChangedEventArgs> OnPesoEstableChanged;
    }
}
