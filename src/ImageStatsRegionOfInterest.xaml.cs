using System;
using System.Linq;
using System.Text.RegularExpressions;
using Boson;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows.Threading;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for imageStatsRegionOfInterest.xaml
    /// </summary>
    public partial class imageStatsRegionOfInterest : MetroWindow
    {
        /// <summary>
        /// A new popup is created for each rejected entry and shown modally.
        /// </summary>
        invalidValueWindow badValPopup;

        /// <summary>
        /// Set by OK, or when the ROI could not be read at load. While false, Closing writes the ROI
        /// saved at load back to the camera.
        /// </summary>
        bool noChange = false;
        /// <summary>
        /// Set only by Cancel. It makes Closing skip MoveFocus, so an edit still in a box is not
        /// sent to the camera.
        /// </summary>
        bool canceled = false;

        // default variables to save in case user does not alter ROI
        ushort defaultColStart;
        /// <summary>
        /// Filled in MetroWindow_Loaded from the camera's ROI and restored on any close without OK.
        /// </summary>
        ushort defaultColEnd;
        ushort defaultRowStart;
        ushort defaultRowEnd;

        /// <summary>
        /// Each holds its box's text from GotFocus and is put back when the new text is not
        /// numeric.
        /// </summary>
        string txtCurrImageStatsColStart;
        string txtCurrImageStatsColEnd;
        string txtCurrImageStatsRowStart;
        string txtCurrImageStatsRowEnd;

        public imageStatsRegionOfInterest()
        {
            InitializeComponent();
        }
        private void MetroWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Boson.Camera.FLR_RESULT rc = Boson.Camera.FLR_RESULT.FLR_COMM_FAIL;
            Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();
            try
            {
                rc = Globals.camera0.imageStatsGetROI(ref ROI);
                Globals.checkResultRaiseException("imageStatsGetROI", rc);

                // populate boxes
                txtImageStatsColStart.Text = ROI.colStart.ToString();
                txtImageStatsColEnd.Text = ROI.colStop.ToString();
                txtImageStatsRowStart.Text = ROI.rowStart.ToString();
                txtImageStatsRowEnd.Text = ROI.rowStop.ToString();

                // save state for cancel request from user
                defaultColStart = ROI.colStart;
                defaultColEnd = ROI.colStop;
                defaultRowStart = ROI.rowStart;
                defaultRowEnd = ROI.rowStop;
            }
            catch (Exception ex)
            {
                // Nothing was saved to restore, so closing must not write the zeroed defaults.
                noChange = true;
                Console.WriteLine("Error: " + rc);
                Globals.DisplayStrings(ex.Message);
            }
        }

        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private bool errorCheck(string currText, TextBox regularText, double minParam, double maxParam)
        {
            // currText is overwritten below before the number conversion, so keep it for the catch.
            string savedText = currText;
            try
            {
                //check if input is valid number
                bool isNumeric = IsTextAllowed(regularText.Text);
                // entered number
                if (isNumeric)
                {
                    currText = regularText.Text;
                    // check max
                    if (Convert.ToDouble(regularText.Text) > (maxParam))
                    {
                        regularText.Text = maxParam.ToString();
                        return false;
                    }
                    // check min
                    else if (Convert.ToDouble(regularText.Text) < minParam)
                    {
                        regularText.Text = minParam.ToString();
                        return false;
                    }
                    else
                        return false;
                }
                //not a valid number, leave box as before
                else
                {
                    // Restores the text saved at focus, then blocks on the popup until it is
                    // closed.
                    regularText.Text = currText;
                    badValPopup = new invalidValueWindow();
                    badValPopup.Top = (System.Windows.Application.Current.MainWindow as MainWindow).Top + 270;
                    badValPopup.Left = (System.Windows.Application.Current.MainWindow as MainWindow).Left + 420;
                    badValPopup.ShowDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Allowed characters that do not make a number, such as "" or "-", also leave
                // the box as before.
                regularText.Text = savedText;
                Console.WriteLine("Error: Entered invalid value.");
                Globals.DisplayStrings(ex.Message);
                return true;
            }
        }

        //COLUMN START
        private void txtImageStatsColStart_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrImageStatsColStart = txtImageStatsColStart.Text;   // save current value,revert if user provides bad value
            // Selecting everything makes the first keystroke replace the old value.
            txtImageStatsColStart.SelectionStart = 0;                     // bash selection to entire box
            txtImageStatsColStart.SelectionLength = txtImageStatsColStart.Text.Length;
        }


        /// <summary>
        /// Reads the current ROI first so only colStart changes and the other three fields keep the
        /// camera's values. Each box is checked only against its own fixed bounds. Start and end
        /// are not compared here. In-range text such as "12.5" passes errorCheck, but ToUInt16 then
        /// throws and the catch reports it.
        /// </summary>
        private void txtImageStatsColStart_LostFocus(object sender, RoutedEventArgs e)
        {
            Camera.FLR_RESULT rc;
            Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();
            //if value typed is valid
            if (!errorCheck(txtCurrImageStatsColStart, txtImageStatsColStart, 0, 639))
            {
                rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
                try
                {
                    rc = Globals.camera0.imageStatsGetROI(ref ROI);
                    Globals.checkResultRaiseException("imageStatsGetROI", rc);
                    ROI.colStart = System.Convert.ToUInt16(txtImageStatsColStart.Text);
                    rc = Globals.camera0.imageStatsSetROI(ROI);
                    Globals.checkResultRaiseException("imageStatsSetROI", rc);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + rc);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        // ROW START
        private void txtImageStatsRowStart_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrImageStatsRowStart = txtImageStatsRowStart.Text;       // save current value,revert if user provides bad value
            txtImageStatsRowStart.SelectionStart = 0;                     // bash selection to entire box
            txtImageStatsRowStart.SelectionLength = txtImageStatsRowStart.Text.Length;
        }

        /// <summary>
        /// Same flow as column start, with bounds 0 to 511, changing rowStart only.
        /// </summary>
        private void txtImageStatsRowStart_LostFocus(object sender, RoutedEventArgs e)
        {
            Camera.FLR_RESULT rc;
            Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();

            //if value typed is valid
            if (!errorCheck(txtCurrImageStatsRowStart, txtImageStatsRowStart, 0, 511))
            {
                rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
                try
                {
                    rc = Globals.camera0.imageStatsGetROI(ref ROI);
                    Globals.checkResultRaiseException("imageStatsGetROI", rc);
                    ROI.rowStart = System.Convert.ToUInt16(txtImageStatsRowStart.Text);
                    rc = Globals.camera0.imageStatsSetROI(ROI);
                    Globals.checkResultRaiseException("imageStatsSetROI", rc);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + rc);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered.");
            }
        }

        // COL END
        private void txtImageStatsColEnd_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrImageStatsColEnd = txtImageStatsColEnd.Text;          // save current value,revert if user provides bad value
            txtImageStatsColEnd.SelectionStart = 0;                      // bash selection to entire box
            txtImageStatsColEnd.SelectionLength = txtImageStatsColEnd.Text.Length;
        }


        /// <summary>
        /// Same flow as column start, with bounds 0 to 639, changing colStop only.
        /// </summary>
        private void txtImageStatsColEnd_LostFocus(object sender, RoutedEventArgs e)
        {
            Camera.FLR_RESULT rc;
            Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();

            //if value typed is valid
            if (!errorCheck(txtCurrImageStatsColEnd, txtImageStatsColEnd, 0, 639))
            {
                rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
                try
                {
                    rc = Globals.camera0.imageStatsGetROI(ref ROI);
                    Globals.checkResultRaiseException("imageStatsGetROI", rc);
                    ROI.colStop = System.Convert.ToUInt16(txtImageStatsColEnd.Text);
                    rc = Globals.camera0.imageStatsSetROI(ROI);
                    Globals.checkResultRaiseException("imageStatsSetROI", rc);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + rc);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered");
            }
        }

        //ROW END
        private void txtImageStatsRowEnd_LostFocus(object sender, RoutedEventArgs e)
        {
            //if value typed is valid
            if (!errorCheck(txtCurrImageStatsRowEnd, txtImageStatsRowEnd, 0, 511))
            {
                Camera.FLR_RESULT rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
                Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();
                try
                {
                    rc = Globals.camera0.imageStatsGetROI(ref ROI);
                    Globals.checkResultRaiseException("imageStatsGetROI", rc);
                    ROI.rowStop = System.Convert.ToUInt16(txtImageStatsRowEnd.Text);
                    rc = Globals.camera0.imageStatsSetROI(ROI);
                    Globals.checkResultRaiseException("imageStatsSetROI", rc);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + rc);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Invalid Value Entered.");
                Globals.DisplayStrings("Invalid Value Entered");
            }
        }

        private void txtImageStatsRowEnd_GotFocus(object sender, RoutedEventArgs e)
        {
            txtCurrImageStatsRowEnd = txtImageStatsRowEnd.Text;          // save current value,revert if user provides bad value
            txtImageStatsRowEnd.SelectionStart = 0;                      // bash selection to entire box
            txtImageStatsRowEnd.SelectionLength = txtImageStatsRowEnd.Text.Length;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the edits. Closing still runs MoveFocus first, so the box being edited is
            // committed before the window goes.
            noChange = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing then skips MoveFocus and restores the saved ROI, because noChange stays
            // false unless the ROI could not be read at load.
            canceled = true;
            this.Close();
        }
        /// <summary>
        /// Moving focus to the next control raises LostFocus on the focused box, and LostFocus is
        /// the only place edits are written to the camera.
        /// </summary>
        private static void MoveFocus()
        {
            // http://stackoverflow.com/questions/2560726/simulate-tab-key-press-in-wpf

            // get the element that has focus
            UIElement focusedControl = Keyboard.FocusedElement as UIElement;
            if (focusedControl != null)
            {
                // change the focus to the next control
                focusedControl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        /// <summary>
        /// Order matters. The pending edit is flushed first, then the saved ROI is restored unless
        /// OK was pressed. Closing with the X therefore sends the edit and then overwrites it with
        /// the saved values.
        /// </summary>
        private void MetroWindow_Closing(object sender, CancelEventArgs e)
        {
            //// be sure win box lastly modified is updated, in cases where the user does not press tab but closes the window
            //// full edge case, but include for completion
            if (!canceled)      // user hits the X
            {
                MoveFocus();     // if focus was in a textbox, need to call the lostfocus handler, else new values will not propogate
            }

            // need settings to revert to default if user does not click OK
            if (!noChange)
            {
                Camera.FLR_RESULT rc = Camera.FLR_RESULT.FLR_COMM_FAIL;
                Boson.Camera.FLR_ROI_T ROI = new Boson.Camera.FLR_ROI_T();
                try
                {
                    rc = Globals.camera0.imageStatsGetROI(ref ROI);
                    // All four fields come back from the load-time snapshot, so edits made in any
                    // box are undone together.
                    ROI.colStart = defaultColStart;
                    ROI.colStop = defaultColEnd;
                    ROI.rowStart = defaultRowStart;
                    ROI.rowStop = defaultRowEnd;
                    rc = Globals.camera0.imageStatsSetROI(ROI);
                    Globals.checkResultRaiseException("imageStatsSetROI", rc);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + rc);
                    Globals.DisplayStrings(ex.Message);
                }
            }
        }

        private void txtImageStatsColStart_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
