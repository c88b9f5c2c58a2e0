/*
 * Lets the user pick a camera color palette from a combo box, applying each pick to the camera at
 * once and restoring the palette read at load unless OK is pressed. On load the current
 * lookup-table id is read into currentColor, mirrored into the combo box, and the color LUT
 * control is enabled. Selection changes push the matching id to the camera and clear noChange. OK
 * sets noChange so the closing handler keeps the new palette; Cancel, or closing any other way,
 * writes currentColor back. bosonObject must be assigned before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Boson;
using Camera = Boson.Camera;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Interaction logic for colorPalleteWindow.xaml
    /// </summary>
    public partial class colorPalleteWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Palette id read at load; every revert writes this value back.
        /// </summary>
        private Boson.Camera.FLR_COLORLUT_ID_E currentColor;
        private Boson.Camera.FLR_RESULT result;

        public colorPalleteWindow()
        {
            InitializeComponent();
        }

        public Camera bosonObject { get; set; }
        
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            bosonObject.colorLutGetId(out currentColor);
            // Combo positions 0 through 9 follow the same id order as comboBox_SelectionChanged;
            // an id outside these ten leaves the selection unchanged. Changing SelectedIndex here
            // raises SelectionChanged, which writes the same id back and sets noChange to false.
            switch(currentColor)
            {
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT:
                    comboBox.SelectedIndex = 0; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT:
                    comboBox.SelectedIndex = 1; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW:
                    comboBox.SelectedIndex = 2; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC:
                    comboBox.SelectedIndex = 3; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW:
                    comboBox.SelectedIndex = 4; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA:
                    comboBox.SelectedIndex = 5; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC:
                    comboBox.SelectedIndex = 6; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW:
                    comboBox.SelectedIndex = 7; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE:
                    comboBox.SelectedIndex = 8; break;
                case Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST:
                    comboBox.SelectedIndex = 9; break;
            }
            bosonObject.colorLutSetControl(Camera.FLR_ENABLE_E.FLR_ENABLE);
        }

        /// <summary>
        /// Cleared by any selection change; OK sets it back to true so MetroWindow_Closing skips
        /// the revert.
        /// </summary>
        bool noChange = true;

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            noChange = false;
            // Each index maps to one id, so index 4 sends IRONBOW. Only the index 0 call is
            // wrapped in try, with errors shown through Globals.DisplayStrings.
            if (comboBox.SelectedIndex == 0)
            {
                try
                {
                    result = bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            if (comboBox.SelectedIndex == 1)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_BLACKHOT);
            if (comboBox.SelectedIndex == 2)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW);
            if (comboBox.SelectedIndex == 3)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_RAINBOW_HC);
            if (comboBox.SelectedIndex == 4)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_IRONBOW);
            if (comboBox.SelectedIndex == 5)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_LAVA);
            if (comboBox.SelectedIndex == 6)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_ARCTIC);
            if (comboBox.SelectedIndex == 7)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GLOBOW);
            if (comboBox.SelectedIndex == 8)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_GRADEDFIRE);
            if (comboBox.SelectedIndex == 9)
                bosonObject.colorLutSetId(Camera.FLR_COLORLUT_ID_E.FLR_COLORLUT_HOTTEST);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Must be set before Close, because Close raises MetroWindow_Closing, which reads this
            // flag.
            noChange = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Close then raises MetroWindow_Closing, which writes currentColor once more while
            // noChange is false.
            bosonObject.colorLutSetId(currentColor);
            this.Close();
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!noChange)                                      //we havent clicked OK, so revert
            {
                bosonObject.colorLutSetId(currentColor);
            }
        }
    }
}
