// Stand-in for NinjaTrader 7 (NinjaTrader.Gui.Chart): plots and a chart window that paints candles and the indicators.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Data;

namespace NinjaTrader.Gui.Chart
{
	public enum PlotStyle { Line }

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

	/// <summary>The chart: candles of the bars on a price panel, each indicator's Plot over them, a price axis at the right.</summary>
	public class ChartControl : UserControl
	{
		const int AxisWidth = 70;

		public ChartControl(NinjaTrader.Data.Bars bars)
		{
			Bars = bars;
			Indicators = new List<NinjaTrader.Indicator.Indicator>();
			BackColor = Color.White;
			BarSpace = 9;
			BarWidth = 3;
			ChartPanel = new Panel { Dock = DockStyle.Fill, BackColor = BackColor };
			ChartPanel.Paint += (sender, e) => PaintChart(e.Graphics);
			Controls.Add(ChartPanel);
			Controls.Add(new ToolStrip { Name = "tsrTool", Dock = DockStyle.Top });
			ContextMenuStrip = new ContextMenuStrip();
			Size = new Size(1200, 700);
		}

		public NinjaTrader.Data.Bars Bars { get; private set; }
		public List<NinjaTrader.Indicator.Indicator> Indicators { get; private set; }
		public Control ChartPanel { get; private set; }
		public int BarSpace { get; set; }
		public int BarWidth { get; set; }
		public int FirstBarPainted { get; private set; }
		public int LastBarPainted { get; private set; }
		public int CanvasRight { get { return ChartPanel.Width - AxisWidth; } }
		public int CanvasBottom { get { return ChartPanel.Height - 20; } }

		public event PaintEventHandler AfterPaint;

		double minPrice, maxPrice;

		public int GetXByBarIdx(NinjaTrader.Data.Bars bars, int barIndex)
		{
			return CanvasRight - BarSpace - (LastBarPainted - barIndex) * BarSpace;
		}

		public int GetXByTime(DateTime time)
		{
			return GetXByBarIdx(Bars, Bars.GetBar(time));
		}

		public int GetYByValue(NinjaTrader.Indicator.Indicator indicator, double value)
		{
			return GetYByValue(Bars, value);
		}

		public int GetYByValue(NinjaTrader.Data.Bars bars, double value)
		{
			double range = maxPrice > minPrice ? maxPrice - minPrice : 1;
			return (int)Math.Round(CanvasBottom - (value - minPrice) / range * (CanvasBottom - 10));
		}

		/// <summary>Paints the whole chart; the window paints it on its panel, the host can paint it into a bitmap.</summary>
		public void PaintChart(Graphics graphics)
		{
			LastBarPainted = Bars.Count - 1;
			FirstBarPainted = Math.Max(0, LastBarPainted - (CanvasRight - BarSpace) / BarSpace + 1);
			minPrice = double.MaxValue;
			maxPrice = double.MinValue;
			for (int i = FirstBarPainted; i <= LastBarPainted; i++)
			{
				minPrice = Math.Min(minPrice, Bars.GetLow(i));
				maxPrice = Math.Max(maxPrice, Bars.GetHigh(i));
			}
			foreach (NinjaTrader.Indicator.Indicator indicator in Indicators)
				if (indicator.AutoScale) indicator.GetMinMaxValues(this, ref minPrice, ref maxPrice);
			double margin = (maxPrice - minPrice) * 0.05;
			minPrice -= margin;
			maxPrice += margin;

			graphics.Clear(BackColor);
			Rectangle bounds = new Rectangle(0, 0, CanvasRight, CanvasBottom);
			PaintAxis(graphics);
			PaintBars(graphics);
			foreach (NinjaTrader.Indicator.Indicator indicator in Indicators)
				indicator.Plot(graphics, bounds, minPrice, maxPrice);
			if (AfterPaint != null) AfterPaint(this, new PaintEventArgs(graphics, ChartPanel.ClientRectangle));
		}

		void PaintAxis(Graphics graphics)
		{
			double step = Math.Max(Bars.Instrument.MasterInstrument.TickSize, (maxPrice - minPrice) / 10);
			using (Pen grid = new Pen(Color.Gainsboro))
			using (Brush text = new SolidBrush(Color.Black))
				for (double price = Math.Ceiling(minPrice / step) * step; price < maxPrice; price += step)
				{
					int y = GetYByValue(Bars, price);
					graphics.DrawLine(grid, 0, y, CanvasRight, y);
					graphics.DrawString(Bars.Instrument.MasterInstrument.FormatPrice(price), Font, text, CanvasRight + 4, y - Font.Height / 2);
				}
		}

		void PaintBars(Graphics graphics)
		{
			using (Pen outline = new Pen(Color.Black))
				for (int i = FirstBarPainted; i <= LastBarPainted; i++)
				{
					int x = GetXByBarIdx(Bars, i), open = GetYByValue(Bars, Bars.GetOpen(i)), close = GetYByValue(Bars, Bars.GetClose(i));
					graphics.DrawLine(outline, x, GetYByValue(Bars, Bars.GetHigh(i)), x, GetYByValue(Bars, Bars.GetLow(i)));
					Rectangle body = new Rectangle(x - BarWidth, Math.Min(open, close), 2 * BarWidth, Math.Max(1, Math.Abs(open - close)));
					graphics.FillRectangle(close <= open ? Brushes.LimeGreen : Brushes.Red, body);
					graphics.DrawRectangle(outline, body);
				}
		}
	}
}
