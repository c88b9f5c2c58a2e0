// Stand-in for the thermal camera and its SDK class Boson.Camera. The SDK is not in this
// repository and no package registry here serves it, so this is a simulated camera held in
// memory, written from the calls the program makes. It has only the members the program uses.
using System;
using System.Collections.Generic;
using System.Text;

namespace Boson
{
    /// <summary>
    /// A simulated camera. Settings are kept by name in a dictionary: setters store, getters
    /// return what was stored, starting from the power-on values. Flash, capture buffers, the
    /// /jffs2 files, symbols and bad pixels are kept in memory. Every call returns FLR_OK, or
    /// FLR_CAMERA_NOT_CONNECTED while the camera is not open; file operations that find no mounted
    /// /jffs2 or no such file, symbol edits on an unknown id, flash and capture accesses past the
    /// end of their store and reads of a capture buffer never filled return FLR_FAILED.
    /// </summary>
    public class Camera
    {
        #region Types

        public enum FLR_RESULT
        {
            FLR_OK = 0,
            FLR_BUSY,
            FLR_CAMERA_NOT_CONNECTED,
            FLR_CAMERACONTROL_CAPTURE_BUFFER_SIZE_ERROR,
            FLR_COMM_FAIL,
            FLR_EEPROM_FILESYSTEM_FULL,
            FLR_FAILED,
            FLR_FILE_OPS_FLASH_DEVICE_WRITE_ERROR,
            FLR_GENERAL_FAILURE,
            FLR_GENERIC_NOT_SUPPORTED,
            FLR_I2C_NACK_RECEIVED_WHILE_WAITING,
            FLR_INITIALIZATION_ERROR,
            FLR_OTP_NOT_PROGRAMMED,
            FLR_RES_E,
            FLR_TIMEOUT_OCCURED,
            FLR_UNKNOWN_ERROR,
            R_SDK_API_NOT_DEFINED,
            NOT_INITIALIZED
        }

        public enum FLR_ENABLE_E
        {
            FLR_DISABLE = 0,
            FLR_ENABLE = 1
        }

        public enum FLR_BOSON_FFCMODE_E
        {
            FLR_BOSON_MANUAL_FFC,
            FLR_BOSON_AUTO_FFC,
            FLR_BOSON_EXTERNAL_FFC,
            FLR_BOSON_SHUTTER_TEST_FFC
        }

        /// <summary>
        /// SystemTab uses the value as the index of its High, Low, Auto combo box.
        /// </summary>
        public enum FLR_BOSON_GAINMODE_E
        {
            FLR_BOSON_HIGH_GAIN = 0,
            FLR_BOSON_LOW_GAIN = 1,
            FLR_BOSON_AUTO_GAIN = 2,
            FLR_BOSON_DUAL_GAIN,
            FLR_BOSON_MANUAL_GAIN
        }

        /// <summary>
        /// The config report maps "FLR_COLORLUT_0".."9" onto the first ten, in this order.
        /// </summary>
        public enum FLR_COLORLUT_ID_E
        {
            FLR_COLORLUT_WHITEHOT = 0,
            FLR_COLORLUT_BLACKHOT,
            FLR_COLORLUT_RAINBOW,
            FLR_COLORLUT_RAINBOW_HC,
            FLR_COLORLUT_IRONBOW,
            FLR_COLORLUT_LAVA,
            FLR_COLORLUT_ARCTIC,
            FLR_COLORLUT_GLOBOW,
            FLR_COLORLUT_GRADEDFIRE,
            FLR_COLORLUT_HOTTEST = 9,
            FLR_COLORLUT_DEFAULT
        }

        public enum FLR_DVO_TYPE_E
        {
            FLR_DVO_ACTIVE_CONSOLE,
            FLR_DVO_COLOR4096,
            FLR_DVO_MOD4096
        }

        public enum FLR_MEM_LOCATION_E
        {
            FLR_MEM_LOCATION_FLASH,
            FLR_MEM_LOCATION_INTFLASH,
            FLR_MEM_LOCATION_LENS_NVFFC,
            FLR_MEM_16BIT_IMAGE_FLASH_1,
            FLR_MEM_SFFC_FLASH
        }

        public enum FLR_MEM_TYPE_E
        {
            FILE
        }

        public enum FLR_CAPTURE_SRC_E
        {
            FLR_CAPTURE_SOURCE_BLACKBODY,
            FLR_CAPTURE_SRC_PIPELINE_2
        }

        public enum FLR_JFFS2_STATE_E
        {
            FLR_JFFS2_STATE_NOT_CONFIGURED,
            FLR_JFFS2_STATE_FORMATTED,
            FLR_JFFS2_STATE_MOUNTED
        }

        /// <summary>
        /// The program names no member: the file types travel as the numbers 0 and 1.
        /// </summary>
        public enum FLR_SPLASHSCREEN_FILETYPE_E
        {
        }

        /// <summary>
        /// Flags: Symbols.cs combines a horizontal and a vertical alignment with '|'.
        /// </summary>
        public enum FLR_SYMBOLOGY_TEXT_ALIGNMENT_E
        {
            FLR_SYMBOLOGY_TEXT_ALIGNMENT_LEFT = 0x01,
            FLR_SYMBOLOGY_TEXT_ALIGNMENT_MIDDLE = 0x02
        }

        public enum FLR_SYSTEMSYMBOLS_SYMBOL_E
        {
            FLR_SYSTEMSYMBOLS_SYMBOL_FFC_DESIRED,
            FLR_SYSTEMSYMBOLS_SYMBOL_FFC_IMMINENT,
            FLR_SYSTEMSYMBOLS_SYMBOL_LOW_GAIN,
            FLR_SYSTEMSYMBOLS_SYMBOL_OVER_TEMP,
            FLR_SYSTEMSYMBOLS_SYMBOL_TABLE_SWITCH_DESIRED
        }

        public enum FLR_TELEMETRY_LOC_E
        {
            FLR_TELEMETRY_LOC_TOP,
            FLR_TELEMETRY_LOC_BOTTOM
        }

        public enum FLR_TELEMETRY_PACKING_E
        {
            FLR_TELEMETRY_UNPACKED,
            FLR_TELEMETRY_PACKED,
            FLR_TELEMETRY_PACKED_7L
        }

        public struct FLR_ROI_T
        {
            public ushort rowStart;
            public ushort rowStop;
            public ushort colStart;
            public ushort colStop;
        }

        public struct FLR_SCALER_ZOOM_PARAMS_T
        {
            public uint zoom;
            public uint xCenter;
            public uint yCenter;
        }

        public struct FLR_BOSON_PARTNUMBER_T
        {
            public byte[] value;
        }

