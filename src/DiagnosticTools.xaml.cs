/*
 * Backs a diagnostics panel for a Boson camera with three expanders that open one at a time. One
 * expander reads sensor temperature, software revision, part number and serial number, another
 * reads over-temperature state, and the third holds reboot, firmware upload and JFFS2 format
 * buttons. Firmware upload hands the chosen file path to a BackgroundWorker, which reads the flash
 * size, checks the file, erases the camera flash and writes it in chunks, reporting each stage as
 * a FlashStatus code. Worker_ProgressChanged turns those codes into modal windows on the UI
 * thread, while the worker waits in a sleep loop on the volatile progressComplete flag until a
 * dialog closes. Lock flags in Globals, cleared by the upload button, keep each dialog from
 * opening twice per run, and triggeredByButton lets the worker body run once per click.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Boson.Camera;
using System.Threading;
using System.ComponentModel;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for DiagnosticTools.xaml
    /// </summary>
    public partial class DiagnosticTools : UserControl
    {
        /// <summary>
        /// Counts calls to refreshStatusPanel. While it is 0, both refresh methods skip all camera
        /// reads, and only refreshStatusPanel raises it, so the over-temperature panel reads
        /// nothing until the status panel has refreshed once.
        /// </summary>
        int startup = 0;
        /// <summary>
        /// Shared by every firmware upload. Its IsBusy flag also blocks a JFFS2 format while an
        /// upload runs.
        /// </summary>
        readonly BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Read by the worker once the confirmation dialog has closed. True starts the erase and
        /// write, and false ends the run without writing.
        /// </summary>
        public bool userConfirmation = false;
        currentlyUpgradingWindow cUpgradeWindow;
        firmwareConfirmationWindow fConfirmationWindow;
        /// <summary>
        /// Set to the chosen file's name without its folder when the dialog returns OK.
        /// </summary>
        public string firmwareFileName = "";
        /// <summary>
        /// Set by the worker to the chosen file's length in bytes before the size check.
        /// </summary>
        public long firmwareFileSize = 0;
        writeComplete wCWindow;
        /// <summary>
        /// Handshake between threads. The UI thread sets it true after a confirmation or success
        /// dialog closes, and the worker sleeps in 10 ms steps until it sees true and then clears
        /// it. Volatile makes each write visible to the other thread.
        /// </summary>
        volatile bool progressComplete = false;
        writeFailedWindow wFailWindow;
        invalidFileWindow invalidFileW;
        /// <summary>
        /// Runs the JFFS2 erase and format steps on threads started by btnFormatJFFS2_Click.
        /// </summary>
        readonly JFFS2BackgroundWorker jffs2worker = new JFFS2BackgroundWorker();

        public DiagnosticTools()
        {
            InitializeComponent();
            // Opens the status section at start so it is the section shown first.
            expStatusPanel.IsExpanded = true;
        }

        public void refreshStatusPanel()
        {
            // Shows an empty message first, so each failing read below replaces it with its own
            // error text.
            Globals.DisplayStrings("");

            // The very first call only counts itself and reads nothing from the camera.
            if (startup > 0)
            {
                if (Globals.cameraConnected)
                {
                    // Each read below has its own try block and resets result first, so one
                    // failing query does not stop the others. A call that throws before returning
                    // logs FLR_GENERAL_FAILURE rather than the previous query's code.
                    FLR_RESULT result = FLR_RESULT.FLR_GENERAL_FAILURE;

                    //FPA temperature
                    try
                    {
                        short tempCelcius;
                        // The camera reports the FPA temperature as a whole number of tenths of a
                        // degree.
                        result = Globals.camera0.bosonlookupFPATempDegCx10(out tempCelcius);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonlookupFPATempDegCx10), result);
                        
                        double displayedTemp = tempCelcius;

                        // Converting to double before dividing keeps the fraction: 352 becomes
                        // 35.2 and is shown as "35.2°C", where integer division would give 35.
                        displayedTemp /= 10;

                        lblTfpaCelcius.Content = displayedTemp.ToString() + "°C";
                       
                    }
                    catch (Exception nex)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(nex.Message);
                    }

                    //Software rev
                    result = FLR_RESULT.FLR_GENERAL_FAILURE;

                    try
                    {
                        uint major;
                        uint minor;
                        uint patch;
                        result = Globals.camera0.bosonGetSoftwareRev(out major, out minor, out patch);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetSoftwareRev), result);

                        // Shown as major.minor.patch; for example, 3, 0 and 12 give "3.0.12".
                        lblSoftwareRev.Content = major.ToString() + "." + minor.ToString() + "." + patch.ToString();
                    }
                    catch (Exception nex)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(nex.Message);
                    }

                    //Camera PN
                    result = FLR_RESULT.FLR_GENERAL_FAILURE;

                    try
                    {
                        FLR_BOSON_PARTNUMBER_T partNumber = new FLR_BOSON_PARTNUMBER_T();
                        result = Globals.camera0.bosonGetCameraPN(ref partNumber);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetCameraPN), result);
                       
                        var encoding = new ASCIIEncoding();
                        // The part number arrives as a fixed-size byte buffer, and decoding it as
                        // ASCII keeps any trailing NUL padding.
                        string str = encoding.GetString(partNumber.value);
                        
                        // Keeping only the text before the first NUL drops the padding, so bytes
                        // for "AB" followed by zeros show as "AB".
                        string[] split = str.Split('\0');
                        lblCameraProductNumber.Content = split[0];
                    }
                    catch (Exception nex)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(nex.Message);
                    }

                    //Camera SN
                    result = FLR_RESULT.FLR_GENERAL_FAILURE;

                    try
                    {
                        uint serialNumber;
                        result = Globals.camera0.bosonGetCameraSN(out serialNumber);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetCameraSN), result);

                        lblCameraSerialNumber.Content = serialNumber.ToString();

                    }
                    catch (Exception nex)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(nex.Message);
                    }
                }
                else
                {
                    // Shown on every call after the first while no camera is connected.
                    Globals.DisplayStrings("Camera not connected!");
                }
            }
            else
            {
                startup++;
            }
        }

        public void refreshOverTempPanel()
        {
            Globals.DisplayStrings("");

            if (startup > 0)
            {
                if (Globals.cameraConnected)
                {
                    // All six reads share one try block, so the first failure skips the rest and
                    // leaves their text boxes showing whatever they held before.
                    FLR_RESULT result = FLR_RESULT.FLR_GENERAL_FAILURE;

                    try
                    {
                        ushort overTempEvent;
                        result = Globals.camera0.bosonGetOverTempEventOccurred(out overTempEvent);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetOverTempEventOccurred), result);

                        txtOverTempStatus.Text = overTempEvent.ToString();

                        double threshold;
                        result = Globals.camera0.bosonGetOverTempThreshold(out threshold);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetOverTempThreshold), result);

                        txtOverTempThreshold.Text = threshold.ToString();

                        // myriadTemp and lowPowerMode are passed by ref, so each is seeded with an
                        // earlier reading before the call fills it.
                        double myriadTemp = threshold;
                        result = Globals.camera0.bosonGetMyriadTemp(ref myriadTemp);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetMyriadTemp), result);

                        txtMyriadTemp.Text = myriadTemp.ToString();

                        ushort lowPowerMode = overTempEvent;
                        result = Globals.camera0.bosonGetLowPowerMode(ref lowPowerMode);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetLowPowerMode), result);

                        txtLowPowerModeStatus.Text = lowPowerMode.ToString();

                        // The over-temperature flag is read a second time after the other queries,
                        // and its value replaces the one shown at the start of the block.
                        result = Globals.camera0.bosonGetOverTempEventOccurred(out overTempEvent);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetOverTempEventOccurred), result);

                        txtOverTempStatus.Text = overTempEvent.ToString();

                        uint count;
                        result = Globals.camera0.bosonGetOverTempEventCounter(out count);

                        Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetOverTempEventCounter), result);

                        txtOverTempCounter.Text = count.ToString();
                    }
                    catch (Exception nex)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(nex.Message);
                    }
                }
                else
                {
                    Globals.DisplayStrings("Camera not connected!");
                }
            }
        }

        /// <summary>
        /// Opening any expander collapses the other two. The status and over-temperature sections
        /// re-read the camera each time they open, and the diagnostic section does not.
        /// </summary>
        private void expStatusPanel_Expanded(object sender, RoutedEventArgs e)
        {
            txtStatusPanel.Foreground = Brushes.White;
            expDiagnosticCtrl.IsExpanded = false;
            expOverTempCtrl.IsExpanded = false;

            refreshStatusPanel();
        }

        /// <summary>
        /// Opens the button section; unlike the other two sections, it reads nothing from the
        /// camera.
        /// </summary>
        private void expDiagnosticCtrl_Expanded(object sender, RoutedEventArgs e)
        {
            txtDiagnosticCtrl.Foreground = Brushes.White;
            expStatusPanel.IsExpanded = false;
            expOverTempCtrl.IsExpanded = false;
        }

        /// <summary>
        /// Re-reads the over-temperature values each time this section opens.
        /// </summary>
        private void expOverTempCtrl_Expanded(object sender, RoutedEventArgs e)
        {
            txtOverTempCtrl.Foreground = Brushes.White;
            expDiagnosticCtrl.IsExpanded = false;
            expStatusPanel.IsExpanded = false;
            refreshOverTempPanel();
        }

        /// <summary>
        /// Hovering greys the header text only while its section is collapsed, and leaving always
        /// sets it back to white.
        /// </summary>
        private void expStatusPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!expStatusPanel.IsExpanded)
            {
                txtStatusPanel.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127));
            }
        }

        private void expStatusPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtStatusPanel.Foreground = Brushes.White;
        }

        /// <summary>
        /// The diagnostic header follows the same hover rule.
        /// </summary>
        private void expDiagnosticCtrl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!expDiagnosticCtrl.IsExpanded)
            {
                txtDiagnosticCtrl.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127));
            }
        }

        private void expDiagnosticCtrl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtDiagnosticCtrl.Foreground = Brushes.White;
        }

        /// <summary>
        /// The over-temperature header follows the same hover rule.
        /// </summary>
        private void expOverTempCtrl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!expOverTempCtrl.IsExpanded)
            {
                txtOverTempCtrl.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127));
            }
        }

        private void expOverTempCtrl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtOverTempCtrl.Foreground = Brushes.White;
        }

        /// <summary>
        /// Reboots the camera and then resets the connection display to its disconnected state.
        /// Nothing happens if no camera is marked connected.
        /// </summary>
        private void btnRebootCamera_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                // On an OS with major version 6 or lower, the main window's port check is stopped
                // before the reboot is sent.
                if (Environment.OSVersion.Version.Major <= 6)
                {
                    var mw = Application.Current.MainWindow as MainWindow;
                    mw.stop_check_port();
                }

                // Only IOException is caught here and is reported as the camera having already
                // gone away. The UI reset below also runs in that case.
                try
                {
                    Globals.camera0.bosonReboot();
                }
                catch (System.IO.IOException)
                {
                    Globals.DisplayStrings("Camera already disconnected!");
                }

                ((MainWindow)Application.Current.MainWindow).imgVideo.Source = null;

                // After the reboot, the port list is enabled and its selection cleared, so the
                // user must pick a port again to reconnect.
                Globals.disconnectCamera_UI_Thread();
                Globals.anchorPane.BosonConnectionStatus.Text = "DISCONNECTED";
                Globals.anchorPane.BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(255, 247, 165, 0));
                Globals.anchorPane.comboPortNums.IsEnabled = true;
                Globals.anchorPane.comboPortNums.SelectedIndex = -1;

                Globals.cameraConnected = false;
            }
           
        }

        // The order of expander tabs:
        // Diagnostic Control
        // Sensor Temp/Revision
        // OverTemp Control

        private void btnUploadFirmware_Click(object sender, RoutedEventArgs e)
        {                                
            // Ignores the click while an upload is still running on the worker.
            if (!(worker.IsBusy))
            {
                if (!(Globals.cameraConnected))
                {
                    Globals.DisplayStrings("Camera not connected!");
                }
                else
                {
                    string filePath = "";
                    System.Windows.Forms.DialogResult result;
                    bool resultOK = false;


                    // Configure open file dialog box
                    System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

                    // Shows the file dialog again until the path contains ".fpld" or the user
                    // cancels. Contains is a substring test, so a path such as "x.fpld.bak" is
                    // also accepted. Any result other than OK or Cancel simply shows the dialog
                    // again.
                    while (!filePath.Contains(".fpld"))
                    {
                        // Show open file dialog box
                        result = dlg.ShowDialog();

                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            filePath = dlg.FileName;
                            firmwareFileName = dlg.SafeFileName;
                            resultOK = true;
                        }
                        if (result == System.Windows.Forms.DialogResult.Cancel)
                        {
                            resultOK = false;
                            break;
                        }
                    }

                    // Only an OK with a matching path starts the worker.
                    if (resultOK)
                    {
                        // Lets loadNewFlash run its body once for this click; the worker clears
                        // the flag at once.
                        Globals.triggeredByButton = true;

                        // Clears the per-run dialog locks so this run's confirmation, progress and
                        // success windows can each open once.
                        Globals.flashBeginningLock = false;
                        Globals.flashSuccessLock = false;
                        Globals.firmwareConfirmationLock = false;

                        // Removing the handler before adding it keeps exactly one attached,
                        // however many times the button is clicked. The two events below use the
                        // same pattern.
                        worker.DoWork -= loadNewFlash;
                        worker.DoWork += loadNewFlash;

                        worker.WorkerSupportsCancellation = true;
                        // ReportProgress throws unless this is true, and the worker reports every
                        // stage through it.
                        worker.WorkerReportsProgress = true;

                        // The file path reaches loadNewFlash as e.Argument.
                        worker.RunWorkerAsync(filePath);

                        worker.ProgressChanged -= Worker_ProgressChanged;
                        worker.ProgressChanged += Worker_ProgressChanged;
                        worker.RunWorkerCompleted -= Worker_RunWorkerComplete;
                        worker.RunWorkerCompleted += Worker_RunWorkerComplete;
                    }
                }
            }
        }

        void Worker_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {     
            // Disposes the shared worker after every run, whatever the outcome.
            worker.Dispose();
        }

        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the thread that started the worker, here the UI thread, so windows can be
            // opened. ShowDialog blocks this handler but keeps pumping messages, so later progress
            // codes are handled in a nested loop while a dialog is open.
            if (e.ProgressPercentage == (int)FlashStatus.confirmationWindow)
            {
                if (!Globals.firmwareConfirmationLock)
                {
                    // Ensure this block is not repeatedly accessed.
                    Globals.firmwareConfirmationLock = true;

                    // Use a bool lock to make backgroundworker wait for response from MainWindow thread.
                    progressComplete = false;

                    // Open confirmation window asking if user wants to flash new firmware.
                    fConfirmationWindow = new firmwareConfirmationWindow();

                    // Each dialog is placed 200 units down and 380 units right of the main
                    // window's top-left corner.
                    fConfirmationWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                    fConfirmationWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;

                    fConfirmationWindow.ShowDialog();

                    // Set only after the dialog closes, which releases the worker's wait loop.
                    progressComplete = true;
                }
            }

            if (e.ProgressPercentage == (int)FlashStatus.beginFlash)
            {
                // The progress window stays open through the whole write. The worker's endFlash
                // code, handled in the nested message loop, closes it.
                if (!Globals.flashBeginningLock)
                {
                    // Ensure this block is not repeatedly accessed.
                    Globals.flashBeginningLock = true;

                    cUpgradeWindow = new currentlyUpgradingWindow();
                    cUpgradeWindow.DisplayString = "Updating Software....";

                    cUpgradeWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                    cUpgradeWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;                    

                    cUpgradeWindow.ShowDialog();
                }
            }

            if (e.ProgressPercentage == (int)FlashStatus.endFlash)
            {
                // Closes the window opened for beginFlash. Both failure paths and the success path
                // report endFlash before their final code.
                cUpgradeWindow.Close(); 
            }

            // Uses the same handshake as the confirmation step: the worker waits until the
            // write-complete dialog is closed before it asks for a reboot.
            if (e.ProgressPercentage == (int)FlashStatus.flashSuccess)
            {
                if (!Globals.flashSuccessLock)
                {
                    Globals.flashSuccessLock = true;

                    // Use a bool lock to make backgroundworker wait for response from MainWindow thread.
                    progressComplete = false;

                    wCWindow = new writeComplete();

                    wCWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                    wCWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;

                    wCWindow.ShowDialog();

                    progressComplete = true;
                }
            }

            // The reboot is requested only if the camera is still marked connected.
            if (e.ProgressPercentage == (int)FlashStatus.rebootCamera)
            {
                if (Globals.cameraConnected)
                {
                    Globals.plannedReboot();
                }
            }
            // Shows the invalid-file window; the worker has already finished its work when it
            // reports this code.
            if (e.ProgressPercentage == (int)FlashStatus.wrongFileChosen)
            {
                invalidFileW = new invalidFileWindow();
                invalidFileW.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                invalidFileW.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;

                invalidFileW.ShowDialog();
            }
            if (e.ProgressPercentage == (int)FlashStatus.writeFail)
            {
                wFailWindow = new writeFailedWindow();
                wFailWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                wFailWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;

                wFailWindow.ShowDialog();

                // Only the confirmation lock is reopened after a failed write; the next button
                // click clears the other locks.
                Globals.firmwareConfirmationLock = false;
            }
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls itself except the progress window
        /// update; every other UI step goes through ReportProgress. On an erase or write failure it
        /// returns early without a reboot.
        /// </summary>
        void loadNewFlash(object sender, DoWorkEventArgs e)
        {
            uint totalFlashSize = 0;
            bool properFile = false;
            // Both the erase and the write target this flash location with the FILE memory type.
            FLR_MEM_LOCATION_E location = FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_FLASH;
            FLR_RESULT result = FLR_RESULT.FLR_GENERAL_FAILURE;


            if (Globals.triggeredByButton)
            {
                // Cleared at once, so another run of this handler without a new click does
                // nothing.
                Globals.triggeredByButton = false;

                //GET FLASH SIZE FROM CAMERA
                try
                {
                    result = Globals.camera0.memGetFlashSize(location, out totalFlashSize);
                    Globals.checkResultRaiseException(nameof(Globals.camera0.memGetFlashSize), result);
                }
                catch (Exception nex)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(nex.Message);
                }

                // PREPARE GLOBAL VARIABLES FOR WRITE
                byte[] dataToWrite = new byte[totalFlashSize];
                string filePath = (string)e.Argument;
                StreamReader sr = new StreamReader(filePath);
                FileStream fileStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // The file's length decides validity, the read size and how many chunks are
                // written below.
                FileInfo info = new FileInfo(filePath);

                firmwareFileSize = info.Length;

                #region Check valid file
                // A file exactly the size of the flash is accepted, an empty file is not. If
                // memGetFlashSize failed, totalFlashSize is still 0, so no file passes.
                if (info.Length > 0 && info.Length <= totalFlashSize)
                {
                    properFile = true;
                }
                else
                {
                    properFile = false;
                }
                #endregion

                if (properFile)
                {
                    #region Update FW Upgrade Confirmation form
                    // Asks the UI thread to show the confirmation dialog, then sleeps in 10 ms
                    // steps until that dialog has closed.
                    worker.ReportProgress((int)FlashStatus.confirmationWindow);

                    while (!progressComplete) { Thread.Sleep(10); }

                    // Reset flag for future use.
                    progressComplete = false;
                    #endregion

                    // Read only after the wait above has ended.
                    if (userConfirmation)
                    {
                        worker.ReportProgress((int)FlashStatus.beginFlash);

                        //ERASE OLD FIRMWARE
                        result = FLR_RESULT.FLR_GENERAL_FAILURE;

                        // Tries the erase up to five times, 2 s apart, and stops at the first
                        // attempt that does not throw. If all five fail, nothing is written.
                        for (int j = 0; j < 5; j++)
                        {
                            try
                            {
                                result = Globals.camera0.memEraseFlash(location, (byte)Boson.Camera.FLR_MEM_TYPE_E.FILE);
                                // A filesystem-full result or result code 306 is turned into an
                                // exception, so that attempt counts as failed and is retried like
                                // any other.
                                if (result == FLR_RESULT.FLR_EEPROM_FILESYSTEM_FULL || (int)result == 306)
                                {
                                    throw new System.Exception();
                                }
                                Globals.checkResultRaiseException(nameof(Globals.camera0.memEraseFlash), result);

                            }
                            catch (System.Exception nex)
                            {
                                Console.WriteLine(@"Erase Flash attept {0}: {1}", (j + 1), result);
                                Globals.DisplayStrings(nex.Message);
                                Thread.Sleep(2000);
                                continue;
                            }
                            // Reached only when an attempt did not throw.
                            break;
                        }
                        // Checks the last attempt's code. After five failed attempts, the run ends
                        // with endFlash and then writeFail, and nothing is written.
                        if (result != FLR_RESULT.FLR_OK)
                        {
                            worker.ReportProgress((int)FlashStatus.endFlash);
                            worker.ReportProgress((int)FlashStatus.writeFail);
                            return;
                        }
                        //read the file into the byte[]
                        fileStream.Read(dataToWrite, 0, Convert.ToInt32(info.Length));

                        fileStream.Close();
                        sr.Close();

                        //WRITING TO FLASH
                        ushort maxchunksize = Globals.camera0.MaxMemoryChunk;

                        // Rounded up, so the chunks cover the whole flash. For example, 10000 / 256
                        // gives 40 chunks, the last one 16 bytes.
                        uint numberOfChunks = (uint)((totalFlashSize + maxchunksize - 1) / maxchunksize);
                        // The file length, not the flash size, limits how much is copied and
                        // written.
                        int dataToWriteLen = Convert.ToInt32(info.Length);

                        // Stays numberOfChunks when the file reaches into the last chunk.
                        int lastChunkIndex = (int)numberOfChunks;

                        // Holds one buffer per chunk. Each buffer is allocated at full chunk size
                        // even when the file fills only part of it.
                        byte[][] chunkArray = new byte[numberOfChunks][];

                        for (int i = 0; i < numberOfChunks; i++)
                        {
                            chunkArray[i] = new byte[maxchunksize];

                            int LengthToWrite = 0;
                            // A full chunk is copied while more than one chunk of file remains,
                            // then the tail of the file, and the first chunk with no file data
                            // marks the end. For example, a 600-byte file with 256-byte chunks
                            // gives 256, 256 and 88 bytes, and i = 3 sets lastChunkIndex to 3.
                            if (dataToWriteLen - i * maxchunksize > maxchunksize)
                            {
                                LengthToWrite = maxchunksize;
                            }
                            else if (dataToWriteLen - i * maxchunksize > 0)
                            {
                                LengthToWrite = (ushort)(dataToWriteLen - i * maxchunksize);
                            }
                            else
                            {
                                // A 512-byte file with 256-byte chunks stops at i = 2, since 512 -
                                // 2 * 256 is 0, so exactly two chunks are written.
                                lastChunkIndex = i;
                                break;
                            }

                            for (int j = 0; j < LengthToWrite; j++)
                            {
                                chunkArray[i][j] = dataToWrite[i * maxchunksize + j];
                            }
                        }
                        uint dest = 0;

                        // Writes only the chunks that hold file data; the rest of the erased flash
                        // is left unwritten.
                        for (int i = 0; i < lastChunkIndex; i++)
                        {
                            // Uses integer division: with 3 chunks the level is 100 at every step,
                            // and with 2000 chunks it starts at 80 and reaches 100 only for the
                            // last 99 chunks.
                            int progLevel = 100 - ((lastChunkIndex - i) / 100);

                            ushort chunksize;
                            // Uses the same split as the copy loop, so each write sends exactly
                            // the bytes copied into its buffer.
                            if (dataToWriteLen - i * maxchunksize > maxchunksize)
                            {
                                chunksize = maxchunksize;
                            }
                            else
                            {
                                chunksize = Convert.ToUInt16(dataToWriteLen - i * maxchunksize);
                            }

                            try
                            {
                                result = Globals.camera0.memWriteFlash(location, (byte)Boson.Camera.FLR_MEM_TYPE_E.FILE, dest, chunksize, chunkArray[i]);
                                // The progress window is updated before the result is checked, so
                                // a failing chunk still moves the bar.
                                cUpgradeWindow.UpdateProgressValue(progLevel);
                                Globals.checkResultRaiseException(nameof(Globals.camera0.memWriteFlash), result);
                                // dest advances by the bytes just written, so chunks land back to
                                // back from address 0; in the 600-byte example they land at 0, 256
                                // and 512.
                                dest += chunksize;
                            }
                            catch
                            {
                                // Any failed chunk ends the worker here. flashSuccess and
                                // rebootCamera are not reported on this path.
                                worker.ReportProgress((int)FlashStatus.endFlash);
                                worker.ReportProgress((int)FlashStatus.writeFail);
                                return;
                            }
                        }

                        // Reached only after every chunk succeeded.
                        worker.ReportProgress((int)FlashStatus.endFlash);
                        worker.ReportProgress((int)FlashStatus.flashSuccess);

                        #region Reboot Camera
                        // Use a bool lock to make backgroundworker wait for response from MainWindow thread.
                        while (!progressComplete) { Thread.Sleep(10); }

                        // Reset flag for future use.
                        progressComplete = false;

                        // Sent only after the write-complete dialog has closed.
                        worker.ReportProgress((int)FlashStatus.rebootCamera);
                        #endregion
                    }
                    else if (!userConfirmation)
                    {
                        // Should never get in here...
                        return;
                    }
                }
                else
                {
                    // Reported when the file is empty or larger than the flash, or when the flash
                    // size could not be read; the flash is not touched.
                    worker.ReportProgress((int)FlashStatus.wrongFileChosen);
                }
            }
        }

        /// <summary>
        /// Stage codes passed as ProgressPercentage. They are message identifiers, not percentages,
        /// and must stay distinct so Worker_ProgressChanged can tell them apart.
        /// </summary>
        private enum FlashStatus
        {
            confirmationWindow = 1,
            beginFlash = 2,
            endFlash = 3,
            flashSuccess = 4,
            rebootCamera = 5,
            wrongFileChosen = 6,
            writeFail = 7
        }

        private void btnOverTempStatsRefresh_Click(object sender, RoutedEventArgs e)
        {
            refreshOverTempPanel();
        }

        private void btnFormatJFFS2_Click(object sender, RoutedEventArgs e)
        {
            // This local window shadows the cUpgradeWindow field, so a JFFS2 run never touches the
            // firmware flow's progress window.
            currentlyUpgradingWindow cUpgradeWindow = new currentlyUpgradingWindow();
            if (!Globals.cameraConnected)
            {
                Globals.DisplayStrings("Camera not connected!");
            }
            else
            {                              
                FLR_RESULT result = FLR_RESULT.FLR_GENERAL_FAILURE;
                uint major = 0;
                uint minor = 0;
                uint patch = 0;

                try
                {                    
                    // The revision is read only so it can be logged if the JFFS2 state query
                    // fails.
                    result = Globals.camera0.bosonGetSoftwareRev(out major, out minor, out patch);
                    Globals.checkResultRaiseException(nameof(Globals.camera0.bosonGetSoftwareRev), result);
                }
                catch (Exception nex)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(nex.Message);
                }
                
                FLR_JFFS2_STATE_E state = FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_NOT_CONFIGURED;
                // Any failure reading the state shows an upgrade hint and ends the click.
                try
                {
                    result = Globals.camera0.jffs2GetState(ref state);
                    Globals.checkResultRaiseException(nameof(Globals.camera0.jffs2GetState), result);
                }
                catch (Exception nex)
                {
                    Console.WriteLine("Error: " + result);
                    Console.WriteLine("     : " + nex.Message);
                    Console.WriteLine("     : sw rev {0}.{1}.{2}", major, minor, patch);
                    Globals.DisplayStrings("Camera not configured for JFFS2, please upgrade to R2 or newer");
                    return;
                }
                // Does nothing while a firmware upload is running.
                if (!(worker.IsBusy))
                {
                    switch (state)
                    {
                        // Every state other than FORMATTED, including NOT_CONFIGURED, takes the
                        // erase path.
                        default:
                        case FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_NOT_CONFIGURED:
                            cUpgradeWindow.DisplayString = "Erasing Old JFFS2....";

                            cUpgradeWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                            cUpgradeWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;
                            
                            // Setup hands the progress window to the worker before the thread
                            // starts. The dialog is shown on the UI thread while the erase runs on
                            // its own thread.
                            jffs2worker.Setup(cUpgradeWindow);
                            Thread thEraseOld = new Thread(jffs2worker.EraseJFFS2);
                            thEraseOld.Start();
                            cUpgradeWindow.ShowProgressDialog();

                            // The message and planned reboot follow ShowProgressDialog. After an
                            // erase, the user must reconnect and press Format again to reach the
                            // format path.
                            Globals.DisplayStrings("Camera Rebooted, Reconnect and Press Format again.");
                            Globals.plannedReboot();
                            break;
                        // A camera already in the FORMATTED state is formatted and then rebooted.
                        case FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_FORMATTED:
                            cUpgradeWindow.DisplayString = "Formatting JFFS2....";

                            cUpgradeWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                            cUpgradeWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;
                            
                            jffs2worker.Setup(cUpgradeWindow);
                            Thread thFormat = new Thread(jffs2worker.FormatJFFS2);
                            thFormat.Start();
                            cUpgradeWindow.ShowProgressDialog();

                            Globals.DisplayStrings("Camera Rebooted, JFFS2 Formatted.");
                            Globals.plannedReboot();
                            break;
                    }
                }
            }
        }
    }
}
