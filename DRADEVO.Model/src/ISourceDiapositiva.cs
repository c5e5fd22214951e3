/*
 * Virtual source of slides that adds and removes single Diapositiva records.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceDiapositiva : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void AddDiapositiva(Diapositiva diapositiva);
        void RemoveDiapositiva(Diapositiva diapositiva);
    }
}
