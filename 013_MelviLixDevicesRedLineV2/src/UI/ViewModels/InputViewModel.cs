/*
 * Exposes one of four input channels of the managed model as CurrentChannel, chosen through
 * CurrentSelection. Setting CurrentSelection maps Ch1 to Ch4 onto ViewModel.InputChannel1 to
 * InputChannel4, and each setter raises its own change notification. OnInitialize selects Ch1, so
 * a channel is set before the base initialization runs. SetManageableViewModel titles the screen
 * from the model's ID and Name.
 */
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using System.ComponentModel.Composition;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for every import, so each screen keeps its own
    /// selection.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(InputViewModel))]
    internal class InputViewModel : PelritoUIViewModelBase
    {
        SigmaChannelViewModel m_currentChannel;
        InputChannels m_currentSelection;
        public InputChannels CurrentSelection
        {
            get { return m_currentSelection; }
            set 
            {
                m_currentSelection = value;

                // Any value other than Ch1 to Ch4 leaves CurrentChannel unchanged, but it is still
                // stored and notified.
                switch(m_currentSelection)
                {
                    case InputChannels.Ch1:
                        // ViewModel must already be set, because its channel properties are read
                        // at selection time.
                        CurrentChannel = ViewModel.InputChannel1;
                        break;
                    case InputChannels.Ch2:
                        CurrentChannel = ViewModel.InputChannel2;
                        break;
                    case InputChannels.Ch3:
                        CurrentChannel = ViewModel.InputChannel3;
                        break;
                    case InputChannels.Ch4:
                        CurrentChannel = ViewModel.InputChannel4;
                        break;

                }


                // This notification follows the CurrentChannel notification raised inside that
                // property's setter.
                NotifyOfPropertyChange(() => CurrentSelection); 
            }
        }
        public SigmaChannelViewModel CurrentChannel
        {
            get { return m_currentChannel; }
            set
            {
                m_currentChannel = value;
 
                NotifyOfPropertyChange(() => CurrentChannel);
            }
        }

        public override uint UIGuid
        {
            get { return 2; }
        }
        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                // The title is set only if the base accepted the model and ViewModel is non-null;
                // ID 3 and Name "Mic" give "Input : 3-Mic".
                if (ViewModel != null)
                    DisplayName = "Input : " + ViewModel.ID + "-" + ViewModel.Name;
                
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            // Runs before base.OnInitialize, so CurrentChannel already points at InputChannel1
            // when base initialization runs.
            CurrentSelection = InputChannels.Ch1;

            base.OnInitialize();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }
    }
}
