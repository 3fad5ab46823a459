/*
 * Describes the KB1R model, whose private data block holds only an 11-byte serial field.
 * WritePrivateData packs the serial into Kb1rPrivateData and hands the bytes to the base class.
 * OnReadPrivateDataCompleted unpacks a block that was read back and takes the serial from it
 * outside Demo. It keeps no compressor names, so curve loads go straight to the base class and no
 * curve list is rebuilt.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using Core.Framework.Services.Device;
using Core.Framework.Utility;

namespace MelviLix.Devices.BlueLine
{
    [Export(typeof(Kb1RDevice))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    public class Kb1RDevice: KBDevice
    {
        public const int DeviceType = 5;

        /// <summary>
        /// Starts in Demo with a random serial and takes the KB1R parameter file beside the
        /// executable as its DSP parameters.
        /// </summary>
        public Kb1RDevice()
            :base()
        {
            Type = DeviceType;
            Name = Model = "KB1R";
            Status = new DeviceStatus { SubState = DeviceState.None, State = DeviceLinkState.Demo, IsBusy = false };
            ConnectionType = "Demo";
            Family = "Blueline";
            IsParameterRestored = false;
            var basePath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            dspIniManager = new IniManager(String.Format("{0}\\{1}", basePath, @"Firmware\KB1R\model05_ver0103_dev00_param.kapm"));
            SerialNumber = String.Format("K026B{0}", Utilits.RandomString(7));
            FirmVersion = new Version(1, 0);
        }

        /// <summary>
        /// Uses the third underscore-separated part of the firmware name as the version: x_y_0103_z
        /// gives model05_ver0103_dev00_param.kapm in the firmware's folder.
        /// </summary>
        protected override string GetConfigFileName(string firmawareFilePath)
        {
            var path = Path.GetDirectoryName(firmawareFilePath);
            var parts = Path.GetFileNameWithoutExtension(firmawareFilePath).Split('_');

            return path + "\\model05_ver" + parts[2] + "_dev00_param.kapm";
        }

        /// <summary>
        /// 11 bytes with Pack = 1, which is the serial field alone.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1, Size = 11)]
        private struct Kb1rPrivateData
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public byte[] SerialNumber;
        }

        /// <summary>
        /// There are no settings to reset, so the flag is ignored and both overloads write the same
        /// block.
        /// </summary>
        public override void WritePrivateData(bool defaultData)
        {
            WritePrivateData();
        }

        public override void WritePrivateData()
        {
            var priv = new Kb1rPrivateData();

            // The serial is only sent while online; otherwise the field stays all zeros.
            priv.SerialNumber = SerialNumberField();

            privRawData = Utilits.StructureToByteArray(priv);
            base.WritePrivateData();
        }


        public override void LoadCompressorCurve(int dspid, int paramid, string cmpPath)
        {
            base.LoadCompressorCurve(dspid, paramid, cmpPath);
        }
        

        /// <summary>
        /// A Result of 1 leaves everything as it was. Any other result takes only the serial from
        /// the block, and only outside Demo.
        /// </summary>
        protected override void OnReadPrivateDataCompleted(ReadPrivateDataCompletedEventArgs e)
        {
            if (e.Result != 1)
            {
                var kb1rPrivateData = Utilits.ByteArrayToStructure<Kb1rPrivateData>(e.PrivateData);
                

                if (Status.State != DeviceLinkState.Demo)
                    SerialNumber = SerialNumberFromField(kb1rPrivateData.SerialNumber);
            }
            

            base.OnReadPrivateDataCompleted(e);

        }

        
    }

}
