/*
 * Reads and writes KB preset XML files and finds the built-in default preset for a device. Both
 * public Load overloads wrap their source in an XPathManager and hand it to the private Load,
 * which builds a KBPresetInfo and returns null if any step throws. Save writes the same layout
 * back. Load and Save both switch the thread to the invariant culture and restore it in finally,
 * so numbers and dates round-trip whatever the regional settings. GetDefaultPreset picks an
 * embedded .kbp resource by link state and otherwise falls back to the obsolete int overload.
 */
using Core.Framework.Services;
using Core.Framework.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Globalization;
using System.Threading;

namespace MelviLix.Devices.BlueLine.Presets
{
    using Parameter = Core.Framework.Services.Parameter;

    internal static class KBPreset
    {
        public static KBPresetInfo Load(Stream stream)
        {
            var xpath = new XPathManager(stream);
            return Load(xpath);
        }

        public static KBPresetInfo Load(String filepath)
        {
            var xpath = new XPathManager(filepath);
            return Load(xpath);
        }

        /// <summary>
        /// Writes the preset as indented UTF-8 XML. Any exception is passed on to the caller, and
        /// a failed save may leave a partial file.
        /// </summary>
        public static void Save(KBPresetInfo presetInfo, string filepath)
        {
            // Saved before switching so the finally block can restore the caller's culture even
            // when writing throws.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(filepath, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();

                // preset 탭 시작
                writer.WriteStartElement("preset");
                writer.WriteAttributeString("name", presetInfo.Name);
                // Written under the invariant culture and parsed by Load under the same culture,
                // so the text reads back whatever the user's regional settings; fractional seconds
                // are not kept.
                writer.WriteAttributeString("date", presetInfo.Date.ToString());
                // The preset type is always written as 0, whatever PresetType holds; Load reads it
                // back into PresetType.
                writer.WriteAttributeString("type", "0");
                {
                    // device 탭 시작
                    writer.WriteStartElement("device");
                    writer.WriteAttributeString("type", presetInfo.DeviceType.ToString());
                    // Version(2, 4) is written as "2.4", which Load splits at '.' into major 2 and
                    // minor 4.
                    writer.WriteAttributeString("fwver", presetInfo.FwVersion.ToString());

                    foreach (var uientityParamPair in presetInfo.DspA)
                    {
                        // 파라미터가 0개인 경우는 제외시킨다.
                        if (uientityParamPair.Value.Count > 0)
                        {
                            // uientity 각 탭 시작
                            writer.WriteStartElement("uientity");
                            writer.WriteAttributeString("name", uientityParamPair.Key.Name);
                            writer.WriteAttributeString("guid", uientityParamPair.Key.Guid.ToString());
                            writer.WriteAttributeString("privileges", ((int)uientityParamPair.Key.Privilege).ToString());

                            // DSP 0 탭 시작
                            writer.WriteStartElement("dsp");
                            writer.WriteAttributeString("id", "0");

                            foreach (var param in uientityParamPair.Value)
                            {
                                writer.WriteStartElement("parameter");
                                // Each parameter is an element with an id attribute and type,
                                // stype and value children; Load finds them by that id.
                                writer.WriteAttributeString("id", param.Id.ToString());
                                
                                writer.WriteElementString("type", param.Type.ToString());
                                writer.WriteElementString("stype", param.SubType.ToString());
                                // Under the invariant culture the float uses '.' as its decimal
                                // separator, so 0.5 is written as 0.5 and not 0,5.
                                writer.WriteElementString("value", param.Value.ToString());

                                writer.WriteEndElement();
                            }

                            // DSP 0 탭 끝
                            writer.WriteEndElement();
                            // uientity 각 탭 끝
                            writer.WriteEndElement();
                        }
                    }

                    // privatedata 탭 시작
                    writer.WriteStartElement("privatedata");
                    // PrivateData is written unchanged as one base64 string; an empty list gives
                    // an empty string.
                    writer.WriteElementString("data", Convert.ToBase64String(presetInfo.PrivateData.ToArray()));
                    // privatedata 탭 끝
                    writer.WriteEndElement();
                    
                    foreach (KBDevice.CompressorCurve curve in presetInfo.Curves)
                    {
                        writer.WriteStartElement("compressor");
                        // Only the id and the curve name are saved for each curve; Load rebuilds
                        // each curve from these two values.
                        writer.WriteElementString("id", curve.Id.ToString());
                        writer.WriteElementString("curve", curve.CurveName);
                        
                        // compressor 탭 끝
                        writer.WriteEndElement();
                    }
                    
                    // device 탭 끝
                    writer.WriteEndElement();
                }
                // preset 탭 끝
                writer.WriteEndElement();

                writer.Flush();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// The link state selects the source. A linked device always gets the same fixed resource
        /// name, and an offline device gets the newest version embedded for its type. Any other
        /// state, or a missing resource, falls back to the obsolete int overload. A stream that is
        /// found but fails to parse returns null, not the fallback.
        /// </summary>
        public static KBPresetInfo GetDefaultPreset(KBDevice device)
        {
            var defaultPreset = new KBPresetInfo();

            Stream stream = null;

            if (device.Status.State == Core.Framework.Services.Device.DeviceLinkState.Linked)
            {
                string resourceName = String.Format(
                    "MelviLix.Devices.BlueLine.Presets.Default.{0}_{1}.{2:00}.kbp",
                    4, 2, 3);

                // GetManifestResourceStream returns null when no resource has this name, which
                // leads to the fallback below.
                stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            }
            else if (device.Status.State == Core.Framework.Services.Device.DeviceLinkState.Offline)
            {
                String[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                var kbps = names.Where(x => x.EndsWith(".kbp"));
                // The array is sized for all .kbp resources, and slots for other device types stay
                // null. Max skips nulls, and with no match at all newestVersion is null and the
                // lookup below is skipped.
                var versions = new Version[kbps.Count()];

                int index = 0;
                foreach (String name in kbps)
                {
                    // Worked example: 'MelviLix.Devices.BlueLine.Presets.Default.7_2.04.kbp'
                    // splits at '_' into '...Default.7' and '2.04.kbp'. The last dot-separated
                    // part of the first piece, '7', is the device type, and '2.04.kbp' split at
                    // '.' gives Version(2, 4).
                    String[] splitted = name.Split('_');

                    String[] preSplit = splitted[0].Split('.');
                    String strDeviceType = preSplit.Last();

                    if (strDeviceType == device.Type.ToString())
                    {
                        String[] postSplit = splitted[1].Split('.');
                        versions[index++] = new Version(Convert.ToInt32(postSplit[0]), Convert.ToInt32(postSplit[1]));
                    }
                }

                Version newestVersion = versions.Max();

                if (newestVersion != null)
                {
                    // {2:00} pads Minor to two digits, so Version(2, 4) rebuilds '..._2.04.kbp'
                    // and matches the name parsed above.
                    String resourceName = String.Format("MelviLix.Devices.BlueLine.Presets.Default.{0}_{1}.{2:00}.kbp",
                        device.Type, newestVersion.Major, newestVersion.Minor);

                    stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                }
            }

            if (stream != null)
            {
                defaultPreset = Load(stream);
                return defaultPreset;
            }
            else
            {
                return GetDefaultPreset(device.Type);
            }
        }

        /// <summary>
        /// Reads the header first, then the compressor curves, then each UI entity's parameters,
        /// and decodes the private data last. Any exception, such as non-numeric text reaching
        /// Convert or invalid base64, drops the partly filled object and returns null.
        /// </summary>
        private static KBPresetInfo Load(XPathManager xpath)
        {
            var info = new KBPresetInfo();
            
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                // DSP CONTENTS를 로딩하기에 앞서서,
                // 해당 프리셋 파일의 버전을 확인
                var fwver = Convert.ToString(xpath.GetAllData("//preset/device/@fwver")[0]);
                // fwver "2.4" gives major 2 and minor 4; text with no '.' throws when index 1 is
                // read, and the whole load returns null.
                int major = Convert.ToInt32(fwver.Split('.')[0]);
                int minor = Convert.ToInt32(fwver.Split('.')[1]);

                info.Name = Convert.ToString(xpath.GetAllData("//preset/@name")[0]);
                info.DeviceType = Convert.ToInt32(xpath.GetAllData("//preset/device/@type")[0]);
                info.Date = Convert.ToDateTime(xpath.GetAllData("//preset/@date")[0]);
                info.PresetType = Convert.ToInt32(xpath.GetAllData("//preset/@type")[0]);
                info.FwVersion = new Version(major, minor);
                var privateData = xpath.GetData<String>("//privatedata/data");

                var comp_list = xpath.GetAllData("//compressor");
                // XPath positions start at 1, so the counter starts at 1 and picks the n-th
                // compressor on each pass; comp is only used for counting.
                var comp_index = 1;
                foreach (var comp in comp_list)
                {
                    int id = Convert.ToInt32(xpath.GetData(string.Format("//compressor[{0}]/id", comp_index)));
                    string curve = xpath.GetData<String>(string.Format("//compressor[{0}]/curve", comp_index));
                    info.Curves.Add(new KBDevice.CompressorCurve(id, "MUSTFINDIT", curve));
                    comp_index++;
                }

                // module ui entity 탐색
                var modules = xpath.GetAllData("//preset/device/uientity/@name");
                foreach (String moduleName in modules)
                {
                    var parameterList = new List<Parameter>();
                    var parameterList1 = new List<Parameter>();

                    var assemblyName = xpath.GetData<String>("//uientity[@name='" + moduleName + "']/@assembly");
                    var guid = Convert.ToInt32(xpath.GetData<String>("//uientity[@name='" + moduleName + "']/@guid"));
                    var privileges = Convert.ToInt32(xpath.GetData<String>("//uientity[@name='" + moduleName + "']/@privileges"));

                    var parameters = xpath.GetAllData("//preset/device/uientity[@name='" + moduleName + "']//parameter/@id");
                    
                    foreach (var parameter in parameters)
                    {
                        var dspId = 0;

                        var parameterId = Convert.ToInt32(parameter);
                        // Unlike the id query above, this query searches the whole document by id
                        // and takes the first hit, not only the current entity's parameters.
                        var type = Convert.ToInt32(xpath.GetAllData("//parameter[@id='" + parameter + "']/type")[0]);
                        var stype = Convert.ToInt32(xpath.GetAllData("//parameter[@id='" + parameter + "']/stype")[0]);
                        var value = Convert.ToSingle(xpath.GetAllData("//parameter[@id='" + parameter + "']/value")[0]);
                        
                        if (dspId == 0)
                            parameterList.Add(new Parameter(dspId, parameterId) { Type = type, SubType = stype, Value = value });
                    }

                    // One instance is shared by DspA and Uis, so a change made through either is
                    // seen in both.
                    var uientity = new UIEntityInfo(moduleName, guid, assemblyName, (Core.Modules.UserPrivileges.Privileges)privileges);
                    info.DspA.Add(uientity, parameterList);
                    info.Uis.Add(uientity);
                }

                var data = Convert.FromBase64String(privateData);
                info.PrivateData = new List<byte>(data);
            }
            catch
            {
                // Callers get null, not an exception, for any unreadable preset.
                info = null;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
            
            return info;
        }

        [Obsolete]
        private static KBPresetInfo GetDefaultPreset(int deviceType)
        {
            var defaultPreset = new KBPresetInfo();

            Stream stream = null;

            String[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            var kbps = names.Where(x => x.EndsWith(Core.Devices.RedLine.Preset.KBPresetManagerInfo.DefaultExt));
            var versions = new Version[kbps.Count()];

            int index = 0;
            foreach (String name in kbps)
            {
                String[] splitted = name.Split('_');
                
                String[] preSplit = splitted[0].Split('.');
                String strDeviceType = preSplit.Last();

                if (strDeviceType == deviceType.ToString())
                {
                    String[] postSplit = splitted[1].Split('.');
                    versions[index++] = new Version(Convert.ToInt32(postSplit[0]), Convert.ToInt32(postSplit[1]));
                }
            }

            Version newestVersion = versions.Max();
            // Max skips the null slots left for other device types, so null here means no embedded
            // preset exists for this type.
            if (newestVersion == null) return null;

            String resourceName = String.Format(
                "{0}.Presets.Default.{1}_{2}.{3:00}{4}",
                Assembly.GetExecutingAssembly().GetName().Name, 
                deviceType, newestVersion.Major, newestVersion.Minor, Core.Devices.RedLine.Preset.KBPresetManagerInfo.DefaultExt);

            stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                defaultPreset = Load(stream);
                return defaultPreset;
            }
            else return null;
        }
    }
}
