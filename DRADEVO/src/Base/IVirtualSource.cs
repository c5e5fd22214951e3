using System;
using System.ComponentModel;

namespace DRADEVO.Base
{
    /// <summary>
    /// Virtual source: data arrives in blocks, asynchronously.
    /// </summary>

	/// <summary>
	/// Interface que especifica un origen de datos virtual.
	/// </summary>
	public interface IVirtualSource : INotifyPropertyChanged
    {
        /// <summary>
        /// Número de registros totales que tiene el origen de datos.
        /// </summary>
        int NumeroTotalRegistros { get; }

        /// <summary>
        /// Obtiene un conjunto de registros determinados por su posición inicial y final.
        /// </summary>
        /// <param name="registroInicial">Posición inicial de los registros buscados.</param>
        /// <param name="registroFinal">Posición final de los registros buscados.</param>
        /// <param name="idPeticion">Identificador de la petición para identificar una petición en particular.</param>
        void GetBloqueDatos(int registroInicial, int registroFinal, Int64 idPeticion);
        /// <summary>
        /// Evento que informa de que un bloque de datos ha sido cargado correctamente.
        /// </summary>
        event BloqueDatosLoadedEventHandler BloqueDatosLoaded;

        /// <summary>
        /// Obtiene el número de registro a partir del objeto.
        /// </summary>
        int GetNumeroRegistro(object registro);

        /// <summary>
        /// Obtiene el registro actual.
        /// </summary>
        object Current { get; set; }
        /// <summary>
        /// Evento que informa del cambio de registro actual.
        /// </summary>
        event EventHandler CurrentChanged;
        /// <summary>
        /// Evento que informa del cambio de registro actual.
        /// </summary>
        event EventHandler<CurrentChangingEventArgs> CurrentChanging;
        /// <summary>
        /// Evento que informa de que el origen de datos ha cambiado completamente y hay que actualizar las vistas.
        /// </summary>
        event EventHandler<SourceChangedEventArgs> SourceChanged;
    }
}
