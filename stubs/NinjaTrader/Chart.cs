// Stand-in for NinjaTrader 7 (NinjaTrader.Gui.Chart): plots, lines and a chart window that paints candles and the indicators.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Data;

namespace NinjaTrader.Gui.Chart
{
	public enum PlotStyle { Line, Area }

	public enum AutoScaleMarginType { Percent, Price }

	public enum YAxisRangeType { Default, Automatic, Fixed }

	public class Plot
	{
		public Plot(Color color, PlotStyle plotStyle, string name) : this(new Pen(color), plotStyle, name) { }

		public Plot(Pen pen, PlotStyle plotStyle, string name)
		{
			Pen = pen;
			PlotStyle = plotStyle;
			Name = name;
		}

		public Pen Pen { get; set; }
		public PlotStyle PlotStyle { get; set; }
		public string Name { get; set; }
	}

	/// <summary>A horizontal line at a value of the indicator's panel.</summary>
	public class Line
	{
		public Line(Color color, double value, string name)
		{
			Pen = new Pen(color);
			Value = value;
			Name = name;
		}

		public Pen Pen { get; set; }
		public double Value { get; set; }
		public string Name { get; set; }
	}

	public class ChartStyle
	{
		/// <summary>Candle outline.</summary>
		public Pen Pen { get; set; }
		/// <summary>Candle wick.</summary>
		public Pen Pen2 { get; set; }
	}

	/// <summary>
	/// The chart: candles on a price panel with the overlay indicators, a panel below for each other indicator,
	/// a price axis at the right, a toolbar and a context menu.
	/// </summary>
	public class ChartControl : UserControl
	{
		const int AxisWidth = 70;

		class ChartPanelArea
		{
			public Rectangle Bounds;
			public double Min, Max;
		}

		readonly Dictionary<NinjaTrader.Indicator.Indicator, ChartPanelArea> panels = new Dictionary<NinjaTrader.Indicator.Indicator, ChartPanelArea>();
		readonly ChartPanelArea pricePanel = new ChartPanelArea();

		public ChartControl(NinjaTrader.Data.Bars bars)
		{
			Bars = bars;
			Indicators = new List<NinjaTrader.Indicator.Indicator>();
			BackColor = Color.White;
			AxisColor = Color.Black;
			UpColor = Color.LimeGreen;
			DownColor = Color.Red;
			ChartStyle = new ChartStyle { Pen = new Pen(Color.Black), Pen2 = new Pen(Color.Black) };
			BarColorSeries = new ColorSeries(null);
			CandleOutlineColorSeries = new ColorSeries(null);
			BarSpaceIntern = 9;
			BarWidth = 3;
			BarMarginRight = 8;
			MarginBottom = 20;
			ToolBarEnabled = true;
			HorizontalGridLines = true;
			VerticalGridLines = true;
			ChartPanel = new Panel { Dock = DockStyle.Fill };
			ChartPanel.Paint += (sender, e) => PaintChart(e.Graphics);
			ChartPanel.MouseDown += (sender, e) => ChartPanel.Focus();   // a click gives the chart the keys, as in NinjaTrader
			Controls.Add(ChartPanel);
			Controls.Add(new ToolStrip { Name = "tsrTool", Dock = DockStyle.Top });
			ContextMenuStrip = new ContextMenuStrip();
			foreach (string item in new[] { "Data Series...", "Indicators...", "Strategies...", "Drawing Tools", "Zoom", "Properties...", "Templates", "Reload All Historical Data" })
				ContextMenuStrip.Items.Add(item);
			Size = new Size(1200, 700);
		}

