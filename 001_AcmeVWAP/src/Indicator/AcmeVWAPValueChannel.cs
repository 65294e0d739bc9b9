namespace NinjaTrader.Indicator
{
	#region "Imports"
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Text;
	using System.Xml.Serialization;
	using System.Globalization;
	using System.Windows.Forms;
	using NinjaTrader.Cbi;
	using NinjaTrader.Cbi.MarketAnalyzerColumns;
	using NinjaTrader.Data;
	using NinjaTrader.Gui.Chart;
	using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;
	using SerializableColor = NinjaTrader.Gui.Design.SerializableColor;
	#endregion
	
	[Description("")]
	public sealed class AcmeVWAPValueChannel : Indicator
	{
		const int ENV_CALC_INTERVAL = 3;
		
		#region "Attributes"
		NinjaTrader.Data.Session barSession, instrumentSession;
		DateTime nextRTHBegin = DateTime.Now;
		bool isFirstRendering = true;
		int tickDecimals = -1;
		string tickFormat;
		long refID;
		
		int anchorBar;
		double anchorVolume, anchorWeightedPrice, cDeviation, 
			cdUEX1, cdUEX2, cdUEX3, cdUEX4, 
			cdLEX1, cdLEX2, cdLEX3, cdLEX4, 
			cVWAP, cHRVolume, cHRPrice;
		
		SortedDictionary<int, PVCouplet> pvSeries;
		Dictionary<int, AVWAPChannel> nakedVWAPs;
		List<AVWAPChannel> segments;
		AVWAPChannel current;
		DateTime cVWAPTime = DateTime.MinValue;
		long cHRTicks = 0;
		
		AVWAPResolution resolution; 
		AVWAPDuration duration = AVWAPDuration.SessionSplit;
		AVWAPPLDisplayStyle prevLevelDisplayStyle; 
		AVWAPValueRange valueRange = AVWAPValueRange.Envelope2;
		AVWAPPriceAdjustment priceAdjustment;
		
		// settings - display
		DayOfWeek weekStartDay;
		Font labelFont;
		SolidBrush labelBrush;
		Pen labelPen;
		SolidBrush channelBrush;
		Pen sessionLevelPen, nakedLevelPen;
		StringFormat formatLeft, formatCenter;
		
		// settings - channel level drawing
		float labelFontSize = 9;
		bool showVWAPLabel = true, 
			showExtensionLabels = true, 
			showExtensionLabelName = true, 
			showExtensions		= true,
			showNakedVWAPs 		= true, 
			showPreviousLevelLabels = true;
		bool showValueRange = true;
		int pvcLineThickness = 1, 
			pvcLineOpacity = 255, 
			nvLineThickness = 1,
			nvLineOpacity = 255;
		
		// INDICATOR PARAMETER: x-deviation levels
		double x1 = 0.5, x2 = 1, x3 = 1.5, x4 = 2;
		DashStyle pvcLineStyle, nvLineStyle;
		
		// INDICATOR PARAMETER: alerts
		string alertCrossingVWAP = "AVWVC-CrossingVWAP.wav",
			   alertAtEnvelope1 	= "None",
			   alertAtEnvelope2 	= "AVWVC-AtEnvelope2.wav",
		   	   alertAtEnvelope3 	= "None",
			   alertAtEnvelope4 	= "None";
		
		bool 
		alertedCrossingVWAP,
		alertedAtEnvelope1H, alertedAtEnvelope1L,
		alertedAtEnvelope2H, alertedAtEnvelope2L,
		alertedAtEnvelope3H, alertedAtEnvelope3L,
		alertedAtEnvelope4H, alertedAtEnvelope4L;

		// INDICATOR PARAMETER: value range fill color
		Color valueRangeFill = Color.DarkSlateBlue;
		int valueRangeFillOpacity = 96;
		
		#endregion
		
		#region "apparatus - no changes"
		protected override void Initialize()
		{
			Add(Instrument.FullName, (resolution == AVWAPResolution.Maximum ? PeriodType.Tick : PeriodType.Minute), 1);
			
			Add(new NinjaTrader.Gui.Chart.Plot(Color.Red, PlotStyle.Line, "VWAP"));
			
			Add(new NinjaTrader.Gui.Chart.Plot(Color.DimGray, PlotStyle.Line, "UEx1"));
			Plots[1].Pen.DashStyle = DashStyle.Dot;
			Add(new NinjaTrader.Gui.Chart.Plot(Color.DimGray, PlotStyle.Line, "LEx1"));
			Plots[2].Pen.DashStyle = DashStyle.Dot;
			
			Add(new NinjaTrader.Gui.Chart.Plot(Color.SteelBlue, PlotStyle.Line, "UEx2"));
			Add(new NinjaTrader.Gui.Chart.Plot(Color.SteelBlue, PlotStyle.Line, "LEx2"));
			
			Add(new NinjaTrader.Gui.Chart.Plot(Color.Gray, PlotStyle.Line, "UEx3"));
			Plots[5].Pen.DashStyle = DashStyle.Dot;
			Add(new NinjaTrader.Gui.Chart.Plot(Color.Gray, PlotStyle.Line, "LEx3"));
			Plots[6].Pen.DashStyle = DashStyle.Dot;
			
			Add(new NinjaTrader.Gui.Chart.Plot(Color.SteelBlue, PlotStyle.Line, "UEx4"));
			Add(new NinjaTrader.Gui.Chart.Plot(Color.SteelBlue, PlotStyle.Line, "LEx4"));
			
			BarsRequired 				= 0;
			CalculateOnBarClose 		= false;
			PriceTypeSupported 			= false;
			Overlay 					= true;
			AutoScale 					= false;
			ZOrder						= -1;

			ClearOutputWindow();
			
			#endregion
		}
		
		protected override void OnStartUp()
		{
			
			L2Cache.Try(this, 2, ref refID);
			
			tickDecimals = AcmeUtils.DecimalsForTickSize(TickSize);
			tickFormat = "F" + tickDecimals;
			
			labelFont 		= new Font("Segoe UI Symbol", labelFontSize, FontStyle.Regular, GraphicsUnit.Pixel);
			labelBrush 		= new SolidBrush(Plots[0].Pen.Color);
			labelPen		= new Pen(Plots[0].Pen.Color, Plots[0].Pen.Width);
			channelBrush 	= new SolidBrush(Plots[0].Pen.Color);
			
			sessionLevelPen = new Pen(Color.Empty, pvcLineThickness);
			sessionLevelPen.DashStyle = pvcLineStyle;
			
			nakedLevelPen 	= new Pen(Color.Empty, nvLineThickness);
			nakedLevelPen.DashStyle = nvLineStyle;
			
			showValueRange = valueRange != AVWAPValueRange.None;
			
			#region "string formats"
			formatLeft = new StringFormat();
			formatLeft.LineAlignment = StringAlignment.Center;
			formatLeft.Alignment = StringAlignment.Near;
			formatLeft.Trimming = StringTrimming.None;
			formatCenter = new StringFormat();
			formatCenter.LineAlignment = StringAlignment.Center;
			formatCenter.Alignment = StringAlignment.Center;
			formatCenter.Trimming = StringTrimming.None;
			
			#endregion
			
			pvSeries 		= new SortedDictionary<int, PVCouplet>();
			segments		= new List<AVWAPChannel>();
			nakedVWAPs 		= new Dictionary<int, AVWAPChannel>();
			
			if (duration == AVWAPDuration.Session || duration == AVWAPDuration.SessionSplit) {
				// duration should reflect trading Session for bar period
				barSession = BarsArray[0].Session;
				instrumentSession = Instrument.MasterInstrument.Session;
				barSession.InSession(Time[0], Bars.Period, true, Bars.BarsType);
				instrumentSession.InSession(Time[0], Bars.Period, true, Bars.BarsType);
				if (barSession.TemplateName == instrumentSession.TemplateName) {
					duration = AVWAPDuration.Session;
				} else {
					// smallest denominator unique Session
					TimeSpan bl = barSession.NextEndTime-barSession.NextBeginTime;
					TimeSpan il = instrumentSession.NextEndTime-instrumentSession.NextBeginTime;
					if (bl == il || il > bl) // templates where size is equal, cannot differ between RTH & ETH
						duration = AVWAPDuration.Session;
				}
			}
			
			CalculateOnBarClose 	= false;
			
		}
		
		/// <summary>
		/// Called on indicator destruction.
		/// </summary>
		protected override void OnTermination()
		{
			if (labelFont != null) 			labelFont.Dispose();
			if (labelBrush != null) 		labelBrush.Dispose();
			if (labelPen != null) 			labelPen.Dispose();
			if (channelBrush != null) 		channelBrush.Dispose();
			if (sessionLevelPen != null) 	sessionLevelPen.Dispose();
			if (nakedLevelPen != null) 		nakedLevelPen.Dispose();
			if (formatLeft != null) 		formatLeft.Dispose();
			if (formatCenter != null) 		formatCenter.Dispose();
		}
		
		/// <summary>
		/// Called on each bar update event (incoming tick) 
		/// </summary>
		protected override void OnBarUpdate()
		{
			if (refID == 0) return;
			
			if (BarsInProgress == 0)	// main series:  historical runs only; events for new ticks stop here with during realtime
			{
				// (1) clock-based processing (configured)
				Values[0].Set(cVWAP > 0 ? cVWAP : Typical[0]);
				if (Historical) 
				{
					EvaluateAnchorage();
					Calculate(CurrentBar, Typical[0], Volume[0], High[0], Low[0]);
					Values[0].Set(cVWAP > 0 ? cVWAP : Typical[0]);
					if (showExtensions) Deviate(cVWAP);
					Checkpoint(BarsInProgress, CurrentBars[0], CurrentBars[1], Time[0]);
					
					// (2) event-driven (alerts only)
				} else if (CurrentBar > 0) {

					// Alerts while running ............
					if (FirstTickOfBar)
					{
						alertedCrossingVWAP = false;
						alertedAtEnvelope1H = false;
						alertedAtEnvelope1L = false;
						alertedAtEnvelope2H = false;
						alertedAtEnvelope2L = false;
						alertedAtEnvelope3H = false;
						alertedAtEnvelope3L = false;
						alertedAtEnvelope4H = false;
						alertedAtEnvelope4L = false;
					}

					if (!Bars.FirstBarOfSession)
					{
						if (!alertedCrossingVWAP && High[0] > cVWAP && Low[0] < cVWAP && (High[1] < cVWAP || Low[1] > cVWAP)) 
						{
							AcmeUtils.SoundOff(alertCrossingVWAP);
							alertedCrossingVWAP = true;
						}
						
						// breaking/at envelope
						if (!alertedAtEnvelope1H && High[0]>=cdUEX1 && High[1]<cdUEX1) {
							AcmeUtils.SoundOff(alertAtEnvelope1);
							alertedAtEnvelope1H = true;
						}
						
						if (!alertedAtEnvelope2H && High[0]>=cdUEX2 && High[1]<cdUEX2) {
							AcmeUtils.SoundOff(alertAtEnvelope2);
							alertedAtEnvelope2H = true;
						}
						
						if (!alertedAtEnvelope3H && High[0]>=cdUEX3 && High[1]<cdUEX3) {
							AcmeUtils.SoundOff(alertAtEnvelope3);
							alertedAtEnvelope3H = true;
						}
						
						if (!alertedAtEnvelope4H && High[0]>=cdUEX4 && High[1]<cdUEX4) {
							AcmeUtils.SoundOff(alertAtEnvelope4);
							alertedAtEnvelope4H = true;
						}
						
						if (!alertedAtEnvelope1L && Low[0]<=cdLEX1 && Low[1]>cdLEX1) {
							AcmeUtils.SoundOff(alertAtEnvelope1);
							alertedAtEnvelope1L = true;
						}
						
						if (!alertedAtEnvelope2L && Low[0]<=cdLEX2 && Low[1]>cdLEX2) {
							AcmeUtils.SoundOff(alertAtEnvelope2);
							alertedAtEnvelope2L = true;
						}
						
						if (!alertedAtEnvelope3L && Low[0]<=cdLEX3 && Low[1]>cdLEX3) {
							AcmeUtils.SoundOff(alertAtEnvelope3);
							alertedAtEnvelope3L = true;
						}
						
						if (!alertedAtEnvelope4L && Low[0]<=cdLEX4 && Low[1]>cdLEX4) {
							AcmeUtils.SoundOff(alertAtEnvelope4);
							alertedAtEnvelope4L = true;
							return; // exit process
						}
						
					}
				}
				
				
			} else if (BarsInProgress == 1)	// hidden 
			{
				// (3) clock-based & event-driven
				if (!Historical) 
				{
					bool doCalculation = EvaluateAnchorage();
					
					if (resolution == AVWAPResolution.Maximum) 
					{
						Calculate(CurrentBar, Typical[0], Volume[0], High[0], Low[0]);
					} else if (resolution == AVWAPResolution.High) {
						if (FirstTickOfBar && current != null && CurrentBars[0] > 0 && !doCalculation) // a bar before a new anchor is not its own
						{
							Calculate(CurrentBar - 1, Typical[1], Volume[1], High[1], Low[1]);
						} else {
							double pp = Typical[0], pv = Volume[0];
							
							cVWAP = anchorVolume>0 ? anchorWeightedPrice / anchorVolume : 0;
							cVWAPTime = Time[0];
	
							Adjust(ref cVWAP);
							
							PVCouplet p;
							if (!pvSeries.TryGetValue(CurrentBar, out p)) {
								p = new PVCouplet();
								pvSeries.Add(CurrentBar, p);
							}
							p.Price 	= pp;
							p.Volume 	= pv;
							
							if (current != null) current.UpdateRange(High[0], Low[0]);
						}
					}
					
					// recalculate deviations
					if (showExtensions) {
						if (!Bars.FirstBarOfSession && !Bars.LastBarOfSession) {
							if (resolution == AVWAPResolution.Maximum && (doCalculation || CurrentBar % ENV_CALC_INTERVAL == 0)) { 
								Deviate(cVWAP);
							} else if (resolution == AVWAPResolution.High && (doCalculation || FirstTickOfBar || ( ((cHRTicks++)%ENV_CALC_INTERVAL) == 0 ) ) ) {
								Deviate(cVWAP);
							}
						} else {
							// EtH - every tick
							Deviate(cVWAP);
						}
					}
				}

				Checkpoint(BarsInProgress, CurrentBars[0], CurrentBars[1], Time[0]);
			}
			
		}
		
		#region "logic"
		
		/// <summary>
		/// set anchor bar for VWAP = bar where repeated bars occur per cycle changed 
		/// </summary>
		private bool EvaluateAnchorage() 
		{
			bool performCalculation = false;
			
			if (duration == AVWAPDuration.Session) 
			{
				if (Bars.FirstBarOfSession)	// true at HR volume interval roll over
				{
					if (FirstTickOfBar) {
						DateTime nt = resolution == AVWAPResolution.Maximum ? Time[0].AddSeconds(1) : Time[0];
						DateTime start, next;
						barSession.GetNextBeginEnd(nt, out start, out next);
						DropAnchor(CurrentBars[0], true, start, next);
						performCalculation = true;
					}
				} 
				
			} else if (duration == AVWAPDuration.SessionSplit) 	// trading hours session & pre- or post trading hours session
			{
				int bi = CurrentBars[0];
				DateTime ts = resolution == AVWAPResolution.Maximum ? Time[0].AddSeconds(1) : Time[0];
			
				if (Bars.FirstBarOfSession) 
				{
					if (FirstTickOfBar) {
						DateTime rthEnd;
						instrumentSession.GetNextBeginEnd(ts, out nextRTHBegin, out rthEnd);
	
						DateTime barStart, next;
						barSession.GetNextBeginEnd(ts, out barStart, out next);
						DropAnchor(bi, false, 
							ts, 
							next < nextRTHBegin ? next : nextRTHBegin);
						performCalculation = true;
					}
				} else if (
					(resolution == AVWAPResolution.Maximum && Time[0] >= nextRTHBegin) || 
					(resolution == AVWAPResolution.High    && Time[0] >  nextRTHBegin) ) 
				{
					/*
					 * tick or HR evaluation - at session start:
					 * 		TICK EVAL: duration to time = 1 millisecond or tick immediately preceding;
					 * 		HR EVAL:   duration to time = ~60 secs or HR bar immediately preceding; 
					 *      both have common trigger to terminate an ETH-Channel
					 *      though ETH-Budget maintained across trading sessions 
					 */
					if (current != null && !current.IsRTH && current.AnchorBar != bi) { 
						DateTime ns, ne;
						instrumentSession.GetNextBeginEnd(ts, out ns, out ne);
						DropAnchor(bi, true, ns, ne);						
						performCalculation = true;
					}
				}
				
			} else if (duration == AVWAPDuration.Weekly) {
				
				if (current != null) 
				{
					// the first day of each one's week, so a week running into January stays one week
					DateTime cws = current.AnchorTime.Date.AddDays(-(((int)current.AnchorTime.DayOfWeek - (int)weekStartDay + 7) % 7)),
							bws = Time[0].Date.AddDays(-(((int)Time[0].DayOfWeek - (int)weekStartDay + 7) % 7));
					
					bool newWeek = cws < bws;
					
					if (newWeek) {
						// weekly
						DropAnchor(CurrentBars[0]);
						performCalculation = true;
					}
				} else {
					DropAnchor(CurrentBars[0]);
					performCalculation = true;
				}
				
			} else if (duration == AVWAPDuration.Monthly) {
				
				if (current != null) 
				{					
					bool newMonth = (current.AnchorTime.Month < Time[0].Month && current.AnchorTime.Year == Time[0].Year),
							newYear = (current.AnchorTime.Month > Time[0].Month && current.AnchorTime.Year < Time[0].Year);
					
					if (newMonth || newYear) {
						DropAnchor(CurrentBars[0]);
						performCalculation = true;
					}
				} else {
					DropAnchor(CurrentBars[0]);
					performCalculation = true;
				}
				
				
			} else if (duration == AVWAPDuration.Continuous && current == null) {
				DropAnchor(CurrentBars[0]);
				performCalculation = true;
			}
			
			return performCalculation;
		}
		
		
		/// <summary>
		/// dirty repository for identifying end-bar for any single set of 
		/// defined vwap-based channels anchored to a common point on the time-series
		/// </summary>
		private void Checkpoint(int series, int cb0, int cb1, DateTime ts) {
			if (current != null) {
				current.EndBar = cb0;
				current.EndTime = ts;
				
				current.SetVWAP(cVWAP, Instrument.MasterInstrument.Round2TickSize(cVWAP));
				
				AVWAPVCC l;
				if (!current.Checkpoints.TryGetValue(cb0, out l)) {
					l = new AVWAPVCC(cb0);
					current.Checkpoints.Add(cb0, l);
				} 
				
				l.VWAP = cVWAP;
				l.UEX1 = cdUEX1;
				l.LEX1 = cdLEX1;
				l.UEX2 = cdUEX2;
				l.LEX2 = cdLEX2;
				l.UEX3 = cdUEX3;
				l.LEX3 = cdLEX3;
				l.UEX4 = cdUEX4;
				l.LEX4 = cdLEX4;
				l.DrogueBar = cb1;
			}
		}
		
		
		private void Calculate(int db, double price, double volume, double high, double low) {
			
			anchorVolume += volume;
			anchorWeightedPrice += price * volume;
			
			cVWAP = anchorVolume>0 ? anchorWeightedPrice / anchorVolume : 0;
			cVWAPTime = Time[0];
			
			Adjust(ref cVWAP);
			
			PVCouplet p;
			if (!pvSeries.TryGetValue(db, out p)) {
				p = new PVCouplet();
				pvSeries.Add(db, p);
			}
			p.Price 	= price;
			p.Volume 	= volume;
			
			if (current != null) current.UpdateRange(high, low);
		}
		
		/// <summary>
		/// anchors at an unspecified time
		/// </summary>
		private void DropAnchor(int ab) {
			DropAnchor(ab, true);
		}
		
		
		/// <summary>
		/// Create anchorage for tracking changes per bar, starting a segment for tracking price levels anchored to a calendar-based duration
		/// </summary>
		private void DropAnchor(int ab, bool isRTH) 
		{		
			anchorBar 			= ab;
			anchorWeightedPrice = 0;
			anchorVolume 		= 0;
			cVWAP				= 0;
			cDeviation 			= 0;
			
			pvSeries.Clear();

			current				= new AVWAPChannel(Time[0], anchorBar, CurrentBars[1]);
			current.IsRTH 		= isRTH;
			current.IsVWAPNaked = isRTH;
			current.Ordinal 	= segments.Count;
			segments.Add(current);			
		}
		
		private void DropAnchor(int ab, bool isRTH, DateTime sessionStart, DateTime sessionEnd)
		{
			DropAnchor(ab, isRTH);
			current.SessionStart = sessionStart;
			current.SessionEnd = sessionEnd;
		}
		
		#endregion
		
		#region "pricing"
		
		private void Adjust(ref double p) {
			if (priceAdjustment == AVWAPPriceAdjustment.NearestPrice)
				p = Instrument.MasterInstrument.Round2TickSize(p);
			else if (priceAdjustment == AVWAPPriceAdjustment.None)
				p = Math.Round(p, tickDecimals > 0 ? tickDecimals + 1 : 0);
		}
		
		#endregion
		
		#region "standard deviation & price extensions relative to VWAP"

		private void Deviate(double vwap) {
			
			double dev = 0, sqrd = 0;
			foreach (PVCouplet p in pvSeries.Values) {
				dev = p.Price - vwap;
				sqrd += dev * dev * p.Volume;
			}
			
			cDeviation = Math.Sqrt(sqrd / anchorVolume);
			if (!double.IsNaN(cDeviation) && cDeviation != 0) {
				double dx1 = cDeviation * x1, dx2 = cDeviation * x2, dx3 = cDeviation * x3, dx4 = cDeviation * x4;
					
				cdUEX1 = vwap + dx1;		
				Adjust(ref cdUEX1);
				Values[1].Set(cdUEX1);
				
				cdLEX1 = vwap - dx1;
				Adjust(ref cdLEX1);
				Values[2].Set(cdLEX1);
				
				cdUEX2 = vwap + dx2;		
				Adjust(ref cdUEX2);
				Values[3].Set(cdUEX2);
				
				cdLEX2 = vwap - dx2;
				Adjust(ref cdLEX2);
				Values[4].Set(cdLEX2);
				
				cdUEX3 = vwap + dx3;		
				Adjust(ref cdUEX3);
				Values[5].Set(cdUEX3);
				
				cdLEX3 = vwap - dx3;
				Adjust(ref cdLEX3);
				Values[6].Set(cdLEX3);
					
				cdUEX4 = vwap + dx4;		
				Adjust(ref cdUEX4);
				Values[7].Set(cdUEX4);
				
				cdLEX4 = vwap - dx4;
				Adjust(ref cdLEX4);
				Values[8].Set(cdLEX4);	
			} else 
			{
				for(int i=0; i<Plots.GetLength(0); i++) Values[i].Set(vwap);
				
				cdUEX1 = vwap;	cdLEX1 = vwap;
				cdUEX2 = vwap;	cdLEX2 = vwap;
				cdUEX3 = vwap;	cdLEX3 = vwap;
				cdUEX4 = vwap;	cdLEX4 = vwap;
			}
		}
		
		
		#endregion
		
		#region "painting"
		
		public override void Plot(Graphics graphics, Rectangle bounds, double min, double max) 
		{
			if (refID == 0) return;
			
			SmoothingMode sm = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			TextRenderingHint th = graphics.TextRenderingHint;
			graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
		
			try {
				
				PointF[] pvcVWAP = null;
				PointF[] pvcPRICEUEX1= null, pvcPRICELEX1= null;
				PointF[] pvcPRICEUEX2= null, pvcPRICELEX2= null;
				PointF[] pvcPRICEUEX3= null, pvcPRICELEX3= null;
				PointF[] pvcPRICEUEX4= null, pvcPRICELEX4= null;
				
				PointF[] cPriceUpperValueRange = null, cPriceLowerValueRange = null;
			
				for (int i = 0; i < segments.Count; i++) 
				{					
					// get segment
					AVWAPChannel vc = segments[i];					
					if (showNakedVWAPs && vc.IsRTH) {
						int si = vc.Ordinal;
						if (vc.IsVWAPNaked && !nakedVWAPs.ContainsKey(si)) nakedVWAPs.Add(si, vc);
						
						int[] keys = new int[nakedVWAPs.Count];
						nakedVWAPs.Keys.CopyTo(keys, 0);
						foreach (int k in keys) {
							AVWAPChannel ns = nakedVWAPs[k];
							double nvwap = ns.NakedVWAP;
							if (k < si && nvwap >= vc.Low && nvwap <= vc.High) {
								ns.IsVWAPNaked = false;
								nakedVWAPs.Remove(k);
							}
						}
					}
					
					if (vc.EndBar > FirstBarIndexPainted)
					{						
						int pvc = 0, cvc = vc.Checkpoints.Count;
							
						pvcVWAP = new PointF[cvc];
						if (showExtensions) {
							pvcPRICEUEX1 = new PointF[cvc]; 	pvcPRICELEX1 = new PointF[cvc]; 
							pvcPRICEUEX2 = new PointF[cvc]; 	pvcPRICELEX2 = new PointF[cvc]; 
							pvcPRICEUEX3 = new PointF[cvc]; 	pvcPRICELEX3 = new PointF[cvc]; 
							pvcPRICEUEX4 = new PointF[cvc]; 	pvcPRICELEX4 = new PointF[cvc]; 
							if (showValueRange) {
								cPriceUpperValueRange = new PointF[cvc]; 	cPriceLowerValueRange = new PointF[cvc]; 
							}
						}
						
						foreach (AVWAPVCC cp in vc.Checkpoints.Values) {
							float xbi = ChartControl.GetXByBarIdx(BarsArray[0], cp.Bar);
							pvcVWAP[pvc] 	= new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.VWAP));	
							
							if (showExtensions) {
								pvcPRICEUEX1[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.UEX1));
								pvcPRICELEX1[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.LEX1));
								
								pvcPRICEUEX2[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.UEX2));
								pvcPRICELEX2[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.LEX2));
								
								pvcPRICEUEX3[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.UEX3));
								pvcPRICELEX3[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.LEX3));
								
								pvcPRICEUEX4[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.UEX4));
								pvcPRICELEX4[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, cp.LEX4));
								
								
								if (showValueRange) {
									double upperBand, lowerBand, bandLevel;
									ValueRangeFor(cp, out upperBand, out lowerBand, out bandLevel);
									
									cPriceUpperValueRange[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, upperBand));
									cPriceLowerValueRange[pvc] = new PointF(xbi, (float)ChartControl.GetYByValue(this, lowerBand));
								}
							}
	
							pvc++;
													
						}
						
						// channel stats
						try
						{
							
							if (showExtensions) {
								// fill highlighted vwap value range in first.
								if (showValueRange) {
									PointF[] valueRange = new PointF[cPriceUpperValueRange.Length + cPriceLowerValueRange.Length];
									Array.Reverse(cPriceLowerValueRange);
									Array.Copy(cPriceUpperValueRange, valueRange, cPriceUpperValueRange.Length);
									Array.Copy(cPriceLowerValueRange, 0, valueRange, cPriceUpperValueRange.Length, cPriceLowerValueRange.Length);
									
									channelBrush.Color = AcmeColor.Create(valueRangeFillOpacity, valueRangeFill);
									if (valueRange.Length > 1) graphics.FillPolygon(channelBrush, valueRange);							
								}
								
								if (pvcPRICEUEX4.Length > 1) graphics.DrawCurve(Plots[7].Pen, pvcPRICEUEX4, 0.013F);
								if (pvcPRICELEX4.Length > 1) graphics.DrawCurve(Plots[8].Pen, pvcPRICELEX4, 0.013F);
								
								if (pvcPRICEUEX3.Length > 1) graphics.DrawCurve(Plots[5].Pen, pvcPRICEUEX3, 0.013F);
								if (pvcPRICELEX3.Length > 1) graphics.DrawCurve(Plots[6].Pen, pvcPRICELEX3, 0.013F);
								
								if (pvcPRICEUEX2.Length > 1) graphics.DrawCurve(Plots[3].Pen, pvcPRICEUEX2, 0.013F);
								if (pvcPRICELEX2.Length > 1) graphics.DrawCurve(Plots[4].Pen, pvcPRICELEX2, 0.013F);
								
								if (pvcPRICEUEX1.Length > 1) graphics.DrawCurve(Plots[1].Pen, pvcPRICEUEX1, 0.013F);
								if (pvcPRICELEX1.Length > 1) graphics.DrawCurve(Plots[2].Pen, pvcPRICELEX1, 0.013F);
							}
							
							if (pvcVWAP.Length > 1) graphics.DrawCurve(Plots[0].Pen, pvcVWAP, 0.013F);
							
						} catch (Exception e) {
							Print(e.ToString());
						}
						
					}
					
					if (showNakedVWAPs && !isFirstRendering && vc != current && vc.IsVWAPNaked) {
						RenderNakedLine(graphics, bounds, vc, Plots[0].Pen.Color);
					}
					
					
					if (duration != AVWAPDuration.Continuous  && 
						(prevLevelDisplayStyle == AVWAPPLDisplayStyle.All || 
						 (prevLevelDisplayStyle == AVWAPPLDisplayStyle.CurrentOnly && vc == current) ))
					{
						if (vc.Ordinal >= 1 && vc.IsRTH) {
							AVWAPChannel seg = null;
							if ((seg = GetLastRTH(vc.Ordinal)) != null) {
								
								AVWAPVCC cp = seg.Caboose;
								double upperBand, lowerBand, bandLevel;
								ValueRangeFor(cp, out upperBand, out lowerBand, out bandLevel);
	
								DrawEnvelopeLevel(graphics, bounds, upperBand, Plots[3].Pen.Color, "x"+bandLevel+"PH", vc);
								DrawEnvelopeLevel(graphics, bounds, lowerBand, Plots[4].Pen.Color, "x"+bandLevel+"PL", vc);
				
								if (!showNakedVWAPs || !seg.IsVWAPNaked) {
									DrawEnvelopeLevel(graphics, bounds, cp.VWAP, Plots[0].Pen.Color, "PVWAP", vc);
								}
							}
						}
					}
				}

				// current price levels only shown on current segment
				float cxbi = ChartControl.GetXByBarIdx(BarsArray[0], CurrentBars[0] + 1);
				float offset = labelFontSize;
				
				// multiplexed 'y' co-ordinate, relative to first plot point 
				if (showExtensions && showExtensionLabels) {
					Color cl0 = Plots[7].Pen.Color, cl1 = Plots[8].Pen.Color;
					DrawChannelLevel(graphics, cdUEX4, cl0, "x"+x4, 
						cxbi + offset, ChartControl.GetYByValue(this, cdUEX4));
					DrawChannelLevel(graphics, cdLEX4, cl1, "x"+x4, 
						cxbi + offset, ChartControl.GetYByValue(this, cdLEX4));

					cl0 = Plots[5].Pen.Color; cl1 = Plots[6].Pen.Color;
					DrawChannelLevel(graphics, cdUEX3, cl0, "x"+x3, 
						cxbi + offset, ChartControl.GetYByValue(this, cdUEX3));
					DrawChannelLevel(graphics, cdLEX3, cl1, "x"+x3, 
						cxbi + offset, ChartControl.GetYByValue(this, cdLEX3));

					cl0 = Plots[3].Pen.Color; cl1 = Plots[4].Pen.Color;
					DrawChannelLevel(graphics, cdUEX2, cl0, "x"+x2, 
						cxbi + offset, ChartControl.GetYByValue(this, cdUEX2));
					DrawChannelLevel(graphics, cdLEX2, cl1, "x"+x2, 
						cxbi + offset, ChartControl.GetYByValue(this, cdLEX2));

					cl0 = Plots[1].Pen.Color; cl1 = Plots[2].Pen.Color;
					DrawChannelLevel(graphics, cdUEX1, cl0, "x"+x1, 
						cxbi + offset, ChartControl.GetYByValue(this, cdUEX1));
					DrawChannelLevel(graphics, cdLEX1, cl1, "x"+x1, 
						cxbi + offset, ChartControl.GetYByValue(this, cdLEX1));
				
				}
				if (showVWAPLabel) {
					Color cl = Plots[0].Pen.Color;
					DrawChannelLevel(graphics, cVWAP, 	cl, 	"VWAP", 
						cxbi + offset, ChartControl.GetYByValue(this, cVWAP));
				}
				
				
			} catch (Exception ce) {
				Log(ce.Message, LogLevel.Error);
			} finally {
				isFirstRendering = false;
				graphics.SmoothingMode = sm;
				graphics.TextRenderingHint = th;
			}
			
		}
		
		private void ValueRangeFor(AVWAPVCC cp, out double upper, out double lower, out double setting) {
			if (valueRange == AVWAPValueRange.Envelope1) {
				upper = cp.UEX1; lower = cp.LEX1; setting = x1;
			} else if (valueRange == AVWAPValueRange.Envelope2) {
				upper = cp.UEX2; lower = cp.LEX2; setting = x2;
			} else if (valueRange == AVWAPValueRange.Envelope3) {
				upper = cp.UEX3; lower = cp.LEX3; setting = x3;
			} else if (valueRange == AVWAPValueRange.Envelope4) {
				upper = cp.UEX4; lower = cp.LEX4; setting = x4;
			} else {
				upper = 0; lower = 0; setting = 0;
			}
		}
		
		private AVWAPChannel GetLastRTH(int index) {
			AVWAPChannel chnl = null;
			while (index-- > 0) {
				chnl = segments[index];
				if (chnl.IsRTH && chnl != current)
					return chnl;
			}
			return null;
		}
		
		private void DrawEnvelopeLevel(Graphics g, Rectangle bounds, double price, Color color, string label, AVWAPChannel segment) {

			if (duration == AVWAPDuration.Continuous) return;

			string p = priceAdjustment == AVWAPPriceAdjustment.NearestPrice ? 
				Instrument.MasterInstrument.FormatPrice(price) :
				price.ToString(tickFormat);
		
			string v = showPreviousLevelLabels ? 
				" ◀ " + label +" " + p : string.Empty;
			
			float y = ChartControl.GetYByValue(BarsArray[0], price);
			
			float zeroX;
			if (duration == AVWAPDuration.Session || duration == AVWAPDuration.SessionSplit) { zeroX = ChartControl.GetXByTime(segment.SessionStart); }
			else if (duration == AVWAPDuration.Weekly || duration == AVWAPDuration.Monthly) { zeroX = Math.Max(bounds.Left, ChartControl.GetXByBarIdx(BarsArray[0], segment.AnchorBar)-ChartControl.BarSpace); }
			else zeroX = 0;
			
			float tdx;
			if (segment == current) {
				SizeF vSize = g.MeasureString(v, labelFont);
				tdx = Math.Max(zeroX, bounds.Right - 2 - vSize.Width);
			} else {			
				if (duration == AVWAPDuration.Session || duration == AVWAPDuration.SessionSplit) { tdx = ChartControl.GetXByTime(segment.SessionEnd); }
				else if (duration == AVWAPDuration.Weekly || duration == AVWAPDuration.Monthly) { tdx = ChartControl.GetXByBarIdx(BarsArray[0], segment.EndBar); }
				else tdx = zeroX;
			}
 
			sessionLevelPen.Color = AcmeColor.Create(pvcLineOpacity, color);
			g.DrawLine(sessionLevelPen, zeroX, y, tdx, y);
			
			labelBrush.Color = sessionLevelPen.Color;
			g.DrawString(v, labelFont, labelBrush, tdx, y, formatLeft);	
		}
		
		
		private void DrawChannelLevel(Graphics g, double price, Color color, string label, float x, float y) {
			
			string v, p = priceAdjustment == AVWAPPriceAdjustment.NearestPrice ? 
				Instrument.MasterInstrument.FormatPrice(price) :
				price.ToString(tickFormat);
			
			// values for the current anchorage
			v = showExtensionLabelName ? label + "  " + p : p;
			
			labelBrush.Color = color;
			g.DrawString(" ◀ " + v, labelFont, labelBrush, x, y, formatLeft);			
		}
		
		protected void RenderNakedLine(Graphics graphics, Rectangle bounds, AVWAPChannel segment, Color color)
		{
			double p = segment.NakedVWAP;
			string v = "VWAP ⋅ " + (priceAdjustment == AVWAPPriceAdjustment.NearestPrice ? 
				Instrument.MasterInstrument.FormatPrice(p) :
				p.ToString(tickFormat));
			
			SizeF txtSz = graphics.MeasureString(v, labelFont);
			float nlcx = txtSz.Width * 1.1f, nlcy = txtSz.Height * 1.1f;
			
			float nlcLeft = bounds.Right - (nlcx +  nakedLevelPen.Width/4);
			float upperYPosn = ChartControl.GetYByValue(this, p+(TickSize/2));
			float nlcYBandHeight = ChartControl.GetYByValue(this, p-(TickSize/2)) - upperYPosn;
			
			RectangleF vwapArea = new RectangleF(
					nlcLeft, 
					upperYPosn + nlcYBandHeight/2 - (nlcy/2),
					nlcx, 
					nlcy);
								
			float arrowOffset = vwapArea.Width*0.10f;
			PointF[] nakedShape = new PointF[] {
				new PointF(vwapArea.X,vwapArea.Y), 
				new PointF(vwapArea.X+vwapArea.Width,vwapArea.Y), 
				new PointF(vwapArea.X+vwapArea.Width,vwapArea.Y+vwapArea.Height), 
				new PointF(vwapArea.X,vwapArea.Y+vwapArea.Height), 
				new PointF(vwapArea.X-arrowOffset,vwapArea.Y+(vwapArea.Height/2))
				};
			
			nakedLevelPen.Color = AcmeColor.Create(nvLineOpacity, color);
			float y = ChartControl.GetYByValue(this, p);
			graphics.DrawLine(nakedLevelPen, 
				ChartControl.GetXByBarIdx(BarsArray[0], segment.EndBar), y, 
				bounds.Right, y);

			labelBrush.Color = ChartControl.BackColor;
			graphics.FillPolygon(labelBrush, nakedShape);
			labelBrush.Color = color;
			graphics.DrawString(v, labelFont, labelBrush, vwapArea, formatCenter);				
			graphics.DrawPolygon(nakedLevelPen, nakedShape);
		}
		
		#endregion
		
		#region "internal classes"

		/// <summary>
		/// Checkpoint's purpose is to hold multiple conceptual points of intersection for a single x-axis change
		///
		///    E1+ --------------*
		///                   /
		///                  * E2+
		///                /
		/// BAR x-axis ---*
		///              /
		///      VWAP ---
		/// 
		/// forming a merge point/node to a channel
		/// </summary>
		protected sealed class AVWAPVCC
		{
			internal int Bar;
			internal double VWAP;
			internal double UEX1;
			internal double UEX2;
			internal double UEX3;
			internal double UEX4;
			internal double LEX1;
			internal double LEX2;
			internal double LEX3;
			internal double LEX4;
			internal int DrogueBar;
			
			internal AVWAPVCC(int b) {
				this.Bar = b;
			}
			internal AVWAPVCC(int b, double vwap, double uex1, double lex1, double uex2, double lex2, double uex3, double lex3, double uex4, double lex4) {
				this.Bar = b;
				this.VWAP = vwap;
				this.UEX1 = uex1;
				this.LEX1 = lex1;
				this.UEX2 = uex2;
				this.LEX2 = lex2;
				this.UEX3 = uex3;
				this.LEX3 = lex3;
				this.UEX4 = uex4;
				this.LEX4 = lex4;
			}
		}
		
		/// <summary>
		/// AVWAPChannel holds the collection of key/channel values, to represent a distinctive range of a graph. 
		/// </summary>
		protected sealed class AVWAPChannel {
			internal int Ordinal, AnchorBar = -1, EndBar = -1, DrogueBar;
			internal DateTime AnchorTime = DateTime.MinValue, EndTime = DateTime.MinValue, SessionStart = DateTime.MinValue, SessionEnd = DateTime.MinValue;
			internal bool IsRTH = true;
			internal double Low = Double.MaxValue, High = Double.MinValue, NakedVWAP;
			internal bool IsVWAPNaked = true;
			internal SortedDictionary<int, AVWAPVCC> Checkpoints;
			private double vwap;
			
			internal AVWAPChannel(DateTime at, int ab, int db) {
				this.AnchorTime = at; this.AnchorBar = ab; this.EndBar = ab; this.DrogueBar = db;
				this.Checkpoints = new SortedDictionary<int, AVWAPVCC>();
			}
			internal AVWAPVCC Caboose {
				get { 
					AVWAPVCC l = null;
					if (Checkpoints.Count > 0) {
						int[] ckp = new int[Checkpoints.Keys.Count];
						Checkpoints.Keys.CopyTo(ckp, 0);
						l = Checkpoints[ckp[ckp.Length-1]];
					}
					return l; 
				}
			}
			internal void SetVWAP(double raw, double adjusted) {
				this.vwap = raw; this.NakedVWAP = adjusted;
			}
			internal void UpdateRange(double h, double l) {
				if (h > High)	High	= h;				
				if (l < Low)	Low 	= l;	
			}
			internal double VWAP { get { return vwap; } }
		}
		
		protected sealed class PVCouplet {
			internal double Price, Volume;
			internal PVCouplet() {}
		}
		#endregion
		
		#region "External interface changes - published properties"
		
		[Browsable(false)]
		[XmlIgnore()]
		public DataSeries VWAP { get { return Values[0]; } }
		
				// DISPLAY PARAMETERS 
		[Description("The color of the value range surface area")]
		[Category("Parameters")]
		[DisplayName("0. Color - Value Range, Fill")]
		public Color ValueRangeFillColor {
			get { return valueRangeFill; }
			set { valueRangeFill = value; }
		}
		
		[Browsable(false)]
		public string ValueRangeFillColorSerialize {
			get { return SerializableColor.ToString(valueRangeFill); }
			set { valueRangeFill = SerializableColor.FromString(value); }
		}
		
		[Description("Sets the day of the week on which new weeks start in your locale. NOTE: This parameter is ignored unless the 'Duration' parameter is set to 'Weekly'.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Week Starts On")]
		public DayOfWeek WeekStartDay {
			get { return weekStartDay; }
			set { weekStartDay = value; }
		}
		
		[Description("")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Resolution")]
		public AVWAPResolution Resolution {
			get { return resolution; }
			set { resolution = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("1. VWAP - Duration")]
		[Description("Sets the display style for the channels, thereby controlling the period over which the channel values are calculates. NOTE: the bar duration/period must be LESS than the selected style.")]
		public AVWAPDuration Duration {
			get { return duration; }
			set { duration = value; }
		}
		
		[Description("Set to 'NearestPrice' to set the VWAP price at an actual price for the charted instrument, 'None' to leave the calculation at its raw value. Raw values will display smoother lines but display prices which may not be tradeable for instruments with large tick sizes.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Price Adjustment")]
		public AVWAPPriceAdjustment PriceAdjustment {
			get { return priceAdjustment; }
			set { priceAdjustment = value; }
		}
		
		[Description("Sets the size of the price label markers and text.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Labels, Font Size")]
		public int LabelFontSize {
			get { return (int)labelFontSize; }
			set { labelFontSize = Math.Max(3, value); }
		}
		
		[Description("Sets the number of standard deviations from the VWAP price for envelope 1, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Envelope, 1")]
		public double X1 {
			get { return x1; }
			set { x1 = Math.Max(0, value); }
		}
		
		[Description("Sets the number of standard deviations from the VWAP price for envelope 2, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Envelope, 2")]
		public double X2 {
			get { return x2; }
			set { x2 = Math.Max(0, value); }
		}
		
		[Description("Sets the number of standard deviations from the VWAP price for envelope 3, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Envelope, 3")]
		public double X3 {
			get { return x3; }
			set { x3 = Math.Max(0, value); }
		}
		
		[Description("Sets the number of standard deviations from the VWAP price for envelope 4, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Envelope, 4")]
		public double X4 {
			get { return x4; }
			set { x4 = Math.Max(0, value); }
		}
		
		[Description("Sets the number of envelope levels from the VWAP to be included in the value range display. Set to 'None' to hide the value range shading.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Value Range")]
		public AVWAPValueRange ValueRange {
			get { return valueRange; }
			set { valueRange = value; }
		}

		[Description("Sets opacity of the value range fill color. Larger values increase color intensity and obscures objects under the fill area. Valid range is 0 - 255.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Value Range, Opacity")]
		public int ValueRangeFillOpacity {
			get { return valueRangeFillOpacity; }
			set { valueRangeFillOpacity = Math.Max(0, value); }
		}
		
		[Description("Sets the thickness of previous channel level lines, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Previous Levels, Thickness")]
		public int PreviousLineThickness {
			get { return pvcLineThickness; }
			set { pvcLineThickness = Math.Max(1, value); }
		}
		
		[Description("Sets the opacity of previous channel level lines, if shown. Valid range is 0 - 255.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Previous Levels, Opacity")]
		public int PreviousLineOpacity {
			get { return pvcLineOpacity; }
			set { pvcLineOpacity = Math.Max(0, value); }
		}
		
		[Description("Sets the style of previous channel level lines, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Previous Levels, Style")]
		public DashStyle PreviousLineStyle {
			get { return pvcLineStyle; }
			set { pvcLineStyle = value; }
		}
		
		[Description("Sets the thickness of naked level lines, if shown.")]
		[Category("Parameters")]
		[DisplayName("1. VWAP - Naked Levels, Thickness")]
		public int NakedLineThickness {
			get { return nvLineThickness; }
			set { nvLineThickness = Math.Max(1, value); }
		}
		
		[Category("Parameters")]
		[DisplayName("1. VWAP - Naked Levels, Opacity")]
		[Description("Sets the opacity of naked level lines, if shown. Valid range is 0 - 255.")]
		public int NakedLineOpacity {
			get { return nvLineOpacity; }
			set { nvLineOpacity = Math.Max(0, value); }
		}
		
		[Category("Parameters")]
		[DisplayName("1. VWAP - Naked Levels, Style")]
		[Description("Sets the style of naked level lines, if shown.")]
		public DashStyle NakedLineStyle {
			get { return nvLineStyle; }
			set { nvLineStyle = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Labels, VWAP")]
		[Description("Set to true to display the VWAP level marker label on the chart, false to hide.")]
		public bool ShowVWAPLabel {
			get { return showVWAPLabel; }
			set { showVWAPLabel = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Labels, Envelopes")]
		[Description("Set to true to display the VWAP envelope marker labels on the chart, false to hide.")]
		public bool ShowExtensionsLabels {
			get { return showExtensionLabels; }
			set { showExtensionLabels = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Labels, Name")]
		[Description("Set to true to display the level names on the chart, false to hide.")]
		public bool ShowExtensionLabelName {
			get { return showExtensionLabelName; }
			set { showExtensionLabelName = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Labels, Previous Levels")]
		[Description("Set to true to display the previous level labels on the chart, false to hide. NOTE: previous levels are displayed on session durations only.")]
		public bool AhowPreviousLevelLabels {
			get { return showPreviousLevelLabels; }
			set { showPreviousLevelLabels = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Previous Levels, VWAP & Value Range")]
		[Description("Set to 'All' to display previous levels for channels, 'CurrentOnly' for just the current channel or 'None' to hide altogether.")]
		public AVWAPPLDisplayStyle PrevLevelDisplayStyle {
			get { return prevLevelDisplayStyle; }
			set { prevLevelDisplayStyle = value; }
		}
		
		[Description("")]
		[Category("Parameters")]
		[DisplayName("2. Show - Naked VWAPs")]
		public bool ShowNakedVWAPs {
			get { return showNakedVWAPs; }
			set { showNakedVWAPs = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("2. Show - Envelopes")]
		[Description("Set to true to display the VWAP envelopes, false to hide.")]
		public bool ShowExtensions {
			get { return showExtensions; }
			set { showExtensions = value; }
		}
		
		// INDICATOR PARAMETERS: SOUND ALERTS ENABLED
		[Description("The sound to play when price crossed over the current VWAP line and the previous bar was either entirely above or below VWAP.")]
		[Category("Parameters")]
		[DisplayName("3. Sound - Crossing VWAP")]
		[TypeConverter(typeof(SoundCollectionConverter))]
		public string AlertCrossingVWAP
		{
			get { return alertCrossingVWAP; }
			set { alertCrossingVWAP = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("3. Sound - Breaking Envelope 1")]
		[Description("The sound to play when price touches the 1st envelope level, price is moving away from VWAP and the previous bar was entirely below the envelope 1 line.")]
		[TypeConverter(typeof(SoundCollectionConverter))]
		public string AlertAtEnvelope1 {
			get { return alertAtEnvelope1; }
			set { alertAtEnvelope1 = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("3. Sound - Breaking Envelope 2")]
		[Description("The sound to play when price touches the 2nd envelope level, price is moving away from VWAP and the previous bar was entirely below the envelope 1 line.")]
		[TypeConverter(typeof(SoundCollectionConverter))]
		public string AlertAtEnvelope2 {
			get { return alertAtEnvelope2; }
			set { alertAtEnvelope2 = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("3. Sound - Breaking Envelope 3")]
		[Description("The sound to play when price touches the 3rd envelope level, price is moving away from VWAP and the previous bar was entirely below the envelope 1 line.")]
		[TypeConverter(typeof(SoundCollectionConverter))]
		public string AlertAtEnvelope3 {
			get { return alertAtEnvelope3; }
			set { alertAtEnvelope3 = value; }
		}
		
		[Category("Parameters")]
		[DisplayName("3. Sound - Breaking Envelope 4")]
		[Description("The sound to play when price touches the 4th envelope level, price is moving away from VWAP and the previous bar was entirely below the envelope 1 line.")]
		[TypeConverter(typeof(SoundCollectionConverter))]
		public string AlertAtEnvelope4 {
			get { return alertAtEnvelope4; }
			set { alertAtEnvelope4 = value; }
		}

		/// <summary>
		/// Returns the current version of this indicator/study
		/// </summary>
		[Category("Acme Market Analytics")]
		[Description("The version of this indicator or study.")]
		[XmlIgnore()]
		public string Version
		{
			get { return AcmeVersion.ForType(GetType()); }
		}
		
		[Description("Summary of your current license information.")]
		[Category("Acme Market Analytics")]
		[DisplayName("License Summary")]
		[XmlIgnore()]
		public string Summary
		{
			get { return L2Cache.Summary; }
		}
		
		#endregion
	}
}
