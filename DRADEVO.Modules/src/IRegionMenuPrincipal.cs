/*
 * Main menu region with a settable visibility, a closing event and a way to pass in a password
 * string.
 */
using System;

namespace DRADEVO.Modules
{
    public interface IRegionMenuPrincipal
    {
        bool IsRegionVisible { get; set; }
        event EventHandler OnClosed;

        void SetPassword(string pass);
    }
}
