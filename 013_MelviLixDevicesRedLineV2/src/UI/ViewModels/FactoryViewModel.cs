/*
 * Shows the factory settings of one device as a screen that displays one of three factory channels
 * at a time. The manager passes in the device model through SetManageableViewModel, which also
 * sets the screen title. OnInitialize then selects channel 1. Each later change of
 * CurrentSelection points CurrentChannel at the matching channel view model of that device model,
 * and both properties raise change notifications.
 */
using MelviLix.Devices.RedLineV2.ViewModels;
using System.ComponentModel.Composition;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every screen keeps its own
    /// selection and channel.
    /// </summary>
    [Export(typeof(FactoryViewModel))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    internal class FactoryViewModel : PelritoUIViewModelBase
    {
        private MelviLix.Devices.BRD28K.Audio.Components.ViewModels.SigmaFactoryChannelViewModel m_currentChannel;
        private FactoryChannels m_currentSelection;

        public FactoryChannels CurrentSelection
        {
            get
            {
                return m_currentSelection;
            }
            set
            {
                m_currentSelection = value;
                // A value other than Ch1, Ch2 or Ch3 matches no case. CurrentChannel then keeps
                // the channel chosen before, while the new selection is still stored and
                // announced.
                switch (m_currentSelection)
                {
                    case FactoryChannels.Ch1:
                        CurrentChannel = ViewModel.FactoryChannel1;
                        break;
                    case FactoryChannels.Ch2:
                        CurrentChannel = ViewModel.FactoryChannel2;
                        break;
                    case FactoryChannels.Ch3:
                        CurrentChannel = ViewModel.FactoryChannel3;
                        break;

                }
                NotifyOfPropertyChange(() => CurrentSelection);
            }
        }

        public MelviLix.Devices.BRD28K.Audio.Components.ViewModels.SigmaFactoryChannelViewModel CurrentChannel
        {
            get
            {
                return m_currentChannel;
            }
            set
            {
                m_currentChannel = value;
                NotifyOfPropertyChange(() => CurrentChannel);
            }
        }
       
        public override uint UIGuid
        {
            get
            {
                // Fixed identifier of this screen type.
                return 5;
            }
        }


        /// <summary>
        /// Returns false, and keeps the old DisplayName, when the model is not a PELRITOViewModel.
        /// </summary>
        public override bool SetManageableViewModel(object model)
        {


            if (base.SetManageableViewModel(model))
            {
                // For example, ID 3 and Name "Amp" give the title "Factory : 3-Amp".
                if (ViewModel != null)
                    this.DisplayName = "Factory : " + ViewModel.ID + "-" + ViewModel.Name;
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            // This runs before base.OnInitialize so channel 1 is in place when the screen starts.
            // The setter reads ViewModel, so a device model must already have been supplied.
            CurrentSelection = FactoryChannels.Ch1;
            base.OnInitialize();
        }
    }
}
