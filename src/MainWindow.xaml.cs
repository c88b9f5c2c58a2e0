/*
 * Hosts the camera control window. It mounts the shared tab panels held in Globals, watches the
 * camera's port from a BackgroundWorker, and sends zoom and color-palette commands from mouse and
 * button input to Globals.camera0. The polling loop runs off the UI thread and reports connection
 * changes as progress codes 1, 2 and 3. Worker_ProgressChanged turns those codes into status text,
 * a background brush and the shared Globals.cameraConnected flag. The tab and zoom handlers check
 * that flag, so a tab switch or zoom gesture while disconnected sends nothing. On close it asks
 * the poller to stop, stops the webcam feed, closes the camera and shuts the application down, and
 * status text raised through Globals.OnStatus is marshalled onto the UI thread.
 */
namespace BosonCustomerGUI
{
    using Accord.Video;
    using Accord.Video.DirectShow;
    using static Boson.Camera;
    using MahApps.Metro;
    using MahApps.Metro.Controls;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Management;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// The single poller used by check_port, stop_check_port and OnClosing; its DoWork and
        /// ProgressChanged handlers are attached in check_port, not here.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Last tab index handled by tabControl_SelectionChanged; starting at 0 means a change
        /// event that still reports index 0 is ignored.
        /// </summary>
        private int oldTabSelection = 0;

        public MainWindow()
        {
            // Must run first so the named grids and status controls used below exist.
            InitializeComponent();
            // In this file the connection flag only becomes true again when the poller reports
            // code 3 after a successful Initialize.
            Globals.cameraConnected = false;
            Globals.firmwareConfirmationLock = false;
            Globals.flashBeginningLock = false;
            Globals.flashSuccessLock = false;
            Tuple<AppTheme, Accent> t = ThemeManager.DetectAppStyle(Application.Current);
            // The accent is parsed from a hex ARGB string; its red, green and blue parts are the
            // same 3, 80, 157 used for the RECONNECT CAM background.
            Color customAccent = (Color)ColorConverter.ConvertFromString("#FF03509D");
            ThemeManagerHelper.CreateAppStyleBy(customAccent, true);

            Application.Current.MainWindow.Activate();

            // These panels are single instances kept in Globals, so the handlers below and other
            // classes reach the same controls shown here; a WPF element can have only one visual
            // parent, so each goes into exactly one grid.
            gridImageAppearance.Children.Add(Globals.imgAppear);
            gridSysTab.Children.Add(Globals.sysTab);
            gridDiagTools.Children.Add(Globals.diagTools);
            gridAnchoredPane.Children.Add(Globals.anchorPane);
            gridMediaSettings.Children.Add(Globals.medSettings);
            gridLensSettings.Children.Add(Globals.lensSettings);
            gridSymbols.Children.Add(Globals.symbols);
            // pulls status Update information from other Classes
            Globals.OnStatus += StatusUpdateRequired;
        }
        // handles status updates raised in Globals
        private void StatusUpdateRequired(object sender, StatusEventArgs e)
        {
            // Runs on whatever thread raised Globals.OnStatus; UpdateStatus handles the switch to
            // the UI thread.
            UpdateStatus(e.Status);
        }

        /// <summary>
        /// Starts the port poller. ProgressChanged is raised through the synchronization context
        /// captured at RunWorkerAsync, so calling this from the UI thread lets
        /// Worker_ProgressChanged touch controls directly. RunWorkerAsync throws
        /// InvalidOperationException if the worker is already busy.
        /// </summary>
        public void check_port()
        {
            worker.DoWork += new DoWorkEventHandler(pollCameraConnection);
            // Must be true for CancelAsync in stop_check_port and OnClosing, which would otherwise
            // throw InvalidOperationException.
            worker.WorkerSupportsCancellation = true;
            // Needed for ReportProgress in the poll loop, which would otherwise throw.
            worker.WorkerReportsProgress = true;
            worker.RunWorkerAsync();
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
        }

