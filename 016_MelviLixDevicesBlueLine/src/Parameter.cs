/*
 * Mutable record of one device parameter: id, value, min/max bounds and type codes; nothing keeps
 * Value inside the bounds.
 */
namespace MelviLix.Devices.BlueLine
{
    public class Parameter
    {
        public Parameter()
        {
            // NaN, not the default 0, marks a value never set; test it with float.IsNaN, because
            // NaN equals nothing, itself included.
            Value = float.NaN;
        }

        private int _id;
        private float _value;
        private float _minValue;
        private float _maxValue;
        private int _type;
        private int _subType;

        public int ID { get { return this._id; } set { this._id = value; } }
        public float Value { get { return this._value; } set { this._value = value; } }
        public float MinValue { get { return this._minValue; } set { this._minValue = value; } }
        public float MaxValue { get { return this._maxValue; } set { this._maxValue = value; } }
        public int Type { get { return this._type; } set { this._type = value; } }
        public int SubType { get { return this._subType; } set { this._subType = value; } }
    }
}
