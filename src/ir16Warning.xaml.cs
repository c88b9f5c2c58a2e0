/*
 * A MahApps Metro warning window whose only action is closing itself from its button.
 */
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for ir16Warning.xaml
    /// </summary>
    public partial class ir16Warning : MahApps.Metro.Controls.MetroWindow
    {
        public ir16Warning()
        {
            InitializeComponent();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Closes just this window and returns no choice to the caller.
            this.Close();
        }
    }
}
