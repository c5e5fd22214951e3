/*
 * Event data carrying a chosen Region and a cancellation flag, both set once by the constructor
 * and read-only afterwards.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.BackOffice
{
	public class RegionSeleccionadaEventArgs : EventArgs
	{
		public RegionSeleccionadaEventArgs( bool isCancelled, Region region )
		{
			Region = region;
			IsCancelled = isCancelled;
		}
		
		public bool IsCancelled
		{
			get;
			private set;
		}

        public Region Region
		{
			get;
			private set;
		}
	}
}
