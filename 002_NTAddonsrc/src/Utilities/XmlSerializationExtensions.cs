/*
 * Extension methods that round-trip an object through an XML string using XmlSerializer. A new
 * serializer is built on every call.
 */
using System.IO;
using System.Xml.Serialization;

namespace Utilities
{
	public static class XmlSerializationExtensions
	{
		public static string ToXml(this object value)
		{
			// The serializer is chosen by the runtime type, so value must not be null.
			XmlSerializer xmlSerializer = new XmlSerializer(value.GetType());
			using (StringWriter stringWriter = new StringWriter())
			{
				xmlSerializer.Serialize(stringWriter, value);
				return stringWriter.ToString();
			}
		}

		public static T FromXml<T>(this string xml)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			using (StringReader textReader = new StringReader(xml))
			{
				object result = xmlSerializer.Deserialize(textReader);
				// T must match the type that was serialized, or this cast fails.
				return (T)result;
			}
		}
	}
}
