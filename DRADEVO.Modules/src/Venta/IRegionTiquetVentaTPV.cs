/*
 * Point-of-sale ticket region exposing only a settable visibility flag.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionTiquetVentaTPV 
    {
        bool IsRegionVisible { get; set; }
    }
}
