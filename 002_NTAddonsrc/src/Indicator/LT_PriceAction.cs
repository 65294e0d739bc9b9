/*
 * Chart overlay that, bar by bar, tracks four studies and paints them: gap zones between bar 0 and
 * bar 2, a timed initial-balance range with extension levels, three-bar swing pivots, and a
 * per-session volume profile. OnBarsUpdate resets per-session state when SessionCalculator reports
 * a new session and updates the profile. It then calls ProcessFormation123, ProcessFIBOIB and
 * ProcessPivotHighLow in that order, which move zones and pivots from open lists to closed lists
 * once price trades back into them. Plot draws from those lists and records what it drew, so
 * mouse-move hit tests can pick a hovered item for DrawInformation. Context menus toggle the same
 * properties and repaint.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Design;
using MarketProfitPack.Utility;
using uzLbxZ;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;
#endregion

namespace NinjaTrader.Indicator
{
	[Description("Price Action")]
    public class LT_PriceAction : IndicatorBase
	{
        /// <summary>
        /// Gap zone opened on the current bar. While it is non-null no second one is opened for
        /// that bar, and live ticks re-check it in ProcessFormation123. OnBarsUpdate clears it when
        /// a new bar starts.
        /// </summary>
        private Formation _formationPartial;
        /// <summary>
        /// Range being built for the current session. A new session sets it to null so
        /// ProcessFIBOIB creates and appends a fresh one, while older ones stay in _fiboList for
        /// drawing.
        /// </summary>
        private Fibo _fiboCurrent;
        /// <summary>
        /// Swing low detected on the current bar. While it is non-null no other is added for this
        /// bar, and live ticks withdraw it if the bar's low falls to or below the swing.
        /// </summary>
        private PivotHighLow _pivotLow;
        /// <summary>
        /// Swing-high counterpart of _pivotLow, withdrawn live when the bar's high reaches or
        /// exceeds the swing.
        /// </summary>
        private PivotHighLow _pivotHigh;
        /// <summary>
        /// Session volume keyed by price and sorted ascending, so DrawProfile can walk it from low
        /// to high. Created on first use in UpdateIndicatorOnPriceChange and cleared at each new
        /// session.
        /// </summary>
        private SortedList<double, long> _profile;
        /// <summary>
        /// Volume[0] as of the last update of the current bar, so a live tick adds only the
        /// increase. It is reset to 0 when a new bar starts, so the first update adds the bar's
        /// whole volume.
        /// </summary>
        private long _profileVolume;
        /// <summary>
        /// Session price extent for the profile. A new session sets the low to double.MaxValue and
        /// the high to double.MinValue, so the first bar's Math.Min and Math.Max replace both.
        /// </summary>
        private double _profileLow;
        private double _profileHigh;
        /// <summary>
        /// Counts bars accepted since the session began: reset to 0 at a new session and
        /// incremented on each new bar.
        /// </summary>
        private int _sessionNum;
        /// <summary>
        /// The pens, brushes and fonts below are rebuilt in InitRenderObjects and released in
        /// DisposeRenderObjects. The draw methods read them but never dispose them.
        /// </summary>
        private SolidBrush _brushRangeSpot;
        private Pen _penRangeHelpLine;
        private Pen _penRangeLine;
        private Pen _penRangeArrowLine;
        private SolidBrush _brushFormation123Up;
        private SolidBrush _brushFormation123Down;
        private SolidBrush _brushPartialFormation123Up;
        private SolidBrush _brushPartialFormation123Down;
        private Pen _penPivotArrowUp;
        private Pen _penPivotArrowDown;
        private Font _fontProfileInfo;
        private Font _fontFIBOIBInfo;
        /// <summary>
        /// Last mouse position over the chart panel, written by PriceAction_MouseMove.
        /// </summary>
        private int _profileMouseX;
        private int _profileMouseY;
        /// <summary>
        /// Zone under the mouse, found by GetFormation on each mouse move and reported by
        /// DrawInformation; null when nothing is hovered.
        /// </summary>
        private Formation _formationCurrent;
        /// <summary>
        /// Pivot under the mouse, found by GetPivotHighLow on each mouse move.
        /// </summary>
        private PivotHighLow _pivotCurrent;
        private Pen _penFormation123Line;
        /// <summary>
        /// Preset selector. The FIBOIBMode setter reapplies the preset only when the value actually
        /// changes.
        /// </summary>
        private EFIBOIBMode _FIBOIBMode;
        /// <summary>
        /// IB low and high line switches. They start true and change only through a preset in
        /// _InitFIBOIBMode or, in Manual mode, through their property setters.
        /// </summary>
        private bool _FIBOIBLow = true;
        private bool _FIBOIBHigh = true;
        /// <summary>
        /// Formations that price has traded back into. They are drawn before the open ones and stay
        /// here until a full recalculation empties the list.
        /// </summary>
        private List<Formation> _formationList = new List<Formation>();
        /// <summary>
        /// One Fibo per session in creation order, the last being _fiboCurrent. DrawFIBOIB looks at
        /// the next entry to cut off an older range's lines.
        /// </summary>
        private List<Fibo> _fiboList = new List<Fibo>();
        /// <summary>
        /// Pivots whose price level a later bar traded through, moved here from _pivotList.
        /// </summary>
        private List<PivotHighLow> _pivotTodayList = new List<PivotHighLow>();
        /// <summary>
        /// Formations not yet entered by price. ProcessFormation123 extends each to the current bar
        /// and moves it to _formationList once a bar enters it.
        /// </summary>
        private List<Formation> _formationOpenList = new List<Formation>();
        /// <summary>
        /// Pivots whose level no later bar has reached yet; each is extended to the current bar
        /// until touched.
        /// </summary>
        private List<PivotHighLow> _pivotList = new List<PivotHighLow>();
        /// <summary>
        /// Session bounds written by SessionCalculator.GetSessionBeginEnd on every bar. InitFIBOIB
        /// derives the range window from them.
        /// </summary>
        private DateTime _sessionStart = DateTime.MinValue;
        private DateTime _sessionFinish = DateTime.MinValue;
        /// <summary>
        /// Window in which ProcessFIBOIB collects the session high and low; bars after
        /// _fiboEndFixed freeze the range.
        /// </summary>
        private DateTime _fiboStart = DateTime.MinValue;
        private DateTime _fiboEndFixed = DateTime.MinValue;
        /// <summary>
        /// When true, a new gap whose bounds equal an open formation's closes that open formation
        /// before the new one is added, so the same zone is not tracked twice.
        /// </summary>
        private bool _usesNewFormationCallibration = true;

        #region Properties

        /// <summary>
        /// Only gates painting in DrawFormation. ProcessFormation123 keeps tracking zones, so
        /// turning this back on shows the full history at once.
        /// </summary>
        private bool _shows123 = true;
        [Description]
        [DisplayNameAttribute("01: Formation 1-2-3")]
        [GridCategory("02: Display")]
        public bool ShowFormation123
        {
            get { return _shows123; }
            set { _shows123 = value; }
        }
        
        /// <summary>
        /// Only gates DrawFIBOIB; ranges keep being collected in ProcessFIBOIB while hidden.
        /// </summary>
        private bool _showsFIBO = true;
        [Description]
        [DisplayNameAttribute("02: FIBO IB")]
        [GridCategory("02: Display")]
        public bool ShowFIBOIB
        {
            get { return _showsFIBO; }
            set { _showsFIBO = value; }
        }

        /// <summary>
        /// Gates DrawPivotHighLow; detection in ProcessPivotHighLow continues while hidden.
        /// </summary>
        private bool _showsPvtHiLo = true;
        [Description]
        [DisplayNameAttribute("03: Pivot High-Low")]
        [GridCategory("02: Display")]
        public bool ShowPivotHighLow
        {
            get { return _showsPvtHiLo; }
            set { _showsPvtHiLo = value; }
        }

        /// <summary>
        /// Gates DrawProfile; the profile keeps accumulating while hidden.
        /// </summary>
        private bool _showsProfile = true;
        [Description]
        [DisplayNameAttribute("04: Volume profile")]
        [GridCategory("02: Display")]
        public bool ShowVolumeProfile
        {
            get { return _showsProfile; }
            set { _showsProfile = value; }
        }

        /// <summary>
        /// When true, a zone still open at a session change ends at the SessionLastUpdateBar
        /// recorded then, instead of running to the chart's right edge. Read by the draw, hit-test
        /// and information methods.
        /// </summary>
        private bool _f_endWithSession = true;
        [Description]
        [DisplayNameAttribute("01: End with session")]
        [GridCategory("03: Formation 1-2-3")]
        public bool Formation123EndWithSession
        {
            get { return _f_endWithSession; }
            set { _f_endWithSession = value; }
        }

        /// <summary>
        /// Read in two places. When a zone closes in ProcessFormation123, it decides whether the
        /// untouched remainder becomes a partial child. When drawing, false hides partials that
        /// already exist.
        /// </summary>
        private bool _f_preservePartial = true;
        [Description]
        [DisplayNameAttribute("02: Preserve partial")]
        [GridCategory("03: Formation 1-2-3")]
        public bool Formation123PreservePartial
        {
            get { return _f_preservePartial; }
            set { _f_preservePartial = value; }
        }

        /// <summary>
        /// Dashed lines along the zone's low and high edges, drawn with PenFormation123Line.
        /// </summary>
        private bool _drawsRangeLines = true;
        [Description]
        [DisplayNameAttribute("03: Draw lines")]
        [GridCategory("03: Formation 1-2-3")]
        public bool Formation123DrawLines
        {
            get { return _drawsRangeLines; }
            set { _drawsRangeLines = value; }
        }

        /// <summary>
        /// Arrow over or under the zone's first bar; partial children never get one.
        /// </summary>
        private bool _drawsRangeArrows = true;
        [Description]
        [DisplayNameAttribute("04: Draw arrows")]
        [GridCategory("03: Formation 1-2-3")]
        public bool Formation123DrawArrows
        {
            get { return _drawsRangeArrows; }
            set { _drawsRangeArrows = value; }
        }

        /// <summary>
        /// Fill with the up or down brush, at lower opacity for partial children.
        /// </summary>
        private bool _drawsRangeArea = true;
        [Description]
        [DisplayNameAttribute("05: Fill area")]
        [GridCategory("03: Formation 1-2-3")]
        public bool Formation123FillArea
        {
            get { return _drawsRangeArea; }
            set { _drawsRangeArea = value; }
        }

        /// <summary>
        /// The pen is excluded from XML; PenFormation123LineXml carries it as a string through
        /// PenEx so the setting is saved with the indicator.
        /// </summary>
        [Description]
        [DisplayNameAttribute("06: Line pen")]
        [GridCategory("03: Formation 1-2-3")]
        [XmlIgnore]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [VisualizationOnly]
        public Pen PenFormation123Line
        {
            get { return _penFormation123Line; }
            set { _penFormation123Line = value; }
        }
        /// <summary>
        /// Serialization twin of the pen property, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        [XmlElement("PenFormation123Line")]
        public string PenFormation123LineXml
        {
            get { return PenEx.ToString(_penFormation123Line); }
            set { _penFormation123Line = PenEx.Parse(value); }
        }

        /// <summary>
        /// Alpha (0 to 255) for fills of complete zones; InitRenderObjects combines it with the up
        /// and down colours.
        /// </summary>
        private int _fillAlphaNormal = 192;

        /// <summary>
        /// Lower alpha for partial children, so they read as fainter than the zone they came from.
        /// </summary>
        private int _fillAlphaPartial = 128;

        /// <summary>
        /// Fill colour for up zones (Type 1, where bar 0 lies entirely above bar 2).
        /// </summary>
        private Color _colFormationFillUp = Color.LightGreen;
        [Description]
        [DisplayNameAttribute("07: Fill color up")]
        [GridCategory("03: Formation 1-2-3")]
        [XmlIgnore]
        public Color ColorFormation123FillUp
        {
            get { return _colFormationFillUp; }
            set { _colFormationFillUp = value; }
        }
        /// <summary>
        /// String form of the colour for XML via ColorEx, since the Color property itself is marked
        /// XmlIgnore.
        /// </summary>
        [Browsable(false)]
        [XmlElement("ColorFormation123FillUp")]
        public string ColorFormation123FillUpXml
        {
            get { return ColorEx.ToString(_colFormationFillUp); }
            set { _colFormationFillUp = ColorEx.Parse(value); }
        }

        /// <summary>
        /// Fill colour for down zones (Type 2, where bar 0 lies entirely below bar 2).
        /// </summary>
        private Color _colFormationFillDown = Color.LightSalmon;
        [Description]
        [DisplayNameAttribute("08: Fill color down")]
        [GridCategory("03: Formation 1-2-3")]
        [XmlIgnore]
        public Color ColorFormation123FillDown
        {
            get { return _colFormationFillDown; }
            set { _colFormationFillDown = value; }
        }
        [Browsable(false)]
        [XmlElement("ColorFormation123FillDown")]
        public string ColorFormation123FillDownXml
        {
            get { return ColorEx.ToString(_colFormationFillDown); }
            set { _colFormationFillDown = ColorEx.Parse(value); }
        }

        /// <summary>
        /// Changing the mode runs _InitFIBOIBMode, which overwrites the level switches and, for the
        /// named presets, the window times. Setting the same value again leaves manual edits alone.
        /// </summary>
        [Description]
        [DisplayNameAttribute("01: FIBO IB mode")]
        [GridCategory("04: FIBO IB")]
        public EFIBOIBMode FIBOIBMode
        {
            get { return _FIBOIBMode; }
            set
            {
                if (value != _FIBOIBMode)
                {
                    _FIBOIBMode = value;
                    _InitFIBOIBMode();
                }
            }
        }

        /// <summary>
        /// Dots at the bars that made the range low and high, joined by a line.
        /// </summary>
        private bool _drawsFIBORange = true;
        [Description]
        [DisplayNameAttribute("02: Draw range")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBDrawRange
        {
            get { return _drawsFIBORange; }
            set { _drawsFIBORange = value; }
        }

        /// <summary>
        /// Level lines start at the session's first bar instead of at the first bar inside the
        /// range window.
        /// </summary>
        private bool _drawsFIBOFromSessionStart = true;
        [Description]
        [DisplayNameAttribute("03: Draw from session start")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBDrawFromSessionStart
        {
            get { return _drawsFIBOFromSessionStart; }
            set { _drawsFIBOFromSessionStart = value; }
        }

        /// <summary>
        /// An older range's lines stop at the last bar inside the next session's window, instead of
        /// at the older range's own last bar.
        /// </summary>
        private bool _drawsFIBOUntilNext = true;
        [Description]
        [DisplayNameAttribute("04: Draw until next FIBO done")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBDrawUntilNextFIBODone
        {
            get { return _drawsFIBOUntilNext; }
            set { _drawsFIBOUntilNext = value; }
        }

        /// <summary>
        /// Dotted verticals at the first bar of the window and at the last bar inside it, spanning
        /// the range.
        /// </summary>
        private bool _drawsFIBOCalcLines = true;
        [Description]
        [DisplayNameAttribute("05: Draw calculation lines")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBDrawCalcLines
        {
            get { return _drawsFIBOCalcLines; }
            set { _drawsFIBOCalcLines = value; }
        }

        /// <summary>
        /// When true, InitFIBOIB starts the window at midnight of the current bar's date instead of
        /// at the session start.
        /// </summary>
        private bool _calcFIBOFromFirstBar = false;
        [Description]
        [DisplayNameAttribute("06: Calc from first bar")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBCalcFromFirstBar
        {
            get { return _calcFIBOFromFirstBar; }
            set { _calcFIBOFromFirstBar = value; }
        }

        /// <summary>
        /// Used only for Day and Week sessions: InitFIBOIB moves the window start to
        /// FIBOIBStartTime on the same day or the next.
        /// </summary>
        private bool _usesCustomStartTime;
        [Description]
        [DisplayNameAttribute("07: Custom start time")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBCustomStartTime
        {
            get { return _usesCustomStartTime; }
            set { _usesCustomStartTime = value; }
        }

        /// <summary>
        /// The setter keeps hours and minutes only, so 09:30:45 is stored as 09:30; the XML setter
        /// parses the string as is.
        /// </summary>
        private TimeSpan _fiboStartTime = new TimeSpan(0, 0, 0, 0);
        [Description]
        [DisplayNameAttribute("08: Start time")]
        [GridCategory("04: FIBO IB")]
        [XmlIgnore]
        public TimeSpan FIBOIBStartTime
        {
            get { return _fiboStartTime; }
            set
            {
                _fiboStartTime = new TimeSpan(value.Hours, value.Minutes, 0);
            }
        }
        [Browsable(false)]
        [XmlElement("FIBOIBStartTime")]
        public string FIBOIBStartTimeXml
        {
            get { return _fiboStartTime.ToString(); }
            set { _fiboStartTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Clamped to at least 1. For Day and Week sessions, this value minus one is added to the
        /// window end. For Month and Year sessions, the end is this many days after the start.
        /// </summary>
        private int _fiboEndDay = 1;
        [Description]
        [DisplayNameAttribute("09: End day")]
        [GridCategory("04: FIBO IB")]
        public int FIBOIBEndDay
        {
            get { return _fiboEndDay; }
            set { _fiboEndDay = Math.Max(1, value); }
        }

        /// <summary>
        /// A time of day for Day and Week sessions, but an offset added to the window start for
        /// Minute sessions. On a Day or Week session, 00:00 ends the window one day after it
        /// starts.
        /// </summary>
        private TimeSpan _fiboEndTime = new TimeSpan(9, 0, 0);
        [Description]
        [DisplayNameAttribute("10: End time")]
        [GridCategory("04: FIBO IB")]
        [XmlIgnore]
        public TimeSpan FIBOIBEndTime
        {
            get { return _fiboEndTime; }
            set
            {
                _fiboEndTime = new TimeSpan(value.Hours, value.Minutes, 0);
            }
        }
        [Browsable(false)]
        [XmlElement("FIBOIBEndTime")]
        public string FIBOIBEndTimeXml
        {
            get { return _fiboEndTime.ToString(); }
            set { _fiboEndTime = TimeSpan.Parse(value); }
        }

        /// <summary>
        /// Base colour of the range line pens; on the dark skin InitRenderObjects uses its RGB
        /// inverse instead.
        /// </summary>
        private Color _cols = Color.Black;
        [Description]
        [DisplayNameAttribute("11: Line color")]
        [GridCategory("04: FIBO IB")]
        [XmlIgnore]
        public Color ColorFIBOIBLine
        {
            get { return _cols; }
            set { _cols = value; }
        }
        [Browsable(false)]
        [XmlElement("ColorFIBOIBLine")]
        public string ColorFIBOIBLineXml
        {
            get { return ColorEx.ToString(_cols); }
            set { _cols = ColorEx.Parse(value); }
        }

        /// <summary>
        /// Clamped to 1..5, so 0 becomes 1 and 7 becomes 5.
        /// </summary>
        private int _lwidth = 2;
        [Description]
        [DisplayNameAttribute("12: Line width")]
        [GridCategory("04: FIBO IB")]
        public int FIBOIBLineWidth
        {
            get { return _lwidth; }
            set { _lwidth = Math.Max(Math.Min(value, 5), 1); }
        }

        /// <summary>
        /// This and every level switch below ignore writes unless FIBOIBMode is Manual, and that
        /// includes menu clicks handled in Fibo_Click.
        /// </summary>
        [DisplayNameAttribute("IB Low")]
        [GridCategory("04: FIBO IB")]
        [Description]
        public bool FIBOIBLow
        {
            get { return _FIBOIBLow; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _FIBOIBLow = value; } }
        }

        [DisplayNameAttribute("IB High")]
        [GridCategory("04: FIBO IB")]
        [Description]
        public bool FIBOIBHigh
        {
            get { return _FIBOIBHigh; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _FIBOIBHigh = value; } }
        }

        private bool _drawFIBO50 = true;
        [DisplayNameAttribute("IB 50 %")]
        [GridCategory("04: FIBO IB")]
        [Description]
        public bool FIBOIB50
        {
            get { return _drawFIBO50; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO50 = value; } }
        }

        /// <summary>
        /// The 127.2 % level lies 0.272 of the range above the high, which is the low plus 1.272
        /// ranges. Its negative twin mirrors it below the low.
        /// </summary>
        private bool _drawFIBO1272 = true;
        [Description]
        [DisplayNameAttribute("IB 127.2 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIB1272
        {
            get { return _drawFIBO1272; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO1272 = value; } }
        }

        /// <summary>
        /// The 150 % level is half a range above the high, which is the low plus 1.5 ranges.
        /// </summary>
        private bool _drawFIBO150 = true;
        [Description]
        [DisplayNameAttribute("IB 150 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIB150
        {
            get { return _drawFIBO150; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO150 = value; } }
        }

        private bool _drawFIBO1618 = true;
        [Description]
        [DisplayNameAttribute("IB 161.8 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIB1618
        {
            get { return _drawFIBO1618; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO1618 = value; } }
        }

        private bool _drawFIBO200 = true;
        [Description]
        [DisplayNameAttribute("IB 200 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIB200
        {
            get { return _drawFIBO200; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO200 = value; } }
        }

        private bool _drawFIBO300 = true;
        [Description]
        [DisplayNameAttribute("IB 300 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIB300
        {
            get { return _drawFIBO300; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBO300 = value; } }
        }

        private bool _drawFIBOm1272 = true;
        [Description]
        [DisplayNameAttribute("IB -127.2 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBm1272
        {
            get { return _drawFIBOm1272; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBOm1272 = value; } }
        }

        private bool _drawFIBOm150 = true;
        [Description]
        [DisplayNameAttribute("IB -150 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBm150
        {
            get { return _drawFIBOm150; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBOm150 = value; } }
        }

        private bool _drawFIBOm1618 = true;
        [Description]
        [DisplayNameAttribute("IB -161.8 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBm1618
        {
            get { return _drawFIBOm1618; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBOm1618 = value; } }
        }

        private bool _drawFIBOm200 = true;
        [Description]
        [DisplayNameAttribute("IB -200 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBm200
        {
            get { return _drawFIBOm200; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBOm200 = value; } }
        }

        private bool _drawFIBOm300 = true;
        [Description]
        [DisplayNameAttribute("IB -300 %")]
        [GridCategory("04: FIBO IB")]
        public bool FIBOIBm300
        {
            get { return _drawFIBOm300; }
            set { if (FIBOIBMode == EFIBOIBMode.Manual) { _drawFIBOm300 = value; } }
        }

        /// <summary>
        /// Same as Formation123EndWithSession, but for pivot lines: open pivots stop at the bar
        /// recorded at the session change.
        /// </summary>
        private bool _PivotHiLoEndWithSession = true;
        [Description]
        [DisplayNameAttribute("01: End with session")]
        [GridCategory("05: Pivot High-Low")]
        public bool PivotHiLoEndWithSession
        {
            get { return _PivotHiLoEndWithSession; }
            set { _PivotHiLoEndWithSession = value; }
        }

        /// <summary>
        /// Drawing filter only; ProcessPivotHighLow still detects both swing types.
        /// </summary>
        private bool _UsesPivotHiLoLow = true;
        [Description]
        [DisplayNameAttribute("02: Watch Low")]
        [GridCategory("05: Pivot High-Low")]
        public bool PivotHiLoWatchLow
        {
            get { return _UsesPivotHiLoLow; }
            set { _UsesPivotHiLoLow = value; }
        }

        private bool _UsesPivotHiLoHigh = true;
        [Description]
        [DisplayNameAttribute("03: Watch High")]
        [GridCategory("05: Pivot High-Low")]
        public bool PivotHiLoWatchHigh
        {
            get { return _UsesPivotHiLoHigh; }
            set { _UsesPivotHiLoHigh = value; }
        }

        private bool _PivotHiLoDrawArrows = true;
        [Description]
        [DisplayNameAttribute("04: Draw arrows")]
        [GridCategory("05: Pivot High-Low")]
        public bool PivotHiLoDrawArrows
        {
            get { return _PivotHiLoDrawArrows; }
            set { _PivotHiLoDrawArrows = value; }
        }

        /// <summary>
        /// Lines from the swing bar's two neighbours to the swing point, showing the three bars
        /// that formed it.
        /// </summary>
        private bool _PivotHiLoDrawHelpLines = true;
        [Description]
        [DisplayNameAttribute("05: Draw help lines")]
        [GridCategory("05: Pivot High-Low")]
        public bool PivotHiLoDrawHelpLines
        {
            get { return _PivotHiLoDrawHelpLines; }
            set { _PivotHiLoDrawHelpLines = value; }
        }

        /// <summary>
        /// Pens for the two pivot kinds. As with the formation pen, the Xml twins below persist
        /// them through PenEx.
        /// </summary>
        private Pen _PivotLoLine;
        [Description]
        [DisplayNameAttribute("Pen for Low line")]
        [GridCategory("05: Pivot High-Low")]
        [XmlIgnore]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [VisualizationOnly]
        public Pen PenPivotHiLoLineLow
        {
            get { return _PivotLoLine; }
            set { _PivotLoLine = value; }
        }
        [Browsable(false)]
        [XmlElement("PenPivotHiLoLineLow")]
        public string PenPivotHiLoLineLowXml
        {
            get { return PenEx.ToString(_PivotLoLine); }
            set { _PivotLoLine = PenEx.Parse(value); }
        }

        private Pen _PivotHiLine;
        [Description]
        [DisplayNameAttribute("Pen for High line")]
        [GridCategory("05: Pivot High-Low")]
        [XmlIgnore]
        [Editor(typeof(NinjaTrader.Gui.Design.PenEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(NinjaTrader.Gui.Design.PenConverter))]
        [VisualizationOnly]
        public Pen PenPivotHiLoLineHigh
        {
            get { return _PivotHiLine; }
            set { _PivotHiLine = value; }
        }
        [Browsable(false)]
        [XmlElement("PenPivotHiLoLineHigh")]
        public string PenPivotHiLoLineHighXml
        {
            get { return PenEx.ToString(_PivotHiLine); }
            set { _PivotHiLine = PenEx.Parse(value); }
        }

        #endregion

        /// <summary>
        /// Registers the indicator in the visual category and asks the base for menus, mouse
        /// events, sessions, custom rendering and bar updates. Data is tick-based with day
        /// sessions. Menus start null and are built in FinishedCachingData.
        /// </summary>
        public LT_PriceAction()
			: base()
		{
            ValueGridCategoryName = IndicatorCategories.Names[IndicatorCategories.Visual];
            ValueGridCategory = IndicatorCategories.Visual;
            Menu = null;
            ChartMenu = null;
            PlotsConfigurable = false;
            LinesConfigurable = false;
            UsesMenu = true;
            UsesChartMenu = true;
            UsesMouseEvents = true;
            UsesSessions = true;
            UsesCustomRender = true;
            UsesRenderObjects = true;
            UsesBarsUpdate = true;

            DataSettings.ShowBars = true;
            DataSettings.UseUnitBars = false;
            DataSettings.DataType = EDataType.Tick;
            DataSettings.SessionType = ESessionType.Day;
            SetDefaultLongAlert = false;
            SetDefaultShortAlert = false;

            // Default pens. DrawFormation123 draws edge lines only when PenFormation123Line is
            // non-null, and DrawPivotHighLow draws nothing while either pivot pen is null.
            PenFormation123Line = new Pen(Color.Green, 1);
            PenFormation123Line.DashStyle = DashStyle.Dash;

            PenPivotHiLoLineLow = new Pen(Color.Red, 2);
            PenPivotHiLoLineLow.DashStyle = DashStyle.Solid;

            PenPivotHiLoLineHigh = new Pen(Color.Blue, 2);
            PenPivotHiLoLineHigh.DashStyle = DashStyle.Solid;
        }

		/// <summary>
		/// Each object is disposed before it is replaced, so calling this again after a settings
		/// change does not leave the old drawing objects alive.
		/// </summary>
		protected override void InitRenderObjects()
		{
            // RGB inverse of the line colour for the dark skin: black (0,0,0) becomes white
            // (255,255,255).
            Color colFIBO = Color.FromArgb(255 - ColorFIBOIBLine.R, 255 - ColorFIBOIBLine.G, 255 - ColorFIBOIBLine.B);

            if (_brushRangeSpot != null) _brushRangeSpot.Dispose();
            _brushRangeSpot = new SolidBrush(Color.White);

            if (_penRangeHelpLine != null) _penRangeHelpLine.Dispose();
            _penRangeHelpLine = new Pen(Color.Gray);
            _penRangeHelpLine.DashStyle = DashStyle.Dash;

            if (_penRangeLine != null) _penRangeLine.Dispose();
            _penRangeLine = new Pen(UsedSkin == EUsedSkin.DarkSkin ? colFIBO : ColorFIBOIBLine, FIBOIBLineWidth);
            _penRangeLine.DashStyle = DashStyle.Dash;

            if (_penRangeArrowLine != null) _penRangeArrowLine.Dispose();
            _penRangeArrowLine = new Pen(UsedSkin == EUsedSkin.DarkSkin ? colFIBO : ColorFIBOIBLine, FIBOIBLineWidth);
            _penRangeArrowLine.DashStyle = DashStyle.Solid;

            if (_brushFormation123Up != null) _brushFormation123Up.Dispose();
            // Fills combine the user colour with a fixed alpha: 192 for complete zones and 128 for
            // partial children.
            _brushFormation123Up = new SolidBrush(Color.FromArgb(_fillAlphaNormal, ColorFormation123FillUp));

            if (_brushFormation123Down != null) _brushFormation123Down.Dispose();
            _brushFormation123Down = new SolidBrush(Color.FromArgb(_fillAlphaNormal, ColorFormation123FillDown));

            if (_brushPartialFormation123Up != null) _brushPartialFormation123Up.Dispose();
            _brushPartialFormation123Up = new SolidBrush(Color.FromArgb(_fillAlphaPartial, ColorFormation123FillUp));

            if (_brushPartialFormation123Down != null) _brushPartialFormation123Down.Dispose();
            _brushPartialFormation123Down = new SolidBrush(Color.FromArgb(_fillAlphaPartial, ColorFormation123FillDown));

            if (_penPivotArrowUp != null) _penPivotArrowUp.Dispose();
            _penPivotArrowUp = new Pen(Color.Green, 3);

            if (_penPivotArrowDown != null) _penPivotArrowDown.Dispose();
            _penPivotArrowDown = new Pen(Color.Red, 3);

            if (_fontProfileInfo != null) _fontProfileInfo.Dispose();
            // Courier for the hover info box text, Arial for the range level labels.
            _fontProfileInfo = new Font("Courier", 8f, FontStyle.Regular);

            if (_fontFIBOIBInfo != null) _fontFIBOIBInfo.Dispose();
            _fontFIBOIBInfo = new Font("Arial", 8f, FontStyle.Regular);
		}

		/// <summary>
		/// Releases what InitRenderObjects created. The fields keep the disposed references until
		/// the next InitRenderObjects replaces them.
		/// </summary>
		protected override void DisposeRenderObjects()
		{
            if (_brushRangeSpot != null) _brushRangeSpot.Dispose();
            if (_penRangeHelpLine != null) _penRangeHelpLine.Dispose();
            if (_penRangeLine != null) _penRangeLine.Dispose();
            if (_penRangeArrowLine != null) _penRangeArrowLine.Dispose();
            if (_brushFormation123Up != null) _brushFormation123Up.Dispose();
            if (_brushFormation123Down != null) _brushFormation123Down.Dispose();
            if (_brushPartialFormation123Up != null) _brushPartialFormation123Up.Dispose();
            if (_brushPartialFormation123Down != null) _brushPartialFormation123Down.Dispose();
            if (_penPivotArrowUp != null) _penPivotArrowUp.Dispose();
            if (_penPivotArrowDown != null) _penPivotArrowDown.Dispose();
            if (_fontProfileInfo != null) _fontProfileInfo.Dispose();
            if (_fontFIBOIBInfo != null) _fontFIBOIBInfo.Dispose();
		}

		protected override void InitBuffers()
		{
		}

		/// <summary>
		/// Clears only the closed lists. The open formation and pivot lists are emptied by
		/// UpdateIndicatorOnPriceChange before a recalculation.
		/// </summary>
		protected override void InitIndicator()
		{
            if (_formationList != null) _formationList.Clear();
            if (_fiboList != null) _fiboList.Clear();
            if (_pivotTodayList != null) _pivotTodayList.Clear();
		}

        /// <summary>
        /// Rejects a Minute session shorter than the minute bar period, for example 30-minute bars
        /// with a 15-minute session. It sets the error message and error flag and returns false.
        /// </summary>
        protected override bool ValidateIndicatorSettings()
        {
            if (DataSettings.SessionType == ESessionType.Minute && BarsArray[0].Period.Id == PeriodType.Minute &&
                   BarsArray[0].Period.Value > DataSettings.SessionValue)
            {
                ErrorMessage = "Session Value has to be greater or equal to a period value for Minute session type.";
                IsError = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds both menus once data is cached. The indicator menu gets submenus for formations,
        /// ranges and pivots plus the shared Show menu, and the chart menu gets a Show drop-down.
        /// Each context menu's Opening handler ticks its items from the current properties, and
        /// each click handler writes one property back.
        /// </summary>
        protected override void FinishedCachingData()
        {
            Menu = null;
            ChartMenu = null;

            ToolStripDropDownButton dbmain = new ToolStripDropDownButton();
            ToolStripMenuItem mSettings = new ToolStripMenuItem();
            ToolStripMenuItem mRange123 = new ToolStripMenuItem();
            ToolStripMenuItem mFIBO = new ToolStripMenuItem();
            ToolStripMenuItem mHiLo = new ToolStripMenuItem();

            if (dbmain == default(ToolStripDropDownButton) ||
                mSettings == default(ToolStripMenuItem) ||
                mRange123 == default(ToolStripMenuItem) ||
                mFIBO == default(ToolStripMenuItem) ||
                mHiLo == default(ToolStripMenuItem))
                return;

            ContextMenuStrip mainContextMenu = new ContextMenuStrip();
            ContextMenuStrip range123ContextMenu = new ContextMenuStrip();
            ContextMenuStrip fiboContextMenu = new ContextMenuStrip();
            ContextMenuStrip hiloContextMenu = new ContextMenuStrip();

            if (mainContextMenu != default(ContextMenuStrip) &&
                range123ContextMenu != default(ContextMenuStrip) &&
                fiboContextMenu != default(ContextMenuStrip) &&
                hiloContextMenu != default(ContextMenuStrip))
            {
                mainContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Main_Opening);
                range123ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Range123_Opening);
                fiboContextMenu.Opening += new System.ComponentModel.CancelEventHandler(Fibo_Opening);
                hiloContextMenu.Opening += new System.ComponentModel.CancelEventHandler(HiLo_Opening);


                // The last constructor argument is the number Main_Click switches on, and it must
                // stay in step with that switch.
                MenuItem[] mainItems = new MenuItem[]
                {
                    new MenuItem("", "Formation 1-2-3", "",  0),
                    new MenuItem("", "FIBO IB", "",  1),
                    new MenuItem("", "Pivot High-Low", "",  2),
                    new MenuItem("", "Volume profile", "",  3),
                };

                MenuItem[] range123Items = new MenuItem[]
                {
                    new MenuItem("", "Draw lines", "",  0),
                    new MenuItem("", "Draw arrows", "",  1),
                    new MenuItem("", "Fill area", "",  2),
                    new MenuItem("", "Preserve partial", "",  3),
                    new MenuItem("", "End with session", "",  4),
                };

                // Display order differs from the numbering. Fibo_Click switches on the numbers,
                // while Fibo_Opening lists its flags in this display order, so moving an item
                // means updating both.
                MenuItem[] fiboItems = new MenuItem[]
                {
                    new MenuItem("", "Draw range", "",  11),
                    new MenuItem("", "Draw calculation lines", "", 14),
                    new MenuItem("", "Draw from session start", "", 15),
                    new MenuItem("", "Draw until next FIBO done", "", 16),
                    
                    new MenuItem("", "FIBO Low", "", 12),
                    new MenuItem("", "FIBO High", "", 13),
                    new MenuItem("", "FIBO 300 %", "",  0),
                    new MenuItem("", "FIBO 200 %", "",  1),
                    new MenuItem("", "FIBO 161.8 %", "",  2),
                    new MenuItem("", "FIBO 150 %", "",  3),
                    new MenuItem("", "FIBO 127.2 %", "",  4),
                    new MenuItem("", "FIBO 50 %", "",  5),
                    new MenuItem("", "FIBO -127.2 %", "",  6),
                    new MenuItem("", "FIBO -150 %", "",  7),
                    new MenuItem("", "FIBO -161.8 %", "",  8),
                    new MenuItem("", "FIBO -200 %", "",  9),
                    new MenuItem("", "FIBO -300 %", "", 10),
                };

                MenuItem[] hiloItems = new MenuItem[]
                {
                    new MenuItem("", "Watch Low", "",  0),
                    new MenuItem("", "Watch High", "",  1),
                    new MenuItem("", "Draw arrows", "",  2),
                    new MenuItem("", "Draw help lines", "",  3),
                    new MenuItem("", "End with session", "",  4),
                };

                SetMenuItems(mainItems, mainContextMenu, new EventHandler(Main_Click), true);
                SetMenuItems(range123Items, range123ContextMenu, new EventHandler(Range123_Click), true);
                SetMenuItems(fiboItems, fiboContextMenu, new EventHandler(Fibo_Click), true);
                SetMenuItems(hiloItems, hiloContextMenu, new EventHandler(HiLo_Click), true);

                // dbmain (chart menu) and mSettings (indicator menu) share mainContextMenu, so
                // both show the same four Show toggles.
                dbmain.Text = "Show";
                dbmain.ToolTipText = "Visibility settings";
                dbmain.DropDown = mainContextMenu;

                mSettings.Text = "Show";
                mSettings.ToolTipText = "Visibility settings";
                mSettings.DropDown = mainContextMenu;

                mRange123.Text = "Formation 1-2-3";
                mRange123.ToolTipText = "Formation 1-2-3";
                mRange123.DropDown = range123ContextMenu;
                
                mFIBO.Text = "FIBO IB";
                mFIBO.ToolTipText = "FIBO IB";
                mFIBO.DropDown = fiboContextMenu;
                
                mHiLo.Text = "Pivot High-Low";
                mHiLo.ToolTipText = "Pivot High-Low";
                mHiLo.DropDown = hiloContextMenu;

                Menu = new ToolStripItem[]
                {
                    new ToolStripSeparator(),
                    mHiLo, mFIBO, mRange123, mSettings
                };
                
                ChartMenu = new ToolStripItem[]
                {
                    new ToolStripSeparator(), 
                    dbmain
                };
            }
        }

        /// <summary>
        /// Drawn on the price panel and kept out of the data box.
        /// </summary>
        protected override void InitDrawOptions()
        {
            Overlay = true;
            DisplayInDataBox = false;
        }

		/// <summary>
		/// Called before a full recalculation. It empties every list so bars are processed from
		/// scratch, creates the profile on first use, turns off the chart's grid lines while the
		/// indicator is visible, and always returns true.
		/// </summary>
		protected override bool UpdateIndicatorOnPriceChange()
		{
            _formationList.Clear();
            _fiboList.Clear();
            _pivotTodayList.Clear();
            _formationOpenList.Clear();
            _pivotList.Clear();

            if (_profile == null)
                _profile = new SortedList<double, long>();

            if (IsVisible)
            {
                ChartControl.HorizontalGridLines = false;
                ChartControl.VerticalGridLines = false;
            }

            return true;
        }

		/// <summary>
		/// Runs on every bar update, and live data delivers the same bar many times. Per-bar
		/// candidates and the profile volume baseline are therefore reset only when CurrentBar
		/// moves past UpdateIndicatorOnCurrentBar.
		/// </summary>
		protected override void OnBarsUpdate()
		{
            // Ignores updates for bars earlier than the last one processed.
            if (UpdateIndicatorOnCurrentBar > CurrentBar)
                return;

            DateTime today = Time[0].ToUniversalTime();
            today.ToLocalTime();
            // acceptBar tells whether the bar falls inside a session. The new-session reset below
            // runs even for a rejected bar.
            bool acceptBar = SessionCalculator.GetSessionBeginEnd(today, out _sessionStart, out _sessionFinish, true);

            // On a new session the finished range is frozen. Each open formation and pivot without
            // a session end records its last updated bar as SessionLastUpdateBar, which End with
            // session uses to stop it at the boundary. Per-session candidates and the profile are
            // then reset and a new range window is computed.
            if (SessionCalculator.IsNewSession)
            {
                _sessionNum = 0;
                // The old Fibo stays in _fiboList after _fiboCurrent is nulled below, so this flag
                // survives for drawing.
                if (_fiboCurrent != default(Fibo))
                    _fiboCurrent.IsSessionNew = true;
                for (int i = _formationOpenList.Count - 1; i >= 0; i--)
                    if (_formationOpenList[i].SessionLastUpdateBar < 0)
                        _formationOpenList[i].SessionLastUpdateBar = _formationOpenList[i].LastUpdateBar;
                for (int i = _pivotList.Count - 1; i >= 0; i--)
                    if (_pivotList[i].SessionLastUpdateBar < 0)
                        _pivotList[i].SessionLastUpdateBar = _pivotList[i].LastUpdateBar;
                _formationPartial = null;
                _fiboCurrent = null;
                _pivotLow = null;
                _pivotHigh = null;
                _profile.Clear();
                _profileVolume = 0;
                // Sentinels, so the first bar's Math.Min and Math.Max take its own low and high.
                _profileLow = double.MaxValue;
                _profileHigh = double.MinValue;

                InitFIBOIB(_sessionStart, _sessionFinish);
            }

            if (!acceptBar) return;

            // First update of a new bar. The previous bar's candidates are dropped so a new gap or
            // pivot can be detected. The volume baseline is reset because Volume[0] now counts
            // from zero.
            if (CurrentBar > UpdateIndicatorOnCurrentBar)
            {
                _formationPartial = null;
                _pivotLow = null;
                _pivotHigh = null;
                _profileVolume = 0;
                _sessionNum++;
            }
            UpdateIndicatorOnCurrentBar = CurrentBar;

            _profileLow = Math.Min(_profileLow, Low[0]);
            _profileHigh = Math.Max(_profileHigh, High[0]);

            // Historical bars pass their whole volume with low, high and close to
            // ProfileMath.AddVolume. Live ticks add only the volume since the last tick, at the
            // close price. Example: Volume[0] going from 100 to 120 at close 50.25 adds 20 at
            // 50.25.
            if (DataSettings.HistoricalData)
                ProfileMath.AddVolume(DataSettings, NTIndicatorAPI, _profile, Low[0], High[0], Close[0], (long)Volume[0]);
            else
            {
                if (!_profile.ContainsKey(Close[0]))
                    _profile.Add(Close[0], 0);
                _profile[Close[0]] += (long)Volume[0] - _profileVolume;
            }
            // Saved after the add, so the next tick of this bar counts only new volume.
            _profileVolume = (long)Volume[0];

            // Each study reads bars 0 to 2 and UpdateIndicatorOnCurrentBar, which was set to
            // CurrentBar just above.
            ProcessFormation123();
            ProcessFIBOIB();
            ProcessPivotHighLow();
        }

        /// <summary>
        /// Writes a preset's switches straight to the backing fields, bypassing the Manual-only
        /// setters. The first named preset shows IB low/high, 50 % and ±127.2/150/161.8 %, hides
        /// ±200/300 %, and uses a custom start of 09:00 with the window ending 10:00 on day one.
        /// The second shows IB low/high, 50 % and ±150/200/300 %, hides ±127.2/161.8 %, and ends at
        /// 08:00 without a custom start.
        /// </summary>
        private void _InitFIBOIBMode()
        {
            if (FIBOIBMode == EFIBOIBMode.FIBOTurek)
            {
                _FIBOIBLow = true;
                _FIBOIBHigh = true;
                _drawFIBO50 = true;
                _drawFIBO1272 = true;
                _drawFIBO150 = true;
                _drawFIBO1618 = true;
                _drawFIBO200 = false;
                _drawFIBO300 = false;
                _drawFIBOm1272 = true;
                _drawFIBOm150 = true;
                _drawFIBOm1618 = true;
                _drawFIBOm200 = false;
                _drawFIBOm300 = false;
                _usesCustomStartTime = true;
                _fiboEndDay = 1;
                _fiboStartTime = new TimeSpan(9, 0, 0);
                _fiboEndTime = new TimeSpan(10, 0, 0);
                return;
            }

            if (FIBOIBMode == EFIBOIBMode.FIBODvorak)
            {
                _FIBOIBLow = true;
                _FIBOIBHigh = true;
                _drawFIBO50 = true;
                _drawFIBO1272 = false;
                _drawFIBO150 = true;
                _drawFIBO1618 = false;
                _drawFIBO200 = true;
                _drawFIBO300 = true;
                _drawFIBOm1272 = false;
                _drawFIBOm150 = true;
                _drawFIBOm1618 = false;
                _drawFIBOm200 = true;
                _drawFIBOm300 = true;
                _usesCustomStartTime = false;
                _fiboEndDay = 1;
                _fiboStartTime = new TimeSpan(0, 0, 0);
                _fiboEndTime = new TimeSpan(8, 0, 0);
                return;
            }

            // Any other mode, Manual included, turns every extension level on and the custom start
            // off, leaving IB low/high and the times unchanged.
            _drawFIBO50 = true;
            _drawFIBO1272 = true;
            _drawFIBO150 = true;
            _drawFIBO1618 = true;
            _drawFIBO200 = true;
            _drawFIBO300 = true;
            _drawFIBOm1272 = true;
            _drawFIBOm150 = true;
            _drawFIBOm1618 = true;
            _drawFIBOm200 = true;
            _drawFIBOm300 = true;
            _usesCustomStartTime = false;
        }

        /// <summary>
        /// Computes the range window for the session whose bounds are passed in, depending on
        /// session type. Minute: the end is the start plus FIBOIBEndTime. Day or Week: the end is
        /// FIBOIBEndTime on the start's day, or on the next day if the start hour is later, plus
        /// FIBOIBEndDay minus one days; an optional custom start moves the start by the same rule.
        /// Month or Year: the start may move one day and the end is FIBOIBEndDay days after it.
        /// </summary>
        private void InitFIBOIB(DateTime dateTime, DateTime lastTime)
        {
            DateTime sessionStart = FIBOIBCalcFromFirstBar ? Time[0].Date : dateTime.ToLocalTime();
            DateTime sessionEnd = lastTime.ToLocalTime();
            TimeSpan span = sessionEnd.Date - sessionStart.Date;

            _fiboStart = sessionStart;
            if (SessionType == ESessionType.Minute)
                _fiboEndFixed = _fiboStart.Add(FIBOIBEndTime);
            else if (SessionType == ESessionType.Day ||
                          SessionType == ESessionType.Week)
            {
                TimeSpan setTime = FIBOIBEndTime;

                // Day or Week examples with end time 09:00: a window start at 22:00 gives an end
                // of 09:00 the next day, and a start at 08:00 gives 09:00 the same day. An end
                // time of 00:00 gives exactly one day after the start. End day 2 then adds one
                // more day.
                if (setTime.TotalMinutes == 0)
                    _fiboEndFixed = _fiboStart.AddDays(1);
                else
                    if (_fiboStart.Hour > FIBOIBEndTime.Hours)
                        _fiboEndFixed = _fiboStart.Date.AddDays(1).Add(FIBOIBEndTime);
                    else
                        _fiboEndFixed = _fiboStart.Date.Add(FIBOIBEndTime);

                _fiboEndFixed = _fiboEndFixed.AddDays(FIBOIBEndDay - 1);

                // Applied after the end is fixed, so the end does not depend on the custom start.
                // Example: a start at 22:00 with custom start 09:00 moves the start to 09:00 the
                // next day.
                if (FIBOIBCustomStartTime)
                {
                    if (_fiboStart.Hour > FIBOIBStartTime.Hours)
                        _fiboStart = _fiboStart.Date.AddDays(1).Add(FIBOIBStartTime);
                    else
                        _fiboStart = _fiboStart.Date.Add(FIBOIBStartTime);
                }
            }
            else if (SessionType == ESessionType.Month ||
                          SessionType == ESessionType.Year)
            {
                // Shifts the start one day when the session starts at a later hour than it ends
                // and spans more than SessionValue minus one calendar days.
                if (sessionStart.Hour > sessionEnd.Hour && span.Days > SessionValue - 1)
                    _fiboStart = _fiboStart.AddDays(1);

                _fiboEndFixed = _fiboStart.AddDays(FIBOIBEndDay);
            }
        }

        /// <summary>
        /// Detects a gap between bar 2 and bar 0 that bar 1 spans and adds it as an open zone. It
        /// then checks every open zone against the current bar and closes those the bar enters.
        /// With Preserve partial, the untouched remainder reopens as a partial child.
        /// </summary>
        private void ProcessFormation123()
        {
            // Needs three bars.
            if (UpdateIndicatorOnCurrentBar >= 2)
            {
                if (_formationPartial == default(Formation))
                {
                    // An up gap has bar 0 entirely above bar 2 (Type 1); a down gap has it
                    // entirely below (Type 2).
                    if (Low[0] > High[2] ||
                        High[0] < Low[2])
                    {
                        // The zone is the empty space between the two bars. Up example: bar 2 high
                        // 100 and bar 0 low 102 give 100..102. Down example: bar 2 low 100 and bar
                        // 0 high 98 give 98..100.
                        double gapLow = Math.Min(High[0], High[2]);
                        double gapHigh = Math.Max(Low[0], Low[2]);

                        if (_usesNewFormationCallibration)
                        {
                            // Looks for an open zone with the same bounds. The first match is
                            // closed, kept only if it lasted more than one bar, and the search
                            // stops there. Null entries are removed along the way.
                            for (int i = _formationOpenList.Count - 1; i >= 0; i--)
                            {
                                Formation item = _formationOpenList[i];

                                if (item == default(Formation))
                                    _formationOpenList.RemoveAt(i);
                                else
                                    if (NTIndicatorAPI.IsEqualTo(item.Low, gapLow) &&
                                        NTIndicatorAPI.IsEqualTo(item.High, gapHigh))
                                    {
                                        item.IsSessionNew = true;
                                        _formationOpenList.RemoveAt(i);
                                        if (item.LastUpdateBar > item.FirstUpdateBar)
                                            _formationList.Add(item);
                                        break;
                                    }
                            }
                        }

                        _formationPartial = new Formation();
                        _formationPartial.Low = gapLow;
                        _formationPartial.High = gapHigh;
                        _formationPartial.Type = Low[0] > High[2] ? 1 : 2;
                        _formationPartial.IsSessionNew = false;
                        _formationPartial.IsPartial = false;
                        _formationPartial.Partial = null;
                        _formationPartial.PartialChild = null;
                        // The zone starts at bar 1, the bar between the two that left the gap.
                        _formationPartial.FirstUpdateBar = CurrentBar - 1;
                        _formationPartial.LastUpdateBar = CurrentBar;

                        _formationOpenList.Add(_formationPartial);
                    }
                }

                // On live data bar 0 is still forming. While the gap holds, its bounds follow the
                // bar; once bar 0 overlaps bar 2, the zone is withdrawn.
                if (!DataSettings.HistoricalData &&
                    _formationPartial != default(Formation))
                {
                    if (Low[0] > High[2] ||
                        High[0] < Low[2])
                    {
                        _formationPartial.Low = Math.Min(High[0], High[2]);
                        _formationPartial.High = Math.Max(Low[0], Low[2]);
                    }
                    else
                    {
                        _formationOpenList.Remove(_formationPartial);
                        _formationPartial = null;
                    }
                }

            }

            // Iterates backwards so RemoveAt does not skip entries. Children appended during the
            // loop sit past the current index and are first tested on the next bar.
            for (int i = _formationOpenList.Count - 1; i >= 0; i--)
            {
                Formation item = _formationOpenList[i];
                item.LastUpdateBar = CurrentBar;

                // A zone closes when bar 0 covers it entirely, enters from below (low at or under
                // its low, high strictly inside), or enters from above (high at or over its high,
                // low strictly inside). Touching only an edge does not close it, so the zone just
                // created from bar 0's own edge stays open.
                if (Low[0] <= item.Low && High[0] >= item.High ||
                    Low[0] <= item.Low && High[0] > item.Low && High[0] < item.High ||
                    High[0] >= item.High && Low[0] > item.Low && Low[0] < item.High)
                {
                    item.IsSessionNew = true;
                    _formationOpenList.RemoveAt(i);
                    // A zone closed on the bar it started is dropped instead of being kept in
                    // _formationList.
                    if (item.LastUpdateBar > item.FirstUpdateBar)
                    {
                        _formationList.Add(item);

                        if (Formation123PreservePartial)
                        {
                            // Entered from below: the part above the bar's high survives as a
                            // child. Example: zone 100..102 and a bar with low 99, high 101 give a
                            // child 101..102. The check against _formationPartial skips a child
                            // identical to the gap opened on this bar.
                            if (Low[0] <= item.Low && High[0] > item.Low && High[0] < item.High)
                            {
                                if (_formationPartial == null ||
                                    !NTIndicatorAPI.IsEqualTo(_formationPartial.Low, High[0]) ||
                                    !NTIndicatorAPI.IsEqualTo(_formationPartial.High, item.High))
                                {
                                    Formation child = new Formation();
                                    child.IsSessionNew = false;
                                    child.IsPartial = true;
                                    // Every child points to the original zone, and the original
                                    // points to its newest child. DrawInformation uses these links
                                    // to report the first start and the latest end.
                                    child.Partial = item.Partial ?? item;
                                    child.Partial.PartialChild = child;
                                    child.FirstUpdateBar = item.LastUpdateBar;
                                    child.LastUpdateBar = item.LastUpdateBar;
                                    // Inherits a session end already recorded on its parent,
                                    // otherwise -1.
                                    child.SessionLastUpdateBar = item.SessionLastUpdateBar >= 0 ?
                                        item.SessionLastUpdateBar : -1;
                                    child.Low = High[0];
                                    child.High = item.High;
                                    child.Type = item.Type;
                                    _formationOpenList.Add(child);
                                }
                            }
                            else if (High[0] >= item.High && Low[0] > item.Low && Low[0] < item.High)
                            {
                                // Entered from above: the part below the bar's low survives.
                                // Example: zone 100..102 and a bar with low 101, high 103 give a
                                // child 100..101.
                                if (_formationPartial == null ||
                                    !NTIndicatorAPI.IsEqualTo(_formationPartial.Low, item.Low) ||
                                    !NTIndicatorAPI.IsEqualTo(_formationPartial.High, Low[0]))
                                {
                                    Formation child = new Formation();
                                    child.IsSessionNew = false;
                                    child.IsPartial = true;
                                    child.Partial = item.Partial ?? item;
                                    child.Partial.PartialChild = child;
                                    child.FirstUpdateBar = item.LastUpdateBar;
                                    child.LastUpdateBar = item.LastUpdateBar;
                                    child.SessionLastUpdateBar = item.SessionLastUpdateBar >= 0 ?
                                        item.SessionLastUpdateBar : -1;
                                    child.Low = item.Low;
                                    child.High = Low[0];
                                    child.Type = item.Type;
                                    _formationOpenList.Add(child);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the high and low of bars inside the window and recalculates the extension
        /// levels whenever either extreme moves. On the first bar past the window end it freezes
        /// the range, marks it latest and un-marks the previous one.
        /// </summary>
        private void ProcessFIBOIB()
        {
            // A new session nulls _fiboCurrent, so this creates one Fibo per session and records
            // the session's first bar.
            if (_fiboCurrent == default(Fibo))
            {
                _fiboCurrent = new Fibo();

                if (_fiboCurrent == default(Fibo))
                    return;
                else
                    _fiboList.Add(_fiboCurrent);
                _fiboCurrent.FirstSessionUpdateBar = CurrentBar;
            }

            // Skips bars before the window. Tick bars stamped exactly at the start time count;
            // other bar types need a time strictly after it.
            if (NTIndicatorAPI.IndicatorBars.Period.Id == PeriodType.Tick &&
                Time[0] < _fiboStart ||
                NTIndicatorAPI.IndicatorBars.Period.Id != PeriodType.Tick &&
                Time[0] <= _fiboStart)
                return;

            if (_fiboCurrent.FirstUpdateBar < 0)
                _fiboCurrent.FirstUpdateBar = CurrentBar;
            _fiboCurrent.LastUpdateBar = CurrentBar;

            // Once the range is frozen only LastUpdateBar advances, so the level lines keep
            // extending.
            if (_fiboCurrent.IsSessionNew)
                return;

            if (Time[0] <= _fiboEndFixed)
            {
                bool res = false;
                if (Low[0] < _fiboCurrent.Low)
                {
                    _fiboCurrent.Low = Low[0];
                    // Bar indexes of the extremes, used by DrawFIBOIB for the range dots.
                    _fiboCurrent.MinAheadBar = CurrentBar;
                    res = true;
                }
                if (High[0] > _fiboCurrent.High)
                {
                    _fiboCurrent.High = High[0];
                    _fiboCurrent.MaxAheadBar = CurrentBar;
                    res = true;
                }

                if (res)
                {
                    double low = _fiboCurrent.Low;
                    double high = _fiboCurrent.High;
                    // Levels are multiples of the range measured from the low. Example with low
                    // 100, high 110, range 10: above, 50 % 105, 127.2 % 112.72, 150 % 115, 161.8 %
                    // 116.18, 200 % 120, 300 % 130. Below, −127.2 % 97.28, −150 % 95, −161.8 %
                    // 93.82, −200 % 90, −300 % 80. Each passes through NTIndicatorAPI.Round.
                    double range = high - low;

                    _fiboCurrent.High50 = NTIndicatorAPI.Round(range / 2.0 + low);
                    _fiboCurrent.High150 = NTIndicatorAPI.Round(range / 2.0 + high);

                    _fiboCurrent.High200 = NTIndicatorAPI.Round(range + high);
                    _fiboCurrent.High300 = NTIndicatorAPI.Round(range * 2.0 + high);

                    _fiboCurrent.Low150 = NTIndicatorAPI.Round(low - range / 2.0);
                    _fiboCurrent.Low200 = NTIndicatorAPI.Round(low - range);
                    _fiboCurrent.Low300 = NTIndicatorAPI.Round(low - range * 2.0);

                    _fiboCurrent.High1618 = NTIndicatorAPI.Round(range * 0.618 + high);
                    _fiboCurrent.Low1618 = NTIndicatorAPI.Round(low - range * 0.618);
                    _fiboCurrent.High1272 = NTIndicatorAPI.Round(range * 0.272 + high);
                    _fiboCurrent.Low1272 = NTIndicatorAPI.Round(low - range * 0.272);
                }
                // Last bar inside the window. DrawFIBOIB uses it for the calculation line and, for
                // the previous range, as the cut-off when Draw until next is on.
                _fiboCurrent.LastHiLoUpdateBar = _fiboCurrent.LastUpdateBar;
            }
            else
            {
                // Runs once per Fibo, because the next call returns at the IsSessionNew check.
                _fiboCurrent.IsSessionNew = true;
                _fiboCurrent.IsLatest = true;

                if (_fiboList.Count > 1)
                    _fiboList[_fiboList.Count - 2].IsLatest = false;
            }
        }

        /// <summary>
        /// Adds a swing low when bar 1's low is under both neighbours, and a swing high when bar
        /// 1's high is over both. It then closes every open pivot whose level lies within the
        /// current bar's range.
        /// </summary>
        private void ProcessPivotHighLow()
        {
            if (UpdateIndicatorOnCurrentBar >= 2)
            {
                // Example: lows 101, 99, 100 for bars 2, 1, 0 give a swing low at 99 starting on
                // bar 1.
                if (_pivotLow == default(PivotHighLow) &&
                    Low[1] < Low[2] && Low[1] < Low[0])
                {
                    _pivotLow = new PivotHighLow();
                    _pivotLow.PriceLevel = Low[1];
                    _pivotLow.Type = 1;
                    _pivotLow.IsSessionNew = false;
                    _pivotLow.FirstUpdateBar = CurrentBar - 1;
                    _pivotLow.LastUpdateBar = CurrentBar;
                    _pivotList.Add(_pivotLow);
                }

                if (_pivotHigh == default(PivotHighLow) &&
                    High[1] > High[2] && High[1] > High[0])
                {
                    _pivotHigh = new PivotHighLow();
                    _pivotHigh.PriceLevel = High[1];
                    _pivotHigh.Type = 2;
                    _pivotHigh.IsSessionNew = false;
                    _pivotHigh.FirstUpdateBar = CurrentBar - 1;
                    _pivotHigh.LastUpdateBar = CurrentBar;
                    _pivotList.Add(_pivotHigh);
                }

                // Live bar 0 can still move. Once its low falls to the swing low, or its high
                // reaches the swing high, the three-bar pattern no longer holds and the candidate
                // is withdrawn.
                if (!DataSettings.HistoricalData)
                {
                    if (_pivotLow != default(PivotHighLow) && Low[1] >= Low[0])
                    {
                        _pivotList.Remove(_pivotLow);
                        _pivotLow = null;
                    }
                    if (_pivotHigh != default(PivotHighLow) && High[1] <= High[0])
                    {
                        _pivotList.Remove(_pivotHigh);
                        _pivotHigh = null;
                    }
                }
            }

            // A new pivot is not closed on its own bar, because bar 0's low lies above a swing low
            // and its high below a swing high.
            for (int i = _pivotList.Count - 1; i >= 0; i--)
            {
                PivotHighLow item = _pivotList[i];
                // Uses UpdateIndicatorOnCurrentBar, which OnBarsUpdate set to CurrentBar.
                item.LastUpdateBar = UpdateIndicatorOnCurrentBar;
                if (item.PriceLevel >= Low[0] && item.PriceLevel <= High[0])
                {
                    item.IsSessionNew = true;
                    _pivotTodayList.Add(item);
                    _pivotList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Draws the session profile as a stepped outline growing left from the chart's right edge.
        /// There is one step per tick from _profileLow to _profileHigh, each as wide as its volume
        /// relative to the largest level, up to ten bar slots.
        /// </summary>
        private void DrawProfile()
        {
            if (ShowVolumeProfile &&
                _profile != default(SortedList<double, long>))
            {
                Pen pen = new Pen(_penRangeLine.Color, 1f);

                long maxVolume = 0L;
                foreach (KeyValuePair<double, long> keyValuePair in _profile)
                    maxVolume = Math.Max(keyValuePair.Value, maxVolume);

                // Example: bar width 5 and space 3 give 80 px, so a level holding 50 of a 200
                // maximum is 21 px wide. A level with no volume is 0 px and skips the division.
                int maxWidth = 10 * (ChartControl.BarWidth + ChartControl.BarSpace);
                int levelsLeft = (int)Math.Round((_profileHigh - _profileLow) / TickSize) + 1;
                int right = rectangle.Right;
                double price = NTIndicatorAPI.Round(_profileLow);
                // Half a tick is added so rounding cannot exclude the top level.
                double priceEnd = NTIndicatorAPI.Round(_profileHigh + TickSize * 0.5);

                while (price < priceEnd)
                {
                    long volume = _profile.ContainsKey(price) ? _profile[price] : 0L;
                    int width = volume == 0L ? 0 : (int)(maxWidth * (volume / (double)maxVolume)) + 1;
                    int left = right;
                    int newRight = rectangle.Right - width + 1;
                    levelsLeft--;
                    // Levels outside _minLocal.._maxLocal are not drawn, but right still advances
                    // so the outline stays continuous.
                    if (price >= _minLocal && price <= _maxLocal)
                    {
                        int yTop = GetYByPrice(price + NTIndicatorAPI.TickSize * 0.5);
                        int yBottom = GetYByPrice(price - NTIndicatorAPI.TickSize * 0.5);
                        // Each level draws a horizontal at its bottom edge from the previous
                        // level's x to its own, then a vertical up its side. The last level also
                        // closes the top back to the right edge.
                        myGraphics.DrawLine(pen, left, yBottom, newRight, yBottom);
                        myGraphics.DrawLine(pen, newRight, yBottom, newRight, yTop);
                        if (levelsLeft == 0)
                            myGraphics.DrawLine(pen, newRight, yTop, rectangle.Right, yTop);
                    }
                    right = newRight;
                    price = NTIndicatorAPI.Round(price + TickSize);
                }
                pen.Dispose();
            }
        }

        /// <summary>
        /// Draws nothing during hit testing. Otherwise it marks each session with a dashed vertical
        /// at the bar before its first bar, then paints formations, profile, ranges and pivots,
        /// with the info box last so it sits on top. Drawing goes through myGraphics and rectangle.
        /// </summary>
        public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
        {
            if (!InHitTest
                && _formationList != null
                && _fiboList != null
                && _pivotTodayList != null
                )
            {
                Pen penGrid123 = new Pen(Color.Gray, 1);
                penGrid123.DashStyle = DashStyle.Dash;

                foreach (Fibo item in _fiboList)
                {
                    if (item.FirstSessionUpdateBar - 1 >= 0)
                    {
                        int x = GetXByBarIdx(item.FirstSessionUpdateBar - 1);
                        myGraphics.DrawLine(penGrid123, x, rectangle.Top, x, rectangle.Bottom);
                    }
                }

                penGrid123.Dispose();

                // DrawFormation and DrawPivotHighLow refill the lists the mouse hit tests search,
                // so those tests see what was painted last.
                DrawFormation();
                DrawProfile();
                DrawFIBOIB();
                DrawPivotHighLow();

                DrawInformation();
            }
        }

        /// <summary>
        /// For the hovered zone or pivot, lists its start time when it begins before the first
        /// visible bar. It also lists its end time, or STILL ACTIVE, when it ends after the last
        /// visible bar. The text goes in a pale box at the bottom-left of the panel.
        /// </summary>
        private void DrawInformation()
        {
            if (IsVisible)
            {
                if (ShowFormation123 && _formationCurrent != default(Formation) ||
                    ShowPivotHighLow &&
                    _pivotCurrent != default(PivotHighLow))
                {
                    string res = string.Empty;

                    if (_formationCurrent != default(Formation))
                    {
                        Formation item;

                        // With Preserve partial, the start comes from the original zone and the
                        // end from its newest child, so a chain of partials reads as one zone.
                        if (Formation123PreservePartial)
                            item = _formationCurrent.Partial != default(Formation) ?
                                _formationCurrent.Partial : _formationCurrent;
                        else
                            item = _formationCurrent;

                        if (item.FirstUpdateBar < _chartFirstBarVisible)
                            res = string.Format("{0}: {1}",
                                "Formation 1-2-3 start",
                                 NTIndicatorAPI.IndicatorBars.GetTime(item.FirstUpdateBar).ToString());

                        if (Formation123PreservePartial)
                            item = (item.PartialChild != default(Formation) ?
                                item.PartialChild : item);

                        // A recorded session end wins when End with session is on. isNew is then
                        // false, so the text reads STILL ACTIVE.
                        int lastBar = Formation123EndWithSession &&
                            item.SessionLastUpdateBar >= 0 ? item.SessionLastUpdateBar :
                                item.LastUpdateBar;
                        bool isNew = Formation123EndWithSession &&
                            item.SessionLastUpdateBar >= 0 ?
                                false : item.IsSessionNew;

                        if (lastBar > _chartLastBarVisible)
                        {
                            bool hasText = !String.IsNullOrEmpty(res);
                            // A second line follows a newline and is indented by two spaces.
                            res = String.Format("{0}{1}{2}: {3}{4}",
                                res, hasText ? "\n" : "",
                             "Formation 1-2-3 end", hasText ? "  " : "",
                                 isNew ? NTIndicatorAPI.IndicatorBars.GetTime(lastBar).ToString() :
                                    "STILL ACTIVE");
                        }
                    }

                    if (_pivotCurrent != default(PivotHighLow))
                    {
                        int firstBar = _pivotCurrent.FirstUpdateBar;
                        int lastBar = PivotHiLoEndWithSession &&
                            _pivotCurrent.SessionLastUpdateBar >= 0 ?
                                _pivotCurrent.SessionLastUpdateBar :
                                _pivotCurrent.LastUpdateBar;
                        bool isNew = PivotHiLoEndWithSession &&
                            _pivotCurrent.SessionLastUpdateBar >= 0 ?
                                false : _pivotCurrent.IsSessionNew;

                        if (firstBar < _chartFirstBarVisible)
                        {
                            bool hasText = !String.IsNullOrEmpty(res);
                            res = String.Format("{0}{1}{2}: {3}",
                                res, hasText ? "\n" : "",
                                "Pivot High-Low start",
                           NTIndicatorAPI.IndicatorBars.GetTime(firstBar).ToString());
                        }
                        if (lastBar > _chartLastBarVisible)
                        {
                            bool hasText = !String.IsNullOrEmpty(res);
                            res = String.Format("{0}{1}{2}: {3}{4}",
                                res, hasText ? "\n" : "",
                             "Pivot High-Low end", hasText ? "  " : "",
                                 isNew ?
                                NTIndicatorAPI.IndicatorBars.GetTime(lastBar).ToString() :
                                 "STILL ACTIVE");
                        }
                    }

                    // Nothing off-screen to report, so no box is drawn.
                    if (String.IsNullOrEmpty(res)) return;        
                    SizeF size = myGraphics.MeasureString(res, _fontProfileInfo);
                    int x = rectangle.Left + 5;
                    // The box sits 5 px from the left and 20 px above the bottom, and is 4 px
                    // wider and 2 px taller than the text.
                    int y = rectangle.Bottom - 20 - (int)size.Height;

                    using (SolidBrush back = new SolidBrush(Color.FromArgb(255, 255, 255, 150)))
                        myGraphics.FillRectangle(back,
                            x, y, (int)size.Width + 4, (int)size.Height + 2);
                    using (SolidBrush text = new SolidBrush(Color.Black))
                        myGraphics.DrawString(res, _fontProfileInfo, text,
                             x + 1, y + 1);
                    using (Pen frame = new Pen(Color.Gray))
                        myGraphics.DrawRectangle(frame,
                            x, y, (int)size.Width + 4, (int)size.Height + 2);
                }
            }
        }

        /// <summary>
        /// What the last paint drew, in drawing order. GetFormation and GetPivotHighLow search
        /// these, so only drawn items can be hovered.
        /// </summary>
        private LinkedList<Formation> drawnFormationList = new LinkedList<Formation>();
        private LinkedList<PivotHighLow> drawnPivotHighLowList = new LinkedList<PivotHighLow>();

        /// <summary>
        /// Paints one zone if its bar span and price range overlap the visible area: fill, edge
        /// lines and, for original zones, an arrow at the first bar. Partials are hidden when
        /// Preserve partial is off. With End with session, a partial whose session ended at or
        /// before its start is also hidden.
        /// </summary>
        private void DrawFormation123(Formation item)
        {
            if (item == default(Formation))
                return;
            int firstBar = item.FirstUpdateBar;
            int lastBar = Formation123EndWithSession && item.SessionLastUpdateBar >= 0 ?
                item.SessionLastUpdateBar : item.LastUpdateBar;
            if (firstBar <= _chartLastBarVisible &&
                lastBar >= _chartFirstBarVisible &&
                item.High >= _minLocal &&
                item.Low <= _maxLocal)
            {
                if (!Formation123PreservePartial &&
                    item.IsPartial)
                    return;
                if (Formation123EndWithSession &&
                    item.IsPartial &&
                    item.SessionLastUpdateBar >= 0 &&
                    item.SessionLastUpdateBar <= item.FirstUpdateBar)
                    return;

                int startX = GetXByBarIdx(firstBar);
                int endX = GetXByBarIdx(lastBar);

                // Screen y grows downward, so the low sits below the high; 2 px are trimmed from
                // each edge.
                int lowY = GetYByPrice(item.Low) - 2;
                int highY = GetYByPrice(item.High) + 2;

                // An open zone runs to the right edge unless End with session has cut it at a
                // recorded session end.
                if (Formation123EndWithSession &&
                    item.SessionLastUpdateBar < 0 &&
                    !item.IsSessionNew ||
                    !Formation123EndWithSession &&
                    !item.IsSessionNew)
                    endX = rectangle.Right;

                RectangleF rRange = new RectangleF(startX, (float)highY + 1,
                    (float)endX - startX, (float)lowY - highY - 1);

                if (Formation123FillArea &&
                    _brushFormation123Down != default(SolidBrush) &&
                    _brushFormation123Up != default(SolidBrush))
                {
                    if (item.IsPartial)
                        myGraphics.FillRectangle(item.Type == 1 ? _brushPartialFormation123Up :
                            _brushPartialFormation123Down, rRange);
                    else
                        myGraphics.FillRectangle(item.Type == 1 ? _brushFormation123Up :
                            _brushFormation123Down, rRange);
                }

                if (Formation123DrawLines &&
                    PenFormation123Line != default(Pen))
                {
                    myGraphics.DrawLine(PenFormation123Line, startX, lowY,
                        endX, lowY);
                    myGraphics.DrawLine(PenFormation123Line, startX, highY,
                        endX, highY);
                }

                if (Formation123DrawArrows &&
                    !item.IsPartial &&
                    _penPivotArrowUp != default(Pen) &&
                    _penPivotArrowDown != default(Pen))
                {
                    // Turns the absolute bar index into a bars-ago offset for High[] and Low[].
                    // Example: CurrentBar 500 and firstBar 480 give High[20].
                    int firstBarAhead = CurrentBar - firstBar;
                    int xFB = GetXByBarIdx(firstBar);
                    int lineStartY = 0, lineEndY = 0;
                    Point[] arrowPoints = new Point[3];
                    Pen arrowPen = null;
                    SolidBrush arrowBrush = null;

                    // Up zone: a downward-pointing triangle 5 px above the first bar's high, with
                    // a stem above it. Down zone: the mirror image under the low.
                    if (item.Type == 1)
                    {
                        int yFB = GetYByPrice(High[firstBarAhead]) - 5;
                        lineStartY = yFB - 6;
                        lineEndY = lineStartY - 10;
                        arrowPoints[0] = new Point(xFB, yFB);
                        arrowPoints[1] = new Point(xFB - 4, yFB - 7);
                        arrowPoints[2] = new Point(xFB + 4, yFB - 7);
                        arrowPen = _penPivotArrowUp;
                    }
                    else if (item.Type == 2)
                    {
                        int yFB = GetYByPrice(Low[firstBarAhead]) + 5;
                        lineStartY = yFB + 6;
                        lineEndY = lineStartY + 10;
                        arrowPoints[0] = new Point(xFB, yFB);
                        arrowPoints[1] = new Point(xFB - 4, yFB + 7);
                        arrowPoints[2] = new Point(xFB + 4, yFB + 7);
                        arrowPen = _penPivotArrowDown;
                    }

                    if (arrowPen != null)
                    {
                        arrowBrush = new SolidBrush(arrowPen.Color);
                        myGraphics.DrawLine(arrowPen, xFB, lineStartY, xFB, lineEndY);
                        // Smoothing is restored after the triangle, so later drawing keeps the
                        // previous mode.
                        SmoothingMode oldMode = myGraphics.SmoothingMode;
                        myGraphics.SmoothingMode = SmoothingMode.HighQuality;
                        myGraphics.FillPolygon(
                            arrowBrush, arrowPoints);
                        myGraphics.SmoothingMode = oldMode;
                        arrowBrush.Dispose();
                    }
                }

                // Only zones drawn with lines or fill can be hovered; arrow-only zones are not
                // added.
                if (Formation123DrawLines ||
                    Formation123FillArea)
                    drawnFormationList.AddLast(item);
            }
        }

        /// <summary>
        /// Closed zones are drawn first so open ones paint over them, and the hit test checks them
        /// in the same order.
        /// </summary>
        private void DrawFormation()
        {
            if (ShowFormation123)
            {
                drawnFormationList.Clear();
                foreach (Formation item in _formationList)
                    DrawFormation123(item);
                foreach (Formation item in _formationOpenList)
                    DrawFormation123(item);
            }
        }

        /// <summary>
        /// Draws every session's levels. The latest range uses the full pens and older ones
        /// half-transparent copies. A frozen range uses the solid pen and one still forming the
        /// dashed pen. Temporary pens and brushes are disposed at the end.
        /// </summary>
        private void DrawFIBOIB()
        {
            if (!ShowFIBOIB)
                return;

            SolidBrush sbRangeSpot = new SolidBrush(_penRangeLine.Color);
            Pen penGrid = new Pen(Color.LightGray, 3);
            penGrid.DashStyle = DashStyle.Dot;

            Pen penRangeLine = (Pen)_penRangeLine.Clone();
            penRangeLine.Color = Color.FromArgb(128, _penRangeLine.Color);
            Pen penRangeArrowLine = (Pen)_penRangeArrowLine.Clone();
            penRangeArrowLine.Color = Color.FromArgb(128, _penRangeArrowLine.Color);

            for (int current = 0; current < _fiboList.Count; current++)
            {
                Fibo item = _fiboList[current];
                if (item != default(Fibo))
                {
                    // Lines start at the session's first bar or the window's first bar. They end
                    // at the range's last bar or, with Draw until next, at the last bar inside the
                    // next session's window.
                    int firstBarFIBO = FIBOIBDrawFromSessionStart ?
                        item.FirstSessionUpdateBar : item.FirstUpdateBar;
                    int lastBarFIBO = item.LastUpdateBar;

                    if (FIBOIBDrawUntilNextFIBODone &&
                        current < _fiboList.Count - 1 &&
                        _fiboList[current + 1] != default(Fibo))
                        lastBarFIBO = _fiboList[current + 1].LastHiLoUpdateBar;

                    // Both extremes must have been found, since the range dots read those bars.
                    if (firstBarFIBO <= _chartLastBarVisible && lastBarFIBO >= _chartFirstBarVisible &&
                        firstBarFIBO >= 0 && lastBarFIBO >= 0 &&
                        item.MinAheadBar >= 0 && item.MaxAheadBar >= 0)
                    {
                        // toDraw, levels and names are parallel arrays; index i refers to the same
                        // level in all three.
                        bool[] toDraw = new bool[]
                        {
                            FIBOIBLow, FIBOIBHigh,
                            FIBOIB50, FIBOIBm1272, FIBOIBm150, FIBOIB1618, FIBOIB200, FIBOIB300,  
                            FIBOIB1272, FIBOIB150, FIBOIBm1618, FIBOIBm200, FIBOIBm300
                        };

                        double[] levels = new double[]
                        {
                            item.Low, item.High,
                            item.High50, item.Low1272, item.Low150, item.High1618, item.High200, item.High300,  
                            item.High1272, item.High150, item.Low1618, item.Low200, item.Low300
                        };

                        string[] names = new string[]
                        {
                            "IB Low", "IB High",
                            "IB 50 %", "IB -127.2 %", "IB -150 %", "IB 161.8 %", "IB 200 %", "IB 300 %",  
                            "IB 127.2 %", "IB 150 %", "IB -161.8 %", "IB -200 %", "IB -300 %"
                        };

                        string sessionText = " [";
                        sessionText += (String.IsNullOrEmpty(DataSeriesName) ? SessionType.ToString() + " " +
                                        SessionValue.ToString() :
                                        DataSeriesName);
                        sessionText += "]";

                        Pen curPenRangeLine = item.IsLatest ? _penRangeLine : penRangeLine;
                        Pen curPenRangeArrowLine = item.IsLatest ? _penRangeArrowLine : penRangeArrowLine;

                        if (FIBOIBDrawRange)
                        {
                            int xLow = GetXByBarIdx(item.MinAheadBar);
                            int xHigh = GetXByBarIdx(item.MaxAheadBar);
                            int yLow = GetYByPrice(NTIndicatorAPI.IndicatorBars.Get(item.MinAheadBar).Low);
                            int yHigh = GetYByPrice(NTIndicatorAPI.IndicatorBars.Get(item.MaxAheadBar).High);

                            myGraphics.FillEllipse(sbRangeSpot, xLow - 4, yLow - 4, 8, 8);
                            myGraphics.FillEllipse(sbRangeSpot, xHigh - 4, yHigh - 4, 8, 8);
                            myGraphics.DrawLine(curPenRangeLine, xLow, yLow, xHigh, yHigh);
                        }

                        if (FIBOIBDrawCalcLines)
                        {
                            int x1 = GetXByBarIdx(item.FirstUpdateBar);
                            int x2 = GetXByBarIdx(item.LastHiLoUpdateBar);
                            int y1 = GetYByPrice(item.Low);
                            int y2 = GetYByPrice(item.High);

                            myGraphics.DrawLine(penGrid, x1, y1, x1, y2);
                            myGraphics.DrawLine(penGrid, x2, y1, x2, y2);
                        }

                        for (int i = 0; i < toDraw.Length; i++)
                        {
                            if (toDraw[i] &&
                                levels[i] >= _minLocal &&
                                levels[i] <= _maxLocal)
                            {
                                int startX = FIBOIBDrawFromSessionStart ? (firstBarFIBO < 0 ? 
                                    rectangle.Left : GetXByBarIdx(firstBarFIBO)) : GetXByBarIdx(firstBarFIBO);
                                // A range updated on the current bar extends to the right edge.
                                int endX = lastBarFIBO == CurrentBar ? rectangle.Right :
                                    GetXByBarIdx(lastBarFIBO);
                                int y = GetYByPrice(levels[i]);

                                myGraphics.DrawLine(item.IsSessionNew ? curPenRangeArrowLine : curPenRangeLine,
                                    startX, y, endX, y);

                                // The label is the level name plus the session, such as " [Day 1]"
                                // when DataSeriesName is empty, right-aligned 5 px before the line
                                // end.
                                SizeF size = myGraphics.MeasureString(names[i] + sessionText, _fontFIBOIBInfo);
                                int x = (int)(Math.Min(endX, rectangle.Right) - size.Width - 5);
                                // The first six labels sit above their line and the rest below.
                                int yText = i <= 5 ? (int)(y - size.Height - 2) : y + 2;

                                myGraphics.DrawString(names[i] + sessionText, _fontFIBOIBInfo, sbRangeSpot, x, yText);
                            }
                        }
                    }
                }
            }

            sbRangeSpot.Dispose();
            penGrid.Dispose();
            penRangeLine.Dispose();
            penRangeArrowLine.Dispose();
        }

        /// <summary>
        /// Draws one pivot, if visible and of a watched type: a horizontal line from the swing bar,
        /// optional help lines, and an arrow at the line end. It then records the pivot for
        /// hovering.
        /// </summary>
        private void DrawPivotHighLow(PivotHighLow item)
        {
            if (item == default(PivotHighLow))
                return;
            int firstBar = item.FirstUpdateBar;
            int lastBar = PivotHiLoEndWithSession && item.SessionLastUpdateBar >= 0 ?
                item.SessionLastUpdateBar : item.LastUpdateBar;
            if (firstBar <= _chartLastBarVisible &&
                lastBar >= _chartFirstBarVisible &&
                item.PriceLevel >= _minLocal &&
                item.PriceLevel <= _maxLocal)
            {
                int y = GetYByPrice(item.PriceLevel);
                int startX = GetXByBarIdx(firstBar);
                int endX = GetXByBarIdx(lastBar);

                if (PivotHiLoEndWithSession &&
                    item.SessionLastUpdateBar < 0 &&
                    !item.IsSessionNew ||
                    !PivotHiLoEndWithSession &&
                    !item.IsSessionNew)
                    endX = rectangle.Right;

                if (item.Type == 1 && PivotHiLoWatchLow ||
                    item.Type == 2 && PivotHiLoWatchHigh)
                {
                    Pen curPen = item.Type == 1 ? PenPivotHiLoLineLow : PenPivotHiLoLineHigh;

                    myGraphics.DrawLine(curPen, startX, y, endX, y);
                    if (PivotHiLoDrawHelpLines)
                    {
                        SolidBrush sbGrid = new SolidBrush(_penRangeHelpLine.Color);

                        // firstBarAhead is the bars-ago offset of the bar before the swing, and
                        // firstBarAhead minus 2 that of the bar after. Example: CurrentBar 100 and
                        // swing bar 95 give offsets 6 (bar 94) and 4 (bar 96).
                        int firstBarAhead = CurrentBar - firstBar + 1;
                        int x0 = GetXByBarIdx(firstBar - 1);
                        int x2 = GetXByBarIdx(firstBar + 1);
                        int yTail = GetYByPrice(
                            item.Type == 1 ? Low[firstBarAhead] : High[firstBarAhead]);
                        int ySpike = GetYByPrice(
                            item.Type == 1 ? Low[firstBarAhead - 2] : High[firstBarAhead - 2]);

                        myGraphics.DrawLine(_penRangeHelpLine, x0, yTail, startX, y);
                        myGraphics.DrawLine(_penRangeHelpLine, startX, y, x2, ySpike);
                        myGraphics.FillEllipse(sbGrid, x0 - 3, yTail - 3, 6, 6);
                        myGraphics.FillEllipse(sbGrid, x2 - 3, ySpike - 3, 6, 6);
                        myGraphics.FillEllipse(sbGrid, startX - 3, y - 3, 6, 6);
                        sbGrid.Dispose();
                    }

                    if (PivotHiLoDrawArrows)
                    {
                        Point[] arrowPoints = new Point[3];
                        // A 12 px right-pointing triangle whose tip is at the line end.
                        arrowPoints[0] = new Point(endX - 12, y - 4);
                        arrowPoints[1] = new Point(endX - 12, y + 4);
                        arrowPoints[2] = new Point(endX, y);
                        SmoothingMode oldMode = myGraphics.SmoothingMode;
                        myGraphics.SmoothingMode = SmoothingMode.HighQuality;
                        using (SolidBrush arrow = new SolidBrush(curPen.Color))
                            myGraphics.FillPolygon(arrow, arrowPoints);
                        myGraphics.SmoothingMode = oldMode;
                    }
                    drawnPivotHighLowList.AddLast(item);
                }
            }
        }

        /// <summary>
        /// Touched pivots are drawn first, then open ones.
        /// </summary>
        private void DrawPivotHighLow()
        {
            if (!ShowPivotHighLow)
                return;

            if (PenPivotHiLoLineLow != default(Pen) &&
                PenPivotHiLoLineHigh != default(Pen))
            {
                drawnPivotHighLowList.Clear();
                foreach (PivotHighLow item in _pivotTodayList)
                    DrawPivotHighLow(item);
                foreach (PivotHighLow item in _pivotList)
                    DrawPivotHighLow(item);
            }
        }

        /// <summary>
        /// Returns the first zone in drawnFormationList whose rectangle contains the point,
        /// recomputing its end x the way DrawFormation123 does. Returns null outside the panel or
        /// when nothing matches.
        /// </summary>
        private Formation GetFormation(int x, int y)
        {
            if (IsVisible &&
                x >= rectangle.Left && x <= rectangle.Right &&
                y >= rectangle.Top && y <= rectangle.Bottom)
            {
                foreach (Formation item in drawnFormationList)
                {
                    int startX = GetXByBarIdx(item.FirstUpdateBar);
                    int endX = Formation123EndWithSession && item.SessionLastUpdateBar >= 0 ?
                        GetXByBarIdx(item.SessionLastUpdateBar) :
                        item.IsSessionNew ? GetXByBarIdx(item.LastUpdateBar) :
                            rectangle.Right;
                    int highY = GetYByPrice(item.High);
                    int lowY = GetYByPrice(item.Low);

                    // Strict y bounds leave out the edge lines themselves.
                    if (x >= startX && x <= endX &&
                        y > highY && y < lowY)
                        return item;
                }

                return default(Formation);
            }
            else return default(Formation);
        }

        /// <summary>
        /// Same search for pivots, matching a band 5 px above and below the level.
        /// </summary>
        private PivotHighLow GetPivotHighLow(int x, int y)
        {
            if (IsVisible &&
                x >= rectangle.Left && x <= rectangle.Right &&
                y >= rectangle.Top && y <= rectangle.Bottom)
            {
                foreach (PivotHighLow item in drawnPivotHighLowList)
                {
                    int startX = GetXByBarIdx(item.FirstUpdateBar);
                    int endX = PivotHiLoEndWithSession && item.SessionLastUpdateBar >= 0 ?
                        GetXByBarIdx(item.SessionLastUpdateBar) :
                        item.IsSessionNew ? GetXByBarIdx(item.LastUpdateBar) :
                            rectangle.Right;
                    int lowY = GetYByPrice(item.PriceLevel) - 5;
                    int highY = GetYByPrice(item.PriceLevel) + 5;

                    if (x >= startX && x <= endX &&
                        y > lowY && y < highY)
                        return item;
                }

                return default(PivotHighLow);
            }
            else return default(PivotHighLow);
        }

		/// <summary>
		/// Mouse moves drive hover detection. The removal below uses a new delegate, which C#
		/// matches by target and method.
		/// </summary>
		protected override void OnAddMouseEventHandlers()
		{
            ChartControl.ChartPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(PriceAction_MouseMove);
		}

        protected override void OnRemoveMouseEventHandlers()
        {
            ChartControl.ChartPanel.MouseMove -= new System.Windows.Forms.MouseEventHandler(PriceAction_MouseMove);
        }

        #region MouseAction

        /// <summary>
        /// Flags are listed in menu order, for CheckContextMenuItems to tick the items when the
        /// menu opens.
        /// </summary>
        private void Main_Opening(object sender, CancelEventArgs e)
        {
            bool[] masterToCheck = new bool[]
            {
                ShowFormation123, ShowFIBOIB, ShowPivotHighLow, ShowVolumeProfile
            };
            CheckContextMenuItems(sender, e, masterToCheck);
        }

        private void Range123_Opening(object sender, CancelEventArgs e)
        {
            bool[] masterToCheck = new bool[]
            {
                Formation123DrawLines, Formation123DrawArrows, Formation123FillArea, Formation123PreservePartial,
                Formation123EndWithSession
            };
            CheckContextMenuItems(sender, e, masterToCheck);
        }

        /// <summary>
        /// The order follows fiboItems' display order, not the tag numbers.
        /// </summary>
        private void Fibo_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool[] masterToCheck = new bool[]
            {
                FIBOIBDrawRange, FIBOIBDrawCalcLines, FIBOIBDrawFromSessionStart, FIBOIBDrawUntilNextFIBODone,
                FIBOIBLow, FIBOIBHigh,
                FIBOIB300, FIBOIB200, FIBOIB1618, FIBOIB150, FIBOIB1272, FIBOIB50,
                FIBOIBm1272, FIBOIBm150, FIBOIBm1618, FIBOIBm200, FIBOIBm300
            };
            CheckContextMenuItems(sender, e, masterToCheck);
        }

        private void HiLo_Opening(object sender, CancelEventArgs e)
        {
            bool[] masterToCheck = new bool[]
            {
                PivotHiLoWatchLow, PivotHiLoWatchHigh, PivotHiLoDrawArrows,
                PivotHiLoDrawHelpLines, PivotHiLoEndWithSession
            };
            CheckContextMenuItems(sender, e, masterToCheck);
        }

        /// <summary>
        /// Ignored unless the indicator can interact and is initialised, enabled and visible. The
        /// item's Tag picks the property to set from the check state, then the chart repaints.
        /// </summary>
        private void Main_Click(object sender, EventArgs e)
        {
            if (!CanInteract() || !IsInitialized || !IsEnabled || !IsVisible) return;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == default(ToolStripMenuItem)) return;

            switch ((int)item.Tag)
            {
                case 0: ShowFormation123 = item.Checked; break;
                case 1: ShowFIBOIB = item.Checked; break;
                case 2: ShowPivotHighLow = item.Checked; break;
                case 3: ShowVolumeProfile = item.Checked; break;
            }
            ChartControl.Refresh();
        }

        private void Range123_Click(object sender, EventArgs e)
        {
            if (!CanInteract() || !IsInitialized || !IsEnabled || !IsVisible) return;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == default(ToolStripMenuItem)) return;

            switch ((int)item.Tag)
            {
                case 0: Formation123DrawLines = item.Checked; break;
                case 1: Formation123DrawArrows = item.Checked; break;
                case 2: Formation123FillArea = item.Checked; break;
                case 3: Formation123PreservePartial = item.Checked; break;
                case 4: Formation123EndWithSession = item.Checked; break;
            }
            ChartControl.Refresh();
        }

        /// <summary>
        /// Level cases go through the Manual-only setters, so outside Manual mode these clicks
        /// leave the values unchanged.
        /// </summary>
        private void Fibo_Click(object sender, EventArgs e)
        {
            if (!CanInteract() || !IsInitialized || !IsEnabled || !IsVisible) return;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == default(ToolStripMenuItem)) return;

            switch ((int)item.Tag)
            {
                case 0: FIBOIB300 = item.Checked; break;
                case 1: FIBOIB200 = item.Checked; break;
                case 2: FIBOIB1618 = item.Checked; break;
                case 3: FIBOIB150 = item.Checked; break;
                case 4: FIBOIB1272 = item.Checked; break;
                case 5: FIBOIB50 = item.Checked; break;
                case 6: FIBOIBm1272 = item.Checked; break;
                case 7: FIBOIBm150 = item.Checked; break;
                case 8: FIBOIBm1618 = item.Checked; break;
                case 9: FIBOIBm200 = item.Checked; break;
                case 10: FIBOIBm300 = item.Checked; break;
                case 11: FIBOIBDrawRange = item.Checked; break;
                case 12: FIBOIBLow = item.Checked; break;
                case 13: FIBOIBHigh = item.Checked; break;
                case 14: FIBOIBDrawCalcLines = item.Checked; break;
                case 15: FIBOIBDrawFromSessionStart = item.Checked; break;
                case 16: FIBOIBDrawUntilNextFIBODone = item.Checked; break;
            }
            ChartControl.Refresh();
        }

        private void HiLo_Click(object sender, EventArgs e)
        {
            if (!CanInteract() || !IsInitialized || !IsEnabled || !IsVisible) return;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == default(ToolStripMenuItem)) return;

            switch ((int)item.Tag)
            {
                case 0: PivotHiLoWatchLow = item.Checked; break;
                case 1: PivotHiLoWatchHigh = item.Checked; break;
                case 2: PivotHiLoDrawArrows = item.Checked; break;
                case 3: PivotHiLoDrawHelpLines = item.Checked; break;
                case 4: PivotHiLoEndWithSession = item.Checked; break;
            }
            ChartControl.Refresh();
        }

        /// <summary>
        /// Stores the mouse position, finds the hovered zone and pivot, and repaints so
        /// DrawInformation can show them.
        /// </summary>
        private void PriceAction_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (CanInteract() && IsInitialized && IsEnabled && IsVisible)
            {
                _profileMouseX = e.Location.X;
                _profileMouseY = e.Location.Y;

                _formationCurrent = GetFormation(e.Location.X, e.Location.Y);
                _pivotCurrent = GetPivotHighLow(e.Location.X, e.Location.Y);

                ChartControl.Refresh();
            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// A gap zone between Low and High; Type 1 is up and 2 is down, and IsSessionNew becomes
        /// true once price enters it. A partial child has IsPartial set and Partial pointing to the
        /// original, whose PartialChild points to its newest child. Bar fields are absolute
        /// indexes, -1 until set; SessionLastUpdateBar is the bar recorded at a session change
        /// while the zone was still open.
        /// </summary>
        internal class Formation
        {
            public double Low;
            public double High;
            public int Type;
            public bool IsSessionNew;
            public bool IsPartial;
            public Formation Partial;
            public Formation PartialChild;
            public int FirstUpdateBar = -1;
            public int LastUpdateBar = -1;
            public int SessionLastUpdateBar = -1;
        }

        /// <summary>
        /// One session's range. Low and High start at double.MaxValue and MinValue so the first bar
        /// in the window replaces both, and MinAheadBar and MaxAheadBar are the bar indexes of the
        /// extremes. IsSessionNew marks a frozen range, and IsLatest marks the most recent frozen
        /// one.
        /// </summary>
        internal class Fibo
        {
            public bool IsSessionNew;
            public bool IsLatest;

            public double High50;
            public double High150;
            public double High200;
            public double High300;
            public double Low150;
            public double Low200;
            public double Low300;
            public double High1618;
            public double Low1618;
            public double High1272;
            public double Low1272;

            public double Low = double.MaxValue;
            public double High = double.MinValue;
            public int MinAheadBar = -1;
            public int MaxAheadBar = -1;
            public int FirstSessionUpdateBar = -1;
            public int FirstUpdateBar = -1;
            public int LastUpdateBar = -1;
            public int LastHiLoUpdateBar = -1;
        }

        /// <summary>
        /// A swing level: Type 1 is a swing low, 2 a swing high. IsSessionNew is set when a later
        /// bar trades through the level.
        /// </summary>
        internal class PivotHighLow
        {
            public double PriceLevel;
            public int Type;
            public bool IsSessionNew;
            public int FirstUpdateBar = -1;
            public int LastUpdateBar = -1;
            public int SessionLastUpdateBar = -1;
        }
        #endregion
	}
}
