/*
 * Plain data holder for a preset: a name, a numeric identifier and a PresetValidity value, all set
 * by the full constructor or given fallback values by the parameterless one.
 */
using System;

namespace MelviLix.Devices.BRD28K.Audio.Components.Models
{
    public class SigmaPresetModel
    {
        public string Name
        {
            get;
            set;
        }

        public int ID
        {
            get;
            set;
        }

        public PresetValidity Validity
        {
            get;
            set;
        }

        public SigmaPresetModel(String name, Int32 id, PresetValidity validity)
        {
            this.Name = name;
            this.ID = id;
            this.Validity = validity;
        }

        /// <summary>
        /// Yields an Invalid preset with ID 0.
        /// </summary>
        public SigmaPresetModel()
        {
            Name = "UnsetName";
            ID = 0;
            this.Validity = PresetValidity.Invalid;
        }
    }
}
