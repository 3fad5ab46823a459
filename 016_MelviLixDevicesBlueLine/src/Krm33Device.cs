/*
 * Describes the KRM33 model, whose private data keeps three compressor curve names (factory RMS,
 * factory peak and enhance RMS) plus the serial in a 53-byte block. WritePrivateData packs the
 * names and serial and hands the bytes to the base class. LoadCompressorCurve records the file
 * name sent to each of the three curve addresses, so the next write stores it.
 * OnReadPrivateDataCompleted decodes a block that was read back and substitutes defaults when the
 * block is empty or the read reports 1. It then looks the names up under Curve\KRM33 and rebuilds
 * the curve list before calling the base handler.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Core.Framework.Services.Device;
using Core.Framework.Utility;

using System.Collections.Generic;
using System.Reflection;

namespace MelviLix.Devices.BlueLine
{
    [Export(typeof(Krm33Device))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    public class Krm33Device : KBDevice
    {
        public const int DeviceType = 0x8;

        /// <summary>
        /// The three names are curve file names without extension. The peak name is searched under
        /// Curve\KRM33\Peak and both RMS names under Curve\KRM33\HiRange.
        /// </summary>
        string compressorFactoryRMS;
        public string CompressorFactoryRMS
        {
            get { return compressorFactoryRMS; }
            private set { compressorFactoryRMS = value; }
        }

        string compressorFactoryPeak;
        public string CompressorFactoryPeak
        {
            get { return this.compressorFactoryPeak; }
            private set { this.compressorFactoryPeak = value; }
        }

        string compressorEnhanceRMS;
        public string CompressorEnhanceRMS
        {
            get { return compressorEnhanceRMS; }
            private set { compressorEnhanceRMS = value; }
        }

        /// <summary>
        /// Parameter addresses that LoadCompressorCurve matches against, also used as the keys of
        /// the rebuilt compCurve entries.
        /// </summary>
        const int FACTORY_RMS_HR_CURVE_ADDR = 85;
        const int FACTORY_PEAK_CURVE_ADDR = 89;
        const int ENHANCE_RMS_HR_CURVE_ADDR = 80;
     
        /// <summary>
        /// Starts in Demo with a random serial and takes the KRM33 parameter file beside the
        /// executable as its DSP parameters.
        /// </summary>
        public Krm33Device()
        {
            Type = DeviceType;
            Name = Model = "KRM33";
            Status = new DeviceStatus { SubState = DeviceState.None, State = DeviceLinkState.Demo, IsBusy = false };
            ConnectionType = "Demo";
            Family = "Portable";
            IsParameterRestored = false;
            var basePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            dspIniManager = new IniManager(String.Format("{0}\\{1}", basePath, @"Firmware\KRM33\model08_ver0100_dev00_param.kapm"));
            SerialNumber = String.Format("K001A{0}", Utilits.RandomString(7));
        }

        /// <summary>
        /// Uses the third underscore-separated part of the firmware name as the version: x_y_0100_z
        /// gives model08_ver0100_dev00_param.kapm in the same folder. A name with fewer parts
        /// throws IndexOutOfRangeException.
        /// </summary>
        protected override string GetConfigFileName(string firmawareFilePath)
        {
            var path = Path.GetDirectoryName(firmawareFilePath);
            var parts = Path.GetFileNameWithoutExtension(firmawareFilePath).Split('_');

            return path + "\\model08_ver" + parts[2] + "_dev00_param.kapm";
        }

        /// <summary>
        /// Pack = 1 puts the 11 serial bytes first, then three 14-byte names: 11 + 3 × 14 = 53. A
        /// name longer than its field is cut when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 53)]
        private struct Krm33PrivateData
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] SerialNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string CompressorFactoryRMS;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string CompressorFactoryPeak;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string CompressorEnhanceRMS;
        }

        /// <summary>
        /// When defaultData is true, all three names are reset before writing, and the two RMS
        /// curves share the same default.
        /// </summary>
        public override void WritePrivateData(bool defaultData)
        {
            if (defaultData)
            {
                CompressorFactoryRMS = "HR_limit_-6dB";
                CompressorFactoryPeak = "limit+3dB";
                CompressorEnhanceRMS = "HR_limit_-6dB";
            }
            WritePrivateData();
        }

        public override void WritePrivateData()
        {
            var priv = new Krm33PrivateData();
            priv.CompressorFactoryRMS = CompressorFactoryRMS;
            priv.CompressorFactoryPeak = CompressorFactoryPeak;
            priv.CompressorEnhanceRMS = CompressorEnhanceRMS;

            priv.SerialNumber = SerialNumberField();

            privRawData = Utilits.StructureToByteArray(priv);
            base.WritePrivateData();
        }

        /// <summary>
        /// Only the three known addresses update a name. Any other paramid is passed to the base
        /// class without being recorded.
        /// </summary>
        public override void LoadCompressorCurve(int dspid, int paramid, string cmpPath)
        {
            if (paramid == FACTORY_PEAK_CURVE_ADDR)
                CompressorFactoryPeak = Path.GetFileNameWithoutExtension(cmpPath);
            else if (paramid == FACTORY_RMS_HR_CURVE_ADDR)
                CompressorFactoryRMS = Path.GetFileNameWithoutExtension(cmpPath);
            else if (paramid == ENHANCE_RMS_HR_CURVE_ADDR)
                CompressorEnhanceRMS = Path.GetFileNameWithoutExtension(cmpPath);

            base.LoadCompressorCurve(dspid, paramid, cmpPath);
        }


        /// <summary>
        /// A block whose three names are all empty gets the defaults, and so does a Result of 1. A
        /// block with only some names empty keeps them as read.
        /// </summary>
        protected override void OnReadPrivateDataCompleted(ReadPrivateDataCompletedEventArgs e)
        {

             if (e.Result != 1)
             {
                 var priv = Utilits.ByteArrayToStructure<Krm33PrivateData>(e.PrivateData);

                 if (String.IsNullOrEmpty(priv.CompressorFactoryRMS) &&
                     String.IsNullOrEmpty(priv.CompressorFactoryPeak) &&
                     String.IsNullOrEmpty(priv.CompressorEnhanceRMS))
                 {
                     CompressorFactoryRMS = "HR_limit_-6dB";
                     CompressorFactoryPeak = "limit+3dB";
                     CompressorEnhanceRMS = "HR_limit_-6dB";
                 }
                 else
                 {
                     // Spaces are stripped so the names can equal curve file names exactly,
                     // because the match is ordinal and case-sensitive.
                     CompressorFactoryRMS = priv.CompressorFactoryRMS.Replace(" ", "");
                     CompressorFactoryPeak = priv.CompressorFactoryPeak.Replace(" ", "");
                     CompressorEnhanceRMS = priv.CompressorEnhanceRMS.Replace(" ", "");
                 }

                 // In Demo state the random serial from the constructor is kept.
                 if (Status.State != DeviceLinkState.Demo)
                     SerialNumber = SerialNumberFromField(priv.SerialNumber);
             }
             else
             {
                 CompressorFactoryRMS = "HR_limit_-6dB";
                 CompressorFactoryPeak = "limit+3dB";
                 CompressorEnhanceRMS = "HR_limit_-6dB";
             }

             // try to find the correct curves
             string peakPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Curve\\KRM33\\Peak";
             string HiCurvePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Curve\\KRM33\\HiRange";
             
             // GetFiles throws if either folder is missing next to the entry assembly.
             List<string> peakCurve = new List<string>(Directory.GetFiles(peakPath));
             List<string> HiCurve = new List<string>(Directory.GetFiles(HiCurvePath));

             string x1 = peakCurve.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorFactoryPeak);

             string x2 = HiCurve.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorFactoryRMS);

             string x3 = HiCurve.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x) == CompressorEnhanceRMS);

             // Curves are only added once all three are found; if any is missing, the curves are
             // left as they were and a warning is logged.
             if (x1 != null && x2 != null && x3 != null)
             {
                 // Clearing first leaves exactly three entries, each keyed by its curve address.
                 compCurve.Clear();
                 compCurve.Add(new CompressorCurve(FACTORY_RMS_HR_CURVE_ADDR, x2, CompressorFactoryRMS));
                 compCurve.Add(new CompressorCurve(FACTORY_PEAK_CURVE_ADDR, x1, CompressorFactoryPeak));
                 compCurve.Add(new CompressorCurve(ENHANCE_RMS_HR_CURVE_ADDR, x3, CompressorEnhanceRMS));
             }
             else
             {
                 m_Log.Warn("[KRM33] Curve Not Found {0} , {1} , {2} ", CompressorFactoryRMS, CompressorFactoryPeak, CompressorEnhanceRMS);
             }

            base.OnReadPrivateDataCompleted(e);

        }
        
    }
}
