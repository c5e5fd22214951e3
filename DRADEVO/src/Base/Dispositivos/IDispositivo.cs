/*
 * Contract for a device: identity and model properties, a read-only image and initialization flag,
 * a start and stop pair for a test, a configure call, and events for errors and for the end of a
 * test.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base.Dispositivos
{
    public interface IDispositivo
    {
        Int64 Id { get; set; }
        String Name { get; set; }
        Int32 Tipo { get; set; }
        Int64 IdModelo { get; set; }
        BitmapImage Imagen { get; }
        Boolean IsInitialized { get; }
        Int32 Interfaz { get; set; }
        /// <summary>
        /// Keys are Int32 and values are plain Object, so each reader must cast an entry to the
        /// type it expects.
        /// </summary>
        Dictionary<Int32, Object> Parametros { get; set; }

        void IniciarTest();
        void DetenerTest();

        void Configurar();

        event ErrorDispositivoEventHandler OnError;
        /// <summary>
        /// This uses the TestFinalizadoEventHandler of this namespace, not the same-named delegate
        /// in DRADEVO.Base.
        /// </summary>
        event TestFinalizadoEventHandler OnTestFinalizado;
    }
}
