/*
 * A TypeConverter that shows enum members by their DescriptionAttribute text and parses that text
 * back into values. When a member has no description, or its description is empty, the member name
 * is used instead. The static helpers are also used directly, for example to fill combo boxes with
 * display text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace Utilities
{
	public class DescriptionEnumConverter : EnumConverter
	{
		public DescriptionEnumConverter(Type type)
			: base(type)
		{
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Strings are handled here, and any other source type is accepted if the base Enum
			// converter accepts it.
			return sourceType == typeof(string) || TypeDescriptor.GetConverter(typeof(Enum)).CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// A string is treated as a description or a member name, not as a plain enum
				// parse.
				return FromDescription(EnumType, (string)value);
			}
			if (value is Enum)
			{
				return value;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is Enum && destinationType == typeof(string))
			{
				return GetDescription((Enum)value);
			}
			if (value is string && destinationType == typeof(string))
			{
				// The string must be the name of a field of EnumType, because GetField looks it up
				// by exact name.
				return GetDescription(EnumType, (string)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public static string[] GetDescriptions(Type type)
		{
			if (!type.IsEnum)
			{
				// A non-enum type gives an empty array rather than throwing.
				return new string[0];
			}
			Array values = Enum.GetValues(type);
			List<string> list = new List<string>();
			foreach (object item in values)
			{
				list.Add(GetDescription((Enum)item));
			}
			return list.ToArray();
		}

		public static string GetDescription(Enum value)
		{
			FieldInfo field = value.GetType().GetField(value.ToString());
			DescriptionAttribute[] array = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			// A description is used only if it is present and non-empty, so [Description("")]
			// falls back to the member name.
			if (array.Length > 0 && !string.IsNullOrEmpty(array[0].Description))
			{
				return array[0].Description;
			}
			return value.ToString();
		}

		public static string GetDescription(Type type, string name)
		{
			FieldInfo field = type.GetField(name);
			DescriptionAttribute[] array = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (array.Length > 0 && !string.IsNullOrEmpty(array[0].Description))
			{
				return array[0].Description;
			}
			return name;
		}

		public static object FromDescription(Type type, string description)
		{
			// Fields are checked in order, and for each field the description is tested before the
			// name. The first match wins, so a description equal to another member's name can
			// shadow that member.
			FieldInfo[] fields = type.GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
				DescriptionAttribute[] array = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (array.Length > 0 && array[0].Description == description)
				{
					return fieldInfo.GetValue(fieldInfo.Name);
				}
				if (fieldInfo.Name == description)
				{
					return fieldInfo.GetValue(fieldInfo.Name);
				}
			}
			// If nothing matched, Enum.Parse also accepts numeric text, so "5" yields value 5.
			// Unknown text throws ArgumentException.
			return Enum.Parse(type, description);
		}
	}
}
