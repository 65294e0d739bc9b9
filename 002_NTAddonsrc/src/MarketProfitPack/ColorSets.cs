/*
 * Holds the color and number settings of the indicator pack so that a property grid can edit them
 * and XML serialization can store them. ColorSetBase keeps one Color array that each subclass
 * fills in its constructor. Every slot is reached through two properties: a Color one shown in the
 * grid but skipped by XmlSerializer, and a string one hidden from the grid that the serializer
 * writes and reads through SerializableColor. VolumeBarsColors keeps its two colors in fields with
 * the same pair pattern, and IBValues keeps three ordered multipliers. Two
 * ExpandableObjectConverter subclasses give the grid its one-line summaries and parse text back.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Code;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Design;
using NinjaTrader.Gui.Tools;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;

namespace MarketProfitPack
{
	#region Prototypy

	/// <summary>
	/// The grid shows a color set as an expandable node, with the summary text that
	/// ExpandableColorsConverter returns.
	/// </summary>
	[TypeConverter(typeof(ExpandableColorsConverter))]
	public abstract class ColorSetBase
	{
		/// <summary>
		/// Shared storage for every property of a subclass; each subclass assigns it in its
		/// constructor, and every index its properties use must lie within the length it allocates.
		/// </summary>
		protected System.Drawing.Color[] colors;
		protected ColorSetBase()
		{
		}
	}

	public class RangeColors : ColorSetBase
	{
		public RangeColors()
		{
			// Slot order is fixed: 0 low, 1 value area, 2 POC, 3 high. The string and the Color
			// property of each range read the same slot, so a value loaded from XML is the one the
			// grid shows.
			this.colors = new Color[]
			{
				Color.Blue,
				Color.Yellow,
				Color.Green,
				Color.Red
			};
		}

		#region Properties
		/// <summary>
		/// Hidden from the grid and written by XmlSerializer in place of LowRange, which is
		/// XmlIgnore; the setter replaces slot 0 with the color that SerializableColor parses.
		/// </summary>
		[Browsable(false)]
		public string LowRangeSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[0]);
			}
			set
			{
				this.colors[0] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string VARangeSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[1]);
			}
			set
			{
				this.colors[1] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string POCRangeSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[2]);
			}
			set
			{
				this.colors[2] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string HighRangeSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[3]);
			}
			set
			{
				this.colors[3] = SerializableColor.FromString(value);
			}
		}

		/// <summary>
		/// Grid-facing view of slot 0; it is not serialized itself, and its value is saved through
		/// LowRangeSerializable.
		/// </summary>
		[Description("Low Range")]
		[XmlIgnore()]
		[DisplayName("01: Low Range")]
		public System.Drawing.Color LowRange
		{
			get
			{
				return this.colors[0];
			}
			set
			{
				this.colors[0] = value;
			}
		}

		[DisplayName("02: VA Range")]
		[XmlIgnore()]
		[Description("Value Area Range")]
		public System.Drawing.Color VARange
		{
			get
			{
				return this.colors[1];
			}
			set
			{
				this.colors[1] = value;
			}
		}

		[Description("POC Range")]
		[XmlIgnore()]
		[DisplayName("03: POC Range")]
		public System.Drawing.Color POCRange
		{
			get
			{
				return this.colors[2];
			}
			set
			{
				this.colors[2] = value;
			}
		}

		[Description("High Range")]
		[XmlIgnore()]
		[DisplayName("04: High Range")]
		public System.Drawing.Color HighRange
		{
			get
			{
				return this.colors[3];
			}
			set
			{
				this.colors[3] = value;
			}
		}
		#endregion

	}

	public class IBColors : ColorSetBase
	{
		public IBColors()
		{
			// Five slots: 0 the IB itself, 1 to 3 the IB x values, 4 the open range. The fourth
			// default is built from RGB components rather than a named color.
			this.colors = new Color[]
			{
				Color.Red,
				Color.Yellow,
				Color.PaleGreen,
				Color.FromArgb(255, 198, 170),
				Color.Blue
			};
		}

		#region Properties
		[Browsable(false)]
		public string IBSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[0]);
			}
			set
			{
				this.colors[0] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string IBx1Serializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[1]);
			}
			set
			{
				this.colors[1] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string IBx2Serializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[2]);
			}
			set
			{
				this.colors[2] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string IBx3Serializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[3]);
			}
			set
			{
				this.colors[3] = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string OpenRangeSerializable
		{
			get
			{
				return SerializableColor.ToString(this.colors[4]);
			}
			set
			{
				this.colors[4] = SerializableColor.FromString(value);
			}
		}

		[Description("Initial Balance")]
		[XmlIgnore()]
		[DisplayName("01: IB")]
		public System.Drawing.Color IB
		{
			get
			{
				return this.colors[0];
			}
			set
			{
				this.colors[0] = value;
			}
		}

		[DisplayName("02: IB #1")]
		[XmlIgnore()]
		[Description("IB x value #1")]
		public System.Drawing.Color IBx1
		{
			get
			{
				return this.colors[1];
			}
			set
			{
				this.colors[1] = value;
			}
		}

		[DisplayName("03: IB #2")]
		[XmlIgnore()]
		[Description("IB x value #2")]
		public System.Drawing.Color IBx2
		{
			get
			{
				return this.colors[2];
			}
			set
			{
				this.colors[2] = value;
			}
		}

		[DisplayName("04: IB #3")]
		[Description("IB x value #3")]
		[XmlIgnore()]
		public System.Drawing.Color IBx3
		{
			get
			{
				return this.colors[3];
			}
			set
			{
				this.colors[3] = value;
			}
		}

		[DisplayName("05: Open Range")]
		[XmlIgnore()]
		[Description("Open Range")]
		public System.Drawing.Color OpenRange
		{
			get
			{
				return this.colors[4];
			}
			set
			{
				this.colors[4] = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Not a ColorSetBase, so it keeps its own fields, and ExpandableColorsConverter has to test
	/// for this type separately.
	/// </summary>
	[TypeConverter(typeof(ExpandableColorsConverter))]
	public class VolumeBarsColors
	{
		/// <summary>
		/// ColorMode carries no XmlIgnore, so the enum is serialized directly, without a string
		/// companion.
		/// </summary>
		private EMPPVolumeColorMode colorMode = EMPPVolumeColorMode.InsideOutsideVA;
		private Color color1 = Color.Green;
		private Color color2 = Color.Red;

		#region Properties
		[Browsable(false)]
		public string Color1Serializable
		{
			get
			{
				return SerializableColor.ToString(this.color1);
			}
			set
			{
				this.color1 = SerializableColor.FromString(value);
			}
		}
		[Browsable(false)]
		public string Color2Serializable
		{
			get
			{
				return SerializableColor.ToString(this.color2);
			}
			set
			{
				this.color2 = SerializableColor.FromString(value);
			}
		}

		[Description("")]
		[DisplayName("01: Volume Bars Color Mode")]
		public EMPPVolumeColorMode ColorMode
		{
			get
			{
				return this.colorMode;
			}
			set
			{
				this.colorMode = value;
			}
		}

		[DisplayName("02: Volume Bars Color#1")]
		[XmlIgnore()]
		[Description("")]
		public Color Color1
		{
			get
			{
				return this.color1;
			}
			set
			{
				this.color1 = value;
			}
		}

		[DisplayName("03: Volume Bars Color#2")]
		[Description("")]
		[XmlIgnore()]
		public Color Color2
		{
			get
			{
				return this.color2;
			}
			set
			{
				this.color2 = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Three multipliers kept in increasing order with gaps of at least 0.1. Each setter clamps
	/// against the current neighbours, so the order in which they are assigned changes the result.
	/// </summary>
	[TypeConverter(typeof(IBValuesConverter))]
	public class IBValues
	{
		private double ib1 = 1.5;
		private double ib2 = 2;
		private double ib3 = 3;

		#region Properties
		[Description("")]
		[DisplayName("01: IB Value #1")]
		public double IB1
		{
			get
			{
				return this.ib1;
			}
			set
			{
				// Lower bound 0.1, upper bound IB2 - 0.1. With IB2 = 2, setting 5 gives min(5,
				// 1.9) = 1.9, and setting 0 gives 0.1.
				this.ib1 = Math.Max(0.1, Math.Min(value, (this.IB2 - 0.1)));
			}
		}

		[Description("")]
		[DisplayName("02: IB Value #2")]
		public double IB2
		{
			get
			{
				return this.ib2;
			}
			set
			{
				// Held between IB1 + 0.1 and IB3 - 0.1. With the defaults 1.5 and 3, setting 4
				// gives 2.9, and setting 1 gives max(1.6, 1) = 1.6.
				this.ib2 = Math.Max(this.IB1 + 0.1, Math.Min(value, (this.IB3 - 0.1)));
			}
		}

		[DisplayName("03: IB Value #3")]
		[Description("")]
		public double IB3
		{
			get
			{
				return this.ib3;
			}
			set
			{
				// Only a lower bound applies: with IB2 = 2, setting 1 gives 2.1, and any larger
				// value is kept as given.
				this.ib3 = Math.Max(this.IB2 + 0.1, value);
			}
		}
		#endregion
	}

	public class IBValuesConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(IBValues))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(System.String) && value is IBValues)
			{
				IBValues values = value as IBValues;

				// Grid summary such as "1.5; 2; 3". String.Format without a culture uses the
				// current culture, which matches the Double.Parse calls in ConvertFrom, and the
				// ';' separator does not clash with a comma decimal sign.
				return String.Format("{0}; {1}; {2}", values.IB1, values.IB2, values.IB3);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(System.String))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is System.String)
			{
				try
				{
					string @string = (string)value;
					// Empty pieces are dropped, so "1;;2;3" still counts as three parts. Any other
					// count skips the block and falls through to the base converter.
					string[] text = @string.Split(new string[]
					{
						";"
					}, StringSplitOptions.RemoveEmptyEntries);

					if (text.Length == 3)
					{
						// Worked example for "1; 4; 6" from the defaults 1.5, 2, 3: IB1 = 1 stays
						// 1; IB2 = 4 is cut to 2.9 while IB3 is still 3; IB3 = 6 is kept. The
						// repeat then sets IB2 = 4 and IB1 = 1.
						IBValues values = new IBValues()
						{
							IB1 = Double.Parse(text[0].Trim()),
							IB2 = Double.Parse(text[1].Trim()),
							IB3 = Double.Parse(text[2].Trim())
						};
						// each value is held between the others: set IB2 and IB1 again, now that IB3 no longer holds them at its default
						values.IB2 = Double.Parse(text[1].Trim());
						values.IB1 = Double.Parse(text[0].Trim());
						return values;
					}
				}
				catch
				{
					// Any failure in the block, such as a FormatException from Double.Parse, is
					// rethrown as an ArgumentException that carries the original text.
					throw new ArgumentException("Can not convert '" + (String)value + "' to type IBValues");
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	public class ExpandableColorsConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType != typeof(ColorSetBase) && destinationType != typeof(VolumeBarsColors))
			{
				return base.CanConvertTo(context, destinationType);
			}
			return true;
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			// Every color set gets the same fixed text, so its row shows a placeholder and values
			// are edited only through the expanded child properties.
			if (destinationType == typeof(string) && (value is ColorSetBase || value is VolumeBarsColors))
			{
				return "Expand to Edit";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Without a context that names the property, the string goes to the base converter
			// instead.
			if (value is string && context != null && context.PropertyDescriptor != null)
			{
				return context.PropertyDescriptor.GetValue(context.Instance);	// the text only says "Expand to Edit": the set stays as it is
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	#endregion
}
