#region Using declarations
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using pECZXKy;
using uzLbxZ;
#endregion

namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Base of LT_PriceAction: the pack's indicator template XnQJjCy under the names Price Action uses.
    /// It holds nothing of its own but the switches below; each other name stands for the template's member or hook.
    /// </summary>
    public abstract class IndicatorBase : XnQJjCy
    {
        #region Members

        protected ProfileSettings DataSettings { get { return kYDlk; } }
        protected cWBlEhZ.VPProfileBars NTIndicatorAPI { get { return UjYxjw; } }
        protected SessionManager SessionCalculator { get { return UjYxjf; } }
        protected int UpdateIndicatorOnCurrentBar { get { return ufIncWy; } set { ufIncWy = value; } }
        protected string ErrorMessage { get { return IHTZy; } set { IHTZy = value; } }
        protected bool IsError { get { return uNKblZy; } set { uNKblZy = value; } }
        protected bool IsVisible { get { return eIeFly; } }
        protected bool IsEnabled { get { return LUGEWM; } }
        protected bool IsInitialized { get { return uzxdMs; } }
        protected string DataSeriesName { get { return DtDyyy; } }
        protected ToolStripItem[] Menu { get { return pjyXIC; } set { pjyXIC = value; } }
        protected ToolStripItem[] ChartMenu { get { return XZqYWBy; } set { XZqYWBy = value; } }

        protected Graphics myGraphics { get { return nMkmL; } }
        protected Rectangle rectangle { get { return cNALP; } }
        protected double _minLocal { get { return xFSQey; } }
        protected double _maxLocal { get { return pLQMZF; } }
        protected int _chartFirstBarVisible { get { return MNQwoy; } }
        protected int _chartLastBarVisible { get { return uffoOD; } }

        // XnQJjCy has no switch for these: it always uses its menus, mouse events, sessions and own painting.
        protected bool UsesMenu { get; set; }
        protected bool UsesChartMenu { get; set; }
        protected bool UsesMouseEvents { get; set; }
        protected bool UsesSessions { get; set; }
        protected bool UsesCustomRender { get; set; }
        protected bool UsesRenderObjects { get; set; }
        protected bool UsesBarsUpdate { get; set; }
        protected bool SetDefaultLongAlert { get; set; }
        protected bool SetDefaultShortAlert { get; set; }
        protected string ValueGridCategoryName { get; set; }
        protected byte ValueGridCategory { get; set; }

        protected bool CanInteract()
        {
            return DBRRn();
        }

        protected int GetXByBarIdx(int barIdx)
        {
            return LoRqnn(barIdx);
        }

        protected int GetYByPrice(double price)
        {
            return pKnzpG(price);
        }

        protected void SetMenuItems(MenuItem[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick)
        {
            GbLYs(items, menu, handler, checkOnClick);
        }

        protected void CheckContextMenuItems(object sender, CancelEventArgs e, bool[] states)
        {
            UBIvjF(sender, e, states);
        }

        protected class MenuItem : pHKEkz
        {
            public MenuItem(string name, string text, string toolTip, int tag) : base(name, text, toolTip, tag) { }
        }

        #endregion

        #region Overridable methods

        /// <summary>
        /// Paints the indicator; XnQJjCy's sealed Plot calls it, through pbZjyAy, once the indicator runs.
        /// </summary>
        public new virtual void Plot(Graphics graphics, Rectangle bounds, double min, double max) { }

        protected virtual void InitDrawOptions() { }
        protected virtual bool UpdateIndicatorOnPriceChange() { return true; }
        protected virtual bool ValidateIndicatorSettings() { return true; }
        protected virtual void InitRenderObjects() { }
        protected virtual void DisposeRenderObjects() { }
        protected virtual void FinishedCachingData() { base.uDEESBy(); }
        protected virtual void InitBuffers() { }
        protected virtual void InitIndicator() { }
        protected virtual void OnBarsUpdate() { }
        protected virtual void OnAddMouseEventHandlers() { }
        protected virtual void OnRemoveMouseEventHandlers() { }

        public sealed override void pbZjyAy(Graphics graphics, Rectangle bounds, double min, double max) { Plot(graphics, bounds, min, max); }
        protected sealed override void upHlwl() { InitDrawOptions(); }
        protected sealed override bool uUTpKJ() { return UpdateIndicatorOnPriceChange(); }
        protected sealed override bool LtBSWQy() { return ValidateIndicatorSettings(); }
        protected sealed override void sOIun() { InitRenderObjects(); }
        protected sealed override void barzt() { DisposeRenderObjects(); }
        protected sealed override void uDEESBy() { FinishedCachingData(); }
        protected sealed override void UJErhiy() { InitBuffers(); }
        protected sealed override void USHsoL() { InitIndicator(); }
        protected sealed override void LBAnVx() { OnBarsUpdate(); }
        protected sealed override void uDzusNy() { OnAddMouseEventHandlers(); }
        protected sealed override void AwiFP() { OnRemoveMouseEventHandlers(); }

        #endregion
    }
}
