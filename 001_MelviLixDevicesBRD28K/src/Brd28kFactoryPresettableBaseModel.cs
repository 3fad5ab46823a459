/*
 * Drives a BRD28K-family device's factory presets over Karbus V2 requests. It counts and reads
 * preset headers, attributes and full presets, reads and writes per-output speaker configurations
 * and the K-pot configuration, and writes presets raw or from mapped info objects. Each request
 * method builds a request with KarbusRequestFactory.V2 and the device ID, then passes it to
 * StatusDependentCommandInvokerHelper together with one of the protected On... handlers. That
 * handler decodes the reply payload into an info object and raises the matching event. In demo
 * link state several handlers use fixed values instead of decoding, and the composite operations
 * chain these calls in a set order between Busy and Ready status changes.
 */
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Protocols.Zalsara;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using Core.Framework.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace MelviLix.Devices.BRD28K {

    /// <summary>
    /// Adds the factory preset commands to BRD28KBaseModel. Decoded results reach subscribers
    /// through the events below. Only ReadPresetHeader and ReadOutputConfiguration also return the
    /// decoded object; the other async methods return the helper's reply arguments.
    /// </summary>
    public abstract class Brd28kFactoryPresettableBaseModel : BRD28KBaseModel {

        /// <summary>
        /// Raised by OnReadFactoryOutputConfigurationCompleted after the decoded configuration has
        /// been stored in FactoryConfigurations.
        /// </summary>
        public event EventHandler<ReadFactoryPresetConfigurationCompletedEventArgs> PresetFactoryConfigurationReadComlpleted;

        /// <summary>
        /// Raised by OnReadKpotConfigCompleted with a decoded configuration, or with the default
        /// configuration in demo.
        /// </summary>
        public event EventHandler<ReadKpotConfigCompletedEventArgs> ReadKpotConfigCompleted;

        /// <summary>
        /// Raised once per header read, including each header read during
        /// ReadOnBoardFactoryPresetsHeaderOperation.
        /// </summary>
        public event EventHandler<ReadFactoryPresetHeaderCompletedEventArgs> PresetFactoryHeaderReadCompleted;

        /// <summary>
        /// Raised with the count reply unchanged; the polling in
        /// ReadOnBoardFactoryPresetsHeaderOperation can raise it up to 20 times in one call.
        /// </summary>
        public event EventHandler<GetValueCompleteddEventArgs<int>> GetPresetCountCompleted;

        public event EventHandler<EventArgs> OutputConfigurationWriteCompleted;


        public event EventHandler<EventArgs> OutputConfigurationLoadCompleted;

        public event EventHandler<EventArgs> WriteKpotConfigCompleted;

        /// <summary>
        /// Raised by OnReadPresetFactoryAttributeCompleted; ReadPresetAttribute itself returns only
        /// the raw reply.
        /// </summary>
        public event EventHandler<ReadFactoryPresetAttributeCompletedEventArgs> PresetFactoryAttributeReadCompleted;

        /// <summary>
        /// Raised for each raw preset write, so a bulk write raises it once per preset.
        /// </summary>
        public event EventHandler<EventArgs> WriteFactoryPresetCompleted;

        public event EventHandler<ReadFactoryPresetCompletedEventArgs> ReadFactoryPresetCompleted;

        /// <summary>
        /// Cache of decoded output configurations, filled by
        /// OnReadFactoryOutputConfigurationCompleted, which checks its Count before replacing or
        /// appending an entry.
        /// </summary>
        protected List<FactoryPresetUserConfigurationInfo> FactoryConfigurations { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public Brd28kFactoryPresettableBaseModel() {
            // Starts empty so the handler's Count check works before any configuration has been
            // read.
            FactoryConfigurations = new List<FactoryPresetUserConfigurationInfo>();
        }

        /// <summary>
        /// Writes the factory preset header.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <param name="header">The header.</param>
        public void WritePresetHeader(int presetid, FactoryPresetHeaderInfo header) {

            // Serialises the header into the same layout that FactoryPresetMapper uses for a full
            // preset's header, padded with the same 28-character filler string.
            var data = Utilits.StructureToByteArray<FactoryPresetHeaderMarshaller>(new FactoryPresetHeaderMarshaller() {
                Name = header.Name,
                Rev = header.Rev,
                Guid = header.Guid,
                Validity = header.Validity,
                ID = header.Id,
                DummyData = new string('a', 28)
            });


        }

        /// <summary>
        /// Gets the factory preset count.
        /// </summary>
        /// <returns></returns>
        public async Task<GetValueCompleteddEventArgs<int>> GetFactoryPresetCount() {
            GetValueCompleteddEventArgs<int> result = null;
            // The count reply goes to OnReadFactoryPresetCountCompleted, which raises
            // GetPresetCountCompleted; the third argument is a pre-built OK result holding a count
            // of 0.
            result = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsGetCount(ID), OnReadFactoryPresetCountCompleted, new GetValueCompleteddEventArgs<int>(KarbusProtocolManager.KARBUS_OK, Guid.Empty, 0));

            return result;

        }

        /// <summary>
        /// Reads the preset header.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <returns></returns>
        public async Task<ReadFactoryPresetHeaderCompletedEventArgs> ReadPresetHeader(int presetid) {
            ReadFactoryPresetHeaderCompletedEventArgs presetheaderToExport = null;
            // The decoded header is captured by the closure and returned, so the caller gets null
            // when the reply is not ExportFactoryPresetCompletedEventArgs. The id is narrowed to a
            // byte for the request.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsReadHeader(ID, (byte)presetid), (x) => {
                presetheaderToExport = OnReadFactoryPresetHeaderCompleted(x);
            }, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetid, new byte[0]));

            return presetheaderToExport;

        }

        /// <summary>
        /// Reads the output configuration.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <returns></returns>
        public async Task<ReadFactoryPresetConfigurationCompletedEventArgs> ReadOutputConfiguration(int presetid) {
            ReadFactoryPresetConfigurationCompletedEventArgs arg = null;
            // Ids of 4 and above are rejected with an exception before any request is built.
            if (presetid >= 4)
                throw new IndexOutOfRangeException("Preset ID out of range");

            // As with headers, the closure captures the decoded configuration. The handler also
            // stores it in FactoryConfigurations under the reply's id and clears the busy flag.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsReadConfiguration(ID, (byte)presetid), (x) => {
                arg = OnReadFactoryOutputConfigurationCompleted(x);
            }, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetid, new byte[0]));

            return arg;
        }

        /// <summary>
        /// Writes the preset configuration.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <param name="Configuration">The configuration.</param>
        /// <returns></returns>
        public async Task<EventArgs> WritePresetConfiguration(int presetid, FactoryPresetUserConfigurationInfo Configuration) {

            // Copies the seven configuration fields into the marshaller so they serialise to the
            // device byte layout; the reply is forwarded to OutputConfigurationWriteCompleted.
            var marschaller = new FactoryPresetUserConfigurationMarshaller();
            marschaller.Balancing = Configuration.Balancing;
            marschaller.PairWhitGuid = Configuration.PairWhitGuid;
            marschaller.PairWhitQuantity = Configuration.PairWhitQuantity;
            marschaller.Quantity = Configuration.Quantity;
            marschaller.SpeakerGuid = Configuration.SpeakerGuid;
            marschaller.SpeakerImpedance = Configuration.SpeakerImpedance;
            marschaller.SpeakerPresetId = Configuration.SpeakerPresetId;

           var payload = Utilits.StructureToByteArray<FactoryPresetUserConfigurationMarshaller>(marschaller);
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsWriteConfiguration(ID, (byte)presetid, payload), OnWriteOutputConfigurationCompleted, EventArgs.Empty);

            return ret;

        }

        /// <summary>
        /// Loads the preset configuration.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <returns></returns>
        public async Task<EventArgs> LoadPresetConfiguration(int presetid) {
            // Sends only the preset id and device ID; the reply is forwarded unchanged to
            // OutputConfigurationLoadCompleted.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsConfigurationLoad(ID, (byte)presetid), OnOutputConfigurationLoadedCompleted, EventArgs.Empty);

            return ret;
        }

        /// <summary>
        /// Reads the kpot configuration.
        /// </summary>
        /// <returns></returns>
        public async Task<ExportFactoryPresetCompletedEventArgs> ReadKpotConfig() {

            // The decoded K-pot configuration is delivered only through ReadKpotConfigCompleted;
            // this method returns the reply arguments themselves. The pre-built result here
            // carries a one-byte payload rather than an empty one.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.ReadKPotConfiguration(ID), OnReadKpotConfigCompleted, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 0, new byte[1]));
            return ret;
        }


        /// <summary>
        /// Reads the preset attribute.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <returns></returns>
        public async Task<ExportFactoryPresetCompletedEventArgs> ReadPresetAttribute(int presetid) {
            // The decoded attribute is delivered only through PresetFactoryAttributeReadCompleted.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsReadAttribute(ID, (byte)presetid), OnReadPresetFactoryAttributeCompleted, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetid, new byte[0]));

            return ret;
        }

        /// <summary>
        /// Reads the on board presets.
        /// </summary>
        /// <returns></returns>
        public async Task ReadOnBoardPresets() {
            // Awaits the header operation but discards its OK or error result.
            await ReadOnBoardFactoryPresetsHeaderOperation();
        }

        /// <summary>
        /// Writes the specified on board presset (0:3)
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <param name="preset">The preset.</param>
        /// <returns></returns>
        public async Task<EventArgs> WritePreset(int presetid, byte[] preset) {
            // Sends an already serialised preset, and the reply is forwarded to
            // WriteFactoryPresetCompleted. Callers that need the result code cast the returned
            // EventArgs to ExportFactoryPresetCompletedEventArgs, as both reload operations do.
            var ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsWrite(ID, (byte)presetid, preset), OnWritePresetFactoryCompleted, EventArgs.Empty);

            return ret;
        }

        /// <summary>
        /// Writes the factory preset.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <param name="preset">The preset.</param>
        /// <returns></returns>
        public async Task<SetParameterCompletedEventArgs> WriteFactoryPreset(int presetid, FactoryPresetInfo preset) {

            SetParameterCompletedEventArgs ret = null;

            // Maps the preset into its marshaller layout and serialises it. The bytes are then
            // written, and the header list reloaded, by WriteFactoryPresetAndReloadOperation.
            var data = FactoryPresetMapper(preset);
            var payload = Utilits.StructureToByteArray<FactoryPresetMarshaller>(data);
            var tmp = Utilits.ByteArrayToStructure<FactoryPresetMarshaller>(payload);

            ret = await WriteFactoryPresetAndReloadOperation(presetid, payload);

            return ret;
        }

        /// <summary>
        /// Writes the kpot configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        public async Task<ExportFactoryPresetCompletedEventArgs> WriteKpotConfig(KpotConfigurationInfo configuration) {

            ExportFactoryPresetCompletedEventArgs ret = null;

            // Min and Max are copied as they are. Each of the eight parameter slots gets its
            // enable flag as 0 or 1, the chosen K-pot as a byte, and its own index as ParameterId.
            var kpot = new KpotConfigurationMarshaller();
            kpot.Max = configuration.Max;
            kpot.Min = configuration.Min;
            kpot.Parameters = new KpotManagedParameterMarshaller[8];

            // Reads ManagedParameters at indexes 0 to 7, so the configuration must hold at least
            // eight entries. Example: if entry 3 is enabled, slot 3 gets IsEnable 1, the byte
            // value of its K-pot and ParameterId 3.
            for (int i = 0; i < 8; i++) {
                byte enable = configuration.ManagedParameters[i].IsEnable ? (byte)1 : (byte)0;
                kpot.Parameters[i].IsEnable = enable;
                kpot.Parameters[i].KpotId = (byte)configuration.ManagedParameters[i].SelectedKPot;
                kpot.Parameters[i].ParameterId = (byte)i;

            }

            // The whole serialised marshaller is the payload; unlike the preset commands, no
            // preset id is sent.
            var payload = Utilits.StructureToByteArray<KpotConfigurationMarshaller>(kpot);
            // The reply to the write raises WriteKpotConfigCompleted.
            ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.WriteKPotConfiguration(ID, payload), OnWriteKpotConfigCompleted, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 0, new byte[0]));

            return ret;
        }

        /// <summary>
        /// Reads the factory preset.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <returns></returns>
        public async Task<ExportFactoryPresetCompletedEventArgs> ReadFactoryPreset(int presetid) {

            ExportFactoryPresetCompletedEventArgs ret = null;

            // OnReadPresetFactoryCompleted decodes the reply into a FactoryPresetInfo and raises
            // it together with the raw payload.
            ret = await StatusDependentCommandInvokerHelper(KarbusRequestFactory.V2.PresetsRead(ID, (byte)presetid), OnReadPresetFactoryCompleted, new ExportFactoryPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 0, new byte[0]));

            return ret;
        }

        /// <summary>
        /// Reads the currents preset header and payload.
        /// </summary>
        /// <returns></returns>
        public async Task ReadCurrentOuptuConfigurationPresetHeaderAndPayLoadOperation(int configurationID) {

            // The output configuration has to be read first because its SpeakerPresetId picks the
            // preset whose header and attribute are read next.
            var ret = await ReadOutputConfiguration(configurationID);
            var outputconf = ret.Configuration;

            await ReadPresetHeader(outputconf.SpeakerPresetId);

            await ReadPresetAttribute(outputconf.SpeakerPresetId);
        }

        /// <summary>
        /// Reads the on board factory presets header operation.
        /// </summary>
        /// <returns></returns>
        protected async Task<SetParameterCompletedEventArgs> ReadOnBoardFactoryPresetsHeaderOperation() {
            SetParameterCompletedEventArgs ret = null;

            GetValueCompleteddEventArgs<int> presetcountRet = null;
            // Polls the preset count up to 20 times and stops at the first non-zero value. If all
            // 20 replies report 0, the header loop below does not run and the operation still
            // returns OK.
            for (int i = 0; i < 20; i++) {
                presetcountRet = await GetFactoryPresetCount();
                if (presetcountRet.Value != 0)
                    break;

            }

            // Reads headers 0 to count-1 in order, and each read raises
            // PresetFactoryHeaderReadCompleted. The first header whose result is not OK ends the
            // loop with KARBUS_ERROR, so later headers are not read.
            for (int i = 0; i < presetcountRet.Value; i++) {
                var retPreset = await ReadPresetHeader(i);
                if (retPreset.Result != KarbusProtocolManager.KARBUS_OK) {
                    ret = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
                    return ret;
                }
            }

            ret = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
            return ret;
        }


        /// <summary>
        /// Writes the factory preset and reload operation.
        /// </summary>
        /// <param name="presetid">The presetid.</param>
        /// <param name="preset">The preset.</param>
        /// <returns></returns>
        protected async Task<SetParameterCompletedEventArgs> WriteFactoryPresetAndReloadOperation(int presetid, byte[] preset) {
            SetParameterCompletedEventArgs ret = null;


            // Busy covers both the write and the header reload; Ready is set only after both have
            // finished.
            ChangeStatus(DeviceState.Busy);
            // The as cast leaves chck null when the reply is not
            // ExportFactoryPresetCompletedEventArgs, and then only the reload result counts.
            // Example: write OK and reload ERROR gives ERROR; write ERROR and reload OK also gives
            // ERROR.
            var chck = await WritePreset(presetid, preset) as ExportFactoryPresetCompletedEventArgs;
            // Re-reading every header lets PresetFactoryHeaderReadCompleted subscribers see the
            // header just written.
            var reload = await ReadOnBoardFactoryPresetsHeaderOperation();
            ChangeStatus(DeviceState.Ready);
            // A rejected write or a failed reload is reported; in demo the write has no result.
            ret = new SetParameterCompletedEventArgs(chck != null && chck.Result != KarbusProtocolManager.KARBUS_OK ? KarbusProtocolManager.KARBUS_ERROR : reload.Result);

            return ret;

        }

        /// <summary>
        /// Writes the factory presets and reload all operation.
        /// </summary>
        /// <param name="presets">The presets.</param>
        /// <returns></returns>
        public async Task<SetParameterCompletedEventArgs> WriteFactoryPresetsAndReloadAllOperation(IEnumerable<FactoryPresetInfo> presets) {
            SetParameterCompletedEventArgs ret = null;
            // Busy is set once for the whole batch and cleared only after the reboot and reload.
            ChangeStatus(DeviceState.Busy);
            var result = KarbusProtocolManager.KARBUS_OK;
            // Each preset is written to the id in its own header, not to its position in the
            // sequence. A rejected write marks the batch as failed, but the remaining presets are
            // still written.
            foreach (var preset in presets) {

                var pres = FactoryPresetMapper(preset);
                var paylaod = Utilits.StructureToByteArray<FactoryPresetMarshaller>(pres);
                var written = await WritePreset(pres.Header.ID, paylaod) as ExportFactoryPresetCompletedEventArgs;
                if (written != null && written.Result != KarbusProtocolManager.KARBUS_OK)
                    result = KarbusProtocolManager.KARBUS_ERROR;
            }

            // The device is rebooted after all writes and before the headers are read back. An
            // empty sequence still reboots and reloads.
            await Reboot(RebootMode.Reboot);
            var reload = await ReadOnBoardFactoryPresetsHeaderOperation();
            // Example: with three presets and the second rejected, the result is KARBUS_ERROR even
            // when the reload succeeds. When all three are accepted, the reload result is
            // returned.
            ChangeStatus(DeviceState.Ready);
            // Any rejected write or a failed reload is reported.
            ret = new SetParameterCompletedEventArgs(result != KarbusProtocolManager.KARBUS_OK ? result : reload.Result);
            return ret;

        }


        #region Protected Voids 

        /// <summary>
        /// Called when [write kpot configuration completed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnWriteKpotConfigCompleted(EventArgs e) {
            // Forwards the write reply unchanged to WriteKpotConfigCompleted.
            OnRaisingEvent(e, WriteKpotConfigCompleted);
        }

        /// <summary>
        /// Called when [read kpot configuration completed].
        /// </summary>
        /// <param name="e">The <see cref="ExportFactoryPresetCompletedEventArgs">ExportFactoryPresetCompletedEventArgs</see> instance containing the event data.</param>
        protected virtual void OnReadKpotConfigCompleted(EventArgs e) {

            // Replies of any other EventArgs type raise nothing.
            if (e is ExportFactoryPresetCompletedEventArgs) {
                var ev = e as ExportFactoryPresetCompletedEventArgs;
                KpotConfigurationInfo conf;

                // In demo the payload is ignored and a default configuration is raised: Max -90,
                // Min 0, and the first four managed parameters disabled on Kpot1.
                if (Status.State == DeviceLinkState.Demo) {
                    conf = new KpotConfigurationInfo();
                    /// Assign default value
                    conf.Max = -90f;
                    conf.Min = 0;

                    for (int i = 0; i < 4; i++) {
                        conf.ManagedParameters[i].IsEnable = false;
                        conf.ManagedParameters[i].SelectedKPot = KPots.Kpot1;
                    }

                    ReadKpotConfigCompletedEventArgs arg = new ReadKpotConfigCompletedEventArgs(ev.Result, Guid.Empty, conf);
                    OnRaisingEvent(arg, ReadKpotConfigCompleted);
                } else {

                    // In every other state the payload is decoded and each parameter slot in it is
                    // copied, so ManagedParameters must hold at least as many entries as the
                    // decoded array. A non-zero enable byte means enabled, and the K-pot byte is
                    // cast directly to KPots.
                    var pload = Utilits.ByteArrayToStructure<KpotConfigurationMarshaller>(ev.PayLoad.ToArray());

                    conf = new KpotConfigurationInfo();
                    conf.Max = pload.Max;
                    conf.Min = pload.Min;
                    for (int i = 0; i < pload.Parameters.Count(); i++) {
                        conf.ManagedParameters[i].IsEnable = (pload.Parameters[i].IsEnable == 0) ? false : true;
                        conf.ManagedParameters[i].SelectedKPot = (KPots)pload.Parameters[i].KpotId;
                    }
                    ReadKpotConfigCompletedEventArgs arg = new ReadKpotConfigCompletedEventArgs(ev.Result, Guid.Empty, conf);

                    OnRaisingEvent(arg, ReadKpotConfigCompleted);
                }


            }


        }

        /// <summary>
        /// Called when [read factory preset header completed].
        /// </summary>
        protected virtual ReadFactoryPresetHeaderCompletedEventArgs OnReadFactoryPresetHeaderCompleted(EventArgs e) {

            // Returns the header args so that ReadPresetHeader can hand them back; any other reply
            // type returns null and raises nothing.
            if (e is ExportFactoryPresetCompletedEventArgs) {
                var ev = e as ExportFactoryPresetCompletedEventArgs;
                var headerinfo = new FactoryPresetHeaderInfo();

                // Only Online decodes the payload. Demo gets a placeholder named DummyPreset with
                // zero values, and any other state leaves the header at its defaults but still
                // raises the event with the reply's result.
                if (Status.State == DeviceLinkState.Online) {
                    var payload = Utilits.ByteArrayToStructure<FactoryPresetHeaderMarshaller>(ev.PayLoad.ToArray());
                    headerinfo.Name = payload.Name;
                    headerinfo.Guid = payload.Guid;
                    headerinfo.Rev = payload.Rev;
                    headerinfo.Id = payload.ID;
                    headerinfo.Validity = payload.Validity;
                } else if (Status.State == DeviceLinkState.Demo) {
                    headerinfo.Name = "DummyPreset";
                    headerinfo.Guid = 0;
                    headerinfo.Rev = 0;
                    headerinfo.Id = 0;
                    headerinfo.Validity = 0;
                }
                ReadFactoryPresetHeaderCompletedEventArgs packet = new ReadFactoryPresetHeaderCompletedEventArgs(ev.Result, Guid.Empty, headerinfo);

                // Logs the guid, id and name of every header handled, including demo placeholders.
                m_Log.Debug("FactoryPreset  GUID :{0}  ID: {1} NAME: {2}", headerinfo.Guid, headerinfo.Id, headerinfo.Name);
                OnRaisingEvent(packet, PresetFactoryHeaderReadCompleted);
                return packet;
            }

            return null;

        }

        /// <summary>
        /// Called when [read factory preset count completed].
        /// </summary>
        protected virtual void OnReadFactoryPresetCountCompleted(EventArgs e) {
            // Only int-valued replies are forwarded to GetPresetCountCompleted.
            if (e is GetValueCompleteddEventArgs<int>) {
                var ev = e as GetValueCompleteddEventArgs<int>;

                OnRaisingEvent(ev, GetPresetCountCompleted);
            }
        }

        /// <summary>
        /// Called when [read factory output configuration completed].
        /// </summary>
        /// <param name="e">The <see cref="ExportFactoryPresetCompletedEventArgs">ExportFactoryPresetCompletedEventArgs</see> instance containing the event data.</param>
        protected virtual ReadFactoryPresetConfigurationCompletedEventArgs OnReadFactoryOutputConfigurationCompleted(EventArgs e) {
            if (e is ExportFactoryPresetCompletedEventArgs) {
                var ev = e as ExportFactoryPresetCompletedEventArgs;
                // Clears the busy flag and pushes the status before decoding, so the status
                // changes even when the reply holds an error result.
                Status.IsBusy = false;
                ChangeStatus(Status);

                // Decodes the payload, or returns a fixed demo configuration in demo state.
                var serializedConf = ConvertConfigurationHelper(ev.PayLoad.ToArray());

                // Replaces the cached entry when the reply id falls inside the list, and appends
                // otherwise. Example: with two entries, id 1 overwrites index 1, while id 3 is
                // appended at index 2.
                if (FactoryConfigurations.Count > ev.Id)
                    FactoryConfigurations[ev.Id] = serializedConf;
                else
                    FactoryConfigurations.Add(serializedConf);

                var arg = new ReadFactoryPresetConfigurationCompletedEventArgs(ev.Result, Guid.Empty, serializedConf, ev.Id);
                OnRaisingEvent(arg, PresetFactoryConfigurationReadComlpleted);
                return arg;
            }
            return null;
        }

        /// <summary>
        /// Called when [factory output configuration completed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnWriteOutputConfigurationCompleted(EventArgs e) {

            // Forwards the write reply unchanged.
            OnRaisingEvent(e, this.OutputConfigurationWriteCompleted);
        }

        /// <summary>
        /// Called when [output configuration loaded completed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnOutputConfigurationLoadedCompleted(EventArgs e) {
            // Forwards the load reply unchanged.
            OnRaisingEvent(e, this.OutputConfigurationLoadCompleted);
        }

        /// <summary>
        /// Called when [read preset factory attribute completed].
        /// </summary>
        /// <param name="e">The <see cref="ExportFactoryPresetCompletedEventArgs">ExportFactoryPresetCompletedEventArgs</see> instance containing the event data.</param>
        protected virtual void OnReadPresetFactoryAttributeCompleted(EventArgs e) {
            // The attribute payload is decoded in every link state, demo included.
            if (e is ExportFactoryPresetCompletedEventArgs) {

                var ev = e as ExportFactoryPresetCompletedEventArgs;

                var marshaller = Utilits.ByteArrayToStructure<FactoryPresetAttributeMarshaller>(ev.PayLoad.ToArray());

                var serializedAtt = new FactoryPresetAttributeInfo();
                serializedAtt.AdjustamentFactor = marshaller.AdjustamentFactor;
                serializedAtt.ImpHi = marshaller.ImpHi;
                serializedAtt.ImpLow = marshaller.ImpLow;
                serializedAtt.Pf = marshaller.Pf;
                serializedAtt.Pow = marshaller.Pow;
                serializedAtt.Sensibility = serializedAtt.Sensibility;
                serializedAtt.Type = marshaller.Type;
                serializedAtt.Sensibility = marshaller.Sensibility;
                serializedAtt.DummyData = marshaller.DummyData;


                var arg = new ReadFactoryPresetAttributeCompletedEventArgs(0, Guid.Empty, serializedAtt);
                OnRaisingEvent(arg, PresetFactoryAttributeReadCompleted);

            }
        }

        /// <summary>
        /// Called when [write preset factory completed].
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnWritePresetFactoryCompleted(EventArgs e) {
            // Forwards the raw write reply unchanged.
            OnRaisingEvent(e, WriteFactoryPresetCompleted);
        }

        /// <summary>
        /// Called when [read preset factory completed].
        /// </summary>
        /// <param name="e">The <see cref="ExportFactoryPresetCompletedEventArgs">ExportFactoryPresetCompletedEventArgs</see> instance containing the event data.</param>
        protected virtual void OnReadPresetFactoryCompleted(EventArgs e) {
            if (e is ExportFactoryPresetCompletedEventArgs) {

                var ev = e as ExportFactoryPresetCompletedEventArgs;
                // Decodes the full preset marshaller and copies the header, attribute, filters,
                // both compressors, delay, phase and volume into a FactoryPresetInfo.
                var pload = Utilits.ByteArrayToStructure<FactoryPresetMarshaller>(ev.PayLoad.ToArray());


                var factorypreset = new FactoryPresetInfo();
                factorypreset.Header.Name = pload.Header.Name;
                factorypreset.Header.Rev = pload.Header.Rev;
                factorypreset.Header.Guid = pload.Header.Guid;
                factorypreset.Header.Id = pload.Header.ID;


                factorypreset.Attribute.AdjustamentFactor = pload.Attribute.AdjustamentFactor;
                factorypreset.Attribute.ImpHi = pload.Attribute.ImpHi;
                factorypreset.Attribute.ImpLow = pload.Attribute.ImpLow;
                factorypreset.Attribute.Pf = pload.Attribute.Pf;
                factorypreset.Attribute.Pow = pload.Attribute.Pow;
                factorypreset.Attribute.Sensibility = pload.Attribute.Sensibility;
                factorypreset.Attribute.Type = pload.Attribute.Type;


                factorypreset.Data.Filters = new List<Filter>();


                // Creates one Filter per marshalled slot. Type codes 0 to 6 map back to the same
                // FilterType values that FactoryPresetMapper encodes, and any other code falls
                // back to PEQ.
                for (int i = 0; i < pload.PayLoad.Filters.Count(); i++) {

                    Filter fltr = new Filter();

                    fltr.Frequency = pload.PayLoad.Filters[i].Frequency;
                    fltr.Boost = pload.PayLoad.Filters[i].Boost;
                    fltr.Q = pload.PayLoad.Filters[i].Q;
                    var type = FilterType.PEQ;
                    switch (pload.PayLoad.Filters[i].Type) {
                        case 0:
                            type = FilterType.PEQ;
                            break;
                        case 1:
                            type = FilterType.LOWSHELF;
                            break;
                        case 2:
                            type = FilterType.HIGHSHELF;
                            break;
                        case 3:
                            type = FilterType.FIRSTORDERHIGHPASS;
                            break;
                        case 4:
                            type = FilterType.FIRSTORDERLOWPASS;
                            break;
                        case 5:
                            type = FilterType.ECP;
                            break;
                        case 6:
                            type = FilterType.ALLPASS;
                            break;
                    }
                    fltr.Type = type;
                    factorypreset.Data.Filters.Add(fltr);
                }

                factorypreset.Data.RmsComp.Curve = pload.PayLoad.CompRms.CurveId;
                factorypreset.Data.RmsComp.Decay = pload.PayLoad.CompRms.Decay;
                factorypreset.Data.RmsComp.Hold = pload.PayLoad.CompRms.Hold;
                factorypreset.Data.RmsComp.RMSTc = pload.PayLoad.CompRms.RmsTc;


                factorypreset.Data.PeakComp.Curve = pload.PayLoad.CompPk.CurveId;
                factorypreset.Data.PeakComp.Decay = pload.PayLoad.CompPk.Decay;
                factorypreset.Data.PeakComp.Hold = pload.PayLoad.CompPk.Hold;

                factorypreset.Data.Delay = pload.PayLoad.Delay;
                factorypreset.Data.Phase = pload.PayLoad.Phase;
                factorypreset.Data.Volume = pload.PayLoad.Volume;

                // Passes the raw payload along with the decoded preset.
                ReadFactoryPresetCompletedEventArgs arg = new ReadFactoryPresetCompletedEventArgs(ev.Result, factorypreset, ev.PayLoad);
                OnRaisingEvent(arg, ReadFactoryPresetCompleted);
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// In every state but demo, the payload is decoded field by field. Demo returns a fixed
        /// configuration: quantity 1, speaker guid 1, impedance 4, preset id 1, and zero pairing
        /// and balancing.
        /// </summary>
        private FactoryPresetUserConfigurationInfo ConvertConfigurationHelper(byte[] payload) {
            FactoryPresetUserConfigurationInfo serializedConf = new FactoryPresetUserConfigurationInfo();
            if (Status.State != DeviceLinkState.Demo) {
                var result = Utilits.ByteArrayToStructure<FactoryPresetUserConfigurationMarshaller>(payload);
                serializedConf.Balancing = result.Balancing;
                serializedConf.PairWhitGuid = result.PairWhitGuid;
                serializedConf.PairWhitQuantity = result.PairWhitQuantity;
                serializedConf.Quantity = result.Quantity;
                serializedConf.SpeakerGuid = result.SpeakerGuid;
                serializedConf.SpeakerImpedance = result.SpeakerImpedance;
                serializedConf.SpeakerPresetId = result.SpeakerPresetId;
            } else {
                serializedConf.Balancing = 0;
                serializedConf.PairWhitGuid = 0;
                serializedConf.PairWhitQuantity = 0;
                serializedConf.Quantity = 1;
                serializedConf.SpeakerGuid = 1;
                serializedConf.SpeakerImpedance = 4;
                serializedConf.SpeakerPresetId = 1;
            }
            return serializedConf;
        }

        /// <summary>
        /// Builds the marshaller for a whole preset. The header and attribute are padded with
        /// filler strings of 28 and 52 'a' characters, and the payload holds ten filter slots, both
        /// compressors and the scalar settings.
        /// </summary>
        private FactoryPresetMarshaller FactoryPresetMapper(FactoryPresetInfo preset) {


            var preset_ = new FactoryPresetMarshaller() {
                Header = new FactoryPresetHeaderMarshaller() {
                    Name = preset.Header.Name,
                    Rev = preset.Header.Rev,
                    Guid = preset.Header.Guid,
                    Validity = preset.Header.Validity,
                    ID = preset.Header.Id,
                    DummyData = new string('a', 28)
                },
                Attribute = new FactoryPresetAttributeMarshaller() {
                    AdjustamentFactor = preset.Attribute.AdjustamentFactor,
                    ImpHi = preset.Attribute.ImpHi,
                    ImpLow = preset.Attribute.ImpLow,
                    Pf = preset.Attribute.Pf,
                    Pow = preset.Attribute.Pow,
                    Sensibility = preset.Attribute.Sensibility,
                    Type = preset.Attribute.Type,
                    DummyData = new string('a', 52)
                },
                PayLoad = new FactoryPresetPayLoadMarshaller() {
                    Filters = new FilterMarshaller[10],
                    CompRms = new CompRmsMarshaller() {
                        CurveId = preset.Data.RmsComp.Curve,
                        Decay = preset.Data.RmsComp.Decay,
                        Hold = preset.Data.RmsComp.Hold,
                        RmsTc = preset.Data.RmsComp.RMSTc
                    },
                    CompPk = new CompPkMarshaller() {
                        CurveId = preset.Data.PeakComp.Curve,
                        Decay = preset.Data.PeakComp.Decay,
                        Hold = preset.Data.PeakComp.Hold
                    },
                    Delay = preset.Data.Delay,
                    Phase = preset.Data.Phase,
                    Volume = preset.Data.Volume
                }
            };


            ///
            /// Assign marshalled filters
            ///
            for (int i = 0; i < preset_.PayLoad.Filters.Count(); i++) {
                // Reads Data.Filters at indexes 0 to 9, so the preset must hold at least ten
                // filters; any entries after the tenth are not written.
                preset_.PayLoad.Filters[i].Frequency = preset.Data.Filters[i].Frequency;
                preset_.PayLoad.Filters[i].Boost = preset.Data.Filters[i].Boost;
                preset_.PayLoad.Filters[i].Q = preset.Data.Filters[i].Q;
                // Codes 0 to 6 mirror the decoding in OnReadPresetFactoryCompleted. A type not
                // listed in the switch stays 255, which that decoder reads back as PEQ.
                byte type = 255;
                switch (preset.Data.Filters[i].Type) {
                    ///PEQ
                    case FilterType.PEQ:
                        type = 0;
                        break;
                    ///
                    /// LOW SHELF
                    /// 
                    case FilterType.LOWSHELF:
                        type = 1;
                        break;
                    ///
                    /// High Shelf
                    /// 
                    case FilterType.HIGHSHELF:
                        type = 2;
                        break;
                    ///
                    /// First order HighPass
                    /// 
                    case FilterType.FIRSTORDERHIGHPASS:
                        type = 3;
                        break;
                    ///
                    /// First order Lowpass
                    /// 
                    case FilterType.FIRSTORDERLOWPASS:
                        type = 4;
                        break;
                    ///
                    /// Electro-Acoustic Aberrations Correction
                    ///
                    case FilterType.ECP:
                        type = 5;
                        break;
                    case FilterType.ALLPASS:
                        type = 6;
                        break;
                    default:
                        break;
                }
                preset_.PayLoad.Filters[i].Type = type;
            }

            return preset_;

        }

        #endregion


    }



}
