/*
 * Defines shared read-only string keys for parameters: result, board id, type, name, serial number
 * and firmware version. Callers use these fields instead of repeating the literal text.
 */
using System;

namespace Core.Framework.Services.Connection
{
	public class ProtocolManagerGenericParameter
	{
        public static readonly string Result = "Result";

        public static readonly string BoardID = "BoardIdParameter";

        public static readonly string Type = "TypeParameter";

        public static readonly string Name = "NameParameter";

        public static readonly string SerialNumber = "SerialNumberParameter";

        public static readonly string FirmwareVersionParameter = "FirmwareVersionParameter";
	}
}
