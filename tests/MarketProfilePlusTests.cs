using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using ProfileBase;
using ProfileCore;
using Xunit;

public class MarketProfilePlusTests : IDisposable
{
	readonly string userDataDir = Path.Combine(Path.GetTempPath(), "mpp-tests-" + Guid.NewGuid().ToString("N"));
	readonly string savedUserDataDir = Environment.GetEnvironmentVariable("NT7_USERDATADIR");

	public MarketProfilePlusTests()
	{
		// the split/merge templates of a test go to a folder of its own
		Environment.SetEnvironmentVariable("NT7_USERDATADIR", userDataDir);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("NT7_USERDATADIR", savedUserDataDir);
		if (Directory.Exists(userDataDir)) Directory.Delete(userDataDir, true);
	}

	/// <summary>What a passed licence check of LT_Base sets, and the start-up steps that follow it in LT_Base.OnStartUp.</summary>
	static void PassLicenceCheck(NinjaTrader.Indicator.Indicator indicator)
	{
		Host.SetField(indicator, "licenseValid", true);
		Host.SetField(indicator, "hasError", false);
		Host.SetField(indicator, "ErrorMessage", string.Empty);
		uzLbxZ.PackGlobals.lastActivationCheckTime = DateTime.Now;	// the day's check of the licence file passed
		LTPack.Call(indicator, "InitializeContextMenus");
		ToolStripItem[] menu = (ToolStripItem[])Host.GetField(indicator, "contextMenuItems");
		if (menu != null)
		{
			Array.Resize(ref menu, menu.Length + 1);
			menu[menu.Length - 1] = new ToolStripMenuItem { Name = "LT_mpl_miTitle", Text = (string)Host.GetField(indicator, "IndicatorName"),
				Enabled = false, BackColor = Color.FromArgb(180, 225, 225, 225) };
			Host.SetField(indicator, "contextMenuItems", menu);
		}
		Host.SetField(indicator, "initializationFinished", true);
		LTPack.Call(indicator, "AttachToChart", indicator.ChartControl);

		// the skin's colours on the chart, then the chart's settings
		ChartControl chart = indicator.ChartControl;
		EUsedSkin skin = ((LT_Base)indicator).UsedSkin;
		if (skin != EUsedSkin.None)
		{
			chart.BackColor = skin == EUsedSkin.DarkSkin ? Color.Black : Color.White;
			chart.AxisColor = chart.ChartStyle.Pen.Color = chart.ChartStyle.Pen2.Color = skin == EUsedSkin.DarkSkin ? Color.White : Color.Black;
		}
		Host.SetField(indicator, "initializationFinished", LTPack.Call(indicator, "OnVerify"));
		LTPack.Call(indicator, "OnStarted");
		chart.EquidistantBars = true;
		if (!((LT_MarketProfilePlus)indicator).ShowBars) chart.HorizontalGridLines = chart.VerticalGridLines = false;
		Host.SetField(indicator, "LicenseValue", Settings.NextId());
	}

