/*
 * Holds one preference value of a fixed type: integer, string, boolean or float. The constructor
 * overload that is chosen fixes ValueType, and each setter writes only when its type matches, so
 * writes of any other type are silently dropped. Getters for the other types return their
 * defaults: 0, null, false or 0.0.
 */
using System;

namespace Teldelix.Core.Preferences
{
    internal struct PrefsEntry
    {
        /// <summary>
        /// Only the field matching _valueType carries meaning; the others keep their defaults.
        /// </summary>
        private int _intValue;
        private string _stringValue;
        private bool _boolValue;
        private float _floatValue;
        private PrefsValueType _valueType;

        public PrefsEntry(Int32 value)
        {
            _valueType = PrefsValueType.Integer;
            _intValue = value;
            _stringValue = null;
            _boolValue = false;
            _floatValue = 0.0f;
        }

        public PrefsEntry(String value)
        {
            _valueType = PrefsValueType.String;
            _stringValue = value;
            _intValue = 0;
            _boolValue = false;
            _floatValue = 0.0f;
        }

        public PrefsEntry(Boolean value)
        {
            _valueType = PrefsValueType.Boolean;
            _boolValue = value;
            _intValue = 0;
            _stringValue = null;
            _floatValue = 0.0f;
        }

        public PrefsEntry(Single value)
        {
            _valueType = PrefsValueType.Float;
            _floatValue = value;
            _intValue = 0;
            _stringValue = null;
            _boolValue = false;
        }


        /// <summary>
        /// Assigning to an entry of another type does nothing, e.g. setting 5 on a string entry
        /// leaves IntValue at 0.
        /// </summary>
        public int IntValue
        {
            get { return _intValue; }
            set
            {
                if (_valueType == PrefsValueType.Integer)
                    _intValue = value;
            }
        }

        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                if (_valueType == PrefsValueType.String)
                    _stringValue = value;
            }
        }

        public bool BoolValue
        {
            get { return _boolValue; }
            set
            {
                if (_valueType == PrefsValueType.Boolean)
                    _boolValue = value;
            }
        }

        public float FloatValue
        {
            get { return _floatValue; }
            set
            {
                if (_valueType == PrefsValueType.Float)
                    _floatValue = value;
            }
        }

        /// <summary>
        /// Fixed at construction and has no setter, so an entry never changes type.
        /// </summary>
        public PrefsValueType ValueType { get { return _valueType; } }
    }
}
