/*
 * Keeps the capture output settings: snapshot and video folders, file-name prefixes, a quality
 * value, and the camera's averager state. Each handler copies its value straight into a field of
 * Globals.anchorPane, so the shared pane holds the last edit. refreshMediaSettings reads the
 * averager state from Globals.camera0 and checks the matching radio button. In WPF, checking a
 * radio that was not already checked raises its Checked handler, which sets the same state back on
 * the camera and may change fps. Both path boxes fall back to a fixed default folder, which is
 * created if absent, whenever the typed folder does not exist.
 */
using Boson;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for MediaSettings.xaml
    /// </summary>
    public partial class MediaSettings : UserControl
    {
        
        public MediaSettings()
        {
            InitializeComponent();
            expVideoSetupCtrls.IsExpanded = true;
            // Both folders start at the same default, which the path TextChanged handlers also
            // fall back to.
            txtVidFileSavePath.Text = @"C:\Temp\BosonCaptures";
            Globals.anchorPane.vidPath = @"C:\Temp\BosonCaptures";
            // The empty assignment makes the following one a real change of text, so TextChanged
            // is raised for the prefix even if the box already held it.
            txtVidFilePrefix.Text = "";
            txtVidFilePrefix.Text = "Boson_Capture";

            txtSnapFileSavePath.Text = @"C:\Temp\BosonCaptures";
            Globals.anchorPane.snapPath = @"C:\Temp\BosonCaptures";
            txtSnapFileNamePrefix.Text = "";
            txtSnapFileNamePrefix.Text = "Boson_Capture";

        }

        public void refreshMediaSettings()
        {
            // Starts as a failure code so the log line shows a failure if the call throws before
            // assigning rc.
            Camera.FLR_RESULT rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
            Camera.FLR_ENABLE_E avgOnOff = new Camera.FLR_ENABLE_E();


            try
            {
                // refresh the averager state
                rc = Globals.camera0.gaoGetAveragerState(out avgOnOff);
                Globals.checkResultRaiseException("gaoGetAveragerState", rc);

                // A state that is neither enable nor disable leaves both radio buttons as they
                // were.
                if (avgOnOff == Camera.FLR_ENABLE_E.FLR_ENABLE)
                {
                    radioAvgOn.IsChecked = true;
                }
                else if (avgOnOff == Camera.FLR_ENABLE_E.FLR_DISABLE)
                {
                    radioAvgOff.IsChecked = true;
                }
            }
            catch
            {
                // Errors are only written to the console; the user is not told.
                Console.WriteLine("Error: " + rc);
            }
        }

        private void expVideoSetupCtrls_Expanded(object sender, RoutedEventArgs e)
        {
            txtVideoSetupCtrls.Foreground = Brushes.White;
        }

        private void expVideoSetupCtrls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expVideoSetupCtrls.IsExpanded == false)
            {
                // Grey highlight on hover applies only while collapsed; Expanded and MouseLeave
                // set it back to white.
                txtVideoSetupCtrls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127));
            }
        }

        private void expVideoSetupCtrls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtVideoSetupCtrls.Foreground = Brushes.White;
        }

        private void btnSnapshotPathSave_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // If the dialog is cancelled, the current path is written back unchanged.
            string filePath = txtSnapFileSavePath.Text;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                filePath = fbd.SelectedPath;

            }
            txtSnapFileSavePath.Text = filePath;
        }

        private void txtSnapFileSavePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any path that does not exist, including an empty box, is replaced by the default.
            // Setting Text here raises this handler again for the default before the creation
            // below runs.
            if (!Directory.Exists(txtSnapFileSavePath.Text))
            {
                txtSnapFileSavePath.Text = @"C:\Temp\BosonCaptures";
                if (!Directory.Exists(txtSnapFileSavePath.Text))
                {
                    Directory.CreateDirectory(txtSnapFileSavePath.Text);
                }
            }

            Globals.anchorPane.snapPath = txtSnapFileSavePath.Text;
        }

        private void txtSnapFileNamePrefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine("snap prefix changed");
            Globals.anchorPane.snapFileName = txtSnapFileNamePrefix.Text;
        }

        private void radioQualityHigh_Checked(object sender, RoutedEventArgs e)
        {
            // High sets quality to 50, while Raw sets it to 100.
            Globals.anchorPane.quality = 50;
        }

        private void radioQualityRaw_Checked(object sender, RoutedEventArgs e)
        {
            Globals.anchorPane.quality = 100;
        }

        private void txtVidFilePrefix_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine("vid prefix changed");
            Globals.anchorPane.vidFileName = txtVidFilePrefix.Text;
        }

        private void btnVidPathSave_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            string filePath = txtVidFileSavePath.Text;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                filePath = fbd.SelectedPath;

            }
            txtVidFileSavePath.Text = filePath;
        }

        private void txtVidFileSavePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!Directory.Exists(txtVidFileSavePath.Text))
            {
                txtVidFileSavePath.Text = @"C:\Temp\BosonCaptures";
                if (!Directory.Exists(txtVidFileSavePath.Text))
                {
                    Directory.CreateDirectory(txtVidFileSavePath.Text);
                }
            }

            Globals.anchorPane.vidPath = txtVidFileSavePath.Text;
        }

        private void radioAvgOff_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Example: a nominal rate of 9 sets fps to 8, and 60 sets it to 60. Rates from 10 to
            // 50 leave fps unchanged.
            uint nomFps = Globals.anchorPane.nominalFrameRate;
            if(nomFps < 10)
            {
                Globals.anchorPane.fps = 8;
            }
            else if(nomFps > 50)
            {
                Globals.anchorPane.fps = 60;
            }

            // A disable request that fails is only logged, so the radio stays checked while the
            // camera may still be averaging.
            Camera.FLR_RESULT rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
            Camera.FLR_ENABLE_E averagerState = Camera.FLR_ENABLE_E.FLR_DISABLE;
            try
            {
                rc = Globals.camera0.gaoSetAveragerState(averagerState);
                Globals.checkResultRaiseException("gaoSetAveragerState", rc);
            }
            catch
            {
                Console.WriteLine("Error: " + rc);
            }
        }
        private void radioAvgOn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // With averaging on, a nominal rate of 9 sets fps to 7 and 60 sets it to 30. Rates
            // from 10 to 50 leave fps unchanged.
            uint nomFps = Globals.anchorPane.nominalFrameRate;
            if(nomFps < 10)
            {
                Globals.anchorPane.fps = 7;
            }
            else if(nomFps > 50)
            {
                Globals.anchorPane.fps = 30;
            }

            Camera.FLR_RESULT rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
            Camera.FLR_ENABLE_E averagerState = Camera.FLR_ENABLE_E.FLR_ENABLE;
            try
            {
                rc = Globals.camera0.gaoSetAveragerState(averagerState);
                Globals.checkResultRaiseException("gaoSetAveragerState", rc);
            }
            catch
            {
                Console.WriteLine("Error: " + rc);
            }
        }
    }
}
