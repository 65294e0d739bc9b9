#region Using declarations
using iKEumy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ukCQMx;
using uzLbxZ;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
#endregion

namespace pECZXKy {
    public abstract class LT_IndicatorTemplate : NinjaTrader.Indicator.Indicator {
        #region Members

        #region Private members

        private LineWithText draggedLine;
        private double draggedLinePrice;
        private bool isControlPressed;
        private bool isAltPressed;
        private bool isShiftPressed;
        private bool linesWithTextDrawn;

        #endregion

        #region Protected members

        /// <summary>
        /// Settings of the profile: sessions, data, view.
        /// </summary>
        protected ProfileSettings profileSettings = new ProfileSettings();

        /// <summary>
        /// The indicator's bars and their unit bars.
        /// </summary>
        protected cWBlEhZ.VPProfileBars barsData;

        /// <summary>
        /// Session times.
        /// </summary>
        protected SessionManager sessionData;

        /// <summary>
        /// Graphics.
        /// </summary>
        protected Graphics chartGraphics;

        /// <summary>
        /// Chart area to display.
        /// </summary>
        protected Rectangle chartBounds;

        /// <summary>
        /// First price (range/volume - bottom Y).
        /// </summary>
        protected double chartMinPrice;

        /// <summary>
        /// Last price (range/volume - top Y).
        /// </summary>
        protected double chartMaxPrice;

        /// <summary>
        /// X (pixels) of the last bar painted.
        /// </summary>
        protected int lastPaintedBarX;

        /// <summary>
        /// X (pixels) of the last bar of this indicator.
        /// </summary>
        protected int lastBarX;

        /// <summary>
        /// Index of the first bar painted.
        /// </summary>
        protected int firstPaintedBarIndex;

        /// <summary>
        /// Index of the last bar painted.
        /// </summary>
        protected int lastPaintedBarIndex;

        /// <summary>
        /// Bars and sessions initialised?
        /// </summary>
        protected bool dataInitialized;

        /// <summary>
        /// Check licence already done?
        /// </summary>
        protected bool uOhhFKy;

        /// <summary>
        /// Events registered?
        /// </summary>
        protected bool chartPanelEventsRegistered;

        /// <summary>
        /// Is the activation valid?
        /// </summary>
        protected bool LUGEWM;

        /// <summary>
        /// Is indicator ready?
        /// </summary>
        protected bool initializationFinished;

        /// <summary>
        /// Handle of the chart window.
        /// </summary>
        protected int chartWindowHandle;

        /// <summary>
        /// Has a problem occurred?
        /// </summary>
        protected bool hasError;

        /// <summary>
        /// Code passed to the activation check.
        /// </summary>
        protected byte EOTNw;

        /// <summary>
        /// Set to <c>true</c> if you want the indicator to adjust the chart scale and margins.
        /// </summary>
        protected bool useCustomAutoScale;

        /// <summary>
        /// If is <c>true</c>, saved chart properties are restored when the indicator stops.
        /// </summary>
        protected bool restoreChartSettings;

        /// <summary>
        /// Bottom distance (axis, pixels) for indicator bars (space for texts).
        /// </summary>
        protected int bottomTextHeight;

        /// <summary>
        /// Top distance (axis, pixels) for indicator bars (space for texts).
        /// </summary>
        protected int topTextHeight;

        /// <summary>
        /// Allows to use Range period.
        /// </summary>
        protected bool allowRangePeriod;

        /// <summary>
        /// Allows to use Renko period.
        /// </summary>
        protected bool allowRenkoPeriod;

        /// <summary>
        /// Allows to use Volume period.
        /// </summary>
        protected bool allowVolumePeriod;

        /// <summary>
        /// Waiting for a live tick?
        /// </summary>
        protected bool waitingForLiveTick;

        /// <summary>
        /// Waiting for a new bar start?
        /// </summary>
        protected bool waitingForNewBar;

        #endregion

        #region Context menu

        /// <summary>
        /// Items added to the chart context menu.
        /// </summary>
        protected ToolStripItem[] contextMenuItems;

        /// <summary>
        /// Items added to the chart toolbar.
        /// </summary>
        protected ToolStripItem[] toolBarItems;

        #endregion

        #region String formats

        /// <summary>
        /// Left aligned, vertically centered text.
        /// </summary>
        protected StringFormat leftFormat;

        /// <summary>
        /// Right aligned, vertically centered text.
        /// </summary>
        protected StringFormat rightFormat;

        /// <summary>
        /// Centered text.
        /// </summary>
        protected StringFormat centerFormat;

        #endregion

        #region Private members

        #region Chart properties

        private bool savedHorizontalGridLines;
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
        private bool chartSaved;   // the settings above hold the chart's own: the chart was taken over and is to be given back

        #endregion

        private LinkedList<LineWithText> lineList = new LinkedList<LineWithText>();

        private string linesWithTextKey = string.Empty;

        private string linesWithTextData = string.Empty;

        private string chartLabel = string.Empty;

        private int volumeDivider = 1;

        private EUsedSkin usedSkin;

        private bool enableAlerts;

        #endregion

        /// <summary>
        /// Time of the last calculation.
        /// </summary>
        protected DateTime lastProcessedTime = DateTime.MinValue;

        #region Context menu

        /// <summary>
        /// Last bar index calculated. For context menu reset chart purpose.
        /// </summary>
        protected int lastProcessedBar = -1;

        #endregion

        #region XML serialization properties

        /// <summary>
        /// Instance identifier (used in alert ids).
        /// </summary>
        protected int instanceId = -1;

        /// <summary>
        /// Text of the problem to show.
        /// </summary>
        protected string errorMessage = string.Empty;

        /// <summary>
        /// Name of the indicator.
        /// </summary>
        protected string indicatorName = "LT Indicator Template";

        /// <summary>
        /// Maximum number of pixels per tick when the chart scale is adjusted.
        /// </summary>
        protected double maxTickHeight = 10;

        /// <summary>
        /// The chart label with the instrument and session filled in.
        /// </summary>
        protected string chartLabelText = string.Empty;

        /// <summary>
        /// Is the indicator plotted on a chart?
        /// </summary>
        protected bool isOnChart = true;

        #endregion

        #region Available period types

        /// <summary>
        /// Allows to use Tick period.
        /// </summary>
        protected bool allowTickPeriod = true;

        /// <summary>
        /// Allows to use Second period.
        /// </summary>
        protected bool allowSecondPeriod = true;

        /// <summary>
        /// Allows to use Minute period.
        /// </summary>
        protected bool allowMinutePeriod = true;

        /// <summary>
        /// Allows to use Day period.
        /// </summary>
        protected bool allowDayPeriod = true;

        /// <summary>
        /// Allows to use Not dinamic period.
        /// </summary>
        /// <remarks>
        /// Active only on the first bar - if for example is date and time placed at specific price.
        /// </remarks>
        protected bool allowNonDynamicPeriod = true;

        #endregion
        #endregion

        public static string GetWorkspaceName() {
            return Path.GetFileNameWithoutExtension(NinjaTrader.Gui.WorkspaceOptions.GetCurrentFilename());
        }

        /// <summary>
        /// Fills the instrument and session into the chart label.
        /// </summary>
        private void UpdateChartLabel() {
            if (Instrument == null) return;
            chartLabelText = ChartLabel
                .Replace("<I>", Instrument.FullName)
                .Replace("<N>", Instrument.MasterInstrument.Name)
                .Replace("<T>", Utilities.DescriptionEnumConverter.GetDescription(profileSettings.SessionType))
                .Replace("<V>", profileSettings.SessionValue.ToString());
        }

