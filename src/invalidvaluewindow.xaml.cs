/*
 * A MahApps Metro dialog that closes when its single button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for invalidValueWindow.xaml
    /// </summary>
    public partial class invalidValueWindow : MahApps.Metro.Controls.MetroWindow
    {
        public invalidValueWindow()
        {
            InitializeComponent();
            // This must come after InitializeComponent, since button only exists once the XAML has
            // loaded; focusing it lets the keyboard dismiss the dialog.
            button.Focus();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
