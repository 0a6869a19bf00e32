#region

using System;
using Newtonsoft.Json;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// Filed value type.
	/// </summary>
	[JsonConverter(typeof(RequestFieldValue.CustomJSONSerializer))]
	public struct RequestFieldValue
	{
		/// <summary>
		/// The _boolean _ value.
		/// </summary>
		private bool _boolean;

		/// <summary>
		/// The _number _ value.
		/// </summary>
		private double _number;

		/// <summary>
		/// The _string _ value.
		/// </summary>
		private string _string;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestFieldValue" /> struct.
        /// </summary>
        /// <param name="value">The numeric value.</param>
        public RequestFieldValue(double value)
            : this()
        {
            // Each constructor sets all three backing fields so the fields not matching Type hold
            // fixed defaults.
            Type = RequestFieldValueType.Number;
            _number = value;
            _string = null;
            _boolean = false;
        }        

		/// <summary>
		/// Initializes a new instance of the <see cref="RequestFieldValue" /> struct.
		/// </summary>
		/// <param name="value">The string value.</param>
		public RequestFieldValue(string value)
			: this()
		{
			Type = RequestFieldValueType.String;
			_number = 0.0;
			_string = value;
			_boolean = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RequestFieldValue" /> struct.
		/// </summary>
		/// <param name="value">The boolean value.</param>
		public RequestFieldValue(bool value)
			: this()
		{
			Type = RequestFieldValueType.Boolean;
			_number = 0.0;
			_string = null;
			_boolean = value;
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public RequestFieldValueType Type { get; set; }

		/// <summary>
		/// Gets the string value.
		/// </summary>
		/// <value>
		/// The string value.
		/// </value>
		public string StringValue { get { return _string; } }

		/// <summary>
		/// Gets the boolean value.
		/// </summary>
		/// <value>
		/// The boolean value.
		/// </value>
		public bool BooleanValue { get { return _boolean; } }

		/// <summary>
		/// Gets the numeric value.
		/// </summary>
		/// <value>
		/// The numeric value.
		/// </value>
		public double NumberValue { get { return _number; } }

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			switch (Type)
			{
				case RequestFieldValueType.Number:
					// This uses the current culture, so a decimal separator may be a comma; JSON
					// serialization below writes the double directly and is unaffected.
					return _number.ToString();
				case RequestFieldValueType.Boolean:
					// Boolean.ToString gives "True" or "False" with a capital letter, not
					// JSON-style lowercase.
					return _boolean.ToString();
				case RequestFieldValueType.String:
					return _string;
				default:
					return string.Empty;
			}
		}

        /// <summary>
        /// The CustomJSONSerializer
        /// </summary>
        public class CustomJSONSerializer : JsonConverter
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RequestFieldValue.CustomJSONSerializer"/> class.
            /// </summary>
            public CustomJSONSerializer()
            {
            }

            /// <summary>
            /// Writes the json.
            /// </summary>
            /// <param name="writer">The writer.</param>
            /// <param name="value">The value.</param>
            /// <param name="serializer">The serializer.</param>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Because of the JsonConverter attribute, a field is written as a bare JSON value
                // such as 3.5, true or "x" rather than as an object with its private members.
                RequestFieldValue fieldValue = (RequestFieldValue)value;
                switch (fieldValue.Type)
                {
                    case RequestFieldValueType.Boolean:
                        writer.WriteValue(fieldValue._boolean);
                        break;
                    case RequestFieldValueType.Number:
                        writer.WriteValue(fieldValue._number);
                        break;
                    case RequestFieldValueType.String:
                        writer.WriteValue(fieldValue._string);
                        break;
                    // An unknown Type writes nothing, which can leave the writer expecting a value
                    // for the current property.
                    default:
                        break;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this <see cref="RequestFieldValue.CustomJSONSerializer"/> can read.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance can read; otherwise, <c>false</c>.
            /// </value>
            public override bool CanRead
            {
                // CanRead returns false, so Json.NET never calls ReadJson and this type is only
                // ever serialized.
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Reads the json.
            /// </summary>
            /// <param name="reader">The reader.</param>
            /// <param name="objectType">Type of the object.</param>
            /// <param name="existingValue">The existing value.</param>
            /// <param name="serializer">The serializer.</param>
            /// <returns></returns>
            /// <exception cref="System.NotSupportedException"></exception>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Determines whether this instance can convert the specified object type.
            /// </summary>
            /// <param name="objectType">Type of the object.</param>
            /// <returns>
            ///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
            /// </returns>
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(RequestFieldValue);
            }
        }
	}
}
