/*
 * Choices for marking the value area: a bracket on the right, a bracket on the left, lines, or
 * nothing.
 */
using System; 
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Type of Value Area highlight.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPVAType
	{
		[Description("Bracket on right")]
		BracketRight,
		[Description("Bracket on left")]
		BracketLeft,
		[Description("Lines")]
		Lines,
		/// <summary>
		/// Its implicit value is 3, because members count up from 0 in declaration order.
		/// </summary>
		[Description("Disabled")]
		Disabled
	}
