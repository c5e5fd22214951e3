using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Datos de partida que acompañan al programa, en la carpeta Data junto al ejecutable:
    /// Data\(cultura)\DatosRegionales.xml con paises, regiones, monedas, impuestos y medios de pago;
    /// Data\Items\(grupo).xml con las familias y articulos de demostracion de cada grupo; y las
    /// tablas de fichas, etiquetas y tiquets en Data\(cultura)\Fichas, Etiquetas y Tiquets, cada
    /// fichero un DataSet cuyas tablas se llaman como las de la base de datos. Una cultura sin
    /// carpeta propia usa la de es-ES.
    /// </summary>
    public class GestorData : IGestorData
    {
        private const string CULTURA_DEFECTO = "es-ES";
        private static readonly string CARPETA_DATA = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private static readonly string CARPETA_ITEMS = Path.Combine(CARPETA_DATA, "Items");

        private List<DataTable> tablasTiquets = new List<DataTable>();

        #region Datos regionales

        private DataSet LoadDatosRegionales(string codigoCultura)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(GetCarpetaCultura(codigoCultura), "DatosRegionales.xml"));
            return ds;
        }

        private string GetCarpetaCultura(string codigoCultura)
        {
            string carpeta = Path.Combine(CARPETA_DATA, string.IsNullOrEmpty(codigoCultura) ? CULTURA_DEFECTO : codigoCultura);
            if (!Directory.Exists(carpeta))
                carpeta = Path.Combine(CARPETA_DATA, CULTURA_DEFECTO);
            return carpeta;
        }

        public List<Pais> LoadPaises(string codigoCultura)
        {
            DataSet ds = LoadDatosRegionales(codigoCultura);
            List<Pais> paises = new List<Pais>();
            foreach (DataRow row in Rows(ds, "Pais"))
            {
                Pais pais = new Pais();
                pais.Id = Int(row, "Id");
                pais.Nombre = Str(row, "Nombre");
                pais.Iniciales = Str(row, "Iniciales");
                pais.IdMonedaOficial = Int(row, "IdMonedaOficial");
                pais.IdIdiomaOficial = Int(row, "IdIdiomaOficial");
                pais.Zona = Int(row, "Zona");
                pais.IsVisible = true;
                foreach (DataRow rowRegion in Rows(ds, "Region").Where(r => Int(r, "IdPais") == pais.Id))
                {
                    Region region = new Region();
                    region.Id = Int(rowRegion, "Id");
                    region.IdPais = pais.Id;
                    region.Nombre = Str(rowRegion, "Nombre");
                    pais.Regiones.Add(region);
                }
                paises.Add(pais);
            }
            return paises;
        }

        public Moneda LoadMonedaPais(int idPais, string codigoCultura)
        {
            Pais pais = LoadPaises(codigoCultura).FirstOrDefault(p => p.Id == idPais);
            if (pais == null)
                return null;
            return LoadMonedas(codigoCultura).FirstOrDefault(m => m.IdMoneda == pais.IdMonedaOficial);
        }

        public List<Moneda> LoadMonedas(string codigoCultura)
        {
            DataSet ds = LoadDatosRegionales(codigoCultura);
            List<Moneda> monedas = new List<Moneda>();
            foreach (DataRow row in Rows(ds, "Moneda"))
            {
                Moneda moneda = new Moneda();
                moneda.IdMoneda = Int(row, "IdMoneda");
                moneda.Descripcion = Str(row, "Descripcion");
                moneda.Decimales = Int(row, "Decimales");
                moneda.Iniciales = Str(row, "Iniciales");
                moneda.MostrarInicialesDelante = Bool(row, "MostrarInicialesDelante");
                moneda.IsVisible = true;
                moneda.IsEnabled = true;
                moneda.IsNew = true;
                moneda.Piezas = new System.Collections.ObjectModel.ObservableCollection<PiezaMoneda>();
                foreach (DataRow rowPieza in Rows(ds, "PiezaMoneda").Where(r => Int(r, "IdMoneda") == moneda.IdMoneda))
                {
                    PiezaMoneda pieza = new PiezaMoneda();
                    pieza.IdPiezaMoneda = Int(rowPieza, "IdPiezaMoneda");
                    pieza.IdMoneda = moneda.IdMoneda;
                    pieza.Importe = Dec(rowPieza, "Importe");
                    pieza.Posicion = Int(rowPieza, "Posicion");
                    moneda.Piezas.Add(pieza);
                }
                monedas.Add(moneda);
            }
            return monedas;
        }

        public List<Impuesto> LoadImpuestosRegion(int idRegion, string codigoCultura)
        {
            DataSet ds = LoadDatosRegionales(codigoCultura);
            Dictionary<int, TipoImpuesto> tipos = new Dictionary<int, TipoImpuesto>();
            foreach (DataRow row in Rows(ds, "TipoImpuesto"))
            {
                TipoImpuesto tipo = new TipoImpuesto();
                tipo.IdTipoImpuesto = Int(row, "IdTipoImpuesto");
                tipo.Descripcion = Str(row, "Descripcion");
                tipo.Porcentaje = Dec(row, "Porcentaje");
                tipo.AplicarSobreAcumulado = Bool(row, "AplicarSobreAcumulado");
                tipos[tipo.IdTipoImpuesto] = tipo;
            }

            List<Impuesto> impuestos = new List<Impuesto>();
            foreach (DataRow row in Rows(ds, "Impuesto").Where(r => Int(r, "IdRegion") == idRegion))
            {
                Impuesto impuesto = new Impuesto();
                impuesto.IdImpuesto = Int(row, "IdImpuesto");
                impuesto.Descripcion = Str(row, "Descripcion");
                impuesto.IdTipoImpuesto1 = Int(row, "IdTipoImpuesto1");
                impuesto.IdTipoImpuesto2 = Int(row, "IdTipoImpuesto2");
                impuesto.IdTipoImpuesto3 = Int(row, "IdTipoImpuesto3");
                impuesto.TipoImpuesto1 = GetTipo(tipos, impuesto.IdTipoImpuesto1);
                impuesto.TipoImpuesto2 = GetTipo(tipos, impuesto.IdTipoImpuesto2);
                impuesto.TipoImpuesto3 = GetTipo(tipos, impuesto.IdTipoImpuesto3);
                impuesto.IsNew = true;
                impuestos.Add(impuesto);
            }
            return impuestos;
        }

        private static TipoImpuesto GetTipo(Dictionary<int, TipoImpuesto> tipos, int id)
        {
            TipoImpuesto tipo;
            return tipos.TryGetValue(id, out tipo) ? tipo : null;
        }

        public List<MedioPago> LoadMediosPago(string codigoCultura)
        {
            DataSet ds = LoadDatosRegionales(codigoCultura);
            List<MedioPago> mediosPago = new List<MedioPago>();
            foreach (DataRow row in Rows(ds, "MedioPago"))
            {
                MedioPago medioPago = new MedioPago();
                medioPago.IdMedioPago = Int(row, "IdMedioPago");
                medioPago.Descripcion = Str(row, "Descripcion");
                medioPago.IsMetalico = Bool(row, "IsMetalico");
                medioPago.IsACredito = Bool(row, "IsACredito");
                medioPago.AdmiteCambio = Bool(row, "AdmiteCambio");
                medioPago.IsNew = true;
                mediosPago.Add(medioPago);
            }
            return mediosPago;
        }

        #endregion

        #region Datos de demostracion

        /// <summary>
        /// Los grupos de familias de demostracion: el nombre de cada fichero de Data\Items.
        /// </summary>
        public List<string> GetFileNamesItems()
        {
            if (!Directory.Exists(CARPETA_ITEMS))
                return new List<string>();
            return Directory.GetFiles(CARPETA_ITEMS, "*.xml").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(f => f).ToList();
        }

        public List<Familia> LoadFamilias(string grupoFamilias)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(CARPETA_ITEMS, grupoFamilias + ".xml"));
            List<Familia> familias = new List<Familia>();
            foreach (DataRow row in Rows(ds, "Familia"))
            {
                Familia familia = new Familia();
                familia.IdFamilia = Int(row, "IdFamilia");
                familia.Descripcion = Str(row, "Descripcion");
                familia.Color = Str(row, "Color");
                familia.GrupoFamilias = grupoFamilias;
                familia.IsNew = true;
                familias.Add(familia);
            }
            return familias;
        }

        /// <summary>
        /// Los articulos de una familia de demostracion, buscada en todos los grupos.
        /// </summary>
        public List<Articulo> LoadArticulosFamilia(int idFamilia)
        {
            List<Articulo> articulos = new List<Articulo>();
            foreach (string grupo in GetFileNamesItems())
            {
                DataSet ds = new DataSet();
                ds.ReadXml(Path.Combine(CARPETA_ITEMS, grupo + ".xml"));
                foreach (DataRow row in Rows(ds, "Articulo").Where(r => Int(r, "IdFamilia") == idFamilia))
                {
                    Articulo articulo = new Articulo();
                    articulo.IdArticulo = Int(row, "IdArticulo");
                    articulo.Descripcion = Str(row, "Descripcion");
                    articulo.TipoVenta = (short)Int(row, "TipoVenta");
                    articulo.Color = Str(row, "Color");
                    articulo.IsNew = true;
                    articulos.Add(articulo);
                }
            }
            return articulos;
        }

        #endregion

        #region Fichas, etiquetas y tiquets

        public List<DataTable> GetDataTablesFichasTrazabilidad(string codigoCultura)
        {
            return LoadTablas(Path.Combine(CARPETA_DATA, codigoCultura, "Fichas"));
        }

        /// <summary>
        /// Sin carpeta para la cultura pedida devuelve una lista vacia: quien llama decide si
        /// prueba con otra cultura.
        /// </summary>
        public List<DataTable> GetDataTablesEtiquetas(string codigoCultura)
        {
            return LoadTablas(Path.Combine(CARPETA_DATA, codigoCultura, "Etiquetas"));
        }

        /// <summary>
        /// La plantilla de tipo dado de la tabla PlantillaEtiqueta de la cultura; 0 si no hay.
        /// </summary>
        public int GetIdDefaultEtiqueta(TipoEtiqueta tipo, string codigoCultura)
        {
            foreach (DataTable table in GetDataTablesEtiquetas(codigoCultura).Where(t => t.TableName == "PlantillaEtiqueta"))
                foreach (DataRow row in table.Rows)
                    if (Int(row, "Tipo") == (int)tipo)
                        return Int(row, "IdPlantilla");
            return 0;
        }

        public List<DataTable> GetDataTablesTiquets(string codigoCultura)
        {
            tablasTiquets = LoadTablas(Path.Combine(CARPETA_DATA, codigoCultura, "Tiquets"));
            return tablasTiquets;
        }

        /// <summary>
        /// La primera plantilla de tiquet de las ultimas tablas leidas con GetDataTablesTiquets.
        /// </summary>
        public int GetIdDefaultTiquet()
        {
            foreach (DataTable table in tablasTiquets.Where(t => t.TableName == "PlantillaTiquet"))
                foreach (DataRow row in table.Rows)
                    return Int(row, "IdPlantillaTiquet");
            return 0;
        }

        private static List<DataTable> LoadTablas(string carpeta)
        {
            List<DataTable> tablas = new List<DataTable>();
            if (!Directory.Exists(carpeta))
                return tablas;
            foreach (string fichero in Directory.GetFiles(carpeta, "*.xml").OrderBy(f => f))
            {
                DataSet ds = new DataSet();
                ds.ReadXml(fichero, XmlReadMode.ReadSchema);
                foreach (DataTable table in ds.Tables.Cast<DataTable>().ToList())
                {
                    ds.Tables.Remove(table);
                    tablas.Add(table);
                }
            }
            return tablas;
        }

        #endregion

        #region Lectura de filas

        private static IEnumerable<DataRow> Rows(DataSet ds, string tabla)
        {
            return ds.Tables.Contains(tabla) ? ds.Tables[tabla].Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>();
        }

        private static string Str(DataRow row, string columna)
        {
            return row.Table.Columns.Contains(columna) && !row.IsNull(columna) ? Convert.ToString(row[columna]) : null;
        }

        private static int Int(DataRow row, string columna)
        {
            string valor = Str(row, columna);
            return string.IsNullOrEmpty(valor) ? 0 : int.Parse(valor, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static decimal Dec(DataRow row, string columna)
        {
            string valor = Str(row, columna);
            return string.IsNullOrEmpty(valor) ? 0m : decimal.Parse(valor, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool Bool(DataRow row, string columna)
        {
            string valor = Str(row, columna);
            return !string.IsNullOrEmpty(valor) && (valor == "1" || valor.Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
