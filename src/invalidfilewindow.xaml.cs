/*
 * A MahApps Metro dialog with one button that closes it; it keeps no state and hands no result
 * back.
 */
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for invalidFileWindow.xaml
    /// </summary>
    public partial class invalidFileWindow : MahApps.Metro.Controls.MetroWindow
    {
        public invalidFileWindow()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
