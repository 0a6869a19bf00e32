using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace Teldelix.Core.Serialization
{
	/// <summary>
	/// Utility class for serializing objects to and from XML.
	/// </summary>
	public static class XmlSerializer
	{
		/// <summary>
		/// Checks if the given input can be used as an XML string.
		/// </summary>
		/// <param name="source">The XML string.</param>
		/// <returns>True if the input is not null or empty.</returns>
		public static bool IsValidXml(string source)
		{
			// Only null and empty are rejected. Malformed XML passes this check.
			if (string.IsNullOrEmpty(source) == true)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Serializes an <see cref="object"/> to XML (Serializable Annotation and Parameterless Constructor required)
		/// </summary>
		/// <param name="source">The Object to Serialize.</param>
		/// <returns>The serialized Object to XML.</returns>
		public static string Serialize(object source)
		{
			// A null source yields null rather than an empty document.
			if (source == null)
			{
				return null;
			}

			StringBuilder builder = new StringBuilder();
			// Uses the runtime type, so subclasses serialize with all their own members.
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(source.GetType());

			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The writer must be closed before ToArray, so that buffered output is flushed
				// into the stream.
				using (XmlTextWriter xmlWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
				{
					serializer.Serialize(xmlWriter, source);
				}
				
				byte[] xmlArray = memoryStream.ToArray();
				// The decoded string may start with a UTF-8 byte order mark written by the
				// encoding.
				builder.Append(Encoding.UTF8.GetString(xmlArray));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Deserializes XML into an <see cref="object"/> (Serializable Annotation and Parameterless Constructor required)
		/// </summary>
		/// <typeparam name="TOutput">The object type the XML data should be converted back into.</typeparam>
		/// <param name="source">The XML to deserialize back into an Object.</param>
		/// <returns>The deserialized object instance.</returns>
		public static TOutput Deserialize<TOutput>(string source)
		{
			// Empty input returns default(TOutput), which for value types is indistinguishable
			// from a real zero value.
			if (string.IsNullOrEmpty(source) == true)
			{
				return default(TOutput);
			}

			TOutput data = default(TOutput);

			using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(source)))
			{
				using (XmlReader reader = XmlReader.Create(stream))
				{
					System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(TOutput));
					// A root element that does not match TOutput yields default rather than
					// throwing.
					if (serializer.CanDeserialize(reader) == true)
					{
						data = (TOutput)serializer.Deserialize(reader);
					}
				}
			}
			
			return data;
		}
	}
}
