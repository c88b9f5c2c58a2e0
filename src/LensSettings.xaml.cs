/*
 * Drives lens calibration on the connected camera: choosing the lens number, erasing or writing
 * the NVFFC table, restoring factory bad pixels or a saved lens gain map, and running lens gain
 * and SFFC calibrations. Three expanders act as an accordion, and a lens change is sent to
 * Globals.camera0 before the open panel refreshes. Long jobs run on new threads through two worker
 * objects. Each click first hands the worker this control via Setup and then configures it through
 * its fields. Button captions double as step markers, and the public Update and Set methods
 * marshal caption, status and enabled changes onto the UI thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using Boson;
using System.Drawing.Imaging;
using System.Text;

namespace BosonCustomerGUI
    {
    /// <summary>
    /// Interaction logic for LensSettings.xaml
    /// </summary>
    public partial class LensSettings : System.Windows.Controls.UserControl
        {
        /// <summary>
        /// Delegate shapes for Dispatcher.Invoke, which the setters below use when they are called
        /// from a thread other than the UI thread.
        /// </summary>
        private delegate void ButtonSetStateDelegate(bool enabled, ref System.Windows.Controls.Button button);
        private delegate void UpdateStatusDelegate(string text, ref TextBlock txtBlock);
        private delegate void UpdateButtonTextDelegate(string text);
        private delegate void UpdateSFFCButtonTextDelegate(string text);

        /// <summary>
        /// Reused across clicks: each start calls Setup(this) and sets its fields again before a
        /// new thread runs one of its methods.
        /// </summary>
        LensGainBackgroundWorker lensGainBackgroundWorker;
        /// <summary>
        /// Same reuse pattern as lensGainBackgroundWorker, for the SFFC calibration;
        /// btnAbortSFFCCal_Click sets its AbortSFFCCal flag.
        /// </summary>
        SFFCBackgroundWorker sffcBackgroundWorker;

        /// <summary>
        /// File dialog filter given as pairs of label and pattern separated by '|': TIFF files
        /// first, then all files.
        /// </summary>
        const string lensFilter = "TIFF (*.tiff) | *.tiff| All (*.*) | *.*";
        const string lensTitle = "Select LensGain File";

        /// <summary>
        /// Erase result code, compared as an int, on which btnEraseNvFFCTable_Click retries instead
        /// of failing at once.
        /// </summary>
        const int memEraseRetryResult = 621;

        /// <summary>
        /// InitializeComponent must come first because refreshLensSettings sets comboLensNumber.
        /// The SFFC abort button starts disabled; in this class only SetSFFCAbortButtonState can
        /// enable it.
        /// </summary>
        public LensSettings()
            {
            InitializeComponent();
            refreshLensSettings();
            lensGainBackgroundWorker = new LensGainBackgroundWorker();
            sffcBackgroundWorker = new SFFCBackgroundWorker();
            btnAbortSFFCCal.IsEnabled = false;
            }

        /// <summary>
        /// Expanding one panel collapses the other two. Setting IsExpanded to false raises
        /// Collapsed, not Expanded, so these handlers do not call each other.
        /// </summary>
        private void expNVFFCCtrls_Expanded(object sender, RoutedEventArgs e)
            {
            refreshNVFFCControls();
            this.expLensGainCtrls.IsExpanded = false;
            this.expSFFCCtrls.IsExpanded = false;
            }

        private void expLensGainCtrls_Expanded(object sender, RoutedEventArgs e)
            {
            refreshLensGainControls();
            this.expNVFFCCtrls.IsExpanded = false;
            this.expSFFCCtrls.IsExpanded = false;
            }

        private void expSFFCCtrls_Expanded(object sender, RoutedEventArgs e)
            {
            // Replaces any earlier SFFC status, such as an abort message, each time the panel
            // opens.
            txtBlkSFFCStatus.Text = "Make sure you have a valid Lens Gain before you start the SFFC calibration process\nPress 'CALIBRATE SFFC' button to start the process.";
            refreshSFFCControls();
            this.expNVFFCCtrls.IsExpanded = false;
            this.expLensGainCtrls.IsExpanded = false;
            }

        private void expNVFFCCtrls_MouseLeave(object sender, MouseEventArgs e)
            {
            }

        private void expNVFFCCtrls_MouseEnter(object sender, MouseEventArgs e)
            {
            }

        private void expSFFCCtrls_MouseLeave(object sender, MouseEventArgs e)
            {
            }

        private void expSFFCCtrls_MouseEnter(object sender, MouseEventArgs e)
            {
            }

        /// <summary>
        /// Sends the selected lens number to the camera, then refreshes each expanded panel so it
        /// shows that lens. Indices other than 0 and 1, such as -1 when nothing is selected, skip
        /// the camera call but still refresh.
        /// </summary>
        private void comboLensNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
            // Starts as FLR_RES_E so the catch has a value to log even if no camera call returned.
            Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
            try
                {
                if(Globals.cameraConnected == true)
                    {
                    switch (comboLensNumber.SelectedIndex)
                        {
                        case 0:
                            ret = Globals.camera0.bosonSetLensNumber(0);
                            // Blocks the UI thread for 100 ms after the lens change, before any
                            // panel is refreshed.
                            System.Threading.Thread.Sleep(100);
                            break;
                        case 1:
                            ret = Globals.camera0.bosonSetLensNumber(1);
                            System.Threading.Thread.Sleep(100);
                            break;
                        }

                    if(this.expNVFFCCtrls.IsExpanded)
                        {
                        refreshNVFFCControls();
                        }

                    if(this.expLensGainCtrls.IsExpanded)
                        {
                        refreshLensGainControls();
                        }
                    
                    if(this.expSFFCCtrls.IsExpanded)
                        {
                        refreshSFFCControls();
                        }
                    }
                }
            catch (Exception exc)
                {
                Console.WriteLine("Error: " + ret);
                Globals.DisplayStrings(exc.Message);
                }
            }

        private void expLensGainCtrls_MouseLeave(object sender, MouseEventArgs e)
            {
            }

        private void expLensGainCtrls_MouseEnter(object sender, MouseEventArgs e)
            {
            }

        /// <summary>
        /// Clears the shared message area and copies the camera's current lens number into the
        /// combo box. Errors are only written to the console, so the combo box keeps its previous
        /// selection.
        /// </summary>
        public void refreshLensSettings()
            {
            Globals.DisplayStrings("");
            if (Globals.cameraConnected)
                {
                Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
                try
                    {
                    uint lensNum;
                    ret = Globals.camera0.bosonGetLensNumber(out lensNum);
                    // If this changes the index, WPF raises SelectionChanged, so
                    // comboLensNumber_SelectionChanged sends the same lens number back to the
                    // camera and waits 100 ms.
                    comboLensNumber.SelectedIndex = (int)lensNum;
                    }
                catch
                    {
                    Console.WriteLine("Error: " + ret);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

        public void refreshNVFFCControls()
            {
            }

        public void refreshLensGainControls()
            {
            Globals.DisplayStrings("");
            if (Globals.cameraConnected)
                {
                Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
                try
                    {
                    }
                catch
                    {
                    Console.WriteLine("Error: " + ret);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

        public void refreshSFFCControls()
            {
            Globals.DisplayStrings("");
            if (Globals.cameraConnected)
                {
                Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
                try
                    {
                    }
                catch
                    {
                    Console.WriteLine("Error: " + ret);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

        /// <summary>
        /// Asks the camera to store the current lens NVFFC data in flash; any exception from the
        /// call or from checkResultRaiseException is shown in the message area.
        /// </summary>
        private void btnWriteNvFFCTable_Click(object sender, RoutedEventArgs e)
            {
            Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
            if (Globals.cameraConnected)
                {
                try
                    {
                    ret = Globals.camera0.bosonWriteLensNvFfcToFlash();
                    Globals.checkResultRaiseException("bosonWriteLensNvFfcToFlash", ret);
                    }
                catch (Exception exc)
                    {
                    Console.WriteLine("Error:" + ret);
                    Globals.DisplayStrings(exc.Message);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

        /// <summary>
        /// Erases the NVFFC table in flash for the lens the camera itself reports, not for the
        /// combo box selection.
        /// </summary>
        private void btnEraseNvFFCTable_Click(object sender, RoutedEventArgs e)
            {
            Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
            if (Globals.cameraConnected)
                {
                try
                    {
                    uint lensNum;
                    ret = Globals.camera0.bosonGetLensNumber(out lensNum);
                    ret = Globals.camera0.memEraseFlash(Camera.FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_LENS_NVFFC, (byte)lensNum);
                    // At most three retries, 500 ms apart, and only for memEraseRetryResult. That
                    // is up to four erase calls and 1.5 s of waiting. If the retry result is still
                    // returned after the third retry, the check after the loop reports it.
                    for (int attempt = 0; attempt < 3; attempt++)
                        {
                        if (ret == Camera.FLR_RESULT.FLR_OK)
                            {
                            break;
                            }
                        if ((int)ret == memEraseRetryResult)
                            {
                            System.Threading.Thread.Sleep(500);
                            ret = Globals.camera0.memEraseFlash(Camera.FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_LENS_NVFFC, (byte)lensNum);
                            }
                        else
                            {
                            // Any result other than OK or the retry code goes straight to the
                            // check rather than being retried.
                            Globals.checkResultRaiseException("memEraseFlash", ret);
                            }
                        }
                    Globals.checkResultRaiseException("memEraseFlash", ret);
                    }
                catch (Exception exc)
                    {
                    Console.WriteLine("Error:" + exc.ToString());
                    Globals.DisplayStrings(exc.Message);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

            /// <summary>
            /// Runs one SFFC step, chosen by the button caption. 'Calibrate SFFC' starts
            /// StartSFFCCal and 'CAPTURE' starts CaptureAndCalculateSFFC, each on a new thread, and
            /// the button is disabled before the thread starts. Captions must match exactly; any
            /// other caption does nothing. The lens number read from the camera serves only as a
            /// check, and a failure there stops both steps.
            /// </summary>
            private void btnPerformSFFCCal_Click(object sender, RoutedEventArgs e)
            {
            Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
            try
                {
                uint lensNumber;
                ret = Globals.camera0.bosonGetLensNumber(out lensNumber);
                Globals.checkResultRaiseException("bosonGetLensNumber", ret);
                if (ret == Camera.FLR_RESULT.FLR_OK)
                    {
                    if ((string)this.btnPerformSFFCCal.Content == "Calibrate SFFC")
                        {
                        btnPerformSFFCCal.IsEnabled = false;
                        sffcBackgroundWorker.Setup(this);
                        // The worker gets the combo box index, cast to byte, not the number just
                        // read from the camera.
                        sffcBackgroundWorker.lensNumber = (byte)comboLensNumber.SelectedIndex;
                        Thread sffcThread = new Thread(sffcBackgroundWorker.StartSFFCCal);
                        sffcThread.Start();
                        }
                    else if ((string)this.btnPerformSFFCCal.Content == "CAPTURE")
                        {
                        btnPerformSFFCCal.IsEnabled = false;
                        sffcBackgroundWorker.Setup(this);
                        sffcBackgroundWorker.lensNumber = (byte)comboLensNumber.SelectedIndex;
                        Thread captureCalcThread = new Thread(sffcBackgroundWorker.CaptureAndCalculateSFFC);
                        captureCalcThread.Start();
                        }
                    
                    }
                }
            catch (Exception exc)
                {

                Console.WriteLine("Error:" + exc.ToString());
                Globals.DisplayStrings(exc.Message);
                }
            }

        private void switchUseCenterROI_Unchecked(object sender, RoutedEventArgs e)
            {
            }

        private void switchUseCenterROI_Checked(object sender, RoutedEventArgs e)
            {
            }

        /// <summary>
        /// Asks for confirmation, lets the user pick a saved TIFF lens gain map, and restores it on
        /// a new thread through lensGainBackgroundWorker. Combo index 0 selects lens 0, and any
        /// other index, including -1, selects lens 1.
        /// </summary>
        private void btnRestoreLensGain_Click(object sender, RoutedEventArgs e)
            {
            byte lensNumber;
            System.Windows.Forms.DialogResult diagResult = System.Windows.Forms.MessageBox.Show(
                "Current LensGain map in flash will be replaced with a saved map. Do you want to continue?",
                "LensGain Recovery",
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Warning);

            if (diagResult == System.Windows.Forms.DialogResult.No) return;

            string directory;
            string fname;

            System.Windows.Forms.OpenFileDialog openfile = new System.Windows.Forms.OpenFileDialog();

            if (this.comboLensNumber.SelectedIndex == 0)
                lensNumber = 0;
            else
                lensNumber = 1;

            openfile.Filter = lensFilter;
            openfile.Title = lensTitle;
            // Opens in the per-camera folder from GetDirectoryName, which queries the camera
            // before the dialog is shown. If the query fails, the error is shown and nothing is
            // restored.
            try
                {
                openfile.InitialDirectory = GetDirectoryName();
                }
            catch (Exception exc)
                {
                Console.WriteLine("Error:" + exc.ToString());
                Globals.DisplayStrings(exc.Message);
                return;
                }

            if (openfile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                // An empty file name starts nothing; otherwise the path is split and recombined
                // into filePath for the worker.
                if (openfile.FileName != "")
                    {
                    directory = System.IO.Path.GetDirectoryName(openfile.FileName);
                    fname = System.IO.Path.GetFileName(openfile.FileName);
                    string filePath = Path.Combine(directory, fname);

                    // The fields are set after Setup and before the thread starts, so the new
                    // thread sees this run's file and lens.
                    lensGainBackgroundWorker.Setup(this);
                    lensGainBackgroundWorker.localLensGainFilename = filePath;
                    lensGainBackgroundWorker.lensNumber = lensNumber;

                    Thread backgroundThread = new Thread(lensGainBackgroundWorker.RestoreLensGain);
                    backgroundThread.Start();
                    }
                }
            }

        /// <summary>
        /// Asks the camera to restore its factory bad pixel list from flash. The success text
        /// appears only if the result check after the call does not throw.
        /// </summary>
        private void btnRestoreFactoryBadPixels_Click(object sender, RoutedEventArgs e)
            {
            Boson.Camera.FLR_RESULT ret = Boson.Camera.FLR_RESULT.FLR_RES_E;
            if (Globals.cameraConnected)
                {
                try
                    {
                    ret = Globals.camera0.bosonRestoreFactoryBadPixelsFromFlash();
                    Globals.checkResultRaiseException("bosonRestoreFactoryBadPixelsFromFlash", ret);
                    Globals.DisplayStrings("Factory bad pixels restored.");
                    }
                catch (Exception exc)
                    {
                    Console.WriteLine("Error:" + exc.ToString());
                    Globals.DisplayStrings(exc.Message);
                    }
                }
            else
                {
                Globals.DisplayStrings("Camera not connected!");
                }
            }

        /// <summary>
        /// Steps through lens gain calibration by the button caption. 'START LENS GAIN CALIBRATION'
        /// starts StartLensGain. 'HOT CAPTURE' takes a blackbody capture and switches to 'COLD
        /// CAPTURE'. 'COLD CAPTURE' takes the second capture, starts GenerateLensGain and resets
        /// the caption. Captions set elsewhere arrive through UpdateButtonContent; any other
        /// caption does nothing.
        /// </summary>
        private void btnStartLensGainCal_Click(object sender, RoutedEventArgs e)
            {
            try
                {
                lensGainBackgroundWorker.Setup(this);
                lensGainBackgroundWorker.lensNumber = (byte)comboLensNumber.SelectedIndex;
                Thread backgroundThread = new Thread(lensGainBackgroundWorker.StartLensGain);
                // Parsed before the connection check: text that is not a whole number in UInt32
                // range makes Convert throw, and the catch shows the message, so no step runs.
                lensGainBackgroundWorker.maxBadPixels = System.Convert.ToUInt32(txtMaxBadPixels.Text);
                if (Globals.cameraConnected == false)
                    {
                    Globals.DisplayStrings("Camera not connected!");
                    return;
                    }

                // IsChecked can be null when the switch is in its indeterminate state;
                // only an explicit true enables the center ROI.
                bool? useCenterROIFlag = switchUseCenterROI.IsChecked;
                if (useCenterROIFlag == true)
                    {
                    lensGainBackgroundWorker.useCenterROI = true;
                    }
                else
                    {
                    lensGainBackgroundWorker.useCenterROI = false;
                    }

                if ((string)btnStartLensGain.Content == "START LENS GAIN CALIBRATION")
                    {
                    // The lens number read only confirms that the camera answers; if the result is
                    // not OK, the thread is never started and the button stays enabled.
                    uint lensNumber;
                    Boson.Camera.FLR_RESULT ret;
                    ret = Globals.camera0.bosonGetLensNumber(out lensNumber);
                    if (ret == Boson.Camera.FLR_RESULT.FLR_OK)
                        {
                        btnStartLensGain.IsEnabled = false;
                        backgroundThread.Start();
                        }
                    }
                else if ((string)btnStartLensGain.Content == "HOT CAPTURE")
                    {
                    btnStartLensGain.IsEnabled = false;
                    // Hot capture passes 0 as the second argument and cold capture passes 1. Here
                    // the UI thread waits 500 ms before offering the cold step.
                    Globals.internalCapture(Camera.FLR_CAPTURE_SRC_E.FLR_CAPTURE_SOURCE_BLACKBODY, 0, 1);
                    System.Threading.Thread.Sleep(500);
                    btnStartLensGain.Content = "COLD CAPTURE";
                    btnStartLensGain.IsEnabled = true;
                    txtBlkStatus.Text = "Place Ambient Black Body in front of the camera and then press the 'COLD CAPTURE' button";
                    }
                else if ((string)btnStartLensGain.Content == "COLD CAPTURE")
                    {
                    btnStartLensGain.IsEnabled = false;
                    Globals.internalCapture(Camera.FLR_CAPTURE_SRC_E.FLR_CAPTURE_SOURCE_BLACKBODY, 1, 1);
                    // Replaces the thread created above, which is started only in the first
                    // branch, with one that runs GenerateLensGain.
                    backgroundThread = new Thread(lensGainBackgroundWorker.GenerateLensGain);
                    backgroundThread.Start();
                    // The caption is reset at once, while GenerateLensGain may still be running.
                    // The button stays disabled here until SetStartGainCalButtonState enables it.
                    btnStartLensGain.Content = "START LENS GAIN CALIBRATION";
                    }
                }
            catch (Exception exc)
                {
                Console.WriteLine("Error: " + exc.ToString());
                Globals.DisplayStrings(exc.Message);
                }
            }

        /// <summary>
        /// Only sets the worker's AbortGainCal flag and the status text; no thread is stopped and
        /// no button state changes here.
        /// </summary>
        private void btnAbort_Click(object sender, RoutedEventArgs e)
            {
            lensGainBackgroundWorker.AbortGainCal = true;
            txtBlkStatus.Text = "Aborted Lens Gain Calibration";
            }

        /// <summary>
        /// Runs on the UI thread when it is called through Dispatcher.Invoke.
        /// </summary>
        private void UpdateStatusTextBlock(string text, ref TextBlock txtBlock)
            {
            txtBlock.Text = text;
            }

        /// <summary>
        /// Callable from any thread. On the UI thread it sets the text directly; otherwise
        /// Dispatcher.Invoke runs UpdateStatusTextBlock on the UI thread and blocks the caller
        /// until it finishes.
        /// </summary>
        public void UpdateLensGainStatusText(string text)
            {
            if (this.txtBlkStatus.Dispatcher.CheckAccess())
                {
                this.txtBlkStatus.Text = text;
                }
            else
                {
                this.txtBlkStatus.Dispatcher.Invoke(new UpdateStatusDelegate(UpdateStatusTextBlock),
                                                   DispatcherPriority.Normal,
                                                    new object[] { text,
                                                                  this.txtBlkStatus }
                                                   );
                }
            }

        /// <summary>
        /// Same pattern as UpdateLensGainStatusText, for the SFFC status block.
        /// </summary>
        public void UpdateSFFCStatusText(string text)
            {
            if(this.txtBlkSFFCStatus.Dispatcher.CheckAccess())
                {
                this.txtBlkSFFCStatus.Text = text;
                }
            else
                {
                this.txtBlkSFFCStatus.Dispatcher.Invoke(new UpdateStatusDelegate(UpdateStatusTextBlock),
                                                   DispatcherPriority.Normal,
                                                   new object[] { text, this.txtBlkSFFCStatus });
                }
            }

        private void UpdateButton(string text)
            {
            btnStartLensGain.Content = text;
            }

        /// <summary>
        /// Sets the lens gain button caption, which btnStartLensGain_Click reads as the current
        /// step. Off the UI thread it waits for UpdateButton to run there.
        /// </summary>
        public void UpdateButtonContent(string text)
            {
            if(this.btnStartLensGain.Dispatcher.CheckAccess())
                {
                btnStartLensGain.Content = text;
                }
            else
                {
                this.btnStartLensGain.Dispatcher.Invoke(new UpdateButtonTextDelegate(UpdateButton),
                    DispatcherPriority.Normal,
                    new object[] { text });
                }
            }

        private void UpdateSFFCButton(string text)
            {
            btnPerformSFFCCal.Content = text;
            }

        /// <summary>
        /// Sets the SFFC button caption that btnPerformSFFCCal_Click compares against 'Calibrate
        /// SFFC' and 'CAPTURE', going through UpdateSFFCButton when needed.
        /// </summary>
        public void UpdateSFFCButtonContent(string text)
            {
            if(this.btnPerformSFFCCal.Dispatcher.CheckAccess())
                {
                this.btnPerformSFFCCal.Content = text;
                }
            else
                {
                this.btnPerformSFFCCal.Dispatcher.Invoke(new UpdateSFFCButtonTextDelegate(UpdateSFFCButton),
                    DispatcherPriority.Normal,
                    new object[] { text });
                }
            }

        /// <summary>
        /// Shared UI-thread target for all the button setters below; each passes its own button in
        /// the argument array.
        /// </summary>
        private void SetButtonState(bool enabled, ref System.Windows.Controls.Button button)
            {
            button.IsEnabled = enabled;
            }

        /// <summary>
        /// Enables or disables the lens gain step button from any thread; the click handler
        /// disables it before each background step.
        /// </summary>
        public void SetStartGainCalButtonState(bool enabled)
            {
            if (this.btnStartLensGain.Dispatcher.CheckAccess())
                {
                this.btnStartLensGain.IsEnabled = enabled;
                }
            else
                {
                btnStartLensGain.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                    DispatcherPriority.Normal,
                    new object[] { enabled, this.btnStartLensGain });
                }
            }

        /// <summary>
        /// Same marshalling, for the lens gain abort button.
        /// </summary>
        public void SetAbortButtonState(bool enabled)
            {
            if (this.btnAbort.Dispatcher.CheckAccess())
                {
                this.btnAbort.IsEnabled = enabled;
                }
            else
                {
                btnAbort.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                     DispatcherPriority.Normal,
                     new object[] { enabled, this.btnAbort });
                }
            }

        /// <summary>
        /// Same marshalling, for the restore lens gain button.
        /// </summary>
        public void SetRestoreLensGainButtonState(bool enabled)
            {
            if(this.btnRestoreLensGain.Dispatcher.CheckAccess())
                {
                this.btnRestoreLensGain.IsEnabled = enabled;
                }
            else
                {
                this.btnRestoreLensGain.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                    DispatcherPriority.Normal,
                    new object[] { enabled, this.btnRestoreLensGain });
                }
            }
        /// <summary>
        /// Same marshalling, for the factory bad pixels button.
        /// </summary>
        public void SetRestoreBadPixelsButtonState(bool enabled)
            {
            if (this.btnRestoreFactoryBadPixels.Dispatcher.CheckAccess())
                {
                this.btnRestoreFactoryBadPixels.IsEnabled = enabled;
                }
            else
                {
                this.btnRestoreFactoryBadPixels.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                    DispatcherPriority.Normal,
                    new object[] { enabled, this.btnRestoreFactoryBadPixels });
                }
            }

        /// <summary>
        /// Same marshalling, for the SFFC abort button.
        /// </summary>
        public void SetSFFCAbortButtonState(bool enabled)
            {
            if(this.btnAbortSFFCCal.Dispatcher.CheckAccess())
                {
                this.btnAbortSFFCCal.IsEnabled = enabled;
                }
            else
                {
                this.btnAbortSFFCCal.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                    DispatcherPriority.Normal,
                    new object[] { enabled, this.btnAbortSFFCCal });
                }
            }

        /// <summary>
        /// Re-enables the SFFC step button, which btnPerformSFFCCal_Click disables before starting
        /// either worker thread.
        /// </summary>
        public void SetPerformSFFCCalButtonState(bool enabled)
            {
            if(this.btnPerformSFFCCal.Dispatcher.CheckAccess())
                {
                this.btnPerformSFFCCal.IsEnabled = enabled;
                }
            else
                {
                this.btnPerformSFFCCal.Dispatcher.Invoke(new ButtonSetStateDelegate(SetButtonState),
                    DispatcherPriority.Normal,
                    new object[] { enabled, this.btnPerformSFFCCal});
                }
            }

        /// <summary>
        /// Builds the per-camera folder where the lens gain file dialog opens, from the part number
        /// and the sensor serial number. A failure in either query is passed to
        /// checkResultRaiseException. The result has the form C:\temp\&lt;model&gt;\&lt;serial&gt;\
        /// with a trailing separator; for example, serial 12345 and a part number starting with
        /// 'Boson' give C:\temp\Boson\12345\.
        /// </summary>
        public string GetDirectoryName()
            {
            Boson.Camera.FLR_RESULT ret = Camera.FLR_RESULT.FLR_RES_E;
            Boson.Camera.FLR_BOSON_PARTNUMBER_T pn = new Camera.FLR_BOSON_PARTNUMBER_T();
            UInt32 sn = 0;
            string model = "";

            ret = Globals.camera0.bosonGetCameraPN(ref pn);
            Globals.checkResultRaiseException("bosonGetCameraPN", ret);

            //Convert pn.value to a string.
            model = System.Text.Encoding.UTF8.GetString(pn.value);

            // Every byte of pn.value is decoded, so padding NULs stay until TrimEnd. A result of
            // exactly 20 characters is cut to its first 15 before the prefix test; other lengths
            // are kept whole.
            if(model.Length == 20)
                {
                model = model.Substring(0, 15);
                }

            // Any model starting with this prefix collapses to the single folder name 'Boson'.
            if (model.StartsWith("Boson"))
                model = "Boson";

            // Trims trailing NUL padding so that it does not end up in the folder name.
            model = model.TrimEnd('\0');

            ret = Globals.camera0.bosonGetSensorSN(ref sn);
            Globals.checkResultRaiseException("bosonGetSensorSN", ret);

            return "C:\\temp\\" + model + "\\" + sn.ToString() + "\\";
            }   

        /// <summary>
        /// Like btnAbort_Click, this only sets AbortSFFCCal on the SFFC worker and reports it; no
        /// button state changes here.
        /// </summary>
        private void btnAbortSFFCCal_Click(object sender, RoutedEventArgs e)
            {
            sffcBackgroundWorker.AbortSFFCCal = true;
            txtBlkSFFCStatus.Text = "Aborted SFFC Calibration";
            }
        }
}
