/*
 * Groups channel wrappers under a named device for binding. Replacing Channels raises a change
 * notification, while Name and Device are plain fields whose setters raise none.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using MelviLix.Audio.Components.ViewModels;

namespace Core.Framework
{
    public class DeviceWrapperViewModel : PropertyChangedBase
    {
        private BindableCollection<ChannelWrapperViewModel> m_Channels;
        public BindableCollection<ChannelWrapperViewModel> Channels
        {
            get { return m_Channels; }
            set
            {
                m_Channels = value;
                NotifyOfPropertyChange(() => Channels);
            }
        }
        private GenericDeviceViewModel _Device;
        public GenericDeviceViewModel Device
        {
            get { return _Device; }
            set { _Device = value; }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public DeviceWrapperViewModel()
        {
            // The parameterless form starts with an empty collection and leaves Name and Device
            // null until they are set.
            Channels = new BindableCollection<ChannelWrapperViewModel>();
        }

        public DeviceWrapperViewModel(string name, IEnumerable<ChannelWrapperViewModel> channels, GenericDeviceViewModel dev)
        {
            Name = name;
            // Copies the given sequence into a new collection, so later changes to the source
            // sequence do not show in Channels.
            Channels = new BindableCollection<ChannelWrapperViewModel>(channels);
            Device = dev;
        }
    }
}
