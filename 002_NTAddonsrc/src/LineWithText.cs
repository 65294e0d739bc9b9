using System;
using System.Drawing;
using System.Xml.Serialization;
using MarketProfitPack.Utility;

/// <summary>
/// A horizontal line with a text at a price of the chart, optionally alerting when the price comes near it.
/// </summary>
public class LineWithText
{
	public double Price;

	public string Text = string.Empty;

	public ELineWithTextPosition TextPosition = ELineWithTextPosition.RightAbove;

	[XmlIgnore]
	public Color LineColor = Color.Blue;

	/// <summary>
	/// Line color as saved in the indicator's settings.
	/// </summary>
	public string LineColorSerialize
	{
		get { return ColorEx.ToString(LineColor); }
		set { LineColor = ColorEx.Parse(value); }
	}

	/// <summary>
	/// Line width, 1 - 10.
	/// </summary>
	public byte LineWidth = 1;

	public ELineWithTextLineStyle LineStyle = ELineWithTextLineStyle.Solid;

	public ELineWithTextVisibility Visibility = ELineWithTextVisibility.OnlyThisIndicator;

	public bool AlertOn;

	/// <summary>
	/// Distance to the price, in ticks, from which the alert is raised (up to 100).
	/// </summary>
	public byte Pips = 5;

	/// <summary>
	/// Is the price already in the alert zone (the alert is raised once on entering it)?
	/// </summary>
	[XmlIgnore]
	public bool InAlertZone;
}
