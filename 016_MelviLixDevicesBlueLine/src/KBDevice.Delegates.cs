using System.ComponentModel.Composition;
using Core.Framework.Services.Device;
using Core.Framework.Services.Preset;
using Core.Framework.Services.UI;
using Core.Framework.Services;
using Core.Framework;

namespace MelviLix.Devices.BlueLine
{
    /// <summary>
    /// Get Parameter Value operation is completed.
    /// </summary>
    public delegate void GetParamValueCompletedEventHandler(object sender, GetParamValueEventArgs e);

    /// <summary>
    /// Set Parameter Value operation is completed.
    /// </summary>
    public delegate void SetParamValueCompletedEventHandler(object sender, SetCompletedEventArgs e);

    /// <summary>
    /// Get Paramter Info is completed.
    /// </summary>
    public delegate void GetParamInfoCompletedEventHandler(object sender, GetParamInfoEventArgs e);

    /// <summary>
    /// Restore parameters is completed.
    /// </summary>
    public delegate void RestoreParameterCompletedEventHandler(object sender, RestoreCompletedEventArgs e);

    /// <summary>
    /// Store operation is completed.
    /// </summary>
    public delegate void StoreCompletedEventHandler(object sender, StoreCompletedEventArgs e);

    /// <summary>
    /// Eeprom has value 0 and Ram has value 1; reordering the members changes these values wherever
    /// they are stored or sent.
    /// </summary>
    public enum RestoreMode : int { Eeprom, Ram };

    /// <summary>
    /// Signature for handlers notified when reading private data finishes; the result is carried in
    /// the event args.
    /// </summary>
    public delegate void ReadPrivateDataCompletedEventHandler(object sender, ReadPrivateDataCompletedEventArgs e);


    /// <summary>
    /// Signature for handlers notified when the current GUID changes; the new value is carried in
    /// the event args.
    /// </summary>
    public delegate void CurrentGuidChangedEventHandler(object sender, CurrentGuidChangedEventArgs e);


    /// <summary>
    /// Signature for handlers notified when the filter type changes; the new value is carried in
    /// the event args.
    /// </summary>
    public delegate void FilterTypeChangedEventHandler(object sender, FilterTypeChangedEventArgs e);
}
