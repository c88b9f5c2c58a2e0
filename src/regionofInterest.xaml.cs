using System;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace BosonCustomerGUI
{
    public partial class regionOfInterest
    {

        // variable to control if the user hit the okay button; also set when the starting ROI
        // could not be read, so that closing does not write an unknown ROI back
        private bool noChange = false;

        private invalidValueWindow badValPopup;

        // starting values of the AGC ROI are stored to restore them if the user cancels
        private UInt16 defaultColStart;
        private UInt16 defaultColEnd;

        private UInt16 defaultRowStart;
        private UInt16 defaultRowEnd;

        // track if the user hit cancel
        private bool canceled = false;

        // variables to store user entered ROI values
        private string txtCurrAgcColStart;
        private string txtCurrAgcColEnd;
        private string txtCurrAgcRowStart;
        private string txtCurrAgcRowEnd;


        public regionOfInterest()
        {
            InitializeComponent();
        }

        private void MetroWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Populate the AGC ROI values that were previously selected 
            Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
            Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
            try
            {
                result = Globals.camera0.agcGetROI(ref agcRoi);
                Globals.checkResultRaiseException("agcGetROI", result);

                txtAgcColStart.Text = agcRoi.colStart.ToString();
                txtAgcColEnd.Text = agcRoi.colStop.ToString();
                txtAgcRowStart.Text = agcRoi.rowStart.ToString();
                txtAgcRowEnd.Text = agcRoi.rowStop.ToString();

                // The defaults are only set when the read and its check both succeed. Otherwise
                // they stay 0, and the catch sets noChange so closing does not write them.
                defaultColStart = agcRoi.colStart;
                defaultColEnd = agcRoi.colStop;
                defaultRowStart = agcRoi.rowStart;
                defaultRowEnd = agcRoi.rowStop;

            }
            catch (Exception exc)
            {
                noChange = true;
                System.Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(exc.Message);
            }
            
        }

        //Regex expression to check if a entered configuration value is valid or not
        private static bool IsTextAllowed(string text)
        {
            // Digits, '.' and '-' pass, so "-3" and "1.5" get through here and are handled by the
            // range check and the UInt16 conversion later. An empty string also passes.
            Regex r = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !r.IsMatch(text);
        }

        // method to check if a value user entered was valid, and if it is valid, then we need to check if it
        // is in the min and max range of the parameter
        private bool errorCheck(string currText, TextBox regularText, double minParam, double maxParam)
        {
            // Returns true only when the text is rejected. In-range and clamped values return
            // false, so the caller writes them; for example, 700 against a max of 639 becomes
            // "639" and that value is sent to the camera.
            // currText is overwritten below before the number conversion, so keep it for the catch.
            string savedText = currText;
            try
            {
                // if the text is only a number then we can then check if it is in the max and min range
                if (IsTextAllowed(regularText.Text))
                {
                    currText = regularText.Text;
                    if (Convert.ToDouble(regularText.Text) > maxParam)
                    {
                        regularText.Text = maxParam.ToString();
                        return false;
                    }
                    else if (Convert.ToDouble(regularText.Text) < minParam)
                    {
                        regularText.Text = minParam.ToString();
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // if not a number then we just display and invalid value error message
                    regularText.Text = currText;
                    // The previous text is put back before the popup blocks, and the caller then
                    // also prints its own invalid-value message.
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = ((MainWindow)Application.Current.MainWindow).Top + 270;
                    badValPopup.Left = ((MainWindow)Application.Current.MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                    return true;
                }
            }catch
            {
                regularText.Text = savedText;
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings("Error: Entered invalid value.");
                return true;
            }
            
        }

        private void txtAgcColStart_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // store current value before a new one is enetered
            txtCurrAgcColStart = txtAgcColStart.Text;

            // select the whole text so a new value replaces it
            txtAgcColStart.SelectionStart = 0;
            txtAgcColStart.SelectionLength = txtAgcColStart.Text.Length;

        }
        private void txtAgcColStart_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {

            //check to see if value is valid or not
            if (!errorCheck(txtCurrAgcColStart, txtAgcColStart, 0, 640 - 1))
            {
                // Read the current ROI first so that only the column start changes and the other
                // edges keep the camera's values.
                Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
                try
                {
                    result = Globals.camera0.agcGetROI(ref agcRoi);
                    Globals.checkResultRaiseException("agcGetROI", result);
                    // A fractional value such as "1.5" passes errorCheck but throws
                    // FormatException here, so nothing is written.
                    agcRoi.colStart = Convert.ToUInt16(txtAgcColStart.Text);
                    result = Globals.camera0.agcSetROI(agcRoi);
                    Globals.checkResultRaiseException("agcSetROI", result);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(exc.Message);
                }
            }
            else
            {
                System.Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        private void txtAgcRowStart_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // store current value before a new one is enetered
            txtCurrAgcRowStart = txtAgcRowStart.Text;

            // select the whole text so a new value replaces it
            txtAgcRowStart.SelectionStart = 0;
            txtAgcRowStart.SelectionLength = txtAgcRowStart.Text.Length;

        }

        private void txtAgcRowStart_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //check to see if value is valid or not
            if (!errorCheck(txtCurrAgcRowStart, txtAgcRowStart, 0, 512 - 1))
            {
                // Row start accepts 0 to 511. Limits are fixed per field and are not compared with
                // the other edges.
                Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
                try
                {
                    result = Globals.camera0.agcGetROI(ref agcRoi);
                    Globals.checkResultRaiseException("agcGetROI", result);
                    agcRoi.rowStart = Convert.ToUInt16(txtAgcRowStart.Text);
                    result = Globals.camera0.agcSetROI(agcRoi);
                    Globals.checkResultRaiseException("agcSetROI", result);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(exc.Message);
                }
            }
            else
            {
                System.Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        private void txtAgcColEnd_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // store current value before a new one is enetered
            txtCurrAgcColEnd = txtAgcColEnd.Text;

            // select the whole text so a new value replaces it
            txtAgcColEnd.SelectionStart = 0;
            txtAgcColEnd.SelectionLength = txtAgcColEnd.Text.Length;
        }

        private void txtAgcColEnd_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //check to see if value is valid or not
            if (!errorCheck(txtCurrAgcColEnd, txtAgcColEnd, 0, 640-1))
            {
                // Column end accepts 0 to 639.
                Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
                try
                {
                    result = Globals.camera0.agcGetROI(ref agcRoi);
                    Globals.checkResultRaiseException("agcGetROI", result);
                    agcRoi.colStop = Convert.ToUInt16(txtAgcColEnd.Text);
                    result = Globals.camera0.agcSetROI(agcRoi);
                    Globals.checkResultRaiseException("agcSetROI", result);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(exc.Message);
                }
            }
            else
            {
                System.Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        private void txtAgcRowEnd_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //check to see if value is valid or not
            if (!errorCheck(txtCurrAgcRowEnd, txtAgcRowEnd, 0, 512-1))
            {
                // Row end accepts 0 to 511.
                Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
                try
                {
                    result = Globals.camera0.agcGetROI(ref agcRoi);
                    Globals.checkResultRaiseException("agcGetROI", result);
                    agcRoi.rowStop = Convert.ToUInt16(txtAgcRowEnd.Text);
                    result = Globals.camera0.agcSetROI(agcRoi);
                    Globals.checkResultRaiseException("agcSetROI", result);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(exc.Message);
                }
            }
            else
            {
                System.Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        private void txtAgcRowEnd_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // store current value before a new one is enetered
            txtCurrAgcRowEnd = txtAgcRowEnd.Text;

            // select the whole text so a new value replaces it
            txtAgcRowEnd.SelectionStart = 0;
            txtAgcRowEnd.SelectionLength = txtAgcRowEnd.Text.Length;
        }

        // ok button will set nochange to true and will then close 
        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This must be set before Close so the Closing handler skips restoring the starting
            // ROI.
            noChange = true;
            Close();
        }

        // cancel button marks the dialog as canceled and closes it, so the
        // starting ROI gets restored while closing
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This is set before Close so Closing does not move focus, which would fire LostFocus
            // and write the typed value.
            canceled = true;
            Close();
        }

        /// <summary>
        /// Method to move the cursor of the keyboard to another text field
        /// </summary>
        private static void MoveFocus()
        {
            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
            {
                // Leaving the focused TextBox fires its LostFocus handler, which validates and
                // writes the value.
                keyboardFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Handles the closing of the current window
        /// </summary>
        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // this is a helper method if the user hits enter instead of ok it will move the cursor away
           if (!canceled)
            {
                // This runs before the restore below. With OK the last typed value reaches the
                // camera; for any other close it is overwritten by the restore.
                MoveFocus();
            }

            // we must set the active roi back to the starting position because the proper position
            // will not have been set if the user just hit cancel since the values never changed.
            // Given there was no change and the user hit cancel they intended to leve the input with 
            // their old values. Thus we then need to reset it back to how it originally was
            if (!noChange)
            {

                // Any close other than OK, including the window's own close button, restores the
                // starting rectangle. A failure here is shown on the status bar and the window
                // still closes.
                Boson.Camera.FLR_RESULT result = Boson.Camera.FLR_RESULT.NOT_INITIALIZED;
                Boson.Camera.FLR_ROI_T agcRoi = new Boson.Camera.FLR_ROI_T();
                try
                {
                    // Read first so that fields other than the four edges keep their current
                    // camera values.
                    result = Globals.camera0.agcGetROI(ref agcRoi);
                    agcRoi.colStart = defaultColStart;
                    agcRoi.colStop = defaultColEnd;
                    agcRoi.rowStart = defaultRowStart;
                    agcRoi.rowStop = defaultRowEnd;
                    result = Globals.camera0.agcSetROI(agcRoi);
                    Globals.checkResultRaiseException("agcSetROI", result);
                }
                catch (Exception exc)
                {
                    System.Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(exc.Message);
                }
            }
        }

        private void txtAgcColStart_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