        public struct FLR_BOSON_GAIN_SWITCH_PARAMS_T
        {
            public uint cHighToLowPercent;
            public uint pHighToLowPercent;
            public uint pLowToHighPercent;
        }

        public struct FLR_CAPTURE_SETTINGS_T
        {
            public byte bufferIndex;
            public FLR_CAPTURE_SRC_E dataSrc;
            public uint numFrames;
        }

        public struct FLR_TESTRAMP_SETTINGS_T
        {
            public ushort start;
            public ushort end;
            public ushort increment;
        }

        #endregion

        #region Simulated camera

        // The sensor: 640 x 512 pixels, two bytes each (Symbols.SYM_COLS/SYM_ROWS and the
        // 0..639 limits of the ROI windows are the same size).
        private const int Rows = 512;
        private const int Cols = 640;
        private const int FrameBytes = Rows * Cols * 2;

        // Fixed facts of the simulated unit.
        private const ushort MemoryChunk = 1000;
        private const string PartNumber = "SIMULATED-640";
        private const uint CameraSerial = 1001;
        private const uint SensorSerial = 2001;
        private const uint SoftwareMajor = 2, SoftwareMinor = 0, SoftwarePatch = 0;
        private const uint FrameRate = 60;
        private const uint MaxZoom = 49;
        private const double OverTempThresholdC = 85.0;

        // The bench in front of the lens. The stand-in cannot see the operator swap black bodies,
        // so it goes by the capture call that the lens gain flow makes after each prompt: a
        // black-body capture into buffer 0 ("HOT CAPTURE") sees the heated black body, every
        // other capture the ambient one. The temperatures are the ones LensGainBackgroundWorker
        // assumes for its hot and cold scenes.
        private const double HotBlackbodyC = 60.0;
        private const double AmbientBlackbodyC = 30.0;

        private readonly object sync = new object();
        private bool open = false;
        private readonly DateTime powerOnTime = DateTime.Now;

        private Dictionary<string, object> settings;
        private Dictionary<string, object> dynamicHeader = PowerOnSettings();

        private readonly Dictionary<string, byte[]> flash = new Dictionary<string, byte[]>();
        private readonly Dictionary<byte, byte[]> captures = new Dictionary<byte, byte[]>();
        private byte[] currentGain;
        private double ffcTempC;
        private bool ffcExternal;

        private HashSet<Tuple<uint, uint>> badPixels;
        private HashSet<Tuple<uint, uint>> savedBadPixels = new HashSet<Tuple<uint, uint>>();

        private FLR_JFFS2_STATE_E jffs2State = FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED;
        private readonly Dictionary<string, List<byte>> files = new Dictionary<string, List<byte>>();
        private readonly Dictionary<uint, string> openFiles = new Dictionary<uint, string>();
        private uint nextFileId = 1;
        private List<string> listing = new List<string>();
        private int listingPosition = 0;

        private Dictionary<byte, Symbol> symbols;
        private Dictionary<byte, Symbol> savedSymbols = new Dictionary<byte, Symbol>();

        private class Symbol
        {
            public short x, y, width, height;
            public sbyte fontId;
            public short size;
            public FLR_SYMBOLOGY_TEXT_ALIGNMENT_E alignment;
            public uint color;
            public string text;                     // null for a bitmap
            public byte[] data = new byte[0];       // replaced, never changed in place
            public byte zorder;
            public bool shown;

            public Symbol Copy()
            {
                return (Symbol)MemberwiseClone();
            }
        }

