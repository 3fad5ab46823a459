/*
 * Answers PresetFactoryRequest messages by passing the sender the first imported preset manager
 * whose supported devices include the requested device type.
 */
using Caliburn.Micro;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using Core.Framework.Services.Preset;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Core.Modules.Factory
{
    [Export(typeof(PresetManagerFactory))]
    class PresetManagerFactory : IFactoryProviderBase, IHandle<PresetFactoryRequest>
    {

        IDataProvider provider;
        IEventAggregator aggregator;
        /// <summary>
        /// MEF fills this field after the constructor runs, so it is still null while the
        /// constructor subscribes to events.
        /// </summary>
        [ImportMany]
        List<IPresetManager> presetManagers;
        [ImportingConstructor]
        public PresetManagerFactory(IDataProvider _provider, IEventAggregator _aggregator)
        {
            provider = _provider;
            aggregator = _aggregator;
            aggregator.Subscribe(this);
        }

        #region IHandle
        public void Handle(PresetFactoryRequest message)
        {
            // Requests without parameters are ignored; a non-integer Type value makes the cast
            // throw.
            if (message.Parameters != null)
            {
                Int32 type = (Int32)message.Parameters[PresetFactoryAvailableParameters.Type];
                Action<IPresetManager> factorizedCallback = message.Parameters[PresetFactoryAvailableParameters.FactorizedCallback] as Action<IPresetManager>;

                var formatter = presetManagers.FirstOrDefault(x => x.PresetInfo.SupportedDevices.Contains(type));

                // When no manager matches, no callback runs, so the sender gets no reply.
                if (formatter != null)
                {
                    factorizedCallback(formatter);

                }
            }
        }
        #endregion
    }
}
