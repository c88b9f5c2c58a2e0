/*
 * Declares TIFF constants: the byte-order markers that open a file header, tag numbers for
 * directory entries, and field type codes.
 */
using Accord.Video;
namespace BosonCustomerGUI {
    internal enum TiffByteOrder : int {
        /// <summary>
        /// Per the TIFF standard, "II" (0x4949) marks little-endian and "MM" (0x4D4D) big-endian.
        /// </summary>
        tfboLittle = 0x4949,
        tfboBig = 0x4D4D
    }

    internal enum TiffTag : int {
        ttFileSubType = 254,
        ttImageWidth = 256,
        ttImageLength = 257,
        ttBitsPerSample = 258,
        ttCompression = 259,
        ttPhotometricInterpretation = 262,
        ttFillOrder = 266,
        ttImageDesc = 270,
        ttStripOffsets = 273,
        ttOrientation = 274,
        ttSamplesPerPixel = 277,
        ttRowsPerStrip = 278,
        ttStripByteCounts = 279,
        ttXResolution = 282,
        ttYResolution = 283,
        ttPlanarConfiguration = 284,
        ttResolutionUnit = 296,
        ttPageNumber = 297,
        ttSoftware = 305,
        ttSampleFormat = 339,
        /// <summary>
        /// Tag numbers above 32767 fall in the TIFF private tag range.
        /// </summary>
        ttMetaDataCounts = 50838,
        ttMetaData = 50839
    }

    internal enum TiffFieldType : int {
        tftByte = 1,
        tftAscii = 2,
        tftShort = 3,
        tftLong = 4,
        /// <summary>
        /// A Rational is two Longs, numerator then denominator, so each value takes eight bytes.
        /// </summary>
        tftRational = 5,
        tftSByte = 6,
        tftUndefined = 7,
        tftSShort = 8,
        tftSLong = 9,
        tftSRational = 10,
        tftFloat = 11,
        tftDouble = 12
    }
}
