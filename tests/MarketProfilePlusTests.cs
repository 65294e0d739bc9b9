using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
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
		Host.SetField(indicator, "initializationFinished", true);
		LTPack.Call(indicator, "AttachToChart", indicator.ChartControl);
		Host.SetField(indicator, "initializationFinished", LTPack.Call(indicator, "OnVerify"));
		LTPack.Call(indicator, "OnStarted");
	}

	static LT_MarketProfilePlus Run(List<MarketTick> history, Action<LT_MarketProfilePlus> configure = null)
	{
		LT_MarketProfilePlus indicator = (LT_MarketProfilePlus)ChartHost.Create("LT_MarketProfilePlus");
		if (configure != null) configure(indicator);
		Paint(ChartHost.Start(indicator, ChartHost.CreateInstrument(), ChartHost.ParsePeriod("5Minute"), history, PassLicenceCheck));
		return indicator;
	}

	static void Paint(ChartControl chart)
	{
		using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
		using (Graphics graphics = Graphics.FromImage(bitmap))
			chart.PaintChart(graphics);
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

	/// <summary>The mouse over the first letter at a price in a session, as the chart window reports it.</summary>
	static void PointAt(LT_MarketProfilePlus indicator, int session, double price)
	{
		object node = ((System.Collections.IList)Host.GetField(indicator, "sessionInfos"))[session];
		int x = (int)Host.GetField(node, "TPOPosX") + 1;
		int y = (int)LTPack.Call(indicator, "GetYByPrice", price);
		LTPack.Call(indicator.ChartControl.ChartPanel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
	}

	static void Press(LT_MarketProfilePlus indicator, Keys keys)
	{
		LTPack.Call(indicator.ChartControl.ChartPanel, "OnKeyDown", new KeyEventArgs(keys));
	}

	[Fact]
	public void ExampleStartIsRefusedByTheLicenceGate()
	{
		List<MarketTick> ticks = ChartHost.LoadTicks(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ES-12-26.txt"));
		ChartControl chart = ChartHost.Start(ChartHost.Create("LT_MarketProfilePlus"), ChartHost.CreateInstrument(),
			ChartHost.ParsePeriod("5Minute"), ticks.GetRange(0, 500));
		foreach (MarketTick tick in ticks.GetRange(500, ticks.Count - 500)) ChartHost.Feed(chart, tick);
		Paint(chart);

		LT_MarketProfilePlus indicator = (LT_MarketProfilePlus)chart.Indicators[0];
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

	[Fact]
	public void InitialBalanceIsTheFirstTwoTposAndOpeningRangeTheFirstTwoMinutes()
	{
		List<MarketTick> ticks = Host.Ticks("2026-12-07", "08:30:30 6000.50 5", "08:31:30 6001.00 5", "08:45:00 6002.00 5",
			"09:05:00 5999.00 5", "09:40:00 6005.00 5");
		LT_MarketProfilePlus indicator = Run(ticks);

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
}
