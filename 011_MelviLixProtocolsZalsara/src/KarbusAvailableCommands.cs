/*
 * Builds a fixed catalogue of protocol commands, each a KarbusCommand that pairs an entry from
 * KarbusCommandFactory with a one-byte code. Every entry is a static readonly field, so it is
 * created once during the class's static initialization and then shared by all callers, and no
 * field can be reassigned. The codes are not unique. Get and set variants of one setting share a
 * code, and some unrelated commands share one too, so a code alone does not identify an entry.
 * Only the factory argument tells entries with equal codes apart.
 */
namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Static class with fields only: it cannot be instantiated, and callers read entries directly,
    /// e.g. KarbusAvailableCommands.LOAD_PRESET_COMMAND.
    /// </summary>
    public static class KarbusAvailableCommands
    {
        /// <summary>
        /// The device header and MCU firmware queries both use code 0x00, so these two entries
        /// differ only in their factory argument.
        /// </summary>
        public static readonly KarbusCommand GET_DEVICE_HEADER_COMMAND= new KarbusCommand(KarbusCommandFactory.GET_DEVICE_HEADER_COMMAND, 0x00);
        public static readonly KarbusCommand GET_MICRO_FW_COMMAND     = new KarbusCommand(KarbusCommandFactory.GET_MICRO_FW_COMMAND     , 0x00);
        public static readonly KarbusCommand GET_PARAMETER_COMMAND    = new KarbusCommand(KarbusCommandFactory.GET_PARAMETER_COMMAND    , 0x01);
        public static readonly KarbusCommand GET_PARAMETER_INFO_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_PARAMETER_INFO_COMMAND, 0x06);
        public static readonly KarbusCommand SET_PARAMETER_INFO_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_PARAMETER_INFO_COMMAND, 0x07);
        public static readonly KarbusCommand SET_PARAMETER_LIGHT_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_PARAMETER_LIGHT_COMMAND, 0x0A);
        /// <summary>
        /// 0x0F is used again by KPot_Write_Configuration further down.
        /// </summary>
        public static readonly KarbusCommand GET_PRESET_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_PRESET_COMMAND, 0x0F);

        public static readonly KarbusCommand GET_ANYTHING_CHANGED = new KarbusCommand(KarbusCommandFactory.GET_ANYTHING_CHANGED , 0x20);
        public static readonly KarbusCommand GET_PRESET_NAME_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_PRESET_NAME_COMMAND, 0x22);
        public static readonly KarbusCommand LOAD_PRESET_COMMAND = new KarbusCommand(KarbusCommandFactory.LOAD_PRESET_COMMAND, 0x24);
        public static readonly KarbusCommand SAVE_PRESET_TO_MEMORY_COMMAND = new KarbusCommand(KarbusCommandFactory.SAVE_PRESET_TO_MEMORY_COMMAND, 0x26);

        /// <summary>
        /// SET_PARAMETER_COMMAND and READ_BLOCK_COMMAND share 0x30; READ_BLOCK_COMMAND and
        /// WRITE_BLOCK_COMMAND sit on adjacent codes 0x30 and 0x31.
        /// </summary>
        public static readonly KarbusCommand SET_PARAMETER_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_PARAMETER_COMMAND, 0x30);
        public static readonly KarbusCommand READ_BLOCK_COMMAND = new KarbusCommand(KarbusCommandFactory.READ_BLOCK_COMMAND, 0x30);
        public static readonly KarbusCommand WRITE_BLOCK_COMMAND = new KarbusCommand(KarbusCommandFactory.WRITE_BLOCK_COMMAND, 0x31);

        public static readonly KarbusCommand SET_PARAMETER_STRING_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_PARAMETER_STRING_COMMAND, 0x32);
        public static readonly KarbusCommand GET_PARAMETER_STRING_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_PARAMETER_STRING_COMMAND, 0x33);
        /// <summary>
        /// Codes 0x50, 0x51 and 0x52 in this group reappear as Select_Flash_Area, Erase_Flash_Area
        /// and Program_Flash_Data below, so the same byte stands for a different entry in each
        /// group.
        /// </summary>
        public static readonly KarbusCommand UPDATE_DSP_FD_COMMAND = new KarbusCommand(KarbusCommandFactory.UPDATE_DSP_FD_COMMAND, 0x40);
        public static readonly KarbusCommand UPDATE_MCU_FD_COMMAND = new KarbusCommand(KarbusCommandFactory.UPDATE_MCU_FD_COMMAND, 0x50);
        public static readonly KarbusCommand GET_FW_VERION_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_FW_VERION_COMMAND, 0x51);
        public static readonly KarbusCommand UPDATE_RESOURCE_COMMAND = new KarbusCommand(KarbusCommandFactory.UPDATE_RESOURCE_COMMAND, 0x52);

        /// <summary>
        /// Each setting here uses one code for both directions: mode 0x60, delay 0x61, preset id
        /// 0x62. Set_Preset_Valid, Check_Preset_Validity and RESTORE_PRESET_COMMAND take the next
        /// codes, 0x63 to 0x65.
        /// </summary>
        public static readonly KarbusCommand SET_V1000_MODE_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_V1000_MODE_COMMAND, 0x60);
        public static readonly KarbusCommand GET_V1000_MODE_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_V1000_MODE_COMMAND, 0x60);
        
        public static readonly KarbusCommand GET_V1000_DELAY_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_V1000_DELAY_COMMAND, 0x61);
        public static readonly KarbusCommand SET_V1000_DELAY_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_V1000_DELAY_COMMAND, 0x61);
        public static readonly KarbusCommand SET_V1000_PRESETID = new KarbusCommand(KarbusCommandFactory.SET_V1000_PRESETID, 0x62);
        public static readonly KarbusCommand GET_V1000_PRESETID = new KarbusCommand(KarbusCommandFactory.GET_V1000_PRESETID, 0x62);
        public static readonly KarbusCommand Set_Preset_Valid = new KarbusCommand(KarbusCommandFactory.Set_Preset_Valid, 0x63);
        public static readonly KarbusCommand Check_Preset_Validity = new KarbusCommand(KarbusCommandFactory.Check_Preset_Validity, 0x64);
        public static readonly KarbusCommand RESTORE_PRESET_COMMAND = new KarbusCommand(KarbusCommandFactory.RESTORE_PRESET_COMMAND, 0x65);
        
        public static readonly KarbusCommand GET_RESOURCE_COMMAND = new KarbusCommand(KarbusCommandFactory.GET_RESOURCE_COMMAND, 0x70);
        public static readonly KarbusCommand EXPORT_PRESET_COMMAND = new KarbusCommand(KarbusCommandFactory.EXPORT_PRESET_COMMAND, 0x72);
        public static readonly KarbusCommand IMPORT_PRESET_COMMAND = new KarbusCommand(KarbusCommandFactory.IMPORT_PRESET_COMMAND, 0x73);

        /// <summary>
        /// LCD on and LCD off share 0xCA and differ only in the factory entry; auto power-off has
        /// its own code, 0xCB.
        /// </summary>
        public static readonly KarbusCommand SET_LCD_ON_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_LCD_ON_COMMAND, 0xCA);
        public static readonly KarbusCommand SET_LCD_OFF_COMMAND = new KarbusCommand(KarbusCommandFactory.SET_LCD_OFF_COMMAND, 0xCA);
        public static readonly KarbusCommand SET_LCD_AUTOPOWEROFF = new KarbusCommand(KarbusCommandFactory.SET_LCD_AUTOPOWEROFF, 0xCB);

        /// <summary>
        /// Get and set of the I2C mux share 0xCC; discovery follows on 0xCD.
        /// </summary>
        public static readonly KarbusCommand SEND_SET_I2C_MUX = new KarbusCommand(KarbusCommandFactory.SEND_SET_I2C_MUX, 0xCC);
        public static readonly KarbusCommand SEND_GET_I2C_MUX = new KarbusCommand(KarbusCommandFactory.SEND_GET_I2C_MUX, 0xCC);
        public static readonly KarbusCommand DISCOVERY_COMMAND = new KarbusCommand(KarbusCommandFactory.DISCOVERY_COMMAND, 0xCD);

        /// <summary>
        /// Reading and writing the serial number both use 0xE1.
        /// </summary>
        public static readonly KarbusCommand GET_SERIAL_NUMBER = new KarbusCommand(KarbusCommandFactory.GET_SERIAL_NUMBER, 0xE1);
        public static readonly KarbusCommand SET_SERIAL_NUMBER = new KarbusCommand(KarbusCommandFactory.SET_SERIAL_NUMBER, 0xE1);
        public static readonly KarbusCommand DEBUG_COMMAND_1 = new KarbusCommand(KarbusCommandFactory.DEBUG_COMMAND_1, 0xFF);

        /// <summary>
        /// This group is not in ascending order and reuses codes from above: 0x0F matches
        /// GET_PRESET_COMMAND, while 0x10 and 0x11 are used only here.
        /// </summary>
        public static readonly KarbusCommand Preset_Get_Count = new KarbusCommand(KarbusCommandFactory.Preset_Get_Count, 0x19);
        public static readonly KarbusCommand Preset_Read_Attribute = new KarbusCommand(KarbusCommandFactory.Preset_Read_Attribute, 0x1A);
        public static readonly KarbusCommand Preset_Read_Header = new KarbusCommand(KarbusCommandFactory.Preset_Read_Header, 0x1B);
        public static readonly KarbusCommand Preset_Read_Configuration = new KarbusCommand(KarbusCommandFactory.Preset_Read_Configuration, 0x1C);
        public static readonly KarbusCommand KPot_Read_Configuration = new KarbusCommand(KarbusCommandFactory.KPot_Read_Configuration, 0x0E);
        public static readonly KarbusCommand KPot_Write_Configuration = new KarbusCommand(KarbusCommandFactory.KPot_Write_Configuration, 0x0F);
        public static readonly KarbusCommand Preset_Write = new KarbusCommand(KarbusCommandFactory.Preset_Write, 0x10);
        public static readonly KarbusCommand Preset_Read = new KarbusCommand(KarbusCommandFactory.Preset_Read, 0x11);

        /// <summary>
        /// These five take the consecutive codes 0x50 to 0x54, overlapping UPDATE_MCU_FD_COMMAND,
        /// GET_FW_VERION_COMMAND and UPDATE_RESOURCE_COMMAND on 0x50 to 0x52.
        /// </summary>
        public static readonly KarbusCommand Select_Flash_Area = new KarbusCommand(KarbusCommandFactory.Select_Flash_Area, 0x50);
        public static readonly KarbusCommand Erase_Flash_Area = new KarbusCommand(KarbusCommandFactory.Erase_Flash_Area, 0x51);
        public static readonly KarbusCommand Program_Flash_Data = new KarbusCommand(KarbusCommandFactory.Program_Flash_Data, 0x52);
        public static readonly KarbusCommand Micro_Reboot_Command = new KarbusCommand(KarbusCommandFactory.Micro_Reboot_Command, 0x53);
        public static readonly KarbusCommand Dump_Flash_Data = new KarbusCommand(KarbusCommandFactory.Dump_Flash_Data, 0x54);

        public static readonly KarbusCommand LCD_READ_REG = new KarbusCommand(KarbusCommandFactory.LCD_READ_REG, 0xD0);

        /// <summary>
        /// The field names end in _Command while the factory members they wrap do not. Set and get
        /// of the threshold share 0x85.
        /// </summary>
        public static readonly KarbusCommand Micro_Set_Thr_Command = new KarbusCommand(KarbusCommandFactory.Micro_Set_Thr, 0x85);
        public static readonly KarbusCommand Micro_Get_Thr_Command = new KarbusCommand(KarbusCommandFactory.Micro_Get_Thr, 0x85);

        /// <summary>
        /// 0xa0 is written in lower case but is the same value as 0xA0; get and set share it.
        /// </summary>
        public static readonly KarbusCommand Led_Set_Command = new KarbusCommand(KarbusCommandFactory.Led_Set, 0xa0);
        public static readonly KarbusCommand Led_Get_Command = new KarbusCommand(KarbusCommandFactory.Led_Get, 0xa0);
    }
}
