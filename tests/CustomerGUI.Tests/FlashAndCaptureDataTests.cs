using System;
using System.Buffers.Binary;
using System.IO;
using BosonCustomerGUI;
using Xunit;

namespace CustomerGUI.Tests
{
    /// <summary>
    /// The data that goes to and from the camera's flash and captures, and the files it is kept in.
    /// </summary>
    public class FlashAndCaptureDataTests
    {
        [Fact]
        public void WordsTravelToAndFromFlashBytesLowByteFirst()
        {
            ushort[] words = { 0x1234, 0xABCD };
            byte[] bytes = new byte[4];

            Globals.ConvertUShortArrayLittleEndianToByteArray(bytes, words);
            Assert.Equal(new byte[] { 0x34, 0x12, 0xCD, 0xAB }, bytes);

            ushort[] back = new ushort[2];
            Globals.ConvertByteArrayToUShortArrayLittleEndian(bytes, back);
            Assert.Equal(words, back);
        }

        [Fact]
        public void RegionOfInterestTakesBothBoundsInclusively()
        {
            ushort[] frame = new ushort[4 * 10];
            for (int i = 0; i < frame.Length; i++) frame[i] = (ushort)i;

            ushort[] roi;
            Globals.GetROI(ref frame, 2, 3, 1, 2, 10, out roi);

            Assert.Equal(new ushort[] { 21, 22, 31, 32 }, roi);
        }

        [Fact]
        public void ImageFilenameCarriesSerialNumberTypeAndDate()
        {
            string name = Globals.CreateImageFilename("raw", 1234);

            Assert.Matches(@"^SN1234_raw_\d{1,2}-\d{1,2}-\d{4}_\d{4}\.tiff$", name);
        }

        [Fact]
        public void LensGainBackupReadsBackTheSameMap()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tiff");
            ushort[] map = new ushort[3 * 5];
            for (int i = 0; i < map.Length; i++) map[i] = (ushort)(0x2000 + 1000 * i);
            try
            {
                Globals.SaveTiffFile(path, map, 3, 5);

                ushort[] read;
                short rows = 0, cols = 0;
                Globals.ReadTiffFile(path, out read, ref rows, ref cols);

                Assert.Equal(3, rows);
                Assert.Equal(5, cols);
                Assert.Equal(map, read);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Jffs2FormatImageIsOneCleanMarkerInErasedFlash()
        {
            // Format JFFS2 writes this file; WriteData skips all-0xFF chunks, so an image with no
            // clean marker would write nothing and the camera would never mount it.
            byte[] image = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "BosonR2_JFFS2_image.bin"));
            byte[] cleanMarker = { 0x85, 0x19, 0x03, 0x20, 0x0C, 0x00, 0x00, 0x00, 0xB1, 0xB0, 0x1E, 0xE4 };

            Assert.Equal(64 * 1024, image.Length);
            Assert.Equal(cleanMarker, image[..12]);
            Assert.All(image[12..], b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void FloatTiffLoadsAsAGainMap()
        {
            TIFFfile<float> tiff = new TIFFfile<float>();
            tiff.Rows = 2;
            tiff.Columns = 3;
            tiff.Images.Add(new float[] { 8192, 4096, 16384, 1, 2, 65535 });

            AssertLoadsAsTwoByThreeGainMap(tiff.SaveFile);
        }

        private static void AssertLoadsAsTwoByThreeGainMap(Action<string> write)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tiff");
            try
            {
                write(path);

                ushort[] read;
                short rows = 0, cols = 0;
                Globals.ReadTiffFile(path, out read, ref rows, ref cols);

                Assert.Equal(2, rows);
                Assert.Equal(3, cols);
                Assert.Equal(new ushort[] { 8192, 4096, 16384, 1, 2, 65535 }, read);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BigEndianTiffWithListedStripsLoadsAsAGainMap()
        {
            // As other tools write it: "MM" byte order, SHORT width, length and sample size, and
            // two one-row strips of floats whose offsets and byte counts are stored as lists.
            // Layout: header, IFD of 8 entries at 8, the two lists at 110 and 118, strips at 126.
            byte[] file = new byte[150];
            void Put16(int at, int v) => BinaryPrimitives.WriteUInt16BigEndian(file.AsSpan(at), (ushort)v);
            void Put32(int at, int v) => BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(at), (uint)v);
            file[0] = file[1] = (byte)'M';
            Assert.Equal((int)TiffByteOrder.tfboBig, file[0] << 8 | file[1]);
            Put16(2, 42);
            Put32(4, 8);
            int[,] entries = { { 256, 3, 1, 3 }, { 257, 3, 1, 2 }, { 258, 3, 1, 32 }, { 273, 4, 2, 110 },
                               { 278, 3, 1, 1 }, { 279, 4, 2, 118 }, { 284, 3, 1, 1 }, { 339, 3, 1, 3 } };
            Put16(8, 8);
            for (int i = 0; i < 8; i++)
            {
                Put16(10 + 12 * i, entries[i, 0]);
                Put16(12 + 12 * i, entries[i, 1]);
                Put32(14 + 12 * i, entries[i, 2]);
                if (entries[i, 1] == 3) Put16(18 + 12 * i, entries[i, 3]); else Put32(18 + 12 * i, entries[i, 3]);
            }
            Put32(110, 126);
            Put32(114, 138);
            Put32(118, 12);
            Put32(122, 12);
            float[] pixels = { 8192, 4096, 16384, 1, 2, 65535 };
            for (int i = 0; i < pixels.Length; i++) BinaryPrimitives.WriteSingleBigEndian(file.AsSpan(126 + 4 * i), pixels[i]);

            AssertLoadsAsTwoByThreeGainMap(path => File.WriteAllBytes(path, file));
        }
    }
}
