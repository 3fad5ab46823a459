/*
 * Event-argument types that carry the outcome of device operations from the code raising an event
 * to its handlers. Most of them carry an Int32 result code, plus DSP and parameter ids, a float
 * value, type codes, a Guid or a parameter count. Each constructor copies its arguments into
 * properties. Most setters are private, so those values are fixed once the event is raised.
 * SetCompletedEventArgs and FilterTypeChangedEventArgs have public setters, so any handler can
 * change what later handlers see.
 */
using System;
namespace MelviLix.Devices.BlueLine
{
    public class CurrentGuidChangedEventArgs : EventArgs
    {
        private Guid _newValue;
        /// <summary>
        /// Only the constructor assigns this, so a handler reads the Guid the event was raised
        /// with.
        /// </summary>
        public Guid NewValue { get { return _newValue; } private set { _newValue = value; } }
        public CurrentGuidChangedEventArgs(Guid newValue)
            : base()
        {
            NewValue = newValue;
        }
    }

    public class RestoreCompletedEventArgs : EventArgs
    {
        private Int32 _result;
        private Int32 _paramCount;
        public Int32 Result { get { return _result; } private set { _result = value; } }
        public Int32 ParamCount { get { return _paramCount; } private set { _paramCount = value; } }
        /// <summary>
        /// Argument order is result first, then count, and both are stored unchanged.
        /// </summary>
        public RestoreCompletedEventArgs(Int32 result, Int32 paramcount)
            : base()
        {
            Result = result;
            ParamCount = paramcount;
        }
    }

    public class SetCompletedEventArgs : EventArgs
    {
        private Int32 _result;
        /// <summary>
        /// Public setter: handlers share one instance, so a value written by one handler is what
        /// the next handler reads.
        /// </summary>
        public Int32 Result { get { return _result; } set { _result = value; } }
        public SetCompletedEventArgs(Int32 result) : base()
        {
            Result = result;
        }
    }

    public class GetParamValueEventArgs : EventArgs
    {
        private Int32 _id;
        private Int32 _dspId;
        private float _value;
        private Int32 _result;
        public Int32 Id { get { return _id; } private set { _id = value; } }
        public Int32 DspId { get { return _dspId; } private set { _dspId = value; } }
        public float Value { get { return _value; } private set { _value = value; } }
        public Int32 Result { get { return _result; } private set { _result = value; } }
        /// <summary>
        /// The parameter order is result, DSP id, parameter id, value, which differs from the
        /// property order; the paramid argument becomes Id.
        /// </summary>
        public GetParamValueEventArgs(Int32 result, Int32 dspid, Int32 paramid, float value)
            : base()
        {
            Result = result;
            DspId = dspid;
            Id = paramid;
            Value = value;
        }
    }

    public class GetParamInfoEventArgs : EventArgs
    {
        private Int32 _id;
        private Int32 _dspId;
        private Int32 _result;
        private Int32 _type;
        private Int32 _subType;
        public Int32 Id { get { return _id; } private set { _id = value; } }
        public Int32 DspId { get { return _dspId; } private set { _dspId = value; } }
        public Int32 Result { get { return _result; } private set { _result = value; } }
        public Int32 Type { get { return _type; } private set { _type = value; } }
        public Int32 SubType { get { return _subType; } private set { _subType = value; } }
        /// <summary>
        /// Same ordering as GetParamValueEventArgs, with type and subtype last: for example (0, 1,
        /// 12, 3, 5) gives Result 0, DspId 1, Id 12, Type 3, SubType 5.
        /// </summary>
        public GetParamInfoEventArgs(Int32 result, Int32 dspId, Int32 paramid, Int32 type, Int32 subtype)
            : base()
        {
            Result = result;
            DspId = dspId;
            Id = paramid;
            Type = type;
            SubType = subtype;
        }
    }

    public class FilterTypeChangedEventArgs : EventArgs
    {
        private Int32 _dspID;
        private Int32 _id;
        private Int32 _type;
        private Int32 _result;
        public Int32 DspID { get { return _dspID; } set { _dspID = value; } }
        public Int32 Id { get { return _id; } set { _id = value; } }
        public Int32 Type { get { return _type; } set { _type = value; } }
        public Int32 Result { get { return _result; } set { _result = value; } }
        public FilterTypeChangedEventArgs(Int32 result, Int32 dspid, Int32 id, Int32 type)
            : base()
        {
            Result = result;
            DspID = dspid;
            Id = id;
            Type = type;
        }
    }

    public class ImportConfigurationCompletedEventArgs : EventArgs
    {
        private Int32 _result;
        public Int32 Result { get { return _result; } private set { _result = value; } }
        public ImportConfigurationCompletedEventArgs(Int32 result)
            : base()
        {
            Result = result;
        }
    }
}
