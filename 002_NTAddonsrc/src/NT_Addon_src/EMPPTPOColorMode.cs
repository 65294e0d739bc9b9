/*
 * Three ways to color TPO letters: a distinct color per letter, one shared color for all, or
 * matching the candle bars.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Mode for coloring individual letters.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPTPOColorMode
	{
		/// <summary>
		/// As the first member it has value 0, which makes it the enum's default.
		/// </summary>
		[Description("Each letter different color")]
		TPOColors,
		[Description("All letters same color")]
		AllLettersSameColor,
		[Description("As candle bars")]
		AsCandleBars
	}
