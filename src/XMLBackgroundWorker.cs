using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BosonCustomerGUI
{
    using System;
    using System.Windows.Threading;
    using System.Windows.Forms;

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string iStatus) { Status = iStatus; }
        public string Status { get; set; }
    }

    class XMLBackgroundWorker
    {
        currentlyUpgradingWindow cUpgradeWindow;
        public XMLBackgroundWorker()
        {
        }

        string combinedFileName = "";

        /// <summary>
        /// Must be called before OpenAndSendConfigXML, which uses the file path and progress window
        /// stored here.
        /// </summary>
        public void Setup(string combinedFileName, currentlyUpgradingWindow cUpgradeWindow)
        {
            this.combinedFileName = combinedFileName;
            this.cUpgradeWindow = cUpgradeWindow;
        }

        List<string> fileNamesList = new List<string>();

        public void OpenAndSendConfigXML()
        {
            Boson.Camera.FLR_RESULT res = Boson.Camera.FLR_RESULT.FLR_OK;
            // This read is outside the try block, so a missing or unreadable file throws to the
            // caller instead of being reported.
            byte[] dataBuff = File.ReadAllBytes(this.combinedFileName);
            UInt32 numBytes = (uint)dataBuff.Length;

            try
            {
                // list the files currently on the jffs file system
                Globals.ListDirectory(fileNamesList, "/jffs2");

                // write new file to jffs
                string xmlFN = "persistentSymbology.xml"; 

                // clean out the file first
                if (fileNamesList.Contains(xmlFN))
                {
                    Globals.DeleteFile("/jffs2/" + xmlFN);
                }

                // open file
                var pathBytes = Encoding.UTF8.GetBytes("/jffs2/" + xmlFN);
                // The zero-filled buffer leaves the name NUL-terminated; a path of 128 bytes or
                // more would run past the end in the copy loop.
                byte[] fileNameBuffer = new byte[128]; // this file service function assumes a 128 byte buffer for file names
                int count = 0;

                foreach (byte b in pathBytes)
                {
                    fileNameBuffer[count] = pathBytes[count];
                    count++;
                }

                var modeBytes = Encoding.UTF8.GetBytes("wb");
                byte[] modeBuffer = new byte[128]; // this file service function assumes a 128 byte buffer for file names
                count = 0;

                foreach (byte b in modeBytes)
                {
                    modeBuffer[count] = modeBytes[count];
                    count++;
                }

                // open file for writing
                UInt32 fileId;
                // fileId is the handle that the write and close calls below must use.
                res = Globals.camera0.fileOpsFopen(fileNameBuffer, modeBuffer, out fileId);
                Globals.checkResultRaiseException("fileOpsFopen", res);

                Globals.WriteFileBytes(ref dataBuff, numBytes, fileId, ref cUpgradeWindow);

                // close file
                res = Globals.camera0.fileOpsFclose(fileId);
                Globals.checkResultRaiseException("fileOpsFclose", res);
            }
            catch (Exception ex)
            {
                // Failures are logged and shown but not rethrown, so the caller cannot tell
                // whether the upload succeeded.
                Console.WriteLine(ex.ToString());
                Globals.DisplayStrings(ex.Message);
            }
        }

    }
}
