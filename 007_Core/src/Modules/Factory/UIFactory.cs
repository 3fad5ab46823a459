/*
 * Creates managed UI view models in answer to UIFactoryRequest messages, using the Guid-to-type
 * maps that imported UI plugins export. Every plugin is initialized once in the constructor. A
 * request names a UI entity; the first plugin that exports its Guid supplies the type. That type
 * is resolved from the IoC container by its full name and passed to the success callback on the UI
 * thread, while incomplete requests and exceptions go to the error callback.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using Core.Framework.Services.UI;
using System;
using System.Linq;

namespace Core.Modules.Factory
{
    [Export(typeof(UIFactory))]
    public class UIFactory : IFactoryProviderBase, IHandle<UIFactoryRequest>
    {
        IEventAggregator m_events;
        IDataProvider m_dataProvider;
        private List<IUIPlugin> m_uiPlugins;
        ILog m_log;


        [ImportingConstructor]
        public UIFactory(IEventAggregator Event, IDataProvider Provider, [ImportMany] IEnumerable<IUIPlugin> uiPlugins)
        {
            m_events = Event;
            m_dataProvider = Provider;
            m_events.Subscribe(this);

            m_log = LogManager.GetLog(GetType());
            m_uiPlugins = new List<IUIPlugin>(uiPlugins);
            if (m_uiPlugins != null) { 
                m_uiPlugins.ForEach(x =>
                    {
                        x.Initialize();
                        m_log.Info("Initializing UI Plugin {0}", x);
                    });
            }
        }
        #region IHandle
        void IHandle<UIFactoryRequest>.Handle(UIFactoryRequest message)
        {
            // Requests with no parameters are dropped without any callback.
            if (message.Parameters != null && message.Parameters.Count > 0)
            {
                // The as casts give null for values of the wrong type, which sends the request to
                // the error branch below.
                IUIEntityInfo uiEntityInfo = message.Parameters[UIFactoryAvailableParameters.UIEntityInfo] as IUIEntityInfo;
                
                Action<IManagedUI> factorizedCallback = message.Parameters[UIFactoryAvailableParameters.FactorizedCallback] as Action<IManagedUI>;
                var errorCallback = message.Parameters[UIFactoryAvailableParameters.ErrorCallback] as Action<IUIEntityInfo>;
                try
                {
                    if (uiEntityInfo != null && factorizedCallback != null)
                    {

                        // Plugins are searched in list order, and the first one that exports the
                        // entity's Guid is used.
                        var plugin = m_uiPlugins.FirstOrDefault(x =>
                            {
                                if (x.ExportedUI.ContainsKey(uiEntityInfo.Guid))
                                    return true;
                                else
                                    return false;
                            });
                        // If no plugin exports the Guid, or the container returns null, neither
                        // callback runs.
                        if (plugin != null)
                        {
                            System.Action callback = null;
                            var found = plugin.ExportedUI[uiEntityInfo.Guid];
                            // The exported type's full name serves as the container key.
                            var uiVm = IoC.Get<IManagedUI>(found.FullName);
                            if (uiVm != null)
                            {
                                
                                m_log.Info("Factorized IManagedUI [ Name {0} Guid {1} Assembly {2}]", uiEntityInfo.Name, uiEntityInfo.Guid, found.FullName);
                                callback = () => {
                                    factorizedCallback(uiVm);
                                };
                                // The callback is posted to the UI thread, so it runs later there
                                // rather than inside Handle.
                                Execute.BeginOnUIThread(callback);
                            }
                            
                        }
                    }
                    else {
                        m_log.Warn("Error Factorizing IManagedUI [ Name {0} Guid {1}]",uiEntityInfo.Name, uiEntityInfo.Guid);
                        Execute.BeginOnUIThread(()=>errorCallback(uiEntityInfo));
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from lookup or resolution are logged and then reported through
                    // the error callback, also on the UI thread.
                    m_log.Warn("Error factorizing IManagedUI");
                    m_log.Error(e);
                    Execute.BeginOnUIThread(() => errorCallback(uiEntityInfo));
                }
               

            }
        }
        #endregion
    }
}
