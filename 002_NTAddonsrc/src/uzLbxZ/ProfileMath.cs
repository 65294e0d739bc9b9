/*
 * Static helpers for building and analysing price profiles from NinjaTrader bars. AddTpo and
 * AddVolume add counts to tick-rounded price levels in a SortedList. GetPointOfControl,
 * GetValueAreas and GetMedianPrice then read a profile's PrimaryLevels for TPO, or its
 * SecondaryLevels for Volume and VWAP. The point of control is passed into GetValueAreas, which
 * widens a range outward from it tick by tick. Other helpers estimate bar start times, load bars,
 * classify trades by side and find the start of a week; price rounding and comparison go through
 * the VPProfileBars helper.
 */
namespace uzLbxZ
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using NinjaTrader.Cbi;
	using NinjaTrader.Data;
	using System.Threading;
	using uhzeuky;

	public static class ProfileMath
	{
		public static DateTime GetBarStartTime(Bars bars, int index)
		{
			if (bars != null && index >= 0 && index < bars.Count)
			{
				var periodType = bars.Period.Id;
				var periodValue = bars.Period.Value;
				var result = bars.GetTimeEnd(index);
				// A bar that is neither index 0 nor the first of its session starts at the
				// previous bar's end time. Otherwise the period length is subtracted from its own
				// end time; for example, a 5-minute session-opening bar ending 09:35 starts at
				// 09:30.
				if (!bars.IsFirstBarOfSession(index) && index != 0)
				{
					result = bars.GetTimeEnd(index - 1);
				}
				else if (periodType == PeriodType.Tick)
				{
					// Tick bars have no fixed length, so one second is subtracted as an estimate.
					result = result.AddSeconds(-1.0);
				}
				else if (periodType == PeriodType.Second)
				{
					result = result.AddSeconds(-periodValue);
				}
				else if (periodType == PeriodType.Minute)
				{
					result = result.AddMinutes(-periodValue);
				}
				else if (periodType == PeriodType.Day)
				{
					result = result.AddDays(-periodValue);
				}
				else if (periodType == PeriodType.Month)
				{
					result = result.AddMonths(-periodValue);
				}
				else if (periodType == PeriodType.Year)
				{
					result = result.AddYears(-periodValue);
				}
				else if (periodType == PeriodType.Volume)
				{
					// For session-opening Volume and Range bars, index 0 uses midnight of the
					// first bar's date and later indexes use the previous bar's time.
					result = index <= 0 ? bars.GetTime(0).Date : bars.GetTime(index - 1);
				}
				else if (periodType == PeriodType.Range)
				{
					result = index <= 0 ? bars.GetTime(0).Date : bars.GetTime(index - 1);
				}
				return result;
			}
			return DateTime.MinValue;
		}

		public static DateTime GetFirstBarStartTime(Bars bars)
		{
			return GetBarStartTime(bars, 0);
		}

		public static Bars LoadBars(Bars bars, PeriodType periodType, int periodValue, DateTime fromTime, DateTime toTime)
		{
			if (bars != null && fromTime <= toTime)
			{
				var result = Bars.GetBars(bars.Instrument, new Period(periodType, periodValue, MarketDataType.Last), fromTime, toTime, bars.Session, false, false);
				Thread.Sleep(100);
				return result;
			}
			return null;
		}

		public static double GetMidpoint(double low, double high)
		{
			return Math.Abs((low + high) * 0.5);
		}

		/// <summary>
		/// Returns [total, count below price, count above price]; the level equal to price adds
		/// only to the total. For example, {10:3, 11:5, 12:2} at price 11 gives [10, 3, 2].
		/// </summary>
		public static long[] CountAroundPrice(cWBlEhZ.VPProfileBars tickHelper, SortedList<double, long> counts, double price)
		{
			if (tickHelper != null && counts != null && price > 0.0)
			{
				var result = new long[3];
				price = tickHelper.Round(price);
				double level;
				foreach (double key in counts.Keys)
				{
					level = key;
					result[0] += counts[level];
					int comparison = tickHelper.Compare(level, price);
					if (comparison < 0)
					{
						result[1] += counts[level];
					}
					if (comparison > 0)
					{
						result[2] += counts[level];
					}
				}
				return result;
			}
			return null;
		}

		public static double GetPointOfControl(cWBlEhZ.VPProfileBars tickHelper, EVACalculation calculation, Profiles.PriceProfile profile)
		{
			if (tickHelper != null && profile != null && profile.Low >= 0.0 && profile.High >= 0.0 && profile.Low <= profile.High)
			{
				SortedList<double, long> counts = null;
				// Calculation modes other than TPO, Volume and VWAP leave counts null, so the
				// method returns 0.
				if (calculation == EVACalculation.TPO)
				{
					counts = profile.PrimaryLevels;
				}
				else if (calculation == EVACalculation.Volume || calculation == EVACalculation.VWAP)
				{
					counts = profile.SecondaryLevels;
				}
				if (counts == null || counts.Count == 0)
				{
					return 0.0;
				}
				var prices = counts.Keys;
				if (prices == null)
				{
					return 0.0;
				}
				if (calculation == EVACalculation.VWAP)
				{
					long totalVolume = 0L;
					double weightedSum = 0.0;
					foreach (double price in prices)
					{
						totalVolume += counts[price];
						weightedSum += counts[price] * price;
					}
					// VWAP returns the volume-weighted average price, not a level; for example,
					// {10:1, 12:3} gives (10 + 36) / 4 = 11.5. If every count is zero, 0/0 gives
					// NaN.
					return weightedSum / totalVolume;
				}
				var middle = Math.Round(GetMidpoint(profile.Low, profile.High), tickHelper.TickDigits);
				long maxCount = 0L;
				var candidates = new List<double[]>();
				// Collects every level tied for the highest count, each with its distance from the
				// rounded profile midpoint; a new maximum discards earlier candidates.
				foreach (double price in prices)
				{
					var count = counts[price];
					if (count > maxCount)
					{
						maxCount = count;
						candidates.Clear();
					}
					if (count == maxCount)
					{
						candidates.Add(new double[]
						{
							price,
							Math.Abs(middle - price)
						});
					}
				}
				if (candidates.Count == 0)
				{
					return 0.0;
				}
				if (candidates.Count == 1)
				{
					return candidates[0][0];
				}
				candidates.Sort((double[] first, double[] second) => first[1].CompareTo(second[1]));
				// A single closest level wins; if the two closest are equally far from the
				// midpoint, only those two are kept, sorted by price.
				if (candidates[0][1] < candidates[1][1])
				{
					return candidates[0][0];
				}
				candidates.RemoveRange(2, candidates.Count - 2);
				candidates.Sort((double[] first, double[] second) => first[0].CompareTo(second[0]));
				if (profile.PrimaryLevels != null)
				{
					var split = CountAroundPrice(tickHelper, profile.PrimaryLevels, middle);
					if (split != null && split[1] != split[2])
					{
						// The tie is broken by TPOs around the midpoint. More below picks the
						// lower level and more above picks the higher; for example, ties at 99 and
						// 101 with 7 below and 4 above give 99. An even split falls back to the
						// lower level.
						return candidates[(split[1] > split[2]) ? 0 : 1][0];
					}
				}
				return candidates[0][0];
			}
			return 0.0;
		}

		public static double[] GetValueAreas(cWBlEhZ.VPProfileBars tickHelper, EVACalculation calculation, int firstPercent, int secondPercent, EVAAlgorithm algorithm, double pointOfControl, Profiles.PriceProfile profile)
		{
			if (tickHelper != null && profile != null && profile.Low <= profile.High && pointOfControl >= profile.Low && pointOfControl <= profile.High)
			{
				SortedList<double, long> counts = null;
				if (calculation == EVACalculation.TPO)
				{
					counts = profile.PrimaryLevels;
				}
				else if (calculation == EVACalculation.Volume || calculation == EVACalculation.VWAP)
				{
					counts = profile.SecondaryLevels;
				}
				if (counts == null || counts.Count == 0)
				{
					return null;
				}
				var prices = counts.Keys;
				if (prices == null)
				{
					return null;
				}
				long volume = 0L;
				foreach (double price in prices)
				{
					volume += counts[price];
				}
				if (volume == 0L)
				{
					return null;
				}
				pointOfControl = tickHelper.Round(pointOfControl);
				var result = new double[]
				{
					pointOfControl,
					pointOfControl,
					pointOfControl,
					pointOfControl
				};
				// Targets are in count units; for example, a total of 1000 with 70 and 95 percent
				// gives 700 and 950.
				var firstTarget = Math.Ceiling(volume * (firstPercent / 100.0));
				var secondTarget = Math.Ceiling(volume * (secondPercent / 100.0));
				bool firstDone = false;
				bool secondDone = false;
				var high = pointOfControl;
				var low = high;
				// The running total starts with the POC level's own count, or 0 if that price is
				// not in the list.
				volume = (counts.ContainsKey(pointOfControl) ? counts[pointOfControl] : 0L);
				int upSteps = 0;
				int downSteps = 0;
				int iterations = 0;
				// Capping iterations at the number of levels ends the loop even when a target
				// cannot be reached.
				while (iterations < counts.Count && (!firstDone || !secondDone))
				{
					iterations++;
					int upCount = 0;
					int downCount = 0;
					long upVolume = 0L;
					long downVolume = 0L;
					double nextHigh = tickHelper.Round(high + tickHelper.TickSize);
					double nextLow = tickHelper.Round(low - tickHelper.TickSize);
					// Steps upward past missing or zero-count levels until a level with volume is
					// found or the profile high is passed; upCount records the ticks stepped. The
					// loop below does the same downward.
					while (upVolume == 0L && nextHigh <= profile.High)
					{
						upVolume = 0L;
						counts.TryGetValue(nextHigh, out upVolume);
						upCount++;
						if (upVolume == 0L)
						{
							nextHigh = tickHelper.Round(nextHigh + tickHelper.TickSize);
						}
					}
					while (downVolume == 0L && nextLow >= profile.Low)
					{
						downVolume = 0L;
						counts.TryGetValue(nextLow, out downVolume);
						downCount++;
						if (downVolume == 0L)
						{
							nextLow = tickHelper.Round(nextLow - tickHelper.TickSize);
						}
					}
					// Clamping puts an exhausted side at the profile edge with zero volume.
					nextHigh = tickHelper.Round(Math.Min(nextHigh, profile.High));
					nextLow = tickHelper.Round(Math.Max(nextLow, profile.Low));
					// Greedy extends toward the larger next volume, with ties going up; other
					// non-Balanced algorithms never move either edge. Balanced keeps the sides
					// even in ticks: when both are even and neither edge is reached, volume
					// decides; otherwise it extends the side that is behind.
					if (algorithm != EVAAlgorithm.Balanced)
					{
						if (algorithm == EVAAlgorithm.Greedy)
						{
							if (downVolume > upVolume)
							{
								volume += downVolume;
								low = nextLow;
							}
							else
							{
								volume += upVolume;
								high = nextHigh;
							}
						}
					}
					else if ((upSteps >= downSteps || tickHelper.IsEqualTo(high, profile.High)) && !tickHelper.IsEqualTo(low, profile.Low))
					{
						if (downSteps >= upSteps && !tickHelper.IsEqualTo(high, profile.High))
						{
							if (downVolume > upVolume)
							{
								volume += downVolume;
								low = nextLow;
								downSteps += downCount;
							}
							else
							{
								volume += upVolume;
								high = nextHigh;
								upSteps += upCount;
							}
						}
						else
						{
							volume += downVolume;
							low = nextLow;
							downSteps += downCount;
							// This catch-up step skips recording bounds and testing targets, but
							// it still uses up one iteration.
							if (!tickHelper.IsEqualTo(high, profile.High)) continue;
						}
					}
					else
					{
						volume += upVolume;
						high = nextHigh;
						upSteps += upCount;
						if (!tickHelper.IsEqualTo(low, profile.Low)) continue;
					}
					if (!firstDone && high > 0.0)
					{
						result[0] = low;
						result[1] = high;
						// Both areas grow through the same expansion, and each freezes once the
						// total reaches its own target; for example, the first stops at 700 while
						// the second keeps widening to 950.
						firstDone = (volume >= firstTarget);
					}
					if (!secondDone && high > 0.0)
					{
						result[2] = low;
						result[3] = high;
						secondDone = (volume >= secondTarget);
					}
				}
				// Order is [first low, first high, second low, second high]; an unreached target
				// leaves the widest bounds recorded.
				return result;
			}
			return null;
		}

		public static double GetMedianPrice(cWBlEhZ.VPProfileBars tickHelper, EVACalculation calculation, Profiles.PriceProfile profile)
		{
			if (tickHelper != null && profile != null && profile.Low <= profile.High)
			{
				SortedList<double, long> counts = null;
				if (calculation == EVACalculation.TPO)
				{
					counts = profile.PrimaryLevels;
				}
				else if (calculation == EVACalculation.Volume || calculation == EVACalculation.VWAP)
				{
					counts = profile.SecondaryLevels;
				}
				if (counts == null || counts.Count == 0)
				{
					return 0.0;
				}
				var prices = counts.Keys;
				if (prices == null)
				{
					return 0.0;
				}
				// VWAP mode returns the first price where cumulative price × count reaches half
				// the weighted total. The other modes use plain counts; for example, {10:2, 11:1,
				// 12:3} has half 3, reached at 11.
				if (calculation == EVACalculation.VWAP)
				{
					double weightedTotal = 0.0;
					foreach (double price in prices)
					{
						weightedTotal += counts[price] * price;
					}
					var weightedHalf = weightedTotal * 0.5;
					var weightedSum = 0.0;
					foreach (double price in prices)
					{
						weightedSum += counts[price] * price;
						if (weightedSum >= weightedHalf)
						{
							return price;
						}
					}
					return 0.0;
				}
				long total = 0L;
				foreach (double price in prices)
				{
					total += counts[price];
				}
				var half = total * 0.5;
				var sum = 0.0;
				foreach (double price in prices)
				{
					sum += counts[price];
					if (sum >= half)
					{
						return price;
					}
				}
				return 0.0;
			}
			return 0.0;
		}

		public static void AddVolume(ProfileSettings settings, cWBlEhZ.VPProfileBars tickHelper, SortedList<double, long> counts, double low, double high, double close, long volume)
		{
			if (settings != null && tickHelper != null && counts != null)
			{
				try
				{
					// First ensures each tick level from low to high exists, counting them in
					// levels; the half-tick slack keeps the top level despite rounding error.
					var levels = 0;
					var price = tickHelper.Round(low);
					while (price <= high + tickHelper.TickSize * 0.5)
					{
						if (!counts.ContainsKey(price))
						{
							counts.Add(price, 0L);
						}
						price = tickHelper.Round(price + tickHelper.TickSize);
						levels++;
					}
					switch (settings.VolumeType)
					{
						// VOC puts the whole volume on the close level.
						case EVolumeType.VOC:
							price = tickHelper.Round(close);
							if (!counts.ContainsKey(price))
							{
								counts.Add(price, 0L);
							}
							counts[price] += volume;
							break;
						case EVolumeType.VWTPO:
							{
								var roundedLow = tickHelper.Round(low);
								var roundedHigh = tickHelper.Round(high);
								// For example, low 100.00 and high 100.50 with tick 0.25 give 3
								// levels; volume 10 gives share 3 and lastShare 4 on the top
								// level.
								var levelCount = (int)Math.Round((roundedHigh - roundedLow) / tickHelper.TickSize + 1.0, 0);
								var share = (long)(volume / (double)levelCount);
								var lastShare = volume - share * (levelCount - 1);
								// When volume does not exceed the number of levels, every level
								// gets 1, so the added total can exceed volume; for example, 2
								// across 3 levels adds 3.
								if (volume <= levels)
								{
									share = 1L;
									lastShare = 1L;
								}
								price = roundedLow;
								var index = 0;
								while (price <= roundedHigh + tickHelper.TickSize * 0.5)
								{
									counts[price] += (index == levelCount - 1) ? lastShare : share;
									price = tickHelper.Round(price + tickHelper.TickSize);
									index++;
								}
								break;
							}
					}
				}
				catch
				{
					// An exception leaves counts partly updated and returns without reporting it.
					return;
				}
			}
		}

		public static void AddTpo(cWBlEhZ.VPProfileBars tickHelper, SortedList<double, long> counts, double low, double high, double[] previousRange)
		{
			if (tickHelper != null && counts != null)
			{
				try
				{
					var price = tickHelper.Round(low);
					while (price <= high + tickHelper.TickSize * 0.5)
					{
						if (!counts.ContainsKey(price))
						{
							counts.Add(price, 0L);
						}
						// A bar adds one TPO to each of its levels only if it extends beyond
						// previousRange [low, high]; a bar inside it still creates missing levels
						// at zero.
						if (previousRange == null || (previousRange != null && (low < previousRange[0] || high > previousRange[1])))
						{
							counts[price] += 1L;
						}
						price = tickHelper.Round(price + tickHelper.TickSize);
					}
				}
				catch
				{
					return;
				}
			}
		}

		public static int ClassifyTick(EDeltaCalculationMode mode, double price, double bid, double ask, ref double lastPrice, ref int direction)
		{
			// An unchanged price keeps the last direction, so repeated trades at one price inherit
			// the previous tick's side.
			if (price < lastPrice)
			{
				direction = -1;
			}
			if (price > lastPrice)
			{
				direction = 1;
			}
			lastPrice = price;
			// Returns 0 for the down or bid side, 1 for the up or ask side, and 2 when
			// unclassified. In BidAsk mode, prices between bid and ask fall back to tick
			// direction.
			if (mode == EDeltaCalculationMode.BidAsk)
			{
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
			else if (mode == EDeltaCalculationMode.TicksCount)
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
			else if (mode == EDeltaCalculationMode.UpDownTick && direction != 0)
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
			return 2;
		}

		public static DateTime GetWeekStart(DateTime date)
		{
			var currentCulture = CultureInfo.CurrentCulture;
			return GetWeekStart(date, currentCulture);
		}

		public static DateTime GetWeekStart(DateTime date, CultureInfo culture)
		{
			var firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
			var day = date.Date;
			// Steps back one day at a time, at most six times, to the culture's first day of the
			// week and drops the time of day; for example, a Wednesday under a Sunday-start
			// culture gives the previous Sunday.
			while (day.DayOfWeek != firstDayOfWeek)
			{
				day = day.AddDays(-1.0);
			}
			return day;
		}
	}
}
