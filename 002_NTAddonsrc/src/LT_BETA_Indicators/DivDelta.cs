#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using System.Collections.Generic;
using MarketProfitPack.Utility;
using uzLbxZ;
#endregion

// This namespace holds all indicators and is required. Do not change it.
namespace NinjaTrader.Indicator
{
    [Description("DivDelta")]
    public class LT_DivDelta : DeltaBase
    {
        private const int PLOT_ASK = 0;
        private const int PLOT_BID = 1;
        private const int PLOT_DELTA = 2;
        private const int PLOT_CDELTA = 3;
        private const int PLOT_VOLUME = 4;
        private const int PLOT_REVDELTA = 5;

        private List<long[]> listData;
        private List<DataSeries> listDataSeries;
        private DataSeries dataSeriesEmpty;
        private int iTickCounter;
        private double dOpenValue;
        private long lTotalDeltaPrev;
        private long lTotalDeltaPrevSession;
        private long lTotalDelta;
        private long lTotalVolume;
        private long lTotalAVolume;
        private long lTotalBVolume;
        private double dCurrAsk;
        private double dCurrBid;
        private DateTime dtCurTime;
        private double dMarketData;
        private long lPeriodVol;
        private long lTickCounter;
        private long lTicksLeft;
        private int iUBIdx;
        private long lBSum;
        private long lPeriodOver;
        private long lPrevAlert;

        private bool bTick = true;
        private bool bBarChange = true;
        private int iTickFlag = -1;

        public LT_DivDelta()
        {
            IndicatorName = PackGlobals.IndicatorsNames[PackGlobals.FrequencyDistribution];
            IndicatorKind = PackGlobals.FrequencyDistribution;
            bOption1 = false;
            bOption2 = false;
            bOption3 = true;
            bOption4 = true;
            bOption5 = true;
            bOption6 = true;
            bOption7 = true;
            bOption8 = true;
            bOption9 = true;
            Settings.ShowBars = true;
            Settings.UseUnitBars = true;
            Settings.DataType = EDataType.Tick;
            Settings.SessionType = ESessionType.Day;
            Settings.DeltaCalcMode = EDeltaCalculationMode.UpDownTick;
            // Not a plot. It is appended to listDataSeries at PLOT_REVDELTA.
            dataSeriesReversedDelta = new DataSeries(this);
        }

        /// <summary>
        /// The plot order Ask, Bid, Delta, Cumulative delta, Total volume must match the PLOT_
        /// constants. The Zero line is not part of Plots.
        /// </summary>
        protected override void InitializePlots()
        {
            base.Overlay = false;
            base.DisplayInDataBox = true;
            base.Add(new Line(Color.DarkGray, 0, "Zero"));
            base.Add(new Plot(new Pen(Color.Green, 1), PlotStyle.Area, "Ask"));
            base.Add(new Plot(new Pen(Color.Red, 1), PlotStyle.Area, "Bid"));
            base.Add(new Plot(new Pen(Color.Black, 4), PlotStyle.Line, "Delta"));
            base.Add(new Plot(new Pen(Color.Orange, 1), PlotStyle.Area, "Cumulative delta"));
            base.Add(new Plot(new Pen(Color.Blue, 2), PlotStyle.Area, "Total volume"));

            // Plots 0 and 1 are Ask and Bid, and plot 3 is Cumulative delta.
            base.Plots[1].Pen.DashStyle = DashStyle.Dash;
            base.Plots[0].Pen.DashStyle = DashStyle.Dash;
            base.Plots[3].Pen.DashStyle = DashStyle.DashDot;
        }

        #region Properties

        protected override bool InitializeData()
        {
            listDataSeries = new List<DataSeries>();
            if (listDataSeries == null) return false;
            // listDataSeries keeps the original series in plot order, so index i is plot i even
            // after Values entries are swapped. The reversed-delta series is appended at index 5.
            for (int i = 0; i < base.Values.Length; i++) listDataSeries.Add(base.Values[i]);

            listDataSeries.Add(dataSeriesReversedDelta);
            dataSeriesEmpty = new DataSeries(this);
            SetDataSeries();

            iLastBar = -1;
            dOpenValue = 0;
            iTickCounter = 0;
            lTotalDeltaPrevSession = 0;
            lTotalDelta = 0;
            lTotalVolume = 0;
            lPeriodOver = 0;
            lTotalAVolume = 0;
            lTotalBVolume = 0;
            lBSum = 0;
            bTick = true;
            lTicksLeft = 0;
            iUBIdx = 0;

            return true;
        }