        /// <summary>
        /// The power-on (factory) settings. Each value is boxed in the exact type its getter
        /// returns. The AGC values are the program's own Equalization preset (ImageAppearance).
        /// </summary>
        private static Dictionary<string, object> PowerOnSettings()
        {
            FLR_ROI_T fullFrame = new FLR_ROI_T();
            fullFrame.rowStop = Rows - 1;
            fullFrame.colStop = Cols - 1;
            FLR_SCALER_ZOOM_PARAMS_T zoom = new FLR_SCALER_ZOOM_PARAMS_T();
            zoom.xCenter = Cols / 2;
            zoom.yCenter = Rows / 2;
            FLR_BOSON_GAIN_SWITCH_PARAMS_T gainSwitch = new FLR_BOSON_GAIN_SWITCH_PARAMS_T();
            gainSwitch.cHighToLowPercent = 10;
            gainSwitch.pHighToLowPercent = 20;
            gainSwitch.pLowToHighPercent = 90;

            Dictionary<string, object> s = new Dictionary<string, object>();
            s["agcd2br"] = 0.95;
            s["agcDetailHeadroom"] = 12.0;
            s["agcdf"] = 85.0;
            s["agcGamma"] = 0.97;
            s["agcLinearPercent"] = 20.0;
            s["agcMaxGain"] = 1.38;
            s["agcOutlierCut"] = 0.0;
            s["agcPercentPerBin"] = 7.0;
            s["agcSigmaR"] = 5000.0;
            s["agcUseEntropy"] = FLR_ENABLE_E.FLR_ENABLE;
            s["agcROI"] = fullFrame;
            s["bosonFFCFrameThreshold"] = (uint)180;
            s["bosonFFCMode"] = FLR_BOSON_FFCMODE_E.FLR_BOSON_AUTO_FFC;
            s["bosonFFCTempThreshold"] = (ushort)15;
            s["bosonGainMode"] = FLR_BOSON_GAINMODE_E.FLR_BOSON_HIGH_GAIN;
            s["bosonGainSwitchParams"] = gainSwitch;
            s["bosonLensNumber"] = (uint)0;
            s["bosonOverTempTimerInSec"] = (ushort)10;
            s["bosonPermitThermalShutdownOverride"] = FLR_ENABLE_E.FLR_DISABLE;
            // Table 2 is the one the calibration flows load as the camera's default; SystemTab
            // shows a nonzero table as high gain.
            s["bosonTableNumber"] = (uint)2;
            s["bprState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["colorLutId"] = FLR_COLORLUT_ID_E.FLR_COLORLUT_WHITEHOT;
            s["colorLutControl"] = FLR_ENABLE_E.FLR_ENABLE;
            s["dvoAnalogVideoState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["dvoType"] = FLR_DVO_TYPE_E.FLR_DVO_ACTIVE_CONSOLE;
            s["gaoAveragerState"] = FLR_ENABLE_E.FLR_DISABLE;
            s["gaoFfcState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["gaoGainState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["gaoSffcState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["gaoTempCorrectionState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["gaoTestRampState"] = FLR_ENABLE_E.FLR_DISABLE;
            s["gaoNumFFCFrames"] = (ushort)8;
            s["imageStatsROI"] = fullFrame;
            s["scalerZoom"] = zoom;
            s["scnrEnableState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["scnrMaxCorr"] = (ushort)20;
            s["scnrMaxCorrSafe"] = (ushort)20;
            s["scnrThColSum"] = (ushort)200;
            s["scnrThColSumSafe"] = (ushort)200;
            s["scnrThPixel"] = (ushort)100;
            s["scnrThPixelSafe"] = (ushort)100;
            for (int i = 0; i < 2; i++)
            {
                s["splashScreenBackground" + i] = (uint)0;
                s["splashScreenDataType" + i] = (FLR_SPLASHSCREEN_FILETYPE_E)0;
                s["splashScreenDuration" + i] = (uint)0;
            }
            s["spnrEnableState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["spnrSFMin"] = 0.5;
            s["spnrSFMax"] = 2.0;
            s["spnrDFMin"] = 0.5;
            s["spnrDFMax"] = 2.0;
            s["spnrNormTarget"] = 1.0;
            s["symbologyEnable"] = FLR_ENABLE_E.FLR_DISABLE;
            s["sysctrlFreezeState"] = FLR_ENABLE_E.FLR_DISABLE;
            foreach (FLR_SYSTEMSYMBOLS_SYMBOL_E symbol in Enum.GetValues(typeof(FLR_SYSTEMSYMBOLS_SYMBOL_E)))
            {
                s["systemSymbols" + symbol] = FLR_ENABLE_E.FLR_DISABLE;
            }
            s["telemetryLocation"] = FLR_TELEMETRY_LOC_E.FLR_TELEMETRY_LOC_BOTTOM;
            s["telemetryPacking"] = FLR_TELEMETRY_PACKING_E.FLR_TELEMETRY_UNPACKED;
            s["telemetryState"] = FLR_ENABLE_E.FLR_DISABLE;
            s["tfEnableState"] = FLR_ENABLE_E.FLR_ENABLE;
            s["tfDelta_nf"] = (ushort)10;
            s["tfTHDeltaMotion"] = (ushort)100;
            return s;
        }

        /// <summary>
        /// Start-up, at power-on and after a reboot: the settings come from the dynamic header in
        /// flash, bad pixels and symbols from their saved copies, and a shutter FFC is taken. A
        /// JFFS2 partition that was formatted and then written is mounted.
        /// </summary>
        private void Boot()
        {
            settings = new Dictionary<string, object>(dynamicHeader);
            badPixels = new HashSet<Tuple<uint, uint>>(savedBadPixels);
            symbols = CopySymbols(savedSymbols);
            captures.Clear();
            openFiles.Clear();
            LoadLensCorrections();
            RunFfc();
            if (jffs2State == FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_FORMATTED
                && Array.Exists(Flash(FLR_MEM_LOCATION_E.FLR_MEM_16BIT_IMAGE_FLASH_1, 0), b => b != 0xFF))
            {
                jffs2State = FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED;
            }
        }

        private FLR_RESULT Status()
        {
            return open ? FLR_RESULT.FLR_OK : FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
        }

        private FLR_RESULT Get<T>(string key, out T value)
        {
            lock (sync)
            {
                value = (T)settings[key];
                return Status();
            }
        }

        private FLR_RESULT Set(string key, object value)
        {
            return Command(() => settings[key] = value);
        }

        // Carries out a command on the open camera.
        private FLR_RESULT Command(Action action)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                action();
                return FLR_RESULT.FLR_OK;
            }
        }

        // The FPA warms from 25 to 35 °C with a 30 s time constant after power-on, so the
        // calibration settle loops see their readings converge; the processor runs 10 °C warmer.
        private double FpaTempC()
        {
            double seconds = (DateTime.Now - powerOnTime).TotalSeconds;
            return 25.0 + 10.0 * (1.0 - Math.Exp(-seconds / 30.0));
        }

        private double MyriadTempC()
        {
            return FpaTempC() + 10.0;
        }

        // 0 at the centre of the frame, 1 in the corners.
        private static double Radius2(int row, int col)
        {
            double dr = (row - Rows / 2.0) / (Rows / 2.0);
            double dc = (col - Cols / 2.0) / (Cols / 2.0);
            return (dr * dr + dc * dc) / 2.0;
        }

        // Raw counts before gain and FFC: 30 counts per °C of scene, less towards the corners
        // (lens vignetting, which the lens gain calibration measures).
        private static ushort RawPixel(int row, int col, double sceneC)
        {
            return (ushort)(8000 + (1.0 - 0.25 * Radius2(row, col)) * 30.0 * sceneC);
        }

        // Output after gain and FFC: flat around 8192, offset by the scene's difference from the
        // last FFC reference. A shutter FFC leaves a ring of stray lens/housing radiation that
        // only an external FFC (and the SFFC calibration) removes.
        private ushort PipelinePixel(int row, int col, double sceneC)
        {
            double ring = ffcExternal ? 0.0 : 40.0 * Radius2(row, col);
            return (ushort)(8192 + 30.0 * (sceneC - ffcTempC) + ring);
        }

        private byte[] Frame(FLR_CAPTURE_SRC_E src, double sceneC)
        {
            ushort[] frame = new ushort[Rows * Cols];
            for (int row = 0; row < Rows; row++)
            {
                for (int col = 0; col < Cols; col++)
                {
                    frame[row * Cols + col] = src == FLR_CAPTURE_SRC_E.FLR_CAPTURE_SOURCE_BLACKBODY
                        ? RawPixel(row, col, sceneC) : PipelinePixel(row, col, sceneC);
                }
            }
            byte[] bytes = new byte[FrameBytes];
            Buffer.BlockCopy(frame, 0, bytes, 0, FrameBytes);
            return bytes;
        }

        private FLR_RESULT Capture(byte bufferIndex, FLR_CAPTURE_SRC_E src)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                bool hot = src == FLR_CAPTURE_SRC_E.FLR_CAPTURE_SOURCE_BLACKBODY && bufferIndex == 0;
                captures[bufferIndex] = Frame(src, hot ? HotBlackbodyC : AmbientBlackbodyC);
                return FLR_RESULT.FLR_OK;
            }
        }

        private void RunFfc()
        {
            ffcExternal = (FLR_BOSON_FFCMODE_E)settings["bosonFFCMode"] == FLR_BOSON_FFCMODE_E.FLR_BOSON_EXTERNAL_FFC;
            // The shutter sits at the FPA temperature; an external FFC looks at the ambient black body.
            ffcTempC = ffcExternal ? AmbientBlackbodyC : FpaTempC();
        }

        // The gain map in use is the current lens's map from flash; erased words (no map
        // written) fall back to unity gain, 8192.
        private void LoadLensCorrections()
        {
            byte[] map = (byte[])Flash(FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_INTFLASH, (byte)(uint)settings["bosonLensNumber"]).Clone();
            for (int i = 0; i < map.Length; i += 2)
            {
                if (map[i] == 0xFF && map[i + 1] == 0xFF)
                {
                    map[i] = 8192 & 0xFF;
                    map[i + 1] = 8192 >> 8;
                }
            }
            currentGain = map;
        }

        private static uint FlashSize(FLR_MEM_LOCATION_E location)
        {
            switch (location)
            {
                case FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_FLASH:
                    return 8 * 1024 * 1024;
                case FLR_MEM_LOCATION_E.FLR_MEM_16BIT_IMAGE_FLASH_1:
                    return 4 * 1024 * 1024;
                default:
                    // Lens gain, lens NVFFC and SFFC maps: one 16-bit word per pixel.
                    return FrameBytes;
            }
        }

        // One byte store per location and index, erased (0xFF) until written.
        private byte[] Flash(FLR_MEM_LOCATION_E location, byte index)
        {
            string key = location + "/" + index;
            byte[] store;
            if (!flash.TryGetValue(key, out store))
            {
                store = new byte[FlashSize(location)];
                for (int i = 0; i < store.Length; i++) store[i] = 0xFF;
                flash[key] = store;
            }
            return store;
        }

        private FLR_RESULT ReadInto(byte[] source, uint offset, ushort len, ref byte[] data)
        {
            if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
            if (offset + len > source.Length) return FLR_RESULT.FLR_FAILED;
            if (data == null || data.Length < len) data = new byte[len];
            Array.Copy(source, offset, data, 0, len);
            return FLR_RESULT.FLR_OK;
        }

        private static string Text(byte[] buffer)
        {
            int end = Array.IndexOf(buffer, (byte)0);
            return Encoding.UTF8.GetString(buffer, 0, end < 0 ? buffer.Length : end);
        }

        private static Dictionary<byte, Symbol> CopySymbols(Dictionary<byte, Symbol> source)
        {
            Dictionary<byte, Symbol> copy = new Dictionary<byte, Symbol>();
            foreach (KeyValuePair<byte, Symbol> entry in source) copy[entry.Key] = entry.Value.Copy();
            return copy;
        }

        // Applies a change to the symbol kept under id; an unknown id fails.
        private FLR_RESULT ChangeSymbol(byte id, Action<Symbol> change)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                Symbol symbol;
                if (!symbols.TryGetValue(id, out symbol)) return FLR_RESULT.FLR_FAILED;
                change(symbol);
                return FLR_RESULT.FLR_OK;
            }
        }

