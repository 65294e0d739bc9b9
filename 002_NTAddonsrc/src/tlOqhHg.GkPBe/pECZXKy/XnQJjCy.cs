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
    public abstract class XnQJjCy : NinjaTrader.Indicator.Indicator {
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
        /// Session times.
        /// </summary>
        protected ProfileSettings kYDlk = new ProfileSettings();

        /// <summary>
        /// Instance of indicator bars.
        /// </summary>
        protected cWBlEhZ.VPProfileBars UjYxjw;

        /// <summary>
        /// Indicator bars.
        /// </summary>
        protected SessionManager UjYxjf;

        /// <summary>
        /// Graphics.
        /// </summary>
        protected Graphics nMkmL;

        /// <summary>
        /// Chart area to display.
        /// </summary>
        protected Rectangle cNALP;

        /// <summary>
        /// First price (range/volume - bottom Y).
        /// </summary>
        protected double xFSQey;

        /// <summary>
        /// Last price (range/volume - top Y).
        /// </summary>
        protected double pLQMZF;

        /// <summary>
        /// Index of the last bar to paint.
        /// </summary>
        protected int XWDVEvy;

        /// <summary>
        /// Index of the last bar of this indicator.
        /// </summary>
        protected int XRgeAXy;

        /// <summary>
        /// Index of the last bar painted.
        /// </summary>
        protected int MNQwoy;

        /// <summary>
        /// Index of the first bar painted.
        /// </summary>
        protected int uffoOD;

        /// <summary>
        /// Instance is ready?
        /// </summary>
        protected bool BlKxm;

        /// <summary>
        /// Check licence already done?
        /// </summary>
        protected bool uOhhFKy;

        /// <summary>
        /// Events registered?
        /// </summary>
        protected bool UCCsFXy;

        /// <summary>
        /// Is the activation valid?
        /// </summary>
        protected bool LUGEWM;

        /// <summary>
        /// Is indicator ready?
        /// </summary>
        protected bool uzxdMs;

        /// <summary>
        /// Handle of the chart window.
        /// </summary>
        protected int LjJitO;

        /// <summary>
        /// Has a problem occurred?
        /// </summary>
        protected bool uNKblZy;

        /// <summary>
        /// Code passed to the activation check.
        /// </summary>
        protected byte EOTNw;

        /// <summary>
        /// Set to <c>true</c> if you want the indicator to adjust the chart scale and margins.
        /// </summary>
        protected bool JdemX;

        /// <summary>
        /// If is <c>true</c>, saved chart properties are restored when the indicator stops.
        /// </summary>
        protected bool UDyKHK;

        /// <summary>
        /// Top distance (axis, pixels) for indicator bars (space for texts).
        /// </summary>
        protected int UBHmaa;

        /// <summary>
        /// Bottom distance (axis, pixels) for indicator bars (space for texts).
        /// </summary>
        protected int mAwpQy;

        /// <summary>
        /// Allows to use Range period.
        /// </summary>
        protected bool XagaPC;

        /// <summary>
        /// Allows to use Renko period.
        /// </summary>
        protected bool uyDaFU;

        /// <summary>
        /// Allows to use Volume period.
        /// </summary>
        protected bool XKVeecy;

        /// <summary>
        /// Waiting for a live tick?
        /// </summary>
        protected bool UhGDGZ;

        /// <summary>
        /// Waiting for a new bar start?
        /// </summary>
        protected bool uvqKyoy;

        #endregion

        #region Context menu

        /// <summary>
        /// Items added to the chart context menu.
        /// </summary>
        protected ToolStripItem[] pjyXIC;

        /// <summary>
        /// Items added to the chart toolbar.
        /// </summary>
        protected ToolStripItem[] XZqYWBy;

        #endregion

        #region String formats

        /// <summary>
        /// Left aligned, vertically centered text.
        /// </summary>
        protected StringFormat uoysbwy;

        /// <summary>
        /// Right aligned, vertically centered text.
        /// </summary>
        protected StringFormat uoysSXy;

        /// <summary>
        /// Centered text.
        /// </summary>
        protected StringFormat uoysbHy;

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
        protected DateTime pbsGLY = DateTime.MinValue;

        #region Context menu

        /// <summary>
        /// Last bar index calculated. For context menu reset chart purpose.
        /// </summary>
        protected int ufIncWy = -1;

        #endregion

        #region XML serialization properties

        /// <summary>
        /// Instance identifier (used in alert ids).
        /// </summary>
        protected int UNPSufy = -1;

        /// <summary>
        /// Drawing of problems.
        /// </summary>
        protected string IHTZy = string.Empty;

        /// <summary>
        /// Name of the indicator.
        /// </summary>
        protected string paGhPA = "LT Indicator Template";

        /// <summary>
        /// Maximum number of pixels per tick when the chart scale is adjusted.
        /// </summary>
        protected double ucxMJI = 10;

        /// <summary>
        /// Indicator data series type (used in all platforms).
        /// </summary>
        protected string DtDyyy = string.Empty;

        /// <summary>
        /// Is the indicator plotted on a chart?
        /// </summary>
        protected bool eIeFly = true;

        #endregion

        #region Available period types

        /// <summary>
        /// Allows to use Tick period.
        /// </summary>
        protected bool uioDELy = true;

        /// <summary>
        /// Allows to use Second period.
        /// </summary>
        protected bool ufTufe = true;

        /// <summary>
        /// Allows to use Minute period.
        /// </summary>
        protected bool LohVjdy = true;

        /// <summary>
        /// Allows to use Day period.
        /// </summary>
        protected bool pdNnio = true;

        /// <summary>
        /// Allows to use Not dinamic period.
        /// </summary>
        /// <remarks>
        /// Active only on the first bar - if for example is date and time placed at specific price.
        /// </remarks>
        protected bool JQHo = true;

        #endregion
        #endregion

        public static string XXcEcg() {
            return Path.GetFileNameWithoutExtension(NinjaTrader.Gui.WorkspaceOptions.GetCurrentFilename());
        }

        /// <summary>
        /// Updates the indicator data series type from the chart label.
        /// </summary>
        private void UpdateChartLabel() {
            if (Instrument == null) return;
            DtDyyy = ChartLabel
                .Replace("<I>", Instrument.FullName)
                .Replace("<N>", Instrument.MasterInstrument.Name)
                .Replace("<T>", Utilities.DescriptionEnumConverter.GetDescription(kYDlk.SessionType))
                .Replace("<V>", kYDlk.SessionValue.ToString());
        }

        public override string ToString() {
            return string.Format("© 2011-{0} Prirorel Belnodex {1} v.{2} [{3}]", DateTime.Now.Year, paGhPA, PackGlobals.Version, string.IsNullOrEmpty(DtDyyy) ? SessionType + " " + SessionValue : DtDyyy);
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
            get { return kYDlk.UseSessionTimes; }
            set { kYDlk.UseSessionTimes = value; }
        }

        /// <summary>
        /// Time session starts (time span value).
        /// </summary>
        [Description]
        [GridCategory("01: Sessions")]
        [NinjaTrader.Gui.Design.DisplayName("02: Session start time")]
        public string SessionStartTime {
            get { return kYDlk.SessionStartTime.ToString(); }
            set { kYDlk.SessionStartTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Time session ends (time span value).
        /// </summary>
        [GridCategory("01: Sessions")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("03: Session end time")]
        public string SessionEndTime {
            get { return kYDlk.SessionEndTime.ToString(); }
            set { kYDlk.SessionEndTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Session type.
        /// </summary>
        [GridCategory("01: Sessions")]
        [Description]
        [NinjaTrader.Gui.Design.DisplayName("04: Session type")]
        public ESessionType SessionType {
            get { return kYDlk.SessionType; }
            set {
                kYDlk.SessionType = value;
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
            get { return kYDlk.SessionValue; }
            set {
                kYDlk.SessionValue = value;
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
                ZXXjc();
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
            get { return kYDlk.DisplayTimeOffset; }
            set { kYDlk.DisplayTimeOffset = value; }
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
        /// Creates an instance of the <see cref="XnQJjCy"/> class.
        /// </summary>
        protected XnQJjCy() { }

        #region Context menu and toolbar

        /// <summary>
        /// Creates the context menu and toolbar items.
        /// </summary>
        protected virtual void uDEESBy() {
            pjyXIC = null;
            XZqYWBy = null;
        }

        /// <summary>
        /// Creates menu item descriptions from the values of an enum type.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <returns>Menu item descriptions.</returns>
        protected pHKEkz[] pORSCg(Type enumType) {
            int count = Enum.GetValues(enumType).Length;
            var items = new pHKEkz[count];

            for (int i = 0; i < count; i++) {
                string name = Enum.GetNames(enumType)[i];
                items[i] = new pHKEkz("", Utilities.DescriptionEnumConverter.GetDescription(enumType, name), "", i);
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
        protected void GbLYs(pHKEkz[] items, ContextMenuStrip menu, EventHandler handler, bool checkOnClick) {
            if (items != null && menu != null) {
                for (int i = 0; i < items.Length; i++) {
                    pHKEkz item = items[i];
                    if (item == null) return;

                    if (item.uOJyLwy.CompareTo("-") == 0) {
                        menu.Items.Add(new ToolStripSeparator());
                    } else {
                        var menuItem = new ToolStripMenuItem(item.uOJyLwy);
                        menuItem.Name = item.LnyzqBy;
                        menuItem.ToolTipText = string.IsNullOrEmpty(item.Zzwaty) ? item.uOJyLwy : item.Zzwaty;
                        menuItem.Tag = item.paTZPS;
                        menuItem.CheckOnClick = checkOnClick;

                        if (handler != null) menuItem.Click += handler;

                        menu.Items.Add(menuItem);
                    }
                }
            }
        }

        private void AddContextMenuItems() {
            if (pjyXIC != null && ChartControl != null) {
                ContextMenuStrip menu = ChartControl.ContextMenuStrip;
                if (menu == null) return;

                try {
                    for (int i = 0; i < pjyXIC.Length; i++) {
                        if (pjyXIC[i] != null) menu.Items.Insert(7, pjyXIC[i]);
                    }
                } catch { }

                menu.Opening += LBmEOhy;
                menu.ItemClicked += Lejsyt;
            }
        }

        private void RemoveContextMenuItems() {
            if (pjyXIC != null && ChartControl != null) {
                ContextMenuStrip menu = ChartControl.ContextMenuStrip;
                if (menu == null) return;

                try {
                    for (int i = 0; i < pjyXIC.Length; i++) {
                        if (pjyXIC[i] != null) menu.Items.Remove(pjyXIC[i]);
                    }
                } catch { }

                menu.Opening -= LBmEOhy;
                menu.ItemClicked -= Lejsyt;
            }
        }

        private void AddToolBarItems() {
            if (XZqYWBy != null && ChartControl != null && ChartControl.ToolBarEnabled) {
                Control[] controls = ChartControl.Controls.Find("tsrTool", false);

                if (controls != null && controls.Length != 0) {
                    var toolStrip = (ToolStrip)controls[0];
                    if (toolStrip == null) return;

                    try {
                        for (int i = 0; i < XZqYWBy.Length; i++) {
                            toolStrip.Items.Add(XZqYWBy[i]);
                        }
                    } catch { }
                }
            }
        }

        private void RemoveToolBarItems() {
            if (XZqYWBy != null && ChartControl != null && ChartControl.ToolBarEnabled) {
                Control[] controls = ChartControl.Controls.Find("tsrTool", false);

                if (controls != null && controls.Length != 0) {
                    var toolStrip = (ToolStrip)controls[0];
                    if (toolStrip == null) return;

                    try {
                        for (int i = 0; i < XZqYWBy.Length; i++) {
                            toolStrip.Items.Remove(XZqYWBy[i]);
                        }
                    } catch { }
                }
            }
        }

        /// <summary>
        /// Handles a click on a menu item that works as a radio button.
        /// </summary>
        /// <returns>Tag of the clicked item or -1.</returns>
        protected int UYzirG(object sender, EventArgs e, bool check) {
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
        protected void LzuiDH(object sender, CancelEventArgs e, int selected) {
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
        protected void UBIvjF(object sender, CancelEventArgs e, bool[] states) {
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

        protected virtual void LBmEOhy(object sender, CancelEventArgs e) {
            if (!eIeFly || !LUGEWM || !uzxdMs) e.Cancel = false;
        }

        protected virtual void Lejsyt(object sender, ToolStripItemClickedEventArgs e) { }

        #endregion

        #region String formats

        private void CreateStringFormats() {
            if (eIeFly) {
                if (uoysbwy != null) uoysbwy.Dispose();

                uoysbwy = new StringFormat();
                uoysbwy.LineAlignment = StringAlignment.Center;
                uoysbwy.Alignment = StringAlignment.Near;
                uoysbwy.Trimming = StringTrimming.Word;

                if (uoysSXy != null) uoysSXy.Dispose();

                uoysSXy = new StringFormat();
                uoysSXy.LineAlignment = StringAlignment.Center;
                uoysSXy.Alignment = StringAlignment.Far;
                uoysSXy.Trimming = StringTrimming.Word;

                if (uoysbHy != null) uoysbHy.Dispose();

                uoysbHy = new StringFormat();
                uoysbHy.LineAlignment = StringAlignment.Center;
                uoysbHy.Alignment = StringAlignment.Center;
                uoysbHy.Trimming = StringTrimming.Word;
            }

            sOIun();
        }

        private void DisposeStringFormats() {
            if (eIeFly) {
                if (uoysbwy != null) uoysbwy.Dispose();
                if (uoysSXy != null) uoysSXy.Dispose();
                if (uoysbHy != null) uoysbHy.Dispose();
            }

            barzt();
        }

        #endregion

        /// <summary>
        /// Prepares the chart for plotting.
        /// </summary>
        protected void plndowy() {
            if (!DBRRn()) return;

            if (eIeFly) {
                if (!kYDlk.ShowBars) {
                    int currentBar = UjYxjw.IndicatorBars.CurrentBar;
                    UjYxjw.IndicatorBars.CurrentBar = UjYxjw.IndicatorBars.Count - 1;

                    for (int i = 0; i < UjYxjw.IndicatorBars.Count; i++) {
                        BarColorSeries[i] = Color.Transparent;
                        CandleOutlineColorSeries[i] = Color.Transparent;
                    }

                    UjYxjw.IndicatorBars.CurrentBar = currentBar;
                }

                ChartControl.ShowScrollBar = true;
                ChartControl.ShowBarsRequired = false;
                ChartControl.AutoScroll = true;

                XUVRUy();
                AddContextMenuItems();
                AddToolBarItems();
            }

            UJErhiy();
            uzxdMs = true;
        }

        /// <summary>
        /// Restores the chart after plotting.
        /// </summary>
        protected void LRUFfjy() {
            if (!DBRRn()) return;

            if (eIeFly && chartSaved) {
                if (!kYDlk.ShowBars) {
                    int currentBar = UjYxjw.IndicatorBars.CurrentBar;
                    UjYxjw.IndicatorBars.CurrentBar = UjYxjw.IndicatorBars.Count - 1;

                    for (int i = 0; i < UjYxjw.IndicatorBars.Count; i++) {
                        BarColorSeries[i] = Close[i] > Open[i] ? ChartControl.UpColor : ChartControl.DownColor;
                        CandleOutlineColorSeries[i] = Color.Black;
                    }

                    UjYxjw.IndicatorBars.CurrentBar = currentBar;
                }

                if (UDyKHK) {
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

                pFzluny();
                RemoveContextMenuItems();
                RemoveToolBarItems();
            }

            XgEknPy();
            uzxdMs = false;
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
                    IHTZy = "Selected period type is not supported by this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Renko && !uyDaFU) {
                    IHTZy = "Renko period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Range && !XagaPC) {
                    IHTZy = "Range period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Volume && !XKVeecy) {
                    IHTZy = "Volume period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Tick && !uioDELy) {
                    IHTZy = "Tick period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Second && !ufTufe) {
                    IHTZy = "Second period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Minute && !LohVjdy) {
                    IHTZy = "Minute period type can not be used with this indicator.";
                    return false;
                }

                if (periodType == PeriodType.Day && !pdNnio) {
                    IHTZy = "Day period type can not be used with this indicator.";
                    return false;
                }

                if (kYDlk.UseUnitBars) {
                    if (kYDlk.DataType == EDataType.Tick) {
                        if (kYDlk.SessionType != ESessionType.Minute && kYDlk.SessionType != ESessionType.Day && kYDlk.SessionType != ESessionType.Week) {
                            IHTZy = "Tick data can be used only with Minute, Day, Week session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Tick && periodType != PeriodType.Second && periodType != PeriodType.Minute &&
                            periodType != PeriodType.Range && periodType != PeriodType.Volume && periodType != PeriodType.Renko) {
                            IHTZy = "Tick data can be used only with Tick, Minute, Range, Volume, Renko period type.";
                            return false;
                        }
                    } else if (kYDlk.DataType == EDataType.Minute) {
                        if (kYDlk.SessionType != ESessionType.Minute && kYDlk.SessionType != ESessionType.Day && kYDlk.SessionType != ESessionType.Week &&
                            kYDlk.SessionType != ESessionType.Month && kYDlk.SessionType != ESessionType.Year) {
                            IHTZy = "Minute data can be used only with Minute, Day, Week, Month, Year session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Minute && periodType != PeriodType.Day && periodType != PeriodType.Week &&
                            periodType != PeriodType.Month && periodType != PeriodType.Year && periodType != PeriodType.Range &&
                            periodType != PeriodType.Volume && periodType != PeriodType.Renko) {
                            IHTZy = "Minute data can be used only with Minute, Day, Week, Month, Year, Range, Volume period type.";
                            return false;
                        }
                    } else if (kYDlk.DataType == EDataType.EndOfDay) {
                        kYDlk.UseSessionTimes = false;

                        if (kYDlk.SessionType != ESessionType.Week && kYDlk.SessionType != ESessionType.Month && kYDlk.SessionType != ESessionType.Year) {
                            IHTZy = "End Of Day data can be used only with Week, Month, Year session type.";
                            return false;
                        }

                        if (periodType != PeriodType.Day && periodType != PeriodType.Week && periodType != PeriodType.Month && periodType != PeriodType.Year) {
                            IHTZy = "End Of Day data can be used only with Day, Week, Month, Year period type.";
                            return false;
                        }
                    }
                }

                return LtBSWQy();
            }

            IHTZy = "No data available.";
            return false;
        }

        #region Chart events

        /// <summary>
        /// Registers the chart panel events.
        /// </summary>
        protected void XUVRUy() {
            if (!eIeFly) return;

            if (!UCCsFXy) {
                uDzusNy();

                ChartControl.ChartPanel.MouseDown += ChartPanel_MouseDown;
                ChartControl.ChartPanel.MouseMove += ChartPanel_MouseMove;
                ChartControl.ChartPanel.MouseUp += ChartPanel_MouseUp;
                ChartControl.ChartPanel.MouseClick += ChartPanel_MouseClick;
                ChartControl.ChartPanel.KeyDown += ChartPanel_KeyDown;
                ChartControl.ChartPanel.KeyUp += ChartPanel_KeyUp;

                UCCsFXy = true;
            }
        }

        /// <summary>
        /// Unregisters the chart panel events.
        /// </summary>
        protected void pFzluny() {
            if (!eIeFly) return;

            if (UCCsFXy) {
                AwiFP();

                ChartControl.ChartPanel.MouseDown -= ChartPanel_MouseDown;
                ChartControl.ChartPanel.MouseMove -= ChartPanel_MouseMove;
                ChartControl.ChartPanel.MouseUp -= ChartPanel_MouseUp;
                ChartControl.ChartPanel.MouseClick -= ChartPanel_MouseClick;
                ChartControl.ChartPanel.KeyDown -= ChartPanel_KeyDown;
                ChartControl.ChartPanel.KeyUp -= ChartPanel_KeyUp;

                UCCsFXy = false;
            }
        }

        /// <summary>
        /// Called after the chart is painted.
        /// </summary>
        protected void iYYgoy(object sender, PaintEventArgs e) {
            if (!eIeFly) return;

            if (LUGEWM && uzxdMs) uZkCXJ(sender, e);
        }

        private void ChartPanel_MouseDown(object sender, MouseEventArgs e) {
            if (eIeFly && LUGEWM && uzxdMs) {
                draggedLine = null;

                foreach (LineWithText line in lineList) {
                    if (line != null && line.Price != 0) {
                        int y = ChartControl.GetYByValue(this, line.Price);

                        if (e.X >= cNALP.Left && e.X <= cNALP.Right && Math.Abs(e.Y - y) < 5) {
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
            if (eIeFly && LUGEWM && uzxdMs) {
                if (e.Y >= cNALP.Top && e.Y <= cNALP.Bottom) {
                    if (draggedLine != null) {
                        draggedLine.Price = UjYxjw.Round(pZdOpb(e.Y));
                        LineWithTextStore.NotifyPriceChanged();
                    }
                }
            }
        }

        private void ChartPanel_MouseUp(object sender, MouseEventArgs e) {
            if (eIeFly && LUGEWM && uzxdMs) {
                draggedLine = null;
                draggedLinePrice = 0;
            }
        }

        private void ChartPanel_MouseClick(object sender, MouseEventArgs e) {
            if (eIeFly && LUGEWM && uzxdMs) {
                if (e.Button != MouseButtons.Left) return;
                if (!cNALP.Contains(e.X, e.Y)) return;

                draggedLine = null;

                if (isControlPressed && isShiftPressed) {
                    var newLine = new LineWithText();
                    var newDialog = new ChartLines.LineWithTextPropertiesDialog(newLine);

                    if (newDialog.ShowDialog() == DialogResult.OK) {
                        newLine.Price = UjYxjw.Round(pZdOpb(e.Y));
                        LineWithTextStore.Add(linesWithTextKey, LjJitO, newLine);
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
                                    LineWithTextStore.Update(linesWithTextKey, LjJitO, line);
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

            if (eIeFly && LUGEWM && uzxdMs) {
                isControlPressed = e.Control;
                isAltPressed = e.Alt;
                isShiftPressed = e.Shift;
            }
        }

        private void ChartPanel_KeyUp(object sender, KeyEventArgs e) {
            e.Handled = false;

            if (LUGEWM && uzxdMs && eIeFly) {
                isControlPressed = false;
                isAltPressed = false;
                isShiftPressed = false;

                if (e.Control && e.Alt && e.KeyCode == Keys.A && PackGlobals.IsLicenseValid()) {
                    PackGlobals.umIqbTy(false);
                    e.Handled = true;
                }

                if (e.Control && e.Shift && e.KeyCode == Keys.E) {
                    XUFaeq();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Reloads the lines with text after they were changed.
        /// </summary>
        protected void ugoVSzy() {
            if (!eIeFly) return;

            lineList = LineWithTextStore.GetLines(LjJitO, linesWithTextKey);
            linesWithTextData = LineWithTextStore.Serialize(lineList);
            ChartControl.Refresh();
        }

        #endregion

        #region Overridable methods

        protected virtual void upHlwl() { }

        protected virtual bool uUTpKJ() {
            return true;
        }

        protected virtual void LnXwmc() { }

        protected virtual void LBAnVx() { }

        public virtual void pbZjyAy(Graphics graphics, Rectangle bounds, double min, double max) { }

        protected virtual void UJErhiy() { }

        protected virtual void XgEknPy() { }

        protected virtual void ZXXjc() { }

        protected virtual void XBpyyky() { }

        protected virtual bool LtBSWQy() {
            return true;
        }

        protected virtual void uDzusNy() { }

        protected virtual void AwiFP() { }

        protected virtual void sOIun() { }

        protected virtual void barzt() { }

        protected virtual void uZkCXJ(object sender, PaintEventArgs e) { }

        protected virtual void USHsoL() { }

        protected virtual void XUFaeq() { }

        protected virtual void XArYUN(ProfileBar data) { }

        #endregion

        /// <summary>
        /// Initializes indicator.
        /// </summary>
        protected sealed override void Initialize() {
            Name = string.Format("© Prirorel Belnodex {0} v.{1}", paGhPA, PackGlobals.Version);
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
            uzxdMs = false;
            BlKxm = false;
            uOhhFKy = false;
            UCCsFXy = false;
            uNKblZy = false;
            IHTZy = string.Empty;
            UjYxjw = null;
            UjYxjf = null;

            upHlwl();
        }

        /// <summary>
        /// Called on indicator startup.
        /// </summary>
        protected sealed override void OnStartUp() {
            base.OnStartUp();

            eIeFly = !(ChartControl == null);

            if (UjYxjw == null) {
                UjYxjw = new cWBlEhZ.VPProfileBars(kYDlk);
            }

            if (UjYxjf == null) {
                UjYxjf = new SessionManager(kYDlk);
            }

            if (UjYxjw != null && UjYxjf != null) {
                if (!DBRRn()) return;

                if (!IsPeriodTypeSupported()) {
                    uNKblZy = true;
                    return;
                }

                if (eIeFly) {
                    ChartControl.AfterPaint += iYYgoy;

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

                if (!BlKxm) {
                    UjYxjw.InitVPProfileBars(BarsArray[0]);
                    UjYxjf.SetBars(BarsArray[0]);

                    ufIncWy = -1;
                    pbsGLY = ProfileMath.GetFirstBarStartTime(UjYxjw.IndicatorBars).ToUniversalTime().AddMinutes(-1);

                    BlKxm = true;
                } else {
                    while (!BlKxm) Thread.Sleep(1);
                }

                if (!uUTpKJ()) {
                    LRUFfjy();
                    return;
                }

                XAYqAzy(true);

                if (!LUGEWM) {
                    LRUFfjy();
                    return;
                }

                if (eIeFly) {
                    uDEESBy();

                    if (pjyXIC != null) {
                        ToolStripMenuItem item = new ToolStripMenuItem();

                        if (item != null) {
                            item.Text = paGhPA + " (" + (string.IsNullOrEmpty(DtDyyy) ? SessionType + " " + SessionValue : DtDyyy) + ")";
                            item.Enabled = false;
                            item.BackColor = Color.FromArgb(180, 225, 225, 225);

                            Array.Resize(ref pjyXIC, pjyXIC.Length + 1);
                            pjyXIC[pjyXIC.Length - 1] = item;
                        }
                    }
                }

                plndowy();

                if (eIeFly) {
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

                uzxdMs = true;

                USHsoL();

                if (eIeFly) {
                    ChartControl.EquidistantBars = true;

                    if (!kYDlk.ShowBars) {
                        ChartControl.HorizontalGridLines = false;
                        ChartControl.VerticalGridLines = false;
                    }

                    if (JdemX) {
                        ChartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                        ChartControl.AutoScaleMarginUpperRight = 0;
                        ChartControl.AutoScaleMarginLowerRight = 0;
                    }
                }

                if (UNPSufy < 0) {
                    PackGlobals.CheckLicense += XAYqAzy;
                    UNPSufy = PackGlobals.NextRowId();

                    linesWithTextKey = string.Format("{0}::{1}::{2}::{3}::{4}::{5}",
                        XXcEcg(), UjYxjw.IndicatorBars.Instrument.FullName, paGhPA, kYDlk.SessionType, kYDlk.SessionValue, DtDyyy);
                    int handlePanelId = LjJitO;
                    LjJitO = eIeFly ? ChartControl.ParentForm.Handle.ToInt32() : 0;
                    LineWithTextStore.MoveToHandle(handlePanelId, LjJitO);
                }

                if (eIeFly) {
                    lineList.Clear();
                    LineWithTextStore.OnChanged += ugoVSzy;
                    LineWithTextStore.OnPriceChanged += ChartControl.Refresh;
                    LineWithTextStore.Load(linesWithTextKey, LjJitO, linesWithTextData);
                    ReflectionHelper.SetMember(UjYxjw.IndicatorBars, "ZOrder", 0);

                    ChartControl.Refresh();
                }
            }
        }

        /// <summary>
        /// Called on indicator termination.
        /// </summary>
        protected sealed override void OnTermination() {
            if (eIeFly) {
                ChartControl.AfterPaint -= iYYgoy;
                LineWithTextStore.OnChanged -= ugoVSzy;
                LineWithTextStore.OnPriceChanged -= ChartControl.Refresh;

                lineList.Clear();

                DisposeStringFormats();
            }

            PackGlobals.CheckLicense -= XAYqAzy;

            LnXwmc();

            if (UjYxjf != null) UjYxjf.Reset();
            if (UjYxjw != null) UjYxjw.CleanUp();

            LRUFfjy();

            base.OnTermination();
        }

        /// <summary>
        /// Occurs when a bar is added or updated to the referenced Indicator Bars.
        /// </summary>
        protected sealed override void OnBarUpdate() {
            if (!DBRRn() || UjYxjw == null || UjYxjf == null || !LUGEWM) uzxdMs = false;

            if (!uzxdMs) return;

            if (BarsInProgress == 0 && Bars != null && Bars.Count != 0) {
                kYDlk.HistoricalData = Historical;

                if (!kYDlk.ShowBars) {
                    BarColorSeries[0] = Color.Transparent;
                    CandleOutlineColorSeries[0] = Color.Transparent;
                }

                if (CurrentBar < ufIncWy) return;

                LBAnVx();

                if (!kYDlk.HistoricalData) {
                    UhGDGZ = false;
                    if (FirstTickOfBar) uvqKyoy = false;
                }

                if (!kYDlk.HistoricalData) {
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
        protected void uNKljQy(string message, Graphics graphics, Rectangle rectangle) {
            if (eIeFly && graphics != null) {
                if (string.IsNullOrEmpty(message)) return;

                var font = new Font("Tahoma", 8, FontStyle.Bold);
                var brush1 = new SolidBrush(Color.Red);

                var size = graphics.MeasureString(message, font);

                using (var brush2 = new SolidBrush(Color.FromArgb(100, Color.Yellow)))
                    graphics.FillRectangle(brush2,
                        rectangle.Right - 12 - size.Width, rectangle.Bottom - 12 - size.Height, size.Width + 4, size.Height + 4);
                graphics.DrawString(message, font, brush1,
                    rectangle.Right - 10 - size.Width, rectangle.Bottom - 10 - size.Height);

                brush1.Dispose();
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
            if (eIeFly && graphics != null && !string.IsNullOrEmpty(message)) {
                var font = new Font("Tahoma", 7, FontStyle.Bold);
                var brush1 = new SolidBrush(Color.Blue);

                var size = graphics.MeasureString(message, font);
                var rect = new Rectangle(rectangle.Right - 7 - (int)size.Width, top,
                        (int)size.Width + 2, (int)size.Height + 2);

                using (var brush2 = new SolidBrush(Color.FromArgb(80, Color.Yellow))) graphics.FillRectangle(brush2, rect);
                graphics.DrawString(message, font, brush1, rect.Left + 2, rect.Top + 2);
                using (var pen1 = new Pen(brush1.Color)) graphics.DrawRectangle(pen1, rect);

                brush1.Dispose();
                font.Dispose();
            }
        }

        /// <summary>
        /// Draws the lines with text.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="rectangle">Chart area.</param>
        protected void XjMeLhy(Graphics graphics, Rectangle rectangle) {
            if (eIeFly && graphics != null && LinesWithText != null) {
                if (!InHitTest && !linesWithTextDrawn) {
                    foreach (LineWithText item in lineList) {
                        if (item != null && item.Price != 0) {
                            var brush1 = new SolidBrush(item.LineColor);
                            var pen1 = new Pen(item.LineColor, item.LineWidth);

                            if (pen1 != null) {
                                pen1.DashStyle = (DashStyle)item.LineStyle;

                                int top = ChartControl.GetYByValue(this, item.Price);
                                int left = rectangle.Left;
                                int right = rectangle.Right;

                                var text = item.Text + (item.AlertOn ? " (*" + item.Pips + ")" : "");
                                var size = graphics.MeasureString(text, ChartControl.Font);

                                int textX = (int)(rectangle.Right - size.Width - 1);
                                int textY = top;
                                int padd = item.LineWidth / 2;

                                switch (item.TextPosition) {
                                    case ELineWithTextPosition.LeftAbove:
                                        textX = rectangle.Left + 1;
                                        textY = top - (int)size.Height - padd;
                                        break;
                                    case ELineWithTextPosition.Left:
                                        textX = rectangle.Left + 1;
                                        textY = top - (int)(size.Height / 2) - padd;
                                        left = (int)(textX + size.Width + 3);
                                        break;
                                    case ELineWithTextPosition.LeftBelow:
                                        textX = rectangle.Left + 1;
                                        textY = top + padd;
                                        break;
                                    case ELineWithTextPosition.CenterAbove:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top - (int)size.Height - padd;
                                        break;
                                    case ELineWithTextPosition.Center:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top - (int)(size.Height / 2) - padd;
                                        break;
                                    case ELineWithTextPosition.CenterBelow:
                                        textX = (int)(rectangle.Left + rectangle.Width / 2 - size.Width / 2);
                                        textY = top + padd;
                                        break;
                                    case ELineWithTextPosition.RightAbove:
                                        textY = top - (int)size.Height - padd;
                                        break;
                                    case ELineWithTextPosition.Right:
                                        textY = top - (int)(size.Height / 2) - padd;
                                        right = textX - 2;
                                        break;
                                    case ELineWithTextPosition.RightBelow:
                                        textY = top + padd;
                                        break;
                                }

                                graphics.DrawString(text, ChartControl.Font, brush1, textX, textY);

                                if (item.TextPosition != ELineWithTextPosition.Center) {
                                    graphics.DrawLine(pen1, left, top, right, top);
                                } else {
                                    graphics.DrawLine(pen1, left, top, textX - 2, top);
                                    graphics.DrawLine(pen1, (int)(textX + size.Width + 5), top, right, top);
                                }

                                if (draggedLine == item) {
                                    var font1 = new Font("Tahoma", 7, FontStyle.Regular);
                                    var brush2 = new SolidBrush(Color.Black);

                                    var text2 = UjYxjw.MidPrice(UjYxjw.Round(item.Price));
                                    size = graphics.MeasureString(text2, font1);

                                    int x1 = (int)(rectangle.Left + rectangle.Width * 0.75 - size.Width / 2 - 1);
                                    int y1 = (int)(top - size.Height / 2 - 1);
                                    var frame = new Rectangle(x1, y1, (int)(size.Width + 2), (int)(size.Height + 2));

                                    using (var brush3 = new SolidBrush(Color.Yellow)) graphics.FillRectangle(brush3, frame);
                                    using (var pen2 = new Pen(Color.Black)) graphics.DrawRectangle(pen2, frame);
                                    graphics.DrawString(text2, font1, brush2, x1 + 1, y1 + 1);

                                    font1.Dispose();
                                    brush2.Dispose();
                                }

                                pen1.Dispose();
                                brush1.Dispose();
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
            if (eIeFly && graphics != null) {
                if (!UhGDGZ && !uvqKyoy) return;

                int top = rectangle.Top + 3;

                if (UhGDGZ) {
                    DrawSmallMessage(graphics, rectangle, top, "Waiting for a live tick...");
                    top += 10;
                }

                if (uvqKyoy) {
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
            if (eIeFly && chartControl != null) {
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
            if (DBRRn() && UjYxjw != null && eIeFly && graphics != null) {
                if (LUGEWM && uzxdMs) {
                    if (PackGlobals.lastActivationCheckTime == DateTime.MinValue || PackGlobals.lastActivationCheckTime < DateTime.Now.Date) {
                        if (!LbzTOk.LicenseKeyFile.WriteLicenseKeyToDiskFile()) {
                            IHTZy = string.Format("Could not load a license file '{0}'.", LbzTOk.LicenseKeyFile.Path);
                            uNKblZy = true;
                            LRUFfjy();
                        }
                    }
                }

                xFSQey = min;
                pLQMZF = max;
                cNALP = bounds;
                nMkmL = graphics;

                XRgeAXy = LoRqnn(Bars.Count - 1);
                XWDVEvy = LoRqnn(LastBarIndexPainted);
                uffoOD = Math.Min(LastBarIndexPainted, Bars.Count - 1);
                MNQwoy = FirstBarIndexPainted;

                linesWithTextDrawn = false;

                if (LUGEWM && uzxdMs) {
                    if (UjYxjw.IndicatorBars != null && UjYxjw.IndicatorBars.Count != 0) {
                        if (LUGEWM && uzxdMs && ChartControl != null && JdemX &&
                            ChartControl.YAxisRangeTypeRight == YAxisRangeType.Default) {
                            var iMin = double.MaxValue;
                            var iMax = double.MinValue;

                            for (int i = ChartControl.FirstBarPainted; i <= ChartControl.LastBarPainted; i++) {
                                if (i < 0) continue;
                                if (i >= UjYxjw.IndicatorBars.Count) break;

                                iMin = Math.Min(iMin, UjYxjw.IndicatorBars.GetLow(i));
                                iMax = Math.Max(iMax, UjYxjw.IndicatorBars.GetHigh(i));
                            }

                            iMin -= UjYxjw.TickSize;
                            iMax += UjYxjw.TickSize;

                            var range = iMax - iMin;
                            var half = bounds.Height - (UBHmaa + mAwpQy + 10);
                            var ticksPerPixel = half / (range / UjYxjw.TickSize);

                            var top = 0.0;
                            var bottom = 0.0;
                            var deltaPix = Math.Min(ucxMJI, ticksPerPixel);
                            var deltaScale = half / deltaPix * UjYxjw.TickSize;
                            var correction = Math.Max(0, (deltaScale - range) / 2) / UjYxjw.TickSize;

                            top = ((mAwpQy + 5) / deltaPix + correction) * UjYxjw.TickSize;
                            bottom = ((UBHmaa + 5) / deltaPix + correction) * UjYxjw.TickSize;

                            ChartControl.AutoScaleMarginTypeRight = AutoScaleMarginType.Price;
                            ChartControl.AutoScaleMarginLowerRight = bottom;
                            ChartControl.AutoScaleMarginUpperRight = top;
                            ChartControl.PerformAutoScale();

                            max = Math.Max(iMax + top, max);
                            min = Math.Min(iMin - bottom, min);
                        }

                        if (kYDlk.ShowBars) {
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

                        pbZjyAy(graphics, bounds, min, max);
                        XjMeLhy(graphics, bounds);
                        DrawWaitingInfo(graphics, bounds);
                    }
                } else {
                    base.Plot(graphics, bounds, min, max);
                    uNKljQy(IHTZy, graphics, bounds);
                }
            }
        }

        /// <summary>
        /// Raises alerts for lines with text whose alert zone the price has entered.
        /// </summary>
        protected void pcjXMWy() {
            if (eIeFly && LinesWithText != null) {
                foreach (LineWithText line in lineList) {
                    if (line != null && line.Price != 0) {
                        int pips = UjYxjw.TicksBetween(line.Price, UjYxjw.IndicatorBars.LastPrice);

                        if (line.AlertOn && pips <= line.Pips) {
                            if (!line.InAlertZone) {
                                ResetAlert(UNPSufy + "_Alert_LineWithText");
                                Alert(UNPSufy + "_Alert_LineWithText", Priority.Low,
                                    string.Format("{0}Price is in line '{1}' alert zone ({2} pips)",
                                        string.IsNullOrEmpty(DtDyyy) ? "" : "[" + DtDyyy + "] ", line.Text, pips),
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
        protected bool DBRRn() {
            return kYDlk != null;
        }

        /// <summary>
        /// Passes the bar data to process.
        /// </summary>
        /// <param name="paddint">Left padding in pixels.</param>
        /// <param name="dateTime">Time of the bar.</param>
        /// <param name="dOpen">Open price.</param>
        /// <param name="dClose">Close price.</param>
        /// <param name="dHigh">High price.</param>
        /// <param name="dLow">Low price.</param>
        /// <param name="dPOC">Point of control / Delta low.</param>
        /// <param name="dVAH">Value area high / Delta high.</param>
        /// <param name="dVAL">Value area low / Max level.</param>
        /// <param name="lVolume">Volume.</param>
        /// <param name="bDelta">If is <c>true</c> volume is delta volume.</param>
        /// <param name="bDeltaValue">If is <c>true</c> POC, VAH and VAL are delta volumes.</param>
        /// <param name="bVolume">If is <c>true</c> volume is not 0.</param>
        protected void UKAqCk(int paddint, DateTime dateTime, double dOpen, double dClose, double dLow, double dHigh,
            double dPOC, double dVAH, double dVAL, long lVolume, bool bDelta, bool bDeltaValue, bool bVolume) {
            var data = new ProfileBar();

            if (data != null) {
                data.Index = paddint;
                data.Time = dateTime.ToUniversalTime();
                data.Value3 = dVAL;
                data.Value2 = dVAH;
                data.Close = dClose;
                data.Flag1 = bDelta;
                data.Flag2 = bDeltaValue;
                data.High = dHigh;
                data.Flag3 = bVolume;
                data.Low = dLow;
                data.Open = dOpen;
                data.Value1 = dPOC;
                data.Volume = lVolume / VolumeDivider;

                XArYUN(data);
            }
        }

        /// <summary>
        /// Converts bar to pixels.
        /// </summary>
        /// <param name="barIdx">The bar index.</param>
        /// <returns>Horizontal position in pixels</returns>
        protected int LoRqnn(int barIdx) {
            if (eIeFly && UjYxjw != null) return ChartControl.GetXByBarIdx(UjYxjw.IndicatorBars, barIdx);
            return -1;
        }

        /// <summary>
        /// Converts price to pixels.
        /// </summary>
        /// <param name="price">The price (value).</param>
        /// <returns>Vertical position in pixels</returns>
        protected int pKnzpG(double price) {
            if (eIeFly && UjYxjw != null) return ChartControl.GetYByValue(this, price);
            return -1;
        }

        /// <summary>
        /// Converts pixels to #-bar index.
        /// </summary>
        /// <param name="x">Horizontal position.</param>
        /// <returns>Bar index</returns>
        protected int pirBMPy(int x) {
            if (eIeFly && DBRRn() && LUGEWM && uzxdMs) {
                double value = cNALP.Right - ChartControl.BarMarginRight -
                    ChartControl.BarWidth - ChartControl.BarSpace - x;
                return LastVisibleBar + (int)Math.Round(value / ChartControl.BarSpace);
            }

            return 0;
        }

        /// <summary>
        /// Converts pixels to price (value).
        /// </summary>
        /// <param name="y">Vertical position.</param>
        /// <returns>Price</returns>
        protected double pZdOpb(int y) {
            if (eIeFly && DBRRn() && LUGEWM && uzxdMs && UjYxjw != null) {
                try {
                    double bottom = cNALP.Bottom;
                    double price = xFSQey + (bottom - y) * (pLQMZF - xFSQey) / (cNALP.Height);
                    double result = UjYxjw.Round(price);

                    return result;
                } catch { }
            }

            return 0;
        }

        /// <summary>
        /// Calculates how many ticks is represented by one pixel.
        /// </summary>
        /// <returns>Number of ticks</returns>
        protected int LBFavcy() {
            if (eIeFly && DBRRn() && LUGEWM && uzxdMs) {
                var ticks = (int)Math.Round(Math.Round((cNALP.Bottom - cNALP.Y) / (pLQMZF - xFSQey), 0) * TickSize, 0);
                return ticks;
            }

            return 0;
        }

        #endregion

        public void XAYqAzy(bool bool_7) {
            if (!DBRRn()) return;

            // Security checks if user don't change computer time or if user not activate license for long time
            var dt = BarsArray[0].TimeLastBar > DateTime.Now ? BarsArray[0].TimeLastBar : DateTime.Now;
            dt = pbsGLY > dt ? pbsGLY : dt;

            LUGEWM = PackGlobals.CheckLicenseByItem(EOTNw, dt, !bool_7);

            if (!LUGEWM) {
                IHTZy = "Activation key for this indicator is not valid. Please, contact your distributor.";
                uNKblZy = true;
                LRUFfjy();
            }

            if (eIeFly) ChartControl.Refresh();
        }

        private void ProcessAlerts() {
            XBpyyky();
            pcjXMWy();
        }

        /// <summary>
        /// Description of a menu item.
        /// </summary>
        protected class pHKEkz {
            public string LnyzqBy;
            public string uOJyLwy;
            public string Zzwaty;
            public int paTZPS;

            public pHKEkz(string name, string text, string toolTip, int tag) {
                LnyzqBy = name;
                uOJyLwy = text;
                Zzwaty = toolTip;
                paTZPS = tag;
            }
        }
    }
}