		public NinjaTrader.Data.Bars Bars { get; private set; }
		public List<NinjaTrader.Indicator.Indicator> Indicators { get; private set; }
		public Control ChartPanel { get; private set; }
		public ChartStyle ChartStyle { get; private set; }
		public Color AxisColor { get; set; }
		public Color UpColor { get; set; }
		public Color DownColor { get; set; }
		public bool HorizontalGridLines { get; set; }
		public bool VerticalGridLines { get; set; }
		public bool ShowScrollBar { get; set; }
		public bool ShowBarsRequired { get; set; }
		public bool EquidistantBars { get; set; }
		public bool ToolBarEnabled { get; set; }
		public int BarWidth { get; set; }
		public double BarSpaceIntern { get; set; }
		public int BarSpace { get { return Math.Max(1, (int)Math.Round(BarSpaceIntern)); } }
		public int BarMarginLeft { get; set; }
		public int BarMarginRight { get; set; }
		public double AutoScaleMarginUpperRight { get; set; }
		public double AutoScaleMarginLowerRight { get; set; }
		public AutoScaleMarginType AutoScaleMarginTypeRight { get; set; }
		public YAxisRangeType YAxisRangeTypeRight { get; set; }
		public int MarginLeft { get; set; }
		public int MarginBottom { get; set; }
		public int CanvasRight { get { return ChartPanel.Width - AxisWidth; } }
		public int CanvasBottom { get { return ChartPanel.Height - MarginBottom; } }
		public int FirstBarPainted { get; private set; }
		public int LastBarPainted { get; private set; }
		/// <summary>Colours of single candles by bar index; Color.Transparent hides a candle.</summary>
		public ColorSeries BarColorSeries { get; private set; }
		public ColorSeries CandleOutlineColorSeries { get; private set; }

		public event PaintEventHandler AfterPaint;

		bool rescaled;

		/// <summary>Takes the new auto-scale margins: the chart is painted again with them.</summary>
		public void PerformAutoScale()
		{
			rescaled = true;
		}

		public int GetXByBarIdx(NinjaTrader.Data.Bars bars, int barIndex)
		{
			return CanvasRight - BarMarginRight - (LastBarPainted - barIndex) * BarSpace;
		}

		public int GetXByTime(DateTime time)
		{
			return GetXByBarIdx(Bars, Bars.GetBar(time));
		}

		public int GetYByValue(NinjaTrader.Indicator.Indicator indicator, double value)
		{
			ChartPanelArea panel;
			return GetY(panels.TryGetValue(indicator, out panel) ? panel : pricePanel, value);
		}

		public int GetYByValue(NinjaTrader.Data.Bars bars, double value)
		{
			return GetY(pricePanel, value);
		}

		static int GetY(ChartPanelArea panel, double value)
		{
			double range = panel.Max > panel.Min ? panel.Max - panel.Min : 1;
			return (int)Math.Round(panel.Bounds.Bottom - (value - panel.Min) / range * panel.Bounds.Height);
		}

		/// <summary>Paints the whole chart; the window paints it on its panel, the host can paint it into a bitmap.</summary>
		public void PaintChart(Graphics graphics)
		{
			rescaled = false;
			Paint(graphics);
			if (rescaled) Paint(graphics);
		}

		void Paint(Graphics graphics)
		{
			LastBarPainted = Bars.Count - 1;
			FirstBarPainted = Math.Max(0, LastBarPainted - (CanvasRight - BarMarginLeft - BarMarginRight) / BarSpace);
			Layout(graphics);

			graphics.Clear(BackColor);
			PaintAxis(graphics, pricePanel);
			PaintBars(graphics);
			foreach (NinjaTrader.Indicator.Indicator indicator in Indicators)
			{
				ChartPanelArea panel = panels[indicator];
				if (panel != pricePanel)
				{
					graphics.DrawLine(Pens.Gray, 0, panel.Bounds.Top - 2, ChartPanel.Width, panel.Bounds.Top - 2);
					PaintAxis(graphics, panel);
				}
				indicator.Plot(graphics, panel.Bounds, panel.Min, panel.Max);
			}
			if (AfterPaint != null) AfterPaint(this, new PaintEventArgs(graphics, ChartPanel.ClientRectangle));
		}

