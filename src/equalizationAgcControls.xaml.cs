/*
 * This user control edits the camera's automatic gain control (AGC) parameters. Each parameter has
 * a slider, a text box and a stored text copy, and the three stay in step through the slider's
 * ValueChanged handler. That handler is the only place that writes a parameter to the camera and
 * then updates the text box and stored copy. Text edits are checked on LostFocus by errorCheck,
 * which sets the slider and so reaches the same handler. equalAgcRefresh reads the values back
 * from the camera into the sliders, and setToEqualizationMode writes the stored copies out again;
 * each camera call has its own try/catch, so one failure does not stop the rest.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Boson.Camera;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for equalizationAgcControls.xaml
    /// </summary>
    public partial class equalizationAgcControls : UserControl
    {
        /// <summary>
        /// Holds the modal window shown when a text box contains a character other than a digit,
        /// '.' or '-'. A new window is created for each rejection.
        /// </summary>
        private invalidValueWindow badValPopup;

        //Intial values in the BosonGUI
        private String txtCurrLinearPercentage = "20";
        /// <summary>
        /// These are the last accepted text for each parameter, all in invariant-culture format.
        /// GotFocus and the slider handlers overwrite them. errorCheck restores a text box from
        /// them, and setToEqualizationMode parses them and sends them to the camera.
        /// </summary>
        private String txtCurrOutlierCut = "5";
        private String txtCurrDampingFactor = "90";
        private String txtCurrGamma = "1";
        private String txtCurrMaximumGain = "1.6";
        private String txtCurrDetailHeadRoom = "10";
        private String txtCurrPercentPerBin = "8";
        private String txtCurrD2br = "1.3";
        private String txtCurrSigmaR = "130";

        //Default values from the Boson GUI
        private string defaultLinearPercentage = "24";
        /// <summary>
        /// These are the values the defaults button applies through the sliders. Several differ
        /// from the starting values above, for example gamma ".8" against "1" and damping factor
        /// "49" against "90". ".8" parses to 0.8 under the invariant culture.
        /// </summary>
        private string defaultOutlierCut = "5";
        private string defaultDampingFactor = "49";
        private string defaultGamma = ".8";
        private string defaultMaximumGain = ".25";
        private string defaultDetailHeadRoom = "10";
        private string defaultPercentPerBin = "8";
        private string defaultD2br = "1";
        private string defaultSigmaR = "130";

        //Intial Values
        private FLR_ENABLE_E entropyCurrEnable = FLR_ENABLE_E.FLR_ENABLE;

        /// <summary>
        /// This matches the camera's AGC getters, which return a status and hand the value back
        /// through an out parameter. equalAgcRefresh passes those getters through this type so one
        /// routine can read any of them into a slider.
        /// </summary>
        public delegate FLR_RESULT myFunctionForLoadingValues(out Double data);

        public equalizationAgcControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A text passes when it has no run of characters outside digits, '.' and '-'. "1.5" and
        /// "-3" pass, "1,5" and "abc" fail. An empty string also passes, because there is nothing
        /// to match.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
             System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.-]+"); //regex that matches disallowed text
              return !regex.IsMatch(text);
            
        }

        /// <summary>
        /// Writes all nine stored values to the camera in a fixed order: gamma, linear percent, max
        /// gain, damping factor, percent per bin, detail headroom, d2br, sigmaR, outlier cut. It
        /// then restores the entropy switch from the stored state. The sliders and text boxes are
        /// not touched, so they only agree with the camera if the stored copies already match them.
        /// </summary>
        public void setToEqualizationMode()
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;

            // result is reset to R_SDK_API_NOT_DEFINED before each block. If the text fails to
            // parse before the camera call, the log then shows that value and not the status of
            // the previous call.
            try
            {
                Double gammaVal = Convert.ToDouble(txtCurrGamma, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetGamma(gammaVal);
                Globals.checkResultRaiseException("agcSetGamma", result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(ex.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double linearPercentageVal = Convert.ToDouble(txtCurrLinearPercentage, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetLinearPercent(linearPercentageVal);
                Globals.checkResultRaiseException("agcSetLinearPercent", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double maxGainVal = Convert.ToDouble(txtCurrMaximumGain, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetMaxGain(maxGainVal);
                Globals.checkResultRaiseException("agcSetMaxGain", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double dampingFactorVal = Convert.ToDouble(txtCurrDampingFactor, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetdf(dampingFactorVal);
                Globals.checkResultRaiseException("agcSetdf", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double percentPerBinVal = Convert.ToDouble(txtCurrPercentPerBin, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetPercentPerBin(percentPerBinVal);
                Globals.checkResultRaiseException("agcSetPercentPerBin", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double detailHeadroomVal = Convert.ToDouble(txtCurrDetailHeadRoom, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetDetailHeadroom(detailHeadroomVal);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double d2brVal = Convert.ToDouble(txtCurrD2br, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetd2br(d2brVal);
                Globals.checkResultRaiseException("agcSetd2br", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double sigmaRVal = Convert.ToDouble(txtCurrSigmaR, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetSigmaR(sigmaRVal);
                Globals.checkResultRaiseException("agcSetSigmaR", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                Double outlierCutVal = Convert.ToDouble(txtCurrOutlierCut, CultureInfo.InvariantCulture);
                result = Globals.camera0.agcSetOutlierCut(outlierCutVal);
                Globals.checkResultRaiseException("agcSetOutlierCut", result);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }

            // Setting IsChecked fires switchEntropy_Checked or switchEntropy_Unchecked only when
            // the state actually changes. Only then is the entropy setting sent to the camera.
            if (entropyCurrEnable == FLR_ENABLE_E.FLR_ENABLE)
            {
                switchEntropy.IsChecked = true;
            }
            else if (entropyCurrEnable == FLR_ENABLE_E.FLR_DISABLE)
            {
                switchEntropy.IsChecked = false;
            }
        }

        /// <summary>
        /// Calls a camera getter and, if the status passes the check, puts the value rounded to two
        /// decimals into the slider. For example, 1.23456 becomes 1.23. A changed slider value
        /// fires its ValueChanged handler, which writes the rounded value back to the camera and
        /// refreshes the text box and stored copy.
        /// </summary>
        public void loadCommandReturnValue(myFunctionForLoadingValues f, Slider s)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                double agcHolder;
                result = f(out agcHolder);
                // f.Method.Name is the name of the bound camera method, such as agcGetGamma. Error
                // messages therefore name the getter that failed without a separate string
                // argument.
                Globals.checkResultRaiseException(f.Method.Name, result);
                s.Value = Math.Round(agcHolder, 2);
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        /// <summary>
        /// Reloads every AGC slider from the camera, one getter at a time. A failing getter leaves
        /// its slider unchanged and is reported without stopping the others. The entropy switch is
        /// read last.
        /// </summary>
        public void equalAgcRefresh()
        {
            loadCommandReturnValue(Globals.camera0.agcGetOutlierCut, sliderOutlierCut);
            loadCommandReturnValue(Globals.camera0.agcGetMaxGain, sliderMaxGain);
            loadCommandReturnValue(Globals.camera0.agcGetdf, sliderDampingFactor);
            loadCommandReturnValue(Globals.camera0.agcGetGamma, sliderGamma);
            loadCommandReturnValue(Globals.camera0.agcGetPercentPerBin, sliderPercentPerBin);
            loadCommandReturnValue(Globals.camera0.agcGetLinearPercent, sliderLinearPercent);
            loadCommandReturnValue(Globals.camera0.agcGetDetailHeadroom, sliderDetailHeadroom);
            loadCommandReturnValue(Globals.camera0.agcGetd2br, sliderD2br);
            loadCommandReturnValue(Globals.camera0.agcGetSigmaR, sliderSigmaR);

            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            // This starts as FLR_DISABLE. If the camera returns some value other than enable or
            // disable, neither branch below runs and the switch keeps its current state.
            FLR_ENABLE_E entropyHolder = FLR_ENABLE_E.FLR_DISABLE;

            try
            {
                result = Globals.camera0.agcGetUseEntropy(out entropyHolder);
                Globals.checkResultRaiseException("agcGetUseEntropy", result);
                if (entropyHolder == FLR_ENABLE_E.FLR_ENABLE)
                {
                    switchEntropy.IsChecked = true;
                }
                if (entropyHolder == FLR_ENABLE_E.FLR_DISABLE)
                {
                    switchEntropy.IsChecked = false;
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

      

        /// <summary>
        /// At the end - do final checks on the value
        /// </summary>

        private void errorCheck(string currText, TextBox regularText, double minParam, double maxParam, Slider currSlider)
        {
            // On the allowed-character path, the parsed value goes into the slider first. Its
            // ValueChanged handler sends the value to the camera and rewrites the text box with
            // the rounded value. Only then is the box compared with minParam and maxParam, so the
            // range step below rewrites the text box alone.
            try
            {
                bool correctVal = IsTextAllowed(regularText.Text);
                if (correctVal == true)
                {
                    // The character check does not guarantee this parses. Text such as "1.2.3"
                    // passes the check and throws here.
                    currSlider.Value = Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture);
                    currText = regularText.Text;
                }
                else
                {
                    // After restoring the previous text, the dialog blocks until the user closes
                    // it. It is placed 270 pixels below and 420 pixels to the right of the main
                    // window's top-left corner. The restored text then goes through the same range
                    // checks.
                    regularText.Text = currText;
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                }
                // Out-of-range text is replaced with the bound. With the gamma bounds of 0.5 to 5,
                // an entry of "7" becomes "5" and "0.1" becomes "0.5".
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) > maxParam)
                {
                    regularText.Text = maxParam.ToString(CultureInfo.InvariantCulture);
                }
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) < minParam)
                {
                    regularText.Text = minParam.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (Exception error)
            {
                // Reached when the text has only allowed characters but still does not parse, such
                // as "1.2.3", "-" or an empty box. The text box goes back to currText.
                regularText.Text = currText;
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(error.Message);
            }
        }

        /// <summary>
        /// This overload checks characters and range in the same way but has no slider. It never
        /// passes the value on, so nothing reaches the camera. If parsing fails, the text box keeps
        /// the bad text because the catch does not restore it.
        /// </summary>
        private void errorCheck(string currText, TextBox regularText, double minParam, double maxParam)
        {
            try
            {
                bool correctVal = IsTextAllowed(regularText.Text);
                if (correctVal == true)
                {

                    currText = regularText.Text;
                }
                else
                {
                    regularText.Text = currText;
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                }
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) > maxParam)
                {
                    regularText.Text = maxParam.ToString(CultureInfo.InvariantCulture);
                }
                if (Convert.ToDouble(regularText.Text, CultureInfo.InvariantCulture) < minParam)
                {
                    regularText.Text = minParam.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (Exception error)
            {
                // Unlike the slider overload, this catch leaves the text box holding the text that
                // failed to parse.
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(error.Message);
            }
        }

        // Gamma
        private void sliderGamma_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The camera receives the unrounded slider value. If checkResultRaiseException throws,
            // the text box and txtCurrGamma keep their old contents, so the UI goes on showing the
            // last value that was accepted.
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                result = Globals.camera0.agcSetGamma(sliderGamma.Value);
                Globals.checkResultRaiseException("agcSetGamma", result);
                //Change the value of the text to reflect the slider and round it to the second decimal place for the UI	
                txtGamma.Text = (Math.Round(sliderGamma.Value, 2)).ToString(CultureInfo.InvariantCulture);
                // The stored copy takes the rounded text, such as "1.25", which
                // setToEqualizationMode later parses and resends. Math.Round uses
                // round-half-to-even by default, so 2.5 at zero decimals gives 2, not 3.
                txtCurrGamma = txtGamma.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtGamma_GotFocus(object sender, RoutedEventArgs e)
        {
            // The text at the moment of focus becomes the value errorCheck restores if the edit is
            // rejected. SelectAll lets a new number replace the old one in one go.
            txtCurrGamma = txtGamma.Text;
            txtGamma.SelectAll();
        }

        private void txtGamma_LostFocus(object sender, RoutedEventArgs e)
        {
            // Gamma text is limited to 0.5 to 5.
            errorCheck(txtCurrGamma, txtGamma, .5, 5, sliderGamma);
        }

        private void txtGamma_KeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus to the main window's tab and then back raises LostFocus, so Enter runs
            // the same validation as leaving the box and then leaves the caret in it.
            if (e.Key == Key.Return)
            {
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtGamma.Focus();
            }
        }

        #region Outlier Cut - Self Initialize
        private void sliderOutlierCut_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Outlier cut follows the gamma pattern, but its text is rounded to a whole number. A
            // slider value of 4.6 therefore shows "5", while the camera receives 4.6.
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                result = Globals.camera0.agcSetOutlierCut(sliderOutlierCut.Value);
                Globals.checkResultRaiseException("agcSetOutlierCut", result);
                //Change the value of the text to reflect the slider and round it to a whole number for the UI	
                txtOutlierCut.Text = (Math.Round(sliderOutlierCut.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrOutlierCut = txtOutlierCut.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtOutlierCut_LostFocus(object sender, RoutedEventArgs e)
        {
            // Outlier cut text is limited to 0 to 49.
            errorCheck(txtCurrOutlierCut, txtOutlierCut, 0, 49, sliderOutlierCut);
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
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                // This is the focus round trip that forces validation when Enter is pressed, as
                // for gamma.
                txtOutlierCut.Focus();
            }
        }
        #endregion

        #region Max Gain
        private void sliderMaxGain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // Max gain keeps two decimals in its text, like gamma, and is sent unrounded.
                result = Globals.camera0.agcSetMaxGain(sliderMaxGain.Value);
                Globals.checkResultRaiseException("agcSetMaxGain", result);
                txtMaxGain.Text = (Math.Round(sliderMaxGain.Value, 2)).ToString(CultureInfo.InvariantCulture);
                txtCurrMaximumGain = txtMaxGain.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtMaxGain_LostFocus(object sender, RoutedEventArgs e)
        {
            // Max gain text is limited to 0.25 to 8. The default ".25" sits exactly on the lower
            // bound.
            errorCheck(txtCurrMaximumGain, txtMaxGain, .25, 8, sliderMaxGain);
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
                ((MainWindow)Application.Current.MainWindow).tabImageAppearance.Focus();
                txtMaxGain.Focus();
            }
        }
        #endregion

        #region Damping Factor
        private void sliderDampingFactor_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // Damping factor text is rounded to a whole number. The set call on the camera is
                // agcSetdf.
                result = Globals.camera0.agcSetdf(sliderDampingFactor.Value);
                Globals.checkResultRaiseException("agcSetdf", result);
                txtDampingFactor.Text = (Math.Round(sliderDampingFactor.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrDampingFactor = txtDampingFactor.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtDampingFactor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Damping factor text is limited to 0 to 100.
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
        #endregion

        #region Percent Per Bin
        private void sliderPercentPerBin_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // Percent per bin text is rounded to a whole number.
                result = Globals.camera0.agcSetPercentPerBin(sliderPercentPerBin.Value);
                Globals.checkResultRaiseException("agcSetPercentPerBin", result);
                txtPercentPerBin.Text = (Math.Round(sliderPercentPerBin.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrPercentPerBin = txtPercentPerBin.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtPercentPerBin_LostFocus(object sender, RoutedEventArgs e)
        {
            // Percent per bin has a lower bound of 1 rather than 0.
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
        #endregion

        #region Linear Percent
        private void sliderLinearPercent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // Linear percent text is rounded to a whole number.
                result = Globals.camera0.agcSetLinearPercent(sliderLinearPercent.Value);
                Globals.checkResultRaiseException("agcSetLinearPercent", result);
                txtLinearPercent.Text = (Math.Round(sliderLinearPercent.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrLinearPercentage = txtLinearPercent.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtLinearPercent_LostFocus(object sender, RoutedEventArgs e)
        {
            // Linear percent text is limited to 0 to 100.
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
        #endregion

        #region Detail Headroom
        private void sliderDetailHeadroom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // Detail headroom text is rounded to a whole number.
                result = Globals.camera0.agcSetDetailHeadroom(sliderDetailHeadroom.Value);
                Globals.checkResultRaiseException("agcSetDetailHeadroom", result);
                txtDetailHeadroom.Text = (Math.Round(sliderDetailHeadroom.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrDetailHeadRoom = txtDetailHeadroom.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtDetailHeadroom_LostFocus(object sender, RoutedEventArgs e)
        {
            // Detail headroom text is limited to 0 to 127.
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
        #endregion

        #region D2br
        private void sliderD2br_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // D2br keeps two decimals in its text, like gamma and max gain.
                result = Globals.camera0.agcSetd2br(sliderD2br.Value);
                Globals.checkResultRaiseException("agcSetd2br", result);
                txtD2br.Text = (Math.Round(sliderD2br.Value, 2)).ToString(CultureInfo.InvariantCulture);
                txtCurrD2br = txtD2br.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtD2br_LostFocus(object sender, RoutedEventArgs e)
        {
            // D2br text is limited to 0 to 8.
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
        #endregion

        #region SigmaR
        private void sliderSigmaR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                // SigmaR text is rounded to a whole number.
                result = Globals.camera0.agcSetSigmaR(sliderSigmaR.Value);
                Globals.checkResultRaiseException("agcSetSigmaR", result);
                txtSigmaR.Text = (Math.Round(sliderSigmaR.Value, 0)).ToString(CultureInfo.InvariantCulture);
                txtCurrSigmaR = txtSigmaR.Text;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        private void txtSigmaR_LostFocus(object sender, RoutedEventArgs e)
        {
            // SigmaR accepts the widest range here, 0 to 8191.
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
        #endregion

        #region EntroyEnabled

        /// <summary>
        /// entropyCurrEnable is updated only after the camera accepts the change. If the call
        /// fails, the switch stays unchecked on screen while the stored state still says enabled,
        /// and setToEqualizationMode restores that stored state.
        /// </summary>
        private void switchEntropy_Unchecked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                result = Globals.camera0.agcSetUseEntropy(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("agcSetUseEntropy", result);
                entropyCurrEnable = FLR_ENABLE_E.FLR_DISABLE;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }

        /// <summary>
        /// This mirrors the unchecked handler. It enables entropy on the camera and records
        /// FLR_ENABLE only on success.
        /// </summary>
        private void switchEntropy_Checked(object sender, RoutedEventArgs e)
        {
            FLR_RESULT result = FLR_RESULT.R_SDK_API_NOT_DEFINED;
            try
            {
                result = Globals.camera0.agcSetUseEntropy(FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("agcSetUseEntropy", result);
                entropyCurrEnable = FLR_ENABLE_E.FLR_ENABLE;
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(error.Message);
            }
        }
        #endregion

        /// <summary>
        /// Each assignment fires that slider's ValueChanged handler when the value differs. The
        /// handler sends the default to the camera and updates the text box and stored copy, so
        /// this method itself makes no camera calls. A slider already at its default causes no
        /// event and no camera write.
        /// </summary>
        private void btnDefaultValues_Click(object sender, RoutedEventArgs e)
        {
            sliderLinearPercent.Value = Convert.ToDouble(defaultLinearPercentage, CultureInfo.InvariantCulture);
            sliderMaxGain.Value = Convert.ToDouble(defaultMaximumGain, CultureInfo.InvariantCulture);
            sliderDampingFactor.Value = Convert.ToDouble(defaultDampingFactor, CultureInfo.InvariantCulture);
            sliderGamma.Value = Convert.ToDouble(defaultGamma, CultureInfo.InvariantCulture);
            sliderPercentPerBin.Value = Convert.ToDouble(defaultPercentPerBin, CultureInfo.InvariantCulture);
            sliderDetailHeadroom.Value = Convert.ToDouble(defaultDetailHeadRoom, CultureInfo.InvariantCulture);
            sliderD2br.Value = Convert.ToDouble(defaultD2br, CultureInfo.InvariantCulture);
            sliderSigmaR.Value = Convert.ToDouble(defaultSigmaR, CultureInfo.InvariantCulture);
            sliderOutlierCut.Value = Convert.ToDouble(defaultOutlierCut, CultureInfo.InvariantCulture);
            // Checking the switch sends enable to the camera only if it was unchecked before,
            // through switchEntropy_Checked.
            switchEntropy.IsChecked = true;
        }
    }
}
