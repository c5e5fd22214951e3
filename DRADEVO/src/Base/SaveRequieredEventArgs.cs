/*
 * Immutable event data carrying a virtual source and one entity, both set once in the constructor.
 */
namespace DRADEVO.Base
{
	using System;

	public class SaveRequieredEventArgs : EventArgs
	{
		public SaveRequieredEventArgs(IVirtualSource source, IEntidad entidad)
		{
			Source = source;
			this.Entidad = entidad;
		}

		public IVirtualSource Source { get; private set; }
		public IEntidad Entidad { get; private set; }
	}
}
