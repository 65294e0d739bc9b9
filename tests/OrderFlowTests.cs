using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Utilities;
using uzLbxZ;
using Xunit;

public class OrderFlowTests
{
	static LT_OrderFlowChart Start(string period, List<MarketTick> history, Action<LT_OrderFlowChart> configure = null)
	{
		LT_OrderFlowChart indicator = (LT_OrderFlowChart)ChartHost.Create("LT_OrderFlowChart");
		if (configure != null) configure(indicator);
		ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod(period), history,
			started => LTPack.PassLicenceCheck(indicator));
		return indicator;
	}

	/// <summary>Trades on 2026-12-07, "HH:mm:ss price volume", at the ask, or at the bid when followed by " b".</summary>
	static List<MarketTick> Trades(params string[] entries)
	{
		List<MarketTick> ticks = new List<MarketTick>();
		foreach (string entry in entries)
		{
			MarketTick tick = Host.Ticks("2026-12-07", entry.TrimEnd('b', ' '))[0];
			if (entry.EndsWith("b")) { tick.Bid = tick.Price; tick.Ask = tick.Price + 0.25; }
			ticks.Add(tick);
		}
		return ticks;
	}

	static void Feed(LT_OrderFlowChart indicator, params string[] entries)
	{
		foreach (MarketTick tick in Trades(entries)) ChartHost.Feed(indicator.ChartControl, tick);
	}

	static OrderFlowEngine Flow(LT_OrderFlowChart indicator)
	{
		return (OrderFlowEngine)Host.GetField(indicator, "orderFlow");
	}

	/// <summary>"price:bid x ask" of each price of a bar.</summary>
	static string Levels(OrderFlowProfile bar)
	{
		return string.Join(" ", bar.PriceLevels.Select(l => l.Key.ToString(CultureInfo.InvariantCulture) + ":" + l.Value[0] + "x" + l.Value[1]));
	}

	/// <summary>Bar 0 builds the session's profile around 5990 (POC and value areas there); in bar 1 5994 trades at the ask,
	/// 5993 at the bid with the most volume and 5993.5 as much at the bid as at the ask.</summary>
	static List<MarketTick> Footprint()
	{
		List<MarketTick> ticks = new List<MarketTick>();
		for (int k = -4; k <= 4; k++)
			ticks.AddRange(Trades(string.Format(CultureInfo.InvariantCulture, "08:30:{0} {1} {2}", 20 + k, 5990 + k * 0.25, 9 - 2 * Math.Abs(k))));
		ticks.AddRange(Trades("08:35:10 5993.5 3", "08:35:20 5994 2", "08:35:30 5993.5 3", "08:35:40 5993 8"));
		return ticks;
	}

	static void Colours(LT_OrderFlowChart indicator)
	{
		indicator.ColorFootprintUp = Color.Lime;
		indicator.ColorFootprintDown = Color.Red;
		indicator.ColorVolume = Color.Blue;
		indicator.VAColorPOC = Color.Yellow;
		indicator.VAColorVA1 = Color.Cyan;
		indicator.VAColorVA2 = Color.Magenta;
		indicator.VACalculation = EVACalculation.Volume;
		indicator.VA1Size = 40;
		indicator.VA2Size = 70;
	}

	static Bitmap Paint(LT_OrderFlowChart indicator)
	{
		Bitmap bitmap = new Bitmap(indicator.ChartControl.Width, indicator.ChartControl.Height);
		using (Graphics graphics = Graphics.FromImage(bitmap)) indicator.ChartControl.PaintChart(graphics);
		return bitmap;
	}

	static int Y(LT_OrderFlowChart indicator, double price)
	{
		return (int)LTPack.Call(indicator, "GetYByValue", price);
	}

	/// <summary>The row of a price from one fraction to another of the width of a bar's cells.</summary>
	static Rectangle Cell(LT_OrderFlowChart indicator, int bar, double price, double from, double to)
	{
		int half = (int)(indicator.ChartControl.BarSpaceIntern / 2), left = (int)LTPack.Call(indicator, "GetXByBarIndex", bar) - half + 7;
		return Row(indicator, price, left + (int)((2 * half - 7) * from), left + (int)((2 * half - 7) * to));
	}

	static Rectangle Row(LT_OrderFlowChart indicator, double price, int left, int right)
	{
		int top = Y(indicator, price + 0.125) + 2;
		return new Rectangle(left, top, Math.Max(1, right - left), Y(indicator, price - 0.125) - 1 - top);
	}

	/// <summary>The colour of most pixels of the area: R, G, B, Y(ellow), C(yan), M(agenta), in lower case when pale, or W(hite).</summary>
	static char Hue(Bitmap bitmap, Rectangle area)
	{
		Dictionary<char, int> counts = new Dictionary<char, int> { { ' ', 0 } };
		for (int x = area.Left; x < area.Right; x++)
			for (int y = area.Top; y < area.Bottom; y++)
			{
				Color c = bitmap.GetPixel(x, y);
				int max = Math.Max(c.R, Math.Max(c.G, c.B)), min = Math.Min(c.R, Math.Min(c.G, c.B)), mid = c.R + c.G + c.B - max - min;
				if (max < 150) continue;   // text and borders
				char hue = max - min < 20 ? 'W' : mid - min > max - mid ? (c.R == min ? 'C' : c.G == min ? 'M' : 'Y') : (c.R == max ? 'R' : c.G == max ? 'G' : 'B');
				if (max - min < 128) hue = hue == 'W' ? hue : char.ToLower(hue);
				counts[hue] = counts.ContainsKey(hue) ? counts[hue] + 1 : 1;
			}
		return counts.OrderByDescending(p => p.Value).First().Key;
	}

	static int Count(Bitmap bitmap, Rectangle area, Color color)
	{
		int count = 0;
		for (int x = area.Left; x < area.Right; x++)
			for (int y = area.Top; y < area.Bottom; y++)
				if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
		return count;
	}

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		ChartControl chart = Host.StartExample("LT_OrderFlowChart");
		LT_OrderFlowChart indicator = (LT_OrderFlowChart)chart.Indicators[0];

		Assert.False((bool)Host.GetField(indicator, "LUGEWM"));
		Assert.StartsWith("Activation key for this indicator is not valid", (string)Host.GetField(indicator, "errorMessage"));
		Assert.Null(Flow(indicator).GetBar(0));
		Assert.Equal(8, chart.ContextMenuStrip.Items.Count);
	}

	[Fact]
	public void AChartItCannotUseIsLeftAsItWas()
	{
		LT_OrderFlowChart indicator = (LT_OrderFlowChart)ChartHost.Create("LT_OrderFlowChart");
		ChartControl chart = ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("4Renko"), Trades("08:30:10 6000 1", "08:31:10 6002 1"));
		int barWidth = chart.BarWidth;
		Color background = chart.BackColor;
		indicator.Terminate();
		Assert.Equal(barWidth, chart.BarWidth);
		Assert.Equal(background, chart.BackColor);
	}

	[Fact]
	public void LiveTradesAddUpAtTheBidAndAtTheAskOfEachPrice()
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 1"), i => i.DeltaCalcMode = EDeltaCalculationMode.BidAsk);
		Feed(indicator, "08:35:10 6000 5", "08:35:20 6000 3 b", "08:35:30 6000.25 2", "08:35:40 5999.75 4 b");

		Assert.Equal("5999.75:4x0 6000:3x5 6000.25:0x2", Levels(Flow(indicator).GetBar(1)));
	}

	[Theory]
	[InlineData("5Minute")]
	[InlineData("3Tick")]
	[InlineData("4Volume")]
	[InlineData("2Range")]
	public void HistoryReplaysTheTicksIntoEachBar(string period)
	{
		// the session's last tick and volume bars are partial; the next session's trades are its own
		List<MarketTick> ticks = Trades("08:30:10 6000 1", "08:31:10 6000.5 2", "08:33:10 6000.25 3", "08:35:00 6001 1",
			"08:37:10 5999.5 2", "08:41:10 5999.75 6", "08:42:10 6000 2");
		LT_OrderFlowChart indicator = Start(period, ticks.Concat(Host.Ticks("2026-12-08", "08:30:10 6001 1", "08:31:10 6001.25 2")).ToList());
		// a live trade that completes a volume bar and opens the next
		ChartHost.Feed(indicator.ChartControl, Host.Ticks("2026-12-08", "08:33:10 6001 3")[0]);

		Assert.True(indicator.Bars.Count > 3);
		for (int bar = 0; bar < indicator.Bars.Count; bar++)
			Assert.Equal(indicator.Bars.GetVolume(bar), Flow(indicator).GetBar(bar).Volume.Sum());
		SortedList<double, long[]> session = Flow(indicator).GetSession(0).PriceLevels;
		foreach (IGrouping<double, MarketTick> price in ticks.GroupBy(t => t.Price))
			Assert.Equal(price.Sum(t => t.Volume), session[price.Key].Sum());
	}

	[Theory]
	[InlineData(EOFCViewMode.BidAsk, "gg RR WW")]
	[InlineData(EOFCViewMode.BidAskLadder, "Wg RW rg")]
	[InlineData(EOFCViewMode.BidAskHistogram, "gW RR RW")]
	[InlineData(EOFCViewMode.Delta, "gg RR WW")]
	[InlineData(EOFCViewMode.DeltaPercent, "GG RR WW")]
	[InlineData(EOFCViewMode.GraduatedVolume, "bb BB BB")]
	[InlineData(EOFCViewMode.DeltaColouredVolume, "gg RR WW")]
	[InlineData(EOFCViewMode.HighLowVolume, "gg RR BB")]
	[InlineData(EOFCViewMode.VolumeHistogram, "gW RW RW")]
	public void FootprintViewShadesTheCellsOverThePocAndValueAreaRows(EOFCViewMode view, string hues)
	{
		LT_OrderFlowChart indicator = Start("5Minute", Footprint(), i => { Colours(i); i.FootprintViewMode = view; });
		using (Bitmap bitmap = Paint(indicator))
		{
			// left and right end of the cells at the ask, at the bid and even
			Assert.Equal(hues, string.Join(" ", new[] { 5994, 5993, 5993.5 }.Select(price =>
				"" + Hue(bitmap, Cell(indicator, 1, price, 0.05, 0.2)) + Hue(bitmap, Cell(indicator, 1, price, 0.92, 1)))));
			// bar 1's POC, 1st and 2nd value area lie in the session's profile, below its own cells
			double[] levels = Flow(indicator).GetBar(1).Levels;
			Assert.Equal(new[] { 5990, 5989.75, 5990.5, 5989.25, 5991 }, levels);
			Assert.Equal("YCCMM", string.Concat(levels.Select(price => char.ToUpper(Hue(bitmap, Cell(indicator, 1, price, 0.3, 0.7))))));
		}
	}

	[Fact]
	public void GridLinesRunBetweenThePricesAndTheBars()
	{
		LT_OrderFlowChart indicator = Start("5Minute", Footprint(), i => i.PenGridLine = new Pen(Color.Magenta));
		using (Bitmap bitmap = Paint(indicator))
		{
			Rectangle between = Row(indicator, 5992, Cell(indicator, 0, 5992, 0, 1).Left, Cell(indicator, 1, 5992, 0, 1).Right);
			between.Inflate(0, 4);
			Assert.True(Count(bitmap, between, Color.Magenta) > between.Width);
			indicator.DrawGridLines = false;
			using (Graphics graphics = Graphics.FromImage(bitmap)) indicator.ChartControl.PaintChart(graphics);
			Assert.Equal(0, Count(bitmap, between, Color.Magenta));
		}
	}

	[Theory]
	[InlineData(EOFCTickHistogramMode.BidAsk, "GR")]
	[InlineData(EOFCTickHistogramMode.HeatMap, "RY")]
	public void LeftLadderShowsThePricesVolumesAndHistogramOfTheSession(EOFCTickHistogramMode mode, string hues)
	{
		LT_OrderFlowChart indicator = Start("5Minute", Footprint(), i => { Colours(i); i.LeftShowTickHistogramMode = mode; });
		using (Bitmap bitmap = Paint(indicator))
		{
			int right = (int)Host.GetField(indicator, "leftPanelWidth");
			Assert.Equal(hues, "" + Hue(bitmap, Row(indicator, 5990, right - 128, right - 100)) + Hue(bitmap, Row(indicator, 5993, right - 128, right - 100)));
			Assert.Equal('B', Hue(bitmap, Row(indicator, 5990, right - 170, right - 150)));
		}
	}

	[Fact]
	public void TotalsPanelShadesTheVolumeDeltaAndCumulativeDeltaOfEachBar()
	{
		LT_OrderFlowChart indicator = Start("5Minute", Footprint(), Colours);
		using (Bitmap bitmap = Paint(indicator))
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			int bottom = ((Rectangle)Host.GetField(indicator, "chartBounds")).Bottom, height = (int)indicator.FontGlobal.GetHeight(graphics) + 2;
			Func<int, int, char> total = (bar, row) =>
			{
				Rectangle cell = Cell(indicator, bar, 0, -0.1, 0.2);
				return Hue(bitmap, new Rectangle(cell.Left, bottom - (row + 1) * height + 2, cell.Width, height - 4));
			};
			// rows from the bottom: 1 volume, 3 cumulative delta, 6 delta
			Assert.Equal("Bb GG GR", string.Join(" ", new[] { 1, 3, 6 }.Select(row => "" + total(0, row) + total(1, row))));
		}
	}

	[Theory]
	[InlineData(EOFCActionBarMode.Pullback, "5999.5:1x0 5999.75:0x0 6000:0x0 6000.25:0x0 6000.5:0x0")]
	[InlineData(EOFCActionBarMode.Continuation, "5999.5:1x0 5999.75:0x0")]
	public void ActionBarCollectsTheLiveTradesOfTheBarOrOfTheLastPrices(EOFCActionBarMode mode, string levels)
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 1"), i => { i.ActionBarMode = mode; i.ActionBarContinuationBarSize = 2; });
		Feed(indicator, "08:35:10 6000.5 2", "08:35:20 6000 3", "08:35:30 6000.25 4", "08:35:40 5999.5 1");

		Assert.Equal(levels, Levels(Flow(indicator).GetActionBar()));
		using (Bitmap bitmap = Paint(indicator))
		{
			int left = (int)LTPack.Call(indicator, "GetXByBarIndex", 1) + (int)(indicator.ChartControl.BarSpaceIntern / 2) + 10;
			Assert.Equal('R', Hue(bitmap, Row(indicator, 5999.5, left + 9, left + 20)));
		}
	}

	[Fact]
	public void ToolbarAndContextMenuSetTheViewModesAndTheVisibilitySettings()
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 1"));
		ChartControl chart = indicator.ChartControl;
		ToolStripItemCollection toolbar = ((ToolStrip)chart.Controls.Find("tsrTool", false)[0]).Items, menu = chart.ContextMenuStrip.Items;

		LTPack.Open(LTPack.Item(toolbar, "Footprint view mode"), (int)EOFCViewMode.GraduatedVolume).PerformClick();
		Assert.Equal(EOFCViewMode.GraduatedVolume, indicator.FootprintViewMode);
		Assert.Equal("Graduated volume", LTPack.Item(toolbar, "Footprint view mode").Text);
		Assert.Equal(68, chart.BarSpaceIntern);
		LTPack.Open(LTPack.Item(menu, "Action Bar view mode"), (int)EOFCViewMode.BidAsk).PerformClick();
		Assert.Equal(EOFCViewMode.BidAsk, indicator.ActionBarViewMode);

		LTPack.ClickEachSetting(indicator, LTPack.Item(menu, "Visibility settings"),
			"TotalsShowSessionLetter TotalsShowAsk TotalsShowBid TotalsShowDelta TotalsShowMaximumDelta TotalsShowMinimumDelta " +
			"TotalsShowCumulativeDelta TotalsShowCumulativeDeltaVolumeRatio TotalsShowVolume TotalsShowCumulativeVolume LeftShowPrice " +
			"LeftShowTickTotalVolume LeftShowTickHistogram LeftShowHistogramBidFirst ActionBarShow ActionBarHideOnHistorical DrawCandleBars " +
			"DrawGridLines DrawUnfinishedBusiness DrawInsideZeroBidAsk DrawInsideSameBidAsk VAShowPOCLine VAShowVA1Lines VAShowVA2Lines");
		Assert.Equal(24, LTPack.Item(toolbar, "Visibility settings").DropDown.Items.Count);
	}

	static void Press(Control panel, string mouseEvent, int x, int y, Keys keys)
	{
		LTPack.Call(panel, "OnKeyDown", new KeyEventArgs(keys));
		LTPack.Call(panel, mouseEvent, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
	}

	/// <summary>Once the line properties dialog shows, types the text into it and clicks the button.</summary>
	static void Answer(string button, string text = null)
	{
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			Form dialog = Application.OpenForms.OfType<ChartLines.LineWithTextPropertiesDialog>().FirstOrDefault(form => form.Visible);
			if (dialog == null) return;
			timer.Stop();
			if (text != null) ((TextBox)Host.GetField(dialog, "tbText")).Text = text;
			((Button)Host.GetField(dialog, button)).PerformClick();
		};
		timer.Start();
	}

	[Fact]
	public void LinesWithTextAreDrawnMovedRestyledAndRemovedWithTheMouse()
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 1", "08:31:10 6002 1"));
		Control panel = indicator.ChartControl.ChartPanel;
		LinkedList<LineWithText> lines = null;
		Paint(indicator).Dispose();

		Answer("btnOK", "R1");
		Press(panel, "OnMouseClick", 300, Y(indicator, 6001), Keys.Control | Keys.Shift);
		lines = (LinkedList<LineWithText>)Host.GetField(indicator, "lineList");
		LineWithText line = lines.Single();
		Assert.Equal(6001, line.Price);
		Assert.Equal("R1", line.Text);
		Assert.Contains("<Text>R1</Text>", indicator.LinesWithText);

		Press(panel, "OnMouseDown", 300, Y(indicator, 6001), Keys.Shift);
		Press(panel, "OnMouseMove", 300, Y(indicator, 6001.5), Keys.Shift);
		Press(panel, "OnMouseUp", 300, Y(indicator, 6001.5), Keys.Shift);
		Assert.Equal(6001.5, line.Price);

		Press(panel, "OnMouseClick", 300, Y(indicator, 6001.5), Keys.Alt);
		Assert.Equal(ELineWithTextPosition.Right, line.TextPosition);

		Answer("btnRemove");
		Press(panel, "OnMouseClick", 300, Y(indicator, 6001.5), Keys.Control);
		Assert.Empty((LinkedList<LineWithText>)Host.GetField(indicator, "lineList"));
	}

	[Fact]
	public void LiveAlertsOnDeltaCumulativeDeltaUnfinishedBusinessInsideBarsAndLines()
	{
		string line = new List<LineWithText> { new LineWithText { Price = 5999.75, Text = "R1", AlertOn = true, Pips = 2 } }.ToXml();
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 5"), i =>
		{
			i.EnableAlerts = true;
			i.DeltaCalcMode = EDeltaCalculationMode.BidAsk;
			i.AlertDeltaValues = "1";
			i.LinesWithText = line;
		});
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			// bar 1: both sides at its high and low, nothing inside, delta -8; bar 2: delta 2, then -8; bar 3 opens
			Feed(indicator, "08:35:10 6000 1", "08:35:20 6000 1 b", "08:35:30 5999.25 9 b", "08:35:40 5999.25 1",
				"08:40:10 5999.5 2", "08:40:20 5999.5 10 b", "08:45:10 5999.5 1");
		}
		finally { Console.SetOut(console); }

		foreach (string alert in new[] { "Delta is greater than 1 (2)", "Cumulative delta reversed value from 5 to -3", "Unfinished business at low",
			"Unfinished business at high", "Zero Bid inside bar", "Zero Ask inside bar", "Bid=Ask inside bar",
			"Cumulative delta order increased from 1 to 2", "Price is in line 'R1' alert zone (1 pips)" })
			Assert.Contains(alert, output.ToString());
	}

	[Fact]
	public void ColoursPensAndFontsRoundTripThroughTheirXmlStrings()
	{
		LT_OrderFlowChart saved = new LT_OrderFlowChart(), loaded = new LT_OrderFlowChart();
		int n = 0;
		foreach (PropertyInfo xml in typeof(LT_OrderFlowChart).GetProperties().Where(p => p.Name.EndsWith("Xml")))
		{
			PropertyInfo setting = typeof(LT_OrderFlowChart).GetProperty(xml.Name.Substring(0, xml.Name.Length - 3));
			Color color = Color.FromArgb(10 * ++n, 20, 30);
			setting.SetValue(saved, setting.PropertyType == typeof(Color) ? color : setting.PropertyType == typeof(Pen)
				? (object)new Pen(color, 3) { DashStyle = DashStyle.Dot } : new Font(FontFamily.GenericSerif, 9 + n, FontStyle.Italic));
			xml.SetValue(loaded, xml.GetValue(saved));
			Assert.NotEqual(LTPack.Describe(setting.GetValue(new LT_OrderFlowChart())), LTPack.Describe(setting.GetValue(loaded)));
			Assert.Equal(LTPack.Describe(setting.GetValue(saved)), LTPack.Describe(setting.GetValue(loaded)));
		}
		Assert.Equal(17, n);
	}

	[Theory]
	[InlineData(EDeltaCalculationMode.BidAsk, 6000, 6000, 6000.25, 5999.75, 0, 0)]        // at the bid, on an up tick
	[InlineData(EDeltaCalculationMode.BidAsk, 6000.25, 6000, 6000.25, 6000.5, 0, 1)]      // at the ask, on a down tick
	[InlineData(EDeltaCalculationMode.BidAsk, 6000.1, 6000, 6000.25, 6000, 0, 1)]         // inside the spread: by the tick
	[InlineData(EDeltaCalculationMode.BidAsk, 6000.1, 6000, 6000.25, 6000.1, 0, 2)]       // neither
	[InlineData(EDeltaCalculationMode.UpDownTick, 6000, 0, 0, 6000.25, 0, 0)]
	[InlineData(EDeltaCalculationMode.UpDownTick, 6000, 0, 0, 6000, 1, 1)]                // an unchanged price keeps the direction
	[InlineData(EDeltaCalculationMode.UpDownTick, 6000, 0, 0, 6000, 0, 2)]
	[InlineData(EDeltaCalculationMode.TicksCount, 6000, 0, 0, 5999.75, 0, 1)]
	public void TradeSideComesFromTheBidAndAskOrTheTickDirection(EDeltaCalculationMode mode, double price, double bid, double ask, double last, int direction, int side)
	{
		Assert.Equal(side, ProfileMath.ClassifyTick(mode, price, bid, ask, ref last, ref direction));
		Assert.Equal(price, last);
	}

	[Theory]
	[InlineData(EDeltaCalculationMode.UpDownTick, "6000:7x0 6000.25:0x2 6000.5:0x6 volume 7/8 runs 7/6 most 7/6/7/-7/6/7 cumulative 1/1 2/16")]
	[InlineData(EDeltaCalculationMode.TicksCount, "6000:2x0 6000.25:0x1 6000.5:0x2 volume 2/3 runs 2/2 most 2/2/2/-2/2/2 cumulative 1/1 2/6")]
	public void OrderFlowSumsEachSideByPriceBarAndSession(EDeltaCalculationMode mode, string flow)
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 1", "08:35:10 6000.25 2", "08:35:20 6000 3", "08:35:30 6000 4",
			"08:35:40 6000.5 1", "08:35:50 6000.5 5"), i => i.DeltaCalcMode = mode);
		OrderFlowProfile bar = Flow(indicator).GetBar(1);
		SortedList<int, long[]> cumulative = Flow(indicator).GetSession(1).CumulativeByBar;

		Assert.Equal(flow, string.Format("{0} volume {1} runs {2} most {3} cumulative {4} {5}", Levels(bar), string.Join("/", bar.Volume),
			string.Join("/", bar.DeltaRange), string.Join("/", bar.Counters), string.Join("/", cumulative[0]), string.Join("/", cumulative[1])));
	}

	[Theory]
	[InlineData(EVAAlgorithm.Greedy, 6000.5, 6001.5)]
	[InlineData(EVAAlgorithm.Balanced, 6000.5, 6001.25)]
	public void PointOfControlAndValueAreasOfAVolumeProfile(EVAAlgorithm algorithm, double low, double high)
	{
		SortedList<double, long> volumes = new SortedList<double, long>();
		long[] counts = { 1, 2, 8, 3, 10, 4, 4, 1, 1 };
		for (int i = 0; i < counts.Length; i++) volumes.Add(6000 + i * 0.25, counts[i]);
		cWBlEhZ.VPProfileBars prices = new cWBlEhZ.VPProfileBars(new ProfileSettings { UseUnitBars = false },
			new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("1Minute"), null));
		Profiles.PriceProfile profile = new Profiles.PriceProfile(6000, 6002, null, volumes);

		double poc = ProfileMath.GetPointOfControl(prices, EVACalculation.Volume, profile);
		Assert.Equal(6001, poc);
		// 68 % and 95 % of the volume
		Assert.Equal(new[] { low, high, 6000.25, 6002 }, ProfileMath.GetValueAreas(prices, EVACalculation.Volume, 68, 95, algorithm, poc, profile));
	}

	[Fact]
	public void RingBufferHandsBackItsItemsInOrderAndCountsOverruns()
	{
		ukCQMx.RingBuffer<int> buffer = new ukCQMx.RingBuffer<int>(4);
		int overruns = 0;
		buffer.BufferOverrunEvent += () => overruns++;
		buffer.Enqueue(1); buffer.Enqueue(2); buffer.Enqueue(3);
		Assert.Equal(3, buffer.Count);
		Assert.True(buffer.HasItems && !buffer.IsEmpty);
		Assert.Equal(new[] { 1, 2, 3 }, new[] { buffer.Dequeue(), buffer.Dequeue(), buffer.Dequeue() });
		Assert.True(buffer.IsEmpty && !buffer.HasItems);

		for (int i = 0; i < 8; i++) buffer.Enqueue(i);	// the writer laps the reader
		Assert.Equal(1, buffer.BufferOverrun);
		Assert.Equal(1, overruns);
	}

	[Fact]
	public void ValueAreaStepsOverAnEmptyPriceOfAFractionalTick()
	{
		NinjaTrader.Cbi.Instrument instrument = ChartHost.CreateInstrument();
		instrument.MasterInstrument.TickSize = 0.1;
		cWBlEhZ.VPProfileBars prices = new cWBlEhZ.VPProfileBars(new ProfileSettings { UseUnitBars = false }, new Bars(instrument, ChartHost.ParsePeriod("1Minute"), null));
		SortedList<double, long> volumes = new SortedList<double, long> { { 99.9, 2 }, { 100.0, 10 }, { 100.2, 9 } };	// none at 100.1
		Profiles.PriceProfile profile = new Profiles.PriceProfile(99.9, 100.2, null, volumes);

		Assert.Equal(new[] { 100.0, 100.2, 99.9, 100.2 }, ProfileMath.GetValueAreas(prices, EVACalculation.Volume, 68, 95, EVAAlgorithm.Greedy, 100.0, profile));
	}

	[Fact]
	public void PriceDataTakesTheBarsItIsGivenAgain()
	{
		cWBlEhZ.VPProfileBars prices = new cWBlEhZ.VPProfileBars(new ProfileSettings { UseUnitBars = false },
			new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("1Minute"), null));
		Bars other = new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), null);
		prices.InitVPProfileBars(other);
		Assert.Same(other, prices.UnitBars);
	}

	[Theory]
	[InlineData(ESessionType.Day, 1, false, "08:30", "15:15", 0)]   // the instrument's trading hours
	[InlineData(ESessionType.Day, 1, true, "09:30", "15:15", 0)]    // the indicator's session times
	[InlineData(ESessionType.Day, 2, false, "08:30", "15:15", -1)]  // two days from the first bar's
	[InlineData(ESessionType.Minute, 60, false, "09:30", "10:30", 0)]
	public void SessionsAreCutByTypeValueAndTimes(ESessionType type, int value, bool sessionTimes, string begin, string end, int beginDay)
	{
		Bars bars = new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), ChartHost.CreateInstrument().MasterInstrument.Session);
		foreach (MarketTick tick in Trades("08:30:10 6000 1", "08:40:10 6000 1")) bars.Add(tick);
		SessionManager sessions = new SessionManager(new ProfileSettings { SessionType = type, SessionValue = value, UseSessionTimes = sessionTimes }, bars);
		DateTime time = new DateTime(2026, 12, 8, 10, 15, 0), sessionBegin, sessionEnd;

		Assert.True(sessions.GetSessionBeginEnd(time, out sessionBegin, out sessionEnd, true));
		Assert.True(sessions.IsNewSession);
		Assert.Equal(time.Date.AddDays(beginDay).Add(TimeSpan.Parse(begin)).ToUniversalTime(), sessionBegin);
		Assert.Equal(time.Date.Add(TimeSpan.Parse(end)).ToUniversalTime(), sessionEnd);
		Assert.True(sessions.GetSessionBeginEnd(time.AddMinutes(10), out sessionBegin, out sessionEnd, true));
		Assert.False(sessions.IsNewSession);
	}

	[Fact]
	public void WeekSessionsStartWithTheDataOnceTheManagerIsToldSo()
	{
		Bars bars = new Bars(ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), ChartHost.CreateInstrument().MasterInstrument.Session);
		foreach (MarketTick tick in Host.Ticks("2026-12-08", "08:30:10 6000 1")) bars.Add(tick);
		SessionManager sessions = new SessionManager(new ProfileSettings { SessionType = ESessionType.Week, SessionValue = 1 }, bars);
		sessions.WeekStartsWithData = true;
		Assert.Equal(new DateTime(2026, 12, 8).ToUniversalTime(), sessions.GetSessionBegin(new DateTime(2026, 12, 8, 10, 0, 0), true));
	}

	[Theory]
	[InlineData(ETradeFilterMode.None, 15)]
	[InlineData(ETradeFilterMode.OnlyLargerThan, 8)]
	[InlineData(ETradeFilterMode.OnlySmallerThan, 2)]
	public void TradeFilterKeepsTradesLargerOrSmallerThanItsSize(ETradeFilterMode mode, long kept)
	{
		LT_OrderFlowChart indicator = Start("5Minute", Trades("08:30:10 6000 2", "08:30:20 6000.25 5", "08:30:30 6000.5 8"),
			i => { i.TradeFilterMode = mode; i.TradeFilterSize = 5; });
		Assert.Equal(kept, Flow(indicator).GetBar(0).Volume.Sum());
	}

	[Fact]
	public void ActivationDialogTakesAFullKeySavesItAndTheCheckAgainRefusesIt()
	{
		string key = new string('K', 112), userCode = null;
		bool okForShortKey = true, checkedAgain = true;
		MarketProfitPack.Common.RedrawHandler check = valid => checkedAgain = valid;
		Timer timer = new Timer { Interval = 50 };
		timer.Tick += (sender, e) =>
		{
			Form dialog = Application.OpenForms.OfType<MarketProfitPack.UI.DlgActivation>().FirstOrDefault(form => form.Visible);
			if (dialog == null) return;
			timer.Stop();
			userCode = ((TextBox)Host.GetField(dialog, "tbUserCode")).Text;
			TextBox activationKey = (TextBox)Host.GetField(dialog, "tbActivationKey");
			Button ok = (Button)Host.GetField(dialog, "btnOK");
			activationKey.Text = key.Substring(1);
			okForShortKey = ok.Enabled;
			activationKey.Text = key;
			ok.PerformClick();
		};
		PackGlobals.CheckLicense += check;
		Directory.CreateDirectory(Path.GetDirectoryName(LbzTOk.LicenseKeyFile.Path));	// another test may have removed its user data folder
		timer.Start();
		try { PackGlobals.umIqbTy(false); }
		finally { PackGlobals.CheckLicense -= check; }

		Assert.False(string.IsNullOrEmpty(userCode));
		Assert.False(okForShortKey);
		Assert.Equal(key, LbzTOk.LicenseKeyFile.ReadLicenseKeyByDiskFile());
		Assert.False(checkedAgain);
		LbzTOk.LicenseKeyFile.DeleteLicenseKeyOnDiskFile();
	}
}
