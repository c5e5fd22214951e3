/*
 * Extends IModelTerminal with editing of one Terminal record. New, Load or LoadCurrent fill it,
 * the Change methods set its sale type, seller, payment method, counter or name, and Save stores
 * it.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelFichaTerminal : IModelTerminal
    {
        Terminal Terminal { get; set; }

        void New(string name);

        void Load();

        bool LoadCurrent();

        void Save();

        void ChangeTipoVenta(TipoVenta tipoVenta);

        void ChangeVendedorDefecto(Usuario usuario);

        void ChangeMedioPagoDefecto(MedioPago medioPago);

        void ChangeMostrador(Seccion seccion);

        bool ChangeTerminalName(string newTerminalName);
    }
}
