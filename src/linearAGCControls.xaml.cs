/*
 * Provides a WPF panel of sliders paired with text boxes that tune the camera's AGC parameters
 * through Globals.camera0. Each slider's ValueChanged handler sends the new value to the camera,
 * checks the returned FLR_RESULT, and only on success writes the value, rounded to two decimals,
 * into its text box and into a cached txtCurr* string. Text boxes feed the sliders: GotFocus saves
 * the current text as a fallback, and LostFocus runs errorCheck, which validates the text, moves
 * the slider (and so triggers the camera write), then clamps the shown text to a per-field range.
 * setToLinearMode and refreshLinearMode use the cached strings to restore the sliders or the
 * camera, and both end by sending entropyEnable with agcSetUseEntropy.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Boson;
using static Boson.Camera;
using MahApps.Metro;
using MahApps.Metro.Controls;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for linearAgcControls.xaml
    /// </summary>
    public partial class linearAgcControls : UserControl
    {
        /// <summary>
        /// Cached text for each parameter, written after every successful slider write and on most
        /// GotFocus events. The starting values are what setToLinearMode applies on its first call.
        /// They are parsed with the invariant culture, so "1.6" reads as 1.6 even where the system
        /// decimal separator is a comma.
        /// </summary>
        private string txtCurrLinearPercentage = "100";
        private string txtCurrOutlierCut = "5";
        private string txtCurrDampingFactor = "90";
        private string txtCurrGamma = "1";
        private string txtCurrMaximumGain = "1.6";
        private string txtCurrDetailHeadRoom = "0";
        private string txtCurrPercentPerBin = "6";
        private string txtCurrD2br = "0";
        private string txtCurrSigmaR = "0";
        /// <summary>
        /// Sent to the camera by agcSetUseEntropy at the end of both setToLinearMode and
        /// refreshLinearMode.
        /// </summary>
        FLR_ENABLE_E entropyEnable = FLR_ENABLE_E.FLR_DISABLE;

        /// <summary>
        /// A new window is created each time errorCheck rejects a character, and this field holds
        /// the most recent one.
        /// </summary>
        private invalidValueWindow badValPopup;

        /// <summary>
        /// True until the first setToLinearMode call, which then loads the cached strings into the
        /// sliders instead of sending them straight to the camera.
        /// </summary>
        bool setDefaultValues = true;

        /// <summary>
        /// Values that btnDefaultValues_Click restores. These cover only outlier cut, damping
        /// factor, gamma and max gain.
        /// </summary>
        string defaultOutlierCut = "5";
        string defaultDampingFactor = "90";
        string defaultGamma = "1";
        string defaultMaximumGain = "1.6";

        public enum agcMode
        {
            equalization,
            linear
        };

        public agcMode currentAgcMode { get; set; }

        public linearAgcControls()
        {
            InitializeComponent();
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches any run of characters other than digits, '.' and '-'. For example, "1,5"
            // matches because of the comma, while "1.5" does not.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"[^0-9.-]+");
            // True when no disallowed character is present. This only filters characters: "", "-"
            // and "1.2.3" pass here and fail later when they are converted to a number.
            return !reg.IsMatch(text);
        }

        //Function to decide which value gets loaded into which fsiders
        public delegate FLR_RESULT myFunctionForLoadingValues(out double data);
        /// <summary>
        /// Reads one value from the camera and shows it on a slider. The assignment fires that
        /// slider's ValueChanged, which writes the rounded value back to the camera. Example: a
        /// read of 1.6049 is shown and sent as 1.6. If the getter throws or returns an error, the
        /// slider stays where it was.
        /// </summary>
        public void loadCommandReturnValue(myFunctionForLoadingValues f, Slider s)
        {
            // Preset so the catch block has a code to log even when f throws before returning. If
            // the throw comes from the result check instead, the actual camera code is logged.
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = f(out double dataValue);
                Globals.checkResultRaiseException(f.Method.Name, result);
                s.Value = Math.Round(dataValue, 2);
            }
            catch (Exception x)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(x.Message);
            }
        }

        /// <summary>
        /// Pushes the cached parameter strings to the camera. On the first call it does this
        /// through the sliders, whose ValueChanged handlers do the writing. On later calls it calls
        /// each agcSet* method directly, then in both cases sends the entropy flag.
        /// </summary>
        public void setToLinearMode()
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;

            // First call: assigning a slider fires its ValueChanged handler only when the value
            // differs from the slider's current position. A slider that already sits at, say, 1.6
            // therefore causes no camera write here.
            if (setDefaultValues)
            {
                sliderLinearPercent.Value = Convert.ToDouble(txtCurrLinearPercentage, CultureInfo.InvariantCulture);
                sliderMaxGain.Value = Convert.ToDouble(txtCurrMaximumGain, CultureInfo.InvariantCulture);
                sliderDampingFactor.Value = Convert.ToDouble(txtCurrDampingFactor, CultureInfo.InvariantCulture);
                sliderGamma.Value = Convert.ToDouble(txtCurrGamma, CultureInfo.InvariantCulture);
                sliderPercentPerBin.Value = Convert.ToDouble(txtCurrPercentPerBin, CultureInfo.InvariantCulture);
                sliderDetailHeadroom.Value = Convert.ToDouble(txtCurrDetailHeadRoom, CultureInfo.InvariantCulture);
                sliderD2br.Value = Convert.ToDouble(txtCurrD2br, CultureInfo.InvariantCulture);
                sliderSigmaR.Value = Convert.ToDouble(txtCurrSigmaR, CultureInfo.InvariantCulture);
                sliderOutlierCut.Value = Convert.ToDouble(txtCurrOutlierCut, CultureInfo.InvariantCulture);

                // Cleared whether or not the slider writes succeeded, so every later call takes
                // the direct path below.
                setDefaultValues = false;
            }
            else
            {
                // Each setter has its own try block, so a failed conversion or camera error on one
                // parameter still lets the rest be sent. The order is gamma, linear percent, max
                // gain, agcSetdf, percent per bin, detail headroom, d2br, sigmaR, then outlier
                // cut.
                try
                {
                    double gammaVal = Convert.ToDouble(txtCurrGamma, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetGamma(gammaVal);
                    Globals.checkResultRaiseException("agcSetGamma", result);
                
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                } //try New gamma

                // Reset before each call so that, if a conversion throws before the camera is
                // called, the log does not show the previous parameter's code.
                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    //set linear percent
                    double currentLinearPercent = Convert.ToDouble(txtCurrLinearPercentage, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetLinearPercent(currentLinearPercent);
                    Globals.checkResultRaiseException("agcSetLinearPercent", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                } //try linear percent updating.

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double maxGainValue = Convert.ToDouble(txtCurrMaximumGain, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetMaxGain(maxGainValue);
                    Globals.checkResultRaiseException("agcSetMaxGain", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                } //try maxGain

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double dampingFactorValue = Convert.ToDouble(txtCurrDampingFactor, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetdf(dampingFactorValue);
                    Globals.checkResultRaiseException("agcSetdf", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                }//try dampingFactor

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double percentPerBinVal = Convert.ToDouble(txtCurrPercentPerBin, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetPercentPerBin(percentPerBinVal);
                    Globals.checkResultRaiseException("agcSetPercentPerBin", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                }//try percentPerBin

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double detailHeadroomVal = Convert.ToDouble(txtCurrDetailHeadRoom, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetDetailHeadroom(detailHeadroomVal);
                    Globals.checkResultRaiseException("agcSetDetailHeadroom", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                }//try detailHeadroom

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double d2brVal = Convert.ToDouble(txtCurrD2br, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetd2br(d2brVal);
                    Globals.checkResultRaiseException("agcSetd2br", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                }//try d2br

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double sigmaRval = Convert.ToDouble(txtCurrSigmaR, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetSigmaR(sigmaRval);
                    Globals.checkResultRaiseException("agcSetSigmaR", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                }//try sigmaR

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
                try
                {
                    double outlierCutValue = Convert.ToDouble(txtCurrOutlierCut, CultureInfo.InvariantCulture);
                    result = Globals.camera0.agcSetOutlierCut(outlierCutValue);
                    Globals.checkResultRaiseException("agcSetOutlierCut", result);
                }
                catch (Exception x)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(x.Message);
                } //try outlierCut

                result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            }
            // Runs after either branch, so the entropy setting is sent on every call.
            try
            {
                result = Globals.camera0.agcSetUseEntropy(entropyEnable);
                Globals.checkResultRaiseException("agcSetUseEntropy", result);
            }
            catch (Exception x)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(x.Message);
            }// try turn Entropy On/Off

            result = FLR_RESULT.FLR_UNKNOWN_ERROR;
        }

        /// <summary>
        /// Reads outlier cut, max gain, agcGetdf and gamma back from the camera into their sliders.
        /// The other sliders are set from the cached strings, and the entropy flag is sent again at
        /// the end.
        /// </summary>
        public void refreshLinearMode()
        {
            
            // Each read rounds the value and sets the slider, whose ValueChanged handler then
            // writes the rounded value back to the camera and updates the text.
            loadCommandReturnValue(Globals.camera0.agcGetOutlierCut, sliderOutlierCut);
            loadCommandReturnValue(Globals.camera0.agcGetMaxGain, sliderMaxGain);
            loadCommandReturnValue(Globals.camera0.agcGetdf, sliderDampingFactor);
            loadCommandReturnValue(Globals.camera0.agcGetGamma, sliderGamma);

            //remaining values updated when Linear control is selected.

            sliderLinearPercent.Value = Convert.ToDouble(txtCurrLinearPercentage, CultureInfo.InvariantCulture);
            // These values are not read from the camera. The sliders move only if a cached string
            // differs from the slider position, and in that case their handlers send the cached
            // value to the camera.
            sliderPercentPerBin.Value = Convert.ToDouble(txtCurrPercentPerBin, CultureInfo.InvariantCulture);
            sliderLinearPercent.Value = Convert.ToDouble(txtCurrLinearPercentage, CultureInfo.InvariantCulture);
            sliderDetailHeadroom.Value = Convert.ToDouble(txtCurrDetailHeadRoom, CultureInfo.InvariantCulture);
            sliderD2br.Value = Convert.ToDouble(txtCurrD2br, CultureInfo.InvariantCulture);
            sliderSigmaR.Value = Convert.ToDouble(txtCurrSigmaR, CultureInfo.InvariantCulture);

            // Unlike the other error paths in this method's callers, a failure here is only
            // written to the console and nothing is shown to the user.
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = Globals.camera0.agcSetUseEntropy(entropyEnable);
                Globals.checkResultRaiseException("agcSetUseEntropy", result);
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        /// <summary>
        /// Runs on LostFocus: validates the text, applies it through the slider, then clamps the
        /// shown text to minParam..maxParam. currText is the text to fall back to on rejected
        /// characters or text that is not a number.
        /// </summary>
        private void errorCheck(string currText, TextBox regularText, double minParam, double maxParam, Slider currSlider)
        {
            try
            {
                //error check the text box value before updating the slider
                bool isAllowed = IsTextAllowed(regularText.Text);

                // Setting the slider runs its ValueChanged handler, which sends the value to the
                // camera and, on success, overwrites this text box with the slider value rounded
                // to two decimals. A value equal to the slider's current position raises no event
                // and leaves the typed text as it is.
                if (isAllowed)
                {
                    //Assign the currentText and run the function for moving the sliders.
                    currSlider.Value = Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture);
                    currText = regularText.Text;
                }
                else
                {
                    // Rejected characters restore the fallback text before the popup appears. The
                    // range checks below then run on that restored text.
                    regularText.Text = currText;

                    //Launch popup window here notifying the user about entering unwanted char.

                    badValPopup = new invalidValueWindow();
                    // Places the dialog at a fixed offset from the main window's top-left corner.
                    // If the main window is not a MainWindow, the cast throws and the outer catch
                    // restores the text.
                    badValPopup.Top = ((MainWindow)(Application.Current.MainWindow)).Top + 270;
                    badValPopup.Left = ((MainWindow)(Application.Current.MainWindow)).Left + 420;

                    // Blocks until the user closes the popup.
                    badValPopup.ShowDialog();
                }

                //Express difference from MaxValues here.

                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) > maxParam)
                {
                    // Clamping changes only the text, and the slider has already been set.
                    // Example: gamma typed as "7" with maxParam 5.0 sets the slider to 7, which
                    // fires its handler, and the text box then shows "5".
                    regularText.Text = maxParam.ToString(CultureInfo.InvariantCulture);
                }
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) < minParam)
                {
                    regularText.Text = minParam.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // Text of allowed characters that is not a number, such as "" or "-", goes back
                // to currText too.
                regularText.Text = currText;
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings("Error: Entered invalid value.");
            }
        }

        /// <summary>
        /// Same validation and clamping as the overload above, but no slider is moved, so nothing
        /// is sent to the camera.
        /// </summary>
        private void errorCheck(string currText, TextBox regularText, double minParam, double maxParam)
        {
            try
            {
                //error check the text box value before updating the slider
                bool isAllowed = IsTextAllowed(regularText.Text);

                if (isAllowed)
                {
                    currText = regularText.Text;
                }
                else
                {
                    regularText.Text = currText;

                    //Launch popup window here notifying the user about entering unwanted char.

                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow)(Application.Current.MainWindow)).Top + 270;
                    badValPopup.Left = ((MainWindow)(Application.Current.MainWindow)).Left + 420;

                    badValPopup.ShowDialog();
                }

                //Express difference from MaxValues here.

                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) > maxParam)
                {
                    regularText.Text = maxParam.ToString(CultureInfo.InvariantCulture);
                }
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) < minParam)
                {
                    regularText.Text = minParam.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                // Here, non-numeric text such as "" or "-" is only logged. The text box keeps what
                // was typed and no message is shown to the user.
                Console.WriteLine("Error: Entered invalid value.");
            }
        }

        /// <summary>
        /// Each slider handler follows the same pattern: it sends the raw slider value to the
        /// camera, and only if the result check passes does it update the text box and cached
        /// string. When the call fails, the slider keeps its new position while the text and cached
        /// string keep their old ones.
        /// </summary>
        private void sliderGamma_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                // The camera receives the unrounded slider value. For example, a drag to 2.3456
                // sends 2.3456, while the text box below shows "2.35".
                result = (Globals.camera0.agcSetGamma(sliderGamma.Value));
                Globals.checkResultRaiseException("agcSetGamma", result);
                txtGamma.Text = Math.Round(sliderGamma.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrGamma = txtGamma.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        /// <summary>
        /// Saves the text present on entry as the fallback errorCheck restores if the edit is
        /// rejected. Selecting all lets a typed number replace the old one.
        /// </summary>
        private void txtGamma_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrGamma = txtGamma.Text;
            txtGamma.SelectAll();

        }

        private void txtGamma_LostFocus(object sender, RoutedEventArgs e)
        {
            // Gamma text is limited to 0.5..5.0.
            errorCheck(txtCurrGamma, txtGamma, 0.5, 5.0, sliderGamma);
        }

        private void txtGamma_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter moves focus away and back. This fires LostFocus, so the entry is
            // validated and applied, and then fires GotFocus, which re-saves the text and selects
            // it again. The same pattern is used in the other KeyDown handlers.
            if (e.Key == Key.Return)
            {
                ((MainWindow)(Application.Current.MainWindow)).tabImageAppearance.Focus();
                txtGamma.Focus();
            }
        }

        /// <summary>
        /// Sends outlier cut to the camera, then updates the text and cached string only on
        /// success.
        /// </summary>
        private void sliderOutlierCut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetOutlierCut(sliderOutlierCut.Value));
                Globals.checkResultRaiseException("agcSetOutlierCut", result);
                txtOutlierCut.Text = Math.Round(sliderOutlierCut.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrOutlierCut = txtOutlierCut.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtOutlierCut_LostFocus(object sender, RoutedEventArgs e)
        {
            // Outlier cut text is limited to 0..49.
            errorCheck(txtCurrOutlierCut, txtOutlierCut, 0, 49.0, sliderOutlierCut);
        }

        private void txtOutlierCut_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrOutlierCut = txtOutlierCut.Text;
            txtOutlierCut.SelectAll();
        }
        

        private void txtOutlierCut_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)(Application.Current.MainWindow)).tabImageAppearance.Focus();
                txtOutlierCut.Focus();
            }
        }

        /// <summary>
        /// Sends max gain to the camera, then updates the text and cached string only on success.
        /// </summary>
        private void sliderMaxGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetMaxGain(sliderMaxGain.Value));
                Globals.checkResultRaiseException("agcSetMaxGain", result);
                txtMaxGain.Text = Math.Round(sliderMaxGain.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrMaximumGain = txtMaxGain.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtMaxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            // Max gain text is limited to 0.25..8.
            errorCheck(txtCurrMaximumGain, txtMaxGain, 0.25, 8, sliderMaxGain);
        }

        private void txtMaxGain_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrMaximumGain = txtMaxGain.Text;
            txtMaxGain.SelectAll();
        }

        private void txtMaxGain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((MainWindow)(Application.Current.MainWindow)).tabImageAppearance.Focus();
                txtMaxGain.Focus();
            }
        }

        /// <summary>
        /// Sends the damping slider value through agcSetdf, then updates the text and cached string
        /// only on success.
        /// </summary>
        private void sliderDampingFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetdf(sliderDampingFactor.Value));
                Globals.checkResultRaiseException("agcSetdf", result);
                txtDampingFactor.Text = Math.Round(sliderDampingFactor.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrDampingFactor = txtDampingFactor.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtDampingFactor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Damping factor text is limited to 0..100.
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
                ((MainWindow)(Application.Current.MainWindow)).tabImageAppearance.Focus();
                txtDampingFactor.Focus();
            }
        }

        /// <summary>
        /// Sends percent per bin to the camera, then updates the text and cached string only on
        /// success.
        /// </summary>
        private void sliderPercentPerBin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetPercentPerBin(sliderPercentPerBin.Value));
                Globals.checkResultRaiseException("agcSetPercentPerBin", result);
                txtPercentPerBin.Text = Math.Round(sliderPercentPerBin.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrPercentPerBin = txtPercentPerBin.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtPercentPerBin_LostFocus(object sender, RoutedEventArgs e)
        {
            // Percent per bin text is limited to 1..100.
            errorCheck(txtCurrPercentPerBin, txtPercentPerBin, 1, 100, sliderPercentPerBin);
        }

        /// <summary>
        /// Saves the fallback text but, unlike gamma or max gain, does not select it.
        /// </summary>
        private void txtPercentPerBin_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrPercentPerBin = txtPercentPerBin.Text;
        }

        /// <summary>
        /// Sends linear percent to the camera, then updates the text and cached string only on
        /// success.
        /// </summary>
        private void sliderLinearPercent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {

                result = (Globals.camera0.agcSetLinearPercent(sliderLinearPercent.Value));
                Globals.checkResultRaiseException("agcSetLinearPercent", result);
                txtLinearPercent.Text = Math.Round(sliderLinearPercent.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrLinearPercentage = txtLinearPercent.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtLinearPercent_LostFocus(object sender, RoutedEventArgs e)
        {
            // Linear percent text is limited to 0..100.
            errorCheck(txtCurrLinearPercentage, txtLinearPercent, 0, 100, sliderLinearPercent);
        }

        private void txtLinearPercent_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrLinearPercentage = txtLinearPercent.Text;
        }

        private void sliderDetailHeadroom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetDetailHeadroom(sliderDetailHeadroom.Value));
                Globals.checkResultRaiseException("agcSetDetailHeadroom", result);
                txtDetailHeadroom.Text = Math.Round(sliderDetailHeadroom.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrDetailHeadRoom = txtDetailHeadroom.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtDetailHeadroom_LostFocus(object sender, RoutedEventArgs e)
        {
            // Detail headroom text is limited to 0..127.
            errorCheck(txtCurrDetailHeadRoom, txtDetailHeadroom, 0, 127, sliderDetailHeadroom);
        }

        /// <summary>
        /// Does not refresh the fallback, so errorCheck falls back to the text from the last
        /// successful slider write or the initial value. The d2br and sigmaR GotFocus handlers
        /// behave the same way.
        /// </summary>
        private void txtDetailHeadroom_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sends d2br to the camera, then updates the text and cached string only on success.
        /// </summary>
        private void sliderD2br_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetd2br(sliderD2br.Value));
                Globals.checkResultRaiseException("agcSetd2br", result);
                txtD2br.Text = Math.Round(sliderD2br.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrD2br = txtD2br.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }

        }

        private void txtD2br_LostFocus(object sender, RoutedEventArgs e)
        {
            // d2br and sigmaR text are each limited to 0..8.
            errorCheck(txtCurrD2br, txtD2br, 0, 8, sliderD2br);
        }

        private void txtD2br_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sends sigmaR to the camera, then updates the text and cached string only on success.
        /// </summary>
        private void sliderSigmaR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.FLR_UNKNOWN_ERROR;
            try
            {
                result = (Globals.camera0.agcSetSigmaR(sliderSigmaR.Value));
                Globals.checkResultRaiseException("agcSetSigmaR", result);
                txtSigmaR.Text = Math.Round(sliderSigmaR.Value, 2).ToString(CultureInfo.InvariantCulture);
                txtCurrSigmaR = txtSigmaR.Text;
            }
            catch
            {
                Console.WriteLine("Error: " + result);
            }
        }

        private void txtSigmaR_LostFocus(object sender, RoutedEventArgs e)
        {
            errorCheck(txtCurrSigmaR, txtSigmaR, 0, 8, sliderSigmaR);
        }

        private void txtSigmaR_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Resets only four sliders. Each assignment that changes a slider fires its handler, which
        /// sends the value to the camera. The linear percent, percent per bin, detail headroom,
        /// d2br and sigmaR sliders keep their current values.
        /// </summary>
        private void btnDefaultValues_Click(object sender, RoutedEventArgs e)
        {
            sliderOutlierCut.Value = Convert.ToDouble(defaultOutlierCut, CultureInfo.InvariantCulture);
            sliderMaxGain.Value = Convert.ToDouble(defaultMaximumGain, CultureInfo.InvariantCulture);
            sliderDampingFactor.Value = Convert.ToDouble(defaultDampingFactor, CultureInfo.InvariantCulture);
            sliderGamma.Value = Convert.ToDouble(defaultGamma, CultureInfo.InvariantCulture);
        }
    }
}
