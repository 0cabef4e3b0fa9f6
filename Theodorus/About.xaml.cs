/*
 * Shows the about window, which closes itself when a mouse click reaches the OnMouseClick handler.
 */
using System.Windows;
using System.Windows.Input;

namespace Theodorus
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            this.InitializeComponent();
        }

        private void OnMouseClick(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
