/*
 * Code-behind for a Metro-styled window that loads its XAML layout and closes itself when its
 * button handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// highResWarningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class highResWarningWindow : MahApps.Metro.Controls.MetroWindow
    {
        public highResWarningWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Ignores sender and event data; any call closes the window.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
