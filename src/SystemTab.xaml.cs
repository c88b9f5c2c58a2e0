/*
 * Code-behind for a WPF tab that reads and changes settings of the camera held in Globals.camera0,
 * grouped into expander sections for FFC, dynamic range, configuration, image statistics and pixel
 * kill. Opening a section collapses the others, and three of the sections then read current values
 * from the camera into combos, sliders and text boxes. User changes flow back through
 * SelectionChanged, ValueChanged and button handlers; each sends one or more camera commands and
 * shows any exception text through Globals.DisplayStrings. Three BackgroundWorker fields run work
 * off the UI thread: one polls the active gain table in auto gain mode, one writes a "name :
 * value" text report to the desktop, and one reads such a report back line by line in the same
 * order and applies each value.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static Boson.Camera;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace BosonCustomerGUI
{
    public partial class SystemTab : System.Windows.Controls.UserControl
    {
        #region Delegate methods

        /// <summary>
        /// There is one read shape and one write shape per value type, so a single helper can read
        /// or write any camera setting of that type.
        /// </summary>
        public delegate FLR_RESULT MyFunctionForEnables(out FLR_ENABLE_E data);
        /// <summary>
        /// The out-parameter shapes are what the writeCommandReturn helpers take when building a
        /// report, and the plain-value shapes are what the loadCommandReturn helpers take when
        /// applying one. Each is built from a Globals.camera0 method group, so the camera method's
        /// signature must match the delegate exactly. MyFunctionForLoadingDoubles serves both
        /// loadCommandReturnValue and loadCommandReturnDouble.
        /// </summary>
        public delegate FLR_RESULT MyFunctionForLoadingEnables(FLR_ENABLE_E data);
        public delegate FLR_RESULT MyFunctionForDoubles(out double d);
        public delegate FLR_RESULT MyFunctionForLoadingDoubles(double data);
        public delegate FLR_RESULT MyFunctionForFFCMode(out FLR_BOSON_FFCMODE_E mode);
        public delegate FLR_RESULT MyFunctionForLoadingFFCMode(FLR_BOSON_FFCMODE_E mode);
        public delegate FLR_RESULT MyFunctionForColorLUTId(out FLR_COLORLUT_ID_E colorLut);
        public delegate FLR_RESULT MyFunctionForLoadingColorLUTId(FLR_COLORLUT_ID_E colorLut);
        public delegate FLR_RESULT MyFunctionForGainSwitchParams(out FLR_BOSON_GAIN_SWITCH_PARAMS_T gainSwitch);
        public delegate FLR_RESULT MyFunctionForLoadingGainSwitchParams(FLR_BOSON_GAIN_SWITCH_PARAMS_T gainSwitch);
        public delegate FLR_RESULT MyFunctionForUints(out uint d);
        public delegate FLR_RESULT MyFunctionForLoadingUints(uint d);
        public delegate FLR_RESULT MyFunctionForLoadingUShorts(ushort d);
        public delegate FLR_RESULT MyFunctionForGainMode(out FLR_BOSON_GAINMODE_E mode);
        public delegate FLR_RESULT MyFunctionForLoadingGainMode(FLR_BOSON_GAINMODE_E mode);
        public delegate FLR_RESULT MyFunctionForTelemetry(out FLR_TELEMETRY_LOC_E teleLoc);
        public delegate FLR_RESULT MyFunctionForLoadingTelemetry(FLR_TELEMETRY_LOC_E teleLoc);
        public delegate FLR_RESULT MyFunctionForShorts(out short d);
        public delegate FLR_RESULT MyFunctionForLoadingShorts(short d);
        public delegate FLR_RESULT MyFunctionForUShorts(out ushort d);
        #endregion

        /// <summary>
        /// The values 1 and 2 are the same codes that pollGainMode reports for high and low gain
        /// and that GainModeWorker_ProgressChanged tests for.
        /// </summary>
        private enum currGainMode
        {
            highgain = 1,
            lowgain = 2,
        }

        /// <summary>
        /// errorCheck creates a new one for each rejected entry and shows it modally, so the
        /// handler waits until it is closed.
        /// </summary>
        private invalidValueWindow badValPopup;
        /// <summary>
        /// A new one is created on each click of the region-of-interest button and shown modally
        /// over the main window.
        /// </summary>
        private imageStatsRegionOfInterest roiWindowPopup; 

        //Variables used for cacheing text box values in before they are changed.
        private string txtCurrFFCPeriodMin;
        private string txtCurrFFCTempDelta;
        private string txtCurrHitoLoIntensityThresh;
        private string txtCurrHitoLoPopulationThresh;
        private string txtCurrLotoHiPopulationThresh;
        //Count for Config Report
        int lineNumber = 0;

        /// <summary>
        /// This field is not readonly because check_gain_mode swaps in a new worker while a
        /// cancelled one is still finishing its last poll.
        /// </summary>
        private BackgroundWorker gainModeWorker = new BackgroundWorker();
        /// <summary>
        /// Counts the refreshFfcControls calls that were skipped. While it is 0, the next refresh
        /// reads nothing from the camera and only increments it, so every later refresh does the
        /// full read.
        /// </summary>
        private int startup = 0;
        /// <summary>
        /// Shared read-modify-write buffer. Each gain switch slider handler and refreshFfcControls
        /// fill it with a fresh read from the camera before using it, so it never has to be kept in
        /// step with the camera between calls.
        /// </summary>
        private FLR_BOSON_GAIN_SWITCH_PARAMS_T gainSwitchParams = new FLR_BOSON_GAIN_SWITCH_PARAMS_T();
        /// <summary>
        /// One worker is reused for every report. btnConfigReport_Click starts it only when it is
        /// not busy, so two reports never run at once.
        /// </summary>
        private readonly BackgroundWorker configReportWorker = new BackgroundWorker();
        /// <summary>
        /// btnConfigReport_Click sets this to 1 and createReport sets it back to 0 at its end;
        /// createReport writes nothing unless it sees 1.
        /// </summary>
        private int reportFlagWrite = 0;
        /// <summary>
        /// Resolved once when the tab is created. createReport appends a backslash and a numbered
        /// BosonConfigReport file name to it.
        /// </summary>
        private string desktopPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// Reused for every load. btnLoadConfigReport_Click starts it only when it is idle and
        /// passes the chosen file path as the worker argument.
        /// </summary>
        private readonly BackgroundWorker configReportLoaderWorker = new BackgroundWorker();

        public SystemTab()
        {
            InitializeComponent();
            // The FFC section starts open. Each other section's Expanded handler collapses it
            // again when that section is opened.
            expFfcControls.IsExpanded = true;
        }

        //Regular expression to disallow characters so text box only input numbers.
        private static bool IsTextAllowed(string text)
        {
            // The pattern matches any run of characters other than digits, '.' and '-'. So "12.5"
            // and "-3" pass and "12a" fails. Strings such as "" or "1-2" also pass here and are
            // only rejected when errorCheck converts them.
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }



        // Error Checking for all text boxes.
        // Check if strings are valid on update, creates popup window if not, changes min and max appropiratly
        // If the parameter entered is greater than max it sets it to max. If it's lower than min, changes it to the min
        private void errorCheck(string currText, System.Windows.Controls.TextBox regularText, 
            double minParam, double maxParam, Slider currSlider)
        {
            // Order matters here. The slider is moved first, which runs its ValueChanged handler
            // and sends the value to the camera; only after that is the text clamped to the limits
            // passed in.
            try
            {
                bool inputValid = IsTextAllowed(regularText.Text);
                if (inputValid)
                {
                    // Setting Value raises the slider's ValueChanged handler synchronously. That
                    // handler writes to the camera and rewrites this text box from the slider's
                    // value, so the text tested below may already differ from what was typed.
                    currSlider.Value = Convert.ToDouble(regularText.Text);
                    currText = regularText.Text;
                }

                else
                {
                    // The text is put back to the value cached when the box gained focus. A modal
                    // popup then opens 420 units right of and 270 units below the main window's
                    // corner, and this method resumes only after it is closed.
                    regularText.Text = currText;
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow) Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow) Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();

                }

                // Clamping rewrites only the text box; the slider is not set again here. With the
                // FFC period limits of 0 and 7200, a text value of 9000 at this point becomes
                // "7200", and -5 becomes "0".
                if (Convert.ToDouble(regularText.Text) > maxParam)
                {
                    regularText.Text = maxParam.ToString();
                }

                if (Convert.ToDouble(regularText.Text) < minParam)
                {
                    regularText.Text = minParam.ToString();
                }
            }
            catch(Exception except)
            {
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(except.Message);
            }
            
        }

        #region FFC Controls

        /// <summary>
        /// ComboBox Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboFfcMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // result starts at a fixed preset code and is replaced only when a camera call
            // returns. If the catch block prints that preset, the call threw before returning a
            // result. The same pattern repeats throughout this class.
            FLR_RESULT result = (FLR_RESULT) 513;
            FLR_ENABLE_E sffcState;
            try
            {
                // refreshFfcControls also sets SelectedIndex, and any change of index runs this
                // handler, so reading the mode from the camera writes it straight back.
                if (Globals.cameraConnected)
                {
                    // Index order is 0 manual, 1 auto and 2 external, the same mapping
                    // refreshFfcControls uses in reverse. Any other index, such as -1 when nothing
                    // is selected, sends nothing.
                    switch (comboFfcMode.SelectedIndex)
                    {
                        case 0:
                            result = Globals.camera0.bosonSetFFCMode(FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC);
                            break;
                        case 1:
                            result = Globals.camera0.bosonSetFFCMode(FLR_BOSON_FFCMODE_E.FLR_BOSON_AUTO_FFC);
                            break;
                        case 2:
                            //If EFFC is enabled when FFC mode is set to external, send a warning signal since connected sensor is not EFFC enabled
                            result = Globals.camera0.gaoGetSffcState(out sffcState);
                            // The warning window is shown modelessly, so execution continues.
                            // External mode is set whether or not the warning appears, and the
                            // state read's result is overwritten by the set call below.
                            if (sffcState == FLR_ENABLE_E.FLR_ENABLE)
                            {
                                warningWindow warningSffc = new warningWindow();
                                warningSffc.textBlock.Text = "Setting the FFC mode to external will cause the image to deteriorate as Supplemental FFC is turned on. "
                                    +"Turn off Supplemental FFC on the Image Apperance/Advanced panel.";
                                    warningSffc.Left = (Application.Current.MainWindow).Left + 200;
                                warningSffc.Top = (Application.Current.MainWindow).Top + 150;
                                warningSffc.Show();
                            }
                            result = Globals.camera0.bosonSetFFCMode(FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC);
                            break;

                    }
                    
                }
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }

        }
                       

        private void comboFfcIntPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                if (Globals.cameraConnected)
                {
                    // Each index doubles the frame count: 0 sends 2, 1 sends 4, 2 sends 8 and 3
                    // sends 16. refreshFfcControls maps those four counts back to the same
                    // indexes.
                    switch (comboFfcIntPeriod.SelectedIndex)
                    {
                    case 0:
                        result = Globals.camera0.gaoSetNumFFCFrames(2);
                        break;
                    case 1:
                        result = Globals.camera0.gaoSetNumFFCFrames(4);
                        break;
                    case 2:
                        result = Globals.camera0.gaoSetNumFFCFrames(8);
                        break;
                    case 3:
                        result = Globals.camera0.gaoSetNumFFCFrames(16);
                        break;
                    }
                }
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        #region Sliders

        private void sliderFFCPeriodMin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // There is no connection check here; if the camera call throws, the text box
                // update below is skipped. Convert.ToUInt32 rounds to the nearest whole number, so
                // a slider value of 120.6 sends 121 while the text shows "120.6".
                result =
                    Globals.camera0.bosonSetFFCFrameThreshold(Convert.ToUInt32(sliderFFCPeriodMin.Value));
                txtFFCPeriodMin.Text = Math.Round(sliderFFCPeriodMin.Value, 2).ToString();
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        private void txtFFCPeriodMin_LostFocus(object sender, RoutedEventArgs e)
        {
            // Limits of 0 to 7200 apply to the text. txtCurrFFCPeriodMin, filled by the GotFocus
            // handler, is the text restored when the entry holds disallowed characters.
            errorCheck(txtCurrFFCPeriodMin, txtFFCPeriodMin, 0, 7200, sliderFFCPeriodMin);
      }

        private void txtFFCPeriodMin_GotFocus(object sender, RoutedEventArgs e)
        {
            // Caches the text before editing so that errorCheck can put it back after a rejected
            // entry.
            txtCurrFFCPeriodMin = txtFFCPeriodMin.Text;
        }

        private void txtFFCPeriodMin_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Moving focus to the main window's tab control and straight back raises LostFocus,
            // which validates and applies the entry. It then raises GotFocus, which caches the
            // accepted text, and the caret stays in this box.
            if (e.Key == Key.Return)
            {
                ((MainWindow) Application.Current.MainWindow).tabSystemControls.Focus();
                txtFFCPeriodMin.Focus();
            }
        }

        private void sliderFFCTempDelta_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // The camera value is ten times the slider value, so a slider at 2.5 sends 25.
                // refreshFfcControls divides by 10.0 on the way back, turning 25 into 2.5.
                result =
                    Globals.camera0.bosonSetFFCTempThreshold(Convert.ToUInt16(sliderFFCTempDelta.Value*10));
                // The text shows one decimal place, matching the resolution of a tenth that is
                // sent to the camera.
                txtFFCTempDelta.Text = Math.Round(sliderFFCTempDelta.Value, 1).ToString();
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        private void txtFFCTempDelta_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrFFCTempDelta = txtFFCTempDelta.Text;
        }

        private void txtFFCTempDelta_LostFocus(object sender, RoutedEventArgs e)
        {
            // Limits of 0 to 10 on the slider scale correspond to 0 to 100 in the camera's units
            // after the factor of 10.
            errorCheck(txtCurrFFCTempDelta, txtFFCTempDelta, 0, 10, sliderFFCTempDelta);
        }

        private void txtFFCTempDelta_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow) Application.Current.MainWindow).tabSystemControls.Focus();
                txtFFCTempDelta.Focus();
            }
        }

        #endregion

        #endregion

        #region Dynamic Range Controls

        /// <summary>
        /// ComboBox Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboGainMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                if (Globals.cameraConnected)
                {
                    // For the two fixed modes, polling is stopped before the mode is set and the
                    // label is written directly. For auto (index 2), the mode is set first and
                    // polling then keeps the label in step with the table in use.
                    // refreshDynamicControl also reaches this handler by setting SelectedIndex.
                    switch (comboGainMode.SelectedIndex)
                    {
                        case 0:
                            stop_check_gain_mode();
                            result = Globals.camera0.bosonSetGainMode(FLR_BOSON_GAINMODE_E.FLR_BOSON_HIGH_GAIN);
                            lblGainMode.Content = "High";
                            // High is shown on an orange background and Low on grey, the same
                            // colours GainModeWorker_ProgressChanged uses.
                            lblGainMode.Background = new SolidColorBrush(Color.FromArgb(255, 247, 165, 0x00));
                            break;
                        case 1:
                            stop_check_gain_mode();
                            result = Globals.camera0.bosonSetGainMode(FLR_BOSON_GAINMODE_E.FLR_BOSON_LOW_GAIN);
                            lblGainMode.Content = "Low";
                            lblGainMode.Background = new SolidColorBrush(Color.FromArgb(255, 164, 164, 164));
                            break;
                        case 2:
                            
                            result = Globals.camera0.bosonSetGainMode(FLR_BOSON_GAINMODE_E.FLR_BOSON_AUTO_GAIN);
                            check_gain_mode();
                            break;
                    }
                }
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Starts polling the camera for the active gain table while in auto gain mode.
        /// </summary>
        private void check_gain_mode()
        {
            // The worker polls the active table every 400 ms until stop_check_gain_mode cancels
            // it, and reports progress codes 1 and 2 rather than percentages. A poll stopped a
            // moment ago may still be in its sleep, and a busy worker cannot start again, so a new
            // worker takes over and the old one ends after that sleep.
            if (gainModeWorker.CancellationPending)
                gainModeWorker = new BackgroundWorker();
            gainModeWorker.DoWork += pollGainMode;
            gainModeWorker.WorkerSupportsCancellation = true;
            gainModeWorker.WorkerReportsProgress = true;
            gainModeWorker.RunWorkerAsync();
            // The ProgressChanged handler is attached after the worker starts, but the first
            // report comes only after the 400 ms sleep in pollGainMode. BackgroundWorker raises
            // ProgressChanged on the thread that called RunWorkerAsync, here the UI thread, so the
            // handler can update the label.
            gainModeWorker.ProgressChanged += GainModeWorker_ProgressChanged;
        }

        /// <summary>
        /// Stops polling the gain table if it is running.
        /// </summary>
        private void stop_check_gain_mode()
        {
            // Nothing is done when no poll is running. Removing the DoWork handler does not end a
            // loop that is already running. CancelAsync only sets CancellationPending, which
            // pollGainMode tests at the top of each pass.
            if (gainModeWorker.IsBusy)
            {
                gainModeWorker.DoWork -= pollGainMode;
                gainModeWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Polls the table number and reports 1 for high gain and 2 for low gain.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pollGainMode(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker) sender;
            while (!worker.CancellationPending)
            {
                // The sleep comes before the read, so each pass waits 400 ms before asking the
                // camera.
                Thread.Sleep(400);
                uint tableNumber = 0;
                FLR_RESULT result = (FLR_RESULT) 513;
                try
                {
                    result = Globals.camera0.bosonGetTableNumber(ref tableNumber);
                }
                catch (Exception except)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(except.Message);
                }
                // Any nonzero table number reports 1 (high gain) and zero reports 2 (low gain).
                // When the read throws, tableNumber keeps its initial 0, so that pass reports 2.
                if (tableNumber != 0)
                {
                    worker.ReportProgress(1);
                }
                else
                {
                    worker.ReportProgress(2);
                }
            }
        }

        /// <summary>
        /// Progress handler for the gain mode polling, updates the gain mode label
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GainModeWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Codes other than 1 and 2 change nothing.
            if (e.ProgressPercentage == 1)
            {
                lblGainMode.Content = "High";
                lblGainMode.Background = new SolidColorBrush(Color.FromArgb(255, 247, 165, 0x00));
            }
            if (e.ProgressPercentage == 2)
            {
                lblGainMode.Content = "Low";
                lblGainMode.Background = new SolidColorBrush(Color.FromArgb(255, 164, 164, 164));
            }
        }

        #region Sliders

        private void sliderHitoLoIntensityThresh_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // This is a read-modify-write: the current three thresholds are read first, so
                // only the one this slider controls changes and the other two are sent back as the
                // camera reported them. If the read fails, the handler returns before sending
                // anything or updating the text box.
                result = Globals.camera0.bosonGetGainSwitchParams(out gainSwitchParams);
                Globals.checkResultRaiseException("bosonGetGainSwitchParams", result);
                
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
                return;
            }
            // The set step runs only when the read step above succeeded.
            result = (FLR_RESULT)513;
            try
            {
                // Convert.ToUInt16 rounds half to even, so a slider value of 37.5 becomes 38 and
                // 36.5 becomes 36.
                gainSwitchParams.cHighToLowPercent = Convert.ToUInt16(sliderHitoLoIntensityThresh.Value);
                result = Globals.camera0.bosonSetGainSwitchParams(gainSwitchParams);
                Globals.checkResultRaiseException("bosonSetGainSwitchParams", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            // The text box follows the slider after the write attempt; only a failed read skips
            // this line.
            txtHitoLoIntensityThresh.Text = sliderHitoLoIntensityThresh.Value.ToString();
        }

        private void txtHitoLoIntensityThresh_LostFocus(object sender, RoutedEventArgs e)
        {
            // The percent thresholds are limited to 0 through 100.
            errorCheck(txtCurrHitoLoIntensityThresh, txtHitoLoIntensityThresh, 0, 100, sliderHitoLoIntensityThresh);
        }

        private void txtHitoLoIntensityThresh_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrHitoLoIntensityThresh = txtHitoLoIntensityThresh.Text;
        }

        private void txtHitoLoIntensityThresh_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow) Application.Current.MainWindow).tabSystemControls.Focus();
                txtHitoLoIntensityThresh.Focus();
            }
        }

        private void sliderHitoLoPopulationThresh_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // Same read-modify-write as the intensity threshold handler, changing only
                // pHighToLowPercent.
                result = Globals.camera0.bosonGetGainSwitchParams(out gainSwitchParams);
                Globals.checkResultRaiseException("bosonGetGainSwitchParams", result);
                
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
                return;
            }
            result = (FLR_RESULT)513; 
            try
            {
                gainSwitchParams.pHighToLowPercent = Convert.ToUInt16(sliderHitoLoPopulationThresh.Value);
                result = Globals.camera0.bosonSetGainSwitchParams(gainSwitchParams);
                Globals.checkResultRaiseException("bosonSetGainSwitchParams", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            txtHitoLoPopulationThresh.Text = sliderHitoLoPopulationThresh.Value.ToString();
        }

        private void txtHitoLoPopulationThresh_LostFocus(object sender, RoutedEventArgs e)
        {
            errorCheck(txtCurrHitoLoPopulationThresh, txtHitoLoPopulationThresh, 0, 100, sliderHitoLoPopulationThresh);
        }

        private void txtHitoLoPopulationThresh_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrHitoLoPopulationThresh = txtHitoLoPopulationThresh.Text;
        }

        private void txtHitoLoPopulationThresh_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow) Application.Current.MainWindow).tabSystemControls.Focus();
                txtHitoLoPopulationThresh.Focus();
            }
        }

        private void sliderLotoHiPopulationThresh_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // Same read-modify-write as the other two threshold sliders, changing only
                // pLowToHighPercent.
                result = Globals.camera0.bosonGetGainSwitchParams(out gainSwitchParams);
                Globals.checkResultRaiseException("bosonGetGainSwitchParams", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
                return;
            }
            result = (FLR_RESULT)513;
            try
            {
                gainSwitchParams.pLowToHighPercent = Convert.ToUInt16(sliderLotoHiPopulationThresh.Value);
                result = Globals.camera0.bosonSetGainSwitchParams(gainSwitchParams);
                Globals.checkResultRaiseException("bosonSetGainSwitchParams", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            txtLotoHiPopulationThresh.Text = sliderLotoHiPopulationThresh.Value.ToString();
        }

        private void txtLotoHiPopulationThresh_LostFocus(object sender, RoutedEventArgs e)
        {
            errorCheck(txtCurrLotoHiPopulationThresh, txtLotoHiPopulationThresh, 0, 100, sliderLotoHiPopulationThresh);
        }

        private void txtLotoHiPopulationThresh_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrLotoHiPopulationThresh = txtLotoHiPopulationThresh.Text;
        }

        private void txtLotoHiPopulationThresh_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow) Application.Current.MainWindow).tabSystemControls.Focus();
                txtLotoHiPopulationThresh.Focus();
            }
        }

        #endregion

        #endregion

        #region Image Save States and Load States

        private void btnSaveState_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // Unlike the combo handlers, this has no connection check. Any exception from the
                // camera call is caught and shown in the status display.
                result = Globals.camera0.bosonWriteDynamicHeaderToFlash();
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        private void btnRestoreState_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // Nothing on the tab is refreshed afterwards, so the controls show their earlier
                // values until a section is opened again and refreshes.
                result = Globals.camera0.bosonRestoreFactoryDefaultsFromFlash();
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }
        #endregion
        /// <summary>
        /// Refresh all controls in the FFC group box.
        /// </summary>
        public void refreshFfcControls()
        {
            // Clearing the status line first leaves only the messages from this refresh on screen.
            Globals.DisplayStrings("");
            // The first call does nothing but increment startup; only later calls read from the
            // camera.
            if (startup > 0)
            {
                if (Globals.cameraConnected)
                {
                    FLR_BOSON_FFCMODE_E mode;
                    FLR_RESULT result = (FLR_RESULT) 513;
                    try
                    {
                        // Each read has its own try block, so one failed command still lets the
                        // rest of the section refresh.
                        result = Globals.camera0.bosonGetFFCMode(out mode);
                        Globals.checkResultRaiseException("bosonGetFFCMode", result);
                        // Setting SelectedIndex runs comboFfcMode_SelectionChanged. That handler
                        // writes the mode back and, for external mode, may show the warning about
                        // supplemental FFC.
                        if (mode == FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC)
                        {
                            comboFfcMode.SelectedIndex = 0;
                        }
                        if (mode == FLR_BOSON_FFCMODE_E.FLR_BOSON_AUTO_FFC)
                        {
                            comboFfcMode.SelectedIndex = 1;
                        }
                        if (mode == FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC)
                        {
                            comboFfcMode.SelectedIndex = 2;
                        }
                    }
                    catch (Exception except)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(except.Message);
                    }
                    ushort numFrames;
                    result = (FLR_RESULT)513;
                    try
                    {
                        // A count other than 2, 4, 8 or 16 leaves the combo on its current
                        // selection.
                        result = Globals.camera0.gaoGetNumFFCFrames(out numFrames);
                        Globals.checkResultRaiseException("gaoGetNumFFCFrames", result);
                        if (numFrames == 2)
                        {
                            comboFfcIntPeriod.SelectedIndex = 0;
                        }
                        if (numFrames == 4)
                        {
                            comboFfcIntPeriod.SelectedIndex = 1;
                        }
                        if (numFrames == 8)
                        {
                            comboFfcIntPeriod.SelectedIndex = 2;
                        }
                        if (numFrames == 16)
                        {
                            comboFfcIntPeriod.SelectedIndex = 3;
                        }
                    }
                    catch (Exception except)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(except.Message);
                    }
                    result = (FLR_RESULT) 513;
                    try
                    {
                        uint ffcFrameThreshold = 0;
                        result = Globals.camera0.bosonGetFFCFrameThreshold(out ffcFrameThreshold);
                        Globals.checkResultRaiseException("bosonGetFFCFrameThreshold", result);
                        // Assigning the slider runs its ValueChanged handler, which sends the
                        // value back to the camera and fills the text box.
                        sliderFFCPeriodMin.Value = ffcFrameThreshold;
                    }
                    catch (Exception except)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(except.Message);
                    }
                    result = (FLR_RESULT) 513;
                    try
                    {
                        ushort ffcTempThreshold = 0;
                        result = Globals.camera0.bosonGetFFCTempThreshold(out ffcTempThreshold);
                        Globals.checkResultRaiseException("bosonGetFFCTempThreshold", result);
                        // The camera value is in tenths, so 25 becomes 2.5 on the slider, rounded
                        // to one place.
                        sliderFFCTempDelta.Value = Math.Round(ffcTempThreshold/10.0, 1);
                    }
                    catch (Exception except)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(except.Message);
                    }
                    result = (FLR_RESULT) 513;
                    try
                    {
                        // One read fills all three sliders. Each assignment runs that slider's
                        // handler, which reads and writes the parameters again.
                        result = Globals.camera0.bosonGetGainSwitchParams(out gainSwitchParams);
                        Globals.checkResultRaiseException("bosonGetGainSwitchParams", result);
                        sliderHitoLoIntensityThresh.Value = gainSwitchParams.cHighToLowPercent;
                        sliderHitoLoPopulationThresh.Value = gainSwitchParams.pHighToLowPercent;
                        sliderLotoHiPopulationThresh.Value = gainSwitchParams.pLowToHighPercent;
                    }
                    catch (Exception except)
                    {
                        Console.WriteLine("Error: " + result);
                        Globals.DisplayStrings(except.Message);
                    }
                }
                else
                {
                    Globals.DisplayStrings("Camera not connected!");
                }
            }
            else
            {
                startup++;
            }
        }

        /// <summary>
        /// Refresh the gain mode selection from the camera.
        /// </summary>
        public void refreshDynamicControl()
        {
            Globals.DisplayStrings("");

            if (Globals.cameraConnected)
            {
                FLR_RESULT result = (FLR_RESULT) 513;
                FLR_BOSON_GAINMODE_E mode;
                try
                {
                    result = Globals.camera0.bosonGetGainMode(out mode);
                    // The enum's numeric value is used directly as the combo index, so the combo
                    // items have to stay in enum order. Setting the index runs
                    // comboGainMode_SelectionChanged, which sets the mode again and starts polling
                    // when index 2 is chosen.
                    comboGainMode.SelectedIndex = (int) mode;
                }
                catch (Exception except)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(except.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Refresh each control associated with the Image Stats section
        /// </summary>
        public void refreshImageStatsControl()
        {
            Globals.DisplayStrings("");
            if (Globals.cameraConnected) {
                FLR_RESULT result = (FLR_RESULT) 513;
                try {
                    ushort firstBin;
                    // The return codes of these three reads are not examined; only an exception
                    // stops the boxes from being filled. lastBin fills the maximum box and
                    // firstBin fills the minimum box.
                    Globals.camera0.imageStatsGetFirstBin(out firstBin);
                    ushort lastBin;
                    Globals.camera0.imageStatsGetLastBin(out lastBin);
                    ushort mean;
                    Globals.camera0.imageStatsGetMean(out mean);
                    
                    txtMaxPixelValue.Text = lastBin.ToString();
                    txtMinPixelValue.Text = firstBin.ToString();
                    txtFrameMean.Text = mean.ToString();
                }
                catch (Exception except) {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(except.Message);
                }
            }
            else {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        #region Expanded

        /// <summary>
        /// The FFC controls have opened, this function does graphical updates and
        /// calls to refresh the FFC controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expFfcControls_Expanded(object sender, RoutedEventArgs e)
        {
            // Each Expanded handler makes its header white and collapses the other four sections,
            // so only one is open at a time. It then refreshes its section from the camera when
            // the section has a refresh method.
            txtFfcControls.Foreground = Brushes.White;
            expDynRangeCtrls.IsExpanded = false;
            expCfgCtrls.IsExpanded = false;
            expImageStatsCtrls.IsExpanded = false;
            expPixelKillCtrls.IsExpanded = false;
            refreshFfcControls();
        }

        /// <summary>
        /// The Dynamic Range controls have opened, this function does graphical updates and
        /// calls to refresh the dynamic range controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expDynRangeCtrls_Expanded(object sender, RoutedEventArgs e)
        {
            txtDynRangeCtrls.Foreground = Brushes.White;
            expFfcControls.IsExpanded = false;
            expCfgCtrls.IsExpanded = false;
            expImageStatsCtrls.IsExpanded = false;
            expPixelKillCtrls.IsExpanded = false;
            refreshDynamicControl();
        }

        /// <summary>
        /// The Pixel Kill controls opened.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expPixelKillCtrls_Expanded(object sender, RoutedEventArgs e)
        {
            // The pixel kill section reads nothing when it opens. The frame size it needs is read
            // when the kill button is pressed.
            txtPixelKillCtrls.Foreground = Brushes.White;
            expFfcControls.IsExpanded = false;
            expDynRangeCtrls.IsExpanded = false;
            expCfgCtrls.IsExpanded = false;
            expImageStatsCtrls.IsExpanded = false;
        }

        /// <summary>
        /// The Image Save states have opened, this function does graphical updates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expCfgCtrls_Expanded(object sender, RoutedEventArgs e)
        {
            // Opening the configuration section reads nothing from the camera.
            txtCfgCtrls.Foreground = Brushes.White;
            expFfcControls.IsExpanded = false;
            expDynRangeCtrls.IsExpanded = false;
            expImageStatsCtrls.IsExpanded = false;
            expPixelKillCtrls.IsExpanded = false;

        }

        /// <summary>
        /// The image statistics have opened, this function does graphical updates and finds the bins and mean via the refresh.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void expImageStatsCtrls_Expanded(object sender, RoutedEventArgs e) {
            txtImageStatsCtrls.Foreground = Brushes.White;
            expFfcControls.IsExpanded = false;
            expDynRangeCtrls.IsExpanded = false;
            expCfgCtrls.IsExpanded = false;
            expPixelKillCtrls.IsExpanded = false;
            refreshImageStatsControl();
        }
        #endregion

        #region MouseEnter & MouseLeave

        private void expFfcControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expFfcControls.IsExpanded == false) // Visual only if not expanded
            {
                txtFfcControls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); // Dark grey
            }
        }

        private void expFfcControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving always restores white, the same colour an expanded header uses, so the grey
            // lasts only while the pointer is over a collapsed header.
            txtFfcControls.Foreground = Brushes.White;
        }

        private void expDynRangeCtrls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expDynRangeCtrls.IsExpanded == false) // Visual only if not expanded
            {
                txtDynRangeCtrls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); // Dark grey
            }
        }

        private void expDynRangeCtrls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtDynRangeCtrls.Foreground = Brushes.White;
        }

        private void expCfgCtrls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expCfgCtrls.IsExpanded == false) // Visual only if not expanded
            {
                txtCfgCtrls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); // Dark grey
            }
        }

        private void expCfgCtrls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtCfgCtrls.Foreground = Brushes.White;
        }

        private void expImageStatsCtrls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            if (expImageStatsCtrls.IsExpanded == false) {
                txtImageStatsCtrls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127)); // Dark grey
            }
        }

        private void expImageStatsCtrls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            txtImageStatsCtrls.Foreground = Brushes.White;
        }

        private void expPixelKillCtrls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (expPixelKillCtrls.IsExpanded == false)
            {
                txtPixelKillCtrls.Foreground = new SolidColorBrush(Color.FromArgb(255, 127, 127, 127));
            }
        }

        private void expPixelKillCtrls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtPixelKillCtrls.Foreground = Brushes.White;
        }       
        #endregion

        #region Toggle Switches

        #region Freeze Check

        private void switchFFCVideoFreeze_Checked(object sender, RoutedEventArgs e)
        {
            // Nothing is sent when no camera is connected, so the switch can change state without
            // affecting the camera.
            if (Globals.cameraConnected)
            {
                FLR_RESULT result = (FLR_RESULT) 513;
                try
                {
                    result = Globals.camera0.sysctrlSetFreezeState(FLR_ENABLE_E.FLR_ENABLE);
                }
                catch (Exception except)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(except.Message);
                }
            }
        }

        private void switchFFCVideoFreeze_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                FLR_RESULT result = (FLR_RESULT) 513;
                try
                {
                    result = Globals.camera0.sysctrlSetFreezeState(FLR_ENABLE_E.FLR_DISABLE);
                    // A non-OK code is turned into an exception, so it reaches the status display
                    // through the catch block.
                    Globals.checkResultRaiseException("sysctrlSetFreezeState", result);

                }
                catch (Exception except)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(except.Message);
                }
            }
        }
        #endregion

        #endregion

        #region Configuration Report Features

        /// <summary>
        /// Method to create our configuration report. Assigns the configReportWorker do work method to the createReport
        /// method so that it may run asynchonously. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnConfigReport_Click(object sender, RoutedEventArgs e)
        {
            // The busy check stops a second click from starting another report while one is being
            // written; the button is also disabled during the write.
            if (Globals.cameraConnected && !configReportWorker.IsBusy)
            {
                reportFlagWrite = 1;
                // RunWorkerAsync runs createReport on a thread-pool thread, and ProgressChanged
                // comes back on the UI thread to toggle the button.
                configReportWorker.DoWork += createReport;
                configReportWorker.WorkerSupportsCancellation = true;
                configReportWorker.WorkerReportsProgress = true;
                configReportWorker.ProgressChanged += ConfigReportWorker_ProgressChanged;
                configReportWorker.RunWorkerAsync();

            }

        }

        /// <summary>
        /// Method for writing a returning a double camera command to our configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnDouble(MyFunctionForDoubles f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                double valueToRead = 0;
                // Only an exception from the call leads to the error line. Otherwise the value is
                // written as "name : value", for example "Gamma : 0.8", which the loaders split on
                // ':'.
                result = f(out valueToRead);
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                // This error line has no ':'. A later load of the file therefore finds no value on
                // it and skips that setting, but still consumes the line.
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            
        }

        /// <summary>
        /// Method for writing a returning a camera command that's enumerated by FLR_BOSON_FFCMODE_E to our configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnFFCMode(MyFunctionForFFCMode f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_BOSON_FFCMODE_E valueToRead;
                result = f(out valueToRead);
                // Enum values are written by name, such as FLR_BOSON_AUTO_FFC, which
                // loadCommandReturnFFCMode searches for.
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method for writing a returning a camera command that's enumerated by FLR_COLORLUT_ID_E to our configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnColorLutId(MyFunctionForColorLUTId f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_COLORLUT_ID_E valueToRead;
                result = f(out valueToRead);
                // The enum is written by name, and loadCommandReturnColorLutId accepts either the
                // numbered or the named forms.
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            
        }

        /// <summary>
        /// Method for writing a gain switch params object into a configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnGainSwitchParams(MyFunctionForGainSwitchParams f, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_BOSON_GAIN_SWITCH_PARAMS_T valueToRead;
                result = f(out valueToRead);
                // Three lines are written in a fixed order, intensity first and then the two
                // population thresholds; loadCommandReturnGainSwitchParams reads them back in the
                // same order.
                sw.WriteLine("High-To-Low Intensity Threshold : " + valueToRead.cHighToLowPercent);
                sw.WriteLine("High-To-Low Population Threshold : " + valueToRead.pHighToLowPercent);
                sw.WriteLine("Low-To-High Population Threshold : " + valueToRead.pLowToHighPercent);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for High-To-Low Intensity Threshold");
                sw.WriteLine("Error retrieving value for High-To-Low Population Threshold");
                sw.WriteLine("Error retrieving value for Low-To-High Population Threshold");
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method used for writing values that are enumerated by uint for our configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnUint(MyFunctionForUints f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                uint valueToRead;
                result = f(out valueToRead);
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            
        }

        /// <summary>
        /// Method used to write camera command enumerated by FLR_BOSON_GAINMODE_E
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnGainMode(MyFunctionForGainMode f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_BOSON_GAINMODE_E valueToRead;
                result = f(out valueToRead);
                // Written by name, for example "Gain Mode : FLR_BOSON_AUTO_GAIN", which
                // loadCommandReturnGainMode matches by substring.
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method used to write camera command enumerated by FLR_TELEMETRY_LOC_E
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnTelemetry(MyFunctionForTelemetry f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_TELEMETRY_LOC_E valueToRead;
                result = f(out valueToRead);
                // Only names containing FLR_TELEMETRY_LOC_TOP or FLR_TELEMETRY_LOC_BOTTOM can be
                // applied again by loadCommandReturnTelemetry.
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method to write a short to the configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnShort(MyFunctionForShorts f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                short valueToRead = 0;
                result = f(out  valueToRead);
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method for writing a Ushort value to the configuration report,.
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnUShort(MyFunctionForUShorts f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                ushort valueToRead = 0;
                result = f(out valueToRead);
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                sw.WriteLine("Error retrieving value for " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Method for writing a value enumerated by FLR_ENABLE_E to the configuration report
        /// </summary>
        /// <param name="f"></param>
        /// <param name="name"></param>
        /// <param name="sw"></param>
        public void writeCommandReturnEnable(MyFunctionForEnables f, string name, StreamWriter sw)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                FLR_ENABLE_E valueToRead;
                result = f(out valueToRead);
                // Written by name, for example "Entropy : FLR_ENABLE".
                sw.WriteLine(name + " : " + valueToRead);
            }
            catch (Exception except)
            {
                // Unlike the other writers, this error line contains ':'. It holds neither
                // FLR_ENABLE nor FLR_DISABLE, so loadCommandReturnEnable reads it and returns
                // false without sending anything.
                sw.WriteLine("Error retrieving value for: " + name);
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
            
        }


        /// <summary>
        /// This method contains all our camera writing commands for the configuration report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void createReport(object sender, DoWorkEventArgs e)
        {

            // This runs on the worker thread. The flag check means the body runs only after the
            // button has set it.
            if (reportFlagWrite == 1)
            {

                // Reporting 1 first lets the UI thread disable the report button for the whole
                // write.
                configReportWorker.ReportProgress(1);
                StreamWriter writer;
                // If BosonConfigReport1.txt is free, that name is used. Otherwise counting starts
                // at 1 and stops at the first unused number, so with files 1 and 2 already on the
                // desktop the new report is BosonConfigReport3.txt.
                if (!File.Exists(desktopPath + "\\BosonConfigReport1.txt"))
                {
                    writer = File.CreateText(desktopPath + "\\BosonConfigReport1.txt");
                }
                else
                {
                    int fileCounter = 1;
                    while (File.Exists(desktopPath + "\\BosonConfigReport" + fileCounter + ".txt"))
                    {
                        fileCounter++;
                    }
                    writer = File.CreateText(desktopPath + "\\BosonConfigReport" + fileCounter + ".txt");
                }
                // Each setting becomes one line, except the gain switch parameters, which take
                // three. loadInReport reads the file back in exactly this order, so adding,
                // removing or reordering a line here needs the same change there, or every later
                // value goes to the wrong setting.
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetd2br), "DDE", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetDetailHeadroom), "Detail Headroom",
                    writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetdf), "Dampening Factor",
                    writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetGamma), "Gamma", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetLinearPercent),
                    "Linear Percent", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetMaxGain), "Max Gain",
                    writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetOutlierCut), "Outlier Cut",
                    writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetPercentPerBin),
                    "Percent Per Bin", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.agcGetSigmaR), "Smoothing Factor",
                    writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.agcGetUseEntropy), "Entropy", writer);
                writeCommandReturnUint(new MyFunctionForUints(Globals.camera0.bosonGetFFCFrameThreshold),
                    "FFC Frame Threshold", writer);
                writeCommandReturnFFCMode(new MyFunctionForFFCMode(Globals.camera0.bosonGetFFCMode),
                    "FFC Mode", writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.scnrGetEnableState), "SCNR",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.bosonGetFFCTempThreshold),
                    "FFC Temp Delta", writer);
                writeCommandReturnGainMode(new MyFunctionForGainMode(Globals.camera0.bosonGetGainMode),
                    "Gain Mode", writer);
                writeCommandReturnGainSwitchParams(
                    new MyFunctionForGainSwitchParams(Globals.camera0.bosonGetGainSwitchParams), writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.bprGetState), "BPR ENABLE", writer);
                writeCommandReturnColorLutId(new MyFunctionForColorLUTId(Globals.camera0.colorLutGetId),
                    "Color LUT", writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.gaoGetFfcState), "FFC State",
                    writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.gaoGetGainState), "Gain State",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.gaoGetNumFFCFrames),
                    "FFC Frames", writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.spnrGetEnableState), "SPNR State",
                    writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.sysctrlGetFreezeState),
                    "Freeze State", writer);
                writeCommandReturnTelemetry(new MyFunctionForTelemetry(Globals.camera0.telemetryGetLocation),
                    "Telemetry Location", writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.tfGetEnableState), "TF State",
                    writer);
                writeCommandReturnEnable(new MyFunctionForEnables(Globals.camera0.dvoGetAnalogVideoState),
                    "Analog Video State", writer);
                writeCommandReturnEnable(
                    new MyFunctionForEnables(Globals.camera0.bosonGetPermitThermalShutdownOverride),
                    "OverTemp Override State", writer);
                writeCommandReturnUShort(
                    new MyFunctionForUShorts(Globals.camera0.bosonGetOverTempTimerInSec),
                    "OverTemp Timer in Secs", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.spnrGetSFMin), "SF Min", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.spnrGetSFMax), "SF Max", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.spnrGetDFMin), "DF Min", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.spnrGetDFMax), "DF Max", writer);
                writeCommandReturnDouble(new MyFunctionForDoubles(Globals.camera0.spnrGetNormTarget), "Norm Target",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.tfGetDelta_nf), "Delta NF", writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.tfGetTHDeltaMotion), "Delta Motion",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetThColSum), "ThColSum",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetThPixel), "ThPixel", writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetMaxCorr), "MaxCorr", writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetThColSumSafe),
                    "ThColSum Safe", writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetThPixelSafe), "ThPixel Safe",
                    writer);
                writeCommandReturnUShort(new MyFunctionForUShorts(Globals.camera0.scnrGetMaxCorrSafe), "MaxCorr Safe",
                    writer);
                // Closing flushes the buffered text to disk before the button is re-enabled.
                writer.Close();

                // Clearing the flag makes any further createReport call in the same run write
                // nothing until the next click sets it again.
                reportFlagWrite = 0;
                // Reporting 2 lets the UI thread re-enable the button.
                configReportWorker.ReportProgress(2);
            }

            
        }

        /// <summary>
        /// Progress handler for our configReportWorker thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigReportWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            //If we're writing disable the controls
            if (e.ProgressPercentage == 1)
            {
                // ProgressChanged runs on the UI thread, so the button can be changed here.
                btnConfigReport.IsEnabled = false;
                
            }

            //if we've finished writing, re-enable the controls
            if (e.ProgressPercentage == 2)
            {
                btnConfigReport.IsEnabled = true;

            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnValue(MyFunctionForLoadingDoubles f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT)513;
            try
            {
                // Each loader consumes exactly one line even when it cannot use it, which keeps
                // the file position aligned with the call order in loadInReport. At the end of the
                // file ReadLine returns null, the Split throws, and the setting is skipped.
                string strTempLine = sr.ReadLine();
                double valueToWrite;
                string[] spacedArray = strTempLine.Split(':');
                valueToWrite = Math.Round(Convert.ToDouble(spacedArray[1]), 2);
                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }
        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public bool loadCommandReturnEnable(MyFunctionForLoadingEnables f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                FLR_ENABLE_E valueToWrite;

                // The order of the tests does not matter, because "FLR_DISABLE" does not contain
                // "FLR_ENABLE". lineNumber counts the lines this method read, matched or not;
                // loadInReport ignores the returned flag.
                if (strTempLine.Contains("FLR_ENABLE"))
                {

                    valueToWrite = FLR_ENABLE_E.FLR_ENABLE;
                    result = f(valueToWrite);
                    lineNumber++;
                    return true;
                }
                if (strTempLine.Contains("FLR_DISABLE"))
                {
                    valueToWrite = FLR_ENABLE_E.FLR_DISABLE;
                    result = f(valueToWrite);
                    lineNumber++;
                    return true;
                }
                // A line with neither token, such as the writer's error line, sends nothing and
                // returns false.
                lineNumber++;
                return false;
                
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
                return false;
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnFFCMode(MyFunctionForLoadingFFCMode f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                

                // Only these four mode names are recognised; any other text sends nothing.
                if (strTempLine.Contains("FLR_BOSON_AUTO_FFC"))
                {
                    result = f(FLR_BOSON_FFCMODE_E.FLR_BOSON_AUTO_FFC);
                }

                else if (strTempLine.Contains("FLR_BOSON_EXTERNAL_FFC"))
                {
                    result = f(FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC);

                }
                else if (strTempLine.Contains("FLR_BOSON_MANUAL_FFC"))
                {
                    result = f(FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC);
                }
                else if (strTempLine.Contains("FLR_BOSON_SHUTTER_TEST_FFC"))
                {
                    result = f(FLR_BOSON_FFCMODE_E.FLR_BOSON_SHUTTER_TEST_FFC);
                }
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnColorLutId(MyFunctionForLoadingColorLUTId f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();


                // The numbered names are tested first, then the named ones. "FLR_COLORLUT_RAINBOW"
                // is a substring of "FLR_COLORLUT_RAINBOW_HC", so its test also requires the _HC
                // form to be absent; a line naming RAINBOW_HC falls through to the next test and
                // sends FLR_COLORLUT_RAINBOW_HC.
                if (strTempLine.Contains("FLR_COLORLUT_0"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT);
                }

                else if (strTempLine.Contains("FLR_COLORLUT_1"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT);

                }
                else if (strTempLine.Contains("FLR_COLORLUT_2"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_3"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_4"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW);
                }
                else if(strTempLine.Contains("FLR_COLORLUT_5"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA);

                }
                else if (strTempLine.Contains("FLR_COLORLUT_6"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_7"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW);
                }
                else if(strTempLine.Contains("FLR_COLORLUT_8"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_9"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST);
                }

                else if (strTempLine.Contains("FLR_COLORLUT_ARCTIC"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_BLACKHOT"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT);

                }
                else if (strTempLine.Contains("FLR_COLORLUT_DEFAULT"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_DEFAULT);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_GLOBOW"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_GRADEDFIRE"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_HOTTEST"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_IRONBOW"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_LAVA"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_RAINBOW") && !strTempLine.Contains("FLR_COLORLUT_RAINBOW_HC"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_RAINBOW_HC"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC);
                }
                else if (strTempLine.Contains("FLR_COLORLUT_WHITEHOT"))
                {
                    result = f(FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT);
                }

            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnGainSwitchParams(MyFunctionForLoadingGainSwitchParams f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine;
                // The fields are filled from three consecutive lines in the order the report
                // writes them. They are sent in a single call once all three have parsed, so a
                // failure on any line sends nothing.
                FLR_BOSON_GAIN_SWITCH_PARAMS_T valueToWrite = new FLR_BOSON_GAIN_SWITCH_PARAMS_T();

                strTempLine = sr.ReadLine();
                string[] spacedArray = strTempLine.Split(':');
                // For example, "High-To-Low Intensity Threshold : 90" gives 90.
                valueToWrite.cHighToLowPercent = Convert.ToUInt32(spacedArray[1]);

                strTempLine = sr.ReadLine();
                spacedArray = strTempLine.Split(':');
                valueToWrite.pHighToLowPercent = Convert.ToUInt32(spacedArray[1]);

                strTempLine = sr.ReadLine();
                spacedArray = strTempLine.Split(':');
                valueToWrite.pLowToHighPercent = Convert.ToUInt32(spacedArray[1]);

                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnUint(MyFunctionForLoadingUints f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                string[] spacedArray = strTempLine.Split(':');
                // Convert.ToUInt32 throws for fractional text such as "1.5" and for negative text,
                // and the exception skips the setting.
                uint valueToWrite = Convert.ToUInt32(spacedArray[1]);
                
                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnDouble(MyFunctionForLoadingDoubles f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                string[] spacedArray = strTempLine.Split(':');
                // Unlike loadCommandReturnValue, the value is sent without rounding.
                double valueToWrite = Convert.ToDouble(spacedArray[1]);
                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnGainMode(MyFunctionForLoadingGainMode f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                // Names are tested by substring in this order. A line such as "Gain Mode :
                // FLR_BOSON_LOW_GAIN" sends low gain, and an unknown name sends nothing.
                if (strTempLine.Contains("FLR_BOSON_AUTO_GAIN"))
                {
                    result = f(FLR_BOSON_GAINMODE_E.FLR_BOSON_AUTO_GAIN);
                }
                else if(strTempLine.Contains("FLR_BOSON_DUAL_GAIN"))
                {
                    result = f(FLR_BOSON_GAINMODE_E.FLR_BOSON_DUAL_GAIN);
                }
                else if (strTempLine.Contains("FLR_BOSON_HIGH_GAIN"))
                {
                    result = f(FLR_BOSON_GAINMODE_E.FLR_BOSON_HIGH_GAIN);
                }
                else if (strTempLine.Contains("FLR_BOSON_LOW_GAIN"))
                {
                    result = f(FLR_BOSON_GAINMODE_E.FLR_BOSON_LOW_GAIN);
                }
                else if (strTempLine.Contains("FLR_BOSON_MANUAL_GAIN"))
                {
                    result = f(FLR_BOSON_GAINMODE_E.FLR_BOSON_MANUAL_GAIN);
                }
        }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnTelemetry(MyFunctionForLoadingTelemetry f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                // Only bottom and top are recognised; anything else is skipped.
                if (strTempLine.Contains("FLR_TELEMETRY_LOC_BOTTOM"))
                {
                    result = f(FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_BOTTOM);
                }
                else if(strTempLine.Contains("FLR_TELEMETRY_LOC_TOP"))
                {
                    result = f(FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_TOP);
                }
                
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnShort(MyFunctionForLoadingShorts f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                string[] spacedArray = strTempLine.Split(':');
                // Convert.ToInt16 throws for text outside -32768 to 32767, and the exception skips
                // the setting.
                short valueToWrite = Convert.ToInt16(spacedArray[1]);
                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        /// <summary>
        /// Write a value that is read from the config report file
        /// </summary>
        /// <param name="f"></param>
        /// <param name="sr"></param>
        public void loadCommandReturnUShort(MyFunctionForLoadingUShorts f, StreamReader sr)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                string strTempLine = sr.ReadLine();
                string[] spacedArray = strTempLine.Split(':');
                // Values must parse within 0 to 65535; anything else throws and the setting is
                // skipped.
                ushort valueToWrite = Convert.ToUInt16(spacedArray[1]);

                result = f(valueToWrite);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }


        /// <summary>
        /// Button to load the config report. Opens a file browser that filters to show only file prefices that match BosonConfigReport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoadConfigReport_Click(object sender, RoutedEventArgs e)
        {
            //Check if the camera is connected before allowing to load the config report
            if (Globals.cameraConnected && !configReportLoaderWorker.IsBusy)
            {
                //Declare our types of return variables
                string fileToRead = "";
                DialogResult result;
                // isCancelSelected is set when a file is picked with OK and cleared on Cancel. The
                // dialog reopens until the chosen path contains "BosonConfigReport" or Cancel is pressed.
                bool isCancelSelected = false;

                //Create our file browser
                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                //Do not allow the user to exit out of the window until they've selected a valid file or cancel the window
                while (!(fileToRead.Contains("BosonConfigReport")))
                {

                    // The Windows Forms dialog blocks this handler until it closes. An OK with a
                    // name lacking BosonConfigReport leaves the loop condition unmet, so the
                    // dialog opens again.
                    result = openFileDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        fileToRead = openFileDialog.FileName;
                        isCancelSelected = true;
                    }

                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        isCancelSelected = false;
                        break;

                    }

                }

                //Make sure cancel hasn't been pressed
                if (isCancelSelected)
                {

                    // Removing before adding keeps exactly one loadInReport subscription, however
                    // many loads are started.
                    configReportLoaderWorker.DoWork -= loadInReport;
                    configReportLoaderWorker.DoWork += loadInReport;
                    configReportLoaderWorker.WorkerSupportsCancellation = true;
                    configReportLoaderWorker.WorkerReportsProgress = true;
                    // The path travels as the worker argument and is read back from e.Argument in
                    // loadInReport.
                    configReportLoaderWorker.RunWorkerAsync(fileToRead);

                }
                
            }
        }

        /// <summary>
        /// Primary method for loading our config report into the gui and commiting it to the Boson
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadInReport(object sender, DoWorkEventArgs e)
        {
            //Cast the Object passed in as the fileName string
            string fileName = (string)e.Argument;
            // This runs on the worker thread. A missing or locked file throws here, before any
            // setting is sent.
            StreamReader sr = new StreamReader(fileName);

            //A list of all the methods we need to write out to the Boson as well as what variables need to be read in for each method
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetd2br), sr);
            // The calls follow createReport's write order line for line: each helper consumes one
            // line and the gain switch helper consumes three, so the names in the file are never
            // looked up. No progress is reported, and nothing on the tab is refreshed when loading
            // ends.
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetDetailHeadroom), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetdf), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetGamma), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetLinearPercent), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetMaxGain), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetOutlierCut), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetPercentPerBin), sr);
            loadCommandReturnValue(new MyFunctionForLoadingDoubles(Globals.camera0.agcSetSigmaR), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.agcSetUseEntropy), sr);
            loadCommandReturnUint(new MyFunctionForLoadingUints(Globals.camera0.bosonSetFFCFrameThreshold), sr);
            loadCommandReturnFFCMode(new MyFunctionForLoadingFFCMode(Globals.camera0.bosonSetFFCMode), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.scnrSetEnableState), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.bosonSetFFCTempThreshold), sr);
            loadCommandReturnGainMode(new MyFunctionForLoadingGainMode(Globals.camera0.bosonSetGainMode), sr);
            // Consumes the three threshold lines written by writeCommandReturnGainSwitchParams.
            loadCommandReturnGainSwitchParams(
                new MyFunctionForLoadingGainSwitchParams(Globals.camera0.bosonSetGainSwitchParams), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.bprSetState), sr);
            loadCommandReturnColorLutId(new MyFunctionForLoadingColorLUTId(Globals.camera0.colorLutSetId), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.gaoSetFfcState), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.gaoSetGainState), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.gaoSetNumFFCFrames), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.spnrSetEnableState), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.sysctrlSetFreezeState), sr);
            loadCommandReturnTelemetry(new MyFunctionForLoadingTelemetry(Globals.camera0.telemetrySetLocation), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.tfSetEnableState), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.dvoSetAnalogVideoState), sr);
            loadCommandReturnEnable(new MyFunctionForLoadingEnables(Globals.camera0.bosonSetPermitThermalShutdownOverride),
                sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.bosonSetOverTempTimerInSec), sr);
            loadCommandReturnDouble(new MyFunctionForLoadingDoubles(Globals.camera0.spnrSetSFMin), sr);
            loadCommandReturnDouble(new MyFunctionForLoadingDoubles(Globals.camera0.spnrSetSFMax), sr);
            loadCommandReturnDouble(new MyFunctionForLoadingDoubles(Globals.camera0.spnrSetDFMin), sr);
            loadCommandReturnDouble(new MyFunctionForLoadingDoubles(Globals.camera0.spnrSetDFMax), sr);
            loadCommandReturnDouble(new MyFunctionForLoadingDoubles(Globals.camera0.spnrSetNormTarget), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.tfSetDelta_nf), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.tfSetTHDeltaMotion), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetThColSum), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetThPixel), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetMaxCorr), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetThColSumSafe), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetThPixelSafe), sr);
            loadCommandReturnUShort(new MyFunctionForLoadingUShorts(Globals.camera0.scnrSetMaxCorrSafe), sr);
            // Closing releases the file so it can be edited or loaded again.
            sr.Close();





        }

        private bool checkprint_failure(string operation_name, FLR_RESULT result)
        {
            // On failure it prints the operation name and the result's enum name ({1:G}) and
            // returns true; FLR_OK returns false without printing.
            if (result != FLR_RESULT.FLR_OK)
            {
                Console.WriteLine("{0} failed: {1:G}", operation_name, result);
                return true;
            }
            return false;
        }

        #endregion

        #region Test Pattern Control

        private void switchRampEnabled_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // The ramp is enabled first. Each later step is checked, so the first failing
                // command jumps to the catch block and the steps before it stay applied.
                result = Globals.camera0.gaoSetTestRampState(FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetTestRampState", result);
                FLR_TESTRAMP_SETTINGS_T settings;
                // All three fields are assigned before use, which lets the struct be passed
                // without new. The settings ask for increment 1 between start 8000 and end 8320.
                settings.increment = 1;
                settings.start = 8000;
                settings.end = 8320;
                // FFC is switched to external mode before the ramp settings are stored in slot 0
                // and slot 0 is selected.
                result = Globals.camera0.bosonSetFFCMode(FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC);
                Globals.checkResultRaiseException("bosonSetFFCMode", result);
                result = Globals.camera0.testRampSetSettings(0, settings);
                Globals.checkResultRaiseException("testRampSetSettings", result);
                result = Globals.camera0.testRampSetIndex(0);
                Globals.checkResultRaiseException("testRampSetIndex", result);
                result = Globals.camera0.testRampSetMotionState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("testRampSetMotionState", result);
                // The AGC and processing values below are fixed and sent without reading the
                // previous ones first.
                result = Globals.camera0.agcSetUseEntropy(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("agcSetUseEntropy", result);
                result = Globals.camera0.agcSetMaxGain(7);
                Globals.checkResultRaiseException("agcSetMaxGain", result);
                result = Globals.camera0.agcSetDetailHeadroom(0);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", result);
                result = Globals.camera0.agcSetd2br(4);
                Globals.checkResultRaiseException("agcSetd2br", result);
                result = Globals.camera0.agcSetLinearPercent(100);
                Globals.checkResultRaiseException("agcSetLinearPercent", result);
                result = Globals.camera0.agcSetSigmaR(1);
                Globals.checkResultRaiseException("agcSetSigmaR", result);
                result = Globals.camera0.scnrSetEnableState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("scnrSetEnableState", result);
                result = Globals.camera0.spnrSetEnableState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("spnrSetEnableState", result);
                result = Globals.camera0.gaoSetFfcState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetFfcState", result);
                result = Globals.camera0.gaoSetGainState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetGainState", result);
                result = Globals.camera0.gaoSetTempCorrectionState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", result);
                result = Globals.camera0.tfSetEnableState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("tfSetEnableState", result);
                result = Globals.camera0.bprSetState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("bprSetState", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        private void switchRampEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                // The ramp is turned off, and then the dynamic header is read back from flash
                // instead of reversing each setting changed on enable.
                result = Globals.camera0.gaoSetTestRampState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetTestRampState", result);
                result = Globals.camera0.bosonReadDynamicHeaderFromFlash();
                Globals.checkResultRaiseException("bosonReadDynamicHeaderFromFlash", result);
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }

        #endregion

        #region Image Statistics

        /// <summary>
        /// Button click listener for the region of interest buttons in the image stats group box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImageStatsRegionOfInterest_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected) {
                // Shown modally, placed 380 units right of and 200 units below the main window's
                // corner.
                roiWindowPopup = new imageStatsRegionOfInterest();
                roiWindowPopup.Top = ((MainWindow) Application.Current.MainWindow).Top + 200;
                roiWindowPopup.Left = ((MainWindow) Application.Current.MainWindow).Left + 380; 
                roiWindowPopup.ShowDialog();
            }   
        }
        /// <summary>
        /// Button click listener for the refresh buttons in the image stats group box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImageStatsRefresh_Click(object sender, RoutedEventArgs e) {

            if (Globals.cameraConnected){
                // This is the same refresh that runs when the image statistics section opens.
                refreshImageStatsControl();
            }
        }

        /// <summary>
        /// Button Event for the Boson Table Switch Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTableSwitch_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            try
            {
                if (Globals.cameraConnected) {
                    // When no camera is connected, result keeps its preset value, but it is
                    // printed only on an exception.
                    result = Globals.camera0.bosonCheckForTableSwitch();
                }
            }
            catch (Exception except)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(except.Message);
            }
        }
        #endregion

        #region Pixel Kill Control (Area Bit Map)

        /// <summary>
        /// Parse string as an integer within an inclusive range.
        /// </summary>
        /// <param name="input">input text to be parsed</param>
        /// <param name="valid_min">minimum valid result</param>
        /// <param name="valid_max">maximum valid result</param>
        /// <param name="rval">value returned via argument</param>
        /// <returns>true if successful, false if out of range or parsing failed</returns>
        private bool ValidInt(string input, int valid_min, int valid_max, out int rval)
        {
            // Parsing must succeed and the value must lie in the inclusive range. ValidInt("-1",
            // -1, 511, out v) returns true with v = -1, while "512" or "abc" return false.
            if (int.TryParse(input, out rval))
                if (rval >= valid_min)
                    if (rval <= valid_max)
                        return true;

            // A failure always leaves 0 in rval, even when parsing succeeded and only the range
            // check failed.
            rval = 0;
            return false;
        }

        /// <summary>
        /// Test if the text in the Pixel Kill Row selector indicates a
        /// valid pixel kill row.  Note that -1 is valid.
        /// </summary>
        /// <returns>true if input is a valid pixel kill row, false otherwise</returns>
        private bool killPixelRow_Validate(ushort maxrow, out short row)
        {
            var box = txtPixelRow;
            int val;
            // For maxrow 512, the accepted values are -1 through 511. On failure the box is
            // replaced by a hint such as "Row=[0:511]" and the whole hint is selected, so the next
            // keystroke overwrites it.
            if (!ValidInt(box.Text, -1, maxrow-1, out val)) {
                row = 0;
                box.Text = String.Format("Row=[0:{0}]", maxrow-1);
                box.Select(0, box.Text.Length);
                return false;
            }
            else {
                // The int is narrowed to short for the out parameter.
                row = Convert.ToInt16(val);
                return true;
            }
        }

        /// <summary>
        /// Test if the text in the Pixel Kill Column selector indicates a
        /// valid pixel kill column.  Note that -1 is valid.
        /// </summary>
        /// <returns>true if input is a valid pixel kill col, false otherwise</returns>
        private bool killPixelCol_Validate(ushort maxcol, out short col)
        {
            var box = txtPixelCol;
            int val;
            // The same rule applies to columns: -1 through maxcol-1 are accepted, with a
            // "Col=[0:N]" hint on failure.
            if (!ValidInt(box.Text, -1, maxcol-1, out val)) {
                col = 0;
                box.Text = String.Format("Col=[0:{0}]", maxcol-1);
                box.Select(0, box.Text.Length);
                return false;
            }
            else {
                col = Convert.ToInt16(val);
                return true;
            }
        }

        private void btnKillPixel_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = (FLR_RESULT) 513;
            if (Globals.cameraConnected) {
                UInt32 hlines;
                UInt16 numrows, numcols;
                // The capture size supplies the row and column counts that bound both validators
                // and the whole-row and whole-column loops. If it cannot be read, nothing else
                // runs.
                result = Globals.camera0.memGetCaptureSize(out hlines, out numrows, out numcols);
                if (result != FLR_RESULT.FLR_OK) {
                    Globals.DisplayStrings(String.Format("Could not determine frame size: {0}", result.ToString()));
                    return;
                }

                short row, col;
                // Both validators run before the test, so both boxes show hints when both entries
                // are bad.
                bool rowValid = killPixelRow_Validate(numrows, out row);
                bool colValid = killPixelCol_Validate(numcols, out col);
                if (!rowValid || !colValid) {
                    Globals.DisplayStrings( "Invalid Row and/or Column selected");
                }
                else if (row >= 0 && col >=0) {
                    var val = System.Windows.Forms.MessageBox.Show(
                        String.Format("Kill ({0},{1})?", col, row),
                        "Kill Pixel",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (val == DialogResult.No) {
                        Globals.DisplayStrings("Pixel not killed! User Aborted");
                        return;
                    }
                    else {
                        // Both values are already known to be non-negative, so the conversions to
                        // UInt32 succeed.
                        result = Globals.camera0.bosonSetBadPixelLocation(Convert.ToUInt32(row), Convert.ToUInt32(col));
                        if (result != FLR_RESULT.FLR_OK) {
                            Globals.DisplayStrings(
                                String.Format("Failed to kill ({0},{1}) : {2}", col, row, result.ToString()));
                            return;
                        }
                    } 
                }
                else if (row < 0 && col >= 0) {
                    var val = System.Windows.Forms.MessageBox.Show(
                        String.Format("Kill Column {0}?", col),
                        "Kill Pixels",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (val == DialogResult.No) {
                        Globals.DisplayStrings("Pixels not killed! User Aborted");
                        return;
                    }
                    for (UInt32 idx = 0; idx < numrows; ++idx) {
                        result = Globals.camera0.bosonSetBadPixelLocation(idx, Convert.ToUInt32(col));
                        if (result != FLR_RESULT.FLR_OK) {
 
                            Globals.DisplayStrings(
                                String.Format("Failed to kill ({0},{1}) : {2}", col, idx, result.ToString()));
                            return;
                        }
                    }
                }
                else if (col < 0 && row >= 0) {
                    var val = System.Windows.Forms.MessageBox.Show(
                        String.Format("Kill Row {0}?", row),
                        "Kill Pixels",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (val == DialogResult.No) {
                        Globals.DisplayStrings("Pixels not killed! User Aborted");
                        return;
                    }
                    for (UInt32 idx = 0; idx < numcols; ++idx) {
                        result = Globals.camera0.bosonSetBadPixelLocation(Convert.ToUInt32(row), idx);
                        if (result != FLR_RESULT.FLR_OK) {
                            Globals.DisplayStrings(
                                String.Format("Failed to kill ({0},{1}) : {2}", idx, row, result.ToString()));
                            return;
                        }
                    }
                }
                else {
                    // Row and column both set to -1 is refused.
                    Globals.DisplayStrings("Cannot have both row and col set to -1!");
                }
            }
            else {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Implements the save button in the Pixel Kill group
        /// </summary>
        private void btnSavePixels_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected) {
                // The user confirms before anything is written to flash.
                var val = System.Windows.Forms.MessageBox.Show(
                    "Save all current Defective Pixels to User Map?",
                    "Save Defective Pixels",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                if (val == DialogResult.No) {
                    Globals.DisplayStrings("Pixels not saved! User Aborted");
                    return;
                }
                FLR_RESULT result = (FLR_RESULT) 513;
                result = Globals.camera0.bosonWriteBadPixelsToFlash();
                // FLR_OK and result code 3 are both reported as saved; any other code is shown
                // with its text in the failure message.
                if (result == FLR_RESULT.FLR_OK || result == (FLR_RESULT) 3) {
                    Globals.DisplayStrings("Pixels saved to flash.");
                }
                else {
                    Globals.DisplayStrings(String.Format("Pixels not saved! {0}", result.ToString()));
                }
            }
            else {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        #endregion 

    }
}
