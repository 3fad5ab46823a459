/*
 * Builds, for each of the two DSPs, a bindable list of the device view model's parameters, leaving
 * out any parameter whose Type and SubType are both zero. The lists are created empty at
 * construction and filled once when the screen initializes.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(GenericViewModel))]
    public class GenericViewModel : Brd28kUIViewModelBase
    {
        #region Properties
        public override uint UIGuid {
            get { return 40; }
        }

        public override string Name {
            get { return "Generic"; }
        }

        public BindableCollection<SigmaParameterViewModel> DspAAvailableParameters { get; private set; }
        public BindableCollection<SigmaParameterViewModel> DspBAvailableParameters { get; private set; }
        #endregion

        public GenericViewModel(){
            DspAAvailableParameters = new BindableCollection<SigmaParameterViewModel>();
            DspBAvailableParameters = new BindableCollection<SigmaParameterViewModel>();
        }

        /// <summary>
        /// Fills both lists before the base initialization runs, so they are complete by the time
        /// initialization finishes. A parameter is kept when either Type or SubType is non-zero.
        /// </summary>
        protected override void OnInitialize(){
            ViewModel.DspA.Parameters.ForEach(x =>
            {
                if (x.Type != 0 || x.SubType != 0x00)
                    DspAAvailableParameters.Add(x);
            });
            ViewModel.DspB.Parameters.ForEach(x =>
            {
                if (x.Type != 0 || x.SubType != 0x00)
                    DspBAvailableParameters.Add(x);
            });
            base.OnInitialize();
        }
    }
}
