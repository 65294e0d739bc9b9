// Stand-in for NinjaTrader 7 (NinjaTrader.Data): sessions, bars built from an instrument's ticks, data series.
using System;
using System.Collections.Generic;
using System.Drawing;
using NinjaTrader.Cbi;

namespace NinjaTrader.Data
{
	public enum PeriodType { Tick = 0, Second, Minute, Day, Week, Month, Year, Volume, Range, Renko }

	public enum MarketDataType { Ask, Bid, Last }

	public enum MaximumBarsLookBack { TwoHundredFiftySix, Infinite }

	[AttributeUsage(AttributeTargets.Property)]
	public class GridCategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		public GridCategoryAttribute(string category) : base(category) { }
	}

	public class Period
	{
		public Period(PeriodType id, int value, MarketDataType marketDataType)
		{
			Id = id;
			Value = value;
			MarketDataType = marketDataType;
		}

		public PeriodType Id { get; private set; }
		public int Value { get; private set; }
		public MarketDataType MarketDataType { get; private set; }

		public override string ToString()
		{
			return Value + " " + Id;
		}
	}

	public class BarsType
	{
	}

	/// <summary>One trade as the host reads it from a tick file: time, price, volume and the best bid and ask at that moment.</summary>
	public class MarketTick
	{
		public DateTime Time;
		public double Price;
		public long Volume;
		public double Bid;
		public double Ask;
	}

	public class MarketDataEventArgs : EventArgs
	{
		public MarketDataEventArgs(MarketDataType marketDataType, double price, long volume, DateTime time)
		{
			MarketDataType = marketDataType;
			Price = price;
			Volume = volume;
			Time = time;
		}

		public MarketDataType MarketDataType { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }
		public DateTime Time { get; private set; }
	}

	public interface IBar
	{
		DateTime Time { get; }
		double Open { get; }
		double High { get; }
		double Low { get; }
		double Close { get; }
		long Volume { get; }
	}

	class Bar : IBar
	{
		public DateTime Time { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public long Volume { get; set; }
		public int TickCount;
		public DateTime SessionBegin, SessionEnd;
	}

	/// <summary>A trading-hours template: one session a weekday from Begin to End (past midnight when End is not after Begin).</summary>
	public class Session
	{
		readonly TimeSpan begin, end;

		public Session(string templateName, TimeSpan begin, TimeSpan end)
		{
			TemplateName = templateName;
			this.begin = begin;
			this.end = end;
		}

		public string TemplateName { get; private set; }
		public DateTime NextBeginTime { get; private set; }
		public DateTime NextEndTime { get; private set; }

		/// <summary>The session that holds the time or, outside trading hours, the next one.</summary>
		public void GetNextBeginEnd(DateTime time, out DateTime sessionBegin, out DateTime sessionEnd)
		{
			for (DateTime day = time.Date.AddDays(-1); ; day = day.AddDays(1))
			{
				if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
					continue;
				sessionBegin = day + begin;
				sessionEnd = day.AddDays(end > begin ? 0 : 1) + end;
				if (sessionEnd > time)
					return;
			}
		}

		public bool InSession(DateTime time, Period period, bool barTimeStamps, BarsType barsType)
		{
			DateTime sessionBegin, sessionEnd;
			GetNextBeginEnd(time, out sessionBegin, out sessionEnd);
			NextBeginTime = sessionBegin;
			NextEndTime = sessionEnd;
			return time >= sessionBegin;
		}
	}

	/// <summary>Bars of one period built from an instrument's ticks; a bar never spans two sessions.</summary>
	public class Bars
	{
		readonly List<Bar> bars = new List<Bar>();

		public Bars(Instrument instrument, Period period, Session session)
		{
			Instrument = instrument;
			Period = period;
			Session = session;
			BarsType = new BarsType();
		}

		public Instrument Instrument { get; private set; }
		public Period Period { get; private set; }
		public Session Session { get; private set; }
		public BarsType BarsType { get; private set; }
		public int Count { get { return bars.Count; } }

		/// <summary>The first bar that the last tick went into: a volume bar's trade can go on into the next bars.</summary>
		internal int FirstBarOfTick { get; private set; }

		/// <summary>The bar the indicator is processing now.</summary>
		public int CurrentBar { get; set; }

		public bool FirstBarOfSession { get { return IsFirstBarOfSession(CurrentBar); } }

		public bool LastBarOfSession
		{
			get
			{
				if (CurrentBar < 0 || CurrentBar >= bars.Count) return false;
				Bar bar = bars[CurrentBar];
				return CurrentBar + 1 < bars.Count ? bars[CurrentBar + 1].SessionBegin != bar.SessionBegin : bar.Time >= bar.SessionEnd;
			}
		}

		public bool IsFirstBarOfSession(int index)
		{
			return index == 0 || (index > 0 && index < bars.Count && bars[index - 1].SessionBegin != bars[index].SessionBegin);
		}

		public IBar Get(int index) { return bars[index]; }
		public double GetOpen(int index) { return bars[index].Open; }
		public double GetHigh(int index) { return bars[index].High; }
		public double GetLow(int index) { return bars[index].Low; }
		public double GetClose(int index) { return bars[index].Close; }
		public long GetVolume(int index) { return bars[index].Volume; }
		public DateTime GetTime(int index) { return bars[index].Time; }
		/// <summary>Bars are stamped with the time they end.</summary>
		public DateTime GetTimeEnd(int index) { return bars[index].Time; }
		public DateTime TimeLastBar { get { return bars.Count > 0 ? bars[bars.Count - 1].Time : DateTime.MinValue; } }
		public double LastPrice { get { return bars.Count > 0 ? bars[bars.Count - 1].Close : 0; } }

		/// <summary>The first bar stamped at or after the time, else the last bar.</summary>
		public int GetBar(DateTime time)
		{
			for (int i = 0; i < bars.Count; i++)
				if (bars[i].Time >= time) return i;
			return bars.Count - 1;
		}

		/// <summary>Builds bars of the period from the instrument's ticks of the days from one time to the other (NinjaTrader loads whole days).</summary>
		public static Bars GetBars(Instrument instrument, Period period, DateTime from, DateTime to, Session session, bool splitAdjusted, bool dividendAdjusted)
		{
			Bars result = new Bars(instrument, period, session);
			foreach (MarketTick tick in instrument.Ticks)
				if (tick.Time.Date >= from.Date && tick.Time.Date <= to.Date)
					result.Add(tick);
			// bars loaded up to the present day go on taking the live ticks
			if (instrument.Ticks.Count == 0 || to.Date >= instrument.Ticks[instrument.Ticks.Count - 1].Time.Date)
				instrument.KeepUpdated(result);
			return result;
		}

		/// <summary>
		/// Adds a tick to the last bar or opens a new one; true when a new bar was opened. A volume bar takes the trade
		/// up to its volume, the rest of the trade opens the next bars.
		/// </summary>
		public bool Add(MarketTick tick)
		{
			DateTime sessionBegin, sessionEnd;
			Session.GetNextBeginEnd(tick.Time, out sessionBegin, out sessionEnd);
			DateTime time = BarTime(tick.Time, sessionBegin, sessionEnd);
			bool opened = false;
			long volume = tick.Volume;
			FirstBarOfTick = -1;
			do
			{
				Bar last = bars.Count > 0 ? bars[bars.Count - 1] : null;
				if (last == null || last.SessionBegin != sessionBegin || IsComplete(last, tick, time))
				{
					last = new Bar { Open = tick.Price, High = tick.Price, Low = tick.Price, SessionBegin = sessionBegin, SessionEnd = sessionEnd };
					bars.Add(last);
					opened = true;
				}
				if (FirstBarOfTick < 0) FirstBarOfTick = bars.Count - 1;
				long part = Period.Id == PeriodType.Volume ? Math.Min(volume, Period.Value - last.Volume) : volume;
				last.Time = time;
				last.High = Math.Max(last.High, tick.Price);
				last.Low = Math.Min(last.Low, tick.Price);
				last.Close = tick.Price;
				last.Volume += part;
				last.TickCount++;
				volume -= part;
			}
			while (volume > 0);
			return opened;
		}

		DateTime BarTime(DateTime tickTime, DateTime sessionBegin, DateTime sessionEnd)
		{
			TimeSpan span;
			switch (Period.Id)
			{
				case PeriodType.Second: span = TimeSpan.FromSeconds(Period.Value); break;
				case PeriodType.Minute: span = TimeSpan.FromMinutes(Period.Value); break;
				case PeriodType.Day: case PeriodType.Week: case PeriodType.Month: case PeriodType.Year: return sessionEnd;
				default: return tickTime;
			}
			// a bar is stamped with its end: a tick at that very time opens the next bar
			long periods = Math.Max(1, (tickTime - sessionBegin).Ticks / span.Ticks + 1);
			DateTime end = sessionBegin.AddTicks(periods * span.Ticks);
			return end < sessionEnd ? end : sessionEnd;
		}

		bool IsComplete(Bar bar, MarketTick tick, DateTime time)
		{
			switch (Period.Id)
			{
				case PeriodType.Tick: return bar.TickCount >= Period.Value;
				case PeriodType.Volume: return bar.Volume >= Period.Value;
				case PeriodType.Range:
				case PeriodType.Renko:
					double range = Math.Max(bar.High, tick.Price) - Math.Min(bar.Low, tick.Price);
					return range > Period.Value * Instrument.MasterInstrument.TickSize + 1e-9;
				default: return time != bar.Time;
			}
		}
	}

	/// <summary>A series of values kept in step with the indicator's primary bars, indexed bars ago.</summary>
	public class DataSeries
	{
		readonly NinjaTrader.Indicator.Indicator owner;
		readonly List<double> values = new List<double>();
		readonly List<bool> isSet = new List<bool>();

		public DataSeries(NinjaTrader.Indicator.Indicator indicator)
		{
			owner = indicator;
		}

		int Index(int barsAgo) { return owner.CurrentBars[0] - barsAgo; }

		public double this[int barsAgo] { get { return Get(Index(barsAgo)); } }

		public int Count { get { return values.Count; } }

		/// <summary>The value at an absolute bar index; 0 where none was set.</summary>
		public double Get(int index)
		{
			return index >= 0 && index < values.Count ? values[index] : 0;
		}

		public void Set(double value) { Set(0, value); }

		public void Set(int barsAgo, double value)
		{
			int index = Index(barsAgo);
			if (index < 0) return;
			while (values.Count <= index) { values.Add(0); isSet.Add(false); }
			values[index] = value;
			isSet[index] = true;
		}

		internal bool IsSetAt(int index)
		{
			return index >= 0 && index < isSet.Count && isSet[index];
		}
	}

	/// <summary>Colours by bar, indexed bars ago from the current bar, or by bar index where there is no current bar.</summary>
	public class ColorSeries
	{
		readonly Func<int> currentBar;
		readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

		public ColorSeries(Func<int> currentBar)
		{
			this.currentBar = currentBar;
		}

		int Index(int barsAgo) { return currentBar == null ? barsAgo : currentBar() - barsAgo; }

		public Color this[int barsAgo]
		{
			get { return GetAt(Index(barsAgo)); }
			set { colors[Index(barsAgo)] = value; }
		}

		public void Set(int barsAgo, Color color) { this[barsAgo] = color; }

		public Color GetAt(int index)
		{
			Color color;
			return colors.TryGetValue(index, out color) ? color : Color.Empty;
		}

		public bool IsSetAt(int index) { return colors.ContainsKey(index); }
	}
}
