using System;
using System.Collections.Generic;
using FLR_RESULT = Boson.Camera.FLR_RESULT;
using FLR_MEM_LOCATION_E = Boson.Camera.FLR_MEM_LOCATION_E;
using FLR_CAPTURE_SRC_E = Boson.Camera.FLR_CAPTURE_SRC_E;
using FLR_CAPTURE_SETTINGS_T = Boson.Camera.FLR_CAPTURE_SETTINGS_T;

namespace BosonCustomerGUI
{
    /// <summary>
    /// Static holder for the shared panes, the single camera instance and the connection and
    /// upgrade flags used across the application.
    /// </summary>
    public class Globals
    {
        public static AnchoredPane anchorPane = new AnchoredPane();
        public static ImageAppearance imgAppear = new ImageAppearance();
        public static SystemTab sysTab = new SystemTab();
        public static DiagnosticTools diagTools = new DiagnosticTools();
        public static MediaSettings medSettings = new MediaSettings();
        public static LensSettings lensSettings = new LensSettings();
        public static Symbols symbols = new Symbols();
        public static Boson.Camera camera0 = new Boson.Camera();
        public static string connectedPort = "";
        private static bool _cameraConnected = false;
        private static bool _firmwareConfirmationLock = false;
        private static bool _flashBeginningLock = false;
        private static bool _flashSuccessLock = false;
        private static bool _triggeredByButton = false;

        public static bool cameraConnected
        {
            get { return _cameraConnected; }
            set { _cameraConnected = value; }
        }

        public static bool firmwareConfirmationLock
        {
            get { return _firmwareConfirmationLock; }
            set { _firmwareConfirmationLock = value; }
        }

        public static bool flashBeginningLock
        {
            get { return _flashBeginningLock; }
            set { _flashBeginningLock = value; }
        }
		
		public static bool flashSuccessLock
        {
            get { return _flashSuccessLock; }
            set { _flashSuccessLock = value; }
        }

        public static bool triggeredByButton
        {
            get { return _triggeredByButton; }
            set { _triggeredByButton = value; }
        }

        #region METHODS
		
		public static void enableUsbVideo()
		{
			imgAppear.switchUSBVideoEnabled.IsChecked = true;
		}

		 public static void selectDefaultAgcMode()
		{
			imgAppear.comboAgcMode.SelectedIndex = 0;
		}

        public static void disconnectCamera_UI_Thread()
        {
            if (imgAppear.LocalWebCam != null)
            {
                // SignalToStop does not wait for the capture thread, so the frame handlers are
                // detached right after it and the source is dropped.
                imgAppear.LocalWebCam.SignalToStop();
                try { imgAppear.LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(imgAppear.Cam_NewFrame); } catch (Exception e) { Console.WriteLine("Error: " + e); }
                try { imgAppear.LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(anchorPane.Cam_RecordFilm); } catch (Exception e) { Console.WriteLine("Error: " + e); }
                imgAppear.LocalWebCam = null;
            }
            try
            {
                // The flag is cleared before Close, so cameraConnected is false even if Close
                // throws.
                cameraConnected = false;
                camera0.Close();
            }
            catch
            {
                Console.WriteLine("Error: COM PORT NOT RELEASED PROPERLY.");
            }

            // This method touches WPF controls and the main window, so it must run on the UI
            // thread.
            imgAppear.comboDeviceList.SelectedIndex = -1;
            ((MainWindow)App.Current.MainWindow).imgVideo.Source = null;
        }

        public static void disconnectCamera()
        {
            // Detaches only the Cam_NewFrame handler and touches no WPF controls.
            if (imgAppear.LocalWebCam != null)
            {
                imgAppear.LocalWebCam.SignalToStop();
                imgAppear.LocalWebCam.NewFrame -= new Accord.Video.NewFrameEventHandler(imgAppear.Cam_NewFrame);
                imgAppear.LocalWebCam = null;
            }
            try
            {
                cameraConnected = false;
                camera0.Close();
            }
            catch
            {
                Console.WriteLine("Error: COM PORT NOT RELEASED PROPERLY.");
            }
        }

        public static event EventHandler<StatusEventArgs> OnStatus;
        /// <summary>
        /// Publishes the error text through OnStatus before throwing, so listeners see it even if
        /// the caller swallows the exception. On FLR_OK it clears the status with an empty string.
        /// </summary>
        public static void checkResultRaiseException(string functionName, Boson.Camera.FLR_RESULT return_code)
        {
            if (return_code != Boson.Camera.FLR_RESULT.FLR_OK)
            {
                string outMessage = "Error returned by " + functionName + " - ";
                outMessage += return_code.ToString();

                if (OnStatus != null)
                {
                    OnStatus(null, new StatusEventArgs(outMessage));
                }
				Console.WriteLine("Non success return code: " + return_code.ToString());
                throw new Exception(outMessage);
            }
            else
            {
                DisplayStrings("");
            }
        }

