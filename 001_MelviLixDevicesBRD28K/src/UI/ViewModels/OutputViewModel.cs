/*
 * Lets the user edit the device's output channels one at a time and copy one channel's filter
 * settings and volume onto another. CurrentChannel tracks the channel being edited and decides
 * whether pasting is allowed. Copy keeps a reference to the current channel. Paste sends each
 * filter type to the device model, then copies frequency, boost, Q and finally volume.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    [Export(typeof(OutputViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OutputViewModel : Brd28kUIViewModelBase
    {
        #region Attributes

        private object m_currentChannel;
        private SigmaChannelViewModel m_ClipBoard;
        #endregion

        #region Properties
        public object CurrentChannel {
            get { return m_currentChannel; }
            set { 
                m_currentChannel = value;
                // Pasting is disabled when nothing has been copied or when the selected channel is
                // the copied channel itself.
                if (m_ClipBoard == null || m_ClipBoard == value)
                    CanPaste = false;
                else
                    CanPaste = true;
                this.NotifyOfPropertyChange(()=>CanPaste);
                this.NotifyOfPropertyChange(() => CurrentChannel);
            }
        }

        public bool CanPaste { get; private set; }

        public override uint UIGuid {
            get { return 29; }
        }

        public override string Name {
            get { return "Output"; }
        }
        #endregion

        protected override void OnInitialize(){
            // Starts on the first output channel, or null when there are none.
            CurrentChannel = ViewModel.OutputChannels.FirstOrDefault();
            base.OnInitialize();
        }

        protected override void OnActivate(){
            // Setting null and then the previous value raises the change notifications twice, so
            // bound views refresh the channel and CanPaste each time the screen activates.
            object buffer = CurrentChannel;
            CurrentChannel = null;
            CurrentChannel = buffer;
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close){
            base.OnDeactivate(close);
        }

        public void Copy(){
            // Stores a reference rather than a snapshot, so Paste uses the source channel's values
            // as they are at paste time. CanPaste turns false because the current channel is now
            // the clipboard.
            m_ClipBoard = CurrentChannel as SigmaChannelViewModel;
            CanPaste = false;
            this.NotifyOfPropertyChange(()=>CanPaste);
        }

        public async void Paste(){
            SigmaChannelViewModel currentChannel = CurrentChannel as SigmaChannelViewModel;
            if (m_ClipBoard == null)
                return;
            var model = ViewModel.GetModel() as BRD28KBaseModel;

            // Loops over the clipboard's filter count and uses the same index on the target
            // channel's filters. The filter type change on the model is awaited before Freq, Boost
            // and Q are set.
            for (int i = 0; i < m_ClipBoard.Filters.Count; i++){
                var filter = currentChannel.Filters[i] as SigmaFilterViewModel;
                await model.ChangeFilterType(filter.ParamFrequency.DspID, filter.ParamFrequency.ParamId,
                    (FilterType) m_ClipBoard.Filters[i].Type);

                currentChannel.Filters[i].Freq = m_ClipBoard.Filters[i].Freq;
                currentChannel.Filters[i].Boost = m_ClipBoard.Filters[i].Boost;
                currentChannel.Filters[i].Q = m_ClipBoard.Filters[i].Q;
            }
            currentChannel.Volume = m_ClipBoard.Volume;
        }
    }
}
