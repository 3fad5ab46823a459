/*
 * Describes the KB1 model of the KB device family and keeps its per-device settings: two
 * compressor curve names, two channel presets, an output preset, four channel notes, a coverage
 * digit and a master value. These settings travel as a fixed 104-byte block. WritePrivateData
 * packs the properties into Kb1PrivateData and hands the bytes to the base class.
 * OnReadPrivateDataCompleted unpacks a block that was read back, or falls back to defaults, then
 * rebuilds the compressor curve list from files under Curve\KB1. LoadCompressorCurve records which
 * curve file each channel address last received, so the next write stores that name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using Core.Framework.Services.Device;
using Core.Framework.Utility;

using System.Reflection;

namespace MelviLix.Devices.BlueLine
{
    /// <summary>
    /// MEF exports the class both under its own type and as IDevice. NonShared gives every import a
    /// new instance, so each instance holds its own settings.
    /// </summary>
    [Export(typeof(Kb1Device))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    public class Kb1Device : KBDevice
    {
        /// <summary>
        /// Model code assigned to Type in the constructor.
        /// </summary>
        public const int DeviceType = 2;

        /// <summary>
        /// Parameter addresses of the two channel compressor curves. LoadCompressorCurve compares
        /// its paramid against them, and the rebuilt compCurve entries are keyed by them.
        /// </summary>
        internal const int CH1_COMP_CURVE_ADDR = 5;
        internal const int CH2_COMP_CURVE_ADDR = 9;

        /// <summary>
        /// Only assigned from a block that was read back, so a write echoes the value last read (0
        /// on a fresh instance, written as "0").
        /// </summary>
        double masterValue;
        /// <summary>
        /// Compressor names are curve file names without extension, and they are matched against
        /// the files in Curve\KB1 after each read.
        /// </summary>
        string compressorCh1;
        string compressorCh2;
        string ch1Preset;
        string ch2Preset;
        string outputPreset;

        public string CompressorCh1
        {
            get { return this.compressorCh1; }
            private set { this.compressorCh1 = value; }
        }

        public string CompressorCh2
        {
            get { return this.compressorCh2; }
            private set { this.compressorCh2 = value; }
        }

        public string Ch1Preset
        {
            get { return this.ch1Preset; }
            private set { this.ch1Preset = value; }
        }

        public string Ch2Preset
        {
            get { return this.ch2Preset; }
            private set { this.ch2Preset = value; }
        }

        public string OutputPreset
        {
            get { return outputPreset; }
            private set { outputPreset = value; }
        }

        string ch1Note;
        public string Ch1Note
        {
            get { return this.ch1Note; }
            set { this.ch1Note = value; }
        }

        string ch2Note;
        public string Ch2Note
        {
            get { return this.ch2Note; }
            set { this.ch2Note = value; }
        }

        string ch3Note;
        public string Ch3Note
        {
            get { return this.ch3Note; }
            set { this.ch3Note = value; }
        }

        string ch4Note;
        public string Ch4Note
        {
            get { return this.ch4Note; }
            set { this.ch4Note = value; }
        }

        /// <summary>
        /// Stored as a single ASCII character, so only 0 to 9 survive a write and read: 12 is
        /// written as '1' and reads back as 1.
        /// </summary>
        int coverage;
        public int Coverage
        {
            get { return coverage; }
            set { coverage = value; }
        }
        /// <summary>
        /// Starts in Demo link state with a random serial (fixed prefix plus seven random
        /// characters) and the KB1 parameter file as DSP parameters. The Demo state matters later,
        /// because the read handler only takes the serial from device data outside Demo.
        /// </summary>
        public Kb1Device()
        {
            Type =  DeviceType;
            Name = Model = "KB1";
            Status = new DeviceStatus { SubState = DeviceState.None, State = DeviceLinkState.Demo, IsBusy = false };
            ConnectionType = "Demo";
            Family = "Blueline";
            IsParameterRestored = false;
            // The folder comes from the process main module, so the Firmware directory must sit
            // next to the executable.
            var basePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            var iniPath = String.Format("{0}\\{1}", basePath, @"Firmware\KB1\model02_ver0106_dev00_param.kapm");
            dspIniManager = new IniManager(iniPath);
            SerialNumber = String.Format("K033{0}", Utilits.RandomString(7));
            FirmVersion = new Version(1, 6);
        }

        /// <summary>
        /// Maps a firmware path to the parameter file in the same folder, using the third
        /// underscore-separated part of its file name as the version: a\x_y_0107_z.bin gives
        /// a\model02_ver0107_dev00_param.kapm. A name with fewer than three parts throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected override string GetConfigFileName(string firmawareFilePath)
        {
            var path = Path.GetDirectoryName(firmawareFilePath);
            var parts = Path.GetFileNameWithoutExtension(firmawareFilePath).Split('_');

            return path + "\\model02_ver" + parts[2] + "_dev00_param.kapm";
        }

        /// <summary>
        /// When defaultData is true, every stored setting except masterValue and the serial is
        /// reset to its default before the write. When it is false, the current values are written
        /// unchanged.
        /// </summary>
        public override void WritePrivateData(bool defaultData)
        {
            if (defaultData)
            {
                CompressorCh1 = "Flat";
                CompressorCh2 = "Flat";
                Ch1Preset = "Zaltelix";
                Ch2Preset = "Zaltelix"; 
                Ch1Note = "Channel 1";
                Ch2Note = "Channel 1";
                Ch3Note = "Channel 1";
                Ch4Note = "Channel 1";
                OutputPreset = "Zaltelix";
                Coverage = 0;
            }
            WritePrivateData();
        }

        /// <summary>
        /// Pack = 1 leaves no padding, so the fields add up to exactly 104 bytes: four 10-byte
        /// names, four 8-byte notes, 10 for the master value, 1 for coverage, 11 for the serial and
        /// 10 for the output preset. Field order is byte order, so reordering breaks reading of
        /// blocks written earlier.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 104)]
        private struct Kb1PrivateData
        {
            /// <summary>
            /// ByValTStr fields are fixed-width and longer strings are cut to fit when marshaled,
            /// so an over-long name comes back shortened.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string CompressorCh1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string CompressorCh2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string PresetCh1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string PresetCh2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string NoteCh1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string NoteCh2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string NoteCh3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string NoteCh4;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string masterValue;
            /// <summary>
            /// Marshaled as one byte that holds an ASCII character, not a number.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public char Coverage;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] SerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string OuputPreset;
        }

        /// <summary>
        /// Fills every struct field from the current properties, converts the struct to bytes in
        /// the inherited privRawData, and only then calls the base write.
        /// </summary>
        public override void WritePrivateData()
        {
            var priv = new Kb1PrivateData();
            priv.CompressorCh1 = CompressorCh1;
            priv.CompressorCh2 = CompressorCh2;
            priv.NoteCh1 = Ch1Note;
            priv.NoteCh2 = Ch2Note;
            priv.NoteCh3 = Ch3Note;
            priv.NoteCh4 = Ch4Note;
            priv.OuputPreset = OutputPreset;
            // Keeps only the first character of the decimal text: 0 becomes '0' (byte 48), 7
            // becomes '7', and any negative value is stored as '-'.
            priv.Coverage = (char)(Encoding.ASCII.GetBytes(Coverage.ToString())[0]);
            priv.masterValue = masterValue.ToString();
            priv.PresetCh1 = Ch1Preset;
            priv.PresetCh2 = Ch2Preset;

            priv.SerialNumber = SerialNumberField();
            
            privRawData = Utilits.StructureToByteArray(priv);


            base.WritePrivateData();
        }

        /// <summary>
        /// Records the curve file name without extension for channel 1 or 2 before passing the call
        /// on, so a later WritePrivateData stores it. Any other address is passed on without being
        /// recorded.
        /// </summary>
        public override void LoadCompressorCurve(int dspid, int paramid, string cmpPath)
        {
            if (paramid == CH1_COMP_CURVE_ADDR)
                CompressorCh1 = Path.GetFileNameWithoutExtension(cmpPath);
            else if (paramid == CH2_COMP_CURVE_ADDR)
                CompressorCh2 = Path.GetFileNameWithoutExtension(cmpPath);

            base.LoadCompressorCurve(dspid, paramid, cmpPath);
        }


        /// <summary>
        /// Any Result other than 1 decodes PrivateData into the settings. A Result of 1 applies the
        /// same defaults as WritePrivateData(true). In both cases the compressor names are then
        /// looked up as files, and the base handler runs last, after the settings and curves are in
        /// place.
        /// </summary>
        protected override void OnReadPrivateDataCompleted(ReadPrivateDataCompletedEventArgs e)
        {
            if (e.Result != 1)
            {
                var priv = Utilits.ByteArrayToStructure<Kb1PrivateData>(e.PrivateData);
                // Spaces are stripped so the name can equal a curve file name exactly, because the
                // later match is ordinal and case-sensitive.
                CompressorCh1 = priv.CompressorCh1.Replace(" ", "");
                CompressorCh2 = priv.CompressorCh2.Replace(" ", "");
                Ch1Preset = priv.PresetCh1;
                Ch2Preset = priv.PresetCh2;
                // GetNumericValue turns the stored digit back into its value, e.g. '3' gives 3.
                Coverage = (int)Char.GetNumericValue(priv.Coverage);
                Ch1Note = priv.NoteCh1;
                Ch2Note = priv.NoteCh2;
                Ch3Note = priv.NoteCh3;
                Ch4Note = priv.NoteCh4;
                // Throws FormatException if the stored text is not a number in the current
                // culture.
                masterValue = Convert.ToDouble(priv.masterValue);
                OutputPreset = priv.OuputPreset;
                // In Demo state the random serial from the constructor is kept.
                if (Status.State != DeviceLinkState.Demo)
                    SerialNumber = SerialNumberFromField(priv.SerialNumber);
            }
            else
            {
                CompressorCh1 = "Flat";
                CompressorCh2 = "Flat";
                Ch1Preset = "Zaltelix";
                Ch2Preset = "Zaltelix";
                Coverage = 0;
                Ch1Note = "Channel 1";
                Ch2Note = "Channel 1";
                Ch3Note = "Channel 1";
                Ch4Note = "Channel 1";
                OutputPreset = "Zaltelix";
            }

            // Directory.GetFiles throws if the Curve\KB1 folder is missing next to the entry
            // assembly.
            string CurvePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Curve\\KB1\\";
            List<string> curves = new List<string>(Directory.GetFiles(CurvePath));
            // Yields null when no file name without extension equals the stored name, e.g. Flat
            // matches a file named Flat with any extension but not one named flat.
            string x1 = curves.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorCh1);

            string x2 = curves.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorCh2);

            // Both curves must resolve before either is added; otherwise the curves are left as
            // they were and a warning is logged.
            if (x1 != null && x2 != null)
            {
                // Clearing first drops curves left from an earlier read, so the list holds exactly
                // these two entries.
                compCurve.Clear();
                compCurve.Add(new CompressorCurve(CH1_COMP_CURVE_ADDR, x1, CompressorCh1));
                compCurve.Add(new CompressorCurve(CH2_COMP_CURVE_ADDR, x2, CompressorCh2));
            }
            else
            {
                m_Log.Warn("[KB1] Curve Not Found {0} , {1} ", CompressorCh1, CompressorCh2);
            }

            base.OnReadPrivateDataCompleted(e);
        }
    }
}
