using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using pECZXKy;
using Xunit;

public class DivDeltaTests
{
	static LT_DivDelta Run(List<MarketTick> history, Action<LT_DivDelta> configure = null)
	{
		LT_DivDelta indicator = (LT_DivDelta)ChartHost.Create("LT_DivDelta");
		if (configure != null) configure(indicator);
		ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("1Minute"), history, started =>
		{
			LTPack.PassLicenceCheck((LT_IndicatorTemplate)started);
			// the refusal's LRUFfjy ran OnReset, which put an empty series under the plots; a passed start keeps theirs
			LTPack.Call(started, "SetDataSeries");
		});
		return indicator;
	}

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		LT_DivDelta indicator = (LT_DivDelta)Host.StartExample("LT_DivDelta").Indicators[0];
		Assert.False((bool)Host.GetField(indicator, "LUGEWM"));
		for (int i = 0; i < indicator.Values.Length; i++) Assert.Equal(0, indicator.Values[i].Count);
		Assert.Contains("Activation key", (string)Host.GetField(indicator, "errorMessage"));
	}

	// 09:00 bar: up 2, up 3, down 5, up 1; 09:01 bar: same price 4 (still up), down 2
	static readonly string[] TwoBars = { "09:00:10 6000 2", "09:00:20 6000.25 3", "09:00:30 6000 5", "09:00:40 6000.5 1", "09:01:10 6000.5 4", "09:01:20 6000.25 2" };

	[Theory]
	[InlineData(EDeltaCalculationMode.UpDownTick, ETradeFilterMode.None, 0, new double[] { 6, 5, 1, 1, 11, 4, 2, 2, 3, 6 })]
	[InlineData(EDeltaCalculationMode.BidAsk, ETradeFilterMode.None, 0, new double[] { 6, 5, 1, 1, 11, 4, 2, 2, 3, 6 })]
	[InlineData(EDeltaCalculationMode.TicksCount, ETradeFilterMode.None, 0, new double[] { 3, 1, 2, 2, 4, 1, 1, 0, 2, 2 })]
	[InlineData(EDeltaCalculationMode.UpDownTick, ETradeFilterMode.OnlyLargerThan, 2, new double[] { 3, 5, -2, -2, 8, 4, 0, 4, 2, 4 })]
	[InlineData(EDeltaCalculationMode.UpDownTick, ETradeFilterMode.OnlySmallerThan, 3, new double[] { 3, 0, 3, 3, 3, 0, 2, -2, 1, 2 })]
	[InlineData(EDeltaCalculationMode.TicksCount, ETradeFilterMode.OnlyLargerThan, 2, new double[] { 1, 1, 0, 0, 2, 1, 0, 1, 1, 1 })]
	public void HistoryGivesAskBidDeltaCumulativeDeltaAndVolumePerBar(EDeltaCalculationMode mode, ETradeFilterMode filter, int size, double[] expected)
	{
		// history has no bid/ask: BidAsk falls back to up/down ticks there
		LT_DivDelta indicator = Run(Host.Ticks("2026-12-07", TwoBars), i =>
		{
			i.DeltaCalcMode = mode;
			i.TradeFilterMode = filter;
			i.TradeFilterSize = size;
			i.ReverseNegativeDelta = false;
		});

		Assert.Equal(expected, Bars(indicator, 2));
	}

	static double[] Bars(LT_DivDelta indicator, int count)
	{
		List<double> values = new List<double>();
		for (int bar = 0; bar < count; bar++)
			values.AddRange(new[] { indicator.Ask.Get(bar), indicator.Bid.Get(bar), indicator.Delta.Get(bar), indicator.CumulativeDelta.Get(bar), indicator.TotalVolume.Get(bar) });
		return values.ToArray();
	}

	[Fact]
	public void LiveBidAskTradesAtTheAskOrBidCountAsSuchInBetweenByTheirDirection()
	{
		LT_DivDelta indicator = Run(Host.Ticks("2026-12-07", "09:00:10 6000 2"), i => i.DeltaCalcMode = EDeltaCalculationMode.BidAsk);
		ChartControl chart = indicator.ChartControl;
		DateTime time = new DateTime(2026, 12, 7, 9, 1, 10);
		ChartHost.Feed(chart, new MarketTick { Time = time, Price = 6000, Volume = 3, Bid = 6000, Ask = 6000.25 });
		ChartHost.Feed(chart, new MarketTick { Time = time.AddSeconds(1), Price = 6000.25, Volume = 4, Bid = 6000, Ask = 6000.25 });
		ChartHost.Feed(chart, new MarketTick { Time = time.AddSeconds(2), Price = 6000.5, Volume = 1, Bid = 6000, Ask = 6001 });
		ChartHost.Feed(chart, new MarketTick { Time = time.AddSeconds(3), Price = 6000.25, Volume = 2, Bid = 6000, Ask = 6001 });

		// bar 0 from history: the session's first trade counts as up; bar 1: bid 3, ask 4, up 1, down 2
		Assert.Equal(new double[] { 2, 0, 2, 2, 2, 5, 5, 0, 2, 10 }, Bars(indicator, 2));
	}

	[Fact]
	public void DeltaIsColouredOnItsOwnBarAndNegativeDeltaIsShownReversed()
	{
		LT_DivDelta indicator = Run(Host.Ticks("2026-12-07", "09:00:10 6000 5", "09:01:10 5999.75 3"));

		Assert.Equal(new[] { 5.0, 3.0 }, new[] { indicator.Delta.Get(0), indicator.Delta.Get(1) });
		Assert.Equal(Color.Green, indicator.PlotColors[2].GetAt(0));
		Assert.Equal(Color.Red, indicator.PlotColors[2].GetAt(1));
	}

	[Fact]
	public void ANewSessionStartsTheCumulativeDeltaAgain()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "09:00:10 6000 5", "09:01:10 6000.25 3");
		ticks.AddRange(Host.Ticks("2026-12-08", "09:00:10 5990 2", "09:00:20 5989.75 7"));
		LT_DivDelta indicator = Run(ticks, i => i.ReverseNegativeDelta = false);

		Assert.Equal(8, indicator.CumulativeDelta.Get(1));
		// the session's first trade counts as up again; then down 7
		Assert.Equal(new double[] { 2, 7, -5, -5, 9 }, Bars(indicator, 3).Skip(10));
	}

	[Fact]
	public void ShowMenuHidesAndShowsASeries()
	{
		LT_DivDelta indicator = Run(Host.Ticks("2026-12-07", TwoBars));
		ToolStripMenuItem show = null;
		foreach (ToolStripItem item in indicator.ChartControl.ContextMenuStrip.Items)
			if (item.Text == "Show") show = (ToolStripMenuItem)item;
		ToolStripDropDown menu = show.DropDown;
		ToolStripItem totalVolume = menu.Items[0];

		menu.Show(indicator.ChartControl, Point.Empty);
		totalVolume.PerformClick();
		Assert.False(indicator.ShowTotalVolume);
		Assert.Equal(0, indicator.TotalVolume.Count);

		menu.Show(indicator.ChartControl, Point.Empty);
		totalVolume.PerformClick();
		Assert.True(indicator.ShowTotalVolume);
		Assert.Equal(11, indicator.TotalVolume.Get(0));
	}

	[Fact]
	public void LiveDeltaCrossingAnAlertLevelAlertsOnce()
	{
		LT_DivDelta indicator = Run(Host.Ticks("2026-12-07", "09:00:10 6000 20"), i =>
		{
			i.EnableAlerts = true;
			i.AlertDeltaValues = "5";
		});
		StringWriter output = new StringWriter();
		TextWriter saved = Console.Out;
		Console.SetOut(output);
		try
		{
			foreach (MarketTick tick in Host.Ticks("2026-12-07", "09:01:10 6000.25 3", "09:01:20 6000.5 4", "09:01:30 6000.75 1"))
				ChartHost.Feed(indicator.ChartControl, tick);
		}
		finally { Console.SetOut(saved); }

		string[] alerts = output.ToString().Split(new[] { "Delta is " }, StringSplitOptions.None);
		Assert.Equal(2, alerts.Length);
		Assert.StartsWith("greater than 5 (7)", alerts[1]);
	}
}
