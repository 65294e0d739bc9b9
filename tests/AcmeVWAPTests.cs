using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using Xunit;

public class AcmeVWAPTests
{
	static AcmeVWAPValueChannel Run(List<MarketTick> history, Action<AcmeVWAPValueChannel> configure = null, Session session = null)
	{
		AcmeVWAPValueChannel indicator = (AcmeVWAPValueChannel)ChartHost.Create("AcmeVWAPValueChannel");
		if (configure != null) configure(indicator);
		ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("1Minute"), history,
			started => Host.SetField(started, "refID", 1L), session);   // what a passed licence check sets
		return indicator;
	}

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		AcmeVWAPValueChannel indicator = (AcmeVWAPValueChannel)Host.StartExample("AcmeVWAPValueChannel").Indicators[0];
		Assert.Equal(0L, Host.GetField(indicator, "refID"));
		Assert.Equal(0, indicator.VWAP.Count);
		Assert.Contains("No licence", indicator.Summary);
	}

	[Fact]
	public void VwapAndEnvelopesFollowTheVolumeWeightedPrices()
	{
		AcmeVWAPValueChannel indicator = Run(Host.Ticks("2026-12-07", "08:30:10 6000.00 1", "08:31:10 6002.00 3"));

		// bar 0 alone: VWAP 6000, no deviation yet, so every envelope sits on the VWAP
		Assert.Equal(6000, indicator.Values[0].Get(0));
		Assert.Equal(6000, indicator.Values[8].Get(0));
		// (6000 x 1 + 6002 x 3) / 4 = 6001.5; deviation sqrt((1.5² x 1 + 0.5² x 3) / 4) = 0.8660254
		Assert.Equal(6001.5, indicator.Values[0].Get(1));
		double[] expected = { 6001.933, 6001.067, 6002.366, 6000.634, 6002.799, 6000.201, 6003.232, 5999.768 };
		for (int i = 0; i < expected.Length; i++)
			Assert.Equal(expected[i], indicator.Values[i + 1].Get(1), 3);
	}

	[Theory]
	[InlineData(AVWAPDuration.Session, new[] { 0, 2, 4 })]
	[InlineData(AVWAPDuration.SessionSplit, new[] { 0, 2, 4 })]
	[InlineData(AVWAPDuration.Weekly, new[] { 0, 4 })]
	[InlineData(AVWAPDuration.Monthly, new[] { 0, 2 })]
	[InlineData(AVWAPDuration.Continuous, new[] { 0 })]
	public void DurationSetsWhereANewVwapIsAnchored(AVWAPDuration duration, int[] anchors)
	{
		List<MarketTick> ticks = Host.Ticks("2026-11-30", "09:00:00 6000 1", "09:10:00 6004 1");
		ticks.AddRange(Host.Ticks("2026-12-01", "09:00:00 6010 1", "09:10:00 6014 1"));
		ticks.AddRange(Host.Ticks("2026-12-07", "09:00:00 6020 1", "09:10:00 6024 1"));
		AcmeVWAPValueChannel indicator = Run(ticks, i => i.Duration = duration);

		// a bar that starts a new anchor has its own price as VWAP; any other bar averages in the bars before it
		for (int bar = 0; bar < 6; bar++)
			Assert.Equal(Array.IndexOf(anchors, bar) >= 0, indicator.Values[0].Get(bar) == ticks[bar].Price);
	}

	[Fact]
	public void LiveNewSessionVwapTakesNoBarOfTheSessionBefore()
	{
		AcmeVWAPValueChannel indicator = Run(Host.Ticks("2026-12-07", "09:00:00 6000 10", "09:01:10 6004 1"));
		foreach (MarketTick tick in Host.Ticks("2026-12-08", "09:00:10 6020 1", "09:01:10 6022 1", "09:02:10 6024 1"))
			ChartHost.Feed(indicator.ChartControl, tick);

		// the new session's bars alone: (6020 + 6022) / 2
		Assert.Equal(6021, (double)Host.GetField(indicator, "cVWAP"));
	}

	[Fact]
	public void SessionSplitStartsARegularHoursChannelAtTheOpen()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "17:30:00 6000 1", "18:00:00 6004 1");
		ticks.AddRange(Host.Ticks("2026-12-08", "08:40:00 6010 1", "09:00:00 6014 1"));
		Session eth = new Session("CME US Index Futures ETH", new TimeSpan(17, 0, 0), new TimeSpan(16, 0, 0));
		AcmeVWAPValueChannel indicator = Run(ticks, null, eth);

		Assert.Equal(6002, indicator.Values[0].Get(1));
		Assert.Equal(6010, indicator.Values[0].Get(2));
		Assert.Equal(6012, indicator.Values[0].Get(3));
		IList segments = (IList)Host.GetField(indicator, "segments");
		Assert.Equal(2, segments.Count);
		Assert.False((bool)Host.GetField(segments[0], "IsRTH"));
		Assert.True((bool)Host.GetField(segments[1], "IsRTH"));
	}

	[Fact]
	public void NakedVwapStaysUntilALaterSessionTradesThroughIt()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "09:00:00 6000 1", "09:10:00 6001 1");
		ticks.AddRange(Host.Ticks("2026-12-08", "09:00:00 6010 1", "09:10:00 6011 1"));
		AcmeVWAPValueChannel indicator = Run(ticks);
		ChartControl chart = indicator.ChartControl;
		IDictionary naked = (IDictionary)Host.GetField(indicator, "nakedVWAPs");
		using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
		using (Graphics graphics = Graphics.FromImage(bitmap))
		{
			chart.PaintChart(graphics);
			Assert.True(naked.Contains(0));

			foreach (MarketTick tick in Host.Ticks("2026-12-08", "09:20:00 6000.25 1", "09:20:10 6000.25 1")) ChartHost.Feed(chart, tick);
			chart.PaintChart(graphics);
			Assert.False(naked.Contains(0));
			Assert.True(naked.Contains(1));
		}
	}

	[Theory]
	[InlineData(AVWAPValueRange.Envelope2, true)]
	[InlineData(AVWAPValueRange.None, false)]
	public void PlotPaintsTheVwapCurveAndFillsTheValueRange(AVWAPValueRange valueRange, bool filled)
	{
		AcmeVWAPValueChannel indicator = Run(Host.Ticks("2026-12-07", "09:00:00 6000 1", "09:01:10 6004 2", "09:02:10 6001 1", "09:03:10 6006 3"), i =>
		{
			i.ValueRange = valueRange;
			i.ValueRangeFillColor = Color.Blue;
			i.ValueRangeFillOpacity = 255;
		});
		indicator.Plots[0].Pen.Color = Color.Magenta;
		using (Bitmap bitmap = new Bitmap(indicator.ChartControl.Width, indicator.ChartControl.Height))
		{
			using (Graphics graphics = Graphics.FromImage(bitmap)) indicator.ChartControl.PaintChart(graphics);
			Assert.True(Host.Count(bitmap, Color.Magenta) > 10);
			Assert.Equal(filled, Host.Count(bitmap, Color.Blue) > 100);
		}
	}

	[Fact]
	public void PreviousSessionLevelsAreDrawnAcrossTheNextSession()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "09:00:00 6000 1", "09:01:10 6004 2", "09:02:10 6001 1");
		for (int minute = 10; minute < 50; minute++)
			ticks.AddRange(Host.Ticks("2026-12-08", "09:" + minute + ":00 601" + minute % 3 + " 1"));
		int[] counts = new int[2];
		foreach (AVWAPPLDisplayStyle style in new[] { AVWAPPLDisplayStyle.None, AVWAPPLDisplayStyle.All })
		{
			AcmeVWAPValueChannel indicator = Run(ticks, i => { i.PrevLevelDisplayStyle = style; i.ShowNakedVWAPs = false; });
			indicator.Plots[3].Pen.Color = Color.Orange;
			using (Bitmap bitmap = new Bitmap(indicator.ChartControl.Width, indicator.ChartControl.Height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap)) indicator.ChartControl.PaintChart(graphics);
				counts[style == AVWAPPLDisplayStyle.All ? 1 : 0] = Host.Count(bitmap, Color.Orange);
			}
		}
		Assert.True(counts[1] > counts[0] + 200);
	}

	[Fact]
	public void CrossingTheVwapLiveSoundsTheAlertOncePerBar()
	{
		AcmeVWAPValueChannel indicator = Run(Host.Ticks("2026-12-07", "09:00:00 6000 10", "09:01:10 6004 1"));
		ChartControl chart = indicator.ChartControl;

		ChartHost.Feed(chart, Host.Ticks("2026-12-07", "09:02:10 6003 1")[0]);
		Assert.False((bool)Host.GetField(indicator, "alertedCrossingVWAP"));
		ChartHost.Feed(chart, Host.Ticks("2026-12-07", "09:02:20 5999 1")[0]);
		Assert.True((bool)Host.GetField(indicator, "alertedCrossingVWAP"));
		ChartHost.Feed(chart, Host.Ticks("2026-12-07", "09:03:20 5999 1")[0]);
		Assert.False((bool)Host.GetField(indicator, "alertedCrossingVWAP"));
	}
}
