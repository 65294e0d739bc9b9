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
    /// Base of LT_DivDelta: the pack's indicator template XnQJjCy under the names DivDelta uses.
    /// It holds nothing of its own; each name stands for the template's member or hook.
    /// </summary>
    public abstract class DeltaBase : XnQJjCy
    {
        protected DeltaBase()
        {
            mBar = new LastCalculation(this);
        }

        #region Members

        protected ProfileSettings Settings { get { return kYDlk; } }
        protected cWBlEhZ.VPProfileBars DataProvider { get { return UjYxjw; } }
        protected SessionManager SessionInfo { get { return UjYxjf; } }
        protected int iLastBar { get { return ufIncWy; } set { ufIncWy = value; } }
        protected readonly LastCalculation mBar;
        protected bool bEnabled { get { return LUGEWM; } }
        protected bool bStarted { get { return uzxdMs; } }
        protected bool bCalculateOnBarClose { get { return uvqKyoy; } }
        protected int AlertID { get { return UNPSufy; } }
        protected string AlertPrefix { get { return DtDyyy; } }
        protected bool ChartControl_IsAlive { get { return eIeFly; } }
        protected ToolStripItem[] ChartControl_ContextMenuVisibility { get { return pjyXIC; } set { pjyXIC = value; } }
        protected ToolStripItem[] ChartControl_ContextMenu_This { get { return XZqYWBy; } set { XZqYWBy = value; } }
        protected string IndicatorName { get { return paGhPA; } set { paGhPA = value; } }
        protected byte IndicatorKind { get { return EOTNw; } set { EOTNw = value; } }

        // The template's switches in the order the Order Flow Chart sets them: scale the chart, restore the chart,
        // then the period types allowed: Renko, Range, Volume, Tick, Second, Minute, Day.
        protected bool bOption1 { get { return JdemX; } set { JdemX = value; } }
        protected bool bOption2 { get { return UDyKHK; } set { UDyKHK = value; } }
        protected bool bOption3 { get { return uyDaFU; } set { uyDaFU = value; } }
        protected bool bOption4 { get { return XagaPC; } set { XagaPC = value; } }
        protected bool bOption5 { get { return XKVeecy; } set { XKVeecy = value; } }
        protected bool bOption6 { get { return uioDELy; } set { uioDELy = value; } }
        protected bool bOption7 { get { return ufTufe; } set { ufTufe = value; } }
        protected bool bOption8 { get { return LohVjdy; } set { LohVjdy = value; } }
        protected bool bOption9 { get { return pdNnio; } set { pdNnio = value; } }

        protected bool CanProcess()
        {
            return DBRRn();
        }

        protected void CreateContextMenu(MenuItemInfo[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick)
        {
            GbLYs(items, menu, handler, checkOnClick);
        }

        protected void ChartControlContextMenu_OpeningCommon(object sender, CancelEventArgs e, bool[] states)
        {
            UBIvjF(sender, e, states);
        }

        protected void LoadTickDataLocal(int barIndex, DateTime time, double open, double close, double low, double high,
            double price, double bid, double ask, long volume, bool newBar, bool newSession, bool historical)
        {
            UKAqCk(barIndex, time, open, close, low, high, price, bid, ask, volume, newBar, newSession, historical);
        }

        protected class MenuItemInfo : pHKEkz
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
                get { return owner.pbsGLY; }
                set { owner.pbsGLY = value; }
            }
        }

        #endregion

        #region Overridable methods

        protected virtual void InitializePlots() { }
        protected virtual bool InitializeData() { return true; }
        protected virtual void OnSetup() { }
        protected virtual void OnReset() { }
        protected virtual void CreateChartMenu() { base.uDEESBy(); }
        protected virtual void OnBarUpdateCore() { }
        protected virtual void ProcessTick(ProfileBar tick) { }
        protected virtual void CheckAlerts() { }
        protected virtual void ClearData() { }
        protected virtual void OnCleanup() { }

        protected sealed override void upHlwl() { InitializePlots(); }
        protected sealed override bool uUTpKJ() { return InitializeData(); }
        protected sealed override void UJErhiy() { OnSetup(); }
        protected sealed override void XgEknPy() { OnReset(); }
        protected sealed override void uDEESBy() { CreateChartMenu(); }
        protected sealed override void LBAnVx() { OnBarUpdateCore(); }
        protected sealed override void XArYUN(ProfileBar data) { ProcessTick(data); }
        protected sealed override void XBpyyky() { CheckAlerts(); }
        protected sealed override void USHsoL() { ClearData(); }
        protected sealed override void LnXwmc() { OnCleanup(); }

        #endregion
    }
}
