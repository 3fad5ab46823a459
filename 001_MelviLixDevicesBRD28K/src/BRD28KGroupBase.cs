/*
 * Groups BRD28K device view models that share one firmware version and drives their input or
 * output channels from a single master channel. Devices join by TryAdd or by drag-and-drop. Each
 * change of Mode unlinks every channel, announces the freed schema and sets every member up again.
 * AssignSelectedChannelToGroup links selected channels to the master and unlinks deselected ones.
 * InitializeWhitSchema waits until every device is ready and then links a saved selection. Every
 * group subscribes to one event aggregator, publishes its channel schema after a change, and
 * updates its own schema from events sent by groups in the same mode.
 */
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MelviLix.Devices.BRD28K
{
    public partial class BRD28KGroupBase<T>:GenericGroupViewModel<T>, IHandle<GroupEvent> where T : BRD28KViewModelBase
    {
        /// <summary>
        /// Backs both Name and DisplayName, so setting either one changes both.
        /// </summary>
        string m_Name;
        bool m_CanAcceptItem;
        /// <summary>
        /// Master input channel that linked input channels follow; it is read only on the Input
        /// paths.
        /// </summary>
        SigmaChannelViewModel m_InputChannel;
        /// <summary>
        /// Master output channel; when a schema is applied in Output mode it is created on demand
        /// from the first selected channel.
        /// </summary>
        SigmaOutputChannelViewModel m_OutputChannel;
        IEventAggregator m_EventAggregator;
        /// <summary>
        /// Modes offered for selection; the constructor fills it with Input and Output.
        /// </summary>
        List<GroupMode> m_availableModes;


        public override GroupMode Mode
        {
            get
            {
                return base.Mode;
            }

            // The steps run in a fixed order. Linked channels are released through the current
            // Channel while the old mode still holds. Next the schema is published while it still
            // lists them, so other groups of the same mode can see the freed channels, and only
            // then is it cleared. After that the mode changes and every member device is set up
            // again. IsManaged drops to false because nothing is linked any more.
            set
            {
                UnlinkAll(false);
                this.RaiseGroupNotify();
                this.DevicesChannelsSchema.Clear();
                base.Mode = value;
                IsManaged = false;
                foreach (var item in this)
                    this.GroupDeviceHelper(item);
                NotifyOfPropertyChange(() => IsManaged);
                NotifyOfPropertyChange(() => Mode);
            }
        }

        /// <summary>
        /// The master currently driving linked channels, set to m_InputChannel or m_OutputChannel
        /// when channels get linked and null before that; code that unlinks through it casts it, so
        /// it must be set whenever any schema channel is linked.
        /// </summary>
        public object Channel { get; private set; }
        public override string DisplayName { get => this.m_Name; set => this.m_Name = value; }
        public override string Name => this.m_Name;
        /// <summary>
        /// Bindable drop flag; ItemDrop restores it to true after every drop.
        /// </summary>
        public bool CanAcceptItem
        {
            get
            {
                return this.m_CanAcceptItem;
            }
            set
            {
                m_CanAcceptItem = value;
                NotifyOfPropertyChange(() => CanAcceptItem);
            }
        }
        /// <summary>
        /// True while at least one schema channel is linked to the master; decides whether
        /// AssignSelectedChannelToGroup resets the master or copies it onto newly linked channels.
        /// </summary>
        public bool IsManaged { get; private set; }
        public bool CanAssignSelectedChannelToGroup { get; set; }
        public override List<GroupMode> AvailableModes { get => this.m_availableModes; set => this.m_availableModes = value; }

    

        /// <summary>
        /// Subscribing here means each group instance receives every published GroupEvent, its own
        /// included, which Handle then ignores.
        /// </summary>
        public BRD28KGroupBase()
        {
            this.CanAcceptItem = true;
            this.CanAssignSelectedChannelToGroup = true;
            this.IsManaged = false;
            m_EventAggregator = IoC.Get<IEventAggregator>();
            m_EventAggregator.Subscribe(this);
            this.m_availableModes = new List<GroupMode>();
            m_availableModes.Add(GroupMode.Input);
            m_availableModes.Add(GroupMode.Output);
        }

   
        /// <summary>
        /// An empty group accepts any device; otherwise the device's FirmVersion must equal that of
        /// the first member. Example: a group whose first member has version 3 rejects a version 4
        /// device.
        /// </summary>
        public override bool CanAdd(T value)
        {
            if(this.Count > 0)
            {
                if (value.FirmVersion == this[0].FirmVersion)
                    return true;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The device gets its channel setup and Count is re-announced only after a successful base
        /// add; a refused device leaves the group unchanged.
        /// </summary>
        public override bool TryAdd(T value)
        {
            if (base.TryAdd(value))
            {
                this.GroupDeviceHelper(value);
                NotifyOfPropertyChange(() => Count);
                return true;
            }
            return false;
        }

       

        /// <summary>
        /// Only the first data format offered is read, and a payload that is not a T is ignored.
        /// CanAcceptItem is set back to true either way, and the drop is marked handled.
        /// </summary>
        public void ItemDrop(object source, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            object item = e.Data.GetData(formats[0]);
            T conv = item as T;
            if (conv != null)
                this.TryAdd(conv);
            this.CanAcceptItem = true;
            e.Handled = true;
        }

        public void DragEnter(DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            object item = e.Data.GetData(formats[0]);

            // Leaving Handled false lets the routed drag event keep travelling to other handlers.
            e.Handled = false;
        }

        public void DragLeave(DragEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// The prompt depends on IsManaged: a first assignment resets the master, while a later one
        /// copies the master's settings onto the channels being added.
        /// </summary>
        public void AssignSelectedChannelToGroup()
        {
            string msg = string.Empty;
            if (!IsManaged)
                msg = "Selected channels will be reset to flat\n Are you sure ?";

            else
                msg = "The new channels will be aligned whit the group.";
            List<SigmaChannelViewModel> needToLink = new List<SigmaChannelViewModel>();
            List<SigmaChannelViewModel> needToUnlik = new List<SigmaChannelViewModel>();
            // Only the lists are built here; the enabled flags change once the user answers Yes.
            foreach (var item in this.DevicesChannelsSchema)
            {
                DeviceWrapperViewModel device = item;
                // Selected channels that are not linked go to needToLink, and linked channels that
                // are deselected go to needToUnlik. Channels already in the wanted state are
                // skipped, so an unchanged selection leaves both lists empty and shows the "Select
                // channel before" message.
                foreach (var chan in device.Channels.Where(x =>!x.IsSelected && ((SigmaChannelViewModel)x.Channel).IsLinked))
                {
                    needToUnlik.Add((SigmaChannelViewModel)chan.Channel);
                }
                foreach (var channel in device.Channels.Where(x => x.IsSelected && !((SigmaChannelViewModel)x.Channel).IsLinked))
                {
                    needToLink.Add((SigmaChannelViewModel)channel.Channel);
                }
            }
            if (needToLink.Count > 0 || needToUnlik.Count >0)
            {
                // Answering No leaves every channel, flag and the master untouched.
                if (MessageBox.Show(msg, "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    // Freed channels are re-enabled for direct editing, while newly linked ones
                    // are disabled so that only the master changes them.
                    foreach (var chan in needToUnlik)
                        chan.IsEnabled = true;
                    foreach (var chan in needToLink)
                        chan.IsEnabled = false;
                    if (this.Mode == GroupMode.Input)
                    {
                        foreach (var chan in needToUnlik)
                            m_InputChannel.Unlink(chan);
                        foreach (var chan in needToLink)
                            m_InputChannel.LinkWith(chan);
                        this.Channel = m_InputChannel;
                        // On a first assignment the master itself is reset: every filter is set to
                        // Flat and the volume to 0.
                        if (!IsManaged)
                        {
                            int index = 0;
                            foreach (var filt in m_InputChannel.Filters)
                            {
                                SigmaFilterViewModel sigmaFilter = (SigmaFilterViewModel)filt;
                                sigmaFilter.Type = (int)MelviLix.Audio.Components.FilterType.Flat;
                                index++;
                            }
                            m_InputChannel.ParamVolume.Value = 0;
                        }
                        else
                        {
                            // Later assignments copy the master's filter type, frequency, boost
                            // and Q onto each newly linked channel by position, then copy its
                            // volume. Each such channel needs no more filters than the master has,
                            // or the index runs past the master's array. Channels that were
                            // already linked are not touched.
                            foreach (var chan in needToLink)
                            {
                                int index = 0;
                                foreach (var filt in chan.Filters)
                                {
                                    SigmaFilterViewModel sigmaFilter = (SigmaFilterViewModel)filt;
                                    sigmaFilter.Type = m_InputChannel.Filters.ToArray()[index].Type;
                                    sigmaFilter.Freq = m_InputChannel.Filters.ToArray()[index].Freq;
                                    sigmaFilter.Boost = m_InputChannel.Filters.ToArray()[index].Boost;
                                    sigmaFilter.Q = m_InputChannel.Filters.ToArray()[index].Q;
                                    index++;
                                }
                                chan.ParamVolume.Value = m_InputChannel.ParamVolume.Value;
                            }
                        }
                    }
                    else
                    {
                        foreach (var chan in needToUnlik)
                            m_OutputChannel.Unlink(chan);
                        foreach (var chan in needToLink)
                            m_OutputChannel.LinkWith(chan);
                        this.Channel = m_OutputChannel;
                        // The output reset also sets polarity to 1.
                        if (!IsManaged)
                        {
                            foreach (var filt in m_OutputChannel.Filters)
                            {
                                SigmaFilterViewModel sigmaFilter = (SigmaFilterViewModel)filt;
                                sigmaFilter.Type = (int)MelviLix.Audio.Components.FilterType.Flat;
                            }
                            m_OutputChannel.ParamVolume.Value = 0;
                            m_OutputChannel.Polarity.Value = 1;
                        }
                        else
                        {
                            // The foreach cast requires every entry in needToLink to be an output
                            // channel when the group is in Output mode.
                            foreach (SigmaOutputChannelViewModel chan in needToLink)
                            {
                                int index = 0;
                                foreach (var filt in chan.Filters)
                                {
                                    SigmaFilterViewModel sigmaFilter = (SigmaFilterViewModel)filt;
                                    sigmaFilter.Type = m_OutputChannel.Filters.ToArray()[index].Type;
                                    sigmaFilter.Freq = m_OutputChannel.Filters.ToArray()[index].Freq;
                                    sigmaFilter.Boost = m_OutputChannel.Filters.ToArray()[index].Boost;
                                    sigmaFilter.Q = m_OutputChannel.Filters.ToArray()[index].Q;
                                    index++;
                                }
                                chan.ParamVolume.Value = m_OutputChannel.ParamVolume.Value;
                                chan.Polarity.Value = m_OutputChannel.Polarity.Value;
                            }
                        }
                    }
                    // IsManaged is recomputed by counting linked channels across the whole schema,
                    // so unlinking the last one ends management. Example: two devices with 0 and 2
                    // linked channels give num 2 and IsManaged true.
                    int num = 0;
                    foreach (var item in this.DevicesChannelsSchema)
                    {
                        DeviceWrapperViewModel device = item;
                        num += device.Channels.Where(x => ((SigmaChannelViewModel)x.Channel).IsLinked).Count();
                    }
                    if (num == 0)
                        IsManaged = false;
                    else
                        IsManaged = true;
                    NotifyOfPropertyChange(() => Channel);
                    NotifyOfPropertyChange(() => IsManaged);
                    // Publishing lets other groups of the same mode drop the channels just linked
                    // and take back the ones just freed.
                    this.RaiseGroupNotify();
                }
            }
            else
                MessageBox.Show("Select channel before", "K-Framework", MessageBoxButton.OK,MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// m_Name and DisplayName share one field, so the second assignment repeats the first; both
        /// property names are notified for bindings.
        /// </summary>
        public void SetGroupName(string name)
        {
            this.m_Name = name;
            this.DisplayName = name;
            NotifyOfPropertyChange(() => Name);
            NotifyOfPropertyChange(() => this.DisplayName);
        }


        public void RemoveDevice(DeviceWrapperViewModel deviceToRemove)
        {
            this.RemoveAndUnlinkHelper(deviceToRemove);
        }

        /// <summary>
        /// This public form also clears the schema, whereas the Mode setter calls the private form
        /// so the schema survives until it has been published.
        /// </summary>
        public void UnlinkAll()
        {
            this.UnlinkAll(true);
        }

        /// <summary>
        /// Deselects, re-enables and unlinks through the current Channel every linked channel in
        /// the schema.
        /// </summary>
        private void UnlinkAll(bool removeSchema)
        {
            foreach (var item in this.DevicesChannelsSchema)
            {
                DeviceWrapperViewModel deviceout = item;
                foreach (var chan in deviceout.Channels.Where(x => ((SigmaChannelViewModel)x.Channel).IsLinked))
                {
                    chan.IsSelected = false;
                    ((SigmaChannelViewModel)chan.Channel).IsEnabled = true;
                    ((SigmaChannelViewModel)this.Channel).Unlink((SigmaChannelViewModel)chan.Channel);
                }
            }
            if(removeSchema)
                this.DevicesChannelsSchema.Clear();
        }


        /// <summary>
        /// The bound i is captured before the loop, so removing this[0] on each pass empties the
        /// group even though Count shrinks; three members give three removals.
        /// </summary>
        public override void TryClose()
        {
            base.TryClose();
            this.UnlinkAll();
            for (int i = this.Count, j = 0; j < i; j++)
                this.Remove(this[0]);
        }

        #region "Event Aggregator handler"
        /// <summary>
        /// Events sent by this group or by a group in another mode are ignored. For each device
        /// found in both schemas (matched by DeviceWrapperComparer), linked channels that are not
        /// selected here are dropped from this group's wrapper. Channels the sender lists as
        /// unlinked are then added back as new wrappers if they are missing.
        /// </summary>
        public void Handle(GroupEvent message)
        {
            if(message.Parameters[GroupEventAvailableParameters.Sender] != this)
            {

                var sender = message.Parameters[GroupEventAvailableParameters.Sender] as IEntityGroup;
                if (sender.Mode == this.Mode)
                {
                    // The sender passes its live schema list, so it is copied before being
                    // compared.
                    List<DeviceWrapperViewModel> newSchema = new List<DeviceWrapperViewModel>(message.Parameters[GroupEventAvailableParameters.NewSchema] as IEnumerable<DeviceWrapperViewModel>);

                    var updateDevices = new List<DeviceWrapperViewModel>(newSchema.Intersect(this.DevicesChannelsSchema, DeviceWrapperComparer.Comparer));
                    List<ChannelWrapperViewModel> channelsToCheck;
                    foreach (var item in updateDevices)
                    {
                        var currentDevWrapper = this.DevicesChannelsSchema.FirstOrDefault(x => x.Device == item.Device);
                        channelsToCheck = new List<ChannelWrapperViewModel>(currentDevWrapper.Channels.Where(x => ((SigmaChannelViewModel)x.Channel).IsLinked));
                        currentDevWrapper.Channels.RemoveRange(channelsToCheck.Where(x => x.IsSelected == false));
                        var addLink = new List<ChannelWrapperViewModel>(item.Channels.Where(x => !((SigmaChannelViewModel)x.Channel).IsLinked));
                        addLink.ForEach(x =>
                        {
                            if (!currentDevWrapper.Channels.Contains(x,ChannelWrapperComparer.Default))
                                currentDevWrapper.Channels.Add(new ChannelWrapperViewModel(x.Channel));
                        });
                    }

                    foreach (var item in this.DevicesChannelsSchema)
                    {
                        // Every wrapper's channels are re-sorted with
                        // ChannelWrapperComparer.Default, and the collection is replaced, so
                        // restored channels take their place in the order.
                        List<ChannelWrapperViewModel> channels = new List<ChannelWrapperViewModel>(item.Channels.OrderBy(x => x, ChannelWrapperComparer.Default));
                        item.Channels = new BindableCollection<ChannelWrapperViewModel>(channels);
                    }
                }
            }         
        }
        #endregion

        /// <summary>
        /// Being async void, it returns to the caller at the first await, and the caller cannot
        /// observe completion or exceptions; the schema is applied only once every member is ready.
        /// </summary>
        public override async void InitializeWhitSchema(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode)
        {
            await WaitDeviceInitialized();
            
             InitializeWhitSchemaHelper(schema, mode);
            
        }

        #region "Utilities help methods"

        private void RemoveAndUnlinkHelper(DeviceWrapperViewModel deviceToRemove)
        {
            // Only the removed device's linked channels are unlinked and re-enabled. IsManaged is
            // cleared only when the group becomes empty, and both properties are re-announced
            // either way.
            foreach (var item in deviceToRemove.Channels.Where(x => ((SigmaChannelViewModel)x.Channel).IsLinked))
            {
                ((SigmaChannelViewModel)this.Channel).Unlink((SigmaChannelViewModel)item.Channel);
                ((SigmaChannelViewModel)item.Channel).IsEnabled = true;
            }
            if (this.DevicesChannelsSchema.Contains(deviceToRemove))
                this.DevicesChannelsSchema.Remove(deviceToRemove);
            base.Remove((T)deviceToRemove.Device);
            if (this.Count <= 0)
                this.IsManaged = false;
            NotifyOfPropertyChange(() => IsManaged);
            NotifyOfPropertyChange(() => Count);
        }

        /// <summary>
        /// Builds a fresh master input channel with one new filter for each filter of the template
        /// channel; only the count comes from the template, not its values. Each filter's callback
        /// sets a boost range of -15 to 6 and a Q range of 0.1 to 10, then frequency 1000 and boost
        /// 0. Q becomes 0.8 for high-pass and low-pass types and 1.41 for every other type.
        /// </summary>
        private void CreateInputMasterChannel(SigmaChannelViewModel channel)
        {
            List<SigmaFilterViewModel> filterlist = new List<SigmaFilterViewModel>();
            foreach (var item in channel.Filters)
            {
                filterlist.Add(new SigmaFilterViewModel((filt, type) =>
               {
                   var sigmaFilt = (SigmaFilterViewModel)filt;
                   sigmaFilt.ParamBoost.Minimum = -15;
                   sigmaFilt.ParamBoost.Maximum = 6;
                   sigmaFilt.ParamQ.Minimum = 0.1f;
                   sigmaFilt.ParamQ.Maximum = 10;
                   sigmaFilt.ParamFrequency.UpdateValue(1000);
                   sigmaFilt.ParamBoost.UpdateValue(0);
                   if (type == MelviLix.Audio.Components.FilterType.HighPass || type == MelviLix.Audio.Components.FilterType.LowPass)
                       sigmaFilt.ParamQ.UpdateValue(0.8f);
                   else
                       sigmaFilt.ParamQ.UpdateValue(1.41f);
               }));
            }
            m_InputChannel = new SigmaChannelViewModel(new SigmaParameterViewModel(), filterlist);
        }

        /// <summary>
        /// Same construction as the input master, but it builds a SigmaOutputChannelViewModel,
        /// which takes two fresh parameter view models.
        /// </summary>
        private void CreateOutputMasterChannel(SigmaOutputChannelViewModel channel)
        {
            List<SigmaFilterViewModel> filterlist = new List<SigmaFilterViewModel>();
            foreach (var item in channel.Filters)
            {
                filterlist.Add(new SigmaFilterViewModel((filt, type) =>
                {
                    var sigmaFilt = (SigmaFilterViewModel)filt;
                    sigmaFilt.ParamBoost.Minimum = -15;
                    sigmaFilt.ParamBoost.Maximum = 6;
                    sigmaFilt.ParamQ.Minimum = 0.1f;
                    sigmaFilt.ParamQ.Maximum = 10;
                    sigmaFilt.ParamFrequency.UpdateValue(1000);
                    sigmaFilt.ParamBoost.UpdateValue(0);
                    if (type == MelviLix.Audio.Components.FilterType.HighPass || type == MelviLix.Audio.Components.FilterType.LowPass)
                        sigmaFilt.ParamQ.UpdateValue(0.8f);
                    else
                        sigmaFilt.ParamQ.UpdateValue(1.41f);
                }));
            }
            m_OutputChannel = new SigmaOutputChannelViewModel(new SigmaParameterViewModel(), new SigmaParameterViewModel(), filterlist);
        }

        /// <summary>
        /// Setting Mode first runs the full mode-change sequence, so every member is set up again
        /// before its channels are looked up by index. Each schema device must be a group member
        /// and each key a valid channel index. The first pair enumerated seeds the master's filters
        /// and volume. Example: {A: {2}, B: {0, 1}} links A's channel 2 and B's channels 0 and 1,
        /// and when A comes first the master copies A's channel 2. IsManaged is then set true.
        /// </summary>
        private void InitializeWhitSchemaHelper(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode)
        {
            var isFirst = true;
            Mode = mode;
            switch (mode)
            {
                case GroupMode.Input:
                    List<SigmaChannelViewModel> items = new List<SigmaChannelViewModel>();
                    foreach (var keypairval in schema)
                    {
                        var devToLink = this.FirstOrDefault(x => x.Equals(keypairval.Key));
                        var currentDevWrapper = this.DevicesChannelsSchema.FirstOrDefault(x => x.Device == devToLink);
                        foreach (var indecies in keypairval.Value)
                        {
                            items.Add(devToLink.InputChannels[indecies.Key]);
                            currentDevWrapper.Channels[indecies.Key].IsSelected = true;
                            if (isFirst)
                            {
                                // m_InputChannel must already exist here.
                                for (int i = 0; i < m_InputChannel.Filters.Count(); i++)
                                {
                                    m_InputChannel.Filters[i].Type = devToLink.InputChannels[indecies.Key].Filters[i].Type;
                                    m_InputChannel.Filters[i].Freq = devToLink.InputChannels[indecies.Key].Filters[i].Freq;
                                    m_InputChannel.Filters[i].Boost = devToLink.InputChannels[indecies.Key].Filters[i].Boost;
                                    m_InputChannel.Filters[i].Q = devToLink.InputChannels[indecies.Key].Filters[i].Q;
                                }
                                m_InputChannel.Volume = devToLink.InputChannels[indecies.Key].Volume;
                                isFirst = false;
                            }

                        }

                    }

                    // Channels are disabled before they are linked, the same way
                    // AssignSelectedChannelToGroup does it, so that afterwards only the master
                    // edits them.
                    items.ForEach(x => x.IsEnabled = false);
                    items.ForEach(x => m_InputChannel.LinkWith(x));
                    this.Channel = m_InputChannel;
                    break;
                case GroupMode.Output:
                    List<SigmaOutputChannelViewModel> itemsout = new List<SigmaOutputChannelViewModel>();
                    foreach (var keypairval in schema)
                    {
                        var devToLink = this.FirstOrDefault(x => x.Equals(keypairval.Key));
                        var currentDevWrapper = this.DevicesChannelsSchema.FirstOrDefault(x => x.Device == devToLink);
                        foreach (var indecies in keypairval.Value)
                        {
                            itemsout.Add(devToLink.OutputChannels[indecies.Key]);
                            currentDevWrapper.Channels[indecies.Key].IsSelected = true;
                            if (isFirst)
                            {
                                // The master is built from the first selected channel only when it
                                // is absent, so an existing master keeps its filter count.
                                if (m_OutputChannel == null)
                                    CreateOutputMasterChannel(devToLink.OutputChannels[indecies.Key]);
                                for (int i = 0; i < m_OutputChannel.Filters.Count(); i++)
                                {
                                    m_OutputChannel.Filters[i].Type = devToLink.OutputChannels[indecies.Key].Filters[i].Type;
                                    m_OutputChannel.Filters[i].Freq = devToLink.OutputChannels[indecies.Key].Filters[i].Freq;
                                    m_OutputChannel.Filters[i].Boost = devToLink.OutputChannels[indecies.Key].Filters[i].Boost;
                                    m_OutputChannel.Filters[i].Q = devToLink.OutputChannels[indecies.Key].Filters[i].Q;
                                }
                                m_OutputChannel.Volume = devToLink.OutputChannels[indecies.Key].Volume;
                                m_OutputChannel.Polarity.Value = devToLink.OutputChannels[indecies.Key].Polarity.Value;
                                isFirst = false;
                            }

                        }

                    }
                    itemsout.ForEach(x => x.IsEnabled = false);
                    itemsout.ForEach(x => m_OutputChannel.LinkWith(x));
                    this.Channel = m_OutputChannel;
                    break;
            }

            IsManaged = true;
            NotifyOfPropertyChange(() => IsManaged);
            NotifyOfPropertyChange(() => Channel);
            NotifyOfPropertyChange(() => Mode);
        }

        /// <summary>
        /// The first step polls once per second on a worker thread and marshals the readiness check
        /// onto the UI thread; that check clears the captured wait flag once every member is ready.
        /// The second step then applies the schema.
        /// </summary>
        private IEnumerator<IResult> InitializeGroupCoroutine(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode)
        {

            yield return new GenericAsyncCoroutine(() =>
            {
                System.Action checkState = null;
                bool wait = true;
                while (wait)
                {
                    if(checkState == null)
                        checkState = new System.Action(() =>
                        {
                            if (this.All(x => {
                                if (((x.Status.State == DeviceLinkState.Online || x.Status.State == DeviceLinkState.Linked) && x.Status.SubState == DeviceState.Ready && x.Initialized == true))
                                    return true;
                                else return false;
                            }))
                                wait = false;
                        });
                    // The check is queued but not awaited, so the flag may only change on a later
                    // pass of the loop.
                    Caliburn.Micro.Execute.OnUIThreadAsync(checkState);
                    System.Threading.Thread.Sleep(1000);
                }
            }, true);
           
            yield return new GenericAsyncCoroutine(() =>
            {
                this.InitializeWhitSchemaHelper(schema, mode);
            });

        }

        /// <summary>
        /// Task-returning form of InitializeWhitSchema, so a caller can await completion and
        /// observe exceptions.
        /// </summary>
        private async Task InitializeGroupOperation(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode)
        {
            await WaitDeviceInitialized();
            this.InitializeWhitSchemaHelper(schema, mode);

        }

        /// <summary>
        /// Polls every 300 ms until every member is Online or Linked, has SubState Ready and is
        /// Initialized. There is no timeout, so it never completes while any device stays unready.
        /// An empty group satisfies All at once and finishes after a single delay.
        /// </summary>
        public async Task WaitDeviceInitialized()
        {
            var wait = true;
            
            using (AutoResetEvent wh = new AutoResetEvent(false))
            {
                while (wait)
                {
                    if (this.All(x => {
                        if(((x.Status.State == DeviceLinkState.Online || x.Status.State == DeviceLinkState.Linked) && x.Status.SubState == DeviceState.Ready && x.Initialized == true))
                            return true;
                        else return false;
                     }))
                        wait = false;

                    await Task.Delay(300);
                }
            }

        }
        #endregion

        #region "Event Aggregator publish methods"
        /// <summary>
        /// The event carries this group and a reference to its live DevicesChannelsSchema list
        /// rather than a copy; groups in the same mode update their own schema from it.
        /// </summary>
        private void RaiseGroupNotify()
        {
            GroupEvent eve = new GroupEvent();
            eve.Parameters.Add(GroupEventAvailableParameters.Sender, this);
            eve.Parameters.Add(GroupEventAvailableParameters.NewSchema, this.DevicesChannelsSchema);
            m_EventAggregator.Publish(eve);
        }
        #endregion
    }
}
