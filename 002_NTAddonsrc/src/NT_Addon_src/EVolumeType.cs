/*
 * Two volume types, VOC and VWTPO, whose Description text matches the member name.
 */
using System.ComponentModel; 
using System.ComponentModel.Design; 
using System.Windows; 
using System.Xml.Serialization; 
using NinjaTrader.Cbi; 
using NinjaTrader.Data; 
using NinjaTrader.Gui.Chart; 

		/// <summary>
		/// Volume type.
		/// </summary>
	[TypeConverter(typeof(Utilities.DescriptionEnumConverter))]
	public enum EVolumeType
	{
		/// <summary>
		/// Value 0, so it is the default.
		/// </summary>
		[Description("VOC")]
		VOC,
		[Description("VWTPO")]
		VWTPO
	}
