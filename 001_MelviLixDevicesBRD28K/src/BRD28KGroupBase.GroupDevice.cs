using System.Linq;
using Core.Framework;
using Core.Framework.Services;

namespace MelviLix.Devices.BRD28K
{
    public partial class BRD28KGroupBase<T>
    {
        /// <summary>
        /// Lists the device's channels of the group's mode (outputs in Output mode, inputs
        /// otherwise) in the schema, in channel order, so they can be selected and linked. The
        /// mode's master channel is made from the first channel of the first device that has one.
        /// </summary>
        private void GroupDeviceHelper(T device)
        {
            if (this.Mode == GroupMode.Output)
            {
                if (m_OutputChannel == null && device.OutputChannels.Count > 0)
                    CreateOutputMasterChannel(device.OutputChannels[0]);
                this.DevicesChannelsSchema.Add(new DeviceWrapperViewModel(device.Name,
                    device.OutputChannels.Select(x => new ChannelWrapperViewModel(x)), device));
            }
            else
            {
                if (m_InputChannel == null && device.InputChannels.Count > 0)
                    CreateInputMasterChannel(device.InputChannels[0]);
                this.DevicesChannelsSchema.Add(new DeviceWrapperViewModel(device.Name,
                    device.InputChannels.Select(x => new ChannelWrapperViewModel(x)), device));
            }
        }
    }
}
