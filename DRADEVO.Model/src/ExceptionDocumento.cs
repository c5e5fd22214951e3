/*
 * Exception carrying a TipoExceptionDocumento code and, optionally, an arbitrary context object;
 * neither constructor passes a message to Exception.
 */
using System;

namespace DRADEVO.Model
{
	public class ExceptionDocumento:Exception
	{
		public ExceptionDocumento(TipoExceptionDocumento tipoExcepcion)
		{
			this.TipoExcepcion = tipoExcepcion;
		}

		public ExceptionDocumento(TipoExceptionDocumento tipoExcepcion,object context)
		{
			this.TipoExcepcion = tipoExcepcion;
			this.Context = context;
		}


		public TipoExceptionDocumento TipoExcepcion { get; set; }
		public object Context { get; set; }
	}
}