        public override string ToString() {
            return string.Format("© 2011-{0} Prirorel Belnodex {1} v.{2} [{3}]", DateTime.Now.Year, indicatorName, PackGlobals.Version, string.IsNullOrEmpty(chartLabelText) ? SessionType + " " + SessionValue : chartLabelText);
        }

        #region XML serialization properties

        /// <summary>
        /// Serialized lines with text.
        /// </summary>
        /// <value>The lines with text.</value>
        [ReadOnly(true)]
        public string LinesWithText {
            get { return linesWithTextData; }
            set { linesWithTextData = value; }
        }

        #region Sessions

        /// <summary>
        /// To plot correct historical data make sure you use the correct SESSION TEMPLATE for the instrument your charting.
        /// <par>
        /// However if both the Instrument Manager and the Session Template have RTH and ETH sessions specified,
        /// than you can also plot both RTH and ETH historical data as well as RTH and ETH real-time data on the same chart,
        /// as you desire.
        /// </par>
        /// <par>
        /// Moreover, this capability lets you see the various RTH and ETH sessions up and running in real-time at their prospective times.
        /// </par>
        /// <par>
        /// Note: You should always select the correct session template according to the time zone of the time you wish
        /// to be using in your chart as time is always displayed based on the template selected.
        /// </par>
        /// </summary>
        /// <value><c>true</c> if this instance is use sessions; otherwise, <c>false</c>.</value>
        [GridCategory("01: Sessions")]
        [NinjaTrader.Gui.Design.DisplayName("01: Use session times")]
        [Description]
        public bool UseSessionTimes {
            get { return profileSettings.UseSessionTimes; }
            set { profileSettings.UseSessionTimes = value; }
        }

