/*
 * Background jobs that drive the camera through Globals.camera0. One class erases a 16-bit image
 * flash region and can rewrite it from a bundled image. One runs a two-phase SFFC calibration: it
 * saves the camera's processing settings, waits for the FPA temperature to settle, captures frames
 * and writes a map computed by a native library to flash. One replaces a splash image in the
 * camera's /jffs2 directory. Each class receives its collaborators through Setup before its work
 * method runs, and reports through a progress window or LensSettings. Camera results become
 * exceptions via Globals.checkResultRaiseException; EraseJFFS2, FormatJFFS2, StartSFFCCal,
 * CaptureAndCalculateSFFC and OpenAndSendSplashData catch them, log them to the console and show
 * the message with Globals.DisplayStrings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Boson;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Both methods target index 0 of the 16-bit image flash region; FormatJFFS2 also checks that
    /// the bundled image fits, erases, and writes the image back with Globals.WriteData.
    /// </summary>
    internal class JFFS2BackgroundWorker
    {
        /// <summary>
        /// Set by Setup; EraseJFFS2 skips progress updates while it is null, while FormatJFFS2
        /// hands it by reference to Globals.WriteData.
        /// </summary>
        private currentlyUpgradingWindow cUpgradeWindow;
        /// <summary>
        /// Built from the application's base directory rather than the working directory, so the
        /// image is looked up next to the executable.
        /// </summary>
        string binFilePath = AppDomain.CurrentDomain.BaseDirectory + "BosonR2_JFFS2_image.bin";

        public void Setup(currentlyUpgradingWindow cUpgradeWindow)
        {
            this.cUpgradeWindow = cUpgradeWindow;
        }

        public void EraseJFFS2()
        {
            Camera.FLR_RESULT retVal = 0;
            try
            {
                // Erase JFFS2 memory
                Camera.FLR_MEM_LOCATION_E memLocation = Camera.FLR_MEM_LOCATION_E.FLR_MEM_16BIT_IMAGE_FLASH_1;
                byte locationIndex = 0;
                // The first erase is issued before the loop, so the loop makes at most three
                // further attempts.
                retVal = Globals.camera0.memEraseFlash(memLocation, locationIndex);

                // Only NACK-while-waiting and BUSY results are retried, 500 ms apart. Any other
                // failure, or one left after the last retry, goes to checkResultRaiseException,
                // which lands in the catch below.
                for (int i = 0; i < 3; i++)
                {
                    if (retVal == Camera.FLR_RESULT.FLR_OK)
                    {
                        break;
                    }
                    else if (retVal == Camera.FLR_RESULT.FLR_I2C_NACK_RECEIVED_WHILE_WAITING || retVal == Camera.FLR_RESULT.FLR_BUSY) //retry command
                    {
                        Thread.Sleep(500);
                        retVal = Globals.camera0.memEraseFlash(memLocation, locationIndex);
                    }
                    else
                    {
                        Globals.checkResultRaiseException("memEraseFlash", retVal);
                    }

                    if (cUpgradeWindow != null)
                    {
                        // Progress advances once per loop pass and the cast truncates: i = 0 gives
                        // 33, i = 1 gives 66 and i = 2 gives 100; a pass that breaks on FLR_OK
                        // reports nothing.
                        int progressVal = (int)(((float)(i + 1) / 3) * 100.0);
                        cUpgradeWindow.UpdateProgressValue(progressVal);
                    }
                }
                // Checked once more after the loop because a BUSY or NACK result from the third
                // retry is never examined inside it.
                Globals.checkResultRaiseException("memEraseFlash", retVal);

                // The dialog is closed only on success; on failure the catch shows the message and
                // leaves it open.
                if (cUpgradeWindow != null)
                {
                    cUpgradeWindow.UpdateProgressValue(100);
                    cUpgradeWindow.CloseProgressDialog();
                }
            }
            catch (Exception ex)
            {
                // Failures are handled here, so the void return gives callers no sign of whether
                // the erase worked.
                Console.WriteLine(ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }
        }

        public void FormatJFFS2()
        {
            Camera.FLR_RESULT retVal = 0;
            try
            {
                // Read inside the try, so a missing image file is reported through DisplayStrings
                // like a camera error.
                byte[] formatImageBytes = File.ReadAllBytes(binFilePath);
                int formatImageArraySize = formatImageBytes.Length;

                uint flashSize;
                Camera.FLR_MEM_LOCATION_E memLocation = Camera.FLR_MEM_LOCATION_E.FLR_MEM_16BIT_IMAGE_FLASH_1;
                byte locationIndex = 0;
                retVal = Globals.camera0.memGetFlashSize(memLocation, out flashSize);
                Globals.checkResultRaiseException("memGetFlashSize", retVal);

                // An image exactly as large as flashSize is still accepted; when it is larger the
                // method returns before erasing, so the region keeps its contents.
                if (formatImageArraySize > flashSize)
                {
                    Globals.DisplayStrings("JFFS2 format image too large!");
                    return;
                }

                // Erase the block(s)
                retVal = Globals.camera0.memEraseFlash(memLocation, locationIndex);

                // Run it up to 3 times, waiting to see if the Boson responds
                for (int i = 0; i < 3; i++)
                {
                    if (retVal == Camera.FLR_RESULT.FLR_OK)
                    {
                        break;
                    }
                    else if (retVal == Camera.FLR_RESULT.FLR_I2C_NACK_RECEIVED_WHILE_WAITING || retVal == Camera.FLR_RESULT.FLR_BUSY) //retry command
                    {
                        Thread.Sleep(500);
                        retVal = Globals.camera0.memEraseFlash(memLocation, locationIndex);
                    }
                    else
                    {
                        Globals.checkResultRaiseException("memEraseFlash", retVal);
                    }
                }
                // As in EraseJFFS2, a BUSY or NACK left after the third retry throws here; this
                // method reports no progress during the erase.
                Globals.checkResultRaiseException("memEraseFlash", retVal);

                // The image length is passed as the byte count, and the progress window is handed
                // over for the write phase.
                Globals.WriteData(memLocation, locationIndex, (uint)formatImageArraySize, ref formatImageBytes, ref this.cUpgradeWindow);

                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }
        }
    }

    /// <summary>
    /// StartSFFCCal saves the camera's settings, prepares the camera and waits for it to settle;
    /// CaptureAndCalculateSFFC then does the capture and the write. RestoreCameraState puts the
    /// saved settings back after an abort, a timeout, an error or a completed calibration.
    /// </summary>
    internal class SFFCBackgroundWorker
    {
        /// <summary>
        /// A bare file name, so the native library is found through the normal DLL search order
        /// when SFFCCal is first called.
        /// </summary>
        private const string DllFilePath = "SFFC_cal_library.dll";

        private LensSettings lensSettings;
        public byte lensNumber = 0;
        /// <summary>
        /// Polled at the top of each two-second settle pass and cleared again when the wait ends by
        /// abort or timeout; it is not cleared when the camera settles.
        /// </summary>
        public bool AbortSFFCCal;

        // variables to store initial state of camera
        private Camera.FLR_ENABLE_E savedGainState;
        private Camera.FLR_ENABLE_E savedFFCState;
        private Camera.FLR_ENABLE_E savedLagrangeState;
        private Camera.FLR_ENABLE_E savedBPRState;
        private Camera.FLR_ENABLE_E savedSCNRState;
        private Camera.FLR_ENABLE_E savedTfState;
        private Camera.FLR_ENABLE_E savedSffcState;
        private Camera.FLR_ENABLE_E savedSpnrState;
        /// <summary>
        /// These defaults are used only if RestoreCameraState runs before StartSFFCCal has read the
        /// camera's modes.
        /// </summary>
        private Camera.FLR_BOSON_FFCMODE_E savedFfcMode = Camera.FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC;
        private Camera.FLR_BOSON_GAINMODE_E savedGainMode = Camera.FLR_BOSON_GAINMODE_E.FLR_BOSON_MANUAL_GAIN;
        /// <summary>
        /// Read first in StartSFFCCal, then replaced by the table number read after that method's
        /// first FFC; RestoreCameraState loads it again.
        /// </summary>
        private uint savedNucTable;

        // variables to store frames for calculation
        private UInt16[] frameAfterInternalFFC;
        private UInt16[] frameAfterExternalFFC;
        private UInt16[] gainFrame;
        /// <summary>
        /// Allocated with rows × cols entries just before the native call fills it; its bytes are
        /// what gets written to flash.
        /// </summary>
        private Int16[] outputMap;

        /// <summary>
        /// The arrays are passed to the native routine as pointers to their elements with no
        /// length, so only rows and cols tell it their size.
        /// </summary>
        [DllImport(DllFilePath, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SFFCCal(UInt32 rows, UInt32 cols, UInt16[] externalframe, UInt16[] internalframe, UInt16[] gainframe, Int16[] outputmap);


        public void Setup(LensSettings lensSettings)
        {
            this.lensSettings = lensSettings;
        }

        /// <summary>
        /// Settled means the spread between the highest and lowest sample is at most
        /// SettleCriteria: samples ranging 5000–5900 give 900 ≤ 1000 and pass, while 5000–6100 give
        /// 1100 and fail.
        /// </summary>
        public bool CheckIfCameraSettled(List<UInt16> FrameAverageList, double SettleCriteria)
        {
            // make a copy of the list so we don't shuffle the original list when we sort
            List<ushort> TempFrameAverageList = new List<ushort>(FrameAverageList);

            // sorted list
            TempFrameAverageList.Sort();

            // An empty list throws ArgumentOutOfRangeException here; WaitForCameraToSettle calls
            // this only with 20 samples.
            UInt16 minAverageValue = TempFrameAverageList[0];
            UInt16 maxAverageValue = TempFrameAverageList[TempFrameAverageList.Count - 1];
            if ((maxAverageValue - minAverageValue) <= SettleCriteria)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true if the wait was aborted or timed out; both paths restore the camera state
        /// first. Returns false once the camera has settled. An error is logged and rethrown.
        /// </summary>
        public bool WaitForCameraToSettle()
        {
            const double settleTimeMaximum = 160;
            const double settleFrameAnalysis = 40;
            const double settleDelay = 2;
            const double settleCriteria = 1000.0;

            // 40 s of analysis at one sample every 2 s gives a 20-sample window.
            int framesToAverageCount = (int)(Math.Round(settleFrameAnalysis / settleDelay));

            List<UInt16> TempFrameAverageList = new List<UInt16>();

            DateTime startTime = DateTime.Now;

            try
            {
                UInt16 fpaTemp = 0;
                UInt16 initialFpaTemp = 0;
                // The first reading only appears in the status text; it is not added to the
                // window.
                Camera.FLR_RESULT retVal = Globals.camera0.roicGetFPATemp(ref initialFpaTemp);
                Globals.checkResultRaiseException("roicGetFPATemp", retVal);

                while (true)
                {
                    // Checked once per pass, so an abort waits for the current two-second sleep to
                    // finish before the state is restored.
                    if (AbortSFFCCal == true)
                    {
                        lensSettings.SetSFFCAbortButtonState(false);
                        lensSettings.SetPerformSFFCCalButtonState(true);
                        AbortSFFCCal = false;
                        RestoreCameraState();
                        return true;
                    }

                    retVal = Globals.camera0.roicGetFPATemp(ref fpaTemp);
                    Globals.checkResultRaiseException("roicGetFPATemp", retVal);

                    TempFrameAverageList.Add(fpaTemp);

                    lensSettings.UpdateSFFCStatusText("Waiting for camera to settle" + Environment.NewLine + "Initial FPA Temp = " + initialFpaTemp + Environment.NewLine + "FPA Temp = " + fpaTemp);

                    // The cast applies before the multiply: (int)2 × 1000 = 2000 ms.
                    System.Threading.Thread.Sleep((int)settleDelay * 1000);

                    bool cameraSettled = false;

                    // Nothing is judged until 20 samples exist; after that a failed test drops the
                    // oldest sample and the next pass adds one, so the window slides and is tested
                    // every pass, about 40 s at the earliest.
                    if (TempFrameAverageList.Count == framesToAverageCount)
                    {
                        cameraSettled = CheckIfCameraSettled(TempFrameAverageList, settleCriteria);
                        if (cameraSettled == true)
                        {
                            // On success the camera keeps the calibration setup for the capture
                            // phase; state is not restored here and the method returns false.
                            lensSettings.UpdateSFFCStatusText("Camera has settled" + Environment.NewLine + Environment.NewLine + "Place ambient black body in front of the camera and then press the 'CAPTURE' button");
                            lensSettings.UpdateSFFCButtonContent("CAPTURE");
                            lensSettings.SetPerformSFFCCalButtonState(true);
                            lensSettings.SetSFFCAbortButtonState(false);
                            break;
                        }
                        else
                        {
                            TempFrameAverageList.RemoveAt(0);
                        }
                    }

                    // Checked after each sleep, so the wait gives up after roughly 80 passes of
                    // two seconds if the camera never settles.
                    if ((DateTime.Now - startTime).TotalSeconds > settleTimeMaximum)
                    {
                        lensSettings.UpdateSFFCStatusText("Camera failed to settle in " + settleTimeMaximum + " seconds");
                        lensSettings.SetSFFCAbortButtonState(false);
                        lensSettings.SetPerformSFFCCalButtonState(true);
                        AbortSFFCCal = false;
                        RestoreCameraState();
                        return true;
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                // Rethrown without restoring state; StartSFFCCal's catch restores it and resets
                // the buttons.
                throw;
            }

            return false;
        }

        /// <summary>
        /// Writes the saved settings back, NUC table first and an FFC last; the catch only logs, so
        /// a failing call leaves the settings after it unchanged and the buttons are not reset.
        /// </summary>
        private void RestoreCameraState()
        {
            Camera.FLR_RESULT retVal = 0;

            try
            {
                retVal = Globals.camera0.bosonSetTableNumber(savedNucTable);
                Globals.checkResultRaiseException("bosonSetTableNumber", retVal);

                // give some time for the possibility of hearing the shutter open
                Thread.Sleep(2000);
                
                retVal = Globals.camera0.gaoSetGainState(savedGainState);
                Globals.checkResultRaiseException("gaoSetGainState", retVal);

                retVal = Globals.camera0.gaoSetFfcState(savedFFCState);
                Globals.checkResultRaiseException("gaoSetFfcState", retVal);

                retVal = Globals.camera0.gaoSetTempCorrectionState(savedLagrangeState);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", retVal);

                retVal = Globals.camera0.gaoSetSffcState(savedSffcState);
                Globals.checkResultRaiseException("gaoSetSffcState", retVal);

                retVal = Globals.camera0.bprSetState(savedBPRState);
                Globals.checkResultRaiseException("bprSetState", retVal);

                retVal = Globals.camera0.scnrSetEnableState(savedSCNRState);
                Globals.checkResultRaiseException("scnrSetEnableState", retVal);

                retVal = Globals.camera0.spnrSetEnableState(savedSpnrState);
                Globals.checkResultRaiseException("spnrSetEnableState", retVal);

                retVal = Globals.camera0.tfSetEnableState(savedTfState);
                Globals.checkResultRaiseException("tfSetEnableState", retVal);

                retVal = Globals.camera0.bosonSetFFCMode(savedFfcMode);
                Globals.checkResultRaiseException("bosonSetFFCMode", retVal);

                retVal = Globals.camera0.bosonSetGainMode(savedGainMode);
                Globals.checkResultRaiseException("bosonSetGainMode", retVal);

                retVal = Globals.camera0.bosonRunFFC();
                Globals.checkResultRaiseException("bosonRunFFC", retVal);

                lensSettings.SetPerformSFFCCalButtonState(true);
                lensSettings.SetSFFCAbortButtonState(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Blocks the calling thread through the two-second pause and the whole settle wait, which
        /// can last about 160 s.
        /// </summary>
        public void StartSFFCCal()
        {
            Camera.FLR_RESULT retVal = 0;

            try
            {
                // get current camera settings before we start the calibration
                retVal = Globals.camera0.bosonGetTableNumber(ref savedNucTable);
                retVal = Globals.camera0.gaoGetGainState(out savedGainState);
                retVal = Globals.camera0.gaoGetFfcState(out savedFFCState);
                retVal = Globals.camera0.gaoGetTempCorrectionState(ref savedLagrangeState);
                retVal = Globals.camera0.gaoGetSffcState(out savedSffcState);
                retVal = Globals.camera0.bprGetState(out savedBPRState);
                retVal = Globals.camera0.tfGetEnableState(out savedTfState);
                retVal = Globals.camera0.scnrGetEnableState(out savedSCNRState);
                retVal = Globals.camera0.spnrGetEnableState(out savedSpnrState);
                retVal = Globals.camera0.bosonGetFFCMode(out savedFfcMode);
                retVal = Globals.camera0.bosonGetGainMode(out savedGainMode);

                // enable filters
                retVal = Globals.camera0.gaoSetGainState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetGainState", retVal);

                retVal = Globals.camera0.gaoSetFfcState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("gaoSetFfcState", retVal);

                // Temperature correction and SFFC are turned off while the other corrections are
                // turned on, with manual FFC and auto gain.
                retVal = Globals.camera0.gaoSetTempCorrectionState(Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetTempCorrectionState", retVal);

                retVal = Globals.camera0.gaoSetSffcState(Camera.FLR_ENABLE_E.FLR_DISABLE);
                Globals.checkResultRaiseException("gaoSetSffcState", retVal);

                retVal = Globals.camera0.bprSetState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("bprSetState", retVal);

                retVal = Globals.camera0.scnrSetEnableState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("scnrSetEnableState", retVal);

                retVal = Globals.camera0.spnrSetEnableState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("spnrSetEnableState", retVal);

                retVal = Globals.camera0.tfSetEnableState(Camera.FLR_ENABLE_E.FLR_ENABLE);
                Globals.checkResultRaiseException("tfSetEnableState", retVal);

                retVal = Globals.camera0.bosonSetFFCMode(Camera.FLR_BOSON_FFCMODE_E.FLR_BOSON_MANUAL_FFC);
                Globals.checkResultRaiseException("bosonSetFFCMode", retVal);

                retVal = Globals.camera0.bosonSetGainMode(Camera.FLR_BOSON_GAINMODE_E.FLR_BOSON_AUTO_GAIN);
                Globals.checkResultRaiseException("bosonSetGainMode", retVal);

                retVal = Globals.camera0.bosonRunFFC();
                Globals.checkResultRaiseException("bosonRunFFC", retVal);

                // The table is read again after the FFC and this value replaces the one saved
                // above, so restoring returns to the table in use at this point.
                uint NucTable = 0;
                retVal = Globals.camera0.bosonGetTableNumber(ref NucTable);
                Globals.checkResultRaiseException("bosonGetTableNumber", retVal);
                savedNucTable = NucTable;    // save the initial NUC

                // The status shows the table being left, read just above, not table 2.
                lensSettings.UpdateSFFCStatusText("Loading NUC Table: " + NucTable + "..." + Environment.NewLine);
                retVal = Globals.camera0.bosonSetTableNumber(2);  // load room temp NUC table
                Globals.checkResultRaiseException("bosonSetTableNumber", retVal);

                // give some time for the shutter to completely open
                Thread.Sleep(2000);

                // Abort is enabled only now, so it cannot interrupt the setup steps above.
                lensSettings.SetSFFCAbortButtonState(true);

                // Its return value is unused: abort and timeout already restored the state, and on
                // settling the button now reads CAPTURE.
                WaitForCameraToSettle();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                Globals.DisplayStrings(ex.Message);
                lensSettings.SetSFFCAbortButtonState(false);
                lensSettings.SetPerformSFFCCalButtonState(true);
                // Restores after any failure above, including one rethrown by
                // WaitForCameraToSettle.
                RestoreCameraState();
            }
        }

        /// <summary>
        /// Captures a frame after an internal FFC and one after an external FFC, reads the gain
        /// map, computes the SFFC map natively, replaces the flash slot chosen by lensNumber,
        /// reloads lens corrections and restores the saved state.
        /// </summary>
        public void CaptureAndCalculateSFFC()
        {
            Camera.FLR_RESULT retVal = 0;

            try
            {
                retVal = Globals.camera0.bosonRunFFC();
                Globals.checkResultRaiseException("bosonRunFFC", retVal);

                // allow time for the FFC shutter to close, offset to be taken and the shutter to fully open again
                System.Threading.Thread.Sleep(500);

                // read out the frame after internal FFC
                lensSettings.UpdateSFFCStatusText("Reading out the frame after internal ffc ...");
                // Captures into slot 0, which getCaptureFrame reads back below; the external-FFC
                // frame uses slot 1.
                Globals.internalCapture(Camera.FLR_CAPTURE_SRC_E.FLR_CAPTURE_SRC_PIPELINE_2, 0, 1);

                UInt16 FrameRows;
                UInt16 FrameCols;

                // get the frame we just captured
                Globals.getCaptureFrame(0, out frameAfterInternalFFC, out FrameRows, out FrameCols);

                // customize FFC behavior to require external FFC before we are allowed to capture the black body frame
                retVal = Globals.camera0.bosonSetFFCMode(Camera.FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC);
                Globals.checkResultRaiseException("bosonSetFFCMode", retVal);
                retVal = Globals.camera0.bosonRunFFC();
                Globals.checkResultRaiseException("bosonRunFFC", retVal);

                System.Threading.Thread.Sleep(500);

                // capture the frame after external calibration
                lensSettings.UpdateSFFCStatusText("Reading out the frame after external ffc ...");
                Globals.internalCapture(Camera.FLR_CAPTURE_SRC_E.FLR_CAPTURE_SRC_PIPELINE_2, 1, 1);

                // FrameRows and FrameCols now hold the second capture's dimensions; they size the
                // gain read, the output map and the native call.
                Globals.getCaptureFrame(1, out frameAfterExternalFFC, out FrameRows, out FrameCols);

                // Two bytes per pixel; for example, 320 x 256 gives 163,840.
                uint NumReadBytes = (uint)FrameRows * (uint)FrameCols * 2;
                lensSettings.UpdateSFFCStatusText("Reading out the combined gain map ...");
                Globals.ReadTotalGain(NumReadBytes, out gainFrame);

                // For a 320 × 256 frame this is 81,920 entries, half of NumReadBytes.
                outputMap = new Int16[FrameRows * FrameCols];

                SFFCCal(FrameRows, FrameCols, frameAfterExternalFFC, frameAfterInternalFFC, gainFrame, outputMap);

                /*****Write calculated SFFC to the camera*****/

                // Erase SFFC memory
                Camera.FLR_MEM_LOCATION_E memLocation = Camera.FLR_MEM_LOCATION_E.FLR_MEM_SFFC_FLASH;

                // Only NACK-while-waiting is retried here; a BUSY result goes straight to
                // checkResultRaiseException, and a NACK left after the third retry throws at the
                // check below the loop.
                retVal = Globals.camera0.memEraseFlash(memLocation, lensNumber);
                // Run it up to 3 times, waiting to see if the Boson responds
                for (int i = 0; i < 3; i++)
                {
                    if (retVal == Camera.FLR_RESULT.FLR_OK)
                    {
                        break;
                    }
                    else if (retVal == Camera.FLR_RESULT.FLR_I2C_NACK_RECEIVED_WHILE_WAITING)
                    {
                        Thread.Sleep(500);
                        retVal = Globals.camera0.memEraseFlash(memLocation, lensNumber);
                    }
                    else
                    {
                        Globals.checkResultRaiseException("memEraseFlash", retVal);
                    }
                }
                Globals.checkResultRaiseException("memEraseFlash", retVal);

                // write SFFC
                Globals.WriteData(memLocation, lensNumber, NumReadBytes, ref outputMap);

                // WriteData has already stored NumReadBytes bytes of the map in the erased slot
                // when this status appears.
                lensSettings.UpdateSFFCStatusText("Writing calculated SFFC map to camera ...");

                // Reload and pause come after the write and before RestoreCameraState switches the
                // table back.
                Globals.camera0.bosonReloadCurrentLensCorrections();
                System.Threading.Thread.Sleep(1000);

                RestoreCameraState();
                Globals.camera0.bosonRunFFC();

                lensSettings.SetSFFCAbortButtonState(false);
                lensSettings.SetPerformSFFCCalButtonState(true);
                lensSettings.UpdateSFFCStatusText("SFFC calibration is complete!");
                lensSettings.UpdateSFFCButtonContent("Calibrate SFFC");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.ToString());
                Globals.DisplayStrings(ex.Message);
                lensSettings.SetSFFCAbortButtonState(false);
                lensSettings.SetPerformSFFCCalButtonState(true);
                lensSettings.UpdateSFFCButtonContent("Calibrate SFFC");
                RestoreCameraState();
            }
        }
    }

    /// <summary>
    /// Replaces splash0.png or splash1.png in /jffs2 with a local file: list the directory, delete
    /// an existing copy, open the path for writing, stream the bytes with Globals.WriteFileBytes,
    /// then close.
    /// </summary>
    internal class SplashBackgroundWorker
    {
        private int splashNumber = 0;
        private string combinedFileName = "";
        private currentlyUpgradingWindow cUpgradeWindow;
        private List<string> fileNamesList = new List<string>();

        public void Setup(int splashNumber, string combinedFileName, currentlyUpgradingWindow cUpgradeWindow)
        {
            this.splashNumber = splashNumber;
            this.combinedFileName = combinedFileName;
            this.cUpgradeWindow = cUpgradeWindow;
        }

        public void OpenAndSendSplashData()
        {
            Camera.FLR_RESULT retVal = 0;
            // Read before the try, so a missing or unreadable local file throws to the caller
            // instead of reaching DisplayStrings.
            byte[] combinedFile = File.ReadAllBytes(combinedFileName);
            uint combinedFileSize = (uint)combinedFile.Length;

            try
            {
                /******Delete existing splash file (if it exists) ******/
                Globals.ListDirectory(fileNamesList, "/jffs2");

                string imageFileName = "";
                if(splashNumber == 0)
                {
                    imageFileName = "splash0.png";
                }
                else
                {
                    imageFileName = "splash1.png";
                }

                // The listing is searched for the bare file name, while the delete uses the full
                // /jffs2/ path.
                if (fileNamesList.Contains(imageFileName))
                {
                    Globals.DeleteFile("/jffs2/" + imageFileName);
                }

                /******ADD NEW FILE TO CAMERA******/
                byte[] fileNameArray = System.Text.Encoding.UTF8.GetBytes("/jffs2/" + imageFileName);

                // The path is copied into a zero-filled 128-byte buffer, leaving zeros after it;
                // "/jffs2/splash0.png" takes 18 of the bytes.
                byte[] destFileNameArray = new byte[128];        //must be at least 128
                int i = 0;
                foreach (byte asciiChar in fileNameArray)
                {
                    destFileNameArray[i] = fileNameArray[i];
                    i += 1;
                }

                byte[] fopenModeArray = System.Text.Encoding.UTF8.GetBytes("wb");

                // Same layout for the mode: the two bytes of "wb" followed by zeros.
                byte[] fopenMode = new byte[128];        //must be at least 128
                i = 0;
                foreach (byte asciiChar in fopenModeArray)
                {
                    fopenMode[i] = fopenModeArray[i];
                    i += 1;
                }

                UInt32 pFileId;
                retVal = Globals.camera0.fileOpsFopen(destFileNameArray, fopenMode, out pFileId);
                Globals.checkResultRaiseException("fileOpsFopen", retVal);

                Globals.WriteFileBytes(ref combinedFile, combinedFileSize, pFileId, ref this.cUpgradeWindow);

                // A failed write has already closed the handle and skips this close.
                retVal = Globals.camera0.fileOpsFclose(pFileId);
                Globals.checkResultRaiseException("fileOpsFclose", retVal);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }
        }
    }
}
