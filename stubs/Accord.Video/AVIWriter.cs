// Stand-in for Accord.Video.VFW.AVIWriter, which no package registry here serves. Written from the
// callers in this repository: it writes a plain RIFF AVI with one stream of uncompressed 24-bit
// frames ('00db' chunks) and an idx1 index. Codec and Quality are accepted but not used.
namespace Accord.Video.VFW
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public class AVIWriter
    {
        // Offset of the 'movi' fourcc: idx1 offsets count from it.
        private const int MoviOffset = 220;

        // AddFrame runs on a worker thread while Open and Close run on the UI thread.
        private readonly object sync = new object();
        private BinaryWriter file;
        private int width;
        private int height;
        private int frameSize;
        private List<int> index;

        public AVIWriter()
        {
            FrameRate = 25;
        }

        public string Codec { get; set; }

        /// <summary>
        /// Frames per second, written to the headers by Open and Close.
        /// </summary>
        public int FrameRate { get; set; }

        public int Quality { get; set; }

        /// <summary>
        /// Creates (or overwrites) the file for frames of the given size.
        /// </summary>
        public void Open(string fileName, int width, int height)
        {
            lock (sync)
            {
                file = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write));
                this.width = width;
                this.height = height;
                // Rows of a DIB are padded to 4 bytes.
                frameSize = ((width * 3 + 3) & ~3) * height;
                index = new List<int>();
                WriteHeaders(0, 0, 4);
            }
        }

        /// <summary>
        /// Appends the frame's top-left width x height area as an uncompressed frame.
        /// </summary>
        public void AddFrame(Bitmap frame)
        {
            int rowSize = frameSize / height;
            byte[] dib = new byte[frameSize];
            BitmapData data = frame.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            // A DIB stores the bottom row first.
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), dib, (height - 1 - y) * rowSize, width * 3);
            }
            frame.UnlockBits(data);

            lock (sync)
            {
                index.Add((int)(file.BaseStream.Position - MoviOffset));
                WriteFourcc("00db");
                file.Write(frameSize);
                file.Write(dib);
            }
        }

        /// <summary>
        /// Writes the index, completes the headers and closes the file.
        /// </summary>
        public void Close()
        {
            lock (sync)
            {
                long moviEnd = file.BaseStream.Position;
                WriteFourcc("idx1");
                file.Write(index.Count * 16);
                foreach (int offset in index)
                {
                    WriteFourcc("00db");
                    file.Write(0x10); // AVIIF_KEYFRAME
                    file.Write(offset);
                    file.Write(frameSize);
                }
                long end = file.BaseStream.Position;

                file.Seek(0, SeekOrigin.Begin);
                WriteHeaders(index.Count, end - 8, moviEnd - MoviOffset);
                file.Close();
                file = null;
            }
        }

        /// <summary>
        /// Writes everything up to and including the 'movi' fourcc (MoviOffset + 4 bytes).
        /// </summary>
        private void WriteHeaders(int frames, long riffSize, long moviSize)
        {
            WriteFourcc("RIFF");
            file.Write((int)riffSize);
            WriteFourcc("AVI ");

            WriteFourcc("LIST");
            file.Write(192);
            WriteFourcc("hdrl");

            WriteFourcc("avih");
            file.Write(56);
            file.Write(FrameRate > 0 ? 1000000 / FrameRate : 0); // dwMicroSecPerFrame
            file.Write(frameSize * FrameRate); // dwMaxBytesPerSec
            file.Write(0); // dwPaddingGranularity
            file.Write(0x10); // dwFlags: AVIF_HASINDEX
            file.Write(frames); // dwTotalFrames
            file.Write(0); // dwInitialFrames
            file.Write(1); // dwStreams
            file.Write(frameSize); // dwSuggestedBufferSize
            file.Write(width);
            file.Write(height);
            file.Write(new byte[16]); // dwReserved

            WriteFourcc("LIST");
            file.Write(116);
            WriteFourcc("strl");

            WriteFourcc("strh");
            file.Write(56);
            WriteFourcc("vids");
            WriteFourcc("DIB ");
            file.Write(0); // dwFlags
            file.Write((short)0); // wPriority
            file.Write((short)0); // wLanguage
            file.Write(0); // dwInitialFrames
            file.Write(1); // dwScale
            file.Write(FrameRate); // dwRate
            file.Write(0); // dwStart
            file.Write(frames); // dwLength
            file.Write(frameSize); // dwSuggestedBufferSize
            file.Write(-1); // dwQuality: default
            file.Write(0); // dwSampleSize
            file.Write((short)0); // rcFrame
            file.Write((short)0);
            file.Write((short)width);
            file.Write((short)height);

            WriteFourcc("strf");
            file.Write(40);
            file.Write(40); // BITMAPINFOHEADER
            file.Write(width);
            file.Write(height); // positive: bottom-up rows
            file.Write((short)1); // biPlanes
            file.Write((short)24); // biBitCount
            file.Write(0); // BI_RGB
            file.Write(frameSize);
            file.Write(new byte[16]); // resolution and palette fields

            WriteFourcc("LIST");
            file.Write((int)moviSize);
            WriteFourcc("movi");
        }

        private void WriteFourcc(string fourcc)
        {
            file.Write(Encoding.ASCII.GetBytes(fourcc));
        }
    }
}
