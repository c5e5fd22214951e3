/*
 * Builds a command list of fixed buttons plus one multi-state button that can show price, PLU,
 * code or units entry. Initialize clears the list and adds the fixed commands. It then loads
 * permissions into ModelPermisos and records the allowed button states in estadosDisponibles. The
 * multi-state button is added only if some state is allowed, starting in the first allowed one.
 * ChangeEstadoBotPrecio then moves EstadoPrecio to the next allowed state, and
 * SetEstadoBotonPrecio updates the button's image and selection to match.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using System.Collections.Generic;

namespace DRADEVO.Modules.Venta
{
    public class ComandosMenuTecladoBalanza : ListaComandos
    {
        /// <summary>
        /// None means no state is selectable; the other four are the states the multi-state button
        /// can show.
        /// </summary>
        public enum EstadoBotonPrecio
        {
            None,
            Precio,
            PLU,
            Codigo,
            Unidades
        }

        public const short CMD_CEROINICIAL = 1;
        public const short CMD_TARA = 2;
        public const short CMD_TNUMERICA = 3;
        public const short CMD_QUITARTARA = 4;
        public const short CMD_K = 5;
        public const short CMD_BUSQUEDAARTICULO = 6;
        public const short CMD_PRECIO_PLU_CODIGO_UNIDADES = 7;
        public const short CMD_IMPRESORAS = 8;
        public const short CMD_CAJON = 9;

        /// <summary>
        /// Assigned only when CMD_PRECIO_PLU_CODIGO_UNIDADES is added. SetEstadoBotonPrecio
        /// dereferences it, so it needs that command to have been added first.
        /// </summary>
        DRADEVO.Base.Comando cmdBotonPrecio;
        /// <summary>
        /// One entry per state except None, filled in Initialize. ChangeEstadoBotPrecio reads these
        /// keys directly, so Initialize must run before it.
        /// </summary>
        Dictionary<EstadoBotonPrecio, bool> estadosDisponibles;

        public ComandosMenuTecladoBalanza()
        {
            estadosDisponibles = new Dictionary<EstadoBotonPrecio, bool>();
        }

        public EstadoBotonPrecio EstadoPrecio { get; set; }

        public ModelPermisosVenta ModelPermisos { get; private set; }

        /// <summary>
        /// Only the multi-state command can be selected. It is kept in cmdBotonPrecio so its image
        /// and selection can be changed later. Unknown ids add nothing.
        /// </summary>
        private void AddComando(int id)
        {
            DRADEVO.Base.Comando c;
            switch (id)
            {
                case CMD_CEROINICIAL:
                    c = new Comando(id, "", "Img_BotScale_CeroInicial");
                    c.SelectionGroup = 0;
                    c.CanSelectItem = false;
                    c.Margin = 0;
                    this.Add(c);
                    break;
                case CMD_TARA:
                    c = new Comando(id, "", "Img_BotScale_Tara");
                    c.SelectionGroup = 1;
                    c.CanSelectItem = false;
                    c.Margin = 20;
                    this.Add(c);
                    break;
                case CMD_TNUMERICA:
                    c = new Comando(id, "", "Img_BotScale_TaraNumerica");
                    c.SelectionGroup = 4;
                    c.CanSelectItem = false;
                    this.Add(c);
                    break;
                case CMD_QUITARTARA:
                    c = new Comando(id, "", "Img_BotScale_QuitarTara");
                    c.SelectionGroup = 5;
                    c.CanSelectItem = false;
                    this.Add(c);
                    break;
                case CMD_K:
                    c = new Comando(id, "", "Img_BotScale_K");
                    c.SelectionGroup = 3;
                    c.CanSelectItem = false;
                    c.Margin = 20;
                    this.Add(c);
                    break;
                case CMD_BUSQUEDAARTICULO:
                    c = new Comando(id, "", "Img_btnBusquedaPorDescripcion");
                    c.SelectionGroup = 7;
                    c.CanSelectItem = false;
                    this.Add(c);
                    break;
                case CMD_PRECIO_PLU_CODIGO_UNIDADES:
                    cmdBotonPrecio = new Comando(id, "", "Img_BotEntradaPrecio");
                    cmdBotonPrecio.SelectionGroup = 8;
                    cmdBotonPrecio.CanSelectItem = true;
                    cmdBotonPrecio.IsSelected = false;
                    this.Add(cmdBotonPrecio);
                    break;
                case CMD_IMPRESORAS:
                    c = new Comando(id, "", "Img_BotScale_Imprimir");
                    c.CanSelectItem = false;
                    c.Margin = 20;
                    this.Add(c);
                    break;
                case CMD_CAJON:
                    c = new Comando(id, "", "Img_BotScale_Cajon");
                    c.CanSelectItem = false;
                    c.Margin = 0;
                    this.Add(c);
                    break;
            }
        }

        /// <summary>
        /// Both the list and estadosDisponibles are cleared first, so a repeated call rebuilds
        /// them. Without that, Dictionary.Add would throw on keys left from the previous call.
        /// </summary>
        public void Initialize()
        {
            this.Clear();
            estadosDisponibles.Clear();

            // The order of these calls is the order of the commands in the list. The six fixed
            // commands come first, then the optional multi-state command, and CMD_IMPRESORAS and
            // CMD_CAJON last.
            AddComando(CMD_CEROINICIAL);
            AddComando(CMD_TARA);
            AddComando(CMD_TNUMERICA);
            AddComando(CMD_QUITARTARA);
            AddComando(CMD_K);
            AddComando(CMD_BUSQUEDAARTICULO);

            // Permissions are reloaded on every Initialize and kept in ModelPermisos for callers.
            ModelPermisos = new ModelPermisosVenta();
            ModelPermisos.Load();

            estadosDisponibles.Add(EstadoBotonPrecio.Codigo, ModelPermisos.GetPermiso(5));
            estadosDisponibles.Add(EstadoBotonPrecio.PLU, ModelPermisos.GetPermiso(4));
            // Unidades always starts disallowed here; only SetEstadoBotonPrecioDisponibles can
            // enable it afterwards.
            estadosDisponibles.Add(EstadoBotonPrecio.Unidades, false);

            //Para los permisos de precio redondeado y no redondeado, si tiene el no redondeado se muestra el botón
            bool permisoPrecio = ModelPermisos.GetPermiso(3) || ModelPermisos.GetPermiso(2);
            estadosDisponibles.Add(EstadoBotonPrecio.Precio, permisoPrecio);

            // Because Unidades is false at this point, the button appears only if the price, PLU
            // or code permission is granted. The starting state follows the priority Precio,
            // Unidades, PLU, Codigo. Example: with only PLU and Codigo allowed, the button starts
            // in PLU.
            if (estadosDisponibles[EstadoBotonPrecio.Precio] || estadosDisponibles[EstadoBotonPrecio.Codigo] || estadosDisponibles[EstadoBotonPrecio.PLU] || estadosDisponibles[EstadoBotonPrecio.Unidades])
            {
                AddComando(CMD_PRECIO_PLU_CODIGO_UNIDADES);

                //Seleccionamos el primero que tenga permitido o no seleccionamos ninguno
                if (estadosDisponibles[EstadoBotonPrecio.Precio])
                    SetEstadoBotonPrecio(EstadoBotonPrecio.Precio);
                else if (estadosDisponibles[EstadoBotonPrecio.Unidades])
                    SetEstadoBotonPrecio(EstadoBotonPrecio.Unidades);
                else if (estadosDisponibles[EstadoBotonPrecio.PLU])
                    SetEstadoBotonPrecio(EstadoBotonPrecio.PLU);
                else if (estadosDisponibles[EstadoBotonPrecio.Codigo])
                    SetEstadoBotonPrecio(EstadoBotonPrecio.Codigo);
            }
            else
            {
                // None tells callers there is no selectable state.
                EstadoPrecio = EstadoBotonPrecio.None;
            }

            AddComando(CMD_IMPRESORAS);
            AddComando(CMD_CAJON);
        }

        /// <summary>
        /// Moves around the cycle Precio → Unidades → PLU → Codigo → Precio, skipping disallowed
        /// states. If no other state is allowed the state stays as it is, and from None nothing
        /// happens. Example: with only Precio and Codigo allowed, Precio goes to Codigo and Codigo
        /// goes back to Precio.
        /// </summary>
        public void ChangeEstadoBotPrecio()
        {
            switch (EstadoPrecio)
            {
                case EstadoBotonPrecio.Precio:
                    if (estadosDisponibles[EstadoBotonPrecio.Unidades])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Unidades);
                    else if (estadosDisponibles[EstadoBotonPrecio.PLU])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.PLU);
                    else if (estadosDisponibles[EstadoBotonPrecio.Codigo])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Codigo);
                    break;
                case EstadoBotonPrecio.PLU:
                    if (estadosDisponibles[EstadoBotonPrecio.Codigo])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Codigo);
                    else if (estadosDisponibles[EstadoBotonPrecio.Precio])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Precio);
                    else if (estadosDisponibles[EstadoBotonPrecio.Unidades])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Unidades);
                    break;
                case EstadoBotonPrecio.Codigo:
                    if (estadosDisponibles[EstadoBotonPrecio.Precio])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Precio);
                    else if (estadosDisponibles[EstadoBotonPrecio.Unidades])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Unidades);
                    else if (estadosDisponibles[EstadoBotonPrecio.PLU])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.PLU);
                    break;
                case EstadoBotonPrecio.Unidades:
                    if (estadosDisponibles[EstadoBotonPrecio.PLU])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.PLU);
                    else if (estadosDisponibles[EstadoBotonPrecio.Codigo])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Codigo);
                    else if (estadosDisponibles[EstadoBotonPrecio.Precio])
                        SetEstadoBotonPrecio(EstadoBotonPrecio.Precio);
                    break;
            }
        }

        /// <summary>
        /// The indexer adds the key if it is missing, so this can enable Unidades after Initialize.
        /// It does not change the current state or add the button, and the next Initialize replaces
        /// these entries.
        /// </summary>
        public void SetEstadoBotonPrecioDisponibles(EstadoBotonPrecio estado, bool isDisponible)
        {
            estadosDisponibles[estado] = isDisponible;
        }

        /// <summary>
        /// PLU and Codigo mark the button selected, while Precio and Unidades unselect it. The
        /// image is read from the application resources by key, and the cast throws if that
        /// resource is not a BitmapImage. None only sets EstadoPrecio.
        /// </summary>
        public void SetEstadoBotonPrecio(EstadoBotonPrecio estado)
        {
            EstadoPrecio = estado;
            switch (estado)
            {
                case EstadoBotonPrecio.Precio:
                    cmdBotonPrecio.IsSelected = false;
                    cmdBotonPrecio.Imagen = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["Img_BotEntradaPrecio"];
                    break;
                case EstadoBotonPrecio.PLU:
                    cmdBotonPrecio.IsSelected = true;
                    cmdBotonPrecio.Imagen = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["Img_BotBusquedaPorPLU"];
                    break;
                case EstadoBotonPrecio.Codigo:
                    cmdBotonPrecio.IsSelected = true;
                    cmdBotonPrecio.Imagen = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["Img_BotBusquedaPorCodigo"];
                    break;
                case EstadoBotonPrecio.Unidades:
                    cmdBotonPrecio.IsSelected = false;
                    cmdBotonPrecio.Imagen = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.Resources["Img_BotEntradaUnidades"];
                    break;
            }
        }
    }
}