		/// <summary>Panel bounds and value ranges: the price panel on top, a quarter of the height for each other indicator.</summary>
		void Layout(Graphics graphics)
		{
			panels.Clear();
			int subPanels = Indicators.FindAll(i => !i.Overlay).Count, subHeight = CanvasBottom / 4;
			pricePanel.Bounds = new Rectangle(0, 10, CanvasRight, CanvasBottom - 20 - subPanels * subHeight);
			pricePanel.Min = double.MaxValue;
			pricePanel.Max = double.MinValue;
			for (int i = FirstBarPainted; i <= LastBarPainted; i++)
			{
				pricePanel.Min = Math.Min(pricePanel.Min, Bars.GetLow(i));
				pricePanel.Max = Math.Max(pricePanel.Max, Bars.GetHigh(i));
			}
			int top = pricePanel.Bounds.Bottom + 10;
			foreach (NinjaTrader.Indicator.Indicator indicator in Indicators)
			{
				if (indicator.Overlay)
				{
					panels[indicator] = pricePanel;
					if (indicator.AutoScale) indicator.GetMinMaxValues(this, ref pricePanel.Min, ref pricePanel.Max);
					continue;
				}
				ChartPanelArea panel = new ChartPanelArea { Bounds = new Rectangle(0, top + 5, CanvasRight, subHeight - 10), Min = double.MaxValue, Max = double.MinValue };
				indicator.GetMinMaxValues(this, ref panel.Min, ref panel.Max);
				if (panel.Min > panel.Max) { panel.Min = 0; panel.Max = 1; }
				panels[indicator] = panel;
				top += subHeight;
			}
			if (AutoScaleMarginTypeRight == AutoScaleMarginType.Price)
			{
				pricePanel.Min -= AutoScaleMarginLowerRight;
				pricePanel.Max += AutoScaleMarginUpperRight;
			}
		}

		void PaintAxis(Graphics graphics, ChartPanelArea panel)
		{
			double step = (panel.Max - panel.Min) / 8;
			if (!(step > 0)) return;
			using (Pen grid = new Pen(Color.Gainsboro))
			using (Brush text = new SolidBrush(AxisColor))
				for (double value = Math.Ceiling(panel.Min / step) * step; value <= panel.Max; value += step)
				{
					int y = GetY(panel, value);
					if (HorizontalGridLines) graphics.DrawLine(grid, 0, y, CanvasRight, y);
					string label = panel == pricePanel ? Bars.Instrument.MasterInstrument.FormatPrice(value) : value.ToString("0.##");
					graphics.DrawString(label, Font, text, CanvasRight + 4, y - Font.Height / 2);
				}
		}

		void PaintBars(Graphics graphics)
		{
			for (int i = FirstBarPainted; i <= LastBarPainted; i++)
			{
				int x = GetXByBarIdx(Bars, i), open = GetY(pricePanel, Bars.GetOpen(i)), close = GetY(pricePanel, Bars.GetClose(i));
				Color body = CandleColor(BarColorSeries, s => s.BarColorSeries, i, close <= open ? UpColor : DownColor);
				Color outline = CandleColor(CandleOutlineColorSeries, s => s.CandleOutlineColorSeries, i, ChartStyle.Pen.Color);
				Rectangle rect = new Rectangle(x - BarWidth, Math.Min(open, close), 2 * BarWidth, Math.Max(1, Math.Abs(open - close)));
				using (Pen wick = new Pen(outline == Color.Transparent ? outline : ChartStyle.Pen2.Color))
					graphics.DrawLine(wick, x, GetY(pricePanel, Bars.GetHigh(i)), x, GetY(pricePanel, Bars.GetLow(i)));
				using (Brush fill = new SolidBrush(body))
					graphics.FillRectangle(fill, rect);
				using (Pen pen = new Pen(outline))
					graphics.DrawRectangle(pen, rect);
			}
		}

		/// <summary>The chart's own colour for the bar, else an indicator's, else the default.</summary>
		Color CandleColor(ColorSeries chartSeries, Func<NinjaTrader.Indicator.Indicator, ColorSeries> indicatorSeries, int bar, Color color)
		{
			if (chartSeries.IsSetAt(bar)) return chartSeries.GetAt(bar);
			foreach (NinjaTrader.Indicator.Indicator indicator in Indicators)
				if (indicatorSeries(indicator).IsSetAt(bar)) return indicatorSeries(indicator).GetAt(bar);
			return color;
		}
	}
}
