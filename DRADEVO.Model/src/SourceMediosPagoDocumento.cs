/*
 * Holds MedioPagoDocumento items in a virtual source, keeps the first loaded item current and
 * selected, and re-publishes every change to an item's Importe through OnImporteMedioPagoChanged.
 * Each item loaded by SetValues or Add gets OldImporte set to its current Importe and exactly one
 * PropertyChanged subscription, because the handler is removed before it is added.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EPELSA;

namespace DRADEVO.Model
{
    public class SourceMediosPagoDocumento : GenericVirtualSource<MedioPagoDocumento>
    {
        public override void SetValues(IList<MedioPagoDocumento> values)
        {
            base.SetValues(values);
            if (cache != null && cache.Count > 0)
            {
                foreach (MedioPagoDocumento mp in cache)
                {
                    // OldImporte starts equal to Importe, which gives a baseline for later
                    // changes.
                    mp.OldImporte = mp.Importe;
                    ((INotifyPropertyChanged)mp).PropertyChanged -= MedioPagoPropertyChanged;
                    ((INotifyPropertyChanged)mp).PropertyChanged += MedioPagoPropertyChanged;
                }
                // After a load, the first item is current and flagged as selected. An empty load
                // clears Current.
                Current = cache[0];
                ((EntidadSeleccionable)cache[0]).IsSelected = true;
            }
            else
                Current = null;
        }
        public override void Add(MedioPagoDocumento entidad)
        {
            // Only an item added to an empty list is flagged as selected, and it does not become
            // Current here.
            if (cache == null || cache.Count == 0)
                ((EntidadSeleccionable)entidad).IsSelected = true;
            base.Add(entidad);
            entidad.OldImporte = entidad.Importe;
            ((INotifyPropertyChanged)entidad).PropertyChanged -= MedioPagoPropertyChanged;
            ((INotifyPropertyChanged)entidad).PropertyChanged += MedioPagoPropertyChanged;
        }
        public bool IsEmpty
        {
            get
            {
                return NumeroTotalRegistros == 0;
            }
        }
        public void MoveCurrentToLast()
        {
            if (cache != null && cache.Count > 0)
            {
                // Does nothing when no items are loaded.
                Current = cache[cache.Count - 1];
            }
        }
        private EventHandler<ImporteMedioPagoChangedEventArgs> importeMedioPagoChanged;
        public event EventHandler<ImporteMedioPagoChangedEventArgs> OnImporteMedioPagoChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                importeMedioPagoChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                importeMedioPagoChanged -= value;
            }
        }
        private void MedioPagoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Importe")
            {
                // Only Importe changes are forwarded. The sender is passed as a
                // MedioPagoDocumento, or as null if it is of another type.
                if (importeMedioPagoChanged != null) importeMedioPagoChanged(this, new ImporteMedioPagoChangedEventArgs(sender as MedioPagoDocumento));
            }
        }
    }
}
