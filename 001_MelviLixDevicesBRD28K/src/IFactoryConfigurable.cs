/*
 * Exposes a Caliburn.Micro observable collection of factory output configuration view models.
 */
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K
{
    public interface IFactoryConfigurable
    {
        IObservableCollection<FactoryOutputConfigurationViewModel> Configurations { get; }
    }
}
