/*
 * Contract of insert operations for seeding data: terminal, default tariff, sections, currencies,
 * taxes, payment methods, sellers, a security profile, families with articles, and sale types.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceInicializacion
    {
        void InsertTerminal(Terminal terminal);

        void InsertTarifaDefecto(Tarifa tarifa);

        void InsertSeccion(Seccion seccion);

        void UpdateNombreSeccion(int idSeccion, string nuevoNombreSeccion);

        void InsertMonedas(List<Moneda> monedas);

        void InsertImpuestos(List<Impuesto> impuestos);

        void InsertMediosPago(List<MedioPago> mediosPago);

        /// <summary>
        /// The seller list is inserted together with idMostradorDefecto.
        /// </summary>
        void InsertVendedores(List<Usuario> vendedores, int idMostradorDefecto);

        void InsertPerfilSeguridad(PerfilSeguridad perfilSeguridad);

        void InsertArticulosFamilia(int idSeccion, Familia familia, List<Articulo> articulos);

        void InsertTiposVenta(List<TipoVenta> tiposVenta);
    }
}