        #endregion

        protected override void OnSetup()
        {
        }

        protected override void OnReset()
        {
            ResetRemainingValues();
            // Every plot slot is pointed at the empty series. SetDataSeries restores them from
            // listDataSeries.
            for (int i = 0; i < base.Values.Length; i++) base.Values[i] = dataSeriesEmpty;
        }

        private DataSeries dataSeriesReversedDelta;


        protected override void CheckAlerts()
        {
            ResetAlert(AlertID + "_Alert_DeltaValue");
            try
            {
                long lDelta = lTotalDelta;
                foreach (long l in alertList)
                {
                    // Levels at or below zero fire when delta drops below them, and levels at or
                    // above zero fire when it rises above them. Level 0 checks both directions.
                    // For example, with level 600, previous 550 and now 620, the alert fires.
                    if (((l <= 0) && lDelta < l && lPrevAlert >= l) || ((l >= 0) && lDelta > l && lPrevAlert <= l))
                        {
                            Alert(AlertID + "_Alert_DeltaValue", Priority.High, string.Format("{0}Delta is {3} than {1} ({2})", string.IsNullOrEmpty(AlertPrefix) ? "" : "[" + AlertPrefix + "] ", l, lDelta, (lDelta < l ? @"lower" : @"greater")), AlertSoundDeltaValue, 0, Color.Gold, Color.Black);
                            // Only the first crossed level fires per call. alertList is sorted
                            // ascending, so that is the lowest one.
                            break;
                        }
                }
                // Tracks per-bar delta. ResetBarValues sets it to 0, so every bar starts crossing
                // checks from zero.
                lPrevAlert = lDelta;

            }
            catch { }
        }

        protected override void CreateChartMenu()
        {
            if (!base.ChartControl_IsAlive) return;

            ChartControl_ContextMenuVisibility = null;
            ChartControl_ContextMenu_This = null;

            ToolStripDropDownButton button = new ToolStripDropDownButton();
            ToolStripMenuItem menu = new ToolStripMenuItem();
            if (button != null && menu != null)
            {
                ContextMenuStrip strip = new ContextMenuStrip();
                if (strip == null) return;
                strip.Opening += new System.ComponentModel.CancelEventHandler(ChartControlContextMenu_Opening);
                {
                    // The tags 0–4 must match the switch in OnChartControlMenuItemClick and the
                    // order of the vis array in ChartControlContextMenu_Opening.
                    DeltaBase.MenuItemInfo[] menuItems = new DeltaBase.MenuItemInfo[] { new DeltaBase.MenuItemInfo("", "Total volume", "", 0), new DeltaBase.MenuItemInfo("", "Bid volume", "", 1), new DeltaBase.MenuItemInfo("", "Ask volume", "", 2), new DeltaBase.MenuItemInfo("", "Cumulative delta", "", 3), new DeltaBase.MenuItemInfo("", "Reverse negative delta", "", 4) };
                    CreateContextMenu(menuItems, strip, OnChartControlMenuItemClick, true);
                }
                button.Text = "Show";
                button.ToolTipText = "Visibility settings";
                button.DropDown = strip;
                menu.Text = "Show";
                menu.ToolTipText = "Visibility settings";
                menu.DropDown = strip;
                ChartControl_ContextMenuVisibility = new System.Windows.Forms.ToolStripItem[] { new ToolStripSeparator(), menu };
                ChartControl_ContextMenu_This = new System.Windows.Forms.ToolStripItem[] { new ToolStripSeparator(), button };
            }
        }

        protected override void OnCleanup()
        {
        }

        /// <summary>
        /// Hidden plots point at the shared empty series, while values keep being written to
        /// listDataSeries, so showing a plot again needs no reload.
        /// </summary>
        private void SetDataSeries()
        {
            if (!base.ChartControl_IsAlive) return;

            // Delta slot shows either signed delta or its absolute value.
            base.Values[PLOT_DELTA] = ReverseNegativeDelta ? listDataSeries[PLOT_REVDELTA] : listDataSeries[PLOT_DELTA];
            base.Values[PLOT_VOLUME] = ShowTotalVolume ? listDataSeries[PLOT_VOLUME] : dataSeriesEmpty;
            base.Values[PLOT_BID] = ShowBidVolume ? listDataSeries[PLOT_BID] : dataSeriesEmpty;
            base.Values[PLOT_ASK] = ShowAskVolume ? listDataSeries[PLOT_ASK] : dataSeriesEmpty;
            base.Values[PLOT_CDELTA] = ShowCumulativeDelta ? listDataSeries[PLOT_CDELTA] : dataSeriesEmpty;
        }

