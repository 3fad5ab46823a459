/*
 * Holds one preset in memory: name, date, device type, firmware version, an opaque byte blob,
 * per-entity parameter lists and compressor curves. KBPreset fills it when loading and reads it
 * when saving. The constructor creates every collection, so both can add to or loop over them
 * without null checks. Through the alias, Parameter here means the Core.Framework.Services type,
 * not the BlueLine Parameter class.
 */
using Core.Framework.Services;
using System;
using System.Collections.Generic;

namespace MelviLix.Devices.BlueLine.Presets
{
    using Parameter = Core.Framework.Services.Parameter;

    public class KBPresetInfo
    {
        private String _name;
        private DateTime _date;
        private Int32 _deviceType;
        private Int32 _presetType;
        private Version _ver;
        private Version _fwVersion;
        // _privateData
        // 상세 내용을 알수 없음.
        // 그대로 Preset 파일에 base64로 인코딩 되어저장됨
        private List<byte> _privateData;
        /// <summary>
        /// Maps each UI entity to its parameter list; Save writes the entities in this dictionary's
        /// enumeration order and skips entries whose list is empty.
        /// </summary>
        private Dictionary<UIEntityInfo, List<Parameter>> _dspA;
        private List<UIEntityInfo> _uis;
        private List<KBDevice.CompressorCurve> _curves;
        private Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> _dspChannel;

        public String Name { get { return _name; } set { _name = value; } }
        public DateTime Date { get { return _date; } set { _date = value; } }
        public Int32 DeviceType { get { return _deviceType; } set { _deviceType = value; } }
        public Int32 PresetType { get { return _presetType; } set { _presetType = value; } }
        public Version Ver { get { return _ver; } set { _ver = value; } }
        public Version FwVersion { get { return _fwVersion; } set { _fwVersion = value; } }
        public List<byte> PrivateData { get { return _privateData; } set { _privateData = value; } }
        public Dictionary<UIEntityInfo, List<Parameter>> DspA { get { return _dspA; } set { _dspA = value; } }
        /// <summary>
        /// Load adds each entity to both this list and DspA as the same instance.
        /// </summary>
        public List<UIEntityInfo> Uis { get { return _uis; } private set { _uis = value; } }
        public List<KBDevice.CompressorCurve> Curves { get { return _curves; } set { _curves = value; } }
        public Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>> DspChannel { get { return _dspChannel; } set { _dspChannel = value; } }

        public KBPresetInfo()
        {
            DspA = new Dictionary<UIEntityInfo, List<Parameter>>();
            Uis = new List<UIEntityInfo>();
            PrivateData = new List<byte>();
            DspChannel = new Dictionary<UIEntityInfo, Dictionary<Channel, List<Parameter>>>();
            Curves = new List<KBDevice.CompressorCurve>();
        }

        /// <summary>
        /// Its members are private, so outside code can only create instances; as a DspChannel key
        /// with no Equals override, two instances match only by reference.
        /// </summary>
        public class Channel
        {
            private String _name;
            private Int32 _id;

            private String Name { get { return _name; } set { _name = value; } }
            private Int32 Id { get { return _id; } set { _id = value; } }
        }
    }
}
