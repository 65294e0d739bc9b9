/*
 * Session lengths from minute up to year, listed shortest to longest, so their implicit values 0
 * to 4 rise with length.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Trading session types
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum ESessionType
	{
		[Description("Minute")]
		Minute,
		[Description("Day")]
		Day,
		[Description("Week")]
		Week,
		[Description("Month")]
		Month,
		[Description("Year")]
		Year
	}
