/*
 * Five volume-at-price plot styles, each tagged with a Description and read through the
 * EnumDescriptionConverter type.
 */
using System.ComponentModel;

[TypeConverter(typeof(cWBlEhZ.EnumDescriptionConverter))]
public enum EMPVolumeAtPricePlotMode {
	[Description("None")]
	None,
	[Description("Histogram")]
	Histogram,
	[Description("Hologram")]
	Hologram,
	[Description("Filled hologram")]
	FilledHologram,
	[Description("Bars")]
	Bars
}
