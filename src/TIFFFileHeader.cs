/*
 * Field holders for a TIFF header, defaulting to little-endian byte order and version 42, and for
 * one directory entry.
 */
using System;

namespace BosonCustomerGUI
    {
    class TIFFFileHeader
        {
        public ushort tfByteOrder = 0x4949;
        public ushort tfVersion = 0x002a;
        public UInt32 tfFirstIFDOffset = 0;
        }

    class TIFFIFDEntry
        {
        public ushort ifdTag;
        public ushort ifdFieldType;
        public UInt32 ifdCount;
        public UInt32 ifdValueOffset;
        }
    }
