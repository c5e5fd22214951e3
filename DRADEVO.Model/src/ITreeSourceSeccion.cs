/*
 * Tree source of sections and their families, with a current section and a current family. Each
 * has first and last flags, next and previous moves, add and remove, and separate Moved, Changing,
 * Changed and Modificada events. SeleccionarFamilia picks a family by id.
 */
using System;
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ITreeSourceSeccion : ITreeSource, INotifyPropertyChanged
    {
        Seccion CurrentSeccion { get; set; }

        Familia CurrentFamilia { get; set; }

        bool IsFirstSeccion { get; }
        bool IsLastSeccion { get; }

        bool IsFirstFamilia { get; }
        bool IsLastFamilia { get; }

        void AddSeccion(Seccion seccion);
        void RemoveSeccion(Seccion seccion);

        void NextSeccion();
        void PreviousSeccion();

        void AddFamilia(Familia familia);
        void RemoveFamilia(Familia familia);

        void SeleccionarFamilia(int idFamilia);

        void NextFamilia();
        void PreviousFamilia();

        event EventHandler<System.EventArgs> MovedPreviousSeccion;

        event EventHandler<System.EventArgs> MovedNextSeccion;

        /// <summary>
        /// CurrentChangingEventArgs carries a Cancel flag that handlers can set; whether a move
        /// then stops depends on the implementation.
        /// </summary>
        event EventHandler<CurrentChangingEventArgs> CurrentFamiliaChanging;
        event EventHandler<CurrentChangingEventArgs> CurrentSeccionChanging;


        event EventHandler<EventArgs> OnSeccionModificadaChanged;

        event EventHandler<EventArgs> OnFamiliaModificadaChanged;

		event EventHandler<EventArgs> CurrentFamiliaChanged;
        event EventHandler<EventArgs> CurrentSeccionChanged;
		
    }


}
