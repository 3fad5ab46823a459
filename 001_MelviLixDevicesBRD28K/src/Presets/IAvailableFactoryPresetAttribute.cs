/*
 * Exposes a Caliburn.Micro observable collection of factory preset header view models.
 */
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K.Presets
{
    public interface IAvailableFactoryPresetAttribute
    {
        IObservableCollection<PresetFactoryHeaderViewModel> AvailableFactoryPresets { get; }
    }
}
