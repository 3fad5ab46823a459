/*
 * Wraps a ChannelViewModel for selection lists. Name reads through to the wrapped channel, and
 * IsSelected is stored here and raises a change notification on every set, so bound views update.
 */
using Caliburn.Micro;
using MelviLix.Audio.Components.ViewModels;
using System.Windows;

namespace Core.Framework
{
    public class ChannelWrapperViewModel : PropertyChangedBase
    {
        private bool m_IsSelected;

        private ChannelViewModel _Channel;
        public ChannelViewModel Channel
        {
            get { return _Channel; }
            set { _Channel = value; }
        }

        public ChannelWrapperViewModel(ChannelViewModel channel)
        {
            Channel = channel;
            m_IsSelected = false;
        }

        public ChannelWrapperViewModel()
        {
            m_IsSelected = false;
        }

        public string Name
        {
            // Reads the wrapped channel on each call, so it follows renames of that channel and
            // needs Channel to be set first.
            get { return Channel.Name; }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

    }
}
