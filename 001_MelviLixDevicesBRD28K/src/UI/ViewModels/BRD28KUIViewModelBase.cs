/*
 * Base class for BRD28K device documents that are managed by the UI framework. It holds the device
 * view model set through SetManageableViewModel and builds a display title from it. It subscribes
 * to the model's NameChanged event on initialize and unsubscribes in TryClose, so that the title
 * refreshes when the device is renamed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Core.Framework.Services.UI;
using Core.Modules;
using Core.Modules.UserPrivileges;
using Core.Framework.Services;
using Core.Framework;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    [DebuggerDisplay("UIGuid = {UIGuid} Name = {Name} DispalyName = {DisplayName} ViewModel={ViewModel}")]
    public abstract class Brd28kUIViewModelBase : Document, IManagedUI
    {
        private BRD28KViewModelBase viewModel;

        public abstract UInt32 UIGuid { get; }

        public abstract String Name { get; }
        
        public BRD28KViewModelBase ViewModel
        {
            get { return viewModel; }
            protected set { viewModel = value; }
        }

        public override String DisplayName
        {
            get
            {
                // For Name "EQ", ID 3 and view model name "Amp", the title is "EQ 3 - Amp";
                // ViewModel must be set first.
                return string.Format("{0} {1} - {2}", Name, ViewModel.ID, ViewModel.Name);
            }
        }

        /// <summary>
        /// Any other object type sets ViewModel to null and returns false.
        /// </summary>
        public virtual Boolean SetManageableViewModel(Object model)
        {
            ViewModel = model as BRD28KViewModelBase;
            if (ViewModel != null)
                return true;
            else
                return false;
        }
        public virtual Object GetManageableViewModel()
        {
            return ViewModel;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The view model must be set before initialization, or this throws; TryClose removes
            // the handler again.
            this.ViewModel.GetModel().NameChanged += this.NameChanged;
        }

        public override void TryClose()
        {
            this.ViewModel.GetModel().NameChanged -= this.NameChanged;
            base.TryClose();
        }

        protected override void OnActivate()
        {
            base.OnActivate();  
        }
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
        }

        void NameChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<string> e)
        {
            // Raises a change for DisplayName so that bound titles pick up the new device name.
            this.NotifyOfPropertyChange(() => this.DisplayName);
        }
    }
}
