/*
 * Packs a deck session into a compressed preset and reads one back into plain metadata objects.
 * Export writes everything into a fresh temp folder through Save, compresses that folder to the
 * target path only when Save reports success, and deletes the folder either way. Save writes
 * workspace.xml and asks a per-type IPresetManager, obtained by publishing a request on the event
 * aggregator, to write each device's own preset file beside it. Import decompresses into a temp
 * folder and hands workspace.xml to Read, which queries it with XPath and rebuilds devices and
 * groups, resolving each device preset file through GetPresetFile.
 */
using MelviLix.SpeakerDeck.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using Core.Framework.Services.Events;
using Core.Framework;
using Core.Framework.Utility;
using Core.Framework.Services.Preset;
using System.Xml;
using System.Windows.Media;
using System.Xml.XPath;
using System.Windows.Controls;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using System.Threading.Tasks;

namespace MelviLix.SpeakerDeck
{
    /// <summary>
    /// Class helper to support the import export task 
    /// </summary>
    internal class SpeakerDeckPresetInfo
    {
        public DateTime Date { get; set; }
        public string PresetName { get; set; }
        public ImageSource BackGroundImage { get; set; }
        public ICollection<DesignerItemMetaData> DesignerItems { get; set; }
        /// <summary>
        /// Read fills this with one entry per group element; the loose designer devices go into
        /// DesignerItems instead.
        /// </summary>
        public ICollection<GroupItemMetaData> GrouItems { get; set; }
        public SpeakerDeckPresetInfo()
        {
            // Both collections start empty, so callers can enumerate them even when the workspace
            // has no devices or groups.
            DesignerItems = new List<DesignerItemMetaData>();
            GrouItems = new List<GroupItemMetaData>();
        }
    }
    /// <summary>
    /// Class helper to support the import export task 
    /// </summary>
    internal struct DesignerItemMetaData
    {
        /// <summary>
        /// Canvas position, taken on import from the x and y attributes of the enclosing
        /// designeritem element.
        /// </summary>
        public Point Position { get; set; }
        public DeviceMetaData Device { get; set; }
    }
    /// <summary>
    /// Class helper to support the import export task 
    /// </summary>
    internal class GroupItemMetaData
    {
        public string Name { get; set; }
        public GroupMode Mode { get; set; }
        public Point Position { get; set; }
        public Color GColor { get; set; }
        public ICollection<DeviceMetaData> Devices { get; set; }
        public ICollection<UIMetaData> UIs { get; set; }
        public GroupItemMetaData()
        {
            Devices = new List<DeviceMetaData>();
            UIs = new List<UIMetaData>();
        }
    }
    /// <summary>
    /// Class helper to support the import export task 
    /// </summary>
    internal struct DeviceMetaData
    {
        public string SerialNumber { get; set; }
        public Int32 Type { get; set; }
        public DeviceStatus Status { get; set; }
        /// <summary>
        /// Set only for loose designer devices; Read leaves it null for devices found inside
        /// groups.
        /// </summary>
        public System.IO.FileInfo Preset { get; set; }
        public Int32 ID { get; set; }
        /// <summary>
        /// Holds only the channels Save wrote, which are the disabled ones; Read leaves it null for
        /// loose designer devices.
        /// </summary>
        public List<ChannelMetaData> ChannelsSchema { get; set; }
    }
    /// <summary>
    /// Class to manage import/export operations 
    /// </summary>
    internal static class SpeakerDeckPresetProvider
    {
        /// <summary>
        /// Import the specific preset in the current session
        /// </summary>
        /// <param name="presetpath"></param>
        /// <returns></returns>
        internal static SpeakerDeckPresetInfo Import(string presetpath)
        {
            // A random name under the temp folder keeps concurrent or repeated imports from
            // reading each other's extracted files.
            var output = Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());
            Utilits.Decompress(presetpath, output);

