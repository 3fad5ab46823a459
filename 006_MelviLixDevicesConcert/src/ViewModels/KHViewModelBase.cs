/*
 * An abstract base for Concert device view models on top of BRD28KViewModelBase. SetModel hands
 * the device to the base class and then keeps a typed ConcertBaseModel reference for subclasses.
 * Two nested classes group filter and parameter view models into bindable holders for display.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.Windows;

using System.ComponentModel.Composition;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

namespace MelviLix.Devices.Concert.ViewModels
{
    /// <summary>
    /// Base view model for Concert devices
    /// </summary>
    public abstract class KHViewModelBase :BRD28KViewModelBase
    {
        #region Constructors

        public KHViewModelBase()
        {
        }
        #endregion
        
        /// <summary>
        /// This is null whenever the device passed to SetModel is not a ConcertBaseModel, because
        /// the as cast yields null instead of throwing.
        /// </summary>
        protected ConcertBaseModel m_model;

        public override void SetModel(Core.Framework.Services.Device.IDevice device)
        {
            // Base handling runs first, and the typed reference is stored afterwards.
            base.SetModel(device);
            m_model = device as ConcertBaseModel;
        }

        /// <summary>
        /// Pairs a set of filter view models with one delay parameter.
        /// </summary>
        public class KHXOverViewModel
        {
            public BindableCollection<SigmaFilterViewModel> Filters { get; private set; }
            public SigmaParameterViewModel Delay { get; private set; }

            public KHXOverViewModel(IEnumerable<SigmaFilterViewModel> filters, SigmaParameterViewModel delay)
            {
                // The filters are placed in a BindableCollection so that bound views receive
                // change notifications.
                Filters = new BindableCollection<SigmaFilterViewModel>(filters);
                Delay = delay;
            }
        }

        /// <summary>
        /// Groups filter view models with an activator volume parameter and an RMS compressor view
        /// model.
        /// </summary>
        public class CompChainViewModel
        {
            public BindableCollection<SigmaFilterViewModel> Filters { get; private set; }
            public SigmaParameterViewModel ActivatorVolume { get; private set; }
            public SigmaRMSCompressorViewModel RMSCompressor { get; private set; }

            public CompChainViewModel(IEnumerable<SigmaFilterViewModel> filters, SigmaParameterViewModel activatorVolume, SigmaRMSCompressorViewModel rmsComp)
            {
                Filters = new BindableCollection<SigmaFilterViewModel>(filters);
                ActivatorVolume = activatorVolume;
                RMSCompressor = rmsComp;
            }
        }
    }
}
