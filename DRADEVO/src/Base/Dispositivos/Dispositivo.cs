using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Base de los dispositivos (impresoras, displays, TEF...). Parametros recoge y asigna las
    /// propiedades marcadas con [Parametro], por su Id.
    /// </summary>
    public abstract class Dispositivo : NotifyPropertyClass, IDispositivo
    {
        public const int ID_IMPRESORATIQUETS = (int)enumTipoDispositivo.ImpresoraTiquets;

        private int interfaz;

        public Dispositivo()
        {
        }

        public event ErrorDispositivoEventHandler OnError;
        public event TestFinalizadoEventHandler OnTestFinalizado;

        public long Id { get; set; }

        public string Name { get; set; }

        public int Tipo { get; set; }

        public long IdModelo { get; set; }

        public abstract BitmapImage Imagen { get; }

        public bool IsInitialized { get; protected set; }

        public int Interfaz
        {
            get { return interfaz; }
            set
            {
                if (interfaz != value)
                {
                    interfaz = value;
                    SendPropertyChanged("Interfaz");
                }
            }
        }

        /// <summary>
        /// Valores de las propiedades marcadas con [Parametro], por su Id. Al asignarlo se fijan las
        /// propiedades cuyo Id está en el diccionario; las demás no cambian.
        /// </summary>
        public Dictionary<int, object> Parametros
        {
            get
            {
                Dictionary<int, object> parametros = new Dictionary<int, object>();
                foreach (PropertyInfo propiedad in GetPropiedadesParametro())
                {
                    Parametro parametro = (Parametro)Attribute.GetCustomAttribute(propiedad, typeof(Parametro));
                    parametros[parametro.Id] = propiedad.GetValue(this, null);
                }
                return parametros;
            }
            set
            {
                if (value == null)
                    return;
                foreach (PropertyInfo propiedad in GetPropiedadesParametro())
                {
                    Parametro parametro = (Parametro)Attribute.GetCustomAttribute(propiedad, typeof(Parametro));
                    object valor;
                    if (propiedad.CanWrite && value.TryGetValue(parametro.Id, out valor))
                    {
                        propiedad.SetValue(this, valor == null ? null : Convert.ChangeType(valor, propiedad.PropertyType), null);
                    }
                }
            }
        }

        private IEnumerable<PropertyInfo> GetPropiedadesParametro()
        {
            foreach (PropertyInfo propiedad in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (Attribute.IsDefined(propiedad, typeof(Parametro)))
                    yield return propiedad;
            }
        }

        public abstract void IniciarTest();

        public abstract void DetenerTest();

        public abstract void Configurar();

        protected void RaiseError(string nombreFuncion, string message)
        {
            if (OnError != null)
                OnError(this, new ErrorDispositivoEventArgs(nombreFuncion, message));
        }

        /// <summary>
        /// Convierte un comando escrito como lista de bytes decimales separados por comas
        /// ("27, 116, n") en sus bytes; cada nombre (n) toma el valor de su parámetro.
        /// </summary>
        protected static byte[] ParseComando(string comando, Dictionary<string, byte> parametros)
        {
            List<byte> bytes = new List<byte>();
            foreach (string parte in comando.Split(','))
            {
                string valor = parte.Trim();
                if (valor.Length == 0)
                    continue;
                byte b;
                if (byte.TryParse(valor, out b))
                    bytes.Add(b);
                else
                    bytes.Add(parametros[valor]);
            }
            return bytes.ToArray();
        }

        protected static byte[] ParseComando(string comando)
        {
            return ParseComando(comando, new Dictionary<string, byte>());
        }
    }
}
