/*
 * Describes the PICCOLO model, which keeps one compressor curve name per channel plus the serial
 * in a 63-byte private data block. WritePrivateData packs them and hands the bytes to the base
 * class. LoadCompressorCurve records the file name sent to either channel address.
 * OnReadPrivateDataCompleted decodes a block that was read back and trims any extension from the
 * names, or falls back to the default flat. It then looks both names up under Curve\PICCOLO\lowRes
 * and rebuilds the curve list before the base handler runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Utility;

using System.Reflection;

namespace MelviLix.Devices.BlueLine
{
    [Export(typeof(Piccolo))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    public class Piccolo : KBDevice
    {
        public const int DeviceType = 0x4;

        /// <summary>
        /// Channel curve addresses that LoadCompressorCurve matches against, also used as keys in
        /// the rebuilt compCurve.
        /// </summary>
        internal const int CH1_COMP_CURVE_ADDR = 143;
        internal const int CH2_COMP_CURVE_ADDR = 166;

        string compressorCh1;
        public string CompressorCh1
        {
            get { return compressorCh1; }
            private set { compressorCh1 = value; }
        }

        string compressorCh2;
        public string CompressorCh2
        {
            get { return compressorCh2; }
            private set { compressorCh2 = value; }
        }

        /// <summary>
        /// Creates an empty UIEntities list and starts in Demo with a random serial and the PICCOLO
        /// parameter file beside the executable.
        /// </summary>
        public Piccolo()
        {
            
            UIEntities = new List<UIEntityInfo>();
            Name = Model = "PICCOLO";
            Status = new DeviceStatus { SubState = DeviceState.None, State = DeviceLinkState.Demo, IsBusy = false };
            ConnectionType = "Demo";
            Family = "Homeline";
            IsParameterRestored = false;

            Type = DeviceType;
            var basePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            dspIniManager = new IniManager(String.Format("{0}\\{1}", basePath, @"Firmware\PICCOLO\model04_ver0203_dev00_param.kapm"));
            
            SerialNumber = String.Format("K035A{0}", Utilits.RandomString(7));
            FirmVersion = new Version(2, 3);
        }

        /// <summary>
        /// Uses the third underscore-separated part of the firmware name as the version: x_y_0203_z
        /// gives model04_ver0203_dev00_param.kapm in the same folder. A name with fewer parts
        /// throws IndexOutOfRangeException.
        /// </summary>
        protected override string GetConfigFileName(string firmawareFilePath)
        {
            var path = Path.GetDirectoryName(firmawareFilePath);
            var parts = Path.GetFileNameWithoutExtension(firmawareFilePath).Split('_');

            return path + "\\model04_ver" + parts[2] + "_dev00_param.kapm";
        }

        /// <summary>
        /// The defaults are lowercase flat. The file lookup compares names case-sensitively, so the
        /// defaults resolve only if a curve file is named exactly flat.
        /// </summary>
        public override void WritePrivateData(bool defaultData)
        {
            if (defaultData)
            {
                CompressorCh1 = "flat";
                CompressorCh2 = "flat";
            }
            WritePrivateData();
        }

        /// <summary>
        /// Pack = 1 puts the serial first: 11 + 26 + 26 = 63 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1, Size=63)]
        private struct PiccoloPrivateData
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] SerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 26)]
            public string CompressorCh1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 26)]
            public string CompressorCh2;
        }

        public override void WritePrivateData()
        {
            var priv = new PiccoloPrivateData();
            priv.CompressorCh1 = CompressorCh1;
            priv.CompressorCh2 = CompressorCh2;

            priv.SerialNumber = SerialNumberField();
           
            privRawData = Utilits.StructureToByteArray(priv);
            base.WritePrivateData();
        }

        /// <summary>
        /// Only the two channel addresses update a name. Any other paramid is passed on without
        /// being recorded.
        /// </summary>
        public override void LoadCompressorCurve(int dspid, int paramid, string cmpPath)
        {
            if (paramid == CH1_COMP_CURVE_ADDR)
                CompressorCh1 = Path.GetFileNameWithoutExtension(cmpPath);
            else if (paramid == CH2_COMP_CURVE_ADDR)
                CompressorCh2 = Path.GetFileNameWithoutExtension(cmpPath);

            base.LoadCompressorCurve(dspid, paramid, cmpPath);
        }


        protected override void OnReadPrivateDataCompleted(ReadPrivateDataCompletedEventArgs e)
        {
            if (e.Result != 1)
            {
                var priv = Utilits.ByteArrayToStructure<PiccoloPrivateData>(e.PrivateData);
                // Spaces are stripped so the name can equal a curve file name exactly.
                CompressorCh1 = priv.CompressorCh1.Replace(" ", "");
                CompressorCh2 = priv.CompressorCh2.Replace(" ", "");
                // FirstOrDefault yields '\0' when the name has no dot, so this branch runs only
                // when a dot is present and keeps the text before the first one: abc.txt becomes
                // abc.
                if (CompressorCh1.FirstOrDefault(x => x == '.') != '\0')
                    CompressorCh1 = CompressorCh1.Split('.')[0];
                if (CompressorCh2.FirstOrDefault(x => x == '.') != '\0')
                    CompressorCh2 = CompressorCh2.Split('.')[0];
                
                // In Demo state the random serial from the constructor is kept.
                if (Status.State != DeviceLinkState.Demo)
                    SerialNumber = SerialNumberFromField(priv.SerialNumber);
            }
            else
            {
                CompressorCh1 = "flat";
                CompressorCh2 = "flat";
            }

            // GetFiles throws if the lowRes folder is missing next to the entry assembly. Both
            // channels search this one folder.
            string LowResPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Curve\\PICCOLO\\lowRes";
            List<string> Lowcurves = new List<string>(Directory.GetFiles(LowResPath));

            string x1 = Lowcurves.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorCh1);

            string x2 =  Lowcurves.FirstOrDefault(x =>Path.GetFileNameWithoutExtension(x) == CompressorCh2);

            // Both channel curves must resolve before any is added; otherwise the curves are left
            // as they were and a warning is logged.
            if (x1 != null && x2 != null)
            {
                // Clearing first leaves exactly two entries, each keyed by its channel address.
                compCurve.Clear();
                compCurve.Add(new CompressorCurve(CH1_COMP_CURVE_ADDR, x1, CompressorCh1));
                compCurve.Add(new CompressorCurve(CH2_COMP_CURVE_ADDR, x2, CompressorCh2));
            }
            else
            {
                m_Log.Warn("[PICCOLO] Curve Not Found {0} , {1} ", CompressorCh1, CompressorCh2);
            }

            base.OnReadPrivateDataCompleted(e);


        }
    }
}
