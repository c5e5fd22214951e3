/*
 * Contract for payment method data: filtered lists, electronic-collection methods, the default and
 * cash methods, saving, and deletion with a check beforehand.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceMedioPago
    {
        IList<MedioPago> GetMediosPago(FiltroMedioPago filtro);

        IList<MedioPago> GetMediosPagoCobroElectronico();

        MedioPago GetMedioPago(int idMedioPago);

        MedioPago GetMedioPagoDefecto(string terminal);

        MedioPago GetMedioPagoMetalico();

        void SaveMedioPago(MedioPago medioPago);

        bool CanDeleteMedioPago(int idMedioPago);

        List<int> GetIdsMediosPagoMetalico();

        void DeleteMedioPago(int idMedioPago);

        /// <summary>
        /// Takes a long of the same kind that GetNewAnchor returns, to compare against.
        /// </summary>
        bool IsListaMediosPagoDirty(long oldAnchor);

        long GetNewAnchor();
    }
}
