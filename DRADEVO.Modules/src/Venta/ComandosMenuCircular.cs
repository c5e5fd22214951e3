/*
 * Builds the fixed list of circular menu commands. Each command gets an id constant, a position,
 * an image and a brush taken from the application resources, and a localized title. Positions
 * follow the order in which commands are added, not their ids. For example, CMD_CONTROLPRESENCIA
 * (4) sits at position 1 and CMD_CONSULTAVENTAS (1) at position 4. SetComandoEnabled then finds a
 * command by id, whatever its position.
 */
using DRADEVO.Base;
using System.Windows.Media;
using DRADEVO.Recursos;
using System.Windows;
using DRADEVO.Entities;
using System.Windows.Media.Imaging;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Lista de los comandos del menú circular.
    /// </summary>
    public class ComandosMenuCircular : ListaComandos
    {
        #region Constantes Públicas
        /// <summary>
        /// Comando de la configuración
        /// </summary>
        public const int CMD_CONFIGURACION = 0;
        /// <summary>
        /// Comando de la consulta de las ventas
        /// </summary>
        public const int CMD_CONSULTAVENTAS = 1;
        /// <summary>
        /// Comando de la salida
        /// </summary>
        public const int CMD_SALIR = 2;
        /// <summary>
        /// Comando de las estadísticas
        /// </summary>
        public const int CMD_ESTADISTICA = 3;
        /// <summary>
        /// Comando del control de presencia
        /// </summary>
        public const int CMD_CONTROLPRESENCIA = 4;
        #endregion

        #region Constructores
        /// <summary>
        /// Constructor de la lista
        /// </summary>
        public ComandosMenuCircular()
        {
            // Incremented before each later Add, so the five commands get positions 0 to 4 in the
            // order written. Moving a block moves that command in the menu without changing its
            // id.
            int position = 0;

            Comando comandoConf;
            comandoConf = new Comando() { Id = ComandosMenuCircular.CMD_CONFIGURACION, Position = position };
            // TryFindResource returns null for a missing key instead of throwing, and "as" gives
            // null when the resource is not a BitmapImage, so Imagen can end up null.
            comandoConf.Imagen = Application.Current.TryFindResource("Img_CircularConfiguracion") as BitmapImage;
            // Color is an image brush built from a light picture, not a solid color.
            comandoConf.Color = new System.Windows.Media.ImageBrush(Application.Current.TryFindResource("Img_LuzAmarilla") as BitmapImage);
            comandoConf.Titulo = Strings.Get("sConfiguracion");
            this.Add(comandoConf);


            position++;
            Comando comandoControlPresencia;
            comandoControlPresencia = new Comando() { Id = ComandosMenuCircular.CMD_CONTROLPRESENCIA, Position = position };
            comandoControlPresencia.Imagen = Application.Current.TryFindResource("Img_CircularUsuario") as BitmapImage;
            comandoControlPresencia.Color = new System.Windows.Media.ImageBrush(Application.Current.TryFindResource("Img_LuzMarron") as BitmapImage);
            comandoControlPresencia.Titulo = Strings.Get("sControlPresencia");
            this.Add(comandoControlPresencia);


            position++;
            Comando comandoSalir;
            comandoSalir = new Comando() { Id = ComandosMenuCircular.CMD_SALIR, Position = position };
            comandoSalir.Imagen = Application.Current.TryFindResource("Img_CircularSalir") as BitmapImage;
            comandoSalir.Color = new System.Windows.Media.ImageBrush(Application.Current.TryFindResource("Img_LuzRoja") as BitmapImage);
            comandoSalir.Titulo = Strings.Get("sSalirAplicacion");
            this.Add(comandoSalir);

            position++;
            Comando comandoEstadistica;
            comandoEstadistica = new Comando() { Id = ComandosMenuCircular.CMD_ESTADISTICA, Position = position };
            comandoEstadistica.Imagen = Application.Current.TryFindResource("Img_CircularEstadistica") as BitmapImage;
            comandoEstadistica.Color = new System.Windows.Media.ImageBrush(Application.Current.TryFindResource("Img_LuzAzul") as BitmapImage);
            comandoEstadistica.Titulo = Strings.Get("sEstadistica");
            this.Add(comandoEstadistica);

            position++;
            Comando comandoConsulta;
            comandoConsulta = new Comando() { Id = ComandosMenuCircular.CMD_CONSULTAVENTAS, Position = position };
            comandoConsulta.Imagen = Application.Current.TryFindResource("Img_CircularConsulta") as BitmapImage;
            comandoConsulta.Color = new System.Windows.Media.ImageBrush(Application.Current.TryFindResource("Img_LuzVerde") as BitmapImage);
            comandoConsulta.Titulo = Strings.Get("sConsultaVentas");
            this.Add(comandoConsulta);
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Habilita o deshabilita un comando de la lista
        /// </summary>
        /// <param name="idComando">Identificador del comando.</param>
        public void SetComandoEnabled(int idComando, bool enabled)
        {
            // Linear search by id that stops at the first match. Ids are unique in the
            // constructor, so at most one command changes; an unknown id changes nothing and
            // reports nothing. For example, SetComandoEnabled(CMD_SALIR, false) disables the item
            // at position 2.
            foreach (Comando comando in this)
            {
                if (comando.Id == idComando)
                {
                    comando.IsEnabled = enabled;
                    break;
                }
            }
        }
        #endregion
    }
}
