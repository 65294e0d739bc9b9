using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Ticks the tests make, the example's start, the one step a test takes in place of a passed licence check, pixels counted.</summary>
static class Host
{
	/// <summary>Ticks from "HH:mm:ss price volume" entries on the given day; bid and ask around the price.</summary>
	public static List<MarketTick> Ticks(string day, params string[] entries)
	{
		List<MarketTick> ticks = new List<MarketTick>();
		foreach (string entry in entries)
		{
			string[] f = entry.Split(' ');
			double price = double.Parse(f[1], CultureInfo.InvariantCulture);
			ticks.Add(new MarketTick
			{
				Time = DateTime.ParseExact(day + " " + f[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				Price = price, Volume = long.Parse(f[2]), Bid = price - 0.25, Ask = price
			});
		}
		return ticks;
	}

	public static void SetField(object target, string name, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null) { field.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	public static object GetField(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null) return field.GetValue(target);
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	/// <summary>The example's start: the shipped file's first 500 ticks as history, the rest live, then a paint.</summary>
	public static ChartControl StartExample(string indicatorName)
	{
		List<MarketTick> ticks = ChartHost.LoadTicks(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ES-12-26.txt"));
		ChartControl chart = ChartHost.Start(ChartHost.Create(indicatorName), ChartHost.CreateInstrument(),
			ChartHost.ParsePeriod("5Minute"), ticks.GetRange(0, 500));
		foreach (MarketTick tick in ticks.GetRange(500, ticks.Count - 500)) ChartHost.Feed(chart, tick);
		using (Bitmap bitmap = new Bitmap(chart.Width, chart.Height))
		using (Graphics graphics = Graphics.FromImage(bitmap))
			chart.PaintChart(graphics);
		return chart;
	}

	public static int Count(Bitmap bitmap, Color color)
	{
		int count = 0;
		for (int x = 0; x < bitmap.Width; x++)
			for (int y = 0; y < bitmap.Height; y++)
				if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) count++;
		return count;
	}
}
