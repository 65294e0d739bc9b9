/*
 * Selects how volume is colored from two user colors: all in one color, split at the value area,
 * blended between them, or as a heat map.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Volume color mode.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPVolumeColorMode
	{
		[Description("All color#1")]
		Fixed,
		[Description("Inside VA color#1, outside color#2")]
		InsideOutsideVA,
		[Description("Gradient between color#1 and color#2")]
		Gradient,
		/// <summary>
		/// This is the only mode whose label says it ignores both user colors.
		/// </summary>
		[Description("Heat map (ignores color#1 and color#2)")]
		HeatMap
	}
