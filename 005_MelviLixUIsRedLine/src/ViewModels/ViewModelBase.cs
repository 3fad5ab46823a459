// Base of the BlueLine device screens (missing from the first commit): an IManagedUI document over a
// KBDevice that, on initialize, reads the screen's DSP addresses and calls OnInitComplete once each
// address has answered its value and its info.
using System.Collections.Generic;
using Core.Framework;
using Core.Framework.Services.UI;
using MelviLix.Devices.BlueLine;

namespace Core.UIs.BlueLine.ViewModels
{
    public abstract class ViewModelBase : Document, IManagedUI
    {
        protected KBDevice device;
        protected int[] UIAddress;
        protected bool isUIParameterLoaded;

        private GenericDeviceViewModel deviceViewModel;
        private readonly List<int> pendingValues = new List<int>();
        private readonly List<int> pendingInfos = new List<int>();

        public abstract uint UIGuid { get; }

        public object GetManageableViewModel()
        {
            return deviceViewModel;
        }

        /// <summary>
        /// Accepts a device view model whose model is a KBDevice.
        /// </summary>
        public virtual bool SetManageableViewModel(object model)
        {
            var viewModel = model as GenericDeviceViewModel;
            var kbDevice = viewModel == null ? null : viewModel.GetModel() as KBDevice;
            if (kbDevice == null)
                return false;
            deviceViewModel = viewModel;
            device = kbDevice;
            return true;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            device.GetParamValueCompleted += device_GetParamValueCompleted;
            device.GetParamInfoCompleted += device_GetParamInfoCompleted;
            pendingValues.AddRange(UIAddress);
            pendingInfos.AddRange(UIAddress);
            foreach (var address in UIAddress)
            {
                device.GetParameterInfo(address);
                device.GetParameter(address);
            }
        }

        protected virtual void OnInitComplete()
        {
        }

        protected virtual void device_GetParamValueCompleted(object sender, GetParamValueEventArgs e)
        {
            Answered(pendingValues, e.Id);
        }

        protected virtual void device_GetParamInfoCompleted(object sender, GetParamInfoEventArgs e)
        {
            Answered(pendingInfos, e.Id);
        }

        private void Answered(List<int> pending, int address)
        {
            lock (pendingValues)
            {
                if (isUIParameterLoaded || !pending.Remove(address) || pendingValues.Count + pendingInfos.Count > 0)
                    return;
                isUIParameterLoaded = true;
            }
            OnInitComplete();
        }

        public override void TryClose()
        {
            device.GetParamValueCompleted -= device_GetParamValueCompleted;
            device.GetParamInfoCompleted -= device_GetParamInfoCompleted;
            base.TryClose();
        }
    }

    namespace Krm33
    {
        /// <summary>
        /// Result codes of the device replies (KBDevice COMMAND_RESULT_OK / COMMAND_RESULT_ERROR).
        /// </summary>
        public enum OperationResult { Success = 0, Failed = 1 }
    }
}
