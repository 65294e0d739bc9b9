/*
 * Draws an order-flow footprint chart: each price bar is split into one cell per tick that shows
 * the volume traded at the bid and at the ask, in one of several view modes. An optional action
 * bar sits at the right, a left panel shows session volume per price, and a totals panel sits
 * below the bars. OnUpdate feeds trades to the OrderFlowEngine in one of two ways: it replays tick
 * unit bars through LoadHistoricalBar, or it enters the last trade that OnMarketData captured.
 * Trades handed to OnTradeAdded are size-filtered before they reach the engine. PlotIndicator
 * reads the per-bar and per-session aggregates back from the engine and paints them in a fixed
 * order. Menu and toolbar choices write the same settings properties and call UpdateLayout, which
 * recomputes the panel sizes and chart margins.
 */
namespace NinjaTrader.Indicator {
	using pECZXKy;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using NinjaTrader.Data;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using NinjaTrader.Cbi;
	using ukCQMx;
	using uhzeuky;
	using MarketProfitPack.Utility;
	using uzLbxZ;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Order flow chart indicator
	/// </summary>
	[Description ("Order Flow Chart")]
	public class LT_OrderFlowChart : LT_IndicatorTemplate
	{
		#region Opacities

		/// <summary>
		/// Alpha range used by GetShadedColor, which maps a value/maximum ratio of 0..1 onto alpha
		/// 45 + 175 × ratio. Because 45 + 175 equals 220, a value at the maximum lands exactly on
		/// OpacityMax, and the clamp only matters when the ratio exceeds 1.
		/// </summary>
		internal const int OpacityMin = 45;
		internal const int OpacityMax = 220;

		#endregion

		#region Variables

		/// <summary>
		/// Aggregation engine that holds the per-bar, per-session and action-bar data. It is
		/// created once in InitializeIndicatorData and reset on deactivate and terminate. OnUpdate
		/// does nothing while it is still null.
		/// </summary>
		private OrderFlowEngine orderFlow = null;

		/// <summary>
		/// Palette for session-letter cells, filled in OnCreateResources and indexed modulo its
		/// count by GetTPOColor.
		/// </summary>
		private List<Color> tpoColors = null;

		/// <summary>
		/// Latest ask and bid quote prices from OnMarketData. They are passed to AddTrade with live
		/// trades; historical replays pass 0.0 instead.
		/// </summary>
		private double lastAsk = 0.0;
		private double lastBid = 0.0;

		/// <summary>
		/// Last trade seen by OnMarketData. OnUpdate turns it into an order-flow entry, and a
		/// lastPrice of 0 means no trade has arrived yet.
		/// </summary>
		private DateTime lastTradeTime = DateTime.MinValue;
		private double lastPrice = 0.0;
		private long lastVolume = 0;

		/// <summary>
		/// Countdown used by LoadHistoricalBar for tick-period bars. With a period of 3, the
		/// post-decrement test passes for 3, 2 and 1 and stops at 0, so exactly three unit trades
		/// go into the bar.
		/// </summary>
		private int remainingTicks = 0;
		/// <summary>
		/// Cursor into barsData.UnitBars that survives between LoadHistoricalBar calls. Each call
		/// resumes at the first unit trade the previous bar did not consume.
		/// </summary>
		private int unitBarIndex = 0;

		/// <summary>
		/// Number of trades entered in the current session; OnUpdate zeroes it when a new session
		/// starts.
		/// </summary>
		private long sessionTradeCount = 0;
		/// <summary>
		/// Volume already entered into the current bar. Volume-period bars use it to decide how
		/// much of a trade still fits, and OnUpdate zeroes it at each new bar.
		/// </summary>
		private long barVolume = 0;

		/// <summary>
		/// Part of a trade that did not fit into a full volume-period bar. It is entered at the
		/// start of the next bar before any new trade volume.
		/// </summary>
		private long carriedVolume = 0;

		/// <summary>
		/// Range of bar indices painted this frame, set by PlotIndicator and read by the grid, bar
		/// and totals drawing methods.
		/// </summary>
		private int firstDrawBar = 0;
		private int lastDrawBar = -1;

		/// <summary>
		/// Delta of the current bar at the previous alert check. CheckIndicatorAlerts uses it to
		/// detect a threshold crossing, and it is reset to 0 at each new bar.
		/// </summary>
		private long lastDelta = 0;

		/// <summary>
		/// Pixel width of the left panel from UpdateLayout. It is also the chart's left bar margin
		/// and the edge left of which bars are not drawn.
		/// </summary>
		private int leftPanelWidth = 0;

		/// <summary>
		/// Height in pixels of the totals panel, equal to one font-based row height per visible
		/// totals row.
		/// </summary>
		private int totalsPanelHeight = 0;
		/// <summary>
		/// Extra right chart margin reserved for the action bar and the gaps on both sides of it.
		/// </summary>
		private int actionBarMargin = 0;

		/// <summary>
		/// Action bar width in pixels, taken from GetBarWidth for the action bar view mode.
		/// </summary>
		private int actionBarWidth = 0;

		/// <summary>
		/// Border pens. penBorderTraded outlines bars that have any volume; penBorder outlines
		/// empty bars and the totals grid.
		/// </summary>
		private Pen penBorder = null;
		private Pen penBorderTraded = null;

		/// <summary>
		/// Brushes rebuilt in OnCreateResources from the colour properties current at that moment.
		/// brushCell has its Color rewritten for every cell it paints.
		/// </summary>
		private SolidBrush brushWhite = null;
		private SolidBrush brushChartBackground = null;
		private SolidBrush brushTotalsBackground = null;
		private SolidBrush brushCandleUp = null;
		private SolidBrush brushCandleDown = null;
		private SolidBrush brushCandleNeutral = null;
		private SolidBrush brushText = null;
		private SolidBrush brushCell = null;
		private SolidBrush brushBarBackground = null;

		/// <summary>
		/// Count of live trades entered, reset to -1 in InitializeIndicatorData.
		/// </summary>
		private int tradeIndex = -1;
		/// <summary>
		/// Flags passed to AddTrade to mark the first trade of a bar and of a session. They are set
		/// again by OnUpdate on a new bar or session and cleared after each trade.
		/// </summary>
		private bool firstTradeOfBar = true;
		private bool firstTradeOfSession = true;

		/// <summary>
		/// Backing fields for settings whose properties use the short getter/setter form.
		/// </summary>
		private bool actionBarHideOnHistorical;
		private EOFCTickHistogramMode leftTickHistogramMode;
		private bool leftHistogramBidFirst;

		#endregion

		#region Variables mirroring global properties

		/// <summary>
		/// Footprint bar width in pixels. ApplyFootprintViewMode overwrites it from GetBarWidth and
		/// pushes it into the chart's bar spacing.
		/// </summary>
		private int barWidth = 90;
		/// <summary>
		/// Width in pixels of the candle body drawn at the left of each footprint bar.
		/// </summary>
		private int candleWidth = 5;

		/// <summary>
		/// Delta alert thresholds, sorted ascending, parsed by the AlertDeltaValues setter. The
		/// default text field alone does not fill the list; it stays empty until that setter runs.
		/// </summary>
		private List<long> alertDeltaValues = new List<long> ();
		/// <summary>
		/// Default column widths. UpdateLayout recalculates the price and volume widths from the
		/// font, while the histogram width and the action bar gap stay fixed.
		/// </summary>
		private int leftPriceWidth = 50;
		private int leftVolumeWidth = 60;
		private int leftHistogramWidth = 130;
		private int actionBarGap = 10;

		private EOFCViewMode footprintViewMode = EOFCViewMode.Delta;

		private bool loadHistoricalData = true;
		private bool drawCandleBars = true;
		private bool drawUnfinishedBusiness = true;
		private bool drawInsideZeroBidAsk = true;
		private bool drawInsideSameBidAsk = true;
		private bool drawGridLines = true;

		/// <summary>
		/// Grid line pen. It is also used as the divider inside histogram cells and the left panel.
		/// </summary>
		private Pen penGridLine = new Pen (Color.FromKnownColor (KnownColor.ControlLight), 1f);
		private Pen penHighestCell = new Pen (Color.Black, 2f);

		/// <summary>
		/// Font for all cell text. UpdateLayout measures it to size the left columns and the totals
		/// rows.
		/// </summary>
		private Font fontGlobal = new Font ("Tahoma", 8f);

		/// <summary>
		/// Bold font used in the Bid/Ask ladder for the larger of the two sides at a price.
		/// </summary>
		private Font fontBidAskHigh = new Font ("Tahoma", 8f, FontStyle.Bold);

		private Color colorCandleDown = Color.Red;
		private Color colorCandleUp = Color.Green;
		private Color colorCandleNeutral = Color.FromKnownColor (KnownColor.ControlLight);

		private Color colorFootprintDown = Color.Red;
		private Color colorFootprintUp = Color.LightGreen;

		private Color colorBackgroundLeft = Color.White;
		private Color colorText = Color.Black;

		private Color colorBackgroundTotals = Color.LightBlue;
		private Color colorVolume = Color.Blue;
		private Color colorBarBackground = Color.White;

		private bool actionBarShow = true;
		private EOFCViewMode actionBarViewMode = EOFCViewMode.Delta;

		private bool leftShowPrice = true;
		private bool leftShowTickTotalVolume = true;
		private bool leftShowTickHistogram = true;
		private bool totalsShowSessionLetter = true;
		private bool totalsShowAsk = true;
		private bool totalsShowBid = true;
		private bool totalsShowDelta = true;
		private bool totalsShowMaximumDelta = true;
		private bool totalsShowMinimumDelta = true;
		private bool totalsShowCumulativeDelta = true;
		private bool totalsShowCumulativeDeltaVolumeRatio = true;
		private bool totalsShowVolume = true;
		private bool totalsShowCumulativeVolume = true;

		/// <summary>
		/// Characters cycled through by GetTPOChar for the session-letter row.
		/// </summary>
		private string tpoChars = PackGlobals.charsAvailable;
		private bool vaShowPOCLine = true;
		private bool vaShowVA1Lines = true;
		private bool vaShowVA2Lines = true;

		private Color vaColorPOC = Color.Gold;
		private Color vaColorVA1 = Color.DarkOrange;
		private Color vaColorVA2 = Color.DarkGoldenrod;

		/// <summary>
		/// Default alert sound files under the platform install directory.
		/// </summary>
		private string alertSoundHigh = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundLow = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundInsideZero = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundInsideSame = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundCumulativeDelta = Core.InstallDir + @"sounds\Alert1.wav";
		private string alertSoundDeltaValue = Core.InstallDir + @"sounds\Alert2.wav";
		/// <summary>
		/// Raw text of the delta alert thresholds, kept so the property can return exactly what the
		/// user typed.
		/// </summary>
		private string alertDeltaValuesText = "600 1000";

		#endregion

		public LT_OrderFlowChart ()
		{
			// Default colour scheme
			indicatorName = PackGlobals.IndicatorsNames [PackGlobals.MarketProfile];
			// Registers this indicator under the pack's market-profile entry, as the name lookup
			// on the line above does.
			EOTNw = PackGlobals.MarketProfile;

			// No UI buttons
			contextMenuItems = null;
			// Menus and toolbar stay empty here; InitializeContextMenus builds them later.
			toolBarItems = null;

			// Tells the base class to use its own auto-scale handling and to restore chart
			// settings.
			useCustomAutoScale = true;
			restoreChartSettings = true;

			// Bar period types this chart accepts; LoadHistoricalBar has matching branches for
			// range, volume, tick and time periods.
			allowRenkoPeriod = false;
			allowRangePeriod = true;
			allowVolumePeriod = true;
			allowTickPeriod = true;
			allowSecondPeriod = true;
			allowMinutePeriod = true;

			allowDayPeriod = true;

			// Data settings
			profileSettings.ShowBars = false;
			// The order flow is built from tick unit bars with up/down-tick delta and no trade
			// filter until the user changes these.
			profileSettings.UseUnitBars = true;
			profileSettings.DataType = EDataType.Tick;
			profileSettings.DeltaCalcMode = EDeltaCalculationMode.UpDownTick;
			profileSettings.TradeFilterMode = ETradeFilterMode.None;
		}

		#region General

		/// <summary>
		/// Delta calculation mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Delta calculation mode"), Description (""), GridCategory ("02: Settings")]
		public EDeltaCalculationMode DeltaCalcMode {
			// Stored in profileSettings, so the engine reads the same value.
			get {
				return profileSettings.DeltaCalcMode;
			}
			set {
				profileSettings.DeltaCalcMode = value;
			}
		}

		/// <summary>
		/// Footprint display mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Footprint default view mode"), Description (""), GridCategory ("02: Settings")]
		public EOFCViewMode FootprintViewMode {
			// Sets the default footprint mode; ApplyFootprintViewMode turns it into a bar width.
			get { return footprintViewMode; }
			set { footprintViewMode = value; }
		}

		/// <summary>
		/// Trade filter mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Trade filter mode"), Description (""), GridCategory ("02: Settings")]
		public ETradeFilterMode TradeFilterMode {
			// Read in OnTradeAdded together with TradeFilterSize to zero out filtered trades.
			get {
				return profileSettings.TradeFilterMode;
			}
			set {
				profileSettings.TradeFilterMode = value;
			}
		}

		/// <summary>
		/// Trade filter size
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Trade filter size"), Description (""), GridCategory ("02: Settings")]
		public int TradeFilterSize {
			get {
				return profileSettings.TradeFilterSize;
			}
			set {
				// Clamped to at least 1; a value of 0 or -5 becomes 1.
				profileSettings.TradeFilterSize = Math.Max (value, 1);
			}
		}

		/// <summary>
		/// Load historical data
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Load historical data"), Description (""), GridCategory ("02: Settings")]
		public bool LoadHistoricalData {
			// When false, LoadHistoricalBar returns at once and historical bars stay empty.
			get {
				return loadHistoricalData;
			}
			set {
				loadHistoricalData = value;
			}
		}
		#endregion

		#region Display

		/// <summary>
		/// Show candle bars
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Draw candle bars"), Description (""), GridCategory ("03: Display")]
		public bool DrawCandleBars {
			get {
				return drawCandleBars;
			}
			set {
				drawCandleBars = value;
			}
		}

		/// <summary>
		/// Show unfinished business
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Draw unfinished business"), Description (""), GridCategory ("03: Display")]
		public bool DrawUnfinishedBusiness {
			get {
				return drawUnfinishedBusiness;
			}
			set {
				drawUnfinishedBusiness = value;
			}
		}

		/// <summary>
		/// Show 'inside' bars caused by zero Bid/Ask
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Draw inside zero Bid/Ask "), Description (""), GridCategory ("03: Display")]
		public bool DrawInsideZeroBidAsk {
			get {
				return drawInsideZeroBidAsk;
			}
			set {
				drawInsideZeroBidAsk = value;
			}
		}

		/// <summary>
		/// Show 'inside' bars caused by Bid=Ask
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Draw inside Bid=Ask "), Description (""), GridCategory ("03: Display")]
		public bool DrawInsideSameBidAsk {
			get {
				return drawInsideSameBidAsk;
			}
			set {
				drawInsideSameBidAsk = value;
			}
		}

		/// <summary>
		/// Draw grid lines
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Draw grid lines"), Description (""), GridCategory ("03: Display")]
		public bool DrawGridLines {
			get {
				return drawGridLines;
			}
			set {
				drawGridLines = value;
			}
		}