        #endregion

        #region Connection

        public Camera()
        {
            Boot();
        }

        /// <summary>
        /// The baud rate is ignored and no serial port is opened here: any non-empty port name
        /// connects, and no absent or busy port can make this fail. The real SDK has to reach a
        /// camera on that port at that rate.
        /// </summary>
        public void Initialize(string port, int baud)
        {
            if (string.IsNullOrEmpty(port)) throw new ArgumentException("No port given to open the camera on.", "port");
            open = true;
        }

        public void Close()
        {
            open = false;
        }

        public ushort MaxMemoryChunk
        {
            get { return MemoryChunk; }
        }

        #endregion

        #region agc

        public FLR_RESULT agcGetd2br(out double data) { return Get("agcd2br", out data); }
        public FLR_RESULT agcSetd2br(double data) { return Set("agcd2br", data); }
        public FLR_RESULT agcGetDetailHeadroom(out double data) { return Get("agcDetailHeadroom", out data); }
        public FLR_RESULT agcSetDetailHeadroom(double data) { return Set("agcDetailHeadroom", data); }
        public FLR_RESULT agcGetdf(out double data) { return Get("agcdf", out data); }
        public FLR_RESULT agcSetdf(double data) { return Set("agcdf", data); }
        public FLR_RESULT agcGetGamma(out double data) { return Get("agcGamma", out data); }
        public FLR_RESULT agcSetGamma(double data) { return Set("agcGamma", data); }
        public FLR_RESULT agcGetLinearPercent(out double data) { return Get("agcLinearPercent", out data); }
        public FLR_RESULT agcSetLinearPercent(double data) { return Set("agcLinearPercent", data); }
        public FLR_RESULT agcGetMaxGain(out double data) { return Get("agcMaxGain", out data); }
        public FLR_RESULT agcSetMaxGain(double data) { return Set("agcMaxGain", data); }
        public FLR_RESULT agcGetOutlierCut(out double data) { return Get("agcOutlierCut", out data); }
        public FLR_RESULT agcSetOutlierCut(double data) { return Set("agcOutlierCut", data); }
        public FLR_RESULT agcGetPercentPerBin(out double data) { return Get("agcPercentPerBin", out data); }
        public FLR_RESULT agcSetPercentPerBin(double data) { return Set("agcPercentPerBin", data); }
        public FLR_RESULT agcGetSigmaR(out double data) { return Get("agcSigmaR", out data); }
        public FLR_RESULT agcSetSigmaR(double data) { return Set("agcSigmaR", data); }
        public FLR_RESULT agcGetUseEntropy(out FLR_ENABLE_E data) { return Get("agcUseEntropy", out data); }
        public FLR_RESULT agcSetUseEntropy(FLR_ENABLE_E data) { return Set("agcUseEntropy", data); }
        public FLR_RESULT agcGetROI(ref FLR_ROI_T roi) { return Get("agcROI", out roi); }
        public FLR_RESULT agcSetROI(FLR_ROI_T roi) { return Set("agcROI", roi); }

        #endregion

        #region boson

        public FLR_RESULT bosonGetCameraPN(ref FLR_BOSON_PARTNUMBER_T pn)
        {
            pn.value = new byte[20];
            Encoding.ASCII.GetBytes(PartNumber, 0, PartNumber.Length, pn.value, 0);
            return Status();
        }

        public FLR_RESULT bosonGetCameraSN(out uint data) { data = CameraSerial; return Status(); }
        public FLR_RESULT bosonGetSensorSN(ref uint data) { data = SensorSerial; return Status(); }

        public FLR_RESULT bosonGetSoftwareRev(out uint major, out uint minor, out uint patch)
        {
            major = SoftwareMajor;
            minor = SoftwareMinor;
            patch = SoftwarePatch;
            return Status();
        }

