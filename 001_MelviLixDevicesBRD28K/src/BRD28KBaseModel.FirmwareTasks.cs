using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;


namespace MelviLix.Devices.BRD28K {
	public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse> {
		#region Tasks
		private  async Task<SetParameterCompletedEventArgs> UpdateDspFwTask(byte[] dspFirmwareRawData,
			double progressStart, double progressPercent, Version version) {
			double progressStep = 0.0;
			double progressCurrent = progressStart;
			int count = 0;
			byte[] sendData = null;
			NotNeedToBeProcessEventArgs notNeedToProcess = null;

			// Selecting and then erasing area 16 must both succeed before any block is written.
			// Every failure path raises the completion event with the same args it returns, so
			// callers and subscribers see one result.
			notNeedToProcess = await this.SelectFlashArea(16);
			if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
				SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
				this.OnDspFwUpdateCompleted(args);
				return args;
			}

			notNeedToProcess = await this.EraseFlashArea(16);
			if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
				SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
				this.OnDspFwUpdateCompleted(args);
				return args;
			}

			// The step is the share of the progress range per full 128-byte block. For example,
			// 2560 bytes is 20 blocks, so a range of 40 gives a step of 2.
			progressStep = progressPercent / (dspFirmwareRawData.Count() / 128);
			while (count < dspFirmwareRawData.Count()) {
				// The last block is sent at its real length, not padded to 128.
				if ((dspFirmwareRawData.Count() - count) < 128) {
					sendData = new byte[dspFirmwareRawData.Count() - count];
					Array.Copy(dspFirmwareRawData, count, sendData, 0, dspFirmwareRawData.Count() - count);
					count += dspFirmwareRawData.Count() - count;
				} else {
					sendData = new byte[128];
					Array.Copy(dspFirmwareRawData, count, sendData, 0, 128);
					count += 128;
				}
				notNeedToProcess = await this.ProgrammingFlashArea(sendData);
				if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
					SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
					this.OnDspFwUpdateCompleted(args);
					return args;
				}

				// The old value is read as the first argument before the compound assignment adds
				// the step, so each event carries the previous and the new position.
				this.OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progressCurrent, progressCurrent += progressStep));
			}
			// The version is written only after every block has been accepted. Its result is not
			// checked.
			await this.WriteDSPFirmwareVersion(version);

			// The final event jumps to exactly start plus range, whatever the step sum reached.
			this.OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progressCurrent, progressStart + progressPercent));
			SetParameterCompletedEventArgs successArgs = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
			this.OnDspFwUpdateCompleted(successArgs);
			return successArgs;
		}

		private async Task<SetParameterCompletedEventArgs> UpdateMcuFwTask(byte[] uCFirmwareRawData, double progressStart, double progressPercent) {
			double progressStep = 0.0;
			double progressCurrent = progressStart;
			int count = 0;
			byte[] sendData = null;
			NotNeedToBeProcessEventArgs notNeedToProcess = null;
			int eraseSize = 0;

			// This write and the reboot run before the flash area is selected. Neither result is
			// checked.
			await this.EEPWrite(0x1F, 0xff);


			await this.Reboot(RebootMode.Reboot);
			notNeedToProcess = await this.SelectFlashArea(eraseSize);
			if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
				SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
				this.OnMcuFwUpdateCompleted(args);
				return args;
			}

			notNeedToProcess = await this.EraseFlashArea(eraseSize);
			if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
				SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
				this.OnMcuFwUpdateCompleted(args);
				return args;
			}

			// This is the same per-block step as the signal processor update, over the
			// microcontroller image.
			progressStep = progressPercent / (uCFirmwareRawData.Count() / 128);
			while (count < uCFirmwareRawData.Count()) {
				if ((uCFirmwareRawData.Count() - count) < 128) {
					sendData = new byte[uCFirmwareRawData.Count() - count];
					Array.Copy(uCFirmwareRawData, count, sendData, 0, uCFirmwareRawData.Count() - count);
					count += uCFirmwareRawData.Count() - count;
				} else {
					sendData = new byte[128];
					Array.Copy(uCFirmwareRawData, count, sendData, 0, 128);
					count += 128;
				}
				notNeedToProcess = await this.ProgrammingFlashArea(sendData);
				if (notNeedToProcess.Result == KarbusProtocolManager.KARBUS_ERROR) {
					SetParameterCompletedEventArgs args = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
					this.OnMcuFwUpdateCompleted(args);
					return args;
				}

				this.OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progressCurrent, progressCurrent += progressStep));
			}
			// The reset follows the last block. Success is reported without checking its result.
			await this.Reboot(RebootMode.ResetAfterProgramming);

			this.OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progressCurrent, progressStart + progressPercent));
			SetParameterCompletedEventArgs successArgs = new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
			this.OnMcuFwUpdateCompleted(successArgs);
			return successArgs;
		}

#if BRD28K_ABSENT_CALLS
		private async Task<SetParameterCompletedEventArgs> ImportDefaultPresetTask(string filepath, FirmwarePackageDataProvider.FirmwarePackageDescriptor firmwarePackageDescriptor, double progressProcent, double progressStart) {
			SetParameterCompletedEventArgs args = null;
			// Each preset is imported and then saved to NVRAM before the next one. The save stores
			// the current preset, so the pair must stay together.
			foreach (KeyValuePair<int, byte[]> kvp in firmwarePackageDescriptor.DefaultPresetSet.RawData) {
				ImportPresetCompletedEventArgs importArgs = await this.ImportPreset((ushort)kvp.Key, (ushort)kvp.Value.Count(), kvp.Value);
				// Any device error is reported as ERROR_INTERNAL, and the device's own code is
				// dropped.
				if (ERROR_OK != importArgs.Result) {
					args = new SetParameterCompletedEventArgs(ERROR_INTERNAL);
					this.OnDefaultSetLoaded(args);
					return args;
				}
				PresetLoadedSavedEventArgs savedArgs = await this.SaveCurrentToNVRAM();
				if (ERROR_OK != savedArgs.Result) {
					args = new SetParameterCompletedEventArgs(ERROR_INTERNAL);
					this.OnDefaultSetLoaded(args);
					return args;
				}
			}

			// This covers every enum value from INPUT_1_GAIN to INPUT_1_REF, so it relies on those
			// values being numbered without gaps. Each one gets the same default level.
			for (int i = (int)InputParameters.INPUT_1_GAIN; i <= (int)InputParameters.INPUT_1_REF; ++i) {
				args = await this.WriteInput((InputParameters)i, (int)firmwarePackageDescriptor.DefaultInputLevel);
				if (ERROR_OK != args.Result) {
					args = new SetParameterCompletedEventArgs(ERROR_INTERNAL);
					this.OnDefaultSetLoaded(args);
					return args;
				}
			}

			args = await this.WriteOutput(OutputChannel.ANALOG_OUTPUTS, (int)firmwarePackageDescriptor.DefaultOutputLevel);
			if (ERROR_OK != args.Result) {
				args = new SetParameterCompletedEventArgs(ERROR_INTERNAL);
				this.OnDefaultSetLoaded(args);
				return args;
			}

			// The event and the return value get separate instances holding ERROR_OK.
			this.OnDefaultSetLoaded(new SetParameterCompletedEventArgs(ERROR_OK));
			return new SetParameterCompletedEventArgs(ERROR_OK);
		}
#endif
		#endregion
	}
}
