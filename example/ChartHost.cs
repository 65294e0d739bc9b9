// The host's part of NinjaTrader 7 for one chart: loads a tick file, builds the chart's bars, runs an indicator's
// history, replays the file's last part as live ticks and shows the chart, or writes it to a PNG file.
//   ChartHost <IndicatorClassName> <tick file> [period, e.g. 5Minute, 100Tick, 500Volume, 4Range] [--png file]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

public static class ChartHost
{
	public static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: ChartHost <IndicatorClassName> <tick file> [period] [--png file]");
			return 2;
		}
		int png = Array.IndexOf(args, "--png");
		Period period = ParsePeriod(args.Length > 2 && png != 2 ? args[2] : "5Minute");
		List<MarketTick> ticks = LoadTicks(args[1]);
		int liveFrom = ticks.Count * 4 / 5;

		Instrument instrument = CreateInstrument();
		ChartControl chart = Start(Create(args[0]), instrument, period, ticks.GetRange(0, liveFrom));
		if (png >= 0)
		{
			foreach (MarketTick tick in ticks.GetRange(liveFrom, ticks.Count - liveFrom)) Feed(chart, tick);
			using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap)) chart.PaintChart(graphics);
				bitmap.Save(args[png + 1], ImageFormat.Png);
			}
		}
		else
		{
			Form form = chart.ParentForm;
			form.Text = args[0] + " - " + instrument.FullName + " (" + period + ")";
			Timer replay = new Timer { Interval = 50 };
			replay.Tick += (sender, e) =>
			{
				if (liveFrom < ticks.Count) Feed(chart, ticks[liveFrom++]);
				else replay.Stop();
			};
			replay.Start();
			Application.Run(form);
		}
		foreach (NinjaTrader.Indicator.Indicator indicator in chart.Indicators) indicator.Terminate();
		return 0;
	}

	/// <summary>The instrument of the shipped tick file: E-mini S&amp;P 500, regular trading hours.</summary>
	public static Instrument CreateInstrument()
	{
		Session session = new Session("CME US Index Futures RTH", new TimeSpan(8, 30, 0), new TimeSpan(15, 15, 0));
		return new Instrument("ES 12-26", new MasterInstrument { Name = "ES", TickSize = 0.25, Session = session });
	}

	/// <summary>Lines of "yyyyMMdd HHmmss;price;volume;bid;ask".</summary>
	public static List<MarketTick> LoadTicks(string path)
	{
		List<MarketTick> ticks = new List<MarketTick>();
		foreach (string line in File.ReadAllLines(path))
		{
			string[] f = line.Split(';');
			if (f.Length < 5) continue;
			ticks.Add(new MarketTick
			{
				Time = DateTime.ParseExact(f[0], "yyyyMMdd HHmmss", CultureInfo.InvariantCulture),
				Price = double.Parse(f[1], CultureInfo.InvariantCulture),
				Volume = long.Parse(f[2], CultureInfo.InvariantCulture),
				Bid = double.Parse(f[3], CultureInfo.InvariantCulture),
				Ask = double.Parse(f[4], CultureInfo.InvariantCulture)
			});
		}
		return ticks;
	}

	public static Period ParsePeriod(string text)
	{
		int digits = 0;
		while (digits < text.Length && char.IsDigit(text[digits])) digits++;
		return new Period((PeriodType)Enum.Parse(typeof(PeriodType), text.Substring(digits), true),
			digits > 0 ? int.Parse(text.Substring(0, digits)) : 1, MarketDataType.Last);
	}

	public static NinjaTrader.Indicator.Indicator Create(string indicatorName)
	{
		Type type = typeof(NinjaTrader.Indicator.AcmeVWAPValueChannel).Assembly.GetType("NinjaTrader.Indicator." + indicatorName, true);
		return (NinjaTrader.Indicator.Indicator)Activator.CreateInstance(type);
	}

	/// <summary>Builds the chart's bars from the historical ticks, puts the indicator on them and runs its history.</summary>
	public static ChartControl Start(NinjaTrader.Indicator.Indicator indicator, Instrument instrument, Period period, List<MarketTick> history,
		Action<NinjaTrader.Indicator.Indicator> afterStartUp = null, Session session = null)
	{
		Bars bars = new Bars(instrument, period, session ?? instrument.MasterInstrument.Session);
		foreach (MarketTick tick in history)
		{
			instrument.Ticks.Add(tick);
			bars.Add(tick);
		}
		ChartControl chart = new ChartControl(bars);
		Form form = new Form { ClientSize = chart.Size };
		chart.Dock = DockStyle.Fill;
		form.Controls.Add(chart);
		indicator.SetUp(bars, chart);
		chart.Indicators.Add(indicator);
		indicator.StartUp();
		if (afterStartUp != null) afterStartUp(indicator);
		indicator.RunHistory();
		return chart;
	}

	/// <summary>A live tick reaches the instrument, the chart's bars, then each indicator.</summary>
	public static void Feed(ChartControl chart, MarketTick tick)
	{
		chart.Bars.Instrument.Add(tick);
		chart.Bars.Add(tick);
		foreach (NinjaTrader.Indicator.Indicator indicator in chart.Indicators) indicator.ProcessTick(tick);
		chart.ChartPanel.Invalidate();
	}
}
