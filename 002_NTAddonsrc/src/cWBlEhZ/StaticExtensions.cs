/*
 * Static helpers for price profiles on NinjaTrader bars, plus tolerance-based price comparers, a
 * plain data holder and an enum type converter. A profile is a SortedList<double, long> that maps
 * a price level to an amount: AddVolume and AddTpo fill it, while GetPointOfControl, GetValueArea
 * and GetMedianPrice read it. EVACalculation picks which list is analysed: tpos for TPO, volumes
 * for Volume and VWAP. Key order comes from the list's comparer, so the same profile can be
 * ordered high-to-low or low-to-high. ClassifyTrade keeps its tick state in ref variables owned by
 * the caller, so successive calls must pass the same variables.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Management;
using System.Threading;
using NinjaTrader.Data;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

using uzLbxZ;
namespace cWBlEhZ
{
    public static class StaticExtensions
    {
        /// <summary>
        /// Start time of a bar. A bar that is not first in its session takes the previous bar's end
        /// time. Otherwise the period is subtracted from its own end: a 5-minute bar ending 09:35
        /// gives 09:30. Null bars or an index out of range return DateTime.MinValue.
        /// </summary>
        public static DateTime GetBarStartTime(Bars bars, int index) {
			if (bars != null && index >= 0 && index < bars.Count) {
                PeriodType periodtype = bars.Period.Id;
                int periodValue = bars.Period.Value;
                DateTime dateTime = bars.GetTimeEnd(index);
                // The Volume and Range branches below are reached only for a first-of-session bar
                // or index 0. They then use the previous bar's time, or midnight of the first
                // bar's date.
                if (!bars.IsFirstBarOfSession(index) && index != 0) dateTime = bars.GetTimeEnd(index - 1);
                else if (periodtype == PeriodType.Tick) dateTime = dateTime.AddSeconds(-1);
                else if (periodtype == PeriodType.Second) dateTime = dateTime.AddSeconds(-periodValue);
                else if (periodtype == PeriodType.Minute) dateTime = dateTime.AddMinutes(-periodValue);
                else if (periodtype == PeriodType.Day) dateTime = dateTime.AddDays(-periodValue);
                else if (periodtype == PeriodType.Month) dateTime = dateTime.AddMonths(-periodValue);
                else if (periodtype == PeriodType.Year) dateTime = dateTime.AddYears(-periodValue);
                else if (periodtype == PeriodType.Volume) dateTime = index > 0 ? bars.GetTime(index - 1) : bars.GetTime(0).Date;
                else if (periodtype == PeriodType.Range) dateTime = index > 0 ? bars.GetTime(index - 1) : bars.GetTime(0).Date;
                return dateTime;
            }
            return DateTime.MinValue;
        }
        public static DateTime GetFirstBarStartTime(Bars bars) {
            return StaticExtensions.GetBarStartTime(bars, 0);
        }
        /// <summary>
        /// Requests bars for the same instrument and session with a new period on Last data.
        /// Returns null when bars is null or from is after to.
        /// </summary>
        public static Bars LoadBars(Bars bars, PeriodType periodType, int periodValue, DateTime from, DateTime to) {
			if (bars != null && from <= to)
			{
				Bars loaded = Bars.GetBars(bars.Instrument, new Period(periodType, periodValue, MarketDataType.Last), from, to, bars.Session, false, false);
				// Blocks the calling thread for 100 ms before returning the loaded bars.
				Thread.Sleep(100);
				return loaded;
            }
            return null;
        }
        public static double Midpoint(double first, double second) {
            // Average of the two values, made non-negative by Math.Abs: (101, 103) gives 102, and
            // (-3, 1) gives 1.
            return Math.Abs((first + second) * 0.5);
        }
        /// <summary>
        /// Returns [total, sum below price, sum above price]. Side is decided by instrument.Compare
        /// after rounding price, so a level equal to price counts only in the total. Null inputs or
        /// a price of zero or less return null.
        /// </summary>
        public static long[] SumAroundPrice(VPProfileBars instrument, SortedList<double, long> profile, double price)
		{
			if (instrument != null && profile != null && price > 0.0)
			{
				long[] sums = new long[3];
				price = instrument.Round(price);
				foreach (double level in profile.Keys)
				{
					sums[0] += profile[level];
					int comparison = instrument.Compare(level, price);
					if (comparison < 0)
					{
						sums[1] += profile[level];
					}
					if (comparison > 0)
					{
						sums[2] += profile[level];
					}
				}
				return sums;
			}
			return null;
		}
        /// <summary>
        /// Point of control: the level with the largest amount, or the volume-weighted average
        /// price for VWAP. Returns 0.0 for null input, an empty profile or an unknown calculation.
        /// </summary>
        public static double GetPointOfControl(VPProfileBars instrument, EVACalculation calculation, SortedList<double, long> volumes, SortedList<double, long> tpos)
        {
            if (instrument == null)
            {
                return 0.0;
            }
            SortedList<double, long> profile = null;
            if (calculation == EVACalculation.TPO)
            {
                profile = tpos;
            }
            else if (calculation == EVACalculation.Volume || calculation == EVACalculation.VWAP)
            {
                profile = volumes;
            }
            if (profile != null && profile.Count != 0)
            {
                IList<double> keys = profile.Keys;
                if (keys == null)
                {
                    return 0.0;
                }
                if (calculation == EVACalculation.VWAP)
                {
                    long total = 0L;
                    double weighted = 0.0;
                    foreach (double key in keys)
                    {
                        double level = key;
                        total += profile[level];
                        weighted += profile[level] * level;
                    }
                    // Sum of level times volume divided by total volume. For example, 10 at 100
                    // and 30 at 102 gives (1000 + 3060) / 40 = 101.5.
                    return weighted / total;
                }
                double lastKey = keys[keys.Count - 1];
                double firstKey = keys[0];
                // This branch runs only when the first key is at least the last, which is the
                // high-to-low order that DescendingPriceComparer gives. Otherwise the method
                // returns 0.0.
                if (lastKey >= 0.0 && firstKey >= 0.0 && lastKey <= firstKey)
                {
                    // Middle of the profile's price range, rounded to the instrument's tick
                    // digits; ties between peak levels are judged by distance from it.
                    double middle = Math.Round(Midpoint(lastKey, firstKey), instrument.TickDigits);
                    long maxValue = 0L;
                    List<double[]> list = new List<double[]>();
                    foreach (double key2 in keys)
                    {
                        double level = key2;
                        long value = profile[level];
                        // Finding a new maximum discards earlier candidates, so list ends up
                        // holding every level that equals the peak, each paired with its distance
                        // from middle.
                        if (value > maxValue)
                        {
                            maxValue = value;
                            list.Clear();
                        }
                        if (value == maxValue)
                        {
                            list.Add(new double[] { level, Math.Abs(middle - level) });
                        }
                    }
                    // Empty only when every amount is negative, since maxValue starts at zero.
                    if (list.Count == 0)
                    {
                        return 0.0;
                    }
                    if (list.Count == 1)
                    {
                        return list[0][0];
                    }
                    list.Sort((double[] first, double[] second) => first[1].CompareTo(second[1]));
                    // A single nearest peak wins outright. When two peaks are equally near, only
                    // those two are kept and they are sorted by price, lowest first.
                    if (list[0][1] < list[1][1])
                    {
                        return list[0][0];
                    }
                    list.RemoveRange(2, list.Count - 2);
                    list.Sort((double[] first, double[] second) => first[0].CompareTo(second[0]));
                    // The tie is broken by TPO weight around middle. Example: peaks at 101 and
                    // 103, middle 102, 40 TPOs below and 30 above: the lower price 101 is
                    // returned. Equal sums or no tpos give the lower price.
                    if (tpos != null)
                    {
                        long[] array = SumAroundPrice(instrument, tpos, middle);
                        if (array != null && array[1] != array[2])
                        {
                            return list[(array[1] > array[2]) ? 0 : 1][0];
                        }
                    }
                    return list[0][0];
                }
                return 0.0;
            }
            return 0.0;
        }
        /// <summary>
        /// Value area grown outward from price. Returns [innerLow, innerHigh, outerLow, outerHigh].
        /// Null is returned when the profile is empty, its total is zero, or the rounded price lies
        /// outside the profile's range.
        /// </summary>
        public static double[] GetValueArea(VPProfileBars instrument, EVACalculation calculation, int innerPercent, int outerPercent, EVAAlgorithm algorithm, double price, SortedList<double, long> volumes, SortedList<double, long> tpos) {
            if (instrument == null) return null;
            SortedList<double, long> profile = null;
            if (calculation == EVACalculation.TPO) profile = tpos;
            else if ((calculation == EVACalculation.Volume) || (calculation == EVACalculation.VWAP)) profile = volumes;
            if (profile != null && profile.Count != 0) {
                IList<double> list = profile.Keys; if (list == null) return null;
                long total = 0L; double low = double.MaxValue; double high = double.MinValue;
                foreach (double key in list) {
                    double level = key; total += profile[level]; low = Math.Min(low, level); high = Math.Max(high, level);
                } price = instrument.Round(price);
                if (total != 0 && price >= low && price <= high) {
                    double[] array = new double[] { price, price, price, price };
                    // Targets are rounded up: a total of 1000 with innerPercent 70 needs at least
                    // 700 inside the area.
                    double innerTarget = Math.Ceiling(total * (innerPercent / 100.0));
                    double outerTarget = Math.Ceiling(total * (outerPercent / 100.0));
                    bool innerDone = false; bool outerDone = false;
                    double areaHigh = price; double areaLow = areaHigh; long areaVolume = profile[price];
                    int upSteps = 0; int downSteps = 0;
                    // At most one extension per profile level, so the loop always ends even if a
                    // target is never reached.
                    int count = profile.Count; 
					for (int i = 0; i < count; i++)
                    {
                        int upScanned = 0; int downScanned = 0;
                        long upVolume=0L; long downVolume=0L;
                        double nextUp = instrument.Round(areaHigh + instrument.TickSize); double nextDown = instrument.Round(areaLow - instrument.TickSize);
                        // Each side scans outward past zero-amount levels until it finds a
                        // non-zero level or leaves the range. upScanned and downScanned count how
                        // many levels were read.
                        while (nextUp <= high)
                        {
                            if (upVolume != 0L) break;
                            upVolume = profile[nextUp]; upScanned++;
                            if (upVolume == 0L) nextUp += instrument.TickSize;
                        }
                        while (nextDown >= low)
                        {
                            if (downVolume != 0L) break;
                            downVolume = profile[nextDown]; downScanned++;
                            if (downVolume == 0L) nextDown -= instrument.TickSize;
                        }
                        // Clamps the candidates to the range, so a side that ran out stays at the
                        // profile edge.
                        nextDown = Math.Max(nextDown, low); nextUp = Math.Min(nextUp, high);
                        if (algorithm == EVAAlgorithm.Balanced)
                        {
                            // Balanced extends whichever side has taken fewer scanned steps, and a
                            // side pinned at its edge forces growth the other way. With equal
                            // steps the larger amount wins, and ties go up.
                            if (upSteps < downSteps || instrument.IsEqualTo(areaLow, low))
                            {
                                areaVolume += upVolume; areaHigh = nextUp; upSteps += upScanned;
                                continue;
                            }
                            if (downSteps < upSteps || instrument.IsEqualTo(areaHigh, high))
                            {
                                areaVolume += downVolume; areaLow = nextDown; downSteps += downScanned;
                                continue;
                            }
                            if(downVolume > upVolume)
							{
								areaVolume += downVolume;
								areaLow = nextDown;
								downSteps += downScanned;
							}
							else
							{
								areaVolume += upVolume;
								areaHigh = nextUp;
								upSteps += upScanned;
							}
                        }
                        else if (algorithm == EVAAlgorithm.Greedy) {
                            // Greedy ignores step counts and adds the side with the larger amount;
                            // ties go up.
                            if(downVolume > upVolume)
							{
								areaVolume += downVolume;
								areaLow = nextDown;
							}
							else
							{
								areaVolume += upVolume;
								areaHigh = nextUp;
							}
                        }
                        // Inner and outer bounds both track the growing area until each target is
                        // met. After that they freeze, so the outer area always contains the inner
                        // one.
                        if (!innerDone && areaHigh > 0.0) { array[0] = areaLow; array[1] = areaHigh; innerDone = (areaVolume >= innerTarget); }
                        if (!outerDone && areaHigh > 0.0) { array[2] = areaLow; array[3] = areaHigh; outerDone = (areaVolume >= outerTarget); }
                        if (innerDone && outerDone) break;
                    } return array;
                } return null;
            } return null;
        }
		/// <summary>
		/// Median level: the first level in key order where the running sum reaches half the total.
		/// For example, 10, 30 and 20 give a total of 60 and a half of 30; the running sum goes 10,
		/// 40, so the second level is returned. VWAP weights each level by price.
		/// </summary>
		public static double GetMedianPrice(VPProfileBars instrument, EVACalculation calculation, SortedList<double, long> volumes, SortedList<double, long> tpos)
		{
			if (instrument == null)
			{
				return 0.0;
			}
			SortedList<double, long> profile = null;
			if (calculation == EVACalculation.TPO)
			{
				profile = tpos;
			}
			else if (calculation == EVACalculation.Volume || calculation == EVACalculation.VWAP)
			{
				profile = volumes;
			}
			if (profile != null && profile.Count != 0)
			{
				IList<double> keys = profile.Keys;
				if (keys == null)
				{
					return 0.0;
				}
				if (calculation == EVACalculation.VWAP)
				{
					double weightedTotal = 0.0;
					foreach (double level in keys)
					{
						weightedTotal += profile[level] * level;
					}
					double weightedHalf = weightedTotal * 0.5;
					double weightedSum = 0.0;
					foreach (double level in keys)
					{
						weightedSum += profile[level] * level;
						if (weightedSum >= weightedHalf)
						{
							return level;
						}
					}
					return 0.0;
				}
				long total = 0L;
				foreach (double level in keys)
				{
					total += profile[level];
				}
				double half = total * 0.5;
				double sum = 0.0;
				foreach (double level in keys)
				{
					sum += profile[level];
					if (sum >= half)
					{
						return level;
					}
				}
				return 0.0;
			}
			return 0.0;
		}
        /// <summary>
        /// Adds one bar's volume to a profile. First every tick level from low to high is ensured
        /// to exist with zero. Then, depending on VolumeType, volume is placed at the close or
        /// spread across the levels. Any other type only adds the empty levels.
        /// </summary>
        public static void AddVolume(ProfileSettings settings, VPProfileBars instrument, SortedList<double, long> profile, double low, double high, double close, long volume) {
			if (settings != null && instrument != null && profile != null) {
				try {
                    int levels = 0;
                    double level = instrument.Round(low);
					// The half-tick margin keeps high itself inside the loop despite
					// floating-point rounding; levels counts how many tick levels were visited.
					while (level <= high + 0.5 * instrument.TickSize)
					{
						if (!profile.ContainsKey(level))
						{
							profile.Add(level, 0L);
						}
						level = instrument.Round(level + instrument.TickSize);
						levels++;
					}
					switch (settings.VolumeType)
					{
					case EVolumeType.VOC:
						level = instrument.Round(close);
						if (!profile.ContainsKey(level))
						{
							profile.Add(level, 0L);
						}
						profile[level] += volume;
						break;
					case EVolumeType.VWTPO:
					{
						double first = instrument.Round(low);
						double last = instrument.Round(high);
						// Even split with the remainder on the last level. Volume 10 over 3 levels
						// gives shares of 3, 3 and 4. When volume is no more than the number of
						// levels, each level gets 1 instead.
						int steps = (int)Math.Round((last - first) / instrument.TickSize + 1.0, 0);
						long share = (long)(volume / (double)steps);
						long lastShare = volume - share * (steps - 1);
						if (volume <= levels)
						{
							share = 1L;
							lastShare = 1L;
						}
						level = first;
						int step = 0;
						while (level <= last + 0.5 * instrument.TickSize)
						{
							profile[level] += ((step == steps - 1) ? lastShare : share);
							level = instrument.Round(level + instrument.TickSize);
							step++;
						}
						break;
					}
					}
				}
				catch (Exception)
				{
				}
            }
        }
        /// <summary>
        /// Counts one TPO for each tick level from low to high, creating missing levels. Exceptions
        /// are discarded in the same way as in AddVolume.
        /// </summary>
        public static void AddTpo(VPProfileBars instrument, SortedList<double, long> profile, double low, double high)
        {
			if (instrument != null && profile != null)
			{
				try
				{
					double level = instrument.Round(low);
					while (level <= high + 0.5 * instrument.TickSize)
					{
						if (!profile.ContainsKey(level))
						{
							profile.Add(level, 0L);
						}
						profile[level] += 1L;
						level = instrument.Round(level + instrument.TickSize);
					}
				}
				catch (Exception)
				{
				}
			}
        }
        /// <summary>
        /// Classifies a trade as 0 (down side), 1 (up side) or 2 (unclassified). An unchanged price
        /// keeps the previous direction, so direction carries over zero ticks between calls.
        /// </summary>
        public static int ClassifyTrade(EDeltaCalculationMode mode, double price, double bid, double ask, ref double lastPrice, ref int direction)
		{
			if (price < lastPrice)
			{
				direction = -1;
			}
			if (price > lastPrice)
			{
				direction = 1;
			}
			lastPrice = price;
			// TicksCount and UpDownTick both classify by tick direction alone. Any other mode
			// except BidAsk falls through to 2.
			if (mode != EDeltaCalculationMode.BidAsk)
			{
				if (mode != EDeltaCalculationMode.TicksCount)
				{
					if (mode == EDeltaCalculationMode.UpDownTick)
					{
						if (direction == -1)
						{
							return 0;
						}
						if (direction == 1)
						{
							return 1;
						}
					}
				}
				else
				{
					if (direction == -1)
					{
						return 0;
					}
					if (direction == 1)
					{
						return 1;
					}
				}
			}
			else
			{
				// BidAsk classifies by price against the quote first: at or below bid gives 0, at
				// or above ask gives 1. A trade inside the spread falls back to tick direction.
				if (price <= bid)
				{
					return 0;
				}
				if (price >= ask)
				{
					return 1;
				}
				if (direction == -1)
				{
					return 0;
				}
				if (direction == 1)
				{
					return 1;
				}
			}
			return 2;
		}
        public static DateTime StartOfWeek(DateTime date)
		{
			return StaticExtensions.StartOfWeek(date, System.Globalization.CultureInfo.CurrentCulture);
		}
        /// <summary>
        /// Walks back one day at a time from the date, time of day dropped, to the culture's first
        /// day of week. For example, a Wednesday with Sunday first goes back three days.
        /// </summary>
        public static DateTime StartOfWeek(DateTime date, System.Globalization.CultureInfo culture)
		{
			DayOfWeek firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
			DateTime dateTime = date.Date;
			while (dateTime.DayOfWeek != firstDayOfWeek)
			{
				dateTime = dateTime.AddDays(-1.0);
			}
			return dateTime;
		}
        /// <summary>
        /// Compares two prices: 0 when they are closer than the tolerance, else -1 or 1 (used by the price comparers).
        /// </summary>
        public static int Compare(this double first, double second, double tolerance)
		{
			// With tolerance 1e-6, comparing 100.0000004 and 100 gives 0, so the two prices are
			// treated as the same level.
			double difference = first - second;
			if (Math.Abs(difference) < tolerance)
			{
				return 0;
			}
			return difference < 0.0 ? -1 : 1;
		}
    }
    /// <summary>
    /// Swaps the arguments of the tolerant compare, so the highest price sorts first.
    /// </summary>
    public class DescendingPriceComparer : IComparer<double>
    {
        private double tolerance; public DescendingPriceComparer() { tolerance = 1e-06; }
        /// <summary>
        /// Only a positive value replaces the tolerance.
        /// </summary>
        public DescendingPriceComparer(double value) { if (value > 0) tolerance = value; }
        public int Compare(double first, double second) { return second.Compare(first, tolerance); }
    }
	/// <summary>
	/// Tolerant comparer that sorts prices from lowest to highest; the default tolerance is 1e-6.
	/// </summary>
	public class AscendingPriceComparer : IComparer<double>
	{
		private double tolerance;

		public AscendingPriceComparer()
		{
			this.tolerance = 1E-06;
		}
		public AscendingPriceComparer(double value)
		{
			if (value > 0.0)
			{
				this.tolerance = value;
			}
		}
		public int Compare(double first, double second)
		{
			return first.Compare(second, this.tolerance);
		}
	}
	/// <summary>
	/// Plain data holder whose public fields default to MinValue, zero or false.
	/// </summary>
	public class ProfileEntry
	{
		public DateTime Time = DateTime.MinValue;

		public double Value1 = 0.0;

		public double Value2 = 0.0;

		public double Value3 = 0.0;

		public double Value4 = 0.0;

		public double Value5 = 0.0;

		public double Value6 = 0.0;

		public double Value7 = 0.0;

		public long Volume = 0L;

		public int Index = 0;

		public bool Flag1 = false;

		public bool Flag2 = false;

        public bool Flag3 = false;
	}
    /// <summary>
    /// Type converter that shows and accepts enum members by their DescriptionAttribute text and
    /// falls back to the member name.
    /// </summary>
    public class EnumDescriptionConverter : EnumConverter
    {
        protected Type enumType;
        /// <summary>
        /// Returns the member's DescriptionAttribute text, or its name when it has none.
        /// </summary>
        public static string GetDescription(Enum value) {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0) return attributes[0].Description; else return value.ToString();
        }
        public static string GetDescription(Type type, string name) {
            FieldInfo fi = type.GetField(name);
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0) return attributes[0].Description; else return name;
        }
        /// <summary>
        /// Matches description or field name against each field. A static enum field ignores the
        /// object passed to GetValue. When nothing matches, the input string is returned unchanged.
        /// </summary>
        public static object GetValueFromDescription(Type type, string description) {
            FieldInfo[] rgFields = type.GetFields();
            foreach (FieldInfo fi in rgFields) {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if ((attributes.Length > 0) && (attributes[0].Description == description)) return fi.GetValue(fi.Name);
                else if (fi.Name == description) return fi.GetValue(fi.Name);
            }
            return description;
        }
        public EnumDescriptionConverter(Type type)
			: base(type) {
            this.enumType = type;
        }
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
            if (destinationType == typeof(string))
            {
                // A string value is taken as a member name and turned into its description.
                string s = value as string;
                if (s != null) return EnumDescriptionConverter.GetDescription(this.enumType, s);
                else
                {
                    Enum e = value as Enum;
                    if (e != null) return GetDescription(e);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				return EnumDescriptionConverter.GetValueFromDescription(this.enumType, text);
			}
			Enum enumValue = value as Enum;
			// An enum passed in is turned into its description string, not an enum value.
			if (enumValue != null)
			{
				return GetDescription(enumValue);
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Limits an editor to the standard values, so no free text can be entered.
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList arrayList = new ArrayList();
			FieldInfo[] fields = this.enumType.GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fieldInfo = fields[i];
				DescriptionAttribute[] customAttributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
				// Only members that carry a DescriptionAttribute are offered as standard values.
				if (customAttributes.Length > 0)
				{
					arrayList.Add(fieldInfo.GetValue(fieldInfo.Name));
				}
			}
			return new StandardValuesCollection(arrayList);
		}
    }
}
