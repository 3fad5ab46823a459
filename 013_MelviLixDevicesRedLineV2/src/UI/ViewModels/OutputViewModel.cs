/*
 * Lets the output screen show one of the device's three output channels at a time. Setting
 * CurrentSelection swaps CurrentChannel to the matching channel object from the device model, and
 * both changes are announced so the bound view redraws. OnInitialize picks the first output, so a
 * device model must already be set when the screen initializes.
 */
using MelviLix.Devices.BRD28K.UI.ViewModels;
using System;
using System.ComponentModel.Composition;


namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(OutputViewModel))]
    class OutputViewModel : PelritoUIViewModelBase
    {
        private object m_currentChannel;
        private OutputChannels m_currentSelection;

        public OutputChannels CurrentSelection
        {
            get
            {
                return m_currentSelection;
            }
            set
            {
                m_currentSelection = value;
                // A selection outside Out1 to Out3 is stored and announced, but it leaves
                // CurrentChannel on the previous channel.
                switch (m_currentSelection)
                {
                    case OutputChannels.Out1:
                        CurrentChannel = ViewModel.OutputChannel1;
                        break;
                    case OutputChannels.Out2:
                        CurrentChannel = ViewModel.OutputChannel2;
                        break;
                    case OutputChannels.Out3:
                        CurrentChannel = ViewModel.OutputChannel3;
                        break;
                }
                NotifyOfPropertyChange(() => CurrentSelection);
            }
        }

        /// <summary>
        /// Typed as object so any of the three channel objects can be exposed. Only the
        /// CurrentSelection setter changes it.
        /// </summary>
        public object CurrentChannel
        {
            get
            {
                return m_currentChannel;
            }
            private set
            {
                m_currentChannel = value;
                this.NotifyOfPropertyChange(() => CurrentChannel);
            }
        }

        public override uint UIGuid
        {
            get { return 0x00000003; }
        }

        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                if (ViewModel != null)
                    this.DisplayName = String.Concat("Output : ", ViewModel.ID, "-", ViewModel.Name);

                
                return true;
            }
            return false;
        }
        protected override void OnInitialize()
        {
            // Runs before base initialization and reads ViewModel.OutputChannel1, so it relies on
            // SetManageableViewModel having already supplied the model.
            CurrentSelection = OutputChannels.Out1;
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
