/*
 * Drives the image appearance panel. It previews a chosen video input device in the main window's
 * imgVideo, and turns the panel's sliders, switches, radios and combo boxes into reads and writes
 * on Globals.camera0. Preview runs down one of two paths: an Accord VideoCaptureDevice for USB
 * video class, or an IR16Capture graph for IR16. Starting either path first stops whichever source
 * is running, and frames from both are encoded to BMP, frozen into a BitmapImage and queued to the
 * UI thread with Dispatcher.BeginInvoke. The four expanders act as an accordion: opening one
 * collapses the others and reloads its own controls from the camera. Most controls write to the
 * camera as soon as they change, while text boxes reach the camera only through their sliders via
 * errorCheck, and the counters startup, startupRadioButtons and orientStartup make the first call
 * of their handlers skip part or all of its work.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Accord.Video.DirectShow;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for imageAppearance.xaml
    /// </summary>
    public partial class ImageAppearance : UserControl
    {

        public enum agcMode
        {
            equalization,
            linear
        }

        public agcMode currentAgcMode { get; set; }

        /// <summary>
        /// Both dialogs are created anew each time they are opened; each field only keeps the most
        /// recent one.
        /// </summary>
        regionOfInterest roiWindowPopup;
        invalidValueWindow badValPopup;

        /// <summary>
        /// Filled once in the constructor. comboDeviceList receives the device names in exactly
        /// this order and nothing else, so both preview paths use the combo's SelectedIndex
        /// directly as an index into this collection. Adding, removing or sorting combo items would
        /// break that mapping.
        /// </summary>
        public FilterInfoCollection LocalWebCamsCollection;

        /// <summary>
        /// True when the IR16 radio is checked. Writing it puts the two radios in opposite states,
        /// and the radio that becomes checked raises its Checked event. startIR16Preview relies on
        /// this to move the UI back to USB video class after a failed start.
        /// </summary>
        public bool isIR16
        {
            get
            {
                // IsChecked is a nullable bool so that three-state buttons can be indeterminate;
                // that null state is read as false.
                bool? temp = radioIr16mode.IsChecked;
                return (temp == null) ? false : (bool) temp;
            }
            set
            {
                // While either radio has not been created, the write is dropped without notice, so
                // the getter can then disagree with the value just written.
                if(radioIr16mode != null && radioUsbVideoClass != null)
                {
                    if (value)
                    {
                        radioIr16mode.IsChecked = true;
                        radioUsbVideoClass.IsChecked = false;
                    }
                    else
                    {
                        radioIr16mode.IsChecked = false;
                        radioUsbVideoClass.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reports locked only when both radios exist and both are disabled; a single disabled
        /// radio reads as unlocked. Writing true disables both radios so the mode cannot be
        /// switched, and writing false enables them. Either write is ignored while a radio is null.
        /// </summary>
        public bool LockIR16vsUVC
        {
            get 
            { 
                return radioIr16mode != null && radioUsbVideoClass != null && radioIr16mode.IsEnabled == false && radioUsbVideoClass.IsEnabled == false ;
            }
            set
            {
                if (radioUsbVideoClass != null && radioIr16mode != null)
                {
                    radioUsbVideoClass.IsEnabled = !value;
                    radioIr16mode.IsEnabled = !value;
                }
            }
        }

        /// <summary>
        /// Warning dialog, recreated and shown modally each time the IR16 radio is checked.
        /// </summary>
        ir16Warning irWindow;

        /// <summary>
        /// Text for lblCurrentColor, copied there only when updateColorLabel runs.
        /// refreshUsbVidCtrls writes the label directly and leaves this field as it is.
        /// </summary>
        public string currentColor;

        /// <summary>
        /// The running IR16 capture, or null when none is running. Both preview paths and the video
        /// switch's Unchecked handler stop and tear it down before dropping the reference.
        /// </summary>
        private IR16Filters.IR16Capture m_localIR16Webcam = null;

        public IR16Filters.IR16Capture LocalIR16Webcam
        {
            get { return m_localIR16Webcam; }
        }

        /// <summary>
        /// Counts Checked events of the USB video class radio. The first one leaves the quality
        /// radios in Globals.medSettings alone; later ones re-enable them.
        /// </summary>
        private int startupRadioButtons = 0;
        /// <summary>
        /// While this is 0, refreshUsbVidCtrls reads nothing from the camera and only increments
        /// it. Its first call therefore does nothing else, and every later call performs the reads.
        /// </summary>
        private int startup = 0;
        /// <summary>
        /// The first orientation selection change, which the constructor's SelectedIndex = 0 can
        /// raise, only increments this counter; later changes apply a transform.
        /// </summary>
        private int orientStartup = 0;
        /// <summary>
        /// Last accepted text of each AGC text box. GotFocus and the slider handlers update these
        /// fields, and errorCheck receives one of them as the text to restore when a box holds
        /// characters other than digits, dots and minus signs.
        /// </summary>
        string txtCurrLinearPercentage = "20";
        string txtCurrOutlierCut = "5";
        string txtCurrDampingFactor = "90";
        string txtCurrGamma = "1";
        string txtCurrMaximumGain = "1.6";
        string txtCurrDetailHeadRoom = "10";
        string txtCurrPercentPerBin = "8";
        string txtCurrD2br = "1.0";
        string txtCurrSigmaR = "5000";

        string def_eq_OutlierCut = "0";
        string def_eq_MaximumGain = "1.38";
        string def_eq_DampingFactor = "85";
        string def_eq_Gamma = ".97";
        string def_eq_PercentPerBin = "7";
        string def_eq_LinearPercentage = "20";
        string def_eq_DetailHeadRoom = "12";
        string def_eq_D2br = "0.95";
        string def_eq_SigmaR = "5000";
        /// <summary>
        /// Chooses whether this preset turns the entropy switch, and the camera's entropy use, on
        /// or off.
        /// </summary>
        bool def_eq_EntropyEnable = true;

        /// <summary>
        /// Linear preset written by setToLinearMode. The values are stored in the same string form
        /// and parsed the same way as the equalization values above.
        /// </summary>
        string def_lin_OutlierCut = "5";
        string def_lin_MaximumGain = "1.6";
        string def_lin_DampingFactor = "90";
        string def_lin_Gamma = "1.0";
        string def_lin_PercentPerBin = "6";
        string def_lin_LinearPercentage = "100";
        string def_lin_DetailHeadRoom = "0";
        string def_lin_D2br = "0";
        string def_lin_SigmaR = "1";
        bool def_lin_EntropyEnable = false;

        /// <summary>
        /// Builds the controls, opens the USB video section, selects the first orientation entry,
        /// lists the video input devices and unlocks the mode radios. No preview starts here,
        /// because no device is selected yet; one starts only when a device is picked in
        /// comboDeviceList.
        /// </summary>
        public ImageAppearance()
        {
            InitializeComponent();
            
            // Start

            expUsbVideoControls.IsExpanded = true;

            // Orientation entry 0. The first SelectionChanged this may raise is absorbed by
            // orientStartup, so the image transform is left alone.
            comboUsbImgOrientationMode.SelectedIndex = 0;

            // Enumerates the DirectShow video capture devices present at this moment. A device
            // plugged in later is not listed until a new ImageAppearance is built.
            LocalWebCamsCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            // Listing all available video sources 
            for (int i = 0; i < LocalWebCamsCollection.Count; i++)
            {
                comboDeviceList.Items.Add(LocalWebCamsCollection[i].Name);
            }

            // Enables both mode radios, so the user can choose between USB video class and IR16.
            LockIR16vsUVC = false;

        }

        /// <summary>
        /// Starts the USB video class preview for the device selected in comboDeviceList. It first
        /// tears down any IR16 graph and any earlier VideoCaptureDevice, detaching Cam_NewFrame so
        /// the old source stops painting, then opens the device by its moniker string. Callers must
        /// make sure SelectedIndex is not -1, since it indexes LocalWebCamsCollection directly.
        /// </summary>
        private void startUVCPreview()
        {
            if (m_localIR16Webcam != null)
            {
                // StopGraph comes before TeardownGraph; every shutdown path in this class uses
                // that order.
                m_localIR16Webcam.StopGraph();
                m_localIR16Webcam.TeardownGraph();
                m_localIR16Webcam = null;
            }

            if (LocalWebCam != null)
            {
                // SignalToStop asks the capture thread to end and returns without waiting.
                // Detaching the handler right after keeps further frames from reaching
                // Cam_NewFrame.
                LocalWebCam.SignalToStop();
                // A new delegate for the same instance method compares equal to the subscribed
                // one, so this removes the existing subscription.
                LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(Cam_NewFrame);
                LocalWebCam = null;

            }

            // comboDeviceList indices follow LocalWebCamsCollection order, as filled in the
            // constructor.
            LocalWebCam = new VideoCaptureDevice(LocalWebCamsCollection[comboDeviceList.SelectedIndex].MonikerString);
            // Subscribed before Start, so the handler is in place for the first frame.
            LocalWebCam.NewFrame += new Accord.Video.NewFrameEventHandler(Cam_NewFrame);

            // start the video source

            LocalWebCam.Start();
        }

        /// <summary>
        /// Starts the IR16 preview for the selected device. It stops and detaches the USB video
        /// source, stops and tears down any old IR16 graph, then builds a fresh IR16Capture with
        /// IR16_NewFrame as its frame callback. If setup or run fails, the capture is dropped and
        /// isIR16 is set to false, which checks the USB video class radio. Callers must read isIR16
        /// again afterwards to learn which mode actually holds.
        /// </summary>
        private void startIR16Preview()
        {
            if (LocalWebCam != null)
            {
                // Here the old USB source is stopped with Stop rather than SignalToStop before its
                // frame handler is detached.
                LocalWebCam.Stop();
                LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(Cam_NewFrame);
                LocalWebCam = null;

            }


            // IR image
            if (m_localIR16Webcam != null)
            {
                m_localIR16Webcam.StopGraph();
                m_localIR16Webcam.TeardownGraph();
                m_localIR16Webcam = null;
            }

            // A new capture object is made for each start; nothing carries over from a previous
            // graph.
            m_localIR16Webcam = new IR16Filters.IR16Capture();


            // Same index mapping as in startUVCPreview; the graph identifies the device by its
            // moniker string.
            string monikerName = LocalWebCamsCollection[comboDeviceList.SelectedIndex].MonikerString;

            // The graph delivers its frames to IR16_NewFrame through this delegate.
            IR16Filters.NewIR16FrameEvent d = new IR16Filters.NewIR16FrameEvent(IR16_NewFrame);

            // When SetupGraph returns false there is no graph to tear down, so the reference is
            // simply dropped.
            if (this.m_localIR16Webcam.SetupGraph(d, monikerName) == false)
            {

                m_localIR16Webcam = null;
                // Writing false checks radioUsbVideoClass, and that radio's Checked handler can
                // then start a USB video preview of the same device.
                isIR16 = false; // reverse UI

                return;
            }

            // Setup has already succeeded at this point, so a failed RunGraph must also tear the
            // graph down before the reference is dropped.
            if (this.m_localIR16Webcam.RunGraph() == false)
            {
                this.m_localIR16Webcam.TeardownGraph();
                m_localIR16Webcam = null;
                isIR16 = false; // reverse UI
                
            }

        }

        /// <summary>
        /// Restarts preview whenever a device is chosen, on the path the mode radios select. Index
        /// -1, which the video switch sets when turned off, starts nothing.
        /// </summary>
        private void comboDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboDeviceList.SelectedIndex != -1)
            {
                if (isIR16)
                {
                    startIR16Preview();
                }
                else
                {
                    startUVCPreview();
                }
            }

        }

        /// <summary>
        /// Frame handler for the USB video class path, run on the capture thread. It copies the
        /// frame, encodes the copy as BMP into a MemoryStream, loads that into a BitmapImage and
        /// freezes it, then queues an update of the main window's imgVideo on the UI thread. Any
        /// failure drops only that one frame; the error is logged and shown through
        /// Globals.DisplayStrings.
        /// </summary>
        public void Cam_NewFrame(object sender, Accord.Video.NewFrameEventArgs eventArgs)
        {
            try
            {
                // eventArgs.Frame belongs to the video source, so a clone is encoded instead. The
                // clone is disposed as soon as its bytes are in the stream.
                System.Drawing.Image img = ((System.Drawing.Bitmap)eventArgs.Frame.Clone());

                MemoryStream ms = new MemoryStream();
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                img.Dispose();
                // Rewinds to the start; without this, BitmapImage would begin reading at the end
                // of the stream and find no image.
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                bi.BeginInit();

                bi.StreamSource = ms;
                bi.EndInit();

                // A frozen BitmapImage can be used on threads other than the one that made it,
                // which lets the UI thread take it from the capture thread.
                bi.Freeze();

                // BeginInvoke queues the update and returns, so the capture thread never waits for
                // the UI thread.
                this.Dispatcher.BeginInvoke(
                       new System.Threading.ThreadStart(delegate
                       {
                           try
                           {
                               // As in IR16_NewFrame, a frame queued before the switch was turned
                               // off sees the -1 selection and does not repaint the cleared image.
                               if (comboDeviceList.SelectedIndex != -1)
                               {
                                   // Application.Current.MainWindow must be a MainWindow; if it is
                                   // not, the cast throws and the catch below reports it.
                                   MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

                                   mainWindow.imgVideo.Source = bi;
                               }

                           }
                           catch (Exception e)
                           {
                               Console.WriteLine("Error: " + e.ToString());
                               Globals.DisplayStrings(e.Message);
                           }
                       }));

            }
            catch (Exception e)
            {
                // Errors from cloning, encoding or loading land here, outside the queued delegate,
                // and that frame is skipped.
                Console.WriteLine(e);
                Globals.DisplayStrings(e.Message);
            }
        }

        /// <summary>
        /// Frame callback for the IR16 path. It works like Cam_NewFrame but encodes the given
        /// bitmap directly, with no clone and no dispose. Its errors, both here and in the queued
        /// delegate, go only to the console and are not shown through Globals.DisplayStrings.
        /// </summary>
        public void IR16_NewFrame(System.Drawing.Bitmap img)
        {
            try
            {

                MemoryStream ms = new MemoryStream();
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // Rewinds so that BitmapImage decodes from the first byte.
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                System.Windows.Media.Imaging.BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage();
                bi.BeginInit();

                bi.StreamSource = ms;
                bi.EndInit();

                // Frozen for the same cross-thread reason as in Cam_NewFrame.
                bi.Freeze();

                this.Dispatcher.BeginInvoke(

                        new System.Threading.ThreadStart(delegate
                       {
                           try
                           {
                               if (comboDeviceList.SelectedIndex != -1)
                               {
                                   MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

                                   mainWindow.imgVideo.Source = bi;
                               }


                           }
                           catch (Exception e)
                           {
                               Console.WriteLine("Error: " + e.ToString());
                           }
                       }));


            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// The running USB video class source, or null when none is running. Both preview paths and
        /// the video switch's Unchecked handler clear it after stopping it.
        /// </summary>
        public VideoCaptureDevice LocalWebCam
        {
            get;
            set;
        }

        /// <summary>
        /// Handles a switch to USB video class. It restarts preview on the selected device and,
        /// after the first call, re-enables the Raw and High quality radios of Globals.medSettings,
        /// which radioIr16mode_Checked turns off while IR16 runs.
        /// </summary>
        private void radioUsbVideoClass_Checked(object sender, RoutedEventArgs e)
        {
            // The null check covers a call made before comboDeviceList exists; index -1 means no
            // device has been chosen.
            if (comboDeviceList != null && comboDeviceList.SelectedIndex != -1)
            {
                startUVCPreview();
            }


            // Redundant but this makes it easier to understand the logic here. 
            if (startupRadioButtons == 0)
            {
                //nothing, first app initialization
                startupRadioButtons = 1;
            }
            else
            {
                // Each quality radio is enabled only if it is currently disabled; a radio that is
                // already enabled is left untouched.
                if (!Globals.medSettings.radioQualityRaw.IsEnabled)
                {
                    Globals.medSettings.radioQualityRaw.IsEnabled = true;
                }
                if (!Globals.medSettings.radioQualityHigh.IsEnabled)
                {
                    Globals.medSettings.radioQualityHigh.IsEnabled = true;

                }

            }

        }

        /// <summary>
        /// Handles a switch to IR16. It shows the warning dialog modally, starts IR16 preview for
        /// the selected device, and then turns off the Raw and High quality radios only if IR16 is
        /// still the mode.
        /// </summary>
        private void radioIr16mode_Checked(object sender, RoutedEventArgs e)
        {
            irWindow = new ir16Warning();
            // The dialog is placed at a fixed offset of 420 right and 270 down from the main
            // window's top-left corner.
            irWindow.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
            irWindow.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
            // ShowDialog blocks until the warning is closed, so preview does not switch before the
            // user dismisses it.
            irWindow.ShowDialog();

            if (comboDeviceList != null && comboDeviceList.SelectedIndex != -1)
            {
                startIR16Preview();
            }

            // Turn off RAW settings, unless a failed IR16 start has fallen back to UVC
            if (isIR16 && Globals.medSettings.radioQualityRaw.IsEnabled)
            {
                Globals.medSettings.radioQualityRaw.IsEnabled = false;
            }
            if (isIR16 && Globals.medSettings.radioQualityHigh.IsEnabled)
            {
                Globals.medSettings.radioQualityHigh.IsEnabled = false;

            }
        }

        /// <summary>
        /// Callers set currentColor before calling this; the label shows whatever the field holds
        /// at that moment.
        /// </summary>
        public void updateColorLabel()
        {
            lblCurrentColor.Content = currentColor;
        }

        /// <summary>
        /// Each of the four expander handlers turns its own header white, collapses the other
        /// three, and reloads its section from the camera. Collapsing raises Collapsed rather than
        /// Expanded, so these handlers do not trigger one another.
        /// </summary>
        private void expUsbVideoControls_Expanded(object sender, RoutedEventArgs e)
        {
            txtUsbVidControls.Foreground = Brushes.White;

            expXpVidModeControls.IsExpanded = false;
            expAgcControls.IsExpanded = false;
            expImgAppearAdvanced.IsExpanded = false;

            refreshUsbVidCtrls();
        }

        /// <summary>
        /// Opens the XP video section and loads its frame rate, tap point, analog or CMOS output,
        /// and telemetry controls from the camera.
        /// </summary>
        private void expXpVideoControls_Expanded(object sender, RoutedEventArgs e)
        {
            txtXpVidControls.Foreground = Brushes.White;

            expUsbVideoControls.IsExpanded = false;
            expAgcControls.IsExpanded = false;
            expImgAppearAdvanced.IsExpanded = false;

            refreshXpControls();
        }

        private void expAgcControls_Expanded(object sender, RoutedEventArgs e)
        {
            txtAgcControls.Foreground = Brushes.White;

            expUsbVideoControls.IsExpanded = false;
            expXpVidModeControls.IsExpanded = false;
            expImgAppearAdvanced.IsExpanded = false;

            // Selecting "Current" raises comboAgcMode_SelectionChanged, which only reads the
            // camera's AGC values and writes no defaults. When "Current" is already selected no
            // event fires, so the values are read here.
            if (comboAgcMode.SelectedIndex == 0 && Globals.cameraConnected)
            {
                AgcRefresh();
            }
            comboAgcMode.SelectedIndex = 0;
        }

        /// <summary>
        /// Opens the advanced section and loads its eight enable switches from the camera.
        /// </summary>
        private void expImgAppearAdvanced_Expanded(object sender, RoutedEventArgs e)
        {
            txtImgAppearAdvanced.Foreground = Brushes.White;

            expUsbVideoControls.IsExpanded = false;
            expXpVidModeControls.IsExpanded = false;
            expAgcControls.IsExpanded = false;

            refreshAdvanced();
        }

        /// <summary>
        /// Reads the XP video settings into the XP controls, one setting per try block, so a failed
        /// read leaves only its own control stale while the rest still load. When a radio or combo
        /// is set to a different value here, its change handler runs and writes that same setting
        /// straight back to the camera.
        /// </summary>
        public void refreshXpControls()
        {
            Globals.DisplayStrings("");
            Boson.Camera.FLR_RESULT flr_result;
            if (Globals.cameraConnected)
            {

                //GAO
                Boson.Camera.FLR_ENABLE_E averagerState;

                // Reset before each call, so that if the call throws before returning, the log
                // line in the catch names this result rather than an older one.
                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                try
                {
                    flr_result = Globals.camera0.gaoGetAveragerState(out averagerState);
                    Globals.checkResultRaiseException("gaoGetAveragerState", flr_result);
                    // An enabled averager is shown as 30 fps and a disabled one as 60 fps; the XP
                    // frame-rate radio handlers write the same mapping.
                    if (averagerState == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                    {
                        radioBtnXpFrameRate30.IsChecked = true;
                    }
                    else
                    {
                        radioBtnXpFrameRate60.IsChecked = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }

                //DVO
                Boson.Camera.FLR_DVO_TYPE_E dvoType;

                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                try
                {
                    flr_result = Globals.camera0.dvoGetType(out dvoType);
                    Globals.checkResultRaiseException("dvoGetType", flr_result);
                    // The three DVO types map to combo indices 0, 1 and 2; any other type leaves
                    // the combo where it was.
                    if (dvoType == Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_ACTIVE_CONSOLE)
                    {
                        comboXPVideoTapPoint.SelectedIndex = 0;

                    }
                    else if (dvoType == Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_COLOR4096)
                    {
                        comboXPVideoTapPoint.SelectedIndex = 1;
                    }
                    else if (dvoType == Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_MOD4096)
                    {
                        comboXPVideoTapPoint.SelectedIndex = 2;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }

                //DVO SD
                Boson.Camera.FLR_ENABLE_E analogVideoState;

                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                try
                {
                    flr_result = Globals.camera0.dvoGetAnalogVideoState(out analogVideoState);
                    Globals.checkResultRaiseException("dvoGetAnalogVideoState", flr_result);
                    // Enabled analog video checks the analog radio and disabled checks CMOS; any
                    // other value changes neither.
                    if (analogVideoState == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                    {
                        radioBtnXpVideoAnalogVideo.IsChecked = true;
                    }
                    else if (analogVideoState == Boson.Camera.FLR_ENABLE_E.FLR_DISABLE)
                    {
                        radioBtnXpVideoCmos.IsChecked = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }

                //Telemetry            
                Boson.Camera.FLR_ENABLE_E telemetryState;
                Boson.Camera.FLR_TELEMETRY_LOC_E telemetryLocation;
                Boson.Camera.FLR_TELEMETRY_PACKING_E telemetryPacking;

                try
                {
                    flr_result = Globals.camera0.telemetryGetState(out telemetryState);
                    Globals.checkResultRaiseException("telemetryGetState", flr_result);
                    // Telemetry mode index 0 means off, 1 means top and 2 means bottom. The
                    // location is read only when telemetry is on, and an unrecognised location
                    // leaves the combo unchanged.
                    if (telemetryState == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                    {
                        flr_result = Globals.camera0.telemetryGetLocation(out telemetryLocation);
                        Globals.checkResultRaiseException("telemetryGetLocation", flr_result);
                        if (telemetryLocation == Boson.Camera.FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_TOP)
                        {
                            comboXpTeleMode.SelectedIndex = 1;
                        }
                        else if (telemetryLocation == Boson.Camera.FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_BOTTOM)
                        {
                            comboXpTeleMode.SelectedIndex = 2;
                        }
                    }
                    else
                    {
                        comboXpTeleMode.SelectedIndex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }

                // Packing is read whether or not telemetry is on, so comboXpTelePacking reflects
                // the stored packing even while telemetry is off.
                try
                {
                    flr_result = Globals.camera0.telemetryGetPacking(out telemetryPacking);
                    Globals.checkResultRaiseException("telemetryGetPacking", flr_result);
                    if (telemetryPacking == Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_UNPACKED)
                    {
                        comboXpTelePacking.SelectedIndex = 0;
                    }
                    else if (telemetryPacking == Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_PACKED)
                    {
                        comboXpTelePacking.SelectedIndex = 1;
                    }
                    else if (telemetryPacking == Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_PACKED_7L)
                    {
                        comboXpTelePacking.SelectedIndex = 2;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }

            }
            else
            {
                // With no camera, nothing is read and every XP control keeps its value.
                Globals.DisplayStrings("Camera not connected!");
            }


        }

        public void refreshAgcControls()
        {
            Globals.DisplayStrings("");
            Boson.Camera.FLR_RESULT flr_result;
            if (Globals.cameraConnected)
            {

                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();


                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                try
                {
                    flr_result = Globals.camera0.agcGetROI(ref agcRoi);
                    Globals.checkResultRaiseException("agcGetROI", flr_result);
                    // Nothing yet
                }
                catch
                {
                    Console.WriteLine("Error: " + flr_result);
                }

                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }


        }

        /// <summary>
        /// Loads the USB video section from the camera: the current palette name into
        /// lblCurrentColor, and the averager state into the 30/60 fps radios and
        /// Globals.anchorPane.fps. The first call does none of this and only moves startup from 0
        /// to 1.
        /// </summary>
        public void refreshUsbVidCtrls()
        {
            Globals.DisplayStrings("");
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            Boson.Camera.FLR_ENABLE_E averagerState;
            if (startup > 0)
            {

                // Color LUTS
                Boson.Camera.FLR_COLORLUT_ID_E colorLutId;

                if (Globals.cameraConnected)
                {
                    result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                    try
                    {
                        result = Globals.camera0.colorLutGetId(out colorLutId);
                        Globals.checkResultRaiseException("colorLutGetId", result);
                        // Palette ids outside these ten cases leave the label text as it was.
                        switch (colorLutId)
                        {
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC:
                                lblCurrentColor.Content = "Arctic";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT:
                                lblCurrentColor.Content = "BlackHot";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW:
                                lblCurrentColor.Content = "Glowbow";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE:
                                lblCurrentColor.Content = "GradedFire";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST:
                                lblCurrentColor.Content = "Hottest";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW:
                                lblCurrentColor.Content = "Ironbow";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA:
                                lblCurrentColor.Content = "Lava";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW:
                                lblCurrentColor.Content = "Rainbow";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC:
                                lblCurrentColor.Content = "Rainbow_HC";
                                break;
                            case Boson.Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT:
                                lblCurrentColor.Content = "WhiteHot";
                                break;
                        }

                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(e.Message);
                    }


                }
                else
                {
                    Globals.DisplayStrings("Camera not connected!");
                }

                // gao
                result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
                try
                {
                    result = Globals.camera0.gaoGetAveragerState(out averagerState);
                    Globals.checkResultRaiseException("gaoGetAveragerState", result);
                    // Checking a radio that was not already checked runs its handler first, which
                    // may set fps to 7 or 8 when the nominal frame rate is low. The assignment
                    // that follows then sets fps to 30 or 60.
                    if (averagerState == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                    {
                        radioBtnUsbFrameRate30.IsChecked = true;
                        Globals.anchorPane.fps = 30;
                    }
                    else if (averagerState == Boson.Camera.FLR_ENABLE_E.FLR_DISABLE)
                    {
                        radioBtnUsbFrameRate60.IsChecked = true;
                        Globals.anchorPane.fps = 60;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(e.Message);
                }
            }
            else
            {
                startup = startup + 1;
            }
        }


        /// <summary>
        /// XP 60 fps is written as averager disabled; a failed camera call is logged and shown.
        /// </summary>
        private void radioBtnXpFrameRate60_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                result = Globals.camera0.gaoSetAveragerState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetAveragerState", result);

            }
            catch (Exception f)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(f.Message);
            }
        }

        /// <summary>
        /// XP 30 fps is written as averager enabled.
        /// </summary>
        private void radioBtnXpFrameRate30_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                result = Globals.camera0.gaoSetAveragerState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetAveragerState", result);
            }
            catch (Exception f)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(f.Message);
            }
        }

        /// <summary>
        /// Turning video on only re-enables the device list; preview begins once a device is
        /// selected.
        /// </summary>
        private void switchUSBVideoEnabled_Checked(object sender, RoutedEventArgs e)
        {
            comboDeviceList.IsEnabled = true;

        }

        /// <summary>
        /// Turning video off disables the device list, stops and detaches whichever source is
        /// running, clears the selection, and blanks the main image. Sources are stopped before the
        /// selection is reset, and the image is cleared last, after any queued frame has been made
        /// to see index -1.
        /// </summary>
        private void switchUSBVideoEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            comboDeviceList.IsEnabled = false;

            if (LocalWebCam != null)
            {
                LocalWebCam.SignalToStop();
                LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(Cam_NewFrame);
                // Removing a delegate that is not subscribed does nothing, so this second removal
                // only has an effect if Cam_NewFrame was subscribed twice.
                LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(Cam_NewFrame);
                LocalWebCam = null;

            }

            if (LocalIR16Webcam != null)
            {
                LocalIR16Webcam.StopGraph();
                LocalIR16Webcam.TeardownGraph();
                m_localIR16Webcam = null;
            }


            // Both sources are already stopped at this point. Resetting the selection raises
            // SelectionChanged with -1, which starts nothing, and any frame still queued sees -1
            // and is dropped.
            comboDeviceList.SelectedIndex = -1;


            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;

            // With the source cleared, imgVideo stays empty until a device is selected again.
            mainWindow.imgVideo.Source = null;

        }

        /// <summary>
        /// USB 60 fps: disables the averager, then sets Globals.anchorPane.fps from the nominal
        /// frame rate. A nominal rate of 9 or less gives 8 and anything higher gives 60, so 9 gives
        /// 8 and 10 gives 60. If the camera call fails, the exception skips the fps update
        /// entirely.
        /// </summary>
        private void radioBtnUsbFrameRate60_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                result = Globals.camera0.gaoSetAveragerState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetAveragerState", result);
                uint nomFps = Globals.anchorPane.nominalFrameRate;
                if (nomFps <= 9)
                {
                    //very low frame rate
                    Globals.anchorPane.fps = 8;
                }
                else
                {
                    Globals.anchorPane.fps = 60;

                }
            }
            catch (Exception f)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(f.Message);
            }
        }

        /// <summary>
        /// USB 30 fps: enables the averager, then sets fps to 7 when the nominal rate is 9 or less
        /// and to 30 otherwise. A nominal 5 gives 7, a nominal 30 gives 30, and a failed camera
        /// call leaves fps unchanged.
        /// </summary>
        private void radioBtnUsbFrameRate30_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                result = Globals.camera0.gaoSetAveragerState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetAveragerState", result);
                uint nomFps = Globals.anchorPane.nominalFrameRate;
                if (nomFps <= 9)
                {
                    //very low frame rate.
                    Globals.anchorPane.fps = 7;
                }
                else
                {
                    Globals.anchorPane.fps = 30;

                }
            }
            catch (Exception f)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(f.Message);
            }
        }

        /// <summary>
        /// Applies the chosen orientation to the main window's imgVideo as a render transform about
        /// the point (320, 256); nothing is sent to the camera. The blocks are tested in order with
        /// Contains, so "Horizontal and Vertical Flipped" also matches "Vertical Flipped" and then
        /// has that scale replaced by the 180 degree rotation of the last block. That block must
        /// stay last for this to hold.
        /// </summary>
        private void comboUsbImgOrientationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing involves the API. Manipulating the picture frame itself. 

            if (orientStartup == 0)
            {
                //nothing, first app initialization
                orientStartup = orientStartup + 1;
            }
            else
            {
                // ToString of the selected item includes its text whether the item is a plain
                // string or a ComboBoxItem, whose ToString is its type name followed by its
                // content, so Contains works for either.
                if (comboUsbImgOrientationMode.SelectedItem.ToString().Contains("Normal"))
                {
                    // A zero rotation replaces any earlier flip or rotation, showing the image
                    // unchanged.
                    RotateTransform rotate = new RotateTransform(0);
                    rotate.CenterX = 320.0f;
                    rotate.CenterY = 256.0f;
                    ((MainWindow)Application.Current.MainWindow).imgVideo.RenderTransform = rotate;
                }
                if (comboUsbImgOrientationMode.SelectedItem.ToString().Contains("Vertical Flipped"))
                {
                    ScaleTransform scale = new ScaleTransform();
                    // A ScaleY of -1 mirrors the image top to bottom about CenterY.
                    scale.ScaleY = -1;
                    scale.CenterX = 320.0f;
                    scale.CenterY = 256.0f;
                    ((MainWindow)Application.Current.MainWindow).imgVideo.RenderTransform = scale;
                }
                if (comboUsbImgOrientationMode.SelectedItem.ToString().Contains("Horizontal Flipped"))
                {
                    RotateTransform rotate = new RotateTransform(0);
                    rotate.CenterX = 320.0f;
                    rotate.CenterY = 256.0f;
                    ((MainWindow)Application.Current.MainWindow).imgVideo.RenderTransform = rotate;
                    // This scale replaces the zero rotation set just above, so the final state is
                    // a left-right mirror about CenterX.
                    ScaleTransform scale = new ScaleTransform();
                    scale.ScaleX = -1;
                    scale.CenterX = 320.0f;
                    scale.CenterY = 256.0f;
                    ((MainWindow)Application.Current.MainWindow).imgVideo.RenderTransform = scale;
                }
                if (comboUsbImgOrientationMode.SelectedItem.ToString().Contains("Horizontal and Vertical Flipped"))
                {
                    // Rotating 180 degrees about the centre gives the same result as mirroring on
                    // both axes.
                    RotateTransform rotate = new RotateTransform(180);
                    rotate.CenterX = 320.0f;
                    rotate.CenterY = 256.0f;
                    ((MainWindow)Application.Current.MainWindow).imgVideo.RenderTransform = rotate;
                }
            }
        }

        /// <summary>
        /// Shape of the camera getters that return an enable flag through an out parameter, so that
        /// loadCommandEnableState can take them as method groups.
        /// </summary>
        public delegate Boson.Camera.FLR_RESULT MyFunctionForLoadingEnables(out Boson.Camera.FLR_ENABLE_E enable);

        /// <summary>
        /// Reads one enable flag through f and sets the toggle switch to match: enable checks it,
        /// disable unchecks it, and any other value leaves it as it is. A changed IsChecked raises
        /// the switch's Checked or Unchecked handler, which writes the same flag back to the
        /// camera. A failure is reported under f's method name and leaves the switch untouched.
        /// </summary>
        private void loadCommandEnableState(MyFunctionForLoadingEnables f, MahApps.Metro.Controls.ToggleSwitchButton ts)
        {

            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Boson.Camera.FLR_ENABLE_E data;

                result = f(out data);
                Globals.checkResultRaiseException(f.Method.Name, result);

                if (data == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                {

                    ts.IsChecked = true;

                }
                else if (data == Boson.Camera.FLR_ENABLE_E.FLR_DISABLE)
                {
                    ts.IsChecked = false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(e.Message);
            }
        }

        /// <summary>
        /// Shape of the camera getters that return a double through an out parameter;
        /// loadCommandReturnValue takes these.
        /// </summary>
        public delegate Boson.Camera.FLR_RESULT myFunctionForLoadingValues(out Double data);

        /// <summary>
        /// Applies the preset for the chosen AGC mode and then reads every AGC value back. Index 1
        /// writes the equalization preset, 2 writes the linear preset, and 0 (current) or -1 only
        /// reads. Each slider the read-back changes raises its ValueChanged handler, so every
        /// changed value is written to the camera a second time.
        /// </summary>
        private void comboAgcMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {



            // With no camera connected nothing happens, although the combo still shows the newly
            // chosen mode.
            if (Globals.cameraConnected)
            {
                switch (comboAgcMode.SelectedIndex)
                {
                    case 1:
                       
                        setToEqualizationMode();
            


                        AgcRefresh();
                        break;
                    case 2:
                       
                        setToLinearMode();
                      

                        AgcRefresh();
                        break;
                    default:
                        AgcRefresh();
                        break;
                }
            }

        }

        /// <summary>
        /// Picking an item from the drop-down can raise both SelectionChanged and this event, so a
        /// preset may be written twice. This handler also covers re-picking the item that is
        /// already selected, which raises no SelectionChanged, and so lets the user reapply a
        /// preset after moving the sliders. Index -1 does nothing here.
        /// </summary>
        private void comboAgcMode_DropDownClosed(object sender, EventArgs e)
        {
            if (Globals.cameraConnected)
            {
                switch (comboAgcMode.SelectedIndex)
                {
                    case 0:
                        AgcRefresh();
                        break;
                    case 1:
                       
                        setToEqualizationMode();
                       


                        AgcRefresh();
                        break;
                    case 2:
                        
                            setToLinearMode();

                        AgcRefresh();
                        break;
                    default:
                        break;
                }
            }
        }

        private static bool IsTextAllowed(string text)
        {
            //We can't rely on the slider maximum as the UI will be updated. A valid value for a ending point will become invalid for a starting point.
            Regex regex = new Regex("[^0-9.-]+");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Reads one double through f, rounds it to two decimals (1.3799 becomes 1.38) and stores
        /// it in the slider. The slider keeps the value within its Minimum and Maximum, and a
        /// change raises its ValueChanged handler, which writes the value back to the camera and
        /// updates the text box. A failed read leaves the slider where it was.
        /// </summary>
        public void loadCommandReturnValue(myFunctionForLoadingValues f, Slider s)
        {

            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Double data;

                result = f(out data);
                Globals.checkResultRaiseException(f.Method.Name, result);

                s.Value = Math.Round(data, 2);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(e.Message);
            }
        }

        // Update based on AGC mode
        public void AgcRefresh()
        {
            // Reads every AGC value back into its slider, then the entropy flag into its switch.
            // Each read is independent, so one failing value is reported and the rest still load.
            Globals.DisplayStrings("");
            Boson.Camera.FLR_RESULT flr_result;
            if (Globals.cameraConnected)
            {

                // The values read do not depend on the AGC mode; each loadCommandReturnValue call
                // may cause a write-back through its slider's ValueChanged handler.
                loadCommandReturnValue(Globals.camera0.agcGetOutlierCut, sliderOutlierCut);

                //agcGetAlgorithm doesn't need to be refreshed as we can never have it be different once again.
                loadCommandReturnValue(Globals.camera0.agcGetMaxGain, sliderMaxGain);
                loadCommandReturnValue(Globals.camera0.agcGetdf, sliderDampingFactor);
                loadCommandReturnValue(Globals.camera0.agcGetGamma, sliderGamma);
                loadCommandReturnValue(Globals.camera0.agcGetPercentPerBin, sliderPercentPerBin);
                loadCommandReturnValue(Globals.camera0.agcGetLinearPercent, sliderLinearPercent);
                loadCommandReturnValue(Globals.camera0.agcGetDetailHeadroom, sliderDetailHeadroom);
                loadCommandReturnValue(Globals.camera0.agcGetd2br, sliderD2br);

                loadCommandReturnValue(Globals.camera0.agcGetSigmaR, sliderSigmaR);

                flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

                Boson.Camera.FLR_ENABLE_E entropyState;
                try
                {
                    flr_result = Globals.camera0.agcGetUseEntropy(out entropyState);
                    Globals.checkResultRaiseException("agcGetUseEntropy", flr_result);
                    // Only the two known states move the switch; any other value leaves it
                    // unchanged.
                    if (entropyState == Boson.Camera.FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchEntropy.IsChecked = true;
                    }
                    if (entropyState == Boson.Camera.FLR_ENABLE_E.FLR_DISABLE)
                    {
                        switchEntropy.IsChecked = false;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(e.Message);
                }

            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Writes the equalization preset to the camera in this order: gamma, linear percent,
        /// maximum gain, damping factor, percent per bin, detail headroom, D2BR, SigmaR, outlier
        /// cut, then entropy. Each write has its own try, so a rejected value is reported and the
        /// rest are still sent. Sliders are not touched here; callers follow with AgcRefresh to
        /// display the new values.
        /// </summary>
        public void setToEqualizationMode()
        {

            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Double flr_data = Convert.ToDouble(def_eq_Gamma);
                flr_result = Globals.camera0.agcSetGamma(flr_data);
                Globals.checkResultRaiseException("agcSetGamma", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set linear percentage value
                Double flr_data = Convert.ToDouble(def_eq_LinearPercentage);
                flr_result = Globals.camera0.agcSetLinearPercent(flr_data);
                Globals.checkResultRaiseException("agcSetLinearPercent", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set maximum gain value
                Double flr_data = Convert.ToDouble(def_eq_MaximumGain);
                flr_result = Globals.camera0.agcSetMaxGain(flr_data);
                Globals.checkResultRaiseException("agcSetMaxGain", flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set Damping factor value
                Double flr_data = Convert.ToDouble(def_eq_DampingFactor);
                flr_result = Globals.camera0.agcSetdf(flr_data);
                Globals.checkResultRaiseException("agcSetdf", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set Percentage per bin value
                Double flr_data = Convert.ToDouble(def_eq_PercentPerBin);
                flr_result = Globals.camera0.agcSetPercentPerBin(flr_data);
                Globals.checkResultRaiseException("agcSetPercentPerBin", flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Double flr_data = Convert.ToDouble(def_eq_DetailHeadRoom);
                flr_result = Globals.camera0.agcSetDetailHeadroom(flr_data);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set D2BR value
                Double flr_data = Convert.ToDouble(def_eq_D2br);
                flr_result = Globals.camera0.agcSetd2br(flr_data);
                Globals.checkResultRaiseException("agcSetd2br", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }




            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set SigmaR value
                Double flr_data = Convert.ToDouble(def_eq_SigmaR);
                flr_result = Globals.camera0.agcSetSigmaR(flr_data);
                Globals.checkResultRaiseException("agcSetSigmaR", flr_result);
                Console.WriteLine("SigmaR_result: " + flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }



            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set Outlierical percentage value
                Double flr_data = Convert.ToDouble(def_eq_OutlierCut);
                flr_result = Globals.camera0.agcSetOutlierCut(flr_data);
                Globals.checkResultRaiseException("agcSetOutlierCut", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            // The switch is set before the direct write. If IsChecked actually changes, the
            // switch's handler writes the same entropy flag too, so the camera may receive it
            // twice.
            if (def_eq_EntropyEnable)
            {

                switchEntropy.IsChecked = true;

                try
                {
                    flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(e.Message);
                }


            }
            else
            {
                switchEntropy.IsChecked = false;
                try
                {
                    flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(e.Message);
                }

            }
        }

        /// <summary>
        /// Writes the linear preset in the same order as setToEqualizationMode, with the same
        /// per-value error handling. With the fields as they stand, this sends linear percent 100,
        /// gamma 1.0 and SigmaR 1, and turns entropy off.
        /// </summary>
        public void setToLinearMode()
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Double flr_data = Convert.ToDouble(def_lin_Gamma);
                flr_result = Globals.camera0.agcSetGamma(flr_data);
                Globals.checkResultRaiseException("agcSetGamma", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set linear percentage value
                Double flr_data = Convert.ToDouble(def_lin_LinearPercentage);
                flr_result = Globals.camera0.agcSetLinearPercent(flr_data);
                Globals.checkResultRaiseException("agcSetLinearPercent", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set maximum gain value
                Double flr_data = Convert.ToDouble(def_lin_MaximumGain);
                flr_result = Globals.camera0.agcSetMaxGain(flr_data);
                Globals.checkResultRaiseException("agcSetMaxGain", flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set Damping factor value
                Double flr_data = Convert.ToDouble(def_lin_DampingFactor);
                flr_result = Globals.camera0.agcSetdf(flr_data);
                Globals.checkResultRaiseException("agcSetdf", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set Percentage per bin value
                Double flr_data = Convert.ToDouble(def_lin_PercentPerBin);
                flr_result = Globals.camera0.agcSetPercentPerBin(flr_data);
                Globals.checkResultRaiseException("agcSetPercentPerBin", flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Double flr_data = Convert.ToDouble(def_lin_DetailHeadRoom);
                flr_result = Globals.camera0.agcSetDetailHeadroom(flr_data);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {

                // Set D2BR value
                Double flr_data = Convert.ToDouble(def_lin_D2br);
                flr_result = Globals.camera0.agcSetd2br(flr_data);
                Globals.checkResultRaiseException("agcSetd2br", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }



            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set SigmaR value
                Double flr_data = Convert.ToDouble(def_lin_SigmaR);
                flr_result = Globals.camera0.agcSetSigmaR(flr_data);
                Globals.checkResultRaiseException("agcSetSigmaR", flr_result);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }



            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                // Set Outlierical percentage value
                Double flr_data = Convert.ToDouble(def_lin_OutlierCut);
                flr_result = Globals.camera0.agcSetOutlierCut(flr_data);
                Globals.checkResultRaiseException("agcSetOutlierCut", flr_result);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(e.Message);
            }

            if (def_lin_EntropyEnable)
            {

                switchEntropy.IsChecked = true;

                try
                {
                    flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(e.Message);
                }


            }
            else
            {
                switchEntropy.IsChecked = false;
                try
                {
                    flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(e.Message);
                }

            }
        }

        /// <summary>
        /// Validates a typed AGC value when its box loses focus. Text that passes IsTextAllowed is
        /// parsed and written to the slider, whose ValueChanged handler sends it to the camera and
        /// rewrites the box with the rounded slider value. Other text is replaced by currText and a
        /// modal invalid-value dialog is shown. The box is then clamped to [minParam, maxParam]:
        /// with gamma's range of 0.5 to 5, typing "9" leaves the box showing "5".
        /// </summary>
        private void errorCheck(string currText, TextBox regularText, double minParam, double maxParam, Slider currSlider)
        {
            try
            {
                bool textAllowed = IsTextAllowed(regularText.Text);

                if (textAllowed)
                {
                    // Text that passes the filter but is not a number, such as "" or "1.2.3",
                    // throws here and jumps to the catch before the slider or box changes.
                    currSlider.Value = Convert.ToDouble(regularText.Text);
                    currText = regularText.Text;
                }
                else
                {
                    #region Create New window
                    // Bad Alert Window
                    regularText.Text = currText;
                    // Modal, so editing pauses until the user closes the dialog.
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                    #endregion
                }
            
                // Clamping runs after the slider has already been set, and it rewrites only the
                // text box, not the slider.
                if(Convert.ToDouble(regularText.Text) > maxParam)
                {
                    regularText.Text = maxParam.ToString();
                }
                if(Convert.ToDouble(regularText.Text) < minParam)
                {
                    regularText.Text = minParam.ToString();
                }
            }
            catch(Exception e)
            {
                // Any parse failure ends up here; the slider and camera keep their previous
                // values.
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(e.Message + "Error: Entered invalid value.");
            }
        }

        /// <summary>
        /// Writes the new gamma to the camera, then shows it in the box rounded to two decimals and
        /// records that text as the last accepted one. If the camera call fails, the exception
        /// skips the text update, so the box keeps its old value while the slider has moved.
        /// </summary>
        private void sliderGamma_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetGamma(sliderGamma.Value);
                Globals.checkResultRaiseException("agcSetGamma", flr_result);
                txtGamma.Text = Math.Round(sliderGamma.Value, 2).ToString();
                txtCurrGamma = txtGamma.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Remembers the text before editing so errorCheck can restore it, and selects all of it so
        /// typing replaces it.
        /// </summary>
        private void txtGamma_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrGamma = txtGamma.Text;
            txtGamma.SelectAll();
        }

        /// <summary>
        /// Gamma text is held to the range 0.5 to 5.
        /// </summary>
        private void txtGamma_LostFocus(object sender, RoutedEventArgs e)
        {
            errorCheck(txtCurrGamma, txtGamma, 0.5, 5, sliderGamma);
        }

        /// <summary>
        /// Return moves focus to the Image Appearance tab and straight back. Leaving the box raises
        /// LostFocus and so runs errorCheck, and returning raises GotFocus, which records the
        /// accepted text again.
        /// </summary>
        private void txtGamma_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtGamma.Focus();
               
            }
        }

        /// <summary>
        /// Outlier cut is sent as the slider's raw value but shown rounded to a whole number, so
        /// 4.6 shows as 5. Math.Round rounds halves to even, so 2.5 shows as 2.
        /// </summary>
        private void sliderOutlierCut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetOutlierCut(sliderOutlierCut.Value);
                Globals.checkResultRaiseException("agcSetOutlierCut", flr_result);
                txtOutlierCut.Text = Math.Round(sliderOutlierCut.Value, 0).ToString();
                txtCurrOutlierCut = txtOutlierCut.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Outlier cut text is held to the range 0 to 49.
        /// </summary>
        private void txtOutlierCut_LostFocus(object sender, RoutedEventArgs e)
        {
            errorCheck(txtCurrOutlierCut, txtOutlierCut, 0, 49, sliderOutlierCut);
        }

        private void txtOutlierCut_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrOutlierCut = txtOutlierCut.Text;
            txtOutlierCut.SelectAll();
        }

        /// <summary>
        /// Same focus round-trip on Return as for gamma.
        /// </summary>
        private void txtOutlierCut_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtOutlierCut.Focus();
                
            }
        }

        /// <summary>
        /// Maximum gain is sent unrounded and shown to two decimals; the shown text becomes the
        /// value errorCheck restores.
        /// </summary>
        private void sliderMaxGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetMaxGain(sliderMaxGain.Value);
                Globals.checkResultRaiseException("agcSetMaxGain", flr_result);
                txtMaxGain.Text = Math.Round(sliderMaxGain.Value, 2).ToString();
                txtCurrMaximumGain = txtMaxGain.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtMaxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            // Maximum gain text is held to the range 0.25 to 8.
            errorCheck(txtCurrMaximumGain, txtMaxGain, .25, 8, sliderMaxGain);
        }

        private void txtMaxGain_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrMaximumGain = txtMaxGain.Text;
            txtMaxGain.SelectAll();
        }

        /// <summary>
        /// Same focus round-trip on Return as for gamma.
        /// </summary>
        private void txtMaxGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtMaxGain.Focus();
                
            }
        }

        /// <summary>
        /// Damping factor is sent unrounded and shown as a whole number, with halves rounded to
        /// even.
        /// </summary>
        private void sliderDampingFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetdf(sliderDampingFactor.Value);
                Globals.checkResultRaiseException("agcSetdf", flr_result);
                txtDampingFactor.Text = Math.Round(sliderDampingFactor.Value, 0).ToString();
                txtCurrDampingFactor = txtDampingFactor.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtDampingFactor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Damping factor text is held to the range 0 to 100.
            errorCheck(txtCurrDampingFactor, txtDampingFactor, 0, 100, sliderDampingFactor);
        }

        private void txtDampingFactor_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrDampingFactor = txtDampingFactor.Text;
            txtDampingFactor.SelectAll();
        }

        private void txtDampingFactor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtDampingFactor.Focus();
                
            }
        }

        /// <summary>
        /// Percent per bin is sent unrounded and shown as a whole number.
        /// </summary>
        private void sliderPercentPerBin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetPercentPerBin(sliderPercentPerBin.Value);
                Globals.checkResultRaiseException("agcSetPercentPerBin", flr_result);
                txtPercentPerBin.Text = Math.Round(sliderPercentPerBin.Value, 0).ToString();
                txtCurrPercentPerBin = txtPercentPerBin.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtPercentPerBin_LostFocus(object sender, RoutedEventArgs e)
        {
            // Percent per bin text is held to the range 1 to 100, so a typed 0 becomes 1.
            errorCheck(txtCurrPercentPerBin, txtPercentPerBin, 1, 100, sliderPercentPerBin);
        }

        private void txtPercentPerBin_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrPercentPerBin = txtPercentPerBin.Text;
            txtPercentPerBin.SelectAll();
        }

        private void txtPercentPerBin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtPercentPerBin.Focus();
                
            }
        }

        /// <summary>
        /// Linear percent is sent unrounded and shown as a whole number.
        /// </summary>
        private void sliderLinearPercent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetLinearPercent(sliderLinearPercent.Value);
                Globals.checkResultRaiseException("agcSetLinearPercent", flr_result);
                txtLinearPercent.Text = Math.Round(sliderLinearPercent.Value, 0).ToString();
                txtCurrLinearPercentage = txtLinearPercent.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtLinearPercent_LostFocus(object sender, RoutedEventArgs e)
        {
            // Linear percent text is held to the range 0 to 100.
            errorCheck(txtCurrLinearPercentage, txtLinearPercent, 0, 100, sliderLinearPercent);
        }

        private void txtLinearPercent_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrLinearPercentage = txtLinearPercent.Text;
            txtLinearPercent.SelectAll();
        }

        private void txtLinearPercent_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtLinearPercent.Focus();
                
            }
        }

        /// <summary>
        /// Detail headroom is sent unrounded and shown as a whole number.
        /// </summary>
        private void sliderDetailHeadroom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetDetailHeadroom(sliderDetailHeadroom.Value);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", flr_result);
                txtDetailHeadroom.Text = Math.Round(sliderDetailHeadroom.Value, 0).ToString();
                txtCurrDetailHeadRoom = txtDetailHeadroom.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtDetailHeadroom_LostFocus(object sender, RoutedEventArgs e)
        {
            // Detail headroom text is held to the range 0 to 127.
            errorCheck(txtCurrDetailHeadRoom, txtDetailHeadroom, 0, 127, sliderDetailHeadroom);
        }

        private void txtDetailHeadroom_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrDetailHeadRoom = txtDetailHeadroom.Text;
            txtDetailHeadroom.SelectAll();
        }

        private void txtDetailHeadroom_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtDetailHeadroom.Focus();
                
            }
        }

        /// <summary>
        /// D2BR is sent unrounded and shown to two decimals.
        /// </summary>
        private void sliderD2br_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;
            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                flr_result = Globals.camera0.agcSetd2br(sliderD2br.Value);
                Globals.checkResultRaiseException("agcSetd2br", flr_result);
                txtD2br.Text = Math.Round(sliderD2br.Value, 2).ToString();
                txtCurrD2br = txtD2br.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtD2br_LostFocus(object sender, RoutedEventArgs e)
        {
            // D2BR text is held to the range 0 to 8.
            errorCheck(txtCurrD2br, txtD2br, 0, 8, sliderD2br);
        }

        private void txtD2br_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrD2br = txtD2br.Text;
            txtD2br.SelectAll();
        }

        private void txtD2br_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtD2br.Focus();
                
            }
        }

        /// <summary>
        /// SigmaR is logged to the console before the camera call; the second log line and the text
        /// update happen only if the call succeeds.
        /// </summary>
        private void sliderSigmaR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Boson.Camera.FLR_RESULT flr_result;

            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;

            try
            {
                Console.WriteLine("SigmaR_Slider newval : {0}", sliderSigmaR.Value);
                flr_result = Globals.camera0.agcSetSigmaR(sliderSigmaR.Value);
                Globals.checkResultRaiseException("agcSetSigmaR", flr_result);
                Console.WriteLine("SigmaR Result: {0:G}", flr_result);
                txtSigmaR.Text = Math.Round(sliderSigmaR.Value, 0).ToString();
                txtCurrSigmaR = txtSigmaR.Text;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void txtSigmaR_LostFocus(object sender, RoutedEventArgs e)
        {
            // SigmaR text is held to the range 0 to 8191.
            errorCheck(txtCurrSigmaR, txtSigmaR, 0, 8191, sliderSigmaR);
        }

        private void txtSigmaR_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrSigmaR = txtSigmaR.Text;
            txtSigmaR.SelectAll();
        }

        private void txtSigmaR_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtSigmaR.Focus();
        
            }
        }

        /// <summary>
        /// The entropy switch writes its state on every change, including changes made in code by
        /// AgcRefresh and by the two preset methods.
        /// </summary>
        private void switchEntropy_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result;
            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
            
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void switchEntropy_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result;
            flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.agcSetUseEntropy(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("agcSetUseEntropy", flr_result);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Index 0 turns telemetry off; 1 and 2 turn it on and then set the location to top or
        /// bottom. Both calls share one try, so if enabling fails the location is not sent. Index
        /// -1 sends nothing.
        /// </summary>
        private void comboXpTeleMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                if (comboXpTeleMode.SelectedIndex == 0)
                {
                    flr_result = Globals.camera0.telemetrySetState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("telemetrySetState", flr_result);
                }
                else if (comboXpTeleMode.SelectedIndex == 1)
                {
                    flr_result = Globals.camera0.telemetrySetState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("telemetrySetState", flr_result);
                    flr_result = Globals.camera0.telemetrySetLocation(Boson.Camera.FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_TOP);
                    Globals.checkResultRaiseException("telemetrySetLocation", flr_result);
                }
                else if (comboXpTeleMode.SelectedIndex == 2)
                {
                    flr_result = Globals.camera0.telemetrySetState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("telemetrySetState", flr_result);
                    flr_result = Globals.camera0.telemetrySetLocation(Boson.Camera.FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_BOTTOM);
                    Globals.checkResultRaiseException("telemetrySetLocation", flr_result);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Indices 0, 1 and 2 select unpacked, packed and packed 7L, in the same order
        /// refreshXpControls reads them; any other index sends nothing.
        /// </summary>
        private void comboXpTelePacking_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                if (comboXpTelePacking.SelectedIndex == 0)
                {
                    flr_result = Globals.camera0.telemetrySetPacking(Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_UNPACKED);
                    Globals.checkResultRaiseException("telemetrySetPacking", flr_result);
                }
                else if (comboXpTelePacking.SelectedIndex == 1)
                {
                    flr_result = Globals.camera0.telemetrySetPacking(Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_PACKED);
                    Globals.checkResultRaiseException("telemetrySetPacking", flr_result);
                }
                else if (comboXpTelePacking.SelectedIndex == 2)
                {
                    flr_result = Globals.camera0.telemetrySetPacking(Boson.Camera.FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_PACKED_7L);
                    Globals.checkResultRaiseException("telemetrySetPacking", flr_result);
                }


            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Indices 0, 1 and 2 map to the three DVO types in the same order refreshXpControls reads
        /// them; the selected value is written to the console first.
        /// </summary>
        private void comboXPVideoTapPoint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            Console.WriteLine("Selected String: " + comboXPVideoTapPoint.SelectedValue.ToString());
            if (comboXPVideoTapPoint.SelectedIndex == 0)
            {
                try
                {
                    flr_result = Globals.camera0.dvoSetType(Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_ACTIVE_CONSOLE);
                    Globals.checkResultRaiseException("dvoSetType", flr_result);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else if (comboXPVideoTapPoint.SelectedIndex == 1)
            {
                try
                {
                    flr_result = Globals.camera0.dvoSetType(Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_COLOR4096);
                    Globals.checkResultRaiseException("dvoSetType", flr_result);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else if (comboXPVideoTapPoint.SelectedIndex == 2)
            {
                try
                {
                    flr_result = Globals.camera0.dvoSetType(Boson.Camera.FLR_DVO_TYPE_E.FLR_DVO_MOD4096);
                    Globals.checkResultRaiseException("dvoSetType", flr_result);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + flr_result);
                    Globals.DisplayStrings(ex.Message);
                }
            }
        }

        /// <summary>
        /// Checking the analog radio enables analog video and checking CMOS disables it; only the
        /// Checked side of each radio is handled.
        /// </summary>
        private void radioBtnXpVideoAnalogVideo_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.dvoSetAnalogVideoState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("dvoSetAnalogVideoState", flr_result);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void radioBtnXpVideoCmos_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.dvoSetAnalogVideoState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("dvoSetAnalogVideoState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Each advanced switch pair writes one enable flag on Checked and the opposite flag on
        /// Unchecked, logging and showing any failure. A switch set in code by refreshAdvanced also
        /// runs these handlers when its state changes.
        /// </summary>
        private void switchAdvancedLagrange_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.gaoSetTempCorrectionState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void switchAdvancedLagrange_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.gaoSetTempCorrectionState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Flat field correction on or off, written through gaoSetFfcState.
        /// </summary>
        private void switchAdvancedFFC_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.gaoSetFfcState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetFfcState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void switchAdvancedFFC_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
            try
            {
                flr_result = Globals.camera0.gaoSetFfcState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetFfcState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Gain state on or off, written through gaoSetGainState.
        /// </summary>
        private void switchAdvancedGain_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.gaoSetGainState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetGainState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }

        }

        private void switchAdvancedGain_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {
                flr_result = Globals.camera0.gaoSetGainState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetGainState", flr_result);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// bprSetState on Checked and off on Unchecked.
        /// </summary>
        private void switchAdvancedBpr_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.bprSetState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("bprSetState", flr_result);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }

        }

        private void switchAdvancedBpr_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {
                flr_result = Globals.camera0.bprSetState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("bprSetState", flr_result);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// scnrSetEnableState on Checked and off on Unchecked.
        /// </summary>
        private void switchAdvancedScnr_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.scnrSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("scnrSetEnableState", flr_result);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }

        }

        private void switchAdvancedScnr_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {
                 
                flr_result = Globals.camera0.scnrSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("scnrSetEnableState", flr_result);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// tfSetEnableState on Checked and off on Unchecked.
        /// </summary>
        private void switchAdvancedTf_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.tfSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("tfSetEnableState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void switchAdvancedTf_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.tfSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("tfSetEnableState", flr_result);
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// spnrSetEnableState on Checked and off on Unchecked.
        /// </summary>
        private void switchAdvancedSpnr_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.spnrSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("spnrSetEnableState", flr_result);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private void switchAdvancedSpnr_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {

                flr_result = Globals.camera0.spnrSetEnableState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("spnrSetEnableState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Before enabling supplemental FFC, reads the FFC mode and shows a non-modal warning when
        /// it is external; the enable is sent either way. If the mode read fails, the exception
        /// skips the enable, so the camera is not changed.
        /// </summary>
        private void switchAdvancedSffc_Checked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {
                Boson.Camera.FLR_BOSON_FFCMODE_E ffcMode;
                flr_result = Globals.camera0.bosonGetFFCMode(out ffcMode);
                Globals.checkResultRaiseException("bosonGetFFCMode", flr_result);
                if (ffcMode == Boson.Camera.FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC)
                {
                    // Show rather than ShowDialog, so the write below goes ahead without waiting
                    // for the user.
                    warningWindow warningSffc = new warningWindow();
                    warningSffc.textBlock.Text = "FFC mode is set to external. By turning on Supplemental FFC the image will deteriorate. You can change the FFC mode on the System/FFC Control panel";
                    warningSffc.Left = ((MainWindow)Application.Current.MainWindow).Left + 200;
                    warningSffc.Top = ((MainWindow)Application.Current.MainWindow).Top + 150;
                    warningSffc.Show();

                }
                flr_result = Globals.camera0.gaoSetSffcState(Boson.Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetSffcState", flr_result);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Disabling supplemental FFC needs no mode check and is written directly.
        /// </summary>
        private void switchAdvancedSffc_Unchecked(object sender, RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT flr_result = Boson.Camera.FLR_RESULT.FLR_INITIALIZATION_ERROR;
             try
             {
                 
                flr_result = Globals.camera0.gaoSetSffcState(Boson.Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetSffcState", flr_result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + flr_result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Loads the eight advanced switches from the camera when it is connected. Each
        /// loadCommandEnableState call reports its own failure, so the rest still load. With no
        /// camera it does nothing and shows no message.
        /// </summary>
        public void refreshAdvanced()
        {
            if (Globals.cameraConnected)
            {
                loadCommandEnableState(Globals.camera0.gaoGetFfcState, switchAdvancedFFC);
                loadCommandEnableState(Globals.camera0.gaoGetGainState, switchAdvancedGain);
                // gaoGetTempCorrectionState takes its argument by ref, so it is not a method group
                // of MyFunctionForLoadingEnables.
                loadCommandEnableState((out Boson.Camera.FLR_ENABLE_E state) =>
                {
                    // A ref argument must be assigned before the call and the out parameter must
                    // be assigned anyway, so it starts at the default value and the camera call
                    // then fills it.
                    state = default(Boson.Camera.FLR_ENABLE_E);
                    return Globals.camera0.gaoGetTempCorrectionState(ref state);
                }, switchAdvancedLagrange);
                loadCommandEnableState(Globals.camera0.bprGetState, switchAdvancedBpr);
                loadCommandEnableState(Globals.camera0.scnrGetEnableState, switchAdvancedScnr);
                loadCommandEnableState(Globals.camera0.tfGetEnableState, switchAdvancedTf);
                loadCommandEnableState(Globals.camera0.spnrGetEnableState, switchAdvancedSpnr);
                loadCommandEnableState(Globals.camera0.gaoGetSffcState, switchAdvancedSffc);
            }

        }

        /// <summary>
        /// Hovering over a collapsed header greys it with #7F7F7F, while an open header stays
        /// white; the MouseLeave handlers always restore white.
        /// </summary>
        private void expUsbVideoControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expUsbVideoControls.IsExpanded == false)
            {
                txtUsbVidControls.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#7F7F7F"));
            }
        }

        private void expUsbVideoControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtUsbVidControls.Foreground = Brushes.White;
        }

        private void expXpVidModeControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expXpVidModeControls.IsExpanded == false)
            {
                txtXpVidControls.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#7F7F7F"));
            }
        }

        private void expXpVidModeControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtXpVidControls.Foreground = Brushes.White;
        }

        private void expAgcControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expAgcControls.IsExpanded == false)
            {
                txtAgcControls.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#7F7F7F"));
            }
        }

        private void expAgcControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtAgcControls.Foreground = Brushes.White;
        }

        private void expImgAppearAdvanced_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expImgAppearAdvanced.IsExpanded == false)
            {
                txtImgAppearAdvanced.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#7F7F7F"));
            }
        }

        private void expImgAppearAdvanced_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtImgAppearAdvanced.Foreground = Brushes.White;
        }

        /// <summary>
        /// Opens the region-of-interest dialog modally, 380 right and 200 down from the main
        /// window, but only when a camera is connected; otherwise the click does nothing and shows
        /// nothing.
        /// </summary>
        private void btnRegionOfInterest_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                roiWindowPopup = new regionOfInterest();
                roiWindowPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                roiWindowPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;
                roiWindowPopup.ShowDialog();
            }
        }
    }
}
