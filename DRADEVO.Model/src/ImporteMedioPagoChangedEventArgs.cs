/*
 * Event arguments that carry one MedioPagoDocumento, fixed at construction and read-only
 * afterwards.
 */
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
	public class ImporteMedioPagoChangedEventArgs : EventArgs
	{
		public MedioPagoDocumento MedioPagoDocumento
		{
			get;
			private set;
		}

		public ImporteMedioPagoChangedEventArgs(MedioPagoDocumento medioPago)
		{
			MedioPagoDocumento = medioPago;
		}
	}
}
