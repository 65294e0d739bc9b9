/*
 * Provides the shared base for chart overlay indicators: the platform's lifecycle overrides are
 * sealed here and call protected virtual hooks that derived indicators fill in. OnStartUp saves
 * the chart's look, checks that the data and session settings fit together, builds the two helper
 * objects from Config, validates the license and starts a timer that re-checks it. It then adds
 * menu and toolbar items, applies a skin and calls OnVerify and OnStarted. The licenseValid and
 * initializationFinished flags gate bar updates, menus and painting. Plot adjusts autoscale
 * margins, hides bars and hands drawing to PlotIndicator, or shows ErrorMessage. Deactivate and
 * OnTermination restore the saved chart settings and detach.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Design;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;
using cWBlEhZ;

namespace NinjaTrader.Indicator
{
    /// <summary>
    /// Indicator for market analysis
    /// </summary>
    public abstract class LT_Base : Indicator
    {
        /// <summary>
        /// Created in OnStartUp from Config and given the primary bar series there; Reset is called
        /// on it in OnTermination.
        /// </summary>
        protected cWBlEhZ.SessionTracker MathHelper;
        /// <summary>
        /// Holds IndicatorBars, which supplies X coordinates, the autoscale high/low range and
        /// TickSize. Created once in OnStartUp from Config and cleaned up in OnTermination.
        /// </summary>
        protected cWBlEhZ.VPProfileBars BarsStructureManager;
        /// <summary>
        /// Re-runs the license check every LicenseCheckInterval milliseconds. Created and started
        /// in OnStartUp, stopped when a check fails, disposed in OnTermination.
        /// </summary>
        protected System.Windows.Forms.Timer licenseTimer;

        #region Names
        /// <summary>
        /// Settings object shared with both helpers, which receive this instance. Grid properties
        /// such as DisplayTimeOffset read and write it directly.
        /// </summary>
        protected uzLbxZ.ProfileSettings Config = new uzLbxZ.ProfileSettings();
        /// <summary>
        /// Lower bound for the periodic license check, which uses the later of this value and the
        /// current time. OnStartUp sets it to the first indicator bar's start time in UTC minus one
        /// minute.
        /// </summary>
        protected DateTime ValidTime = DateTime.MinValue;
        /// <summary>
        /// OnBarUpdate skips bars whose CurrentBar is below this value; -1 lets every bar through.
        /// Reset to -1 when the helpers first receive data.
        /// </summary>
        protected int FirstProcessedBar = -1;
        /// <summary>
        /// Stays -1 until startup completes, then takes the value returned by Settings.NextId().
        /// </summary>
        protected int LicenseValue = -1;
        /// <summary>
        /// Shown in the bottom-right corner by Plot whenever the indicator is not active. Set by
        /// the compatibility checks, a failed license check or a missing license file.
        /// </summary>
        protected string ErrorMessage = string.Empty;
        /// <summary>
        /// Used for Name, the Version property, the watermark box and the disabled title menu item.
        /// It must hold its final value before Initialize runs, because Name is built from it
        /// there.
        /// </summary>
        protected string IndicatorName = "LT Indicator Template";
        /// <summary>
        /// In milliseconds: 3600000 ms is one hour between license checks.
        /// </summary>
        protected int LicenseCheckInterval = 3600000;
        /// <summary>
        /// Upper limit on the pixels per price tick used by the custom autoscale in Plot, which
        /// takes the smaller of this and the height that fits the visible range.
        /// </summary>
        protected double MinTickHeight = 10d;
        /// <summary>
        /// Built once from ChartLabel at the end of a successful startup; when empty, DrawWatermark
        /// draws only the version box.
        /// </summary>
        protected string WatermarkText = string.Empty;
        #endregion

        #region Variables
        /// <summary>
        /// Template for WatermarkText: &lt;I&gt; becomes the instrument's full name, &lt;N&gt; the
        /// master instrument name, &lt;T&gt; the session type description and &lt;V&gt; the session
        /// value, so "&lt;N&gt; &lt;T&gt;" yields the instrument name followed by the session type
        /// text.
        /// </summary>
        private string chartLabel = string.Empty;
        /// <summary>
        /// The chart this instance is attached to. It is changed only through AttachToChart and is
        /// null while detached, unlike the base ChartControl property, which comes from the
        /// platform.
        /// </summary>
        protected ChartControl chartControl;
        /// <summary>
        /// Bounds from the last Plot call; the AfterPaint watermark also positions itself by it, so
        /// before the first Plot it is an empty rectangle at 0,0.
        /// </summary>
        protected Rectangle plot;
        /// <summary>
        /// Holds the min passed into Plot before any custom autoscale widening; PlotIndicator
        /// receives the widened value instead.
        /// </summary>
        protected double min;
        protected double max;
        /// <summary>
        /// Graphics of the most recent Plot call; it is only meaningful during that paint.
        /// </summary>
        protected Graphics plotGraphics;
        /// <summary>
        /// X pixel of LastBarIndexPainted; -1 when the helper or the chart is missing.
        /// </summary>
        protected int lastPaintedBarX;
        /// <summary>
        /// X pixel of the last bar in Bars, computed in each Plot.
        /// </summary>
        protected int lastBarX;
        protected int firstBarIndex;
        /// <summary>
        /// LastBarIndexPainted clipped to Bars.Count - 1.
        /// </summary>
        protected int lastBarIndex;
        /// <summary>
        /// Set once the helpers have received the bar series, so a repeated OnStartUp does not
        /// initialize them again or reset FirstProcessedBar.
        /// </summary>
        protected bool dataInitialized;
        protected bool chartModified;
        /// <summary>
        /// Result of the latest license check; together with initializationFinished it gates menus,
        /// updates and painting.
        /// </summary>
        protected bool licenseValid;
        /// <summary>
        /// True only between a completed startup and deactivation or a failed check. AttachToChart
        /// and the menu methods do nothing while it is false.
        /// </summary>
        protected bool initializationFinished;
        /// <summary>
        /// Set together with ErrorMessage when startup, the license check or the license file
        /// lookup fails.
        /// </summary>
        protected bool hasError;
        /// <summary>
        /// Passed as the first argument of every license check.
        /// </summary>
        protected byte licenseDay;
        /// <summary>
        /// When true, OnStartUp zeroes the price margins and Plot computes its own upper and lower
        /// margins from the visible bars.
        /// </summary>
        protected bool useCustomAutoScale;
        /// <summary>
        /// Deactivate writes the saved chart settings back only when this is true.
        /// </summary>
        protected bool chartSettingsChanged;
        /// <summary>
        /// Pixel heights reserved below and above the bars in the custom autoscale; Plot adds 5 px
        /// to each.
        /// </summary>
        protected int bottomTextHeight;
        protected int topTextHeight;

        // vars for skins
        private bool savedHorizontalGridLines;
        /// <summary>
        /// The saved fields are captured in OnStartUp before any skin or grid change and written
        /// back by Deactivate.
        /// </summary>
        private bool savedVerticalGridLines;
        private double savedBarSpace;
        private int savedBarWidth;
        private int savedBarMarginLeft;
        private int savedBarMarginRight;
        private double savedAutoScaleMarginUpper;
        private double savedAutoScaleMarginLower;
        private AutoScaleMarginType savedAutoScaleMarginType;
        private Color savedBackColor;
        private Color savedAxisColor;
        private Color savedPenColor;
        private Color savedPen2Color;

        /// <summary>
        /// Items inserted into the chart's own context menu. InitializeContextMenus fills the
        /// array, and OnStartUp appends a disabled title item to it.
        /// </summary>
        protected ToolStripItem[] contextMenuItems;
        /// <summary>
        /// Appended to the chart toolbar control named "tsrTool" and removed from it again on
        /// detach.
        /// </summary>
        protected ToolStripItem[] toolBarItems;
        /// <summary>
        /// Text formats recreated by CreateResources on each startup and disposed by
        /// DisposeResources; centerFormat is used by both watermark boxes.
        /// </summary>
        protected StringFormat leftFormat;
        protected StringFormat rightFormat;
        protected StringFormat centerFormat;
        /// <summary>
        /// Skin applied to the chart colors in OnStartUp; other values than DarkSkin and LightSkin
        /// leave the colors unchanged.
        /// </summary>
        private EUsedSkin usedSkin;
        /// <summary>
        /// Alerts are checked only on real-time bars and only while this is true.
        /// </summary>
        private bool enableAlerts;
        #endregion

        protected LT_Base()
        {
        }

        /// <summary>
        /// Returns Name, which Initialize sets to " [LT] " followed by IndicatorName.
        /// </summary>
        public override string ToString()
        {
            return base.Name;
        }

        /// <summary>
        /// Read-only in the property grid. The setter discards its value, so the displayed text
        /// always comes from IndicatorName and Settings.Version.
        /// </summary>
        [ReadOnly(true)]
        [DisplayNameAttribute("Version")]
        [Description("")]
        [GridCategoryAttribute("General")]
        public string Version
        {
            get => IndicatorName + " v." + Settings.Version;
            set {  }
        }

        [GridCategoryAttribute("General")]
        [Description("")]
        [DisplayNameAttribute("Used skin")]
        public EUsedSkin UsedSkin
        {
            get { return usedSkin; }
            // OnSkinChanged runs on every assignment, even when the value is unchanged and even
            // before startup.
            set
            {
                usedSkin = value;
                OnSkinChanged();
            }
        }

        [GridCategoryAttribute("General")]
        [Description("")]
        [DisplayNameAttribute("Display time offset")]
        public int DisplayTimeOffset
        {
            // Stored in Config, not in a field, so the helpers that hold Config see the same
            // value.
            get { return Config.DisplayTimeOffset; }
            set { Config.DisplayTimeOffset = value; }
        }

        [Description("")]
        [DisplayNameAttribute("Chart label")]
        [GridCategoryAttribute("General")]
        public string ChartLabel
        {
            get { return chartLabel; }
            set { chartLabel = value; }
        }

        #region MForm Methods
        [DisplayNameAttribute("Enable alerts")]
        [GridCategoryAttribute("General")]
        [Description("")]
        public bool EnableAlerts
        {
            get { return enableAlerts; }
            set { enableAlerts = value; }
        }
        #endregion

        /// <summary>
        /// The default leaves both arrays null, so no context menu or toolbar items are added;
        /// derived classes override this to supply items before the title item is appended.
        /// </summary>
        protected virtual void InitializeContextMenus()
        {
            contextMenuItems = null;
            toolBarItems = null;
        }

        /// <summary>
        /// Builds one entry per enum name in declaration order. Text comes from the name's
        /// description, Name and ToolTip are empty, and Id is the position, not the enum value: for
        /// values A=5 and B=10 the Ids are 0 and 1.
        /// </summary>
        protected LT_Base.MenuItemInfo[] CreateMenuItems(Type enumType)
        {
            int num = Enum.GetValues(enumType).Length;
            LT_Base.MenuItemInfo[] items = new LT_Base.MenuItemInfo[num];
            for (int i = 0; i < num; i++)
            {
                string text = Enum.GetNames(enumType)[i];
                items[i] = new LT_Base.MenuItemInfo("", cWBlEhZ.EnumDescriptionConverter.GetDescription(enumType, text), "", i);
            }
            return items;
        }

        /// <summary>
        /// A Text of "-" becomes a separator. The first null entry ends the method, so later
        /// entries are not added. Id is stored in Tag, which HandleRadioItemClick and
        /// UpdateRadioItems cast back to int.
        /// </summary>
        protected void AddMenuItems(LT_Base.MenuItemInfo[] items, ContextMenuStrip contextMenuStrip, EventHandler clickHandler, bool checkOnClick)
        {
            if (items != null && contextMenuStrip != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    LT_Base.MenuItemInfo tag = items[i];
                    if (tag == null)
                    {
                        return;
                    }
                    if (tag.Text.CompareTo("-") == 0)
                    {
                        ToolStripSeparator item = new ToolStripSeparator();
                        contextMenuStrip.Items.Add(item);
                    }
                    else
                    {
                        ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(tag.Text);
                        toolStripMenuItem.Name = tag.Name;
                        // An empty tooltip falls back to the item text, which is always the case
                        // for entries made by CreateMenuItems.
                        toolStripMenuItem.ToolTipText = (string.IsNullOrEmpty(tag.ToolTip) ? tag.Text : tag.ToolTip);
                        toolStripMenuItem.Tag = tag.Id;
                        toolStripMenuItem.CheckOnClick = checkOnClick;
                        if (clickHandler != null)
                        {
                            toolStripMenuItem.Click += clickHandler;
                        }
                        contextMenuStrip.Items.Add(toolStripMenuItem);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts into the chart's shared context menu, so the indicator's items appear among the
        /// platform's own entries.
        /// </summary>
        private void AddContextMenuItems()
        {
            // add Indicator to chart's context menu
            if (licenseValid && initializationFinished && chartControl != null && contextMenuItems != null)
            {
                ContextMenuStrip contextMenuStrip = chartControl.ContextMenuStrip;
                if (contextMenuStrip == null)
                {
                    return;
                }
                try
                {
                    for (int i = 0; i < contextMenuItems.Length; i++)
                    {
                        if (contextMenuItems[i] != null)
                        {
                            // Each item is inserted at index 7, so later items land above earlier
                            // ones: [A, B, Title] ends up as Title, B, A from position 7 on. If
                            // the menu has fewer than 7 items, Insert throws, the catch swallows
                            // it and the remaining items are skipped.
                            contextMenuStrip.Items.Insert(7, contextMenuItems[i]);
                        }
                    }
                }
                catch
                {
                }

                // The handlers are subscribed even when an insert failed. RemoveContextMenuItems
                // unsubscribes them with delegates built from the same method and target, which
                // match.
                contextMenuStrip.Opening += new CancelEventHandler(ContextMenu_Opening);
                contextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(ContextMenu_ItemClicked);
            }
        }

        /// <summary>
        /// Runs regardless of the license flags, so items added earlier are removed even after the
        /// license turned invalid.
        /// </summary>
        private void RemoveContextMenuItems()
        {
            // remove Indicator from chart's context menu
            if (chartControl != null && contextMenuItems != null)
            {
                ContextMenuStrip contextMenuStrip = chartControl.ContextMenuStrip;
                if (contextMenuStrip == null)
                {
                    return;
                }
                try
                {
                    for (int i = 0; i < contextMenuItems.Length; i++)
                    {
                        if (contextMenuItems[i] != null)
                        {
                            contextMenuStrip.Items.Remove(contextMenuItems[i]);
                        }
                    }
                }
                catch
                {
                }

                contextMenuStrip.Opening -= new CancelEventHandler(ContextMenu_Opening);
                contextMenuStrip.ItemClicked -= new ToolStripItemClickedEventHandler(ContextMenu_ItemClicked);
            }
        }

        /// <summary>
        /// Finds the toolbar by control name among the chart's direct children only, because the
        /// search flag is false. Items are appended at the end.
        /// </summary>
        protected virtual void AddToolBarItems()
        {
            // add Indicator to menu
            if (licenseValid && initializationFinished && chartControl != null && chartControl.ToolBarEnabled && toolBarItems != null)
            {
                Control[] controls = chartControl.Controls.Find("tsrTool", false);
                if (controls != null && controls.Length != 0)
                {
                    ToolStrip toolStrip = controls[0] as ToolStrip;
                    if (toolStrip == null)
                    {
                        return;
                    }
                    try
                    {
                        for (int i = 0; i < toolBarItems.Length; i++)
                        {
                            toolStrip.Items.Add(toolBarItems[i]);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AddToolBarItems but is not gated by the license flags, so detaching always tries
        /// to remove.
        /// </summary>
        protected virtual void RemoveToolBarItems()
        {
            // remove Indicator from menu
            if (chartControl != null && chartControl.ToolBarEnabled && toolBarItems != null)
            {
                Control[] controls = chartControl.Controls.Find("tsrTool", false);
                if (controls != null && controls.Length != 0)
                {
                    ToolStrip toolStrip = controls[0] as ToolStrip;
                    if (toolStrip == null)
                    {
                        return;
                    }
                    try
                    {
                        for (int i = 0; i < toolBarItems.Length; i++)
                        {
                            toolStrip.Items.Remove(toolBarItems[i]);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Hook that runs after the three standard formats exist; OnDisposeResources runs before
        /// they are disposed.
        /// </summary>
        protected virtual void OnCreateResources()
        {}
        protected virtual void OnDisposeResources()
        {}

        /// <summary>
        /// Each existing format is disposed before being replaced, because OnStartUp, which calls
        /// this, can run more than once on the same instance. All three center text vertically and
        /// trim at word boundaries; only the horizontal alignment differs.
        /// </summary>
        private void CreateResources()
        {
            if (leftFormat != null)
            {
                leftFormat.Dispose();
            }
            leftFormat = new StringFormat();
            leftFormat.LineAlignment = StringAlignment.Center;
            leftFormat.Alignment = StringAlignment.Near;
            leftFormat.Trimming = StringTrimming.Word;

            if (rightFormat != null)
            {
                rightFormat.Dispose();
            }
            rightFormat = new StringFormat();
            rightFormat.LineAlignment = StringAlignment.Center;
            rightFormat.Alignment = StringAlignment.Far;
            rightFormat.Trimming = StringTrimming.Word;

            if (centerFormat != null)
            {
                centerFormat.Dispose();
            }
            centerFormat = new StringFormat();
            centerFormat.LineAlignment = StringAlignment.Center;
            centerFormat.Alignment = StringAlignment.Center;
            centerFormat.Trimming = StringTrimming.Word;

            OnCreateResources();
        }

        private void DisposeResources()
        {
            // Runs first, so derived resources are released while the shared formats still exist.
            OnDisposeResources();
            if (leftFormat != null)
            {
                leftFormat.Dispose();
            }
            if (rightFormat != null)
            {
                rightFormat.Dispose();
            }
            if (centerFormat != null)
            {
                centerFormat.Dispose();
            }
        }

        protected virtual void OnActivate()
        {}

        protected virtual void OnDeactivate()
        {}

        /// <summary>
        /// When bars are hidden, each bar body and outline is set transparent before the hook runs.
        /// The flag is then set, and the instance attaches to the platform chart.
        /// </summary>
        protected void Activate()
        {
            if (!Config.ShowBars)
            {
                for (int i = 0; i < Bars.Count; i++)
                {
                    // num runs from CurrentBar down to CurrentBar - Bars.Count + 1. With 100 bars
                    // and CurrentBar 99 that is 99 down to 0, one index per bar.
                    int num = CurrentBar - i;
                    BarColorSeries[num] = Color.Transparent;
                    CandleOutlineColorSeries[num] = Color.Transparent;
                }
            }

            OnActivate();

            initializationFinished = true;
            AttachToChart(ChartControl);
        }

        protected void Deactivate()
        {
            // Cleared first, so nothing attaches while the chart is being restored.
            initializationFinished = false;

            if (!Config.ShowBars)
            {
                for (int i = 0; i < Bars.Count; i++)
                {
                    int num = CurrentBar - i;
                    // Restores platform colors: up color when close is above open, otherwise down
                    // color (a flat bar gets the down color), with a black outline.
                    BarColorSeries[num] = (Close[num] > Open[num] ? ChartControl.UpColor : ChartControl.DownColor);
                    CandleOutlineColorSeries[num] = Color.Black;
                }
            }

            // Skin and grid settings are written back only when chartSettingsChanged is set. The
            // pen colors go through the platform ChartControl, the rest through the attached
            // chartControl.
            if (chartControl != null && chartSettingsChanged)
            {
                chartControl.HorizontalGridLines = savedHorizontalGridLines;
                chartControl.VerticalGridLines = savedVerticalGridLines;
                chartControl.BarWidth = savedBarWidth;
                chartControl.BarSpaceIntern = savedBarSpace;
                chartControl.BarMarginLeft = savedBarMarginLeft;
                chartControl.BarMarginRight = savedBarMarginRight;
                chartControl.AutoScaleMarginLowerRight = savedAutoScaleMarginLower;
                chartControl.AutoScaleMarginUpperRight = savedAutoScaleMarginUpper;
                chartControl.AutoScaleMarginTypeRight = savedAutoScaleMarginType;
                chartControl.BackColor = savedBackColor;
                chartControl.AxisColor = savedAxisColor;
                ChartControl.ChartStyle.Pen.Color = savedPenColor;
                ChartControl.ChartStyle.Pen2.Color = savedPen2Color;
            }

            OnDeactivate();

            // Detaching with null removes the menu and toolbar items and the handlers. Because the
            // flag is false, nothing is attached again.
            AttachToChart(null);
            // Cleared again after OnDeactivate, so a hook cannot leave the indicator marked as
            // running.
            initializationFinished = false;
        }

        #region Virtual methods

        /// <summary>
        /// Last step of CheckDataCompatibility; an override returns false after setting
        /// ErrorMessage, which stops startup with hasError set.
        /// </summary>
        protected virtual bool ValidateSettings()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Allowed combinations: Tick data needs a Minute or Day session and Tick, Minute, Range or
        /// Volume bars. EndOfDay needs a Week, Month or Year session and Day, Week, Month or Year
        /// bars. Minute data allows Minute through Year sessions and Minute, Day, Week, Month,
        /// Year, Range or Volume bars. Other data types go straight to ValidateSettings. For
        /// example, Minute data on Range bars with a Day session passes, while EndOfDay with a Day
        /// session fails.
        /// </summary>
        private bool CheckDataCompatibility()
        {
            // Eliminate unusable combination session type - data type
            if (BarsArray[0] == null || BarsArray[0].Count == 0)
            {
                ErrorMessage = "No data available";
                return false;
            }

            if (Config.DataType == EDataType.Tick)
            {
                if (Config.DataType == EDataType.EndOfDay)
                {
                    ErrorMessage = "Tick data lze použít pouze s nastaveným typem dat Minute";
                    return false;
                }
                if (Config.SessionType != ESessionType.Minute && Config.SessionType != ESessionType.Day)
                {
                    ErrorMessage = "Tick data lze použít pouze se session typu Minute, Day";
                    return false;
                }

                if (BarsArray[0].Period.Id != PeriodType.Tick && BarsArray[0].Period.Id != PeriodType.Minute &&
                    BarsArray[0].Period.Id != PeriodType.Range && BarsArray[0].Period.Id != PeriodType.Volume)
                {
                    ErrorMessage = "Tick data lze použít pouze s daty Tick, Minute, Range, Volume";
                    return false;
                }
            }

            if (Config.DataType == EDataType.EndOfDay)
            {
                // Session times are switched off in Config for end-of-day data before the checks,
                // so the change stays even when a later check fails.
                Config.UseSessionTimes = false;
                if (Config.SessionType != ESessionType.Week && Config.SessionType != ESessionType.Month &&
                    Config.SessionType != ESessionType.Year)
                {
                    ErrorMessage = "End Of Day data lze použít pouze se session typu Week, Month, Year";
                    return false;
                }

                if (BarsArray[0].Period.Id != PeriodType.Day && BarsArray[0].Period.Id != PeriodType.Week &&
                    BarsArray[0].Period.Id != PeriodType.Month && BarsArray[0].Period.Id != PeriodType.Year)
                {
                    ErrorMessage = "End Of Day data lze použít pouze s daty Day, Week, Month, Year";
                    return false;
                }
            }
            else if (Config.DataType == EDataType.Minute)
            {
                if (Config.SessionType != ESessionType.Minute && Config.SessionType != ESessionType.Day &&
                    Config.SessionType != ESessionType.Week && Config.SessionType != ESessionType.Month &&
                    Config.SessionType != ESessionType.Year)
                {
                    ErrorMessage = "Minute data lze použít pouze se session typu Minute, Day, Week, Month, Year";
                    return false;
                }

                if (BarsArray[0].Period.Id != PeriodType.Minute && BarsArray[0].Period.Id != PeriodType.Day &&
                    BarsArray[0].Period.Id != PeriodType.Week && BarsArray[0].Period.Id != PeriodType.Month &&
                    BarsArray[0].Period.Id != PeriodType.Year && BarsArray[0].Period.Id != PeriodType.Range &&
                    BarsArray[0].Period.Id != PeriodType.Volume)
                {
                    ErrorMessage = "Minute data lze použít pouze s daty Minute, Day, Week, Month, Year, Range, Volume";
                    return false;
                }
            }

            return ValidateSettings();
        }


        #region Handlers
        /// <summary>
        /// Returns at once when the chart is unchanged, which keeps the per-bar call from
        /// OnBarUpdate cheap. Otherwise everything on the old chart is detached first, so items
        /// never end up on two charts.
        /// </summary>
        private void AttachToChart(ChartControl newChartControl)
        {
            if (newChartControl == chartControl) return;
            DetachChartHandlers();
            RemoveContextMenuItems();
            RemoveToolBarItems();

            chartControl = newChartControl;

            // indicator used
            if (licenseValid && initializationFinished && chartControl != null)
            {
                chartControl.ShowScrollBar = true;
                chartControl.ShowBarsRequired = false;
                chartControl.AutoScroll = true;
                AttachChartHandlers();
                AddContextMenuItems();
                AddToolBarItems();
            }
        }

        /// <summary>
        /// Returns the clicked item's Id, or -1 when the indicator is inactive, the sender is not a
        /// menu item, the item is already checked or it has no owner. Only the first checked
        /// sibling is unchecked. A sibling that is not a menu item, such as a separator, ends the
        /// scan with -1 before any change. Example: Ids 0, 1, 2 with 1 checked; clicking 2 with
        /// check true unchecks 1, checks 2 and returns 2.
        /// </summary>
        protected int HandleRadioItemClick(object sender, EventArgs e, bool check)
        {
            if (sender == null || e == null)
            {
                return -1;
            }

            if (IsLicenseManagerReady() && licenseValid && initializationFinished && chartControl != null)
            {
                ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
                if (toolStripMenuItem == null)
                {
                    return -1;
                }
                if (toolStripMenuItem.Checked)
                {
                    return -1;
                }
                ToolStrip toolStrip = toolStripMenuItem.Owner;
                if (toolStrip == null)
                {
                    return -1;
                }
                for (int i = 0; i < toolStrip.Items.Count; i++)
                {
                    ToolStripMenuItem toolStripMenuItem2 = toolStrip.Items[i] as ToolStripMenuItem;
                    if (toolStripMenuItem2 == null)
                    {
                        return -1;
                    }
                    if (toolStripMenuItem2.Checked)
                    {
                        toolStripMenuItem2.Checked = false;
                        break;
                    }
                }
                if (check)
                {
                    toolStripMenuItem.Checked = true;
                }
                // Tag must hold the boxed int set by AddMenuItems; any other Tag makes this cast
                // throw.
                return (int) toolStripMenuItem.Tag;
            }
            return -1;
        }

        /// <summary>
        /// Meant for a menu Opening handler: it checks exactly the item whose Tag equals selectedId
        /// and unchecks the rest. Opening is cancelled when the sender is not a ContextMenuStrip or
        /// any item is not a menu item.
        /// </summary>
        protected void UpdateRadioItems(object sender, CancelEventArgs e, int selectedId)
        {
            if (IsLicenseManagerReady() && licenseValid && initializationFinished && chartControl != null)
            {
                ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
                if (contextMenuStrip == null)
                {
                    e.Cancel = true;
                    return;
                }
                for (int i = 0; i < contextMenuStrip.Items.Count; i++)
                {
                    ToolStripMenuItem toolStripMenuItem = contextMenuStrip.Items[i] as ToolStripMenuItem;
                    if (toolStripMenuItem == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                    toolStripMenuItem.Checked = (selectedId == (int) toolStripMenuItem.Tag);
                }
            }
        }

        /// <summary>
        /// Needs exactly one state per item in the same order; a count mismatch or a non-menu item
        /// cancels the opening instead of applying partial states.
        /// </summary>
        protected void UpdateCheckedItems(object sender, CancelEventArgs e, bool[] checkedStates)
        {
            if (IsLicenseManagerReady() && licenseValid && initializationFinished && chartControl != null && checkedStates != null)
            {
                ContextMenuStrip contextMenuStrip = sender as ContextMenuStrip;
                if (contextMenuStrip == null)
                {
                    e.Cancel = true;
                    return;
                }
                if (contextMenuStrip.Items.Count != checkedStates.Length)
                {
                    e.Cancel = true;
                    return;
                }
                for (int i = 0; i < contextMenuStrip.Items.Count; i++)
                {
                    ToolStripMenuItem toolStripMenuItem = contextMenuStrip.Items[i] as ToolStripMenuItem;
                    if (toolStripMenuItem == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                    toolStripMenuItem.Checked = checkedStates[i];
                }
            }
        }
        #endregion

        #region Virtual methods

        /// <summary>
        /// Called from AttachChartHandlers once a chart is set; OnChartDetaching is called before
        /// the menu items are removed.
        /// </summary>
        protected virtual void OnChartAttached()
        {}

        protected virtual void OnChartDetaching()
        {}

        protected virtual void OnAfterPaint(object sender, PaintEventArgs e)
        {}
        #endregion

        /// <summary>
        /// Runs the attach hook only when a chart is set; AttachToChart calls it before adding menu
        /// items.
        /// </summary>
        protected void AttachChartHandlers()
        {
            if (chartControl == null)
            {
                return;
            }

            OnChartAttached();
        }

        protected void DetachChartHandlers()
        {
            if (chartControl == null)
            {
                return;
            }

            OnChartDetaching();
        }

        /// <summary>
        /// The watermark is drawn on every paint, even while the indicator is inactive; the derived
        /// paint hook runs only while licensed and started.
        /// </summary>
        protected void ChartControl_AfterPaint(object sender, PaintEventArgs e)
        {
            DrawWatermark(e.Graphics, plot);
            if (licenseValid && initializationFinished)
            {
                OnAfterPaint(sender, e);
            }
        }


        #region Events
        /// <summary>
        /// Subscribed to the chart's whole context menu, so this fires every time that menu opens,
        /// not only for the indicator's own items.
        /// </summary>
        protected virtual void ContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!licenseValid || !initializationFinished || chartControl == null)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Also fires for the platform's own items in the chart menu, so overrides must recognize
        /// their own items.
        /// </summary>
        protected virtual void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        /// <summary>
        /// Runs CheckLicense through TriggerCustomEvent with bars index 0; the interval passed as
        /// state is not used by CheckLicense.
        /// </summary>
        private void LicenseTimer_Tick(object sender, EventArgs e)
        {
            TriggerCustomEvent(CheckLicense, 0, licenseTimer.Interval);
        }


        /// <summary>
        /// Uses the later of ValidTime and now as the reference date. A failed check deactivates
        /// the indicator and stops the timer, so no further checks run. The refresh repaints, so
        /// Plot switches to the inactive path. Without a license manager or chart, only the started
        /// flag is cleared and the timer keeps running.
        /// </summary>
        private void CheckLicense(object state)
        {
            if (IsLicenseManagerReady() && chartControl != null)
            {
                DateTime referenceDate = ValidTime > DateTime.Now ? ValidTime : DateTime.Now;
                licenseValid = Settings.LicMan.AAQzqY(licenseDay, referenceDate, false);
                if (!licenseValid)
                {
                    initializationFinished = false;
                    Deactivate();
                    licenseTimer.Stop();
                }

                chartControl.Refresh();
            }
            else
            {
                initializationFinished = false;
            }
        }


        #endregion

        #region API
        /// <summary>
        /// Called at the end of Initialize, and only when a license manager exists.
        /// </summary>
        protected virtual void OnInitialize()
        {}

        /// <summary>
        /// Called after menus and skin are applied; returning false detaches from the chart and
        /// ends startup before OnStarted.
        /// </summary>
        protected virtual bool OnVerify()
        {
            return true;
        }

        /// <summary>
        /// Called in OnTermination before the helpers are reset and the formats disposed.
        /// </summary>
        protected virtual void OnTerminate()
        {}

        /// <summary>
        /// Called once per primary-series update while the indicator is active and CurrentBar has
        /// reached FirstProcessedBar.
        /// </summary>
        protected virtual void OnUpdate()
        {}

        /// <summary>
        /// Receives the price range after any custom autoscale widening, which can differ from the
        /// min and max fields.
        /// </summary>
        public virtual void PlotIndicator(Graphics graphics, Rectangle bounds, double min, double max)
        {}

        protected virtual void OnSkinChanged()
        {}

        /// <summary>
        /// Called only on real-time updates and only when EnableAlerts is set.
        /// </summary>
        protected virtual void CheckAlerts()
        {}

        /// <summary>
        /// Called once startup succeeds, after OnVerify and before the grid and autoscale changes.
        /// </summary>
        protected virtual void OnStarted()
        {}
        #endregion

        #region Common methods

        /// <summary>
        /// Config is assigned at declaration, so in practice this reports whether the license
        /// manager exists.
        /// </summary>
        protected bool IsLicenseManagerReady()
        {
            return Config != null && Settings.LicMan != null;
        }

        /// <summary>
        /// Packs one bar's values into a new entry and passes it to OnItemAdded; the base class
        /// stores nothing. Open goes to Value1, close to Value2, low to Value3, high to Value4, the
        /// three extra values to Value5 through Value7 and count to Volume. The time is converted
        /// to UTC.
        /// </summary>
        protected void AddItem(int id, DateTime time, double openPrice, double closePrice, double lowPrice, double highPrice, double unusedValue5, double unusedValue6, double unusedValue7, long count, bool isNewUnitBar, bool isFirstBarOfSession, bool isHistorical)
        {
            cWBlEhZ.ProfileEntry item = new cWBlEhZ.ProfileEntry();
            if (item != null)
            {
                item.Index = id;
                item.Time = time.ToUniversalTime();
                item.Value7 = unusedValue7;
                item.Value6 = unusedValue6;
                item.Value2 = closePrice;
                item.Flag1 = isNewUnitBar;
                item.Flag2 = isFirstBarOfSession;
                item.Value4 = highPrice;
                item.Flag3 = isHistorical;
                item.Value3 = lowPrice;
                item.Value1 = openPrice;
                item.Value5 = unusedValue5;
                item.Volume = count;
                OnItemAdded(item);
            }
        }

        protected virtual void OnItemAdded(cWBlEhZ.ProfileEntry item)
        {}

        /// <summary>
        /// Maps an index in the helper's IndicatorBars to an X pixel; returns -1 when the helper or
        /// the chart is missing.
        /// </summary>
        protected int GetXByBarIndex(int barIndex)
        {
            if (BarsStructureManager != null && chartControl != null)
            {
                return chartControl.GetXByBarIdx(BarsStructureManager.IndicatorBars, barIndex);
            }
            return -1;
        }

        /// <summary>
        /// Maps a price to a Y pixel through this indicator's scale. It returns -1 when the helper
        /// or the chart is missing, even though the helper itself is not used.
        /// </summary>
        protected int GetYByValue(double value)
        {
            if (BarsStructureManager != null && chartControl != null)
            {
                return chartControl.GetYByValue(this, value);
            }
            return -1;
        }
        #endregion

        // Indicator initialization
        protected sealed override void Initialize()
        {
            Name = " [LT] " + IndicatorName; // suffix against duplicity in NT
            Overlay = true;
            // Not waiting for bar close means OnBarUpdate runs on every incoming tick.
            base.CalculateOnBarClose = false;
            base.ZOrder = 1;

            DrawOnPricePanel = true;
            DisplayInDataBox = false;
            BarsRequired = 0;
            // Infinite lookback keeps the bar color series indexable back to the first bar, which
            // Activate and Deactivate rely on.
            base.MaximumBarsLookBack = MaximumBarsLookBack.Infinite;

            // Each flag starts cleared; only OnStartUp can set the indicator running.
            licenseValid = false;
            initializationFinished = false;
            dataInitialized = false;
            chartModified = false;
            hasError = false;
            ErrorMessage = string.Empty;

            // Without a license manager the helpers are left as they are and OnInitialize is
            // skipped. The IsLicenseManagerReady checks then keep the indicator inactive. The
            // logged text is left as written.
            if (Settings.LicMan == null)
            {
                // Error when instantiation
                Settings.LogToFile("chyba v licencování");
                return;
            }

            // Both helpers are cleared, so OnStartUp builds new ones from the current Config.
            BarsStructureManager = null;
            MathHelper = null;
            OnInitialize();
        }

        // first initialization after add indicator to chart
        protected sealed override void OnStartUp()
        {
            // The AfterPaint subscription that follows is made before the license manager check,
            // so the watermark is painted even when startup stops early. OnTermination removes it.
            base.OnStartUp();

            // init handlers
            base.ChartControl.AfterPaint += ChartControl_AfterPaint;

            // store chart settings
            if (!IsLicenseManagerReady()) return;
            // Captured before any skin, grid or margin change below, so Deactivate can put the
            // chart back as it was.
            savedHorizontalGridLines = base.ChartControl.HorizontalGridLines;
            savedVerticalGridLines = base.ChartControl.VerticalGridLines;
            savedBarWidth = base.ChartControl.BarWidth;
            savedBarSpace = base.ChartControl.BarSpaceIntern;
            savedBarMarginLeft = base.ChartControl.BarMarginLeft;
            savedBarMarginRight = base.ChartControl.BarMarginRight;
            savedAutoScaleMarginUpper = base.ChartControl.AutoScaleMarginUpperRight;
            savedAutoScaleMarginLower = base.ChartControl.AutoScaleMarginLowerRight;
            savedAutoScaleMarginType = base.ChartControl.AutoScaleMarginTypeRight;
            savedBackColor = base.ChartControl.BackColor;
            savedAxisColor = base.ChartControl.AxisColor;
            savedPenColor = base.ChartControl.ChartStyle.Pen.Color;
            savedPen2Color = base.ChartControl.ChartStyle.Pen2.Color;

            // Helpers are created only when missing, so a repeated startup keeps their data.
            if (BarsStructureManager == null)
            {
                BarsStructureManager = new cWBlEhZ.VPProfileBars(Config);
            }
            if (MathHelper == null)
            {
                MathHelper = new cWBlEhZ.SessionTracker(Config);
            }

            // Controlled starting of indicator
            if (BarsStructureManager != null && MathHelper != null)
            {
                // other conditions because this function is called evey time chart is refreshed
                if (!CheckDataCompatibility())
                {
                    // hasError is set and startup stops with ErrorMessage from the failed rule,
                    // which Plot then displays.
                    hasError = true;
                    initializationFinished = false;
                    return;
                }

                // Runs on each startup that passes the checks; CreateResources disposes the
                // previous formats.
                CreateResources();

                // initialize current session and current bar
                if (!dataInitialized)
                {
                    // Done once per instance: the helpers receive the primary series, and
                    // ValidTime becomes the first indicator bar's start in UTC minus one minute,
                    // so a first bar at 14:30 UTC gives 14:29 UTC.
                    BarsStructureManager.InitVPProfileBars(BarsArray[0]);
                    MathHelper.SetBars(BarsArray[0]);
                    FirstProcessedBar = -1;
                    ValidTime = uzLbxZ.ProfileMath.GetFirstBarStartTime(BarsStructureManager.IndicatorBars).ToUniversalTime().AddMinutes(-1);
                    dataInitialized = true;
                }

                // The later of the last bar's time and now, so bars with future timestamps are
                // checked against their own date.
                DateTime checkTime = BarsArray[0] != null && BarsArray[0].Count > 0 && BarsArray[0].TimeLastBar > DateTime.Now ? BarsArray[0].TimeLastBar : DateTime.Now;
                licenseValid = Settings.LicMan.AAQzqY(licenseDay, checkTime, true);
                if (!licenseValid)
                {
                    hasError = true;
                    ErrorMessage = "Your activation key is invalid. Please, contact your distributor.";
                    initializationFinished = false;
                    return;
                }

                // build timer
                licenseTimer = new System.Windows.Forms.Timer();
                if (licenseTimer == null)
                {
                    return;
                }
                // A Windows Forms timer raises Tick on the UI thread, and the handler routes the
                // check through TriggerCustomEvent.
                licenseTimer.Tick += LicenseTimer_Tick;
                licenseTimer.Interval = LicenseCheckInterval;
                licenseTimer.Start();

                // The derived class fills the arrays here. The title is appended last, and because
                // AddContextMenuItems inserts each item at index 7, it ends up above the
                // indicator's other items.
                InitializeContextMenus();
                // add separator and indicator title to context menu
                if (contextMenuItems != null)
                {
                    ToolStripMenuItem toolStripMenuItem1 = new ToolStripMenuItem();
                    if (toolStripMenuItem1 != null)
                    {
                        toolStripMenuItem1.Name = "LT_mpl_miTitle";
                        toolStripMenuItem1.Text = IndicatorName;
                        toolStripMenuItem1.Enabled = false;
                        // Light gray with alpha 180, so the title row stands out from the chart's
                        // own entries.
                        toolStripMenuItem1.BackColor = Color.FromArgb(180, 225, 225, 225);
                        Array.Resize(ref contextMenuItems, contextMenuItems.Length + 1);
                        contextMenuItems[contextMenuItems.Length - 1] = toolStripMenuItem1;
                    }
                }

                // Must be set before AttachToChart, which attaches handlers and items only while
                // this flag is true.
                initializationFinished = true;
                AttachToChart(ChartControl);

                if (chartControl == null)
                {
                    return;
                }

                // apply skin colors
                if (UsedSkin == EUsedSkin.DarkSkin)
                {
                    // Dark and light skins recolor the background, axis and both pens; these are
                    // the values Deactivate can restore from the saved fields.
                    chartControl.BackColor = Color.Black;
                    chartControl.AxisColor = Color.White;
                    chartControl.ChartStyle.Pen.Color = Color.White;
                    chartControl.ChartStyle.Pen2.Color = Color.White;
                }
                else if (UsedSkin == EUsedSkin.LightSkin)
                {
                    chartControl.BackColor = Color.White;
                    chartControl.AxisColor = Color.Black;
                    chartControl.ChartStyle.Pen.Color = Color.Black;
                    chartControl.ChartStyle.Pen2.Color = Color.Black;
                }

                // A false result detaches the chart again. The license timer started above keeps
                // running.
                initializationFinished = OnVerify();
                if (!initializationFinished)
                {
                    AttachToChart(null);
                    return;
                }

                OnStarted();
                // Bars are spaced evenly while the indicator runs.
                chartControl.EquidistantBars = true;

                if (!Config.ShowBars)
                {
                    // With bars hidden, the grid lines are hidden as well.
                    chartControl.HorizontalGridLines = false;
                    chartControl.VerticalGridLines = false;
                }

                if (useCustomAutoScale)
                {
                    // last and real space left/right for indicator rendering
                    chartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                    // The margins start at zero and Plot replaces them on each paint while the Y
                    // axis is automatic.
                    chartControl.AutoScaleMarginUpperRight = 0;
                    chartControl.AutoScaleMarginLowerRight = 0;
                }

                // Taken after all other startup steps succeed; the watermark text is then built
                // from ChartLabel.
                LicenseValue = Settings.NextId();

                // watermark
                WatermarkText = ChartLabel.Replace("<I>", Instrument.FullName).Replace("<N>", Instrument.MasterInstrument.Name).
                    Replace("<T>", cWBlEhZ.EnumDescriptionConverter.GetDescription(Config.SessionType)).Replace("<V>", Config.SessionValue.ToString());
            }
        }

        //last destroying of indicator
        protected sealed override void OnTermination()
        {
            // Disposing the timer stops further license checks after termination.
            if (licenseTimer != null)
            {
                licenseTimer.Dispose();
            }

            // remove this from AfterPaint
            base.ChartControl.AfterPaint -= ChartControl_AfterPaint;

            // Runs while the helpers still hold their data; they are reset and cleaned up right
            // after.
            OnTerminate();

            if (MathHelper != null)
            {
                MathHelper.Reset();
            }
            if (BarsStructureManager != null)
            {
                BarsStructureManager.CleanUp();
            }

            // destroy stuff
            DisposeResources();

            // clean
            Deactivate();

            // Deactivate runs after the formats are disposed; it restores bar colors and chart
            // settings and detaches, and only then is the platform termination called.
            base.OnTermination();
        }

        // bar state chagne
        protected sealed override void OnBarUpdate()
        {
            // Every update needs the license manager, both helpers, a valid license and a finished
            // startup; otherwise the indicator is marked not started.
            if (IsLicenseManagerReady() && BarsStructureManager != null && MathHelper != null && licenseValid && initializationFinished)
            {
                // A no-op when already attached to this chart; otherwise it moves the items to the
                // current one.
                AttachToChart(ChartControl);

                // Only updates of the primary series with at least one bar continue.
                if (Bars == null || Bars.Count == 0 || BarsInProgress != 0)
                {
                    return;
                }

                // load chart settings
                Config.HistoricalData = Historical;

                if (!Config.ShowBars)
                {
                    // New bars arrive with default colors, so the current bar is hidden again on
                    // each update while bars are hidden.
                    BarColorSeries[0] = Color.Transparent;
                    CandleOutlineColorSeries[0] = Color.Transparent;
                }

                // Bars before FirstProcessedBar are only recolored, not passed to OnUpdate.
                if (CurrentBar < FirstProcessedBar)
                {
                    return;
                }

                OnUpdate();

                // Alerts are checked on live data only, never while historical bars load.
                if (!Config.HistoricalData && (EnableAlerts))
                {
                    CheckAlerts();
                }
            }
            else
            {
                initializationFinished = false;
            }
        }

        // watermark
        private void DrawWatermark(Graphics graphics, Rectangle bounds)
        {
            // The version box starts 3 px from the left and 2 px from the top and is 4 px wider
            // and 2 px taller than its text. The label box starts 6 px plus the version box width
            // from the left: with version text 80 px wide, the first box ends at left+87 and the
            // second starts at left+90, leaving a 3 px gap.
            if (base.ChartControl != null && graphics != null)
            {
                string text = IndicatorName + " v." + Settings.Version;
                Font font = new Font(base.ChartControl.Font.FontFamily.Name, base.ChartControl.Font.Size, FontStyle.Regular);
                if (font == null)
                {
                    return;
                }

                SolidBrush solidBrush = new SolidBrush(Color.FromArgb(250, 250, 250));
                SolidBrush solidBrush1 = new SolidBrush(Color.Black);
                SizeF sizeF = graphics.MeasureString(text, font);
                RectangleF rectangleF = new RectangleF(bounds.Left + 3, bounds.Top + 2, sizeF.Width + 4, sizeF.Height + 2);
                graphics.FillRectangle(solidBrush, rectangleF);
                using (Pen pen = new Pen(Color.LightGray)) graphics.DrawRectangle(pen, rectangleF.Left, rectangleF.Top, rectangleF.Width, rectangleF.Height);
                graphics.DrawString(text, font, solidBrush1, rectangleF, centerFormat);

                if (!string.IsNullOrEmpty(WatermarkText))
                {
                    Font watermarkFont = new Font(base.ChartControl.Font.FontFamily.Name, base.ChartControl.Font.Size, FontStyle.Bold);
                    if (watermarkFont != null)
                    {
                        int width = (int)(sizeF.Width + 4);
                        sizeF = graphics.MeasureString(WatermarkText, watermarkFont);
                        rectangleF = new RectangleF(bounds.Left + 6 + width, bounds.Top + 2, sizeF.Width + 4, sizeF.Height + 2);
                        graphics.FillRectangle(solidBrush, rectangleF);
                        using (Pen pen = new Pen(Color.Black)) graphics.DrawRectangle(pen, rectangleF.Left, rectangleF.Top, rectangleF.Width, rectangleF.Height);
                        graphics.DrawString(WatermarkText, watermarkFont, solidBrush1, rectangleF, centerFormat);

                        watermarkFont.Dispose();
                    }
                }

                solidBrush1.Dispose();
                solidBrush.Dispose();
                font.Dispose();
            }
        }

        // no licence message
        protected void DrawErrorMessage(string message, Graphics graphics, Rectangle bounds)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Red bold text is drawn on yellow at alpha 100, anchored 10 px from the bottom-right
            // corner. The background starts 2 px further out and is 4 px larger, so it frames the
            // text by 2 px on each side. A 200x14 px message gives a background from right-212 to
            // right-8.
            Font font = new Font("Tahoma", 8f, FontStyle.Bold);
            SolidBrush solidBrush = new SolidBrush(Color.Red);
            SizeF sizeF = graphics.MeasureString(message, font);
            using (SolidBrush back = new SolidBrush(Color.FromArgb(100, Color.Yellow))) graphics.FillRectangle(back, bounds.Right - 12 - sizeF.Width, bounds.Bottom - 12 - sizeF.Height, sizeF.Width + 4, sizeF.Height + 4);
            graphics.DrawString(message, font, solidBrush, bounds.Right - 10 - sizeF.Width, bounds.Bottom - 10 - sizeF.Height);

            solidBrush.Dispose();
            font.Dispose();
        }

        public sealed override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
        {
            // Painting needs the license manager, the helper and a Graphics. The active path
            // adjusts scale and bars, then calls PlotIndicator; the inactive path shows
            // ErrorMessage over the platform's normal bars.
            if (IsLicenseManagerReady() && BarsStructureManager != null && graphics != null)
            {
                if (licenseValid && initializationFinished)
                {
                    // The license file check runs when the shared last-check time is unset or
                    // earlier than today. A missing file deactivates the indicator and sets the
                    // message shown below.
                    if (uzLbxZ.PackGlobals.lastActivationCheckTime == DateTime.MinValue || uzLbxZ.PackGlobals.lastActivationCheckTime < DateTime.Now.Date)
                    {
                        FileInfo licFile = new FileInfo(Settings.LicMan.LicenseFilePath);
                        if (!licFile.Exists)
                        {
                            hasError = true;
                            ErrorMessage = "Could not load a license file '" + Settings.LicMan.LicenseFilePath + "'.";
                            Deactivate();
                            licenseValid = false;
                            initializationFinished = false;
                        }
                    }
                }

                // The fields keep the range passed in; the custom autoscale below widens only the
                // local min and max given to PlotIndicator.
                this.min = min;
                this.max = max;
                plot = bounds;
                plotGraphics = graphics;
                lastBarX = GetXByBarIndex(Bars.Count - 1);
                lastPaintedBarX = GetXByBarIndex(LastBarIndexPainted);
                lastBarIndex = Math.Min(LastBarIndexPainted, Bars.Count - 1);
                firstBarIndex = FirstBarIndexPainted;

                if (licenseValid && initializationFinished)
                {
                    if (chartControl != null && BarsStructureManager.IndicatorBars != null && BarsStructureManager.IndicatorBars.Count != 0)
                    {
                        // Runs only when custom autoscale is on and the right Y axis is automatic.
                        // The high and low of the painted bars are taken, each widened by one
                        // tick, and the range is turned into price margins that leave room for the
                        // top and bottom text at no more than MinTickHeight pixels per tick.
                        if (licenseValid && initializationFinished && chartControl != null && useCustomAutoScale && chartControl.YAxisRangeTypeRight == YAxisRangeType.Automatic)
                        {
                            double minP = double.MaxValue;
                            double maxP = double.MinValue;

                            // Walks the chart's painted bar range, skipping negative indexes and
                            // stopping at the helper's bar count.
                            for (int i = chartControl.FirstBarPainted; i <= chartControl.LastBarPainted; i++)
                            {
                                if (i >= 0)
                                {
                                    if (i >= BarsStructureManager.IndicatorBars.Count)
                                    {
                                        break;
                                    }

                                    minP = Math.Min(minP, BarsStructureManager.IndicatorBars.GetLow(i));
                                    maxP = Math.Max(maxP, BarsStructureManager.IndicatorBars.GetHigh(i));
                                }
                            }

                            minP -= BarsStructureManager.TickSize;
                            maxP += BarsStructureManager.TickSize;

                            // coverage range by pixels
                            double range = maxP - minP;
                            double totalCHeight = bounds.Height - (bottomTextHeight + topTextHeight + 10); // = custom height + constant
                            // Example with tick 0.25, low 100 and high 102: minP 99.75, maxP
                            // 102.25, range 2.5, which is 10 ticks. With height 400 and text
                            // heights 20 each, totalCHeight is 350, so 35 px per tick, capped to
                            // 10.
                            double reqTHeightI = totalCHeight / ((range / BarsStructureManager.TickSize));

                            double textSpaceTop = 0;
                            double textSpaceBottom = 0;

                            double reqTHeight = Math.Min(MinTickHeight, reqTHeightI);
                            // Continuing the example, 350 px at 10 px per tick covers 8.75 in
                            // price, so bigPadding is (8.75 - 2.5) / 2 = 3.125, which is 12.5
                            // ticks.
                            double reqTHeight2 = (totalCHeight / reqTHeight) * BarsStructureManager.TickSize;

                            // additional padding of selection if we need bigger space than we have
                            double bigPadding = Math.Max(0, (reqTHeight2 - range) / 2);
                            double bigPaddingTicks = bigPadding / BarsStructureManager.TickSize;

                            // In the example, the top margin is (25 / 10 + 12.5) * 0.25 = 3.75;
                            // the bottom margin is the same, since both text heights are 20.
                            textSpaceTop = (((topTextHeight + 5) / reqTHeight) + bigPaddingTicks) * BarsStructureManager.TickSize;
                            textSpaceBottom = (((bottomTextHeight + 5) / reqTHeight) + bigPaddingTicks) * BarsStructureManager.TickSize;

                            chartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                            chartControl.AutoScaleMarginLowerRight = textSpaceBottom; // for leng. text
                            chartControl.AutoScaleMarginUpperRight = textSpaceTop; // for trend text

                            // perform rescale
                            chartControl.PerformAutoScale();

                            // solution without flow
                            max = Math.Max(maxP + textSpaceTop, max);
                            min = Math.Min(minP - textSpaceBottom, min);
                        }

                        // With bars shown, the platform draws them; otherwise the bar colors are
                        // made transparent before the indicator draws.
                        if (Config.ShowBars)
                        {
                            base.Plot(graphics, bounds, min, max);
                        }
                        else
                        {
                            // last candle was already painted and we need to erase its last candle
                            if (chartControl.CandleOutlineColorSeries[BarsStructureManager.IndicatorBars.Count - 1] != Color.Transparent || chartControl.BarColorSeries[BarsStructureManager.IndicatorBars.Count - 1] != Color.Transparent
                                     || chartControl.CandleOutlineColorSeries[0] != Color.Transparent || chartControl.BarColorSeries[0] != Color.Transparent)
                            {
                                // If index 1 is already transparent, only index 0 needs clearing;
                                // otherwise every index up to CurrentBar is cleared.
                                if (CurrentBar >= 1 && chartControl.CandleOutlineColorSeries[1] == Color.Transparent && chartControl.BarColorSeries[1] == Color.Transparent)
                                {
                                    chartControl.BarColorSeries[0] = Color.Transparent;
                                    chartControl.CandleOutlineColorSeries[0] = Color.Transparent;
                                }
                                else
                                {
                                    for (int i = 0; i <= CurrentBar; i++)
                                    {
                                        chartControl.BarColorSeries[i] = Color.Transparent;
                                        chartControl.CandleOutlineColorSeries[i] = Color.Transparent;
                                    }
                                }
                            }
                        }

                        // main plothing
                        PlotIndicator(graphics, bounds, min, max);
                    }
                }
                else
                {
                    // The message is drawn first, then the platform paints the bars in their
                    // normal colors, since Deactivate restored them.
                    DrawErrorMessage(ErrorMessage, graphics, bounds);
                    base.Plot(graphics, bounds, min, max);
                }
            }
        }

        /// <summary>
        /// One menu entry description: a Text of "-" becomes a separator, Name and ToolTip go to
        /// the menu item, and Id is stored in the item's Tag.
        /// </summary>
        protected class MenuItemInfo
        {
            public string Name;
            public string Text;
            public string ToolTip;
            public int Id;

            public MenuItemInfo(string name, string text, string toolTip, int id)
            {
                Name = name;
                Text = text;
                ToolTip = toolTip;
                Id = id;
            }
        }
    }
}