        /// <summary>
        /// Resets the session sums and the values of the current bar
        /// </summary>
        private void ResetRemainingValues()
        {
            dOpenValue = 0;
            iTickCounter = 0;
            lTotalDeltaPrevSession = 0;
            lTotalDeltaPrev = 0;
            lTickCounter = 0;
            bBarChange = true;
            lPeriodOver = 0;
            ResetBarValues();
        }

        /// <summary>
        /// Resets the values of the current bar
        /// </summary>
        private void ResetBarValues()
        {
            lTotalVolume = 0;
            lTotalAVolume = 0;
            lTotalBVolume = 0;
            lTotalDelta = 0;
            lTotalDeltaPrev = 0;
            lBSum = 0;
            bTick = true;
            lPrevAlert = 0;
            listDataSeries[PLOT_DELTA].Set(0);
            listDataSeries[PLOT_VOLUME].Set(0);
            listDataSeries[PLOT_BID].Set(0);
            listDataSeries[PLOT_ASK].Set(0);
            // A new bar starts its cumulative plot at the running session total, not at zero.
            listDataSeries[PLOT_CDELTA].Set(lTotalDeltaPrevSession);
            listDataSeries[PLOT_REVDELTA].Set(0);
        }

        /// <summary>
        /// Loads the tick unit bars that belong to the given indicator bar
        /// </summary>
        protected void LoadIndicatorUnitBars(int barIndex, bool inSession)
        {
            // Returns without loading if the bar index is out of range or there are no unit bars.
            if (DataProvider == null || DataProvider.UnitBars == null || DataProvider.UnitBars.Count == 0 || barIndex < 0 || barIndex >= DataProvider.IndicatorBars.Count) return;
            // Only tick unit bars can be split into indicator bars.
            if (DataProvider.UnitBars.Period.Id != PeriodType.Tick) return;
            if (!LoadHistoricalData) return;

            IBar bar = DataProvider.IndicatorBars.Get(barIndex);
            if (bar == null) return;

            DateTime barTime = bar.Time.ToUniversalTime();
            barTime.ToLocalTime();
            double dLowLimit = bar.Open;
            double dHighLimit = bar.Open;
            bool bFirstBrick = false;
            PeriodType periodId = DataProvider.IndicatorBars.Period.Id;
            int periodValue = DataProvider.IndicatorBars.Period.Value;

            // Renko: the tick window reaches one brick beyond the previous bar's range. Bar 0 has
            // no predecessor, so the window is centred on its open.
            if (periodId == PeriodType.Renko)
            {
                if (barIndex == 0)
                {
                    dLowLimit = bar.Open - periodValue * DataProvider.TickSize;
                    dHighLimit = bar.Open + periodValue * DataProvider.TickSize;
                }
                else
                {
                    IBar prevBar = DataProvider.IndicatorBars.Get(barIndex - 1);
                    dLowLimit = prevBar.Low - periodValue * DataProvider.TickSize;
                    dHighLimit = prevBar.High + periodValue * DataProvider.TickSize;
                    // The first unit bar of this brick is counted once with volume 1 and without
                    // advancing iUBIdx. The same unit bar is then read again with its full volume.
                    bFirstBrick = true;
                }
            }
            else if (periodId == PeriodType.Tick)
            {
                // Post-decrement in the loop: exactly periodValue unit bars are loaded. For
                // example, with 5, five passes run and the sixth test sees 0 and stops.
                lTicksLeft = periodValue;
            }
            else if (periodId != PeriodType.Volume && periodId != PeriodType.Range && iUBIdx == 0)
            {
                // skip bars that lie before the first available tick
                DateTime firstTime = DataProvider.UnitBars.Get(iUBIdx).Time.ToUniversalTime();
                if (firstTime >= barTime) return;
                // Loading begins only on a bar whose predecessor ended no later than the first
                // unit bar.
                if (barIndex > 0 && firstTime < DataProvider.IndicatorBars.GetTimeEnd(barIndex - 1).ToUniversalTime()) return;
            }

            // iUBIdx is a cursor kept across calls and reset only in InitializeData, so bars must
            // be loaded in ascending order.
            while (iUBIdx < DataProvider.UnitBars.Count)
            {
                IBar unitBar = DataProvider.UnitBars.Get(iUBIdx);
                if (unitBar == null) break;

                DateTime tickTime = unitBar.Time.ToUniversalTime();
                double dPrice = DataProvider.UnitBars.GetClose(iUBIdx);
                long unitVolume = DataProvider.UnitBars.GetVolume(iUBIdx);
                long vol = unitVolume;
                bool bLastInBrick = false;
                if (bFirstBrick) vol = 1;

                // Volume bars: a unit bar that would overfill the indicator bar is split. The
                // surplus is kept in lPeriodOver. For example, with period 100, lBSum 90 and a
                // unit bar of 25, vol becomes 10 and lPeriodOver becomes 15.
                if (periodId == PeriodType.Volume)
                {
                    if (lPeriodOver > 0)
                    {
                        vol = Math.Min(lPeriodOver, periodValue);
                        lPeriodOver -= vol;
                    }
                    else
                    {
                        // Without overflow, vol stays equal to unitVolume and lPeriodOver becomes
                        // 0.
                        if (lBSum + unitVolume >= periodValue) vol = periodValue - lBSum;
                        lPeriodOver = unitVolume - vol;
                    }
                }
                else if (periodId == PeriodType.Range)
                {
                    // The first tick outside the bar's low/high range stays unconsumed for the
                    // next bar.
                    if (dPrice < bar.Low || dPrice > bar.High) break;
                }
                else if (periodId == PeriodType.Renko)
                {
                    // A tick at or beyond a limit is still counted and consumed. Then the loop
                    // stops, ending this brick.
                    if (dPrice <= dLowLimit || dPrice >= dHighLimit) bLastInBrick = true;
                }
                else if (periodId == PeriodType.Tick)
                {
                    if (lTicksLeft-- == 0) break;
                }
                else if (tickTime >= barTime) break;

                LoadTickDataLocal(barIndex, tickTime, bar.Open, bar.Close, bar.Low, bar.High, dPrice, 0, 0, vol, bTick, bBarChange, true);
                bBarChange = false;
                bTick = false;
                lBSum += vol;
                mBar.T = tickTime;
                lTickCounter++;

                // With a surplus pending, iUBIdx is not advanced. The same unit bar is read again
                // for the next indicator bar, where vol is min(15, 100) = 15.
                if (lPeriodOver > 0) break;
                if (bFirstBrick)
                {
                    bFirstBrick = false;
                }
                else
                {
                    iUBIdx++;
                    if (bLastInBrick) break;
                }
            }

            if (inSession) UpdatePlotValues();
        }

