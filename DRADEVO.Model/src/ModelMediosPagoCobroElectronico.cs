/*
 * Loads the electronic payment methods once, when the object is built, and lists the external
 * devices they can use, which here is only the TEF device. GuardarCambios writes back only the
 * methods flagged as modified, using a freshly resolved data service.
 */
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public class ModelMediosPagoCobroElectronico : NotifyPropertyClass
    {
        private IList<MedioPago> mediosPago;
        private List<Object> dispositivos;

        public ModelMediosPagoCobroElectronico()
        {
            IDataServiceMedioPago ds = Container.Instance.Get<IDataServiceMedioPago>();
            mediosPago = ds.GetMediosPagoCobroElectronico();
            // The device list holds a single entry, ExternalDevices.Tef.
            this.dispositivos = new List<object>() { ExternalDevices.Tef, };
        }

        public IList<MedioPago> MediosPago
        {
            get { return mediosPago; }
        }

        public List<Object> Dispositivos
        {
            get { return dispositivos; }
        }

        public void GuardarCambios()
        {
            IDataServiceMedioPago ds = Container.Instance.Get<IDataServiceMedioPago>();
            foreach (var medioPago in mediosPago)
            {
                // Methods without IsModified set are skipped, so unchanged entries are not written
                // again.
                if (medioPago.IsModified)
                {
                    ds.SaveMedioPago(medioPago);
                }
            }
        }
    }
}
