using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Position of volume histogram in comparison to TPO letters.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EMPPVolumePosition
	{
		/// <summary>
		/// AfterTPOs is zero, so an unset value places the histogram near the letters rather than
		/// disabling it.
		/// </summary>
		[Description("Near TPOs")]
		AfterTPOs,
		[Description("Behind TPOs")]
		BehindTPOs,
		[Description("Disabled")]
		Disabled
	}