        public static void DisplayStrings(string status)
        {
			if (OnStatus != null)
			{
				OnStatus(null, new StatusEventArgs(status));
			}
        }

        /// <summary>
        /// This helper method converts an array of UInt16 integers from little endian data order into an
        /// array of bytes for use in API methods that expect a byte data buffer.  It does not convert
        /// between different integer sizes and does not alter data endianness.
        /// </summary>
        /// [Inputs]
        /// 
        /// <param name="byteArray">
        /// A reference to the destination <see cref="T:byte[]"/> Byte Array.
        /// </param>
        /// <param name="ushortArray">
        /// A reference to the source <see cref="UInt16"/> array.
        /// </param>
        public static void ConvertUShortArrayLittleEndianToByteArray(byte[] byteArray, UInt16[] ushortArray)
        {
            // byteArray must hold at least twice as many bytes as ushortArray has values. For
            // example, 0x1234 is stored as 0x34 then 0x12.
            int byteoffset = 0;

            for (int m = 0; m < ushortArray.Length; m++)
            {
                byteArray[byteoffset++] = (byte)(ushortArray[m] & 0xFF);
                byteArray[byteoffset++] = (byte)((ushortArray[m] & 0xFF00) >> 8);
            }
        }

        public static void ConvertShortArrayLittleEndianToByteArray(byte[] byteArray, short[] shortArray)
        {
            int byteoffset = 0;
            for (int m = 0; m < shortArray.Length; m++)
            {
                // For a negative value the mask keeps the two's-complement bytes. For example, -1
                // is written as 0xFF, 0xFF.
                byteArray[byteoffset++] = (byte)(shortArray[m] & 0xFF);
                byteArray[byteoffset++] = (byte)((shortArray[m] & 0xFF00) >> 8);
            }
        }

        /// <summary>
        /// This helper method converts an array of bytes in little endian data order into an
        /// array of <see cref="UInt16"/> integers for use in API methods that output a byte data buffer
        /// but where the application wants integer data. It does not convert
        /// between different integer sizes and does not alter data endianness.
        /// </summary>
        /// [Inputs]
        /// 
        /// <param name="byteArray">
        /// A reference to the source <see cref="T:byte[]"/> Byte Array.
        /// </param>
        /// <param name="shortArray">
        /// A reference to the destination array of type <see cref="UInt16[]"/>.
        /// </param>
        public static void ConvertByteArrayToUShortArrayLittleEndian(byte[] byteArray, UInt16[] shortArray)
        {
            UInt16 msb;
            UInt16 lsb;
            int m = 0;

            // Reads byte pairs, low byte first. byteArray needs an even length, and shortArray
            // needs at least half as many entries. For example, 0x34, 0x12 gives 0x1234.
            for (; m < byteArray.Length; m += 2)
            {
                msb = (UInt16)(byteArray[m + 1] << 8);
                lsb = byteArray[m];
                shortArray[m / 2] = (UInt16)(msb | lsb);
            }
        }


        public static FLR_RESULT getCaptureFrame(byte bufferIndex, out UInt16[] captureBuffer, out UInt16 captureRows, out UInt16 captureCols)
        {
            FLR_RESULT result = FLR_RESULT.FLR_FAILED;
            UInt32 sizeInBytes;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            captureBuffer = null;
            captureRows = 0;
            captureCols = 0;

            byte[] localDataBuffer = new byte[camera0.MaxMemoryChunk];

            // Only getCaptureFrame and internalCapture check cameraConnected. The flash and file
            // helpers call the camera without checking it.
            if (!cameraConnected)
            {
                DisplayStrings("Camera not connected!");
                return result;
            }

            try
            {
                /////////////////////
                // get the capture size
                result = camera0.memGetCaptureSize(out sizeInBytes, out captureRows, out captureCols);
                checkResultRaiseException("memGetCaptureSize", result);

                // The capture must be exactly two bytes per pixel. For example, 320 x 256 requires
                // sizeInBytes 163840. Any other size returns the size error before anything is
                // read.
                if (sizeInBytes != (captureRows * captureCols * 2)) // this is a sanity check, we know a priori the processor is 16 bit words.
                {
                    return FLR_RESULT.FLR_CAMERACONTROL_CAPTURE_BUFFER_SIZE_ERROR;
                }

                /////////////////////
                // read the capture from memory
                captureBuffer = new UInt16[captureRows * captureCols];
                UInt16 readLength;
                UInt32 diff;
                for (UInt32 readOffset = 0; readOffset < sizeInBytes; readOffset += chunkSize)
                {
                    diff = sizeInBytes - readOffset;
                    if (diff > chunkSize)
                    {
                        readLength = chunkSize;
                    }
                    else
                    {
                        readLength = Convert.ToUInt16(diff);
                    }

                    result = camera0.memReadCapture(bufferIndex, readOffset, readLength, ref localDataBuffer);
                    checkResultRaiseException("memReadCapture", result);

                    // Buffer.BlockCopy counts in bytes even though captureBuffer holds UInt16
                    // values, so the byte offset readOffset lands at word readOffset / 2. For
                    // example, 2500 bytes read in 1000-byte chunks fill words 0-499, 500-999 and
                    // 1000-1249.
                    Buffer.BlockCopy(localDataBuffer, 0, captureBuffer, Convert.ToInt32(readOffset), readLength);
                }
            }
            catch (System.Exception)
            {
                // When checkResultRaiseException throws, result still holds the failing camera
                // code, so the caller gets that code and a null buffer rather than FLR_FAILED.
                captureBuffer = null;
                return result;
            }

            return FLR_RESULT.FLR_OK;
        }

