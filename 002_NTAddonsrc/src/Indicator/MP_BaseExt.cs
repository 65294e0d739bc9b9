using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using cWBlEhZ;
using ProfileBase;
using uzLbxZ;

namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Base of the market profile indicators: LT_Base (licence gate, chart settings and skins, context menu and toolbar,
    /// resources, bars, unit bars and sessions) under the names Market Profile Plus uses, and the steps of a profile:
    /// the historical bars once, then the live bar; the unit bars it hands on are grouped into TPO periods.
    /// </summary>
    public abstract class MP_BaseExt : LT_Base
    {
        #region Names
        // the kinds of profile the indicator builds
        protected bool BelowBar;
        protected bool UseTPOProfile;
        protected bool UsePriceBreakDown;
        protected bool UseVolumeProfile;
        protected bool UseDeltaProfile;
        protected bool UseIntradayTPOProfile;
        protected bool UseIntradayVolumeProfile;
        protected bool UseIntradayJapaneseProfile;
        protected bool UseSessionSplitting;

        protected string indicatorName { get { return IndicatorName; } set { IndicatorName = value; } }
        /// <summary>The indicator's product in the licence.</summary>
        protected byte indicatorId { get { return licenseDay; } set { licenseDay = value; } }
        protected ProfileSettings profileSettings { get { return Config; } }
        protected VPProfileBars barsData { get { return BarsStructureManager; } }
        protected SessionTracker sessionData { get { return MathHelper; } }
        /// <summary>Context menu items.</summary>
        protected ToolStripItem[] menuItems_ { get { return contextMenuItems; } set { contextMenuItems = value; } }
        /// <summary>Toolbar items.</summary>
        protected ToolStripItem[] sessionsMenuItems_ { get { return toolBarItems; } set { toolBarItems = value; } }

        /// <summary>No error keeps the indicator from running.</summary>
        protected bool isRunning { get { return !hasError; } }
        protected bool isInitialized { get { return initializationFinished; } }
        /// <summary>The historical bars are in the profiles.</summary>
        protected bool isDataLoaded;
        protected bool userMessageNeeded { get { return hasError; } set { hasError = value; } }
        protected string injectedErrorString { get { return ErrorMessage; } set { ErrorMessage = value; } }
        protected int currentBarIndex;
        /// <summary>The chart label with its place holders filled in.</summary>
        protected string chartLabelText { get { return WatermarkText; } }

        protected Graphics chartGraphics { get { return plotGraphics; } }
        protected Rectangle chartBounds { get { return plot; } }
        protected double chartMinPrice { get { return min; } }
        protected double chartMaxPrice { get { return max; } }
        protected int canvasRight { get { return ChartControl.CanvasRight; } }
        #endregion

        #region Hooks
        protected sealed override void OnInitialize()
        {
            InitializeIndicator();
        }

        protected virtual void InitializeIndicator()
        {}

        protected sealed override bool ValidateSettings()
        {
            return CheckInput();
        }

        protected virtual bool CheckInput()
        {
            return true;
        }

        protected sealed override void InitializeContextMenus()
        {
            InitToolStrip();
        }

        protected virtual void InitToolStrip()
        {
            menuItems_ = null;
            sessionsMenuItems_ = null;
        }

        protected sealed override void OnCreateResources()
        {
            EraseRes();
        }

        protected virtual void EraseRes()
        {}

        protected sealed override void OnDisposeResources()
        {
            DisposeRes();
        }

        protected virtual void DisposeRes()
        {}

        protected sealed override void OnSkinChanged()
        {
            ApplySkin();
        }

        protected virtual void ApplySkin()
        {}

        protected sealed override void OnChartAttached()
        {
            AttachChartEvents();
        }

        protected virtual void AttachChartEvents()
        {}

        protected sealed override void OnChartDetaching()
        {
            DetachChartEvents();
        }

        protected virtual void DetachChartEvents()
        {}

        protected sealed override void OnAfterPaint(object sender, PaintEventArgs e)
        {
            PaintXAxis(sender, e);
        }

        protected virtual void PaintXAxis(object sender, PaintEventArgs e)
        {}

        public sealed override void PlotIndicator(Graphics graphics, Rectangle bounds, double min, double max)
        {
            PaintProfile(graphics, bounds, min, max);
        }

        public virtual void PaintProfile(Graphics graphics, Rectangle bounds, double min, double max)
        {}

        protected override void OnStarted()
        {
            RegisterMarketDepth();
        }

        protected virtual void RegisterMarketDepth()
        {}

        // the historical bars go into the profiles at the first update, then each update brings the live bar
        protected override void OnUpdate()
        {
            if (!isDataLoaded)
            {
                ProcessHistoricalBars();
                if (UseSessionSplitting)
                {
                    LoadSplitMergeTemplate();
                }
                isDataLoaded = true;
            }

            ProcessRealtimeBar();
        }

        protected virtual void ProcessHistoricalBars()
        {}

        protected virtual void LoadSplitMergeTemplate()
        {}

        protected virtual void ProcessRealtimeBar()
        {}

        protected override void OnTerminate()
        {
            SafeClearData();
            isDataLoaded = false;
        }

        protected virtual void SafeClearData()
        {}
        #endregion

        #region TPOs
        // the TPO being filled, its trading session, and the unit bar added last with the volume it brought
        private TPOPoint tpo;
        private DateTime sessionBegin = DateTime.MinValue;
        private DateTime sessionEnd = DateTime.MinValue;
        private int unitBarIndex = -1;
        private long unitBarVolume;
        private SortedList<double, long> unitBarPrices;

        /// <summary>
        /// Hands on a unit bar: index, time, open, close, low, high, three unused values, volume, a new unit bar, the
        /// first bar of a session, a historical bar.
        /// </summary>
        protected void AssignChartPoint(int id, DateTime time, double openPrice, double closePrice, double lowPrice, double highPrice, double unusedValue5, double unusedValue6, double unusedValue7, long count, bool isNewUnitBar, bool isFirstBarOfSession, bool isHistorical)
        {
            AddItem(id, time, openPrice, closePrice, lowPrice, highPrice, unusedValue5, unusedValue6, unusedValue7, count, isNewUnitBar, isFirstBarOfSession, isHistorical);
        }

        protected virtual void AddTPO(TPOPoint tpo)
        {}

        // the unit bar joins the TPO of its period (a new TPO for a new period or session); a unit bar given again
        // replaces what it brought before
        protected sealed override void OnItemAdded(ProfileEntry item)
        {
            bool sameBar = tpo != null && item.Index == unitBarIndex && !item.Flag2;

            if (item.Flag2 || sessionBegin == DateTime.MinValue)
            {
                DateTime begin;
                DateTime end;
                sessionData.GetSession(item.Time, out begin, out end, false);
                sessionBegin = begin != DateTime.MinValue ? begin : item.Time;
                sessionEnd = end;
            }

            bool newTPO;
            int timeIndex = 0;
            if (profileSettings.DataType == EDataType.EndOfDay)
            {
                // each unit bar (a day) is a TPO
                newTPO = !sameBar;
                if (tpo != null && !item.Flag2)
                {
                    timeIndex = tpo.TimeIndex + (newTPO ? 1 : 0);
                }
            }
            else
            {
                long length = TimeSpan.FromMinutes(Math.Max(1, profileSettings.LengthTPO)).Ticks;
                timeIndex = (int)Math.Max(0L, ((item.Time - sessionBegin).Ticks - 1L) / length);
                newTPO = tpo == null || item.Flag2 || timeIndex != tpo.TimeIndex;
            }

            if (newTPO)
            {
                TPOPoint previous = tpo;
                tpo = new TPOPoint();
                tpo.IsFirstOfSession = item.Flag2 || previous == null;
                tpo.TimeIndex = timeIndex;
                if (profileSettings.DataType == EDataType.EndOfDay)
                {
                    tpo.time = tpo.IsFirstOfSession ? sessionBegin : previous.Time;
                    tpo.Time = item.Time;
                }
                else
                {
                    tpo.time = sessionBegin.AddMinutes((double)timeIndex * Math.Max(1, profileSettings.LengthTPO));
                    tpo.Time = tpo.time.AddMinutes(Math.Max(1, profileSettings.LengthTPO));
                    if (sessionEnd > tpo.time && sessionEnd < tpo.Time)
                    {
                        tpo.Time = sessionEnd;
                    }
                }
                tpo.open = item.Value1;
                tpo.prices = new SortedList<double, long>();
                tpo.startBar = item.Index;
                sameBar = false;
            }
            else if (sameBar)
            {
                foreach (KeyValuePair<double, long> level in unitBarPrices)
                {
                    tpo.prices[level.Key] -= level.Value;
                }
                tpo.volume -= unitBarVolume;
            }

            tpo.high = Math.Max(tpo.high, item.Value4);
            tpo.low = Math.Min(tpo.low, item.Value3);
            tpo.close = item.Value2;
            tpo.endBar = item.Index;
            tpo.volume += item.Volume;

            unitBarPrices = new SortedList<double, long>();
            ProfileMath.AddVolume(profileSettings, barsData, unitBarPrices, item.Value3, item.Value4, item.Value2, item.Volume);
            foreach (KeyValuePair<double, long> level in unitBarPrices)
            {
                long volume;
                tpo.prices.TryGetValue(level.Key, out volume);
                tpo.prices[level.Key] = volume + level.Value;
            }
            unitBarIndex = item.Index;
            unitBarVolume = item.Volume;

            AddTPO(tpo);
        }
        #endregion

        #region Chart
        protected bool IsReady()
        {
            return IsLicenseManagerReady();
        }

        protected int GetYByPrice(double price)
        {
            return GetYByValue(price);
        }

        protected double GetPriceByY(int y)
        {
            if (chartBounds.Height <= 0)
            {
                return 0d;
            }
            return chartMinPrice + (chartBounds.Bottom - y) * (chartMaxPrice - chartMinPrice) / chartBounds.Height;
        }

        /// <summary>Height of a tick in pixels, the size the TPO letters can take; 0 before the chart is painted.</summary>
        protected int TryGetFontSize()
        {
            if (ChartControl == null || chartMaxPrice <= chartMinPrice)
            {
                return 0;
            }
            return Math.Abs(GetYByPrice(chartMinPrice) - GetYByPrice(chartMinPrice + TickSize));
        }

        /// <summary>What the base shows over the profiles: the message for the user.</summary>
        protected void DrawBaseOverlay(Graphics graphics, Rectangle bounds)
        {
            if (userMessageNeeded)
            {
                DrawErrorMessage(injectedErrorString, graphics, bounds);
            }
        }
        #endregion

        #region Menus
        protected class MenuEntry : MenuItemInfo
        {
            public MenuEntry(string name, string text, string toolTip, int id) : base(name, text, toolTip, id)
            {
            }
        }

        /// <summary>An entry for each value of the enum, with its description.</summary>
        protected MenuEntry[] GetEnumEntries(Type enumType)
        {
            return Array.ConvertAll(CreateMenuItems(enumType), item => new MenuEntry(item.Name, item.Text, item.ToolTip, item.Id));
        }

        protected void FillMenu(MenuEntry[] entries, ContextMenuStrip menu, EventHandler clickHandler, bool checkOnClick)
        {
            AddMenuItems(entries, menu, clickHandler, checkOnClick);
        }

        /// <summary>The entry clicked, checked alone in its menu; -1 when it was checked already.</summary>
        protected int GetMenuEntryNumber(object sender, EventArgs e, bool check)
        {
            return HandleRadioItemClick(sender, e, check);
        }

        protected void SetMenuSelection(object sender, CancelEventArgs e, int selectedId)
        {
            UpdateRadioItems(sender, e, selectedId);
        }

        protected void SetMenuChecks(object sender, CancelEventArgs e, bool[] checkedStates)
        {
            UpdateCheckedItems(sender, e, checkedStates);
        }
        #endregion
    }
}
