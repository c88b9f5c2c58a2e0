/*
 * Shows a small window holding the saved video's file name, read from
 * Globals.anchorPane.savedVidString when the window is built, and closes it when its button is
 * clicked.
 */
namespace BosonCustomerGUI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using Accord.Video;
    using Accord.Video.DirectShow;
    using System.Windows.Threading;
    using System.Windows.Interop;
    using MahApps.Metro.Controls;

    public partial class videoSavedWindow : MetroWindow
    {
        public videoSavedWindow()
        {
            // This must run before txtFileName is used, because it creates the controls declared
            // in XAML.
            this.InitializeComponent();
            // The name is copied once here, so later changes to savedVidString don't update an
            // open window.
            this.txtFileName.Text = Globals.anchorPane.savedVidString;
        }

        private void button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
