/*
 * Holds the in-memory form of a BRD28K preset: file path, identity and version fields, the UI
 * entities, a nested block of V1000 settings, and two parallel DSP maps (A and B). Each DSP map
 * keys parameter lists first by UI entity and then by channel. The base constructor creates every
 * collection and the V1000 block, so code that fills a preset can add to them at once without null
 * checks. Two subclasses extend it: one adds four pre-filled user configuration slots, the other
 * adds a list of FIR filters.
 */
using System;
using System.Collections.Generic;
using Core.Framework.Services;
using Core.Framework.Services.Preset;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K.Presets
{
    public class Brd28KPresetInfo : IPresetInfo
    {
        /// <summary>
        /// A plain settings holder for the V1000 fields. A new instance has zero delays and a zero
        /// preset number.
        /// </summary>
        public class V1000MetaData
        {
            private V1000Mode mode;

            public V1000Mode Mode
            {
                get { return mode; }
                set { mode = value; }
            }
            private float delay;

            public float Delay
            {
                get { return delay; }
                set { delay = value; }
            }

            private float delay2;

            public float Delay2
            {
                get { return delay2; }
                set { delay2 = value; }
            }
            private int preset;

            public int Preset
            {
                get { return preset; }
                set { preset = value; }
            }
        }

        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        private int deviceType;

        public int DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }
        private int presetType;

        public int PresetType
        {
            get { return presetType; }
            set { presetType = value; }
        }
        private Version ver;

        public Version Ver
        {
            get { return ver; }
            set { ver = value; }
        }
        private Version fwVersion;

        public Version FwVersion
        {
            get { return fwVersion; }
            set { fwVersion = value; }
        }

        private List<UIEntityInfo> uis;

        public List<UIEntityInfo> Uis
        {
            get { return uis; }
            // The setter is private, so the list created in the constructor is the only one this
            // class ever assigns. Callers change its contents, not the reference.
            private set { uis = value; }
        }
        /// <summary>
        /// Keyed first by UI entity and then by channel, and each leaf list holds that channel's
        /// parameters. DspB has the same shape.
        /// </summary>
        private Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dspA;

        public Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> DspA
        {
            get { return dspA; }
            set { dspA = value; }
        }
        private Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dspB;

        public Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> DspB
        {
            get { return dspB; }
            set { dspB = value; }
        }
        private V1000MetaData v1000Info;

        public V1000MetaData V1000Info
        {
            get { return v1000Info; }
            set { v1000Info = value; }
        }

        /// <summary>
        /// Every collection starts non-null and empty. On a fresh preset, GetDspAParameter and
        /// GetDspBParameter therefore return an empty sequence rather than failing.
        /// </summary>
        public Brd28KPresetInfo()
        {
            this.dspA = new Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>>();
            this.dspB = new Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>>();
            this.v1000Info = new V1000MetaData();
            this.uis = new List<UIEntityInfo>();
        }
        public IEnumerable<Parameter> GetDspAParameter()
        {
            return GetDspParameter(dspA);
        }

        public IEnumerable<Parameter> GetDspBParameter()
        {
            return GetDspParameter(dspB);
        }

        /// <summary>
        /// Flattens the two-level map into one list, walking entities, then channels, then
        /// parameters in dictionary enumeration order. For example, two entities that each have one
        /// channel of three parameters yield six items. The list is newly built, so adding to or
        /// removing from it leaves the dictionaries unchanged.
        /// </summary>
        private IEnumerable<Parameter> GetDspParameter(Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dsp)
        {
            List<Parameter> ret = new List<Parameter>();
            foreach (var entity in dsp)
            {
                foreach (var channel in entity.Value)
                {
                   foreach (var parameter in channel.Value)
                    {
                        ret.Add(parameter);
                    }
                }
            }
            return ret;
        }
    }

    public class Brd28KConfigurablePresetInfo : Brd28KPresetInfo, IOutputConfigurablePreset
    {
        private List<FactoryPresetUserConfigurationInfo> configuration;
        /// <summary>
        /// Pre-fills exactly four default slots, so indexes 0 to 3 can be read or assigned straight
        /// away; the initial capacity of 4 matches that count. The public setter can still replace
        /// the list with one of any length.
        /// </summary>
        public Brd28KConfigurablePresetInfo()
        {
            Configurations = new List<FactoryPresetUserConfigurationInfo>(4);
            Configurations.Add(new FactoryPresetUserConfigurationInfo());
            Configurations.Add(new FactoryPresetUserConfigurationInfo());
            Configurations.Add(new FactoryPresetUserConfigurationInfo());
            Configurations.Add(new FactoryPresetUserConfigurationInfo());
        }
        public List<FactoryPresetUserConfigurationInfo> Configurations
        {
            get { return configuration; }
            set { configuration = value; }
        }
    }

    public class Brd28KPresetInfoWhitFir : Brd28KPresetInfo, ISupportFirFilters
    {
        private List<FIRFilter> firFilters;

        /// <summary>
        /// Starts with an empty filter list so callers can add filters without a null check.
        /// </summary>
        public Brd28KPresetInfoWhitFir()
        {
            FirFilters = new List<FIRFilter>();
        }
        public List<FIRFilter> FirFilters
        {
            get { return firFilters; }
            set { firFilters = value; }
        }
    }
}