        #region Settings

        private bool _ReverseNegativeDelta = true;
        [Description("")]
        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("07: Reverse negative delta")]
        public bool ReverseNegativeDelta
        {
            get { return _ReverseNegativeDelta; }
            set { _ReverseNegativeDelta = value; }
        }

        /// <summary>
        /// Load historical data (per whole history)
        /// </summary>
        [System.ComponentModel.Description("")]
        [GridCategory("02: Settings")]
        [Gui.Design.DisplayName("04: Load historical data")]
        public bool LoadHistoricalData
        {
            // Maps to Settings.UseUnitBars. When false, LoadIndicatorUnitBars loads nothing.
            get { return Settings.UseUnitBars; }
            set { Settings.UseUnitBars = value; }
        }

        [GridCategory("02: Settings")]
        [Gui.Design.DisplayName("01: Delta calculation mode")]
        [System.ComponentModel.Description("")]
        public EDeltaCalculationMode DeltaCalcMode
        {
            get { return Settings.DeltaCalcMode; }
            set { Settings.DeltaCalcMode = value; }
        }

        [Gui.Design.DisplayName("02: Trade filter mode")]
        [System.ComponentModel.Description("")]
        [GridCategory("02: Settings")]
        public ETradeFilterMode TradeFilterMode
        {
            get { return Settings.TradeFilterMode; }
            set { Settings.TradeFilterMode = value; }
        }

        [Gui.Design.DisplayName("03: Trade filter size")]
        [System.ComponentModel.Description("")]
        [GridCategory("02: Settings")]
        public int TradeFilterSize
        {
            get { return Settings.TradeFilterSize; }
            // Negative sizes are stored as 0.
            set { Settings.TradeFilterSize = Math.Max(value, 0); }
        }
        #endregion

