using System.Windows;

namespace BosonCustomerGUI
{

    public partial class snapshotSavedWindow
    {
        public snapshotSavedWindow()
        {
            // since we have no idea what the file name is we just set the snpshot saved window
            // to say what the file saved is
            InitializeComponent();
            // The name is read once here, so it must be set before this window is created.
            txtFileName.Text = Globals.anchorPane.savedSnapshotFileName;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // close the window
            Close();
        }
    }
}
