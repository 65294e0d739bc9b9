/*
 * Builds order-flow volume profiles tick by tick. AddTrade files each trade into a per-bar
 * profile, the session profile that bar belongs to, and an action bar. It also keeps session-wide
 * volume and trade counts per price, from which each bar's point of control and value area are
 * derived. StartSession opens a session when no session exists yet or the tick has Flag2 set;
 * before that, it extends the previous session over bars it still covers and finishes their value
 * areas while the old per-price counts are still in place. Cumulative delta and volume carry
 * across bars within a session and restart at each new session. Results are read back through
 * GetBar, GetSession and GetActionBar, and ticks whose bar index is older than the last one
 * accepted are ignored.
 */
using System;
using System.Collections.Generic;

namespace cWBlEhZ {
	/// <summary>
	/// Holds all state for one chart, so ticks must arrive in non-decreasing bar order to be
	/// applied.
	/// </summary>
	public class LegacyOrderFlowEngine {
		private uzLbxZ.ProfileSettings settings;
		private SessionTracker sessionTimes;
		private VPProfileBars indicator;
		private SessionProfile currentSession;
		private VolumeProfile currentBar;
		private BarProfile actionBar;
		/// <summary>
		/// Session-wide trade count and volume per price, the input to the point of control and
		/// value area; cleared at each new session and pre-filled with zero for every tick level of
		/// the session range.
		/// </summary>
		private SortedList<double, long> tradesByPrice;
		private SortedList<double, long> volumeByPrice;
		/// <summary>
		/// Direction and price state that ClassifyTrade carries between ticks by ref; reset at each
		/// session start.
		/// </summary>
		private int tickDirection;
		private double lastPrice;
		private DateTime lastTime = DateTime.MinValue;
		/// <summary>
		/// Highest bar index accepted so far; -1 lets the very first tick through.
		/// </summary>
		private int lastBarIndex = -1;
		private bool isRealtime = false;
		/// <summary>
		/// Volume of the current unbroken run of same-side trades, whose peak per side goes into
		/// the bar's DeltaRange.
		/// </summary>
		private long runVolume = 0L;
		private SortedList<int, VolumeProfile> bars = new SortedList<int, VolumeProfile>();
		private List<SessionProfile> sessions = new List<SessionProfile>();
		/// <summary>
		/// Side of the last buy or sell trade; 2 is the neutral side value and serves as "none
		/// yet".
		/// </summary>
		private int lastSide = 2;
		/// <summary>
		/// Running session totals: [0] cumulative delta (buy minus sell), [1] cumulative volume.
		/// </summary>
		private long[] cumulative = new long[2] { 0L, 0L };
		/// <summary>
		/// Snapshots taken when a bar opens (cumulative totals, session bar-delta extremes, session
		/// level-delta extremes), so each tick recomputes the bar's contribution from scratch
		/// instead of adding increments.
		/// </summary>
		private long[] cumulativeAtBarStart = new long[2] { 0L, 0L };
		private long[] barDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		private long[] priceDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		/// <summary>
		/// Leaves the dependencies null and the per-price maps unset, so StartSession returns null
		/// and AddTrade applies no tick.
		/// </summary>
		public LegacyOrderFlowEngine() {
			this.settings = null;
			this.sessionTimes = null;
			this.indicator = null;
			this.Reset();
		}
		/// <summary>
		/// Runs the default constructor first, then builds the per-price maps only when all three
		/// dependencies are present; otherwise the engine stays as inert as the default one.
		/// </summary>
		public LegacyOrderFlowEngine(uzLbxZ.ProfileSettings settings, VPProfileBars indicator, SessionTracker sessionTimes)
			: this() {
			this.settings = settings;
			this.indicator = indicator;
			this.sessionTimes = sessionTimes;
			if(((this.settings != null) && (this.indicator != null)) && (this.sessionTimes != null)) {
				// Price keys use DescendingPriceComparer given a tenth of a tick, like every other
				// price-keyed list here.
				this.tradesByPrice = new SortedList<double, long>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
				this.volumeByPrice = new SortedList<double, long>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
				this.Reset();
			}
		}
		/// <summary>
		/// Empties collections in place rather than replacing them and puts scalar state back to
		/// its starting values; settings, indicator and session source are kept.
		/// </summary>
		public void Reset() {
			if(this.bars != null) {
				this.bars.Clear();
			}
			if(this.sessions != null) {
				this.sessions.Clear();
			}
			if(this.tradesByPrice != null) {
				this.tradesByPrice.Clear();
			}
			if(this.volumeByPrice != null) {
				this.volumeByPrice.Clear();
			}
			this.currentBar = null;
			this.currentSession = null;
			this.actionBar = null;
			this.lastSide = 2;
			this.lastPrice = 0.0;
			this.tickDirection = 0;
			this.lastTime = DateTime.MinValue;
			this.lastBarIndex = -1;
			this.isRealtime = false;
			this.runVolume = 0L;
			this.cumulative = new long[2] { 0L, 0L };
			this.cumulativeAtBarStart = new long[2] { 0L, 0L };
			this.barDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
			this.priceDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		}
		/// <summary>
		/// Linear scan returning the first session whose FirstBar to LastBar range holds the bar,
		/// else -1; e.g. sessions 0 to 99 and 100 to 180 give 1 for bar 150 and -1 for bar 200.
		/// </summary>
		public int GetSessionIndex(int barIndex) {
			if(this.sessions != null && this.sessions.Count != 0) {
				for(int index = 0; index < this.sessions.Count; index++) {
					if(this.sessions[index].FirstBar <= barIndex && barIndex <= this.sessions[index].LastBar) {
						return index;
					}
				}
				return -1;
			}
			return -1;
		}
		public SessionProfile GetSession(int barIndex) {
			int index = this.GetSessionIndex(barIndex);
			if(index >= 0) {
				return this.sessions[index];
			}
			return null;
		}
		public BarProfile GetActionBar() {
			return this.actionBar;
		}
		/// <summary>
		/// Returns null for an index with no profile, since TryGetValue leaves the out value at its
		/// default.
		/// </summary>
		public VolumeProfile GetBar(int barIndex) {
			if(this.bars != null && this.bars.Count != 0) {
				VolumeProfile bar;
				this.bars.TryGetValue(barIndex, out bar);
				return bar;
			}
			return null;
		}
		public void AddTrade(ProfileEntry tick) {
			if(this.bars != null && this.sessions != null && tick != null) {
				if(tick.Index >= this.lastBarIndex) {
					// True only on the first tick with Flag3 clear after ticks with it set, or on
					// the very first tick; Flag3 clear marks the engine realtime.
					bool becameRealtime = (!this.isRealtime) && !tick.Flag3;
					this.isRealtime = !tick.Flag3;
					try {
						// A Flag3 tick with Flag1 set, or the switch to realtime, finalises the
						// value area of the last bar before this tick changes state; at
						// lastBarIndex -1 UpdateValueArea does nothing.
						if((tick.Flag3 && tick.Flag1) || becameRealtime) {
							this.UpdateValueArea(this.lastBarIndex);
						}
						if(this.sessions.Count == 0 || tick.Flag2) {
							this.currentSession = this.StartSession(tick.Index);
						}
						if(this.currentSession != null) {
							double low = tick.Value3;
							double high = tick.Value4;
							double price = 0.0;
							if(!this.bars.ContainsKey(tick.Index)) {
								// Bars skipped inside the same session get filler profiles, e.g.
								// last bar 10 and tick bar 13 fill 11 and 12. Fillers copy the
								// last bar's five price statistics only when that bar lies in this
								// session, and their BarVolumes entry repeats the current
								// cumulative values so the cumulative series stays flat over the
								// gap.
								if(((tick.Index - this.lastBarIndex) > 1) && (this.bars.Count > 0) && (!tick.Flag2)) {
									int index = this.lastBarIndex;
									bool carryValues = this.lastBarIndex >= this.currentSession.FirstBar;
									while((index = index + 1) < tick.Index) {
										if(!this.bars.ContainsKey(index)) {
											VolumeProfile filler = new VolumeProfile();
											if(filler != null) {
												if(carryValues && this.bars.ContainsKey(this.lastBarIndex)) {
													filler.PriceStatistics[0] = this.bars[this.lastBarIndex].PriceStatistics[0];
													filler.PriceStatistics[1] = this.bars[this.lastBarIndex].PriceStatistics[1];
													filler.PriceStatistics[2] = this.bars[this.lastBarIndex].PriceStatistics[2];
													filler.PriceStatistics[3] = this.bars[this.lastBarIndex].PriceStatistics[3];
													filler.PriceStatistics[4] = this.bars[this.lastBarIndex].PriceStatistics[4];
												}
												this.bars.Add(index, filler);
											}
										}
										if(!this.currentSession.BarVolumes.ContainsKey(index)) {
											this.currentSession.BarVolumes.Add(index, new long[] { this.cumulative[0], this.cumulative[1] });
										}
										this.lastBarIndex = index;
									}
								}
								VolumeProfile bar = new VolumeProfile();
								if(bar == null) {
									return;
								}
								bar.PriceLevels = new SortedList<double, long[]>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
								this.bars.Add(tick.Index, bar);
								this.currentBar = bar;
								if(!this.currentSession.BarVolumes.ContainsKey(tick.Index)) {
									this.currentSession.BarVolumes.Add(tick.Index, new long[] { this.cumulative[0], this.cumulative[1] });
								}
								// Resets the run and the three snapshots that UpdateStatistics
								// adds this bar's figures to, before the bar's first trade.
								this.runVolume = 0L;
								this.cumulativeAtBarStart = new long[] { this.cumulative[0], this.cumulative[1] };
								this.barDeltaExtremesAtBarStart = new long[] { this.currentSession.DeltaRange[0], this.currentSession.DeltaRange[1] };
								this.priceDeltaExtremesAtBarStart = new long[] { this.currentSession.ExtraStatistics[3], this.currentSession.ExtraStatistics[4] };
							}
							if((this.bars.Count != 0) && this.bars.ContainsKey(tick.Index) && (this.currentBar != null)) {
								this.currentSession.LastBar = tick.Index;
								this.lastBarIndex = tick.Index;
								this.lastTime = tick.Time;
								// Pre-creates every tick level from low to high so the trade price
								// can be indexed below; the half-tick slack absorbs floating
								// error, e.g. low 100.00, high 100.50, tick 0.25 gives 100.00,
								// 100.25, 100.50 and stops at 100.75. Value5 must land on one of
								// these levels or the indexers below throw KeyNotFoundException.
								price = this.indicator.Round(low);
								while(price <= high + this.indicator.TickSize * 0.5) {
									if(!this.currentBar.PriceLevels.ContainsKey(price)) {
										this.currentBar.PriceLevels.Add(price, new long[2] { 0L, 0L });
									}
									price = this.indicator.Round(price + this.indicator.TickSize);
								}
								// Value1 and Value2 hold the session low and high, starting at
								// double.MaxValue and MinValue so the first tick always widens
								// them; each widening walks the whole range again to add missing
								// levels to the session profile and both per-price maps.
								if((low < this.currentSession.Value1) || (high > this.currentSession.Value2)) {
									this.currentSession.Value1 = Math.Min(this.currentSession.Value1, low);
									this.currentSession.Value2 = Math.Max(this.currentSession.Value2, high);
									price = this.indicator.Round(this.currentSession.Value1);
									while(price <= this.currentSession.Value2 + this.indicator.TickSize * 0.5) {
										if(!this.currentSession.PriceLevels.ContainsKey(price)) {
											this.currentSession.PriceLevels.Add(price, new long[2] { 0L, 0L });
										}
										if(!this.tradesByPrice.ContainsKey(price)) {
											this.tradesByPrice.Add(price, 0L);
										}
										if(!this.volumeByPrice.ContainsKey(price)) {
											this.volumeByPrice.Add(price, 0L);
										}
										price = this.indicator.Round(price + this.indicator.TickSize);
									}
								}
								// For ticks with Flag3 set, BidAsk mode is replaced by UpDownTick;
								// other modes pass through unchanged.
								EDeltaCalculationMode deltaMode = this.settings.DeltaCalcMode;
								if(tick.Flag3 && this.settings.DeltaCalcMode == EDeltaCalculationMode.BidAsk) {
									deltaMode = EDeltaCalculationMode.UpDownTick;
								}
								// Returns the side index and updates lastPrice and tickDirection
								// through ref; side 0 feeds the sell total and 1 the buy total,
								// since delta is taken as [1] minus [0].
								int side = StaticExtensions.ClassifyTrade(deltaMode, 
									                          tick.Value5, 
									                          tick.Value6, 
									                          tick.Value7, 
									                          ref this.lastPrice, 
									                          ref this.tickDirection);
								// In TicksCount mode each trade counts as one, and the cap is
								// written back into the caller's tick object.
								if((tick.Volume > 0L) && (this.settings.DeltaCalcMode == EDeltaCalculationMode.TicksCount)) {
									tick.Volume = Math.Min(1L, tick.Volume);
								}
								if(side != 2) {	// a neutral tick has no side to count its volume on
									this.currentBar.BidAskVolume[side] += tick.Volume;
									this.currentBar.PriceLevels[tick.Value5][side] += tick.Volume;
									this.currentSession.PriceLevels[tick.Value5][side] += tick.Volume;
								}
								// A new bar or a side change ends the run, while neutral trades
								// neither end nor extend it. E.g. sells of 5 and 3 followed by a
								// buy of 4 leave DeltaRange[0] at 8 and DeltaRange[1] at 4.
								if(tick.Flag1 || (side != 2 && side != this.lastSide)) {
									this.runVolume = 0L;
								}
								if(side == 0 || side == 1) {
									this.runVolume += tick.Volume;
									this.currentBar.DeltaRange[side] = Math.Max(this.currentBar.DeltaRange[side], this.runVolume);
									this.lastSide = side;
								}
								this.lastPrice = tick.Value5;
								this.UpdateStatistics(this.currentSession, 
									            this.currentBar, 
									            tick.Value5, 
									            tick.Index);
								this.UpdateActionBar(tick.Index, 
									            tick.Value5, 
									            tick.Volume, 
									            side, 
									            tick.Flag1);
								// Zero-volume ticks add nothing to the per-price volume or trade
								// count.
								if(tick.Volume > 0L) {
									this.volumeByPrice[tick.Value5] = this.volumeByPrice[tick.Value5] + tick.Volume;
									this.tradesByPrice[tick.Value5] = this.tradesByPrice[tick.Value5] + 1L;
								}
								// Realtime ticks refresh the value area on every tick, and Flag3
								// ticks only on the last chart bar; other Flag3 bars are finalised
								// by the Flag1 branch above.
								if((!tick.Flag3) || (tick.Flag3 && (tick.Index == (this.indicator.IndicatorBars.Count - 1)))) {
									this.UpdateValueArea(tick.Index);
								}
							}
						}
					} catch(Exception) {
						throw;	// a tick half applied leaves the bar, session and cumulative values wrong: the host reports it
					}
				}
			}
		}
		/// <summary>
		/// Opens a new session at barIndex after finishing the previous one; returns null when a
		/// dependency is missing or the index is off the chart. Order matters: the previous
		/// session's value areas are computed from tradesByPrice and volumeByPrice before those
		/// maps are cleared.
		/// </summary>
		private SessionProfile StartSession(int barIndex) {
			if((this.settings != null) && (this.sessionTimes != null) && (this.indicator != null) && (barIndex >= 0) && (barIndex < this.indicator.IndicatorBars.Count)) {
				SessionProfile session = null;
				DateTime sessionBegin;
				DateTime sessionEnd;
				// Session start and end come from the session source for the bar's time in UTC.
				this.sessionTimes.GetSession(this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime(), out sessionBegin, out sessionEnd);
				if(this.sessions.Count > 0) {
					SessionProfile previous = this.sessions[this.sessions.Count - 1];
					if(previous != null) {
						// Extends the previous session over trailing bars that had no ticks but
						// still fall before its EndTime, e.g. LastBar 50 with the new session at
						// 54 adds 51, 52 and 53. Each filler carries the last bar's price
						// statistics and the closing cumulative values, and the bar before it gets
						// its value area.
						while((barIndex - 1) > previous.LastBar) {
							int index = previous.LastBar + 1;
							DateTime universalTime = this.indicator.IndicatorBars.GetTime(index).ToUniversalTime();
							if(universalTime > previous.EndTime) {
								break;
							}
							if(!this.bars.ContainsKey(index)) {
								VolumeProfile filler = new VolumeProfile();
								if(filler != null) {
									filler.PriceLevels = new SortedList<double, long[]>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
									if(this.bars.ContainsKey(previous.LastBar)) {
										filler.PriceStatistics[0] = this.bars[previous.LastBar].PriceStatistics[0];
										filler.PriceStatistics[1] = this.bars[previous.LastBar].PriceStatistics[1];
										filler.PriceStatistics[2] = this.bars[previous.LastBar].PriceStatistics[2];
										filler.PriceStatistics[3] = this.bars[previous.LastBar].PriceStatistics[3];
										filler.PriceStatistics[4] = this.bars[previous.LastBar].PriceStatistics[4];
									}
									this.bars.Add(index, filler);
								}
							}
							if(!previous.BarVolumes.ContainsKey(index)) {
								previous.BarVolumes.Add(index, new long[] { this.cumulative[0], this.cumulative[1] });
							}
							previous.LastBar = previous.LastBar + 1;
							this.UpdateValueArea(previous.LastBar - 1);
						}
						// Finalises the previous session's last bar, whether or not any bars were
						// added.
						this.UpdateValueArea(previous.LastBar);
					}
				}
				// Everything scoped to a session starts over here, including cumulative delta and
				// volume.
				this.tradesByPrice.Clear();
				this.volumeByPrice.Clear();
				this.runVolume = 0L;
				this.cumulative = new long[] { 0L, 0L };
				this.cumulativeAtBarStart = new long[] { 0L, 0L };
				this.barDeltaExtremesAtBarStart = new long[] { 0L, 0L };
				this.priceDeltaExtremesAtBarStart = new long[] { 0L, 0L };
				this.lastSide = 2;
				this.tickDirection = 0;
				this.lastPrice = 0.0;
				session = new SessionProfile();
				if(session != null) {
					session.StartTime = sessionBegin;
					session.EndTime = sessionEnd;
					session.FirstBar = barIndex;
					session.LastBar = barIndex;
					session.PriceLevels = new SortedList<double, long[]>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
					// Sentinels so the first tick's Math.Min and Math.Max replace them with real
					// prices.
					session.Value1 = double.MaxValue;
					session.Value2 = double.MinValue;
					this.sessions.Add(session);
				}
				return session;
			}
			return null;
		}
		/// <summary>
		/// Writes the session-to-date point of control into PriceStatistics[0] and the four
		/// value-area prices into [1] to [4], computed from the session-wide per-price maps. Values
		/// are written only when positive (all four for the value area), so otherwise the bar keeps
		/// what it had, such as figures copied into a filler.
		/// </summary>
		private void UpdateValueArea(int barIndex) {
			if(((this.indicator != null) && (this.indicator.IndicatorBars != null)) && (barIndex >= 0) && (barIndex < this.indicator.IndicatorBars.Count)) {
				if(!this.bars.ContainsKey(barIndex)) {
					return;
				}
				double poc = this.indicator.Round(StaticExtensions.GetPointOfControl(this.indicator, 
									this.settings.VACalculation, this.volumeByPrice, 
									this.tradesByPrice));
				double[] valueArea = StaticExtensions.GetValueArea(
										this.indicator, 
										this.settings.VACalculation, 
										this.settings.VASize, 
										this.settings.VA2Size, 
										this.settings.VAAlgorithm, 
										poc, 
										this.volumeByPrice, 
										this.tradesByPrice);
				if(poc > 0.0) {
					this.bars[barIndex].PriceStatistics[0] = poc;
				}
				if((valueArea != null) && (valueArea[0] > 0.0) && (valueArea[1] > 0.0) && (valueArea[2] > 0.0) && (valueArea[3] > 0.0)) {
					this.bars[barIndex].PriceStatistics[1] = valueArea[0];
					this.bars[barIndex].PriceStatistics[2] = valueArea[1];
					this.bars[barIndex].PriceStatistics[3] = valueArea[2];
					this.bars[barIndex].PriceStatistics[4] = valueArea[3];
				}
				return;
			}
		}
		/// <summary>
		/// Rebuilds the bar's level statistics and folds the traded price and bar into session
		/// maxima. Bar Statistics holds [0] the largest sell, [1] the largest buy and [2] the
		/// largest total at one level, [3] the lowest and [4] the highest level delta, and [5] the
		/// largest absolute delta; [3] starts at 0 so it never exceeds 0, and [4] never falls below
		/// it.
		/// </summary>
		private void UpdateStatistics(SessionProfile session, VolumeProfile bar, double price, int barIndex) {
			if((session != null) && (bar != null)) {
				long barSell = bar.BidAskVolume[0];
				long barBuy = bar.BidAskVolume[1];
				long barVolume = barBuy + barSell;
				long barDelta = barBuy - barSell;
				long priceSell = bar.PriceLevels[price][0];
				long priceBuy = bar.PriceLevels[price][1];
				long priceVolume = priceBuy + priceSell;
				bar.Statistics = new long[6] { 0L, 0L, 0L, 0L, 0L, 0L };
				foreach(double key in bar.PriceLevels.Keys) {
					double level = (double)key;
					long levelSell = bar.PriceLevels[level][0];
					long levelBuy = bar.PriceLevels[level][1];
					long levelVolume = levelBuy + levelSell;
					long levelDelta = levelBuy - levelSell;
					bar.Statistics[0] = Math.Max(bar.Statistics[0], levelSell);
					bar.Statistics[1] = Math.Max(bar.Statistics[1], levelBuy);
					bar.Statistics[2] = Math.Max(bar.Statistics[2], levelVolume);
					bar.Statistics[3] = Math.Min(bar.Statistics[3], levelDelta);
					bar.Statistics[4] = Math.Max(bar.Statistics[4], levelDelta);
					bar.Statistics[5] = Math.Max(bar.Statistics[5], Math.Abs(levelDelta));
				}
				// Only the traded price's values changed, so running maxima at that price equal
				// the session-wide per-level maxima.
				long sessionSell = session.PriceLevels[price][0];
				long sessionBuy = session.PriceLevels[price][1];
				long sessionVolume = sessionBuy + sessionSell;
				session.Counts[0] = Math.Max(session.Counts[0], sessionSell);
				session.Counts[1] = Math.Max(session.Counts[1], sessionBuy);
				session.Counts[2] = Math.Max(session.Counts[2], sessionVolume);
				session.Statistics[0] = Math.Max(session.Statistics[0], barSell);
				session.Statistics[1] = Math.Max(session.Statistics[1], barBuy);
				session.Statistics[2] = Math.Max(session.Statistics[2], barVolume);
				session.Statistics[3] = Math.Max(session.Statistics[3], bar.DeltaRange[0]);
				session.Statistics[4] = Math.Max(session.Statistics[4], bar.DeltaRange[1]);
				session.ExtraStatistics[0] = Math.Max(session.ExtraStatistics[0], priceSell);
				session.ExtraStatistics[1] = Math.Max(session.ExtraStatistics[1], priceBuy);
				session.ExtraStatistics[2] = Math.Max(session.ExtraStatistics[2], priceVolume);
				// Set, not accumulated: the extreme from before this bar is combined with the
				// bar's current one, so a level delta that dips and recovers within the bar is
				// corrected on the next tick. E.g. a start minimum of -10 with a bar minimum of
				// -12, then -8, gives -12, then -10.
				session.ExtraStatistics[3] = Math.Min(this.priceDeltaExtremesAtBarStart[0], bar.Statistics[3]);
				session.ExtraStatistics[4] = Math.Max(this.priceDeltaExtremesAtBarStart[1], bar.Statistics[4]);
				// Cumulative values are rebuilt from the bar-start snapshot on each tick and
				// mirrored into BarVolumes, which must already hold this bar. E.g. a start delta
				// of 40 with 30 bought and 50 sold in the bar gives 20.
				this.cumulative[0] = this.cumulativeAtBarStart[0] + barDelta;
				session.BarVolumes[barIndex][0] = this.cumulative[0];
				this.cumulative[1] = this.cumulativeAtBarStart[1] + barVolume;
				session.BarVolumes[barIndex][1] = this.cumulative[1];
				// Session BidAskVolume tracks the cumulative delta extremes: [0] its lowest
				// negative value, [1] its highest positive value.
				if(this.cumulative[0] < 0L) {
					session.BidAskVolume[0] = Math.Min(session.BidAskVolume[0], this.cumulative[0]);
				} else if(this.cumulative[0] > 0L) {
					session.BidAskVolume[1] = Math.Max(session.BidAskVolume[1], this.cumulative[0]);
				}
				// DeltaRange holds the session's most negative and most positive bar delta,
				// measured against the bar-start snapshot so only the bar's current delta counts.
				if(barDelta < 0L) {
					session.DeltaRange[0] = Math.Min(this.barDeltaExtremesAtBarStart[0], barDelta);
					return;
				}
				if(barDelta > 0L) {
					session.DeltaRange[1] = Math.Max(this.barDeltaExtremesAtBarStart[1], barDelta);
					return;
				}
				return;
			}
			return;
		}
		/// <summary>
		/// Replaces the action bar with a fresh one whose empty levels span low to high in ticks;
		/// Continuation mode passes the trade price for both, with zero open and close.
		/// </summary>
		private void ResetActionBar(double low, double high, double open, double close) {
			if(this.indicator == null) {
				return;
			}
			this.actionBar = new BarProfile();
			if(this.actionBar == null) {
				return;
			}
			this.actionBar.Open = open;
			this.actionBar.Close = close;
			this.actionBar.Low = low;
			this.actionBar.High = high;
			this.actionBar.PriceLevels = new SortedList<double, long[]>(new DescendingPriceComparer(this.indicator.TickSize * 0.1));
			for(double price = this.indicator.Round(low); price <= high + this.indicator.TickSize * 0.5; price = this.indicator.Round(price + this.indicator.TickSize)) {
				if(!this.actionBar.PriceLevels.ContainsKey(price)) {
					this.actionBar.PriceLevels.Add(price, new long[2] { 0L, 0L });
				}
			}
		}
		/// <summary>
		/// Adds a trade to the action bar, then rebuilds its totals and statistics from all levels
		/// in the bar Statistics layout. Ticks with a non-positive price or negative volume are
		/// ignored.
		/// </summary>
		private void UpdateActionBar(int barIndex, double price, long volume, int side, bool newBar) {
			if(((this.settings != null) && (this.indicator != null)) && ((this.indicator.IndicatorBars != null) && (barIndex >= 0)) && (barIndex < this.indicator.IndicatorBars.Count)) {
				if((price > 0.0) && (volume >= 0L)) {
					// Pullback mirrors the current chart bar's range and is rebuilt on a new bar
					// or whenever that range widens, so it holds only volume traded since the
					// chart bar last made a new high or low. Nothing is done while
					// settings.HistoricalData is set.
					if(this.settings.ActionBarMode == EActionBarMode.Pullback) {
						if(this.settings.HistoricalData) {
							return;
						}
						double low = this.indicator.IndicatorBars.GetLow(barIndex);
						double high = this.indicator.IndicatorBars.GetHigh(barIndex);
						double open = this.indicator.IndicatorBars.GetOpen(barIndex);
						double close = this.indicator.IndicatorBars.GetClose(barIndex);
						if(this.actionBar == null || newBar) {
							this.ResetActionBar(low, high, open, close);
						}
						if(this.actionBar == null) {
							return;
						}
						if(((low < this.actionBar.Low) || (high > this.actionBar.High))) {
							this.ResetActionBar(low, high, open, close);
						}
						if(this.actionBar == null) {
							return;
						}
					} else if(this.settings.ActionBarMode == EActionBarMode.Continuation) {
						if(this.actionBar == null) {
							this.ResetActionBar(price, price, 0.0, 0.0);
							if(this.actionBar == null) {
								return;
							}
						}
						double oldLow = this.actionBar.Low;
						double oldHigh = this.actionBar.High;
						int ticks = 0;
						int size = 0;
						if(price > this.actionBar.High) {
							ticks = (int)(this.indicator.Round(Math.Abs(price - this.actionBar.High)) / this.indicator.TickSize);
							size = this.actionBar.PriceLevels.Count + ticks;
							if(size > this.settings.ActionBarContinuationBarSize) {
								this.actionBar.Low += (size - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
							}
							this.actionBar.High = price;
						} else if(price < this.actionBar.Low) {
							ticks = (int)(this.indicator.Round(Math.Abs(price - this.actionBar.Low)) / this.indicator.TickSize);
							size = this.actionBar.PriceLevels.Count + ticks;
							this.actionBar.Low = price;
							if(size > this.settings.ActionBarContinuationBarSize) {
								this.actionBar.High -= (size - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
							}
						}
						// Sweeps the union of old and new ranges, dropping levels now outside the
						// window along with their volume and adding empty ones inside it.
						double from = Math.Min(oldLow, this.actionBar.Low);
						double to = Math.Max(oldHigh, this.actionBar.High);
						for(double level = from; level <= this.indicator.Round(to + this.indicator.TickSize * 0.5); level = this.indicator.Round(level + this.indicator.TickSize)) {
							if(((level < this.actionBar.Low) || (level > this.actionBar.High)) && this.actionBar.PriceLevels.ContainsKey(level)) {
								this.actionBar.PriceLevels.Remove(level);
							}
							if(((level >= this.actionBar.Low) && (level <= this.actionBar.High)) && !this.actionBar.PriceLevels.ContainsKey(level)) {
								this.actionBar.PriceLevels.Add(level, new long[2] { 0L, 0L });
							}
						}
					}
					// The trade price must be an action bar level here, or the indexer throws.
					if(side != 2) {
						this.actionBar.PriceLevels[price][side] += volume;
					}
					// Totals are rebuilt rather than adjusted, so volume on dropped levels leaves
					// them.
					this.actionBar.BidAskVolume = new long[2] { 0L, 0L };
					this.actionBar.Statistics = new long[6] { 0L, 0L, 0L, 0L, 0L, 0L };
					foreach(double key in this.actionBar.PriceLevels.Keys) {
						double level = (double)key;
						long sell = this.actionBar.PriceLevels[level][0];
						long buy = this.actionBar.PriceLevels[level][1];
						long total = buy + sell;
						long delta = buy - sell;
						this.actionBar.Statistics[0] = Math.Max(this.actionBar.Statistics[0], sell);
						this.actionBar.Statistics[1] = Math.Max(this.actionBar.Statistics[1], buy);
						this.actionBar.Statistics[2] = Math.Max(this.actionBar.Statistics[2], total);
						this.actionBar.Statistics[3] = Math.Min(this.actionBar.Statistics[3], delta);
						this.actionBar.Statistics[4] = Math.Max(this.actionBar.Statistics[4], delta);
						this.actionBar.Statistics[5] = Math.Max(this.actionBar.Statistics[5], Math.Abs(delta));
						this.actionBar.BidAskVolume[0] += sell;
						this.actionBar.BidAskVolume[1] += buy;
					}
					return;
				}
				return;
			}
			return;
		}
	}
}