        public static void saveCaptureBinaryToFile(UInt16[] captureBuffer, string name = "testimg.bin")
        {
            // The folder is fixed and must already exist. FileMode.Create overwrites an existing
            // file of the same name.
            string fileName = string.Format(@"C:\Temp\BosonCaptures\{0:s}", name);
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs))
                {
                    // BinaryWriter writes each value as two little-endian bytes, so the file is
                    // rows x cols x 2 bytes with no header.
                    foreach (ushort s in captureBuffer)
                        bw.Write(s);
                }
            }
        }

        /// <summary>
        /// Read Data From Flash
        /// </summary>
        /// <param name="location">
        /// The <see cref="FLR_MEM_LOCATION_E"/> where the data is stored.
        /// </param>
        /// <param name="locationIndex">
        /// The index at the specified location to read from.
        /// </param>
        /// <param name="size">
        /// The <see cref="System.UInt32"/> size of the data to be read.
        /// </param>
        /// <param name="returnData">
        /// The <see cref="UInt16"/> initialized array that the data read from flash will be stored in. 
        /// Must be the same size as the size given in the parameter number two.
        /// </param>
        public static void ReadData(FLR_MEM_LOCATION_E location, byte locationIndex, UInt32 size, out UInt16[] returnData)
        {
            UInt32 i;
            UInt32 arrayIndex = 0;
            byte[] readBuffer = new byte[1000];

            UInt16[] dataShortArray = new UInt16[500];
            TimeSpan waitTime = new TimeSpan(2, 55, 0);

            returnData = new UInt16[size / 2];
            UInt32 readOffset = 0;

            UInt16 readLength = 0;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            DateTime startTime = DateTime.Now;

            // readOffset is a byte offset into the flash location, and size is in bytes. returnData
            // holds size / 2 words.
            for (readOffset = 0; readOffset < size; readOffset += chunkSize)
            {
                TimeSpan elapsedTime = System.DateTime.Now - startTime;
                // The 2 h 55 min limit is checked only between chunks, so one slow memReadFlash
                // call is never cut short.
                if (elapsedTime > waitTime) throw new TimeoutException("ReadData Times Out");
                if (size - readOffset > chunkSize)
                {
                    readLength = chunkSize;

                }
                else
                {
                    readLength = (ushort)(size - readOffset);
                }

                try
                {
                    FLR_RESULT resultVal = camera0.memReadFlash(location, locationIndex, readOffset, readLength, ref readBuffer);
                    // A failed read is retried exactly once with the same arguments. A second
                    // failure throws.
                    if (resultVal != FLR_RESULT.FLR_OK)
                    {
                        resultVal = camera0.memReadFlash(location, locationIndex, readOffset, readLength, ref readBuffer);

                        if (resultVal != FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.memReadFlash, Result:" + resultVal.ToString());
                        }
                    }

                }
                catch (TimeoutException e)
                {
                    throw e;
                }
                finally
                {
                    ConvertByteArrayToUShortArrayLittleEndian(readBuffer, dataShortArray);
                    // Copies readLength / 2 words for an even count. For example, a count of
                    // 1000 gives i = 0..499, which is 500 words. The whole 1000-byte buffer is
                    // converted every time, but only this many words are used.
                    for (i = 0; i <= (readLength - 2) / 2; i++)
                    {
                        returnData[arrayIndex++] = dataShortArray[i];
                    }
                }


            }

        }

        public static void ReadTotalGain(UInt32 size, out UInt16[] returnData)
        {
            UInt32 i;
            UInt32 arrayIndex = 0;
            byte[] readBuffer = new byte[1000];

            UInt16[] dataShortArray = new UInt16[500];
            TimeSpan waitTime = new TimeSpan(2, 55, 0);

            returnData = new UInt16[size / 2];
            UInt32 readOffset = 0;

            UInt16 readLength = 0;
            DateTime startTime = DateTime.Now;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            for (readOffset = 0; readOffset < size; readOffset += chunkSize)
            {
                TimeSpan elapsedTime = System.DateTime.Now - startTime;
                if (elapsedTime > waitTime) throw new TimeoutException("ReadData Times Out");
                if (size - readOffset > chunkSize)
                {
                    readLength = chunkSize;

                }
                else
                {
                    readLength = (ushort)(size - readOffset);
                }

                try
                {
                    FLR_RESULT resultVal = camera0.memReadCurrentGain(readOffset, readLength, ref readBuffer);
                    if (resultVal != FLR_RESULT.FLR_OK)
                    {
                        resultVal = camera0.memReadCurrentGain(readOffset, readLength, ref readBuffer);

                        if (resultVal != FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.memReadCurrentGain, Result:" + resultVal.ToString());
                        }
                    }

                }
                catch (TimeoutException e)
                {
                    throw e;
                }
                finally
                {
                    ConvertByteArrayToUShortArrayLittleEndian(readBuffer, dataShortArray);
                    for (i = 0; i <= (readLength - 2) / 2; i++)
                    {
                        returnData[arrayIndex++] = dataShortArray[i];
                    }
                }
            }

        }


        /// <summary>
        /// Write Data To Flash
        /// </summary>
        /// <param name="location">
        /// The <see cref="FLR_MEM_LOCATION_E"/> where the data is stored.
        /// </param>
        /// <param name="locationIndex">
        /// The index at the specified location to write to.
        /// </param>
        /// <param name="length">
        /// The <see cref="System.UInt32"/> size of the data to be written.
        /// </param>
        /// <param name="writeData">
        /// The <see cref="UInt16"/> array holding the data to be written.
        /// </param>
        public static void WriteData(FLR_MEM_LOCATION_E location, byte locationIndex, UInt32 length, ref UInt16[] writeData)
        {
            Int32 byte_loc;
            int counter = 0;
            UInt32 remainingByteCount = length;

            UInt16 byteChunk;
            byte[] byteData = new byte[1000];
            UInt16[] shortData = new UInt16[500];
            UInt32 offset = 0;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            TimeSpan maxWaitTime = new TimeSpan(0, 2, 0);

            try
            {
                DateTime startTime = DateTime.Now;
                // do-while means a length of 0 still makes one memWriteFlash call with a zero-byte
                // chunk. With an odd chunk, the last byte of byteData stays 0 because only
                // byteChunk / 2 words are converted.
                do
                {
                    TimeSpan elapsedTime = System.DateTime.Now - startTime;
                    // The two-minute limit covers the whole write, not each chunk, and is checked
                    // only before a chunk starts.
                    if (elapsedTime > maxWaitTime) throw new TimeoutException("WriteData Timesout");

                    // Splits length bytes into chunks of at most MaxMemoryChunk. For example, 2500
                    // bytes with a 1000-byte chunk write 1000 at offset 0, 1000 at 1000 and 500 at
                    // 2000.
                    if (remainingByteCount > chunkSize)
                    {
                        byteChunk = chunkSize;
                    }
                    else
                    {
                        byteChunk = (UInt16)remainingByteCount;           //  remainder
                    }
                    byteData = new byte[byteChunk];
                    shortData = new UInt16[byteChunk / 2];
                    offset = length - remainingByteCount;

                    // counter carries over between chunks, so writeData[counter] is always the
                    // word at byte offset (offset + 2 * byte_loc). Words past the end of writeData
                    // are sent as zeros, which lets length exceed the data.
                    for (byte_loc = 0; byte_loc <= (byteChunk / 2) - 1; byte_loc++)
                    {
                        if (counter < writeData.Length)
                        {
                            shortData[byte_loc] = writeData[counter];
                        }
                        else // zeropad (if there isnt enough data for the total length)
                        {
                            shortData[byte_loc] = 0;
                        }
                        counter++;
                    }



                    ConvertUShortArrayLittleEndianToByteArray(byteData, shortData);

                    FLR_RESULT resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                    if (resultVal != FLR_RESULT.FLR_OK)
                    {
                        resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                        if (resultVal != FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.WriteMemory, Result:" + resultVal.ToString());
                        }
                    }


                    remainingByteCount -= byteChunk;

                } while (remainingByteCount != 0);

            }
            catch (Exception e) { throw e; }
        }

        public static void WriteData(FLR_MEM_LOCATION_E location, byte locationIndex, UInt32 length, ref short[] writeData)
        {
            Int32 byte_loc;
            int counter = 0;
            UInt32 remainingByteCount = length;

            UInt16 byteChunk;
            byte[] byteData = new byte[1000];
            short[] shortData = new short[500];
            UInt32 offset = 0;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            TimeSpan maxWaitTime = new TimeSpan(0, 2, 0);

            try
            {
                DateTime startTime = DateTime.Now;
                do
                {
                    TimeSpan elapsedTime = System.DateTime.Now - startTime;
                    if (elapsedTime > maxWaitTime) throw new TimeoutException("WriteData Timesout");

                    if (remainingByteCount > chunkSize)
                    {
                        byteChunk = chunkSize;

                    }
                    else
                    {
                        byteChunk = (UInt16)remainingByteCount;           //  remainder
                    }
                    byteData = new byte[byteChunk];
                    shortData = new short[byteChunk / 2];
                    offset = length - remainingByteCount;

                    for (byte_loc = 0; byte_loc <= (byteChunk / 2) - 1; byte_loc++)
                    {
                        if (counter < writeData.Length)
                        {
                            shortData[byte_loc] = writeData[counter];
                        }
                        else // zeropad (if there isnt enough data for the total length)
                        {
                            shortData[byte_loc] = 0;
                        }
                        counter++;
                    }

                    ConvertShortArrayLittleEndianToByteArray(byteData, shortData);                 

                    FLR_RESULT resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                    if (resultVal != FLR_RESULT.FLR_OK)
                    {
                        resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                        if (resultVal != FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.WriteMemory, Result:" + resultVal.ToString());
                        }
                    }

                    remainingByteCount -= byteChunk;

                } while (remainingByteCount != 0);

            }
            catch (Exception e) { throw e; }
        }





        /// <summary>
        /// Write Data To Flash
        /// </summary>
        /// <param name="location">
        /// The <see cref="FLR_MEM_LOCATION_E"/> where the data is stored.
        /// </param>
        /// <param name="locationIndex">
        /// The index at the specified location to write to.
        /// </param>
        /// <param name="length">
        /// The <see cref="System.UInt32"/> size of the data to be written.
        /// </param>
        /// <param name="writeData">
        /// The byte array holding the data to be written.
        /// </param>
        /// <param name="cUpgradeWindow">
        /// The progress window to update, or null.
        /// </param>
        public static void WriteData(FLR_MEM_LOCATION_E location, byte locationIndex, UInt32 length, ref byte[] writeData, ref currentlyUpgradingWindow cUpgradeWindow)
        {
            Int32 byte_loc;
            int counter = 0;
            UInt32 origLength = length;
            UInt32 remainingByteCount = length;

            UInt16 byteChunk;
            byte[] byteData = new byte[1000];

            UInt32 offset = 0;
            UInt16 chunkSize = camera0.MaxMemoryChunk;

            TimeSpan maxWaitTime = new TimeSpan(0, 2, 0);

            try
            {
                DateTime startTime = DateTime.Now;
                do
                {
                    TimeSpan elapsedTime = System.DateTime.Now - startTime;
                    if (elapsedTime > maxWaitTime) throw new TimeoutException("WriteData Timeout");

                    if (remainingByteCount > chunkSize)
                    {
                        byteChunk = chunkSize;
                    }
                    else
                    {
                        byteChunk = (UInt16)remainingByteCount;           //  remainder
                    }
                    byteData = new byte[byteChunk];
                    offset = length - remainingByteCount;

                    for (byte_loc = 0; byte_loc < byteChunk; byte_loc++)
                    {
                        if (counter < writeData.Length)
                        {
                            byteData[byte_loc] = writeData[counter];
                        }
                        else // zeropad (if there isnt enough data for the total length)
                        {
                            byteData[byte_loc] = 0;
                        }
                        counter++;
                    }

                    FLR_RESULT resultVal;

                    // Chunks made only of 0xFF bytes are never sent and count as written. Since
                    // resultVal is then FLR_OK, the retry below is skipped for them as well.
                    if (!Array.TrueForAll(byteData, delegate (byte i) { return i == 255; }))
                    {
                        resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                    }
                    else
                    {
                        resultVal = FLR_RESULT.FLR_OK;
                    }
                    if (resultVal != FLR_RESULT.FLR_OK)
                    {
                        resultVal = camera0.memWriteFlash(location, locationIndex, offset, byteChunk, byteData);
                        if (resultVal != FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.WriteMemory, Result:" + resultVal.ToString());
                        }
                    }
                    remainingByteCount -= byteChunk;


                    if (cUpgradeWindow != null)
                    {
                        // Percentage of origLength written so far. For example, 2500 bytes in
                        // 1000-byte chunks report 40, 80 and 100.
                        int progressVal = (int)(((float)(origLength - remainingByteCount) / (float)origLength) * 100);
                        cUpgradeWindow.UpdateProgressValue(progressVal);
                    }

                } while (remainingByteCount != 0);

                // The dialog is closed only after the last chunk succeeds. On any exception it is
                // left open and the exception propagates.
                if (cUpgradeWindow != null)
                {
                    cUpgradeWindow.CloseProgressDialog();
                }


            }
            catch (Exception e) { throw e; }
        }



        /// <summary>
        /// Capture frames with source
        /// </summary>
        /// <param name="src">
        /// The source of the captured data.
        /// </param>
        /// <param name="bufferIndex">
        /// The index the capture shall be stored at on the Hardware.
        /// </param>
        /// <param name="numFrames">
        /// The number of frames to capture.
        /// </param>
        public static FLR_RESULT internalCapture(FLR_CAPTURE_SRC_E src, byte bufferIndex = 0, uint numFrames = 1)
        {
            FLR_RESULT resultVal = FLR_RESULT.FLR_FAILED;

            if (!cameraConnected)
            {
                DisplayStrings("Camera not connected!");
                return resultVal;
            }

            FLR_CAPTURE_SETTINGS_T captureSettings = new FLR_CAPTURE_SETTINGS_T();
            captureSettings.bufferIndex = bufferIndex;
            captureSettings.dataSrc = src;
            captureSettings.numFrames = numFrames;

            // Buffer 0 with a single frame uses the single-frame command. Every other combination
            // goes through captureFrames with the full settings.
            if (bufferIndex == 0 && numFrames == 1)
            {
                resultVal = camera0.captureSingleFrameWithSrc(src);
                checkResultRaiseException("captureSingleFrameWithSrc", resultVal);
                System.Threading.Thread.Sleep(1000);
                return resultVal;
            }

            // capture multiple frames
            resultVal = camera0.captureFrames(captureSettings);
            checkResultRaiseException("captureFrames", resultVal);
            // Blocks the calling thread one second per frame. For example, 5 frames sleep 5000 ms.
            System.Threading.Thread.Sleep((int)numFrames * 1000); // must wait before capturing, this is blocking...

            return resultVal;
        }

        /// <summary>
        /// Method to save a Tiff File
        /// </summary>
        /// <param name="fileName">
        /// The <see cref="T:string"/> value of the name and location to save the file.
        /// </param>
        /// <param name="captureBuffers">
        ///  The <see cref="UInt16"/> array that represents the image.
        /// </param>
        /// <param name="rows">
        ///  The <see cref="Int16"/> of the number of rows in the image.
        /// </param>
        /// <param name="cols">
        ///  The <see cref="Int16"/> of the number of columns in the image.
        /// </param>
        public static void SaveTiffFile(string fileName, UInt16[] captureBuffers, Int16 rows, Int16 cols)
        {
            TIFFfile<UInt16> tiff = new TIFFfile<UInt16>();
            tiff.Rows = rows;
            tiff.Columns = cols;
            tiff.Images.Add(captureBuffers);
            tiff.SaveFile(fileName);
        }

        /// <summary>
        /// Method to read a Tiff File
        /// </summary>
        /// <param name="fileName">
        /// The <see cref="T:string"/> value of the name and location of the file to read.
        /// </param>
        /// <param name="captureBuffers">
        ///  The <see cref="UInt16"/> array that represents the image that gets read in.
        /// </param>
        /// <param name="rows">
        ///  The <see cref="Int16"/> of the number of rows in the image.
        /// </param>
        /// <param name="cols">
        ///  The <see cref="Int16"/> of the number of columns in the image.
        /// </param>
        public static void ReadTiffFile(string fileName, out UInt16[] captureBuffers, ref Int16 rows, ref Int16 cols)
        {
            TIFFfile<UInt16> tiff = new TIFFfile<UInt16>();
            tiff.LoadFile(fileName);
            // Only the first image in the file is returned. Rows and columns are cast to Int16.
            captureBuffers = tiff.Images[0];
            rows = (Int16)tiff.Rows;
            cols = (Int16)tiff.Columns;
        }



        /// <summary>
        /// Method to crop and output an ROI from a retrieved image
        /// </summary>
        /// <param name="input">
        /// The entire image
        /// The <see cref="UInt16"/> array that represents the entire image for reference.
        /// </param>
        /// <param name="ROIStartRow">
        ///  The <see cref="int"/> .
        /// </param>
        /// <param name="ROIEndRow">
        ///  The <see cref="int"/> .
        /// </param>
        /// <param name="ROIStartCol">
        ///  The <see cref="int"/> .
        /// </param>
        /// <param name="ROIEndCol">
        ///  The <see cref="int"/> .
        /// </param>
        /// <param name="totalColumns">
        ///  The <see cref="int"/> .
        /// </param>
        /// <param name="ROIMapData">
        ///  The <see cref="UInt16"/> .
        /// </param>
        public static void GetROI(ref UInt16[] input , int ROIStartRow, int ROIEndRow, int ROIStartCol, int ROIEndCol, int totalColumns, out UInt16[] ROIMapData)
        {
            // Bounds are inclusive on both ends. For example, rows 10..19 and columns 0..31 give
            // 10 x 32 = 320 values.
            int rows = ROIEndRow - ROIStartRow +1;
            int cols = ROIEndCol - ROIStartCol +1;
            ROIMapData = new UInt16[rows * cols];

            int x = 0;
            for(int i = ROIStartRow; i <= ROIEndRow; i++)
            {
                for (int j = ROIStartCol; j <= ROIEndCol; j++)
                {
                    // Row-major index. For example, row 2, column 5 with totalColumns 320 is
                    // element 645.
                    int index = j + (i * totalColumns);
                    ROIMapData[x] = input[index];
                    x++;
                }
            }


        }
        #endregion
        #region File Utilities
        private static string FormattedDate()
        {
            // Month and day have no leading zeros and there are no seconds, so two names with the
            // same type and SN made within one minute are identical.
            return string.Format("{0:M-d-yyyy_HHmm}", DateTime.Now);
        }
        #endregion

        public static string CreateImageFilename(string type, uint SN)
        {
            // PUT DATE IN FILENAME ============================  

            string date = FormattedDate();
            // For example, SN 1234 with type "raw" gives "SN1234_raw_" followed by the date and
            // ".tiff".
            return "SN" + SN + "_" + type + "_" + date + ".tiff";
        }




        /// <summary>
        /// Method to delete a file from the camera's storage media. Always delete it carefully!!
        /// </summary>
        /// <namespace>
        /// BosonCustomerGUI.Globals
        /// </namespace>
        /// <param name="filePathName">
        /// The file path/name to be deleted.
        /// </param>
        public static void DeleteFile(string filePathName)
        {
            FLR_RESULT resultVal = FLR_RESULT.FLR_OK;

            
               try
                {
                    // The UTF-8 path is copied into a zero-filled 128-byte buffer, so a shorter
                    // path is followed by zero bytes. A path over 128 bytes fails with an index
                    // exception that is caught below and shown as status text.
                    byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(filePathName);
                    byte[] pathBuffer = new byte[128];

                    int k = 0;
                    foreach (byte b in pathBytes)
                    {
                        pathBuffer[k] = pathBytes[k];
                        k++;

                    }
                    resultVal = camera0.fileOpsRm(pathBuffer);
                    checkResultRaiseException("fileOpsRm", resultVal);             
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                    DisplayStrings(ex.Message);
                }
            

        }



        /// <summary>
        /// Method to list the file names of a directory.
        /// </summary>
        /// <namespace>
        /// BosonCustomerGUI.Globals
        /// </namespace>
        /// <param name="fileNamesList">
        /// The list to place the file names into.
        /// </param>
        /// <param name="directoryPathName">
        /// The directory to retrieve the file names from.
        /// </param>
        public static void ListDirectory(List<string> fileNamesList, string directoryPathName)
        {
            FLR_RESULT resultVal;
            byte[] directoryListing = null;

            try
            {
                resultVal = FLR_RESULT.FLR_OK;
                byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(directoryPathName);
                byte[] pathBuffer = new byte[128];

                int k = 0;
                foreach (byte b in pathBytes)
                {
                    pathBuffer[k] = pathBytes[k];
                    k++;

                }

                byte[] workingDirectory = new byte[128];

                resultVal = camera0.fileOpsCd(pathBuffer, ref workingDirectory);
                checkResultRaiseException("directoryPath", resultVal);

                // checkResultRaiseException throws on any non-OK code, so this loop ends only at
                // the break or through an exception. fileOpsDir returns one listing line per call.
                while (resultVal == FLR_RESULT.FLR_OK)
                {

                    resultVal = camera0.fileOpsDir(ref directoryListing);

                    checkResultRaiseException("fileOpsDir", resultVal);
                    string lineRetrieved = System.Text.Encoding.UTF8.GetString(directoryListing);

                    // An empty line or one starting with "DEBUG" ends the listing.
                    if (lineRetrieved.Length == 0 || lineRetrieved.StartsWith("DEBUG"))
                    {
                        break;
                    }

                    if (lineRetrieved.StartsWith("- "))
                        lineRetrieved = lineRetrieved.Replace("- ", "");


                    // Only the text before the first space is kept as the name.
                    lineRetrieved = lineRetrieved.Split(' ')[0];
                    fileNamesList.Add(lineRetrieved);
                }


            }
            catch (System.Exception ex)
            {
                // Errors are not rethrown. fileNamesList keeps whatever entries were added before
                // the failure.
                System.Console.WriteLine(ex.ToString());
                DisplayStrings(ex.Message);
            }

        }






        /// <summary>
        /// Method to write bytes to a file on the camera's storage media.
        /// </summary>
        /// <namespace>
        /// BosonCustomerGUI.Globals
        /// </namespace>
        /// <param name="inputData">
        /// inputData The data to be written to file.
        /// </param>
        /// <param name="inputDataLength">
        /// The size of the inputData param.
        /// </param>
        /// <param name="fileNum">
        /// fileNum the file number as returned from fileOpsCreate to which inputData will be written to.
        /// </param>
        /// <param name="cUpgradeWindow">
        /// The progress window to update.
        /// </param>
        public static void WriteFileBytes(ref byte[] inputData, uint inputDataLength, uint fileNum, ref currentlyUpgradingWindow cUpgradeWindow)
        {
            uint remainingLength = inputDataLength;

            Int16 chunkSize;
            Int16 maxChunkSize = 128;

            byte[] byteData = new byte[maxChunkSize];
            uint offset = 0;

            TimeSpan maxWaitTime = new TimeSpan(0, 2, 0);
            uint bytesWritten = 0;

            try
            {

                DateTime startTime = DateTime.Now;
                do
                {
                    TimeSpan elapsedTime = System.DateTime.Now - startTime;
                    if (elapsedTime > maxWaitTime) throw new TimeoutException("WriteFileBytes Timed Out");

                    // Chunks are always at most 128 bytes here, independent of MaxMemoryChunk. For
                    // example, 300 bytes go as 128, 128 and 44, reporting progress 42, 85 and 100.
                    if (remainingLength > maxChunkSize)
                    {
                        chunkSize = maxChunkSize;
                    }
                    else if (remainingLength < maxChunkSize)
                    {
                        // Only a shorter final chunk clears the buffer, so the bytes after
                        // chunkSize in byteData are 0 rather than left over from the previous
                        // chunk.
                        Array.Clear(byteData, 0, byteData.Length); // clear garbage data from 128 buffer
                        chunkSize = (Int16)remainingLength;           //  remainder
                    }
                    else
                    {
                        chunkSize = (Int16)remainingLength;
                    }

                    Array.Copy(inputData, offset, byteData, 0, chunkSize);

                    FLR_RESULT resultVal = camera0.fileOpsFwrite(fileNum, (uint)chunkSize, byteData, ref bytesWritten);
                    // Only FLR_BUSY and the flash write error get one retry. Any other non-OK code
                    // throws at once.
                    if (resultVal == FLR_RESULT.FLR_BUSY || resultVal == FLR_RESULT.FLR_FILE_OPS_FLASH_DEVICE_WRITE_ERROR)
                    {
                        resultVal = camera0.fileOpsFwrite(fileNum, (uint)chunkSize, byteData, ref bytesWritten);
                        checkResultRaiseException("fileOpsFwrite", resultVal);
                    }
                    else
                    {
                        checkResultRaiseException("fileOpsFwrite", resultVal);
                    }

                    offset += Convert.ToUInt32(chunkSize);
                    remainingLength = Convert.ToUInt32(remainingLength - chunkSize);


                    int progressVal = (int)((((float)inputDataLength - remainingLength) / (float)inputDataLength) * 100);
                    // cUpgradeWindow is dereferenced unconditionally here, so unlike the byte
                    // WriteData it must not be null.
                    cUpgradeWindow.UpdateProgressValue(progressVal);

                } while (remainingLength != 0);


                cUpgradeWindow.CloseProgressDialog();

            }
            catch (System.Exception ex)
            {

                // Failures are reported through the console and status text, the file is closed
                // and the exception goes on to the caller. The progress dialog stays open.
                System.Console.WriteLine(ex.ToString());
                DisplayStrings(ex.Message);
                camera0.fileOpsFclose(fileNum);
                throw;
            }
        }



        #region Lockouts

        /// <summary>
        /// Disconnects the camera 
        /// </summary>
        public static void plannedReboot()
        {
            // Both branches reboot, disconnect and set firmwareConfirmationLock. Only the second
            // also re-enables and clears the port selector and clears cameraConnected again.
            if (System.Environment.OSVersion.Version.Major <= 6) // vista, xp, 2000...
            {
                try
                {
                    // A reboot failure is only reported, and the UI is disconnected either way.
                    camera0.bosonReboot();
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Reboot failed");
                    DisplayStrings(ex.Message);
                }


                ((MainWindow)App.Current.MainWindow).imgVideo.Source = null;
                disconnectCamera_UI_Thread();
                anchorPane.BosonConnectionStatus.Text = "DISCONNECTED";
                anchorPane.BosonConnectionStatusBackground.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 247, 165, 0));
                firmwareConfirmationLock = true;
            }

            else
            {
                try
                {
                    camera0.bosonReboot();
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("Reboot failed");
                    DisplayStrings(ex.Message);
                }

                ((MainWindow)App.Current.MainWindow).imgVideo.Source = null;
                disconnectCamera_UI_Thread();
                anchorPane.BosonConnectionStatus.Text = "DISCONNECTED";
                anchorPane.BosonConnectionStatusBackground.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 247, 165, 0));

                anchorPane.comboPortNums.IsEnabled = true;
                anchorPane.comboPortNums.SelectedIndex = -1;
                cameraConnected = false;

                firmwareConfirmationLock = true;

            }
        }
        #endregion
    }
}