        /// <summary>
        /// Requests a stop. The loop checks CancellationPending only at the top of each pass, so it
        /// ends after the current sleep, WMI query or Initialize attempt finishes. Removing the
        /// handler with a fresh delegate works because delegates for the same method and target
        /// compare equal.
        /// </summary>
        public void stop_check_port()
        {
            if (worker.IsBusy)
            {
                worker.DoWork -= new DoWorkEventHandler(pollCameraConnection);
                worker.CancelAsync();
            }
        }

        
        /// <summary>
        /// Maps the poller's codes: 1 means the port vanished, 2 a reconnect attempt failed, 3
        /// Initialize succeeded. Any other value changes nothing.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 1)
            {
                // Code 1 clears the video frame, sets the device list's SelectedValue to -1 and
                // drops the shared connection flag that gates the zoom and tab handlers.
                Globals.anchorPane.BosonConnectionStatus.Text = "DISCONNECTED";
                Globals.anchorPane.BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(255, 247, 165, 0));
                Globals.cameraConnected = false;
                imgVideo.Source = null;
                Globals.imgAppear.comboDeviceList.SelectedValue = -1;
            }

            if (e.ProgressPercentage == 2)
            {
                // Sent after every failed Initialize, so this text is rewritten about every 400 ms
                // while the camera stays away; cameraConnected is already false from code 1.
                Globals.anchorPane.BosonConnectionStatus.Text = "RECONNECT CAM";
                Globals.anchorPane.BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(255, 3, 80, 157));
            }

            if (e.ProgressPercentage == 3)
            {
                // Setting the flag lets tab refreshes and mouse zoom resume; nothing here restores
                // the video image cleared by code 1.
                Globals.cameraConnected = true;
                Globals.anchorPane.BosonConnectionStatus.Text = "CONNECTED";
                Globals.anchorPane.BosonConnectionStatusBackground.Background = new SolidColorBrush(Color.FromArgb(255, 149, 197, 48));
            }
        }
        

        /// <summary>
        /// DoWork body; it runs on a pool thread and loops until cancellation. While connected it
        /// scans the Plug and Play device list each pass; once the port is missing it disconnects
        /// once, then skips the scan and retries Initialize each pass until it succeeds. Example:
        /// the cable is pulled, the next scan misses the port and code 1 is sent; each later pass
        /// fails Initialize and sends 2; after replugging, Initialize succeeds, sends 3 and
        /// scanning resumes.
        /// </summary>
        private void pollCameraConnection(Object sender, DoWorkEventArgs e)
        {
            BackgroundWorker pollWorker = sender as BackgroundWorker;
            // Set by the scan and cleared at the end of each pass, so every scan starts from
            // false.
            bool portLive = false;
            // True between a detected loss and a successful Initialize; while set, the WMI scan is
            // skipped.
            bool fullyDisconnected = false;

            while (!pollWorker.CancellationPending)
            {
                // Poll interval; with the query or Initialize time added, one pass takes at least
                // 400 ms.
                Thread.Sleep(400);

                if (fullyDisconnected == false)
                {
                    // Queries every Plug and Play device through WMI; a new searcher is built and
                    // disposed on each pass.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");

                    foreach (var device in searcher.Get())
                    {
                        // A substring test on Caption: any device whose caption contains
                        // connectedPort wrapped in parentheses counts, and the loop keeps going
                        // after the first match.
                        if (device["Caption"].ToString().Contains("(" + Globals.connectedPort + ")"))
                        {
                            portLive = true;
                        }
                    }
                    searcher.Dispose();
                }
                
                // Because fullyDisconnected is set inside, a missed port triggers the disconnect
                // only once and not on every later pass.
                if (!portLive && (fullyDisconnected == false))
                {
                    // Runs on this worker thread, not the UI thread.
                    Globals.disconnectCamera();
                    fullyDisconnected = true;
                    portLive = true;
                    // Tells the UI to show the lost state; this same pass then falls through to
                    // the first reconnect attempt below.
                    pollWorker.ReportProgress(1);
                }
                portLive = false;
                if(fullyDisconnected)
                {
                    try
                    {
                        // Each attempt passes the stored port name and 921600; a throw means the
                        // camera is still absent, and the loop tries again after the next sleep.
                        Globals.camera0.Initialize(Globals.connectedPort, 921600);
                        pollWorker.ReportProgress(3);
                        // Clearing the flag sends the loop back to scanning on the next pass.
                        fullyDisconnected = false;
                    }
                    catch
                    {
                        pollWorker.ReportProgress(2);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Hover highlight shared by all tab headers: entering sets the brighter brush and full
        /// opacity, and leaving restores the dim brush and 0.55 opacity only when the tab is not
        /// selected, so the selected tab keeps its highlight.
        /// </summary>
        private void tabImageAppearance_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabImageAppearance.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabImageAppearance.Opacity = 1.0;
        }

        private void tabImageAppearance_MouseLeave(object sender, MouseEventArgs e)
        {
            // A selected tab stays highlighted here; tabControl_SelectionChanged dims it once
            // another tab is chosen.
            if (!this.tabImageAppearance.IsSelected)
            {
                this.tabImageAppearance.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabImageAppearance.Opacity = 0.55;
            }
        }

        private void tabSystemControls_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabSystemControls.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabSystemControls.Opacity = 1.0;
        }

        private void tabSystemControls_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.tabSystemControls.IsSelected)
            {
                this.tabSystemControls.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabSystemControls.Opacity = 0.55;
            }
        }

        private void tabDiagnosticTools_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabDiagnosticTools.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabDiagnosticTools.Opacity = 1.0;
        }

        private void tabDiagnosticTools_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.tabDiagnosticTools.IsSelected)
            {
                this.tabDiagnosticTools.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabDiagnosticTools.Opacity = 0.55;
            }
        }

        private void tabMediaSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabMediaSettings.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabMediaSettings.Opacity = 1.0;
        }

        private void tabMediaSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.tabMediaSettings.IsSelected)
            {
                this.tabMediaSettings.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabMediaSettings.Opacity = 0.55;
            }
        }

        private void tabLensSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabLensSettings.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabLensSettings.Opacity = 1.0;
        }

        private void tabLensSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.tabLensSettings.IsSelected)
            {
                this.tabLensSettings.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabLensSettings.Opacity = 0.55;
            }
        }

        private void tabSystemControls_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tabSymbols_MouseEnter(object sender, MouseEventArgs e)
        {
            this.tabSymbols.Background = new SolidColorBrush(Color.FromArgb(255, 3, 50, 104));
            this.tabSymbols.Opacity = 1.0;
        }

        private void tabSymbols_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.tabSymbols.IsSelected)
            {
                this.tabSymbols.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                this.tabSymbols.Opacity = 0.55;
            }
        }

        private void tabImageAppearance_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// SelectionChanged is a routed event, so selection changes in combo boxes or lists inside
        /// a tab bubble up here too. Comparing SelectedIndex with oldTabSelection keeps those from
        /// restyling tabs and re-reading the camera. On a real tab change every unselected tab is
        /// dimmed, and only the newly selected tab's panel is refreshed, and then only while a
        /// camera is connected.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.tabControl.SelectedIndex != this.oldTabSelection)
            {
                this.oldTabSelection = this.tabControl.SelectedIndex;
                if(!this.tabImageAppearance.IsSelected)
                {
                    this.tabImageAppearance.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                    this.tabImageAppearance.Opacity = 0.55;
                }

                if (this.tabImageAppearance.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        // Only the first expanded section in this order is refreshed; an expanded
                        // AGC section triggers no refresh.
                        if (Globals.imgAppear.expUsbVideoControls.IsExpanded)
                        {
                            Globals.imgAppear.refreshUsbVidCtrls();
                        }
                        else if (Globals.imgAppear.expXpVidModeControls.IsExpanded)
                        {
                            Globals.imgAppear.refreshXpControls();
                        }
                        else if (Globals.imgAppear.expAgcControls.IsExpanded)
                        {
                        }
                        else if (Globals.imgAppear.expImgAppearAdvanced.IsExpanded)
                        {
                            Globals.imgAppear.refreshAdvanced();
                        }
                    }
                
                }

                if (!this.tabSystemControls.IsSelected)
                {
                    if (!this.tabSystemControls.IsSelected)
                    {
                        this.tabSystemControls.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                        this.tabSystemControls.Opacity = 0.55;
                    }
                }

                if (this.tabSystemControls.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        // Both refreshes go to the shared sysTab instance added to gridSysTab in
                        // the constructor.
                        Globals.sysTab.refreshFfcControls();
                        Globals.sysTab.refreshDynamicControl();
                    }
                }

                if (!this.tabDiagnosticTools.IsSelected)
                {
                    this.tabDiagnosticTools.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                    this.tabDiagnosticTools.Opacity = 0.55;
                }

                if (this.tabDiagnosticTools.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        Globals.diagTools.refreshStatusPanel();
                    }
                }

                if (!this.tabMediaSettings.IsSelected)
                {
                    this.tabMediaSettings.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                    this.tabMediaSettings.Opacity = 0.55;
                }

                if (this.tabMediaSettings.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        Globals.medSettings.refreshMediaSettings();
                    }

                }

                if (!this.tabLensSettings.IsSelected)
                {
                    this.tabLensSettings.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                    this.tabLensSettings.Opacity = 0.55;
                }

                if (this.tabLensSettings.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        Globals.lensSettings.refreshLensSettings();
                    }
                }

                if (!this.tabSymbols.IsSelected)
                {
                    this.tabSymbols.Background = new SolidColorBrush(Color.FromArgb(255, 1, 22, 49));
                    this.tabSymbols.Opacity = 0.55;
                }

                if (this.tabSymbols.IsSelected)
                {
                    if (Globals.cameraConnected)
                    {
                        Globals.symbols.refreshSymbols();
                    }
                }

            }

        }

        /// <summary>
        /// These keep the last mouse position and zoom parameters between calls. zoomParams is
        /// shared by the drag and wheel handlers, and each reads it from the camera before changing
        /// it.
        /// </summary>
        Point point;
        FLR_SCALER_ZOOM_PARAMS_T zoomParams;

        /// <summary>
        /// Dragging with the left button moves the zoom center to the cursor on every move event.
        /// If the read fails, the error is only logged, and the center is written into whatever
        /// zoomParams last held before it is sent.
        /// </summary>
        private void imgVideo_MouseMove(object sender, MouseEventArgs e)
        {
            // This preset result is what gets logged if a call throws before returning a value.
            FLR_RESULT zoomResult = (FLR_RESULT)513;
            if (Globals.cameraConnected)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    try
                    {
                        zoomResult = Globals.camera0.scalerGetZoom(ref zoomParams);
                    }
                    catch
                    {
                        Console.WriteLine("Error: " + zoomResult);
                    }
                    point = e.GetPosition(imgVideo);
                    // writes two values into the X and Y center
                    zoomParams.xCenter = Convert.ToUInt32(point.X / 2);
                    // Convert.ToUInt32 rounds to the nearest integer with ties to even: a cursor
                    // at X 301 gives 150.5 and becomes 150, while X 303 gives 151.5 and becomes
                    // 152.
                    zoomParams.yCenter = Convert.ToUInt32(point.Y / 2);
                    // Reset so that a throw from scalerSetZoom logs the preset, not the earlier
                    // read's result.
                    zoomResult = (FLR_RESULT)513;
                    try
                    {
                        zoomResult = Globals.camera0.scalerSetZoom(zoomParams);
                        // A result that checkResultRaiseException rejects by throwing lands in the
                        // catch and is only logged.
                        Globals.checkResultRaiseException("scalerSetZoom", zoomResult);
                    }
                    catch
                    {
                        Console.WriteLine("Error: " + zoomResult);
                    }
                }
            }
        }

        /// <summary>
        /// Wheel zoom reads the camera's zoom, moves the center to the cursor and steps the level,
        /// never above 49 or below 0. Up: values below 48 gain 2, 48 gains 1, 49 stays. Down:
        /// values above 1 lose 2, 1 loses 1, 0 stays. Example: 47 up gives 49, 48 up gives 49, 2
        /// down gives 0, and 49 down gives 47.
        /// </summary>
        private void imgVideo_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            FLR_RESULT zoomResult = (FLR_RESULT)513;
            if (!Globals.cameraConnected)
            {
                return;
            }
            try
            {
                zoomResult = Globals.camera0.scalerGetZoom(ref zoomParams);
                Globals.checkResultRaiseException("scalerGetZoom", zoomResult);
            }
            catch
            {
                // Without the current zoom there is no level to step from, so nothing is sent.
                Console.WriteLine("Error: " + zoomResult);
                return;
            }
            // This local shadows the field, so the drag handler's stored position is left alone.
            Point point = e.GetPosition(imgVideo);

            zoomParams.xCenter = Convert.ToUInt32(point.X / 2);
            zoomParams.yCenter = Convert.ToUInt32(point.Y / 2);
            if (e.Delta > 0)
            {
                if (zoomParams.zoom < 49)
                {
                    if (zoomParams.zoom != 48)
                    {
                        zoomParams.zoom = zoomParams.zoom + 2;
                    }
                    else
                    {
                        zoomParams.zoom = zoomParams.zoom + 1;
                    }
                    // The slider is set before the camera call, so it shows the new level even
                    // when scalerSetZoom fails.
                    Globals.anchorPane.sliderZoom.Value = zoomParams.zoom;
                    try
                    {
                        zoomResult = Globals.camera0.scalerSetZoom(zoomParams);
                        Globals.checkResultRaiseException("scalerSetZoom", zoomResult);
                    }
                    catch
                    {
                        Console.WriteLine("Error: " + zoomResult);
                    }
                }
            }

            if (e.Delta < 0)
            {
                if (zoomParams.zoom != 0)
                {
                    if (zoomParams.zoom != 1)
                    {
                        zoomParams.zoom = zoomParams.zoom - 2;
                    }
                    else
                    {
                        zoomParams.zoom = zoomParams.zoom - 1;
                    }
                    Globals.anchorPane.sliderZoom.Value = zoomParams.zoom;
                    zoomResult = (FLR_RESULT)513;
                    try
                    {
                        zoomResult = Globals.camera0.scalerSetZoom(zoomParams);
                        Globals.checkResultRaiseException("scalerSetZoom", zoomResult);
                    }
                    catch
                    {
                        Console.WriteLine("Error: " + zoomResult);
                    }
                }
            }
        }

        /// <summary>
        /// Each palette button sends its color LUT id. Only if that call is accepted does it record
        /// the palette name in imgAppear and refresh the label; on failure the label keeps the
        /// previous palette and the result is logged.
        /// </summary>
        private void btnLava_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {

                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Lava";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnWhiteHot_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "WhiteHot";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnBlackHot_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "BlackHot";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }

        }

        private void btnGlobow_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Globow";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnRainbowHC_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Rainbow_HC";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnGradedFire_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "GradedFire";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnIron_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Ironbow";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnRainbow_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Rainbow";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnArctic_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Arctic";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        private void btnHottest_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT colorResult = (FLR_RESULT)513;
            try
            {
                colorResult = Globals.camera0.colorLutSetId(FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST);
                Globals.checkResultRaiseException("colorLutSetId", colorResult);
                Globals.imgAppear.currentColor = "Hottest";
                Globals.imgAppear.updateColorLabel();
            }
            catch
            {
                Console.WriteLine("Error: " + colorResult);
            }
        }

        /// <summary>
        /// Requests the poller to stop, stops and detaches the webcam stream, waits 400 ms before
        /// dropping the reference, then closes the camera connection, all before the base handler
        /// runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.worker.IsBusy)
            {
                // Only requests cancellation; the loop may still be inside its sleep or a query
                // while closing continues.
                this.worker.CancelAsync();
            }
            if (Globals.imgAppear.LocalWebCam != null)
            {
                Globals.imgAppear.LocalWebCam.SignalToStop();
                Globals.imgAppear.LocalWebCam.Stop();
                Globals.imgAppear.LocalWebCam.NewFrame -= new NewFrameEventHandler(Globals.imgAppear.Cam_NewFrame);
                Thread.Sleep(400);
                Globals.imgAppear.LocalWebCam = null;
            }
            // The camera is closed only while cameraConnected is set; a failed close is logged and
            // closing still proceeds.
            if(Globals.cameraConnected)
            {
                try
                {
                    Globals.camera0.Close();
                }
                catch
                {
                    Console.WriteLine("Error: COM PORT NOT RELEASED PROPERLY.");
                }
            }
            base.OnClosing(e);
        }

        private void winMainMetro_Closed(object sender, EventArgs e)
        {
            // Ends the application once this window has closed, whatever other windows remain
            // open.
            App.Current.Shutdown();
        }

        // Method for update the status Text
        delegate void UpdateStatusTextDelegate(string text);
        /// <summary>
        /// Target of the dispatcher call in UpdateStatus; it sets the same text and tooltip as the
        /// direct path.
        /// </summary>
        void UpdateStatusText(string text)
        {
            this.statusText.Text = text;
            this.statusText.ToolTip = text;
        }

        /// <summary>
        /// Callable from any thread. On the UI thread it writes directly; elsewhere
        /// Dispatcher.Invoke runs UpdateStatusText on the UI thread and blocks the caller until it
        /// finishes.
        /// </summary>
        public void UpdateStatus(string text)
        {
            if (this.statusText.Dispatcher.CheckAccess())
            {
                this.statusText.Text = text;
                this.statusText.ToolTip = text;
            }
            else
            {
                // Need to setup the status text on the right thread for display
                this.statusText.Dispatcher.Invoke(new UpdateStatusTextDelegate(this.UpdateStatusText), System.Windows.Threading.DispatcherPriority.Normal, text);
            }
        }
    }
}
