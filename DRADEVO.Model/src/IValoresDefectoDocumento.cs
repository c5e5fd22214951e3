/*
 * Loads and exposes document defaults: terminal, currency, whether taxes are included, default tax
 * id and default tariff.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IValoresDefectoDocumento
    {
        void LoadValoresDefecto();

        Terminal Terminal { get; }
		
		Moneda Moneda { get; }

		bool ImpuestosIncluidos { get; }
		
		int IdImpuestoDefecto { get; }
		
		Tarifa TarifaDefecto { get; }
    }

}
