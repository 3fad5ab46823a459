/*
 * Drives a BRD28K-family device model through its preset lifecycle. Initialize takes the UI pages
 * and DSP A/B parameter ids from the default preset, ImportConfiguration sends a preset to the
 * device (or replays it into the view models in Demo), and ExportConfiguration rebuilds a preset
 * from the live view models. FIR filters share one flash scheme: a slot's area is numbered 144
 * plus the slot id, data moves in 128-byte packets, and bit n of the EEPROM byte at address 13
 * marks slot n as filled. The upload methods set that bit after writing, and DumpFir refuses a
 * slot whose bit is clear. On a device ImportConfiguration ends by calling Initialize, while in
 * Demo Initialize calls ImportConfiguration.
 */
using Caliburn.Micro;
using Core.Framework.Services.Preset;
using Core.Framework.Utility;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MelviLix.Devices.Concert
{
  /// <summary>
  /// Abstract; concrete device models derive from it and inherit the preset, FIR and LED handling
  /// built on the BRD28KBaseModel requests.
  /// </summary>
  public abstract class ConcertBaseModel : BRD28KBaseModel
  {
    /// <summary>
    /// Becomes true the first time a device has no default preset and is never reset, so the
    /// deprecated-firmware message box appears at most once per model instance.
    /// </summary>
    private bool m_InitializationError;

    /// <summary>
    /// Completion callback handed to the LED read; it only casts the event args and can be
    /// overridden to react to the result.
    /// </summary>
    protected virtual void OnGetLedCompleted(EventArgs e)
    {
      var getValueCompleteddEventArgs = e as GetValueCompleteddEventArgs<LedValue>;
    }

    /// <summary>
    /// Completion callback handed to the LED write; like the read hook it only casts the args and
    /// can be overridden.
    /// </summary>
    protected virtual void OnSetLedCompleted(EventArgs e)
    {
      var setParameterCompleted = e as SetParameterCompletedEventArgs;
    }

    /// <summary>
    /// Loads the page list and parameter addresses from the default preset; on a device it starts
    /// the device read, in Demo it fills the pages from the stored default preset.
    /// </summary>
    public override async void Initialize()
    {
      // The two address lists stay null unless a device preset is found; they are only used in
      // that branch.
      List<int> dspAAddresses = null;
      List<int> dspBAddresses = null;
      OnInitializing();
      if (Status.State != Core.Framework.Services.Device.DeviceLinkState.Demo)
      {
        // On a device the default preset is looked up for this instance, while the Demo branch
        // looks it up by Type.
        var preset = PresetProvider.GetDefaultPreset<Brd28KPresetInfoWhitFir>(this);
        if (preset != null)
        {
          dspAAddresses = new List<int>();
          dspBAddresses = new List<int>();
          // The page list is replaced, not merged, so pages from an earlier preset do not linger.
          UIEntities.Clear();
          preset.Uis.ForEach(x => UIEntities.Add(x));
          preset.GetDspAParameter().ToList().ForEach(x => dspAAddresses.Add(x.Id));
          preset.GetDspBParameter().ToList().ForEach(x => dspBAddresses.Add(x.Id));
          // Both id lists are sorted ascending before being handed to InitializeOperation,
          // whatever order the preset lists them in.
          dspAAddresses.Sort();
          dspBAddresses.Sort();
          // The device read is skipped while IsInitializing is true, but the page list above has
          // already been replaced.
          if (!IsInitializing)
          {
            await InitializeOperation(dspAAddresses.ToArray(), dspBAddresses.ToArray());
          }
        }
        else
        {
          // Without a default preset only a single "Configuration" page remains, and
          // initialization is reported complete at once, so the UI is not left waiting.
          UIEntities.Clear();
          UIEntities.Add(new Core.Framework.Services.UIEntityInfo("Configuration", 41));
          OnInitializeCompleted();
          if (!m_InitializationError)
          {
            m_InitializationError = true;
            var error = string.Format( "The device {0} \n ID {1} \n SerialNumber {2} \n  firmware version {3} \n have deprecated firmware version please update it", Name, ID, SerialNumber, FirmVersion);
            var result = MessageBox.Show(error, "K-framework", MessageBoxButton.OK, MessageBoxImage.Hand);
          }
        }
    
      }
      else
      {
        // Demo has no device to read, so the preset comes from the stored default for this model
        // Type.
        var defaultPreset = PresetProvider.GetDefaultPreset<Brd28KPresetInfoWhitFir>(Type);
        if (defaultPreset != null)
        {
          UIEntities.Clear();
          defaultPreset.Uis.ForEach(x => UIEntities.Add(x));
          // Queries slots 0 to 31 one after another, awaiting each name and validity check before
          // the next slot.
          for (var i = 0; i < 32; i++)
          {
            await GetPresetName(i);
            await CheckPresetValidity(i);
          }

          await GetLastPresetID();
          // Replays the default preset through ImportConfiguration's Demo branch, which raises the
          // parameter info and value events for both DSPs.
          ImportConfiguration(defaultPreset);
          FirmVersion = defaultPreset.FwVersion;
          OnInitializeCompleted();
        }
        else
        {
          m_Log.Warn("KHDevice Default preset not found {0}", this);
        }
      }
    }

    /// <summary>
    /// On a device (not while it initializes) the preset goes to the device; in Demo it is only
    /// replayed into the local view models.
    /// </summary>
    public override async void ImportConfiguration(Core.Framework.Services.Preset.IPresetInfo presetInfo)
    {
      // The cast yields null for any other preset type.
      var preset = presetInfo as Brd28KPresetInfoWhitFir;
      // Cleared first; only the Demo branch sets it back to true here, and on a device the
      // follow-up Initialize takes over.
      IsInitialized = false;
      // The device path runs only outside Synchronize and outside Demo. In Synchronize on a real
      // device neither branch runs, so the call returns with IsInitialized false.
      if (Status.SubState != Core.Framework.Services.Device.DeviceState.Synchronize && Status.State != Core.Framework.Services.Device.DeviceLinkState.Demo)
      {
        // Binary image of the incoming preset, compared below with what the device already holds.
        var presetRawData = DevicePresetMarshaller.FromPresetInfoToBinary(preset, null);
        // The preset is saved into slot 37 and immediately exported back, so the comparison uses
        // the device's own binary for that slot.
        await SavePreset(37, preset.Name);
        var lastpreset = await ExportPreset(37, "");
        var exportPresetCompletedEventArgs = lastpreset;
        if (presetRawData != null)
        {
          // When the device image already equals the incoming preset, the FIR upload and the load
          // into 0x26 are skipped and only Initialize runs.
          if (!presetRawData.SequenceEqual(exportPresetCompletedEventArgs.PresetRawData.ToArray()))
          {
            // With two filters both slots are written, with one only slot 0; a preset without
            // filters writes none.
            if (preset.FirFilters.Count == 2)
            {
              var firfilterA = preset.FirFilters[0];
              await UploadFIR(firfilterA.RawFir.ToArray(), 0);
              var firfilterB = preset.FirFilters[1];
              await UploadFIR(firfilterB.RawFir.ToArray(), 1);
            }
            else if (preset.FirFilters.Count == 1)
            {
              var firfilterA = preset.FirFilters[0];
              await UploadFIR(firfilterA.RawFir.ToArray(), 0);
            }
            // The preset binary goes in only after the FIR slots have been written and flagged.
            await ImportAndLoadPreset(0x26, presetRawData);
          }
          // Re-reads pages and parameters from the device so the view models reflect the written
          // preset; this happens whether or not anything was written.
          Initialize();
        }
        else
        {
          m_Log.Warn("KHDevice error converting preset{0}", this);
        }
      }
      else
      {
        if (Status.State == Core.Framework.Services.Device.DeviceLinkState.Demo)
        {
          // In Demo the parameters are fed to the same completion handlers a device read would
          // trigger, with DSP index 0 for A and 1 for B.
          var dspAAddresses = new List<int>();
          var dspBAddresses = new List<int>();
          preset.GetDspAParameter().ToList().ForEach(param =>
          {
            dspAAddresses.Add(param.Id);
            // The info event precedes the value event for each parameter, so the parameter's type
            // is known before its value arrives.
            OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 0, param.Id, param.Type, param.SubType));
            OnGetParamValueCompleted(new ParamValueEventArgs(0, 0, param.Id, param.Value));
          });
          preset.GetDspBParameter().ToList().ForEach(param =>
          {
            dspBAddresses.Add(param.Id);
            OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 1, param.Id, param.Type, param.SubType));
            OnGetParamValueCompleted(new ParamValueEventArgs(0, 1, param.Id, param.Value));
          });
          dspBAddresses.Sort();
          dspAAddresses.Sort();
          // V1000 mode and delays are sent only when they differ from the current values; e.g.
          // DelayA 10 and DelayB 20 against a preset with Delay 10 and Delay2 25 sends both
          // delays.
          if (V1KMode != preset.V1000Info.Mode)
          {
            await SetV1000Mode(preset.V1000Info.Mode);
          }

          if (DelayA != preset.V1000Info.Delay || DelayB != preset.V1000Info.Delay2)
          {
            // Both delays are cast to ushort, so values outside 0 to 65535 wrap.
            await SetV1000Delay((ushort)preset.V1000Info.Delay, (ushort)preset.V1000Info.Delay2);
          }

          // Reports success with the sorted address lists before marking the model initialized.
          OnImportConfigurationCompleted(new ImportConfigurationCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, dspAAddresses, dspBAddresses));
          IsInitialized = true;
          OnInitializeCompleted();
        }
      }
    }

    public override async Task<IPresetInfo> ExportConfiguration()
    {
      // Starts from the default preset so its parameter layout and ids act as the template that
      // the live values fill in.
      var preset = PresetProvider.GetDefaultPreset<Brd28KPresetInfoWhitFir>(this);
      preset.Date = DateTime.Now;
      preset.DeviceType = Type;
      preset.FwVersion = FirmVersion;
      // DspA and DspB are nested maps whose innermost values are parameter lists; each parameter
      // is looked up by Id in the live DSP view model.
      foreach (var A in preset.DspA)
      {
        foreach (var B in A.Value)
        {
          foreach (var param in B.Value)
          {
            param.SubType = DspA.Parameters[param.Id].SubType;
            param.Type = DspA.Parameters[param.Id].Type;
            // Every live parameter is read as a float view model; the stored value is whatever
            // that view model currently holds.
            param.Value = ((ParameterViewModel<float>)DspA.Parameters[param.Id]).Value;
          }
        }
      }

      foreach (var A in preset.DspB)
      {
        foreach (var B in A.Value)
        {
          foreach (var param in B.Value)
          {
            param.SubType = DspB.Parameters[param.Id].SubType;
            param.Type = DspB.Parameters[param.Id].Type;
            param.Value = ((ParameterViewModel<float>)DspB.Parameters[param.Id]).Value;
          }
        }
      }

      preset.V1000Info.Delay = DelayA;
      preset.V1000Info.Delay2 = DelayB;
      preset.V1000Info.Mode = V1KMode;
      preset.V1000Info.Preset = FxPreset;
      // Any FIR filters in the template preset are discarded, so the result holds only what the
      // dumps return.
      preset.FirFilters = new List<FIRFilter>();
      // Slot 0 is dumped before slot 1; in Demo both dumps succeed with the one-byte block, so two
      // filters are added.
      var eventFirA = await DumpFir(0);
      var eventFirB = await DumpFir(1);
      // Each filter whose dump succeeded is stored at 48 kHz with 400 as the last argument, whatever
      // the dump held; an empty slot (EEPROM 13 bit clear) adds none.
      if (eventFirA.Result == KarbusProtocolManager.KARBUS_OK)
        preset.FirFilters.Add(new FIRFilter(eventFirA.Data.ToArray(), SamplingFrequency.SampleRate48KHz, 400));
      if (eventFirB.Result == KarbusProtocolManager.KARBUS_OK)
        preset.FirFilters.Add(new FIRFilter(eventFirB.Data.ToArray(), SamplingFrequency.SampleRate48KHz, 400));
      return preset;
    }

    /// <summary>
    /// Reads the LED ring state through the status-dependent invoker, passing an OK result with all
    /// LEDs off as the prepared default.
    /// </summary>
    public async Task<GetValueCompleteddEventArgs<LedValue>> GetLedValue()
    {
      var eventArgs = await StatusDependentCommandInvokerHelper<GetValueCompleteddEventArgs<LedValue>>(KarbusRequestFactory.MicroGetLed(ID), OnGetLedCompleted, new GetValueCompleteddEventArgs<LedValue>(KarbusProtocolManager.KARBUS_OK, Guid.Empty, LedValue.LED_RING_ALL_OFF));
      return eventArgs;
    }

    /// <summary>
    /// Writes the LED value with the MicroSetLed request; the prepared default is a plain OK
    /// result.
    /// </summary>
    public async Task<SetParameterCompletedEventArgs> SetLedValue(LedValue value)
    {
      var eventArgs = await StatusDependentCommandInvokerHelper<SetParameterCompletedEventArgs>(KarbusRequestFactory.MicroSetLed(ID, value), OnSetLedCompleted, new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK));
      return eventArgs;
    }

    /// <summary>
    /// Builds a FIR image from a CSV file, writes it to the slot's flash area, marks the slot in
    /// EEPROM and then selects it on the DSP parameter. Any failed flash step or EEPROM read
    /// returns an error at once, leaving the earlier steps done.
    /// </summary>
    public async Task<SetParameterCompletedEventArgs> UploadFIRCoroutine(string filepath, int slotid, int dspid, int paramId)
    {
      NotNeedToBeProcessEventArgs notNeedToBeProcessEventArgs = null;
      const int flashPacketSize = 128;
      const int headerSize = 48;
      // Slot 0 uses flash area 144 and slot 1 uses area 145.
      var flashAddressStart = 144 + slotid;
      var currentFlashPosition = 0;
      byte slotflag = 0;
      var arrayheader = new byte[48];
      var firInfoBin = Utils.CSVToFirConverter(filepath);
      // Four bytes per tap: a 1024-byte conversion gives 256 taps.
      var numberOfTaps = (ushort)(firInfoBin.Count() / 4);
      var binSize = (uint)(firInfoBin.Count());
      // The header records the data size and tap count and always names the filter "USER FIR 0",
      // whatever the slot.
      var headerFilter = new FirHeaderMarshaller { bin_dataSize = binSize, tap_num = numberOfTaps, name = "USER FIR 0" };
      arrayheader = Utilits.StructureToByteArray(headerFilter);
      // The image is the 48-byte header followed by the tap data; with 1024 data bytes it is 1072
      // bytes and goes out as eight 128-byte packets plus one of 48.
      var dataupload = new byte[firInfoBin.Count() + headerSize];
      Array.Copy(arrayheader, 0, dataupload, 0, arrayheader.Count());
      Array.Copy(firInfoBin, 0, dataupload, headerSize, firInfoBin.Count());
      // The area must be selected and erased before programming; each step aborts the upload on a
      // protocol error.
      notNeedToBeProcessEventArgs = await SelectFlashArea(flashAddressStart);
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }
      notNeedToBeProcessEventArgs = await EraseFlashArea(flashAddressStart);
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }

      // Sends full 128-byte packets, and a shorter final one when the remainder is under 128
      // bytes; the position advances by exactly the bytes sent.
      while (currentFlashPosition < dataupload.Count())
      {
        byte[] packet;
        if (dataupload.Count() - currentFlashPosition < flashPacketSize)
        {
          packet = new byte[dataupload.Count() - currentFlashPosition];
          Array.Copy(dataupload, currentFlashPosition, packet, 0, dataupload.Count() - currentFlashPosition);
          currentFlashPosition += dataupload.Count() - currentFlashPosition;
        }
        else
        {
          packet = new byte[flashPacketSize];
          Array.Copy(dataupload, currentFlashPosition, packet, 0, flashPacketSize);
          currentFlashPosition += flashPacketSize;
        }
        notNeedToBeProcessEventArgs = await ProgrammingFlashArea(packet);
        if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
        {
          return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
        }
      }
      // Reads one byte at EEPROM address 13, the slot bitmask, so the other slot's bit is
      // preserved when this one is set.
      var valueslot = await EEPReadBlk((ushort)13, 1);
      if (valueslot.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }
      slotflag = valueslot.Data.ToArray()[0];
      // For slot 1 a mask of 0b01 becomes 0b11; a bit already set stays set.
      slotflag = (byte)(slotflag | (1 << slotid));
      await EEPWrite((ushort)13, slotflag);
      // The results of the EEPROM write and the parameter set are not checked, so the method
      // reports OK once the flash and bitmask read succeeded.
      await SetParameter(dspid, paramId, slotid);
      return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
    }

    /// <summary>
    /// Writes an already built image, header included as produced by the preset, into the slot's
    /// flash area and sets the slot bit, without selecting the slot on any DSP parameter.
    /// </summary>
    public async Task<SetParameterCompletedEventArgs> UploadFIR(byte[] payload, int slotid)
    {
      NotNeedToBeProcessEventArgs notNeedToBeProcessEventArgs = null;
      const int flashPacketSize = 128;
      const int headerSize = 48;
      var flashAddressStart = 144 + slotid;
      var currentFlashPosition = 0;
      byte slotflag = 0;
      // The payload is sent as given, with no header added; its length alone decides the packet
      // count, e.g. 300 bytes go as 128, 128 and 44.
      var dataupload = payload;
      notNeedToBeProcessEventArgs = await SelectFlashArea(flashAddressStart);
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }
      notNeedToBeProcessEventArgs = await EraseFlashArea(flashAddressStart);
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }

      // Same chunking loop as the CSV upload: the position stops exactly at the payload length.
      while (currentFlashPosition < dataupload.Count())
      {
        byte[] packet;
        if (dataupload.Count() - currentFlashPosition < flashPacketSize)
        {
          packet = new byte[dataupload.Count() - currentFlashPosition];
          Array.Copy(dataupload, currentFlashPosition, packet, 0, dataupload.Count() - currentFlashPosition);
          currentFlashPosition += dataupload.Count() - currentFlashPosition;
        }
        else
        {
          packet = new byte[flashPacketSize];
          Array.Copy(dataupload, currentFlashPosition, packet, 0, flashPacketSize);
          currentFlashPosition += flashPacketSize;
        }
        notNeedToBeProcessEventArgs = await ProgrammingFlashArea(packet);
        if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
        {
          return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
        }
      }
      // The read-modify-write of the bitmask keeps the other slot's flag unchanged.
      var valueslot = await EEPReadBlk((ushort)13, 1);
      if (valueslot.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR);
      }
      slotflag = valueslot.Data.ToArray()[0];
      // Setting bit slotid marks this slot as filled, which is what DumpFir checks before reading
      // it back.
      slotflag = (byte)(slotflag | (1 << slotid));
      await EEPWrite((ushort)13, slotflag);
      return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
    }

    /// <summary>
    /// Reads a slot's FIR image back from flash: header first, then as many packets as the header's
    /// data size requires.
    /// </summary>
    public async Task<ReadDataBlockEventArgs> DumpFir(int slotid)
    {
      NotNeedToBeProcessEventArgs notNeedToBeProcessEventArgs = null;
      const int headerSize = 48;
      const int flashPacketSize = 128;
      var flashAddressStart = 144 + slotid;
      var currentFlashPosition = 0;
      byte slotflag = 0;
      var headersizefirCombiinder = new byte[48];
      // In the Demo link state no flash is read and a one byte block is returned.
      if (Status.State == Core.Framework.Services.Device.DeviceLinkState.Demo)
      {
        return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 1, 13, new System.IO.MemoryStream(new byte[] { 1 }));
      }
      // Checks the EEPROM slot bitmask first; an empty slot or a failed read returns an error with
      // no data.
      var value = await EEPReadBlk((ushort)13, 1);
      if (value.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_ERROR, 0, 0, null);
      }
      slotflag = value.Data.ToArray()[0];
      if (((slotflag & (1 << slotid)) == 0))
      {
        return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_ERROR, 0, 0, null);
      }
      notNeedToBeProcessEventArgs = await SelectFlashArea(flashAddressStart);
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_ERROR, 0, 0, null);
      }
      // The first dump after selecting the area holds the 48-byte header at its start.
      var eventFirheader = await DumpFlashArea();
      var dataheader = eventFirheader.Data.ToArray();
      Array.Copy(dataheader, 0, headersizefirCombiinder, 0, headerSize);
      var firheader = Utilits.ByteArrayToStructure<FirHeaderMarshaller>(headersizefirCombiinder);
      // Total size is header plus the recorded data size; e.g. a data size of 200 gives a 248-byte
      // buffer.
      var firData = new byte[firheader.bin_dataSize + headerSize];
      Array.Copy(dataheader, 0, firData, 0, dataheader.Length);
      // The first dump is counted as one full 128-byte packet, so reading resumes at offset 128.
      currentFlashPosition = flashPacketSize;
      while (currentFlashPosition < firData.Length)
      {
        var eventFirPacket = await DumpFlashArea();
        var data = eventFirPacket.Data.ToArray();
        // The last packet is trimmed to the space left: for a 248-byte buffer the second dump
        // copies only 120 bytes.
        if ((currentFlashPosition + flashPacketSize > firData.Length))
        {
          Array.Copy(data, 0, firData, currentFlashPosition, (firData.Length - currentFlashPosition));
          currentFlashPosition += (firData.Length - currentFlashPosition);
        }
        else
        {
          Array.Copy(data, 0, firData, currentFlashPosition, flashPacketSize);
          currentFlashPosition += flashPacketSize;
        }
      }
      if (notNeedToBeProcessEventArgs.Result == KarbusProtocolManager.KARBUS_ERROR)
      {
        return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_ERROR, 0, 0, null);
      }
      // On success the returned length is header plus data size, and the stream carries the whole
      // image, header included.
      return new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, (int)(firheader.bin_dataSize + headerSize), 0, new System.IO.MemoryStream(firData));
    }
  }
}
