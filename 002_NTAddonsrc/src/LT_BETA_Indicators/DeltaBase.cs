#region Using declarations
using System;
using System.ComponentModel;
using System.Windows.Forms;
using pECZXKy;
using uzLbxZ;
#endregion

// This namespace holds all indicators and is required. Do not change it.
namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Base of LT_DivDelta: the pack's indicator template LT_IndicatorTemplate under the names DivDelta uses.
    /// It holds nothing of its own; each name stands for the template's member or hook.
    /// </summary>
    public abstract class DeltaBase : LT_IndicatorTemplate
    {
        protected DeltaBase()
        {
            mBar = new LastCalculation(this);
        }

        #region Members

        protected ProfileSettings Settings { get { return profileSettings; } }
        protected cWBlEhZ.VPProfileBars DataProvider { get { return barsData; } }
        protected SessionManager SessionInfo { get { return sessionData; } }
        protected int iLastBar { get { return lastProcessedBar; } set { lastProcessedBar = value; } }
        protected readonly LastCalculation mBar;
        protected bool bEnabled { get { return LUGEWM; } }
        protected bool bStarted { get { return initializationFinished; } }
        protected bool bCalculateOnBarClose { get { return waitingForNewBar; } }
        protected int AlertID { get { return instanceId; } }
        protected string AlertPrefix { get { return chartLabelText; } }
        protected bool ChartControl_IsAlive { get { return isOnChart; } }
        protected ToolStripItem[] ChartControl_ContextMenuVisibility { get { return contextMenuItems; } set { contextMenuItems = value; } }
        protected ToolStripItem[] ChartControl_ContextMenu_This { get { return toolBarItems; } set { toolBarItems = value; } }
        protected string IndicatorName { get { return indicatorName; } set { indicatorName = value; } }
        protected byte IndicatorKind { get { return EOTNw; } set { EOTNw = value; } }

        // The template's switches in the order the Order Flow Chart sets them: scale the chart, restore the chart,
        // then the period types allowed: Renko, Range, Volume, Tick, Second, Minute, Day.
        protected bool bOption1 { get { return useCustomAutoScale; } set { useCustomAutoScale = value; } }
        protected bool bOption2 { get { return restoreChartSettings; } set { restoreChartSettings = value; } }
        protected bool bOption3 { get { return allowRenkoPeriod; } set { allowRenkoPeriod = value; } }
        protected bool bOption4 { get { return allowRangePeriod; } set { allowRangePeriod = value; } }
        protected bool bOption5 { get { return allowVolumePeriod; } set { allowVolumePeriod = value; } }
        protected bool bOption6 { get { return allowTickPeriod; } set { allowTickPeriod = value; } }
        protected bool bOption7 { get { return allowSecondPeriod; } set { allowSecondPeriod = value; } }
        protected bool bOption8 { get { return allowMinutePeriod; } set { allowMinutePeriod = value; } }
        protected bool bOption9 { get { return allowDayPeriod; } set { allowDayPeriod = value; } }

        protected bool CanProcess()
        {
            return IsReady();
        }

        protected void CreateContextMenu(MenuItemInfo[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick)
        {
            AddMenuItems(items, menu, handler, checkOnClick);
        }

        protected void ChartControlContextMenu_OpeningCommon(object sender, CancelEventArgs e, bool[] states)
        {
            UpdateCheckedItems(sender, e, states);
        }

        protected void LoadTickDataLocal(int barIndex, DateTime time, double open, double close, double low, double high,
            double price, double bid, double ask, long volume, bool newBar, bool newSession, bool historical)
        {
            AddTrade(barIndex, time, open, close, low, high, price, bid, ask, volume, newBar, newSession, historical);
        }

        protected class MenuItemInfo : MenuEntry
        {
            public MenuItemInfo(string name, string text, string toolTip, int tag) : base(name, text, toolTip, tag) { }
        }

        /// <summary>
        /// The last calculation: T is the time of the last tick taken in.
        /// </summary>
        protected sealed class LastCalculation
        {
            private readonly DeltaBase owner;

            public LastCalculation(DeltaBase owner)
            {
                this.owner = owner;
            }

            public DateTime T
            {
                get { return owner.lastProcessedTime; }
                set { owner.lastProcessedTime = value; }
            }
        }

        #endregion

        #region Overridable methods

        protected virtual void InitializePlots() { }
        protected virtual bool InitializeData() { return true; }
        protected virtual void OnSetup() { }
        protected virtual void OnReset() { }
        protected virtual void CreateChartMenu() { base.InitializeContextMenus(); }
        protected virtual void OnBarUpdateCore() { }
        protected virtual void ProcessTick(ProfileBar tick) { }
        protected virtual void CheckAlerts() { }
        protected virtual void ClearData() { }
        protected virtual void OnCleanup() { }

        protected sealed override void OnInitialize() { InitializePlots(); }
        protected sealed override bool InitializeIndicatorData() { return InitializeData(); }
        protected sealed override void OnActivate() { OnSetup(); }
        protected sealed override void OnDeactivate() { OnReset(); }
        protected sealed override void InitializeContextMenus() { CreateChartMenu(); }
        protected sealed override void OnUpdate() { OnBarUpdateCore(); }
        protected sealed override void OnTradeAdded(ProfileBar data) { ProcessTick(data); }
        protected sealed override void CheckIndicatorAlerts() { CheckAlerts(); }
        protected sealed override void OnStarted() { ClearData(); }
        protected sealed override void OnTerminate() { OnCleanup(); }

        #endregion
    }
}