            // Matches on the name without its extension, so any file called workspace is picked;
            // if none exists, null is passed on to Read.
            var inner = Directory.GetFiles(output).FirstOrDefault(x=>Path.GetFileNameWithoutExtension(x)=="workspace");
            return Read(inner);
        }
        /// <summary>
        /// Export the current session in a preset
        /// </summary>
        /// <param name="presetpath"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        internal async static Task<SpeakerDeckPresetResult> Export(string presetpath, IEnumerable<IDeckEntity> items)
        {
            // Save writes workspace.xml and every device preset file into this folder, so its
            // whole content becomes the archive.
            var tempOut = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            if (!Directory.Exists(tempOut))
                Directory.CreateDirectory(tempOut);

            var result = await Save(items, tempOut);

            // On failure nothing is compressed and the partial temp output is discarded, so an
            // existing file at presetpath is left as it was.
            if (result == SpeakerDeckPresetResult.Error)
            {
                if(Directory.Exists(tempOut))
                    Directory.Delete(tempOut,true);

                return SpeakerDeckPresetResult.Error;
            }
            else
            {
                // The temp folder is deleted only after compression, because the archive is built
                // from its files.
                Utilits.Compress(tempOut, presetpath);
                if (Directory.Exists(tempOut))
                    Directory.Delete(tempOut,true);

                return SpeakerDeckPresetResult.SuccesfullExported;
            }
        }
        /// <summary>
        /// Genrate the metada used in the import process
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        static SpeakerDeckPresetInfo Read(string filepath)
        {
            // Every value below is read by indexing [0] of a query result, so a missing attribute
            // fails the import instead of producing a default.
            XPathManager manager = new XPathManager(filepath);
            SpeakerDeckPresetInfo info = new SpeakerDeckPresetInfo();
            info.PresetName = Convert.ToString(manager.GetAllData("//workspace/@name")[0]);
            var date= Convert.ToString(manager.GetAllData("//workspace/@date")[0]);

            // Only device elements are collected here; label designer items written by Save have
            // no device child and are not read back.
            var designerListSN = manager.GetAllData("//device/@sn").ToList();

            for (int i = 0; i < designerListSN.Count; i++)
            {
                var sn = designerListSN[i] as String;

                var pos = new Point(Convert.ToDouble(Convert.ToString(manager.GetAllData("//device[@sn='" + sn + "']/../@x")[0])), Convert.ToDouble(Convert.ToString(manager.GetAllData("//device[@sn='" + sn + "']/../@y")[0])));
                var type = Convert.ToInt32(manager.GetAllData("//device[@sn='" + sn + "']/@type")[0]);
                var preset = Convert.ToString(manager.GetAllData("//device[@sn='" + sn + "']/preset/@src")[0]);
                var status = Convert.ToInt32(manager.GetAllData("//device[@sn='" + sn + "']/@status")[0]);
                var id = Convert.ToInt32(manager.GetAllData("//device[@sn='" + sn + "']/@id")[0]);
                // The src attribute is resolved against the folder holding workspace.xml, the same
                // folder where Save exported the device preset files.
                var file = GetPresetFile(Path.GetDirectoryName(filepath), preset);

                // Only the link state is restored from the file; SubState is forced to Ready and
                // IsBusy to false. If two devices share a serial number, every lookup keyed by sn
                // returns the first match's values.
                info.DesignerItems.Add(new DesignerItemMetaData()
                {
                    Position = pos,
                    Device = new DeviceMetaData()
                    {
                        Preset=file,
                        SerialNumber=sn,
                        Type=type,
                        Status=new DeviceStatus() { State =(DeviceLinkState)status,SubState=DeviceState.Ready,IsBusy=false},
                        ID=id
                    }
                });
            }

            // The loop index is used as the group id in every query, which works because Save
            // numbers groups 0, 1, 2 in writing order; three groups are found as ids "0", "1" and
            // "2".
            var groupListID = manager.GetAllData("//group/@id").ToList();
            for (int i = 0; i < groupListID.Count; i++)
            {
                // Like devices, the group position comes from the x and y of its parent
                // designeritem.
                var pos = new Point(Convert.ToDouble(Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/../@x")[0])), Convert.ToDouble(Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/../@y")[0])));
                string name = Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/@name")[0]);
                string Strmode = Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/@type")[0]);
                var countitem = manager.GetAllData("//group[@id='" + i + "']/item").ToList();

                // Mode is stored as the enum member name written by Mode.ToString(), so Enum.Parse
                // restores it; a name GroupMode does not define makes Enum.Parse throw.
                GroupItemMetaData group = new GroupItemMetaData
                {
                    Name = name,
                    Position = pos,
                    Mode = (GroupMode)Enum.Parse(typeof(GroupMode), Strmode), 
                };

