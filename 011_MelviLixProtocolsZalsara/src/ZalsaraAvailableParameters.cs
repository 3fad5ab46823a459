/*
 * Gathers the string keys that name this protocol's parameters as static read-only fields, so all
 * users refer to one shared text per parameter. Five of the keys take their text from
 * ProtocolManagerGenericParameter instead of a literal, which ties them to the generic names.
 */
using Core.Framework.Services.Connection;

namespace MelviLix.Protocols.Zalsara
{
    public class ZalsaraAvailableParameters
    {
        /// <summary>
        /// The constructor does nothing and the class has no instance fields, so an instance holds
        /// no state; every key is reached through the type.
        /// </summary>
        public ZalsaraAvailableParameters()
        {

        }
        /// <summary>
        /// Being static readonly rather than const, these values are read at run time. The key is
        /// the exact text on the right, not the field name.
        /// </summary>
        public static readonly string FloatValue = "flotaValue";
        public static readonly string IntValue = "intValue";
        public static readonly string UShortValue = "UnsignedShortValue";
        public static readonly string Device = "Device";
        public static readonly string BoardID = ProtocolManagerGenericParameter.BoardID;
        public static readonly string ParameterID = "ParameterId";
        public static readonly string DspID = "DspId";
        public static readonly string Type = ProtocolManagerGenericParameter.Type;
        public static readonly string SubType = "ParameterSubType";
        public static readonly string Address = "AddressParameter";
        public static readonly string Len = "Lenght";
        public static readonly string Result = "Result";
        public static readonly string BytesDataStream = "BytesDataStream";
        public static readonly string Size = "Size";
        public static readonly string PresetID = "PresetId";
        public static readonly string Name = ProtocolManagerGenericParameter.Name;
        public static readonly string Mode = "BootMode";
        public static readonly string Store = "StoreParameter";
        public static readonly string FirmwareVersion = ProtocolManagerGenericParameter.FirmwareVersionParameter;
        public static readonly string IsAnyThingChanged = "IsAnyThingChangedParameter";
        public static readonly string ValiditySet = "IsValidityBitSetParameter";
        public static readonly string Count = "CountParameter";
        public static readonly string DspFirmwareVersion = "DspFirmwareVersionParameter";
        public static readonly string FilePath = "FilePathParameter";
        public static readonly string ChunkID = "ChunkIDParameter";
        public static readonly string SerialNumber = ProtocolManagerGenericParameter.SerialNumber;
        public static readonly string Flag = "FlagParameter";
    }
}
