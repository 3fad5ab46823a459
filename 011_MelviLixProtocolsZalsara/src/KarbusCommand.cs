/*
 * Holds the names of the older Karbus command table and a type that pairs such a name with its
 * one-byte code. KarbusCommand is set once through its constructor and cannot change afterwards.
 * KarbusCommandFactory builds no commands: it only holds string constants whose text equals their
 * identifiers. Nothing here links a constant to a code byte, so that pairing is made wherever a
 * KarbusCommand is constructed.
 */
namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// A command of the older (Karbus) command table: its name and its code byte.
    /// </summary>
    public class KarbusCommand
    {
        /// <summary>
        /// Stores both arguments as given: the name is not checked against the constants below, and
        /// any byte from 0 to 255 is accepted as a code.
        /// </summary>
        public KarbusCommand(string name, byte code)
        {
            Name = name;
            Code = code;
        }

        /// <summary>
        /// Private setters keep name and code fixed after construction; nothing here requires names
        /// or codes to be unique across commands.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// A single byte, so the table cannot hold more than 256 distinct codes.
        /// </summary>
        public byte Code { get; private set; }
    }

    /// <summary>
    /// The command names of the older (Karbus) command table; each name is its own text.
    /// </summary>
    public static class KarbusCommandFactory
    {
        /// <summary>
        /// Each constant is a compile-time const, so its text is copied into every assembly that
        /// uses it; changing a value takes effect there only after those assemblies are rebuilt.
        /// </summary>
        public const string GET_DEVICE_HEADER_COMMAND = "GET_DEVICE_HEADER_COMMAND";
        public const string GET_MICRO_FW_COMMAND = "GET_MICRO_FW_COMMAND";
        public const string GET_PARAMETER_COMMAND = "GET_PARAMETER_COMMAND";
        public const string GET_PARAMETER_INFO_COMMAND = "GET_PARAMETER_INFO_COMMAND";
        public const string SET_PARAMETER_INFO_COMMAND = "SET_PARAMETER_INFO_COMMAND";
        public const string SET_PARAMETER_LIGHT_COMMAND = "SET_PARAMETER_LIGHT_COMMAND";
        public const string GET_PRESET_COMMAND = "GET_PRESET_COMMAND";
        public const string GET_ANYTHING_CHANGED = "GET_ANYTHING_CHANGED";
        public const string GET_PRESET_NAME_COMMAND = "GET_PRESET_NAME_COMMAND";
        public const string LOAD_PRESET_COMMAND = "LOAD_PRESET_COMMAND";
        public const string SAVE_PRESET_TO_MEMORY_COMMAND = "SAVE_PRESET_TO_MEMORY_COMMAND";
        public const string SET_PARAMETER_COMMAND = "SET_PARAMETER_COMMAND";
        public const string READ_BLOCK_COMMAND = "READ_BLOCK_COMMAND";
        public const string WRITE_BLOCK_COMMAND = "WRITE_BLOCK_COMMAND";
        public const string SET_PARAMETER_STRING_COMMAND = "SET_PARAMETER_STRING_COMMAND";
        public const string GET_PARAMETER_STRING_COMMAND = "GET_PARAMETER_STRING_COMMAND";
        public const string UPDATE_DSP_FD_COMMAND = "UPDATE_DSP_FD_COMMAND";
        public const string UPDATE_MCU_FD_COMMAND = "UPDATE_MCU_FD_COMMAND";
        public const string GET_FW_VERION_COMMAND = "GET_FW_VERION_COMMAND";
        public const string UPDATE_RESOURCE_COMMAND = "UPDATE_RESOURCE_COMMAND";
        public const string SET_V1000_MODE_COMMAND = "SET_V1000_MODE_COMMAND";
        public const string GET_V1000_MODE_COMMAND = "GET_V1000_MODE_COMMAND";
        public const string GET_V1000_DELAY_COMMAND = "GET_V1000_DELAY_COMMAND";
        public const string SET_V1000_DELAY_COMMAND = "SET_V1000_DELAY_COMMAND";
        public const string SET_V1000_PRESETID = "SET_V1000_PRESETID";
        public const string GET_V1000_PRESETID = "GET_V1000_PRESETID";
        /// <summary>
        /// Mixed-case names keep their exact casing in the text, so an ordinal string comparison
        /// against them must match it letter for letter.
        /// </summary>
        public const string Set_Preset_Valid = "Set_Preset_Valid";
        public const string Check_Preset_Validity = "Check_Preset_Validity";
        public const string RESTORE_PRESET_COMMAND = "RESTORE_PRESET_COMMAND";
        public const string GET_RESOURCE_COMMAND = "GET_RESOURCE_COMMAND";
        public const string EXPORT_PRESET_COMMAND = "EXPORT_PRESET_COMMAND";
        public const string IMPORT_PRESET_COMMAND = "IMPORT_PRESET_COMMAND";
        public const string SET_LCD_ON_COMMAND = "SET_LCD_ON_COMMAND";
        public const string SET_LCD_OFF_COMMAND = "SET_LCD_OFF_COMMAND";
        public const string SET_LCD_AUTOPOWEROFF = "SET_LCD_AUTOPOWEROFF";
        public const string SEND_SET_I2C_MUX = "SEND_SET_I2C_MUX";
        public const string SEND_GET_I2C_MUX = "SEND_GET_I2C_MUX";
        public const string DISCOVERY_COMMAND = "DISCOVERY_COMMAND";
        public const string GET_SERIAL_NUMBER = "GET_SERIAL_NUMBER";
        public const string SET_SERIAL_NUMBER = "SET_SERIAL_NUMBER";
        public const string DEBUG_COMMAND_1 = "DEBUG_COMMAND_1";
        /// <summary>
        /// The Preset_ group below follows the same rule as the upper-case entries: each value
        /// spells out its identifier unchanged, underscores and casing included.
        /// </summary>
        public const string Preset_Get_Count = "Preset_Get_Count";
        public const string Preset_Read_Attribute = "Preset_Read_Attribute";
        public const string Preset_Read_Header = "Preset_Read_Header";
        public const string Preset_Read_Configuration = "Preset_Read_Configuration";
        public const string KPot_Read_Configuration = "KPot_Read_Configuration";
        public const string KPot_Write_Configuration = "KPot_Write_Configuration";
        public const string Preset_Write = "Preset_Write";
        public const string Preset_Read = "Preset_Read";
        public const string Select_Flash_Area = "Select_Flash_Area";
        public const string Erase_Flash_Area = "Erase_Flash_Area";
        public const string Program_Flash_Data = "Program_Flash_Data";
        public const string Micro_Reboot_Command = "Micro_Reboot_Command";
        public const string Dump_Flash_Data = "Dump_Flash_Data";
        public const string LCD_READ_REG = "LCD_READ_REG";
        public const string Micro_Set_Thr = "Micro_Set_Thr";
        public const string Micro_Get_Thr = "Micro_Get_Thr";
        public const string Led_Set = "Led_Set";
        /// <summary>
        /// As with every entry above, the value repeats the identifier, so the text alone tells
        /// which constant was used.
        /// </summary>
        public const string Led_Get = "Led_Get";
    }
}