	static LT_MarketProfilePlus Run(List<MarketTick> history, Action<LT_MarketProfilePlus> configure = null)
	{
		LT_MarketProfilePlus indicator = (LT_MarketProfilePlus)ChartHost.Create("LT_MarketProfilePlus");
		if (configure != null) configure(indicator);
		Paint(ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), history, PassLicenceCheck));
		return indicator;
	}

	static Bitmap Paint(ChartControl chart)
	{
		Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
		using (Graphics graphics = Graphics.FromImage(bitmap)) chart.PaintChart(graphics);
		return bitmap;
	}

	static MarketProfilePlusData Data(LT_MarketProfilePlus indicator)
	{
		return (MarketProfilePlusData)Host.GetField(indicator, "marketProfilePlus");
	}

	/// <summary>The letters at a price, one for each TPO there, as the indicator draws them.</summary>
	static string Letters(LT_MarketProfilePlus indicator, TPOProfile profile, double price)
	{
		string letters = string.Empty;
		foreach (int tpo in profile.TPOsByPrice[price])
			letters += (string)LTPack.Call(indicator, "GetTPOChar", tpo, profile);
		return letters;
	}

	static int Y(LT_MarketProfilePlus indicator, double price)
	{
		return (int)LTPack.Call(indicator, "GetYByPrice", price);
	}

	/// <summary>A part's x in the layout of a session as last painted (session -1: the cumulative one).</summary>
	static int X(LT_MarketProfilePlus indicator, int session, string part)
	{
		object node = session < 0 ? Host.GetField(indicator, "cumulativeSessionInfo") : ((IList)Host.GetField(indicator, "sessionInfos"))[session];
		return (int)Host.GetField(node, part);
	}

	/// <summary>The mouse over the first letter at a price in a session, as the chart window reports it.</summary>
	static void PointAt(LT_MarketProfilePlus indicator, int session, double price)
	{
		MouseEventArgs mouse = new MouseEventArgs(MouseButtons.None, 0, X(indicator, session, "TPOPosX") + 1, Y(indicator, price), 0);
		LTPack.Call(indicator.ChartControl.ChartPanel, "OnMouseMove", mouse);
	}

	static bool Near(Color a, Color b)
	{
		return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 12;
	}

	/// <summary>The first x from left to right where the colour is in the area; -1 if nowhere.</summary>
	static int Find(Bitmap bitmap, Color color, Rectangle area)
	{
		area.Intersect(new Rectangle(Point.Empty, bitmap.Size));
		for (int x = area.Left; x < area.Right; x++)
			for (int y = area.Top; y < area.Bottom; y++)
				if (Near(bitmap.GetPixel(x, y), color)) return x;
		return -1;
	}

	/// <summary>The first x from left to right where the colour is in the price's row.</summary>
	static int Find(LT_MarketProfilePlus indicator, Bitmap bitmap, Color color, double price, int left = 0, int right = 10000)
	{
		return Find(bitmap, color, Rectangle.FromLTRB(left, Y(indicator, price + 0.1), right, Y(indicator, price - 0.1) + 1));
	}

	/// <summary>The colour painted with the opacity over the background.</summary>
	static Color Over(Color background, int alpha, Color color)
	{
		using (Bitmap pixel = new Bitmap(1, 1))
		using (Graphics graphics = Graphics.FromImage(pixel))
		using (Brush brush = new SolidBrush(Color.FromArgb(alpha, color)))
		{
			graphics.Clear(background);
			graphics.FillRectangle(brush, 0, 0, 1, 1);
			return pixel.GetPixel(0, 0);
		}
	}

	static void Press(LT_MarketProfilePlus indicator, Keys keys)
	{
		LTPack.Call(indicator.ChartControl.ChartPanel, "OnKeyDown", new KeyEventArgs(keys));
	}

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		LT_MarketProfilePlus indicator = (LT_MarketProfilePlus)Host.StartExample("LT_MarketProfilePlus").Indicators[0];
		Assert.False((bool)Host.GetField(indicator, "licenseValid"));
		Assert.Contains("activation key is invalid", (string)Host.GetField(indicator, "ErrorMessage"));
		Assert.Null(Data(indicator));
	}

	[Theory]
	[InlineData(true, "ABD")]	// letters by time: the quiet 9:30-10:00 period keeps its letter C
	[InlineData(false, "ABC")]	// letters by TPO: the next TPO takes the next letter
	public void TpoLettersMarkEachPeriodAtThePricesItTraded(bool byTime, string lettersAt6000)
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "08:40:00 6001.00 5", "09:05:00 6000.00 5", "10:05:00 6000.00 5");
		LT_MarketProfilePlus indicator = Run(ticks, i => i.TPOCharsByTime = byTime);

		TPOProfile session = Assert.Single(Data(indicator).SessionList);
		Assert.Equal(lettersAt6000, Letters(indicator, session, 6000.00));
		Assert.Equal("A", Letters(indicator, session, 6000.50));
		Assert.Equal("A", Letters(indicator, session, 6001.00));
	}

	/// <summary>TPOs at 6000.00..6001.50: A all of it, B 6000.25..6001.00, C 6000.50; most volume at 6001.00.</summary>
	static readonly string[] Rotation = { "08:31:00 6000.00 8", "08:40:00 6001.50 1", "09:05:00 6000.25 1", "09:10:00 6001.00 24", "09:35:00 6000.50 1" };

	[Theory]
	[InlineData(false, EVACalculation.TPO, 6000.50, 6000.25, 6001.00)]
	[InlineData(false, EVACalculation.Volume, 6001.00, 6001.00, 6001.50)]
	[InlineData(false, EVACalculation.VWAP, 6000.75, 6000.75, 6001.00)]
	[InlineData(true, EVACalculation.TPO, 6002.00, 6001.00, 6002.00)]	// the value area grows down from a POC at the high
	[InlineData(true, EVACalculation.Volume, 6000.00, 6000.00, 6001.00)]	// and up from a POC at the low
	public void PocAndValueAreaOfEachCalculation(bool pocAtAnEnd, EVACalculation calculation, double poc, double vaLow, double vaHigh)
	{
		// the rotation, or A 6000.00..6002.00, B 6001.50..6002.00, C 6002.00 with most volume at 6000.00
		LT_MarketProfilePlus indicator = Run(pocAtAnEnd ? Host.Ticks("2026-12-07", "08:31:00 6000.00 10", "08:40:00 6001.00 6",
			"08:45:00 6002.00 2", "09:05:00 6001.50 1", "09:10:00 6002.00 2", "09:35:00 6002.00 2") : Host.Ticks("2026-12-07", Rotation));

		TPOProfile session = Assert.Single(Data(indicator).SessionList);
		Assert.Equal(poc, session.POC[(int)calculation]);
		Assert.Equal(vaLow, session.VALow[(int)calculation]);
		Assert.Equal(vaHigh, session.VAHigh[(int)calculation]);
	}

	[Fact]
	public void LiveTicksGrowTheSessionAndOpenTheNext()
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "08:40:00 6000.25 5"));
		foreach (MarketTick tick in Host.Ticks("2026-12-07", "09:05:00 6001.00 5", "09:06:00 6001.25 5"))
			ChartHost.Feed(indicator.ChartControl, tick);
		foreach (MarketTick tick in Host.Ticks("2026-12-08", "08:31:00 6010.00 5", "08:32:00 6010.25 5"))
			ChartHost.Feed(indicator.ChartControl, tick);
		Paint(indicator.ChartControl);

		MarketProfilePlusData data = Data(indicator);
		Assert.Equal(2, data.SessionList.Count);
		Assert.Equal("B", Letters(indicator, data.SessionList[0], 6001.00));
		Assert.Equal(new[] { 6010.00, 6010.25 }, new[] { data.SessionList[1].Low, data.SessionList[1].High });
	}

	/// <summary>The opening range 6000.50..6001.00, the initial balance 5999.00..6002.00 of A and B, then C at 6005.00.</summary>
	static readonly string[] Balance = { "08:30:30 6000.50 5", "08:31:30 6001.00 5", "08:45:00 6002.00 5", "09:05:00 5999.00 5", "09:40:00 6005.00 5" };

	[Fact]
	public void InitialBalanceIsTheFirstTwoTposAndOpeningRangeTheFirstTwoMinutes()
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", Balance));

		MarketProfilePlusData data = Data(indicator);
		TPOProfile session = Assert.Single(data.SessionList);
		Assert.Equal(new[] { 5999.00, 6002.00 }, data.GetIBRange(session));
		Assert.Equal(new[] { 6000.50, 6001.00 }, data.GetOpenRange(session));
		Assert.Equal(3.00, session.IBRange);
	}

	[Fact]
	public void SinglesAreThePricesOfOneTpoInsideTheProfile()
	{
		// A 6000.00..6000.50, B 6000.25..6001.50, C 6001.25..6002.00: B alone at 6000.75..6001.00; the tails at
		// 6000.00 and 6001.75..6002.00 are no singles
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "08:40:00 6000.50 5", "09:05:00 6000.25 5",
			"09:10:00 6001.50 5", "09:35:00 6001.25 5", "09:40:00 6002.00 5");
		LT_MarketProfilePlus indicator = Run(ticks);

		TPOProfile session = Assert.Single(Data(indicator).SessionList);
		double[] single = Assert.Single(session.Singles);
		Assert.Equal(new[] { 6000.75, 6001.00 }, single);
	}

	[Fact]
	public void SessionsSplitAtTheTpoUnderTheMouseMergeBackAndKeepTheirTemplate()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "09:05:00 6001.00 5", "09:35:00 6002.00 5", "10:05:00 6003.00 5");
		LT_MarketProfilePlus indicator = Run(ticks);
		MarketProfilePlusData data = Data(indicator);

		// Shift+S over C splits the session there
		PointAt(indicator, 0, 6002.00);
		Press(indicator, Keys.Shift | Keys.S);
		Assert.Equal(2, data.SessionList.Count);
		Assert.Equal(2, data.SessionList[1].FirstIndex);
		Assert.Equal(6002.00, data.SessionList[1].Low);

		// the split is kept in the template: the indicator started again splits the session the same way
		Assert.Equal(2, Data(Run(ticks)).SessionList.Count);

		// Shift+L over the second session merges it into the first
		Paint(indicator.ChartControl);
		PointAt(indicator, 1, 6002.00);
		Press(indicator, Keys.Shift | Keys.L);
		TPOProfile session = Assert.Single(data.SessionList);
		Assert.Equal(3, session.LastIndex);
		Assert.Equal(6000.00, session.Low);
	}

	/// <summary>TPOs A 6000.00..6002.00, B 6000.50..6001.50, C 6001.00..6001.25, D and E 6001.25; most volume at 6001.50.</summary>
	static readonly string[] Bell = { "08:31:00 6000.00 3", "08:40:00 6002.00 1", "09:05:00 6000.50 3", "09:10:00 6001.50 8",
		"09:35:00 6001.00 2", "09:40:00 6001.25 1", "10:05:00 6001.25 1", "10:35:00 6001.25 1" };

	[Theory]
	[InlineData(EMPPVAType.BracketRight, EMPPVAType.BracketLeft)]
	[InlineData(EMPPVAType.Lines, EMPPVAType.BracketRight)]
	public void BothValueAreasAreDrawnWithTheirPocAndMean(EMPPVAType type1, EMPPVAType type2)
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", Bell), i =>
		{
			i.VA1Type = type1;
			i.VA2Type = type2;
			i.VA2Calculation = EVACalculation.Volume;
			i.ColoredBarsMode = EMPPColoredBarsMode.Disabled;
			i.VolumePosition = EMPPVolumePosition.Disabled;
			i.ShowCumulativeSession = false;
			i.ColorVA1 = Color.Magenta;
			i.ColorVA2 = Color.Cyan;
			i.PenPOC = new Pen(Color.Orange, 2);
			i.PenMean = new Pen(Color.Teal, 2);
			i.PenVAH = new Pen(Color.Gold, 2);
			i.PenVAL = new Pen(Color.Olive, 2);
		});
		TPOProfile session = Assert.Single(Data(indicator).SessionList);
		Bitmap chart = Paint(indicator.ChartControl);

		// VA #1 by VWAP, VA #2 by volume: each value area, POC and mean on its own rows
		for (int va = 0; va < 2; va++)
		{
			int c = va == 0 ? (int)EVACalculation.VWAP : (int)EVACalculation.Volume;
			bool lines = (va == 0 ? type1 : type2) == EMPPVAType.Lines;
			Color bracket = va == 0 ? Color.Magenta : Color.Cyan;
			Assert.True(Find(indicator, chart, lines ? Color.Gold : bracket, session.VAHigh[c]) >= 0);
			Assert.True(Find(indicator, chart, lines ? Color.Olive : bracket, session.VALow[c]) >= 0);
			Assert.True(lines || Find(indicator, chart, bracket, session.VAHigh[c] + 0.25) < 0 && Find(indicator, chart, bracket, session.VALow[c] - 0.25) < 0);
			Assert.True(Find(indicator, chart, Color.Orange, session.POC[c]) >= 0);
			Assert.True(Find(indicator, chart, Color.Teal, session.Mean[c]) >= 0);
		}
	}

	[Fact]
	public void VerticalLinesSeparateTheSessionsWhenTheFirstShownBeginsLeftOfTheChart()
	{
		List<MarketTick> ticks = new List<MarketTick>();
		for (int day = 1; day <= 25; day++)	// 18 weekdays, more than the chart shows
			ticks.AddRange(Host.Ticks("2026-11-" + day.ToString("00"), "08:31:00 6000.00 5", "08:32:00 6010.00 5", "09:01:00 6005.00 5"));
		LT_MarketProfilePlus indicator = Run(ticks, i => { i.ShowVLines = true; i.ShowCumulativeSession = false; });
		Bitmap chart = Paint(indicator.ChartControl);

		Assert.True(X(indicator, 10, "Left") < 0 && X(indicator, 10, "Right") > 0);
		Assert.Equal(Color.FromArgb(191, 191, 191).ToArgb(), chart.GetPixel(X(indicator, 17, "Left") - 1, 300).ToArgb());
	}

	[Fact]
	public void VirginLinesRunOnUntilALaterSessionTradesThroughThem()
	{
		// 12-07: POC 6002.00 and singles 6000.75..6001.00; 12-08: POC 6011.00; 12-09 trades through 6002.00 only
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "08:40:00 6000.50 5", "09:05:00 6000.25 5",
			"09:10:00 6001.50 5", "09:35:00 6001.25 5", "09:40:00 6002.00 20");
		ticks.AddRange(Host.Ticks("2026-12-08", "08:31:00 6010.00 5", "08:40:00 6012.00 5", "09:05:00 6011.00 20"));
		ticks.AddRange(Host.Ticks("2026-12-09", "08:31:00 6001.75 5", "08:40:00 6002.25 5"));
		LT_MarketProfilePlus indicator = Run(ticks, i =>
		{
			i.VA1Calculation = EVACalculation.Volume;
			i.ShowVirginLinesVA2 = false;
			i.PenVPOC = new Pen(Color.Orange, 2);
			i.PenVSingles = new Pen(Color.Teal, 2);
		});
		Bitmap chart = Paint(indicator.ChartControl);
		int left = X(indicator, 2, "Left"), right = X(indicator, 2, "Right");

		Assert.True(Find(indicator, chart, Color.Orange, 6002.00, X(indicator, 1, "Left"), left) >= 0);
		Assert.True(Find(indicator, chart, Color.Orange, 6002.00, left, right) < 0);
		Assert.True(Find(indicator, chart, Color.Orange, 6011.00, left, right) >= 0);
		Assert.True(Find(indicator, chart, Color.Teal, 6001.00, left, right) >= 0);
	}

	[Theory]
	[InlineData(EMPPColoredBarsMode.IB, "6004.50 PaleGreen, 6003.00 Yellow, 6001.50 Red, 6000.75 Blue")]	// extensions, IB, opening range
	[InlineData(EMPPColoredBarsMode.VA1, "6005.00 Red, 6001.75 Yellow, 6001.50 Green, 6000.50 Blue")]	// above, value area, POC, below
	public void ColouredBarsShowTheInitialBalanceWithItsExtensionsAndOpeningRangeOrTheValueArea(EMPPColoredBarsMode mode, string colours)
	{
		// a 10 % value area 6001.50..6002.00 by VWAP
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", Balance), i => { i.ColoredBarsMode = mode; i.VASize = 10; });
		Bitmap chart = Paint(indicator.ChartControl);

		int x = X(indicator, 0, "ColoredBarsPosX") + 1;
		foreach (string[] colour in colours.Split(',').Select(c => c.Trim().Split(' ')))
			Assert.Equal(Color.FromName(colour[1]).ToArgb(), chart.GetPixel(x, Y(indicator, double.Parse(colour[0]))).ToArgb());
	}

	[Theory]
	[InlineData(EMPPVolumePosition.AfterTPOs, EMPPVolumeColorMode.Fixed, "Green Green Green")]
	[InlineData(EMPPVolumePosition.AfterTPOs, EMPPVolumeColorMode.InsideOutsideVA, "Green Green Red")]
	[InlineData(EMPPVolumePosition.BehindTPOs, EMPPVolumeColorMode.Gradient, "Green Red Green")]
	[InlineData(EMPPVolumePosition.AfterTPOs, EMPPVolumeColorMode.HeatMap, "Red Red #00A9FF")]	// by a third of the most volume
	[InlineData(EMPPVolumePosition.Disabled, EMPPVolumeColorMode.Fixed, "Green Green Green")]
	public void VolumeHistogramStandsAfterOrBehindTheLettersInItsColourMode(EMPPVolumePosition position, EMPPVolumeColorMode mode, string colours)
	{
		// the value area 6001.00..6001.50 by volume: its most volume at 6001.00, a third of it outside at 6000.00
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", Rotation), i =>
		{
			i.VA1Calculation = EVACalculation.Volume;
			i.VolumePosition = position;
			i.VolumeBars.ColorMode = mode;
		});
		Bitmap chart = Paint(indicator.ChartControl);
		// over the white chart with the opacity of the 20 % transparency, or 100 behind the letters; the heat map as it is
		Color[] c = colours.Split(' ').Select(name => mode == EMPPVolumeColorMode.HeatMap ? ColorTranslator.FromHtml(name)
			: Over(Color.White, position == EMPPVolumePosition.BehindTPOs ? 100 : 204, Color.FromName(name))).ToArray();

		int left = Find(indicator, chart, c[2], 6000.00, X(indicator, 0, "Left"), X(indicator, 0, "Right"));
		if (position == EMPPVolumePosition.Disabled)
		{
			Assert.Equal(-1, left);
			return;
		}
		int start = position == EMPPVolumePosition.BehindTPOs ? X(indicator, 0, "TPOPosX") : X(indicator, 0, "VolumeCPosX");
		Assert.InRange(left, start, start + 1);	// the open price's frame may cover the first column
		Assert.True(position == EMPPVolumePosition.BehindTPOs || left > X(indicator, 0, "TPOPosX") + 3 * (int)Host.GetField(indicator, "letterPixel"));
		Assert.True(Find(indicator, chart, c[0], 6001.00, left, left + 5) >= 0);
		int end = start + X(indicator, 0, "VolumeWidth");
		Assert.True(Find(indicator, chart, c[1], 6001.00, end - 3, end) >= 0);
	}

	[Fact]
	public void CumulativeProfileGathersTheSessionsRightOfThem()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "08:40:00 6000.50 5", "09:05:00 6000.50 5");
		ticks.AddRange(Host.Ticks("2026-12-08", "08:31:00 6000.50 5", "08:40:00 6001.00 5"));
		LT_MarketProfilePlus indicator = Run(ticks);
		MarketProfilePlusData data = Data(indicator);
		Bitmap chart = Paint(indicator.ChartControl);

		Assert.Equal("ABA", Letters(indicator, data.CumulativeSession, 6000.50));
		Assert.True(X(indicator, -1, "Left") >= X(indicator, 1, "Right"));
		int left = X(indicator, -1, "TPOPosX"), right = left + (int)Host.GetField(indicator, "letterPixel");
		Func<double, bool> inked = price => Enumerable.Range(left, right - left).Any(x => chart.GetPixel(x, Y(indicator, price)).GetBrightness() < 0.9);
		Assert.True(inked(6000.00) && inked(6000.50) && inked(6001.00));
	}

	[Fact]
	public void DataBoxShowsTheSessionUnderTheMouse()
	{
		List<MarketTick> first = Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "09:05:00 6001.00 5");
		List<MarketTick> second = Host.Ticks("2026-12-08", "08:31:00 6002.00 5", "08:40:00 6003.00 7", "09:05:00 6002.50 5");
		LT_MarketProfilePlus both = Run(first.Concat(second).ToList(), i => i.ShowHLines = false);
		LT_MarketProfilePlus alone = Run(second, i => i.ShowHLines = false);
		Rectangle box = new Rectangle(0, 0, 260, 220);
		Func<LT_MarketProfilePlus, Bitmap, bool> same = (indicator, other) =>
		{
			Bitmap chart = Paint(indicator.ChartControl);
			for (int x = box.Left; x < box.Right; x++)
				for (int y = box.Top; y < box.Bottom; y++)
					if (chart.GetPixel(x, y) != other.GetPixel(x, y)) return false;
			return true;
		};

		PointAt(alone, 0, 6002.50);
		Bitmap expected = Paint(alone.ChartControl);
		Assert.InRange(Host.Count(expected, Over(Color.White, 204, Color.LightBlue)), 10000, 40000);
		PointAt(both, 0, 6000.00);
		Assert.False(same(both, expected));
		PointAt(both, 1, 6002.50);
		Assert.True(same(both, expected));
	}

	[Fact]
	public void SessionsSplitAtTheAutomaticSplitTimesAndAgainFromTheActionsMenu()
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "09:35:00 6001.00 5", "10:05:00 6002.00 5"),
			i => i.SplitTimes = "10:00 11:00");
		foreach (MarketTick tick in Host.Ticks("2026-12-07", "10:35:00 6003.00 5", "11:05:00 6004.00 5"))
			ChartHost.Feed(indicator.ChartControl, tick);
		MarketProfilePlusData data = Data(indicator);
		Assert.Equal(new[] { 0, 2, 4 }, data.SessionList.Select(session => session.FirstIndex));

		Press(indicator, Keys.Shift | Keys.D);
		Assert.Single(data.SessionList);
		LTPack.Open(LTPack.Item(indicator.ChartControl.ContextMenuStrip.Items, "Market Profile Plus actions"), 5).PerformClick();
		Assert.Equal(new[] { 0, 2, 4 }, data.SessionList.Select(session => session.FirstIndex));
	}

	[Fact]
	public void ToolbarAndContextMenuSetTheSettingsAndRunTheActions()
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "09:05:00 6001.00 5"));
		ChartControl chart = indicator.ChartControl;
		ToolStripItemCollection toolbar = ((ToolStrip)chart.Controls.Find("tsrTool", false)[0]).Items, menu = chart.ContextMenuStrip.Items;

		LTPack.ClickEachSetting(indicator, LTPack.Item(toolbar, "Visibility settings"),
			"ShowHLines ShowVLines ShowTPO ShowVirginLinesVA1 ShowVirginLinesVA2 ShowVirginSingles AdaptivePOCSize " +
			"AdaptiveVolumeHistogramSize ShowMean HighlightLastPrice DBShow ShowCumulativeSession TPOShowOpenChar TPOShowCloseChar " +
			"TPOShowOpenPrice TPOCharsByTime");

		// each mode menu sets its setting to the entry clicked
		foreach (string[] entry in ("Volume profile position:VolumePosition,VA/POC type #1:VA1Type,VA/POC type #2:VA2Type," +
			"VA/POC calculation mode #1:VA1Calculation,VA/POC calculation mode #2:VA2Calculation,TPO color mode:TPOColorMode," +
			"Volume bars color mode:ColorMode,Colored bars mode:ColoredBarsMode,Singles display mode:SinglesMode").Split(',').Select(e => e.Split(':')))
		{
			object target = entry[1] == "ColorMode" ? (object)indicator.VolumeBars : indicator;
			PropertyInfo setting = target.GetType().GetProperty(entry[1]);
			ToolStripDropDownItem button = LTPack.Item(menu, entry[0]);
			int next = ((int)setting.GetValue(target) + 1) % button.DropDown.Items.Count;
			LTPack.Open(button, next).PerformClick();
			Assert.Equal(next, (int)setting.GetValue(target));
		}

		// the actions work on the session under the mouse
		PointAt(indicator, 0, 6000.00);
		LTPack.Open(LTPack.Item(menu, "Market Profile Plus actions"), 0).PerformClick();
		Assert.True(Data(indicator).SessionList[0].SplitLetters);
	}

	[Fact]
	public void DarkSkinDarkensTheChartAndTheDataBox()
	{
		LT_MarketProfilePlus indicator = Run(Host.Ticks("2026-12-07", "08:31:00 6000.00 5", "09:05:00 6001.00 5"), i => i.UsedSkin = EUsedSkin.DarkSkin);
		PointAt(indicator, 0, 6000.00);
		Bitmap chart = Paint(indicator.ChartControl);

		Assert.Equal(Color.Black.ToArgb(), chart.GetPixel(300, 300).ToArgb());
		Assert.InRange(Host.Count(chart, Over(Color.Black, 204, Color.DimGray)), 10000, 40000);	// the data box
		Assert.True(Find(chart, Color.White, new Rectangle(100, 30, 100, 170)) >= 0);	// its values
	}

	[Fact]
	public void WeekSessionsStartWithTheDataOnceTheTrackerIsToldSo()
	{
		Bars bars = new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), ChartHost.CreateInstrument().MasterInstrument.Session);
		foreach (MarketTick tick in Host.Ticks("2026-12-08", "08:30:10 6000 1")) bars.Add(tick);
		cWBlEhZ.SessionTracker sessions = new cWBlEhZ.SessionTracker(new uzLbxZ.ProfileSettings { SessionType = ESessionType.Week, SessionValue = 1 }, bars);
		sessions.WeekStartsWithData = true;
		Assert.Equal(new DateTime(2026, 12, 8).ToUniversalTime(), sessions.GetSessionStart(new DateTime(2026, 12, 8, 10, 0, 0)));
	}

	[Fact]
	public void IbValuesTypedAboveTheDefaultsAreKept()
	{
		LT_MarketProfilePlus.MP_IBValues values = (LT_MarketProfilePlus.MP_IBValues)TypeDescriptor.GetConverter(typeof(LT_MarketProfilePlus.MP_IBValues)).ConvertFrom("2.5; 3.5; 4.5");
		Assert.Equal(new[] { 2.5, 3.5, 4.5 }, new[] { values.IB1, values.IB2, values.IB3 });
	}

	[Fact]
	public void ColoursPensAndFontRoundTripThroughTheirXmlStrings()
	{
		LT_MarketProfilePlus saved = new LT_MarketProfilePlus(), loaded = new LT_MarketProfilePlus();
		int n = 0;
		foreach (Func<LT_MarketProfilePlus, object> part in new Func<LT_MarketProfilePlus, object>[] { i => i, i => i.VolumeBars, i => i.ColorsIB, i => i.ColorsVA })
		{
			// each setting stands just before its string
			PropertyInfo[] settings = part(saved).GetType().GetProperties().Where(p => p.IsDefined(typeof(XmlIgnoreAttribute), false)).ToArray();
			PropertyInfo[] strings = part(saved).GetType().GetProperties().Where(p => p.IsDefined(typeof(XmlElementAttribute), false)).ToArray();
			Assert.Equal(settings.Length, strings.Length);
			for (int k = 0; k < settings.Length; k++, n++)
			{
				Color color = Color.FromArgb(10 + 7 * n, 20, 30);
				settings[k].SetValue(part(saved), settings[k].PropertyType == typeof(Color) ? color : settings[k].PropertyType == typeof(Pen)
					? (object)new Pen(color, 3) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot } : new Font(FontFamily.GenericSerif, 9, FontStyle.Italic));
				strings[k].SetValue(part(loaded), strings[k].GetValue(part(saved)));
				Assert.NotEqual(LTPack.Describe(settings[k].GetValue(part(new LT_MarketProfilePlus()))), LTPack.Describe(settings[k].GetValue(part(loaded))));
				Assert.Equal(LTPack.Describe(settings[k].GetValue(part(saved))), LTPack.Describe(settings[k].GetValue(part(loaded))));
			}
		}
		Assert.Equal(29, n);
	}
}
