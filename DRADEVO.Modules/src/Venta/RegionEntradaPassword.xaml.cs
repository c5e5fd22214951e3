/*
 * Password entry region shown inside a panel. Setting TipoEntradaPassword picks the localized
 * title for access, check-in or check-out. IsRegionVisible shows or hides the panel, and closing
 * the panel is passed on to subscribers as OnClosed with this region as sender. Text only stores a
 * string, and nothing in this class reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Recursos;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{    
    public partial class RegionEntradaPassword : UserControl, IRegionEntradaPassword
    {
        public RegionEntradaPassword()
        {
            InitializeComponent();

            // Subscribed in the constructor, after InitializeComponent has created the panel.
            Panel.OnPanelClosed += new EventHandler(Panel_OnPanelClosed);
        }

        string text;
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                if (text != value)
                {
                    text = value;
                }
            }
        }

        private TipoEntradaPassword tipoEntradaPassword;
        public TipoEntradaPassword TipoEntradaPassword
        {
            get
            {
                return tipoEntradaPassword;
            }
            set
            {
                // The title is only updated on a change, so assigning the field's initial default
                // value never runs the switch and leaves the title as defined in XAML.
                if (tipoEntradaPassword != value)
                {
                    tipoEntradaPassword = value;

                    // Any value other than the three listed keeps the current title.
                    switch (tipoEntradaPassword)
                    {
                        case TipoEntradaPassword.Acceso:
                            this.tbTitulo.Text = Strings.Get("sEntrePasswordAcceso");
                            break;
                        case TipoEntradaPassword.RegistroEntrada:
                            this.tbTitulo.Text = Strings.Get("sEntrePasswordEntrada");
                            break;
                        case TipoEntradaPassword.RegistroSalida:
                            this.tbTitulo.Text = Strings.Get("sEntrePasswordSalida");
                            break; 
                    }
                }
            }
        }

        bool isRegionVisible = false;
        public bool IsRegionVisible
        {
            get
            {
                return isRegionVisible;
            }
            set
            {
                // The region starts hidden, so assigning false first does not call Hide, and
                // repeated true values do not call Show again.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;

                    if (isRegionVisible == true)
                    {
                        Panel.Show();
                    }
                    else
                    {
                        Panel.Hide();
                    }
                }
            }
        }

        #region IBalloonPanel Members

        public event EventHandler OnClosed;

        /// <summary>
        /// The panel's event args are forwarded unchanged, but the sender becomes this region.
        /// </summary>
        private void Panel_OnPanelClosed(object sender, EventArgs e)
        {
            if (OnClosed != null)
            {
                OnClosed(this, e);
            }
        }

        #endregion
    }
}
