using DRADEVO.Base;
using System.Xml.Serialization;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Permission ids. They are grouped by area in blocks of ten (configuration from 0, sales
    /// lookup 40, statistics 50 to 92, presence 120, Z count 125), and the numbers between blocks
    /// are not assigned.
    /// </summary>
    public class TipoPermiso
    {
        /// <summary>
        /// Id permiso configuración empresa
        /// </summary>
        public const int CONFIG_EMPRESA = 0;

        /// <summary>
        /// Id permiso configuración RED
        /// </summary>
        public const int CONFIG_RED = 1;

        /// <summary>
        /// Id permiso configuración dispositivos
        /// </summary>
        public const int CONFIG_DISPOSITIVOS = 2;

        /// <summary>
        /// Id permiso configuración copias de seguridad
        /// </summary>
        public const int CONFIG_COPIASSEGURIDAD = 3;

        /// <summary>
        /// Id permiso configuración borrado de ventas
        /// </summary>
        public const int CONFIG_BORRADOVENTAS = 4;

        /// <summary>
        /// Id permiso configuración clientes
        /// </summary>
        public const int CONFIG_CLIENTES = 5;

        /// <summary>
        /// Id permiso configuración vendedores
        /// </summary>
        public const int CONFIG_VENDEDORES = 6;

        /// <summary>
        /// Id permiso configuración medios pago
        /// </summary>
        public const int CONFIG_MEDIOSPAGO = 7;

        /// <summary>
        /// Id permiso configuración venta
        /// </summary>
        public const int CONFIG_VENTA = 8;

        /// <summary>
        /// Id permiso configuración tipos venta
        /// </summary>
        public const int CONFIG_TIPOSVENTA = 9;

        /// <summary>
        /// Id permiso configuración permisos
        /// </summary>
        public const int CONFIG_PERMISOS = 10;

        /// <summary>
        /// Id permiso configuración presentaciones
        /// </summary>
        public const int CONFIG_PRESENTACIONES = 11;

        /// <summary>
        /// Id permiso configuración mostradores
        /// </summary>
        public const int CONFIG_MOSTRADORES = 20;

        /// <summary>
        /// Id permiso configuración familias
        /// </summary>
        public const int CONFIG_FAMILIAS = 21;

        /// <summary>
        /// Id permiso configuración pantalla venta
        /// </summary>
        public const int CONFIG_PANTALLAVENTA = 22;

        /// <summary>
        /// Id permiso configuración tiquets
        /// </summary>
        public const int CONFIG_TIQUETS = 23;

        /// <summary>
        /// Id permiso configuración etiquetas
        /// </summary>
        public const int CONFIG_ETIQUETAS = 24;

        /// <summary>
        /// Id permiso configuración artículo
        /// </summary>
        public const int CONFIG_ARTICULO = 25;

        /// <summary>
        /// Id permiso configuración tarifas
        /// </summary>
        public const int CONFIG_TARIFAS = 26;

        /// <summary>
        /// Id permiso configuración trazabilidad
        /// </summary>
        public const int CONFIG_TRAZABILIDAD = 27;

        /// <summary>
        /// Id permiso configuración códigos de barra
        /// </summary>
        public const int CONFIG_CODIGOSBARRA = 28;

        /// <summary>
        /// Id permiso configuración inventario
        /// </summary>
        public const int CONFIG_INVENTARIO = 29;

        /// <summary>
        /// Id permiso configuración regional
        /// </summary>
        public const int CONFIG_REGIONAL = 30;

        /// <summary>
        /// Id permiso configuración moneda
        /// </summary>
        public const int CONFIG_MONEDA = 31;

        /// <summary>
        /// Id permiso configuración cotizaciones
        /// </summary>
        public const int CONFIG_COTIZACIONES = 32;

        /// <summary>
        /// Id permiso configuración impuestos
        /// </summary>
        public const int CONFIG_IMPUESTOS = 33;

        /// <summary>
        /// Id permiso configuración cobro electronico
        /// </summary>
        public const int CONFIG_COBROELECTRONICO = 34;
                
        /// <summary>
        /// Id permiso consultar ventas
        /// </summary>
        public const int CV_CONSULTAVENTAS = 40;

        /// <summary>
        /// Id permiso abonar ventas
        /// </summary>
        public const int CV_ABONARVENTA = 41;

        /// <summary>
        /// Id permiso modificar ventas
        /// </summary>
        public const int CV_MODIFICARVENTA = 42;

        /// <summary>
        /// Id permiso reimprimir ventas
        /// </summary>
        public const int CV_REIMPRIMIRVENTA = 43;

        /// <summary>
        /// Id permiso cambiar tipo ventas
        /// </summary>
        public const int GEN_CAMBIARTIPOVENTA = 45;

        /// <summary>
        /// Id permiso salir aplicación.
        /// </summary>
        public const int GEN_SALIRPROGRAMA = 46;

        /// <summary>
        /// Id permiso estadisticas artículo
        /// </summary>
        public const int EST_ARTICULO = 50;

        /// <summary>
        /// Id permiso listado artículos
        /// </summary>
        public const int EST_LISTADOARTICULOS = 51;

        /// <summary>
        /// Id permiso listado precios
        /// </summary>
        public const int EST_LISTADOPRECIOS = 52;

        /// <summary>
        /// Id permiso estadisticas ventas por artículo
        /// </summary>
        public const int EST_VENTASPORARTICULO = 53;

        /// <summary>
        /// Id permiso estadisticas ventas por familia
        /// </summary>
        public const int EST_VENTASPORFAMILIA = 54;

        /// <summary>
        /// Id permiso estadisticas trazabilidad articulo
        /// </summary>
        public const int EST_TRAZABILIDADARTICULO = 55;

        /// <summary>
        /// Id permiso estadisticas abonos articulo
        /// </summary>
        public const int EST_ABONOSARTICULO = 56;

        /// <summary>
        /// Id permiso estadisticas descuentos articulo
        /// </summary>
        public const int EST_DESCUENTOSARTICULO = 57;

        /// <summary>
        /// Id permiso estdisticas listado inventario
        /// </summary>
        public const int EST_LISTADOINVENTARIO = 58;

        /// <summary>
        /// Id permiso estadisticas vendedor
        /// </summary>
        public const int EST_VENDEDOR = 60;

        /// <summary>
        /// Id permiso estadisticas listado vendedores
        /// </summary>
        public const int EST_LISTADOVENDEDORES = 61;

        /// <summary>
        /// Id permiso estadisticas ventas por vendedor
        /// </summary>
        public const int EST_VENTASPORVENDEDOR = 62;

        /// <summary>
        /// Id permiso estdisticas control presencia
        /// </summary>
        public const int EST_CONTROLPRESENCIA = 63;

        /// <summary>
        /// Id permiso estadisticas fecha hora
        /// </summary>
        public const int EST_FECHAHORA = 70;

        /// <summary>
        /// Id permiso estadisticas ventas por fecha
        /// </summary>
        public const int EST_VENTASPORFECHA = 71;

        /// <summary>
        /// Id permiso estadisticas ventas por hora
        /// </summary>
        public const int EST_VENTASPORHORA = 72;

        /// <summary>
        /// Id permiso estadisticas sistema
        /// </summary>
        public const int EST_SISTEMA = 80;

        /// <summary>
        /// Id permiso estadisticas  ventas totales
        /// </summary>
        public const int EST_VENTASTOTALES = 81;

        /// <summary>
        /// Id permiso estadisticas  ventas por mostrador
        /// </summary>
        public const int EST_VENTASPORMOSTRADOR = 82;

        /// <summary>
        /// Id permiso estadisticas  ventas por balanza
        /// </summary>
        public const int EST_VENTASPORBALANZA = 83;

        /// <summary>
        /// Id permiso estadisticas  ventas por medio de pago
        /// </summary>
        public const int EST_VENTASPORMEDIOPAGO = 84;

        /// <summary>
        /// Id permiso estadisticas  resumen de impuestos
        /// </summary>
        public const int EST_RESUMENIMPUESTOS = 85;

        /// <summary>
        /// Id permiso estadisticas  arqueo Z
        /// </summary>
        public const int EST_LISTADOARQUEOZ = 86;

        /// <summary>
        /// Id permiso estadisticas  listado ventas
        /// </summary>
        public const int EST_LISTADOTIQUETS = 87;

        /// <summary>
        /// Id permiso estadisticas  cliente
        /// </summary>
        public const int EST_CLIENTE = 90;

        /// <summary>
        /// Id permiso estadisticas  listado clientes
        /// </summary>
        public const int EST_LISTADOCLIENTES = 91;

        /// <summary>
        /// Id permiso estadisticas  ventas por cliente
        /// </summary>
        public const int EST_VENTASPORCLIENTE = 92;

        /// <summary>
        /// Id permiso control presencia
        /// </summary>
        public const int CP_CONTROLPRESENCIA = 120;

        /// <summary>
        /// Id permiso arqueo Z
        /// </summary>
        public const int ARQUEO_Z = 125;
    }    
}
