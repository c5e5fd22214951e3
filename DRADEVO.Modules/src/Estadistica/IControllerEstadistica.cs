/*
 * Describes the statistics controller. It exposes its view, starts with Execute, and shows regions
 * by kind with an untyped parameter.
 */
using System.ComponentModel;
using DRADEVO.Base;

namespace DRADEVO.Modules.Estadistica
{
    public interface IControllerEstadistica : IController, INotifyPropertyChanged
    {
        IViewEstadistica ViewEstadistica { get; }

        void Execute();
        void ShowRegion(TipoRegionEstadistica region, object param);
    }
}
