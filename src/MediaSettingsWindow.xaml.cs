/*
 * Shows a Metro-styled window whose only code-behind action closes it when its button is clicked;
 * the constructor just loads its layout.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for MediaSettingsWindow.xaml
    /// </summary>
    public partial class mediaSettingsWindow : MetroWindow
    {
        public mediaSettingsWindow()
        {
            InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
