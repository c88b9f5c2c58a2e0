/*
 * Code-behind for a Metro-styled window that builds its XAML-defined content, then closes from its
 * button handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// warningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class warningWindow : MahApps.Metro.Controls.MetroWindow
    {
        public warningWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sender and event data are ignored.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
