/*
 * Backs a WPF panel that configures the on-screen symbols of the camera reached through
 * Globals.camera0. Three expanders cover user symbology, built-in system symbols and two splash
 * screens; opening one folds the others shut and reloads its controls from the camera. Toggle
 * handlers write one enable flag per event. The create, move, show, hide, delete and Z-order
 * buttons first run shared range validators, which rewrite a bad box with a range hint and return
 * false. Uploads of bitmaps, splash images and XML pick a file on the UI thread, load the path
 * into one of three long-lived worker objects, and run the worker's method on a new Thread.
 */
using Boson;
using static Boson.Camera;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using Accord.Video.DirectShow;
using Accord.Video.VFW;
using Accord.Video;
using System.Xml.Linq;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for Symbols.xaml
    /// </summary>
    public partial class Symbols : UserControl
    {
        /// <summary>
        /// Sensor frame size, used as coordinate limits. X positions and widths accept
        /// 0..SYM_COLS-1 (0..639), Y positions and heights 0..SYM_ROWS-1 (0..511), and text size
        /// 8..SYM_ROWS. The splash size check in downloadSplash uses its own literals instead.
        /// </summary>
        public static UInt16 SYM_ROWS = 512;
        public static UInt16 SYM_COLS = 640;

        /// <summary>
        /// Size of the fixed text buffer passed to symbologyCreateText. TextVerifyAndSend keeps at
        /// most MAX_STRING_BYTES - 1 (127) UTF-8 bytes so the last slot can hold the terminating 0.
        /// </summary>
        static byte MAX_STRING_BYTES = 128;

        /// <summary>
        /// One worker of each kind lives as long as the control. Each upload calls Setup on the
        /// same instance and then runs one of its methods on a fresh Thread, so the worker's fields
        /// carry the request from the UI thread to that thread.
        /// </summary>
        private SymbolsBackgroundWorker symbolsBackgroundWorker = null;
        private SplashBackgroundWorker splashBackgroundWorker = null;
        private XMLBackgroundWorker xmlBackgroundWorker = null;
        public Symbols()
        {
            // InitializeComponent must run before refreshSymbols, which writes to
            // switchSymbologyEnable. With no camera connected, refreshSymbols only shows the
            // not-connected message.
            InitializeComponent();
            refreshSymbols();
            symbolsBackgroundWorker = new SymbolsBackgroundWorker();
            splashBackgroundWorker = new SplashBackgroundWorker();
            xmlBackgroundWorker = new XMLBackgroundWorker();
        }
        /// <summary>
        /// Opening any of the three expanders closes the other two, so only one section is open at
        /// a time. It then reloads that section from the camera, so the controls show the camera's
        /// current state rather than what was last typed.
        /// </summary>
        private void expSymbologyControls_Expanded(object sender, RoutedEventArgs e)
        {
            expSystemSymbolControls.IsExpanded = false;
            expSplashScreenSettings.IsExpanded = false;
            refreshSymbols();
        }
        private void expSymbologyControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        private void expSymbologyControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void expSystemSymbolControls_Expanded(object sender, RoutedEventArgs e)
        {
            txtSystemSymbolControls.Foreground = new SolidColorBrush(Colors.White);
            expSymbologyControls.IsExpanded = false;
            expSplashScreenSettings.IsExpanded = false;
            refreshSystemSymbols();
        }

        private void expSystemSymbolControls_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        private void expSystemSymbolControls_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void expSplashScreenSettings_Expanded(object sender, RoutedEventArgs e)
        {
            txtSplashScreenSettings.Foreground = new SolidColorBrush(Colors.White);
            expSymbologyControls.IsExpanded = false;
            expSystemSymbolControls.IsExpanded = false;
            refreshSplashScreenSettings();
        }

        private void expSplashScreenSettings_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        /// <summary>
        /// Each system-symbol switch pair follows this pattern: Checked sends FLR_ENABLE and
        /// Unchecked sends FLR_DISABLE for one FLR_SYSTEMSYMBOLS_SYMBOL_E value. With no camera the
        /// call is skipped without a message and the switch keeps its new position. result starts
        /// as FLR_CAMERA_NOT_CONNECTED so the console line has a value even if the call throws
        /// before assigning it.
        /// </summary>
        private void switchFFCImminentSymbol_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_IMMINENT, FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchFFCImminentSymbol_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_IMMINENT, FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchOverTempSymbol_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_OVER_TEMP, FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchOverTempSymbol_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_OVER_TEMP, FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchLowGainSymbol_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_LOW_GAIN, FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchLowGainSymbol_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_LOW_GAIN, FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }


        /// <summary>
        /// TABLE_SWITCH_DESIRED pair; it has the same shape as the other system-symbol pairs and
        /// differs only in the symbol enum value.
        /// </summary>
        private void switchTableSwitchDesiredSymbol_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_TABLE_SWITCH_DESIRED, FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchTableSwitchDesiredSymbol_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_TABLE_SWITCH_DESIRED, FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchFFCDesiredSymbol_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_DESIRED, FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchFFCDesiredSymbol_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_DESIRED, FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("systemSymbolsSetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Unlike the system symbols, this pair switches the whole user symbology layer through
        /// symbologySetEnable, with no symbol argument.
        /// </summary>
        private void switchSymbologyEnable_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.symbologySetEnable(FLR_ENABLE_E.FLR_ENABLE);
                    Globals.checkResultRaiseException("symbologySetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        private void switchSymbologyEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    result = Globals.camera0.symbologySetEnable(FLR_ENABLE_E.FLR_DISABLE);
                    Globals.checkResultRaiseException("symbologySetEnable", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the symbology master enable and mirrors it on switchSymbologyEnable. It is public
        /// and also runs from the constructor, and it clears the status text first. Any value other
        /// than FLR_ENABLE unchecks the switch.
        /// </summary>
        public void refreshSymbols()
        {       
            Globals.DisplayStrings("");
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            // default(FLR_ENABLE_E) is only a starting value; the ref read below overwrites it.
            FLR_ENABLE_E symEnableStatus = default(FLR_ENABLE_E);
            if (Globals.cameraConnected)
            {
                try
                {
                    // Get the Symbol Enable Status
                    result = Globals.camera0.symbologyGetEnable(ref symEnableStatus);
                    Globals.checkResultRaiseException("symbologyGetEnable", result);
                    // Setting IsChecked raises Checked or Unchecked when the value changes, so the
                    // matching handler above sends the same state back to the camera.
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchSymbologyEnable.IsChecked = true;
                    }
                    else
                    {
                        switchSymbologyEnable.IsChecked = false;
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Reads five system-symbol enables in a fixed order into one reused variable and sets the
        /// matching switch after each read. If a read raises, the catch returns. Switches after the
        /// failing one keep their old positions, while earlier ones are already updated.
        /// </summary>
        private void refreshSystemSymbols()
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            FLR_ENABLE_E symEnableStatus = default(FLR_ENABLE_E);
            if (Globals.cameraConnected)
            {
                try
                {
                    // Get the Symbol Enable Status
                    result = Globals.camera0.systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_DESIRED, ref symEnableStatus);
                    Globals.checkResultRaiseException("systemSymbolsGetEnable", result);
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchFFCDesiredSymbol.IsChecked = true;
                    }
                    else
                    {
                        switchFFCDesiredSymbol.IsChecked = false;
                    }

                    // Each read overwrites symEnableStatus through ref, so the value tested below
                    // belongs to the symbol just queried.
                    result = Globals.camera0.systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_FFC_IMMINENT, ref symEnableStatus);
                    Globals.checkResultRaiseException("systemSymbolsGetEnable", result);
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchFFCImminentSymbol.IsChecked = true;
                    }
                    else
                    {
                        switchFFCImminentSymbol.IsChecked = false;
                    }
                    result = Globals.camera0.systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_LOW_GAIN, ref symEnableStatus);
                    Globals.checkResultRaiseException("systemSymbolsGetEnable", result);
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchLowGainSymbol.IsChecked = true;
                    }
                    else
                    {
                        switchLowGainSymbol.IsChecked = false;
                    }

                    result = Globals.camera0.systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_OVER_TEMP, ref symEnableStatus);
                    Globals.checkResultRaiseException("systemSymbolsGetEnable", result);
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchOverTempSymbol.IsChecked = true;
                    }
                    else
                    {
                        switchOverTempSymbol.IsChecked = false;
                    }

                    result = Globals.camera0.systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E.FLR_SYSTEMSYMBOLS_SYMBOL_TABLE_SWITCH_DESIRED, ref symEnableStatus);
                    Globals.checkResultRaiseException("systemSymbolsGetEnable", result);
                    if (symEnableStatus == FLR_ENABLE_E.FLR_ENABLE)
                    {
                        switchTableSwitchDesiredSymbol.IsChecked = true;
                    }
                    else
                    {
                        switchTableSwitchDesiredSymbol.IsChecked = false;
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Passes a null sender and args to the Get handler, which uses neither of them.
        /// </summary>
        private void refreshSplashScreenSettings()
        {
            Globals.DisplayStrings("");
            if (Globals.cameraConnected)
            {
                btnGetSplashConfigs_Click(null, null);
            }
            else { Globals.DisplayStrings("Camera not connected!"); }
        }
        private void comboSplash1Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void comboSplash2Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Reads background colour, data type and duration for splash slot 0 and then slot 1. The
        /// colour is shown as six upper-case hex digits; for example, 16711680 becomes FF0000. The
        /// data type selects the combo item whose value is the enum's integer as a string, so the
        /// combo items must carry those integer strings as SelectedValue. A failure part-way leaves
        /// the remaining fields as they were.
        /// </summary>
        private void btnGetSplashConfigs_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    uint splashBackgroundColor;
                    FLR_SPLASHSCREEN_FILETYPE_E splashDataType = default(FLR_SPLASHSCREEN_FILETYPE_E);
                    result = Globals.camera0.splashScreenGetBackground(0, out splashBackgroundColor);
                    Globals.checkResultRaiseException("splashScreenGetBackground", result);
                    txtSplash1BackgroundColor.Text = splashBackgroundColor.ToString("X6");
                    result = Globals.camera0.splashScreenGetDataType(0, ref splashDataType);
                    Globals.checkResultRaiseException("splashScreenGetDataType", result);
                    comboSplash1Type.SelectedValue = ((int)splashDataType).ToString();
                    uint splashScreenDuration;
                    result = Globals.camera0.splashScreenGetDuration(0, out splashScreenDuration);
                    Globals.checkResultRaiseException("splashScreenGetDuration", result);
                    txtSplash1Duration.Text = splashScreenDuration.ToString();

                    // The same three reads for slot 1, reusing the locals filled for slot 0.
                    result = Globals.camera0.splashScreenGetBackground(1, out splashBackgroundColor);
                    Globals.checkResultRaiseException("splashScreenGetBackground", result);
                    txtSplash2BackgroundColor.Text = splashBackgroundColor.ToString("X6");
                    result = Globals.camera0.splashScreenGetDataType(1, ref splashDataType);
                    Globals.checkResultRaiseException("splashScreenGetDataType", result);
                    comboSplash2Type.SelectedValue = ((int)splashDataType).ToString();
                    result = Globals.camera0.splashScreenGetDuration(1, out splashScreenDuration);
                    Globals.checkResultRaiseException("splashScreenGetDuration", result);
                    txtSplash2Duration.Text = splashScreenDuration.ToString();
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
            else { Globals.DisplayStrings("Camera not connected!"); }
        }

        // Send all Splash Configs
        private void btnSetSplashConfigs_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    // All six fields are parsed before any set call. A combo with no selection, a
                    // non-numeric duration or a non-hex colour throws here, so nothing is sent.
                    // Once sending starts, a failure stops after the values already written.
                    FLR_SPLASHSCREEN_FILETYPE_E splash1DataType = (FLR_SPLASHSCREEN_FILETYPE_E)int.Parse((string)comboSplash1Type.SelectedValue);
                    FLR_SPLASHSCREEN_FILETYPE_E splash2DataType = (FLR_SPLASHSCREEN_FILETYPE_E)int.Parse((string)comboSplash2Type.SelectedValue);
                    // Convert.ToUInt32 rejects negative numbers and text beyond the uint range by
                    // throwing, so such a duration never reaches the camera.
                    uint splash1Duration = Convert.ToUInt32(txtSplash1Duration.Text);
                    uint splash2Duration = Convert.ToUInt32(txtSplash2Duration.Text);
                    // Expects hex without a prefix, as written by the Get handler and the colour
                    // pickers; FF0000 parses to 16711680. Text longer than six digits is sent as
                    // parsed, within uint's range.
                    uint bckgrndColor1 = UInt32.Parse(txtSplash1BackgroundColor.Text, System.Globalization.NumberStyles.HexNumber);
                    uint bckgrndColor2 = UInt32.Parse(txtSplash2BackgroundColor.Text, System.Globalization.NumberStyles.HexNumber);

                    // For each slot the order is background, then data type, then duration.
                    result = Globals.camera0.splashScreenSetBackground(0, bckgrndColor1);
                    Globals.checkResultRaiseException("splashScreenSetBackground", result);
                    result = Globals.camera0.splashScreenSetDataType(0, splash1DataType);
                    Globals.checkResultRaiseException("splashScreenSetDataType", result);
                    result = Globals.camera0.splashScreenSetDuration(0, splash1Duration);
                    Globals.checkResultRaiseException("splashScreenSetDuration", result);

                    result = Globals.camera0.splashScreenSetBackground(1, bckgrndColor2);
                    Globals.checkResultRaiseException("splashScreenSetBackground", result);
                    result = Globals.camera0.splashScreenSetDataType(1, splash2DataType);
                    Globals.checkResultRaiseException("splashScreenSetDataType", result);
                    result = Globals.camera0.splashScreenSetDuration(1, splash2Duration);
                    Globals.checkResultRaiseException("splashScreenSetDuration", result);
                }
                catch (Exception error)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(error.Message);
                    return;
                }
            }
            else { Globals.DisplayStrings("Camera not connected!"); }
        }
        private void btnSplash2SelectColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // ToArgb includes alpha in the top byte; masking with 0x00FFFFFF keeps 24-bit RGB.
                // Opaque red 0xFFFF0000 becomes "FF0000", the same form the Set handler parses.
                txtSplash2BackgroundColor.Text = ((colorDialog.Color.ToArgb() & 0x00FFFFFF).ToString("X6"));
            }
        }
        private void btnSplash1SelectColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Slot 0 counterpart of the picker above, writing to the first splash colour box.
                txtSplash1BackgroundColor.Text = ((colorDialog.Color.ToArgb() & 0x00FFFFFF).ToString("X6"));
            }
        }

        /// <summary>
        /// Shows exactly one of the four symbology sub-grids for the mode combo's index: 0 bitmap,
        /// 1 text, 2 modify, 3 file. Any other index, including -1 when nothing is selected, hides
        /// all four. labelSymCombo is hidden in every case.
        /// </summary>
        void updateSymbologyControls()
        {
            labelSymCombo.Visibility = Visibility.Hidden;
            switch (comboSymMode.SelectedIndex)
            {
                case 0://Bitmap
                    gridSymbologyModify.Visibility = Visibility.Hidden;
                    gridSymbologyText.Visibility = Visibility.Hidden;
                    gridSymbologyConfig.Visibility = Visibility.Hidden;
                    gridSymbologyBitmap.Visibility = Visibility.Visible;
                    break;
                case 1://Text
                    gridSymbologyModify.Visibility = Visibility.Hidden;
                    gridSymbologyBitmap.Visibility = Visibility.Hidden;
                    gridSymbologyConfig.Visibility = Visibility.Hidden;
                    // Entering text mode resets the font combo to its first entry, which
                    // TextVerifyAndSend turns into font id 1.
                    comboTextFontID.SelectedIndex = 0;//Default 
                    gridSymbologyText.Visibility = Visibility.Visible;
                    break;
                case 2://Modify
                    gridSymbologyBitmap.Visibility = Visibility.Hidden;
                    gridSymbologyText.Visibility = Visibility.Hidden;
                    gridSymbologyConfig.Visibility = Visibility.Hidden;
                    gridSymbologyModify.Visibility = Visibility.Visible;
                    break;

                case 3://File
                    gridSymbologyModify.Visibility = Visibility.Hidden;
                    gridSymbologyBitmap.Visibility = Visibility.Hidden;
                    gridSymbologyText.Visibility = Visibility.Hidden;
                    gridSymbologyConfig.Visibility = Visibility.Visible;
                    break;

                default:
                    gridSymbologyModify.Visibility = Visibility.Hidden;
                    gridSymbologyBitmap.Visibility = Visibility.Hidden;
                    gridSymbologyText.Visibility = Visibility.Hidden;
                    gridSymbologyConfig.Visibility = Visibility.Hidden;
                    break;
            }
        }
        /// <summary>
        /// Both DropDownClosed and SelectionChanged rerun the layout. Running it twice does no harm
        /// because updateSymbologyControls only sets visibilities and the font index.
        /// </summary>
        private void comboSymMode_DropDownClosed(object sender, EventArgs e)
        {
            updateSymbologyControls();
        }

        private void comboSymMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateSymbologyControls();
        }

        /// <summary>
        /// Parses input as Int32 and accepts it only within the inclusive range
        /// valid_min..valid_max. Any failure sets rval to 0 and returns false: non-numeric, empty,
        /// null or out of range. Example: "700" against 0..639 parses but fails the upper bound.
        /// </summary>
        bool ValidInt(string input, int valid_min, int valid_max, out int rval)
        {
            if (Int32.TryParse(input, out rval))
            {
                if ((rval >= valid_min) && (rval <= valid_max))
                {
                    return true;
                }
            }
            rval = 0;
            return false;
        }

        /// <summary>
        /// Builds a text symbol from the text tab and sends it with symbologyCreateText. It encodes
        /// the text, checks the connection, and validates ID, width, height, X, Y and size in that
        /// order. It then derives the font id, parses the colour and sends. Every early exit
        /// returns FLR_CAMERA_NOT_CONNECTED, including a failed field check, after which the
        /// validator has already replaced the bad box with its range hint.
        /// </summary>
        private FLR_RESULT TextVerifyAndSend()
        {
            // The length limit counts UTF-8 bytes, not characters, so non-ASCII text reaches it
            // sooner.
            byte[] symbolText_ba = Encoding.UTF8.GetBytes(this.symTextText.Text);
            int strLength = symbolText_ba.Length;
            // For a 200-byte string, strLength becomes 127. The "TooLong:" prefix goes into the
            // box only; symbolText_ba was encoded beforehand and does not contain it.
            if (strLength > (MAX_STRING_BYTES - 1))
            {
                this.symTextText.Text = string.Format("TooLong:{0}", this.symTextText.Text);
                strLength = MAX_STRING_BYTES - 1;
            }
            // Resizing to exactly 128 either pads with zero bytes or cuts off the tail, and
            // writing 0 at strLength ends the string. For "ABC", bytes 0..2 hold the text and byte
            // 3 onward is 0. For 200 bytes, bytes 0..126 are kept and byte 127 becomes 0.
            Array.Resize<byte>(ref symbolText_ba, MAX_STRING_BYTES);//append a 0
            symbolText_ba[strLength] = 0;


            // The connection check comes after encoding, so the TooLong marker may already be in
            // the box when no camera is connected.
            if (!Globals.cameraConnected)
            {
                Globals.DisplayStrings("Camera not connected!");
                return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
            //VERIFY AND PARSE FIELDS
            byte symID;
            // Fields are validated one at a time and the first failure returns, so only that box
            // receives a range hint.
            bool valid = symID_Validate(this.symTextID, out symID);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }


            short symWidth;
            valid = symWidth_Validate(this.symTextWidth, out symWidth);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symHeight;
            valid = symHeight_Validate(this.symTextHeight, out symHeight);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symXposition;
            valid = symXpos_Validate(this.symTextXpos, out symXposition);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symYposition;
            valid = symYpos_Validate(this.symTextYpos, out symYposition);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symSize;
            // Size accepts 8..SYM_ROWS (8..512), while the other fields stop one below their
            // limit.
            valid = symSize_Validate(this.symTextSize, out symSize);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            // Font ids are the combo index plus one, so the first entry sends 1. With no selection
            // the index is -1 and 0 is sent.
            sbyte symFontId = Convert.ToSByte(this.comboTextFontID.SelectedIndex + 1);

            //SEND COMMAND
            try
            {
                // The color box holds hex without a prefix. Text that is not hex, or none, throws
                // here, and the catch below reports it before anything is sent.
                uint RGB_Color = UInt32.Parse(this.symTextColor.Text, System.Globalization.NumberStyles.HexNumber);
                if (Globals.cameraConnected)
                {
                    // Width, height and positions are shorts already checked to 0..639 or 0..511.
                    // Alignment combines the LEFT and MIDDLE flags, and the colour is masked to 24
                    // bits before sending.
                    FLR_RESULT result = Globals.camera0.symbologyCreateText(
                        symID, //byte symbolId, 0-
                        symXposition,//ushort xpos,
                        symYposition, //ushort ypos,
                        symWidth, //ushort width,
                        symHeight,//ushort height,
                        symFontId, //sbyte fontId, 0-
                        symSize, //ushort size,
                        FLR_SYMBOLOGY_TEXT_ALIGNMENT_E.FLR_SYMBOLOGY_TEXT_ALIGNMENT_LEFT | FLR_SYMBOLOGY_TEXT_ALIGNMENT_E.FLR_SYMBOLOGY_TEXT_ALIGNMENT_MIDDLE,//FLR_SYMBOLOGY_TEXT_ALIGNMENT_E hAlignment,
                        0x00FFFFFF & RGB_Color,//foreGroundColor,
                        symbolText_ba //char textString["128" = MAXSTRING]
                    );
                    // On a non-OK result, the enum name and a colon are put in front of the typed
                    // text. The result is returned either way.
                    if (result != FLR_RESULT.FLR_OK)
                    {
                        this.symTextText.Text = this.symTextText.Text.Insert(0, string.Format("{0}:", result.ToString()));
                    }
                    return result;
                }
                else //if cameraconnected
                {
                    this.symTextText.Text.Insert(0, "CameraNotConnected:");
                    return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                }
            }
            catch (Exception error)
            {
                // Reached when the colour text does not parse as hex or when the camera call
                // throws. The message is shown and FLR_CAMERA_NOT_CONNECTED is returned.
                Globals.DisplayStrings(error.Message);
                return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }

        }
        /// <summary>
        /// Create only: the symbol is defined on the camera but not shown.
        /// </summary>
        private void btnSymTextCreate_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = TextVerifyAndSend();

            if (result != FLR_RESULT.FLR_OK)
            {
                this.symTextText.Text.Insert(0, result.ToString() + ":");
            }
        }

        /// <summary>
        /// Creates the symbol, then calls showID for the ID in symTextID only when the result is
        /// FLR_OK, which sends symbologyUpdateAndShow with 1.
        /// </summary>
        private void btnSymTextCreateAndShow_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = TextVerifyAndSend();

            if (result != FLR_RESULT.FLR_OK)
            {
                this.symTextText.Text.Insert(0, result.ToString() + ":");
            }
            else
                showID(symTextID);
        }

        /// <summary>
        /// Validates ID, X and Y, then asks for an image file. It hands path, ID, position and
        /// showafter to symbolsBackgroundWorker and runs OpenAndSendBitmapData on a new thread.
        /// FLR_OK only means the thread was started; reading and sending happen later on that
        /// thread. A failed field, a cancelled dialog or an empty name returns
        /// FLR_CAMERA_NOT_CONNECTED.
        /// </summary>
        private FLR_RESULT BitmapVerifyAndSend(bool showafter = false)
        {
            if (!Globals.cameraConnected)
            {
                Globals.DisplayStrings("Camera not connected!");
                return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
            bool valid;
            byte symID;
            valid = symID_Validate(this.symBitmapID, out symID);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symXposition;
            valid = symXpos_Validate(this.symBitmapXpos, out symXposition);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            short symYposition;
            valid = symYpos_Validate(this.symBitmapYpos, out symYposition);
            if (!valid) { return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED; }

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Bitmaps | *.png; *.bmp; *.jpg; *.jpeg; | All (*.*) | *.*";
            openFileDialog.Title = "Select symbol bitmap File";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (openFileDialog.FileName != "")
                {
                    // Splitting the dialog's FileName and recombining it gives back the same full
                    // path.
                    string dirpath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                    string filename = System.IO.Path.GetFileName(openFileDialog.FileName);
                    string path = System.IO.Path.Combine(dirpath, filename);

                    // Setup runs first, and the position and showafter fields are set after it,
                    // all before Start, so the thread sees the whole request.
                    symbolsBackgroundWorker.Setup(path, symID);
                    symbolsBackgroundWorker.posx = symXposition;
                    symbolsBackgroundWorker.posy = symYposition;
                    symbolsBackgroundWorker.showafter = showafter;
                    Thread bitmapWorkThread = new Thread(symbolsBackgroundWorker.OpenAndSendBitmapData);
                    bitmapWorkThread.Start();
                    return FLR_RESULT.FLR_OK;

                }
                else return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
            else return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
        }

        /// <summary>
        /// Sends symbologyUpdateAndShow with 1 for the ID parsed from IDBox; the hide button sends
        /// 0 for the same call. Byte.Parse accepts 0..255 and throws otherwise, which the catch
        /// reports. Every caller here validates the box to 0..254 first.
        /// </summary>
        private void showID(TextBox IDBox)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (Globals.cameraConnected)
            {
                try
                {
                    byte id = Byte.Parse(IDBox.Text);

                    result = Globals.camera0.symbologyUpdateAndShow(id, 1);
                    Globals.checkResultRaiseException("symbologyUpdateAndShow", result);
                    if (result != FLR_RESULT.FLR_OK)
                    {
                        IDBox.Text.Insert(0, result.ToString() + ":");
                    }
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                    Globals.DisplayStrings(e.Message);
                }
            }
            else
                Globals.DisplayStrings("Camera not connected!");
        }
        /// <summary>
        /// Both bitmap buttons share BitmapVerifyAndSend; only the showafter flag differs.
        /// </summary>
        private void btnSymBitmapReadFileAndShow_Click(object sender, RoutedEventArgs e)
        {
            BitmapVerifyAndSend(true);
        }
        private void btnSymBitmapReadFile_Click(object sender, RoutedEventArgs e)
        {
            BitmapVerifyAndSend(false);
        }
        /// <summary>
        /// The ID is validated against 0..254 before showID parses it. On failure the box is
        /// replaced with the range hint, marked "InvalidID:".
        /// </summary>
        private void btnSymModifyShow_Click(object sender, RoutedEventArgs e)//Show 
        {
            {
                // A missing connection is marked in the ID box itself, for example
                // "NotConnected:12", and nothing is sent.
                if (!Globals.cameraConnected)
                {
                    symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
                    return;
                }
                byte id;
                if (symID_Validate(symModifyID, out id))
                {
                    showID(symModifyID);
                }
                else
                {
                    symModifyID.Text = symModifyID.Text.Insert(0, "InvalidID:");
                }
            }
        }

        /// <summary>
        /// Hide reuses symbologyUpdateAndShow with 0. On a bad ID, symID_Validate has already
        /// replaced the text with its range hint, so the box ends up reading
        /// "InvalidID:ID=[0:254]".
        /// </summary>
        private void btnSymModifyHide_Click(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            try
            {
                if (!Globals.cameraConnected)
                {
                    symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
                    return;
                }
                byte id;
                if (symID_Validate(symModifyID, out id))
                {
                    result = Globals.camera0.symbologyUpdateAndShow(id, 0);
                    Globals.checkResultRaiseException("symbologyUpdateAndShow", result);
                    if (result != FLR_RESULT.FLR_OK)
                    {
                        symModifyID.Text.Insert(0, result.ToString() + ":");
                    }
                }
                else
                {
                    symModifyID.Text = symModifyID.Text.Insert(0, "InvalidID:");
                }

            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
            }
        }
        /// <summary>
        /// Sets the symbol's Z order and then shows it. The &amp;&amp; chain short-circuits, so the
        /// Z box is only checked, and rewritten on failure, when the ID passes. Z accepts 0..255
        /// while IDs stop at 254. If either check fails, nothing is sent and only the rewritten box
        /// signals it.
        /// </summary>
        private void btnSymModifySetZAndShow_Click(object sender, RoutedEventArgs e)
        {
            if (!Globals.cameraConnected)
            {
                symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
            }
            else
            {
                try
                {
                    byte id;
                    byte Zpos;
                    if (symID_Validate(symModifyID, out id) && symZpos_Validate(symModifyZpos, out Zpos))
                    {
                        FLR_RESULT result = Globals.camera0.symbologySetZorder(id, Zpos);
                        Globals.checkResultRaiseException("symbologySetZorder", result);

                        if (result != FLR_RESULT.FLR_OK)
                        {
                            symModifyID.Text.Insert(0, string.Format("{0}:", result.ToString()));
                        }
                        else
                            showID(symModifyID);
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }
            }
        }

        /// <summary>
        /// Moves the symbol relative to where it is; offsets accept -639..639 for X and -511..511
        /// for Y. SYM_COLS and SYM_ROWS are UInt16, but the subtraction and negation happen in int,
        /// so -1 * (SYM_COLS - 1) is -639 with no unsigned wrap. On FLR_OK the symbol is then
        /// shown.
        /// </summary>
        private void btnSymModifyMoveAndShow_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                try
                {
                    byte id;
                    short Xoff, Yoff;
                    if (symID_Validate(symModifyID, out id) && symXoff_Validate(symModifyXoff, out Xoff) && symYoff_Validate(symModifyYoff, out Yoff))
                    {
                        FLR_RESULT result = Globals.camera0.symbologyMoveByOffset(id, Xoff, Yoff);
                        Globals.checkResultRaiseException("symbologyMoveByOffset", result);

                        if (result != FLR_RESULT.FLR_OK)
                        {
                            symModifyID.Text.Insert(0, string.Format("{0}:", result.ToString()));
                            return;
                        }
                        showID(symModifyID);
                    }

                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }

            }
            else
            {
                symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Absolute move through symbologyMoveSprite, with X in 0..639 and Y in 0..511. On a non-OK
        /// result, its name and a colon prefix the ID box and the method returns before showing.
        /// </summary>
        private void btnSymModifySetPosAndShow_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                try
                {
                    byte id;
                    short symPos_x, symPos_y;
                    if (symID_Validate(symModifyID, out id) && symXpos_Validate(symModifyXpos, out symPos_x) && symYpos_Validate(symModifyYpos, out symPos_y))
                    {
                        FLR_RESULT result = Globals.camera0.symbologyMoveSprite(id, symPos_x, symPos_y);


                        if (result != FLR_RESULT.FLR_OK)
                        {
                            symModifyID.Text = symModifyID.Text.Insert(0, string.Format("{0}:", result.ToString()));
                            return;
                        }

                        showID(symModifyID);
                    }

                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }
            }
            else
            {
                symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Deletes the symbol for a valid ID. On a bad ID the box holds the range hint and nothing
        /// is sent.
        /// </summary>
        private void btnSymDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                try
                {
                    byte id;

                    if (symID_Validate(symModifyID, out id))
                    {
                        FLR_RESULT result = Globals.camera0.symbologyDelete(id);
                        Globals.checkResultRaiseException("symbologyDelete", result);

                        if (result != FLR_RESULT.FLR_OK)
                        {
                            symModifyID.Text.Insert(0, string.Format("{0}:", result.ToString()));
                        }

                    }

                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }
            }
            else
            {
                symModifyID.Text = symModifyID.Text.Insert(0, "NotConnected:");
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Asks the camera to save its current symbology configuration. A non-OK result reaches
        /// only the console; the user sees a message only when an exception is caught.
        /// </summary>
        private void btnSymSaveXML_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                try
                {
                    FLR_RESULT result = Globals.camera0.symbologySaveConfiguration();
                    Globals.checkResultRaiseException("symbologySaveConfiguration", result);

                    if (result != FLR_RESULT.FLR_OK)
                    {
                        Console.WriteLine("Failed to save Symbology XML : {0}", result.ToString());
                    }

                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }

        /// <summary>
        /// Asks the camera to reload its stored symbology configuration. The controls on this panel
        /// are not refreshed afterwards.
        /// </summary>
        private void btnSymReloadXML_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.cameraConnected)
            {
                try
                {
                    FLR_RESULT result = Globals.camera0.symbologyReloadConfiguration();
                    Globals.checkResultRaiseException("symbologyReloadConfiguration", result);

                    if (result != FLR_RESULT.FLR_OK)
                    {
                        Console.WriteLine("Failed to load Symbology XML : {0}", result.ToString());
                    }

                }
                catch (Exception error)
                {
                    Console.WriteLine(error.Message);
                    Globals.DisplayStrings(error.Message);
                }
            }
            else
            {
                Globals.DisplayStrings("Camera not connected!");
            }
        }
        private void btnTextSelectColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Uses the same 24-bit hex form as the splash pickers; TextVerifyAndSend parses it
                // back and masks it to 24 bits again before sending.
                symTextColor.Text = ((colorDialog.Color.ToArgb() & 0x00FFFFFF).ToString("X6"));
            }
        }

        /// <summary>
        /// Each validator below follows one pattern. It runs ValidInt with a fixed range; on
        /// failure it zeroes the out value, replaces the box with a range hint such as
        /// "ID=[0:254]", and selects all of it so the next typing overwrites it.
        /// </summary>
        bool symID_Validate(TextBox textbox, out byte symID)
        {
            int rval;
            if (!ValidInt(textbox.Text, 0, 254, out rval))
            {
                symID = 0;
                textbox.Text = "ID=[0:254]";
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                // rval is within 0..254 here, so Convert.ToByte cannot overflow.
                symID = Convert.ToByte(rval);
                return true;
            }
        }
        bool symWidth_Validate(TextBox textbox, out short symWidth)
        {
            int rval;
            // SYM_COLS - 1 is the int 639, so the hint reads "W=[0:639]".
            if (!ValidInt(textbox.Text, 0, SYM_COLS - 1, out rval))
            {
                symWidth = 0;
                textbox.Text = string.Format("W=[0:{0}]", SYM_COLS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symWidth = Convert.ToInt16(rval);
                return true;
            }
        }
        bool symHeight_Validate(TextBox textbox, out short symHeight)
        {
            int rval;
            // Heights share the Y limit, 0..511, with the hint "H=[0:511]".
            if (!ValidInt(textbox.Text, 0, SYM_ROWS - 1, out rval))
            {
                symHeight = 0;
                textbox.Text = string.Format("H=[0:{0}]", SYM_ROWS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symHeight = Convert.ToInt16(rval);
                return true;
            }
        }

        bool symXpos_Validate(TextBox textbox, out short symXPos)
        {
            int rval;
            if (!ValidInt(textbox.Text, 0, SYM_COLS - 1, out rval))
            {
                symXPos = 0;
                textbox.Text = string.Format("X=[0:{0}]", SYM_COLS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symXPos = Convert.ToInt16(rval);
                return true;
            }
        }
        bool symYpos_Validate(TextBox textbox, out short symYPos)
        {
            int rval;
            if (!ValidInt(textbox.Text, 0, SYM_ROWS - 1, out rval))
            {
                symYPos = 0;
                textbox.Text = string.Format("Y=[0:{0}]", SYM_ROWS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symYPos = Convert.ToInt16(rval);
                return true;
            }
        }
        bool symSize_Validate(TextBox textbox, out short symSize)
        {
            int rval;
            // The lower bound is 8 and the upper bound is SYM_ROWS itself, 512. Both "7" and "513"
            // fail with the hint "Size=[8:512]".
            if (!ValidInt(textbox.Text, 8, SYM_ROWS, out rval))
            {
                symSize = 0;
                textbox.Text = string.Format("Size=[8:{0}]", SYM_ROWS);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symSize = Convert.ToInt16(rval);
                return true;
            }
        }

        bool symYoff_Validate(TextBox textbox, out short symYoff)
        {
            int rval;
            // Negative offsets are allowed: the range is -511..511, computed in int.
            if (!ValidInt(textbox.Text, -1 * (SYM_ROWS - 1), SYM_ROWS - 1, out rval))
            {
                symYoff = 0;
                textbox.Text = string.Format("Y=[0:{0}]", SYM_ROWS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symYoff = Convert.ToInt16(rval);
                return true;
            }
        }
        bool symXoff_Validate(TextBox textbox, out short symXoff)
        {
            int rval;
            // Range -639..639. The result fits in a short, and Convert.ToInt16 below keeps the
            // sign.
            if (!ValidInt(textbox.Text, -1 * (SYM_COLS - 1), SYM_COLS - 1, out rval))
            {
                symXoff = 0;
                textbox.Text = string.Format("X=[0:{0}]", SYM_COLS - 1);
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symXoff = Convert.ToInt16(rval);
                return true;
            }
        }
        bool symZpos_Validate(TextBox textbox, out byte symZpos)
        {
            int rval;
            // Full byte range 0..255, so the conversion below always fits.
            if (!ValidInt(textbox.Text, 0, 255, out rval))
            {
                symZpos = 0;
                textbox.Text = "Z=[0:255]";
                textbox.Select(0, textbox.Text.Length);
                return false;
            }
            else
            {
                symZpos = Convert.ToByte(rval);
                return true;
            }
        }
        // Open a splash image, check its size and send it to the camera in the background
        private FLR_RESULT downloadSplash(int splashNumber)
        {
            try
            {
                if (Globals.cameraConnected == false)
                {
                    Globals.DisplayStrings("Camera not connected!");
                    return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                }

                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Images(*.png)|*.png|All (*.*)|*.*";
                openFileDialog.Title = "Select Splash File";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // An empty FileName after OK returns FLR_CAMERA_NOT_CONNECTED, the same code
                    // as a cancelled dialog.
                    if (openFileDialog.FileName != "")
                    {
                        string dirpath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                        string filename = System.IO.Path.GetFileName(openFileDialog.FileName);
                        string filepath = System.IO.Path.Combine(dirpath, filename);

                        // Image size checks
                        Bitmap tempBitmap = new Bitmap(filepath);
                        // Only 320x256 and 640x512 pass. Any other size, for example 640x480,
                        // shows the size message and returns before anything is sent. The Bitmap
                        // loaded for this check is not passed on; the worker receives the path.
                        if (!((tempBitmap.Height == 256 && tempBitmap.Width == 320)
                           || (tempBitmap.Height == 512 && tempBitmap.Width == 640)))
                        {
                            Globals.DisplayStrings("Improper Splash Screen File Size!");
                            return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                        }
                        // The progress window is placed 200 px below and 380 px right of the main
                        // window's top-left corner. It is given to the worker along with the slot
                        // number and path. The thread starts before ShowProgressDialog is called,
                        // so the worker can report to a window that already exists.
                        currentlyUpgradingWindow curUpg = new currentlyUpgradingWindow();
                        curUpg.DisplayString = "Sending Splash....";
                        curUpg.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                        curUpg.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;

                        splashBackgroundWorker.Setup(splashNumber, filepath, curUpg);
                        Thread splashWorkThread = new Thread(splashBackgroundWorker.OpenAndSendSplashData);
                        splashWorkThread.Start();
                        curUpg.ShowProgressDialog();
                        // FLR_OK means the transfer thread was started, not that the splash
                        // reached the camera.
                        return FLR_RESULT.FLR_OK;
                    }
                    else
                        return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                }
                else
                    return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
                return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
        }

        /// <summary>
        /// The splash buttons read the JFFS2 state first and only download when it is
        /// FLR_JFFS2_STATE_MOUNTED; this one targets slot 0, the next one slot 1. The state read
        /// happens before downloadSplash's own connection check.
        /// </summary>
        private void btnDownloadFirstSplash_Click(object sender, RoutedEventArgs e)
        {
            FLR_JFFS2_STATE_E state = default(FLR_JFFS2_STATE_E);
            try
            {
                FLR_RESULT result = FLR_RESULT.FLR_OK;
                result = Globals.camera0.jffs2GetState(ref state);
                Globals.checkResultRaiseException("jffs2GetState", result);
                if (state == FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED)
                {
                    downloadSplash(0);
                }
                else
                    Globals.DisplayStrings("JFFS2 not mounted. Cannot write splash!");
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
                return;
            }
        }

        private void btnDownloadSecondSplash_Click(object sender, RoutedEventArgs e)
        {
            FLR_JFFS2_STATE_E state = default(FLR_JFFS2_STATE_E);
            try
            {
                FLR_RESULT result = FLR_RESULT.FLR_OK;
                result = Globals.camera0.jffs2GetState(ref state);
                Globals.checkResultRaiseException("jffs2GetState", result);
                if (state == FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED)
                {
                    downloadSplash(1);
                }
                else
                    Globals.DisplayStrings("JFFS2 not mounted. Cannot write splash!");
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
                return;
            }
        }
        // Download a custom symbology XML file to the camera
        private FLR_RESULT downloadXML()
        {
            try
            {
                if (Globals.cameraConnected == false)
                {
                    Globals.DisplayStrings("Camera not connected!");

                    return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                }

                System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Filter = "Config (*.xml)|*.xml|All (*.*)|*.*";
                openFileDialog.Title = "Select Persistent Symbology Config File";

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (openFileDialog.FileName != "")
                    {
                        string dirpath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
                        string filename = System.IO.Path.GetFileName(openFileDialog.FileName);
                        string filepath = System.IO.Path.Combine(dirpath, filename);


                        // Uses the same progress window placement as splash uploads. The XML
                        // content is not checked here; the worker receives only the path.
                        currentlyUpgradingWindow curUpg = new currentlyUpgradingWindow();
                        curUpg.DisplayString = "Sending XML....";
                        curUpg.Top = ((MainWindow)Application.Current.MainWindow).Top + 200;
                        curUpg.Left = ((MainWindow)Application.Current.MainWindow).Left + 380;
                        xmlBackgroundWorker.Setup(filepath, curUpg);
                        Thread xmlWorkThread = new Thread(xmlBackgroundWorker.OpenAndSendConfigXML);
                        xmlWorkThread.Start();
                        curUpg.ShowProgressDialog();
                        return FLR_RESULT.FLR_OK;
                    }
                    else
                        return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                }
                else
                    return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
                return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            }
        }

        /// <summary>
        /// As with the splash buttons, sending the XML requires a mounted JFFS2 state. Otherwise a
        /// message is shown and no file dialog opens.
        /// </summary>
        private void btnSymSendXML_Click(object sender, RoutedEventArgs e)
        {
            FLR_JFFS2_STATE_E state = default(FLR_JFFS2_STATE_E);
            try
            {
                FLR_RESULT result = FLR_RESULT.FLR_OK;
                result = Globals.camera0.jffs2GetState(ref state);
                Globals.checkResultRaiseException("jffs2GetState", result);
                if (state == FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED)
                {
                    downloadXML();
                }
                else
                    Globals.DisplayStrings("JFFS2 not mounted. Cannot write XML!");
            }
            catch (Exception error)
            {
                Console.WriteLine(error.ToString());
                Globals.DisplayStrings(error.Message);
                return;
            }
        }
    }
}
