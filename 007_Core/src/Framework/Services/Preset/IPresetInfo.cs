/*
 * Preset contracts. IPresetInfo describes a saved configuration by name, date, device type, preset
 * type, Ver and FwVersion. IPresetManagerInfo lists the device types a manager supports and its
 * default file extension. IPresetManager imports or exports a preset file for a device as a Task.
 * IPresettable lets an object validate, apply and produce an IPresetInfo.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Framework.Instruments;
using Core.Framework.Services.Device;

namespace Core.Framework.Services.Preset
{
    public interface IPresetInfo
    {
        String Name { get; set; }
        DateTime Date { get; set; }
        int DeviceType { get; set; }
        int PresetType { get; set; }
        Version Ver { get; set; }
        Version FwVersion { get; set; }
    }

    public interface IPresetManagerInfo
    {
        IList<int> SupportedDevices { get; }
        String DefaultExtension { get; }
        String PresetName { get; }
        int Type { get; }
    }

    public interface IPresetManager
    {
        IPresetManagerInfo PresetInfo { get; }
        Task Import( String filepath, IDevice dev, Boolean showOption );
        Task Export( String filepath, IDevice dev, Boolean showOption );
    }

    public interface IPresettable
    {
        Boolean CheckConfigurationValidity(IPresetInfo presetInfo);
        void ImportConfiguration( IPresetInfo presetInfo );
        IPresetInfo ExportConfiguration( );
    }
}
