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
	public class LT_OrderFlowChart : XnQJjCy
	{
		#region Opacities

		internal const int OpacityMin = 45;
		internal const int OpacityMax = 220;

		#endregion

		#region Variables

		private qZldey orderFlow = null;

		private List<Color> tpoColors = null;

		private double lastAsk = 0.0;
		private double lastBid = 0.0;

		private DateTime lastTradeTime = DateTime.MinValue;
		private double lastPrice = 0.0;
		private long lastVolume = 0;

		private int remainingTicks = 0;
		private int unitBarIndex = 0;

		private long sessionTradeCount = 0;
		private long barVolume = 0;

		private long carriedVolume = 0;

		private int firstDrawBar = 0;
		private int lastDrawBar = -1;

		private long lastDelta = 0;

		private int leftPanelWidth = 0;

		private int totalsPanelHeight = 0;
		private int actionBarMargin = 0;

		private int actionBarWidth = 0;

		private Pen penBorder = null;
		private Pen penBorderTraded = null;

		private SolidBrush brushWhite = null;
		private SolidBrush brushChartBackground = null;
		private SolidBrush brushTotalsBackground = null;
		private SolidBrush brushCandleUp = null;
		private SolidBrush brushCandleDown = null;
		private SolidBrush brushCandleNeutral = null;
		private SolidBrush brushText = null;
		private SolidBrush brushCell = null;
		private SolidBrush brushBarBackground = null;

		private int tradeIndex = -1;
		private bool firstTradeOfBar = true;
		private bool firstTradeOfSession = true;

		private bool actionBarHideOnHistorical;
		private EOFCTickHistogramMode leftTickHistogramMode;
		private bool leftHistogramBidFirst;

		#endregion

		#region Variables mirroring global properties

		private int barWidth = 90;
		private int candleWidth = 5;

		private List<long> alertDeltaValues = new List<long> ();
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

		private Pen penGridLine = new Pen (Color.FromKnownColor (KnownColor.ControlLight), 1f);
		private Pen penHighestCell = new Pen (Color.Black, 2f);

		private Font fontGlobal = new Font ("Tahoma", 8f);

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

		private string tpoChars = PackGlobals.charsAvailable;
		private bool vaShowPOCLine = true;
		private bool vaShowVA1Lines = true;
		private bool vaShowVA2Lines = true;

		private Color vaColorPOC = Color.Gold;
		private Color vaColorVA1 = Color.DarkOrange;
		private Color vaColorVA2 = Color.DarkGoldenrod;

		private string alertSoundHigh = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundLow = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundInsideZero = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundInsideSame = Core.InstallDir + @"sounds\Alert3.wav";
		private string alertSoundCumulativeDelta = Core.InstallDir + @"sounds\Alert1.wav";
		private string alertSoundDeltaValue = Core.InstallDir + @"sounds\Alert2.wav";
		private string alertDeltaValuesText = "600 1000";

		#endregion

		public LT_OrderFlowChart ()
		{
			// Default colour scheme
			paGhPA = PackGlobals.IndicatorsNames [PackGlobals.MarketProfile];
			EOTNw = PackGlobals.MarketProfile;

			// No UI buttons
			pjyXIC = null;
			XZqYWBy = null;

			JdemX = true;
			UDyKHK = true;

			uyDaFU = false;
			XagaPC = true;
			XKVeecy = true;
			uioDELy = true;
			ufTufe = true;
			LohVjdy = true;

			pdNnio = true;

			// Data settings
			kYDlk.ShowBars = false;
			kYDlk.UseUnitBars = true;
			kYDlk.DataType = EDataType.Tick;
			kYDlk.DeltaCalcMode = EDeltaCalculationMode.UpDownTick;
			kYDlk.TradeFilterMode = ETradeFilterMode.None;
		}

		#region General

		/// <summary>
		/// Delta calculation mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Delta calculation mode"), Description (""), GridCategory ("02: Settings")]
		public EDeltaCalculationMode DeltaCalcMode {
			get {
				return kYDlk.DeltaCalcMode;
			}
			set {
				kYDlk.DeltaCalcMode = value;
			}
		}

		/// <summary>
		/// Footprint display mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: Footprint default view mode"), Description (""), GridCategory ("02: Settings")]
		public EOFCViewMode FootprintViewMode {
			get { return footprintViewMode; }
			set { footprintViewMode = value; }
		}

		/// <summary>
		/// Trade filter mode
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: Trade filter mode"), Description (""), GridCategory ("02: Settings")]
		public ETradeFilterMode TradeFilterMode {
			get {
				return kYDlk.TradeFilterMode;
			}
			set {
				kYDlk.TradeFilterMode = value;
			}
		}

		/// <summary>
		/// Trade filter size
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Trade filter size"), Description (""), GridCategory ("02: Settings")]
		public int TradeFilterSize {
			get {
				return kYDlk.TradeFilterSize;
			}
			set {
				kYDlk.TradeFilterSize = Math.Max (value, 1);
			}
		}

		/// <summary>
		/// Load historical data
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Load historical data"), Description (""), GridCategory ("02: Settings")]
		public bool LoadHistoricalData {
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
				return kYDlk.ActionBarMode;
			}
			set {
				kYDlk.ActionBarMode = value;
			}
		}

		/// <summary>
		/// Setting: how many bars back to draw continuation bars
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Continuation bar size"), Description (""), GridCategory ("05: Action Bar")]
		public int ActionBarContinuationBarSize {
			get {
				return kYDlk.ActionBarContinuationBarSize;
			}
			set {
				kYDlk.ActionBarContinuationBarSize = Math.Max (value, 1);
			}
		}

		/// <summary>
		/// Setting: hide action bar on historical data
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("05: Hide on historical data"), Description (""), GridCategory ("05: Action Bar")]
		public bool ActionBarHideOnHistorical {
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
			get { return leftTickHistogramMode; }
			set { leftTickHistogramMode = value; }
		}

		/// <summary>
		/// Setting: whether traded at bid should be on left of tick histogram
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Bid values first in histogram"), Description (""), GridCategory ("06: Left Panel")]
		public bool LeftShowHistogramBidFirst {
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
				if (string.IsNullOrEmpty (value) == true) { value = PackGlobals.charsAvailable; }
				tpoChars = value;
			}
		}

		/// <summary>
		/// Setting: TPO length in minutes
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: TPO length (minutes)"), Description (""), GridCategory ("08: TPO")]
		public int TPOLength {
			get { return kYDlk.LengthTPO; }
			set { kYDlk.LengthTPO = value; }
		}

		#endregion

		#region Value Area

		/// <summary>
		/// Setting: how to calculate the value area
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("01: Calculation mode"), Description (""), GridCategory ("09: Value Area")]
		public EVACalculation VACalculation {
			get {
				return kYDlk.VACalculation;
			}
			set {
				kYDlk.VACalculation = value;
			}
		}

		/// <summary>
		/// Setting: how big the value area should be as a percentage
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("02: 1st VA size (%)"), Description (""), GridCategory ("09: Value Area")]
		public int VA1Size {
			get {
				return kYDlk.VASize;
			}
			set {
				// Must be smaller than VA2 size and greater than zero
				kYDlk.VASize = Math.Min (Math.Max (1, value), VA2Size - 1);
			}
		}

		/// <summary>
		/// Setting: 2nd value area size in percent
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("03: 2nd VA size (%)"), Description (""), GridCategory ("09: Value Area")]
		public int VA2Size {
			get {
				return kYDlk.VA2Size;
			}
			set {
				// Must be greater than VA1 size and less than or equal to 100
				kYDlk.VA2Size = Math.Min (Math.Max (VA1Size + 1, value), 100);
			}
		}

		/// <summary>
		/// Setting: how to calculate the value area
		/// </summary>
		[Gui.Design.DisplayNameAttribute ("04: Algorithm"), Description (""), GridCategory ("09: Value Area")]
		public EVAAlgorithm VAAlgorithm {
			get {
				return kYDlk.VAAlgorithm;
			}
			set {
				kYDlk.VAAlgorithm = value;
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
			get {
				return alertDeltaValuesText;
			}
			set {
				alertDeltaValuesText = value;

				alertDeltaValues.Clear ();

				string[] strs = alertDeltaValuesText.Split (new char[] { ';', ' ', ',' });
				try {
					foreach (string v in strs) {
						long val = 0;
						if (long.TryParse (v, out val) == true) {
							alertDeltaValues.Add (val);
						}
					}
				} catch { }

				alertDeltaValues.Sort ();
			}
		}

		#endregion

		protected override void sOIun ()
		{
			if (tpoColors == null) {
				tpoColors = new List<Color> ();
			}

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
			brushChartBackground = new SolidBrush (ChartControl.BackColor);

			if (brushBarBackground != null) { brushBarBackground.Dispose (); }
			brushBarBackground = new SolidBrush (ColorBarBackground);
		}

		protected override void barzt ()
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

		protected override void UJErhiy ()
		{
			ApplyFootprintViewMode ();
			ApplyActionBarViewMode ();
		}

		protected override void XgEknPy ()
		{
			if (orderFlow != null) {
				orderFlow.XwQiOM ();
			}
		}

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

		private void ApplyFootprintViewMode ()
		{
			if (eIeFly == false || DBRRn () == false) { return; }

			barWidth = GetBarWidth (FootprintViewMode);
			ChartControl.BarSpaceIntern = barWidth;

			if (XZqYWBy != null) {
				XZqYWBy [1].Text = Utilities.DescriptionEnumConverter.GetDescription (FootprintViewMode);
			}

			UpdateLayout ();
		}

		private void ApplyActionBarViewMode ()
		{
			if (eIeFly == false || DBRRn () == false) { return; }

			actionBarWidth = GetBarWidth (ActionBarViewMode);

			if (XZqYWBy != null) {
				XZqYWBy [2].Text = Utilities.DescriptionEnumConverter.GetDescription (ActionBarViewMode);
			}

			UpdateLayout ();
		}

		private void UpdateLayout ()
		{
			if (eIeFly == false || DBRRn () == false || FontGlobal == null) { return; }

			SizeF textSize;
			using (Graphics graphics = ChartControl.CreateGraphics ()) { textSize = graphics.MeasureString ("00000000", FontGlobal); }
			leftPriceWidth = (int)(textSize.Width + 5);
			leftVolumeWidth = (int)(textSize.Width + 5);

			leftPanelWidth = 0;
			if (LeftShowPrice == true) { leftPanelWidth += leftPriceWidth + 1; }
			if (LeftShowTickTotalVolume == true) { leftPanelWidth += leftVolumeWidth + 1; }
			if (LeftShowTickHistogram == true) { leftPanelWidth += leftHistogramWidth + 1; }

			actionBarMargin = 0;
			if (ActionBarShow == true) {
				int width = (ActionBarHideOnHistorical == true) ? Math.Max (actionBarWidth, barWidth) : actionBarWidth;
				actionBarMargin += width + (2 * actionBarGap);
			}

			int rowHeight;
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

			ChartControl.BarMarginLeft = leftPanelWidth;
			ChartControl.BarMarginRight = ChartControl.Width - ChartControl.CanvasRight - ChartControl.ChartPanel.Margin.Horizontal + actionBarMargin;
			ucxMJI = FontGlobal.GetHeight () + 2f;
			UBHmaa = totalsPanelHeight;
			mAwpQy = 0;
			ChartControl.Refresh ();
		}

		protected override void uDEESBy ()
		{
			pjyXIC = null;
			XZqYWBy = null;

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

			menuFootprint.Opening += new CancelEventHandler (FootprintMenuOpening);
			menuActionBar.Opening += new CancelEventHandler (ActionBarMenuOpening);
			menuShow.Opening += new CancelEventHandler (VisibilityMenuOpening);

			pHKEkz[] visibilityItems = new pHKEkz[] {
				new pHKEkz ("", "Totals: Session Letter", "", 0),
				new pHKEkz ("", "Totals: Ask", "", 1),
				new pHKEkz ("", "Totals: Bid", "", 2),
				new pHKEkz ("", "Totals: Delta", "", 3),
				new pHKEkz ("", "Totals: Max Delta", "", 4),
				new pHKEkz ("", "Totals: Min Delta", "", 5),
				new pHKEkz ("", "Totals: Cum. Delta", "", 6),
				new pHKEkz ("", "Totals: Cum. Delta/Volume", "", 7),
				new pHKEkz ("", "Totals: Volume", "", 8),
				new pHKEkz ("", "Totals: Cum. Volume", "", 9),
				new pHKEkz ("", "Left: Price", "", 10),
				new pHKEkz ("", "Left: Total Volume", "", 11),
				new pHKEkz ("", "Left: Bid/Ask Histogram", "", 12),
				new pHKEkz ("", "Left: Bid In Histogram First", "", 13),
				new pHKEkz ("", "Action Bar", "", 14),
				new pHKEkz ("", "Action Bar: Hide On Historical Data", "", 15),
				new pHKEkz ("", "Candle Bars", "", 16),
				new pHKEkz ("", "Grid Lines", "", 17),
				new pHKEkz ("", "Unfinished Business", "", 18),
				new pHKEkz ("", "Zero Bid/Ask Inside Bar", "", 19),
				new pHKEkz ("", "Bid=Ask Inside Bar", "", 20),
				new pHKEkz ("", "Point Of Control Line", "", 21),
				new pHKEkz ("", "1st Value Area Lines", "", 22),
				new pHKEkz ("", "2nd Value Area Lines", "", 23)
			};
			pHKEkz[] viewModeItems = pORSCg (typeof (EOFCViewMode));

			GbLYs (viewModeItems, menuFootprint, new EventHandler (FootprintViewModeClick), false);
			GbLYs (viewModeItems, menuActionBar, new EventHandler (ActionBarViewModeClick), false);
			GbLYs (visibilityItems, menuShow, new EventHandler (VisibilityMenuClick), true);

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

			pjyXIC = new ToolStripItem[] {
				new ToolStripSeparator (),
				menuItemShow,
				menuItemActionBar,
				menuItemFootprint
			};

			XZqYWBy = new ToolStripItem[] {
				new ToolStripSeparator (),
				buttonFootprint,
				buttonActionBar,
				buttonShow
			};
		}

		protected void LoadHistoricalBar (int barIndex)
		{
			if (UjYxjw == null || UjYxjw.UnitBars == null || UjYxjw.UnitBars.Count == 0) { return; }

			if (barIndex < 0 || barIndex >= UjYxjw.IndicatorBars.Count) { return; }

			if (UjYxjw.UnitBars.Period.Id != PeriodType.Tick) { return; }

			if (LoadHistoricalData == false) { return; }

			IBar bar = UjYxjw.IndicatorBars.Get (barIndex);
			if (bar == null) { return; }

			DateTime barTime = bar.Time.ToUniversalTime ();

			double renkoLow = bar.Open;
			double renkoHigh = bar.Open;

			bool repeatTrade = false;

			if (UjYxjw.IndicatorBars.Period.Id != PeriodType.Volume && UjYxjw.IndicatorBars.Period.Id != PeriodType.Range) {
				if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Renko) {
					if (barIndex == 0) {
						renkoLow = bar.Open - (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
						renkoHigh = bar.Open + (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
					} else {
						IBar previousBar = UjYxjw.IndicatorBars.Get (barIndex - 1);

						if (previousBar.Open < previousBar.Close) {
							renkoLow = previousBar.Low - (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
							renkoHigh = previousBar.High + (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
						} else {
							renkoLow = previousBar.Low - (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
							renkoHigh = previousBar.High + (UjYxjw.IndicatorBars.Period.Value * UjYxjw.TickSize);
						}

						repeatTrade = true;
					}
				} else if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Tick) {
					remainingTicks = UjYxjw.IndicatorBars.Period.Value;
				} else if (unitBarIndex == 0) {
					DateTime firstTradeTime = UjYxjw.UnitBars.Get (unitBarIndex).Time.ToUniversalTime ();
					if (firstTradeTime >= barTime) {
						return;
					}
					if (barIndex > 0 && firstTradeTime < UjYxjw.IndicatorBars.GetTimeEnd (barIndex - 1).ToUniversalTime ()) {
						return;
					}
				}
			}

			while (unitBarIndex < UjYxjw.UnitBars.Count)
			{
				IBar unitBar = UjYxjw.UnitBars.Get (unitBarIndex);
				if (unitBar == null) { break; }

				DateTime tradeTime = unitBar.Time.ToUniversalTime ();
				double tradePrice = UjYxjw.UnitBars.GetClose (unitBarIndex);
				long unitVolume = UjYxjw.UnitBars.GetVolume (unitBarIndex);
				long tradeVolume = unitVolume;

				bool lastTradeOfBar = false;

				if (repeatTrade == true) {
					tradeVolume = 1L;
				}

				// a tick or volume bar ends at its last trade: a later trade (a new session's) is left for a later bar
				if ((UjYxjw.IndicatorBars.Period.Id == PeriodType.Tick || UjYxjw.IndicatorBars.Period.Id == PeriodType.Volume) && tradeTime > barTime) {
					break;
				}

				if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Volume) {
					if (carriedVolume > 0) {
						tradeVolume = Math.Min (carriedVolume, UjYxjw.IndicatorBars.Period.Value);
						carriedVolume -= tradeVolume;
					} else {
						if (barVolume + unitVolume >= UjYxjw.IndicatorBars.Period.Value) {
							tradeVolume = UjYxjw.IndicatorBars.Period.Value - barVolume;
						}
						carriedVolume = unitVolume - tradeVolume;
					}
				} else if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Range) {
					if (tradePrice < bar.Low || tradePrice > bar.High) {
						break;
					}
				} else if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Renko) {
					if (tradePrice <= renkoLow || tradePrice >= renkoHigh) {
						lastTradeOfBar = true;
					}
				} else if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Tick) {
					if (remainingTicks-- == 0) {
						break;
					}
				} else if (tradeTime >= barTime) {
					break;
				}

				UKAqCk (barIndex, tradeTime, bar.Open, bar.Close, bar.Low, bar.High, tradePrice, 0.0, 0.0, tradeVolume, firstTradeOfBar, firstTradeOfSession, true);

				firstTradeOfSession = false;
				firstTradeOfBar = false;
				barVolume += tradeVolume;
				pbsGLY = tradeTime;
				sessionTradeCount++;

				if (carriedVolume > 0) {
					break;
				}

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

		protected override void ZXXjc ()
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
		protected override void XBpyyky ()
		{
			ResetAlert (UNPSufy + "_Alert_CD_Reverse");
			ResetAlert (UNPSufy + "_Alert_CD_Order");
			ResetAlert (UNPSufy + "_Alert_OrderLow");
			ResetAlert (UNPSufy + "_Alert_OrderHigh");
			ResetAlert (UNPSufy + "_Alert_DeltaValue");
			ResetAlert (UNPSufy + "_Alert_InsideZero");
			ResetAlert (UNPSufy + "_Alert_InsideSame");

			pnmuHly profile = orderFlow.ufEJOMy (CurrentBar);
			if (profile == null) { return; }

			try {
				OrderFlowProfile barData = orderFlow.XXHiLc (CurrentBar);
				if (barData == null) { return; }

				long delta = barData.Volume [1] - barData.Volume [0];

				// Send notification when delta value is reached downwards, or is greater than value specified
				foreach (long value in alertDeltaValues) {
					if ((value <= 0 && delta < value && lastDelta >= value) || (value >= 0 && delta > value && lastDelta <= value)) {
						Alert (UNPSufy + "_Alert_DeltaValue", Priority.Medium,
							string.Format ("{0}Delta is {3} than {1} ({2})",
								string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ",
								value, delta, delta < value ? "lower" : "greater"),
							AlertSoundDeltaValue, 0, Color.Gold, Color.Black);
						break;
					}
				}

				lastDelta = delta;
			} catch { }

			if (FirstTickOfBar == true && CurrentBar > profile.uCOPE) {
				try {
					if (CurrentBar > profile.uCOPE + 1) {
						long cumulativeDelta = profile.XKEMmUy [CurrentBar - 1] [0];
						long previousCumulativeDelta = profile.XKEMmUy [CurrentBar - 2] [0];

						long absoluteDelta = Math.Abs (cumulativeDelta);
						int digits = absoluteDelta.ToString ().Length;
						long absolutePreviousDelta = Math.Abs (previousCumulativeDelta);
						int previousDigits = absolutePreviousDelta.ToString ().Length;

						if ((cumulativeDelta >= 0 && previousCumulativeDelta < 0) || (cumulativeDelta < 0 && previousCumulativeDelta >= 0)) {
							Alert (UNPSufy + "_Alert_CD_Reverse", Priority.Medium,
								string.Format ("{0}Cumulative delta reversed value from {1} to {2}", string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ", previousCumulativeDelta, cumulativeDelta),
								AlertSoundCumulativeDelta, 0, Color.Yellow, Color.Black);
						} else if (digits != previousDigits) {
							Alert (UNPSufy + "_Alert_CD_Order", Priority.Medium,
								string.Format ("{0}Cumulative delta order {1} from {2} to {3}", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] "),
									digits > previousDigits ? "increased" : "decreased",
									Math.Abs (previousCumulativeDelta).ToString ().Length, Math.Abs (cumulativeDelta).ToString ().Length),
								AlertSoundCumulativeDelta, 0, Color.Yellow, Color.Black);
						}
					}

					OrderFlowProfile previousBar = orderFlow.XXHiLc (CurrentBar - 1);
					if (previousBar == null) { return; }

					if (previousBar.PriceLevels [Low [1]] [0] > 0 && previousBar.PriceLevels [Low [1]] [1] > 0) {
						Alert (UNPSufy + "_Alert_OrderLow", Priority.Medium,
							string.Format ("{0}Unfinished business at low", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ")),
							AlertSoundLow, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
					}

					if (previousBar.PriceLevels [High [1]] [0] > 0 && previousBar.PriceLevels [High [1]] [1] > 0) {
						Alert (UNPSufy + "_Alert_OrderHigh", Priority.Medium,
							string.Format ("{0}Unfinished business at high", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ")),
							AlertSoundHigh, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
					}

					bool zeroBidAlerted = false;
					bool zeroAskAlerted = false;
					bool sameBidAskAlerted = false;

					foreach (double price in previousBar.PriceLevels.Keys) {
						if (UjYxjw.Compare (price, Low [1]) != 0 && UjYxjw.Compare (price, High [1]) != 0) {
							if (previousBar.PriceLevels [price] [0] == 0 && !zeroBidAlerted) {
								Alert (UNPSufy + "_Alert_InsideZero", Priority.Medium,
									string.Format ("{0}Zero Bid inside bar", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ")),
									AlertSoundInsideZero, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
								zeroBidAlerted = true;
							}

							if (previousBar.PriceLevels [price] [1] == 0 && !zeroAskAlerted) {
								Alert (UNPSufy + "_Alert_InsideZero", Priority.Medium,
									string.Format ("{0}Zero Ask inside bar", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ")),
									AlertSoundInsideZero, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);
								zeroAskAlerted = true;
							}

							if (previousBar.PriceLevels [price] [0] == previousBar.PriceLevels [price] [1] && !sameBidAskAlerted) {
								Alert (UNPSufy + "_Alert_InsideSame", Priority.Medium,
									string.Format ("{0}Bid=Ask inside bar", (string.IsNullOrEmpty (DtDyyy) ? "" : "[" + DtDyyy + "] ")),
									AlertSoundInsideSame, 0, System.Drawing.Color.Orange, System.Drawing.Color.Black);

								sameBidAskAlerted = true;
							}
						}
					}
				} catch { }
			}
		}

		protected override void upHlwl ()
		{
		}

		/// <summary>
		/// An implementation of onBarsUpdate()
		/// </summary>
		protected override bool uUTpKJ ()
		{
			// Create the order flow data object
			if (orderFlow == null) {
				orderFlow = new qZldey (
					kYDlk,
					UjYxjw,
					UjYxjf,
					true
					);
			}

			// Variables to hold cumulative/minimum/maximum values
			lastDelta = 0L;

			tradeIndex = -1;

			barVolume = 0L;
			firstTradeOfBar = true;
			firstTradeOfSession = true;

			return true;
		}

		/// <summary>
		/// An implementation of onBarUpdate()
		/// </summary>
		protected override void LBAnVx ()
		{
			if (orderFlow == null) { return; }

			DateTime barTime = Time [0].ToUniversalTime ();

			DateTime sessionBegin = DateTime.MinValue;
			DateTime sessionEnd = DateTime.MinValue;
			bool inSession = UjYxjf.GetSessionBeginEnd (barTime, out sessionBegin, out sessionEnd, true);

			if (CurrentBar > ufIncWy) {
				if (UjYxjf.IsNewSession) {
					sessionTradeCount = 0;
					firstTradeOfSession = true;
					carriedVolume = 0;
				}

				barVolume = 0;
				firstTradeOfBar = true;

				lastDelta = 0;
			}

			ufIncWy = CurrentBar;

			if (inSession == false) { return; }

			if (kYDlk.HistoricalData) {
				LoadHistoricalBar (CurrentBar);
				return;
			}

			// Only enter every tick when more processing is required
			if (uvqKyoy == true && FirstTickOfBar == false) {
				return;
			}

			// Enter trade into the order flow
			if (lastPrice != 0 && lastPrice >= Low [0] && lastPrice <= High [0]) {
				// Skip trades older than the last processed one
				if (lastTradeTime < pbsGLY) {
					return;
				}

				long tradeVolume = lastVolume;
				if (UjYxjw.IndicatorBars.Period.Id == PeriodType.Volume) {
					if (carriedVolume > 0) {
						tradeVolume = Math.Min (carriedVolume, UjYxjw.IndicatorBars.Period.Value);
						carriedVolume -= tradeVolume;
					} else {
						if ((barVolume + lastVolume) > UjYxjw.IndicatorBars.Period.Value) {
							tradeVolume = UjYxjw.IndicatorBars.Period.Value - barVolume;
						}
						carriedVolume = lastVolume - tradeVolume;
					}
				}

				UKAqCk (CurrentBar, lastTradeTime, Open [0], Close [0], Low [0], High [0], lastPrice, lastBid, lastAsk, tradeVolume, firstTradeOfBar, firstTradeOfSession, false);

				firstTradeOfSession = false;
				firstTradeOfBar = false;

				barVolume += tradeVolume;
				pbsGLY = lastTradeTime;
				tradeIndex++;
				sessionTradeCount++;
			}
		}

		protected override void LnXwmc ()
		{
			if (orderFlow != null) {
				orderFlow.XwQiOM ();
			}
		}

		/// <summary>
		/// Called when new trade data is arrived to be added to the orderflow
		/// </summary>
		protected override void XArYUN (ProfileBar trade)
		{
			if (trade == null) { return; }

			// Filter out anything that the trade filter mode has set to be removed
			if ((TradeFilterMode == ETradeFilterMode.OnlyLargerThan && trade.Volume <= TradeFilterSize)
				|| (TradeFilterMode == ETradeFilterMode.OnlySmallerThan && trade.Volume >= TradeFilterSize)) {
				trade.Volume = 0;
			}

			orderFlow.XArYUN (trade);
		}

		/// <summary>
		/// Record market data
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMarketData (NinjaTrader.Data.MarketDataEventArgs e)
		{
			if (DBRRn () && LUGEWM && uzxdMs) {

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

		private int GetTPOIndex (int barIndex)
		{
			pnmuHly profile = orderFlow.ufEJOMy (barIndex);
			if (profile == null) { return -1; }

			DateTime barTime = UjYxjw.IndicatorBars.GetTime (barIndex).ToUniversalTime ();

			TimeSpan timeSpan = barTime - profile.LmRinC.AddMinutes (1.0);

			return (int)((double)(int)timeSpan.TotalMinutes / TPOLength);
		}

		private string GetTPOChar (int tpoIndex)
		{
			if (tpoIndex < 0) { return string.Empty; }

			return TPOChars.Substring (tpoIndex % TPOChars.Length, 1);
		}

		private Color GetTPOColor (int tpoIndex)
		{
			if (tpoIndex < 0) { return ColorBackgroundTotals; }

			return tpoColors [tpoIndex % tpoColors.Count];
		}

		private Color GetShadedColor (long value, long maximum, Color color)
		{
			if (value == 0 || maximum == 0) {
				return Color.White;
			}

			int alpha = OpacityMin + (int)(175.0 * (value / (double)maximum));

			alpha = Math.Max (Math.Min (alpha, OpacityMax), 0);

			return Color.FromArgb (alpha, color);
		}

		public override void pbZjyAy (System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, double minPrice, double maxPrice)
		{
			if (eIeFly == false) { return; }
			if (InHitTest == true) { return; }

			// Calculate the bar to start drawing at
			firstDrawBar = Math.Max (MNQwoy - 1, 0);

			// Calculate the bar to stop drawing at
			lastDrawBar = uffoOD;
			if (ActionBarShow == true && ActionBarHideOnHistorical == true && uffoOD < Count - 1) {
				lastDrawBar += 1;
			}

			DrawVerticalGridLines ();
			DrawHorizontalGridLines ();
			DrawBars ();
			DrawActionBar ();
			XjMeLhy (nMkmL, cNALP);
			DrawLeftPanel ();
			DrawTotalsPanel ();
		}

		private void DrawVerticalGridLines ()
		{
			if (eIeFly == false) { return; }

			if (DrawGridLines == false) { return; }
			if (PenGridLine == null) { return; }

			for (int i = lastDrawBar; i >= firstDrawBar; i--) {
				int x = (int)(LoRqnn (i) + (ChartControl.BarSpaceIntern * 0.5));

				nMkmL.DrawLine (PenGridLine, x, cNALP.Bottom, x, cNALP.Top);
			}
		}

		private void DrawHorizontalGridLines ()
		{
			if (eIeFly == false) { return; }

			if (DrawGridLines == false) { return; }
			if (PenGridLine == null) { return; }

			double startPrice = Instrument.MasterInstrument.Round2TickSize (pLQMZF) + (TickSize * 0.5);

			for (double price = startPrice; price > xFSQey; price -= TickSize) {
				int y = pKnzpG (price);

				nMkmL.DrawLine (PenGridLine, cNALP.Left, y, cNALP.Right, y);
			}
		}


		private void DrawBar (pnmuHly profile, OrderFlowProfile barData, int barIndex, int left, int right, bool drawText)
		{
			if (eIeFly == false) { return; }

			if (left > right) { return; }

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

					int candleTopY = pKnzpG (candleTop + (TickSize * 0.5)) + 1;
					int candleBottomY = pKnzpG (candleBottom - (TickSize * 0.5)) - 1;

					nMkmL.FillRectangle (candleBrush, left + 1, candleTopY, candleWidth, candleBottomY - candleTopY + 1);

					cellLeft += candleWidth + 1;
				}
			} else {
				// Leave room for the candle bar
				if (DrawCandleBars == true) {
					cellLeft += candleWidth + 1;
				}
			}

			int barTop = pKnzpG (high + (TickSize * 0.5));
			int barBottom = pKnzpG (low - (TickSize * 0.5));
			int cellWidth = right - cellLeft;

			int middle = (int)Math.Floor (((double)cellLeft + right) / 2.0);

			Pen pen = barData != null && (barData.Volume [1] + barData.Volume [0]) > 0L ? penBorderTraded : penBorder;

			if (!drawText) {
				for (double price = low; price < UjYxjw.Round (high + 0.5 * TickSize); price = UjYxjw.Round (price + TickSize)) {
					int priceTop = pKnzpG (price + (TickSize * 0.5));
					int priceBottom = pKnzpG (price - (TickSize * 0.5));
					int priceHeight = priceBottom - priceTop - 1;

					cell = new RectangleF (cellLeft, priceTop + 1, cellWidth, priceHeight);
					nMkmL.FillRectangle (brushBarBackground, cell);
				}

				nMkmL.DrawRectangle (pen, cellLeft - 1, barTop, right - cellLeft + 1, barBottom - barTop);

				if (!isActionBar && FootprintViewMode == EOFCViewMode.BidAskLadder || isActionBar && ActionBarViewMode == EOFCViewMode.BidAskLadder) {
					nMkmL.DrawLine (pen, middle, barTop, middle, barBottom);
				}
			}

			if (FontGlobal == null) { return; }

			if (!isActionBar && profile == null) { return; }

			if (barData == null) { return; }

			if (barData.PriceLevels == null) { return; }

			if (barData.PriceLevels.Count == 0) { return; }

			string separator = "x";
			SizeF separatorSize = nMkmL.MeasureString (separator, FontGlobal);

			long bid = 0L;
			long ask = 0L;
			long delta = 0L;
			long volume = 0L;
			long maximum = 0L;

			bool fillCell = true;
			bool drawValue = true;
			bool highlight = false;

			string text = "0";

			bool showUnfinished = DrawUnfinishedBusiness && !isActionBar && barIndex != ufIncWy;
			bool showInsideZero = DrawInsideZeroBidAsk && !isActionBar && barIndex != ufIncWy;
			bool showInsideSame = DrawInsideSameBidAsk && !isActionBar && barIndex != ufIncWy;

			bool hasZeroBid = false;
			bool hasZeroAsk = false;
			bool hasSameBidAsk = false;

			foreach (double price in barData.PriceLevels.Keys) {

				maximum = 0L;

				fillCell = true;
				drawValue = true;
				highlight = false;

				text = "0";

				brushCell.Color = Color.FromArgb (150, Color.White);

				int cellTop = pKnzpG (price + (TickSize * 0.5));
				int cellBottom = pKnzpG (price - (TickSize * 0.5));
				int cellHeight = cellBottom - cellTop - 1;

				cell = new RectangleF (cellLeft, cellTop + 1, cellWidth, cellHeight);

				bid = barData.PriceLevels [price] [0];
				ask = barData.PriceLevels [price] [1];
				delta = ask - bid;

				volume = ask + bid;

				int sideWidth = 0;

				EOFCViewMode viewMode = isActionBar ? ActionBarViewMode : FootprintViewMode;

				switch (viewMode) {
				case EOFCViewMode.BidAsk:
					fillCell = false;
					drawValue = false;
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.UdGJwN [2]);

					if (delta > 0) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintDown);
					}

					if (!drawText) {
						nMkmL.FillRectangle (brushWhite, cell);
						nMkmL.FillRectangle (brushCell, cell);
					}

					if (drawText) {
						nMkmL.DrawString (separator, FontGlobal, brushText, cell, uoysbHy);
					}

					if (cell.Width - separatorSize.Width > 4f) {
						sideWidth = (int)((cell.Width - separatorSize.Width) / 2f);

						RectangleF bidCell = new RectangleF (cell.Left, cell.Top, sideWidth + 1f, cell.Height);
						RectangleF askCell = new RectangleF (cell.Left + sideWidth + separatorSize.Width, cell.Top, sideWidth, cell.Height);

						if (drawText) {
							nMkmL.DrawString (bid.ToString (), FontGlobal, brushText, bidCell, uoysSXy);
							nMkmL.DrawString (ask.ToString (), FontGlobal, brushText, askCell, uoysbwy);
						}
					}

					break;
				case EOFCViewMode.BidAskLadder:

					fillCell = false;
					drawValue = false;
					highlight = false;

					RectangleF bidLadderCell = new RectangleF (cell.Left, cell.Top, middle - cell.Left, cell.Height);
					RectangleF askLadderCell = new RectangleF (middle + 1, cell.Top, cell.Right - middle - 1f, cell.Height);

					maximum = (isActionBar ? barData.Counters [0] : profile.UFVLMGy [0]);

					brushCell.Color = bid >= ask ? GetShadedColor (bid, maximum, ColorFootprintDown) : Color.White;

					if (!drawText) {
						nMkmL.FillRectangle (brushWhite, bidLadderCell);
						nMkmL.FillRectangle (brushCell, bidLadderCell);
					}

					maximum = (isActionBar ? barData.Counters [1] : profile.UFVLMGy [1]);

					brushCell.Color = ask >= bid ? GetShadedColor (ask, maximum, ColorFootprintUp) : Color.White;

					if (!drawText) {
						nMkmL.FillRectangle (brushWhite, askLadderCell);
						nMkmL.FillRectangle (brushCell, askLadderCell);
					}

					if (cell.Width < 4f) {
						return;
					}

					bool highlightLadder = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));

					bidLadderCell = new RectangleF (cell.Left, cell.Top, middle - cell.Left - 1f, cell.Height);
					askLadderCell = new RectangleF (middle + 2, cell.Top, cell.Right - middle - 2f, cell.Height);

					if (drawText) {
						nMkmL.DrawString (bid.ToString (), (bid < ask || bid <= 0) ? FontGlobal : FontBidAskHigh, brushText, bidLadderCell, uoysSXy);

						if (highlightLadder == true && bid >= ask) {
							nMkmL.DrawRectangle (PenHighestCell, bidLadderCell.Left + penOffset - 1, bidLadderCell.Top + penOffset - 1, bidLadderCell.Width + 2 - 2 * penOffset, bidLadderCell.Height + 2 - 2 * penOffset);
						}

						nMkmL.DrawString (ask.ToString (), (ask < bid || ask <= 0) ? FontGlobal : FontBidAskHigh, brushText, askLadderCell, uoysbwy);

						if (highlightLadder == true && ask >= bid) {
							nMkmL.DrawRectangle (PenHighestCell, askLadderCell.Left + penOffset - 1, askLadderCell.Top + penOffset - 1, askLadderCell.Width + 2 - 2 * penOffset, askLadderCell.Height + 2 - 2 * penOffset);
						}
					}

					break;
				case EOFCViewMode.BidAskHistogram:
					drawValue = false;
					fillCell = false;
					highlight = false;

					if (!drawText) {
						nMkmL.FillRectangle (brushWhite, cell);
						nMkmL.FillRectangle (brushCell, cell);
					} else {
						maximum = barData.Counters [2];

						if (volume > 0 && maximum > 0) {
							int histogramWidth = (int)Math.Max (1.0, (volume / (double)maximum) * cell.Width);
							System.Drawing.RectangleF histogramCell = new RectangleF (cell.Left, cell.Top, histogramWidth, cell.Height);

							brushCell.Color = GetShadedColor (volume, maximum, delta > 0 ? ColorFootprintUp : ColorFootprintDown);

							nMkmL.FillRectangle (brushWhite, histogramCell);
							nMkmL.FillRectangle (brushCell, histogramCell);
							nMkmL.DrawLine (PenGridLine, histogramCell.Right, histogramCell.Top, histogramCell.Right, histogramCell.Bottom);
						}

						nMkmL.DrawString (separator, FontGlobal, brushText, cell, uoysbHy);

						if (cell.Width - separatorSize.Width > 4f) {
							sideWidth = (int)((cell.Width - separatorSize.Width) / 2f);
							RectangleF bidCell = new RectangleF (cell.Left, cell.Top, sideWidth + 1f, cell.Height);
							RectangleF askCell = new RectangleF (cell.Left + sideWidth + separatorSize.Width, cell.Top, sideWidth, cell.Height);

							nMkmL.DrawString (bid.ToString (), FontGlobal, brushText, bidCell, uoysSXy);
							nMkmL.DrawString (ask.ToString (), FontGlobal, brushText, askCell, uoysbwy);
						}
					}
					break;
				case EOFCViewMode.Delta:
					highlight = ((Math.Abs (delta) == barData.Counters[5]) && (barData.Counters[5] > 0L));
					text = delta.ToString ();

					if (delta > 0) {
						maximum = (isActionBar ? barData.Counters [4] : profile.LZiCDyy [1]);

						brushCell.Color = GetShadedColor (delta, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						maximum = (isActionBar ? barData.Counters [3] : profile.LZiCDyy [0]);

						brushCell.Color = GetShadedColor (-delta, -maximum, ColorFootprintDown);
					}
					break;
				case EOFCViewMode.DeltaPercent:
					highlight = ((Math.Abs (delta) == barData.Counters[5]) && (barData.Counters[5] > 0L));

					int percent = (int)(volume > 0 ? (delta / (double)volume) * 100 : 0);
					text = ((long)(Math.Abs (percent))).ToString ();

					brushCell.Color = GetShadedColor (Math.Abs (percent), 100, percent > 0 ? ColorFootprintUp : ColorFootprintDown);
					break;
				case EOFCViewMode.GraduatedVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.UdGJwN [2]);
					text = volume.ToString ();

					brushCell.Color = GetShadedColor (volume, maximum, ColorVolume);
					break;
				case EOFCViewMode.DeltaColouredVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					text = volume.ToString ();

					if (delta > 0) {
						maximum = (isActionBar ? barData.Counters [4] : profile.LZiCDyy [1]);

						brushCell.Color = GetShadedColor (delta, maximum, ColorFootprintUp);
					} else if (delta < 0) {
						maximum = (isActionBar ? barData.Counters [3] : profile.LZiCDyy [0]);

						brushCell.Color = GetShadedColor (-delta, -maximum, ColorFootprintDown);
					}
					break;
				case EOFCViewMode.HighLowVolume:
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));
					maximum = (isActionBar ? barData.Counters [2] : profile.UdGJwN [2]);
					text = volume.ToString ();

					if (ask > bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintUp);
					} else if (ask == bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorVolume);
					} else if (ask < bid) {
						brushCell.Color = GetShadedColor (volume, maximum, ColorFootprintDown);
					}
					break;
				case EOFCViewMode.VolumeHistogram:
					drawValue = false;
					fillCell = false;
					highlight = ((volume == barData.Counters[2]) && (barData.Counters[2] > 0L));

					if (drawText) {
						maximum = (isActionBar ? barData.Counters [2] : profile.UdGJwN [2]);

						if (volume != 0L && maximum != 0L) {
							int histogramWidth = (int)Math.Max (1.0, (volume / (double)maximum) * cell.Width);
							cell = new RectangleF (cell.Left, cell.Top, histogramWidth, cell.Height);

							brushCell.Color = GetShadedColor (volume, maximum, delta > 0 ? ColorFootprintUp : ColorFootprintDown);

							nMkmL.FillRectangle (brushWhite, cell);
							nMkmL.FillRectangle (brushCell, cell);
							nMkmL.DrawLine (PenGridLine, cell.Right, cell.Top, cell.Right, cell.Bottom);
						}
					}
					break;
				}

				if (!drawText) {
					if (fillCell) {
						nMkmL.FillRectangle (brushWhite, cell);
						nMkmL.FillRectangle (brushCell, cell);
					}
				} else {
					if (drawValue) {
						nMkmL.DrawString (text, FontGlobal, brushText, cell, uoysSXy);
					}

					if (highlight) {
						nMkmL.DrawRectangle (PenHighestCell, cell.Left + penOffset - 1, cell.Top + penOffset - 1, cell.Width + 2 - 2 * penOffset, cell.Height + 2 - 2 * penOffset);
					}

					if (showUnfinished == true) {
						if (UjYxjw.Compare (price, low) == 0 || UjYxjw.Compare (price, high) == 0) {
							if (bid > 0 && ask > 0) {
								Color color = (bid > ask) ? ColorCandleDown : ((bid == ask) ? ColorCandleNeutral : ColorCandleUp);
								cell = new RectangleF (cellLeft + 1, cellTop + 1, 8f, cellHeight - 1);
								using (SolidBrush markerBrush = new SolidBrush (color)) {
									nMkmL.FillEllipse (markerBrush, cell);
								}
								using (Pen markerPen = new Pen (Color.Black)) {
									nMkmL.DrawEllipse (markerPen, cell);
								}
							}
						}
					}

					if (showInsideZero == true && UjYxjw.Compare (price, low) != 0 && UjYxjw.Compare (price, high) != 0) {
						if (bid == 0 || ask == 0) {
							if (bid == 0) {
								hasZeroBid = true;
							}

							if (ask == 0) {
								hasZeroAsk = true;
							}
						}
					}

					if (showInsideSame == true && UjYxjw.Compare (price, low) != 0 && UjYxjw.Compare (price, high) != 0 && bid == ask) {
						hasSameBidAsk = true;
					}
				}
			}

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

				nMkmL.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				SmoothingMode smoothingMode = nMkmL.SmoothingMode;
				nMkmL.SmoothingMode = SmoothingMode.HighQuality;
				nMkmL.FillPolygon (arrowBrush, arrow);
				nMkmL.SmoothingMode = smoothingMode;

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

				nMkmL.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				SmoothingMode smoothingMode = nMkmL.SmoothingMode;
				nMkmL.SmoothingMode = SmoothingMode.HighQuality;
				nMkmL.FillPolygon (arrowBrush, arrow);
				nMkmL.SmoothingMode = smoothingMode;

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

				nMkmL.DrawLine (arrowPen, arrowX, lineBottom, arrowX, lineTop);

				SmoothingMode smoothingMode = nMkmL.SmoothingMode;
				nMkmL.SmoothingMode = SmoothingMode.HighQuality;
				nMkmL.FillPolygon (arrowBrush, arrow);
				nMkmL.SmoothingMode = smoothingMode;

				arrowBrush.Dispose ();
				arrowPen.Dispose ();
			}
		}

		private void DrawBars ()
		{
			if (eIeFly == false) { return; }

			// Calculate the right edge of the last bar
			double barRight = Math.Floor (LoRqnn (lastDrawBar) + (ChartControl.BarSpaceIntern * 0.5));
			double barLeft = barRight;

			// Draw order flow for each bar
			for (int i = lastDrawBar; i >= firstDrawBar; i--) {
				barRight = barLeft;

				// Calculate the bar's left
				barLeft = Math.Floor (LoRqnn (i) - (ChartControl.BarSpaceIntern * 0.5));

				// Don't draw order flow over the left panel
				if (barRight < leftPanelWidth) { break; }

				NinjaTrader.Data.IBar bar = Bars.Get (i);
				if (bar == null) { break; }

				OrderFlowProfile barData = orderFlow.XXHiLc (i);
				pnmuHly profile = orderFlow.ufEJOMy (i);

				DrawBar (profile, barData, i, (int)barLeft, (int)barRight, false);

				if (barData != null) {
					DrawValueArea (barData.Levels [0], barData.Levels [1], barData.Levels [2], barData.Levels [3], barData.Levels [4], (int)barLeft, (int)barRight);
				}

				DrawBar (profile, barData, i, (int)barLeft, (int)barRight, true);
			}
		}

		private void DrawActionBar ()
		{
			if (eIeFly == false) { return; }

			if (PenGridLine == null) { return; }

			if (ActionBarShow == true) {
				if (ActionBarHideOnHistorical == false || uffoOD >= (Bars.Count - 1)) {
					int x = (int)(LoRqnn (lastDrawBar) + ChartControl.BarSpaceIntern / 2.0) + actionBarGap;

					nMkmL.DrawLine (PenGridLine, x, cNALP.Top, x, cNALP.Bottom);

					if (ActionBarHideOnHistorical == false || uffoOD == (Bars.Count - 1)) {
						DrawBar (null, orderFlow.iSgIa (), -1, x, x + actionBarWidth, false);
						DrawBar (null, orderFlow.iSgIa (), -1, x, x + actionBarWidth, true);
					}
				}
			}
		}

		private void DrawLeftPanel ()
		{
			if (eIeFly == false) { return; }

			if (PenGridLine == null) { return; }

			if (LeftShowPrice == false && LeftShowTickHistogram == false && LeftShowTickTotalVolume == false) { return; }

			SolidBrush brushBackground = new SolidBrush (ColorBackgroundLeft);

			double brightness = (ColorBackgroundLeft.R + ColorBackgroundLeft.G + ColorBackgroundLeft.B) / 3d;
			SolidBrush brushPrice = new SolidBrush (brightness > 127d ? Color.Black : Color.White);
			SolidBrush brushVolume = new SolidBrush (Color.White);
			SolidBrush brushFirst = new SolidBrush (Color.White);
			SolidBrush brushSecond = new SolidBrush (Color.White);

			if (LeftShowPrice == true || LeftShowTickTotalVolume == true) {
				if (FontGlobal == null) { return; }
			}

			string text = string.Empty;
			double price = UjYxjw.Round (pLQMZF);
			double lowestPrice = UjYxjw.Round (xFSQey);

			nMkmL.FillRectangle (brushBackground, cNALP.Left, cNALP.Top, leftPanelWidth, cNALP.Height);

			pnmuHly profile = orderFlow.ufEJOMy (Math.Max (uffoOD, 0));

			int columnRight = leftPanelWidth;
			int columnLeft = columnRight;
			int x = 0;

			while (price >= lowestPrice - TickSize * 0.5) {
				int rowTop = pKnzpG (price + TickSize * 0.5);
				int rowBottom = pKnzpG (price - TickSize * 0.5);
				int rowHeight = rowBottom - rowTop + 1;

				long[] volumes = null;
				long ask = 0L;
				long bid = 0L;
				long volume = 0L;
				long maxAsk = 0L;
				long maxBid = 0L;
				long maxVolume = 0L;

				if (profile != null && profile.utyZvZ.TryGetValue (price, out volumes)) {
					ask = volumes [1];
					bid = volumes [0];

					volume = ask + bid;

					maxAsk = profile.uuLHley [1];
					maxBid = profile.uuLHley [0];
					maxVolume = profile.uuLHley [2];
				}

				columnRight = leftPanelWidth;
				columnLeft = columnRight;

				if (LeftShowTickHistogram == true) {
					columnRight = columnLeft - 1;
					columnLeft = columnRight - leftHistogramWidth;
					x = columnLeft + 1;

					if (volumes != null && maxVolume > 0) {
						if (ask > 0L || bid > 0L) {
							int histogramWidth = (int)((volume / (double)maxVolume) * leftHistogramWidth);

							if (LeftShowTickHistogramMode == EOFCTickHistogramMode.HeatMap) {

								double ratio = (double)volume / maxVolume;
								brushFirst.Color = GetShadedColor (volume, maxVolume, uhzeuky.HeatColorMap.GetColor (ratio));

								nMkmL.FillRectangle (brushWhite, x, rowTop, histogramWidth, rowHeight);
								nMkmL.FillRectangle (brushFirst, x, rowTop, histogramWidth, rowHeight);
							} else if (LeftShowTickHistogramMode == EOFCTickHistogramMode.BidAsk) {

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

									nMkmL.FillRectangle (brushWhite, x, rowTop, firstWidth, rowHeight);
									nMkmL.FillRectangle (brushFirst, x, rowTop, firstWidth, rowHeight);

									x += firstWidth;
									nMkmL.DrawLine (PenGridLine, x, rowTop, x, rowBottom);
									x++;
								}
								if (secondWidth > 0) {
									nMkmL.FillRectangle (brushWhite, x, rowTop, secondWidth, rowHeight);
									nMkmL.FillRectangle (brushSecond, x, rowTop, secondWidth, rowHeight);

									x += secondWidth;
									if (x < columnRight) {
										nMkmL.DrawLine (PenGridLine, x, rowTop, x, rowBottom);
									}
								}
							}
						}
					}
				}

				if (LeftShowTickTotalVolume == true) {
					columnRight = columnLeft;
					columnLeft = columnRight - leftVolumeWidth;

					System.Drawing.RectangleF volumeCell = new RectangleF (columnLeft, rowTop, leftVolumeWidth, rowHeight);

					if (volumes != null) {
						text = (bid + ask).ToString ();

						brushVolume.Color = GetShadedColor (volume, maxVolume, ColorVolume);

						nMkmL.FillRectangle (brushWhite, volumeCell);
						nMkmL.FillRectangle (brushVolume, volumeCell);
						nMkmL.DrawString (text, FontGlobal, brushText, volumeCell, uoysSXy);
					}
				}

				if (LeftShowPrice == true) {
					columnLeft = cNALP.Left;
					columnRight = leftPriceWidth;

					System.Drawing.RectangleF priceCell = new RectangleF (columnLeft, rowTop, leftPriceWidth - 1, rowHeight);
					text = Instrument.MasterInstrument.FormatPrice (price);

					nMkmL.FillRectangle (brushBackground, priceCell);
					nMkmL.DrawString (text, FontGlobal, brushPrice, priceCell, uoysSXy);
				}

				if (DrawGridLines == true) {
					nMkmL.DrawLine (PenGridLine, cNALP.Left, rowTop, leftPanelWidth, rowTop);
				}

				price = UjYxjw.Round (price - TickSize);
			}

			x = cNALP.Left;

			if (LeftShowPrice == true) {
				x += leftPriceWidth + 1;

				nMkmL.DrawLine (PenGridLine, x - 1, cNALP.Top, x - 1, cNALP.Bottom);
			}

			if (LeftShowTickTotalVolume == true) {
				x += leftVolumeWidth + 1;

				nMkmL.DrawLine (PenGridLine, x - 1, cNALP.Top, x - 1, cNALP.Bottom);
			}

			if (LeftShowTickHistogram == true) {
				x += leftHistogramWidth + 1;

				nMkmL.DrawLine (PenGridLine, x - 1, cNALP.Top, x - 1, cNALP.Bottom);
			}

			brushPrice.Dispose ();
			brushBackground.Dispose ();
			brushSecond.Dispose ();
			brushFirst.Dispose ();
			brushVolume.Dispose ();
		}

		private void DrawBarTotals (pnmuHly profile, OrderFlowProfile barData, int barIndex, int left, int right, TotalsRow[] rows)
		{
			if (eIeFly == false) { return; }

			if (left > right) { return; }

			if (rows == null) { return; }

			double brightness = (ColorBackgroundTotals.R + ColorBackgroundTotals.G + ColorBackgroundTotals.B) / 3d;
			Color color = (brightness > 127d) ? Color.Black : Color.White;

			SolidBrush brushLabel = new SolidBrush (color);
			Pen penSeparator = new Pen (brushLabel, 1f);

			bool isActionBar = barIndex < 0;

			int rowHeight = (int)FontGlobal.GetHeight (nMkmL) + 2;
			int rowTop = cNALP.Bottom;

			int width = right - left;

			string text = string.Empty;
			int tpoIndex = 0;
			int tpoCount = 0;

			if (profile != null && !isActionBar) {
				tpoIndex = GetTPOIndex (barIndex);
				TimeSpan timeSpan = profile.psiLQN - profile.LmRinC;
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
				if (profile.XKEMmUy.ContainsKey (barIndex)) {
					cumulativeDelta = profile.XKEMmUy [barIndex] [0];
					cumulativeVolume = profile.XKEMmUy [barIndex] [1];
				}
			}

			nMkmL.DrawLine (penBorder, left, cNALP.Bottom - totalsPanelHeight, left, cNALP.Bottom);
			nMkmL.DrawLine (penBorder, right, cNALP.Bottom - totalsPanelHeight, right, cNALP.Bottom);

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

							brushCell.Color = GetShadedColor (tpoIndex, tpoCount, ColorVolume);
						}
						break;
					case 1:
						text = volume.ToString ();
						if (profile != null && isActionBar == false) {
							brushCell.Color = GetShadedColor (volume, profile.UFVLMGy [2], ColorVolume);
						}
						break;
					case 2:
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
								brushCell.Color = GetShadedColor (Math.Abs (cumulativeDelta), Math.Abs ((cumulativeDelta > 0) ? profile.XSMAgzy [1] : profile.XSMAgzy [0]), ((cumulativeDelta > 0) ? ColorFootprintUp : ColorFootprintDown));
							}
						}
						break;
					case 4:
						if (isActionBar == true) {
							text = "N/A";
						} else {
							if (barData != null) {
								long minDelta = (barData.DeltaRange [0] > 0) ? (-barData.DeltaRange [0]) : 0;
								text = minDelta.ToString ();
								if (profile != null) {
									brushCell.Color = GetShadedColor (barData.DeltaRange [0], profile.UFVLMGy [3], ColorFootprintDown);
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
									brushCell.Color = GetShadedColor (barData.DeltaRange [1], profile.UFVLMGy [4], ColorFootprintUp);
								}
							}
						}
						break;
					case 6:
						text = delta.ToString ();
						if (profile != null) {
							if (delta > 0) {
								brushCell.Color = GetShadedColor (delta, profile.LZiCDyy [1], ColorFootprintUp);
							} else if (delta < 0) {
								brushCell.Color = GetShadedColor (-delta, -profile.LZiCDyy [0], ColorFootprintDown);
							}
						}
						break;
					case 7:
						if (barData != null) {
							text = barData.Volume [0].ToString ();
							if (profile != null) {
								if (delta > 0) {
									brushCell.Color = GetShadedColor (delta, profile.LZiCDyy [1], ColorFootprintUp);
								} else if (delta < 0) {
									brushCell.Color = GetShadedColor (-delta, -profile.LZiCDyy [0], ColorFootprintDown);
								}
							}
						}
						break;
					case 8:
						if (barData != null) {
							text = barData.Volume [1].ToString ();
							if (profile != null) {
								if (delta > 0) {
									brushCell.Color = GetShadedColor (delta, profile.LZiCDyy [1], ColorFootprintUp);
								} else if (delta < 0) {
									brushCell.Color = GetShadedColor (-delta, -profile.LZiCDyy [0], ColorFootprintDown);
								}
							}
						}
						break;
					case 9:
						if (isActionBar == true) {
							if (ActionBarMode == EOFCActionBarMode.Pullback) {
								text = "Pullb.";
							} else if (ActionBarMode == EOFCActionBarMode.Continuation) {
								text = "Cont.";
							}

							using (SolidBrush brushMode = new SolidBrush (Color.LightYellow)) {
								nMkmL.FillRectangle (brushMode, cell);
							}
							nMkmL.DrawString (text, FontGlobal, brushText, cell, uoysbHy);

							text = string.Empty;
						} else {
							if (tpoIndex >= 0) {
								text = GetTPOChar (tpoIndex);
								brushCell.Color = GetTPOColor (tpoIndex);
							}
						}
						break;
					}

					if (string.IsNullOrEmpty (text) == false) {
						nMkmL.FillRectangle (brushWhite, cell);
						nMkmL.FillRectangle (brushCell, cell);
						if (row == 9) {
							if (isActionBar == false) {
								nMkmL.DrawString (text, FontGlobal, brushWhite, cell, uoysbHy);
							}
						} else {
							nMkmL.DrawString (text, FontGlobal, brushText, cell, uoysSXy);
						}
					}

					nMkmL.DrawLine (penBorder, left, rowTop, left, cNALP.Bottom);
					nMkmL.DrawLine (penBorder, right, rowTop, right, cNALP.Bottom);
					nMkmL.DrawLine (penBorder, left, rowTop, right, rowTop);
				}
			}

			nMkmL.DrawLine (penSeparator, left, rowTop, right, rowTop);

			brushLabel.Dispose ();
			penSeparator.Dispose ();
		}

        private void DrawTotalsPanel ()
        {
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

            nMkmL.FillRectangle (brushTotalsBackground, cNALP.Left, cNALP.Bottom - totalsPanelHeight, cNALP.Width, totalsPanelHeight);

            int rowHeight = (int)FontGlobal.GetHeight (nMkmL) + 2;
            int rowTop = cNALP.Bottom;
            for (int i = 0; i < rows.Length; i++) {
                if (rows [i].Visible == true) {
                    rowTop -= rowHeight;
                    nMkmL.DrawLine (penSeparator, cNALP.Left, rowTop, cNALP.Right, rowTop);
                }
            }

            int barRight = (int)Math.Floor (LoRqnn (lastDrawBar) + ChartControl.BarSpaceIntern * 0.5);
            int barLeft = barRight;

            if (ActionBarShow == true) {
                if (ActionBarHideOnHistorical == false || uffoOD == (Bars.Count - 1)) {
                    int actionBarLeft = barRight + actionBarGap;
                    DrawBarTotals (null, orderFlow.iSgIa (), -1, actionBarLeft, actionBarLeft + actionBarWidth, rows);
                }
            }

            for (int i = lastDrawBar; i >= firstDrawBar; i--) {
                barRight = barLeft;
                barLeft = (int)Math.Floor (LoRqnn (i) - ChartControl.BarSpaceIntern * 0.5);

                if (barRight >= leftPanelWidth) {
                    OrderFlowProfile barData = orderFlow.XXHiLc (i);
                    pnmuHly profile = orderFlow.ufEJOMy (i);
                    DrawBarTotals (profile, barData, i, barLeft, barRight, rows);
                }
            }

            rowTop = cNALP.Bottom;
            for (int i = 0; i < rows.Length; i++) {
                if (rows [i].Visible == true) {
                    rowTop -= rowHeight;

                    if (leftPanelWidth > 0) {
                        System.Drawing.RectangleF labelCell = new System.Drawing.Rectangle (cNALP.Left, rowTop, leftPanelWidth, rowHeight);
                        nMkmL.FillRectangle (brushTotalsBackground, labelCell);
                        nMkmL.DrawString (rows [i].Label, FontGlobal, brushLabel, labelCell, uoysbwy);
                    }

                    nMkmL.DrawLine (penSeparator, cNALP.Left, rowTop, leftPanelWidth, rowTop);
                }
            }

            nMkmL.DrawLine (penBorder, leftPanelWidth, rowTop, leftPanelWidth, cNALP.Bottom);

            brushLabel.Dispose ();
            penSeparator.Dispose ();
        }

	    private void DrawValueArea (double poc, double va1Line1, double va1Line2, double va2Line1, double va2Line2, int left, int right)
		{
			if (eIeFly == false) { return; }

			if (left >= right) { return; }
			if (poc <= 0.0) { return; }
			if (va1Line1 <= 0.0) { return; }
			if (va1Line2 <= 0.0) { return; }
			if (va2Line1 <= 0.0) { return; }
			if (va2Line2 <= 0.0) { return; }

			int width = right - left;

			SolidBrush brushBase = new SolidBrush (Color.FromArgb (150, Color.White));
			SolidBrush brushPOC = new SolidBrush (Color.FromArgb (150, VAColorPOC));
			SolidBrush brushVA1 = new SolidBrush (Color.FromArgb (150, VAColorVA1));
			SolidBrush brushVA2 = new SolidBrush (Color.FromArgb (150, VAColorVA2));

			if (VAShowPOCLine == true && poc < pLQMZF + TickSize && poc > xFSQey - TickSize) {
				int top = pKnzpG (poc + TickSize * 0.5);
				int bottom = pKnzpG (poc - TickSize * 0.5);
				int height = bottom - top - 1;
				RectangleF rect = new RectangleF (left, top + 1, width, height);

				nMkmL.FillRectangle (brushBase, rect);
				nMkmL.FillRectangle (brushPOC, rect);
			}

			if (VAShowVA1Lines == true) {
                if (va1Line1 < pLQMZF + TickSize && va1Line1 > xFSQey - TickSize) {
					int top = pKnzpG (va1Line1 + TickSize * 0.5);
					int bottom = pKnzpG (va1Line1 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					nMkmL.FillRectangle (brushBase, rect);
					nMkmL.FillRectangle (brushVA1, rect);
				}

                if (va1Line2 < pLQMZF + TickSize && va1Line2 > xFSQey - TickSize) {
					int top = pKnzpG (va1Line2 + TickSize * 0.5);
					int bottom = pKnzpG (va1Line2 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					nMkmL.FillRectangle (brushBase, rect);
					nMkmL.FillRectangle (brushVA1, rect);
				}
			}

			if (VAShowVA2Lines == true) {
                if (va2Line1 < pLQMZF + TickSize && va2Line1 > xFSQey - TickSize) {
					int top = pKnzpG (va2Line1 + TickSize * 0.5);
					int bottom = pKnzpG (va2Line1 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					nMkmL.FillRectangle (brushBase, rect);
					nMkmL.FillRectangle (brushVA2, rect);
				}

                if (va2Line2 < pLQMZF + TickSize && va2Line2 > xFSQey - TickSize) {
					int top = pKnzpG (va2Line2 + TickSize * 0.5);
					int bottom = pKnzpG (va2Line2 - TickSize * 0.5);
					int height = bottom - top - 1;
					RectangleF rect = new RectangleF (left, top + 1, width, height);

					nMkmL.FillRectangle (brushBase, rect);
					nMkmL.FillRectangle (brushVA2, rect);
				}
			}

			brushPOC.Dispose ();
			brushVA1.Dispose ();
			brushVA2.Dispose ();
			brushBase.Dispose ();
		}

		private void VisibilityMenuOpening (object sender, CancelEventArgs e)
		{
			bool[] visibility = new bool[24] { TotalsShowSessionLetter, TotalsShowAsk, TotalsShowBid, TotalsShowDelta, TotalsShowMaximumDelta, TotalsShowMinimumDelta, TotalsShowCumulativeDelta, TotalsShowCumulativeDeltaVolumeRatio, TotalsShowVolume, TotalsShowCumulativeVolume, LeftShowPrice, LeftShowTickTotalVolume, LeftShowTickHistogram, LeftShowHistogramBidFirst, ActionBarShow, ActionBarHideOnHistorical, DrawCandleBars, DrawGridLines, DrawUnfinishedBusiness, DrawInsideZeroBidAsk, DrawInsideSameBidAsk, VAShowPOCLine, VAShowVA1Lines, VAShowVA2Lines };

			UBIvjF (sender, e, visibility);
		}

		private void FootprintMenuOpening (object sender, CancelEventArgs e)
		{
			LzuiDH (sender, e, (int)FootprintViewMode);
		}

		private void ActionBarMenuOpening (object sender, CancelEventArgs e)
		{
			LzuiDH (sender, e, (int)ActionBarViewMode);
		}

		private void VisibilityMenuClick (object sender, EventArgs e)
		{
			if (eIeFly && DBRRn () && LUGEWM && uzxdMs) {

				ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
				if (toolStripMenuItem == null) { return; }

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
			int mode = UYzirG (sender, e, true);
			if (mode >= 0) {
				FootprintViewMode = (EOFCViewMode)mode;
				ApplyFootprintViewMode ();
			}
		}

		private void ActionBarViewModeClick (object sender, EventArgs e)
		{
			int mode = UYzirG (sender, e, true);
			if (mode >= 0) {
				ActionBarViewMode = (EOFCViewMode)mode;
				ApplyActionBarViewMode ();
			}
		}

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
