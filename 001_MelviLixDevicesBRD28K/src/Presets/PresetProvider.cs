/*
 * Reads and writes BRD28K presets as XML. The root preset element holds a device element, which
 * holds one uientity per UI entity (each with channels of typed parameters under dsp 0 and dsp 1),
 * then v1000 settings and optional output configs and FIR filters. Load walks this tree with XPath
 * queries into the DspA and DspB dictionaries keyed per UI entity, and Save writes the same layout
 * back from them. Both switch the thread culture to invariant while they run, so numbers and dates
 * are written and parsed the same way on any machine. The GetDefaultPreset overloads find presets
 * embedded as manifest resources, named by device type and firmware range, and load them with
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using Core.Framework.Plugins;
using Core.Framework.Services;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K.Presets
{
    public static class PresetProvider
    {
        /// <summary>
        /// Opens an existing file (a missing file throws here, outside the parser's catch) and
        /// disposes the stream after parsing; addresses are not loaded, so every SAddres stays 0.
        /// </summary>
        public static T Load<T>(String filepath) where T : Brd28KPresetInfo
        {
            using (var stream = new FileStream(filepath, FileMode.Open))
                return Load<T>(stream);
        }
        /// <summary>
        /// T needs a public parameterless constructor; that creation and the XPathManager
        /// construction run before the try, so their errors reach the caller, while any exception
        /// after that makes the method return null instead of a partial preset.
        /// </summary>
        private static T Load<T>(Stream stream, bool canLoadAddresses = false) where T : Brd28KPresetInfo
        {
            T brdParameter = (T)Activator.CreateInstance(typeof(T));
            var manager = new Core.Framework.Utility.XPathManager(stream);
            // The caller's culture is kept so the finally block can restore it, including when the
            // catch returns null.
            System.Globalization.CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                // The firmware string is parsed by Version.Parse further down, so a missing or
                // malformed fwver ends in the catch and a null result.
                var fwVer = (String)manager.GetData("//preset/device/@fwver");
                brdParameter.Name = (String)manager.GetData("//preset/@name");
                // GetAllData returns every match, and the first one is taken; an empty result
                // throws on the index and the load returns null.
                brdParameter.DeviceType = Convert.ToInt32(manager.GetAllData("//preset/device/@type").ToList<Object>()[0]);
                // Dates are parsed under the invariant culture, which matches how Save writes them
                // with ToString under the same culture.
                brdParameter.Date = Convert.ToDateTime(manager.GetAllData("//preset/@date").ToList<Object>()[0]);
                brdParameter.PresetType = Convert.ToInt32(manager.GetAllData("//preset/@type").ToList<Object>()[0]);
                brdParameter.FwVersion = Version.Parse(fwVer);
                // Each uientity name yields one entry in DspA, one in DspB and one in Uis, all
                // added in document order.
                var an = manager.GetAllData("//preset/device/uientity/@name").ToList<Object>();
                foreach (var n in an)
                {
                    var nm = (String)n;
                    var dspA = new Dictionary<Channel, List<Parameter>>();
                    var dspB = new Dictionary<Channel, List<Parameter>>();
                    // Collects the dsp ids under this entity; the loops below only keep ids 0 and
                    // 1.
                    var ids = manager.GetAllData("//uientity[@name='" + nm + "']//dsp/@id").ToList<Object>();
                    var uiGuid = Convert.ToInt32(manager.GetData("//uientity[@name='" + nm + "']/@guid"));
                    var uiPrivileges = Convert.ToInt32(manager.GetData("//uientity[@name='" + nm + "']/@privileges"));

                    foreach (String id in ids)
                    {
                        // Channel ids are read per dsp, so the same channel id can appear under
                        // dsp 0 and dsp 1 and land in separate dictionaries.
                        var chs = manager.GetAllData("//preset/device/uientity[@name='" + nm + "']/dsp[@id='" + id + "']//channel/@id").ToList<Object>();
                        foreach (String ch in chs)
                        {
                            var iid = Convert.ToInt32(id);
                            List<Parameter> paramsA = new List<Parameter>();
                            List<Parameter> paramsB = new List<Parameter>();
                            var pars = manager.GetAllData("//preset/device/uientity[@name='" + nm + "']/dsp[@id='" + id + "']/channel[@id='" + ch + "']/parameter/@id").ToList<Object>();
                            foreach (string par in pars)
                            {
                                int param = Convert.ToInt32(par);
                                // Type, subtype and value are read with GetAllData and index 0, so
                                // a parameter that lacks any of these elements makes the whole
                                // load fail with null.
                                int parma_type = Convert.ToInt32(manager.GetAllData("//dsp[@id='" + id + "']//parameter[@id='" + par + "']/type").ToList<Object>()[0]);
                                int param_subtype = Convert.ToInt32(manager.GetAllData("//dsp[@id='" + id + "']//parameter[@id='" + par + "']/stype").ToList<Object>()[0]);
                                var param_value = Convert.ToSingle(manager.GetAllData("//dsp[@id='" + id + "']//parameter[@id='" + par + "']/value").ToList<Object>()[0]);
                                ushort param_saddress = 0;
                                // Addresses are read only for embedded default presets; user files
                                // saved without includeSAddress have no address element, and
                                // reading one there would fail.
                                if (canLoadAddresses)
                                    param_saddress = Convert.ToUInt16(manager.GetAllData("//dsp[@id='" + id + "']//parameter[@id='" + par + "']/address").ToList<Object>()[0]);

                                // Parameters of dsp 0 go to list A and dsp 1 to list B; any other
                                // dsp id is read but dropped.
                                if (iid == 0)
                                {
                                    
                                    paramsA.Add(new Parameter(iid, param) { Type = parma_type, SubType = param_subtype, Value = param_value, SAddres = param_saddress });
                                }
                                else if (iid == 1)
                                {
                                    paramsB.Add(new Parameter(iid, param) { Type = parma_type, SubType = param_subtype, Value = param_value, SAddres = param_saddress });
                                }
                            }
                            // The channel name is its id string, for example id "3" gives
                            // Channel(3, "3"); the list is copied into the dictionary entry.
                            if(iid==0)
                                dspA.Add(new Channel(Convert.ToInt32(ch), ch), new List<Parameter>(paramsA));
                            else if(iid==1)
                                dspB.Add(new Channel(Convert.ToInt32(ch), ch), new List<Parameter>(paramsB));
                        }
                    }
                    // The same UIEntityInfo instance is used as the key in DspA and DspB, which
                    // Save relies on when it looks up DspB with a DspA key.
                    var uid = new UIEntityInfo(nm, uiGuid);
                    brdParameter.DspA.Add(uid, dspA);
                    brdParameter.DspB.Add(uid, dspB);
                    // Uis gets a separate instance that also carries the privileges read from the
                    // uientity element.
                    brdParameter.Uis.Add(new UIEntityInfo(nm, uiGuid, (Core.Modules.UserPrivileges.Privileges)uiPrivileges));
                }

                // The delay element fills Delay and the delay1 element fills Delay2, matching the
                // names Save writes.
                brdParameter.V1000Info.Delay = Convert.ToSingle(manager.GetData("//v1000/delay"));
                brdParameter.V1000Info.Delay2 = Convert.ToSingle(manager.GetData("//v1000/delay1"));
                string sV1000Mode=(string)manager.GetData("//v1000//mode");
                V1000Mode v1000Mode;
                // Save writes the mode as its integer, and Enum.TryParse accepts numeric strings,
                // so "2" maps back to the member with value 2; on failure the out value is the
                // default enum value, and no error is raised.
                Enum.TryParse(sV1000Mode,out v1000Mode);
                brdParameter.V1000Info.Mode = v1000Mode;
                brdParameter.V1000Info.Preset = Convert.ToInt32(manager.GetData("//v1000/preset"));


                // This is an exact type test, so a subclass of Brd28KConfigurablePresetInfo skips
                // this block even though Save writes configs for any IOutputConfigurablePreset.
                if (typeof(T) == typeof(Brd28KConfigurablePresetInfo))
                {
                    // Exactly four outputs, ids 0 to 3, are read; the Configurations collection
                    // must already hold at least four entries.
                    for (int i = 0; i < 4; i++)
                    {
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].Balancing = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/balancing"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].PairWhitGuid = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/pairWhitGuid"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].PairWhitQuantity = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/pairWhitQuantity"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].Quantity = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/quantity"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].SpeakerGuid = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/speakerGuid"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].SpeakerImpedance = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/speakerImpedance"));
                        ((IOutputConfigurablePreset)brdParameter).Configurations[i].SpeakerPresetId = Convert.ToByte(manager.GetData("//preset/device/configs/output[@id='" + i + "']/speakerPresetId"));
                    }
                }
                else if (typeof(T) == typeof(Brd28KPresetInfoWhitFir))
                {
                    var firtaps = manager.GetAllData("//fir/@taps").ToList<Object>();
                    var firsfreqs = manager.GetAllData("//fir/@sfreq").ToList<Object>();
                    var firraws = manager.GetAllData("//fir/raw").ToList<Object>();
                    var firtapsV = manager.GetAllData("//fir/tapsValue").ToList<Object>();

                    // This branch also needs an exact type match; the FirFilters list is replaced,
                    // not appended to.
                    var poly = brdParameter as ISupportFirFilters;
                    poly.FirFilters = new List<FIRFilter>();
                    // Each raw element is base64 text, decoded and wrapped as a filter with a
                    // fixed 48 kHz sample rate.
                    foreach (string b in firraws)
                    {
                        var fir= Convert.FromBase64String(b);
                        poly.FirFilters.Add(new FIRFilter(fir,SamplingFrequency.SampleRate48KHz,400));
                    }
                    foreach (string tt in firtapsV)
                        Convert.FromBase64String(tt);
                }
                // FilePath is cleared after a successful parse, so a caller must set it before
                // passing the preset to Save.
                brdParameter.FilePath = null;
            }
            catch  {
                return null;
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            return brdParameter;
        }
        /// <summary>
        /// Writes the preset to presetInfo.FilePath, replacing any existing file. Errors are
        /// passed on to the caller, and a failure midway may leave the file partial.
        /// </summary>
        public static void Save<T>(T presetInfo,bool includeSAddress=false) where T : Brd28KPresetInfo
        {
            // The invariant culture makes float, date and version text use a fixed format, for
            // example 1.5 is written as "1.5" and never "1,5", which keeps files readable by Load.
            System.Globalization.CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            XmlTextWriter xml = null;
            try
            {

                // XmlTextWriter creates or overwrites the file at FilePath; a null or invalid path
                // throws here, and the finally block still restores the culture.
                xml = new XmlTextWriter(presetInfo.FilePath, System.Text.Encoding.UTF8);

                xml.Formatting = System.Xml.Formatting.Indented;
                xml.WriteStartDocument();
                xml.WriteStartElement("preset");
                xml.WriteAttributeString("name", presetInfo.Name);
                xml.WriteAttributeString("date", presetInfo.Date.ToString());
                // The preset type attribute is always written as 0, whatever PresetType holds.
                xml.WriteAttributeString("type", "0");

                xml.WriteStartElement("device");
                xml.WriteAttributeString("type", presetInfo.DeviceType.ToString());
                xml.WriteAttributeString("fwver", presetInfo.FwVersion.ToString());

                foreach (var dsp in presetInfo.DspA)
                {
                    // A uientity is written only when dsp 0 or dsp 1 has at least one channel;
                    // DspB must contain every key of DspA, or the indexer throws.
                    if (dsp.Value.Count > 0 || presetInfo.DspB[dsp.Key].Count > 0)
                    {
                        xml.WriteStartElement("uientity");
                        xml.WriteAttributeString("name", dsp.Key.Name);

                        xml.WriteStartElement("dsp");
                        // DspA is always written as dsp 0 and DspB as dsp 1, the ids that Load
                        // uses to route parameters back.
                        xml.WriteAttributeString("id", "0");

                        foreach (var cname in dsp.Value)
                        {
                            var channel = cname;
                            xml.WriteStartElement("channel");
                            xml.WriteAttributeString("id", channel.Key.Id.ToString());
                            xml.WriteAttributeString("name", channel.Key.Name);

                            foreach (Parameter p in channel.Value)
                            {
                                Parameter param = p;
                                // Parameters whose Type and SubType are both 0 are left out of the
                                // file and only logged, so after a reload those ids are absent
                                // from the channel.
                                if (param.Type != 0 || param.SubType != 0)
                                {
                                    xml.WriteStartElement("parameter");
                                    xml.WriteAttributeString("id", param.Id.ToString());
                                    xml.WriteElementString("type", param.Type.ToString());
                                    xml.WriteElementString("stype", param.SubType.ToString());
                                    xml.WriteElementString("value", param.Value.ToString());
                                    // Addresses are written only on request, and Load reads them
                                    // only when it is loading an embedded default preset.
                                    if(includeSAddress)
                                        xml.WriteElementString("address", param.SAddres.ToString());
                                    xml.WriteEndElement();
                                }
                                else
                                    System.Diagnostics.Debug.WriteLine(string.Format("KA Preset Provider Workaround for dspid paramid={0}", param.Id, param.DspId));
                            }

                            xml.WriteEndElement();
                        }

                        // Closes dsp 0 before dsp 1 is opened under the same uientity.
                        xml.WriteEndElement();//dsp 0
                        //2ed dsp!!!
                        xml.WriteStartElement("dsp");
                        // Dsp 1 is written even when DspB has no channels for this entity, giving
                        // an empty dsp element.
                        xml.WriteAttributeString("id", "1");
                        foreach (var channel in presetInfo.DspB[dsp.Key])
                        {

                            xml.WriteStartElement("channel");
                            xml.WriteAttributeString("id", channel.Key.Id.ToString());
                            xml.WriteAttributeString("name", channel.Key.Name);

                            foreach (Parameter p in channel.Value)
                            {
                                Parameter param = p;
                                if (param.Type != 0 || param.SubType != 0)
                                {
                                    xml.WriteStartElement("parameter");
                                    xml.WriteAttributeString("id", param.Id.ToString());
                                    xml.WriteElementString("type", param.Type.ToString());
                                    xml.WriteElementString("stype", param.SubType.ToString());
                                    xml.WriteElementString("value", param.Value.ToString());
                                    if (includeSAddress)
                                        xml.WriteElementString("address", param.SAddres.ToString());
                                    xml.WriteEndElement();
                                }
                                else
                                    System.Diagnostics.Debug.WriteLine(string.Format("Preset Provider Workaround for dspid paramid={0}", param.Id, param.DspId));
                            }

                            xml.WriteEndElement();
                        }
                        // Closes dsp 1; the next call closes the uientity.
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    }
                }

                xml.WriteStartElement("v1000");
                // The mode is stored as its integer value rather than its name.
                xml.WriteElementString("mode", ((int)presetInfo.V1000Info.Mode).ToString());
                xml.WriteElementString("delay", presetInfo.V1000Info.Delay.ToString());
                xml.WriteElementString("delay1", presetInfo.V1000Info.Delay2.ToString());
                xml.WriteElementString("preset", presetInfo.V1000Info.Preset.ToString());
                xml.WriteEndElement();

                // Unlike Load, this uses an is test, so subtypes also write their configs, one
                // output element per Configurations entry with ids starting at 0.
                if (presetInfo is IOutputConfigurablePreset)
                {
                    xml.WriteStartElement("configs");
                    for (int i = 0; i < ((IOutputConfigurablePreset)presetInfo).Configurations.Count; i++)
                    {
                        xml.WriteStartElement("output");
                        xml.WriteAttributeString("id", i.ToString());
                        xml.WriteElementString("balancing", ((IOutputConfigurablePreset)presetInfo).Configurations[i].Balancing.ToString());
                        xml.WriteElementString("pairWhitGuid", ((IOutputConfigurablePreset)presetInfo).Configurations[i].PairWhitGuid.ToString());
                        xml.WriteElementString("pairWhitQuantity", ((IOutputConfigurablePreset)presetInfo).Configurations[i].PairWhitQuantity.ToString());
                        xml.WriteElementString("quantity", ((IOutputConfigurablePreset)presetInfo).Configurations[i].Quantity.ToString());
                        xml.WriteElementString("speakerGuid", ((IOutputConfigurablePreset)presetInfo).Configurations[i].SpeakerGuid.ToString());
                        xml.WriteElementString("speakerImpedance", ((IOutputConfigurablePreset)presetInfo).Configurations[i].SpeakerImpedance.ToString());
                        xml.WriteElementString("speakerPresetId", ((IOutputConfigurablePreset)presetInfo).Configurations[i].SpeakerPresetId.ToString());
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }

                // Each filter's raw bytes are written as base64, which is the only FIR data Load
                // turns back into a filter.
                if (presetInfo is ISupportFirFilters)
                {
                    xml.WriteStartElement("firs");
                    foreach (FIRFilter filter in ((ISupportFirFilters)presetInfo).FirFilters)
                    {
                        xml.WriteStartElement("fir");
                        xml.WriteAttributeString("taps", filter.TapsNum.ToString());
                        xml.WriteAttributeString("sfreq", filter.SampleRate.ToString());
                        xml.WriteElementString("raw", Convert.ToBase64String(filter.RawFir.ToArray()));
                        var tapsv = new List<double>();
                        var array = Core.Framework.Utility.Utilits.GetBytes(tapsv.ToArray(),sizeof(double));
                        string base64 = Convert.ToBase64String(array);
                        xml.WriteElementString("tapsValue", base64);
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                // Closes the device element, so v1000, configs and firs all sit inside device.
                xml.WriteEndElement();

                xml.WriteEndElement();//end preset
                // Flushes before the finally block closes the writer and the file.
                xml.Flush();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
                // xml is null only if the writer constructor failed, in which case there is
                // nothing to close.
                if (xml != null)
                    xml.Close();//end document
            }

        }

        public static T GetDefaultPreset<T>(int deviceType, FirmwareVersionRange range,System.Reflection.Assembly assembly) where T : Brd28KPresetInfo
        {
            // Builds a name such as "Asm.Presets.Default.3_1.0_2.5" for assembly Asm, device type
            // 3 and range 1.0 to 2.5; a missing resource gives null.
            var resource = string.Format("{0}.Presets.Default.{1}_{2}_{3}",assembly.GetName().Name, deviceType, range.MinimumVersion, range.MaximumVersion);
            var stream = assembly.GetManifestResourceStream(resource);
            if (stream != null)
                return Load<T>(stream, true);
            return null;
        }
        public static T GetDefaultPreset<T>(int deviceType) where T : Brd28KPresetInfo
        {
            Stream stream=null;
            // GetCallingAssembly here is the assembly that called this overload, so defaults come
            // from the caller's resources.
            var arr = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceNames();
            var resourceFormat = string.Format("{0}.Presets.Default.{1}",System.Reflection.Assembly.GetCallingAssembly().GetName().Name, deviceType);
            // Every resource whose name starts with the assembly name and device type prefix is a
            // candidate.
            var l = new List<string>(arr.Where(x =>x.StartsWith(resourceFormat)));
            var versions = new FirmwareVersionRange[l.Count()];
            int i = 0;
            foreach (var resource in l)
            {
                // The name is split on underscores, with part 1 taken as the minimum version and
                // part 2 as the maximum; a part that does not parse leaves that version null.
                var arrResource = resource.Split('_');
                Version minVversion;
                Version.TryParse(arrResource[1], out minVversion);
                Version maxVversion;
                Version.TryParse(arrResource[2], out maxVversion);
                versions[i++] = new FirmwareVersionRange(minVversion, maxVversion);
            }
            // The range that Max ranks highest is chosen, so at least one candidate resource must
            // exist for this to produce a range.
            var version = versions.Max();
            var result = string.Format("{0}.Presets.Default.{1}_{2}_{3}", System.Reflection.Assembly.GetCallingAssembly().GetName().Name,deviceType, version.MinimumVersion, version.MaximumVersion);
            stream = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceStream(result);
            
            if (stream != null)
                return Load<T>(stream, true);
            return null;
        }

        /// <summary>
        /// Returns the resource names of the calling assembly that begin with the prefix built from
        /// the given assembly's name and the device type.
        /// </summary>
        static IEnumerable<string> GetResourceList(int deviceType, System.Reflection.Assembly assembly)
        {
            var arr = System.Reflection.Assembly.GetCallingAssembly().GetManifestResourceNames();
            var resourceFormat = string.Format("{0}.Presets.Default.{1}", assembly.GetName().Name, deviceType);
            var l = new List<string>(arr.Where(x => x.StartsWith(resourceFormat)));
            return l;
        }
        
        public static T GetDefaultPreset<T>(BRD28KBaseModel model) where T:Brd28KPresetInfo
        {
            // The range runs from version 0.0 up to the model's firmware, so the lookup name ends
            // in "_0.0_" followed by that firmware version.
            var r = new FirmwareVersionRange(new Version(), model.FirmVersion);
            return GetDefaultPreset<T>(model.Type,r,System.Reflection.Assembly.GetCallingAssembly());
        }
    }
}
