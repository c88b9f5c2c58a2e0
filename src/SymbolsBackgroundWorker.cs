/*
 * Turns an image file into a camera symbol. OpenAndSendBitmapData reads the pixels into a byte
 * buffer and asks the camera to create a bitmap symbol at posx, posy. It then sends the buffer
 * through WriteBitmapData in 128-byte chunks and, if showafter is set, shows the symbol. Setup and
 * the posx, posy and showafter fields must be set before the call; rows and cols are overwritten
 * with the image size. Errors are caught and shown through Globals.DisplayStrings rather than
 * passed to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Boson;
using System.Drawing;
using System.Drawing.Imaging;



namespace BosonCustomerGUI
{
    class SymbolsBackgroundWorker
    {
        string inputFilename = "";
        byte symbolID;
        async Task PutTaskDelay(int milliseconds)
        {
            await Task.Delay(milliseconds);
        }

        public SymbolsBackgroundWorker() { }

        public void Setup(string inputFilename, byte symbolID)
        {
            this.inputFilename = inputFilename;
            this.symbolID = symbolID;
        }

        public short rows;
        public short cols;
        public short posx;
        public short posy;
        public bool showafter;
        public void OpenAndSendBitmapData()
        {
            Bitmap bmp = null;
            try
            {
                bmp = new Bitmap(inputFilename, false);
                // Position plus size must fit inside Symbols.SYM_COLS by Symbols.SYM_ROWS;
                // otherwise the exception message is displayed and nothing is sent to the camera.
                if (posx + bmp.Width > Symbols.SYM_COLS)
                {
                    throw new Exception("Image Too Wide.");
                }
                cols = Convert.ToInt16(bmp.Width);

                if (posy + bmp.Height > Symbols.SYM_ROWS)
                {
                    throw new Exception("Image Too Tall.");
                }
                rows = Convert.ToInt16(bmp.Height);

                // Four bytes per pixel: a 20 by 10 image gives 10 * 20 * 4 = 800 bytes.
                uint imgSize = Convert.ToUInt32(rows * cols * 4);

                byte[] imgData = new byte[imgSize];

                int idx;

                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        // Pixels are stored row by row in B, G, R, alpha order; GetPixel takes the
                        // column first, then the row.
                        idx = (i * cols + j) * 4;
                        Color pixVal = bmp.GetPixel(j, i);
                        // Alpha is inverted and halved with integer division: A 255 gives 127 -
                        // 127 = 0, A 0 gives 127, and A 100 gives 127 - 50 = 77.
                        imgData[idx + 3] = Convert.ToByte(127 - pixVal.A / 2);

                        imgData[idx + 2] = pixVal.R;
                        imgData[idx + 1] = pixVal.G;
                        imgData[idx] = pixVal.B;
                    }
                }

                Camera.FLR_RESULT res = Globals.camera0.symbologyCreateBitmap(symbolID, posx, posy, Convert.ToInt16(bmp.Width), Convert.ToInt16(bmp.Height));
                // If the camera refuses the new symbol, no data is sent and nothing is reported.
                if (res.Equals(Camera.FLR_RESULT.FLR_OK))
                {
                    try
                    {
                        SymbolsBackgroundWorker.WriteBitmapData(symbolID, ref imgData, imgSize);
                        if(showafter)
                        {
                        Globals.camera0.symbologyUpdateAndShow(symbolID, 1);
                        }

                    }
                    catch(Exception)
                    {
                        throw;
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
                Globals.DisplayStrings(exc.Message);
            }
            finally
            {
                if (bmp != null)
                    bmp.Dispose();
            }
        }

        /// <summary>
        /// Sends bitmapData in chunks of at most 128 bytes, so 800 bytes go as six 128-byte chunks
        /// and one of 32. The two-minute limit is checked before each chunk, measured from the
        /// first. The do-while always sends at least once, so a length of 0 sends one empty chunk.
        /// </summary>
        public static void WriteBitmapData(byte ID, ref byte[] bitmapData, uint bitmapDataLength)
        {
            UInt32 rem = bitmapDataLength;
            UInt16 writeDataLength;
            const UInt16 maxData = 128;

            byte[] data = new byte[maxData];
            UInt32 ptrOffset = 0;

            // lets set a timeout of 2 minutes
            TimeSpan maxDuration = new TimeSpan(0, 2, 0);

            try
            {
                DateTime startTime = DateTime.Now;
                {
                    do
                    {
                        TimeSpan runTimeSoFar = DateTime.Now - startTime;
                        if (runTimeSoFar > maxDuration)
                            throw new TimeoutException("WriteData Timedout");

                        if (rem > maxData)
                        {
                            writeDataLength = maxData;
                        }
                        else
                        {
                            writeDataLength = (UInt16)rem;
                        }
                        Array.Copy(bitmapData, ptrOffset, data, 0, writeDataLength);

                        Camera.FLR_RESULT result = Globals.camera0.symbologySendData(ID, writeDataLength, data);
                        // After each send, compares the reused chunk buffer with the source and
                        // logs any byte that differs.
                        for (byte i = 0; i < writeDataLength; i++)
                        {
                            if (data[i] != bitmapData[ptrOffset + i])
                                Console.WriteLine("{0}: data:{1},bitmap:{2}", ptrOffset + i, data[i], bitmapData[ptrOffset + i]);
                        }
                        if (result != Camera.FLR_RESULT.FLR_OK)
                        {
                            throw new Exception("Error returned from Camera.symbologySendData, Result:" + result);
                        }
                        ptrOffset = ptrOffset + writeDataLength;
                        rem = rem - writeDataLength;
                    } while (rem != 0);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

}
