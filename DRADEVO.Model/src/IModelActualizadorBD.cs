/*
 * Contract that starts two asynchronous update runs through void methods, exposes its
 * IScriptLoader, and raises OnActualizacionCompleted with IsOkEventArgs.
 */
using DRADEVO.Base;
using System;

namespace DRADEVO.Model
{
    public interface IModelActualizadorBD
    {
        void ActualizarAsync();
        void ActualizarBackOfficeAsync();
        IScriptLoader ScriptLoader { get; }
        event EventHandler<IsOkEventArgs> OnActualizacionCompleted;
    }
}
