/*
 * Exports the device module to MEF as IModule; Initialize resolves FilterDebugViewModel from
 * Caliburn.Micro's IoC container.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using MelviLix.Devices.BRD28K.ViewModels;
using Caliburn.Micro;
using Core.Framework.Results;

namespace MelviLix.Devices.BRD28K
{
    [Export(typeof(IModule))]
    class Module:ModuleBase
    {
        #region IModule Members

       
        public override void Initialize()
        {

            FilterDebugViewModel tab=Caliburn.Micro.IoC.Get<FilterDebugViewModel>();
        }

        #endregion

        /// <summary>
        /// Coroutine-style method that yields a single result, built by Show.Document, for
        /// FilterDebugViewModel.
        /// </summary>
        private IEnumerable<IResult> OpenDeck()
        {
            yield return Show.Document<FilterDebugViewModel>();
        }
    }
}
