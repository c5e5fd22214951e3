using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    /// <summary>
    /// EventArgs para cuando se terminae de cargar un bloque de datos
    /// </summary>
    public class BloqueDatosLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase 
        /// </summary>
        public BloqueDatosLoadedEventArgs(int registroInicial, int registroFinal, List<object> bloqueDatos, long idPeticion)
        {
            // The values are fixed once built because the setters are private. The list is kept by
            // reference, not copied. Nothing here checks that the start and end records match the
            // number of items in the list.
            this.RegistroInicial = registroInicial;
            this.RegistroFinal = registroFinal;
            this.BloqueDatos = bloqueDatos;
            this.IdPeticion = idPeticion;
        }

        /// <summary>
        /// Obtiene el registro con el que empieza el bloque de datos
        /// </summary>
        public int RegistroInicial { get; private set; }
        /// <summary>
        /// Obtiene el registro con el que termina el bloque de datos
        /// </summary>
        public int RegistroFinal { get; private set; }
        /// <summary>
        /// Obtiene la lista con los datos
        /// </summary>
        public List<object> BloqueDatos { get; private set; }
        /// <summary>
        /// Obtiene el identificador de la petición (para cuando se hacen datos asincronos varias veces)
        /// </summary>
        public long IdPeticion { get; private set; }
    }
}
