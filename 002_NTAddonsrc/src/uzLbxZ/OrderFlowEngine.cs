/*
 * Builds per-bar and per-session order-flow statistics from trades fed one at a time to AddTrade,
 * which drops any trade for an earlier bar than the last. Each trade gets a side from
 * ProfileMath.ClassifyTick: 0 or 1, whose volumes are subtracted and added to form delta, or
 * neutral 2. Its volume goes into the current OrderFlowProfile bar and OrderFlowSession and, when
 * profiles are enabled, into per-price levels, session trade counts and volumes, and a rolling
 * action bar. A session opens on the first trade or on a trade with Flag2, after the previous
 * session's remaining bars are filled and valued. Point of control and value area come from the
 * session-wide counts through ProfileMath and are stored in each bar's Levels.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace uzLbxZ
{
    /// <summary>
    /// Totals for one session, covering bars FirstBar..LastBar and the window [StartTime, EndTime);
    /// every two-slot volume array is indexed by side, with delta taken as slot 1 minus slot 0.
    /// </summary>
    public class OrderFlowSession
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public int FirstBar;
        public int LastBar;
        /// <summary>
        /// Per bar index, {cumulative delta, cumulative volume} since the session began, as of that
        /// bar; gap and filler bars get the running value, so the series stays flat across them.
        /// </summary>
        public SortedList<int, long[]> CumulativeByBar = new SortedList<int, long[]>();

        /// <summary>
        /// Session volume per rounded price as {side 0, side 1}; every tick price from Low to High
        /// is filled in whenever the session range widens.
        /// </summary>
        public SortedList<double, long[]> PriceLevels;
        /// <summary>
        /// StartSession sets Low to double.MaxValue and High to double.MinValue, so the first
        /// trade's range always replaces both.
        /// </summary>
        public double Low;
        public double High;
        /// <summary>
        /// Lowest negative and highest positive cumulative delta; both start at 0, so slot 0 never
        /// rises above 0 and slot 1 never drops below it.
        /// </summary>
        public long[] CumulativeDeltaExtremes = new long[2];
        /// <summary>
        /// Largest side-0, side-1 and total volume at any single session price level.
        /// </summary>
        public long[] PriceLevelMaxima = new long[3];
        /// <summary>
        /// Largest side-0, side-1 and total volume of any bar, then the largest runs from the bars'
        /// DeltaRange slots 0 and 1.
        /// </summary>
        public long[] BarMaxima = new long[5];
        /// <summary>
        /// Lowest and highest bar delta, each bar taken at its current delta rather than its
        /// intrabar peak (see UpdateStatistics).
        /// </summary>
        public long[] BarDeltaExtremes = new long[2];
        /// <summary>
        /// Slots 0-2: largest side-0, side-1 and total volume at one bar's price level; slots 3-4:
        /// lowest and highest per-level delta within a bar.
        /// </summary>
        public long[] LevelExtremes = new long[5];

        public override string ToString()
        {
            StringBuilder sBuilder = new StringBuilder();

            // Session times are compared against UTC bar times elsewhere; here they are shown in
            // local time.
            sBuilder.AppendFormat(" StartTime: {0}\r\n", this.StartTime.ToLocalTime());
            sBuilder.AppendFormat("   EndTime: {0}\r\n", this.EndTime.ToLocalTime());
            sBuilder.AppendFormat("      Bars: {0:0}-{1:0}\r\n", this.FirstBar, this.LastBar);

            return sBuilder.ToString();
        }
    }

    public class OrderFlowEngine
    {
        private ProfileSettings settings;
        private SessionManager sessionTemplate;
        private cWBlEhZ.VPProfileBars indicator;
        /// <summary>
        /// Sessions in start order; GetSessionIndex searches them front to back.
        /// </summary>
        private List<OrderFlowSession> sessions = new List<OrderFlowSession>();
        private OrderFlowSession currentSession;
        private OrderFlowProfile currentBar;
        private PriceBarProfile actionBar;
        /// <summary>
        /// Bar profiles by bar index, including empty gap and filler bars.
        /// </summary>
        private SortedList<int, OrderFlowProfile> bars = new SortedList<int, OrderFlowProfile>();
        /// <summary>
        /// When false, only bar side volumes, run lengths and the cumulative series are kept; price
        /// levels, value areas, session extremes and the action bar are skipped.
        /// </summary>
        private bool calculateProfiles = true;
        /// <summary>
        /// Whether the previous trade had Flag3 clear; used to spot the first Flag3-clear trade
        /// after Flag3 ones.
        /// </summary>
        private bool wasRealtime;
        private DateTime lastTickTime = DateTime.MinValue;
        /// <summary>
        /// Highest bar index seen, -1 before any trade.
        /// </summary>
        private int lastBarIndex = -1;
        /// <summary>
        /// Side of the last sided trade; 2 means none yet, so the first sided trade starts a fresh
        /// run.
        /// </summary>
        private int lastSide = 2;
        /// <summary>
        /// Session-wide trade count and volume per price, the input to value area calculations;
        /// cleared at each session start and null unless the full constructor got all three
        /// dependencies.
        /// </summary>
        private SortedList<double, long> tradeCounts;
        private SortedList<double, long> volumes;
        /// <summary>
        /// Classification state that ClassifyTick reads and updates by reference; cleared at each
        /// session start.
        /// </summary>
        private int tickDirection;
        private double lastPrice;
        /// <summary>
        /// Volume of the current run of consecutive same-side trades within a bar; the peak per
        /// side goes into the bar's DeltaRange.
        /// </summary>
        private long sideRun;
        /// <summary>
        /// Running session {delta, volume}.
        /// </summary>
        private long[] cumulative = new long[2];
        /// <summary>
        /// Snapshot taken when a bar opens. Bar totals are recomputed from scratch on every trade,
        /// so adding them to this snapshot rather than to the running value keeps each trade
        /// counted once.
        /// </summary>
        private long[] cumulativeAtBarStart = new long[2];
        /// <summary>
        /// Session bar-delta and level-delta extremes as they stood before the current bar, so that
        /// bar's changing values are compared only against earlier bars.
        /// </summary>
        private long[] barDeltaExtremesAtBarStart = new long[2];
        private long[] levelDeltaExtremesAtBarStart = new long[2];

        /// <summary>
        /// With settings, indicator and session template all null, StartSession returns null and
        /// AddTrade records nothing.
        /// </summary>
        public OrderFlowEngine(bool calculateProfiles)
        {
            this.settings = null;
            this.sessionTemplate = null;
            this.indicator = null;
            this.calculateProfiles = calculateProfiles;
            this.Reset();
        }

        public OrderFlowEngine(ProfileSettings settings, cWBlEhZ.VPProfileBars indicator, SessionManager sessionTemplate, bool calculateProfiles)
            : this(calculateProfiles)
        {
            this.settings = settings;
            this.indicator = indicator;
            this.sessionTemplate = sessionTemplate;
            this.calculateProfiles = calculateProfiles;
            // Only when all three dependencies are present are the per-price session counters
            // created, which the session range code and UpdateValueArea need.
            if (this.settings != null && this.indicator != null && this.sessionTemplate != null)
            {
                this.tradeCounts = new SortedList<double, long>();
                this.volumes = new SortedList<double, long>();
                this.Reset();
            }
        }

        /// <summary>
        /// Empties all bars, sessions and counters and clears running state; settings, indicator,
        /// template and calculateProfiles are kept.
        /// </summary>
        public void Reset()
        {
            if (this.bars != null)
                this.bars.Clear();
            if (this.sessions != null)
                this.sessions.Clear();
            if (this.tradeCounts != null)
                this.tradeCounts.Clear();
            if (this.volumes != null)
                this.volumes.Clear();
            this.currentBar = null;
            this.currentSession = null;
            this.actionBar = null;
            this.lastSide = 2;
            this.lastPrice = 0.0;
            this.tickDirection = 0;
            this.lastTickTime = DateTime.MinValue;
            this.lastBarIndex = -1;
            this.wasRealtime = false;
            this.sideRun = 0L;
            this.cumulative = new long[2];
            this.cumulativeAtBarStart = new long[2];
            this.barDeltaExtremesAtBarStart = new long[2];
            this.levelDeltaExtremesAtBarStart = new long[2];
        }

        /// <summary>
        /// Returns the first session whose bar range holds barIndex or whose [StartTime, EndTime)
        /// window holds the bar's UTC time, else -1. Example: with sessions over bars 0-99 and
        /// 100-199, bar 150 gives 1.
        /// </summary>
        public int GetSessionIndex(int barIndex)
        {
            if (this.sessions != null && this.sessions.Count != 0)
            {
                DateTime utcTime = this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime();
                for (int index = 0; index < this.sessions.Count; ++index)
                {
                    if ((this.sessions[index].FirstBar <= barIndex && barIndex <= this.sessions[index].LastBar) || (this.sessions[index].StartTime <= utcTime && utcTime < this.sessions[index].EndTime))
                        return index;
                }
            }
            return -1;
        }

        public OrderFlowSession GetSession(int barIndex)
        {
            int sessionIndex = this.GetSessionIndex(barIndex);
            if (sessionIndex < 0)
                return null;
            return this.sessions[sessionIndex];
        }

        public PriceBarProfile GetActionBar()
        {
            if (!this.calculateProfiles)
                return null;
            return this.actionBar;
        }

        /// <summary>
        /// Returns the profile stored for barIndex, empty gap and filler bars included, or null.
        /// </summary>
        public OrderFlowProfile GetBar(int barIndex)
        {
            if (this.bars == null || this.bars.Count == 0)
                return null;
            OrderFlowProfile bar = null;
            this.bars.TryGetValue(barIndex, out bar);
            return bar;
        }

        public void AddTrade(ProfileBar tick)
        {
            // Trades for an earlier bar than the last are dropped; further trades on the same bar
            // are accepted.
            if (this.bars == null || this.sessions == null || tick == null || tick.Index < this.lastBarIndex)
                return;

            // True for a Flag3-clear trade that follows Flag3 trades, or for the very first trade
            // if its Flag3 is clear.
            bool becameRealtime = (!this.wasRealtime && !tick.Flag3);
            this.wasRealtime = !tick.Flag3;

            try
            {
                // Flag3 trades refresh the value area only on the chart's last bar (see below), so
                // the previous bar is valued here when a Flag3 trade with Flag1 (passed on as
                // firstTickOfBar) arrives, or once when Flag3-clear trades begin. This runs before
                // StartSession clears the session counters it reads.
                if ((tick.Flag3 && tick.Flag1) || becameRealtime)
                    this.UpdateValueArea(this.lastBarIndex);
                // If StartSession returns null because dependencies are missing, currentSession
                // stays null and nothing below runs.
                if (this.sessions.Count == 0 || tick.Flag2)
                    this.currentSession = this.StartSession(tick.Index);
                if (this.currentSession != null)
                {
                    double low = tick.Low;
                    double high = tick.High;
                    double price = 0.0;

                    if (!this.bars.ContainsKey(tick.Index))
                    {
                        // A jump of more than one bar inside a session leaves missing indices;
                        // each gets an empty bar and a flat cumulative entry so lookups by index
                        // succeed. Example: last bar 10 and a trade on 13 create bars 11 and 12.
                        if (tick.Index - this.lastBarIndex > 1 && this.bars.Count > 0 && !tick.Flag2)
                        {
                            int gapIndex = this.lastBarIndex;
                            // Point of control and value area are carried into gap bars only when
                            // the previous bar belongs to this session; as lastBarIndex advances
                            // each step, each gap bar copies from the one just added.
                            bool copyValueArea = this.lastBarIndex >= this.currentSession.FirstBar;
                            while (++gapIndex < tick.Index)
                            {
                                if (!this.bars.ContainsKey(gapIndex))
                                {
                                    OrderFlowProfile gapBar = new OrderFlowProfile();
                                    if (gapBar != null)
                                    {
                                        if (copyValueArea)
                                        {
                                            if (this.bars.ContainsKey(this.lastBarIndex))
                                            {
                                                gapBar.Levels[0] = this.bars[this.lastBarIndex].Levels[0];
                                                gapBar.Levels[1] = this.bars[this.lastBarIndex].Levels[1];
                                                gapBar.Levels[2] = this.bars[this.lastBarIndex].Levels[2];
                                                gapBar.Levels[3] = this.bars[this.lastBarIndex].Levels[3];
                                                gapBar.Levels[4] = this.bars[this.lastBarIndex].Levels[4];
                                            }
                                        }
                                        this.bars.Add(gapIndex, gapBar);
                                    }
                                }
                                if (!this.currentSession.CumulativeByBar.ContainsKey(gapIndex))
                                    this.currentSession.CumulativeByBar.Add(gapIndex, new long[] { this.cumulative[0], this.cumulative[1] });
                                this.lastBarIndex = gapIndex;
                            }
                        }
                        OrderFlowProfile newBar = new OrderFlowProfile();
                        if (newBar != null)
                        {
                            newBar.PriceLevels = new SortedList<double, long[]>();
                            this.bars.Add(tick.Index, newBar);
                            this.currentBar = newBar;
                            if (!this.currentSession.CumulativeByBar.ContainsKey(tick.Index))
                                this.currentSession.CumulativeByBar.Add(tick.Index, new long[] { this.cumulative[0], this.cumulative[1] });
                            // A new bar starts a new run and takes fresh snapshots of the running
                            // session values for UpdateStatistics.
                            this.sideRun = 0L;
                            this.cumulativeAtBarStart = new long[] { this.cumulative[0], this.cumulative[1] };
                            if (this.calculateProfiles)
                            {
                                this.barDeltaExtremesAtBarStart = new long[] { this.currentSession.BarDeltaExtremes[0], this.currentSession.BarDeltaExtremes[1] };
                                this.levelDeltaExtremesAtBarStart = new long[] { this.currentSession.LevelExtremes[3], this.currentSession.LevelExtremes[4] };
                            }
                        }
                    }

                    if (this.bars.Count != 0 && this.bars.ContainsKey(tick.Index) && this.currentBar != null)
                    {
                        this.currentSession.LastBar = tick.Index;
                        this.lastBarIndex = tick.Index;
                        this.lastTickTime = tick.Time;

                        if (this.calculateProfiles)
                        {
                            // Adds each tick-rounded price from the trade's Low to High to the
                            // bar; the half-tick allowance keeps High despite floating-point
                            // drift. Example: Low 100.00, High 100.50, TickSize 0.25 gives 100.00,
                            // 100.25 and 100.50.
                            price = this.indicator.Round(low);
                            for (; price <= high + this.indicator.TickSize * 0.5; price = this.indicator.Round(price + this.indicator.TickSize))
                            {
                                if (!this.currentBar.PriceLevels.ContainsKey(price))
                                    this.currentBar.PriceLevels.Add(price, new long[2]);
                            }
                            // When the trade widens the session range, levels and counters are
                            // filled over the whole new range so later price keys exist; on a
                            // session's first trade Low and High still hold their extreme starting
                            // values, so this always runs.
                            if (low < this.currentSession.Low || high > this.currentSession.High)
                            {
                                this.currentSession.Low = Math.Min(this.currentSession.Low, low);
                                this.currentSession.High = Math.Max(this.currentSession.High, high);
                                price = this.indicator.Round(this.currentSession.Low);
                                for (; price <= this.currentSession.High + this.indicator.TickSize * 0.5; price = this.indicator.Round(price + this.indicator.TickSize))
                                {
                                    if (!this.currentSession.PriceLevels.ContainsKey(price))
                                        this.currentSession.PriceLevels.Add(price, new long[2]);
                                    if (!this.tradeCounts.ContainsKey(price))
                                        this.tradeCounts.Add(price, 0L);
                                    if (!this.volumes.ContainsKey(price))
                                        this.volumes.Add(price, 0L);
                                }
                            }
                        }

                        EDeltaCalculationMode deltaCalcMode = this.settings.DeltaCalcMode;
                        // Flag3 trades are never classified by bid/ask; they fall back to up/down
                        // tick.
                        if (tick.Flag3 && this.settings.DeltaCalcMode == EDeltaCalculationMode.BidAsk)
                            deltaCalcMode = EDeltaCalculationMode.UpDownTick;
                        int sideNumber = ProfileMath.ClassifyTick(deltaCalcMode, tick.Value1, tick.Value2, tick.Value3, ref this.lastPrice, ref this.tickDirection);

                        // In ticks-count mode each trade counts as at most one unit; the capped
                        // volume is written back into the caller's tick object.
                        if (this.settings.DeltaCalcMode == EDeltaCalculationMode.TicksCount)
                            tick.Volume = Math.Min(1L, tick.Volume);
                        if (sideNumber != 2)	// a neutral tick has no side to count its volume on
                        {
                            this.currentBar.Volume[sideNumber] += tick.Volume;
                            if (this.calculateProfiles)
                            {
                                // Value1 serves as the price key, so it must be one of the rounded
                                // prices added above, or the lookup throws.
                                this.currentBar.PriceLevels[tick.Value1][sideNumber] += tick.Volume;
                                this.currentSession.PriceLevels[tick.Value1][sideNumber] += tick.Volume;
                            }
                        }

                        // A run ends at a Flag1 trade or when a sided trade changes side; neutral
                        // trades neither end nor extend it. Example: side-1 trades of 5 and 3 then
                        // a side-0 trade of 4 leave DeltaRange[1] at 8 and DeltaRange[0] at 4.
                        if (tick.Flag1 || (sideNumber != 2 && sideNumber != this.lastSide))
                            this.sideRun = 0L;
                        if (sideNumber == 0 || sideNumber == 1)
                        {
                            this.sideRun += tick.Volume;
                            this.currentBar.DeltaRange[sideNumber] = Math.Max(this.currentBar.DeltaRange[sideNumber], this.sideRun);
                            this.lastSide = sideNumber;
                        }

                        this.lastPrice = tick.Value1;
                        // UpdateStatistics needs the CumulativeByBar entry for tick.Index, which
                        // bar creation above guarantees.
                        this.UpdateStatistics(this.currentSession, this.currentBar, tick.Value1, tick.Index);

                        this.UpdateActionBar(tick.Index, tick.Value1, tick.Volume, sideNumber, tick.Flag1);

                        if (this.calculateProfiles)
                        {
                            // Session counters take every trade with volume, neutral ones
                            // included, though bar and level side volumes skip neutral trades.
                            if (tick.Volume > 0L)
                            {
                                this.volumes[tick.Value1] += tick.Volume;
                                this.tradeCounts[tick.Value1] += 1L;
                            }
                            // Flag3-clear trades refresh the value area on every trade; Flag3
                            // trades do so only on the chart's last bar, earlier bars being valued
                            // when the next bar opens.
                            if (!tick.Flag3 || (tick.Flag3 && tick.Index == this.indicator.IndicatorBars.Count - 1))
                                this.UpdateValueArea(tick.Index);
                        }
                    }
                }
            }
            catch
            {
                throw;	// a tick half applied leaves the bar, session and cumulative values wrong: the host reports it
            }
        }

        /// <summary>
        /// Closes out the previous session, clears running per-session state and appends a new
        /// session starting at barIndex; returns null without changes if a dependency is missing or
        /// barIndex is off the chart.
        /// </summary>
        private OrderFlowSession StartSession(int barIndex)
        {
            if (this.settings == null || this.sessionTemplate == null || (this.indicator == null || barIndex < 0) || barIndex >= this.indicator.IndicatorBars.Count)
                return null;

            OrderFlowSession session = null;
            DateTime sessionBegin;
            DateTime sessionEnd;
            this.sessionTemplate.GetSessionBeginEnd(this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime(), out sessionBegin, out sessionEnd, true);

            if (this.sessions.Count > 0)
            {
                OrderFlowSession previousSession = this.sessions[this.sessions.Count - 1];
                if (previousSession != null)
                {
                    // Extends the previous session bar by bar up to the bar before the new one,
                    // stopping at the first bar past its EndTime (a bar exactly at EndTime is
                    // kept). Example: LastBar 20 and a new session at 24 can add 21, 22 and 23.
                    // Filler cumulative entries reuse the old session's totals, which is why this
                    // precedes the resets below.
                    while (barIndex - 1 > previousSession.LastBar)
                    {
                        int nextBar = previousSession.LastBar + 1;
                        DateTime nextBarTime = this.indicator.IndicatorBars.GetTime(nextBar).ToUniversalTime();
                        if (nextBarTime > previousSession.EndTime)
                            break;
                        if (!this.bars.ContainsKey(nextBar))
                        {
                            OrderFlowProfile fillerBar = new OrderFlowProfile();
                            if (fillerBar != null)
                            {
                                fillerBar.PriceLevels = new SortedList<double, long[]>();
                                if (this.bars.ContainsKey(previousSession.LastBar))
                                {
                                    fillerBar.Levels[0] = this.bars[previousSession.LastBar].Levels[0];
                                    fillerBar.Levels[1] = this.bars[previousSession.LastBar].Levels[1];
                                    fillerBar.Levels[2] = this.bars[previousSession.LastBar].Levels[2];
                                    fillerBar.Levels[3] = this.bars[previousSession.LastBar].Levels[3];
                                    fillerBar.Levels[4] = this.bars[previousSession.LastBar].Levels[4];
                                }
                                this.bars.Add(nextBar, fillerBar);
                            }
                        }
                        if (!previousSession.CumulativeByBar.ContainsKey(nextBar))
                            previousSession.CumulativeByBar.Add(nextBar, new long[] { this.cumulative[0], this.cumulative[1] });
                        int lastBar = previousSession.LastBar;
                        previousSession.LastBar = lastBar + 1;
                        // Values the bar that was last before this step, and after the loop the
                        // final last bar; both must happen before tradeCounts and volumes are
                        // cleared below, since UpdateValueArea reads them.
                        this.UpdateValueArea(lastBar);
                    }
                    this.UpdateValueArea(previousSession.LastBar);
                }
            }

            this.tradeCounts.Clear();
            this.volumes.Clear();
            this.sideRun = 0L;
            this.cumulative = new long[2];
            this.cumulativeAtBarStart = new long[2];
            this.barDeltaExtremesAtBarStart = new long[2];
            this.levelDeltaExtremesAtBarStart = new long[2];
            this.lastSide = 2;
            this.tickDirection = 0;
            this.lastPrice = 0.0;

            session = new OrderFlowSession();
            if (session != null)
            {
                session.StartTime = sessionBegin;
                session.EndTime = sessionEnd;
                session.FirstBar = barIndex;
                session.LastBar = barIndex;

                session.PriceLevels = new SortedList<double, long[]>();
                session.Low = double.MaxValue;
                session.High = double.MinValue;

                this.sessions.Add(session);
            }

            return session;

        }

        /// <summary>
        /// Builds a price profile from the engine's current session-wide trade counts and volumes
        /// over the bar's session range and stores the results in the bar's Levels: slot 0 the
        /// point of control, slots 1-4 the four values GetValueAreas returns, in order. Returns
        /// without change if the bar or its session is missing or profiles are off.
        /// </summary>
        private void UpdateValueArea(int barIndex)
        {
            if (this.indicator == null || this.indicator.IndicatorBars == null || (barIndex < 0 || barIndex >= this.indicator.IndicatorBars.Count))
                return;
            if (!this.bars.ContainsKey(barIndex))
                return;
            OrderFlowSession session = this.GetSession(barIndex);
            if (session == null)
                return;
            if (!this.calculateProfiles)
                return;
            Profiles.PriceProfile profile = new Profiles.PriceProfile(session.Low, session.High, this.tradeCounts, this.volumes);
            double pointOfControl = this.indicator.Round(ProfileMath.GetPointOfControl(this.indicator, this.settings.VACalculation, profile));
            double[] valueArea = ProfileMath.GetValueAreas(this.indicator, this.settings.VACalculation, this.settings.VASize, this.settings.VA2Size, this.settings.VAAlgorithm, pointOfControl, profile);

            // Non-positive results are not stored, so the bar keeps earlier or copied values; the
            // four value area values are written only together, when all are positive.
            if (pointOfControl > 0.0)
                this.bars[barIndex].Levels[0] = pointOfControl;
            if (valueArea != null && valueArea[0] > 0.0 && (valueArea[1] > 0.0 && valueArea[2] > 0.0) && valueArea[3] > 0.0)
            {
                this.bars[barIndex].Levels[1] = valueArea[0];
                this.bars[barIndex].Levels[2] = valueArea[1];
                this.bars[barIndex].Levels[3] = valueArea[2];
                this.bars[barIndex].Levels[4] = valueArea[3];
            }
        }

        /// <summary>
        /// Rebuilds from bar and session totals instead of adding the trade's volume, so it can run
        /// after every trade of a bar without counting anything twice.
        /// </summary>
        private void UpdateStatistics(OrderFlowSession session, OrderFlowProfile bar, double price, int barIndex)
        {
            if (session == null || bar == null)
                return;

            long barSell = bar.Volume[0];
            long barBuy = bar.Volume[1];
            long barVolume = barBuy + barSell;
            long barDelta = barBuy - barSell;
            if (this.calculateProfiles)
            {
                // Counters are rebuilt from all the bar's levels: 0-2 largest side-0, side-1 and
                // total level volume, 3-4 lowest and highest level delta, 5 largest absolute level
                // delta; starting from zero, slot 3 never exceeds 0 and slot 4 never falls below
                // it.
                bar.Counters = new long[6];
                foreach (double key in bar.PriceLevels.Keys)
                {
                    long levelSell = bar.PriceLevels[key][0];
                    long levelBuy = bar.PriceLevels[key][1];
                    long levelVolume = levelBuy + levelSell;
                    long levelDelta = levelBuy - levelSell;
                    bar.Counters[0] = Math.Max(bar.Counters[0], levelSell);
                    bar.Counters[1] = Math.Max(bar.Counters[1], levelBuy);
                    bar.Counters[2] = Math.Max(bar.Counters[2], levelVolume);
                    bar.Counters[3] = Math.Min(bar.Counters[3], levelDelta);
                    bar.Counters[4] = Math.Max(bar.Counters[4], levelDelta);
                    bar.Counters[5] = Math.Max(bar.Counters[5], Math.Abs(levelDelta));
                }
                // Only the traded price's level changed on this trade, so checking that level is
                // enough for the running session maxima.
                long sessionSell = session.PriceLevels[price][0];
                long sessionBuy = session.PriceLevels[price][1];
                long sessionVolume = sessionBuy + sessionSell;
                session.PriceLevelMaxima[0] = Math.Max(session.PriceLevelMaxima[0], sessionSell);
                session.PriceLevelMaxima[1] = Math.Max(session.PriceLevelMaxima[1], sessionBuy);
                session.PriceLevelMaxima[2] = Math.Max(session.PriceLevelMaxima[2], sessionVolume);
                session.BarMaxima[0] = Math.Max(session.BarMaxima[0], barSell);
                session.BarMaxima[1] = Math.Max(session.BarMaxima[1], barBuy);
                session.BarMaxima[2] = Math.Max(session.BarMaxima[2], barVolume);
                session.BarMaxima[3] = Math.Max(session.BarMaxima[3], bar.DeltaRange[0]);
                session.BarMaxima[4] = Math.Max(session.BarMaxima[4], bar.DeltaRange[1]);
                long barLevelSell = bar.PriceLevels[price][0];
                long barLevelBuy = bar.PriceLevels[price][1];
                long barLevelVolume = barLevelBuy + barLevelSell;
                session.LevelExtremes[0] = Math.Max(session.LevelExtremes[0], barLevelSell);
                session.LevelExtremes[1] = Math.Max(session.LevelExtremes[1], barLevelBuy);
                session.LevelExtremes[2] = Math.Max(session.LevelExtremes[2], barLevelVolume);
                // Compared with the pre-bar snapshot rather than the running value, so a level
                // delta that recedes within the bar leaves no peak behind. Example: snapshot -20;
                // the bar's lowest level delta reaching -50 sets -50; if it recovers to -10, the
                // value returns to -20.
                session.LevelExtremes[3] = Math.Min(this.levelDeltaExtremesAtBarStart[0], bar.Counters[3]);
                session.LevelExtremes[4] = Math.Max(this.levelDeltaExtremesAtBarStart[1], bar.Counters[4]);
            }
            // Snapshot from the bar's start plus the bar's current totals, so rerunning on each
            // trade replaces rather than adds; the CumulativeByBar entry for barIndex must already
            // exist.
            this.cumulative[0] = this.cumulativeAtBarStart[0] + barDelta;
            session.CumulativeByBar[barIndex][0] = this.cumulative[0];
            this.cumulative[1] = this.cumulativeAtBarStart[1] + barVolume;
            session.CumulativeByBar[barIndex][1] = this.cumulative[1];
            if (this.calculateProfiles)
            {
                // A cumulative delta of exactly zero updates neither extreme.
                if (this.cumulative[0] < 0L)
                {
                    session.CumulativeDeltaExtremes[0] = Math.Min(session.CumulativeDeltaExtremes[0], this.cumulative[0]);
                }
                else if (this.cumulative[0] > 0L)
                {
                    session.CumulativeDeltaExtremes[1] = Math.Max(session.CumulativeDeltaExtremes[1], this.cumulative[0]);
                }
                // Bar delta extremes also compare against the pre-bar snapshot; a zero bar delta
                // changes neither and ends the method.
                if (barDelta < 0L)
                {
                    session.BarDeltaExtremes[0] = Math.Min(this.barDeltaExtremesAtBarStart[0], barDelta);
                }
                else
                {
                    if (barDelta <= 0L)
                        return;
                    session.BarDeltaExtremes[1] = Math.Max(this.barDeltaExtremesAtBarStart[1], barDelta);
                }
            }
        }

        /// <summary>
        /// Replaces the action bar with a new one spanning low..high, one empty level per tick,
        /// dropping any volume it held.
        /// </summary>
        private void ResetActionBar(double low, double high, double open, double close)
        {
            if (this.indicator == null)
                return;
            this.actionBar = new PriceBarProfile();
            if (this.actionBar == null)
                return;
            this.actionBar.Open = open;
            this.actionBar.Close = close;
            this.actionBar.Low = low;
            this.actionBar.High = high;
            this.actionBar.PriceLevels = new SortedList<double, long[]>();
            for (double key = this.indicator.Round(low); key <= high + this.indicator.TickSize * 0.5; key = this.indicator.Round(key + this.indicator.TickSize))
            {
                if (!this.actionBar.PriceLevels.ContainsKey(key))
                    this.actionBar.PriceLevels.Add(key, new long[2]);
            }
        }

        /// <summary>
        /// Adds a trade to the action bar, then rebuilds its side volumes and counters. In Pullback
        /// mode it follows the chart bar and starts over when that bar opens or makes a new high or
        /// low, so it holds only volume since the latest extreme; in Continuation mode it is a
        /// window of at most ActionBarContinuationBarSize levels that follows price.
        /// </summary>
        private void UpdateActionBar(int barIndex, double price, long volume, int side, bool firstTickOfBar)
        {
            if (this.settings == null || this.indicator == null || (this.indicator.IndicatorBars == null || barIndex < 0) || (barIndex >= this.indicator.IndicatorBars.Count || price <= 0.0 || volume < 0L))
                return;
            if (!this.calculateProfiles)
                return;
            if (this.settings.ActionBarMode == EOFCActionBarMode.Pullback)
            {
                // With HistoricalData set, pullback mode leaves the action bar untouched and
                // records nothing.
                if (this.settings.HistoricalData)
                    return;
                double currentLow = this.indicator.IndicatorBars.GetLow(barIndex);
                double currentHigh = this.indicator.IndicatorBars.GetHigh(barIndex);
                double currentOpen = this.indicator.IndicatorBars.GetOpen(barIndex);
                double currentClose = this.indicator.IndicatorBars.GetClose(barIndex);
                if (this.actionBar == null || firstTickOfBar)
                    this.ResetActionBar(currentLow, currentHigh, currentOpen, currentClose);
                if (this.actionBar == null)
                    return;
                if (currentLow < this.actionBar.Low || currentHigh > this.actionBar.High)
                    this.ResetActionBar(currentLow, currentHigh, currentOpen, currentClose);
                if (this.actionBar == null)
                    return;
            }
            else if (this.settings.ActionBarMode == EOFCActionBarMode.Continuation)
            {
                // The first trade in this mode creates a one-level action bar at its price.
                if (this.actionBar == null)
                {
                    this.ResetActionBar(price, price, 0.0, 0.0);
                    if (this.actionBar == null)
                        return;
                }
                double previousLow = this.actionBar.Low;
                double previousHigh = this.actionBar.High;
                int ticksBeyond = 0;
                int levelCount = 0;
                if (price > this.actionBar.High)
                {
                    // Rising above High slides the window up, moving Low by the levels over the
                    // limit. Example: size 10, levels 100.00-102.25 at tick 0.25, trade at 102.75:
                    // 2 ticks beyond, 12 levels, so Low becomes 100.50 and High 102.75, again 10
                    // levels.
                    ticksBeyond = (int)(this.indicator.Round(Math.Abs(price - this.actionBar.High)) / this.indicator.TickSize);
                    levelCount = this.actionBar.PriceLevels.Count + ticksBeyond;
                    if (levelCount > this.settings.ActionBarContinuationBarSize)
                        this.actionBar.Low += (levelCount - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
                    this.actionBar.High = price;
                }
                else if (price < this.actionBar.Low)
                {
                    // Falling below Low is the mirror case: High moves down by the excess levels.
                    ticksBeyond = (int)(this.indicator.Round(Math.Abs(price - this.actionBar.Low)) / this.indicator.TickSize);
                    levelCount = this.actionBar.PriceLevels.Count + ticksBeyond;
                    this.actionBar.Low = price;
                    if (levelCount > this.settings.ActionBarContinuationBarSize)
                        this.actionBar.High -= (levelCount - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
                }
                // Walks the union of old and new ranges, removing levels now outside the window,
                // along with their volume, and adding empty ones inside it.
                double rangeLow = Math.Min(previousLow, this.actionBar.Low);
                double rangeHigh = Math.Max(previousHigh, this.actionBar.High);
                for (double level = rangeLow; level <= this.indicator.Round(rangeHigh + this.indicator.TickSize * 0.5); level = this.indicator.Round(level + this.indicator.TickSize))
                {
                    if ((level < this.actionBar.Low || level > this.actionBar.High) && this.actionBar.PriceLevels.ContainsKey(level))
                        this.actionBar.PriceLevels.Remove(level);
                    if (level >= this.actionBar.Low && level <= this.actionBar.High && !this.actionBar.PriceLevels.ContainsKey(level))
                        this.actionBar.PriceLevels.Add(level, new long[2]);
                }
            }

            // Price must already be a level key here; in Pullback mode the levels span the chart
            // bar's range.
            this.actionBar.PriceLevels[price][side] += volume;
            // Side volumes and counters are rebuilt over the whole window on each trade, so
            // removed levels no longer count; counter slots follow the same layout as a bar's
            // Counters.
            this.actionBar.Volume = new long[2];
            this.actionBar.Counters = new long[6];
            foreach (double key in this.actionBar.PriceLevels.Keys)
            {
                long levelSell = this.actionBar.PriceLevels[key][0];
                long levelBuy = this.actionBar.PriceLevels[key][1];
                long levelVolume = levelBuy + levelSell;
                long levelDelta = levelBuy - levelSell;
                this.actionBar.Counters[0] = Math.Max(this.actionBar.Counters[0], levelSell);
                this.actionBar.Counters[1] = Math.Max(this.actionBar.Counters[1], levelBuy);
                this.actionBar.Counters[2] = Math.Max(this.actionBar.Counters[2], levelVolume);
                this.actionBar.Counters[3] = Math.Min(this.actionBar.Counters[3], levelDelta);
                this.actionBar.Counters[4] = Math.Max(this.actionBar.Counters[4], levelDelta);
                this.actionBar.Counters[5] = Math.Max(this.actionBar.Counters[5], Math.Abs(levelDelta));
                this.actionBar.Volume[0] += levelSell;
                this.actionBar.Volume[1] += levelBuy;
            }
        }
    }
}
