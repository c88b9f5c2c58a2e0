namespace BosonCustomerGUI
{
    using MahApps.Metro.Controls;

    public partial class writeFailedWindow : MetroWindow
    {
        public writeFailedWindow()
        {
            this.InitializeComponent();
        }

        private void button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
