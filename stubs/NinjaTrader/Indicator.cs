// Stand-in for NinjaTrader 7 (NinjaTrader.Indicator): the indicator base with the NT7 lifecycle, run by the host.
using System;
using System.Collections.Generic;
using System.Drawing;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace NinjaTrader.Indicator
{
	public abstract class Indicator
	{
		readonly List<Bars> barsArray = new List<Bars>();
		readonly List<int> seenCounts = new List<int>();
		readonly Dictionary<string, DateTime> alertsArmed = new Dictionary<string, DateTime>();

		protected Indicator()
		{
			Name = GetType().Name;
			CalculateOnBarClose = true;
			BarsRequired = 20;
			Plots = new Plot[0];
			Values = new DataSeries[0];
			PlotColors = new ColorSeries[0];
			Lines = new Line[0];
			DrawOnPricePanel = true;
			DisplayInDataBox = true;
			PlotsConfigurable = true;
			LinesConfigurable = true;
			BarColorSeries = new ColorSeries(() => barsArray[0].CurrentBar);
			CandleOutlineColorSeries = new ColorSeries(() => barsArray[0].CurrentBar);
			CurrentBars = new int[0];
			Open = new PriceSeries(this, b => b.Open);
			High = new PriceSeries(this, b => b.High);
			Low = new PriceSeries(this, b => b.Low);
			Close = new PriceSeries(this, b => b.Close);
			Typical = new PriceSeries(this, b => (b.High + b.Low + b.Close) / 3);
			Volume = new PriceSeries(this, b => b.Volume);
			Time = new TimeSeries(this);
		}

		#region properties
		public string Name { get; set; }
		public bool Overlay { get; set; }
		public bool AutoScale { get; set; }
		public bool CalculateOnBarClose { get; set; }
		public bool PriceTypeSupported { get; set; }
		public bool DrawOnPricePanel { get; set; }
		public bool DisplayInDataBox { get; set; }
		public bool PlotsConfigurable { get; set; }
		public bool LinesConfigurable { get; set; }
		public int ZOrder { get; set; }
		public int BarsRequired { get; set; }
		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }

		public Instrument Instrument { get; private set; }
		public ChartControl ChartControl { get; set; }
		public double TickSize { get { return Instrument.MasterInstrument.TickSize; } }

		public Bars[] BarsArray { get { return barsArray.ToArray(); } }
		public Bars Bars { get { return barsArray.Count > 0 ? barsArray[BarsInProgress] : null; } }
		public int BarsInProgress { get; private set; }
		public int[] CurrentBars { get; private set; }
		public int CurrentBar { get { return CurrentBars[BarsInProgress]; } }
		public int Count { get { return barsArray[0].Count; } }
		public bool Historical { get; private set; }
		public bool FirstTickOfBar { get; private set; }
		/// <summary>NinjaTrader sets it while it finds which object the mouse points at; this chart paints only.</summary>
		public bool InHitTest { get { return false; } }

		public int FirstBarIndexPainted { get { return ChartControl.FirstBarPainted; } }
		public int LastBarIndexPainted { get { return ChartControl.LastBarPainted; } }
		public int LastVisibleBar { get { return ChartControl.LastBarPainted; } }

		public Plot[] Plots { get; private set; }
		public DataSeries[] Values { get; private set; }
		public ColorSeries[] PlotColors { get; private set; }
		public Line[] Lines { get; private set; }
		/// <summary>Colours of the candles, by bars ago; Color.Transparent hides a candle.</summary>
		public ColorSeries BarColorSeries { get; private set; }
		public ColorSeries CandleOutlineColorSeries { get; private set; }

		public PriceSeries Open { get; private set; }
		public PriceSeries High { get; private set; }
		public PriceSeries Low { get; private set; }
		public PriceSeries Close { get; private set; }
		public PriceSeries Typical { get; private set; }
		public PriceSeries Volume { get; private set; }
		public TimeSeries Time { get; private set; }
		#endregion

		#region lifecycle, overridden by indicators
		protected virtual void Initialize() { }
		protected virtual void OnStartUp() { }
		protected virtual void OnBarUpdate() { }
		protected virtual void OnMarketData(MarketDataEventArgs e) { }
		protected virtual void OnTermination() { }

		/// <summary>Paints the lines, then the plots' values over the bars on the chart: lines, or areas down to zero.</summary>
		public virtual void Plot(Graphics graphics, Rectangle bounds, double min, double max)
		{
			foreach (Line line in Lines)
			{
				int y = ChartControl.GetYByValue(this, line.Value);
				graphics.DrawLine(line.Pen, bounds.Left, y, bounds.Right, y);
			}
			for (int i = 0; i < Plots.Length; i++)
			{
				PointF? last = null;
				for (int bar = FirstBarIndexPainted; bar <= LastBarIndexPainted; bar++)
				{
					if (!Values[i].IsSetAt(bar)) { last = null; continue; }
					PointF point = new PointF(ChartControl.GetXByBarIdx(BarsArray[0], bar), ChartControl.GetYByValue(this, Values[i].Get(bar)));
					using (Pen pen = (Pen)Plots[i].Pen.Clone())
					{
						if (PlotColors[i].IsSetAt(bar)) pen.Color = PlotColors[i].GetAt(bar);
						if (Plots[i].PlotStyle == PlotStyle.Area)
						{
							float zero = ChartControl.GetYByValue(this, 0);
							using (Brush brush = new SolidBrush(pen.Color))
								graphics.FillRectangle(brush, point.X - ChartControl.BarSpace / 2f, Math.Min(zero, point.Y), ChartControl.BarSpace, Math.Abs(zero - point.Y));
						}
						else if (last.HasValue)
							graphics.DrawLine(pen, last.Value, point);
					}
					last = point;
				}
			}
		}

		/// <summary>The range of the plotted values over the bars on the chart.</summary>
		public virtual void GetMinMaxValues(ChartControl chartControl, ref double min, ref double max)
		{
			for (int i = 0; i < Values.Length; i++)
				for (int bar = chartControl.FirstBarPainted; bar <= chartControl.LastBarPainted; bar++)
					if (Values[i].IsSetAt(bar))
					{
						min = Math.Min(min, Values[i].Get(bar));
						max = Math.Max(max, Values[i].Get(bar));
					}
		}
		#endregion

		#region services for indicators
		protected void Add(Plot plot)
		{
			Plots = Append(Plots, plot);
			Values = Append(Values, new DataSeries(this));
			PlotColors = Append(PlotColors, new ColorSeries(() => CurrentBars[0]));
		}

		protected void Add(Line line)
		{
			Lines = Append(Lines, line);
		}

		/// <summary>Adds a data series of the instrument, built from its ticks in the primary bars' session.</summary>
		protected void Add(string instrumentName, PeriodType periodType, int period)
		{
			Bars primary = barsArray[0];
			Bars bars = new Bars(Instrument.GetInstrument(instrumentName), new Period(periodType, period, MarketDataType.Last), primary.Session);
			foreach (MarketTick tick in bars.Instrument.Ticks) bars.Add(tick);
			barsArray.Add(bars);
		}

		protected void Print(string message)
		{
			Console.WriteLine(message);
		}

		protected void Log(string message, LogLevel level)
		{
			Console.WriteLine(level + ": " + message);
		}

		/// <summary>Shows the alert on standard output, unless the same id alerted less than rearmSeconds ago.</summary>
		protected void Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, Color backColor, Color foreColor)
		{
			DateTime armed;
			if (alertsArmed.TryGetValue(id, out armed) && DateTime.Now < armed) return;
			alertsArmed[id] = DateTime.Now.AddSeconds(rearmSeconds);
			Console.WriteLine("Alert " + priority + " [" + Name + "] " + message + (string.IsNullOrEmpty(soundLocation) ? "" : " (" + soundLocation + ")"));
		}

		protected void ResetAlert(string id)
		{
			alertsArmed.Remove(id);
		}

		/// <summary>Runs the callback as NinjaTrader runs its own events: with the given series in progress.</summary>
		protected void TriggerCustomEvent(CustomEvent customEvent, int barsInProgress, object state)
		{
			int saved = BarsInProgress;
			BarsInProgress = barsInProgress;
			try { customEvent(state); }
			finally { BarsInProgress = saved; }
		}

		/// <summary>NinjaTrader clears its output window; here output goes to standard output, which is not cleared.</summary>
		protected void ClearOutputWindow() { }

		static T[] Append<T>(T[] items, T item)
		{
			T[] result = new T[items.Length + 1];
			items.CopyTo(result, 0);
			result[items.Length] = item;
			return result;
		}
		#endregion

		#region the host's calls
		/// <summary>Attaches the indicator to the chart's bars and runs Initialize.</summary>
		public void SetUp(Bars bars, ChartControl chartControl)
		{
			Instrument = bars.Instrument;
			ChartControl = chartControl;
			barsArray.Add(bars);
			Initialize();
			CurrentBars = new int[barsArray.Count];
		}

		public void StartUp()
		{
			Historical = true;
			OnStartUp();
		}

		/// <summary>OnBarUpdate for every historical bar of every series in time order.</summary>
		public void RunHistory()
		{
			FirstTickOfBar = true;
			for (int s = 0; s < barsArray.Count; s++) CurrentBars[s] = -1;
			while (true)
			{
				int next = -1;
				for (int s = 0; s < barsArray.Count; s++)
				{
					int bar = CurrentBars[s] + 1;
					if (bar < barsArray[s].Count && (next < 0 || barsArray[s].GetTime(bar) < barsArray[next].GetTime(CurrentBars[next] + 1)))
						next = s;
				}
				if (next < 0) break;
				Process(next, CurrentBars[next] + 1);
			}
			foreach (Bars bars in barsArray) seenCounts.Add(bars.Count);
		}

		/// <summary>A live tick: the chart's bars already hold it; updates the added series, then OnMarketData and OnBarUpdate.</summary>
		public void ProcessTick(MarketTick tick)
		{
			Historical = false;
			for (int s = 1; s < barsArray.Count; s++) barsArray[s].Add(tick);
			OnMarketData(new MarketDataEventArgs(MarketDataType.Ask, tick.Ask, 0, tick.Time));
			OnMarketData(new MarketDataEventArgs(MarketDataType.Bid, tick.Bid, 0, tick.Time));
			OnMarketData(new MarketDataEventArgs(MarketDataType.Last, tick.Price, tick.Volume, tick.Time));
			for (int s = 0; s < barsArray.Count; s++)
			{
				// a trade can complete a volume bar and open the next ones: each bar it went into is updated in turn
				int count = barsArray[s].Count, seen = seenCounts[s];
				seenCounts[s] = count;
				for (int bar = barsArray[s].FirstBarOfTick; bar < count; bar++)
				{
					FirstTickOfBar = bar >= seen;
					if (!CalculateOnBarClose) Process(s, bar);
					else if (FirstTickOfBar && bar > 0) Process(s, bar - 1);
				}
			}
		}

		public void Terminate()
		{
			OnTermination();
		}

		void Process(int series, int bar)
		{
			BarsInProgress = series;
			CurrentBars[series] = bar;
			barsArray[series].CurrentBar = bar;
			OnBarUpdate();
		}
		#endregion
	}

	public delegate void CustomEvent(object state);

	/// <summary>Open, High, Low, Close, Typical or Volume of the series in progress, indexed bars ago.</summary>
	public class PriceSeries
	{
		readonly Indicator owner;
		readonly Func<IBar, double> value;

		internal PriceSeries(Indicator owner, Func<IBar, double> value)
		{
			this.owner = owner;
			this.value = value;
		}

		public double this[int barsAgo] { get { return value(owner.Bars.Get(owner.Bars.CurrentBar - barsAgo)); } }
	}

	public class TimeSeries
	{
		readonly Indicator owner;

		internal TimeSeries(Indicator owner)
		{
			this.owner = owner;
		}

		public DateTime this[int barsAgo] { get { return owner.Bars.GetTime(owner.Bars.CurrentBar - barsAgo); } }
	}
}
