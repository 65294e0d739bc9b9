using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using pECZXKy;
using Xunit;

public class PriceActionTests
{
	static LT_PriceAction Run(List<MarketTick> history, Action<LT_PriceAction> configure = null, Session session = null)
	{
		LT_PriceAction indicator = (LT_PriceAction)ChartHost.Create("LT_PriceAction");
		if (configure != null) configure(indicator);
		ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("1Minute"), history,
			started => LTPack.PassLicenceCheck((LT_IndicatorTemplate)started), session);
		return indicator;
	}

	/// <summary>One-minute bars from the given time, one for each "low high": a tick at the low, then one at the high.</summary>
	static List<MarketTick> Bars(DateTime first, params string[] bars)
	{
		List<MarketTick> ticks = new List<MarketTick>();
		for (int i = 0; i < bars.Length; i++) ticks.AddRange(Bar(first.AddMinutes(i), bars[i]));
		return ticks;
	}

	static List<MarketTick> Bar(DateTime minute, string lowHigh)
	{
		string[] prices = lowHigh.Split(' ');
		string day = minute.ToString("yyyy-MM-dd");
		return Host.Ticks(day, minute.AddSeconds(10).ToString("HH:mm:ss") + " " + prices[0] + " 1", minute.AddSeconds(20).ToString("HH:mm:ss") + " " + prices[1] + " 1");
	}

	static readonly DateTime Nine = new DateTime(2026, 12, 7, 9, 0, 0);

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		LT_PriceAction indicator = (LT_PriceAction)Host.StartExample("LT_PriceAction").Indicators[0];
		Assert.False((bool)Host.GetField(indicator, "LUGEWM"));
		Assert.Empty((IList)Host.GetField(indicator, "_fiboList"));
		Assert.Empty((IList)Host.GetField(indicator, "_pivotList"));
		Assert.Contains("Activation key", (string)Host.GetField(indicator, "errorMessage"));
	}

	[Fact]
	public void GapOverABarOpensAFormationThatALaterBarClosesLeavingAPartOpen()
	{
		// bar 2's low is above bar 0's high: zone 6001 - 6002.5; bar 4 reaches down into it to 6001.5
		LT_PriceAction indicator = Run(Bars(Nine, "6000 6001", "6001 6003", "6002.5 6004", "6003 6004", "6001.5 6003"));

		IList closed = (IList)Host.GetField(indicator, "_formationList");
		IList open = (IList)Host.GetField(indicator, "_formationOpenList");
		Assert.Equal(new object[] { 6001.0, 6002.5, 1, false, 1, 4 }, Members(Assert.Single(closed), "Low", "High", "Type", "IsPartial", "FirstUpdateBar", "LastUpdateBar"));
		Assert.Equal(new object[] { 6001.0, 6001.5, 1, true, 4 }, Members(Assert.Single(open), "Low", "High", "Type", "IsPartial", "FirstUpdateBar"));
	}

	[Fact]
	public void PivotLowsAndHighsStayUntilABarTradesThroughThem()
	{
		// pivot low 6000 at bar 1, pivot high 6004 at bar 2; bar 5 trades through 6000
		LT_PriceAction indicator = Run(Bars(Nine, "6002 6003", "6000 6002", "6001 6004", "6002 6003", "6001 6002.5", "5999.75 6001"));

		object touched = Assert.Single((IList)Host.GetField(indicator, "_pivotTodayList"));
		Assert.Equal(new object[] { 6000.0, 1, 1, 5, true }, Members(touched, "PriceLevel", "Type", "FirstUpdateBar", "LastUpdateBar", "IsSessionNew"));
		object standing = Assert.Single((IList)Host.GetField(indicator, "_pivotList"));
		Assert.Equal(new object[] { 6004.0, 2, 2, 5, false }, Members(standing, "PriceLevel", "Type", "FirstUpdateBar", "LastUpdateBar", "IsSessionNew"));
	}

	[Theory]
	[InlineData(EFIBOIBMode.Manual, 6000, 6004, 6002, 6006.5, 5999, true, true)]
	[InlineData(EFIBOIBMode.FIBOTurek, 5999, 6003, 6001, 6005.5, 5998, false, true)]
	[InlineData(EFIBOIBMode.FIBODvorak, 6000, 6002, 6001, 6003.25, 5999.5, true, false)]
	public void FiboIBRangeAndLevelsFollowThePresetsHours(EFIBOIBMode mode, double low, double high, double high50, double high1618, double low1272, bool shows200, bool shows1618)
	{
		// ETH session from 17:00; the presets' ranges: Manual until 9:00, Turek 9:00-10:00, Dvorak until 8:00
		DateTime day = new DateTime(2026, 12, 7);
		List<MarketTick> ticks = Bar(day.AddHours(17), "6000 6002");
		ticks.AddRange(Bar(day.AddDays(1).AddHours(8.5), "6001 6004"));
		ticks.AddRange(Bar(day.AddDays(1).AddHours(9.5), "5999 6003"));
		ticks.AddRange(Bar(day.AddDays(1).AddHours(10.5), "5998 6006"));
		Session eth = new Session("CME US Index Futures ETH", new TimeSpan(17, 0, 0), new TimeSpan(16, 0, 0));
		LT_PriceAction indicator = Run(ticks, i => i.FIBOIBMode = mode, eth);

		object fibo = Assert.Single((IList)Host.GetField(indicator, "_fiboList"));
		Assert.Equal(new object[] { low, high, high50, high1618, low1272, true }, Members(fibo, "Low", "High", "High50", "High1618", "Low1272", "IsSessionNew"));
		Assert.Equal(new[] { shows200, shows1618 }, new[] { indicator.FIBOIB200, indicator.FIBOIB1618 });
	}

	[Fact]
	public void VolumeProfileCollectsTheSessionsVolumeAtEachPrice()
	{
		LT_PriceAction indicator = Run(Host.Ticks("2026-12-07", "09:00:10 6000 2", "09:00:20 6001 3", "09:01:10 6000.5 4", "09:01:20 6000.75 1"));
		ChartControl chart = indicator.ChartControl;
		SortedList<double, long> profile = (SortedList<double, long>)Host.GetField(indicator, "_profile");

		// history: each bar's volume spread over its prices (volume-weighted TPO): 5 over 5 prices, 5 over 2 as 2 and 3
		Assert.Equal(new[] { 6000, 6000.25, 6000.5, 6000.75, 6001 }, new List<double>(profile.Keys).ToArray());
		Assert.Equal(new long[] { 1, 1, 3, 4, 1 }, new List<long>(profile.Values).ToArray());
		// live: each trade at its price
		foreach (MarketTick tick in Host.Ticks("2026-12-07", "09:02:10 6001 2", "09:02:20 6000.5 3")) ChartHost.Feed(chart, tick);
		Assert.Equal(new long[] { 1, 1, 6, 4, 3 }, new List<long>(profile.Values).ToArray());
		ChartHost.Feed(chart, Host.Ticks("2026-12-08", "09:00:10 6002 4")[0]);
		Assert.Equal(new[] { 6002.0 }, new List<double>(profile.Keys).ToArray());
		Assert.Equal(new[] { 4L }, new List<long>(profile.Values).ToArray());
	}

	[Fact]
	public void HoveringAFormationThatStartsOffTheChartShowsItsInformation()
	{
		// the formation 6001 - 6002.5 of bars 0-2 stays open under 150 bars above it and a last one inside it
		List<string> bars = new List<string> { "6000 6001", "6001 6003", "6002.5 6004" };
		for (int i = 0; i < 150; i++) bars.Add("6003 6004");
		bars.Add("6001.5 6002");
		LT_PriceAction indicator = Run(Bars(Nine, bars.ToArray()));
		ChartControl chart = indicator.ChartControl;
		MethodInfo onMouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);
		using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			chart.PaintChart(graphics);
			Assert.Equal(0, Host.Count(bitmap, Color.FromArgb(255, 255, 255, 150)));

			onMouseMove.Invoke(chart.ChartPanel, new object[] { new MouseEventArgs(MouseButtons.None, 0, 600, chart.GetYByValue(indicator, 6001.75), 0) });
			chart.PaintChart(graphics);
			Assert.NotNull(Host.GetField(indicator, "_formationCurrent"));
			Assert.True(Host.Count(bitmap, Color.FromArgb(255, 255, 255, 150)) > 100);
		}
	}

	[Theory]
	[InlineData(false, "Show", "Volume profile", "ShowVolumeProfile")]
	[InlineData(false, "Formation 1-2-3", "Fill area", "Formation123FillArea")]
	[InlineData(false, "FIBO IB", "FIBO 200 %", "FIBOIB200")]
	[InlineData(false, "Pivot High-Low", "Watch High", "PivotHiLoWatchHigh")]
	[InlineData(true, "Show", "FIBO IB", "ShowFIBOIB")]
	public void MenusAndTheToolbarShowButtonToggleEachPart(bool toolbar, string menuText, string itemText, string property)
	{
		LT_PriceAction indicator = Run(Bars(Nine, "6000 6001", "6001 6003", "6002.5 6004"));
		ChartControl chart = indicator.ChartControl;
		ToolStripItemCollection items = toolbar ? ((ToolStrip)chart.Controls.Find("tsrTool", false)[0]).Items : chart.ContextMenuStrip.Items;
		ToolStripDropDown menu = null;
		foreach (ToolStripItem item in items)
			if (item.Text == menuText) menu = ((ToolStripDropDownItem)item).DropDown;
		PropertyInfo shown = typeof(LT_PriceAction).GetProperty(property);

		foreach (bool expected in new[] { false, true })
		{
			menu.Show(chart, Point.Empty);
			foreach (ToolStripItem item in menu.Items)
				if (item.Text == itemText) item.PerformClick();
			Assert.Equal(expected, shown.GetValue(indicator, null));
		}
	}

	[Fact]
	public void SettingsRoundTripThroughTheirXmlStrings()
	{
		LT_PriceAction saved = (LT_PriceAction)ChartHost.Create("LT_PriceAction");
		saved.PenFormation123Line = new Pen(Color.Purple, 3) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
		saved.ColorFormation123FillUp = Color.FromArgb(10, 20, 30);
		saved.FIBOIBStartTime = new TimeSpan(9, 15, 0);
		LT_PriceAction loaded = (LT_PriceAction)ChartHost.Create("LT_PriceAction");

		foreach (PropertyInfo property in typeof(LT_PriceAction).GetProperties())
			if (property.IsDefined(typeof(XmlElementAttribute), false))
				property.SetValue(loaded, property.GetValue(saved, null), null);

		Assert.Equal(Color.Purple, loaded.PenFormation123Line.Color);
		Assert.Equal(3, loaded.PenFormation123Line.Width);
		Assert.Equal(System.Drawing.Drawing2D.DashStyle.Dot, loaded.PenFormation123Line.DashStyle);
		Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), loaded.ColorFormation123FillUp.ToArgb());
		Assert.Equal(new TimeSpan(9, 15, 0), loaded.FIBOIBStartTime);
		Assert.Equal(Color.Blue, loaded.PenPivotHiLoLineHigh.Color);
	}

	[Fact]
	public void AMinuteSessionShorterThanTheBarsIsRefusedWithAMessage()
	{
		LT_PriceAction indicator = (LT_PriceAction)ChartHost.Create("LT_PriceAction");
		indicator.SessionType = ESessionType.Minute;
		indicator.SessionValue = 1;
		ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), Bars(Nine, "6000 6001"));

		Assert.True((bool)Host.GetField(indicator, "hasError"));
		Assert.StartsWith("Session Value has to be greater", (string)Host.GetField(indicator, "errorMessage"));
	}

	static object[] Members(object item, params string[] names)
	{
		return Array.ConvertAll(names, name => Host.GetField(item, name));
	}
}
