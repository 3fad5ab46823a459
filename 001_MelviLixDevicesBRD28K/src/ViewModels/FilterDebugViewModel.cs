/*
 * Document view model that holds one preconfigured parametric filter in a bindable collection for
 * the UI to show. The constructor creates three sigma parameters wired to valueChanged and wraps
 * them in one SigmaParametricFilterViewModel, with FilterChanger as its type callback. It then
 * sets ranges and starting values and adds the filter to Filters.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.BRD28K.ViewModels
{
    [Export(typeof(FilterDebugViewModel))]
    public class FilterDebugViewModel : Document
    {
        public BindableCollection<SigmaParametricFilterViewModel> Filters { get; set; }

        public FilterDebugViewModel()
        {
            this.Filters = new BindableCollection<SigmaParametricFilterViewModel>();

            SigmaParameterViewModel frequency = new SigmaParameterViewModel(0x00, 0x01, this.valueChanged);
            SigmaParameterViewModel boost = new SigmaParameterViewModel(0x00, 0x02, this.valueChanged);
            SigmaParameterViewModel qfactor = new SigmaParameterViewModel(0x00, 0x03, this.valueChanged);
            ParameterViewModel<FilterType> filterType = new ParameterViewModel<FilterType>();

            var filt = new SigmaParametricFilterViewModel(frequency, boost, qfactor, this.FilterChanger);
            // Each starting value sits inside its range: 1000 in 20 to 20000, 5 in -15 to 15, and
            // 1.41 in 0.1 to 10.
            filt.Frequency.Maximum = 20000; filt.Frequency.Minimum = 20; filt.Frequency.Value = 1000;
            filt.Boost.Maximum = 15; filt.Boost.Minimum = -15; filt.Boost.Value = 5;
            filt.Slope.Maximum = 10;filt.Slope.Minimum = 0.1f;filt.Slope.Value = 1.41f;
            filt.Type.Minimum = FilterType.LowPass;filt.Type.Maximum = FilterType.HiPass;
            filt.Type.Value = FilterType.PhaseAllPass;

            // After construction the collection holds exactly one filter.
            this.Filters.Add(filt);
        }

        private void FilterChanger(IParametricFilter filt, FilterType type)
        {
        }

        private void valueChanged(IParameter parm, float val)
        {
        }
    }
}
