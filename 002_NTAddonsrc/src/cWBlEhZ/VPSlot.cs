using System;
using System.Collections.Generic;
using System.Text;

namespace cWBlEhZ
{
	/// <summary>
    /// 用于计算时间插槽数据的帮助类
	/// </summary>
	public class VPSlot
	{	// store high and low prices of the bars forming this slot
        /// <summary>
        /// Start time of this slot
        /// </summary>
        public DateTime	time;
		/// <summary>
		/// Stores the index of this slot item
		/// </summary>
        public int		index			= 0;
        public double	high			= double.MinValue;
		/// <summary>
		/// 包含价格数据的读取
		/// </summary>
        public double	low				= double.MaxValue;
        /// <summary>
        /// 包含价格数据的读取
        /// </summary>
        public double	open			= 0;
        /// <summary>
        /// 包含价格数据的读取
        /// </summary>
        public double	close			= 0;
        /// <summary>
        /// 包含数量数据的读取
        /// </summary>
        public long		volume			= 0;
		/// <summary>
		/// Holds references to the price assigned volume pair, e.g. price {tpo or volume count}
		/// 保存对分配价格卷的标准，比如 price {tpo or volume count}
		/// </summary>
        public SortedList<double, long> prices;
        /// <summary>
        /// Holds references to the price assigned volume pair, e.g. price {tpo or volume count}
        /// 
        /// But for a slot it is price assigned indices of the bars building this slot
        /// </summary>
        public SortedList<double, Int64> bars;
		/// <summary>
		/// 用于Slot.计算的热索引
		/// </summary>
        public	int		startBar		= -1; // Hot-Indices for upcoming calculations
        /// <summary>
        /// 用于Slot.计算的热索引
        /// </summary>
        public int		endBar			= -1; // Hot-Indices for upcoming calculations

		/// <summary>
		/// 打印出数组的包含文本私下储存的数据的概述，便于调试效果
		/// </summary>
		/// <returns>格式化的字符串</returns>
		public override string ToString()
		{
			StringBuilder s = new StringBuilder(
				string.Format("TPO Slot:\r\n" +
				              "   Start: {0:dd.MM.yy HH:mm:ss}\r\n" +
				              "   Index: {1}\r\n" +
				              "    High: {2:0.0000}\r\n" +
				              "     Low: {3:0.0000}\r\n" +
				              "    Open: {4:0.0000}\r\n" +
				              "   Close: {5:0.0000}\r\n" +
				              "  Volume: {6:0}\r\n" +
				              "StartBar: {7:0}\r\n" +
				              "  EndBar: {8:0}\r\n" +
				              "  [", 
				              time.ToLocalTime(), index, high, low, open, close, volume, startBar, endBar));
			foreach (double key in prices.Keys) {
				double price = key;
				s.AppendFormat("\r\n    [{0:#.0000}] TPO={1,-3:0} {2}", 
				               price, bars[price], prices[price]);
			}
			s.Append("\r\n  ]");
			return s.ToString();
		}
	}
}
