/*
 * Wraps device commands in async methods. Each method builds a Karbus request through
 * KarbusRequestFactory with this device's ID. It sends the request through
 * StatusDependentCommandInvokerHelper with a completion handler and a starting event-args object
 * that carries KARBUS_OK, then returns the args the helper yields. Two methods take more than one
 * step: the device name is padded into a 40-byte block and written with EEPWriteBlock, and an ADC
 * read first writes a channel-select byte and only then sends the read.
 */
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        public async Task<GetAnythingChangedEvetArgs> GetAnyChangedAsync()
        {
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.MicroGetAnythingChanged(this.ID), this.OnGetAnythingChangedFlag
                , new GetAnythingChangedEvetArgs(KarbusProtocolManager.KARBUS_OK, 1));
            return result;
        }

        public async Task<SetParameterCompletedEventArgs> SetDeviceNameAsync(string name)
        {
            // Zero bytes fill the space after the ASCII name, so a 12-byte name gets 28 zeros and
            // the block is 40 bytes; a name longer than 40 bytes makes the repeat count negative,
            // and Enumerable.Repeat throws.
            var temp = new List<byte>(Enumerable.Repeat((byte)0x00, 40 - Encoding.ASCII.GetBytes(name).Count()).ToArray());
            temp.InsertRange(0, Encoding.ASCII.GetBytes(name));

            var result = await this.EEPWriteBlock(EEP_DEVICE_NAME_ADDR, temp.ToArray(), temp.Count);
            var args = new SetParameterCompletedEventArgs(result.Result);

            return args;
        }

        #region Frame Operation

        #region 전원, LCD on/off, auto power off
        public async Task<SetParameterCompletedEventArgs> LcdOnCmd(int store)
        {
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.LcdOn(this.ID, store), this.OnSetLcdOnCompleted
                , new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK));
            return result;
        }
        public async Task<SetParameterCompletedEventArgs> LcdOffCmd(int store)
        {
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.LcdOff(this.ID, store), this.OnSetLcdOffCompleted
                , new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK));
            return result;
        }

        public async Task<SetParameterCompletedEventArgs> LcdAutoPowerOffCmd(bool enable)
        {
            // The mapping is inverted: enable true sends 0 and false sends 1; completion goes to
            // the same handler LcdOffCmd uses.
            var temp = enable ? 0 : 1;
            var lcdAutoOnOff = temp;
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.LcdAutoPowerOff(this.ID, lcdAutoOnOff), this.OnSetLcdOffCompleted
                , new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK));
            return result;
        }
        #endregion

        #region ADC 채널 리드/라이트

        public async Task<AdcReadCompletedEventArgs> AdcReadCmd(int channel)
        {
            byte type = (byte)(channel & 0xFF);
            // The channel goes into the high nibble with bit 7 set, e.g. channel 3 gives 0x80 +
            // 0x30 = 0xB0; from channel 8 up the sum passes 0xFF and the cast keeps only the low
            // byte, so 8 yields 0x00.
            byte temp = (byte)(0x80 + (type << 4));

            // This select write is awaited before the read request is sent, and its returned value
            // is discarded.
            await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.AdcWrite(this.ID, 2, temp, 0)
                , this.NotNeedToBeManaged, EventArgs.Empty);

            var request = KarbusRequestFactory.AdcRead(this.ID, 1, 0);
            var result = await this.StatusDependentCommandInvokerHelper(request, this.OnReadAdcCompleted, new AdcReadCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, channel, 0));

            return result;
        }
        #endregion

        #region Flash Area 선택/리드/라이트, Flash 전체/섹터 지우기
        public async Task<NotNeedToBeProcessEventArgs> SelectFlashArea(int area)
        {
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.FlashSelectArea(this.ID, area), this.NotNeedToBeManaged
                , new NotNeedToBeProcessEventArgs(KarbusProtocolManager.KARBUS_OK, "SelectFlash"));

            return result;
        }
        #endregion

        #region EEPROM Operation
        public async Task<PresetLoadedSavedEventArgs> EEPGetPresetIdAsync()
        {
            var result = await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.V1000GetPreset(this.ID), this.OnGetV1000PresetIdCompleted
                , new PresetLoadedSavedEventArgs(KarbusProtocolManager.KARBUS_OK, 0));

            return result;
        }

        #endregion
        #endregion

        #region Firmware Update
        /// <summary>
        /// Because this is async void, callers cannot await the update or catch its exceptions
        /// through a task.
        /// </summary>
        public async void PackUpdateAsync(string filename)
        {
            await this.UpdateFirmwarePackage(filename);
        }
        #endregion
    }

}
