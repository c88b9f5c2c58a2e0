namespace BosonCustomerGUI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Load or save Indigo Tiff file,
    /// The Indigo tiff file support short, float type. The frames in Tiff file is little endianness.
    /// for details of Tiff format, please refer
    /// http://www.awaresystems.be/imaging/tiff/spec/TIFF6.pdf
    /// </summary>
    /// <typeparam name="T">short, float, UInt32</typeparam>
    public class TIFFfile<T> where T : struct
    {
        /// <summary>
        /// Generic store for multi-frame TIFF data. Each frame is a flat row-major array of Rows *
        /// Columns pixels, and all frames share one Rows and Columns. Loading appends frames here,
        /// and saving writes every frame in list order.
        /// </summary>
        private List<T[]> _images = new List<T[]>();  // frames data
        /// <summary>
        /// Must hold exactly 18 entries. The writers emit nEntries = 18 and place the resolution,
        /// software and next-frame data after 12 * 18 bytes of IFD.
        /// </summary>
        private TIFFIFDEntry[] Ifd = new TIFFIFDEntry[18];  // the Indigo Tiff file has at most 18 tag
        private TIFFFileHeader TiffHeader = new TIFFFileHeader();
        private UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
        private int _cols;
        private int _rows;
        private T[] _image;
        private string _path;

        /// <summary>
        /// columns of frames
        /// </summary>
        public int Columns
        {
            set
            {
                this._cols = value;
            }
            get
            {
                return this._cols;
            }
        }
        /// <summary>
        /// rows of frames
        /// </summary>
        public int Rows
        {
            set
            {
                this._rows = value;
            }
            get
            {
                return this._rows;
            }
        }
        /// <summary>
        /// frames are continuous
        /// </summary>
        public List<T[]> Images
        {
            set
            {
                this._images = value;
            }
            get
            {
                return this._images;
            }
        }

        /// <summary>
        /// add additional continuous frame to Tiff file
        /// </summary>
        public T[] Image
        {
            // Each assignment also appends to Images, so assigning the same array twice stores it
            // as two frames.
            set
            {
                this._image = value;
                this.Images.Add(value);
            }
            get
            {
                return this._image;
            }
        }

        /// <summary>
        /// Access the Tiff file by 2D arrays
        /// </summary>
        public List<T[,]> Frames
        {
            // Builds new 2D copies on every read, so changes to the returned arrays never reach
            // Images. Pixel (row, col) comes from index row * Columns + col; with Columns = 640,
            // pixel (2, 3) is index 1283. Every frame must have at least Rows * Columns elements.
            get
            {
                List<T[,]> frames = new List<T[,]> { };
                for (int ii = 0; ii < Images.Count; ii++)
                {
                    T[,] frame = new T[Rows, Columns];
                    frames.Add(frame);
                    for (int row = 0; row < Rows; row++)
                    {
                        for (int col = 0; col < Columns; col++)
                        {
                            frame[row, col] = Images[ii][row * Columns + col];
                        }
                    }
                }

                return frames;
            }

            // Appends to Images rather than replacing it. Rows and Columns are reset first, so an
            // empty list leaves both at 0 and adds nothing. Otherwise the size is taken from the
            // first array, and every later array is read with that same size.
            set
            {
                Rows = 0;
                Columns = 0;
                if (value.Count == 0)
                    return;

                Rows = value[0].GetLength(0);
                Columns = value[0].GetLength(1);

                int images = value.Count;
                for (int jj = 0; jj < images; jj++)
                {
                    T[] pixels = new T[Rows * Columns];
                    Images.Add(pixels);
                    for (int row = 0; row < Rows; row++)
                    {
                        for (int col = 0; col < Columns; col++)
                        {
                            pixels[row * Columns + col] = value[jj][row, col];
                        }
                    }
                }

            }
        }

        /// <summary>
        /// BinaryReader always yields little-endian values, so only big-endian files need the swap;
        /// 0x1234 becomes 0x3412.
        /// </summary>
        private ushort Read16(bool little, ushort x)
        {
            if (little)
                return x;

            return (ushort)(x >> 8 & 0xff | x << 8 & 0xff00);
        }

        /// <summary>
        /// Reverses all four bytes for big-endian files; 0x11223344 becomes 0x44332211.
        /// </summary>
        private uint Read32(bool little, uint x)
        {
            if (little)
                return x;

            return x >> 24 & 0xff | x >> 8 & 0xff00 | x << 8 & 0xff0000 | x << 24;
        }

        /// <summary>
        /// read Tiff file, the header is little Endianness
        /// </summary>
        /// <param name="fileName"></param>
        private void ReadTiffFile(string fileName)
        {
            // Walks the IFD chain from the header and appends one frame per IFD to Images, without
            // clearing frames already held. Rows and Columns end up as the last IFD's size. An IFD
            // without width or length keeps the previous values.
            FileStream fs = null;
            BinaryReader reader = null;

            if (fileName == null)
            {
                throw new Exception("Give a file name");
            }
            else
            {
                // A name without "//" gets Path prepended by plain concatenation. When Path is
                // null the name is used unchanged.
                if (!fileName.Contains("//"))
                {
                    fileName = Path + fileName;
                }
            }
            fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            reader = new BinaryReader(fs);
            TiffHeader.tfByteOrder = reader.ReadUInt16();
            // Only 0x4949 selects little-endian; every other value is read as big-endian.
            bool little = (TiffHeader.tfByteOrder == (int)TiffByteOrder.tfboLittle);
            TiffHeader.tfVersion = Read16(little, reader.ReadUInt16());    // must be 42
            uint offset = TiffHeader.tfFirstIFDOffset = Read32(little, reader.ReadUInt32());    // first IFD offset
            // An offset of 0 ends the chain. Each pass reads one IFD and the pixels it points to.
            while (offset != 0)
            {
                fs.Position = offset;

                // read tag number
                ushort tagNumber = Read16(little, reader.ReadUInt16());
                TIFFIFDEntry[] Entry = new TIFFIFDEntry[tagNumber];
                for (int ii = 0; ii < tagNumber; ii++)
                {
                    Entry[ii] = new TIFFIFDEntry();
                }

                // All entries are read before any is acted on, because the strip lists below move
                // the stream away from the IFD.
                for (ushort ii = 0; ii < tagNumber; ii++)
                {
                    Entry[ii].ifdTag = Read16(little, reader.ReadUInt16());
                    Entry[ii].ifdFieldType = Read16(little, reader.ReadUInt16());
                    Entry[ii].ifdCount = Read32(little, reader.ReadUInt32());
                    Entry[ii].ifdValueOffset = Read32(little, reader.ReadUInt32());
                    // A single SHORT sits in the field's first two bytes, which a big-endian
                    // file puts in the high half once swapped.
                    if (!little && (TiffFieldType)Entry[ii].ifdFieldType == TiffFieldType.tftShort && Entry[ii].ifdCount == 1)
                    {
                        Entry[ii].ifdValueOffset >>= 16;
                    }
                }

                // Taken now, before the strip lists and pixel reads move fs.Position, so the next
                // IFD is found wherever those reads leave the stream.
                offset = Read32(little, reader.ReadUInt32());

                // Without a StripOffsets tag these stay empty, no pixels are read, and the frame
                // added below holds only default values.
                long[] stripOffset = new long[0];
                long[] stripByteCount = new long[0];
                #region value_hold
                // 0 means the tag was absent, which fails the supported-format check below once
                // there is a strip to read.
                int bitsPerSample = 0;
                // SampleFormat defaults to 1, unsigned integer, when the tag is missing, as in
                // TIFF.
                int sampleFormat = 1;
                #endregion

                // Only width, length, bits per sample and sample format are kept; every other tag
                // is accepted and ignored. Values are taken from the value field itself.
                for (ushort ii = 0; ii < tagNumber; ii++)
                {
                    TiffTag tag = (TiffTag)Entry[ii].ifdTag;
                    switch (tag)
                    {
                        case TiffTag.ttImageWidth:
                            Columns = (int)Entry[ii].ifdValueOffset;
                            break;

                        case TiffTag.ttImageLength:
                            Rows = (int)Entry[ii].ifdValueOffset;
                            break;

                        case TiffTag.ttBitsPerSample:
                            bitsPerSample = (int)Entry[ii].ifdValueOffset;
                            break;

                        case TiffTag.ttSampleFormat:
                            sampleFormat = (int)Entry[ii].ifdValueOffset;
                            break;

                        case TiffTag.ttFileSubType:
                            break;

                        case TiffTag.ttImageDesc:
                            break;

                        case TiffTag.ttMetaDataCounts:
                            break;

                        case TiffTag.ttMetaData:
                            break;

                        case TiffTag.ttPhotometricInterpretation:
                            break;

                        case TiffTag.ttXResolution:
                            break;

                        case TiffTag.ttYResolution:
                            break;

                        case TiffTag.ttResolutionUnit:
                            break;

                        case TiffTag.ttStripOffsets:   // 273 section 8 in TIFF6.pdf
                            break;

                        case TiffTag.ttSamplesPerPixel:
                            break;

                        case TiffTag.ttRowsPerStrip:
                            break;

                        case TiffTag.ttStripByteCounts:
                            break;

                        case TiffTag.ttPageNumber:
                            break;

                        case TiffTag.ttCompression:
                            break;

                        case TiffTag.ttFillOrder:
                            break;

                        default:
                            break;
                    }
                } // for (int ii = 0; ii < tagNumber)

                // Decides whether the StripOffsets and StripByteCounts fields hold the value
                // itself (true) or point to a list (false). As TIFF stores a value in the field
                // only when it fits, a StripOffsets count of 1 means inline and a larger count a
                // list. If 273 is absent, RowsPerStrip decides below, and with neither tag the
                // fields are read as inline values. The writers here always write one strip.
                bool chunkIndicated = true;
                bool stripOffsetsFound = false;
                for (int ii = 0; ii < tagNumber; ii++)
                {
                    if ((TiffTag)Entry[ii].ifdTag == TiffTag.ttStripOffsets)
                    {
                        if (Entry[ii].ifdCount == 1)
                        {
                            chunkIndicated = true;
                        }
                        else
                        {
                            chunkIndicated = false;
                        }
                        stripOffsetsFound = true;
                    }
                }
                // Must run after the tag switch, since it compares RowsPerStrip with the Rows just
                // read. One strip covers the whole frame only when the two are equal.
                if (!stripOffsetsFound)
                {
                    for (int ii = 0; ii < tagNumber; ii++)
                    {
                        if ((TiffTag)Entry[ii].ifdTag == TiffTag.ttRowsPerStrip)
                        {
                            if (Entry[ii].ifdValueOffset == Rows)
                            {
                                chunkIndicated = true;
                            }
                            else
                            {
                                chunkIndicated = false;
                            }
                            break;
                        }
                    }
                }

                for (int ii = 0; ii < tagNumber; ii++)
                {
                    if ((TiffTag)Entry[ii].ifdTag == TiffTag.ttStripOffsets)
                    {
                        uint numberOfChunks = Entry[ii].ifdCount;
                        // Each listed offset takes four bytes, so a count above file length / 4
                        // cannot fit; a 4096-byte file allows at most 1024. A zero count is
                        // rejected too.
                        if (numberOfChunks == 0 || numberOfChunks > fs.Length / 4)
                        {
                            throw new Exception("Invalid number of strip offsets in Tiff file.");
                        }
                        stripOffset = new long[numberOfChunks];
                        if (chunkIndicated)
                        {
                            // Only element 0 is filled; with a count of 1 that is the whole table.
                            stripOffset[0] = Entry[ii].ifdValueOffset;
                        }
                        else
                        {
                            // TIFF says there's only one chunk, but PA reader authors didn't get the memo.
                            // list of chunk byte offsets for multi-chunk TIFF files
                            long chunkOffsetList = Entry[ii].ifdValueOffset;
                            // Moving the stream is harmless here, since all entries are already in
                            // Entry and the next IFD offset is already in offset.
                            fs.Position = chunkOffsetList;
                            for (int jj = 0; jj < numberOfChunks; jj++)
                            {
                                stripOffset[jj] = Read32(little, reader.ReadUInt32());
                            }
                        }
                    }

                    if ((TiffTag)Entry[ii].ifdTag == TiffTag.ttStripByteCounts)
                    {
                        uint numberOfChunks = Entry[ii].ifdCount;
                        // Same bound as for the offsets list, four bytes per listed count.
                        if (numberOfChunks == 0 || numberOfChunks > fs.Length / 4)
                        {
                            throw new Exception("Invalid number of strip byte counts in Tiff file.");
                        }
                        stripByteCount = new long[numberOfChunks];
                        if (chunkIndicated)
                        {
                            stripByteCount[0] = Entry[ii].ifdValueOffset;  // stripByteCount = length of all frames 
                        }
                        else
                        {
                            // list of chunk byte offsets for multi-chunk TIFF files
                            long chunkLengthList = Entry[ii].ifdValueOffset;
                            fs.Position = chunkLengthList;
                            for (int jj = 0; jj < numberOfChunks; jj++)
                            {
                                stripByteCount[jj] = Read32(little, reader.ReadUInt32());
                            }
                        }
                    }
                } // for (int ii = 0; ii < tagNumber; ii ++)

                // read pixel data   
                if (Columns < 0 || Rows < 0 || (long)Columns * Rows > fs.Length)
                {
                    throw new Exception("Invalid image dimensions in Tiff file.");
                }
                long pixelCount = (long)Columns * Rows;  // each frameCount pixels different frames are continuous
                // Pixels not covered by any strip stay default(T), that is zero.
                T[] Data = new T[pixelCount];
                // cc runs on across strips, so strips are concatenated in order into one frame.
                long cc = 0; // column pixel pointer. this data pointer is continuously increase, filling an entire frame by continued downloads.
                for (int ii = 0; ii < stripOffset.Length; ii++)
                {
                    // More offsets than byte counts is rejected; extra byte counts are ignored.
                    if (ii >= stripByteCount.Length)
                    {
                        throw new Exception("Missing strip byte count in Tiff file.");
                    }
                    fs.Position = stripOffset[ii];
                    if (bitsPerSample == 16 && sampleFormat == 1)
                    {
                        // Integer division drops an odd trailing byte; 655,360 bytes give 327,680
                        // pixels. The cc check stops strip data longer than the frame.
                        for (int jj = 0; jj < stripByteCount[ii] / 2; jj++)
                        {
                            if (cc >= pixelCount)
                            {
                                throw new Exception("Pixel data exceeds the frame size.");
                            }
                            ushort x = Read16(little, reader.ReadUInt16());
                            // For Int16 the raw bits are reinterpreted, so 40000 becomes -25536,
                            // where Convert.ChangeType would throw OverflowException above 32767.
                            // This is how signed frames saved under sample format 1 come back
                            // unchanged.
                            if (typeof(T).Name == "Int16")
                                Data[cc] = (T)Convert.ChangeType((short)x, typeof(T));
                            else
                                Data[cc] = (T)Convert.ChangeType(x, typeof(T));
                            cc++;
                        }
                    }
                    else if (bitsPerSample == 32 && sampleFormat == 3)
                    {
                        for (int jj = 0; jj < stripByteCount[ii] / 4; jj++)
                        {
                            if (cc >= pixelCount)
                            {
                                throw new Exception("Pixel data exceeds the frame size.");
                            }
                            // Swapped as a UInt32 first, so big-endian floats read right too.
                            float x = BitConverter.ToSingle(BitConverter.GetBytes(Read32(little, reader.ReadUInt32())), 0);
                            // For an integer T, Convert.ChangeType rounds to nearest and throws
                            // OverflowException outside that type's range.
                            Data[cc] = (T)Convert.ChangeType(x, typeof(T));
                            cc++;
                        }
                    }
                    else if (bitsPerSample == 32 && sampleFormat == 1)
                    {
                        for (int jj = 0; jj < stripByteCount[ii] / 4; jj++)
                        {
                            if (cc >= pixelCount)
                            {
                                throw new Exception("Pixel data exceeds the frame size.");
                            }
                            // For float T, values above 16,777,216 lose precision, so 16,777,217
                            // reads as 16,777,216. For Int16 T anything above 32767 throws
                            // OverflowException.
                            uint x = Read32(little, reader.ReadUInt32());
                            Data[cc] = (T)Convert.ChangeType(x, typeof(T));
                            cc++;
                        }
                    }
                    else
                    {
                        // Reached for 8-bit data, signed format 2 and any other combination.
                        throw new Exception("Opening a file other than shorts (16 bit uints), floats (32 bit singles) or '32bit uints' is not supported.");
                    }
                }

                // One flat frame per IFD, in chain order.
                Images.Add(Data);
            }   // while (offset != 0)

            fs.Close();
            reader.Close();
        }

        /// <summary>
        /// set frame's rows and columns information to Tiff file
        /// </summary>
        /// <param name="width">frame columns</param>
        /// <param name="height">fram row</param>
        private void SetTiffSize(int width, int height)
        {
            Rows = height;
            Columns = width;
        }

        /// <summary>
        /// Indicate the path to download Tiff file
        /// </summary>
        public string Path
        {
            // Joined to file names by plain concatenation, so it needs its own trailing separator:
            // "data\" plus "a.tif" gives "data\a.tif", while "data" gives "dataa.tif". Only names
            // without "//" use it.
            set
            {
                this._path = value;
            }
            get
            {
                return this._path;
            }
        }

        /// <summary>
        /// save Tiff file header
        /// </summary>
        /// <param name="fileName"></param>
        public void PutTiffHeader(string fileName)
        {
            // Creates or truncates the file and writes the 8-byte header, so it must run before
            // any PutTiffImage call, which only appends.
            FileStream fs = null;
            BinaryWriter binwrt = null;

            if (fileName == null)
            {
                throw new Exception("Give a file name");
            }
            else
            {
                if (!fileName.Contains("."))
                {
                    fileName += ".tiff";
                }
                if (!fileName.Contains("//"))
                {
                    fileName = Path + fileName;
                }
            }

            fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            binwrt = new BinaryWriter(fs);
            // byte order
            TiffHeader.tfByteOrder = 0x4949;  // it means little endian order.
            TiffHeader.tfVersion = 42;
            // The first IFD follows the first frame's 2-byte pixels: 640 x 512 gives 8 + 655,360 =
            // 655,368. This matches where PutTiffImage puts it when fileOffset is 8.
            TiffHeader.tfFirstIFDOffset = (uint)(4 + 4 + 2 * Rows * Columns);
            binwrt.Write(TiffHeader.tfByteOrder);
            binwrt.Write(TiffHeader.tfVersion);
            binwrt.Write(TiffHeader.tfFirstIFDOffset);
            fs.Close();
            binwrt.Close();
        }

        /// <summary>
        /// save Tiff file frame header, and frame dimenion information
        /// </summary>
        /// <param name="fileName"></param>
        public void PutTiffHeader_float(string fileName)
        {
            // Same header for 4-byte pixels; it must also run before the frames are appended.
            FileStream fs = null;
            BinaryWriter binwrt = null;

            if (fileName == null)
            {
                throw new Exception("Give a file name");
            }
            else
            {
                if (!fileName.Contains("."))
                {
                    fileName += ".tiff";
                }
                if (!fileName.Contains("//"))
                {
                    fileName = Path + fileName;
                }
            }

            fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            binwrt = new BinaryWriter(fs);
            // byte order
            TiffHeader.tfByteOrder = 0x4949;  // it means little endian order.
            TiffHeader.tfVersion = 42;
            // 640 x 512 gives 8 + 1,310,720 = 1,310,728, matching where PutTiffImage_float puts
            // the first IFD when fileOffset is 8.
            TiffHeader.tfFirstIFDOffset = (uint)(4 + 4 + 4 * Rows * Columns);
            binwrt.Write(TiffHeader.tfByteOrder);
            binwrt.Write(TiffHeader.tfVersion);
            binwrt.Write(TiffHeader.tfFirstIFDOffset);
            fs.Close();
            binwrt.Close();
        }

        /// <summary>
        /// save Indigo Tiff file as UInt32 data
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileOffset"></param>
        /// <param name="frameData"></param>
        /// <param name="pageNum"></param>
        /// <param name="numPages"></param>
        /// <returns></returns>
        public int PutTiffImage_UInt32(string fileName, int fileOffset, T[] frameData, Int16 pageNum, Int16 numPages)
        {
            // The float writer also handles UInt32 pixels, writing sample format 1 instead of 3.
            return PutTiffImage_float(fileName, fileOffset, frameData, pageNum, numPages);
        }

        /// <summary>
        /// save Indigo Tiff file as float data
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileOffset"></param>
        /// <param name="frameData"></param>
        /// <param name="pageNum"></param>
        /// <param name="numPages"></param>
        /// <returns></returns>
        public int PutTiffImage_float(string fileName, int fileOffset, T[] frameData, Int16 pageNum, Int16 numPages)
        {
            // Appends one frame at fileOffset, which must equal the current file length. Layout:
            // the pixels at 4 bytes each, then the IFD (2-byte count, 18 entries of 12 bytes,
            // 4-byte next offset), two 8-byte RATIONALs, and the length-prefixed software string.
            // Returns where the next frame's pixels start.
            Int16 nEntries;
            int NextIFD;

            int FrameSize;
            string ImageDescString = "CTiff - VALVOBEX Systems, Indigo Operations                ";
            FileStream fs = null;
            BinaryWriter binwrt = null;

            Type ConvertType = typeof(T);

            if (fileName == null)
            {
                throw new Exception("Give a file name");
            }
            else
            {
                if (!fileName.Contains("."))
                {
                    fileName += ".tif";
                }
                if (!fileName.Contains("//"))
                {
                    fileName = Path + fileName;
                }
            }

            // Append also creates the file if it is missing. Every offset below assumes frames are
            // appended in page order, each at the previous call's return value.
            fs = new FileStream(fileName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            binwrt = new System.IO.BinaryWriter(fs);

            for (int ii = 0; ii < frameData.Length; ii++)
            {
                object ob = frameData[ii];
                if (ConvertType.Name == "Int16")
                {
                    var data = Convert.ToInt16(ob);
                    binwrt.Write(data);
                }
                else if (ConvertType.Name == "Single")
                {
                    var data = Convert.ToSingle(ob);
                    binwrt.Write(data);
                }
                else if (ConvertType.Name == "UInt32")
                {
                    var data = Convert.ToUInt32(ob);
                    binwrt.Write(data);
                }
                else
                {
                    throw new Exception("Data is not of type " + "short, float or UInt32" + ", save file not supported.");
                }
            }

            // Fresh entries on each call, so nothing carries over between frames.
            for (int ii = 0; ii < Ifd.Length; ii++)
            {
                Ifd[ii] = new TIFFIFDEntry();
            }
            // so far we got to the IFD
            // now we need to write teh IFD

            // for now, write an IFD with:
            // ImageWidth, ImageLength, BitsPerPixel, Compression, PhotometricInterpretation, stripOffsets, orientation, samplesPerPixel,
            // rowsPerStrip, stripByteCounts, xResolution, yResolution, resolutionUnit, chunkCompression.
            Ifd[0].ifdTag = 256;  // Width
            Ifd[0].ifdFieldType = 3;
            Ifd[0].ifdCount = 1;
            Ifd[0].ifdValueOffset = (uint)Columns;

            Ifd[1].ifdTag = 257;  // Height
            Ifd[1].ifdFieldType = 3;
            Ifd[1].ifdCount = 1;
            Ifd[1].ifdValueOffset = (uint)Rows;

            Ifd[2].ifdTag = 258;  // Bits per sample
            Ifd[2].ifdFieldType = 3;
            Ifd[2].ifdCount = 1;
            Ifd[2].ifdValueOffset = 4 * 8;

            Ifd[3].ifdTag = 259;  // Compression Scheme, no compression
            Ifd[3].ifdFieldType = 3;
            Ifd[3].ifdCount = 1;
            Ifd[3].ifdValueOffset = 1;

            Ifd[4].ifdTag = 262; // PhotometricInterpretation
            Ifd[4].ifdFieldType = 3;
            Ifd[4].ifdCount = 1;
            Ifd[4].ifdValueOffset = 1;

            Ifd[5].ifdTag = 266;  // FillOrder
            Ifd[5].ifdFieldType = 3;
            Ifd[5].ifdCount = 1;
            Ifd[5].ifdValueOffset = 1; // 1 is left-to-right, high to low order

            Ifd[6].ifdTag = 273; // stripOffset
            Ifd[6].ifdFieldType = 4;
            Ifd[6].ifdCount = 1;
            Ifd[6].ifdValueOffset = (uint)fileOffset;

            Ifd[7].ifdTag = 274;  // Orientation
            Ifd[7].ifdFieldType = 3;
            Ifd[7].ifdCount = 1;
            Ifd[7].ifdValueOffset = 1; // 1 is 0th row represents the top od the image, and the 0th column represents the left side of the image

            Ifd[8].ifdTag = 277;  // SamplePerPixel
            Ifd[8].ifdFieldType = 3;
            Ifd[8].ifdCount = 1;
            Ifd[8].ifdValueOffset = 1; // one sample per pixel, single channel 

            Ifd[9].ifdTag = 278; // RowsPerStrip
            Ifd[9].ifdFieldType = 3;
            Ifd[9].ifdCount = 1;
            Ifd[9].ifdValueOffset = (uint)Rows;

            Ifd[10].ifdTag = 279; // Strip byte count
            Ifd[10].ifdFieldType = 4;
            Ifd[10].ifdCount = 1;
            Ifd[10].ifdValueOffset = (uint)(4 * Rows * Columns);

            Ifd[11].ifdTag = 282; // Xpixels per resme unit
            Ifd[11].ifdFieldType = 5;
            Ifd[11].ifdCount = 1;
            // X resolution sits just past the IFD: pixels + 2-byte count + 216 bytes of entries +
            // 4-byte next offset. Y follows 8 bytes later, and the string 8 bytes after that.
            Ifd[11].ifdValueOffset = (uint)(fileOffset + 4 * Rows * Columns + 2 + 12 * 18 + 4); // pointer to X res

            Ifd[12].ifdTag = 283; // Y pixels per resme unit
            Ifd[12].ifdFieldType = 5;
            Ifd[12].ifdCount = 1;
            Ifd[12].ifdValueOffset = (uint)(fileOffset + 4 * Rows * Columns + 2 + 12 * 18 + 4 + 8);

            Ifd[13].ifdTag = 284; // PlanarConfiguration
            Ifd[13].ifdFieldType = 3;
            Ifd[13].ifdCount = 1;
            // 1 means chunky samples. The reader finds this frame's single strip because the
            // strip offset and byte count each have a count of 1, so they are held inline.
            Ifd[13].ifdValueOffset = 1;

            Ifd[14].ifdTag = 296; // ResolutionUnit
            Ifd[14].ifdFieldType = 3;
            Ifd[14].ifdCount = 1;
            Ifd[14].ifdValueOffset = 1;    // 1 for no size, 2 for inches, 3 for cm

            Ifd[15].ifdTag = 297; // Page Number
            Ifd[15].ifdFieldType = 3;
            Ifd[15].ifdCount = 2;
            // In little-endian order the low SHORT is the page and the high SHORT the total; page
            // 2 of 5 gives 5 * 65536 + 2 = 327,682.
            Ifd[15].ifdValueOffset = (uint)(65536 * numPages + pageNum); // bit field (total number of pages, page number)

            Ifd[16].ifdTag = 305; // Software description pointer
            Ifd[16].ifdFieldType = 2;
            // Length + 1 matches the bytes BinaryWriter.Write(string) emits for a short ASCII
            // string: one length-prefix byte, then the characters.
            Ifd[16].ifdCount = (uint)(ImageDescString.Length + 1);
            Ifd[16].ifdValueOffset = (uint)(fileOffset + 4 * Rows * Columns + 2 + 12 * 18 + 4 + 8 + 8); // pointer to the Software tag.

            Ifd[17].ifdTag = 339; // sample format single, float
            Ifd[17].ifdFieldType = 3;
            Ifd[17].ifdCount = 1;
            // The reader takes 32 bits with format 3 as float and with format 1 as unsigned
            // 32-bit.
            if (ConvertType.Name == "Single")
                Ifd[17].ifdValueOffset = 3;
            else
                Ifd[17].ifdValueOffset = 1;

            nEntries = 18;
            binwrt.Write(nEntries);

            for (int jj = 0; jj < Ifd.Length; jj++)
            {
                binwrt.Write(Ifd[jj].ifdTag);
                binwrt.Write(Ifd[jj].ifdFieldType);
                binwrt.Write(Ifd[jj].ifdCount);
                binwrt.Write(Ifd[jj].ifdValueOffset);
            }
            // For 640 x 512 this is 1,310,720 + 2 + 216 + 4 + 16 + Length + 1. The +1 is the
            // string's length prefix, which stays one byte only while the string is under 128
            // characters. A longer or non-ASCII string changes the size and shifts every later
            // offset.
            FrameSize = 4 * Rows * Columns + 2 + 18 * 12 + 4 + 8 + 8 + ImageDescString.Length + 1;

            // The last page writes 0, which ends the reader's IFD chain.
            if (pageNum >= numPages - 1)
                NextIFD = 0;
            else
                NextIFD = fileOffset + FrameSize + 4 * Rows * Columns;
            binwrt.Write(NextIFD);

            // Two RATIONALs, X then Y, each with numerator equal to denominator, so both
            // resolutions are 1.
            for (int i = 0; i < 4; i++) // TIFF resolution
            {
                binwrt.Write(0x40000000);
            }

            // BinaryWriter writes a length prefix and UTF-8 bytes with no terminating zero.
            binwrt.Write(ImageDescString);

            fs.Close();
            binwrt.Close();

            return (fileOffset + FrameSize);
        }

        public int PutTiffImage(string fileName, int fileOffset, T[] frameData, Int16 pageNum, Int16 numPages)
        {
            // 16-bit counterpart of PutTiffImage_float, with 2 bytes per pixel, the same layout
            // and the same return value. Int16 pixels are written as their two's-complement bits
            // under sample format 1. For example, -1 is stored as 0xFFFF, and the reader's Int16
            // cast turns it back into -1.
            Int16 nEntries;
            int NextIFD;

            int FrameSize;
            string ImageDescString = "CTiff - VALVOBEX Systems, Indigo Operations                ";
            FileStream fs = null;
            BinaryWriter binwrt = null;

            if (fileName == null)
            {
                throw new Exception("Give a file name");
            }
            else
            {
                if (!fileName.Contains("."))
                {
                    fileName += ".tif";
                }
                if (!fileName.Contains("//"))
                {
                    fileName = Path + fileName;
                }
            }

            fs = new FileStream(fileName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            binwrt = new System.IO.BinaryWriter(fs);

            for (int ii = 0; ii < frameData.Length; ii++)
            {
                Type ConvertType = typeof(T);
                object ob = frameData[ii];
                if (ConvertType.Name == "Int16")
                {
                    var data = Convert.ToInt16(ob);
                    binwrt.Write(data);
                }
                else if (ConvertType.Name == "UInt16")
                {
                    var data = Convert.ToUInt16(ob);
                    binwrt.Write(data);
                }
                else
                {
                    throw new Exception("Data is not of type " + "short" + ", save file not support");
                }
            }

            for (int ii = 0; ii < Ifd.Length; ii++)
            {
                Ifd[ii] = new TIFFIFDEntry();
            }
            // so far we got to the IFD
            // now we need to write teh IFD

            // for now, write an IFD with:
            // ImageWidth, ImageLength, BitsPerPixel, Compression, PhotometricInterpretation, stripOffsets, orientation, samplesPerPixel,
            // rowsPerStrip, stripByteCounts, xResolution, yResolution, resolutionUnit, chunkCompression.
            Ifd[0].ifdTag = 256;  // Width
            Ifd[0].ifdFieldType = 3;
            Ifd[0].ifdCount = 1;
            Ifd[0].ifdValueOffset = (uint)Columns;

            Ifd[1].ifdTag = 257;  // Height
            Ifd[1].ifdFieldType = 3;
            Ifd[1].ifdCount = 1;
            Ifd[1].ifdValueOffset = (uint)Rows;

            Ifd[2].ifdTag = 258;  // Bits per sample
            Ifd[2].ifdFieldType = 3;
            Ifd[2].ifdCount = 1;
            Ifd[2].ifdValueOffset = 2 * 8;

            Ifd[3].ifdTag = 259;  // Compression Scheme, no compression
            Ifd[3].ifdFieldType = 3;
            Ifd[3].ifdCount = 1;
            Ifd[3].ifdValueOffset = 1;

            Ifd[4].ifdTag = 262; // PhotometricInterpretation
            Ifd[4].ifdFieldType = 3;
            Ifd[4].ifdCount = 1;
            Ifd[4].ifdValueOffset = 1;

            Ifd[5].ifdTag = 266;  // FillOrder
            Ifd[5].ifdFieldType = 3;
            Ifd[5].ifdCount = 1;
            Ifd[5].ifdValueOffset = 1; // 1 is left-to-right, high to low order

            Ifd[6].ifdTag = 273; // stripOffset
            Ifd[6].ifdFieldType = 4;
            Ifd[6].ifdCount = 1;
            Ifd[6].ifdValueOffset = (uint)fileOffset;

            Ifd[7].ifdTag = 274;  // Orientation
            Ifd[7].ifdFieldType = 3;
            Ifd[7].ifdCount = 1;
            Ifd[7].ifdValueOffset = 1; // 1 is 0th row represents the top od the image, and the 0th column represents the left side of the image

            Ifd[8].ifdTag = 277;  // SamplePerPixel
            Ifd[8].ifdFieldType = 3;
            Ifd[8].ifdCount = 1;
            Ifd[8].ifdValueOffset = 1; // one sample per pixel, single channel 

            Ifd[9].ifdTag = 278; // RowsPerStrip
            Ifd[9].ifdFieldType = 3;
            Ifd[9].ifdCount = 1;
            Ifd[9].ifdValueOffset = (uint)Rows;

            Ifd[10].ifdTag = 279; // Strip byte count
            Ifd[10].ifdFieldType = 4;
            Ifd[10].ifdCount = 1;
            Ifd[10].ifdValueOffset = (uint)(2 * Rows * Columns);

            Ifd[11].ifdTag = 282; // Xpixels per resme unit
            Ifd[11].ifdFieldType = 5;
            Ifd[11].ifdCount = 1;
            // Same placement as the float writer, with 2 bytes per pixel.
            Ifd[11].ifdValueOffset = (uint)(fileOffset + 2 * Rows * Columns + 2 + 12 * 18 + 4); // pointer to X res

            Ifd[12].ifdTag = 283; // Y pixels per resme unit
            Ifd[12].ifdFieldType = 5;
            Ifd[12].ifdCount = 1;
            Ifd[12].ifdValueOffset = (uint)(fileOffset + 2 * Rows * Columns + 2 + 12 * 18 + 4 + 8);

            Ifd[13].ifdTag = 284; // PlanarConfiguration
            Ifd[13].ifdFieldType = 3;
            Ifd[13].ifdCount = 1;
            Ifd[13].ifdValueOffset = 1;

            Ifd[14].ifdTag = 296; // ResolutionUnit
            Ifd[14].ifdFieldType = 3;
            Ifd[14].ifdCount = 1;
            Ifd[14].ifdValueOffset = 1;    // 1 for no size, 2 for inches, 3 for cm

            Ifd[15].ifdTag = 297; // Page Number
            Ifd[15].ifdFieldType = 3;
            Ifd[15].ifdCount = 2;
            Ifd[15].ifdValueOffset = (uint)(65536 * numPages + pageNum); // bit field (total number of pages, page number)

            Ifd[16].ifdTag = 305; // Software description pointer
            Ifd[16].ifdFieldType = 2;
            Ifd[16].ifdCount = (uint)(ImageDescString.Length + 1);
            Ifd[16].ifdValueOffset = (uint)(fileOffset + 2 * Rows * Columns + 2 + 12 * 18 + 4 + 8 + 8); // pointer to the Software tag.

            Ifd[17].ifdTag = 339; // sample format (1= unsigned int)
            Ifd[17].ifdFieldType = 3;
            Ifd[17].ifdCount = 1;
            Ifd[17].ifdValueOffset = 1;

            nEntries = 18;
            binwrt.Write(nEntries);

            for (int jj = 0; jj < Ifd.Length; jj++)
            {
                binwrt.Write(Ifd[jj].ifdTag);
                binwrt.Write(Ifd[jj].ifdFieldType);
                binwrt.Write(Ifd[jj].ifdCount);
                binwrt.Write(Ifd[jj].ifdValueOffset);
            }
            // For 640 x 512 this is 655,360 + 238 + Length + 1.
            FrameSize = 2 * Rows * Columns + 2 + 18 * 12 + 4 + 8 + 8 + ImageDescString.Length + 1;

            if (pageNum >= numPages - 1)
                NextIFD = 0;
            else
                NextIFD = fileOffset + FrameSize + 2 * Rows * Columns;
            binwrt.Write(NextIFD);

            for (int i = 0; i < 4; i++) // TIFF resolution
            {
                binwrt.Write(0x40000000);
            }

            binwrt.Write(ImageDescString);

            fs.Close();
            binwrt.Close();

            return (fileOffset + FrameSize);
        }

        /// <summary>
        /// Save Indigo Tiff file
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveFile(string fileName)
        {
            // Picks writers by T: Int16 and UInt16 use the 2-byte writer, UInt32 and Single the
            // 4-byte one. Any other T writes nothing and creates no file. The header goes first,
            // then each frame is appended at the offset the previous write returned, starting at
            // 8, the header size. Page numbers are the frame index and Images.Count.
            try
            {
                Type dataType = typeof(T);

                if (dataType.Name == "Int16")
                {
                    PutTiffHeader(fileName);
                    int position = 4 + 4;
                    for (int ii = 0; ii < Images.Count; ii++)
                    {
                        position = PutTiffImage(fileName, position, Images[ii], (Int16)ii, (Int16)Images.Count);
                    }
                }
                if (dataType.Name == "UInt16")
                {
                    PutTiffHeader(fileName);
                    int position = 4 + 4;
                    for (int ii = 0; ii < Images.Count; ii++)
                    {
                        position = PutTiffImage(fileName, position, Images[ii], (Int16)ii, (Int16)Images.Count);
                    }
                }
                if (dataType.Name == "UInt32")
                {
                    PutTiffHeader_float(fileName);
                    int position = 4 + 4;
                    for (int ii = 0; ii < Images.Count; ii++)
                    {
                        position = PutTiffImage_UInt32(fileName, position, Images[ii], (Int16)ii, (Int16)Images.Count);
                    }
                }
                else if (dataType.Name == "Single")
                {
                    PutTiffHeader_float(fileName);
                    int position = 4 + 4;
                    for (int ii = 0; ii < Images.Count; ii++)
                    {
                        position = PutTiffImage_float(fileName, position, Images[ii], (Int16)ii, (Int16)Images.Count);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Load Indigo Tiff file
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadFile(string fileName)
        {
            try
            {
                // Frames are appended to Images, so load into a fresh instance to hold only this
                // file's frames.
                ReadTiffFile(fileName); // the program will use Columns, Rows, Images variable.

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static void StoreAndRecoverTest()
        {
            // Saves one 640 x 512 float frame to a fixed path, loads it into a second instance and
            // deletes the file. An exception in save or load leaves the file behind.
            int columns, rows;
            columns = 640;
            rows = 512;
            List<float[]> images = new List<float[]>();
            float[] pixels = new float[columns * rows];
            images.Add(pixels);
            int i, j;
            for (i = 0; i < rows; i ++)
            {
                for (j = 0; j < columns; j ++)
                    pixels[0] = i * j & 32767;
            }
            string fileName = @"c:\temp\TIFFTest.tiff";
            TIFFfile<float> file = new TIFFfile<float>();
            file.Rows = rows;
            file.Columns = columns;
            file.Images = images;
            file.SaveFile(fileName);

            TIFFfile<float> file2 = new TIFFfile<float>();
            file2.LoadFile(fileName);

            for (i = 0; i < rows; i ++)
            {
                for (j = 0; j < columns; j ++)
                {
                }
            }

            // delete file
            File.Delete(fileName);
        }

    }

}
