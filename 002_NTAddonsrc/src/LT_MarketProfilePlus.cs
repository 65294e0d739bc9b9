/*
 * Builds a market-profile chart overlay. Historical and live bars go into a MarketProfilePlusData
 * object, which groups them into TPO sessions. On each paint, every session is laid out
 * horizontally as a SessionNode and then drawn: letters or blocks, volume histograms, value-area
 * brackets or lines, POC and mean boxes, colored IB/VA bars, singles, virgin lines, a data box and
 * axis labels. PaintProfile first computes the sizes that layout and drawing share (letterPixel,
 * margin, cellPixel, volumeWidthPixel, sessionGap, maxVolumeAtPrice), so the drawing helpers
 * depend on running inside that pass. Mouse moves record the hovered session, price and TPO
 * against the last painted layout, and the Shift keys and Actions menu use those indexes to split,
 * merge or toggle sessions. Nested converter and option classes expose colors, IB multipliers and
 * volume-bar settings in the property grid, each with a string twin for XML persistence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Data;
using ProfileBase;
using ProfileCore;

namespace NinjaTrader.Indicator
{
	/// <summary>
	/// The constructor switches on the base-class profile features and sets unit-bar minute data as
	/// the default source. The overrides below feed bars into the profile data, rebuild the layout
	/// on every paint and draw from it. Hover, key and menu handlers act on that layout through the
	/// stored lastMouseOver indexes.
	/// </summary>
	[Description("Market Profile Plus")]
	public class LT_MarketProfilePlus : MP_BaseExt
	{
		#region Enums, internal classes and structs
		
		/// <summary>
		/// Property-grid converter for the color sets and the volume-bar options. As a value string
		/// it shows a fixed prompt, so the user expands the object to edit its fields. Typing over
		/// that prompt changes nothing, because ConvertFrom returns the property's current value.
		/// </summary>
		internal class EMPPConverter : ExpandableObjectConverter
		{
			public EMPPConverter()
			{
			}
			
			/// <summary>
			/// Only the two option types are reported as convertible destinations here; every other
			/// type falls back to the expandable base behaviour.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(MP_AllColors) || destinationType == typeof(LT_MarketProfilePlus_VolumeBars))
					return true;
				
				return base.CanConvertTo(context, destinationType);
			}
			
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string) && (value is MP_AllColors || value is LT_MarketProfilePlus_VolumeBars))
					return "Expand to edit...";
				
				return base.ConvertTo(context, culture, value, destinationType);
			}
			
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				
				return base.CanConvertFrom(context, sourceType);
			}
			
			/// <summary>
			/// With no context or property descriptor there is no current value to return, so the
			/// text goes to the base converter instead.
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string && context != null && context.PropertyDescriptor != null)
					return context.PropertyDescriptor.GetValue(context.Instance);	// the text only says "Expand to edit...": the set stays as it is
				
				return base.ConvertFrom(context, culture, value);
			}
		}
		
		/// <summary>
		/// Shows the three IB multipliers as one semicolon-separated string and parses that same
		/// form back. The values can therefore be typed inline on one row or edited one by one
		/// after expanding the object.
		/// </summary>
		internal class IBValuesConverter : ExpandableObjectConverter
		{
			public IBValuesConverter()
			{
			}
			
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(MP_IBValues))
					return true;
				
				return base.CanConvertTo(context, destinationType);
			}
			
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string) && value is MP_IBValues)
				{
					MP_IBValues ibValues = value as MP_IBValues;
					// Example: IB1 1.5, IB2 2 and IB3 3 display as "1.5; 2; 3", the same layout
					// that ConvertFrom splits on semicolons.
					return string.Format("{0}; {1}; {2}", ibValues.IB1, ibValues.IB2, ibValues.IB3);
				}
				
				return base.ConvertTo(context, culture, value, destinationType);
			}
			
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				
				return base.CanConvertFrom(context, sourceType);
			}
			
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					try
					{
						string text = (string)value;
						// RemoveEmptyEntries drops blanks from doubled or trailing semicolons, so
						// "1;;2;3" still yields three parts. Any other part count skips the block
						// and goes to the base converter.
						string[] parts = text.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 3)
						{
							// Each setter clamps against the other two values, and the new object
							// still holds defaults 2 and 3 for IB2 and IB3. Assigning in this
							// order therefore caps IB1 below 2 and IB2 below 3. Traced for "2; 4;
							// 6": IB1 becomes min(2, 1.9) = 1.9, IB2 becomes min(4, 2.9) = 2.9,
							// and IB3 becomes max(3.0, 6) = 6.
							MP_IBValues ibValues = new MP_IBValues() { IB1 = double.Parse(parts[0].Trim()), IB2 = double.Parse(parts[1].Trim()), IB3 = double.Parse(parts[2].Trim()) };
							// each value is held between the others: set IB2 and IB1 again, now that IB3 no longer holds them at its default
							ibValues.IB2 = double.Parse(parts[1].Trim());
							// In the second pass, IB2 is min(4, 6 - 0.1) = 4 and then IB1 is
							// min(2, 4 - 0.1) = 2. The result is 2; 4; 6, exactly as typed.
							ibValues.IB1 = double.Parse(parts[0].Trim());
							return ibValues;
						}
					}
					catch
					{
						// Any failure inside the try, such as a part that is not a number, is
						// rethrown as ArgumentException quoting the whole input text.
						throw new ArgumentException(string.Format("Can not convert '{0}' to type IBValues.", (string)value));
					}
				}
				
				return base.ConvertFrom(context, culture, value);
			}
		}
		
		/// <summary>
		/// Options for the volume histogram, edited as one expandable property. DrawVolumeProfile
		/// reads ColorMode to pick the coloring: Color1 alone, Color1 inside the value area and
		/// Color2 outside it, a Color1-to-Color2 gradient, or a heat map that uses neither color.
		/// </summary>
		[TypeConverter(typeof(EMPPConverter))]
		public class LT_MarketProfilePlus_VolumeBars
		{
			public LT_MarketProfilePlus_VolumeBars()
			{
				
			}
			
			[DisplayName("01: Volume bars color mode")]
			[Description]
			public EMPPVolumeColorMode ColorMode
			{
				get { return m_ColorMode; }
				set { m_ColorMode = value; }
			}

            /// <summary>
            /// The Color itself is excluded from XML. The hidden Color1Xml twin below carries it as
            /// text through ColorSerializer, and its setter writes back the same field.
            /// </summary>
            [DisplayName("02: Volume bars color#1")]
            [XmlIgnore()]
            [Description]
			public Color Color1
			{
				get { return m_Color1; }
				set { m_Color1 = value; }
			}

            [Browsable(false)]
            [XmlElement("Color1")]
            public string Color1Xml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Color1); }
                set { m_Color1 = ProfileSerialization.ColorSerializer.FromText(value); }
            }

            [DisplayName("03: Volume bars color#2")]
            [XmlIgnore()]
            [Description]
			public Color Color2
			{
				get { return m_Color2; }
				set { m_Color2 = value; }
			}

            [Browsable(false)]
            [XmlElement("Color2")]
            public string Color2Xml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Color2); }
                set { m_Color2 = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			/// <summary>
			/// Defaults: inside/outside value-area coloring, green inside the value area and red
			/// outside it.
			/// </summary>
			private EMPPVolumeColorMode m_ColorMode = EMPPVolumeColorMode.InsideOutsideVA;
			private Color m_Color1 = Color.Green;
			private Color m_Color2 = Color.Red;
		}
		
		/// <summary>
		/// Base for the color sets. Each subclass fills m_Colors in its constructor and exposes
		/// each slot as a Color property plus a hidden XML text twin. The array must cover every
		/// index its properties read.
		/// </summary>
		[TypeConverter(typeof(EMPPConverter))]
		public abstract class MP_AllColors
		{
			protected Color[] m_Colors;
			
			protected MP_AllColors()
			{

			}
		}
		
		/// <summary>
		/// Five slots, all read by DrawColoredBars in IB mode: 0 is the IB band, 1 to 3 are the
		/// bands scaled by IB1 to IB3, and 4 is the open range.
		/// </summary>
		public class MP_AllColors_IB : MP_AllColors
		{
			public MP_AllColors_IB()
			{
				m_Colors = new Color[] { Color.Red, Color.Yellow, Color.PaleGreen, Color.FromArgb(255, 198, 170), Color.Blue };
			}
			
			[DisplayName("01: IB")]
            [XmlIgnore()]
            [Description("Initial Balance")]
			public Color Color_0
			{
				get { return m_Colors[0]; }
				set { m_Colors[0] = value; }
			}

            /// <summary>
            /// Saved under the element name IB rather than Color_0. Stored settings are matched
            /// against the XmlElement name, so changing that name orphans previously saved values.
            /// </summary>
            [Browsable(false)]
            [XmlElement("IB")]
            public string IBXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[0]); }
                set { m_Colors[0] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("02: IB #1")]
            [XmlIgnore()]
            [Description("IB x value #1")]
			public Color IBx1
			{
				get { return m_Colors[1]; }
				set { m_Colors[1] = value; }
			}

            [Browsable(false)]
            [XmlElement("IBx1")]
            public string IBx1Xml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[1]); }
                set { m_Colors[1] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("03: IB #2")]
            [XmlIgnore()]
            [Description("IB x value #2")]
			public Color IBx2
			{
				get { return m_Colors[2]; }
				set { m_Colors[2] = value; }
			}

            [Browsable(false)]
            [XmlElement("IBx2")]
            public string IBx2Xml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[2]); }
                set { m_Colors[2] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("04: IB #3")]
            [Description("IB x value #3")]
            [XmlIgnore()]
			public Color IBx3
			{
				get { return m_Colors[3]; }
				set { m_Colors[3] = value; }
			}

            [Browsable(false)]
            [XmlElement("IBx3")]
            public string IBx3Xml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[3]); }
                set { m_Colors[3] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("05: Open Range")]
            [XmlIgnore()]
            [Description("Open Range")]
			public Color OpenRange
			{
				get { return m_Colors[4]; }
				set { m_Colors[4] = value; }
			}

            [Browsable(false)]
            [XmlElement("OpenRange")]
            public string OpenRangeXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[4]); }
                set { m_Colors[4] = ProfileSerialization.ColorSerializer.FromText(value); }
            }
		}
		
		/// <summary>
		/// Four slots, read by DrawColoredBars in the VA modes: 0 below VAL, 1 the value area, 2
		/// the POC row, 3 above VAH.
		/// </summary>
		public class MP_AllColors_VA : MP_AllColors
		{
			public MP_AllColors_VA()
			{
				m_Colors = new Color[] { Color.Blue, Color.Yellow, Color.Green, Color.Red };
			}
			
			[DisplayName("01: Low range")]
            [XmlIgnore()]
            [Description("Low range")]
			public Color LowRange
			{
				get { return m_Colors[0]; }
				set { m_Colors[0] = value; }
			}

            [Browsable(false)]
            [XmlElement("LowRange")]
            public string LowRangeXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[0]); }
                set { m_Colors[0] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("02: VA range")]
            [XmlIgnore()]
            [Description("Value Area range")]
			public Color VARange
			{
				get { return m_Colors[1]; }
				set { m_Colors[1] = value; }
			}

            [Browsable(false)]
            [XmlElement("VARange")]
            public string VARangeXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[1]); }
                set { m_Colors[1] = ProfileSerialization.ColorSerializer.FromText(value); }
            }

			[DisplayName("03: POC range")]
            [XmlIgnore()]
            [Description("POC range")]
			public Color POCRange
			{
				get { return m_Colors[2]; }
				set { m_Colors[2] = value; }
			}

            [Browsable(false)]
            [XmlElement("POCRange")]
            public string POCRangeXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[2]); }
                set { m_Colors[2] = ProfileSerialization.ColorSerializer.FromText(value); }
            }
			
			[DisplayName("04: High range")]
            [Description("High range")]
            [XmlIgnore()]
			public Color HighRange
			{
				get { return m_Colors[3]; }
				set { m_Colors[3] = value; }
			}

            [Browsable(false)]
            [XmlElement("HighRange")]
            public string HighRangeXml
            {
                get { return ProfileSerialization.ColorSerializer.ToText(m_Colors[3]); }
                set { m_Colors[3] = ProfileSerialization.ColorSerializer.FromText(value); }
            }
		}
		
		// IB multipliers for the colored bars
		[TypeConverter(typeof(IBValuesConverter))]
		public class MP_IBValues
		{
			public MP_IBValues()
			{
			}
			
			/// <summary>
			/// The setters keep IB1 &lt; IB2 &lt; IB3 with at least 0.1 between neighbours and IB1
			/// ≥ 0.1. With IB2 at 2, setting IB1 to 5 stores 1.9, and setting it to 0 stores 0.1.
			/// </summary>
			[Description]
			[DisplayName("01: IB Value #1")]
			public double IB1
			{
				get { return ibValue0; }
				set { ibValue0 = Math.Max(0.1, Math.Min(value, IB2 - 0.1)); }
			}

			/// <summary>
			/// IB2 is held between IB1 + 0.1 and IB3 - 0.1. With IB1 1.5 and IB3 3, setting 4
			/// stores 2.9 and setting 1 stores 1.6.
			/// </summary>
			[Description]
			[DisplayName("02: IB Value #2")]
			public double IB2
			{
				get { return ibValue1; }
				set { ibValue1 = Math.Max(IB1 + 0.1, Math.Min(value, IB3 - 0.1)); }
			}

			/// <summary>
			/// IB3 has only a lower bound, IB2 + 0.1, so it can grow without limit. Raising IB3
			/// first is what lets IB2, and then IB1, move up, which is why the converter assigns
			/// twice.
			/// </summary>
			[Description]
			[DisplayName("03: IB Value #3")]
			public double IB3
			{
				get { return ibValue2; }
				set { ibValue2 = Math.Max(IB2 + 0.1, value); }
			}
			
			/// <summary>
			/// The defaults 1.5, 2 and 3 already satisfy the ordering the setters enforce.
			/// </summary>
			double ibValue0 = 1.5;
			double ibValue1 = 2d;
			double ibValue2 = 3d;
		}
		
		// session node: horizontal layout of a single session
		class SessionNode
		{
			/// <summary>
			/// Never assigned, so it stays 0, and MoveHorMove treats each call's position as a
			/// plain shift amount.
			/// </summary>
			private int origin;
			/// <summary>
			/// Left to Right spans the whole session slot, including the trailing sessionGap. Hover
			/// lookups treat Left as inclusive and Right as exclusive.
			/// </summary>
			public int Left;
			public int Right;
			public int TPOPosX;
			public int ColoredBarsPosX;
			public int VolumeCPosX;
			/// <summary>
			/// This is a width, not a position, so MoveHorMove leaves it unchanged.
			/// </summary>
			public int VolumeWidth;
			
			/// <summary>
			/// Adds position - origin to every x coordinate. CreateSessionNode builds each node
			/// from x = 0 and calls this with its offset. The side-by-side layout builds at offset
			/// 0 and then calls it again with right - width; for example, right 1000 and width 221
			/// shift every coordinate by 779.
			/// </summary>
			public void MoveHorMove(int position)
			{
				int change = position - origin;
				Left += change;
				Right += change;
				TPOPosX += change;
				ColoredBarsPosX += change;
				VolumeCPosX += change;
				
				// Both value-area slots shift together, so the POC, VA, mean and line positions of
				// VA#1 and VA#2 stay aligned with the letters.
				for (int i = 0; i < 2; i++)
				{
					pocPosX[i] += change;
					vaPosX[i] += change;
					meanPosX[i] += change;
					pocLinePosX[i] += change;
					vahLinePosX[i] += change;
					valLinePosX[i] += change;
					meanLinePosX[i] += change;
				}
			}
			
			/// <summary>
			/// Slot 0 of each array belongs to value area #1 and slot 1 to value area #2. The slots
			/// follow VA1Type/VA1Calculation and VA2Type/VA2Calculation in every layout and drawing
			/// method.
			/// </summary>
			public int[] pocPosX = new int[2];
			public int[] vaPosX = new int[2];
			public int[] meanPosX = new int[2];
			public int[] pocLinePosX = new int[2];
			public int[] vahLinePosX = new int[2];
			public int[] valLinePosX = new int[2];
			public int[] meanLinePosX = new int[2];
		}
		
		/// <summary>
		/// One virgin/naked line for doDrawVirgin_VA_POCs. It holds a price, a type code 0 to 8
		/// that picks the pen and visibility flag, a left start, and a right end that the first
		/// later session trading through the price pulls back. Active is cleared once the line has
		/// been ended, so no later session moves it again.
		/// </summary>
		class TPOPointNew
		{
			private double price;
			private int pos;
			private int right;
			private bool active;
			private int type;
			
			/// <summary>
			/// A new line starts active and runs to the given right bound until some session closes
			/// it.
			/// </summary>
			public TPOPointNew(double price, int type, int pos, int right)
			{
				this.price = price;
				this.type = type;
				this.pos = pos;
				this.right = right;
				this.active = true;
			}
			
			public double Price { get { return price; } private set { price = value; } }
			public int Type { get { return type; } private set { type = value; } }
			public int LeftPos { get { return pos; } private set { pos = value; } }
			public int RightPos { get { return right; } set { right = value; } }
			public bool Active { get { return active; } set { active = value; } }
		}
		#endregion
		
		#region Private variables

		// menu entries of the "Show" menu
		private const int MenuHorLines = 0;
		/// <summary>
		/// These numbers serve three places at once: the Tag numbers of the Show entries, the
		/// switch labels in MenuCheckChangeInt, and the order of the check array in
		/// menuMain_Opening. All three must change together.
		/// </summary>
		private const int MenuVerLines = 1;
		private const int MenuTPO = 2;
		private const int MenuVirginLinesVA1 = 3;
		private const int MenuVirginLinesVA2 = 4;
		private const int MenuVirginSingles = 5;
		private const int MenuAdaptivePOC = 6;
		private const int MenuAdaptiveVolume = 7;
		private const int MenuMean = 8;
		private const int MenuHighlightLastPrice = 9;
		private const int MenuDataBox = 10;
		private const int MenuCumulative = 11;
		private const int MenuTPOOpenChar = 12;
		private const int MenuTPOCloseChar = 13;
		private const int MenuTPOOpenPrice = 14;
		private const int MenuTPOCharsByTime = 15;
		
		// menu entries of the "Actions" menu
		private const int MenuActionSplitLetters = 0;
		/// <summary>
		/// These are the action entries' numbers and also their positions in the Actions menu.
		/// menuActions_Opening's enabled array, the shortKeyStrings array and menuAction_Click all
		/// rely on this order.
		/// </summary>
		private const int MenuActionSplitSession = 1;
		private const int MenuActionMergeLeft = 2;
		private const int MenuActionMergeRight = 3;
		private const int MenuActionRemoveSplitAndMerge = 4;
		private const int MenuActionAutoSplit = 5;
		
		/// <summary>
		/// Below this font size the letters are drawn as filled blocks this many pixels wide
		/// instead of as text.
		/// </summary>
		internal const int MinLetterPixel = 8;

		// core
		private MarketProfilePlusData marketProfilePlus;
		/// <summary>
		/// Per-paint layout. PaintProfile rebuilds it, indexed like marketProfilePlus.SessionList,
		/// and the hover, axis and virgin-line code reads it until the next paint.
		/// </summary>
		private List<SessionNode> sessionInfos;
		/// <summary>
		/// Layout of the cumulative profile; null when that profile is hidden or not built. Hover
		/// code uses the index SessionList.Count to mean this node.
		/// </summary>
		private SessionNode cumulativeSessionInfo;
		/// <summary>
		/// Largest volume at a single price across all profiles, refreshed each paint. With
		/// adaptive histograms, each session's width is its own peak as a fraction of this.
		/// </summary>
		private long maxVolumeAtPrice;
		/// <summary>
		/// Indexes of the sessions fully drawn in the current paint, added in ascending order by
		/// doDrawProfile. DrawVerticalLines places separators only at these.
		/// </summary>
		private List<int> visibleSessions = new List<int>();
		/// <summary>
		/// Parsed automatic split times of day, filled by the SplitTimes setter. AddTPO checks each
		/// TPO against them, and the Auto split action passes them on.
		/// </summary>
		private List<TimeSpan> times = new List<TimeSpan>();
		/// <summary>
		/// Index of the last unit or chart bar passed to AssignChartPoint; -1 means nothing has
		/// been fed yet. OnVerify resets it before a new historical pass.
		/// </summary>
		private int lastUnitBarIndex = -1;
		/// <summary>
		/// True until the first bar of a session has been fed. It is set again whenever the session
		/// data reports a new session.
		/// </summary>
		private bool firstBar = true;
		/// <summary>
		/// Time of the previous TPO. AddTPO compares it with the split times to detect when one is
		/// crossed.
		/// </summary>
		private DateTime lastTPOTime = DateTime.MinValue;

		internal int letterOffset = (int)Math.Ceiling(6.056018168054504);
		/// <summary>
		/// Added to a session's Left when drawing separators and axis ticks, so they sit one pixel
		/// left of the session.
		/// </summary>
		private int vLineOffset = -1;
		/// <summary>
		/// Pixel gap between letter columns. PaintProfile sets it to 2 when readable text is drawn
		/// and 0 when blocks are drawn.
		/// </summary>
		private int margin = 2;
		
		// parameters and small vars
		internal int fontSize;
		internal int letterPixel;  // letter size
		internal bool fixedTextSize;
		internal int sessionGap;
		/// <summary>
		/// Full histogram width in pixels, clamped to 60–120 in PaintProfile. The adaptive
		/// histogram size scales down from it.
		/// </summary>
		internal int volumeWidthPixel;
		internal int cellPixel; // width of a POC/mean cell
		
		// mouse over
		int lastMouseOverSessionIndex = -1;
		int lastMouseOverTPOIndex = -1;
		double lastMouseOverPrice = -1d;
		#endregion

		/// <summary>
		/// Created in EraseRes and disposed in DisposeRes, both only while isRunning. They draw the
		/// horizontal price lines, the vertical separators and the white fill of the POC and mean
		/// boxes.
		/// </summary>
		Pen penMark;
		Pen dashPenGray;
		Pen blackPen;
		SolidBrush fillBrushWhite;

		/// <summary>
		/// Solid pens draw each session's own POC, mean and value-area lines, and the dashed twins
		/// draw the virgin lines. The option objects are created at the end because their backing
		/// fields have no initializer.
		/// </summary>
		public LT_MarketProfilePlus()
		{
			indicatorName = MPConstants.IndicatorNames[MPConstants.MarketProfilePlusId];
			indicatorId = MPConstants.MarketProfilePlusId;
			BelowBar = false;
			UseTPOProfile = true;
			UsePriceBreakDown = true;
			UseVolumeProfile = true;
			UseDeltaProfile = true;
			UseIntradayTPOProfile = true;
			UseIntradayVolumeProfile = true;
			UseIntradayJapaneseProfile = true;
			UseSessionSplitting = true;
			
			// Profiles default to being packed side by side rather than overlaid on bars. They are
			// built from unit bars of minute data.
			profileSettings.ShowBars = false;
			profileSettings.UseUnitBars = true;
			profileSettings.DataType = EDataType.Minute;
			
			PenPOC = new Pen(Color.Green, 2f);
			PenPOC.DashStyle = DashStyle.Solid;
			PenMean = new Pen(Color.Lime, 2f);
			PenMean.DashStyle = DashStyle.Solid;
			PenVAH = new Pen(Color.Red, 2f);
			PenVAH.DashStyle = DashStyle.Solid;
			PenVAL = new Pen(Color.Blue, 2f);
			PenVAL.DashStyle = DashStyle.Solid;
			
			PenVPOC = new Pen(Color.Green, 2f);
			PenVPOC.DashStyle = DashStyle.Dash;
			PenVMean = new Pen(Color.Lime, 2f);
			PenVMean.DashStyle = DashStyle.Dash;
			PenVVAH = new Pen(Color.Red, 2f);
			PenVVAH.DashStyle = DashStyle.Dash;
			PenVVAL = new Pen(Color.Blue, 2f);
			PenVVAL.DashStyle = DashStyle.Dash;
			
			PenSingles = new Pen(Color.DimGray, 1f);
			PenSingles.DashStyle = DashStyle.Solid;
			PenVSingles = new Pen(Color.DimGray, 1f);
			PenVSingles.DashStyle = DashStyle.Dash;
			
			// These checks create each option object with its defaults, because the backing fields
			// start out null.
			if (IBValues == null)
			{
				IBValues = new MP_IBValues();
			}
			
			if (ColorsIB == null)
			{
				ColorsIB = new MP_AllColors_IB();
			}
			
			if (ColorsVA == null)
			{
				ColorsVA = new MP_AllColors_VA();
			}
			
			if (VolumeBars == null)
			{
				VolumeBars = new LT_MarketProfilePlus_VolumeBars();
			}
		}
		
		#region Initialization
		
		/// <summary>
		/// Builds the context-menu tree: one strip per option, filled from a fixed entry list or
		/// from an enum. Each strip gets an Opening handler that marks the current setting before
		/// the menu shows. The finished items go to menuItems_, while sessionsMenuItems_ gets only
		/// a separator and the Show button.
		/// </summary>
		protected override void InitToolStrip()
		{
			// Cleared first, so both lists stay null unless every menu below gets built.
			menuItems_ = null;
			sessionsMenuItems_ = null;
			
			#region Context menus
			
			// main menu
			ToolStripDropDownButton ddbShow = new ToolStripDropDownButton();

			ToolStripMenuItem scmShow = new ToolStripMenuItem();
			ToolStripMenuItem ctmVP = new ToolStripMenuItem();
			ToolStripMenuItem ctmVAType1 = new ToolStripMenuItem();
			ToolStripMenuItem ctmVAType2 = new ToolStripMenuItem();
			ToolStripMenuItem ctmCalc1 = new ToolStripMenuItem();
			ToolStripMenuItem ctmCalc2 = new ToolStripMenuItem();
			ToolStripMenuItem ctmIntradayColorMode = new ToolStripMenuItem();
			ToolStripMenuItem ctmSingleColorMode = new ToolStripMenuItem();
			ToolStripMenuItem ctmProfileColorMode = new ToolStripMenuItem();
			ToolStripMenuItem ctmSinglesMode = new ToolStripMenuItem();
			ToolStripMenuItem ddbMain = new ToolStripMenuItem();
			
			if (ddbShow != null && scmShow != null && ctmVP != null && ctmVAType1 != null && ctmVAType2 != null && ctmCalc1 != null && ctmCalc2 != null && ctmIntradayColorMode != null && ddbMain != null && ctmSingleColorMode != null && ctmProfileColorMode != null && ctmSinglesMode != null)
			{
				ContextMenuStrip mainMenu = new ContextMenuStrip();
				ContextMenuStrip menuVP = new ContextMenuStrip();
				ContextMenuStrip menuVA1 = new ContextMenuStrip();
				ContextMenuStrip menuVA2 = new ContextMenuStrip();
				ContextMenuStrip menuCalc1 = new ContextMenuStrip();
				ContextMenuStrip menuCalc2 = new ContextMenuStrip();
				ContextMenuStrip menuColoredBarsMode = new ContextMenuStrip();
				ContextMenuStrip menuIntradayColorMode = new ContextMenuStrip();
				ContextMenuStrip menuSinglesColorMode = new ContextMenuStrip();
				ContextMenuStrip menuSinglesMode = new ContextMenuStrip();
				ContextMenuStrip menuActions = new ContextMenuStrip();
				
				if(mainMenu != null
					&& menuVP != null
					&& menuVA1 != null
					&& menuVA2 != null
					&& menuIntradayColorMode != null
					&& menuSinglesColorMode != null
					&& menuCalc1 != null
					&& menuCalc2 != null
					&& menuColoredBarsMode != null
					&& menuActions != null
					&& menuSinglesMode != null)
				{
					// menu opened
					mainMenu.Opening += new System.ComponentModel.CancelEventHandler(menuMain_Opening);
					menuVP.Opening += new System.ComponentModel.CancelEventHandler(menuVPShowType_Opening);
					menuVA1.Opening += new System.ComponentModel.CancelEventHandler(menuVA1_Opening);
					menuVA2.Opening += new System.ComponentModel.CancelEventHandler(menuVA2_Opening);
					menuCalc1.Opening += new System.ComponentModel.CancelEventHandler(menuCalc1_Opening);
					menuCalc2.Opening += new System.ComponentModel.CancelEventHandler(menuCalc2_Opening);
					menuIntradayColorMode.Opening += new System.ComponentModel.CancelEventHandler(menuIntradayColorMode_Opening);
					menuSinglesColorMode.Opening += new System.ComponentModel.CancelEventHandler(menuVPColorMode_Opening);
					menuColoredBarsMode.Opening += new System.ComponentModel.CancelEventHandler(menuBarsMode_Opening);
					menuSinglesMode.Opening += new System.ComponentModel.CancelEventHandler(menuIntradaySinglesMode_Opening);
					menuActions.Opening += new System.ComponentModel.CancelEventHandler(menuActions_Opening);
					
					// create the menu entries
					MenuEntry[] showEntries = new MenuEntry[]
					{
						new MenuEntry("", "Horizontal lines", "", MenuHorLines),
						new MenuEntry("", "Vertical lines", "", MenuVerLines),
						new MenuEntry("", "TPO", "", MenuTPO),
						new MenuEntry("", "Virgin/naked lines VA#1", "", MenuVirginLinesVA1),
						new MenuEntry("", "Virgin/naked lines VA#2", "", MenuVirginLinesVA2),
						new MenuEntry("", "Virgin/naked singles", "", MenuVirginSingles),
						new MenuEntry("", "Adaptive POC size", "", MenuAdaptivePOC),
						new MenuEntry("", "Adaptive volume histogram size", "", MenuAdaptiveVolume),
						new MenuEntry("", "Mean", "", MenuMean),
						new MenuEntry("", "Highlight last price", "", MenuHighlightLastPrice),
						new MenuEntry("", "Data box", "", MenuDataBox),
						new MenuEntry("", "Cumulative session", "", MenuCumulative),
						new MenuEntry("", "TPO: Open char", "", MenuTPOOpenChar),
						new MenuEntry("", "TPO: Close char", "", MenuTPOCloseChar),
						new MenuEntry("", "TPO: Open price", "", MenuTPOOpenPrice),
						new MenuEntry("", "TPO: Chars by time", "", MenuTPOCharsByTime)
					};
					
					// action entries
					MenuEntry[] actionEntries = new MenuEntry[]
					{
						new MenuEntry("LT_mpp_A_SUL", "Split/unsplit letters", "", MenuActionSplitLetters),
						new MenuEntry("LT_mpp_A_SS", "Split session at letter", "", MenuActionSplitSession),
						new MenuEntry("LT_mpp_A_MSL", "Merge session left", "", MenuActionMergeLeft),
						new MenuEntry("LT_mpp_A_MSR", "Merge session right", "", MenuActionMergeRight),
						new MenuEntry("LT_mpp_A_RSM", "Remove splitting and merging", "", MenuActionRemoveSplitAndMerge),
						new MenuEntry("LT_mpp_A_ASS", "Auto split sessions", "", MenuActionAutoSplit)
					};
					// Indexed by item position in the loop below, so it needs one string per
					// action entry. The texts are display only: they match the Shift keys handled
					// in ChartPanel_KeyDown, and auto split has no key.
					string[] shortKeyStrings = new string[] { "Shift+T", "Shift+S", "Shift+L", "Shift+R", "Shift+D", "" };
					
					// The click handlers cast the entry number straight back to the enum, so each
					// entry must be numbered like its enum value.
					MenuEntry[] volumePositionEntries = GetEnumEntries(typeof(EMPPVolumePosition));
					MenuEntry[] vaTypeEntries = GetEnumEntries(typeof(EMPPVAType));
					MenuEntry[] vaCalculationEntries = GetEnumEntries(typeof(EVACalculation));
					MenuEntry[] coloredBarsEntries = GetEnumEntries(typeof(EMPPColoredBarsMode));
					MenuEntry[] tpoColorEntries = GetEnumEntries(typeof(EMPPTPOColorMode));
					MenuEntry[] volumeColorEntries = GetEnumEntries(typeof(EMPPVolumeColorMode));
					MenuEntry[] singlesEntries = GetEnumEntries(typeof(EMPPSinglesMode));

					// create drop boxes for the context menu
					FillMenu(showEntries, mainMenu, new EventHandler(MenuCheckChangeInt), true);
					FillMenu(volumePositionEntries, menuVP, new EventHandler(menuOptionVP_Click), false);
					FillMenu(vaTypeEntries, menuVA1, new EventHandler(modeVA1_Click), false);
					FillMenu(vaTypeEntries, menuVA2, new EventHandler(modeVA2_Click), false);
					FillMenu(vaCalculationEntries, menuCalc1, new EventHandler(modeVA1Calc_Click), false);
					FillMenu(vaCalculationEntries, menuCalc2, new EventHandler(modeVA2Calc_Click), false);
					FillMenu(tpoColorEntries, menuIntradayColorMode, new EventHandler(menuOptionIntradayColorMode_Click), false);
					FillMenu(volumeColorEntries, menuSinglesColorMode, new EventHandler(menuOptionVPColorMode_Click), false);
					FillMenu(coloredBarsEntries, menuColoredBarsMode, new EventHandler(coloredBarMode_Click), false);
					FillMenu(singlesEntries, menuSinglesMode, new EventHandler(menuOptionIntradaySinglesMode_Click), false);

					// for actions set also shortcut descriptions
					FillMenu(actionEntries, menuActions, new EventHandler(menuAction_Click), false);
					for (int i = 0; i < menuActions.Items.Count; i++)
						((ToolStripMenuItem)menuActions.Items[i]).ShortcutKeyDisplayString = shortKeyStrings[i];
					
					// create drop boxes menu items
					ddbShow.Text = "Show";
					ddbShow.ToolTipText = "Visibility settings";
					ddbShow.DropDown = mainMenu;
					
					// The same main menu backs both the toolbar Show button above and this Show
					// submenu, so both show the same check states.
					scmShow.Text = "Show";
					scmShow.ToolTipText = "Visibility settings";
					scmShow.DropDown = mainMenu;

					ctmVP.Text = "Volume";
					ctmVP.ToolTipText = "Volume profile position";
					ctmVP.DropDown = menuVP;
					
					ctmVAType1.Text = "VA Type #1";
					ctmVAType1.ToolTipText = "VA/POC type #1";
					ctmVAType1.DropDown = menuVA1;
					
					ctmVAType2.Text = "VA Type #2";
					ctmVAType2.ToolTipText = "VA/POC type #2";
					ctmVAType2.DropDown = menuVA2;
					
					ctmCalc1.Text = "VA calc mode #1";
					ctmCalc1.ToolTipText = "VA/POC calculation mode #1";
					ctmCalc1.DropDown = menuCalc1;
					
					ctmCalc2.Text = "VA calc mode #2";
					ctmCalc2.ToolTipText = "VA/POC calculation mode #2";
					ctmCalc2.DropDown = menuCalc2;
					
					ctmSingleColorMode.Text = "TPO color mode";
					ctmSingleColorMode.ToolTipText = "TPO color mode";
					ctmSingleColorMode.DropDown = menuIntradayColorMode;
					
					ctmProfileColorMode.Text = "Volume bars color mode";
					ctmProfileColorMode.ToolTipText = "Volume bars color mode";
					ctmProfileColorMode.DropDown = menuSinglesColorMode;
					
					ctmIntradayColorMode.Text = "Colored bars mode";
					ctmIntradayColorMode.ToolTipText = "Colored bars mode";
					ctmIntradayColorMode.DropDown = menuColoredBarsMode;
					
					ctmSinglesMode.Text = "Singles mode";
					ctmSinglesMode.ToolTipText = "Singles display mode";
					ctmSinglesMode.DropDown = menuSinglesMode;
					
					ddbMain.Text = "Actions";
					ddbMain.ToolTipText = "Market Profile Plus actions";
					ddbMain.DropDown = menuActions;

					menuItems_ = new ToolStripItem[]{ new ToolStripSeparator(), scmShow, ctmSinglesMode, ctmIntradayColorMode,ctmProfileColorMode,ctmSingleColorMode,ctmCalc2,ctmCalc1,ctmVAType2,ctmVAType1, ctmVP, ddbMain };
					sessionsMenuItems_ = new ToolStripItem[]{new ToolStripSeparator(), ddbShow };
				}
			}
			#endregion
		}
		
		/// <summary>
		/// Rebuilds the shared pens and brush, disposing any earlier instances first so repeated
		/// calls don't stack up handles. While not running, nothing is touched.
		/// </summary>
		protected override void EraseRes()
		{
			if (isRunning)
			{
				if (penMark != null) penMark.Dispose();
				penMark = new Pen(Color.FromArgb(90, Color.LightGray));
				if (dashPenGray != null) dashPenGray.Dispose();
				dashPenGray = new Pen(Color.FromArgb(128, Color.Gray));
				dashPenGray.DashStyle = DashStyle.Dot;
				if (blackPen != null) blackPen.Dispose();
				blackPen = new Pen(Color.Black);
				if (fillBrushWhite != null) fillBrushWhite.Dispose();
				fillBrushWhite = new SolidBrush(Color.White);
			}
		}
		
		/// <summary>
		/// Releases the same objects EraseRes creates, again only while isRunning.
		/// </summary>
		protected override void DisposeRes()
		{
			if (isRunning)
			{
				if (penMark != null) penMark.Dispose();
				if (dashPenGray != null) dashPenGray.Dispose();
				if (blackPen != null) blackPen.Dispose();
				if (fillBrushWhite != null) fillBrushWhite.Dispose();
			}
		}
		
		protected override void RegisterMarketDepth()
		{
			
		}
		
		/// <summary>
		/// Drops the built profiles and the painted layout. The hover indexes keep their values
		/// until the next mouse move recomputes them.
		/// </summary>
		protected override void SafeClearData()
		{
			if (marketProfilePlus != null)
				marketProfilePlus.ClearData();
			
			if (sessionInfos != null)
				sessionInfos.Clear();
		}
		
		/// <summary>
		/// Validates minute sessions only. A session must be at least one minute chart bar long and
		/// a whole number of TPO lengths. For example, 60 minutes with 30-minute TPOs passes, while
		/// 45 with 30 fails because 45 % 30 = 15. Failures set the message text and request a user
		/// message.
		/// </summary>
		protected override bool CheckInput()
		{
			if (profileSettings.SessionType == ESessionType.Minute)
			{
				if (BarsArray[0].Period.Id == PeriodType.Minute && BarsArray[0].Period.Value > profileSettings.SessionValue)
				{
					injectedErrorString = "Session Value has to be greater or equal to a period value for Minute session type.";
					userMessageNeeded = true;
					return false;
				}
				
				if (profileSettings.SessionValue % profileSettings.LengthTPO > 0)
				{
					injectedErrorString = "Session Value has to be a multiplication of the TPO Length for Minute session type.";
					userMessageNeeded = true;
					return false;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Dark and light skins set the data-box colors. Any other skin value leaves the current
		/// colors in place.
		/// </summary>
		protected override void ApplySkin()
		{
			if (isRunning)
			{
				if (UsedSkin == EUsedSkin.DarkSkin)
				{
					dbBackColor = Color.DimGray;
					dbTextColor = Color.White;
					return;
				}
				
				if (UsedSkin == EUsedSkin.LightSkin)
				{
					dbBackColor = Color.LightBlue;
					dbTextColor = Color.Black;
				}
			}
		}
		
		// build the profiles out of the historical bars
		protected override void ProcessHistoricalBars()
		{
			// Without loaded indicator bars nothing is built, and FinishHistoricalData and the
			// automatic split are skipped too.
			if (barsData == null || barsData.IndicatorBars == null)
				return;
			
			for (int barIndex = 0; barIndex < barsData.IndicatorBars.Count; barIndex++)
			{
				currentBarIndex = barIndex;
				// Each bar time is converted through UTC back to local, so GetSession always
				// receives a local time.
				DateTime barTimeUtc = barsData.IndicatorBars.GetTime(barIndex).ToUniversalTime();
				DateTime barTime = barTimeUtc.ToLocalTime();
				DateTime sessionBegin = DateTime.MinValue;
				DateTime sessionEnd = DateTime.MinValue;
				// firstBar is reset from IsNewSession before the out-of-session skip. A session
				// change noticed on a skipped bar therefore still marks the next fed bar as the
				// first of its session.
				bool inSession = sessionData.GetSession(barTime, out sessionBegin, out sessionEnd, true);
				
				if (sessionData.IsNewSession)
					firstBar = true;
				
				if (!inSession)
					continue;
				
				// Each chart bar maps to the finer unit bars inside it. These are fed in order, so
				// the profile is built from unit-bar prices and volume.
				List<int> unitBarIndexes = barsData.GetUnitBarsAtX(barIndex);
				if (unitBarIndexes != null && unitBarIndexes.Count != 0)
				{
					for (int i = 0; i < unitBarIndexes.Count; i++)
					{
						int unitBarIndex = unitBarIndexes[i];
						// Unit bars below the last fed index were already passed on through an
						// earlier chart bar, so they are skipped here.
						if (unitBarIndex < lastUnitBarIndex)
							continue;
						
						IBar unitBar = barsData.UnitBars.Get(unitBarIndex);
						if (unitBar != null)
						{
							// Historical calls pass true as the last argument, where the realtime
							// path passes false. firstBar is cleared right after, so only one
							// point per session carries it.
							AssignChartPoint(unitBarIndex, unitBar.Time, unitBar.Open, unitBar.Close, unitBar.Low, unitBar.High, 0d, 0d, 0d, unitBar.Volume, true, firstBar, true);
							firstBar = false;
							lastUnitBarIndex = unitBarIndex;
						}
					}
				}
				else if (barIndex >= lastUnitBarIndex)
				{
					// With no unit bars, the chart bar itself is fed. Its index shares
					// lastUnitBarIndex as the progress counter.
					IBar bar = barsData.IndicatorBars.Get(barIndex);
					if (bar != null)
					{
						AssignChartPoint(barIndex, bar.Time, bar.Open, bar.Close, bar.Low, bar.High, 0d, 0d, 0d, bar.Volume, true, firstBar, true);
						firstBar = false;
						lastUnitBarIndex = barIndex;
					}
				}
			}
			
			// Runs once, after every bar is fed: completes the historical profiles, then applies
			// the automatic split times to them.
			marketProfilePlus.FinishHistoricalData();
			marketProfilePlus.AutoSplitSessions(times);
		}
		
		/// <summary>
		/// The template name falls back to MPP_Sessions when no chart label is set; otherwise the
		/// chart label text selects the template.
		/// </summary>
		protected override void LoadSplitMergeTemplate()
		{
			marketProfilePlus.LoadTemplate(string.IsNullOrEmpty(ChartLabel) ? "MPP_Sessions" : chartLabelText);
		}
		
		/// <summary>
		/// Keeps this indicator out of the platform's data box, since it draws its own, and sets
		/// ZOrder 10.
		/// </summary>
		protected override void InitializeIndicator()
		{
			DisplayInDataBox = false;
			ZOrder = 10;
		}
		
		/// <summary>
		/// Binds the bar and session helpers to the primary series on every call, but creates the
		/// layout list and the profile data object only once. Resetting lastUnitBarIndex and
		/// firstBar makes the next historical pass start again from the first bar.
		/// </summary>
		protected override bool OnVerify()
		{
			if (sessionInfos == null)
				sessionInfos = new List<SessionNode>();
			
			barsData.InitVPProfileBars(BarsArray[0]);
			sessionData.SetBars(BarsArray[0]);
			
			if (marketProfilePlus == null)
				marketProfilePlus = new MarketProfilePlusData(profileSettings, barsData, sessionData);
			
			lastUnitBarIndex = -1;
			firstBar = true;
			return true;
		}
		
		// realtime update of the last unit bar
		protected override void ProcessRealtimeBar()
		{
			// When the historical-data setting is on, live ticks are ignored and the profile stays
			// as built from history.
			if (profileSettings.HistoricalData)
				return;
			
			currentBarIndex = CurrentBar;
			
			DateTime barTimeUtc = Time[0].ToUniversalTime();
			DateTime barTime = barTimeUtc.ToLocalTime();
			DateTime sessionBegin = DateTime.MinValue;
			DateTime sessionEnd = DateTime.MinValue;
			bool inSession = sessionData.GetSession(barTime, out sessionBegin, out sessionEnd, true);
			
			if (sessionData.IsNewSession)
				firstBar = true;
			
			if (!inSession)
				return;
			
			// Always takes the newest unit bar: a tick either starts a new unit bar or updates the
			// last one.
			IBar unitBar = barsData.UnitBars.Get(barsData.UnitBars.Count - 1);
			if (unitBar == null)
				return;
			
			bool isNewUnitBar = false;
			// Example: with 101 unit bars and lastUnitBarIndex at 99, the point counts as new and
			// the index moves to 100. Further ticks while the count stays at 101 update that same
			// unit bar.
			if (lastUnitBarIndex < barsData.UnitBars.Count - 1)
			{
				isNewUnitBar = true;
				lastUnitBarIndex = barsData.UnitBars.Count - 1;
			}
			
			AssignChartPoint(lastUnitBarIndex, unitBar.Time.ToUniversalTime(), unitBar.Open, unitBar.Close, unitBar.Low, unitBar.High, 0d, 0d, 0d, unitBar.Volume, isNewUnitBar, firstBar, false);
			firstBar = false;
		}
		
		// add a TPO and split the session at the automatical split times
		protected override void AddTPO(TPOPoint tpo)
		{
			// Split detection needs the data object and the time list; without them the TPO is
			// dropped rather than added unsplit.
			if (tpo == null || marketProfilePlus == null || times == null)
				return;
			
			bool split = false;
			
			// The first TPO of a session already starts a profile, so it is never tested against
			// the split times.
			if (!tpo.IsFirstOfSession)
			{
				for (int i = 0; i < times.Count; i++)
				{
					DateTime localTime = tpo.Time.ToLocalTime();
					// The split time is built on the local date of the current TPO and then
					// compared in UTC. Example: with a 10:00 split, a previous TPO at 09:30 and
					// this TPO at 10:30, 09:30 ≤ 10:00 < 10:30, so this TPO opens a new profile. A
					// TPO exactly at 10:00 does not split; the next one does.
					DateTime splitTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, times[i].Hours, times[i].Minutes, times[i].Seconds).ToUniversalTime();
					
					if (lastTPOTime <= splitTime && tpo.Time > splitTime)
					{
						split = true;
						break;
					}
				}
			}
			
			marketProfilePlus.AddTPO(tpo, split);
			// Updated after every TPO, split or not, so each crossing fires only once.
			lastTPOTime = tpo.Time;
		}
		
		/// <summary>
		/// Hooks the hover and Shift-key handlers. Detaching uses new delegate instances, which C#
		/// matches to the attached ones by target and method.
		/// </summary>
		protected override void AttachChartEvents()
		{
			ChartControl.ChartPanel.MouseMove += new MouseEventHandler(ChartPanel_MouseMove);
			ChartControl.ChartPanel.KeyDown += new KeyEventHandler(ChartPanel_KeyDown);
		}
		
		protected override void DetachChartEvents()
		{
			ChartControl.ChartPanel.MouseMove -= new MouseEventHandler(ChartPanel_MouseMove);
			ChartControl.ChartPanel.KeyDown -= new KeyEventHandler(ChartPanel_KeyDown);
		}
		
		#endregion
		
		#region Layout
		
		/// <summary>
		/// Index-based overload: returns null before data is ready or for an index outside
		/// SessionList, and otherwise lays out that session.
		/// </summary>
		private SessionNode CreateSessionNode(int sessionIndex, int offset)
		{
			if (!IsReady() || !isInitialized || !isDataLoaded)
				return null;
			
			if (sessionIndex >= 0 && sessionIndex < marketProfilePlus.SessionList.Count)
				return CreateSessionNode(marketProfilePlus.SessionList[sessionIndex], offset);
			
			return null;
		}
		
		// compute the horizontal positions of all parts of a session
		private SessionNode CreateSessionNode(TPOProfile profile, int offset)
		{
			// Returns null when data isn't ready or the profile has no valid TPO index range.
			// Callers skip or insert null nodes rather than drawing them.
			if (!IsReady() || !isInitialized || !isDataLoaded)
				return null;
			
			if (profile == null || profile.FirstIndex < 0 || profile.LastIndex < 0 || profile.FirstIndex > profile.LastIndex)
				return null;
			
			// Each profile keeps POC, value area and mean per calculation mode. The two configured
			// modes pick the prices for slots 0 and 1 of the node arrays.
			int va1 = (int)VA1Calculation;
			int va2 = (int)VA2Calculation;
			double[] pocPrices = new double[] { profile.POC[va1], profile.POC[va2] };
			double[] vaLowPrices = new double[] { profile.VALow[va1], profile.VALow[va2] };
			double[] vaHighPrices = new double[] { profile.VAHigh[va1], profile.VAHigh[va2] };
			double[] meanPrices = new double[] { profile.Mean[va1], profile.Mean[va2] };
			
			SessionNode node = new SessionNode();
			// The longest row of letters in this profile sets the width of the TPO area below.
			long maxTPOCount = marketProfilePlus.GetMaxTPOCount(profile, true);
			int x = 0;
			// An adaptive width scales this profile's largest volume at a price against the
			// largest across all profiles; for example, 500 of 2000 at 80 px gives 20 px.
			// Otherwise every session gets the full histogram width.
			int volumeWidth = AdaptiveVolumeHistogramSize ? (int)(profile.MaxVolumeAtPrice / (double)maxVolumeAtPrice * volumeWidthPixel) : volumeWidthPixel;
			// One letter column is the letter width plus the gap, for example 8 + 2 = 10 px.
			int cell = letterPixel + margin;
			
			// Layout runs left to right from x = 0: the VA#2 and then VA#1 left brackets, the
			// colored bars, the TPO area (holding the histogram when it sits behind the letters),
			// the VA#1 and then VA#2 right brackets, the histogram when it comes after the
			// letters, and finally the session gap.
			node.Left = x;
			
			if (VA2Type == EMPPVAType.BracketLeft)
			{
				// The bracket is ColoredBarsWidth wide, centred in a cellPixel-wide slot that also
				// holds the POC and mean boxes. With cellPixel 7 and width 4, it starts at x + 1
				// and the slot takes 7 px.
				node.vaPosX[1] = x + (cellPixel - ColoredBarsWidth) / 2;
				node.pocPosX[1] = x;
				node.meanPosX[1] = x;
				x += Math.Max(ColoredBarsWidth, cellPixel);
			}
			
			if (VA1Type == EMPPVAType.BracketLeft)
			{
				node.vaPosX[0] = x + (cellPixel - ColoredBarsWidth) / 2;
				node.pocPosX[0] = x;
				node.meanPosX[0] = x;
				x += Math.Max(ColoredBarsWidth, cellPixel);
			}
			
			if (ColoredBarsMode != EMPPColoredBarsMode.Disabled)
			{
				node.ColoredBarsPosX = x;
				x += ColoredBarsWidth;
			}
			
			// Letters start here. Every line position below is measured from this x.
			node.TPOPosX = x;
			
			if (ShowTPO)
			{
				// The row lengths at the POC, VAH, VAL and mean prices decide where each line
				// starts, just past that row's last letter.
				int[] pocCounts = new int[] { profile.TPOsByPrice[pocPrices[0]].Count, profile.TPOsByPrice[pocPrices[1]].Count };
				int[] vaHighCounts = new int[] { profile.TPOsByPrice[vaHighPrices[0]].Count, profile.TPOsByPrice[vaHighPrices[1]].Count };
				int[] vaLowCounts = new int[] { profile.TPOsByPrice[vaLowPrices[0]].Count, profile.TPOsByPrice[vaLowPrices[1]].Count };
				int[] meanCounts = new int[] { profile.TPOsByPrice[meanPrices[0]].Count, profile.TPOsByPrice[meanPrices[1]].Count };
				
				for (int i = 0; i < 2; i++)
				{
					// Packed letters fill columns 0 to count - 1, so with 10 px cells a row of 5
					// letters starts its line at TPOPosX + 50.
					node.pocLinePosX[i] = node.TPOPosX + cell * pocCounts[i];
					node.vahLinePosX[i] = node.TPOPosX + cell * vaHighCounts[i];
					node.valLinePosX[i] = node.TPOPosX + cell * vaLowCounts[i];
					node.meanLinePosX[i] = node.TPOPosX + cell * meanCounts[i];
					
					// with split letters the line starts behind the last letter of the row
					if (profile.SplitLetters)
					{
						// With split letters, each TPO stays in its own column (index -
						// FirstIndex), so the line starts after the column of the row's last TPO.
						// FirstIndex 40 and a last TPO of 45 give column 5, so the line starts at
						// TPOPosX + 6 cells.
						if (pocCounts[i] > 0)
							node.pocLinePosX[i] = node.TPOPosX + cell * (profile.TPOsByPrice[pocPrices[i]][pocCounts[i] - 1] - profile.FirstIndex + 1);
						if (vaHighCounts[i] > 0)
							node.vahLinePosX[i] = node.TPOPosX + cell * (profile.TPOsByPrice[vaHighPrices[i]][vaHighCounts[i] - 1] - profile.FirstIndex + 1);
						if (vaLowCounts[i] > 0)
							node.valLinePosX[i] = node.TPOPosX + cell * (profile.TPOsByPrice[vaLowPrices[i]][vaLowCounts[i] - 1] - profile.FirstIndex + 1);
						if (meanCounts[i] > 0)
							node.meanLinePosX[i] = node.TPOPosX + cell * (profile.TPOsByPrice[meanPrices[i]][meanCounts[i] - 1] - profile.FirstIndex + 1);
					}
					
					// space for the close char
					if (profile.IsComplete && barsData.IsEqualTo(profile.ClosePrice, pocPrices[i]))
						node.pocLinePosX[i] += cell;
					if (profile.IsComplete && barsData.IsEqualTo(profile.ClosePrice, vaHighPrices[i]))
						node.vahLinePosX[i] += cell;
					if (profile.IsComplete && barsData.IsEqualTo(profile.ClosePrice, vaLowPrices[i]))
						node.valLinePosX[i] += cell;
					if (profile.IsComplete && barsData.IsEqualTo(profile.ClosePrice, meanPrices[i]))
						node.meanLinePosX[i] += cell;
				}
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					// Without letters, every line starts at the left edge of the TPO area.
					node.pocLinePosX[i] = node.TPOPosX;
					node.vahLinePosX[i] = node.TPOPosX;
					node.valLinePosX[i] = node.TPOPosX;
					node.meanLinePosX[i] = node.TPOPosX;
				}
			}
			
			// A histogram behind the letters shares the TPO area's start. The area is then as wide
			// as the larger of the histogram plus one cell and the longest row plus one cell: 12
			// letters at 10 px and a 60 px histogram give max(70, 130) = 130.
			if (VolumePosition == EMPPVolumePosition.BehindTPOs)
			{
				node.VolumeCPosX = x;
				node.VolumeWidth = volumeWidth;
				
				if (ShowTPO)
					x += (int)Math.Max(volumeWidth + cell, cell * (maxTPOCount + 1L));
				else
					x += volumeWidth + cell;
			}
			else if (ShowTPO)
			{
				// The extra cell leaves room past the longest row, where a close char can be
				// drawn.
				x += (int)(cell * (maxTPOCount + 1L));
			}
			else
			{
				// With neither letters nor a histogram behind them, the TPO area shrinks to one
				// cell.
				x += cell;
			}
			
			if (VA1Type == EMPPVAType.BracketRight)
			{
				node.vaPosX[0] = x + (cellPixel - ColoredBarsWidth) / 2;
				node.pocPosX[0] = x;
				node.meanPosX[0] = x;
				x += Math.Max(ColoredBarsWidth, cellPixel);
			}
			
			if (VA2Type == EMPPVAType.BracketRight)
			{
				node.vaPosX[1] = x + (cellPixel - ColoredBarsWidth) / 2;
				node.pocPosX[1] = x;
				node.meanPosX[1] = x;
				x += Math.Max(ColoredBarsWidth, cellPixel);
			}
			
			if (VolumePosition == EMPPVolumePosition.AfterTPOs)
			{
				node.VolumeCPosX = x;
				node.VolumeWidth = volumeWidth;
				x += volumeWidth;
			}
			
			// Traced with cell 10, cellPixel 7, bar width 4, a VA#1 left bracket, a 12-letter
			// longest row, a 60 px histogram after the letters and a 20 px gap: bracket slot 0 to
			// 7, colored bars at 7, TPOPosX 11, x = 141 after 13 cells, histogram from 141 to 201,
			// Right 220. The callers measure the width as Right - Left + 1 = 221.
			node.Right = x + sessionGap - 1;
			// Only here is the node shifted by offset; every position above is relative to 0.
			node.MoveHorMove(offset);
			return node;
		}
		
		#endregion
		
		#region Menu actions

		// mouse over event
		private void ChartPanel_MouseMove(object sender, MouseEventArgs e)
		{
			// The price and session are stored before getTPOIndex runs, because it reads both.
			// Repainting happens only when the data box is shown, since that box is what displays
			// the hover values.
			if (IsReady() && isInitialized && isDataLoaded && ChartControl != null)
			{
				// highlight session
				lastMouseOverSessionIndex = getProfileIndex(e.Location.X);
				
				// highlight TPO
				lastMouseOverPrice = GetPriceByY(e.Location.Y);
				lastMouseOverTPOIndex = getTPOIndex(e.Location.X);
				
				if (DBShow)
					ChartControl.Refresh();
			}
		}
		
		// keyboard event
		private void ChartPanel_KeyDown(object sender, KeyEventArgs e)
		{
			// Left unhandled, so the chart still processes the key.
			e.Handled = false;
			// check shift
			if (IsReady() && isInitialized && isDataLoaded && ChartControl != null)
			{
				if (e.Shift)
				{
					switch (e.KeyCode)
					{
						// Shift+R and Shift+L merge the hovered session with its neighbour,
						// Shift+S splits it at the hovered TPO, and Shift+D removes all splits and
						// merges. The hover indexes are passed to the data object as they are.
						case Keys.R: marketProfilePlus.MergeSessionRight(lastMouseOverSessionIndex); break;
						case Keys.S: marketProfilePlus.SplitSessionAtTPO(lastMouseOverSessionIndex, lastMouseOverTPOIndex, false); break;
						case Keys.T:
							// Index SessionList.Count refers to the cumulative profile. Its letter
							// mode toggles only while that profile is shown, and the following
							// break keeps that index from reaching SessionList.
							if ((lastMouseOverSessionIndex < 0) || (lastMouseOverSessionIndex > marketProfilePlus.SessionList.Count))
								break;
							
							if ((lastMouseOverSessionIndex == marketProfilePlus.SessionList.Count) && ShowCumulativeSession && marketProfilePlus.CumulativeSession != null)
								marketProfilePlus.CumulativeSession.SplitLetters = !marketProfilePlus.CumulativeSession.SplitLetters;
							
							if (lastMouseOverSessionIndex >= marketProfilePlus.SessionList.Count)
								break;
							
							marketProfilePlus.SessionList[lastMouseOverSessionIndex].SplitLetters = !marketProfilePlus.SessionList[lastMouseOverSessionIndex].SplitLetters; break;
						case Keys.L: marketProfilePlus.MergeSessionLeft(lastMouseOverSessionIndex); break;
						case Keys.D: marketProfilePlus.RemoveSplittingAndMerging(); break;
					}
				}
			}
		}
		
		// enable the actions that fit to the mouse position
		private void menuActions_Opening(object sender, CancelEventArgs e)
		{
			// Enables each action only where it can apply at the hovered position. If the strip,
			// its items or their count don't match the six entries, the menu is cancelled.
			if (IsReady() && isInitialized && isDataLoaded && ChartControl != null)
			{
				ContextMenuStrip menu = sender as ContextMenuStrip;
				if (menu == null)
				{
					e.Cancel = true;
					return;
				}
				
				// Order: split letters (any session, or the shown cumulative profile), split
				// session (a hovered TPO past the session's first), merge left (not the first
				// session), merge right (not the last), remove splitting (always), and auto split
				// (only when split times are parsed).
				bool[] enabled = new bool[]
				{
					marketProfilePlus.SessionList != null && (lastMouseOverSessionIndex >= 0 && lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count) || ShowCumulativeSession && marketProfilePlus.CumulativeSession != null && lastMouseOverSessionIndex == marketProfilePlus.SessionList.Count,
					marketProfilePlus.SessionList != null && marketProfilePlus.TPOList != null && (lastMouseOverSessionIndex >= 0 && lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count && lastMouseOverTPOIndex >= 0 && lastMouseOverTPOIndex < marketProfilePlus.TPOList.Count && lastMouseOverTPOIndex > marketProfilePlus.SessionList[lastMouseOverSessionIndex].FirstIndex),
					marketProfilePlus.SessionList != null && (lastMouseOverSessionIndex > 0 && lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count),
					marketProfilePlus.SessionList != null && (lastMouseOverSessionIndex >= 0 && lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count - 1),
					true,
					marketProfilePlus.SessionList != null && marketProfilePlus.TPOList != null && times.Count != 0
				};
				
				if (menu.Items.Count != enabled.Length)
				{
					e.Cancel = true;
					return;
				}
				
				for (int i = 0; i < menu.Items.Count; i++)
				{
					ToolStripMenuItem item = menu.Items[i] as ToolStripMenuItem;
					if (item == null)
					{
						e.Cancel = true;
						return;
					}
					
					item.Enabled = enabled[i];
				}
			}
		}
		
		/// <summary>
		/// The check array lists the flags in the same order as the Show entries and the Menu
		/// constants.
		/// </summary>
		void menuMain_Opening(object sender, CancelEventArgs e)
		{
			bool[] checks = new bool[] { ShowHLines, ShowVLines, ShowTPO, ShowVirginLinesVA1, ShowVirginLinesVA2, ShowVirginSingles, AdaptivePOCSize, AdaptiveVolumeHistogramSize, ShowMean, HighlightLastPrice, DBShow, ShowCumulativeSession, TPOShowOpenChar, TPOShowCloseChar, TPOShowOpenPrice, TPOCharsByTime };
			SetMenuChecks(sender, e, checks);
		}
		
		/// <summary>
		/// Each of these Opening handlers marks the entry that matches the current enum value
		/// before the menu shows.
		/// </summary>
		void menuVPShowType_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VolumePosition);
		}
		
		void menuVA1_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VA1Type);
		}
		
		void menuVA2_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VA2Type);
		}
		
		void menuCalc1_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VA1Calculation);
		}
		
		void menuCalc2_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VA2Calculation);
		}
		
		void menuIntradayColorMode_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)TPOColorMode);
		}
		
		void menuVPColorMode_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)VolumeBars.ColorMode);
		}
		
		void menuBarsMode_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)ColoredBarsMode);
		}
		
		void menuIntradaySinglesMode_Opening(object sender, CancelEventArgs e)
		{
			SetMenuSelection(sender, e, (int)SinglesMode);
		}
		
		// menu action
		void menuAction_Click(object sender, EventArgs a)
		{
			// The action number is the entry's index; a negative result means no entry was
			// resolved, so nothing runs.
			int menuIndex = GetMenuEntryNumber(sender, a, false);

			if (menuIndex < 0)
				return;
					
			switch (menuIndex)
			{
				case MenuActionSplitLetters:
					// Relies on the Opening handler having disabled this entry unless the hovered
					// index is a session or the shown cumulative profile.
					if (lastMouseOverSessionIndex == marketProfilePlus.SessionList.Count && marketProfilePlus.CumulativeSession != null)
						marketProfilePlus.CumulativeSession.SplitLetters = !marketProfilePlus.CumulativeSession.SplitLetters;
					else
						marketProfilePlus.SessionList[lastMouseOverSessionIndex].SplitLetters = !marketProfilePlus.SessionList[lastMouseOverSessionIndex].SplitLetters;
					break;
				case MenuActionSplitSession:
					marketProfilePlus.SplitSessionAtTPO(lastMouseOverSessionIndex, lastMouseOverTPOIndex, false);
					break;
				case MenuActionMergeLeft:
					marketProfilePlus.MergeSessionLeft(lastMouseOverSessionIndex);
					break;
				case MenuActionMergeRight:
					marketProfilePlus.MergeSessionRight(lastMouseOverSessionIndex);
					break;
				case MenuActionRemoveSplitAndMerge:
					marketProfilePlus.RemoveSplittingAndMerging();
					break;
				case MenuActionAutoSplit:
					marketProfilePlus.AutoSplitSessions(times);
					break;
				default:
					return;
			}
			
			// Repaints after any action; unknown numbers return before reaching it.
			ChartControl.Refresh();
		}
		
		/// <summary>
		/// Copies the toggled check state into the property chosen by the item's Tag, then
		/// repaints. Clicks before the indicator is running and loaded are ignored.
		/// </summary>
		void MenuCheckChangeInt(object sender, EventArgs a)
		{
			if (IsReady() && isInitialized && isDataLoaded && isRunning)
			{
				ToolStripMenuItem item = sender as ToolStripMenuItem;
				if (item == null)
				{
					return;
				}
				
				// Tag is unboxed as int, so the entries must carry int numbers that equal the Menu
				// constants.
				switch ((int)item.Tag)
				{
					case MenuHorLines:
						ShowHLines = item.Checked;
						break;
					case MenuVerLines:
						ShowVLines = item.Checked;
						break;
					case MenuTPO:
						ShowTPO = item.Checked;
						break;
					case MenuVirginLinesVA1:
						ShowVirginLinesVA1 = item.Checked;
						break;
					case MenuVirginLinesVA2:
						ShowVirginLinesVA2 = item.Checked;
						break;
					case MenuVirginSingles:
						ShowVirginSingles = item.Checked;
						break;
					case MenuAdaptivePOC:
						AdaptivePOCSize = item.Checked;
						break;
					case MenuAdaptiveVolume:
						AdaptiveVolumeHistogramSize = item.Checked;
						break;
					case MenuMean:
						ShowMean = item.Checked;
						break;
					case MenuHighlightLastPrice:
						HighlightLastPrice = item.Checked;
						break;
					case MenuDataBox:
						DBShow = item.Checked;
						break;
					case MenuCumulative:
						ShowCumulativeSession = item.Checked;
						break;
					case MenuTPOOpenChar:
						TPOShowOpenChar = item.Checked;
						break;
					case MenuTPOCloseChar:
						TPOShowCloseChar = item.Checked;
						break;
					case MenuTPOOpenPrice:
						TPOShowOpenPrice = item.Checked;
						break;
					case MenuTPOCharsByTime:
						TPOCharsByTime = item.Checked;
						break;
				}

				ChartControl.Refresh();
			}
		}
		
		/// <summary>
		/// The entry number maps straight to the enum value. The repaint also rebuilds the layout,
		/// since the colored-bar width is reserved only when the mode is not Disabled.
		/// </summary>
		void coloredBarMode_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			ColoredBarsMode = (EMPPColoredBarsMode)menuIndex;
			ChartControl.Refresh();
		}
		
		/// <summary>
		/// The volume position moves the histogram and changes each session's width on the next
		/// paint.
		/// </summary>
		void menuOptionVP_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			VolumePosition = (EMPPVolumePosition)menuIndex;
			ChartControl.Refresh();
		}

		// set va type 1
		void modeVA1_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			// The VA type decides whether bracket slots are reserved left or right of the letters,
			// so this also changes session widths.
			VA1Type = (EMPPVAType)menuIndex;
			ChartControl.Refresh();
		}

		// set va type 2
		void modeVA2_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			VA2Type = (EMPPVAType)menuIndex;
			ChartControl.Refresh();
		}
		
		// set va algorithm 1
		void modeVA1Calc_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			// The calculation mode selects which slot of each profile's POC, VA and mean arrays is
			// read for value area #1, in layout, drawing, the data box and the virgin lines.
			VA1Calculation = (EVACalculation)menuIndex;

			ChartControl.Refresh();
		}

		// set va algorithm 2
		void modeVA2Calc_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			
			VA2Calculation = (EVACalculation)menuIndex;

			ChartControl.Refresh();
		}
		
		// set TPO color mode
		void menuOptionIntradayColorMode_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			TPOColorMode = (EMPPTPOColorMode)menuIndex;

			ChartControl.Refresh();
		}

		// Set volume bars color mode
		void menuOptionVPColorMode_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			// Only the coloring of the histogram bars changes; the layout stays the same.
			VolumeBars.ColorMode = (EMPPVolumeColorMode)menuIndex;

			ChartControl.Refresh();
		}
		
		// Set the Singles mode
		void menuOptionIntradaySinglesMode_Click(object sender, EventArgs a)
		{
			int menuIndex = GetMenuEntryNumber(sender, a, true);
			if (menuIndex < 0)
			{
				return;
			}
			SinglesMode = (EMPPSinglesMode)menuIndex;
			ChartControl.Refresh();
		}

		#endregion	
		
		#region Subroutines
		
		/// <summary>
		/// Maps a pixel x to a session index using the last painted layout. The cumulative node is
		/// checked first and returns SessionList.Count; after that, the first node with Left ≤ x
		/// &lt; Right wins. Anything else gives -1.
		/// </summary>
		private int getProfileIndex(int x)
		{
			if (!isRunning || !isInitialized || !isDataLoaded || !IsReady())
				return -1;
			
			if (sessionInfos == null || sessionInfos.Count == 0)
				return -1;
			
			// A null newest node, which the overlay layout can hold, stops the lookup.
			if (sessionInfos[sessionInfos.Count - 1] == null)
				return -1;
			
			if (ShowCumulativeSession && cumulativeSessionInfo != null && 
			    x >= cumulativeSessionInfo.Left && x < cumulativeSessionInfo.Right)
			{
				// we are over the cumulative profile
				return marketProfilePlus.SessionList.Count;
			}
		
			// Past the newest node's Right, the previous hover is kept instead of being cleared.
			if (x > sessionInfos[sessionInfos.Count - 1].Right) return lastMouseOverSessionIndex;

			for (int profileIndex = 0; profileIndex < sessionInfos.Count; profileIndex++)
			{
				if (sessionInfos[profileIndex] != null && x >= sessionInfos[profileIndex].Left && x < sessionInfos[profileIndex].Right)
					return profileIndex;
			}

			return -1;
		}
		
		/// <summary>
		/// Turns hover x into a TPO id in the hovered session's row at the hovered price. The
		/// column is (x - TPOPosX) / (letterPixel + margin): TPOPosX 100, x 135 and 10 px cells
		/// give column 3. Returns -1 when letters are hidden, when the price is outside the
		/// profile, left of the letters, or where the column holds no TPO.
		/// </summary>
		private int getTPOIndex(int x)
		{
			if (!isRunning || !isInitialized || !isDataLoaded || !IsReady())
				return -1;
			
			if (!ShowTPO)
				return -1;
			
			if (sessionInfos == null || lastMouseOverSessionIndex < 0)
				return -1;
			
			// The hovered index must be the shown cumulative profile or a session that has a
			// laid-out node.
			if (!(ShowCumulativeSession && cumulativeSessionInfo != null || lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count && sessionInfos[lastMouseOverSessionIndex] != null))
				return -1;
			
			TPOProfile profile = null;
			int xPos = 0;
			
			if (ShowCumulativeSession && cumulativeSessionInfo != null && lastMouseOverSessionIndex == marketProfilePlus.SessionList.Count)
			{
				profile = marketProfilePlus.CumulativeSession;
				xPos = cumulativeSessionInfo.TPOPosX;
			}
			else
			{
				profile = marketProfilePlus.SessionList[lastMouseOverSessionIndex];
				xPos = sessionInfos[lastMouseOverSessionIndex].TPOPosX;
			}
			
			if (profile == null || lastMouseOverPrice < profile.Low || lastMouseOverPrice > profile.High) return -1;
			
			if (x < xPos)
				return -1;
			
			// The price is rounded to the tick grid so it matches a TPOsByPrice key.
			List<int> tpoIds = profile.TPOsByPrice[barsData.Round(lastMouseOverPrice)];
			if (tpoIds == null)
				return -1;
			
			int tpoIndex;
			if (profile.SplitLetters)
			{
				// Split letters keep each TPO in its own column, so column 3 means TPO FirstIndex
				// + 3. That is valid only if this TPO is in the hovered row.
				tpoIndex = profile.FirstIndex + (int)((x - xPos) / (double)(letterPixel + margin));
				if (!tpoIds.Contains(tpoIndex))
					return -1;
				return tpoIndex;
			}
			
			// Packed rows place the row's k-th TPO in column k, so the column indexes the row's
			// list directly.
			tpoIndex = (int)((x - xPos) / (double)(letterPixel + margin));
			if (tpoIndex >= tpoIds.Count)
				return -1;
			return tpoIds[tpoIndex];
		}
		
		/// <summary>
		/// Picks the letter from TPOChars by the TPO's time slot, or by its position since the
		/// session's first TPO. The modulo wraps: with 26 characters, position 27 takes the
		/// character at index 1. Invalid ids and a null profile give an empty string.
		/// </summary>
		private string GetTPOChar(int TPOid, TPOProfile profile)
		{
			if (TPOid >= 0 && TPOid < marketProfilePlus.TPOList.Count && profile != null)
			{
				int tpoIndexer;
				// Time slots apply only when chars follow time and the data is not end-of-day.
				if (TPOCharsByTime && profileSettings.DataType != EDataType.EndOfDay)
				{
					tpoIndexer = marketProfilePlus.TPOList[TPOid].TimeIndex;
				}
				else
				{
					tpoIndexer = TPOid - profile.FirstIndex;
				}
				return TPOChars.Substring(tpoIndexer % TPOChars.Length, 1);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// AsCandleBars colors each TPO by its own open and close: the up color when the close is
		/// higher, the down color when lower, the axis color when equal. TPOColors cycles the
		/// constant palette with the same index rule as GetTPOChar. AllLettersSameColor uses
		/// ColorText, and any other case gives black.
		/// </summary>
		private Color GetTPOColor(int TPOid, TPOProfile profile)
		{
			if (TPOid >= 0 && TPOid < marketProfilePlus.TPOList.Count && profile != null)
			{
				if (TPOColorMode == EMPPTPOColorMode.AsCandleBars)
				{
					double open = marketProfilePlus.TPOList[TPOid].OpenPrice;
					double close = marketProfilePlus.TPOList[TPOid].ClosePrice;
					return open < close ? ChartControl.UpColor : open != close ? ChartControl.DownColor : ChartControl.AxisColor;
				}
				else if (TPOColorMode == EMPPTPOColorMode.TPOColors)
				{
					int tpoIndexer;
					if (TPOCharsByTime && profileSettings.DataType != EDataType.EndOfDay)
					{
						tpoIndexer = marketProfilePlus.TPOList[TPOid].TimeIndex;
					}
					else
					{
						tpoIndexer = TPOid - profile.FirstIndex;
					}
					return MPConstants.TPOColors[tpoIndexer % MPConstants.TPOColors.Count];
				}
                else if (TPOColorMode == EMPPTPOColorMode.AllLettersSameColor)
                {
                    return ColorText;
                }
				
				return Color.Black;
			}
			return Color.Black;
		}
		
		#endregion
		
		#region Paint
		
		/// <summary>
		/// Full render pass. It sizes letters from the font and lays out every session into
		/// sessionInfos. It then draws the sessions, the cumulative profile, separators, virgin
		/// lines, the base overlay and the data box, in that order. Nothing is drawn during hit
		/// tests.
		/// </summary>
		public override void PaintProfile(Graphics graphics, Rectangle clipboundingbox, double min, double max)
		{
			if (marketProfilePlus.SessionList != null
			    && marketProfilePlus.TPOList != null
			    && sessionInfos != null
			    && !InHitTest)
			{
				// calculate some stuff we need for rendering
				fontSize = Math.Max(1, TryGetFontSize());
				// Fonts smaller than MinLetterPixel pixels switch to 8 px blocks drawn without
				// text.
				if (fontSize < MinLetterPixel)
				{
					letterPixel = MinLetterPixel;
					fixedTextSize = false;
				}
				else
				{
					SizeF sizeF;
					// The letter width is the measured width of "W" in Courier, floored, minus one
					// pixel; for example, 13.6 px gives 12.
					using (Font font = new Font("Courier", fontSize, FontStyle.Regular, GraphicsUnit.Pixel)) sizeF = graphics.MeasureString("W", font);
					letterPixel = (int)Math.Floor((double)sizeF.Width) - 1;
					fixedTextSize = true;
				}
				
				// space between TPO characters: only with readable text
				margin = fixedTextSize ? 2 : 0;
				
				// Example: the adaptive size with letterPixel 12 and bar width 4 gives max(8, 8) =
				// 8, and the fixed size gives max(7, 7) = 7.
				cellPixel = AdaptivePOCSize ? (int)Math.Max(ColoredBarsWidth + 4, letterPixel * 2 / 3d) : Math.Max(7, ColoredBarsWidth + 3);
				// The histogram width follows the bar spacing but stays within 60–120 px: 10 bars
				// × 9 px give 90, and 10 × 20 = 200 is capped at 120.
				volumeWidthPixel = (int)Math.Max(60d, Math.Min(120d, VolumeHistogramWidth * ChartControl.BarSpaceIntern));
				// The gap between sessions is at least 20 px and grows with the bar spacing.
				sessionGap = (int)Math.Max(20d, ChartControl.BarSpaceIntern);
				SmoothingMode sm = graphics.SmoothingMode;
				// Antialiasing is turned off so one-pixel lines and fills land on whole pixels; it
				// is restored at the end.
				graphics.SmoothingMode = SmoothingMode.None;
				
				// maximum volume at a price in all profiles to scale the display width
				maxVolumeAtPrice = marketProfilePlus.GetMaxVolumeAtPrice();
				
				DrawHorizontalLines();
				
				// The layout is rebuilt from scratch on each paint, after maxVolumeAtPrice is set,
				// so hover lookups always use the latest positions.
				sessionInfos.Clear();
				cumulativeSessionInfo = null;
				
				if (!ShowBars)
				{
					// profiles are placed side by side, ending at the last bar
					int sessionCount = 0;
					// Side-by-side mode packs the profiles right to left, starting from the last
					// bar's x and ignoring bar times.
					int right = GetXByBarIndex(Bars.Count - 1);
					
					// cumulative profile
					if (ShowCumulativeSession && marketProfilePlus.CumulativeSession != null)
					{
						cumulativeSessionInfo = CreateSessionNode(marketProfilePlus.CumulativeSession, 0);
					}
					if (cumulativeSessionInfo != null)
					{
						
						// The cumulative profile takes the rightmost slot. With width 221 and
						// right 1000 it moves to 779, which becomes the right edge for the next
						// session.
						int cum_letterWidth = cumulativeSessionInfo.Right - cumulativeSessionInfo.Left + 1;
						sessionCount += cum_letterWidth;
						cumulativeSessionInfo.MoveHorMove(right - cum_letterWidth);

						right = cumulativeSessionInfo.Left;
					}
					
					// existing profiles
					for (int i = marketProfilePlus.SessionList.Count - 1; i >= 0; i--)
					{
						// Sessions are placed newest to oldest, each built at 0 and shifted to end
						// where the previous one began. Insert(0) keeps sessionInfos in
						// SessionList order.
						SessionNode sessionNode = CreateSessionNode(i, 0);
						
						if (sessionNode != null)
						{
							int letterWidth = sessionNode.Right - sessionNode.Left + 1;
							sessionCount += letterWidth;
							
							sessionNode.MoveHorMove(right - letterWidth);
							
							sessionInfos.Insert(0, sessionNode);
							
							right = sessionNode.Left;
						}
					}
				}
				else
				{
					for (int i = marketProfilePlus.SessionList.Count - 1; i >= 0; i--)
					{
						// Overlay mode anchors each session at the x of the bar found 1 ms after
						// the session's start time, less one bar width.
						int right = GetXByBarIndex(Bars.GetBar(marketProfilePlus.SessionList[i].StartTime.ToLocalTime().AddMilliseconds(1d))) - ChartControl.BarWidth;
						
						// When ShowLastProfileOnLeft is set and the newest session would start
						// left of the visible area, it is moved to the last bar instead.
						if (i == marketProfilePlus.SessionList.Count - 1 && ShowLastProfileOnLeft && right < chartBounds.Left)
							right = GetXByBarIndex(lastBarIndex) - ChartControl.BarWidth;
						
						SessionNode node = CreateSessionNode(i, right);
						
						// Because the list is built backwards, sessionInfos[0] is the next newer
						// session, so each node's Right is cut to where that one begins. The
						// newest node ends at lastBarX. Null nodes are inserted too, keeping
						// indexes aligned.
						if (node != null && sessionInfos.Count > 0)
							node.Right = sessionInfos[0].Left;
						else if (node != null)
							node.Right = lastBarX;

						sessionInfos.Insert(0, node);
					}
				}
				
				visibleSessions.Clear();

				// Sessions are drawn in order; doDrawProfile fills visibleSessions, which
				// DrawVerticalLines then reads.
				for (int tpoProfileId = 0; tpoProfileId < marketProfilePlus.SessionList.Count; tpoProfileId++)
				{
					doDrawProfile(tpoProfileId);
				}

				// The remaining steps run after all sessions, so virgin lines and the data box are
				// drawn over the profiles.
				doDrawProfileCumulative();
				DrawVerticalLines();
				doDrawVirgin_VA_POCs();
				DrawBaseOverlay(chartGraphics, chartBounds);
				DrawDataBox();
				
				graphics.SmoothingMode = sm;
			}
		}
		
		/// <summary>
		/// Draws one line per tick boundary, starting half a tick above the rounded top price and
		/// stepping down past the bottom. For example, a rounded top of 100.00 with tick 0.25 puts
		/// the first line at 100.125. Skipped when the font is under 5 px.
		/// </summary>
		private void DrawHorizontalLines()
		{
			if (!ShowHLines)
				return;
			
			int size = TryGetFontSize();
			if (size < 5)
				return;
			
			// The loop steps down one tick until half a tick below the lowest visible price.
			for (double price = barsData.Round(chartMaxPrice) + TickSize * 0.5; price >= chartMinPrice - TickSize * 0.5; price -= 1d * TickSize)
			{
				int y = GetYByPrice(price);
				chartGraphics.DrawLine(penMark, chartBounds.Left, y, chartBounds.Right, y);
			}
		}
		
		/// <summary>
		/// visibleSessions is ascending and sessions run left to right, so the loop stops at the
		/// first separator past the right edge.
		/// </summary>
		private void DrawVerticalLines()
		{
			if (!ShowVLines || dashPenGray == null)
				return;
			
			for (int i = 0; i < visibleSessions.Count; i++)
			{
				int x = sessionInfos[visibleSessions[i]].Left + vLineOffset;
				if (x < chartBounds.Left)
					continue;
				if (x > chartBounds.Right)
					break;
				
				chartGraphics.DrawLine(dashPenGray, x, chartBounds.Top + 2, x, chartBounds.Bottom - 2);
			}
		}
		
		// data box in the upper left corner with the statistics of the session under the mouse
		private void DrawDataBox()
		{
			// Nothing is drawn unless the data box is switched on.
			if (!DBShow)
				return;
			
			// The label order must match the values array below. The last label is measured as the
			// widest and sizes both columns.
			string[] labels = new string[] { "Session", "End time", "TPO count", "Rotation factor", "Range", "IB Range", "Volume", "High", "VA High", "POC", "VA Low", "Low", "Volume @ Price", "TPO under cursor" };
			int boxLeft = chartBounds.Left + 5;
			int boxTop = chartBounds.Top + (int)ChartControl.Font.GetHeight(chartGraphics) + 7;
			string longestLabel = labels[labels.Length - 1];
			SizeF labelSize = chartGraphics.MeasureString(longestLabel, DBTextFont);
			int rowHeight = (int)Math.Ceiling((double)labelSize.Height);
			// The box is 2.3 label widths wide, and the separator sits at 1.15, leaving the right
			// part for values.
			int boxWidth = (int)(Math.Ceiling((double)labelSize.Width) * 2.3);
			int boxHeight = rowHeight * labels.Length;
			
			SolidBrush sbBack = new SolidBrush(Color.FromArgb(transparencyOpacity, DBBackColor));
			Pen penB = new Pen(Color.Gray, 1f);
			chartGraphics.FillRectangle(sbBack, new Rectangle(boxLeft, boxTop, boxWidth, boxHeight));
			chartGraphics.DrawRectangle(penB, boxLeft, boxTop, boxWidth, boxHeight);
			
			for (int i = 1; i < labels.Length; i++)
			{
				chartGraphics.DrawLine(penB, boxLeft, boxTop + i * rowHeight, boxLeft + boxWidth, boxTop + i * rowHeight);
			}
			
			// Labels end just left of this line and values start one pixel right of it.
			int separatorX = boxLeft + (int)(labelSize.Width * 1.15) + 1;
			chartGraphics.DrawLine(penB, separatorX, boxTop, separatorX, boxTop + boxHeight);

			sbBack.Dispose();
			penB.Dispose();
			
			SolidBrush brush = new SolidBrush(DBTextColor);
			StringFormat strF = new StringFormat();
			strF.Alignment = StringAlignment.Far;
			int labelWidth = (int)(labelSize.Width * 1.1);
			for (int i = 0; i < labels.Length; i++)
			{
				// Each label is measured with far alignment so it can be right-aligned against the
				// separator.
				labelSize = chartGraphics.MeasureString(labels[i], DBTextFont, labelWidth, strF);
				chartGraphics.DrawString(labels[i], DBTextFont, brush, separatorX - labelSize.Width - 1f, boxTop + i * rowHeight + 1);
			}
			strF.Dispose();
			
			int markId = (int)VA1Calculation;
			// Index SessionList.Count shows the cumulative profile; with no hover only the labels
			// are drawn.
			if ((lastMouseOverSessionIndex >= 0) && (lastMouseOverSessionIndex <= marketProfilePlus.SessionList.Count))
			{
				double price = barsData.Round(lastMouseOverPrice);
				TPOProfile profile = (lastMouseOverSessionIndex < marketProfilePlus.SessionList.Count) ? marketProfilePlus.SessionList[lastMouseOverSessionIndex] : marketProfilePlus.CumulativeSession;
				// Percent example: 1200 volume at a price in a 48000 session shows 2.500%. The
				// last row shows the hovered TPO's time only while letters are shown.
				string[] values = new string[]
				{
					string.Format("{0} {1}", profile.StartTime.ToLocalTime().AddHours(DisplayTimeOffset).ToShortDateString(), profile.StartTime.ToLocalTime().AddHours(DisplayTimeOffset).ToShortTimeString()), 
					string.Format("{0} {1}", profile.EndTime.ToLocalTime().AddHours(DisplayTimeOffset).ToShortDateString(), profile.EndTime.ToLocalTime().AddHours(DisplayTimeOffset).ToShortTimeString()), 
					string.Format("{0:0} ({1:0}/{2:0})", profile.TPOCount[markId], profile.TPOCountAbove[markId], profile.TPOCountBelow[markId]), 
					string.Format("{0:0}", profile.RotationFactor), 
					string.Format("{0}", barsData.MidPrice(profile.Range)), 
					string.Format("{0}", barsData.MidPrice(profile.IBRange)), 
					string.Format("{0:0}", profile.Volume), 
					string.Format("{0}", barsData.MidPrice(profile.High)), 
					string.Format("{0}", barsData.MidPrice(profile.VAHigh[markId])), 
					string.Format("{0}", barsData.MidPrice(profile.POC[markId])), 
					string.Format("{0}", barsData.MidPrice(profile.VALow[markId])), 
					string.Format("{0}", barsData.MidPrice(profile.Low)), 
					(profile.VolumeByPrice.ContainsKey(price) ? string.Format("{0:0} ({1:0.000}%)", profile.VolumeByPrice[price].ToString(), profile.Volume > 0L ? profile.VolumeByPrice[price] / (double)profile.Volume * 100d : 0d) : "N/A"),
				    (ShowTPO ? ((lastMouseOverTPOIndex < 0) ? "N/A" : marketProfilePlus.TPOList[lastMouseOverTPOIndex].Time.ToLocalTime().AddHours(DisplayTimeOffset).ToShortDateString() + " " + marketProfilePlus.TPOList[lastMouseOverTPOIndex].Time.ToLocalTime().AddHours(DisplayTimeOffset).ToShortTimeString()) : "N/A")
				};
				
				for (int i = 0; i < values.Length; i++)
				{
					chartGraphics.DrawString(values[i], DBTextFont, brush, separatorX + 1, boxTop + i * rowHeight + 1);
				}
			}
			
			brush.Dispose();
		}
		
		/// <summary>
		/// Draws one session when its node overlaps the chart horizontally. Colored bars are drawn
		/// even when the price range is off screen; everything else only when prices overlap. Only
		/// fully drawn sessions are recorded in visibleSessions.
		/// </summary>
		private void doDrawProfile(int profileIndex)
		{
			if (profileIndex < 0
			    || profileIndex >= marketProfilePlus.SessionList.Count
			    || sessionInfos == null
			    || profileIndex >= sessionInfos.Count)
				return;
			
			TPOProfile profile = marketProfilePlus.SessionList[profileIndex];
			SessionNode node = sessionInfos[profileIndex];
			
			if (profile == null || node == null)
				return;
			
			// exclude sessions outside of the chart
			if (node.Right < chartBounds.Left || node.Left > chartBounds.Right)
				return;
			
			DrawColoredBars(profile, node);
			
			if (profile.Low > chartMaxPrice || profile.High < chartMinPrice)
				return;
			
			// The call order sets the layering: the histogram under the letters, then the value
			// area, the mean and POC boxes over them, and singles on top.
			DrawVolumeProfile(profile, node);
			DrawTPOs(profile, node);
			DrawVAs(profile, node);
			RenderMeanRectangle(profile, node);
			DrawVAs_POC_New(profile, node);
			DrawSingles(profile, node);
			visibleSessions.Add(profileIndex);
		}
		
		/// <summary>
		/// Draws the same parts as a session, without a price-range check, and draws the colored
		/// bars after the histogram.
		/// </summary>
		private void doDrawProfileCumulative()
		{
			if (!ShowCumulativeSession)
				return;
			
			if (marketProfilePlus.CumulativeSession == null || cumulativeSessionInfo == null)
				return;
			
			if (cumulativeSessionInfo.Right >= chartBounds.Left && cumulativeSessionInfo.Left <= chartBounds.Right)
			{
				DrawVolumeProfile(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				DrawColoredBars(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				DrawTPOs(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				DrawVAs(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				RenderMeanRectangle(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				DrawVAs_POC_New(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
				DrawSingles(marketProfilePlus.CumulativeSession, cumulativeSessionInfo);
			}
		}
		
		// Renders the virgin/naked lines (VA1 + VA2 + Singles)
		private void doDrawVirgin_VA_POCs()
		{
			if (!ShowVirginLinesVA1 && !ShowVirginLinesVA2 && !ShowVirginSingles)
				return;
			
			// Each line type needs its pen; without all of them nothing is drawn.
			if (PenVPOC == null || PenVVAH == null || PenVVAL == null || PenVMean == null || PenVSingles == null)
				return;
			
			LinkedList<TPOPointNew> pointToDraw = new LinkedList<TPOPointNew>(); // 0/1 - POC, 2/3 - VA low, 4/5 - VA high, 6/7 - mean, 8 - singles
			
			int nVA1 = (int)VA1Calculation;
			int nVA2 = (int)VA2Calculation;
			
			// With the cumulative profile shown, lines stop at the newest session's Right so they
			// don't cross into it.
			int clipBoundRight = ShowCumulativeSession && sessionInfos.Count > 0 ? sessionInfos[sessionInfos.Count - 1].Right : chartBounds.Right;
			
			// Sessions are walked oldest to newest. Each one first ends any still-open line whose
			// price it trades through, at its own Left, and then opens its own lines. Example: a
			// POC at 100.25 from session 3 ends at session 5's Left when session 5 spans 99 to
			// 101.
			for (int profileIndex = 0; profileIndex < marketProfilePlus.SessionList.Count; profileIndex++)
			{
				TPOProfile profile = marketProfilePlus.SessionList[profileIndex];

				if (profile != null && sessionInfos[profileIndex] != null)
				{
					// close lines which are touched by this session
					foreach (TPOPointNew point in pointToDraw)
					{
						if (point.Active && point.Price >= profile.Low && point.Price <= profile.High)
						{
							point.RightPos = sessionInfos[profileIndex].Left;
							point.Active = false;
						}
					}
					
					// new lines start at the next session
					int profiles_b4_rightPos = profileIndex < marketProfilePlus.SessionList.Count - 1 ? sessionInfos[profileIndex + 1].Left : sessionInfos[profileIndex].Right;
					// The newest session starts its lines at its own Right. With the cumulative
					// profile shown, that equals clipBoundRight, giving zero-length lines that the
					// drawing test skips.
					pointToDraw.AddLast(new TPOPointNew(profile.POC[nVA1], 0, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.POC[nVA2], 1, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.VALow[nVA1], 2, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.VALow[nVA2], 3, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.VAHigh[nVA1], 4, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.VAHigh[nVA2], 5, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.Mean[nVA1], 6, profiles_b4_rightPos, clipBoundRight));
					pointToDraw.AddLast(new TPOPointNew(profile.Mean[nVA2], 7, profiles_b4_rightPos, clipBoundRight));

					// Each single-print range adds a line at each end, or a single line when both
					// ends are the same price.
					foreach (double[] pointPair in profile.Singles)
					{
						pointToDraw.AddLast(new TPOPointNew(pointPair[0], 8, profiles_b4_rightPos, clipBoundRight));
						
						if (!barsData.IsEqualTo(pointPair[0], pointPair[1]))
							pointToDraw.AddLast(new TPOPointNew(pointPair[1], 8, profiles_b4_rightPos, clipBoundRight));
					}
				}
			}
			
			// Drawing
			foreach (TPOPointNew point in pointToDraw)
			{
				// A line is drawn only if it reaches the chart and has positive length; visibility
				// flags are then checked per type.
				if (point.LeftPos <= chartBounds.Right && point.RightPos >= chartBounds.Left && point.LeftPos < point.RightPos)
				{
					int priceY = GetYByPrice(point.Price);
					
					switch (point.Type)
					{
						case 0: // POC 1
							if (ShowVirginLinesVA1)
								chartGraphics.DrawLine(PenVPOC, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 1: // POC 2
							if (ShowVirginLinesVA2)
								chartGraphics.DrawLine(PenVPOC, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 2: // VAL 1
							if (ShowVirginLinesVA1)
								chartGraphics.DrawLine(PenVVAL, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 3: // VAL 2
							if (ShowVirginLinesVA2)
								chartGraphics.DrawLine(PenVVAL, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 4: // VAH 1
							if (ShowVirginLinesVA1)
								chartGraphics.DrawLine(PenVVAH, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 5: // VAH 2
							if (ShowVirginLinesVA2)
								chartGraphics.DrawLine(PenVVAH, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 6: // Mean 1
							if (ShowVirginLinesVA1 && ShowMean)
								chartGraphics.DrawLine(PenVMean, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 7: // Mean 2
							if (ShowVirginLinesVA2 && ShowMean)
								chartGraphics.DrawLine(PenVMean, point.LeftPos, priceY, point.RightPos, priceY); break;
						case 8: // Singles
							if (ShowVirginSingles)
								chartGraphics.DrawLine(PenVSingles, point.LeftPos, priceY, point.RightPos, priceY); break;
					}
				}
			}
		}
		
		/// <summary>
		/// Each Singles entry holds a lower price [0] and an upper price [1]. Horizontal lines sit
		/// half a tick outside them, and a vertical bracket spans 0.2 tick outside them. Diagonals
		/// join the bracket to the lines.
		/// </summary>
		private void DrawSingles(TPOProfile profile, SessionNode sessionInfoNode)
		{
			if (profile == null || sessionInfoNode == null || PenSingles == null)
				return;
			
			// Profiles without single-print ranges, or with the mode disabled, draw nothing.
			if (SinglesMode == EMPPSinglesMode.Disabled || profile.Singles.Count == 0)
				return;
			
			int lineLeftX = 0;
			int lineRightX = 0;
			int bracketX = 0;
			
			for (int i = 0; i < profile.Singles.Count; i++)
			{
				int lineY = GetYByPrice(profile.Singles[i][1] + TickSize * 0.5);
				int bracketTopY = GetYByPrice(profile.Singles[i][1] + TickSize * 0.2);
				int bracketBottomY = GetYByPrice(profile.Singles[i][0] - TickSize * 0.2);
				int lineY1 = GetYByPrice(profile.Singles[i][0] - TickSize * 0.5);
				
				// Inside mode: the lines start at the colored-bar x and run 5 px past the bar, or
				// across all letter columns with split letters. The bracket sits 5 px left of the
				// bars.
				if (SinglesMode == EMPPSinglesMode.Inside)
				{
					// render inside
					lineLeftX = sessionInfoNode.ColoredBarsPosX;
					lineRightX = !profile.SplitLetters || !ShowTPO ? lineLeftX + ColoredBarsWidth + 5 : lineLeftX + (int)(marketProfilePlus.GetMaxTPOCount(profile, true) * (letterPixel + margin));
					bracketX = lineLeftX - 5;
				}
				else if (SinglesMode == EMPPSinglesMode.BracketRight)
				{
					// BracketRight mode: the lines span the bar plus one cell less than the
					// longest row, and the bracket stands one cell further right (or 5 px without
					// letters).
					lineLeftX = sessionInfoNode.ColoredBarsPosX;
					lineRightX = lineLeftX + ColoredBarsWidth + (ShowTPO ? (int)((marketProfilePlus.GetMaxTPOCount(profile, false) - 1L) * (letterPixel + margin)) : 0);
					bracketX = lineRightX + (ShowTPO ? letterPixel + margin : 5);
				}
				
				chartGraphics.DrawLine(PenSingles, lineLeftX, lineY, lineRightX, lineY);
				chartGraphics.DrawLine(PenSingles, lineLeftX, lineY1, lineRightX, lineY1);
				chartGraphics.DrawLine(PenSingles, bracketX, bracketTopY, bracketX, bracketBottomY);
				
				if (SinglesMode == EMPPSinglesMode.Inside)
				{
					chartGraphics.DrawLine(PenSingles, bracketX, bracketTopY, lineLeftX, lineY);
					chartGraphics.DrawLine(PenSingles, bracketX, bracketBottomY, lineLeftX, lineY1);
				}
				else if (SinglesMode == EMPPSinglesMode.BracketRight)
				{
					chartGraphics.DrawLine(PenSingles, lineRightX, lineY, bracketX, bracketTopY);
					chartGraphics.DrawLine(PenSingles, lineRightX, lineY1, bracketX, bracketBottomY);
				}
			}
		}
		
		// Plots the volume histogram of a session
		private void DrawVolumeProfile(TPOProfile tpoProfile, SessionNode sessionInfoNode)
		{
			// Nothing is drawn before data is ready or for a missing profile or node.
			if (!IsReady() || !isInitialized || !isDataLoaded || tpoProfile == null || sessionInfoNode == null)
				return;

			if (VolumePosition == EMPPVolumePosition.Disabled)
				return;
			
			if (sessionInfoNode.VolumeCPosX > chartBounds.Right)
				return;
			
			if (sessionInfoNode.VolumeCPosX + sessionInfoNode.VolumeWidth < chartBounds.Left)
				return;

			int nVAAlgo = (int)VA1Calculation;
			
			// step one: get max value of volume
			double maximumVolume = 0d;
			// Bars scale to this profile's own peak, so the peak bar fills node.VolumeWidth.
			foreach (double priceTick in tpoProfile.VolumeByPrice.Keys)
			{
				maximumVolume = Math.Max(maximumVolume, tpoProfile.VolumeByPrice[priceTick]);
			}
		
			// A profile without volume has nothing to draw.
			if (maximumVolume <= 0d)
				return;
			
			// Behind the letters the bars use a fixed alpha of 100; elsewhere they use the opacity
			// from the Transparency setting.
			int alpha = VolumePosition == EMPPVolumePosition.BehindTPOs ? 100 : transparencyOpacity;
			SolidBrush fillBrushOne = new SolidBrush(Color.FromArgb(alpha, VolumeBars.Color1));
			SolidBrush fillBrushTwo = new SolidBrush(Color.FromArgb(alpha, VolumeBars.Color2));
			// The gradient spans the full histogram width from the node's start, so a short bar
			// shows mostly its Color1 end.
			LinearGradientBrush fillBrushMix = new LinearGradientBrush(new PointF(sessionInfoNode.VolumeCPosX, 0f), new PointF(sessionInfoNode.VolumeCPosX + volumeWidthPixel, 0f), Color.FromArgb(alpha, VolumeBars.Color1), Color.FromArgb(alpha, VolumeBars.Color2));
			
			double tick1 = Math.Min(tpoProfile.Low, chartMinPrice);
			double tick2 = Math.Max(tpoProfile.High, chartMaxPrice);
		
			Brush barBrush = fillBrushOne;
			
			foreach (double priceLevel in tpoProfile.VolumeByPrice.Keys)
			{
				if (priceLevel < tick1) continue;
				if (priceLevel > tick2) return;
				
				long volumeAtPrice = tpoProfile.VolumeByPrice[priceLevel];
				if (volumeAtPrice == 0) continue;

				barBrush = fillBrushOne;
				
				if (VolumeBars.ColorMode == EMPPVolumeColorMode.Fixed) 
				{
					barBrush = fillBrushOne;
				} 
				else if (VolumeBars.ColorMode == EMPPVolumeColorMode.InsideOutsideVA)
				{
					if (priceLevel < tpoProfile.VALow[nVAAlgo] || priceLevel > tpoProfile.VAHigh[nVAAlgo]) barBrush = fillBrushTwo;
				} 
				else if (VolumeBars.ColorMode == EMPPVolumeColorMode.Gradient)
				{
					barBrush = fillBrushMix;
				} 
				else if (VolumeBars.ColorMode == EMPPVolumeColorMode.HeatMap)
				{
					// The heat-map color comes from the volume relative to the peak, a fraction
					// from 0 to 1. A new brush is made per bar and disposed after the fill.
					double d1 = volumeAtPrice / maximumVolume;
					barBrush = new SolidBrush(ProfileHelpers.ColorHelper.GetHeatMapColor(d1));
				}
				
				// Each bar covers its tick row less one pixel at the top and bottom, leaving gaps
				// between rows. Heat-map bars gain one pixel at the top.
				int barTopY = GetYByPrice(priceLevel + TickSize * 0.5) + 1;
				int barBottomY = GetYByPrice(priceLevel - TickSize * 0.5) - 1;

				if (VolumeBars.ColorMode == EMPPVolumeColorMode.HeatMap) 
				{
					barTopY--;
				}
			
				int pixelLength = Math.Max(1, Math.Abs(barBottomY - barTopY) + 1);
				// Example: 300 at a 1200 peak in an 80 px histogram gives 20 px; every bar is at
				// least 1 px.
				int volLength = Math.Max(1, (int)(volumeAtPrice / maximumVolume * sessionInfoNode.VolumeWidth));
			
				RectangleF rectangleF = new RectangleF(sessionInfoNode.VolumeCPosX, barTopY, volLength, pixelLength);

				chartGraphics.FillRectangle(barBrush, rectangleF);
				if (VolumeBars.ColorMode == EMPPVolumeColorMode.HeatMap)
					barBrush.Dispose();
			}		
			
			fillBrushOne.Dispose();
			fillBrushTwo.Dispose();
			fillBrushMix.Dispose();
		}
		
		// Draws the value area brackets or lines
		private void DrawVAs(TPOProfile profile, SessionNode node)
		{
			// Brackets or lines for VA#1 and VA#2 are drawn independently; each uses its own
			// calculation slot.
			if (profile == null || node == null)
				return;
			
			if (VA1Type == EMPPVAType.Disabled && VA2Type == EMPPVAType.Disabled) 
				return;
			
			if (PenVAL == null || PenVAH == null) 
				return;
			
			EMPPVAType[] vas = new EMPPVAType[] { VA1Type, VA2Type };
			
			int[] vaCalc = new int[] { (int)VA1Calculation, (int)VA2Calculation };
			
			for (int i = 0; i < vas.Length; i++)
			{
				if (vas[i] == EMPPVAType.Disabled) continue;
				
				if (vas[i] == EMPPVAType.BracketRight || vas[i] == EMPPVAType.BracketLeft)
				{
					// A bracket is a filled bar from half a tick above VAH to half a tick below
					// VAL at vaPosX. Lines at both ends run from the bracket's edge to the start
					// of the letters.
					SolidBrush brushType1VA = new SolidBrush(i == 0 ? ColorVA1 : ColorVA2);
					Pen pen = new Pen(brushType1VA, 2f);
					
					int vahYPos = GetYByPrice(profile.VAHigh[vaCalc[i]] + TickSize * 0.5);
					int valYPos = GetYByPrice(profile.VALow[vaCalc[i]] - TickSize * 0.5);
					
					int brushLW = ColoredBarsWidth;
					int brushHeight = valYPos - vahYPos + 1;
					
					RectangleF rect = new RectangleF(node.vaPosX[i], vahYPos, brushLW, brushHeight);
					
					// A right bracket connects from its right edge; a left bracket from its left
					// edge.
					int num = node.vaPosX[i] + (vas[i] == EMPPVAType.BracketRight ? ColoredBarsWidth : 0);
					
					chartGraphics.FillRectangle(brushType1VA, rect);

					chartGraphics.DrawLine(pen, num, vahYPos + 1, node.TPOPosX, vahYPos + 1);
					chartGraphics.DrawLine(pen, num, valYPos, node.TPOPosX, valYPos);

					pen.Dispose();
					brushType1VA.Dispose();
				}
				else if (EMPPVAType.Lines == vas[i])
				{
					// In lines mode, each line starts half a letter (at least 2 px) past the last
					// letter of its row. It ends at the node's Right, clipped to the canvas.
					int vahLineStartX = node.vahLinePosX[i] + Math.Max(2, letterPixel / 2);
					int valLineStartX = node.valLinePosX[i] + Math.Max(2, letterPixel / 2);
					int vahLine = GetYByPrice(profile.VAHigh[vaCalc[i]]);
					int valLine = GetYByPrice(profile.VALow[vaCalc[i]]);
					
					if (vahLineStartX < canvasRight)
					{
						chartGraphics.DrawLine(PenVAH, vahLineStartX, vahLine, Math.Min(node.Right, canvasRight), vahLine);
					}
					
					if (valLineStartX >= canvasRight) continue;
					
					chartGraphics.DrawLine(PenVAL, valLineStartX, valLine, Math.Min(node.Right, canvasRight), valLine);
				}
			}
		}
		
		// Draws a square or a line at the POC
		private void DrawVAs_POC_New(TPOProfile profile, SessionNode node)
		{
			if (profile == null || node == null)
				return;
			
			if (VA1Type == EMPPVAType.Disabled && VA2Type == EMPPVAType.Disabled) 
				return;
			
			if (PenPOC == null) 
				return;
			
			EMPPVAType[] eMPPVATypeArray = new EMPPVAType[] { VA1Type, VA2Type };
			int[] nArray2 = new int[] { (int)VA1Calculation, (int)VA2Calculation };
			for (int i = 0; i < eMPPVATypeArray.Length; i++)
			{
				if (eMPPVATypeArray[i] == EMPPVAType.Disabled) continue;
				
				if (eMPPVATypeArray[i] == EMPPVAType.BracketRight || eMPPVATypeArray[i] == EMPPVAType.BracketLeft)
				{
					// The box is one tick row high, inset by pen width - 1 on each side so the
					// outline stays inside the row; pen width 2 insets 1 px. The white fill hides
					// the letters behind it.
					int num = (int)(PenPOC.Width - 1f);
					int num2 = GetYByPrice(profile.POC[nArray2[i]] + TickSize * 0.5) + num;
					int num3 = GetYByPrice(profile.POC[nArray2[i]] - TickSize * 0.5) - num;
					int boxWidth = cellPixel;
					int boxHeight = num3 - num2 + 1;
					RectangleF rectangleF = new RectangleF(node.pocPosX[i], num2, boxWidth, boxHeight);
					chartGraphics.FillRectangle(fillBrushWhite, rectangleF);
					chartGraphics.DrawRectangle(PenPOC, rectangleF.Left, rectangleF.Top, rectangleF.Width, rectangleF.Height);
				}
				else if (EMPPVAType.Lines == eMPPVATypeArray[i])
				{
					int num2 = node.pocLinePosX[i] + Math.Max(2, letterPixel / 2);
					int num3 = GetYByPrice(profile.POC[nArray2[i]]);
					if (num2 < canvasRight)
					{
						chartGraphics.DrawLine(PenPOC, num2, num3, Math.Min(node.Right, canvasRight), num3);
					}
				}
			}
		}
		
		// Highlights the Mean (row in the profile)
		private void RenderMeanRectangle(TPOProfile tPOProfilesById, SessionNode sessionInfoNode)
		{
			if (tPOProfilesById == null || sessionInfoNode == null)
				return;
			
			if (!ShowMean)
				return;
			
			if (VA1Type == EMPPVAType.Disabled && VA2Type == EMPPVAType.Disabled) 
				return;
			
			if (PenMean == null)
				return;

			EMPPVAType[] eMPPVATypeArray = new EMPPVAType[] { VA1Type, VA2Type };
			
			int[] nArray2 = new int[] { (int)VA1Calculation, (int)VA2Calculation };
			for (int i = 0; i < eMPPVATypeArray.Length; i++)
			{
				if (eMPPVATypeArray[i] == EMPPVAType.Disabled) continue;
				
				if (eMPPVATypeArray[i] == EMPPVAType.BracketRight || eMPPVATypeArray[i] == EMPPVAType.BracketLeft)
				{
					// The mean box uses the same geometry as the POC box, but at the mean price
					// and with the mean pen.
					int num = (int)(PenMean.Width - 1f);
					int num2 = GetYByPrice(tPOProfilesById.Mean[nArray2[i]] + TickSize * 0.5) + num;
					int num3 = GetYByPrice(tPOProfilesById.Mean[nArray2[i]] - TickSize * 0.5) - num;
					int boxWidth = cellPixel;
					int boxHeight = num3 - num2 + 1;
					RectangleF rectangleF = new RectangleF(sessionInfoNode.meanPosX[i], num2, boxWidth, boxHeight);
					chartGraphics.FillRectangle(fillBrushWhite, rectangleF);
					chartGraphics.DrawRectangle(PenMean, rectangleF.Left, rectangleF.Top, rectangleF.Width, rectangleF.Height);
				} 
				else if (EMPPVAType.Lines == eMPPVATypeArray[i])
				{
					int num2 = sessionInfoNode.meanLinePosX[i] + Math.Max(2, letterPixel / 2);
					int num3 = GetYByPrice(tPOProfilesById.Mean[nArray2[i]]);
					if (num2 < canvasRight)
					{
						chartGraphics.DrawLine(PenMean, num2, num3, Math.Min(sessionInfoNode.Right, canvasRight), num3);
					}
				}
			}
		}
		
		// Draws the colored bars (IB ranges or value area ranges)
		private void DrawColoredBars(TPOProfile tpoProfile, SessionNode node)
		{
			// The IB mode draws nested IB extension bands and the open range; the VA modes draw
			// low, high, value-area and POC bands for one calculation slot.
			if (tpoProfile == null || node == null || ColorsIB == null || ColorsVA == null)
				return;
			
			if (ColoredBarsMode == EMPPColoredBarsMode.Disabled)
				return;
			
			int bandTopY = 0;
			int bandBottomY = 0;
			int width = 0;
			
			// Marker lines run one letter wide from the bar's right edge at every band edge.
			int w = ColoredBarsWidth;
			int tpoXpos = node.ColoredBarsPosX + w;
			int markerEndX = tpoXpos + letterPixel;
			
			// IB
			if (ColoredBarsMode == EMPPColoredBarsMode.IB && ColorsIB != null)
			{
				SolidBrush br5 = new SolidBrush(ColorsIB.OpenRange);
				SolidBrush br8 = new SolidBrush(ColorsIB.Color_0);
				SolidBrush br9 = new SolidBrush(ColorsIB.IBx1);
				SolidBrush br11 = new SolidBrush(ColorsIB.IBx2);
				SolidBrush br14 = new SolidBrush(ColorsIB.IBx3);
				Pen penOpenRange = new Pen(br5.Color), penIB = new Pen(br8.Color), penIBx1 = new Pen(br9.Color), penIBx2 = new Pen(br11.Color), penIBx3 = new Pen(br14.Color);
				// Either range can be null; each block below checks its own.
				double[] allIBs = marketProfilePlus.GetIBRange(tpoProfile);
				double[] openRange = marketProfilePlus.GetOpenRange(tpoProfile);
				
				//IB
				if (allIBs != null && IBValues != null)
				{
					// Example with allIBs {100, 102}, tick 0.25 and IB3 = 3: the range is 2 and
					// mark2 is 6, so the widest band runs from 100.125 + 6 = 106.125 down to
					// 101.875 - 6 = 95.875.
					double price = allIBs[1] - allIBs[0];
					double mark0 = price * IBValues.IB1;
					double mark1 = price * IBValues.IB2;
					double mark2 = price * IBValues.IB3;
					double va2High = allIBs[0] + TickSize * 0.5;
					double va2Low = allIBs[1] - TickSize * 0.5;
					
					// The widest band is drawn first so each narrower one paints over it.
					bandTopY = GetYByPrice(va2High + mark2);
					bandBottomY = GetYByPrice(va2Low - mark2);
					width = Math.Max(1, Math.Abs(bandBottomY - bandTopY) + 1);
					chartGraphics.FillRectangle(br14, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penIBx3, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penIBx3, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					// The two inner extension bands are inset by one pixel at each end.
					bandTopY = GetYByPrice(va2High + mark1) + 1;
					bandBottomY = GetYByPrice(va2Low - mark1) - 1;
					
					width = Math.Max(1, Math.Abs(bandBottomY - bandTopY) + 1);
					chartGraphics.FillRectangle(br11, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penIBx2, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penIBx2, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					bandTopY = GetYByPrice(va2High + mark0) + 1;
					bandBottomY = GetYByPrice(va2Low - mark0) - 1;
					
					width = Math.Max(1, Math.Abs(bandBottomY - bandTopY) + 1);
					chartGraphics.FillRectangle(br9, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penIBx1, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penIBx1, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					// The IB band itself uses prices one tick inside va2Low and va2High.
					bandTopY = GetYByPrice(va2Low + TickSize);
					bandBottomY = GetYByPrice(va2High - TickSize);
					width = Math.Max(1, Math.Abs(bandBottomY - bandTopY) + 1);
					chartGraphics.FillRectangle(br8, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penIB, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penIB, tpoXpos, bandBottomY, markerEndX, bandBottomY);
				}
				
				// Open Range
				if (openRange != null)
				{
					// The open range is drawn last, on top of the IB bands.
					bandTopY = GetYByPrice(openRange[1] + TickSize * 0.5);
					bandBottomY = GetYByPrice(openRange[0] - TickSize * 0.5);

					width = Math.Max(1, Math.Abs(bandBottomY - bandTopY) + 1);
					chartGraphics.FillRectangle(br5, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penOpenRange, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penOpenRange, tpoXpos, bandBottomY, markerEndX, bandBottomY);
				}
				
				if (br14 != null) br14.Dispose();
				if (br11 != null) br11.Dispose();
				if (br9 != null) br9.Dispose();
				if (br8 != null) br8.Dispose();
				if (br5 != null) br5.Dispose();
				penOpenRange.Dispose(); penIB.Dispose(); penIBx1.Dispose(); penIBx2.Dispose(); penIBx3.Dispose();
			}
			else if (ColoredBarsMode == EMPPColoredBarsMode.VA1 || ColoredBarsMode == EMPPColoredBarsMode.VA2)
			{
				// calculate va range and draw colors
				if (ColorsVA != null)
				{
					// The VA modes read the chosen calculation slot. Bands go below VAL, above
					// VAH, then the value area, and last the POC row on top.
					int areaCalc = (int)(ColoredBarsMode == EMPPColoredBarsMode.VA1 ? VA1Calculation : VA2Calculation);
					SolidBrush brushLow = new SolidBrush(ColorsVA.LowRange);
					SolidBrush brushPOC = new SolidBrush(ColorsVA.POCRange);
					SolidBrush brushVA = new SolidBrush(ColorsVA.VARange);
					SolidBrush brushHigh = new SolidBrush(ColorsVA.HighRange);
					Pen penLow = new Pen(brushLow.Color), penPOC = new Pen(brushPOC.Color), penVA = new Pen(brushVA.Color), penHigh = new Pen(brushHigh.Color);
					
					bandTopY = GetYByPrice(tpoProfile.VALow[areaCalc] - TickSize * 0.5);
					bandBottomY = GetYByPrice(tpoProfile.Low - TickSize * 0.5);
					width = Math.Abs(bandTopY - bandBottomY);
					chartGraphics.FillRectangle(brushLow, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penLow, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penLow, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					bandTopY = GetYByPrice(tpoProfile.High + TickSize * 0.5);
					bandBottomY = GetYByPrice(tpoProfile.VAHigh[areaCalc] + TickSize * 0.5);
					width = Math.Abs(bandTopY - bandBottomY);
					chartGraphics.FillRectangle(brushHigh, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penHigh, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penHigh, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					bandTopY = GetYByPrice(tpoProfile.VAHigh[areaCalc] + TickSize * 0.5);
					bandBottomY = GetYByPrice(tpoProfile.VALow[areaCalc] - TickSize * 0.5);
					width = Math.Abs(bandTopY - bandBottomY);
					chartGraphics.FillRectangle(brushVA, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penVA, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penVA, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					bandTopY = GetYByPrice(tpoProfile.POC[areaCalc] + TickSize * 0.5);
					bandBottomY = GetYByPrice(tpoProfile.POC[areaCalc] - TickSize * 0.5);
					width = Math.Abs(bandTopY - bandBottomY);
					chartGraphics.FillRectangle(brushPOC, node.ColoredBarsPosX, bandTopY, w, width);
					chartGraphics.DrawLine(penPOC, tpoXpos, bandTopY, markerEndX, bandTopY);
					chartGraphics.DrawLine(penPOC, tpoXpos, bandBottomY, markerEndX, bandBottomY);
					
					if (brushHigh != null) brushHigh.Dispose();
					if (brushVA != null) brushVA.Dispose();
					if (brushPOC != null) brushPOC.Dispose();
					if (brushLow != null) brushLow.Dispose();
					penHigh.Dispose(); penVA.Dispose(); penPOC.Dispose(); penLow.Dispose();
				}
			}
		}

		// Draws the TPO letters (or blocks if the text is too small)
		private void DrawTPOs(TPOProfile tprProfile, SessionNode node)
		{
			// Letters are drawn row by row. Each letter's color and char come from the open/close
			// rules, the live last price and GetTPOChar/GetTPOColor; text or blocks are chosen by
			// fixedTextSize.
			if (tprProfile == null || node == null || !ShowTPO)
				return;
			
			// The longest row's width is used only to skip profiles fully outside the chart.
			int num = (int)marketProfilePlus.GetMaxTPOCount(tprProfile, true);
			int profileWidth = num * (letterPixel + margin);
			
			if (node.TPOPosX > chartBounds.Right)
				return;
			
			if (node.TPOPosX + profileWidth < chartBounds.Left)
				return;
			
			Font font = null;
			Font boldFont = null;
			SolidBrush fillBrush = new SolidBrush(Color.Black);
			// The open-price triangle is 40% of the font size, kept within 5–13 px.
			int triangleSize = (int)Math.Max(5d, Math.Min(fontSize * 0.4, 13d));
			
			// Fonts are created only when readable text is drawn; block mode leaves them null.
			if (fixedTextSize)
			{
				font = new Font("Courier", fontSize, FontStyle.Regular, GraphicsUnit.Pixel);
				boldFont = new Font("Courier", fontSize, FontStyle.Bold, GraphicsUnit.Pixel);
			}
			
			double tick1 = Math.Min(tprProfile.Low, chartMinPrice);
			double tick2 = Math.Max(tprProfile.High, chartMaxPrice);

			SmoothingMode sm = chartGraphics.SmoothingMode;
			foreach (double price in tprProfile.TPOsByPrice.Keys)
			{
				if (price < tick1) continue;
				if (price > tick2) break;
				
				if (tprProfile.TPOsByPrice == null || tprProfile.TPOsByPrice[price] == null || tprProfile.TPOsByPrice.Count == 0)
				{
					return;
				}

				int price1 = GetYByPrice(price + TickSize * 0.5);
				int price2 = GetYByPrice(price - TickSize * 0.5);
				
				int pixelLength = Math.Max(1, Math.Abs(price2 - price1));
				
				int letterX = node.TPOPosX;
				// Open and close rows are found by tick-tolerant comparison with the profile's
				// open and close prices.
				bool flag = barsData.IsEqualTo(price, tprProfile.OpenPrice);
				bool isClosePrice = barsData.IsEqualTo(price, tprProfile.ClosePrice);
				// Packed rows skip the columns left of the chart: TPOPosX 20, a chart left of 50
				// and 10 px cells skip 3 columns. Split rows start at 0 because their columns are
				// not k.
				int l = node.TPOPosX < chartBounds.Left ? (chartBounds.Left - node.TPOPosX) / (letterPixel + margin) : 0;
				for (int k = tprProfile.SplitLetters ? 0 : l; k < tprProfile.TPOsByPrice[price].Count; k++)
				{
					int tpoIndex = tprProfile.TPOsByPrice[price][k];
					
					// Split letters place a TPO by its index within the session; packed letters
					// place it by its position in the row.
					if (tprProfile.SplitLetters)
 					{
						letterX = node.TPOPosX + (tpoIndex - tprProfile.FirstIndex) * (letterPixel + margin);
					}
					else
					{
						letterX = node.TPOPosX + k * (letterPixel + margin);
					}
					
					// Past the right edge the rest of the row is skipped.
					if (letterX > chartBounds.Right)
					{
						break;
					}
					
					RectangleF rectangleF = new RectangleF(letterX, price1, letterPixel, pixelLength);
					
					RectangleF textRect = new RectangleF(letterX, price1 - 1, letterPixel, pixelLength + 2);
					
					// The very first letter of the session, when it sits at the open price, gets
					// the open char and color while TPOShowOpenChar is set.
					fillBrush.Color = ((k == 0 && tpoIndex == tprProfile.FirstIndex && flag && TPOShowOpenChar) ? ColorOpenClose : GetTPOColor(tpoIndex, tprProfile));
					
					string msg = ((k != 0 || tpoIndex != tprProfile.FirstIndex || !flag || !TPOShowOpenChar) ? GetTPOChar(tpoIndex, tprProfile) : TPOOpenChar);
					bool isLiveLastPrice = false;

					// The session's last TPO at the close price counts as the live last price
					// while the session is incomplete. Without highlighting, or for a complete
					// split-letter session, it takes the close char in place.
					if (tpoIndex == tprProfile.LastIndex && isClosePrice)
					{
						isLiveLastPrice = !tprProfile.IsComplete;
						if (!HighlightLastPrice)
						{
							fillBrush.Color = ColorOpenClose;
							msg = TPOCloseChar;
						}
						
						if (tprProfile.IsComplete && tprProfile.SplitLetters)
						{
							fillBrush.Color = ColorOpenClose;
							msg = TPOCloseChar;
						}
					}
					
					// Small fonts draw filled blocks; the live-price block uses the highlight
					// color.
					if (!fixedTextSize)
					{
						if (isLiveLastPrice && HighlightLastPrice)
						{
							using (SolidBrush highlight = new SolidBrush(ColorLastPriceHighlight)) chartGraphics.FillRectangle(highlight, rectangleF);
						}
						else
						{
							chartGraphics.FillRectangle(fillBrush, rectangleF);
						}
					}
					else
					{
						if (isLiveLastPrice && HighlightLastPrice) 
						{
							using (SolidBrush highlight = new SolidBrush(ColorLastPriceHighlight)) chartGraphics.FillRectangle(highlight, rectangleF);
							using (Pen frame = new Pen(Color.Black)) chartGraphics.DrawRectangle(frame, (int)rectangleF.Left, (int)rectangleF.Top, (int)rectangleF.Width, (int)rectangleF.Height);
						}
						
						// The live last price is drawn in the bold font.
						Font fontToUse = isLiveLastPrice ? boldFont : font;
						chartGraphics.DrawString(msg, fontToUse, fillBrush, textRect);
					}
					
					// mark the open price of the TPO with a triangle
					if (fixedTextSize && TPOShowOpenPrice && barsData.IsEqualTo(price, marketProfilePlus.TPOList[tpoIndex].OpenPrice))
					{
						// The size is forced odd so the apex lands on a whole pixel at the middle:
						// 8 becomes 9, with the apex 4 px down.
						triangleSize = ((triangleSize % 2 != 0) ? triangleSize : (triangleSize + 1));
						Point[] points = new Point[3]
						{
							new Point(letterX + 1, price1),
							new Point(letterX + 1, price1 + triangleSize - 1),
							new Point((int)(letterX + triangleSize * 0.6 + 1d), (int)Math.Floor(price1 + triangleSize / 2d))
						};
						chartGraphics.SmoothingMode = SmoothingMode.None;
						chartGraphics.FillPolygon(fillBrush, points);
						chartGraphics.SmoothingMode = sm;
						using (Pen frame = new Pen(fillBrush)) chartGraphics.DrawRectangle(frame, (int)rectangleF.Left, (int)rectangleF.Top, (int)rectangleF.Width, (int)rectangleF.Height);
					}
					
					// close char behind the last TPO of a complete session
					if (tpoIndex == tprProfile.LastIndex && !tprProfile.SplitLetters && tprProfile.IsComplete && isClosePrice && TPOShowCloseChar)
					{
						// The close char goes one cell right of a complete packed session's last
						// letter, in the room CreateSessionNode leaves, and ends the row.
						rectangleF = new RectangleF(rectangleF.Left + (letterPixel + margin), rectangleF.Top, rectangleF.Width, rectangleF.Height);
						fillBrush.Color = ColorOpenClose;
						
						if (!fixedTextSize)
						{
							chartGraphics.FillRectangle(fillBrush, rectangleF);
						}
						else
						{
							chartGraphics.DrawString(TPOCloseChar, font, fillBrush, rectangleF);
						}
						break;
					}
				}
			}
			
			if (fillBrush != null) fillBrush.Dispose();
			if (font != null) font.Dispose();
			if (boldFont != null) boldFont.Dispose();
		}
		
		// Draws the session separators and dates on the x axis
		protected override void PaintXAxis(object sender, PaintEventArgs e)
		{
			// Only in side-by-side mode. It clears the axis strip, then draws a tick and a centred
			// label at each session's left edge and at the cumulative profile's. Finally it
			// repaints the margins left and right of the chart to hide labels that spill over.
			if (e == null || e.Graphics == null || ChartControl == null)
				return;
			
			if (profileSettings.ShowBars)
				return;
			
			SolidBrush fillBrush = new SolidBrush(ChartControl.AxisColor);
			Pen glow = new Pen(fillBrush, 1f);
			
			// compute changeable boundries
			int height = e.ClipRectangle.Height - ChartControl.CanvasBottom - 1;
			// These bounds mark the strip below the chart canvas that gets cleared and labelled.
			int canvasWidth = e.ClipRectangle.Width - ChartControl.CanvasRight - ChartControl.ChartPanel.Margin.Horizontal - 1;
			int left = e.ClipRectangle.Left + ChartControl.MarginLeft;
			int top = e.ClipRectangle.Bottom - height;
			int width = e.ClipRectangle.Width - canvasWidth;

			// clear old data
			using (SolidBrush back = new SolidBrush(ChartControl.BackColor)) e.Graphics.FillRectangle(back, left, top, width, height);
		
			// draw seperator line and date
			if (sessionInfos == null || marketProfilePlus == null)
			{
				fillBrush.Dispose();
				glow.Dispose();
				return;
			}
			
			for (int i = 0; i < sessionInfos.Count; i++)
			{
				if (sessionInfos[i] != null)
				{
					int pix = sessionInfos[i].Left + vLineOffset;
					
					if (pix >= left && pix <= (left + width))
						e.Graphics.DrawLine(glow, pix, top, pix, top + ChartControl.MarginBottom);
					
					// The labels come from the data object by session index, matching sessionInfos
					// order.
					string str = marketProfilePlus.GetSessionLabel(i);

					SizeF sizeOfDate = e.Graphics.MeasureString(str, ChartControl.Font);
					
					e.Graphics.DrawString(str, ChartControl.Font, fillBrush, pix - sizeOfDate.Width / 2f + 1f, top + 6);
				}
			}
			
			// The cumulative profile gets its own tick and label after the sessions.
			if (ShowCumulativeSession && cumulativeSessionInfo != null) 
			{
				int pix = cumulativeSessionInfo.Left + vLineOffset;
				
				if (pix >= left && pix <= (left + width))
					e.Graphics.DrawLine(glow, pix, top, pix, top + ChartControl.MarginBottom);
				
				string str = marketProfilePlus.GetSessionLabel(marketProfilePlus.CumulativeSession);
				
				SizeF sizeOfDate = e.Graphics.MeasureString(str, ChartControl.Font);
				
				e.Graphics.DrawString(str, ChartControl.Font, fillBrush, pix - sizeOfDate.Width / 2f + 1f, top + 6);
			}
			
			// Repainting both side margins after the labels hides any label text that spilled past
			// the chart edges.
			using (SolidBrush back = new SolidBrush(ChartControl.BackColor))
			{
				e.Graphics.FillRectangle(back, e.ClipRectangle.Left, top + 6, ChartControl.MarginLeft, height - 6);
				e.Graphics.FillRectangle(back, chartBounds.Right, top + 6, e.ClipRectangle.Right - chartBounds.Right + 1, height - 6);
			}
			fillBrush.Dispose();
			glow.Dispose();
		}

		#endregion
	
		#region Plot profile settings etc
		
		/// <summary>
		/// In minutes; values below 1 are raised to 1.
		/// </summary>
		[Description]
		[GridCategory("01: Sessions")]
		[Gui.Design.DisplayName("06: Open Range length (min)")]
		public int ORLength
		{
			get { return profileSettings.LengthOR; }
			set { profileSettings.LengthOR = Math.Max(1, value); }
		}
		
		/// <summary>
		/// Counted in TPOs; values below 1 are raised to 1.
		/// </summary>
		[Description]
		[GridCategory("01: Sessions")]
		[Gui.Design.DisplayName("07: Initial Balance length (TPO)")]
		public int IBLength
		{
			get { return profileSettings.LengthIB; }
			set { profileSettings.LengthIB = Math.Max(1, value); }
		}
		
		[Description]
		[GridCategory("01: Sessions")]
		[Gui.Design.DisplayName("08: Sessions Split/Merge Template Name")]
		public string SessionSplitMergeTemplate
		{
			get { return profileSettings.SessionSplitMergeTemplate; }
			set { profileSettings.SessionSplitMergeTemplate = value; }
		}
		
		/// <summary>
		/// Setting the text reparses the time list at once. Parts are separated by semicolons,
		/// spaces or commas, and parts TimeSpan can't parse, including empty ones, are dropped.
		/// "09:30, 14:00" yields 09:30 and 14:00.
		/// </summary>
		[Description]
		[GridCategory("01: Sessions")]
		[Gui.Design.DisplayName("09: Automatical split times")]
		public string SplitTimes
		{
			get { return this.splitTimes; }
			set 
			{ 
				this.splitTimes = value;
				
				times.Clear();
				
				// A comma followed by a space produces an empty part, which TryParse rejects.
				string[] parts = splitTimes.Split(new char[] { ';', ' ', ',' });
				
				foreach (string part in parts)
				{
					TimeSpan ts;
					if (TimeSpan.TryParse(part, out ts))
					{
						times.Add(ts); 
					}
				}
			}
		}
		
		[Description]
		[GridCategory("02: Settings")]
		[Gui.Design.DisplayName("Highlight last price")]
		public bool HighlightLastPrice
		{
			get { return highlightSelectedTPO; }
			set { highlightSelectedTPO = value; }
		}
		
		/// <summary>
		/// A width in bars, converted to pixels with the bar spacing and then clamped to 60–120 px
		/// in PaintProfile.
		/// </summary>
		[Description]
		[GridCategory("02: Settings")]
		[Gui.Design.DisplayName("Volume histogram width (bars)")]
		public int VolumeHistogramWidth
		{
			get { return this.volumeHistogramWidthInBars; }
			set { this.volumeHistogramWidthInBars = Math.Max(1, value); }
		}
		
		/// <summary>
		/// When on, each session's histogram width scales with its peak volume against the peak
		/// across all profiles.
		/// </summary>
		[Description]
		[GridCategory("02: Settings")]
		[Gui.Design.DisplayName("Adaptive volume histogram size")]
		public bool AdaptiveVolumeHistogramSize
		{
			get { return this.adaptiveVPWidth; }
			set { this.adaptiveVPWidth = value; }
		}
		
		/// <summary>
		/// When on, the POC and mean boxes grow with the letter size instead of following the
		/// colored-bar width.
		/// </summary>
		[Description]
		[GridCategory("02: Settings")]
		[Gui.Design.DisplayName("Adaptive POC size")]
		public bool AdaptivePOCSize
		{
			get { return this.adaptiveVPCellWidth; }
			set { this.adaptiveVPCellWidth = value; }
		}
		
		[Description]
		[GridCategory("02: Settings")]
		[Gui.Design.DisplayName("Data type")]
		public EDataType DataType
		{
			get { return profileSettings.DataType; }
			set { profileSettings.DataType = value; }
		}
		
		/// <summary>
		/// When on, each profile is anchored at its session's bars. When off, profiles sit side by
		/// side and the x axis shows session labels.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show bars (overlay)")]
		public bool ShowBars
		{
			get { return profileSettings.ShowBars; }
			set { profileSettings.ShowBars = value; }
		}
		
		/// <summary>
		/// Applies only in overlay mode, for a newest session that would start left of the visible
		/// area.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show last profile on left")]
		public bool ShowLastProfileOnLeft
		{
			get { return this.showLastProfileOnLeft_; }
			set { this.showLastProfileOnLeft_ = value; }
		}
		
		/// <summary>
		/// When off, the letter area collapses, lines start at the TPO area's edge and hover TPO
		/// lookups return -1.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show TPO")]
		public bool ShowTPO
		{
			get { return this.showIntradayTPOs_; }
			set { this.showIntradayTPOs_ = value; }
		}
		
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show vertical lines")]
		public bool ShowVLines
		{
			get { return this.showVLines_; }
			set { this.showVLines_ = value; }
		}
		
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show horizontal lines")]
		public bool ShowHLines
		{
			get { return this.showHLines_;}
			set { this.showHLines_ = value; }
		}
		
		/// <summary>
		/// Disabled hides the histogram; the other values place it behind or after the letters and
		/// change the session width.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show volume histogram")]
		public EMPPVolumePosition VolumePosition
		{
			get { return this.volumeShowType_; }
			set { this.volumeShowType_ = value; }
		}
		
		/// <summary>
		/// These flags are checked per line type when drawing, while the lines themselves are
		/// always collected.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show virgin/naked lines VA#1")]
		public bool ShowVirginLinesVA1
		{
			get { return this.showVirginLinesVA1_; }
			set { this.showVirginLinesVA1_ = value; }
		}
		
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show virgin/naked lines VA#2")]
		public bool ShowVirginLinesVA2
		{
			get { return this.showVirginLinesVA2_; }
			set { this.showVirginLinesVA2_ = value; }
		}
		
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show virgin/naked lines singles")]
		public bool ShowVirginSingles
		{
			get { return this.showVSingles_; }
			set { this.showVSingles_ = value; }
		}
		
		/// <summary>
		/// Also gates the virgin mean lines, together with the VA flags.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show mean")]
		public bool ShowMean
		{
			get { return showMean_; }
			set { showMean_ = value; }
		}
		
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Singles mode")]
		public EMPPSinglesMode SinglesMode
		{
			get { return this.intradayColorSingles_; }
			set { this.intradayColorSingles_ = value; }
		}
		
		// VA1 type
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Value Area / POC type #1")]
		public EMPPVAType VA1Type
		{
			get { return this.vaType_; }
			set { this.vaType_ = value; }
		}

		// VA2 type
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Value Area / POC type #2")]
		public EMPPVAType VA2Type
		{
			get { return this.vaType2_; }
			set { this.vaType2_ = value; }
		}

		/// <summary>
		/// When on and built, the cumulative profile takes the rightmost slot in side-by-side mode
		/// and is reached by hover index SessionList.Count.
		/// </summary>
		[Description]
		[GridCategory("03: Display")]
		[Gui.Design.DisplayName("Show cumulative session")]
		public bool ShowCumulativeSession
		{
			get { return this.showCumulativeVP; }
			set { this.showCumulativeVP = value; }
		}
		
		/// <summary>
		/// The color is excluded from XML. The hidden ColorTextXml twin writes the same field as
		/// text, under the element name saved settings are read from.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("01: Text")]
		[XmlIgnore()]
		public Color ColorText
		{
			get { return tpoCharColor_; }
			set { tpoCharColor_ = value; }
		}

        /// <summary>
        /// The same hidden-twin pattern is repeated for every color, pen and font below.
        /// </summary>
        [Browsable(false)]
        [XmlElement("ColorText")]
        public string ColorTextXml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(tpoCharColor_); }
            set { tpoCharColor_ = ProfileSerialization.ColorSerializer.FromText(value); }
        }
		
		/// <summary>
		/// Shown collapsed with the "Expand to edit..." prompt from EMPPConverter.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("02: Volume bars")]
		public LT_MarketProfilePlus_VolumeBars VolumeBars
		{
			get { return profileColors_; }
			set { profileColors_ = value; }
		}
		
		/// <summary>
		/// Chooses how GetTPOColor colors each letter.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("03: TPO color mode")]
		public EMPPTPOColorMode TPOColorMode
		{
			get { return intradayColorMode_; }
			set { intradayColorMode_ = value; }
		}

		/// <summary>
		/// Fills the VA#1 bracket; the VA#2 bracket uses ColorVA2.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("04: Value Area #1 bracket")]
		[XmlIgnore()]
		public Color ColorVA1
		{
			get { return vaLeftBarColor_; }
			set { vaLeftBarColor_ = value; }
		}

        [Browsable(false)]
        [XmlElement("ColorVA1")]
        public string ColorVA1Xml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(vaLeftBarColor_); }
            set { vaLeftBarColor_ = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("05: Value Area #2 bracket")]
		[XmlIgnore()]
		public Color ColorVA2
		{
			get { return vaLeftBarColor2_; }
			set { vaLeftBarColor2_ = value; }
		}

        [Browsable(false)]
        [XmlElement("ColorVA2")]
        public string ColorVA2Xml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(vaLeftBarColor2_); }
            set { vaLeftBarColor2_ = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("06: Open & close")]
		[XmlIgnore()]
		public Color ColorOpenClose
		{
			get { return colorOpenAndClose_; }
			set { colorOpenAndClose_ = value; }
		}

        [Browsable(false)]
        [XmlElement("ColorOpenClose")]
        public string ColorOpenCloseXml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(colorOpenAndClose_); }
            set { colorOpenAndClose_ = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("07: Last price highlight")]
		[XmlIgnore()]
		public Color ColorLastPriceHighlight
		{
			get { return lastPriceHighlightingColor; }
			set { lastPriceHighlightingColor = value; }
		}

        [Browsable(false)]
        [XmlElement("ColorLastPriceHighlight")]
        public string ColorLastPriceHighlightXml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(lastPriceHighlightingColor); }
            set { lastPriceHighlightingColor = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		/// <summary>
		/// Pens are edited in the grid through the platform's pen editor and stored as text by
		/// PenSerializer; a pen read from settings replaces the one made in the constructor.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("08: POC line")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenPOC
		{
			get { return penPOC; }
			set { penPOC = value; }
		}

        /// <summary>
        /// The pen itself is excluded from XML, so this string is what persists its settings.
        /// </summary>
        [Browsable(false)]
        [XmlElement("PenPOC")]
        public string PenPOCXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(penPOC); }
            set { penPOC = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("09: Mean line")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenMean
		{
			get { return penMean; }
			set { penMean = value; }
		}

        [Browsable(false)]
        [XmlElement("PenMean")]
        public string PenMeanXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(penMean); }
            set { penMean = ProfileSerialization.PenSerializer.FromText(value); }
        }
		
		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("10: VAH lines")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVAH
		{
			get { return penVAH; }
			set { penVAH = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVAH")]
        public string PenVAHXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(penVAH); }
            set { penVAH = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("11: VAL lines")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVAL
		{
			get { return penVAL; }
			set { penVAL = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVAL")]
        public string PenVALXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(penVAL); }
            set { penVAL = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("12: Virgin POC line")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVPOC
		{
			get { return PenVPOCV; }
			set { PenVPOCV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVPOC")]
        public string PenVPOCXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenVPOCV); }
            set { PenVPOCV = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("12: Virgin Mean line")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVMean
		{
			get { return PenVMeanV; }
			set { PenVMeanV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVMean")]
        public string PenVMeanXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenVMeanV); }
            set { PenVMeanV = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("13: Virgin VAH lines")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVVAH
		{
			get { return PenVVAHV; }
			set { PenVVAHV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVVAH")]
        public string PenVVAHXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenVVAHV); }
            set { PenVVAHV = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("14: Virgin VAL lines")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVVAL
		{
			get { return PenVVALV; }
			set { PenVVALV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVVAL")]
        public string PenVVALXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenVVALV); }
            set { PenVVALV = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("15: Singles")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenSingles
		{
			get { return PenSinglesV; }
			set { PenSinglesV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenSingles")]
        public string PenSinglesXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenSinglesV); }
            set { PenSinglesV = ProfileSerialization.PenSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("04: Colors")]
		[XmlIgnore()]
		[Gui.Design.DisplayName("16: Virgin Singles")]
		[TypeConverter(typeof(Gui.Design.PenConverter))]
		[Editor(typeof(Gui.Design.PenEditor), typeof(UITypeEditor))]
		[Gui.Design.VisualizationOnly()]
		public Pen PenVSingles
		{
			get { return PenVSinglesV; }
			set { PenVSinglesV = value; }
		}

        [Browsable(false)]
        [XmlElement("PenVSingles")]
        public string PenVSinglesXml
        {
            get { return ProfileSerialization.PenSerializer.ToText(PenVSinglesV); }
            set { PenVSinglesV = ProfileSerialization.PenSerializer.FromText(value); }
        }
		
		/// <summary>
		/// Clamped to 1–100 and converted to an opacity of 255 × (100 − value) / 100: 20 gives 204,
		/// and 100 gives 0.
		/// </summary>
		[Description]
		[GridCategory("04: Colors")]
		[Gui.Design.DisplayName("17: Transparency (%)")]
		public int Transparency
		{
			get { return this.transparencyAmount; }
			set
			{
				value = Math.Max(1, Math.Min(value, 100));

                // The opacity is cached here and read when drawing the histogram and the data-box
                // background.
                transparencyOpacity = (int)(255d * ((100 - value) / 100d));
				transparencyAmount = value;
			}
		}

		/// <summary>
		/// Disabled removes the colored bars and their reserved width; IB, VA1 and VA2 choose what
		/// the bars show.
		/// </summary>
		[Description]
		[GridCategory("05: Colored Bars")]
		[Gui.Design.DisplayName("01: Colored bars mode")]
		public EMPPColoredBarsMode ColoredBarsMode
		{
			get { return coloredBarsMode_; }
			set { coloredBarsMode_ = value; }
		}
	    
		/// <summary>
		/// Zero is allowed. The value sets both the colored-bar width and the width of the
		/// value-area brackets.
		/// </summary>
		[Description]
		[GridCategory("05: Colored Bars")]
		[Gui.Design.DisplayName("02: Width")]
		public int ColoredBarsWidth
		{
			get { return this.coloredBarWidth; }
			set { this.coloredBarWidth = Math.Max(0, value); }
		}
		
		/// <summary>
		/// Multipliers of the IB range for the three extension bands, edited inline through
		/// IBValuesConverter.
		/// </summary>
		[Description]
		[GridCategory("05: Colored Bars")]
		[Gui.Design.DisplayName("03: IB values")]
		public MP_IBValues IBValues
		{
			get { return ibValues_; }
			set { ibValues_ = value; }
		}
		
		[Description]
		[GridCategory("05: Colored Bars")]
		[Gui.Design.DisplayName("04: IB colors")]
		public MP_AllColors_IB ColorsIB
		{
			get { return sessionColors_; }
			set { sessionColors_ = value; }
		}
		
		[Description]
		[GridCategory("05: Colored Bars")]
		[Gui.Design.DisplayName("05: VA colors")]
		public MP_AllColors_VA ColorsVA
		{
			get { return colorsArea_; }
			set { colorsArea_ = value; }
		}

		/// <summary>
		/// Also controls whether hover moves trigger a repaint.
		/// </summary>
		[Description]
		[GridCategory("06: Data Box")]
		[Gui.Design.DisplayName("01: Show")]
		public bool DBShow
		{
			get { return this.boxIsYes; }
			set { this.boxIsYes = value; }
		}

		/// <summary>
		/// The font is excluded from XML and persisted through the SerializableFont string twin.
		/// </summary>
		[Description]
		[GridCategory("06: Data Box")]
		[Gui.Design.DisplayName("02: Font")]
		[XmlIgnore()]
		public Font DBTextFont
		{
			get { return dbFont; }
			set { dbFont = value; }
		}

        [Browsable(false)]
        [XmlElement("DBTextFont")]
        public string DBTextFontXml
        {
            get { return Gui.Design.SerializableFont.ToString(dbFont); }
            set { dbFont = Gui.Design.SerializableFont.FromString(value); }
        }
		
		[Description]
		[GridCategory("06: Data Box")]
		[Gui.Design.DisplayName("03: Text color")]
		[XmlIgnore()]
		public Color DBTextColor
		{
			get { return dbTextColor; }
			set { dbTextColor = value; }
		}

        [Browsable(false)]
        [XmlElement("DBTextColor")]
        public string DBTextColorXml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(dbTextColor); }
            set { dbTextColor = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		[Description]
		[GridCategory("06: Data Box")]
		[Gui.Design.DisplayName("04: Background color")]
		[XmlIgnore()]
		public Color DBBackColor
		{
			get { return dbBackColor; }
			set { dbBackColor = value; }
		}

        [Browsable(false)]
        [XmlElement("DBBackColor")]
        public string DBBackColorXml
        {
            get { return ProfileSerialization.ColorSerializer.ToText(dbBackColor); }
            set { dbBackColor = ProfileSerialization.ColorSerializer.FromText(value); }
        }

		/// <summary>
		/// Null or empty input falls back to the default set.
		/// </summary>
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("01: TPO chars")]
		public string TPOChars
		{
			get { return TPOChars_; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					value = MPConstants.DefaultTPOChars;
				}
				TPOChars_ = value;
			}
		}
		
		/// <summary>
		/// In minutes, at least 1. CheckInput requires minute sessions to be a multiple of it.
		/// </summary>
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("02: TPO length (min)")]
		public int TPOLength
		{
			get { return profileSettings.LengthTPO; }
			set { profileSettings.LengthTPO = Math.Max(1, value); }
		}

		/// <summary>
		/// Open and close chars replace the first and last letters of a session at the open and
		/// close prices.
		/// </summary>
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("03: Show open char")]
		public bool TPOShowOpenChar
		{
			get { return this.showOpenOnIntradayChar; }
			set { this.showOpenOnIntradayChar = value; }
		}
		
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("04: Show close char")]
		public bool TPOShowCloseChar
		{
			get { return this.showCloseOnIntradayChar; }
			set { this.showCloseOnIntradayChar = value; }
		}

		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("05: Show open price")]
		public bool TPOShowOpenPrice
		{
			get { return this.showOpenOnIntradayChar_MarkOpenPrice; }
			set { this.showOpenOnIntradayChar_MarkOpenPrice = value; }
		}
		
		/// <summary>
		/// Read-only: the char is fixed and shown only for reference.
		/// </summary>
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("06: Open char")]
		public string TPOOpenChar
		{
			get { return genaratedOpenChar; }
		}

		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("07: Close char")]
		public string TPOCloseChar
		{
			get { return genaratedCloseChar; }
		}

		/// <summary>
		/// When on and the data is not end-of-day, letters and TPO colors follow each TPO's time
		/// slot instead of its position in the session.
		/// </summary>
		[Description]
		[GridCategory("07: TPO")]
		[Gui.Design.DisplayName("08: TPO chars by time")]
		public bool TPOCharsByTime
		{
			get { return intradayTPOsTimeIndexer; }
			set { intradayTPOsTimeIndexer = value; }
		}
		
		// VA calculation type 1
		[Description]
		[GridCategory("08: Value Area")]
		[Gui.Design.DisplayName("01: Calculation mode #1")]
		public EVACalculation VA1Calculation
		{
			get { return this.calcType_1; }
			set { this.calcType_1 = value; }
		}
		
		// VA calculation type 2
		[Description]
		[GridCategory("08: Value Area")]
		[Gui.Design.DisplayName("02: Calculation mode #2")]
		public EVACalculation VA2Calculation
		{
			get { return this.calcType_2; }
			set { this.calcType_2 = value; }
		}
		
		// VA amount
		[Description]
		[GridCategory("08: Value Area")]
		[Gui.Design.DisplayName("03: VA size (%)")]
		public int VASize
		{
			// Percent of the profile inside the value area, clamped to 1–100.
			get { return profileSettings.VASize; }
			set { profileSettings.VASize = Math.Min(Math.Max(1, value), 100); }
		}
		
		// VA algorithm
		[Description]
		[GridCategory("08: Value Area")]
		[Gui.Design.DisplayName("04: Algorithm")]
		public EVAAlgorithm VAAlgorithm
		{
			get { return profileSettings.VAAlgorithm; }
			set { profileSettings.VAAlgorithm = value; }
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Fixed open and close chars, exposed read-only.
		/// </summary>
		private static readonly string genaratedOpenChar = "@";
		private static readonly string genaratedCloseChar = "#";
		
		/// <summary>
		/// Empty by default, so no automatic splits happen until times are entered.
		/// </summary>
		string splitTimes = "";

		private string TPOChars_ = MPConstants.DefaultTPOChars;

		// settings related stuff / display
		bool boxIsYes = true;
		/// <summary>
		/// Default histogram width in bars, turned into pixels in PaintProfile.
		/// </summary>
		int volumeHistogramWidthInBars = 10;
		bool adaptiveVPWidth = true;
		bool adaptiveVPCellWidth;
		
		bool showLastProfileOnLeft_ = true;

		bool showIntradayTPOs_ = true;
		bool showVLines_ = true;
		bool showHLines_ = true;
		
		EMPPVolumePosition volumeShowType_;
		EMPPSinglesMode intradayColorSingles_;
		
		// VA types
		EMPPVAType vaType_;
		/// <summary>
		/// VA#2 starts disabled, so only one value area shows by default.
		/// </summary>
		EMPPVAType vaType2_ = EMPPVAType.Disabled;
		
		bool showVirginLinesVA1_ = true;
		bool showVirginLinesVA2_ = true;
		bool showVSingles_ = true;
		bool showMean_ = true;
		
		bool showCumulativeVP = true;
		bool highlightSelectedTPO = true;
		
		// colors, text
		Color tpoCharColor_ = Color.Black;
		Color vaLeftBarColor_ = Color.HotPink;
		Color vaLeftBarColor2_ = Color.Chocolate;
		Color colorOpenAndClose_ = Color.RosyBrown;
		Color lastPriceHighlightingColor = Color.Yellow;
		int transparencyAmount = 20;
		int transparencyOpacity = 204;	// opacity of the default 20 % transparency
		
		int coloredBarWidth = 4;
		LT_MarketProfilePlus_VolumeBars profileColors_;
		EMPPTPOColorMode intradayColorMode_;
		EMPPColoredBarsMode coloredBarsMode_;
		MP_IBValues ibValues_;
		MP_AllColors_IB sessionColors_;
		MP_AllColors_VA colorsArea_;
		
		// pens
		Pen penPOC;
		Pen penMean;
		Pen penVAH;
		Pen penVAL;
		Pen PenVPOCV;
		Pen PenVMeanV;
		Pen PenVVAHV;
		Pen PenVVALV;
		Pen PenSinglesV;
		Pen PenVSinglesV;

		// data box
		Font dbFont = new Font("Tahoma", 7f);
		/// <summary>
		/// Default data-box colors; ApplySkin overrides them for the dark and light skins.
		/// </summary>
		Color dbTextColor = Color.Black;
		Color dbBackColor = Color.LightBlue;
		
		bool showOpenOnIntradayChar = true;
		bool showCloseOnIntradayChar = true;
		bool showOpenOnIntradayChar_MarkOpenPrice = true;
		bool intradayTPOsTimeIndexer = true;
		EVACalculation calcType_1;
		/// <summary>
		/// VA#2 defaults to the TPO calculation, while VA#1 uses the enum's default value.
		/// </summary>
		EVACalculation calcType_2 = EVACalculation.TPO;
		#endregion
	}
}