        public FLR_RESULT bosonGetFFCFrameThreshold(out uint data) { return Get("bosonFFCFrameThreshold", out data); }
        public FLR_RESULT bosonSetFFCFrameThreshold(uint data) { return Set("bosonFFCFrameThreshold", data); }
        public FLR_RESULT bosonGetFFCMode(out FLR_BOSON_FFCMODE_E data) { return Get("bosonFFCMode", out data); }
        public FLR_RESULT bosonSetFFCMode(FLR_BOSON_FFCMODE_E data) { return Set("bosonFFCMode", data); }
        public FLR_RESULT bosonGetFFCTempThreshold(out ushort data) { return Get("bosonFFCTempThreshold", out data); }
        public FLR_RESULT bosonSetFFCTempThreshold(ushort data) { return Set("bosonFFCTempThreshold", data); }
        public FLR_RESULT bosonGetGainMode(out FLR_BOSON_GAINMODE_E data) { return Get("bosonGainMode", out data); }
        public FLR_RESULT bosonSetGainMode(FLR_BOSON_GAINMODE_E data) { return Set("bosonGainMode", data); }
        public FLR_RESULT bosonGetGainSwitchParams(out FLR_BOSON_GAIN_SWITCH_PARAMS_T data) { return Get("bosonGainSwitchParams", out data); }
        public FLR_RESULT bosonSetGainSwitchParams(FLR_BOSON_GAIN_SWITCH_PARAMS_T data) { return Set("bosonGainSwitchParams", data); }
        public FLR_RESULT bosonGetLensNumber(out uint data) { return Get("bosonLensNumber", out data); }
        public FLR_RESULT bosonSetLensNumber(uint data) { return Set("bosonLensNumber", data); }
        public FLR_RESULT bosonGetTableNumber(ref uint data) { return Get("bosonTableNumber", out data); }
        public FLR_RESULT bosonSetTableNumber(uint data) { return Set("bosonTableNumber", data); }
        public FLR_RESULT bosonGetOverTempTimerInSec(out ushort data) { return Get("bosonOverTempTimerInSec", out data); }
        public FLR_RESULT bosonSetOverTempTimerInSec(ushort data) { return Set("bosonOverTempTimerInSec", data); }
        public FLR_RESULT bosonGetPermitThermalShutdownOverride(out FLR_ENABLE_E data) { return Get("bosonPermitThermalShutdownOverride", out data); }
        public FLR_RESULT bosonSetPermitThermalShutdownOverride(FLR_ENABLE_E data) { return Set("bosonPermitThermalShutdownOverride", data); }

        public FLR_RESULT bosonlookupFPATempDegCx10(out short data)
        {
            data = (short)Math.Round(FpaTempC() * 10.0);
            return Status();
        }

        public FLR_RESULT bosonGetMyriadTemp(ref double data)
        {
            data = MyriadTempC();
            return Status();
        }

        public FLR_RESULT bosonGetOverTempThreshold(out double data) { data = OverTempThresholdC; return Status(); }

        // The simulated temperatures only rise, so there is at most one over-temperature event;
        // during it the camera is in low power mode.
        public FLR_RESULT bosonGetOverTempEventOccurred(out ushort data)
        {
            data = (ushort)(MyriadTempC() > OverTempThresholdC ? 1 : 0);
            return Status();
        }

        public FLR_RESULT bosonGetOverTempEventCounter(out uint data)
        {
            data = (uint)(MyriadTempC() > OverTempThresholdC ? 1 : 0);
            return Status();
        }

        public FLR_RESULT bosonGetLowPowerMode(ref ushort data)
        {
            data = (ushort)(MyriadTempC() > OverTempThresholdC ? 1 : 0);
            return Status();
        }

        /// <summary>
        /// Marks a pixel bad; bosonWriteBadPixelsToFlash keeps the marks across a reboot.
        /// </summary>
        public FLR_RESULT bosonSetBadPixelLocation(uint row, uint col)
        {
            return Command(() => badPixels.Add(Tuple.Create(row, col)));
        }

        public FLR_RESULT bosonWriteBadPixelsToFlash()
        {
            return Command(() => savedBadPixels = new HashSet<Tuple<uint, uint>>(badPixels));
        }

        /// <summary>
        /// The factory list is the one the unit had at power-on before any kill: empty.
        /// </summary>
        public FLR_RESULT bosonRestoreFactoryBadPixelsFromFlash()
        {
            return Command(() =>
            {
                badPixels = new HashSet<Tuple<uint, uint>>();
                savedBadPixels = new HashSet<Tuple<uint, uint>>();
            });
        }

        /// <summary>
        /// The simulated scene never saturates, so the camera never asks to switch tables.
        /// </summary>
        public FLR_RESULT bosonCheckForTableSwitch()
        {
            return Status();
        }

        public FLR_RESULT bosonWriteDynamicHeaderToFlash()
        {
            return Command(() => dynamicHeader = new Dictionary<string, object>(settings));
        }

        public FLR_RESULT bosonReadDynamicHeaderFromFlash()
        {
            return Command(() => settings = new Dictionary<string, object>(dynamicHeader));
        }

        public FLR_RESULT bosonRestoreFactoryDefaultsFromFlash()
        {
            return Command(() => settings = PowerOnSettings());
        }

        /// <summary>
        /// Restarts the camera, which closes the connection.
        /// </summary>
        public FLR_RESULT bosonReboot()
        {
            return Command(() =>
            {
                open = false;
                Boot();
            });
        }

        public FLR_RESULT bosonReloadCurrentLensCorrections()
        {
            return Command(() => LoadLensCorrections());
        }

        public FLR_RESULT bosonRunFFC()
        {
            return Command(() => RunFfc());
        }

        /// <summary>
        /// Stores the current FFC reference (the raw frame of what the last FFC looked at) as the
        /// current lens's NVFFC map.
        /// </summary>
        public FLR_RESULT bosonWriteLensNvFfcToFlash()
        {
            return Command(() =>
            {
                byte[] reference = Frame(FLR_CAPTURE_SRC_E.FLR_CAPTURE_SOURCE_BLACKBODY, ffcTempC);
                Array.Copy(reference, Flash(FLR_MEM_LOCATION_E.FLR_MEM_LOCATION_LENS_NVFFC, (byte)(uint)settings["bosonLensNumber"]), FrameBytes);
            });
        }

        #endregion

        #region bpr, capture, colorLut, dvo

        public FLR_RESULT bprGetState(out FLR_ENABLE_E data) { return Get("bprState", out data); }
        public FLR_RESULT bprSetState(FLR_ENABLE_E data) { return Set("bprState", data); }

        public FLR_RESULT captureSingleFrameWithSrc(FLR_CAPTURE_SRC_E src)
        {
            return Capture(0, src);
        }

        /// <summary>
        /// The simulated scene has no noise, so the average of numFrames frames is one frame.
        /// </summary>
        public FLR_RESULT captureFrames(FLR_CAPTURE_SETTINGS_T settings)
        {
            return Capture(settings.bufferIndex, settings.dataSrc);
        }

        public FLR_RESULT colorLutGetId(out FLR_COLORLUT_ID_E data) { return Get("colorLutId", out data); }
        public FLR_RESULT colorLutSetId(FLR_COLORLUT_ID_E data) { return Set("colorLutId", data); }
        public FLR_RESULT colorLutSetControl(FLR_ENABLE_E data) { return Set("colorLutControl", data); }