                for (int j = 0; j < countitem.Count; j++)
                {

                    // XPath positions are 1-based, so item j is addressed as item[j+1]; for j = 0
                    // this is item[1].
                    var sn = Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/@sn")[0]);
                    var type = Convert.ToInt32(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/@type")[0]);
                    var status = Convert.ToInt32(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/@status")[0]);
                    var id = Convert.ToInt32(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/@id")[0]);
                    // The count comes from the descendant form channels//channel, while the
                    // lookups below address direct children channels/channel[h+1].
                    var enabledChannels = manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/channels//channel").ToList();
                    var tchannels = new List<ChannelMetaData>();
                    for (int h = 0; h < enabledChannels.Count; h++)
                    {
                        var element = new ChannelMetaData();
                        // The id read here is the channel's position in the device's channel list
                        // as Save counted it, not a running index of the saved entries.
                        var id2 = Convert.ToInt32(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/channels/channel[" + (h + 1) + "]/@id")[0]);
                        var name2 = Convert.ToString(manager.GetAllData("//group[@id='" + i + "']/item[" + (j + 1) + "]/channels/channel[" + (h + 1) + "]/@name")[0]);

                        element.Id = id2;
                        element.name=name2;

                        tchannels.Add(element);
                    }

                    // Group devices carry their channel schema but no preset file; only loose
                    // designer devices get a Preset.
                    group.Devices.Add(new DeviceMetaData() {
                        ID = id,
                        Status = new DeviceStatus() { State = (DeviceLinkState)status, SubState = DeviceState.Ready, IsBusy = false },
                        Type = type,
                        SerialNumber = sn,
                        ChannelsSchema=tchannels
                    });
                }

                info.GrouItems.Add(group);
            }

            return info;
        }
        /// <summary>
        /// Resolve a device preset file inside the workspace folder
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static FileInfo GetPresetFile(string folder, string name)
        {
            // Normalizing the folder and appending a trailing separator makes the prefix test
            // below exact; without the separator a sibling folder such as abc2 would pass a test
            // against abc.
            var baseDir = Path.GetFullPath(folder);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            // For folder C:\tmp\abc and name dev.pre this resolves to C:\tmp\abc\dev.pre and
            // passes; a name of ..\x resolves to C:\tmp\x, fails the prefix test and throws.
            var full = Path.GetFullPath(Path.Combine(baseDir, name));
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The device preset file is outside the workspace folder.");

            return new FileInfo(full);
        }
        /// <summary>
        /// Save all the sessions in the spedific path and create the .xml file
        /// </summary>
        /// <param name="desitems"></param>
        /// <param name="filepath"></param>
        /// <returns></returns>
        private async static Task<SpeakerDeckPresetResult> Save(IEnumerable<IDeckEntity> desitems, string filepath)
        {
            // Declared outside the try so the catch block can close a writer that was opened
            // before the failure.
            XmlTextWriter writer = null;
            try
            {
                string currentPresetName = String.Empty;

                // workspace.xml is the name Import looks for, matching on the part before the
                // extension.
                writer = new XmlTextWriter(filepath + "\\" + "workspace.xml", System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();

                writer.WriteStartElement("workspace");
                writer.WriteAttributeString("name", "NomeDelPreset");
                // The date is written day-month-year in the current culture's digits.
                writer.WriteAttributeString("date", DateTime.Now.ToString("dd-MM-yyyy"));
                writer.WriteAttributeString("fwver", "0");
                writer.WriteAttributeString("background", "background.jpg");

                // Counts groups only, giving each one the id that Read later uses to find it.
                int count = 0;
                foreach (var item in desitems)
                {
                    // Each entry is tested against three content kinds; content matching none of
                    // them is skipped and writes nothing.
                    GenericDeviceViewModel vmitem = item.Content as GenericDeviceViewModel;
                    var vmSubGroup = item.Content as IEntityGroup;
                    var vmLabel = item.Content as LabelViewModel;

                    if (vmLabel != null)
                    {
                        writer.WriteStartElement("designeritem");

                        writer.WriteAttributeString("x", item.X.ToString());
                        writer.WriteAttributeString("y", item.Y.ToString());

                        writer.WriteStartElement("label");
                        writer.WriteAttributeString("text", vmLabel.Label);
                        writer.WriteEndElement();

                        writer.WriteEndElement();

                    }

                    // A device is written as designeritem/device/preset: position on the outer
                    // element, identity and link state on device, and the name of its exported
                    // preset file on preset.
                    if (vmitem != null)
                    {
                        var model = vmitem.GetModel();

                        writer.WriteStartElement("designeritem");

                        writer.WriteAttributeString("x", item.X.ToString());
                        writer.WriteAttributeString("y", item.Y.ToString());

                        writer.WriteStartElement("device");
                        writer.WriteAttributeString("sn", model.SerialNumber);
                        writer.WriteAttributeString("type", model.Type.ToString());
                        writer.WriteAttributeString("status", ((Int32)model.Status.State).ToString());
                        writer.WriteAttributeString("id", model.ID.ToString());

                        /*here you need to run a request to obtain the IPresetManager associated to device tyoe*/
                        var request = new PresetFactoryRequest();
                        // The request asks the preset factory for the IPresetManager that handles
                        // this device type; the answer arrives through the callback, not as a
                        // return value.
                        request.Command = PresetFactoryAvailableCommand.GetPresetManagerCommand;
                        request.Parameters.Add(PresetFactoryAvailableParameters.Type, model.Type);
                        //the callback  to client
                        IPresetManager pmanagerCache = null;
                        // The callback is the only place that picks a new random preset file name
                        // and stores the manager used by the export below.
                        request.Parameters.Add(PresetFactoryAvailableParameters.FactorizedCallback, new Action<IPresetManager>((x) =>
                        {
                            currentPresetName = Path.GetRandomFileName();
                            pmanagerCache = x;
                        }));

                        // Errors from the factory are ignored here; if no manager reaches the
                        // callback, the export call below throws and the catch reports Error.
                        request.Parameters.Add(PresetFactoryAvailableParameters.ErrorCallback, new Action<Object>((x) => { }));

                        var pFactory = IoC.Get<IEventAggregator>();
                        pFactory.Publish(request);

                        // The manager writes the device preset next to workspace.xml under the
                        // random name, which is then recorded as src so Read can locate it.
                        await pmanagerCache.Export(filepath +"\\"+ currentPresetName, model, false);

                        writer.WriteStartElement("preset");
                        writer.WriteAttributeString("src", currentPresetName);
                        writer.WriteEndElement();

                        // Two closes end the device and designeritem elements opened above, in
                        // that order.
                        writer.WriteEndElement();
                        writer.WriteEndElement();

                    }
                    else if (vmSubGroup != null)
                    {
                        writer.WriteStartElement("designeritem");

                        writer.WriteAttributeString("x", item.X.ToString());
                        writer.WriteAttributeString("y", item.Y.ToString());

                        writer.WriteStartElement("group");

                        writer.WriteAttributeString("name", vmSubGroup.Name);
                        // The id is written before count is incremented, so the first group gets
                        // id "0".
                        writer.WriteAttributeString("id", count.ToString());
                        writer.WriteAttributeString("type", vmSubGroup.Mode.ToString());

                        count++;

                        // The foreach casts each group member to GenericDeviceViewModel, so a
                        // member of another type makes it throw and Save returns Error.
                        foreach (GenericDeviceViewModel deviceChannel in vmSubGroup)
                        {
                            // The object casts force a reference comparison, matching the wrapper
                            // whose Device is this exact view model instance.
                            Func<DeviceWrapperViewModel, bool> predicate = (x) => (object)x.Device == (object)deviceChannel;
                            var deviceVM = vmSubGroup.DevicesChannelsSchema.FirstOrDefault(predicate);

                            writer.WriteStartElement("item");

                            writer.WriteAttributeString("sn", deviceChannel.SerialNumber);
                            writer.WriteAttributeString("type", deviceChannel.Type.ToString());
                            writer.WriteAttributeString("status", ((Int32)deviceChannel.Status.State).ToString());
                            writer.WriteAttributeString("id", deviceChannel.ID.ToString());

                            writer.WriteStartElement("channels");

                            //iter the channel vmodel to identify unabailbale ones
                            int countch = 0;
                            // The channel loop dereferences deviceVM, so a group device with no
                            // matching wrapper throws and Save returns Error.
                            foreach (var channel in deviceVM.Channels)
                            {
                                // Only disabled channels are written; with channels enabled,
                                // disabled, disabled the saved ids are 1 and 2, because countch
                                // advances for every channel.
                                if (!channel.Channel.IsEnabled)
                                {
                                    writer.WriteStartElement("channel");
                                    writer.WriteAttributeString("name", channel.Name);
                                    writer.WriteAttributeString("id", countch.ToString());
                                    writer.WriteEndElement();;
                                }

                                countch++;
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }

                // Closes the root workspace element; Flush and Close then complete the file before
                // the temp folder is compressed by Export.
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();

                return SpeakerDeckPresetResult.SuccesfullExported;
            }
            catch
            {
                // Any exception in Save is turned into an Error result after closing the writer,
                // so callers never see the exception itself.
                if (writer != null)
                    writer.Close();
                return SpeakerDeckPresetResult.Error;
            }
        }
    }
}
