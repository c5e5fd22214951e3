/*
 * Lists the five regions the back-office module can show: the menu, configuration, the store, the
 * store assistant and the store search.
 */
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.BackOffice
{
    public enum TipoRegionBackOffice
    {
        Menu,
        Configuracion,
        Tienda,
        AsistenteTienda,
        BusquedaTienda
    }
}
