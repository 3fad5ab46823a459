/*
 * Wraps a SigmaChannelViewModel so a list can show and toggle its selection.
 */
#region

using Caliburn.Micro;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

#endregion

namespace MelviLix.Devices.RedLineV2.ViewModels
{
    public class ChannelWrapperViewModel : PropertyChangedBase
    {
        private bool m_IsSelected;

        public SigmaChannelViewModel Channel { get; set; }

        public string Name
        {
            get
            {
                // Reads through to Channel, so this throws if Channel is null.
                return Channel.Name;
            }
        }

        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
                // Raises a change notification on every set, even when the value is unchanged.
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public ChannelWrapperViewModel(SigmaChannelViewModel channel)
        {
            Channel = channel;
            m_IsSelected = false;
        }
    }
}
