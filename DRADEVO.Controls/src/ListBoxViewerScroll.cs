using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Botones para pasar página arriba y abajo en el ListBoxViewer que está a su lado, en el mismo
    /// panel.
    /// </summary>
    public class ListBoxViewerScroll : UserControl
    {
        public ListBoxViewerScroll()
        {
            Button btArriba = new Button { Content = "▲", Width = 50, Height = 50 };
            Button btAbajo = new Button { Content = "▼", Width = 50, Height = 50 };
            btArriba.Click += (sender, e) => { ListBoxViewer viewer = GetListBoxViewer(); if (viewer != null) viewer.ScrollArriba(); };
            btAbajo.Click += (sender, e) => { ListBoxViewer viewer = GetListBoxViewer(); if (viewer != null) viewer.ScrollAbajo(); };

            StackPanel panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(btArriba);
            panel.Children.Add(btAbajo);
            Content = panel;
        }

        private ListBoxViewer GetListBoxViewer()
        {
            Panel parent = Parent as Panel;
            if (parent != null)
            {
                foreach (UIElement element in parent.Children)
                {
                    if (element is ListBoxViewer)
                        return (ListBoxViewer)element;
                }
            }
            return null;
        }
    }
}
