/*
 * Declares store setup and editing around Tienda. ChangeCurrentTienda switches by id,
 * LoadDefaultTienda loads the default, and Nueva, Validar and Guardar edit. CrearTiendaAsync and
 * TestearConexionTiendaAsync report through their Completed events, with IsCreandoTienda and
 * IsTesteandoConexion as the matching busy flags and PropertyChanged for binding.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.ComponentModel;

namespace DRADEVO.Model
{

    public interface IModelTienda : System.ComponentModel.INotifyPropertyChanged
    {
        IGestorDataTienda GestorData { get; }
        IViewManager ViewManager { get; }

        bool IsCreandoTienda { get; }
        bool IsTesteandoConexion { get; }

        Tienda Tienda { get; }
        IModelCreacionBD ModelCreacionBD { get; }

        void Initialize();
        void CrearTiendaAsync(Region region);
        void LoadDefaultTienda();

        void ChangeCurrentTienda(int idTienda);
        void Nueva();
        bool Validar();
        void Guardar();

        void TestearConexionTiendaAsync();

        event EventHandler<CreacionTiendaCompletedEventArgs> OnCreacionTiendaCompleted;
        event EventHandler<IsOkEventArgs> OnTestConexionCompleted;
    }

}
