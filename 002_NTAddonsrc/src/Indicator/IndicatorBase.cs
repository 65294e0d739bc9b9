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
    /// Base of LT_PriceAction: the pack's indicator template LT_IndicatorTemplate under the names Price Action uses.
    /// It holds nothing of its own but the switches below; each other name stands for the template's member or hook.
    /// </summary>
    public abstract class IndicatorBase : LT_IndicatorTemplate
    {
        #region Members

        protected ProfileSettings DataSettings { get { return profileSettings; } }
        protected cWBlEhZ.VPProfileBars NTIndicatorAPI { get { return barsData; } }
        protected SessionManager SessionCalculator { get { return sessionData; } }
        protected int UpdateIndicatorOnCurrentBar { get { return lastProcessedBar; } set { lastProcessedBar = value; } }
        protected string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }
        protected bool IsError { get { return hasError; } set { hasError = value; } }
        protected bool IsVisible { get { return isOnChart; } }
        protected bool IsEnabled { get { return LUGEWM; } }
        protected bool IsInitialized { get { return initializationFinished; } }
        protected string DataSeriesName { get { return chartLabelText; } }
        protected ToolStripItem[] Menu { get { return contextMenuItems; } set { contextMenuItems = value; } }
        protected ToolStripItem[] ChartMenu { get { return toolBarItems; } set { toolBarItems = value; } }

        protected Graphics myGraphics { get { return chartGraphics; } }
        protected Rectangle rectangle { get { return chartBounds; } }
        protected double _minLocal { get { return chartMinPrice; } }
        protected double _maxLocal { get { return chartMaxPrice; } }
        protected int _chartFirstBarVisible { get { return firstPaintedBarIndex; } }
        protected int _chartLastBarVisible { get { return lastPaintedBarIndex; } }

        // LT_IndicatorTemplate has no switch for these: it always uses its menus, mouse events, sessions and own painting.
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
            return IsReady();
        }

        protected int GetXByBarIdx(int barIdx)
        {
            return GetXByBarIndex(barIdx);
        }

        protected int GetYByPrice(double price)
        {
            return GetYByValue(price);
        }

        protected void SetMenuItems(MenuItem[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick)
        {
            AddMenuItems(items, menu, handler, checkOnClick);
        }

        protected void CheckContextMenuItems(object sender, CancelEventArgs e, bool[] states)
        {
            UpdateCheckedItems(sender, e, states);
        }

        protected class MenuItem : MenuEntry
        {
            public MenuItem(string name, string text, string toolTip, int tag) : base(name, text, toolTip, tag) { }
        }

        #endregion

        #region Overridable methods

        /// <summary>
        /// Paints the indicator; LT_IndicatorTemplate's sealed Plot calls it, through PlotIndicator, once the indicator runs.
        /// </summary>
        public new virtual void Plot(Graphics graphics, Rectangle bounds, double min, double max) { }

        protected virtual void InitDrawOptions() { }
        protected virtual bool UpdateIndicatorOnPriceChange() { return true; }
        protected virtual bool ValidateIndicatorSettings() { return true; }
        protected virtual void InitRenderObjects() { }
        protected virtual void DisposeRenderObjects() { }
        protected virtual void FinishedCachingData() { base.InitializeContextMenus(); }
        protected virtual void InitBuffers() { }
        protected virtual void InitIndicator() { }
        protected virtual void OnBarsUpdate() { }
        protected virtual void OnAddMouseEventHandlers() { }
        protected virtual void OnRemoveMouseEventHandlers() { }

        public sealed override void PlotIndicator(Graphics graphics, Rectangle bounds, double min, double max) { Plot(graphics, bounds, min, max); }
        protected sealed override void OnInitialize() { InitDrawOptions(); }
        protected sealed override bool InitializeIndicatorData() { return UpdateIndicatorOnPriceChange(); }
        protected sealed override bool ValidateSettings() { return ValidateIndicatorSettings(); }
        protected sealed override void OnCreateResources() { InitRenderObjects(); }
        protected sealed override void OnDisposeResources() { DisposeRenderObjects(); }
        protected sealed override void InitializeContextMenus() { FinishedCachingData(); }
        protected sealed override void OnActivate() { InitBuffers(); }
        protected sealed override void OnStarted() { InitIndicator(); }
        protected sealed override void OnUpdate() { OnBarsUpdate(); }
        protected sealed override void OnChartAttached() { OnAddMouseEventHandlers(); }
        protected sealed override void OnChartDetaching() { OnRemoveMouseEventHandlers(); }

        #endregion
    }
}