        public FLR_RESULT dvoGetAnalogVideoState(out FLR_ENABLE_E data) { return Get("dvoAnalogVideoState", out data); }
        public FLR_RESULT dvoSetAnalogVideoState(FLR_ENABLE_E data) { return Set("dvoAnalogVideoState", data); }
        public FLR_RESULT dvoGetType(out FLR_DVO_TYPE_E data) { return Get("dvoType", out data); }
        public FLR_RESULT dvoSetType(FLR_DVO_TYPE_E data) { return Set("dvoType", data); }

        #endregion

        #region Files on the camera (/jffs2)

        /// <summary>
        /// Only /jffs2 exists, and only while it is mounted. The listing is taken here and handed
        /// out by fileOpsDir one line at a time. result receives the new working directory.
        /// </summary>
        public FLR_RESULT fileOpsCd(byte[] path, ref byte[] result)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                string directory = Text(path).TrimEnd('/');
                if (directory != "/jffs2" || jffs2State != FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED) return FLR_RESULT.FLR_FAILED;
                listing = new List<string>();
                foreach (KeyValuePair<string, List<byte>> file in files)
                {
                    listing.Add("- " + file.Key.Substring("/jffs2/".Length) + " " + file.Value.Count);
                }
                listing.Sort();
                listingPosition = 0;
                byte[] name = Encoding.UTF8.GetBytes(directory);
                result = new byte[128];
                Array.Copy(name, result, name.Length);
                return FLR_RESULT.FLR_OK;
            }
        }

        /// <summary>
        /// One "- name size" line per call, then an empty line.
        /// </summary>
        public FLR_RESULT fileOpsDir(ref byte[] line)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                line = listingPosition < listing.Count ? Encoding.UTF8.GetBytes(listing[listingPosition++]) : new byte[0];
                return FLR_RESULT.FLR_OK;
            }
        }

        public FLR_RESULT fileOpsFopen(byte[] name, byte[] mode, out uint id)
        {
            lock (sync)
            {
                id = 0;
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                string path = Text(name);
                if (!path.StartsWith("/jffs2/") || jffs2State != FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_MOUNTED) return FLR_RESULT.FLR_FAILED;
                if (Text(mode).Contains("w"))
                {
                    files[path] = new List<byte>();
                }
                else if (!files.ContainsKey(path))
                {
                    return FLR_RESULT.FLR_FAILED;
                }
                id = nextFileId++;
                openFiles[id] = path;
                return FLR_RESULT.FLR_OK;
            }
        }

        public FLR_RESULT fileOpsFwrite(uint id, uint len, byte[] data, ref uint written)
        {
            lock (sync)
            {
                string path;
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                if (!openFiles.TryGetValue(id, out path) || !files.ContainsKey(path)) return FLR_RESULT.FLR_FAILED;
                files[path].AddRange(new ArraySegment<byte>(data, 0, (int)len));
                written = len;
                return FLR_RESULT.FLR_OK;
            }
        }

        public FLR_RESULT fileOpsFclose(uint id)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                return openFiles.Remove(id) ? FLR_RESULT.FLR_OK : FLR_RESULT.FLR_FAILED;
            }
        }

        public FLR_RESULT fileOpsRm(byte[] path)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                return files.Remove(Text(path)) ? FLR_RESULT.FLR_OK : FLR_RESULT.FLR_FAILED;
            }
        }

        /// <summary>
        /// Mounted at power-on. Erasing FLR_MEM_16BIT_IMAGE_FLASH_1 leaves it formatted (and
        /// empty); an image written there is mounted at the next reboot.
        /// </summary>
        public FLR_RESULT jffs2GetState(ref FLR_JFFS2_STATE_E state)
        {
            state = jffs2State;
            return Status();
        }

        #endregion

        #region gao

        public FLR_RESULT gaoGetAveragerState(out FLR_ENABLE_E data) { return Get("gaoAveragerState", out data); }
        public FLR_RESULT gaoSetAveragerState(FLR_ENABLE_E data) { return Set("gaoAveragerState", data); }
        public FLR_RESULT gaoGetFfcState(out FLR_ENABLE_E data) { return Get("gaoFfcState", out data); }
        public FLR_RESULT gaoSetFfcState(FLR_ENABLE_E data) { return Set("gaoFfcState", data); }
        public FLR_RESULT gaoGetGainState(out FLR_ENABLE_E data) { return Get("gaoGainState", out data); }
        public FLR_RESULT gaoSetGainState(FLR_ENABLE_E data) { return Set("gaoGainState", data); }
        public FLR_RESULT gaoGetSffcState(out FLR_ENABLE_E data) { return Get("gaoSffcState", out data); }
        public FLR_RESULT gaoSetSffcState(FLR_ENABLE_E data) { return Set("gaoSffcState", data); }
        public FLR_RESULT gaoGetTempCorrectionState(ref FLR_ENABLE_E data) { return Get("gaoTempCorrectionState", out data); }
        public FLR_RESULT gaoSetTempCorrectionState(FLR_ENABLE_E data) { return Set("gaoTempCorrectionState", data); }
        public FLR_RESULT gaoSetTestRampState(FLR_ENABLE_E data) { return Set("gaoTestRampState", data); }
        public FLR_RESULT gaoGetNumFFCFrames(out ushort data) { return Get("gaoNumFFCFrames", out data); }
        public FLR_RESULT gaoSetNumFFCFrames(ushort data) { return Set("gaoNumFFCFrames", data); }

        #endregion

        #region imageStats

        public FLR_RESULT imageStatsGetROI(ref FLR_ROI_T roi) { return Get("imageStatsROI", out roi); }
        public FLR_RESULT imageStatsSetROI(FLR_ROI_T roi) { return Set("imageStatsROI", roi); }

        public FLR_RESULT imageStatsGetFirstBin(out ushort data)
        {
            ushort last, mean;
            return ImageStats(out data, out last, out mean);
        }

        public FLR_RESULT imageStatsGetLastBin(out ushort data)
        {
            ushort first, mean;
            return ImageStats(out first, out data, out mean);
        }

        public FLR_RESULT imageStatsGetMean(out ushort data)
        {
            ushort first, last;
            return ImageStats(out first, out last, out data);
        }

        // Lowest, highest and mean output value within the stats ROI, with the ambient scene
        // in front of the camera.
        private FLR_RESULT ImageStats(out ushort first, out ushort last, out ushort mean)
        {
            lock (sync)
            {
                FLR_ROI_T roi = (FLR_ROI_T)settings["imageStatsROI"];
                first = ushort.MaxValue;
                last = 0;
                double sum = 0;
                int count = 0;
                for (int row = roi.rowStart; row <= Math.Min((int)roi.rowStop, Rows - 1); row++)
                {
                    for (int col = roi.colStart; col <= Math.Min((int)roi.colStop, Cols - 1); col++)
                    {
                        ushort value = PipelinePixel(row, col, AmbientBlackbodyC);
                        first = Math.Min(first, value);
                        last = Math.Max(last, value);
                        sum += value;
                        count++;
                    }
                }
                mean = (ushort)(count > 0 ? sum / count : 0);
                return Status();
            }
        }

        #endregion

        #region mem

        public FLR_RESULT memGetFlashSize(FLR_MEM_LOCATION_E location, out uint bytes)
        {
            bytes = FlashSize(location);
            return Status();
        }

        public FLR_RESULT memEraseFlash(FLR_MEM_LOCATION_E location, byte index)
        {
            return Command(() =>
            {
                byte[] store = Flash(location, index);
                for (int i = 0; i < store.Length; i++) store[i] = 0xFF;
                if (location == FLR_MEM_LOCATION_E.FLR_MEM_16BIT_IMAGE_FLASH_1)
                {
                    files.Clear();
                    openFiles.Clear();
                    jffs2State = FLR_JFFS2_STATE_E.FLR_JFFS2_STATE_FORMATTED;
                }
            });
        }

        public FLR_RESULT memWriteFlash(FLR_MEM_LOCATION_E location, byte index, uint offset, ushort len, byte[] data)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                byte[] store = Flash(location, index);
                if (offset + len > store.Length) return FLR_RESULT.FLR_FAILED;
                Array.Copy(data, 0, store, offset, len);
                return FLR_RESULT.FLR_OK;
            }
        }

        public FLR_RESULT memReadFlash(FLR_MEM_LOCATION_E location, byte index, uint offset, ushort len, ref byte[] data)
        {
            lock (sync)
            {
                return ReadInto(Flash(location, index), offset, len, ref data);
            }
        }

        public FLR_RESULT memGetCaptureSize(out uint bytes, out ushort rows, out ushort cols)
        {
            bytes = FrameBytes;
            rows = Rows;
            cols = Cols;
            return Status();
        }

        public FLR_RESULT memReadCapture(byte buffer, uint offset, ushort len, ref byte[] data)
        {
            lock (sync)
            {
                byte[] frame;
                if (!captures.TryGetValue(buffer, out frame)) return open ? FLR_RESULT.FLR_FAILED : FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                return ReadInto(frame, offset, len, ref data);
            }
        }

        public FLR_RESULT memReadCurrentGain(uint offset, ushort len, ref byte[] data)
        {
            lock (sync)
            {
                return ReadInto(currentGain, offset, len, ref data);
            }
        }

        #endregion

        #region roic, scaler, scnr

        /// <summary>
        /// The FPA reading in hundredths of a kelvin.
        /// </summary>
        public FLR_RESULT roicGetFPATemp(ref ushort data)
        {
            data = (ushort)Math.Round((FpaTempC() + 273.15) * 100.0);
            return Status();
        }

        public FLR_RESULT scalerGetMaxZoom(ref uint data) { data = MaxZoom; return Status(); }
        public FLR_RESULT scalerGetZoom(ref FLR_SCALER_ZOOM_PARAMS_T zoom) { return Get("scalerZoom", out zoom); }
        public FLR_RESULT scalerSetZoom(FLR_SCALER_ZOOM_PARAMS_T zoom) { return Set("scalerZoom", zoom); }

        public FLR_RESULT scnrGetEnableState(out FLR_ENABLE_E data) { return Get("scnrEnableState", out data); }
        public FLR_RESULT scnrSetEnableState(FLR_ENABLE_E data) { return Set("scnrEnableState", data); }
        public FLR_RESULT scnrGetMaxCorr(out ushort data) { return Get("scnrMaxCorr", out data); }
        public FLR_RESULT scnrSetMaxCorr(ushort data) { return Set("scnrMaxCorr", data); }
        public FLR_RESULT scnrGetMaxCorrSafe(out ushort data) { return Get("scnrMaxCorrSafe", out data); }
        public FLR_RESULT scnrSetMaxCorrSafe(ushort data) { return Set("scnrMaxCorrSafe", data); }
        public FLR_RESULT scnrGetThColSum(out ushort data) { return Get("scnrThColSum", out data); }
        public FLR_RESULT scnrSetThColSum(ushort data) { return Set("scnrThColSum", data); }
        public FLR_RESULT scnrGetThColSumSafe(out ushort data) { return Get("scnrThColSumSafe", out data); }
        public FLR_RESULT scnrSetThColSumSafe(ushort data) { return Set("scnrThColSumSafe", data); }
        public FLR_RESULT scnrGetThPixel(out ushort data) { return Get("scnrThPixel", out data); }
        public FLR_RESULT scnrSetThPixel(ushort data) { return Set("scnrThPixel", data); }
        public FLR_RESULT scnrGetThPixelSafe(out ushort data) { return Get("scnrThPixelSafe", out data); }
        public FLR_RESULT scnrSetThPixelSafe(ushort data) { return Set("scnrThPixelSafe", data); }

        #endregion

        #region splash, spnr

        public FLR_RESULT splashScreenGetBackground(byte index, out uint data) { return Get("splashScreenBackground" + index, out data); }
        public FLR_RESULT splashScreenSetBackground(byte index, uint data) { return Set("splashScreenBackground" + index, data); }
        public FLR_RESULT splashScreenGetDataType(byte index, ref FLR_SPLASHSCREEN_FILETYPE_E data) { return Get("splashScreenDataType" + index, out data); }
        public FLR_RESULT splashScreenSetDataType(byte index, FLR_SPLASHSCREEN_FILETYPE_E data) { return Set("splashScreenDataType" + index, data); }
        public FLR_RESULT splashScreenGetDuration(byte index, out uint data) { return Get("splashScreenDuration" + index, out data); }
        public FLR_RESULT splashScreenSetDuration(byte index, uint data) { return Set("splashScreenDuration" + index, data); }

        public FLR_RESULT spnrGetEnableState(out FLR_ENABLE_E data) { return Get("spnrEnableState", out data); }
        public FLR_RESULT spnrSetEnableState(FLR_ENABLE_E data) { return Set("spnrEnableState", data); }
        public FLR_RESULT spnrGetSFMin(out double data) { return Get("spnrSFMin", out data); }
        public FLR_RESULT spnrSetSFMin(double data) { return Set("spnrSFMin", data); }
        public FLR_RESULT spnrGetSFMax(out double data) { return Get("spnrSFMax", out data); }
        public FLR_RESULT spnrSetSFMax(double data) { return Set("spnrSFMax", data); }
        public FLR_RESULT spnrGetDFMin(out double data) { return Get("spnrDFMin", out data); }
        public FLR_RESULT spnrSetDFMin(double data) { return Set("spnrDFMin", data); }
        public FLR_RESULT spnrGetDFMax(out double data) { return Get("spnrDFMax", out data); }
        public FLR_RESULT spnrSetDFMax(double data) { return Set("spnrDFMax", data); }
        public FLR_RESULT spnrGetNormTarget(out double data) { return Get("spnrNormTarget", out data); }
        public FLR_RESULT spnrSetNormTarget(double data) { return Set("spnrNormTarget", data); }

        #endregion

        #region symbology

        public FLR_RESULT symbologyGetEnable(ref FLR_ENABLE_E data) { return Get("symbologyEnable", out data); }
        public FLR_RESULT symbologySetEnable(FLR_ENABLE_E data) { return Set("symbologyEnable", data); }

        public FLR_RESULT symbologyCreateBitmap(byte id, short x, short y, short width, short height)
        {
            return Command(() =>
            {
                Symbol symbol = new Symbol();
                symbol.x = x;
                symbol.y = y;
                symbol.width = width;
                symbol.height = height;
                symbols[id] = symbol;
            });
        }

        public FLR_RESULT symbologyCreateText(byte id, short x, short y, short width, short height, sbyte fontId, short size,
            FLR_SYMBOLOGY_TEXT_ALIGNMENT_E alignment, uint color, byte[] text)
        {
            return Command(() =>
            {
                Symbol symbol = new Symbol();
                symbol.x = x;
                symbol.y = y;
                symbol.width = width;
                symbol.height = height;
                symbol.fontId = fontId;
                symbol.size = size;
                symbol.alignment = alignment;
                symbol.color = color;
                symbol.text = Text(text);
                symbols[id] = symbol;
            });
        }

        /// <summary>
        /// Appends len bytes to the symbol's data.
        /// </summary>
        public FLR_RESULT symbologySendData(byte id, ushort len, byte[] data)
        {
            return ChangeSymbol(id, symbol =>
            {
                byte[] joined = new byte[symbol.data.Length + len];
                Array.Copy(symbol.data, joined, symbol.data.Length);
                Array.Copy(data, 0, joined, symbol.data.Length, len);
                symbol.data = joined;
            });
        }

        public FLR_RESULT symbologyMoveByOffset(byte id, short xOffset, short yOffset)
        {
            return ChangeSymbol(id, symbol =>
            {
                symbol.x += xOffset;
                symbol.y += yOffset;
            });
        }

        public FLR_RESULT symbologyMoveSprite(byte id, short x, short y)
        {
            return ChangeSymbol(id, symbol =>
            {
                symbol.x = x;
                symbol.y = y;
            });
        }

        public FLR_RESULT symbologySetZorder(byte id, byte zorder)
        {
            return ChangeSymbol(id, symbol => symbol.zorder = zorder);
        }

        public FLR_RESULT symbologyUpdateAndShow(byte id, byte show)
        {
            return ChangeSymbol(id, symbol => symbol.shown = show != 0);
        }

        public FLR_RESULT symbologyDelete(byte id)
        {
            lock (sync)
            {
                if (!open) return FLR_RESULT.FLR_CAMERA_NOT_CONNECTED;
                return symbols.Remove(id) ? FLR_RESULT.FLR_OK : FLR_RESULT.FLR_FAILED;
            }
        }

        /// <summary>
        /// Keeps the current set of symbols; it is restored by symbologyReloadConfiguration and at
        /// start-up.
        /// </summary>
        public FLR_RESULT symbologySaveConfiguration()
        {
            return Command(() => savedSymbols = CopySymbols(symbols));
        }

        public FLR_RESULT symbologyReloadConfiguration()
        {
            return Command(() => symbols = CopySymbols(savedSymbols));
        }

        #endregion

        #region sysctrl, systemSymbols, telemetry, testRamp, tf

        public FLR_RESULT sysctrlGetCameraFrameRate(ref uint data) { data = FrameRate; return Status(); }
        public FLR_RESULT sysctrlGetFreezeState(out FLR_ENABLE_E data) { return Get("sysctrlFreezeState", out data); }
        public FLR_RESULT sysctrlSetFreezeState(FLR_ENABLE_E data) { return Set("sysctrlFreezeState", data); }

        public FLR_RESULT systemSymbolsGetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E symbol, ref FLR_ENABLE_E data) { return Get("systemSymbols" + symbol, out data); }
        public FLR_RESULT systemSymbolsSetEnable(FLR_SYSTEMSYMBOLS_SYMBOL_E symbol, FLR_ENABLE_E data) { return Set("systemSymbols" + symbol, data); }

        public FLR_RESULT telemetryGetLocation(out FLR_TELEMETRY_LOC_E data) { return Get("telemetryLocation", out data); }
        public FLR_RESULT telemetrySetLocation(FLR_TELEMETRY_LOC_E data) { return Set("telemetryLocation", data); }
        public FLR_RESULT telemetryGetPacking(out FLR_TELEMETRY_PACKING_E data) { return Get("telemetryPacking", out data); }
        public FLR_RESULT telemetrySetPacking(FLR_TELEMETRY_PACKING_E data) { return Set("telemetryPacking", data); }
        public FLR_RESULT telemetryGetState(out FLR_ENABLE_E data) { return Get("telemetryState", out data); }
        public FLR_RESULT telemetrySetState(FLR_ENABLE_E data) { return Set("telemetryState", data); }

        public FLR_RESULT testRampSetIndex(byte index) { return Set("testRampIndex", index); }
        public FLR_RESULT testRampSetMotionState(FLR_ENABLE_E data) { return Set("testRampMotionState", data); }
        public FLR_RESULT testRampSetSettings(byte index, FLR_TESTRAMP_SETTINGS_T settings) { return Set("testRampSettings" + index, settings); }

        public FLR_RESULT tfGetEnableState(out FLR_ENABLE_E data) { return Get("tfEnableState", out data); }
        public FLR_RESULT tfSetEnableState(FLR_ENABLE_E data) { return Set("tfEnableState", data); }
        public FLR_RESULT tfGetDelta_nf(out ushort data) { return Get("tfDelta_nf", out data); }
        public FLR_RESULT tfSetDelta_nf(ushort data) { return Set("tfDelta_nf", data); }
        public FLR_RESULT tfGetTHDeltaMotion(out ushort data) { return Get("tfTHDeltaMotion", out data); }
        public FLR_RESULT tfSetTHDeltaMotion(ushort data) { return Set("tfTHDeltaMotion", data); }

        #endregion
    }
}
