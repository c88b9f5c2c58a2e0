/*
 * Shows the firmware file name and size held in Globals.diagTools and, on a button press, stores
 * the answer in Globals.diagTools.userConfirmation and closes, so the result travels through that
 * shared object.
 */
namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for firmwareConfirmationWindow.xaml
    /// </summary>
    public partial class firmwareConfirmationWindow
    {
        public firmwareConfirmationWindow()
        {
            InitializeComponent();
            lblFileName.Content = Globals.diagTools.firmwareFileName;
            lblFileSize.Content = Globals.diagTools.firmwareFileSize.ToString() + " bytes";
        }

        /// <summary>
        /// Closing the window any other way leaves userConfirmation as it was.
        /// </summary>
        private void btnConfirm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.diagTools.userConfirmation = true;
            Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Globals.diagTools.userConfirmation = false;
            Close();
        }

        private void btnConfirm_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
    }
}
