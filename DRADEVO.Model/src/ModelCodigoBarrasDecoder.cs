using System;
using System.Collections.Generic;
using System.Globalization;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Lee un codigo de barras leido por el escaner. Primero se compara con las mascaras de los
    /// codigos de barras configurados: cada posicion de la mascara dice que hay en ese digito (I
    /// importe, W peso o unidades, D peso sin ultimo decimal, U unidades, C codigo de articulo, T
    /// tiquet, N balanza, Y mostrador, V vendedor, X cliente, L lote, O orden, un digito fijo, '?'
    /// el control y espacio sin uso). Si ninguna mascara encaja, el codigo entero se busca como
    /// codigo de barras de un articulo.
    /// </summary>
    public class ModelCodigoBarrasDecoder
    {
        public ResultCodigoBarrasDecoder Decode(string codigoBarras)
        {
            ResultCodigoBarrasDecoder result = new ResultCodigoBarrasDecoder();
            result.CodigoBarras = codigoBarras;
            result.IdArticulo = -1;
            if (string.IsNullOrEmpty(codigoBarras))
                return result;

            IDataServiceCodigoBarras serviceCodigos = Container.Instance.Get<IDataServiceCodigoBarras>();
            IList<ConfigCodigoBarras> configuraciones = serviceCodigos.GetCodigosBarras(new FiltroConfigCodigoBarras());
            if (configuraciones != null)
            {
                foreach (ConfigCodigoBarras config in configuraciones)
                {
                    string mascara = config.Mascara;
                    if (mascara != null && mascara.TrimEnd().Length == codigoBarras.Length && Encaja(mascara, codigoBarras))
                    {
                        LeerCampos(mascara, codigoBarras, result);
                        // La etiqueta lleva el código del artículo (sin ceros a la izquierda en la ficha)
                        if (result.CodigoArticulo != null)
                        {
                            result.Articulo = Container.Instance.Get<IDataServiceArticulo>().GetCabeceraArticulo(result.IdArticulo.ToString(CultureInfo.InvariantCulture));
                            result.IdArticulo = result.Articulo != null ? result.Articulo.IdArticulo : -1;
                        }
                        result.IsFound = true;
                        result.TipoContenido = TipoContenidoCodBarras.MultiplesCampos;
                        return result;
                    }
                }
            }

            int idArticulo = serviceCodigos.GetIdArticuloByCodBarras(codigoBarras);
            if (idArticulo > 0)
            {
                result.IsFound = true;
                result.TipoContenido = TipoContenidoCodBarras.SoloArticulo;
                result.IdArticulo = idArticulo;
            }
            return result;
        }

        /// <summary>
        /// Los digitos fijos de la mascara deben coincidir y el resto ser numeros.
        /// </summary>
        private static bool Encaja(string mascara, string codigo)
        {
            bool hayCampos = false;
            for (int i = 0; i < codigo.Length; i++)
            {
                char m = mascara[i];
                if (char.IsDigit(m))
                {
                    if (codigo[i] != m)
                        return false;
                }
                else if (m != ' ' && m != '?')
                {
                    if (!char.IsDigit(codigo[i]))
                        return false;
                    hayCampos = true;
                }
            }
            return hayCampos;
        }

        private static void LeerCampos(string mascara, string codigo, ResultCodigoBarrasDecoder result)
        {
            Dictionary<char, string> campos = new Dictionary<char, string>();
            for (int i = 0; i < codigo.Length; i++)
            {
                char m = mascara[i];
                if (char.IsLetter(m))
                {
                    string valor;
                    campos.TryGetValue(m, out valor);
                    campos[m] = valor + codigo[i];
                }
            }

            string campo;
            if (campos.TryGetValue('C', out campo))
            {
                result.CodigoArticulo = campo;
                result.IdArticulo = int.Parse(campo, CultureInfo.InvariantCulture);
            }
            if (campos.TryGetValue('I', out campo))
                result.Importe = decimal.Parse(campo, CultureInfo.InvariantCulture) / 100m;
            if (campos.TryGetValue('W', out campo))
                result.Peso = decimal.Parse(campo, CultureInfo.InvariantCulture) / 1000m;
            if (campos.TryGetValue('D', out campo))
                result.Peso = decimal.Parse(campo, CultureInfo.InvariantCulture) / 100m;
            if (campos.TryGetValue('U', out campo))
                result.Unidades = int.Parse(campo, CultureInfo.InvariantCulture);
            if (campos.TryGetValue('T', out campo))
                result.NumeroTiquet = campo;
            if (campos.TryGetValue('N', out campo))
                result.NumeroBalanza = campo;
            if (campos.TryGetValue('Y', out campo))
                result.Mostrador = campo;
            if (campos.TryGetValue('V', out campo))
                result.CodigoVendedor = campo;
            if (campos.TryGetValue('X', out campo))
                result.CodigoCliente = campo;
            if (campos.TryGetValue('L', out campo))
                result.NumeroLote = campo;
            if (campos.TryGetValue('O', out campo))
                result.NumeroOrden = campo;
        }
    }
}
