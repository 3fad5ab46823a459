/*
 * Bundles a PELRITOViewModel with a display name and a bindable list of channel wrappers.
 */
#region

using System.Collections.Generic;
using Caliburn.Micro;

#endregion

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    public class DeviceWrapperViewModel : PropertyChangedBase
    {
        public PELRITOViewModel Device { get; set; }

        public BindableCollection<ChannelWrapperViewModel> Channels { get; private set; }

        public string Name { get; set; }

        public DeviceWrapperViewModel()
        {
            // Leaves Device and Name null and Channels empty.
            Channels = new BindableCollection<ChannelWrapperViewModel>();
        }

        public DeviceWrapperViewModel(string name, IEnumerable<ChannelWrapperViewModel> channels, PELRITOViewModel dev)
        {
            Name = name;
            // The given sequence is copied into a new collection, so later changes to the source
            // are not reflected here.
            Channels = new BindableCollection<ChannelWrapperViewModel>(channels);
            Device = dev;
        }
    }
}
