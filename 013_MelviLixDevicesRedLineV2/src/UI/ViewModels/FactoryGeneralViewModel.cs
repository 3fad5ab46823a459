/*
 * Defines a factory-settings screen that the parent view shows as "Factory General", with UI id
 * 37. Its lifecycle overrides only call the base class, so all behaviour comes from
 * Brd28kUIViewModelBase. It is NonShared, so each import gets its own instance.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.RedLineV2.ViewModels;
using Core.Framework;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (FactoryGeneralViewModel))]
    internal class FactoryGeneralViewModel: Brd28kUIViewModelBase
    {
        #region Overrides

        /// <summary>
        /// Numeric id for this screen; the channel preset and delay screens use 36 and 38.
        /// </summary>
        public override uint UIGuid
        {
            get { return 37; }
        }

        public override string Name
        {
            get { return "Factory General"; }
        }

        protected override void OnInitialize()
        {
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

        #endregion

        #region Ctor

        public FactoryGeneralViewModel()
        {
        }

        #endregion
    }
}
