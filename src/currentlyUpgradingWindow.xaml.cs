using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for currentlyUpgradingWindow.xaml
    /// </summary>
    public partial class currentlyUpgradingWindow : MahApps.Metro.Controls.MetroWindow
    {
        private string _displayString;

        /// <summary>
        /// The setter writes to a control directly, so set this only on the UI thread.
        /// </summary>
        public string DisplayString
        {
            get { return _displayString; }
            set {
                _displayString = value;
                txtBlockDisplay.Text = _displayString;
            }
        }

        public currentlyUpgradingWindow()
        {
            InitializeComponent();
        }
        ////delegate types, so we can ask UI thread to do stuff
        delegate void UpdateProgressDelegate(int percent);
        delegate void ShowDialogDelegate();
        delegate void CloseDialogDelegate();

        //inside window function to update the progress
        private void UpdateProgress(int percent)
        {
            progressBarUpdate.Value = percent;
        }

        //outside function called to update progress
        public void UpdateProgressValue(int percent)
        {
           // Invoke is synchronous, so a worker thread waits here until the UI thread applies the
           // value. The bar's range is 0 to 100.
           if (progressBarUpdate.Dispatcher.CheckAccess())
           {
               progressBarUpdate.Value = percent;
           }
           else
           {
               this.progressBarUpdate.Dispatcher.Invoke(new UpdateProgressDelegate(UpdateProgress), percent);
           }
        }

        //inside window function to show dialog
        private void ShowTheDialog()
        {
            this.ShowDialog();
        }

        //outside window function to show dialog
        public void ShowProgressDialog()
        {
            // ShowDialog returns only when the dialog closes, so the caller blocks until then.
            // CloseProgressDialog must be called from another thread.
            this.Dispatcher.Invoke(new ShowDialogDelegate(ShowTheDialog));
        }

        //inside window function to close dialog
        private void CloseTheDialog()
        {
            this.Close();
        }

        //outside function to close dialog
        public void CloseProgressDialog()
        {
            this.Dispatcher.Invoke(new CloseDialogDelegate(CloseTheDialog));
        }
    }
}
