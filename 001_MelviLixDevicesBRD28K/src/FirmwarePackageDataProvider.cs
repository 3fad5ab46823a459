/*
 * Turns a firmware package file into in-memory data ready for upload. GetDataToUpload decompresses
 * the package into a new random folder under the temp path and reads header.xml from the subfolder
 * named after the package. From the header it takes the device type, the MCU and DSP file names,
 * the default preset, and the resource and preset files keyed by area and slot. It reads the bytes
 * of each listed file that exists, wraps them in a FirmwarePackageDescriptor with a DSP version
 * parsed from the DSP file name, and deletes the temp folder before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Framework;
using Core.Framework.Utility;

namespace MelviLix.Devices.BRD28K
{
    static class FirmwarePackageDataProvider
    {

        public static FirmwarePackageDescriptor GetDataToUpload(string fwPackFilePath)
        {
            #region Preparing filesystem
            // The version stays 0.0 when the header names no DSP file.
            Version version = new Version();
            // A random folder name keeps separate extractions apart.
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Utilits.Decompress(fwPackFilePath, tempFolder);
            // Example: for pack.bin the header is read from <temp>/<random>/pack/header.xml, so
            // the archive must contain a top folder named after the package file.
            string updateFolder = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(fwPackFilePath));
            XPathManager updateXML = new XPathManager(Path.Combine(updateFolder, "header.xml"));
            #endregion
            int deviceType = Convert.ToInt32(updateXML.GetData("//update/@type"));
            #region Locating firmwares (micro & dsp generic)
            string microFileName = (string)updateXML.GetData("//update/micro/file");
            string dspFileName = (string)updateXML.GetData("//update/dsp/file");

            string mcuFilePath = null;
            string dspFilePath = null;

            // An empty or missing name leaves the path null; File.Exists(null) returns false, so
            // that firmware part stays null.
            if (!string.IsNullOrEmpty(microFileName)) mcuFilePath = Path.Combine(updateFolder, microFileName);

            if (!string.IsNullOrEmpty(dspFileName))
            {
                dspFilePath = Path.Combine(updateFolder, dspFileName);
                // The version comes from the third underscore-separated token of the DSP file
                // name, read as an integer: bits 8-15 give the major part and bits 0-7 the minor
                // part. Example: dsp_x_258.bin gives 258 = 0x0102, which is version 1.2. A name
                // with fewer than three tokens, or a non-numeric third token, throws.
                string[] bytes = Path.GetFileNameWithoutExtension(dspFileName).Split(new char[] { '_' });
                var xbytes = (int.Parse(bytes[2]) & 0xff00) >> 8;
                var ybytes = (byte)(int.Parse(bytes[2]) & 0xff);
                version = new Version(xbytes, ybytes);
            }
            #endregion

            #region Locating resources and presets
            int defaultPreset = Convert.ToInt32(updateXML.GetData("//update/presets/@default"));
            int resourcesCount = updateXML.GetAllData("//update/resources/resource").Count;
            int presetsCount = updateXML.GetAllData("//update/presets/preset").Count;
            Dictionary<int, string> resources = new Dictionary<int, string>();
            // XPath positions start at 1, so loop index count reads element count+1. The element's
            // text is the file name and its area attribute is the key.
            for (int count = 0; count < resourcesCount; count++)
            {
                string tempResourceString = Convert.ToString(updateXML.GetData("//resource[" + (count + 1) + "]"));
                int tempResourceString2 = Convert.ToInt32(updateXML.GetData("//resource[" + (count + 1) + "]/@area"));
                // Dictionary.Add throws on a repeated area, so each area can appear only once;
                // presets follow the same rule with slot.
                resources.Add(tempResourceString2, Path.Combine(updateFolder, tempResourceString));
            }
            Dictionary<int, string> presetsLocation = new Dictionary<int, string>();
            for (int count = 0; count < presetsCount; count++)
            {
                string TempresetsLocationtring = Convert.ToString(updateXML.GetData("//preset[" + (count + 1) + "]"));
                int pressetString = Convert.ToInt32(updateXML.GetData("//preset[" + (count + 1) + "]/@slot"));
                presetsLocation.Add(pressetString, Path.Combine(updateFolder, TempresetsLocationtring));
            }
            #endregion
            #region Reading mcu and dsp firmware data
            byte[] deviceFwData = null;
            byte[] karbusFwData = null;
            if (File.Exists((string)mcuFilePath)) deviceFwData = File.ReadAllBytes(mcuFilePath);
            // The DSP data travels as karbusFwData and ends up in the descriptor's DspFwData.
            if (File.Exists((string)dspFilePath)) karbusFwData = File.ReadAllBytes(dspFilePath);
        
            #endregion

            Dictionary<int, byte[]> resourcesData = new Dictionary<int, byte[]>();
            Dictionary<int, byte[]> presetsData = new Dictionary<int, byte[]>();
            #region Reading resources and presets data
            foreach (var item in resources)
            {
                // Absent files are skipped without error, so the dictionaries can hold fewer
                // entries than the header lists.
                if (File.Exists(item.Value)) resourcesData.Add(item.Key, File.ReadAllBytes(item.Value));
            }

            foreach (var item in presetsLocation)
            {
                if (File.Exists(item.Value)) presetsData.Add(item.Key, File.ReadAllBytes(item.Value));
            }
            #endregion
            FirmwarePackageDescriptor package = new FirmwarePackageDescriptor(deviceFwData, karbusFwData,
                resourcesData, presetsData, deviceType, defaultPreset, version);

            #region Clear filesystem
            // This step must come after every file has been read into memory, because the
            // recursive delete removes the extracted files.
            if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
            #endregion
            return package;
        }

        /// <summary>
        /// Private setters fix the properties after construction, but the arrays and dictionaries
        /// they return can still be modified.
        /// </summary>
        internal class FirmwarePackageDescriptor
        {
            int m_DeviceType;
            byte[] m_McuFwData;
            byte[] m_DspFwData;
            Version m_DspFirmwareVersion;
            Dictionary<int, byte[]> m_ResourcesData;
            Dictionary<int, byte[]> m_PresetsData;
            int m_DefaultPresetId;
            /// <summary>
            /// The first two parameters take file contents, not paths. The dictionaries are copied
            /// into new ones, but the byte arrays inside stay shared with the caller; a null
            /// dictionary makes the Dictionary constructor throw.
            /// </summary>
            public FirmwarePackageDescriptor(byte[] mcuFilePath, byte[] dspFilePath, 
                IDictionary<int, byte[]> resources, IDictionary<int, byte[]> presets,
                int devicetype, int defaultpreset, Version dspfirmverion)
            {
                McuFwData = mcuFilePath;
                DspFwData = dspFilePath;
                ResourcesData = new Dictionary<int, byte[]>(resources);
                PresetsData = new Dictionary<int, byte[]>(presets);
                DeviceType = devicetype;
                DefaultPresetId = defaultpreset;
                DspFirmwareVersion = dspfirmverion;
            }
            
            public int DeviceType 
            { 
                get 
                {
                    return m_DeviceType;
                } 
                private set 
                {
                    m_DeviceType = value;
                }
            }
            public byte[] McuFwData 
            { 
                get 
                {
                    return m_McuFwData;
                } 
                private set
                {
                    m_McuFwData = value;
                }
            }
            public byte[] DspFwData 
            { 
                get 
                {
                    return m_DspFwData;
                }
                private set 
                {
                    m_DspFwData = value;
                }
            }
            public Version DspFirmwareVersion
            {
                get
                {
                    return m_DspFirmwareVersion;
                }
                private set
                {
                    m_DspFirmwareVersion = value;
                }
            }
            public Dictionary<int, byte[]> ResourcesData 
            { 
                get 
                {
                    return m_ResourcesData;
                }
                private set
                {
                    m_ResourcesData = value;
                }
            }
            public Dictionary<int, byte[]> PresetsData 
            { 
                get 
                {
                    return m_PresetsData;
                } 
                private set 
                {
                    m_PresetsData = value;
                }
            }
            public int DefaultPresetId 
            { 
                get 
                {
                    return m_DefaultPresetId;
                } 
                private set 
                {
                    m_DefaultPresetId = value;
                }
            }
        }
    }
}