		/// <summary>
		/// Setting: grid line pen
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("06: Grid line pen"), Description (""), GridCategory ("03: Display"), Gui.Design.VisualizationOnly]
		[TypeConverter (typeof (NinjaTrader.Gui.Design.PenConverter))]
		[Editor (typeof (Gui.Design.PenEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public Pen PenGridLine {
			get {
				// Pen objects are not serialized directly (XmlIgnore); PenGridLineXml below
				// carries the pen as a string.
				return penGridLine;
			}
			set {
				penGridLine = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("PenGridLine")]
		public string PenGridLineXml {
			get {
				// String form used for XML save and restore. Parsing replaces the pen object that
				// PenGridLine returns.
				return PenEx.ToString (penGridLine);
			}
			set {
				penGridLine = PenEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: pen to use to draw a border around the highest volume and delta cell
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("07: Highest volume/delta cell pen"), Description (""), GridCategory ("03: Display"), Gui.Design.VisualizationOnly, TypeConverter (typeof (NinjaTrader.Gui.Design.PenConverter)), Editor (typeof (Gui.Design.PenEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public Pen PenHighestCell {
			get {
				// Its width also sets the inset of highlight rectangles in DrawBar: a 2 px pen
				// insets by 1 px.
				return penHighestCell;
			}
			set {
				penHighestCell = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("PenHighestCell")]
		public string PenHighestCellXml {
			get {
				return PenEx.ToString (penHighestCell);
			}
			set {
				penHighestCell = PenEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: font to use for the display
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("08: Font"), Description (""), GridCategory ("03: Display")]
		public Font FontGlobal {
			get {
				// The setter does not call UpdateLayout, so column widths follow a new font only
				// at the next layout update.
				return fontGlobal;
			}
			set {
				fontGlobal = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("FontGlobal")]
		public string FontGlobalXml {
			get {
				// Serializable string form of FontGlobal for saved settings.
				return Gui.Design.SerializableFont.ToString (fontGlobal);
			}
			set {
				fontGlobal = Gui.Design.SerializableFont.FromString (value);
			}
		}

		/// <summary>
		/// Setting: bid/ask high volume cell font
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("09: Font Bid/Ask ladder high volume"), Description (""), GridCategory ("03: Display")]
		public Font FontBidAskHigh {
			get {
				return fontBidAskHigh;
			}
			set {
				fontBidAskHigh = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("FontBidAskHigh")]
		public string FontBidAskHighXml {
			get {
				return Gui.Design.SerializableFont.ToString (fontBidAskHigh);
			}
			set {
				fontBidAskHigh = Gui.Design.SerializableFont.FromString (value);
			}
		}

		#endregion

		#region Colours

		/// <summary>
		/// Setting: color of down ticks
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Candle - down"), Description (""), GridCategory ("04: Colors")]
		public Color ColorCandleDown {
			get {
				// Colour of down candles, of the zero-bid arrow and of the unfinished-business
				// marker when bid exceeds ask.
				return colorCandleDown;
			}
			set {
				colorCandleDown = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorCandleDown")]
		public string ColorCandleDownXml {
			get {
				// Colours are persisted through these string mirrors because the Color properties
				// are marked XmlIgnore.
				return ColorEx.ToString (colorCandleDown);
			}
			set {
				colorCandleDown = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of up ticks
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Candle - up"), Description (""), GridCategory ("04: Colors")]
		public Color ColorCandleUp {
			get {
				// Changes reach brushCandleUp only when OnCreateResources next rebuilds the
				// brushes.
				return colorCandleUp;
			}
			set {
				colorCandleUp = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorCandleUp")]
		public string ColorCandleUpXml {
			get {
				return ColorEx.ToString (colorCandleUp);
			}
			set {
				colorCandleUp = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of neutral ticks
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Candle - neutral"), Description (""), GridCategory ("04: Colors")]
		public Color ColorCandleNeutral {
			get {
				// Also used for penBorderTraded and for unfinished-business markers where bid
				// equals ask.
				return colorCandleNeutral;
			}
			set {
				colorCandleNeutral = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorCandleNeutral")]
		public string ColorCandleNeutralXml {
			get {
				return ColorEx.ToString (colorCandleNeutral);
			}
			set {
				colorCandleNeutral = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of down ticks
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Footprint - down"), Description (""), GridCategory ("04: Colors")]
		public Color ColorFootprintDown {
			get {
				// Shading colour for cells where the bid side dominates.
				return colorFootprintDown;
			}
			set {
				colorFootprintDown = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorFootprintDown")]
		public string ColorFootprintDownXml {
			get {
				return ColorEx.ToString (colorFootprintDown);
			}
			set {
				colorFootprintDown = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of up ticks
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Footprint - up"), Description (""), GridCategory ("04: Colors")]
		public Color ColorFootprintUp {
			get {
				// Shading colour for cells where the ask side dominates.
				return colorFootprintUp;
			}
			set {
				colorFootprintUp = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorFootprintUp")]
		public string ColorFootprintUpXml {
			get {
				return ColorEx.ToString (colorFootprintUp);
			}
			set {
				colorFootprintUp = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: background color of the left panel
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Left panel background"), Description (""), GridCategory ("04: Colors")]
		public Color ColorBackgroundLeft {
			get {
				// DrawLeftPanel picks black or white price text from this colour's average RGB
				// brightness.
				return colorBackgroundLeft;
			}
			set {
				colorBackgroundLeft = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorBackgroundLeft")]
		public string ColorBackgroundLeftXml {
			get {
				return ColorEx.ToString (colorBackgroundLeft);
			}
			set {
				colorBackgroundLeft = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color to draw text
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Text"), Description (""), GridCategory ("04: Colors")]
		public Color ColorText {
			get {
				return colorText;
			}
			set {
				colorText = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorText")]
		public string ColorTextXml {
			get {
				return ColorEx.ToString (colorText);
			}
			set {
				colorText = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color to draw rectangle for the totals pane at the bottom
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Totals panel background"), Description (""), GridCategory ("04: Colors")]
		public Color ColorBackgroundTotals {
			get {
				// Background of the totals panel and of session-letter cells with a negative
				// index. Its brightness also picks the label colour.
				return colorBackgroundTotals;
			}
			set {
				colorBackgroundTotals = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorBackgroundTotals")]
		public string ColorBackgroundTotalsXml {
			get {
				return ColorEx.ToString (colorBackgroundTotals);
			}
			set {
				colorBackgroundTotals = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color to colour gradient by for the volume modes
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Volume color - Graduated & Totals"), Description (""), GridCategory ("04: Colors")]
		public Color ColorVolume {
			get {
				// Shading colour for volume cells, totals volume rows and equal bid/ask cells in
				// HighLowVolume mode.
				return colorVolume;
			}
			set {
				colorVolume = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorVolume")]
		public string ColorVolumeXml {
			get {
				return ColorEx.ToString (colorVolume);
			}
			set {
				colorVolume = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: background color of the bar cells
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("Bars background"), Description (""), GridCategory ("04: Colors")]
		public Color ColorBarBackground {
			get {
				// Fill painted under every tick cell of a bar before its values are shaded.
				return colorBarBackground;
			}
			set {
				colorBarBackground = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("ColorBarBackground")]
		public string ColorBarBackgroundXml {
			get {
				return ColorEx.ToString (colorBarBackground);
			}
			set {
				colorBarBackground = ColorEx.Parse (value);
			}
		}

		#endregion

		#region Action Bar

		/// <summary>
		/// Show action bar
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Show action bar"), Description (""), GridCategory ("05: Action Bar")]
		public bool ActionBarShow {
			get {
				// Read by UpdateLayout to reserve the right margin and by PlotIndicator,
				// DrawActionBar and DrawTotalsPanel.
				return actionBarShow;
			}
			set {
				actionBarShow = value;
			}
		}

		/// <summary>
		/// Setting: action bar mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Action bar default view mode"), Description (""), GridCategory ("05: Action Bar")]
		public EOFCViewMode ActionBarViewMode {
			get {
				return actionBarViewMode;
			}
			set {
				actionBarViewMode = value;
			}
		}

		/// <summary>
		/// Action bar calculation mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Action bar mode"), Description (""), GridCategory ("05: Action Bar")]
		public EOFCActionBarMode ActionBarMode {
			get {
				// Kept in profileSettings. In Continuation mode DrawBar skips the candle on the
				// action bar, and the totals row shows "Cont.".
				return profileSettings.ActionBarMode;
			}
			set {
				profileSettings.ActionBarMode = value;
			}
		}

		/// <summary>
		/// Setting: how many bars back to draw continuation bars
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Continuation bar size"), Description (""), GridCategory ("05: Action Bar")]
		public int ActionBarContinuationBarSize {
			get {
				return profileSettings.ActionBarContinuationBarSize;
			}
			set {
				// Clamped to at least 1.
				profileSettings.ActionBarContinuationBarSize = Math.Max (value, 1);
			}
		}

		/// <summary>
		/// Setting: hide action bar on historical data
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Hide on historical data"), Description (""), GridCategory ("05: Action Bar")]
		public bool ActionBarHideOnHistorical {
			// When set, the action bar is drawn only while the newest bar is on screen.
			// UpdateLayout then reserves space for the wider of a bar or the action bar.
			get { return actionBarHideOnHistorical; }
			set { actionBarHideOnHistorical = value; }
		}

		#endregion

		#region Left Panel

		/// <summary>
		/// Setting: whether to show a left panel with the current price
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Show price"), Description (""), GridCategory ("06: Left Panel")]
		public bool LeftShowPrice {
			get {
				return leftShowPrice;
			}
			set {
				leftShowPrice = value;
			}
		}

		/// <summary>
		/// Setting: show total volume traded in the tick
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Show tick total volume"), Description (""), GridCategory ("06: Left Panel")]
		public bool LeftShowTickTotalVolume {
			get {
				return leftShowTickTotalVolume;
			}
			set {
				leftShowTickTotalVolume = value;
			}
		}

		/// <summary>
		/// Setting: show tick bid/ask values as a histogram
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Show Bid/Ask tick histogram"), Description (""), GridCategory ("06: Left Panel")]
		public bool LeftShowTickHistogram {
			get {
				return leftShowTickHistogram;
			}
			set {
				leftShowTickHistogram = value;
			}
		}

		/// <summary>
		/// Left panel tick histogram mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Tick histogram mode"), Description (""), GridCategory ("06: Left Panel"), XmlIgnore, Browsable (false)]
		public EOFCTickHistogramMode LeftShowTickHistogramMode {
			// Hidden from the property grid and not serialized, so saved settings do not carry it.
			get { return leftTickHistogramMode; }
			set { leftTickHistogramMode = value; }
		}

		/// <summary>
		/// Setting: whether traded at bid should be on left of tick histogram
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Bid values first in histogram"), Description (""), GridCategory ("06: Left Panel")]
		public bool LeftShowHistogramBidFirst {
			// Swaps which side of the BidAsk histogram comes first and which footprint colour each
			// segment uses.
			get { return leftHistogramBidFirst; }
			set { leftHistogramBidFirst = value; }
		}

		#endregion

		#region Totals Panel

		/// <summary>
		/// Setting: whether to show a session letter in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Show session letter"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowSessionLetter {
			get {
				return totalsShowSessionLetter;
			}
			set {
				totalsShowSessionLetter = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the ask total in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Show Ask"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowAsk {
			get {
				return totalsShowAsk;
			}
			set {
				totalsShowAsk = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the bid total in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Show Bid"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowBid {
			get {
				return totalsShowBid;
			}
			set {
				totalsShowBid = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the delta total in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Show delta"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowDelta {
			get {
				return totalsShowDelta;
			}
			set {
				totalsShowDelta = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the maximum delta during the bar in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Show maximum delta"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowMaximumDelta {
			get {
				return totalsShowMaximumDelta;
			}
			set {
				totalsShowMaximumDelta = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the minimum delta during the bar in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("06: Show minimum delta"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowMinimumDelta {
			get {
				return totalsShowMinimumDelta;
			}
			set {
				totalsShowMinimumDelta = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the cumulative delta in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("07: Show cumulative delta"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowCumulativeDelta {
			get {
				return totalsShowCumulativeDelta;
			}
			set {
				totalsShowCumulativeDelta = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the cumulative delta/volume in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("08: Show cumulative delta/volume ratio"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowCumulativeDeltaVolumeRatio {
			get {
				return totalsShowCumulativeDeltaVolumeRatio;
			}
			set {
				totalsShowCumulativeDeltaVolumeRatio = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the volume total in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("09: Show bar volume"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowVolume {
			get {
				return totalsShowVolume;
			}
			set {
				totalsShowVolume = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the cumulative volume in the totals panel
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("10: Show cumulative volume"), Description (""), GridCategory ("07: Totals Panel")]
		public bool TotalsShowCumulativeVolume {
			get {
				return totalsShowCumulativeVolume;
			}
			set {
				totalsShowCumulativeVolume = value;
			}
		}

		#endregion

		#region TPO

		/// <summary>
		/// TPO characters
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: TPO chars"), Description (""), GridCategory ("08: TPO")]
		public string TPOChars {
			get { return tpoChars; }
			set {
				// A null or empty value falls back to the default set, so GetTPOChar never takes a
				// modulo by zero length.
				if (string.IsNullOrEmpty (value) == true) { value = PackGlobals.charsAvailable; }
				tpoChars = value;
			}
		}

		/// <summary>
		/// Setting: TPO length in minutes
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: TPO length (minutes)"), Description (""), GridCategory ("08: TPO")]
		public int TPOLength {
			// Minutes per session letter; GetTPOIndex and DrawBarTotals divide by it.
			get { return profileSettings.LengthTPO; }
			set { profileSettings.LengthTPO = value; }
		}

		#endregion

		#region Value Area

		/// <summary>
		/// Setting: how to calculate the value area
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Calculation mode"), Description (""), GridCategory ("09: Value Area")]
		public EVACalculation VACalculation {
			get {
				return profileSettings.VACalculation;
			}
			set {
				profileSettings.VACalculation = value;
			}
		}

		/// <summary>
		/// Setting: how big the value area should be as a percentage
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: 1st VA size (%)"), Description (""), GridCategory ("09: Value Area")]
		public int VA1Size {
			get {
				return profileSettings.VASize;
			}
			// Clamped to 1..VA2Size-1. With VA2Size 90, a value of 95 becomes 89 and 0 becomes 1.
			// The bound uses the other setting's current value, so the order of assignment
			// matters: setting VA1 to 80 while VA2 is still 70 stores 69.
			set {
				// Must be smaller than VA2 size and greater than zero
				profileSettings.VASize = Math.Min (Math.Max (1, value), VA2Size - 1);
			}
		}

		/// <summary>
		/// Setting: 2nd value area size in percent
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: 2nd VA size (%)"), Description (""), GridCategory ("09: Value Area")]
		public int VA2Size {
			get {
				return profileSettings.VA2Size;
			}
			// Clamped to VA1Size+1..100. With VA1Size 70, a value of 50 becomes 71 and 120 becomes
			// 100.
			set {
				// Must be greater than VA1 size and less than or equal to 100
				profileSettings.VA2Size = Math.Min (Math.Max (VA1Size + 1, value), 100);
			}
		}

		/// <summary>
		/// Setting: how to calculate the value area
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Algorithm"), Description (""), GridCategory ("09: Value Area")]
		public EVAAlgorithm VAAlgorithm {
			get {
				return profileSettings.VAAlgorithm;
			}
			set {
				profileSettings.VAAlgorithm = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the POC line
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Show POC line"), Description (""), GridCategory ("09: Value Area")]
		public bool VAShowPOCLine {
			get {
				return vaShowPOCLine;
			}
			set {
				vaShowPOCLine = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the first VA lines
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("06: Show 1st VA lines"), Description (""), GridCategory ("09: Value Area")]
		public bool VAShowVA1Lines {
			get {
				return vaShowVA1Lines;
			}
			set {
				vaShowVA1Lines = value;
			}
		}

		/// <summary>
		/// Setting: whether to show the second VA lines
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("07: Show 2nd VA lines"), Description (""), GridCategory ("09: Value Area")]
		public bool VAShowVA2Lines {
			get {
				return vaShowVA2Lines;
			}
			set {
				vaShowVA2Lines = value;
			}
		}

		/// <summary>
		/// Setting: color of the POC line
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("08: POC (Point Of Control) color"), Description (""), GridCategory ("09: Value Area")]
		public Color VAColorPOC {
			// DrawValueArea paints the POC band with this colour at alpha 150 over a translucent
			// white base.
			get {
				return vaColorPOC;
			}
			set {
				vaColorPOC = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("VAColorPOC")]
		public string VAColorPOCXml {
			get {
				return ColorEx.ToString (vaColorPOC);
			}
			set {
				vaColorPOC = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of the first VA lines
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("09: 1st VA (Value Area) color"), Description (""), GridCategory ("09: Value Area")]
		public Color VAColorVA1 {
			get {
				return vaColorVA1;
			}
			set {
				vaColorVA1 = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("VAColorVA1")]
		public string VAColorVA1Xml {
			get {
				return ColorEx.ToString (vaColorVA1);
			}
			set {
				vaColorVA1 = ColorEx.Parse (value);
			}
		}

		/// <summary>
		/// Setting: color of the second VA lines
		/// </summary>
		[XmlIgnore]
		[Gui.Design.DisplayNameAttribute ("10: 2nd VA (Value Area) color"), Description (""), GridCategory ("09: Value Area")]
		public Color VAColorVA2 {
			get {
				return vaColorVA2;
			}
			set {
				vaColorVA2 = value;
			}
		}
		[Browsable (false)]
		[XmlElement ("VAColorVA2")]
		public string VAColorVA2Xml {
			get {
				return ColorEx.ToString (vaColorVA2);
			}
			set {
				vaColorVA2 = ColorEx.Parse (value);
			}
		}

		#endregion

		#region Alerts

		/// <summary>
		/// Alert sound when price reaches a new high
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("01: At high"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundHigh {
			get {
				return alertSoundHigh;
			}
			set {
				alertSoundHigh = value;
			}
		}

		/// <summary>
		/// Alert sound when price reaches a new low
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("02: At low"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundLow {
			get {
				return alertSoundLow;
			}
			set {
				alertSoundLow = value;
			}
		}

		/// <summary>
		/// Alert sound when price is inside zero
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("03: Inside zero"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundInsideZero {
			get {
				return alertSoundInsideZero;
			}
			set {
				alertSoundInsideZero = value;
			}
		}

		/// <summary>
		/// Alert sound when Bid=Ask inside
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("04: Inside Bid=Ask"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundInsideSame {
			get {
				return alertSoundInsideSame;
			}
			set {
				alertSoundInsideSame = value;
			}
		}

		/// <summary>
		/// Alert sound when cumulative delta alters
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("05: Cumulative delta"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundCumulativeDelta {
			get {
				return alertSoundCumulativeDelta;
			}
			set {
				alertSoundCumulativeDelta = value;
			}
		}

		/// <summary>
		/// Alert sound when the delta value hits a certain value
		/// </summary>
		[Editor (typeof (Sound_EX_Editor_UI), typeof (System.Drawing.Design.UITypeEditor)), Gui.Design.DisplayNameAttribute ("06: Delta"), Description (""), GridCategory ("10: Alerts")]
		public string AlertSoundDeltaValue {
			get {
				return alertSoundDeltaValue;
			}
			set {
				alertSoundDeltaValue = value;
			}
		}

		/// <summary>
		/// Alert values for delta
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("07: Delta values"), Description (""), GridCategory ("10: Alerts")]
		public string AlertDeltaValues {
			// Returns the raw text; the parsed thresholds live in alertDeltaValues.
			get {
				return alertDeltaValuesText;
			}
			set {
				// The text is stored as typed, and the list is rebuilt from scratch so old
				// thresholds do not linger.
				alertDeltaValuesText = value;

				alertDeltaValues.Clear ();

				// Semicolons, spaces and commas all separate entries. "600, -300;1000" splits into
				// "600", "", "-300" and "1000"; the empty piece fails TryParse and is skipped.
				string[] entries = alertDeltaValuesText.Split (new char[] { ';', ' ', ',' });
				try {
					foreach (string entry in entries) {
						long deltaValue = 0;
						if (long.TryParse (entry, out deltaValue) == true) {
							alertDeltaValues.Add (deltaValue);
						}
					}
				} catch { }

				// Ascending order matters because CheckIndicatorAlerts stops at the first
				// threshold that fires. For example, "1000 600" is stored as [600, 1000].
				alertDeltaValues.Sort ();
			}
		}

		#endregion

		/// <summary>
		/// Rebuilds every GDI object from the current colour properties. Each old pen or brush is
		/// disposed before it is replaced, so repeated calls do not pile up handles.
		/// </summary>
		protected override void OnCreateResources ()
		{
			if (tpoColors == null) {
				tpoColors = new List<Color> ();
			}

			// Thirteen fixed colours; session letters cycle through them by index modulo 13.
			tpoColors.Clear ();
			tpoColors.Add (Color.Black);
			tpoColors.Add (Color.DarkBlue);
			tpoColors.Add (Color.DarkRed);
			tpoColors.Add (Color.DarkGreen);
			tpoColors.Add (Color.Brown);
			tpoColors.Add (Color.DarkGray);
			tpoColors.Add (Color.Green);
			tpoColors.Add (Color.DeepPink);
			tpoColors.Add (Color.Purple);
			tpoColors.Add (Color.Red);
			tpoColors.Add (Color.DarkOliveGreen);
			tpoColors.Add (Color.Blue);
			tpoColors.Add (Color.DarkViolet);

			if (penBorder != null) { penBorder.Dispose (); }
			penBorder = new Pen (Color.Black, 1f);

			if (penBorderTraded != null) { penBorderTraded.Dispose (); }
			// The traded-bar border takes the neutral candle colour.
			penBorderTraded = new Pen (ColorCandleNeutral);

			if (brushWhite != null) { brushWhite.Dispose (); }
			brushWhite = new SolidBrush (Color.White);

			if (brushTotalsBackground != null) { brushTotalsBackground.Dispose (); }
			brushTotalsBackground = new SolidBrush (ColorBackgroundTotals);

			if (brushCandleUp != null) { brushCandleUp.Dispose (); }
			brushCandleUp = new SolidBrush (ColorCandleUp);

			if (brushCandleDown != null) { brushCandleDown.Dispose (); }
			brushCandleDown = new SolidBrush (ColorCandleDown);

			if (brushCandleNeutral != null) { brushCandleNeutral.Dispose (); }
			brushCandleNeutral = new SolidBrush (ColorCandleNeutral);

			if (brushText != null) { brushText.Dispose (); }
			brushText = new SolidBrush (ColorText);

			if (brushCell != null) { brushCell.Dispose (); }
			brushCell = new SolidBrush (Color.White);

			if (brushChartBackground != null) { brushChartBackground.Dispose (); }
			// Reads ChartControl, so the chart control must exist when resources are created.
			brushChartBackground = new SolidBrush (ChartControl.BackColor);

			if (brushBarBackground != null) { brushBarBackground.Dispose (); }
			brushBarBackground = new SolidBrush (ColorBarBackground);
		}

		/// <summary>
		/// Releases what OnCreateResources allocated; the fields keep their references until they
		/// are next recreated.
		/// </summary>
		protected override void OnDisposeResources ()
		{
			if (tpoColors != null) { tpoColors.Clear (); }

			if (penBorder != null) { penBorder.Dispose (); }
			if (penBorderTraded != null) { penBorderTraded.Dispose (); }

			if (brushCandleNeutral != null) { brushCandleNeutral.Dispose (); }
			if (brushCandleDown != null) { brushCandleDown.Dispose (); }
			if (brushCandleUp != null) { brushCandleUp.Dispose (); }
			if (brushTotalsBackground != null) { brushTotalsBackground.Dispose (); }
			if (brushChartBackground != null) { brushChartBackground.Dispose (); }
			if (brushCell != null) { brushCell.Dispose (); }
			if (brushText != null) { brushText.Dispose (); }
			if (brushWhite != null) { brushWhite.Dispose (); }
			if (brushChartBackground != null) { brushChartBackground.Dispose (); }
			if (brushBarBackground != null) { brushBarBackground.Dispose (); }
		}

		/// <summary>
		/// Applies both view modes so the chart spacing and margins match the saved settings. Both
		/// calls return early unless the indicator is on a chart and ready.
		/// </summary>
		protected override void OnActivate ()
		{
			ApplyFootprintViewMode ();
			ApplyActionBarViewMode ();
		}

		protected override void OnDeactivate ()
		{
			// Clears the engine's collected data so it is rebuilt from bar updates after the
			// indicator is reactivated.
			if (orderFlow != null) {
				orderFlow.Reset ();
			}
		}

		/// <summary>
		/// Pixel width a bar needs in each view mode. Bid/Ask modes show two numbers per cell and
		/// get 95 px, Delta gets 52, DeltaPercent 48, and every other mode 68.
		/// </summary>
		private int GetBarWidth (EOFCViewMode viewMode)
		{
			switch (viewMode) {
			case EOFCViewMode.BidAsk:
				return 95;
			case EOFCViewMode.BidAskLadder:
				return 95;
			case EOFCViewMode.BidAskHistogram:
				return 95;
			case EOFCViewMode.Delta:
				return 52;
			case EOFCViewMode.DeltaPercent:
				return 48;
			case EOFCViewMode.GraduatedVolume:
				return 68;
			case EOFCViewMode.DeltaColouredVolume:
				return 68;
			case EOFCViewMode.HighLowVolume:
				return 68;
			case EOFCViewMode.VolumeHistogram:
				return 68;
			default:
				return 68;
			}
		}

		/// <summary>
		/// Applies the footprint mode: the width is written to BarSpaceIntern so each bar slot on
		/// the chart is exactly one footprint wide.
		/// </summary>
		private void ApplyFootprintViewMode ()
		{
			if (isOnChart == false || IsReady () == false) { return; }

			barWidth = GetBarWidth (FootprintViewMode);
			ChartControl.BarSpaceIntern = barWidth;

			if (toolBarItems != null) {
				// Index 1 is the footprint button, because index 0 of toolBarItems is the
				// separator added in InitializeContextMenus.
				toolBarItems [1].Text = Utilities.DescriptionEnumConverter.GetDescription (FootprintViewMode);
			}

			UpdateLayout ();
		}

		/// <summary>
		/// Applies the action bar mode. Only actionBarWidth and the margin change; the spacing of
		/// ordinary bars is untouched.
		/// </summary>
		private void ApplyActionBarViewMode ()
		{
			if (isOnChart == false || IsReady () == false) { return; }

			actionBarWidth = GetBarWidth (ActionBarViewMode);

			if (toolBarItems != null) {
				// Index 2 is the action bar button in the toolBarItems order built by
				// InitializeContextMenus.
				toolBarItems [2].Text = Utilities.DescriptionEnumConverter.GetDescription (ActionBarViewMode);
			}

			UpdateLayout ();
		}

		/// <summary>
		/// Recomputes the left panel width, the right margin and the totals panel height from the
		/// font and the visibility settings, then pushes them into the chart margins.
		/// </summary>
		private void UpdateLayout ()
		{
			if (isOnChart == false || IsReady () == false || FontGlobal == null) { return; }

			SizeF textSize;
			// Width of eight digits plus 5 px padding sizes both the price and volume columns. If
			// "00000000" measures 48 px, each column is 53 px.
			using (Graphics graphics = ChartControl.CreateGraphics ()) { textSize = graphics.MeasureString ("00000000", FontGlobal); }
			leftPriceWidth = (int)(textSize.Width + 5);
			leftVolumeWidth = (int)(textSize.Width + 5);

			leftPanelWidth = 0;
			// Each enabled column adds one extra pixel for its separator line. With 53 px columns
			// and all three shown: 54 + 54 + 131 = 239 px.
			if (LeftShowPrice == true) { leftPanelWidth += leftPriceWidth + 1; }
			if (LeftShowTickTotalVolume == true) { leftPanelWidth += leftVolumeWidth + 1; }
			if (LeftShowTickHistogram == true) { leftPanelWidth += leftHistogramWidth + 1; }

			actionBarMargin = 0;
			if (ActionBarShow == true) {
				// With HideOnHistorical, PlotIndicator may draw an ordinary bar in the action
				// bar's place, so the space must fit the wider of the two. For BidAsk footprints
				// (95) and a Delta action bar (52), the margin is 95 + 2 × 10 = 115.
				int width = (ActionBarHideOnHistorical == true) ? Math.Max (actionBarWidth, barWidth) : actionBarWidth;
				actionBarMargin += width + (2 * actionBarGap);
			}

			int rowHeight;
			// One row is the font height plus 2 px, the same formula DrawTotalsPanel and
			// DrawBarTotals use. The panel height stays in step with the rows they draw only
			// because of this.
			using (Graphics graphics = ChartControl.CreateGraphics ()) { rowHeight = (int)FontGlobal.GetHeight (graphics) + 2; }
			totalsPanelHeight = 0;
			if (TotalsShowAsk == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowBid == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowCumulativeDelta == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowCumulativeDeltaVolumeRatio == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowCumulativeVolume == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowDelta == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowMaximumDelta == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowMinimumDelta == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowSessionLetter == true) { totalsPanelHeight += rowHeight; }
			if (TotalsShowVolume == true) { totalsPanelHeight += rowHeight; }

			// Bars start right of the left panel. The right margin is whatever space the chart
			// already leaves beyond its canvas and panel margins, plus the action bar space.
			ChartControl.BarMarginLeft = leftPanelWidth;
			ChartControl.BarMarginRight = ChartControl.Width - ChartControl.CanvasRight - ChartControl.ChartPanel.Margin.Horizontal + actionBarMargin;
			maxTickHeight = FontGlobal.GetHeight () + 2f;
			// The totals panel height is handed to the base class as its bottom text height, and
			// no top text area is reserved.
			bottomTextHeight = totalsPanelHeight;
			topTextHeight = 0;
			ChartControl.Refresh ();
		}

		/// <summary>
		/// Builds three drop-down menus, each shared by a toolbar button and a context-menu item,
		/// so both entry points show and change the same settings.
		/// </summary>
		protected override void InitializeContextMenus ()
		{
			contextMenuItems = null;
			toolBarItems = null;

			// Tool strip buttons
			ToolStripDropDownButton buttonFootprint = new ToolStripDropDownButton ();
			ToolStripDropDownButton buttonActionBar = new ToolStripDropDownButton ();
			ToolStripDropDownButton buttonShow = new ToolStripDropDownButton ();

			// Context menu items
			ToolStripMenuItem menuItemFootprint = new ToolStripMenuItem ();
			ToolStripMenuItem menuItemActionBar = new ToolStripMenuItem ();
			ToolStripMenuItem menuItemShow = new ToolStripMenuItem ();

			// Drop down menus shared by buttons and menu items
			ContextMenuStrip menuFootprint = new ContextMenuStrip ();
			ContextMenuStrip menuActionBar = new ContextMenuStrip ();
			ContextMenuStrip menuShow = new ContextMenuStrip ();

			// Opening handlers refresh checks and radio marks from the current properties each
			// time a menu opens.
			menuFootprint.Opening += new CancelEventHandler (FootprintMenuOpening);
			menuActionBar.Opening += new CancelEventHandler (ActionBarMenuOpening);
			menuShow.Opening += new CancelEventHandler (VisibilityMenuOpening);

			// The last argument of each entry is its tag. Tags 0..23 must match the case numbers
			// in VisibilityMenuClick and the array order in VisibilityMenuOpening.
			MenuEntry[] visibilityItems = new MenuEntry[] {
				new MenuEntry ("", "Totals: Session Letter", "", 0),
				new MenuEntry ("", "Totals: Ask", "", 1),
				new MenuEntry ("", "Totals: Bid", "", 2),
				new MenuEntry ("", "Totals: Delta", "", 3),
				new MenuEntry ("", "Totals: Max Delta", "", 4),
				new MenuEntry ("", "Totals: Min Delta", "", 5),
				new MenuEntry ("", "Totals: Cum. Delta", "", 6),
				new MenuEntry ("", "Totals: Cum. Delta/Volume", "", 7),
				new MenuEntry ("", "Totals: Volume", "", 8),
				new MenuEntry ("", "Totals: Cum. Volume", "", 9),
				new MenuEntry ("", "Left: Price", "", 10),
				new MenuEntry ("", "Left: Total Volume", "", 11),
				new MenuEntry ("", "Left: Bid/Ask Histogram", "", 12),
				new MenuEntry ("", "Left: Bid In Histogram First", "", 13),
				new MenuEntry ("", "Action Bar", "", 14),
				new MenuEntry ("", "Action Bar: Hide On Historical Data", "", 15),
				new MenuEntry ("", "Candle Bars", "", 16),
				new MenuEntry ("", "Grid Lines", "", 17),
				new MenuEntry ("", "Unfinished Business", "", 18),
				new MenuEntry ("", "Zero Bid/Ask Inside Bar", "", 19),
				new MenuEntry ("", "Bid=Ask Inside Bar", "", 20),
				new MenuEntry ("", "Point Of Control Line", "", 21),
				new MenuEntry ("", "1st Value Area Lines", "", 22),
				new MenuEntry ("", "2nd Value Area Lines", "", 23)
			};
			// One entry per EOFCViewMode value. The radio handlers cast the selected index
			// straight back to EOFCViewMode, and the opening handlers pass (int) of the current
			// mode.
			MenuEntry[] viewModeItems = CreateMenuItems (typeof (EOFCViewMode));

			// The two view-mode menus share the same entry array but have different click
			// handlers. Only the visibility menu passes true in the last argument.
			AddMenuItems (viewModeItems, menuFootprint, new EventHandler (FootprintViewModeClick), false);
			AddMenuItems (viewModeItems, menuActionBar, new EventHandler (ActionBarViewModeClick), false);
			AddMenuItems (visibilityItems, menuShow, new EventHandler (VisibilityMenuClick), true);

			buttonFootprint.Text = "Footprint";
			buttonFootprint.ToolTipText = "Footprint view mode";
			buttonFootprint.DropDown = menuFootprint;

			buttonActionBar.Text = "Action Bar";
			buttonActionBar.ToolTipText = "Action Bar view mode";
			buttonActionBar.DropDown = menuActionBar;

			buttonShow.Text = "Show";
			buttonShow.ToolTipText = "Visibility settings";
			buttonShow.DropDown = menuShow;

			menuItemFootprint.Text = "Footprint View Mode";
			menuItemFootprint.ToolTipText = "Footprint view mode";
			menuItemFootprint.DropDown = menuFootprint;

			menuItemActionBar.Text = "Action Bar View Mode";
			menuItemActionBar.ToolTipText = "Action Bar view mode";
			menuItemActionBar.DropDown = menuActionBar;

			menuItemShow.Text = "Show";
			menuItemShow.ToolTipText = "Visibility settings";
			menuItemShow.DropDown = menuShow;

			contextMenuItems = new ToolStripItem[] {
				new ToolStripSeparator (),
				menuItemShow,
				menuItemActionBar,
				menuItemFootprint
			};

			// Order matters: ApplyFootprintViewMode and ApplyActionBarViewMode set the text of
			// items 1 and 2.
			toolBarItems = new ToolStripItem[] {
				new ToolStripSeparator (),
				buttonFootprint,
				buttonActionBar,
				buttonShow
			};
		}

		/// <summary>
		/// Replays tick unit bars into indicator bar barIndex, starting at the unitBarIndex cursor
		/// and stopping where this bar's period says it ends. A trade that belongs to a later bar
		/// is left unconsumed for the next call. It needs tick unit data and does nothing when
		/// historical loading is off.
		/// </summary>
		protected void LoadHistoricalBar (int barIndex)
		{
			if (barsData == null || barsData.UnitBars == null || barsData.UnitBars.Count == 0) { return; }

			if (barIndex < 0 || barIndex >= barsData.IndicatorBars.Count) { return; }

			if (barsData.UnitBars.Period.Id != PeriodType.Tick) { return; }

			if (LoadHistoricalData == false) { return; }

			IBar bar = barsData.IndicatorBars.Get (barIndex);
			if (bar == null) { return; }

			// All times are compared in UTC so that bar and trade times line up.
			DateTime barTime = bar.Time.ToUniversalTime ();

			// Brick bounds used only for Renko bars; elsewhere they stay at the open.
			double renkoLow = bar.Open;
			double renkoHigh = bar.Open;

			// When true, the current unit trade is entered once with volume 1 without advancing
			// the cursor, then entered again with its full volume on the next pass.
			bool repeatTrade = false;

			// Volume and range bars need no setup here; their end is found trade by trade in the
			// loop.
			if (barsData.IndicatorBars.Period.Id != PeriodType.Volume && barsData.IndicatorBars.Period.Id != PeriodType.Range) {
				if (barsData.IndicatorBars.Period.Id == PeriodType.Renko) {
					if (barIndex == 0) {
						// The first brick allows Period.Value ticks either way from the open. With
						// a value of 4 and tick size 0.25, a bar opening at 100 spans 99 to 101.
						renkoLow = bar.Open - (barsData.IndicatorBars.Period.Value * barsData.TickSize);
						renkoHigh = bar.Open + (barsData.IndicatorBars.Period.Value * barsData.TickSize);
					} else {
						IBar previousBar = barsData.IndicatorBars.Get (barIndex - 1);

						if (previousBar.Open < previousBar.Close) {
							renkoLow = previousBar.Low - (barsData.IndicatorBars.Period.Value * barsData.TickSize);
							renkoHigh = previousBar.High + (barsData.IndicatorBars.Period.Value * barsData.TickSize);
						} else {
							renkoLow = previousBar.Low - (barsData.IndicatorBars.Period.Value * barsData.TickSize);
							renkoHigh = previousBar.High + (barsData.IndicatorBars.Period.Value * barsData.TickSize);
						}

						repeatTrade = true;
					}
				} else if (barsData.IndicatorBars.Period.Id == PeriodType.Tick) {
					// A tick bar takes exactly Period.Value unit trades.
					remainingTicks = barsData.IndicatorBars.Period.Value;
				} else if (unitBarIndex == 0) {
					// Time-based bars check the first unit trade only when the cursor is at the
					// very start of the unit data.
					DateTime firstTradeTime = barsData.UnitBars.Get (unitBarIndex).Time.ToUniversalTime ();
					// The first available trade is not earlier than this bar's timestamp, so it
					// belongs to a later bar and this bar stays empty.
					if (firstTradeTime >= barTime) {
						return;
					}
					// The first trade predates the end of the previous bar, and this bar is not
					// filled.
					if (barIndex > 0 && firstTradeTime < barsData.IndicatorBars.GetTimeEnd (barIndex - 1).ToUniversalTime ()) {
						return;
					}
				}
			}

			// Each pass enters one unit trade, or a part of it, into the bar. The exits below
			// decide whether the cursor moves on.
			while (unitBarIndex < barsData.UnitBars.Count)
			{
				IBar unitBar = barsData.UnitBars.Get (unitBarIndex);
				if (unitBar == null) { break; }

				DateTime tradeTime = unitBar.Time.ToUniversalTime ();
				// A unit bar's close is the trade price and its volume is the trade size.
				double tradePrice = barsData.UnitBars.GetClose (unitBarIndex);
				long unitVolume = barsData.UnitBars.GetVolume (unitBarIndex);
				long tradeVolume = unitVolume;

				bool lastTradeOfBar = false;

				if (repeatTrade == true) {
					tradeVolume = 1L;
				}

				// a tick or volume bar ends at its last trade: a later trade (a new session's) is left for a later bar
				if ((barsData.IndicatorBars.Period.Id == PeriodType.Tick || barsData.IndicatorBars.Period.Id == PeriodType.Volume) && tradeTime > barTime) {
					break;
				}

				// A volume bar takes only what fits. With a period of 1000, barVolume 900 and a
				// 250-lot trade, 100 is entered now and 150 is carried. On the next call the 150
				// is entered first, capped at one full period: a 2500 carry fills 1000 per bar.
				if (barsData.IndicatorBars.Period.Id == PeriodType.Volume) {
					if (carriedVolume > 0) {
						tradeVolume = Math.Min (carriedVolume, barsData.IndicatorBars.Period.Value);
						carriedVolume -= tradeVolume;
					} else {
						if (barVolume + unitVolume >= barsData.IndicatorBars.Period.Value) {
							tradeVolume = barsData.IndicatorBars.Period.Value - barVolume;
						}
						carriedVolume = unitVolume - tradeVolume;
					}
				} else if (barsData.IndicatorBars.Period.Id == PeriodType.Range) {
					// The first trade outside the range bar's low–high ends the bar and stays for
					// the next one.
					if (tradePrice < bar.Low || tradePrice > bar.High) {
						break;
					}
				} else if (barsData.IndicatorBars.Period.Id == PeriodType.Renko) {
					// A trade at or beyond a brick bound is included, then ends the bar once the
					// cursor has moved past it.
					if (tradePrice <= renkoLow || tradePrice >= renkoHigh) {
						lastTradeOfBar = true;
					}
				} else if (barsData.IndicatorBars.Period.Id == PeriodType.Tick) {
					// Post-decrement lets exactly the starting count of trades through before the
					// bar is closed.
					if (remainingTicks-- == 0) {
						break;
					}
				} else if (tradeTime >= barTime) {
					break;
				}

				// Historical trades have no quote data, so bid and ask are passed as 0.0. The last
				// argument is true here and false for live trades in OnUpdate.
				AddTrade (barIndex, tradeTime, bar.Open, bar.Close, bar.Low, bar.High, tradePrice, 0.0, 0.0, tradeVolume, firstTradeOfBar, firstTradeOfSession, true);

				firstTradeOfSession = false;
				firstTradeOfBar = false;
				barVolume += tradeVolume;
				lastProcessedTime = tradeTime;
				sessionTradeCount++;

				// Leftover volume means the bar is full. The cursor is not advanced, so the same
				// unit trade supplies the carried part to the next bar.
				if (carriedVolume > 0) {
					break;
				}

				// The volume-1 pass of a repeated trade keeps the cursor in place so the full
				// trade is entered next.
				if (repeatTrade == true) {
					repeatTrade = false;
				} else {
					unitBarIndex++;
					if (lastTradeOfBar == true) {
						break;
					}
				}
			}
		}

		/// <summary>
		/// Swaps the panel backgrounds to suit the skin. brushTotalsBackground picks up the new
		/// colour only when OnCreateResources runs again.
		/// </summary>
		protected override void OnSkinChanged ()
		{
			if (UsedSkin == EUsedSkin.DarkSkin) {
				ColorBackgroundLeft = Color.DimGray;
				ColorBackgroundTotals = Color.DarkGray;
			} else if (UsedSkin == EUsedSkin.LightSkin) {
				ColorBackgroundLeft = Color.White;
				ColorBackgroundTotals = Color.LightBlue;
			}
		}

		/// <summary>
		/// Reset the alerts and raise new ones for delta values, cumulative delta, unfinished business and inside bars
		/// </summary>
		protected override void CheckIndicatorAlerts ()
		{
			// Every alert id is reset before being re-evaluated, so each condition can fire again
			// on this pass.
			ResetAlert (instanceId + "_Alert_CD_Reverse");
			ResetAlert (instanceId + "_Alert_CD_Order");
			ResetAlert (instanceId + "_Alert_OrderLow");
			ResetAlert (instanceId + "_Alert_OrderHigh");
			ResetAlert (instanceId + "_Alert_DeltaValue");
			ResetAlert (instanceId + "_Alert_InsideZero");
			ResetAlert (instanceId + "_Alert_InsideSame");

			// Alerts need a session; outside one, nothing is checked.
			OrderFlowSession profile = orderFlow.GetSession (CurrentBar);
			if (profile == null) { return; }

			try {
				OrderFlowProfile barData = orderFlow.GetBar (CurrentBar);
				if (barData == null) { return; }

				// Bar delta is ask volume minus bid volume (index 1 minus index 0), the same
				// convention DrawBar uses per price.
				long delta = barData.Volume [1] - barData.Volume [0];

				// Send notification when delta value is reached downwards, or is greater than value specified
				foreach (long value in alertDeltaValues) {
					// A threshold fires only when it is crossed. A value at or below 0 fires when
					// delta drops under it from at or above it; a value at or above 0 fires when
					// delta rises over it. With [-300, 600], lastDelta 550 and delta 620, the 600
					// alert fires as "greater". The break keeps it to one alert per check.
					if ((value <= 0 && delta < value && lastDelta >= value) || (value >= 0 && delta > value && lastDelta <= value)) {
						Alert (instanceId + "_Alert_DeltaValue", Priority.Medium,
							string.Format ("{0}Delta is {3} than {1} ({2})",
								string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ",
								value, delta, delta < value ? "lower" : "greater"),
							AlertSoundDeltaValue, 0, Color.Gold, Color.Black);
						break;
					}
				}

				// lastDelta is 0 at the start of each bar, so a bar whose first delta is already
				// 700 still fires for 600.
				lastDelta = delta;
			} catch { }

			// On the first tick of a new bar, the bar just completed is checked, provided it
			// belongs to the current session.
			if (FirstTickOfBar == true && CurrentBar > profile.FirstBar) {
				try {
					// Comparing two cumulative values needs two completed bars in the session.
					// CumulativeByBar[i][0] is cumulative delta.
					if (CurrentBar > profile.FirstBar + 1) {
						long cumulativeDelta = profile.CumulativeByBar [CurrentBar - 1] [0];
						long previousCumulativeDelta = profile.CumulativeByBar [CurrentBar - 2] [0];

						long absoluteDelta = Math.Abs (cumulativeDelta);
						int digits = absoluteDelta.ToString ().Length;
						long absolutePreviousDelta = Math.Abs (previousCumulativeDelta);
						int previousDigits = absolutePreviousDelta.ToString ().Length;

						// A sign change counts zero as non-negative: -40 to 15 and -1 to 0 both
						// reverse.
						if ((cumulativeDelta >= 0 && previousCumulativeDelta < 0) || (cumulativeDelta < 0 && previousCumulativeDelta >= 0)) {
							Alert (instanceId + "_Alert_CD_Reverse", Priority.Medium,
								string.Format ("{0}Cumulative delta reversed value from {1} to {2}", string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ", previousCumulativeDelta, cumulativeDelta),
								AlertSoundCumulativeDelta, 0, Color.Yellow, Color.Black);
						} else if (digits != previousDigits) {
							Alert (instanceId + "_Alert_CD_Order", Priority.Medium,
								string.Format ("{0}Cumulative delta order {1} from {2} to {3}", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] "),
									digits > previousDigits ? "increased" : "decreased",
									Math.Abs (previousCumulativeDelta).ToString ().Length, Math.Abs (cumulativeDelta).ToString ().Length),
								AlertSoundCumulativeDelta, 0, Color.Yellow, Color.Black);
						}
					}

					OrderFlowProfile previousBar = orderFlow.GetBar (CurrentBar - 1);
					if (previousBar == null) { return; }

					// Unfinished business means both bid and ask traded at the previous bar's
					// extreme price. Low[1] is the completed bar's low.
					if (previousBar.PriceLevels [Low [1]] [0] > 0 && previousBar.PriceLevels [Low [1]] [1] > 0) {
						Alert (instanceId + "_Alert_OrderLow", Priority.Medium,
							string.Format ("{0}Unfinished business at low", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ")),
							AlertSoundLow, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
					}

					if (previousBar.PriceLevels [High [1]] [0] > 0 && previousBar.PriceLevels [High [1]] [1] > 0) {
						Alert (instanceId + "_Alert_OrderHigh", Priority.Medium,
							string.Format ("{0}Unfinished business at high", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ")),
							AlertSoundHigh, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
					}

					// Each inside condition alerts at most once per bar. Zero bid and zero ask
					// share the same InsideZero alert id.
					bool zeroBidAlerted = false;
					bool zeroAskAlerted = false;
					bool sameBidAskAlerted = false;

					foreach (double price in previousBar.PriceLevels.Keys) {
						// Only prices strictly between the bar's low and high count as inside
						// levels.
						if (barsData.Compare (price, Low [1]) != 0 && barsData.Compare (price, High [1]) != 0) {
							if (previousBar.PriceLevels [price] [0] == 0 && !zeroBidAlerted) {
								Alert (instanceId + "_Alert_InsideZero", Priority.Medium,
									string.Format ("{0}Zero Bid inside bar", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ")),
									AlertSoundInsideZero, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
								zeroBidAlerted = true;
							}

							if (previousBar.PriceLevels [price] [1] == 0 && !zeroAskAlerted) {
								Alert (instanceId + "_Alert_InsideZero", Priority.Medium,
									string.Format ("{0}Zero Ask inside bar", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ")),
									AlertSoundInsideZero, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
								zeroAskAlerted = true;
							}

							if (previousBar.PriceLevels [price] [0] == previousBar.PriceLevels [price] [1] && !sameBidAskAlerted) {
								Alert (instanceId + "_Alert_InsideSame", Priority.Medium,
									string.Format ("{0}Bid=Ask inside bar", (string.IsNullOrEmpty (chartLabelText) ? "" : "[" + chartLabelText + "] ")),
									AlertSoundInsideSame, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);

								sameBidAskAlerted = true;
							}
						}
					}
				} catch { }
			}
		}

		protected override void OnInitialize ()
		{
		}

		/// <summary>
		/// Creates the order flow data when the indicator starts.
		/// </summary>
		protected override bool InitializeIndicatorData ()
		{
			// Create the order flow data object
			if (orderFlow == null) {
				// Created once and kept across re-initialisation; the final true is passed through
				// as given.
				orderFlow = new OrderFlowEngine (
					profileSettings,
					barsData,
					sessionData,
					true
					);
			}

			// Variables to hold cumulative/minimum/maximum values
			lastDelta = 0L;

			// Counters are reset so a restart does not carry state from an earlier run.
			tradeIndex = -1;

			barVolume = 0L;
			firstTradeOfBar = true;
			firstTradeOfSession = true;

			return true;
		}

		/// <summary>
		/// An implementation of onBarUpdate()
		/// </summary>
		protected override void OnUpdate ()
		{
			// Called for each bar update. Before data initialisation there is no engine to feed.
			if (orderFlow == null) { return; }

			DateTime barTime = Time [0].ToUniversalTime ();

			DateTime sessionBegin = DateTime.MinValue;
			DateTime sessionEnd = DateTime.MinValue;
			// inSession also decides whether this update enters any trade. The session begin and
			// end values are not used further here.
			bool inSession = sessionData.GetSessionBeginEnd (barTime, out sessionBegin, out sessionEnd, true);

			// lastProcessedBar is behind on the first update of a new bar, so the per-bar state is
			// reset. This happens even for bars outside the session.
			if (CurrentBar > lastProcessedBar) {
				// A new session clears the session counters and any volume carried from the
				// previous session.
				if (sessionData.IsNewSession) {
					sessionTradeCount = 0;
					firstTradeOfSession = true;
					carriedVolume = 0;
				}

				barVolume = 0;
				firstTradeOfBar = true;

				lastDelta = 0;
			}

			lastProcessedBar = CurrentBar;

			if (inSession == false) { return; }

			// Historical bars are filled from tick unit data in one go, and no live trade is
			// entered.
			if (profileSettings.HistoricalData) {
				LoadHistoricalBar (CurrentBar);
				return;
			}

			// Only enter every tick when more processing is required
			if (waitingForNewBar == true && FirstTickOfBar == false) {
				// Skips intermediate ticks while waiting for a new bar.
				return;
			}

			// Enter trade into the order flow
			if (lastPrice != 0 && lastPrice >= Low [0] && lastPrice <= High [0]) {
				// Skip trades older than the last processed one
				if (lastTradeTime < lastProcessedTime) {
					// Trades earlier than the last one entered are dropped, so out-of-order data
					// cannot go into a bar twice.
					return;
				}

				// Same split as in LoadHistoricalBar, but tested with > rather than >=. With a
				// period of 1000, barVolume 900 and a trade of 100, the whole 100 is entered; a
				// trade of 250 enters 100 and carries 150. While volume is carried, the carried
				// amount is entered in place of this trade's size.
				long tradeVolume = lastVolume;
				if (barsData.IndicatorBars.Period.Id == PeriodType.Volume) {
					if (carriedVolume > 0) {
						tradeVolume = Math.Min (carriedVolume, barsData.IndicatorBars.Period.Value);
						carriedVolume -= tradeVolume;
					} else {
						if ((barVolume + lastVolume) > barsData.IndicatorBars.Period.Value) {
							tradeVolume = barsData.IndicatorBars.Period.Value - barVolume;
						}
						carriedVolume = lastVolume - tradeVolume;
					}
				}

				// Live trades carry the latest bid and ask so the engine has quote data for this
				// trade.
				AddTrade (CurrentBar, lastTradeTime, Open [0], Close [0], Low [0], High [0], lastPrice, lastBid, lastAsk, tradeVolume, firstTradeOfBar, firstTradeOfSession, false);

				firstTradeOfSession = false;
				firstTradeOfBar = false;

				barVolume += tradeVolume;
				lastProcessedTime = lastTradeTime;
				tradeIndex++;
				sessionTradeCount++;
			}
		}

		protected override void OnTerminate ()
		{
			// Drops all collected order flow when the indicator is removed.
			if (orderFlow != null) {
				orderFlow.Reset ();
			}
		}

		/// <summary>
		/// Called when new trade data is arrived to be added to the orderflow
		/// </summary>
		protected override void OnTradeAdded (ProfileBar trade)
		{
			// Filtered trades are kept with volume 0, not dropped, so the engine still receives
			// them.
			if (trade == null) { return; }

			// Filter out anything that the trade filter mode has set to be removed
			if ((TradeFilterMode == ETradeFilterMode.OnlyLargerThan && trade.Volume <= TradeFilterSize)
				|| (TradeFilterMode == ETradeFilterMode.OnlySmallerThan && trade.Volume >= TradeFilterSize)) {
				// With OnlyLargerThan and size 10, a 10-lot is zeroed and an 11-lot kept. With
				// OnlySmallerThan and size 10, a 10-lot is zeroed and a 9-lot kept.
				trade.Volume = 0;
			}

			orderFlow.AddTrade (trade);
		}

		/// <summary>
		/// Record market data
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMarketData (NinjaTrader.Data.MarketDataEventArgs e)
		{
			// Only caches quotes and the last trade. OnUpdate enters that trade into the order
			// flow on its next call.
			if (IsReady () && LUGEWM && initializationFinished) {

				if (e.MarketDataType == MarketDataType.Ask) {
					lastAsk = e.Price;
				} else if (e.MarketDataType == MarketDataType.Bid) {
					lastBid = e.Price;
				} else if (e.MarketDataType == MarketDataType.Last) {
					lastTradeTime = e.Time.ToUniversalTime ();
					lastPrice = e.Price;
					lastVolume = e.Volume;
				}
			}
		}

		/// <summary>
		/// Session-letter index of a bar: whole minutes since one minute after the session start,
		/// divided by TPOLength and truncated. With a 09:30 start and 30-minute letters, a 10:15
		/// bar gives 44 / 30 → 1. It returns -1 when the bar has no session.
		/// </summary>
		private int GetTPOIndex (int barIndex)
		{
			OrderFlowSession profile = orderFlow.GetSession (barIndex);
			if (profile == null) { return -1; }

			DateTime barTime = barsData.IndicatorBars.GetTime (barIndex).ToUniversalTime ();

			TimeSpan timeSpan = barTime - profile.StartTime.AddMinutes (1.0);

			return (int)((double)(int)timeSpan.TotalMinutes / TPOLength);
		}

		private string GetTPOChar (int tpoIndex)
		{
			// A negative index means no session; an empty string leaves the cell blank.
			if (tpoIndex < 0) { return string.Empty; }

			// Wraps around the character set: with "ABC", index 4 gives "B".
			return TPOChars.Substring (tpoIndex % TPOChars.Length, 1);
		}

		private Color GetTPOColor (int tpoIndex)
		{
			// No session yields the totals background colour, so the cell blends in.
			if (tpoIndex < 0) { return ColorBackgroundTotals; }

			return tpoColors [tpoIndex % tpoColors.Count];
		}

		/// <summary>
		/// Turns a value/maximum ratio into the colour's alpha. A zero value or maximum gives
		/// opaque white. 50 of 100 gives 45 + 87 = 132. Ratios above 1 clamp to 220, and negative
		/// ratios can drop as low as 0.
		/// </summary>
		private Color GetShadedColor (long value, long maximum, Color color)
		{
			if (value == 0 || maximum == 0) {
				return Color.White;
			}

			int alpha = OpacityMin + (int)(175.0 * (value / (double)maximum));

			alpha = Math.Max (Math.Min (alpha, OpacityMax), 0);

			return Color.FromArgb (alpha, color);
		}

		/// <summary>
		/// Paints one frame. Drawing starts one bar before the first painted bar so the partly
		/// visible bar at the left edge is filled. The order matters: the grid lies under the bars,
		/// and the left and totals panels are painted last to cover whatever is beneath them.
		/// </summary>
		public override void PlotIndicator (System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, double minPrice, double maxPrice)
		{
			if (isOnChart == false) { return; }
			if (InHitTest == true) { return; }

			// Calculate the bar to start drawing at
			firstDrawBar = Math.Max (firstPaintedBarIndex - 1, 0);

			// Calculate the bar to stop drawing at
			lastDrawBar = lastPaintedBarIndex;
			// When the action bar is hidden because the view is scrolled back, one more ordinary
			// bar is drawn into the space reserved for it.
			if (ActionBarShow == true && ActionBarHideOnHistorical == true && lastPaintedBarIndex < Count - 1) {
				lastDrawBar += 1;
			}

			DrawVerticalGridLines ();
			DrawHorizontalGridLines ();
			DrawBars ();
			DrawActionBar ();
			DrawLinesWithText (chartGraphics, chartBounds);
			DrawLeftPanel ();
			DrawTotalsPanel ();
		}

		private void DrawVerticalGridLines ()
		{
			if (isOnChart == false) { return; }

			if (DrawGridLines == false) { return; }
			if (PenGridLine == null) { return; }

			for (int i = lastDrawBar; i >= firstDrawBar; i--) {
				// Lines fall on each bar's right edge, half a bar space right of its centre.
				int x = (int)(GetXByBarIndex (i) + (ChartControl.BarSpaceIntern * 0.5));

				chartGraphics.DrawLine (PenGridLine, x, chartBounds.Bottom, x, chartBounds.Top);
			}
		}

		private void DrawHorizontalGridLines ()
		{
			if (isOnChart == false) { return; }

			if (DrawGridLines == false) { return; }
			if (PenGridLine == null) { return; }

			// Lines start half a tick above the rounded top price so they fall between tick rows.
			// With tick size 0.25 and a top of 100.1, they run at 100.125, 99.875 and so on.
			double startPrice = Instrument.MasterInstrument.Round2TickSize (chartMaxPrice) + (TickSize * 0.5);

			for (double price = startPrice; price > chartMinPrice; price -= TickSize) {
				int y = GetYByValue (price);

				chartGraphics.DrawLine (PenGridLine, chartBounds.Left, y, chartBounds.Right, y);
			}
		}


		/// <summary>
		/// Draws one bar, either a chart bar or the action bar (barIndex below 0). It is called
		/// twice per bar: with drawText false it paints backgrounds, the candle and shaded cells;
		/// with true it paints text, highlights and markers. Value-area bands are painted in
		/// between. The action bar's data must be a PriceBarProfile to supply OHLC.
		/// </summary>
		private void DrawBar (OrderFlowSession profile, OrderFlowProfile barData, int barIndex, int left, int right, bool drawText)
		{
			if (isOnChart == false) { return; }

			if (left > right) { return; }

			// Insets highlight boxes so a thick pen stays inside its cell: a 2 px pen insets by 1
			// px.
			int penOffset = (int)(PenHighestCell.Width - 1f);

			System.Drawing.RectangleF cell;

			double open = 0.0;
			double close = 0.0;
			double low = 0.0;
			double high = 0.0;
			bool isActionBar = false;

			if (barIndex < 0) {
				uzLbxZ.PriceBarProfile actionBar = barData as uzLbxZ.PriceBarProfile;
				if (actionBar == null) { return; }

				open = actionBar.Open;
				close = actionBar.Close;
				low = actionBar.Low;
				high = actionBar.High;
				isActionBar = true;
			} else {
				if (barIndex < 0 || barIndex >= Bars.Count) { return; }

				NinjaTrader.Data.IBar bar = Bars.Get (barIndex);
				if (bar == null) { return; }

				open = bar.Open;
				close = bar.Close;
				low = bar.Low;
				high = bar.High;
			}

			int cellLeft = left + 1;

			if (!drawText) {
				// The candle sits at the left of the bar. The action bar shows none in
				// Continuation mode.
				if (DrawCandleBars == true && (!isActionBar || ActionBarMode != EOFCActionBarMode.Continuation)) {
					SolidBrush candleBrush = brushCandleNeutral;
					double candleBottom = open;
					double candleTop = close;
					if (open > close) {
						candleBrush = brushCandleDown;
						candleTop = open;
						candleBottom = close;
					} else if (open < close) {
						candleBrush = brushCandleUp;
						candleTop = close;
						candleBottom = open;
					}

					// The body spans open to close, widened by half a tick to cover whole cells
					// and inset 1 px at top and bottom.
					int candleTopY = GetYByValue (candleTop + (TickSize * 0.5)) + 1;
					int candleBottomY = GetYByValue (candleBottom - (TickSize * 0.5)) - 1;

					chartGraphics.FillRectangle (candleBrush, left + 1, candleTopY, candleWidth, candleBottomY - candleTopY + 1);

					cellLeft += candleWidth + 1;
				}
			} else {
				// Leave room for the candle bar
				if (DrawCandleBars == true) {
					// The text pass reserves the same candle width so the text lines up with the
					// cells painted in the first pass.
					cellLeft += candleWidth + 1;
				}
			}

			// The outline extends half a tick beyond the high and low so the extreme rows are
			// enclosed.
			int barTop = GetYByValue (high + (TickSize * 0.5));
			int barBottom = GetYByValue (low - (TickSize * 0.5));
			int cellWidth = right - cellLeft;

			// Split point for the Bid/Ask ladder and anchor for the Bid=Ask arrow.
			int middle = (int)Math.Floor (((double)cellLeft + right) / 2.0);

			Pen pen = barData != null && (barData.Volume [1] + barData.Volume [0]) > 0L ? penBorderTraded : penBorder;

			if (!drawText) {
				// Each step is rounded so floating-point drift neither skips nor adds a price
				// level. The bound of high plus half a tick keeps the high itself in the loop.
				for (double price = low; price < barsData.Round (high + 0.5 * TickSize); price = barsData.Round (price + TickSize)) {
					int priceTop = GetYByValue (price + (TickSize * 0.5));
					int priceBottom = GetYByValue (price - (TickSize * 0.5));
					int priceHeight = priceBottom - priceTop - 1;

					cell = new RectangleF (cellLeft, priceTop + 1, cellWidth, priceHeight);
					chartGraphics.FillRectangle (brushBarBackground, cell);
				}

				chartGraphics.DrawRectangle (pen, cellLeft - 1, barTop, right - cellLeft + 1, barBottom - barTop);

				// The ladder gets a vertical divider between its bid and ask halves.
				if (!isActionBar && FootprintViewMode == EOFCViewMode.BidAskLadder || isActionBar && ActionBarViewMode == EOFCViewMode.BidAskLadder) {
					chartGraphics.DrawLine (pen, middle, barTop, middle, barBottom);
				}
			}

			if (FontGlobal == null) { return; }

			if (!isActionBar && profile == null) { return; }

			if (barData == null) { return; }

			if (barData.PriceLevels == null) { return; }

			if (barData.PriceLevels.Count == 0) { return; }

			string separator = "x";
			SizeF separatorSize = chartGraphics.MeasureString (separator, FontGlobal);

			long bid = 0L;
			long ask = 0L;
			long delta = 0L;
			long volume = 0L;
			long maximum = 0L;

			bool fillCell = true;
			bool drawValue = true;
			bool highlight = false;

			string text = "0";

			// Markers are left off the action bar and off the bar still being built
			// (lastProcessedBar), whose extremes can still change.
			bool showUnfinished = DrawUnfinishedBusiness && !isActionBar && barIndex != lastProcessedBar;
			bool showInsideZero = DrawInsideZeroBidAsk && !isActionBar && barIndex != lastProcessedBar;
			bool showInsideSame = DrawInsideSameBidAsk && !isActionBar && barIndex != lastProcessedBar;

			bool hasZeroBid = false;
			bool hasZeroAsk = false;
			bool hasSameBidAsk = false;

			// One cell per price level that has data. The per-cell flags and the shared brushCell
			// colour are reset first so nothing leaks from the previous level.
			foreach (double price in barData.PriceLevels.Keys) {

				maximum = 0L;

				fillCell = true;
				drawValue = true;
				highlight = false;

				text = "0";

				brushCell.Color = Color.FromArgb (150, Color.White);

				int cellTop = GetYByValue (price + (TickSize * 0.5));
				int cellBottom = GetYByValue (price - (TickSize * 0.5));
				int cellHeight = cellBottom - cellTop - 1;

				cell = new RectangleF (cellLeft, cellTop + 1, cellWidth, cellHeight);

				// Index 0 is bid volume and index 1 is ask volume at this price; delta is ask
				// minus bid.
				bid = barData.PriceLevels [price] [0];
				ask = barData.PriceLevels [price] [1];
				delta = ask - bid;

				volume = ask + bid;

				int sideWidth = 0;

				EOFCViewMode viewMode = isActionBar ? ActionBarViewMode : FootprintViewMode;

				switch (viewMode) {
				// BidAsk: the cell is shaded by total volume against the session's level maximum
				// (the bar's own counter for the action bar), in the up colour when asks dominate.
				// Bid and ask text sits on either side of an "x" separator.
				case EOFCViewMode.BidAsk:
					fillCell = false;
					drawValue = false;
					// The highlight goes on cells whose volume equals Counters[2], the value the
					// histogram modes use as the bar's volume maximum.
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.LevelExtremes [2]);

					if (delta > 0) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintDown);
					}

					if (!drawText) {
						chartGraphics.FillRectangle (brushWhite, cell);
						chartGraphics.FillRectangle (brushCell, cell);
					}

					if (drawText) {
						chartGraphics.DrawString (separator, FontGlobal, brushText, cell, centerFormat);
					}

					if (cell.Width - separatorSize.Width > 4f) {
						// Each side gets half of what the separator leaves: an 80 px cell with an
						// 8 px "x" gives 36 px per side.
						sideWidth = (int)((cell.Width - separatorSize.Width) / 2f);

						RectangleF bidCell = new RectangleF (cell.Left, cell.Top, sideWidth + 1f, cell.Height);
						RectangleF askCell = new RectangleF (cell.Left + sideWidth + separatorSize.Width, cell.Top, sideWidth, cell.Height);

						if (drawText) {
							chartGraphics.DrawString (bid.ToString (), FontGlobal, brushText, bidCell, rightFormat);
							chartGraphics.DrawString (ask.ToString (), FontGlobal, brushText, askCell, leftFormat);
						}
					}

					break;
				// Ladder: the bid half is shaded only where bid is at least ask, and the ask half
				// only where ask is at least bid. Each is measured against its own maximum.
				case EOFCViewMode.BidAskLadder:

					fillCell = false;
					drawValue = false;
					highlight = false;

					RectangleF bidLadderCell = new RectangleF (cell.Left, cell.Top, middle - cell.Left, cell.Height);
					RectangleF askLadderCell = new RectangleF (middle + 1, cell.Top, cell.Right - middle - 1f, cell.Height);

					maximum = (isActionBar ? barData.Counters [0] : profile.BarMaxima [0]);

					brushCell.Color = bid >= ask ? GetShadedColor (bid, maximum, ColorFootprintDown) : Color.White;

					if (!drawText) {
						chartGraphics.FillRectangle (brushWhite, bidLadderCell);
						chartGraphics.FillRectangle (brushCell, bidLadderCell);
					}

					maximum = (isActionBar ? barData.Counters [1] : profile.BarMaxima [1]);

					brushCell.Color = ask >= bid ? GetShadedColor (ask, maximum, ColorFootprintUp) : Color.White;

					if (!drawText) {
						chartGraphics.FillRectangle (brushWhite, askLadderCell);
						chartGraphics.FillRectangle (brushCell, askLadderCell);
					}

					// A cell narrower than 4 px ends the whole method, so later levels and the
					// arrows are not drawn either.
					if (cell.Width < 4f) {
						return;
					}

					bool highlightLadder = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));

					// Text rectangles stay 1 px clear of the divider on each side.
					bidLadderCell = new RectangleF (cell.Left, cell.Top, middle - cell.Left - 1f, cell.Height);
					askLadderCell = new RectangleF (middle + 2, cell.Top, cell.Right - middle - 2f, cell.Height);

					if (drawText) {
						// The larger side, or both when equal and positive, is drawn in the bold
						// high-volume font.
						chartGraphics.DrawString (bid.ToString (), (bid < ask || bid <= 0) ? FontGlobal : FontBidAskHigh, brushText, bidLadderCell, rightFormat);

						if (highlightLadder == true && bid >= ask) {
							chartGraphics.DrawRectangle (PenHighestCell, bidLadderCell.Left + penOffset - 1, bidLadderCell.Top + penOffset - 1, bidLadderCell.Width + 2 - 2 * penOffset, bidLadderCell.Height + 2 - 2 * penOffset);
						}

						chartGraphics.DrawString (ask.ToString (), (ask < bid || ask <= 0) ? FontGlobal : FontBidAskHigh, brushText, askLadderCell, leftFormat);

						if (highlightLadder == true && ask >= bid) {
							chartGraphics.DrawRectangle (PenHighestCell, askLadderCell.Left + penOffset - 1, askLadderCell.Top + penOffset - 1, askLadderCell.Width + 2 - 2 * penOffset, askLadderCell.Height + 2 - 2 * penOffset);
						}
					}

					break;
				// BidAskHistogram: the first pass only clears the cell. The text pass draws a bar
				// whose length is volume over the bar's maximum, at least 1 px: 30 of 120 in an 80
				// px cell gives 20 px.
				case EOFCViewMode.BidAskHistogram:
					drawValue = false;
					fillCell = false;
					highlight = false;

					if (!drawText) {
						chartGraphics.FillRectangle (brushWhite, cell);
						chartGraphics.FillRectangle (brushCell, cell);
					} else {
						maximum = barData.Counters [2];

						if (volume > 0 && maximum > 0) {
							int histogramWidth = (int)Math.Max (1.0, (volume / (double)maximum) * cell.Width);
							System.Drawing.RectangleF histogramCell = new RectangleF (cell.Left, cell.Top, histogramWidth, cell.Height);

							brushCell.Color = GetShadedColor (volume, maximum, delta > 0 ? ColorFootprintUp : ColorFootprintDown);

							chartGraphics.FillRectangle (brushWhite, histogramCell);
							chartGraphics.FillRectangle (brushCell, histogramCell);
							chartGraphics.DrawLine (PenGridLine, histogramCell.Right, histogramCell.Top, histogramCell.Right, histogramCell.Bottom);
						}

						chartGraphics.DrawString (separator, FontGlobal, brushText, cell, centerFormat);

						if (cell.Width - separatorSize.Width > 4f) {
							sideWidth = (int)((cell.Width - separatorSize.Width) / 2f);
							RectangleF bidCell = new RectangleF (cell.Left, cell.Top, sideWidth + 1f, cell.Height);
							RectangleF askCell = new RectangleF (cell.Left + sideWidth + separatorSize.Width, cell.Top, sideWidth, cell.Height);

							chartGraphics.DrawString (bid.ToString (), FontGlobal, brushText, bidCell, rightFormat);
							chartGraphics.DrawString (ask.ToString (), FontGlobal, brushText, askCell, leftFormat);
						}
					}
					break;
				// Delta: shows signed delta. A positive delta is shaded against the positive
				// extreme; a negative delta and its extreme are both negated so the ratio is of
				// magnitudes. Delta -40 with extreme -160 gives alpha 45 + 43 = 88.
				case EOFCViewMode.Delta:
					highlight = ((Math.Abs (delta) == barData.Counters[5]) && (barData.Counters[5] > 0L));
					text = delta.ToString ();

					if (delta > 0) {
						maximum = (isActionBar ? barData.Counters [4] : profile.BarDeltaExtremes [1]);

						brushCell.Color = GetShadedColor (delta, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						maximum = (isActionBar ? barData.Counters [3] : profile.BarDeltaExtremes [0]);

						brushCell.Color = GetShadedColor (-delta, -maximum, ColorFootprintDown);
					}
					break;
				// DeltaPercent: delta as a truncated share of volume. Ask 30 and bid 10 give 20 /
				// 40 = 50. The number is shown without sign, and the colour carries the direction.
				case EOFCViewMode.DeltaPercent:
					highlight = ((Math.Abs (delta) == barData.Counters[5]) && (barData.Counters[5] > 0L));

					int percent = (int)(volume > 0 ? (delta / (double)volume) * 100 : 0);
					text = ((long)(Math.Abs (percent))).ToString ();

					brushCell.Color = GetShadedColor (Math.Abs (percent), 100, percent > 0 ? ColorFootprintUp : ColorFootprintDown);
					break;
				// GraduatedVolume: total volume shaded in the volume colour against the level
				// maximum.
				case EOFCViewMode.GraduatedVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.LevelExtremes [2]);
					text = volume.ToString ();

					brushCell.Color = GetShadedColor (volume, maximum, ColorVolume);
					break;
				// DeltaColouredVolume: shows volume but shades it by delta, as in Delta mode.
				case EOFCViewMode.DeltaColouredVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					text = volume.ToString ();

					if (delta > 0) {
						maximum = (isActionBar ? barData.Counters [4] : profile.BarDeltaExtremes [1]);

						brushCell.Color = GetShadedColor (delta, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						maximum = (isActionBar ? barData.Counters [3] : profile.BarDeltaExtremes [0]);

						brushCell.Color = GetShadedColor (-delta, -maximum, ColorFootprintDown);
					}
					break;
				// HighLowVolume: volume shaded in the colour of whichever side is larger, or in
				// the volume colour when they are equal.
				case EOFCViewMode.HighLowVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.LevelExtremes [2]);
					text = volume.ToString ();

					if (ask > bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintUp);
					} else if (ask == bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorVolume);
					} else if (ask < bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintDown);
					}
					break;
				// VolumeHistogram: draws only in the text pass. The cell is replaced by the
				// shortened bar, so a highlight box wraps the bar, not the full cell.
				case EOFCViewMode.VolumeHistogram:
					drawValue = false;
					fillCell = false;
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));

					if (drawText) {
						maximum = (isActionBar ? barData.Counters [2] : profile.LevelExtremes [2]);

						if (volume != 0L && maximum != 0L) {
							int histogramWidth = (int)Math.Max (1.0, (volume / (double)maximum) * cell.Width);
							cell = new RectangleF (cell.Left, cell.Top, histogramWidth, cell.Height);

							brushCell.Color = GetShadedColor (volume, maximum, delta > 0 ? ColorFootprintUp : ColorFootprintDown);

							chartGraphics.FillRectangle (brushWhite, cell);
							chartGraphics.FillRectangle (brushCell, cell);
							chartGraphics.DrawLine (PenGridLine, cell.Right, cell.Top, cell.Right, cell.Bottom);
						}
					}
					break;
				}

				// Modes that leave fillCell set are filled here in the first pass; their value is
				// drawn right-aligned in the text pass.
				if (!drawText) {
					if (fillCell) {
						chartGraphics.FillRectangle (brushWhite, cell);
						chartGraphics.FillRectangle (brushCell, cell);
					}
				} else {
					if (drawValue) {
						chartGraphics.DrawString (text, FontGlobal, brushText, cell, rightFormat);
					}

					if (highlight) {
						chartGraphics.DrawRectangle (PenHighestCell, cell.Left + penOffset - 1, cell.Top + penOffset - 1, cell.Width + 2 - 2 * penOffset, cell.Height + 2 - 2 * penOffset);
					}

					// An 8 px dot at the low or high marks a level where both sides traded. It is
					// red-side when bid is larger, neutral when equal, and up-side otherwise.
					if (showUnfinished == true) {
						if (barsData.Compare (price, low) == 0 || barsData.Compare (price, high) == 0) {
							if (bid > 0 && ask > 0) {
								Color color = (bid > ask) ? ColorCandleDown : ((bid == ask) ? ColorCandleNeutral : ColorCandleUp);
								cell = new RectangleF (cellLeft + 1, cellTop + 1, 8f, cellHeight - 1);
								using (SolidBrush markerBrush = new SolidBrush (color)) {
									chartGraphics.FillEllipse (markerBrush, cell);
								}
								using (Pen markerPen = new Pen (Color.Black)) {
									chartGraphics.DrawEllipse (markerPen, cell);
								}
							}
						}
					}

					// Inside levels only set flags; one arrow per condition is drawn after the
					// loop.
					if (showInsideZero == true && barsData.Compare (price, low) != 0 && barsData.Compare (price, high) != 0) {
						if (bid == 0 || ask == 0) {
							if (bid == 0) {
								hasZeroBid = true;
							}

							if (ask == 0) {
								hasZeroAsk = true;
							}
						}
					}

					if (showInsideSame == true && barsData.Compare (price, low) != 0 && barsData.Compare (price, high) != 0 && bid == ask) {
						hasSameBidAsk = true;
					}
				}
			}

			// Arrows sit above the bar and point down at it: the tip is 5 px above the top, the
			// head is 7 px tall and 8 px wide, and a 10 px stem rises above it. Zero bid is drawn
			// at the left in the down colour, zero ask at the right in the up colour, Bid=Ask at
			// the middle in blue.
			if (hasZeroBid) {
				Point[] arrow = new Point[3];

				Pen arrowPen = new Pen (ColorCandleDown, 2f);
				SolidBrush arrowBrush = new SolidBrush (arrowPen.Color);

				int arrowX = left + 10;
				int arrowTip = barTop - 5;
				int lineBottom = arrowTip - 7 + 1;
				int lineTop = lineBottom - 10;

				arrow [0] = new Point (arrowX, arrowTip);
				arrow [1] = new Point (arrowX - 4, arrowTip - 7);
				arrow [2] = new Point (arrowX + 4, arrowTip - 7);

				chartGraphics.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				// Smoothing is switched on just for the arrow head and then restored so other
				// drawing keeps the chart's setting.
				SmoothingMode smoothingMode = chartGraphics.SmoothingMode;
				chartGraphics.SmoothingMode = SmoothingMode.HighQuality;
				chartGraphics.FillPolygon (arrowBrush, arrow);
				chartGraphics.SmoothingMode = smoothingMode;

				arrowBrush.Dispose ();
				arrowPen.Dispose ();
			}

			if (hasZeroAsk) {
				Point[] arrow = new Point[3];

				Pen arrowPen = new Pen (ColorCandleUp, 2f);
				SolidBrush arrowBrush = new SolidBrush (arrowPen.Color);

				int arrowX = right - 10;
				int arrowTip = barTop - 5;
				int lineBottom = arrowTip - 7 + 1;
				int lineTop = lineBottom - 10;

				arrow [0] = new Point (arrowX, arrowTip);
				arrow [1] = new Point (arrowX - 4, arrowTip - 7);
				arrow [2] = new Point (arrowX + 4, arrowTip - 7);

				chartGraphics.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				SmoothingMode smoothingMode = chartGraphics.SmoothingMode;
				chartGraphics.SmoothingMode = SmoothingMode.HighQuality;
				chartGraphics.FillPolygon (arrowBrush, arrow);
				chartGraphics.SmoothingMode = smoothingMode;

				arrowBrush.Dispose ();
				arrowPen.Dispose ();
			}

			if (hasSameBidAsk) {
				Point[] arrow = new Point[3];

				Pen arrowPen = new Pen (Color.Blue, 2f);
				SolidBrush arrowBrush = new SolidBrush (arrowPen.Color);

				int arrowX = middle;
				int arrowTip = barTop - 5;
				int lineBottom = arrowTip - 7 + 1;
				int lineTop = lineBottom - 10;

				arrow [0] = new Point (arrowX, arrowTip);
				arrow [1] = new Point (arrowX - 4, arrowTip - 7);
				arrow [2] = new Point (arrowX + 4, arrowTip - 7);

				chartGraphics.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				SmoothingMode smoothingMode = chartGraphics.SmoothingMode;
				chartGraphics.SmoothingMode = SmoothingMode.HighQuality;
				chartGraphics.FillPolygon (arrowBrush, arrow);
				chartGraphics.SmoothingMode = smoothingMode;

				arrowBrush.Dispose ();
				arrowPen.Dispose ();
			}
		}

		/// <summary>
		/// Draws the bars from right to left. Each bar's right edge is the previous bar's left
		/// edge, so neighbours share an edge without gaps.
		/// </summary>
		private void DrawBars ()
		{
			if (isOnChart == false) { return; }

			// Calculate the right edge of the last bar
			double barRight = Math.Floor (GetXByBarIndex (lastDrawBar) + (ChartControl.BarSpaceIntern * 0.5));
			// Seeds the loop; the first pass copies this value into barRight.
			double barLeft = barRight;

			// Draw order flow for each bar
			for (int i = lastDrawBar; i >= firstDrawBar; i--) {
				barRight = barLeft;

				// Calculate the bar's left
				barLeft = Math.Floor (GetXByBarIndex (i) - (ChartControl.BarSpaceIntern * 0.5));

				// Don't draw order flow over the left panel
				if (barRight < leftPanelWidth) { break; }

				// Stops at the first bar with no data; bars further left are not drawn.
				NinjaTrader.Data.IBar bar = Bars.Get (i);
				if (bar == null) { break; }

				OrderFlowProfile barData = orderFlow.GetBar (i);
				OrderFlowSession profile = orderFlow.GetSession (i);

				DrawBar (profile, barData, i, (int)barLeft, (int)barRight, false);

				if (barData != null) {
					// Levels holds POC, the two first-area lines and the two second-area lines.
					// They are drawn between the fill and text passes so the text stays readable
					// on top.
					DrawValueArea (barData.Levels [0], barData.Levels [1], barData.Levels [2], barData.Levels [3], barData.Levels [4], (int)barLeft, (int)barRight);
				}

				DrawBar (profile, barData, i, (int)barLeft, (int)barRight, true);
			}
		}

		/// <summary>
		/// Places the action bar one gap right of the last drawn bar, behind a separator line. The
		/// line appears once the newest bar is reached, but the bar itself only when exactly the
		/// newest bar is last painted.
		/// </summary>
		private void DrawActionBar ()
		{
			if (isOnChart == false) { return; }

			if (PenGridLine == null) { return; }

			if (ActionBarShow == true) {
				if (ActionBarHideOnHistorical == false || lastPaintedBarIndex >= (Bars.Count - 1)) {
					int x = (int)(GetXByBarIndex (lastDrawBar) + ChartControl.BarSpaceIntern / 2.0) + actionBarGap;

					chartGraphics.DrawLine (PenGridLine, x, chartBounds.Top, x, chartBounds.Bottom);

					if (ActionBarHideOnHistorical == false || lastPaintedBarIndex == (Bars.Count - 1)) {
						// Two passes, as for ordinary bars. The action bar has no session, so
						// session-relative maxima are replaced by its own counters.
						DrawBar (null, orderFlow.GetActionBar (), -1, x, x + actionBarWidth, false);
						DrawBar (null, orderFlow.GetActionBar (), -1, x, x + actionBarWidth, true);
					}
				}
			}
		}

		/// <summary>
		/// Paints the left panel using the session of the last painted bar: one row per tick from
		/// the top price down. Columns are built right to left: histogram next to the chart, then
		/// total volume, with the price at the far left.
		/// </summary>
		private void DrawLeftPanel ()
		{
			if (isOnChart == false) { return; }

			if (PenGridLine == null) { return; }

			if (LeftShowPrice == false && LeftShowTickHistogram == false && LeftShowTickTotalVolume == false) { return; }

			SolidBrush brushBackground = new SolidBrush (ColorBackgroundLeft);

			// Price text is black on light backgrounds and white on dark ones. DimGray averages
			// 105, so it gets white text.
			double brightness = (ColorBackgroundLeft.R + ColorBackgroundLeft.G + ColorBackgroundLeft.B) / 3d;
			SolidBrush brushPrice = new SolidBrush (brightness > 127d ? Color.Black : Color.White);
			SolidBrush brushVolume = new SolidBrush (Color.White);
			SolidBrush brushFirst = new SolidBrush (Color.White);
			SolidBrush brushSecond = new SolidBrush (Color.White);

			if (LeftShowPrice == true || LeftShowTickTotalVolume == true) {
				if (FontGlobal == null) { return; }
			}

			string text = string.Empty;
			// Prices are rounded to the instrument's tick so they can be used as exact dictionary
			// keys.
			double price = barsData.Round (chartMaxPrice);
			double lowestPrice = barsData.Round (chartMinPrice);

			chartGraphics.FillRectangle (brushBackground, chartBounds.Left, chartBounds.Top, leftPanelWidth, chartBounds.Height);

			OrderFlowSession profile = orderFlow.GetSession (Math.Max (lastPaintedBarIndex, 0));

			int columnRight = leftPanelWidth;
			int columnLeft = columnRight;
			int x = 0;

			// Includes the lowest row, stopping once price is more than half a tick below the
			// bottom.
			while (price >= lowestPrice - TickSize * 0.5) {
				int rowTop = GetYByValue (price + TickSize * 0.5);
				int rowBottom = GetYByValue (price - TickSize * 0.5);
				int rowHeight = rowBottom - rowTop + 1;

				long[] volumes = null;
				long ask = 0L;
				long bid = 0L;
				long volume = 0L;
				long maxAsk = 0L;
				long maxBid = 0L;
				long maxVolume = 0L;

				if (profile != null && profile.PriceLevels.TryGetValue (price, out volumes)) {
					ask = volumes [1];
					bid = volumes [0];

					volume = ask + bid;

					maxAsk = profile.PriceLevelMaxima [1];
					maxBid = profile.PriceLevelMaxima [0];
					maxVolume = profile.PriceLevelMaxima [2];
				}

				columnRight = leftPanelWidth;
				columnLeft = columnRight;

				if (LeftShowTickHistogram == true) {
					columnRight = columnLeft - 1;
					columnLeft = columnRight - leftHistogramWidth;
					x = columnLeft + 1;

					if (volumes != null && maxVolume > 0) {
						if (ask > 0L || bid > 0L) {
							// Length is relative to the session's largest level volume: 50 of 200
							// in a 130 px column gives 32 px.
							int histogramWidth = (int)((volume / (double)maxVolume) * leftHistogramWidth);

							if (LeftShowTickHistogramMode == EOFCTickHistogramMode.HeatMap) {

								double ratio = (double)volume / maxVolume;
								// HeatMap: hue comes from the heat colour map and alpha from
								// GetShadedColor, both by the same ratio.
								brushFirst.Color = GetShadedColor (volume, maxVolume, uhzeuky.HeatColorMap.GetColor (ratio));

								chartGraphics.FillRectangle (brushWhite, x, rowTop, histogramWidth, rowHeight);
								chartGraphics.FillRectangle (brushFirst, x, rowTop, histogramWidth, rowHeight);
							} else if (LeftShowTickHistogramMode == EOFCTickHistogramMode.BidAsk) {

								// BidAsk: the bar is split into two segments, each shaded against
								// its own side's maximum. When both sides traded, one pixel goes
								// to the divider. Bid 10 and ask 30 with a 26 px bar leave 25,
								// giving 6 px bid and 19 px ask.
								long firstVolume = (LeftShowHistogramBidFirst) ? bid : ask;
								long secondVolume = (LeftShowHistogramBidFirst) ? ask : bid;

								long firstMaximum = (LeftShowHistogramBidFirst) ? maxBid : maxAsk;
								long secondMaximum = (LeftShowHistogramBidFirst) ? maxAsk : maxBid;

								double firstRatio = firstMaximum > 0 ? (double)firstVolume / firstMaximum : 0;
								double secondRatio = secondMaximum > 0 ? (double)secondVolume / secondMaximum : 0;

								int firstWidth = 0;
								int secondWidth = 0;

								if (firstRatio == 0) {
									firstWidth = 0;
									secondWidth = histogramWidth;
								} else if (secondRatio == 0) {
									firstWidth = histogramWidth;
									secondWidth = 0;
								} else {
									histogramWidth--;

									firstWidth = (int)((double)firstVolume / volume * histogramWidth);
									secondWidth = histogramWidth - firstWidth;
								}

								brushFirst.Color = GetShadedColor (firstVolume, firstMaximum, (LeftShowHistogramBidFirst) ? ColorFootprintDown : ColorFootprintUp);
								brushSecond.Color = GetShadedColor (secondVolume, secondMaximum, (LeftShowHistogramBidFirst) ? ColorFootprintUp : ColorFootprintDown);

								x = columnLeft + 1;

								if (firstWidth > 0) {

									chartGraphics.FillRectangle (brushWhite, x, rowTop, firstWidth, rowHeight);
									chartGraphics.FillRectangle (brushFirst, x, rowTop, firstWidth, rowHeight);

									x += firstWidth;
									chartGraphics.DrawLine (PenGridLine, x, rowTop, x, rowBottom);
									x++;
								}
								if (secondWidth > 0) {
									chartGraphics.FillRectangle (brushWhite, x, rowTop, secondWidth, rowHeight);
									chartGraphics.FillRectangle (brushSecond, x, rowTop, secondWidth, rowHeight);

									x += secondWidth;
									// No divider when the bar reaches the column edge.
									if (x < columnRight) {
										chartGraphics.DrawLine (PenGridLine, x, rowTop, x, rowBottom);
									}
								}
							}
						}
					}
				}

				// The volume column sits left of the histogram and is shaded against the session's
				// largest level.
				if (LeftShowTickTotalVolume == true) {
					columnRight = columnLeft;
					columnLeft = columnRight - leftVolumeWidth;

					System.Drawing.RectangleF volumeCell = new RectangleF (columnLeft, rowTop, leftVolumeWidth, rowHeight);

					if (volumes != null) {
						text = (bid + ask).ToString ();

						brushVolume.Color = GetShadedColor (volume, maxVolume, ColorVolume);

						chartGraphics.FillRectangle (brushWhite, volumeCell);
						chartGraphics.FillRectangle (brushVolume, volumeCell);
						chartGraphics.DrawString (text, FontGlobal, brushText, volumeCell, rightFormat);
					}
				}

				if (LeftShowPrice == true) {
					// The price column starts at the chart's left edge.
					columnLeft = chartBounds.Left;
					columnRight = leftPriceWidth;

					System.Drawing.RectangleF priceCell = new RectangleF (columnLeft, rowTop, leftPriceWidth - 1, rowHeight);
					text = Instrument.MasterInstrument.FormatPrice (price);

					chartGraphics.FillRectangle (brushBackground, priceCell);
					chartGraphics.DrawString (text, FontGlobal, brushPrice, priceCell, rightFormat);
				}

				if (DrawGridLines == true) {
					// Row separators across the whole panel.
					chartGraphics.DrawLine (PenGridLine, chartBounds.Left, rowTop, leftPanelWidth, rowTop);
				}

				price = barsData.Round (price - TickSize);
			}

			// Vertical separators are drawn after each visible column, in the same order
			// UpdateLayout adds their widths.
			x = chartBounds.Left;

			if (LeftShowPrice == true) {
				x += leftPriceWidth + 1;

				chartGraphics.DrawLine (PenGridLine, x - 1, chartBounds.Top, x - 1, chartBounds.Bottom);
			}

			if (LeftShowTickTotalVolume == true) {
				x += leftVolumeWidth + 1;

				chartGraphics.DrawLine (PenGridLine, x - 1, chartBounds.Top, x - 1, chartBounds.Bottom);
			}

			if (LeftShowTickHistogram == true) {
				x += leftHistogramWidth + 1;

				chartGraphics.DrawLine (PenGridLine, x - 1, chartBounds.Top, x - 1, chartBounds.Bottom);
			}

			brushPrice.Dispose ();
			brushBackground.Dispose ();
			brushSecond.Dispose ();
			brushFirst.Dispose ();
			brushVolume.Dispose ();
		}

		/// <summary>
		/// Fills one bar's column of the totals panel. Visible rows are stacked upward from the
		/// bottom in the rows array order, and case numbers follow that order. The action bar
		/// (barIndex below 0) shows its own volume, delta and ratio, and "N/A" for the per-bar
		/// delta range.
		/// </summary>
		private void DrawBarTotals (OrderFlowSession profile, OrderFlowProfile barData, int barIndex, int left, int right, TotalsRow[] rows)
		{
			if (isOnChart == false) { return; }

			if (left > right) { return; }

			if (rows == null) { return; }

			// Label and separator colour depends on the totals background, as in the left panel.
			double brightness = (ColorBackgroundTotals.R + ColorBackgroundTotals.G + ColorBackgroundTotals.B) / 3d;
			Color color = (brightness > 127d) ? Color.Black : Color.White;

			SolidBrush brushLabel = new SolidBrush (color);
			Pen penSeparator = new Pen (brushLabel, 1f);

			bool isActionBar = barIndex < 0;

			// Same row height as UpdateLayout used for totalsPanelHeight.
			int rowHeight = (int)FontGlobal.GetHeight (chartGraphics) + 2;
			int rowTop = chartBounds.Bottom;

			int width = right - left;

			string text = string.Empty;
			int tpoIndex = 0;
			int tpoCount = 0;

			// The letter index and the session's letter count let row 0 be shaded by how far
			// through the session the bar lies.
			if (profile != null && !isActionBar) {
				tpoIndex = GetTPOIndex (barIndex);
				TimeSpan timeSpan = profile.EndTime - profile.StartTime;
				tpoCount = (int)(timeSpan.TotalMinutes / TPOLength);
			}

			long volume = 0L;
			long delta = 0L;
			if (barData != null) {
				volume = barData.Volume [1] + barData.Volume [0];
				delta = barData.Volume [1] - barData.Volume [0];
			}

			long cumulativeDelta = 0L;
			long cumulativeVolume = 0L;
			if (profile != null) {
				// Bars without a cumulative entry show 0.
				if (profile.CumulativeByBar.ContainsKey (barIndex)) {
					cumulativeDelta = profile.CumulativeByBar [barIndex] [0];
					cumulativeVolume = profile.CumulativeByBar [barIndex] [1];
				}
			}

			chartGraphics.DrawLine (penBorder, left, chartBounds.Bottom - totalsPanelHeight, left, chartBounds.Bottom);
			chartGraphics.DrawLine (penBorder, right, chartBounds.Bottom - totalsPanelHeight, right, chartBounds.Bottom);

			// Side borders are still drawn for empty bars so the grid stays continuous.
			if (isActionBar == false && barData == null) { brushLabel.Dispose (); penSeparator.Dispose (); return; }

			for (int i = 0; i < rows.Length; i++) {
				if (rows [i].Visible == true) {
					rowTop -= rowHeight;

					brushCell.Color = Color.White;

					System.Drawing.RectangleF cell = new RectangleF ((float)left + 1, rowTop, width, rowHeight);

					int row = i;
					switch (row) {
					case 0:
						if (isActionBar == true) {
							text = volume.ToString ();
						} else {
							text = cumulativeVolume.ToString ();

							// Cumulative volume is shaded by session progress: letter 3 of 13
							// gives alpha 45 + 40 = 85.
							brushCell.Color = GetShadedColor (tpoIndex, tpoCount, ColorVolume);
						}
						break;
					case 1:
						text = volume.ToString ();
						if (profile != null && isActionBar == false) {
							brushCell.Color = GetShadedColor (volume, profile.BarMaxima [2], ColorVolume);
						}
						break;
					case 2:
						// The action bar uses its own delta/volume; chart bars use cumulative
						// values. -0.125 prints "-12.50%" and shades at 125 of 1000.
						double ratio = (isActionBar == true) ? (volume > 0) ? ((double)delta) / volume : 0 : (cumulativeVolume > 0) ? ((double)cumulativeDelta) / cumulativeVolume : 0;

						text = string.Format ("{0:0.00}%", ratio * 100);

						brushCell.Color = GetShadedColor ((long)(Math.Abs (ratio) * 1000), 1000, (ratio > 0) ? ColorFootprintUp : ColorFootprintDown);
						break;
					case 3:
						if (isActionBar == true) {
							text = delta.ToString ();
						} else {
							text = cumulativeDelta.ToString ();
							if (profile != null) {
								// Cumulative delta is shaded against the session's most extreme
								// cumulative value of the same sign.
								brushCell.Color = GetShadedColor (Math.Abs (cumulativeDelta), Math.Abs ((cumulativeDelta > 0) ? profile.CumulativeDeltaExtremes [1] : profile.CumulativeDeltaExtremes [0]), ((cumulativeDelta > 0) ? ColorFootprintUp : ColorFootprintDown));
							}
						}
						break;
					case 4:
						if (isActionBar == true) {
							text = "N/A";
						} else {
							if (barData != null) {
								// The lowest delta is shown as a negative number, or 0 when it
								// never went below zero.
								long minDelta = (barData.DeltaRange [0] > 0) ? (-barData.DeltaRange [0]) : 0;
								text = minDelta.ToString ();
								if (profile != null) {
									brushCell.Color = GetShadedColor (barData.DeltaRange [0], profile.BarMaxima [3], ColorFootprintDown);
								}
							}
						}
						break;
					case 5:
						if (isActionBar == true) {
							text = "N/A";
						} else {
							if (barData != null) {
								text = barData.DeltaRange [1].ToString ();
								if (profile != null) {
									brushCell.Color = GetShadedColor (barData.DeltaRange [1], profile.BarMaxima [4], ColorFootprintUp);
								}
							}
						}
						break;
					case 6:
						text = delta.ToString ();
						if (profile != null) {
							if (delta > 0) {
								brushCell.Color = GetShadedColor (delta, profile.BarDeltaExtremes [1], ColorFootprintUp);
							} else if (delta < 0) {
								brushCell.Color = GetShadedColor (-delta, -profile.BarDeltaExtremes [0], ColorFootprintDown);
							}
						}
						break;
					case 7:
						if (barData != null) {
							text = barData.Volume [0].ToString ();
							if (profile != null) {
								if (delta > 0) {
									brushCell.Color = GetShadedColor (delta, profile.BarDeltaExtremes [1], ColorFootprintUp);
								} else if (delta < 0) {
									brushCell.Color = GetShadedColor (-delta, -profile.BarDeltaExtremes [0], ColorFootprintDown);
								}
							}
						}
						break;
					case 8:
						if (barData != null) {
							text = barData.Volume [1].ToString ();
							if (profile != null) {
								if (delta > 0) {
									brushCell.Color = GetShadedColor (delta, profile.BarDeltaExtremes [1], ColorFootprintUp);
								} else if (delta < 0) {
									brushCell.Color = GetShadedColor (-delta, -profile.BarDeltaExtremes [0], ColorFootprintDown);
								}
							}
						}
						break;
					case 9:
						if (isActionBar == true) {
							// The action bar's row shows its calculation mode on light yellow.
							// text is then cleared so the common fill below does not paint over
							// it.
							if (ActionBarMode == EOFCActionBarMode.Pullback) {
								text = "Pullb.";
							} else if (ActionBarMode == EOFCActionBarMode.Continuation) {
								text = "Cont.";
							}

							using (SolidBrush brushMode = new SolidBrush (Color.LightYellow)) {
								chartGraphics.FillRectangle (brushMode, cell);
							}
							chartGraphics.DrawString (text, FontGlobal, brushText, cell, centerFormat);

							text = string.Empty;
						} else {
							// Session letter in the colour for its index, drawn later in white.
							if (tpoIndex >= 0) {
								text = GetTPOChar (tpoIndex);
								brushCell.Color = GetTPOColor (tpoIndex);
							}
						}
						break;
					}

					// Empty text leaves the panel background showing.
					if (string.IsNullOrEmpty (text) == false) {
						chartGraphics.FillRectangle (brushWhite, cell);
						chartGraphics.FillRectangle (brushCell, cell);
						if (row == 9) {
							if (isActionBar == false) {
								chartGraphics.DrawString (text, FontGlobal, brushWhite, cell, centerFormat);
							}
						} else {
							chartGraphics.DrawString (text, FontGlobal, brushText, cell, rightFormat);
						}
					}

					chartGraphics.DrawLine (penBorder, left, rowTop, left, chartBounds.Bottom);
					chartGraphics.DrawLine (penBorder, right, rowTop, right, chartBounds.Bottom);
					chartGraphics.DrawLine (penBorder, left, rowTop, right, rowTop);
				}
			}

			chartGraphics.DrawLine (penSeparator, left, rowTop, right, rowTop);

			brushLabel.Dispose ();
			penSeparator.Dispose ();
		}

        /// <summary>
        /// Paints the totals panel: background and row lines first, then the action bar's totals,
        /// then each bar right to left with the same edge logic as DrawBars. The label column goes
        /// over the left panel area last so it covers anything beneath it.
        /// </summary>
        private void DrawTotalsPanel ()
        {
            // Order must match the case numbers in DrawBarTotals; index 0 is the bottom row.
            TotalsRow[] rows = new TotalsRow[10]
            {
                new TotalsRow (TotalsShowCumulativeVolume, "Cum. Volume"),
                new TotalsRow (TotalsShowVolume, "Volume"),
                new TotalsRow (TotalsShowCumulativeDeltaVolumeRatio, "Cum. Delta/Volume Ratio"),
                new TotalsRow (TotalsShowCumulativeDelta, "Cum. Delta"),
                new TotalsRow (TotalsShowMinimumDelta, "Min Delta"),
                new TotalsRow (TotalsShowMaximumDelta, "Max Delta"),
                new TotalsRow (TotalsShowDelta, "Delta"),
                new TotalsRow (TotalsShowBid, "Bid"),
                new TotalsRow (TotalsShowAsk, "Ask"),
                new TotalsRow (TotalsShowSessionLetter, "Session Letter")
            };

            double brightness = (ColorBackgroundTotals.R + ColorBackgroundTotals.G + ColorBackgroundTotals.B) / 3d;
            Color color = (brightness > 127d) ? Color.Black : Color.White;

            SolidBrush brushLabel = new SolidBrush (color);
            Pen penSeparator = new Pen (brushLabel, 1f);

            chartGraphics.FillRectangle (brushTotalsBackground, chartBounds.Left, chartBounds.Bottom - totalsPanelHeight, chartBounds.Width, totalsPanelHeight);

            int rowHeight = (int)FontGlobal.GetHeight (chartGraphics) + 2;
            int rowTop = chartBounds.Bottom;
            for (int i = 0; i < rows.Length; i++) {
                if (rows [i].Visible == true) {
                    rowTop -= rowHeight;
                    chartGraphics.DrawLine (penSeparator, chartBounds.Left, rowTop, chartBounds.Right, rowTop);
                }
            }

            // Seeds the edge walk that the bar loop below shares with DrawBars.
            int barRight = (int)Math.Floor (GetXByBarIndex (lastDrawBar) + ChartControl.BarSpaceIntern * 0.5);
            int barLeft = barRight;

            if (ActionBarShow == true) {
                if (ActionBarHideOnHistorical == false || lastPaintedBarIndex == (Bars.Count - 1)) {
                    int actionBarLeft = barRight + actionBarGap;
                    DrawBarTotals (null, orderFlow.GetActionBar (), -1, actionBarLeft, actionBarLeft + actionBarWidth, rows);
                }
            }

            for (int i = lastDrawBar; i >= firstDrawBar; i--) {
                barRight = barLeft;
                barLeft = (int)Math.Floor (GetXByBarIndex (i) - ChartControl.BarSpaceIntern * 0.5);

                // Bars entirely behind the left panel get no totals.
                if (barRight >= leftPanelWidth) {
                    OrderFlowProfile barData = orderFlow.GetBar (i);
                    OrderFlowSession profile = orderFlow.GetSession (i);
                    DrawBarTotals (profile, barData, i, barLeft, barRight, rows);
                }
            }

            rowTop = chartBounds.Bottom;
            for (int i = 0; i < rows.Length; i++) {
                if (rows [i].Visible == true) {
                    rowTop -= rowHeight;

                    if (leftPanelWidth > 0) {
                        // Labels are drawn only when there is a left panel for them.
                        System.Drawing.RectangleF labelCell = new System.Drawing.Rectangle (chartBounds.Left, rowTop, leftPanelWidth, rowHeight);
                        chartGraphics.FillRectangle (brushTotalsBackground, labelCell);
                        chartGraphics.DrawString (rows [i].Label, FontGlobal, brushLabel, labelCell, leftFormat);
                    }

                    chartGraphics.DrawLine (penSeparator, chartBounds.Left, rowTop, leftPanelWidth, rowTop);
                }
            }

            chartGraphics.DrawLine (penBorder, leftPanelWidth, rowTop, leftPanelWidth, chartBounds.Bottom);

            brushLabel.Dispose ();
            penSeparator.Dispose ();
        }

	    /// <summary>
	    /// Draws the POC and value-area lines as one-tick bands across a bar. A non-positive level
	    /// means no line, so nothing is drawn unless all five are positive.
	    /// </summary>
	    private void DrawValueArea (double poc, double va1Line1, double va1Line2, double va2Line1, double va2Line2, int left, int right)
		{
			if (isOnChart == false) { return; }

			if (left >= right) { return; }
			if (poc <= 0.0) { return; }
			if (va1Line1 <= 0.0) { return; }
			if (va1Line2 <= 0.0) { return; }
			if (va2Line1 <= 0.0) { return; }
			if (va2Line2 <= 0.0) { return; }

			int width = right - left;

			// A translucent white base is laid first so each band's colour reads the same whatever
			// shading lies under it.
			SolidBrush brushBase = new SolidBrush (Color.FromArgb (150, Color.White));
			SolidBrush brushPOC = new SolidBrush (Color.FromArgb (150, VAColorPOC));
			SolidBrush brushVA1 = new SolidBrush (Color.FromArgb (150, VAColorVA1));
			SolidBrush brushVA2 = new SolidBrush (Color.FromArgb (150, VAColorVA2));

			// Bands are drawn only within a tick of the visible price range.
			if (VAShowPOCLine == true && poc < chartMaxPrice + TickSize && poc > chartMinPrice - TickSize) {
				int top = GetYByValue (poc + TickSize * 0.5);
				int bottom = GetYByValue (poc - TickSize * 0.5);
				int height = bottom - top - 1;
				RectangleF rect = new RectangleF (left, top + 1, width, height);

				chartGraphics.FillRectangle (brushBase, rect);
				chartGraphics.FillRectangle (brushPOC, rect);
			}

			if (VAShowVA1Lines == true) {
                if (va1Line1 < chartMaxPrice + TickSize && va1Line1 > chartMinPrice - TickSize) {
					int top = GetYByValue (va1Line1 + TickSize * 0.5);
					int bottom = GetYByValue (va1Line1 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					chartGraphics.FillRectangle (brushBase, rect);
					chartGraphics.FillRectangle (brushVA1, rect);
				}

                if (va1Line2 < chartMaxPrice + TickSize && va1Line2 > chartMinPrice - TickSize) {
					int top = GetYByValue (va1Line2 + TickSize * 0.5);
					int bottom = GetYByValue (va1Line2 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					chartGraphics.FillRectangle (brushBase, rect);
					chartGraphics.FillRectangle (brushVA1, rect);
				}
			}

			if (VAShowVA2Lines == true) {
                if (va2Line1 < chartMaxPrice + TickSize && va2Line1 > chartMinPrice - TickSize) {
					int top = GetYByValue (va2Line1 + TickSize * 0.5);
					int bottom = GetYByValue (va2Line1 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					chartGraphics.FillRectangle (brushBase, rect);
					chartGraphics.FillRectangle (brushVA2, rect);
				}

                if (va2Line2 < chartMaxPrice + TickSize && va2Line2 > chartMinPrice - TickSize) {
					int top = GetYByValue (va2Line2 + TickSize * 0.5);
					int bottom = GetYByValue (va2Line2 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					chartGraphics.FillRectangle (brushBase, rect);
					chartGraphics.FillRectangle (brushVA2, rect);
				}
			}

			brushPOC.Dispose ();
			brushVA1.Dispose ();
			brushVA2.Dispose ();
			brushBase.Dispose ();
		}

		private void VisibilityMenuOpening (object sender, CancelEventArgs e)
		{
			// Order must match the tags 0..23 given in InitializeContextMenus.
			bool[] visibility = new bool[24] { TotalsShowSessionLetter, TotalsShowAsk, TotalsShowBid, TotalsShowDelta, TotalsShowMaximumDelta, TotalsShowMinimumDelta, TotalsShowCumulativeDelta, TotalsShowCumulativeDeltaVolumeRatio, TotalsShowVolume, TotalsShowCumulativeVolume, LeftShowPrice, LeftShowTickTotalVolume, LeftShowTickHistogram, LeftShowHistogramBidFirst, ActionBarShow, ActionBarHideOnHistorical, DrawCandleBars, DrawGridLines, DrawUnfinishedBusiness, DrawInsideZeroBidAsk, DrawInsideSameBidAsk, VAShowPOCLine, VAShowVA1Lines, VAShowVA2Lines };

			UpdateCheckedItems (sender, e, visibility);
		}

		private void FootprintMenuOpening (object sender, CancelEventArgs e)
		{
			// The current mode's integer value selects the radio entry, matching the enum-ordered
			// entries.
			UpdateRadioItems (sender, e, (int)FootprintViewMode);
		}

		private void ActionBarMenuOpening (object sender, CancelEventArgs e)
		{
			UpdateRadioItems (sender, e, (int)ActionBarViewMode);
		}

		/// <summary>
		/// Applies a visibility toggle only once the chart and data are ready, then re-runs layout
		/// because most of these flags change panel widths or heights.
		/// </summary>
		private void VisibilityMenuClick (object sender, EventArgs e)
		{
			if (isOnChart && IsReady () && LUGEWM && initializationFinished) {

				ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
				if (toolStripMenuItem == null) { return; }

				// Tag is the index given to the entry in InitializeContextMenus.
				switch ((int)toolStripMenuItem.Tag) {
				case 0:
					TotalsShowSessionLetter = toolStripMenuItem.Checked;
					break;
				case 1:
					TotalsShowAsk = toolStripMenuItem.Checked;
					break;
				case 2:
					TotalsShowBid = toolStripMenuItem.Checked;
					break;
				case 3:
					TotalsShowDelta = toolStripMenuItem.Checked;
					break;
				case 4:
					TotalsShowMaximumDelta = toolStripMenuItem.Checked;
					break;
				case 5:
					TotalsShowMinimumDelta = toolStripMenuItem.Checked;
					break;
				case 6:
					TotalsShowCumulativeDelta = toolStripMenuItem.Checked;
					break;
				case 7:
					TotalsShowCumulativeDeltaVolumeRatio = toolStripMenuItem.Checked;
					break;
				case 8:
					TotalsShowVolume = toolStripMenuItem.Checked;
					break;
				case 9:
					TotalsShowCumulativeVolume = toolStripMenuItem.Checked;
					break;
				case 10:
					LeftShowPrice = toolStripMenuItem.Checked;
					break;
				case 11:
					LeftShowTickTotalVolume = toolStripMenuItem.Checked;
					break;
				case 12:
					LeftShowTickHistogram = toolStripMenuItem.Checked;
					break;
				case 13:
					LeftShowHistogramBidFirst = toolStripMenuItem.Checked;
					break;
				case 14:
					ActionBarShow = toolStripMenuItem.Checked;
					break;
				case 15:
					ActionBarHideOnHistorical = toolStripMenuItem.Checked;
					break;
				case 16:
					DrawCandleBars = toolStripMenuItem.Checked;
					break;
				case 17:
					DrawGridLines = toolStripMenuItem.Checked;
					break;
				case 18:
					DrawUnfinishedBusiness = toolStripMenuItem.Checked;
					break;
				case 19:
					DrawInsideZeroBidAsk = toolStripMenuItem.Checked;
					break;
				case 20:
					DrawInsideSameBidAsk = toolStripMenuItem.Checked;
					break;
				case 21:
					VAShowPOCLine = toolStripMenuItem.Checked;
					break;
				case 22:
					VAShowVA1Lines = toolStripMenuItem.Checked;
					break;
				case 23:
					VAShowVA2Lines = toolStripMenuItem.Checked;
					break;
				}

				UpdateLayout ();

				ChartControl.Refresh ();
			}
		}

		private void FootprintViewModeClick (object sender, EventArgs e)
		{
			// A negative result is ignored; otherwise the index is cast back to a view mode and
			// applied.
			int mode = HandleRadioItemClick (sender, e, true);
			if (mode >= 0) {
				FootprintViewMode = (EOFCViewMode)mode;
				ApplyFootprintViewMode ();
			}
		}

		private void ActionBarViewModeClick (object sender, EventArgs e)
		{
			int mode = HandleRadioItemClick (sender, e, true);
			if (mode >= 0) {
				ActionBarViewMode = (EOFCViewMode)mode;
				ApplyActionBarViewMode ();
			}
		}

		/// <summary>
		/// Visibility flag and label for one totals-panel row, built fresh by DrawTotalsPanel on
		/// each paint.
		/// </summary>
		private struct TotalsRow
		{
			public bool Visible;

			public string Label;

			public TotalsRow (bool visible, string label)
			{
				Visible = visible;
				Label = label;
			}
		}
	}
}
