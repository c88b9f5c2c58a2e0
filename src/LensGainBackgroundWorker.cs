/*
 * Runs a lens-gain calibration on a Boson camera and can put a saved lens-gain map back into
 * flash. StartLensGain first records the camera's processing states, FFC and gain modes and NUC
 * table in fields. It then backs up the current lens gain for lensNumber to a TIFF file, erases
 * that flash slot, switches the camera to calibration settings and polls the FPA temperature until
 * it settles. GenerateLensGain later reads the hot and cold captures and computes a new map. It
 * flags out-of-range pixels as bad, writes the map to the slot, and calls RestoreCameraState to
 * write the recorded settings back. Setup must run before anything else, because every path
 * reports through lensSettings. StartLensGain should precede GenerateLensGain, since captureRows,
 * captureCols and the saved states come from it.
 */
using static Boson.Camera;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace BosonCustomerGUI
{
    class LensGainBackgroundWorker
    {
        [DllImport(DllFilePath, EntryPoint = "CalculateLensGain", CallingConvention = CallingConvention.Cdecl)]
        static extern void CalculateLensGain([In] ushort[] hotFrame, [In] ushort[] coldFrame, double hotSceneTemp,
            double coldSceneTemp, ushort numActiveRows, ushort captureRows, ushort captureCols,
            ushort[] filteredLensGain, double responsivityMultiplier, bool useCenterROI);

        private const string DllFilePath = "LensGainCalDll.dll";
        /// <summary>
        /// Receives every status message and button state change; null until Setup is called.
        /// </summary>
        private LensSettings lensSettings;
        /// <summary>
        /// Flash slot index used for the backup read, the erase and the write, and passed to
        /// bosonSetLensNumber after a restore.
        /// </summary>
        public byte lensNumber = 0;
        public bool useCenterROI = false;
        /// <summary>
        /// Read once per two-second pass of the settle loop; the loop clears it after handling an
        /// abort so the next run starts unaborted.
        /// </summary>
        public bool AbortGainCal = false;
        /// <summary>
        /// Cap on bad pixels. Pixels past the cap are still counted but not sent to the camera, and
        /// when the count reaches the cap nothing is written to flash.
        /// </summary>
        public uint maxBadPixels;
        /// <summary>
        /// Path of the TIFF that RestoreLensGain loads.
        /// </summary>
        public string localLensGainFilename = "";
        /// <summary>
        /// These three values go unchanged to CalculateLensGain as the responsivity multiplier and
        /// the hot and cold scene temperatures.
        /// </summary>
        double responsivityMultiplier = 1.0;
        double hotSceneTemp = 60.0;
        double coldSceneTemp = 30.0;
        /// <summary>
        /// Filled by ReadAndSaveCurrentLensGain from memGetCaptureSize. DetermineBadPixels walks
        /// this grid, so StartLensGain must run before GenerateLensGain.
        /// </summary>
        private ushort captureRows = 0, captureCols = 0;

        private ushort[] coldFrame;
        private ushort[] hotFrame;
        private ushort[] lensGain;
        /// <summary>
        /// Copy of the slot's contents read before the erase; it is also written to a TIFF so
        /// RestoreLensGain can bring it back.
        /// </summary>
        private ushort[] savedLensGain;
        /// <summary>
        /// These states are captured in StartLensGain before it changes them, and
        /// RestoreCameraState writes them back.
        /// </summary>
        private FLR_ENABLE_E savedGainState;
        private FLR_ENABLE_E savedFFCState;
        private FLR_ENABLE_E savedLagrangeState;
        private FLR_ENABLE_E savedBPRState;
        private FLR_ENABLE_E savedSCNRState;
        private FLR_ENABLE_E savedTfState;
        private FLR_ENABLE_E savedSffcState;
        private FLR_ENABLE_E savedSpnrState;
        private uint savedNucTable;
        /// <summary>
        /// Initial values are what RestoreCameraState applies if StartLensGain has not yet read the
        /// camera's real modes.
        /// </summary>
        private FLR_BOSON_FFCMODE_E savedFfcMode = FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC;
        private FLR_BOSON_GAINMODE_E savedGainMode = FLR_BOSON_GAINMODE_E.FLR_BOSON_MANUAL_GAIN;


        public LensGainBackgroundWorker()
        {
        }

        /// <summary>
        /// Must be called before any other method, since they all report through lensSettings.
        /// </summary>
        public void Setup(LensSettings lensSettings)
        {
            this.lensSettings = lensSettings;
        }

        /// <summary>
        /// Copies the list so the caller's oldest-first order survives the sort, then compares the
        /// spread of the extremes with the criterion. Example: readings from 3000 to 3150 give 150
        /// ≤ 160, so it returns true. An empty list throws on the index lookup.
        /// </summary>
        public bool CheckIfCameraSettled(List<ushort> FrameAverageList, double SettleCriteria)
        {
            List<ushort> SortedList = new List<ushort>(FrameAverageList);
            SortedList.Sort();

            ushort min = SortedList[0];
            ushort max = SortedList[SortedList.Count - 1];
            if (max - min <= SettleCriteria)
                return true;
            else
                return false;

        }

        public void WaitForCameraToSettle()
        {
            // With a 40 s window and a 2 s interval, numPoints is 20 readings. The loop gives up
            // after 1000 s counted from startTime.
            double SettleCriteria = 160.0;
            double SettlingWindowSeconds = 40.0;
            double intervalInSeconds = 2.0;
            double abortTimeInSeconds = 1000;
            int numPoints = (int)Math.Round(SettlingWindowSeconds / intervalInSeconds);
            // create list of FPA temperature and frame average
            List<ushort> fpaReadings = new List<ushort>();
            List<ushort> sampledFpaReadings = new List<ushort>();
            int readingsSinceSample = 0;
            DateTime startTime = DateTime.Now;
            
            //This will check every X seconds and verify that the average has not moved more than Y degrees in Z seconds. 
            
            try
            {
                ushort fpaTemp = 0;
                // This first reading is only shown in the status text as the starting value.
                ushort fpaTempBegin = 0;
                // Get FPA temperature
                FLR_RESULT result = Globals.camera0.roicGetFPATemp(ref fpaTempBegin);
                Globals.checkResultRaiseException("roicGetFPATemp", result);

                while (true)
                {
                    // An abort puts the camera back and re-enables the start and restore buttons.
                    // It returns without the settled prompt, so the next press starts over.
                    if (AbortGainCal)
                    {
                        RestoreCameraState();
                        lensSettings.SetAbortButtonState(false);
                        lensSettings.SetStartGainCalButtonState(true);
                        lensSettings.SetRestoreLensGainButtonState(true);
                        lensSettings.SetRestoreBadPixelsButtonState(true);
                        AbortGainCal = false;
                        return;
                    }
                    // Get FPA temperature
                    result = Globals.camera0.roicGetFPATemp(ref fpaTemp);
                    Globals.checkResultRaiseException("roicGetFPATemp", result);
                    fpaReadings.Add(fpaTemp);
                    lensSettings.UpdateLensGainStatusText("Waiting for camera to settle" + Environment.NewLine + "Initial FPA Temp = " + fpaTempBegin.ToString() + Environment.NewLine + "FPA Temp = " + fpaTemp.ToString());

                    readingsSinceSample++;
                    // sampledFpaReadings takes only every fifth reading, which is about one every 10 seconds.
                    if (readingsSinceSample>= 5)
                    {
                        sampledFpaReadings.Add(fpaTemp);
                        readingsSinceSample = 0;
                    }

                    // The cast applies before the multiply, so 2.0 s gives Thread.Sleep(2000).
                    Thread.Sleep(((int)intervalInSeconds * 1000));
                    
                    bool Cameraisstable = false;
                    // The first check happens once 20 readings exist, about 40 s in. After a
                    // failed check the oldest reading is dropped, so the window stays at 20 and is
                    // rechecked on every later reading.
                    if (fpaReadings.Count == numPoints)
                    {
                        // Have we see numPoints? see if it has settled
                        Cameraisstable = CheckIfCameraSettled(fpaReadings, SettleCriteria); ;
                        if (Cameraisstable)
                        {
                            // The settled path leaves the camera in calibration settings and turns
                            // the start button into the hot capture step. The restore buttons stay
                            // disabled until GenerateLensGain finishes.
                            lensSettings.UpdateLensGainStatusText("Camera has settled" + Environment.NewLine + Environment.NewLine + "Place heated black body in front of the camera and then press the 'Hot Capture' button");
                            lensSettings.UpdateButtonContent("HOT CAPTURE");
                            lensSettings.SetStartGainCalButtonState(true);
                            break;
                        }
                        //If the camera still is not stable, remove the oldest data and keep going... this acts like a filter. 
                        fpaReadings.RemoveAt(0);
                    }
                    // check if we've been checking for too long
                    if ((DateTime.Now - startTime).TotalSeconds > abortTimeInSeconds)
                    {
                        // A timeout takes the same restore and button path as an abort, but it
                        // breaks instead of returning and first shows the failure text.
                        lensSettings.UpdateLensGainStatusText("Camera failed to settle in " + abortTimeInSeconds + " seconds");
                        RestoreCameraState();
                        lensSettings.SetAbortButtonState(false);
                        lensSettings.SetStartGainCalButtonState(true);
                        lensSettings.SetRestoreLensGainButtonState(true);
                        lensSettings.SetRestoreBadPixelsButtonState(true);
                        AbortGainCal = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed temperature read ends the wait like a timeout: the camera state and the
                // buttons are put back, and StartLensGain disables the abort button.
                RestoreCameraState();
                lensSettings.SetStartGainCalButtonState(true);
                lensSettings.SetRestoreLensGainButtonState(true);
                lensSettings.SetRestoreBadPixelsButtonState(true);
                Console.WriteLine("Error: " + ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }

        }

        /// <summary>
        /// Any failed camera call raises through checkResultRaiseException and ends the sequence at
        /// the catch below, which logs and displays the message. The current states are read first
        /// so RestoreCameraState has values to write back.
        /// </summary>
        public void StartLensGain()
        {
            FLR_RESULT result = 0;
            try
            {
                result = Globals.camera0.gaoGetGainState(out savedGainState);
                Globals.checkResultRaiseException("gaoGetGainStateresult", result);

                // The restore buttons stay disabled until the settle wait ends in abort, timeout
                // or error, or until GenerateLensGain completes.
                lensSettings.SetRestoreLensGainButtonState(false);
                lensSettings.SetRestoreBadPixelsButtonState(false);

                //get settings
                result = Globals.camera0.gaoGetFfcState(out savedFFCState);
                Globals.checkResultRaiseException("gaoGetFfcState", result);
                result = Globals.camera0.gaoGetTempCorrectionState(ref savedLagrangeState);
                Globals.checkResultRaiseException("gaoGetTempCorrectionState", result);
                result = Globals.camera0.bprGetState(out savedBPRState);
                Globals.checkResultRaiseException("bprGetState", result);
                result = Globals.camera0.scnrGetEnableState(out savedSCNRState);
                Globals.checkResultRaiseException("scnrGetEnableState", result);
                result = Globals.camera0.tfGetEnableState(out savedTfState);
                Globals.checkResultRaiseException("tfGetEnableState", result);
                result = Globals.camera0.gaoGetSffcState(out savedSffcState);
                Globals.checkResultRaiseException("gaoGetSffcState", result);
                result = Globals.camera0.spnrGetEnableState(out savedSpnrState);
                Globals.checkResultRaiseException("spnrGetEnableState", result);

                //Set settings
                result = Globals.camera0.gaoSetGainState(FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetGainState", result);
                result = Globals.camera0.gaoSetTempCorrectionState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", result);
                result = Globals.camera0.bprSetState(FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("bprSetState", result);
                result = Globals.camera0.gaoSetFfcState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetFfcState", result);
                result = Globals.camera0.scnrSetEnableState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("scnrSetEnableState", result);
                result = Globals.camera0.tfSetEnableState(FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("tfSetEnableState", result);
                result = Globals.camera0.gaoSetSffcState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetSffcState", result);
                result = Globals.camera0.spnrSetEnableState(FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("spnrSetEnableState", result);

                //// read and save the current lens gain
                ReadAndSaveCurrentLensGain();

                // Use NUC lens gain
                result = Globals.camera0.bosonReloadCurrentLensCorrections();
                Globals.checkResultRaiseException("bosonReloadCurrentLensCorrections", result);

                // set FFC and gain modes to allow gain cal to function properly
                result = Globals.camera0.bosonGetFFCMode(out savedFfcMode);
                Globals.checkResultRaiseException("bosonGetFFCMode", result);
                result = Globals.camera0.bosonGetGainMode(out savedGainMode);
                Globals.checkResultRaiseException("bosonGetGainMode", result);
                result = Globals.camera0.bosonSetFFCMode(FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC);
                Globals.checkResultRaiseException("bosonSetFFCMode", result);
                result = Globals.camera0.bosonSetGainMode(FLR_BOSON_GAINMODE_E.FLR_BOSON_MANUAL_GAIN);
                Globals.checkResultRaiseException("bosonSetGainMode", result);

                // set NUC table to Boson default
                uint nucTable = 0;
                result = Globals.camera0.bosonGetTableNumber(ref nucTable);
                // Saved even before the result is checked; RestoreCameraState later sets this
                // table number back.
                savedNucTable = nucTable;
                Globals.checkResultRaiseException("bosonGetTableNumber", result);

                result = Globals.camera0.bosonSetTableNumber(2);
                Globals.checkResultRaiseException("bosonSetTableNumber", result);

                Thread.Sleep(2000);
                lensSettings.UpdateLensGainStatusText("Loaded NUC Table: " + nucTable + Environment.NewLine);

                // The abort button is live only while the settle wait runs. The next call disables
                // it however WaitForCameraToSettle returns, since that method catches its own
                // errors.
                lensSettings.SetAbortButtonState(true);

                //// wait for the camera to settle
                WaitForCameraToSettle();
                lensSettings.SetAbortButtonState(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Backs up the lens-gain map for lensNumber and then erases its flash slot. The order
        /// matters: the TIFF is written before the erase, so a failed write throws before anything
        /// is erased.
        /// </summary>
        private void ReadAndSaveCurrentLensGain()
        {
            // read and save the current lens gain
            FLR_MEM_LOCATION_E location = FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_INTFLASH;
            uint size, _;
            FLR_RESULT result = 0;
            uint frameNumber = 0;
            try
            {
                string directoryName = lensSettings.GetDirectoryName();

                //make sure directory exists
                if (!Directory.Exists(directoryName))
                    Directory.CreateDirectory(directoryName);

                // The size is in bytes and goes straight to ReadData as the amount to read.
                result = Globals.camera0.memGetFlashSize(location, out size);    // memGetFlashSize returns in byte unit (not words)
                Globals.checkResultRaiseException("memGetFlashSize", result);

                // Create image filename
                string file_name = Globals.CreateImageFilename("SavedLensGain_Image_" + lensNumber.ToString(), frameNumber);
                string destinationFilename = Path.Combine(directoryName, file_name);

                lensSettings.UpdateLensGainStatusText("Reading lens gain image for lens " + lensNumber + " from camera and saving it to " + Environment.NewLine + destinationFilename);
                // The row and column counts land in the fields that DetermineBadPixels later
                // relies on.
                result = Globals.camera0.memGetCaptureSize(out _, out captureRows, out captureCols);
                Globals.checkResultRaiseException("memGetCaptureSize", result);

                // Read the lens gain from camera
                Globals.ReadData(location, lensNumber, size, out savedLensGain);

                // Write the file to disk
                Globals.SaveTiffFile(destinationFilename, savedLensGain, (short)captureRows, (short)captureCols);


                //erase the existing lens gain
                result = Globals.camera0.memEraseFlash(location, lensNumber);
                // Timeouts are retried after 500 ms; any other error throws at once. With three
                // passes there can be four erase calls in all. The last result is checked only by
                // the line after the loop, which throws if it is still not OK.
                for (int retry = 0; retry < 3; retry++)
                {
                    if (result == FLR_RESULT.FLR_OK)
                        break;
                    else if (result == FLR_RESULT.FLR_TIMEOUT_OCCURED)
                    {
                        Thread.Sleep(500);
                        result = Globals.camera0.memEraseFlash(location, lensNumber);
                    }
                    else
                        Globals.checkResultRaiseException("memEraseFlash", result);
                }
                Globals.checkResultRaiseException("memEraseFlash", result);
            }
            catch (Exception ex)
            {
                // Logs the last camera result code rather than the exception; the message text
                // goes to the display.
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(ex.Message);
                // Rethrown so that StartLensGain stops: without a saved copy and an erased slot
                // the new map must not be written.
                throw;
            }

        }

        /// <summary>
        /// Flags pixels whose gain lies outside 50% to 150% of 8192, that is below 4096 or above
        /// 12288. For example, 4000 is flagged and 4096 is not. The gain array is read row-major
        /// over captureRows by captureCols.
        /// </summary>
        private void DetermineBadPixels()
        {
            lensSettings.UpdateLensGainStatusText("Writing bad pixels to camera" + Environment.NewLine);
            double percentGainInYellow = 150.0;
            double percentGainInRed = 50.0;
            int numBadPixels = 0;
            FLR_RESULT result = 0;
            short lowPixelThreshold = (short)((percentGainInRed / 100.0) * 8192.0);
            short highPixelThreshold = (short)((percentGainInYellow / 100.0) * 8192.0);
            for (uint row = 0; row < captureRows; row++)
            {
                for (uint col = 0; col < captureCols; col++)
                {
                    int index = (int)(row * captureCols + col);
                    if ((lensGain[index] < lowPixelThreshold) || (lensGain[index] > highPixelThreshold))
                    {
                        // Only the first maxBadPixels flagged pixels are sent, and a failed send
                        // is shown and skipped. With maxBadPixels = 10 and exactly 10 bad pixels,
                        // all 10 are sent, but the flash write below is skipped because 10 < 10 is
                        // false.
                        if (numBadPixels < maxBadPixels)
                        {
                            try
                            {
                                result = Globals.camera0.bosonSetBadPixelLocation(row, col);
                                Globals.checkResultRaiseException("bosonSetBadPixelLocation", result);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Error: " + result);
                                Globals.DisplayStrings(ex.Message);
                            }
                        }
                        numBadPixels++;
                    }
                }
            }

            if (numBadPixels < maxBadPixels)
            {
                try
                {
                    result = Globals.camera0.bosonWriteBadPixelsToFlash();
                    // The two-second wait comes after the flash write call and before its result
                    // is checked.
                    Thread.Sleep(2000);
                    Globals.checkResultRaiseException("bosonWriteBadPixelsToFlash", result);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + result);
                    Globals.DisplayStrings(ex.Message);
                }
            }
            else // alert the user that there are too many bad pixels
            {
                lensSettings.UpdateLensGainStatusText("Too many bad pixels: " + numBadPixels + Environment.NewLine +
                    " They will not be saved to flash!" + Environment.NewLine);
                // Holds the warning for five seconds before GenerateLensGain replaces the status
                // text.
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Lens corrections are reloaded and the NUC table restored before the processing states
        /// and modes. A failing call skips every restore after it, and the error is only logged and
        /// displayed.
        /// </summary>
        private void RestoreCameraState()
        {
            FLR_RESULT result = 0;
            try 
            { 
                //Restore NUC lens gain
                result = Globals.camera0.bosonReloadCurrentLensCorrections();
                Globals.checkResultRaiseException("bosonReloadCurrentLensCorrections", result);

                Thread.Sleep(1000);
                result = Globals.camera0.bosonSetTableNumber(savedNucTable);
                Globals.checkResultRaiseException("bosonSetTableNumber", result);

                // set FFC and gain modes back, if they were changed
                result = Globals.camera0.gaoSetGainState(savedGainState);
                Globals.checkResultRaiseException("gaoSetGainState", result);
                result = Globals.camera0.gaoSetTempCorrectionState(savedLagrangeState);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", result);
                result = Globals.camera0.bprSetState(savedBPRState);
                Globals.checkResultRaiseException("bprSetState", result);
                result = Globals.camera0.gaoSetFfcState(savedFFCState);
                Globals.checkResultRaiseException("gaoSetFfcState", result);
                result = Globals.camera0.scnrSetEnableState(savedSCNRState);
                Globals.checkResultRaiseException("scnrSetEnableState", result);
                result = Globals.camera0.tfSetEnableState(savedTfState);
                Globals.checkResultRaiseException("tfSetEnableState", result);

                result = Globals.camera0.gaoSetSffcState(savedSffcState);
                Globals.checkResultRaiseException("savedSffcState", result);
                result = Globals.camera0.spnrSetEnableState(savedSpnrState);
                Globals.checkResultRaiseException("spnrSetEnableState", result);

                result = Globals.camera0.bosonSetFFCMode(savedFfcMode);
                Globals.checkResultRaiseException("bosonSetFFCMode", result);
                result = Globals.camera0.bosonSetGainMode(savedGainMode);
                Globals.checkResultRaiseException("bosonSetGainMode", result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + result);
                Globals.DisplayStrings(ex.Message);
            }
        }

        /// <summary>
        /// Needs StartLensGain to have run, for the saved states and captureRows and captureCols.
        /// Capture read errors are not caught here and reach the caller. Calculation errors are
        /// shown and rethrown, so nothing is written to flash then.
        /// </summary>
        public void GenerateLensGain()
        {
            lensSettings.UpdateLensGainStatusText("Reading Hot Capture from camera ...");
            // This local captureCols hides the field. The field keeps the value from
            // ReadAndSaveCurrentLensGain, which DetermineBadPixels uses.
            ushort numActiveRows, captureCols;
            // Capture slot 0 holds the hot frame and slot 1 the cold frame; CalculateLensGain takes
            // them in that order.
            Globals.getCaptureFrame(0, out hotFrame, out numActiveRows, out captureCols);

            lensSettings.UpdateLensGainStatusText("Reading Cold Capture from camera ...");
            Globals.getCaptureFrame(1, out coldFrame, out numActiveRows, out captureCols);

            lensSettings.UpdateLensGainStatusText("Calculating lens gain ...");
            try
            {
                // numActiveRows fills both the active-row and capture-row arguments. The result
                // replaces the lensGain field that DetermineBadPixels and WriteData read.
                LensGainUtils.CalculateLensGain(ref hotFrame, ref coldFrame, hotSceneTemp, coldSceneTemp, numActiveRows, numActiveRows, captureCols, out lensGain, responsivityMultiplier, useCenterROI);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                Globals.DisplayStrings(ex.Message);
                throw ex;
            }
            // determine bad pixels
            DetermineBadPixels();

            lensSettings.UpdateLensGainStatusText("Writing filtered lens gain to camera...");
            // The byte count is rows times columns times two bytes per ushort, so 256 rows by 320
            // columns gives 163,840 bytes.
            Globals.WriteData(FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_INTFLASH, lensNumber, (uint)numActiveRows * captureCols * 2, ref lensGain);
            // The camera settings are restored only after the new map is written.
            RestoreCameraState();
            lensSettings.UpdateLensGainStatusText("Completed lens gain calibration! Now perform an SFFC calibration for an even better image.");
            lensSettings.SetStartGainCalButtonState(true);
            lensSettings.SetRestoreLensGainButtonState(true);
            lensSettings.SetRestoreBadPixelsButtonState(true);
            lensSettings.SetAbortButtonState(false);
        }

        /// <summary>
        /// Loads the TIFF at localLensGainFilename and writes it into slot lensNumber. A file that
        /// fails to load or has a zero dimension stops here before the camera is touched. This path
        /// leaves the button states unchanged.
        /// </summary>
        public void RestoreLensGain()
        {
            ushort[] lensGain;
            short height = 0;
            short width = 0;
            FLR_RESULT result = 0;
            try
            {
                Globals.ReadTiffFile(localLensGainFilename, out lensGain, ref height, ref width);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                lensGain = null;
            }
            if ((lensGain == null) || (height == 0) || (width == 0))
            {
                lensSettings.UpdateLensGainStatusText("Unable to open and load lens gain file!");
                return;
            }
            lensSettings.UpdateLensGainStatusText("Erasing existing lens gain map in the camera.");
            //erase the existing lens gain
            FLR_MEM_LOCATION_E location = FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_INTFLASH;
            uint size;
            Globals.camera0.memGetFlashSize(location, out size);  // returns in byte unit (not words)
            result = Globals.camera0.memEraseFlash(location, lensNumber);
            // Same retry pattern as the backup erase: timeouts are retried after 500 ms. Any other
            // error throws out of this method, since the checkResultRaiseException call is not
            // caught.
            for (int retry = 0; retry < 3; retry++)
            {
                if (result == FLR_RESULT.FLR_OK)
                    break;
                else if (result == FLR_RESULT.FLR_TIMEOUT_OCCURED)
                {
                    Thread.Sleep(500);
                    result = Globals.camera0.memEraseFlash(location, lensNumber);
                }
                else
                    Globals.checkResultRaiseException("memEraseFlash", result);
            }
            // An erase that still times out after the last retry stops the restore before the
            // map is written onto the unerased slot.
            if (result != FLR_RESULT.FLR_OK)
            {
                lensSettings.UpdateLensGainStatusText("Unable to erase existing lens gain map!");
                return;
            }
            Thread.Sleep(500);

            lensSettings.UpdateLensGainStatusText("Writing lens gain to camera!");
            // width * height * 2 is computed in int from the TIFF dimensions and then cast to uint
            // as the byte count.
            Globals.WriteData(FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_INTFLASH, lensNumber, (uint)(width * height * 2), ref lensGain);
            // Reloading the corrections and then selecting lensNumber makes the camera use the map
            // just written.
            result = Globals.camera0.bosonReloadCurrentLensCorrections();
            Thread.Sleep(1000);
            Globals.camera0.bosonSetLensNumber(lensNumber);
            lensSettings.UpdateLensGainStatusText("Saved lens gain table has been restored.");
        }
    }
}
