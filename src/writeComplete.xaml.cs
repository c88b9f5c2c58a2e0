namespace BosonCustomerGUI
{
    using MahApps.Metro.Controls;

    public partial class writeComplete :MetroWindow
    {
        public writeComplete()
        {
            this.InitializeComponent();
        }

        private void button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
