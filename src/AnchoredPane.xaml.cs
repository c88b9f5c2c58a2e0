/*
 * Runs a WPF panel that connects to a camera over a serial port and drives recording, snapshots,
 * flat-field correction, freeze and zoom. Choosing a port initializes Globals.camera0 and then
 * reads the colour LUT, freeze, zoom and frame-rate settings into the controls. Zoom and
 * frame-rate errors other than an OTP-not-programmed result abort the connection. Recording and
 * snapshots branch on Globals.imgAppear.isIR16. IR16 sources write TIFF files through IR16Capture,
 * while UVC frames are rerouted from the preview handler into frameQueue, which a BackgroundWorker
 * drains into an AVIWriter. Camera results go through Globals.checkResultRaiseException, and
 * handlers catch the exception and show it with Globals.DisplayStrings.
 */
using Accord.Video;
using Accord.Video.DirectShow;
using Accord.Video.VFW;
using IR16Filters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;


namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for AnchoredPane.xaml
    /// </summary>
    public partial class AnchoredPane : UserControl
    {
        /// <summary>
        /// Filled on the UI thread by the delegate that Cam_RecordFilm posts, and emptied by
        /// Cam_AddFrame on the worker thread. Both sides lock on the queue object itself, and
        /// stopUVCVideoDump takes the same lock to close the writer. Each startUVCVideoDump creates
        /// a new queue.
        /// </summary>
        public Queue<Bitmap> frameQueue;
        public string pattern = @"[(]\bCOM\d+\b[)]";
        private string[] portNames;
        /// <summary>
        /// Decides whether a failed connection shows the port-busy dialog. The outer catch of
        /// comboPortNums_SelectionChanged flips it on every failure.
        /// </summary>
        bool actualChange = true;
        public FilterInfoCollection LocalWebCamsCollection;
        portBusyWindow busyWindow;
        mediaSettingsWindow mediaSettings;
        /// <summary>
        /// Last zoom value the camera accepted. Text-box edits that cannot be parsed fall back to
        /// it.
        /// </summary>
        uint globalZoomVal;
        /// <summary>
        /// Refreshed from the camera before each zoom write, so only the zoom member changes and
        /// the other members are sent back as they were read.
        /// </summary>
        Boson.Camera.FLR_SCALER_ZOOM_PARAMS_T zoomParams;

        #region video recording variables
        /// <summary>
        /// Frame size passed to AVIWriter.Open for every UVC recording, whatever size the camera
        /// delivers.
        /// </summary>
        int width = 640;
        int height = 512;
        public string vidPath = "";
        public string vidFileName = "";
        public int fps = 0;
        /// <summary>
        /// Read from the camera on connect and only compared against 10 to choose the frame-rate
        /// labels.
        /// </summary>
        public uint nominalFrameRate = 0;
        public int quality = -1;
        public string videoCodec = "wmv3";
        public int bitRate = 2000000;
        AVIWriter writer;
        /// <summary>
        /// True while idle, so the next capture click starts a recording; false while a recording
        /// runs, so the next click stops it.
        /// </summary>
        bool startVideoCapture = true;
        /// <summary>
        /// File name, without folder, chosen for the current recording.
        /// </summary>
        public string savedVidString = "";
        videoSavedWindow vsWindow;
        /// <summary>
        /// Runs Cam_AddFrame during a UVC recording and is cancelled by stopUVCVideoDump.
        /// </summary>
        readonly BackgroundWorker videoAddFramer = new BackgroundWorker();
        #endregion

        #region snapshot variables
        readonly BackgroundWorker snapshotWorker = new BackgroundWorker();
        public BitmapImage bi;
        /// <summary>
        /// Set to 1 by each snapshot click and cleared by the DoWork handler that saves the shot.
        /// Both handlers skip their work while it is 0.
        /// </summary>
        int snapThreadFlag = 0;
        public string snapPath = "";
        public string snapFileName = "";
        public string savedSnapshotFileName = "";
        snapshotSavedWindow ssWindow;
        BitmapImage localImage = new BitmapImage();
        /// <summary>
        /// Reset to 1 by each snapshot click so only the first progress report after that click
        /// opens the saved dialog.
        /// </summary>
        int progressFlag = 1;

        #endregion

        invalidValueWindow badValPopup;

        #region users defined functions

        /// <summary>
        /// Requires the parentheses: "USB Serial Device (COM3)" matches, while a bare "COM3" does
        /// not.
        /// </summary>
        public static bool containsComPort(string text)
        {
            Regex rgx = new Regex(@"[(]\bCOM\d+\b[)]");
            return rgx.IsMatch(text);
        }
        public void windows10LoadPortDevices()
        {
            // Appends without clearing, so a refresh must remove the old items first, as
            // btnConnectionReset_Click does.
            portNames = SerialPort.GetPortNames();

            for (int i = 0; i < portNames.Length; i++)
            {
                comboPortNums.Items.Add(portNames[i]);
            }
        }

        #endregion

        #region UI Elements Events

        public AnchoredPane()
        {
            // Must run first because it creates comboPortNums, which the port list is loaded into.
            InitializeComponent();
            windows10LoadPortDevices();
            // Both handlers run on every RunWorkerAsync, in this order. Each checks the argument
            // type, so only one saves a file. takeSnapshot returns early on an IR16Capture
            // argument without clearing snapThreadFlag, which is what lets takeSnapshotIR16 still
            // see 1.
            snapshotWorker.DoWork += takeSnapshot;
            snapshotWorker.DoWork += takeSnapshotIR16;
        }

        private void comboPortNums_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_GENERIC_NOT_SUPPORTED;
            Boson.Camera.FLR_ENABLE_E state;
            uint maxZoom = 0;
            // Index -1 comes from the code itself clearing the selection, here and in the reset
            // handlers, so those changes never try to connect.
            if (comboPortNums.SelectedIndex != -1)
            {
                try
                {
                    // Set before any camera call. The outer catch sets it back to false if any
                    // step below throws out of this try.
                    Globals.cameraConnected = true;
                    Globals.camera0.Initialize(comboPortNums.SelectedValue.ToString(), 921600);
                    Globals.enableUsbVideo();
                    Globals.selectDefaultAgcMode();
                    Globals.connectedPort = comboPortNums.SelectedValue.ToString();
                    // Only on OS major version 6 or lower does the main window run check_port.
                    // btnConnectionReset_Click calls stop_check_port under the same test.
                    if (Environment.OSVersion.Version.Major <= 6)
                    {
                        MainWindow main = (MainWindow)Application.Current.MainWindow;
                        main.check_port();
                    }
                    // A failed LUT enable is only reported; the connection goes on.
                    try
                    {
                        res = Globals.camera0.colorLutSetControl(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                        Globals.checkResultRaiseException("colorLutSetControl", res);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + res + " : " + ex.Message);
                        Globals.DisplayStrings("Camera does not support colorLut");
                    }
                    BosonConnectionStatus.Text = "CONNECTED";
                    Globals.DisplayStrings("");
                    BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0x95, 0xc5, 0x30));
                    comboPortNums.IsEnabled = false;
                    // This disabled default stays in place if the read below fails, so the box
                    // then ends up unchecked.
                    state = Boson.Camera.FLR_ENABLE_E.FLR_DISABLE;
                    try
                    {
                        res = Globals.camera0.sysctrlGetFreezeState(out state);
                        Globals.checkResultRaiseException("sysctrlGetFreezeState", res);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + res);
                        Globals.DisplayStrings(ex.Message);
                    }
                    // When IsChecked changes, checkBox_Checked or checkBox_Unchecked runs and
                    // writes the same freeze state back to the camera.
                    if (state == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                        checkBox.IsChecked = true;
                    else
                        checkBox.IsChecked = false;

                    res = Globals.camera0.scalerGetMaxZoom(ref maxZoom);
                    try
                    {
                        Globals.checkResultRaiseException("scalerGetMaxZoom", res);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + res + " : " + ex.Message);
                        // An OTP-not-programmed result is treated as no zoom support: maxZoom
                        // stays 0, so the slider maximum becomes 0. Any other error is rethrown to
                        // the outer catch, which marks the camera disconnected.
                        if ((int)Boson.Camera.FLR_RESULT.FLR_OTP_NOT_PROGRAMMED == (int)res)
                        {
                            Globals.DisplayStrings("Camera does not support eZoom");
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                    // A change to the slider value raises sliderZoom_ValueChanged, which sends
                    // that value back to the camera.
                    sliderZoom.Maximum = maxZoom;
                    res = Globals.camera0.scalerGetZoom(ref zoomParams);
                    try
                    {
                        Globals.checkResultRaiseException("scalerGetZoom", res);
                        sliderZoom.Value = zoomParams.zoom;
                        globalZoomVal = zoomParams.zoom;
                        txtZoomValue.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        // On failure the slider and stored zoom drop to 0 and typed zoom entry is
                        // disabled.
                        sliderZoom.Value = 0;
                        globalZoomVal = 0;
                        txtZoomValue.IsEnabled = false;
                        Console.WriteLine("Error: " + res + " : " + ex.Message);
                        if ((int)Boson.Camera.FLR_RESULT.FLR_OTP_NOT_PROGRAMMED == (int)res)
                        {
                            Globals.DisplayStrings("Camera does not support eZoom");
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                    res = Globals.camera0.sysctrlGetCameraFrameRate(ref nominalFrameRate);
                    try
                    {
                        Globals.checkResultRaiseException("sysctrlGetCameraFrameRate", res);
                        // Chooses the labels of the averaging radio buttons. A reported rate of 60
                        // gives "60FPS"/"30FPS", while 9 gives "8.6FPS"/"7.5FPS".
                        if (nominalFrameRate > 10)
                        {
                            Globals.medSettings.radioAvgOff.Content = "60FPS";
                            Globals.medSettings.radioAvgOn.Content = "30FPS";
                        }
                        else
                        {
                            Globals.medSettings.radioAvgOff.Content = "8.6FPS";
                            Globals.medSettings.radioAvgOn.Content = "7.5FPS";
                        }
                        Globals.medSettings.refreshMediaSettings();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + res + " : " + ex.Message);
                        if ((int)Boson.Camera.FLR_RESULT.FLR_OTP_NOT_PROGRAMMED == (int)res)
                        {
                            Globals.DisplayStrings("Camera does not support variable framerate");
                        }
                        else
                        {
                            throw ex;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Reached by the initialization failure or by a rethrown zoom or frame-rate
                    // error. Controls already set to the connected look earlier are not changed
                    // here.
                    Globals.cameraConnected = false;

                    // On a failure with the flag true, the dialog is shown, the flag goes false
                    // and the selection is cleared; that clearing re-raises this handler with
                    // index -1, which does nothing. The next failure only sets the flag back to
                    // true, so the dialog appears on alternate failures.
                    if (actualChange)
                    {
                        busyWindow = new portBusyWindow();

                        // Places the dialog at a fixed offset from the main window's top-left
                        // corner.
                        busyWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 540;
                        busyWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 920;
                        busyWindow.ShowDialog();
                        

                        actualChange = false;
                        comboPortNums.SelectedIndex = -1;
                    }
                    else
                    {
                        actualChange = true;
                    }
                    Globals.DisplayStrings(ex.Message);

                }
            }
        }

        public void connStatusDisconn()
        {
            if (!comboPortNums.IsEnabled)
            {
                comboPortNums.IsEnabled = true;
            }
            // Clearing the selection re-raises SelectionChanged with index -1, which skips the
            // connect logic.
            comboPortNums.SelectedIndex = -1;

            BosonConnectionStatus.Text = "DISCONNECTED";
            BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf7, 0xa5, 0x00));
            Console.WriteLine("hit this function");

        }



        //Define BitmapImage2Bitmap
        public Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            // Encodes the WPF image as BMP in memory and decodes it with GDI+.
            MemoryStream ms = new MemoryStream();
            BitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            encoder.Save(ms);
            Bitmap bitmap = new Bitmap(ms);
            // A GDI+ Bitmap built from a stream needs that stream for its whole lifetime. So a
            // copy detached from it is made before the first bitmap and the stream are disposed.
            Bitmap copy = new Bitmap(bitmap);
            bitmap.Dispose();
            ms.Dispose();

            return copy;
        }

        private void btnStartVideoCapture_Click(object sender, RoutedEventArgs e)
        {
            ImageAppearance img = Globals.imgAppear;
            // A usable source is either a UVC webcam or an IR16 capture, matching the current
            // isIR16 mode.
            bool uvcGood = (img.isIR16 == false) && (img.LocalWebCam != null);
            bool ir16Good = img.isIR16 && (img.LocalIR16Webcam != null);
            if (ir16Good || uvcGood)
            {
                // Without both a folder and a name, the click only opens the media settings dialog
                // and records nothing.
                if (vidPath == "" || vidFileName == "")
                {
                    mediaSettings = new mediaSettingsWindow();

                    mediaSettings.Top = ((MainWindow)Application.Current.MainWindow).Top + 50;
                    mediaSettings.Left = ((MainWindow)Application.Current.MainWindow).Left + 800;
                    mediaSettings.ShowDialog();
                }
                else
                {
                    if (startVideoCapture)
                    {
                        //disable webcam selection
                        Globals.imgAppear.switchUSBVideoEnabled.IsEnabled = false;
                        // LockIR16vsUVC and the disabled controls keep the source type fixed, so
                        // the stop branch below picks the same path as the start.
                        Globals.imgAppear.LockIR16vsUVC = true;
                        Globals.imgAppear.comboDeviceList.IsEnabled = false;
                        bool isIR16 = Globals.imgAppear.isIR16;
                        if (isIR16)
                        {
                            startIR16VideoDump();
                        }
                        else
                        {
                            startUVCVideoDump();
                        }
                    }
                    else if (startVideoCapture == false && vidPath != "" & vidFileName != "")
                    {
                        // Source type is read again here. Because of the lock set at start, it
                        // matches the type the recording started with.
                        bool isIR16 = Globals.imgAppear.isIR16;
                        if (isIR16)
                        {
                            stopIR16VideoDump();
                        }
                        else
                        {
                            stopUVCVideoDump();
                        }
                        //enable webcam selection
                        Globals.imgAppear.switchUSBVideoEnabled.IsEnabled = true;
                        Globals.imgAppear.LockIR16vsUVC = false;
                        Globals.imgAppear.comboDeviceList.IsEnabled = true;
                    }
                }
            }


        }
        private void startIR16VideoDump()
        {
            IR16Capture cam = Globals.imgAppear.LocalIR16Webcam;
            if (cam == null)
            {
                return;
            }
            // Numbering starts at 2 so the first duplicate is named name_2.tiff.
            int vidNumStart = 2;
            string path;
            if (!File.Exists(vidPath + "\\" + vidFileName + @".tiff"))
            {
                savedVidString = vidFileName + @".tiff";
                path = vidPath + @"\" + savedVidString;
            }
            else
            {
                // Finds the first free suffix: with clip.tiff and clip_2.tiff present, the loop
                // stops at 3 and the file becomes clip_3.tiff.
                while (File.Exists(vidPath + "\\" + vidFileName + @".tiff") & File.Exists(vidPath + "\\" + vidFileName + @"_" + vidNumStart.ToString() + @".tiff"))
                {
                    vidNumStart++;
                }
                savedVidString = vidFileName + @"_" + vidNumStart.ToString() + @".tiff";
                path = vidPath + @"\" + savedVidString;
            }
            // On failure, startVideoCapture stays true and the button text is unchanged, so the
            // next click starts again.
            if (cam.StartWriting(path) == false)
            {
                //some error occurred - don't change video capture state
                //and return immediately
                return;
            }
            startVideoCapture = false;
            txtVidCapture.Text = "STOP Video \nCapture";
        }
        private void stopIR16VideoDump()
        {
            IR16Capture cam = Globals.imgAppear.LocalIR16Webcam;
            if (cam == null)
            {
                return;
            }
            // StopWriting runs before the dialog. The state and button text reset only after the
            // modal dialog closes.
            cam.StopWriting();
            //Make Video Save PopUp window
            vsWindow = new videoSavedWindow();

            vsWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
            vsWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 500;
            vsWindow.ShowDialog();
            startVideoCapture = true;
            txtVidCapture.Text = "START Video \nCapture";
        }
        private void startUVCVideoDump()
        {

            // A new writer is made per recording; stopUVCVideoDump closes it.
            writer = new AVIWriter();
            try
            {
                int vidNumStart = 2;
                // Creates an AVI video and takes frames from camera.
                if (!File.Exists(vidPath + "\\" + vidFileName + @".avi"))
                {
                    savedVidString = vidFileName + @".avi";
                    // Codec, frame rate and quality come from the public fields at the moment
                    // recording starts.
                    writer.Codec = videoCodec;
                    writer.FrameRate = fps;
                    writer.Quality = quality;
                    writer.Open(vidPath + @"\" + savedVidString, width, height);

                }
                else
                {
                    // Same numbering as the TIFF path: with clip.avi and clip_2.avi present, the
                    // file becomes clip_3.avi.
                    while (File.Exists(vidPath + "\\" + vidFileName + @".avi") & File.Exists(vidPath + "\\" + vidFileName + @"_" + vidNumStart.ToString() + @".avi"))
                    {
                        vidNumStart++;
                    }
                    savedVidString = vidFileName + @"_" + vidNumStart.ToString() + @".avi";
                    writer.Codec = videoCodec;
                    writer.FrameRate = fps;
                    writer.Quality = quality;
                    writer.Open(vidPath + @"\" + savedVidString, width, height);
                }
            }
            catch (Exception ex)
            {
                // Returning here skips the handler swap and the worker start, and leaves
                // startVideoCapture true.
                Console.WriteLine("Error: " + ex);
                Globals.DisplayStrings(ex.Message);
                // A failed open leaves the state idle, records nothing and frees webcam selection.
                Globals.imgAppear.switchUSBVideoEnabled.IsEnabled = true;
                Globals.imgAppear.LockIR16vsUVC = false;
                Globals.imgAppear.comboDeviceList.IsEnabled = true;
                return;
            }
            // The preview handler is swapped for Cam_RecordFilm, which both records and keeps the
            // preview updated.
            Globals.imgAppear.LocalWebCam.NewFrame -= Globals.imgAppear.Cam_NewFrame;
            Globals.imgAppear.LocalWebCam.NewFrame += Cam_RecordFilm;
            // Assigned after Cam_RecordFilm is attached. That handler's enqueue is posted to the
            // dispatcher, and the dispatcher cannot run it until this UI-thread method returns, by
            // which point the new queue exists.
            frameQueue = new Queue<System.Drawing.Bitmap>();
            // Subscribed on every start. stopUVCVideoDump removes it only when the worker is still
            // busy.
            videoAddFramer.DoWork += Cam_AddFrame;
            videoAddFramer.WorkerSupportsCancellation = true;
            videoAddFramer.WorkerReportsProgress = true;
            videoAddFramer.RunWorkerAsync();
            startVideoCapture = false;
            txtVidCapture.Text = "STOP Video \nCapture";
        }
        private void stopUVCVideoDump()
        {

            // Detached first so no new frames reach the queue while it drains.
            Globals.imgAppear.LocalWebCam.NewFrame -= Cam_RecordFilm;
            if (videoAddFramer.IsBusy)
            {
                videoAddFramer.DoWork -= Cam_AddFrame;
                videoAddFramer.CancelAsync();
            }

            // Spins on the UI thread until the worker has written every queued frame.
            while (frameQueue.Count > 0)
            {
            }
            // The lock waits for the worker's last AddFrame before the writer is closed.
            lock (frameQueue)
            {
                writer.Close();
            }
            // Restores the preview handler that startUVCVideoDump removed.
            Globals.imgAppear.LocalWebCam.NewFrame += Globals.imgAppear.Cam_NewFrame;
            //Make Video Save PopUp window
            vsWindow = new videoSavedWindow();

            vsWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
            vsWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 500;
            vsWindow.ShowDialog();
            startVideoCapture = true;
            txtVidCapture.Text = "START Video \nCapture";
        }

        /// <summary>
        /// Runs on the thread that raises NewFrame, so UI work and queue access are posted through
        /// the Dispatcher.
        /// </summary>
        public void Cam_RecordFilm(object sender, NewFrameEventArgs eventArgs)
        {
            try
            {
                // The frame is cloned because eventArgs.Frame belongs to the video source.
                System.Drawing.Image bmp = (Bitmap)eventArgs.Frame.Clone();
                MemoryStream strm = new MemoryStream();
                bmp.Save(strm, ImageFormat.Bmp);
                bmp.Dispose();
                strm.Seek(0, SeekOrigin.Begin);
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = strm;
                bi.EndInit();
                // Freezing makes the image usable on the UI thread even though it was built on
                // this thread.
                bi.Freeze();
                // A separate Bitmap goes to the writer, so the queued frame and the preview image
                // never share an object.
                Bitmap frameBitmap = BitmapImage2Bitmap(bi);
                // Enqueuing on the UI thread keeps frames in arrival order. The lock keeps it
                // apart from the worker's dequeue and from the close in stopUVCVideoDump.
                Dispatcher.BeginInvoke((ThreadStart)delegate ()
                {
                    try
                    {
                        lock (frameQueue)
                        {
                            frameQueue.Enqueue(frameBitmap);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex);
                        Globals.DisplayStrings(ex.Message);
                    }
                });
                // Shows the same frame in the main window, taking the place of the preview handler
                // while recording.
                Dispatcher.BeginInvoke((ThreadStart)delegate ()
                {
                    try
                    {
                        MainWindow main = (MainWindow)Application.Current.MainWindow;
                        main.imgVideo.Source = bi;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex);
                        Globals.DisplayStrings(ex.Message);
                    }
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Runs until cancellation is requested and the queue is empty, and writes queued frames
        /// to the AVI in the order they were enqueued. Queue and writer are used under a lock on
        /// frameQueue.
        /// </summary>
        private void Cam_AddFrame(object sender, DoWorkEventArgs e)
        {

            while (true)
            {

                // Exits only when cancellation is pending and the queue is empty, so frames queued
                // before the stop are still written.
                if (videoAddFramer.CancellationPending && frameQueue.Count == 0)
                {
                    return;
                }
                while (frameQueue.Count > 0)
                {
                    try
                    {
                        lock (frameQueue)
                        {
                            // Count was read outside the lock, so it is checked again before
                            // dequeuing.
                            if (frameQueue.Count > 0)
                            {
                                // Add the frame to the AVI file
                                using (Bitmap frame = frameQueue.Dequeue())
                                {
                                    // The using block disposes each bitmap after AddFrame returns,
                                    // so every queued frame is freed once written.
                                    writer.AddFrame(frame);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex);
                        Globals.DisplayStrings(ex.Message);
                    }
                }
            }
        }
        private void btnTakeSnapShot_Click(object sender, RoutedEventArgs e)
        {
            ImageAppearance img = Globals.imgAppear;
            bool uvcGood = (img.isIR16 == false) && (img.LocalWebCam != null);
            bool ir16Good = img.isIR16 && (img.LocalIR16Webcam != null);
            if (ir16Good || uvcGood)
            {
                // Arms the DoWork handlers and lets this click's first progress report open the
                // dialog.
                snapThreadFlag = 1;
                progressFlag = 1;
                if (snapPath == "" || snapFileName == "")
                {
                    mediaSettings = new mediaSettingsWindow();

                    mediaSettings.Top = ((MainWindow)Application.Current.MainWindow).Top + 120;
                    mediaSettings.Left = ((MainWindow)Application.Current.MainWindow).Left + 800;
                    mediaSettings.ShowDialog();
                }
                else
                {
                    //We have a path, take snapshot
                    if (uvcGood)
                    {
                        // The UVC path saves the image currently shown in the main window. The
                        // IR16 path passes the capture object, and the argument type picks the
                        // DoWork handler.
                        localImage = (BitmapImage)((MainWindow)Application.Current.MainWindow).imgVideo.Source;
                        snapshotWorker.WorkerSupportsCancellation = true;
                        snapshotWorker.WorkerReportsProgress = true;
                        snapshotWorker.RunWorkerAsync(localImage);
                    }
                    else
                    {
                        snapshotWorker.WorkerSupportsCancellation = true;
                        snapshotWorker.WorkerReportsProgress = true;
                        snapshotWorker.RunWorkerAsync(img.LocalIR16Webcam);
                    }
                    // However many times this handler is attached, progressFlag limits the dialog
                    // to the first call after each click.
                    snapshotWorker.ProgressChanged += SnapShotWorker_ProgressChanged;
                }
            }
        }
        private void SnapShotWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged is raised on the UI thread because the worker was started there, so
            // the dialog can be created here directly.
            if (progressFlag == 1)
            {
                if (e.ProgressPercentage == 1)
                {
                    ssWindow = new snapshotSavedWindow();

                    ssWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                    ssWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 500;
                    ssWindow.ShowDialog();
                }
            }
            progressFlag = 0; //Just so we don't run this progresschange event again.
        }
        private void takeSnapshot(Object sender, DoWorkEventArgs e)
        {
            if (snapThreadFlag == 1)
            {
                if (!(e.Argument is BitmapImage))
                {
                    return;
                }
                BitmapImage img2bmp = (BitmapImage)e.Argument;
                // The image is converted to a GDI+ Bitmap because it is saved with the
                // System.Drawing JPEG encoder.
                Bitmap saveImage = BitmapImage2Bitmap(img2bmp);
                int snapNumStart = 2;
                string imgType = ".jpeg";
                if (!File.Exists(snapPath + "\\" + snapFileName + imgType))
                {
                    savedSnapshotFileName = snapFileName + imgType;
                    saveImage.Save(snapPath + "\\" + snapFileName + imgType, System.Drawing.Imaging.ImageFormat.Jpeg);

                    // Progress value 1 is the only value SnapShotWorker_ProgressChanged acts on.
                    snapshotWorker.ReportProgress(1);
                }
                else
                {
                    // With snap.jpeg and snap_2.jpeg present, the loop stops at 3 and the shot is
                    // saved as snap_3.jpeg.
                    while (File.Exists(snapPath + "\\" + snapFileName + imgType) & File.Exists(snapPath + "\\" + snapFileName + "_" + snapNumStart.ToString() + imgType))
                    {
                        snapNumStart++;
                    }
                    savedSnapshotFileName = snapFileName + "_" + snapNumStart.ToString() + imgType;
                    saveImage.Save(snapPath + "\\" + savedSnapshotFileName, System.Drawing.Imaging.ImageFormat.Jpeg);

                    snapshotWorker.ReportProgress(1);
                }
                saveImage.Dispose();
            }
            // Cleared even when nothing was saved because the flag was already 0.
            snapThreadFlag = 0;
        }
        private void takeSnapshotIR16(Object sender, DoWorkEventArgs e)
        {
            if (snapThreadFlag == 1)
            {
                if (!(e.Argument is IR16Capture))
                {
                    return;
                }
                IR16Capture cam = (IR16Capture)e.Argument;
                int snapNumStart = 2;
                string imgType = ".tiff";
                if (!File.Exists(snapPath + "\\" + snapFileName + imgType))
                {
                    savedSnapshotFileName = snapFileName + imgType;
                    // IR16Capture.Snapshot writes the file itself; this handler only picks the
                    // name.
                    cam.Snapshot(snapPath + "\\" + savedSnapshotFileName);
                    snapshotWorker.ReportProgress(1);
                }
                else
                {
                    // Unlike the JPEG path, there is no underscore: with snap.tiff and snap2.tiff
                    // present, the file becomes snap3.tiff.
                    while (File.Exists(snapPath + "\\" + snapFileName + imgType) & File.Exists(snapPath + "\\" + snapFileName + snapNumStart.ToString() + imgType))
                    {
                        snapNumStart++;
                    }
                    savedSnapshotFileName = snapFileName + snapNumStart.ToString() + imgType;
                    cam.Snapshot(snapPath + "\\" + savedSnapshotFileName);
                    snapshotWorker.ReportProgress(1);
                }
            }
            // Clearing the flag here is what leaves a later handler nothing to do.
            snapThreadFlag = 0;
        }

        private void btnPerformFFC_Click(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_GENERIC_NOT_SUPPORTED;
            if (Globals.cameraConnected)
            {

                try
                {
                    // The result is checked only when the camera is flagged as connected;
                    // otherwise a message is shown.
                    res = Globals.camera0.bosonRunFFC();
                    Globals.checkResultRaiseException("bosonRunFFC", res);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + res);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        private static bool IsTextAllowed(String text)
        {
            // Allows only digits, '.' and '-': "-1.5" passes, "12a" fails. An empty string passes
            // because nothing matches.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches anything that is not a digit, '.' or '-'
            return !regex.IsMatch(text);
        }

        private void errorCheck(string currText, System.Windows.Controls.TextBox regularText, double minParam, double maxParam, Slider currSlider)
        {
            try
            {
                // Text that passes the character check can still fail to convert, such as "" or
                // "1.2.3". The FormatException lands in the catch and is only reported.
                bool textAllowed = IsTextAllowed(regularText.Text);
                if (textAllowed)
                {
                    // Setting the slider first routes the value to the camera through
                    // sliderZoom_ValueChanged before any clamping.
                    currSlider.Value = Convert.ToDouble(regularText.Text);
                    currText = regularText.Text;
                }
                else
                {
                    // Rejected text is replaced with the caller's last good value before the modal
                    // popup opens.
                    regularText.Text = currText;
                    badValPopup = new invalidValueWindow();

                    badValPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                }
                // Clamps the text after the slider update: with max 48, "60" becomes "48". The
                // text change then sets the slider again through txtZoomValue_TextChanged.
                if (Convert.ToDouble(regularText.Text) > maxParam)
                {
                    regularText.Text = maxParam.ToString();
                }
                if (Convert.ToDouble(regularText.Text) < minParam)
                {
                    regularText.Text = minParam.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(ex.Message);
            }
        }
        private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_GENERIC_NOT_SUPPORTED;
            if (Globals.cameraConnected)
            {

                try
                {
                    // Read-modify-write: the current parameters are read so only the zoom member
                    // is replaced.
                    res = Globals.camera0.scalerGetZoom(ref zoomParams);
                    Globals.checkResultRaiseException("scalerGetZoom", res);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + res);
                    Globals.DisplayStrings(ex.Message);
                }
                // Convert.ToUInt32 rounds to nearest, ties to even: 12.5 gives 12 and 13.5 gives
                // 14.
                zoomParams.zoom = Convert.ToUInt32(sliderZoom.Value);
                try
                {
                    res = Globals.camera0.scalerSetZoom(zoomParams);
                    Globals.checkResultRaiseException("scalerSetZoom", res);
                    // Setting the text raises txtZoomValue_TextChanged, which sets the slider to
                    // this same value. Because the slider raises ValueChanged only on an actual
                    // change, the round trip ends there.
                    txtZoomValue.Text = zoomParams.zoom.ToString();
                    globalZoomVal = zoomParams.zoom;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + res);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        private void txtZoomValue_LostFocus(object sender, RoutedEventArgs e)
        {
            // The 0 to 48 bounds are fixed here, while the slider's own maximum came from the
            // camera at connect time.
            errorCheck(globalZoomVal.ToString(), txtZoomValue, 0, 48, sliderZoom);
        }

        private void txtZoomValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text that is not a whole number, such as "2.5" or "", throws, and the slider
                // returns to the last accepted zoom.
                sliderZoom.Value = Convert.ToUInt32(txtZoomValue.Text);
            }
            catch
            {
                sliderZoom.Value = globalZoomVal;
            }
        }


        private void btnConnectionReset_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                // Mirrors the connect handler, which starts check_port under the same OS version
                // test.
                if (Environment.OSVersion.Version.Major <= 6)
                {
                    MainWindow main = (MainWindow)Application.Current.MainWindow;
                    main.stop_check_port();
                }
                MainWindow main1 = (MainWindow)Application.Current.MainWindow;
                main1.imgVideo.Source = null;
                Globals.cameraConnected = false;
                Globals.disconnectCamera_UI_Thread();
                BosonConnectionStatus.Text = "DISCONNECTED";
                BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf7, 0xa5, 0x00));
                comboPortNums.IsEnabled = true;
                comboPortNums.SelectedIndex = -1;
                Globals.cameraConnected = false;
                Globals.DisplayStrings("");
            }
            // Runs whether or not a camera was connected: the video device list and the port list
            // are both rebuilt from scratch.
            while (Globals.imgAppear.comboDeviceList.Items.Count > 0)
            {
                Globals.imgAppear.comboDeviceList.Items.RemoveAt(0);
            }
            // Lists DirectShow video input devices again; only their names go into the combo box.
            Globals.imgAppear.LocalWebCamsCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            for (int i = 0; i < Globals.imgAppear.LocalWebCamsCollection.Count; i++)
            {
                Globals.imgAppear.comboDeviceList.Items.Add(Globals.imgAppear.LocalWebCamsCollection[i].Name);
            }
            // Emptying the items drops the selection to -1, which the selection handler ignores.
            while (comboPortNums.Items.Count > 0)
            {
                comboPortNums.Items.RemoveAt(0);
            }
            windows10LoadPortDevices();
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_GENERIC_NOT_SUPPORTED;
                try
                {
                    // Only reached when the flag is connected. The Checked event also fires when
                    // the connect handler sets the box from the camera, so this writes that state
                    // back.
                    res = Globals.camera0.sysctrlSetFreezeState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("sysctrlSetFreezeState", res);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + res);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_GENERIC_NOT_SUPPORTED;
                try
                {
                    // Same path as checkBox_Checked, writing the disabled freeze state.
                    res = Globals.camera0.sysctrlSetFreezeState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("sysctrlSetFreezeState", res);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + res);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        private void btnCameraReset_Click(object sender, RoutedEventArgs e)
        {
            // Drops the connection before reinitializing on the port still selected in the combo
            // box.
            Globals.cameraConnected = false;
            Globals.disconnectCamera_UI_Thread();
            BosonConnectionStatus.Text = "DISCONNECTED";
            BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf7, 0xa5, 0x00));
            try
            {
                // With no port selected, SelectedValue is null and ToString throws, which the
                // catch reports as a failed reconnect.
                Globals.camera0.Initialize(comboPortNums.SelectedValue.ToString(), 921600);
                // Only the connection is restored here; the setup steps run by the selection
                // handler are not repeated.
                BosonConnectionStatus.Text = "CONNECTED";
                BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0x95, 0xc5, 0x30));
                Globals.cameraConnected = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Couldn't Reconnect to boson");
                BosonConnectionStatus.Text = "DISCONNECTED";
                BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(0xff, 0xf7, 0xa5, 0x00));
                Globals.DisplayStrings(ex.Message);
            }

        }
        #endregion

    }
}
