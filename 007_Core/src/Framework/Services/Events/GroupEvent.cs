/*
 * Defines a generic event with string constants for Command values and Parameters keys, such as a
 * schema change carrying sender, old and new schema. Parameters starts as an empty dictionary, so
 * entries can be added without a null check.
 */
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public static class GroupEventAvailableCommand
    {
        public static readonly string SchemaChanged = "DeviceSchemaChangedCommand";
    }

    public static class GroupEventAvailableParameters
    {
        public static readonly string Sender = "SenderParameter";
        public static readonly string OldSchema = "OldSchemaParameter";
        public static readonly string NewSchema = "NewSchemaParameter";
    }

    public class GroupEvent : IGenericEvents
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public Dictionary<string, object> Parameters { get; set; }

        public GroupEvent()
        {
            Parameters = new Dictionary<string, object>();
        }
    }
}