        /// <summary>
        /// Time session starts (time span value).
        /// </summary>
        [Description]
        [GridCategory("01: Sessions")]
        [NinjaTrader.Gui.Design.DisplayName("02: Session start time")]
        public string SessionStartTime {
            get { return profileSettings.SessionStartTime.ToString(); }
            set { profileSettings.SessionStartTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Time session ends (time span value).
        /// </summary>
        [GridCategory("01: Sessions")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("03: Session end time")]
        public string SessionEndTime {
            get { return profileSettings.SessionEndTime.ToString(); }
            set { profileSettings.SessionEndTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Session type.
        /// </summary>
        [GridCategory("01: Sessions")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("04: Session type")]
        public ESessionType SessionType {
            get { return profileSettings.SessionType; }
            set {
                profileSettings.SessionType = value;
                UpdateChartLabel();
            }
        }

        /// <summary>
        /// Number of days or weeks or month or year for custom session.
        /// </summary>
        [Description]
        [GridCategory("01: Sessions")]
        [NinjaTrader.Gui.Design.DisplayName("05: Session value")]
        public int SessionValue {
            get { return profileSettings.SessionValue; }
            set {
                profileSettings.SessionValue = value;
                UpdateChartLabel();
            }
        }

        #endregion

        #region General

        /// <summary>
        /// Gets a version of the indicator.
        /// </summary>
        /// <value>The version.</value>
        [ReadOnly(true)]
        [GridCategory("General")]
        [Description]
        [XmlIgnore]
        [NinjaTrader.Gui.Design.DisplayName("Version")]
        public string Version {
            get { return PackGlobals.Version; }
        }

        /// <summary>
        /// Set a data that will use in UI and indicator.
        /// </summary>
        [GridCategory("General")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("Used skin")]
        public EUsedSkin UsedSkin {
            get { return usedSkin; }
            set {
                usedSkin = value;
                OnSkinChanged();
            }
        }

        /// <summary>
        /// Display time offset.
        /// </summary>
        /// <value>The offset of the info box display time.</value>
        [GridCategory("General")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("Display time offset")]
        public int DisplayTimeOffset {
            get { return profileSettings.DisplayTimeOffset; }
            set { profileSettings.DisplayTimeOffset = value; }
        }

        /// <summary>
        /// Allows to insert a label into chart panel.
        /// </summary>
        [GridCategory("General")]
        [NinjaTrader.Gui.Design.DisplayName("Chart label")]
        [Description]
        public string ChartLabel {
            get { return chartLabel; }
            set {
                chartLabel = value;
                UpdateChartLabel();
            }
        }

        /// <summary>
        /// Allows you to display a sound and popup alert when the line with text value is crossed.
        /// </summary>
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("Enable alerts")]
        [GridCategory("General")]
        public bool EnableAlerts {
            get { return enableAlerts; }
            set { enableAlerts = value; }
        }

        /// <summary>
        /// Specifies a value for divide of volume. Example: value is 7 and volume is 14 => real volume is 2.
        /// </summary>
        [GridCategory("General")]
        [NinjaTrader.Gui.Design.DisplayName("Volume divider")]
        [Description]
        public int VolumeDivider {
            get { return volumeDivider; }
            set { volumeDivider = Math.Max(1, value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Creates an instance of the <see cref="LT_IndicatorTemplate"/> class.
        /// </summary>
        protected LT_IndicatorTemplate() { }

        #region Context menu and toolbar

        /// <summary>
        /// Creates the context menu and toolbar items.
        /// </summary>
        protected virtual void InitializeContextMenus() {
            contextMenuItems = null;
            toolBarItems = null;
        }

        /// <summary>
        /// Creates menu item descriptions from the values of an enum type.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <returns>Menu item descriptions.</returns>
        protected MenuEntry[] CreateMenuItems(Type enumType) {
            int count = Enum.GetValues(enumType).Length;
            var items = new MenuEntry[count];

            for (int i = 0; i < count; i++) {
                string name = Enum.GetNames(enumType)[i];
                items[i] = new MenuEntry("", Utilities.DescriptionEnumConverter.GetDescription(enumType, name), "", i);
            }

            return items;
        }

        /// <summary>
        /// Adds menu items to the context menu.
        /// </summary>
        /// <param name="items">Menu item descriptions.</param>
        /// <param name="menu">The context menu.</param>
        /// <param name="handler">Click handler.</param>
        /// <param name="checkOnClick">Check item on click?</param>
        protected void AddMenuItems(MenuEntry[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick) {
            if (items != null && menu != null) {
                for (int i = 0; i < items.Length; i++) {
                    MenuEntry item = items[i];
                    if (item == null) return;

                    if (item.Text.CompareTo("-") == 0) {
                        menu.Items.Add(new ToolStripSeparator());
                    } else {
                        var menuItem = new ToolStripMenuItem(item.Text);
                        menuItem.Name = item.Name;
                        menuItem.ToolTipText = string.IsNullOrEmpty(item.ToolTip) ? item.Text : item.ToolTip;
                        menuItem.Tag = item.Tag;
                        menuItem.CheckOnClick = checkOnClick;

                        if (handler != null) menuItem.Click += handler;

                        menu.Items.Add(menuItem);
                    }
                }
            }
        }

        private void AddContextMenuItems() {
            if (contextMenuItems != null && ChartControl != null) {
                ContextMenuStrip menu = ChartControl.ContextMenuStrip;
                if (menu == null) return;

                try {
                    for (int i = 0; i < contextMenuItems.Length; i++) {
                        if (contextMenuItems[i] != null) menu.Items.Insert(7, contextMenuItems[i]);
                    }
                } catch { }

                menu.Opening += ContextMenu_Opening;
                menu.ItemClicked += ContextMenu_ItemClicked;
            }
        }

        private void RemoveContextMenuItems() {
            if (contextMenuItems != null && ChartControl != null) {
                ContextMenuStrip menu = ChartControl.ContextMenuStrip;
                if (menu == null) return;

                try {
                    for (int i = 0; i < contextMenuItems.Length; i++) {
                        if (contextMenuItems[i] != null) menu.Items.Remove(contextMenuItems[i]);
                    }
                } catch { }

                menu.Opening -= ContextMenu_Opening;
                menu.ItemClicked -= ContextMenu_ItemClicked;
            }
        }

        private void AddToolBarItems() {
            if (toolBarItems != null && ChartControl != null && ChartControl.ToolBarEnabled) {
                Control[] controls = ChartControl.Controls.Find("tsrTool", false);

                if (controls != null && controls.Length != 0) {
                    var toolStrip = (ToolStrip)controls[0];
                    if (toolStrip == null) return;

                    try {
                        for (int i = 0; i < toolBarItems.Length; i++) {
                            toolStrip.Items.Add(toolBarItems[i]);
                        }
                    } catch { }
                }
            }
        }

        private void RemoveToolBarItems() {
            if (toolBarItems != null && ChartControl != null && ChartControl.ToolBarEnabled) {
                Control[] controls = ChartControl.Controls.Find("tsrTool", false);

                if (controls != null && controls.Length != 0) {
                    var toolStrip = (ToolStrip)controls[0];
                    if (toolStrip == null) return;

                    try {
                        for (int i = 0; i < toolBarItems.Length; i++) {
                            toolStrip.Items.Remove(toolBarItems[i]);
                        }
                    } catch { }
                }
            }
        }

        /// <summary>
        /// Handles a click on a menu item that works as a radio button.
        /// </summary>
        /// <returns>Tag of the clicked item or -1.</returns>
        protected int HandleRadioItemClick(object sender, EventArgs e, bool check) {
            if (sender != null && e != null) {
                var item = sender as ToolStripMenuItem;
                if (item == null) return -1;
                if (item.Checked) return -1;

                ToolStrip owner = item.Owner;
                if (owner == null) return -1;

                for (int i = 0; i < owner.Items.Count; i++) {
                    var other = owner.Items[i] as ToolStripMenuItem;
                    if (other == null) return -1;

                    if (other.Checked) {
                        other.Checked = false;
                        break;
                    }
                }

                if (check) item.Checked = true;

                return (int)item.Tag;
            }

            return -1;
        }

        /// <summary>
        /// Checks the menu item whose tag equals the selected value.
        /// </summary>
        protected void UpdateRadioItems(object sender, CancelEventArgs e, int selected) {
            var menu = sender as ContextMenuStrip;

            if (menu == null) {
                e.Cancel = true;
                return;
            }

            for (int i = 0; i < menu.Items.Count; i++) {
                var item = menu.Items[i] as ToolStripMenuItem;

                if (item == null) {
                    e.Cancel = true;
                    return;
                }

                item.Checked = selected == (int)item.Tag;
            }
        }

        /// <summary>
        /// Checks the menu items by the given states.
        /// </summary>
        protected void UpdateCheckedItems(object sender, CancelEventArgs e, bool[] states) {
            if (states == null) return;

            var menu = sender as ContextMenuStrip;

            if (menu == null) {
                e.Cancel = true;
                return;
            }

            if (menu.Items.Count != states.Length) {
                e.Cancel = true;
                return;
            }

            for (int i = 0; i < menu.Items.Count; i++) {
                var item = menu.Items[i] as ToolStripMenuItem;

                if (item == null) {
                    e.Cancel = true;
                    return;
                }

                item.Checked = states[i];
            }
        }

        protected virtual void ContextMenu_Opening(object sender, CancelEventArgs e) {
            if (!isOnChart || !LUGEWM || !initializationFinished) e.Cancel = false;
        }

        protected virtual void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e) { }

        #endregion

        #region String formats

        private void CreateStringFormats() {
            if (isOnChart) {
                if (leftFormat != null) leftFormat.Dispose();

                leftFormat = new StringFormat();
                leftFormat.LineAlignment = StringAlignment.Center;
                leftFormat.Alignment = StringAlignment.Near;
                leftFormat.Trimming = StringTrimming.Word;

                if (rightFormat != null) rightFormat.Dispose();

                rightFormat = new StringFormat();
                rightFormat.LineAlignment = StringAlignment.Center;
                rightFormat.Alignment = StringAlignment.Far;
                rightFormat.Trimming = StringTrimming.Word;

                if (centerFormat != null) centerFormat.Dispose();

                centerFormat = new StringFormat();
                centerFormat.LineAlignment = StringAlignment.Center;
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.Trimming = StringTrimming.Word;
            }

            OnCreateResources();
        }

        private void DisposeStringFormats() {
            if (isOnChart) {
                if (leftFormat != null) leftFormat.Dispose();
                if (rightFormat != null) rightFormat.Dispose();
                if (centerFormat != null) centerFormat.Dispose();
            }

            OnDisposeResources();
        }

        #endregion

        /// <summary>
        /// Prepares the chart for plotting.
        /// </summary>
        protected void Activate() {
            if (!IsReady()) return;

            if (isOnChart) {
                if (!profileSettings.ShowBars) {
                    int currentBar = barsData.IndicatorBars.CurrentBar;
                    barsData.IndicatorBars.CurrentBar = barsData.IndicatorBars.Count - 1;

                    for (int i = 0; i < barsData.IndicatorBars.Count; i++) {
                        BarColorSeries[i] = Color.Transparent;
                        CandleOutlineColorSeries[i] = Color.Transparent;
                    }

                    barsData.IndicatorBars.CurrentBar = currentBar;
                }

                ChartControl.ShowScrollBar = true;
                ChartControl.ShowBarsRequired = false;
                ChartControl.AutoScroll = true;

                RegisterChartPanelEvents();
                AddContextMenuItems();
                AddToolBarItems();
            }

            OnActivate();
            initializationFinished = true;
        }

        /// <summary>
        /// Restores the chart after plotting.
        /// </summary>
        protected void Deactivate() {
            if (!IsReady()) return;

            if (isOnChart && chartSaved) {
                if (!profileSettings.ShowBars) {
                    int currentBar = barsData.IndicatorBars.CurrentBar;
                    barsData.IndicatorBars.CurrentBar = barsData.IndicatorBars.Count - 1;

                    for (int i = 0; i < barsData.IndicatorBars.Count; i++) {
                        BarColorSeries[i] = Close[i] > Open[i] ? ChartControl.UpColor : ChartControl.DownColor;
                        CandleOutlineColorSeries[i] = Color.Black;
                    }

                    barsData.IndicatorBars.CurrentBar = currentBar;
                }

                if (restoreChartSettings) {
                    ChartControl.HorizontalGridLines = savedHorizontalGridLines;
                    ChartControl.VerticalGridLines = savedVerticalGridLines;
                    ChartControl.BarWidth = savedBarWidth;
                    ChartControl.BarSpaceIntern = savedBarSpace;
                    ChartControl.BarMarginLeft = savedBarMarginLeft;
                    ChartControl.BarMarginRight = savedBarMarginRight;
                    ChartControl.AutoScaleMarginLowerRight = savedAutoScaleMarginLower;
                    ChartControl.AutoScaleMarginUpperRight = savedAutoScaleMarginUpper;
                    ChartControl.AutoScaleMarginTypeRight = savedAutoScaleMarginType;
                    ChartControl.BackColor = savedBackColor;
                    ChartControl.AxisColor = savedAxisColor;
                    ChartControl.ChartStyle.Pen.Color = savedPenColor;
                    ChartControl.ChartStyle.Pen2.Color = savedPen2Color;
                }

                UnregisterChartPanelEvents();
                RemoveContextMenuItems();
                RemoveToolBarItems();
            }

            OnDeactivate();
            initializationFinished = false;
        }

        /// <summary>
        /// Checks whether the chart period type and the data type can be used with this indicator.
        /// </summary>
        private bool IsPeriodTypeSupported() {
            if (BarsArray[0] != null && BarsArray[0].Count != 0) {
                PeriodType periodType = BarsArray[0].Period.Id;

                if (periodType != PeriodType.Renko && periodType != PeriodType.Range && periodType != PeriodType.Volume &&
                    periodType != PeriodType.Tick && periodType != PeriodType.Second && periodType != PeriodType.Minute &&
                    periodType != PeriodType.Day && periodType != PeriodType.Week && periodType != PeriodType.Month) {
                    errorMessage = "Selected period type is not supported by this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Renko && !allowRenkoPeriod) {
                    errorMessage = "Renko period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Range && !allowRangePeriod) {
                    errorMessage = "Range period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Volume && !allowVolumePeriod) {
                    errorMessage = "Volume period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Tick && !allowTickPeriod) {
                    errorMessage = "Tick period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Second && !allowSecondPeriod) {
                    errorMessage = "Second period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Minute && !allowMinutePeriod) {
                    errorMessage = "Minute period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Day && !allowDayPeriod) {
                    errorMessage = "Day period type can not be used with this indicator.";
                    return false;
                }

                if (profileSettings.UseUnitBars) {
                    if (profileSettings.DataType == EDataType.Tick) {
                        if (profileSettings.SessionType != ESessionType.Minute && profileSettings.SessionType != ESessionType.Day && profileSettings.SessionType != ESessionType.Week) {
                            errorMessage = "Tick data can be used only with Minute, Day, Week session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Tick && periodType != PeriodType.Second && periodType != PeriodType.Minute &&
                            periodType != PeriodType.Range && periodType != PeriodType.Volume && periodType != PeriodType.Renko) {
                            errorMessage = "Tick data can be used only with Tick, Minute, Range, Volume, Renko period type.";
                            return false;
                        }
                    } else if (profileSettings.DataType == EDataType.Minute) {
                        if (profileSettings.SessionType != ESessionType.Minute && profileSettings.SessionType != ESessionType.Day && profileSettings.SessionType != ESessionType.Week &&
                            profileSettings.SessionType != ESessionType.Month && profileSettings.SessionType != ESessionType.Year) {
                            errorMessage = "Minute data can be used only with Minute, Day, Week, Month, Year session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Minute && periodType != PeriodType.Day && periodType != PeriodType.Week &&
                            periodType != PeriodType.Month && periodType != PeriodType.Year && periodType != PeriodType.Range &&
                            periodType != PeriodType.Volume && periodType != PeriodType.Renko) {
                            errorMessage = "Minute data can be used only with Minute, Day, Week, Month, Year, Range, Volume period type.";
                            return false;
                        }
                    } else if (profileSettings.DataType == EDataType.EndOfDay) {
                        profileSettings.UseSessionTimes = false;

                        if (profileSettings.SessionType != ESessionType.Week && profileSettings.SessionType != ESessionType.Month && profileSettings.SessionType != ESessionType.Year) {
                            errorMessage = "End Of Day data can be used only with Week, Month, Year session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Day && periodType != PeriodType.Week && periodType != PeriodType.Month && periodType != PeriodType.Year) {
                            errorMessage = "End Of Day data can be used only with Day, Week, Month, Year period type.";
                            return false;
                        }
                    }
                }

                return ValidateSettings();
            }

            errorMessage = "No data available.";
            return false;
        }

        #region Chart events

        /// <summary>
        /// Registers the chart panel events.
        /// </summary>
        protected void RegisterChartPanelEvents() {
            if (!isOnChart) return;

            if (!chartPanelEventsRegistered) {
                OnChartAttached();

                ChartControl.ChartPanel.MouseDown += ChartPanel_MouseDown;
                ChartControl.ChartPanel.MouseMove += ChartPanel_MouseMove;
                ChartControl.ChartPanel.MouseUp += ChartPanel_MouseUp;
                ChartControl.ChartPanel.MouseClick += ChartPanel_MouseClick;
                ChartControl.ChartPanel.KeyDown += ChartPanel_KeyDown;
                ChartControl.ChartPanel.KeyUp += ChartPanel_KeyUp;

                chartPanelEventsRegistered = true;
            }
        }

        /// <summary>
        /// Unregisters the chart panel events.
        /// </summary>
        protected void UnregisterChartPanelEvents() {
            if (!isOnChart) return;

            if (chartPanelEventsRegistered) {
                OnChartDetaching();

                ChartControl.ChartPanel.MouseDown -= ChartPanel_MouseDown;
                ChartControl.ChartPanel.MouseMove -= ChartPanel_MouseMove;
                ChartControl.ChartPanel.MouseUp -= ChartPanel_MouseUp;
                ChartControl.ChartPanel.MouseClick -= ChartPanel_MouseClick;
                ChartControl.ChartPanel.KeyDown -= ChartPanel_KeyDown;
                ChartControl.ChartPanel.KeyUp -= ChartPanel_KeyUp;

                chartPanelEventsRegistered = false;
            }
        }

        /// <summary>
        /// Called after the chart is painted.
        /// </summary>
        protected void ChartControl_AfterPaint(object sender, PaintEventArgs e) {
            if (!isOnChart) return;

            if (LUGEWM && initializationFinished) OnAfterPaint(sender, e);
        }

        private void ChartPanel_MouseDown(object sender, MouseEventArgs e) {
            if (isOnChart && LUGEWM && initializationFinished) {
                draggedLine = null;

                foreach (LineWithText line in lineList) {
                    if (line != null && line.Price != 0) {
                        int y = ChartControl.GetYByValue(this, line.Price);

                        if (e.X >= chartBounds.Left && e.X <= chartBounds.Right && Math.Abs(e.Y - y) < 5) {
                            if (isShiftPressed) {
                                draggedLine = line;
                                draggedLinePrice = line.Price;
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void ChartPanel_MouseMove(object sender, MouseEventArgs e) {
            if (isOnChart && LUGEWM && initializationFinished) {
                if (e.Y >= chartBounds.Top && e.Y <= chartBounds.Bottom) {
                    if (draggedLine != null) {
                        draggedLine.Price = barsData.Round(GetPriceByY(e.Y));
                        LineWithTextStore.NotifyPriceChanged();
                    }
                }
            }
        }

        private void ChartPanel_MouseUp(object sender, MouseEventArgs e) {
            if (isOnChart && LUGEWM && initializationFinished) {
                draggedLine = null;
                draggedLinePrice = 0;
            }
        }

        private void ChartPanel_MouseClick(object sender, MouseEventArgs e) {
            if (isOnChart && LUGEWM && initializationFinished) {
                if (e.Button != MouseButtons.Left) return;
                if (!chartBounds.Contains(e.X, e.Y)) return;

                draggedLine = null;

                if (isControlPressed && isShiftPressed) {
                    var newLine = new LineWithText();
                    var newDialog = new ChartLines.LineWithTextPropertiesDialog(newLine);

                    if (newDialog.ShowDialog() == DialogResult.OK) {
                        newLine.Price = barsData.Round(GetPriceByY(e.Y));
                        LineWithTextStore.Add(linesWithTextKey, chartWindowHandle, newLine);
                    }

                    newDialog.Dispose();

                    isControlPressed = false;
                    isAltPressed = false;
                    isShiftPressed = false;
                    return;
                }

                foreach (LineWithText line in lineList) {
                    if (line.Price != 0) {
                        int y = ChartControl.GetYByValue(this, line.Price);

                        if (Math.Abs(e.Y - y) < 5) {
                            if (isControlPressed) {
                                var dialog = new ChartLines.LineWithTextPropertiesDialog(line);

                                if (dialog.ShowDialog() == DialogResult.No) {
                                    LineWithTextStore.Remove(line);
                                } else if (dialog.DialogResult == DialogResult.OK) {
                                    LineWithTextStore.Update(linesWithTextKey, chartWindowHandle, line);
                                }

                                dialog.Dispose();

                                isControlPressed = false;
                                isAltPressed = false;
                                isShiftPressed = false;
                            } else if (isAltPressed) {
                                line.TextPosition = (ELineWithTextPosition)(((int)line.TextPosition + 1) % Enum.GetValues(typeof(ELineWithTextPosition)).Length);
                                LineWithTextStore.NotifyPriceChanged();
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void ChartPanel_KeyDown(object sender, KeyEventArgs e) {
            e.Handled = false;

            if (isOnChart && LUGEWM && initializationFinished) {
                isControlPressed = e.Control;
                isAltPressed = e.Alt;
                isShiftPressed = e.Shift;
            }
        }

        private void ChartPanel_KeyUp(object sender, KeyEventArgs e) {
            e.Handled = false;

            if (LUGEWM && initializationFinished && isOnChart) {
                isControlPressed = false;
                isAltPressed = false;
                isShiftPressed = false;

                if (e.Control && e.Alt && e.KeyCode == Keys.A && PackGlobals.IsLicenseValid()) {
                    PackGlobals.umIqbTy(false);
                    e.Handled = true;
                }

                if (e.Control && e.Shift && e.KeyCode == Keys.E) {
                    OnCtrlShiftEPressed();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Reloads the lines with text after they were changed.
        /// </summary>
        protected void ReloadLinesWithText() {
            if (!isOnChart) return;

            lineList = LineWithTextStore.GetLines(chartWindowHandle, linesWithTextKey);
            linesWithTextData = LineWithTextStore.Serialize(lineList);
            ChartControl.Refresh();
        }

        #endregion

        #region Overridable methods

        protected virtual void OnInitialize() { }

        protected virtual bool InitializeIndicatorData() {
            return true;
        }

        protected virtual void OnTerminate() { }

        protected virtual void OnUpdate() { }

        public virtual void PlotIndicator(Graphics graphics, Rectangle bounds, double min, double max) { }

        protected virtual void OnActivate() { }

        protected virtual void OnDeactivate() { }

        protected virtual void OnSkinChanged() { }

        protected virtual void CheckIndicatorAlerts() { }

        protected virtual bool ValidateSettings() {
            return true;
        }

        protected virtual void OnChartAttached() { }

        protected virtual void OnChartDetaching() { }

        protected virtual void OnCreateResources() { }

        protected virtual void OnDisposeResources() { }

        protected virtual void OnAfterPaint(object sender, PaintEventArgs e) { }

        protected virtual void OnStarted() { }

        protected virtual void OnCtrlShiftEPressed() { }

        protected virtual void OnTradeAdded(ProfileBar data) { }

        #endregion

        /// <summary>
        /// Initializes indicator.
        /// </summary>
        protected sealed override void Initialize() {
            Name = string.Format("© Prirorel Belnodex {0} v.{1}", indicatorName, PackGlobals.Version);
            Overlay = true;
            CalculateOnBarClose = false;
            ZOrder = 1;
            DrawOnPricePanel = true;
            //Disable data box display
            DisplayInDataBox = false;
            BarsRequired = 0;
            //This indicator bars are created on top of exists instrument data series. This allows to being MTF capable.
            MaximumBarsLookBack = MaximumBarsLookBack.Infinite;
            LUGEWM = false;
            initializationFinished = false;
            dataInitialized = false;
            uOhhFKy = false;
            chartPanelEventsRegistered = false;
            hasError = false;
            errorMessage = string.Empty;
            barsData = null;
            sessionData = null;

            OnInitialize();
        }

        /// <summary>
        /// Called on indicator startup.
        /// </summary>
        protected sealed override void OnStartUp() {
            base.OnStartUp();

            isOnChart = !(ChartControl == null);

            if (barsData == null) {
                barsData = new cWBlEhZ.VPProfileBars(profileSettings);
            }

            if (sessionData == null) {
                sessionData = new SessionManager(profileSettings);
            }

            if (barsData != null && sessionData != null) {
                if (!IsReady()) return;

                if (!IsPeriodTypeSupported()) {
                    hasError = true;
                    return;
                }

                if (isOnChart) {
                    ChartControl.AfterPaint += ChartControl_AfterPaint;

                    savedHorizontalGridLines = ChartControl.HorizontalGridLines;
                    savedVerticalGridLines = ChartControl.VerticalGridLines;
                    //
                    savedBarWidth = ChartControl.BarWidth;
                    savedBarSpace = ChartControl.BarSpaceIntern;
                    savedBarMarginLeft = ChartControl.BarMarginLeft;
                    savedBarMarginRight = ChartControl.BarMarginRight;
                    //
                    savedAutoScaleMarginUpper = ChartControl.AutoScaleMarginUpperRight;
                    savedAutoScaleMarginLower = ChartControl.AutoScaleMarginLowerRight;
                    savedAutoScaleMarginType = ChartControl.AutoScaleMarginTypeRight;
                    //
                    savedBackColor = ChartControl.BackColor;
                    savedAxisColor = ChartControl.AxisColor;
                    savedPenColor = ChartControl.ChartStyle.Pen.Color;
                    savedPen2Color = ChartControl.ChartStyle.Pen2.Color;
                    chartSaved = true;

                    CreateStringFormats();
                }

                UpdateChartLabel();

                if (!dataInitialized) {
                    barsData.InitVPProfileBars(BarsArray[0]);
                    sessionData.SetBars(BarsArray[0]);

                    lastProcessedBar = -1;
                    lastProcessedTime = ProfileMath.GetFirstBarStartTime(barsData.IndicatorBars).ToUniversalTime().AddMinutes(-1);

                    dataInitialized = true;
                } else {
                    while (!dataInitialized) Thread.Sleep(1);
                }

                if (!InitializeIndicatorData()) {
                    Deactivate();
                    return;
                }

                XAYqAzy(true);

                if (!LUGEWM) {
                    Deactivate();
                    return;
                }

                if (isOnChart) {
                    InitializeContextMenus();

                    if (contextMenuItems != null) {
                        ToolStripMenuItem item = new ToolStripMenuItem();

                        if (item != null) {
                            item.Text = indicatorName + " (" + (string.IsNullOrEmpty(chartLabelText) ? SessionType + " " + SessionValue : chartLabelText) + ")";
                            item.Enabled = false;
                            item.BackColor = Color.FromArgb(180, 225, 225, 225);

                            Array.Resize(ref contextMenuItems, contextMenuItems.Length + 1);
                            contextMenuItems[contextMenuItems.Length - 1] = item;
                        }
                    }
                }

                Activate();

                if (isOnChart) {
                    if (UsedSkin == EUsedSkin.DarkSkin) {
                        ChartControl.BackColor = Color.Black;
                        ChartControl.AxisColor = Color.White;
                        ChartControl.ChartStyle.Pen.Color = Color.White;
                        ChartControl.ChartStyle.Pen2.Color = Color.White;
                    } else if (UsedSkin == EUsedSkin.LightSkin) {
                        ChartControl.BackColor = Color.White;
                        ChartControl.AxisColor = Color.Black;
                        ChartControl.ChartStyle.Pen.Color = Color.Black;
                        ChartControl.ChartStyle.Pen2.Color = Color.Black;
                    }
                }

                initializationFinished = true;

                OnStarted();

                if (isOnChart) {
                    ChartControl.EquidistantBars = true;

                    if (!profileSettings.ShowBars) {
                        ChartControl.HorizontalGridLines = false;
                        ChartControl.VerticalGridLines = false;
                    }

                    if (useCustomAutoScale) {
                        ChartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                        ChartControl.AutoScaleMarginUpperRight = 0;
                        ChartControl.AutoScaleMarginLowerRight = 0;
                    }
                }

                if (instanceId < 0) {
                    PackGlobals.CheckLicense += XAYqAzy;
                    instanceId = PackGlobals.NextRowId();

                    linesWithTextKey = string.Format("{0}::{1}::{2}::{3}::{4}::{5}",
                        GetWorkspaceName(), barsData.IndicatorBars.Instrument.FullName, indicatorName, profileSettings.SessionType, profileSettings.SessionValue, chartLabelText);
                    int oldWindowHandle = chartWindowHandle;
                    chartWindowHandle = isOnChart ? ChartControl.ParentForm.Handle.ToInt32() : 0;
                    LineWithTextStore.MoveToHandle(oldWindowHandle, chartWindowHandle);
                }

                if (isOnChart) {
                    lineList.Clear();
                    LineWithTextStore.OnChanged += ReloadLinesWithText;
                    LineWithTextStore.OnPriceChanged += ChartControl.Refresh;
                    LineWithTextStore.Load(linesWithTextKey, chartWindowHandle, linesWithTextData);
                    ReflectionHelper.SetMember(barsData.IndicatorBars, "ZOrder", 0);

                    ChartControl.Refresh();
                }
            }
        }

        /// <summary>
        /// Called on indicator termination.
        /// </summary>
        protected sealed override void OnTermination() {
            if (isOnChart) {
                ChartControl.AfterPaint -= ChartControl_AfterPaint;
                LineWithTextStore.OnChanged -= ReloadLinesWithText;
                LineWithTextStore.OnPriceChanged -= ChartControl.Refresh;

                lineList.Clear();

                DisposeStringFormats();
            }

            PackGlobals.CheckLicense -= XAYqAzy;

            OnTerminate();

            if (sessionData != null) sessionData.Reset();
            if (barsData != null) barsData.CleanUp();

            Deactivate();

            base.OnTermination();
        }

        /// <summary>
        /// Occurs when a bar is added or updated to the referenced Indicator Bars.
        /// </summary>
        protected sealed override void OnBarUpdate() {
            if (!IsReady() || barsData == null || sessionData == null || !LUGEWM) initializationFinished = false;

            if (!initializationFinished) return;

            if (BarsInProgress == 0 && Bars != null && Bars.Count != 0) {
                profileSettings.HistoricalData = Historical;

                if (!profileSettings.ShowBars) {
                    BarColorSeries[0] = Color.Transparent;
                    CandleOutlineColorSeries[0] = Color.Transparent;
                }

                if (CurrentBar < lastProcessedBar) return;

                OnUpdate();

                if (!profileSettings.HistoricalData) {
                    waitingForLiveTick = false;
                    if (FirstTickOfBar) waitingForNewBar = false;
                }

                if (!profileSettings.HistoricalData) {
                    if (EnableAlerts) ProcessAlerts();
                }
            }
        }

        /// <summary>
        /// Draws a message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="graphics">Graphics.</param>
        /// <param name="rectangle">Chart area.</param>
        protected void DrawErrorMessage(string message, Graphics graphics, Rectangle rectangle) {
            if (isOnChart && graphics != null) {
                if (string.IsNullOrEmpty(message)) return;

                var font = new Font("Tahoma", 8, FontStyle.Bold);
                var textBrush = new SolidBrush(Color.Red);

                var size = graphics.MeasureString(message, font);

                using (var backBrush = new SolidBrush(Color.FromArgb(100, Color.Yellow)))
                    graphics.FillRectangle(backBrush,
                        rectangle.Right - 12 - size.Width, rectangle.Bottom - 12 - size.Height, size.Width + 4, size.Height + 4);
                graphics.DrawString(message, font, textBrush,
                    rectangle.Right - 10 - size.Width, rectangle.Bottom - 10 - size.Height);

                textBrush.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Draws the small message.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="rectangle">Chart area.</param>
        /// <param name="top">Top position of message.</param>
        /// <param name="message">Message.</param>
        private void DrawSmallMessage(Graphics graphics, Rectangle rectangle, int top, string message) {
            if (isOnChart && graphics != null && !string.IsNullOrEmpty(message)) {
                var font = new Font("Tahoma", 7, FontStyle.Bold);
                var textBrush = new SolidBrush(Color.Blue);

                var size = graphics.MeasureString(message, font);
                var rect = new Rectangle(rectangle.Right - 7 - (int)size.Width, top,
                        (int)size.Width + 2, (int)size.Height + 2);

                using (var backBrush = new SolidBrush(Color.FromArgb(80, Color.Yellow))) graphics.FillRectangle(backBrush, rect);
                graphics.DrawString(message, font, textBrush, rect.Left + 2, rect.Top + 2);
                using (var borderPen = new Pen(textBrush.Color)) graphics.DrawRectangle(borderPen, rect);

                textBrush.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Draws the lines with text.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="rectangle">Chart area.</param>
        protected void DrawLinesWithText(Graphics graphics, Rectangle rectangle) {
            if (isOnChart && graphics != null && LinesWithText != null) {
                if (!InHitTest && !linesWithTextDrawn) {
                    foreach (LineWithText item in lineList) {
                        if (item != null && item.Price != 0) {
                            var textBrush = new SolidBrush(item.LineColor);
                            var linePen = new Pen(item.LineColor, item.LineWidth);

                            if (linePen != null) {
                                linePen.DashStyle = (DashStyle)item.LineStyle;

                                int top = ChartControl.GetYByValue(this, item.Price);
                                int left = rectangle.Left;
                                int right = rectangle.Right;

                                var text = item.Text + (item.AlertOn ? " (*" + item.Pips + ")" : "");
                                var size = graphics.MeasureString(text, ChartControl.Font);

                                int textX = (int)(rectangle.Right - size.Width - 1);
                                int textY = top;
                                int halfLineWidth = item.LineWidth / 2;

                                switch (item.TextPosition) {
                                    case ELineWithTextPosition.LeftAbove:
                                        textX = rectangle.Left + 1;
                                        textY = top - (int)size.Height - halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.Left:
                                        textX = rectangle.Left + 1;
                                        textY = top - (int)(size.Height / 2) - halfLineWidth;
                                        left = (int)(textX + size.Width + 3);
                                        break;
                                    case ELineWithTextPosition.LeftBelow:
                                        textX = rectangle.Left + 1;
                                        textY = top + halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.CenterAbove:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top - (int)size.Height - halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.Center:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top - (int)(size.Height / 2) - halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.CenterBelow:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top + halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.RightAbove:
                                        textY = top - (int)size.Height - halfLineWidth;
                                        break;
                                    case ELineWithTextPosition.Right:
                                        textY = top - (int)(size.Height / 2) - halfLineWidth;
                                        right = textX - 2;
                                        break;
                                    case ELineWithTextPosition.RightBelow:
                                        textY = top + halfLineWidth;
                                        break;
                                }

                                graphics.DrawString(text, ChartControl.Font, textBrush, textX, textY);

                                if (item.TextPosition != ELineWithTextPosition.Center) {
                                    graphics.DrawLine(linePen, left, top, right, top);
                                } else {
                                    graphics.DrawLine(linePen, left, top, textX - 2, top);
                                    graphics.DrawLine(linePen, (int)(textX + size.Width + 5), top, right, top);
                                }

                                if (draggedLine == item) {
                                    var priceFont = new Font("Tahoma", 7, FontStyle.Regular);
                                    var priceBrush = new SolidBrush(Color.Black);

                                    var priceText = barsData.MidPrice(barsData.Round(item.Price));
                                    size = graphics.MeasureString(priceText, priceFont);

                                    int priceX = (int)(rectangle.Left + rectangle.Width * 0.75 - size.Width / 2 - 1);
                                    int priceY = (int)(top - size.Height / 2 - 1);
                                    var frame = new Rectangle(priceX, priceY, (int)(size.Width + 2), (int)(size.Height + 2));

                                    using (var frameBrush = new SolidBrush(Color.Yellow)) graphics.FillRectangle(frameBrush, frame);
                                    using (var framePen = new Pen(Color.Black)) graphics.DrawRectangle(framePen, frame);
                                    graphics.DrawString(priceText, priceFont, priceBrush, priceX + 1, priceY + 1);

                                    priceFont.Dispose();
                                    priceBrush.Dispose();
                                }

                                linePen.Dispose();
                                textBrush.Dispose();
                            }
                        }
                    }

                    linesWithTextDrawn = true;
                }
            }
        }

        /// <summary>
        /// Draws a new tick and bar information.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="rectangle">Chart area.</param>
        private void DrawWaitingInfo(Graphics graphics, Rectangle rectangle) {
            if (isOnChart && graphics != null) {
                if (!waitingForLiveTick && !waitingForNewBar) return;

                int top = rectangle.Top + 3;

                if (waitingForLiveTick) {
                    DrawSmallMessage(graphics, rectangle, top, "Waiting for a live tick...");
                    top += 10;
                }

                if (waitingForNewBar) {
                    DrawSmallMessage(graphics, rectangle, top, "Waiting for a new bar start...");
                    top += 10;
                }
            }
        }

        /// <summary>
        /// Calculates the min and max values that need to be plotted to display this indicator properly.
        /// </summary>
        /// <param name="chartControl">ChartControl instance.</param>
        /// <param name="min">Mininum y value to plot.</param>
        /// <param name="max">Maximum y value to plot.</param>
        public override void GetMinMaxValues(ChartControl chartControl, ref double min, ref double max) {
            if (isOnChart && chartControl != null) {
                base.GetMinMaxValues(chartControl, ref min, ref max);
            }
        }

        /// <summary>
        /// Called when the indicator is plotted.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="bounds">Plot bounds.</param>
        /// <param name="min">Mininum y value to plot.</param>
        /// <param name="max">Maximum y value to plot.</param>
        public sealed override void Plot(Graphics graphics, Rectangle bounds, double min, double max) {
            if (IsReady() && barsData != null && isOnChart && graphics != null) {
                if (LUGEWM && initializationFinished) {
                    if (PackGlobals.lastActivationCheckTime == DateTime.MinValue || PackGlobals.lastActivationCheckTime < DateTime.Now.Date) {
                        if (!LbzTOk.LicenseKeyFile.WriteLicenseKeyToDiskFile()) {
                            errorMessage = string.Format("Could not load a license file '{0}'.", LbzTOk.LicenseKeyFile.Path);
                            hasError = true;
                            Deactivate();
                        }
                    }
                }

                chartMinPrice = min;
                chartMaxPrice = max;
                chartBounds = bounds;
                chartGraphics = graphics;

                lastBarX = GetXByBarIndex(Bars.Count - 1);
                lastPaintedBarX = GetXByBarIndex(LastBarIndexPainted);
                lastPaintedBarIndex = Math.Min(LastBarIndexPainted, Bars.Count - 1);
                firstPaintedBarIndex = FirstBarIndexPainted;

                linesWithTextDrawn = false;

                if (LUGEWM && initializationFinished) {
                    if (barsData.IndicatorBars != null && barsData.IndicatorBars.Count != 0) {
                        if (LUGEWM && initializationFinished && ChartControl != null && useCustomAutoScale &&
                            ChartControl.YAxisRangeTypeRight == YAxisRangeType.Default) {
                            var lowestLow = double.MaxValue;
                            var highestHigh = double.MinValue;

                            for (int i = ChartControl.FirstBarPainted; i <= ChartControl.LastBarPainted; i++) {
                                if (i < 0) continue;
                                if (i >= barsData.IndicatorBars.Count) break;

                                lowestLow = Math.Min(lowestLow, barsData.IndicatorBars.GetLow(i));
                                highestHigh = Math.Max(highestHigh, barsData.IndicatorBars.GetHigh(i));
                            }

                            lowestLow -= barsData.TickSize;
                            highestHigh += barsData.TickSize;

                            var range = highestHigh - lowestLow;
                            var usableHeight = bounds.Height - (bottomTextHeight + topTextHeight + 10);
                            var pixelsPerTick = usableHeight / (range / barsData.TickSize);

                            var topMargin = 0.0;
                            var bottomMargin = 0.0;
                            var tickHeight = Math.Min(maxTickHeight, pixelsPerTick);
                            var scaledRange = usableHeight / tickHeight * barsData.TickSize;
                            var paddingTicks = Math.Max(0, (scaledRange - range) / 2) / barsData.TickSize;

                            topMargin = ((topTextHeight + 5) / tickHeight + paddingTicks) * barsData.TickSize;
                            bottomMargin = ((bottomTextHeight + 5) / tickHeight + paddingTicks) * barsData.TickSize;

                            ChartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                            ChartControl.AutoScaleMarginLowerRight = bottomMargin;
                            ChartControl.AutoScaleMarginUpperRight = topMargin;
                            ChartControl.PerformAutoScale();

                            max = Math.Max(highestHigh + topMargin, max);
                            min = Math.Min(lowestLow - bottomMargin, min);
                        }

                        if (profileSettings.ShowBars) {
                            base.Plot(graphics, bounds, min, max);
                        } else {
                            if (CurrentBar >= 0) {
                                if (ChartControl.CandleOutlineColorSeries[CurrentBar] != Color.Transparent ||
                                    ChartControl.BarColorSeries[CurrentBar] != Color.Transparent ||
                                    ChartControl.CandleOutlineColorSeries[0] != Color.Transparent ||
                                    ChartControl.BarColorSeries[0] != Color.Transparent) {
                                    if (CurrentBar >= 1 && ChartControl.CandleOutlineColorSeries[1] == Color.Transparent &&
                                        ChartControl.BarColorSeries[1] == Color.Transparent) {
                                        ChartControl.BarColorSeries[0] = Color.Transparent;
                                        ChartControl.CandleOutlineColorSeries[0] = Color.Transparent;
                                    } else {
                                        for (int i = 0; i <= CurrentBar; i++) {
                                            ChartControl.BarColorSeries[i] = Color.Transparent;
                                            ChartControl.CandleOutlineColorSeries[i] = Color.Transparent;
                                        }
                                    }
                                }
                            }
                        }

                        PlotIndicator(graphics, bounds, min, max);
                        DrawLinesWithText(graphics, bounds);
                        DrawWaitingInfo(graphics, bounds);
                    }
                } else {
                    base.Plot(graphics, bounds, min, max);
                    DrawErrorMessage(errorMessage, graphics, bounds);
                }
            }
        }

        /// <summary>
        /// Raises alerts for lines with text whose alert zone the price has entered.
        /// </summary>
        protected void CheckLineAlerts() {
            if (isOnChart && LinesWithText != null) {
                foreach (LineWithText line in lineList) {
                    if (line != null && line.Price != 0) {
                        int pips = barsData.TicksBetween(line.Price, barsData.IndicatorBars.LastPrice);

                        if (line.AlertOn && pips <= line.Pips) {
                            if (!line.InAlertZone) {
                                ResetAlert(instanceId + "_Alert_LineWithText");
                                Alert(instanceId + "_Alert_LineWithText", Priority.Low,
                                    string.Format("{0}Price is in line '{1}' alert zone ({2} pips)",
                                        string.IsNullOrEmpty(chartLabelText) ? "" : "[" + chartLabelText + "] ", line.Text, pips),
                                    "Alert2.wav", 0, Color.Gold, Color.Black);
                            }

                            line.InAlertZone = true;
                        } else {
                            line.InAlertZone = false;
                        }
                    }
                }
            }
        }

        #region Helper methods

        /// <summary>
        /// Gets a value indicating whether this instance is initialized and ready.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is ready; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsReady() {
            return profileSettings != null;
        }

        /// <summary>
        /// Passes a trade to process.
        /// </summary>
        /// <param name="barIndex">Index of the bar.</param>
        /// <param name="dateTime">Time of the bar.</param>
        /// <param name="dOpen">Open price.</param>
        /// <param name="dClose">Close price.</param>
        /// <param name="dHigh">High price.</param>
        /// <param name="dLow">Low price.</param>
        /// <param name="dPrice">Price of the trade.</param>
        /// <param name="dBid">Bid price.</param>
        /// <param name="dAsk">Ask price.</param>
        /// <param name="lVolume">Volume.</param>
        /// <param name="bNewBar">If is <c>true</c> the trade opens a bar.</param>
        /// <param name="bNewSession">If is <c>true</c> the trade opens a session.</param>
        /// <param name="bHistorical">If is <c>true</c> the trade is historical.</param>
        protected void AddTrade(int barIndex, DateTime dateTime, double dOpen, double dClose, double dLow, double dHigh,
            double dPrice, double dBid, double dAsk, long lVolume, bool bNewBar, bool bNewSession, bool bHistorical) {
            var data = new ProfileBar();

            if (data != null) {
                data.Index = barIndex;
                data.Time = dateTime.ToUniversalTime();
                data.Value3 = dAsk;
                data.Value2 = dBid;
                data.Close = dClose;
                data.Flag1 = bNewBar;
                data.Flag2 = bNewSession;
                data.High = dHigh;
                data.Flag3 = bHistorical;
                data.Low = dLow;
                data.Open = dOpen;
                data.Value1 = dPrice;
                data.Volume = lVolume / VolumeDivider;

                OnTradeAdded(data);
            }
        }

        /// <summary>
        /// Converts bar to pixels.
        /// </summary>
        /// <param name="barIdx">The bar index.</param>
        /// <returns>Horizontal position in pixels</returns>
        protected int GetXByBarIndex(int barIdx) {
            if (isOnChart && barsData != null) return ChartControl.GetXByBarIdx(barsData.IndicatorBars, barIdx);
            return -1;
        }

        /// <summary>
        /// Converts price to pixels.
        /// </summary>
        /// <param name="price">The price (value).</param>
        /// <returns>Vertical position in pixels</returns>
        protected int GetYByValue(double price) {
            if (isOnChart && barsData != null) return ChartControl.GetYByValue(this, price);
            return -1;
        }

        /// <summary>
        /// Converts pixels to #-bar index.
        /// </summary>
        /// <param name="x">Horizontal position.</param>
        /// <returns>Bar index</returns>
        protected int GetBarIndexByX(int x) {
            if (isOnChart && IsReady() && LUGEWM && initializationFinished) {
                double pixelDistance = chartBounds.Right - ChartControl.BarMarginRight -
                    ChartControl.BarWidth - ChartControl.BarSpace - x;
                return LastVisibleBar + (int)Math.Round(pixelDistance / ChartControl.BarSpace);
            }

            return 0;
        }

        /// <summary>
        /// Converts pixels to price (value).
        /// </summary>
        /// <param name="y">Vertical position.</param>
        /// <returns>Price</returns>
        protected double GetPriceByY(int y) {
            if (isOnChart && IsReady() && LUGEWM && initializationFinished && barsData != null) {
                try {
                    double bottom = chartBounds.Bottom;
                    double price = chartMinPrice + (bottom - y) * (chartMaxPrice - chartMinPrice) / (chartBounds.Height);
                    double result = barsData.Round(price);

                    return result;
                } catch { }
            }

            return 0;
        }

        /// <summary>
        /// Calculates how many pixels represent one tick.
        /// </summary>
        /// <returns>Number of pixels</returns>
        protected int GetPixelsPerTick() {
            if (isOnChart && IsReady() && LUGEWM && initializationFinished) {
                var pixelsPerTick = (int)Math.Round(Math.Round((chartBounds.Bottom - chartBounds.Y) / (chartMaxPrice - chartMinPrice), 0) * TickSize, 0);
                return pixelsPerTick;
            }

            return 0;
        }

        #endregion

        public void XAYqAzy(bool bool_7) {
            if (!IsReady()) return;

            // Security checks if user don't change computer time or if user not activate license for long time
            var dt = BarsArray[0].TimeLastBar > DateTime.Now ? BarsArray[0].TimeLastBar : DateTime.Now;
            dt = lastProcessedTime > dt ? lastProcessedTime : dt;

            LUGEWM = PackGlobals.CheckLicenseByItem(EOTNw, dt, !bool_7);

            if (!LUGEWM) {
                errorMessage = "Activation key for this indicator is not valid. Please, contact your distributor.";
                hasError = true;
                Deactivate();
            }

            if (isOnChart) ChartControl.Refresh();
        }

        private void ProcessAlerts() {
            CheckIndicatorAlerts();
            CheckLineAlerts();
        }

        /// <summary>
        /// Description of a menu item.
        /// </summary>
        protected class MenuEntry {
            public string Name;
            public string Text;
            public string ToolTip;
            public int Tag;

            public MenuEntry(string name, string text, string toolTip, int tag) {
                Name = name;
                Text = text;
                ToolTip = toolTip;
                Tag = tag;
            }
        }
    }
}