        #region Plots
        /// <summary>
        /// Ask volume that is Buy volume at bar ticks that happen at the Ask price
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries Ask
        {
            get { return Values[0]; }
        }

        /// <summary>
        /// Bid volume that is Sell volume at bar ticks that happen at the Bid price
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries Bid
        {
            get { return Values[1]; }
        }

        /// <summary>
        /// Ask volume minus Bid volume of the bar
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries Delta
        {
            get { return Values[2]; }
        }

        /// <summary>
        /// Delta accumulated over the session
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries CumulativeDelta
        {
            get { return Values[3]; }
        }

        /// <summary>
        /// Sum of the volume at each tick (Bid volume + Ask volume)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries TotalVolume
        {
            get { return Values[4]; }
        }

        [System.Xml.Serialization.XmlIgnore]
        [Browsable(false)]
        public DataSeries ReversedDelta
        {
            get { return dataSeriesReversedDelta; }
        }

        #endregion

        #region Settings

        private Color _ColorDeltaUp = Color.Green;

        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("01: Delta up color")]
        [Description("")]
        [XmlIgnore]
        public Color ColorDeltaUp
        {
            get { return _ColorDeltaUp; }
            set
            {
                _ColorDeltaUp = value;
            }
        }

        /// <summary>
        /// Color is not XML-serializable, so the color is saved through this string.
        /// </summary>
        [Browsable(false)]
        [XmlElement("ColorDeltaUp")]
        public string ColorDeltaUpXml
        {
            get { return ColorEx.ToString(_ColorDeltaUp); }
            set { _ColorDeltaUp = ColorEx.Parse(value); }
        }

        private Color _ColorDeltaDown = Color.Red;

        [Description("")]
        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("02: Delta down color")]
        [XmlIgnore]
        public Color ColorDeltaDown
        {
            get { return _ColorDeltaDown; }
            set
            {
                _ColorDeltaDown = value;
            }
        }

        /// <summary>
        /// String proxy for saving ColorDeltaDown, as with ColorDeltaUpXml.
        /// </summary>
        [XmlElement("ColorDeltaDown")]
        [Browsable(false)]
        public string ColorDeltaDownXml
        {
            get { return ColorEx.ToString(_ColorDeltaDown); }
            set { _ColorDeltaDown = ColorEx.Parse(value); }
        }

        private bool _ShowTotalVolume = true;

        [Description("")]
        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("03: Show total volume")]
        public bool ShowTotalVolume
        {
            get { return _ShowTotalVolume; }
            set
            {
                _ShowTotalVolume = value;
            }
        }

        private bool _ShowBidVolume = true;

        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("04: Show Bid volume")]
        [Description("")]
        public bool ShowBidVolume
        {
            get { return _ShowBidVolume; }
            set
            {
                _ShowBidVolume = value;
            }
        }

        private bool _ShowAskVolume = true;

        [Description("")]
        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("05: Show Ask volume")]
        public bool ShowAskVolume
        {
            get { return _ShowAskVolume; }
            set
            {
                _ShowAskVolume = value;
            }
        }

        private bool _ShowCumulativeDelta = true;

        [GridCategory("03: Display")]
        [Gui.Design.DisplayName("06: Show Cumulative delta")]
        [Description("")]
        public bool ShowCumulativeDelta
        {
            get { return _ShowCumulativeDelta; }
            set
            {
                _ShowCumulativeDelta = value;
            }
        }
        #endregion

        /// <summary>
        /// Called on each bar update
        /// </summary>
        protected override void OnBarUpdateCore()
        {
            DateTime T = Time[0].ToUniversalTime();
            T.ToLocalTime();
            DateTime SSo = DateTime.MinValue, SSc = DateTime.MinValue;
            bool bOP = SessionInfo.GetSessionBeginEnd(T, out SSo, out SSc, true);
            // The session reset runs before the bar reset. ResetRemainingValues also calls
            // ResetBarValues, so both run on the first bar of a session.
            if (SessionInfo.IsNewSession)
            {
                // reset sums on session reset
                ResetRemainingValues();
            }
            // iLastBar makes the bar reset happen once per bar, not on every update.
            if (base.CurrentBar > iLastBar)
            {
                ResetBarValues();
            }
            iLastBar = CurrentBar;
            // The historical path loads from unit bars regardless of session. Plots are updated
            // only when the bar is in session.
            if (Settings.HistoricalData)
            {
                LoadIndicatorUnitBars(CurrentBar, bOP);
                return;
            }

            if (bOP == false) return; // only in session!

            if (bCalculateOnBarClose && !FirstTickOfBar) return;

            // Uses only the last trade seen by OnMarketData, and only if it is non-zero and within
            // the current bar's range.
            if (dMarketData != 0 && !(dMarketData < Low[0]) && dMarketData <= High[0])
            {
                // Skips trades stamped earlier than the last tick already loaded.
                if (dtCurTime < mBar.T) return;
                long vol = lPeriodVol;
                if (DataProvider.IndicatorBars.Period.Id == PeriodType.Volume)
                {
                    if (lPeriodOver > 0)
                    {
                        vol = Math.Min(lPeriodOver, DataProvider.IndicatorBars.Period.Value);
                        lPeriodOver -= vol;
                    }
                    else
                    {
                        // Same surplus split as the historical volume path. For example, with
                        // period 100, lBSum 90 and a trade of 25, 10 go to this bar and 15 carry
                        // over.
                        if (lBSum + lPeriodVol > DataProvider.IndicatorBars.Period.Value) vol = DataProvider.IndicatorBars.Period.Value - lBSum;
                        lPeriodOver = lPeriodVol - vol;
                    }
                }
                LoadTickDataLocal(CurrentBar, dtCurTime, Open[0], Close[0], Low[0], High[0], dMarketData, dCurrBid, dCurrAsk, vol, bTick, bBarChange, false);
                bTick = false;
                bBarChange = false;
                lBSum += vol;
                mBar.T = dtCurTime;
                lTickCounter++;
                UpdatePlotValues();
                return;
            }
        }

        protected override void ClearData()
        {
            if (listData != null) listData.Clear();
        }

        /// <summary>
        /// Bid and ask updates only record the current quote. A trade is stored for the next
        /// OnBarUpdateCore to load.
        /// </summary>
        protected override void OnMarketData(MarketDataEventArgs e)
        {
            if (bStarted && bEnabled && CanProcess())
            {
                if (e.MarketDataType == MarketDataType.Ask)
                {
                    dCurrAsk = e.Price;
                    return;
                }
                if (e.MarketDataType == MarketDataType.Bid)
                {
                    dCurrBid = e.Price;
                    return;
                }
                if (e.MarketDataType == MarketDataType.Last)
                {
                    dtCurTime = e.Time.ToUniversalTime();
                    dMarketData = e.Price;
                    lPeriodVol = e.Volume;
                }
            }
        }

        protected override void ProcessTick(ProfileBar tick)
        {
            if (tick != null && tick.Index >= 0)
            {
                EDeltaCalculationMode thisCalc = DeltaCalcMode;
                // Ticks with Flag3 fall back from Bid/Ask to up/down-tick classification.
                if (tick.Flag3 && DeltaCalcMode == EDeltaCalculationMode.BidAsk) thisCalc = EDeltaCalculationMode.UpDownTick;
                // Both filter modes drop a trade exactly equal to the size. For example, with size
                // 10 and OnlyLargerThan, a 10-lot is ignored.
                if (((TradeFilterMode == ETradeFilterMode.OnlyLargerThan && tick.Volume <= TradeFilterSize)) || ((TradeFilterMode == ETradeFilterMode.OnlySmallerThan && tick.Volume >= TradeFilterSize)))
                {
                    tick.Volume = 0;
                    return;
                }
                // Runs after the filter, so the filter always sees the real trade size.
                if (thisCalc == EDeltaCalculationMode.TicksCount) tick.Volume = 1;
                int iWhat = ProfileMath.ClassifyTick(thisCalc, tick.Value1, tick.Value2, tick.Value3, ref dOpenValue, ref iTickCounter);
                // Result 2 leaves the tick out of every sum, including total volume.
                if (iWhat == 2) return;
                if (iWhat == 0) lTotalBVolume += tick.Volume; //BID
                else
                    if (iWhat == 1) lTotalAVolume += tick.Volume;  //ASK

                // A result other than 0 or 1 still adds to total volume but to neither side.
                lTotalVolume += tick.Volume;
                lTotalDelta = lTotalAVolume - lTotalBVolume;

                if (tick.Flag1)
                {
                    iTickFlag = tick.Index;
                }
                // Adds only the change in bar delta since the previous tick, so the session total
                // never counts a tick twice. For example, if bar delta goes from 3 to 5, the
                // session sum grows by 2. ResetBarValues sets lTotalDeltaPrev to 0, so the first
                // tick of a new bar adds its whole delta.
                lTotalDeltaPrevSession = lTotalDeltaPrevSession + lTotalDelta - lTotalDeltaPrev;
                lTotalDeltaPrev = lTotalDelta;

            }
        }

        void UpdatePlotValues()
        {
            // Zero delta is drawn black regardless of the chosen colors.
            Color deltaColor = lTotalDelta > 0 ? this.ColorDeltaUp : (lTotalDelta == 0 ? Color.Black : this.ColorDeltaDown);
            base.PlotColors[2].Set(0, deltaColor);
            listDataSeries[PLOT_DELTA].Set(lTotalDelta);
            listDataSeries[PLOT_VOLUME].Set(lTotalVolume);
            listDataSeries[PLOT_BID].Set(lTotalBVolume);
            listDataSeries[PLOT_ASK].Set(lTotalAVolume);
            listDataSeries[PLOT_CDELTA].Set(lTotalDeltaPrevSession);
            // Feeds the reversed-delta plot shown when ReverseNegativeDelta is on.
            listDataSeries[PLOT_REVDELTA].Set(Math.Abs(lTotalDelta));
        }

        void ChartControlContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!base.ChartControl_IsAlive || !bStarted || !bEnabled || !CanProcess()) return;

            // Same order as the menu item tags.
            bool[] vis = new bool[] { ShowTotalVolume, ShowBidVolume, ShowAskVolume, ShowCumulativeDelta, ReverseNegativeDelta };
            ChartControlContextMenu_OpeningCommon(sender, e, vis);
        }

        private void OnChartControlMenuItemClick(object sender, System.EventArgs e)
        {
            if (base.ChartControl_IsAlive == false || !bStarted || !bEnabled || !CanProcess()) return;

            System.Windows.Forms.ToolStripMenuItem menu = sender as System.Windows.Forms.ToolStripMenuItem;
            if (menu == null) return;
            // Tag values are those given in CreateChartMenu. Unknown tags change nothing but still
            // refresh the plots.
            switch ((int)menu.Tag)
            {
                case 0: this.ShowTotalVolume = menu.Checked; break;
                case 1: this.ShowBidVolume = menu.Checked; break;
                case 2: this.ShowAskVolume = menu.Checked; break;
                case 3: this.ShowCumulativeDelta = menu.Checked; break;
                case 4: this.ReverseNegativeDelta = menu.Checked; break;
            }

            SetDataSeries();
            base.ChartControl.Refresh();
        }

        #region Alerts

        private List<long> alertList = new List<long>();

        /// <summary>
        /// Alert at specific delta value levels.
        /// </summary>
        [Description("")]
        [GridCategory("04: Alerts")]
        [Gui.Design.DisplayName("01: Delta")]
        [Editor(typeof(Sound_EX_Editor_UI), typeof(UITypeEditor))]
        public string AlertSoundDeltaValue
        {
            get { return _alertSoundDeltaValue; }
            set
            {
                _alertSoundDeltaValue = value;
            }
        }
        private string _alertSoundDeltaValue = @NinjaTrader.Cbi.Core.InstallDir + @"sounds\Alert2.wav"; 

        /// <summary>
        /// Alert at specific delta value levels.
        /// </summary>
        [Description("")]
        [GridCategory("04: Alerts")]
        [Gui.Design.DisplayName("02: Delta values")]
        public string AlertDeltaValues
        {
            get { return _alertDeltaValues; }
            set
            {
                _alertDeltaValues = value;
                alertList.Clear();
                // Levels may be separated by semicolons, spaces or commas. Empty or non-numeric
                // entries are skipped.
                string[] values = _alertDeltaValues.Split( new char[]{';', ' ', ','});
                try
                {
                    long level;
                    foreach (string strLevel in values)
                    {
                        level = 0;
                        if (Int64.TryParse(strLevel, out level))
                            alertList.Add(level);
                    }
                }
                catch {}
                // CheckAlerts relies on ascending order.
                alertList.Sort();
            }
        }
        private string _alertDeltaValues = @"600 1000"; 
        #endregion
    }
}
