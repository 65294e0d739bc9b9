#region Using declarations

using System;
using System.Collections.Generic;
using System.IO;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using uzLbxZ;

#endregion

namespace cWBlEhZ
{
	/// <summary>
    /// 它实际上是管理VPProfileBars实例的缓存
	/// </summary>
	public class VPProfileBars
	{
		private ProfileSettings	VPIndicator;
        public	bool	IndicatorLoaded;

		#region Bars Ref: IndicatorBars, UnitBars

		/// <summary>
        /// 对当前的Bars数据对象的引用
		/// </summary>
		private Bars	_indip_bars	= null;
        /// <summary>
        /// 只读/得到
        /// 
        /// 返回引用当前的Bars对象，包含原始Bars数据
        /// </summary>
		public Bars		IndicatorBars		{ get { return _indip_bars; } }

        /// <summary>
        /// 对当前UnitBars数据的引用
        /// 
        /// 该参考数组收集对原始VPIndicator Bar计算来说实际需要的Bars数据。
        /// </summary>
		private Bars	_unit_bars	= null;
        /// <summary>
        /// 只读/得到
        /// 
        /// 返回当前UnitBars的引用。
        /// </summary>
		public Bars		UnitBars			{ get { return _unit_bars; } }
		#endregion

		#region Common Constants
        private double		_internal_precision		= 0d;
        private double		_tick_size				= 0d;
		private int			_tick_digits			= 0;
		private string		_price_format			= "#";
		private DateTime	_data_start_time		= DateTime.MinValue;

        /// <summary>
        /// 只读/得到
        /// 
        /// 值，这种应用程序计算 1 小于 _tick_size 
		/// </summary>
		public double		Precision			{ get { return _internal_precision; } }
        /// <summary>
        /// 只读/得到 从IndicatorBars.Instrument.MasterInstrument.TickSize返回一个值
        /// </summary>
		public double		TickSize            { get { return _tick_size; } }
        /// <summary>
        /// 只读/得到从TickDigits计算的价格格式
        /// </summary>
        public string       PriceFormat			{ get { return _price_format; } }
        /// <summary>
        /// 只读/得到从_tick_digits返回一个值
        /// 
        /// 计算为IndicatorBars.Instrument.MasterInstrument.TickSize尾随数 
        /// </summary>
        public int			TickDigits          { get { return _tick_digits; } }

        /// <summary>
        /// 只读/得到从_data_start_time返回值
        /// 
        /// 计算为一个Bar的第一tick的时间
        /// 
        /// 注意：如果该值相等DateTime.MinValue意味着没有tick数据可供调用 
        /// </summary>
		public DateTime		DataStartTime		{ get { return _data_start_time; } }
		#endregion

		public VPProfileBars(ProfileSettings indicator) : this(indicator, null) { }
		/// <summary>
        /// 这个类构造器使用blfIyf indicator and Bars引导整个类。
		/// </summary>
		/// <param name="indicator">VPProfile indicator执行管理对象</param>
		/// <param name="bars">Market profile data cache</param>
		public VPProfileBars(ProfileSettings indicator, Bars bars)
		{
			VPIndicator = indicator;
			InitVPProfileBars(bars);
		}

        /// <summary>
        /// Clears the VPProfileBars object properties.
		/// </summary>
		public void CleanUp()
		{
			_tick_digits		= 0;
			_internal_precision	= 0;
			_tick_size			= 0;
			_price_format		= string.Empty;
			_unit_bars			= null;
			IndicatorLoaded		= false;
		}

		/// <summary>
		/// Initializes properties of the VPProfileBars object bases on the given Indicator's Bars object
		/// 
		/// 注意： 如果启用了VPIndicator.UseUnitBars，该方法调用getUnitBars()。
		/// </summary>
		/// <param name="bars">传递成VPProfile Indicator类的Bars对象</param>
		public void InitVPProfileBars(Bars bars)
		{
			if (VPIndicator == null) return;
			
			// Clear previously used Bars Properties
			CleanUp();

			_indip_bars			= bars;		// Keep reference to original bars data passed to this class
			if (null == _indip_bars) return;// OK, stop further initialization, wait for new MasterBars Array

			_tick_size			= _indip_bars.Instrument.MasterInstrument.TickSize;
			_tick_digits		= GetTickDigits();
			_internal_precision = getPrecision();
			_price_format		= getPriceFormat();
			
			if (VPIndicator.UseUnitBars)
			{
				// get Unit bars for Tick calculations
                _unit_bars		= getUnitBars(_indip_bars, false);

				// wait until unit bars are calculated
				while (!IndicatorLoaded)
				{
					System.Threading.Thread.Sleep(1);
				}
			}

            // Get time from first possible data
			if (null != UnitBars) {
				_data_start_time = ProfileMath.GetFirstBarStartTime(UnitBars);
			} else {
				_unit_bars			= IndicatorBars;
				_data_start_time	= ProfileMath.GetBarStartTime(IndicatorBars, IndicatorBars.Count - 1);	// start time from last bar
			}
		}
        /// <summary>
        /// 获取用于计算的Unit Bars数据，其类型取决于数据类型和Bars周期。
		/// </summary>
		/// <param name="bars">可以是实例方法Bars输入参数</param>
		/// <param name="clean_cl_bar">Boolean强制或者关闭从UnitBars移除最近栏的开关</param>
		/// <returns>Unit Bars，或者null</returns>
		public Bars getUnitBars(Bars bars, bool clean_cl_bar)
		{
            Bars result = null;

			if ((null == bars) || (0 == bars.Count)) {
				IndicatorLoaded = true;
				return result;	// input bars invalid - nothing to do
			}

			TextWriter writer = null;
			try {
				// debug logging
				string	path	= NinjaTrader.Cbi.Core.UserDataDir + @"trace\__bars__.log";
				try {
					if (!File.Exists(path)) {
						writer = new StreamWriter(path);
					} else {
						writer = File.CreateText(path);
					}
				} catch (IOException) {
					writer = TextWriter.Null;	// no log to be had: the bars are loaded all the same
				}
				
				PeriodType	period		= bars.Period.Id;
				int			interval	= bars.Period.Value;
				DateTime	start_time	= ProfileMath.GetFirstBarStartTime(bars);
				DateTime	end_time	= bars.TimeLastBar;
				// 如果clean_cl_bar标志指定移除最近的Bar - 调用者必须确认该参数是一个有效的investigation
				if (clean_cl_bar && (bars.Count > 1))
					start_time = bars.GetTime(bars.Count - 2);

				// 调试日志
				writer.WriteLine("startTime=" + start_time + " / endTime=" + end_time);
				writer.Flush();
				
				// VPProfile计算UnitBar 依赖Bar数据的类型和周期
				if (VPIndicator.DataType == EDataType.Tick) {
					// debug logging
					writer.WriteLine("TICK data");
					writer.Flush();
					
					switch (period) {
						case PeriodType.Second:
						case PeriodType.Renko:
						case PeriodType.Tick:
							break;
						case PeriodType.Minute:
							break;
						case PeriodType.Range:
							break;
						case PeriodType.Volume:
							break;
						default:
	                        IndicatorLoaded = true;
							return result;	// 这不是一个 TICK-BARS
					}
					// get a Series of Tick Bars of the calculation period
					result = ProfileMath.LoadBars(bars, PeriodType.Tick, 1, start_time, end_time);
					
				// 从End-Of-Day数据获得主要数据
				} else if (VPIndicator.DataType == EDataType.EndOfDay) {
					// End-Of-Day calculations make use of daily Bars of the calculation period
					if ((period == PeriodType.Day && interval > 1) ||
						(period == PeriodType.Week) ||
						(period == PeriodType.Month) ||
						(period == PeriodType.Year) ||
						(period == PeriodType.Range) ||
						(period == PeriodType.Volume)) {
						
						result = ProfileMath.LoadBars(bars, PeriodType.Day, 1, start_time, end_time);
						
					} else {
	                    IndicatorLoaded = true;
						return result;	//无效的/无关的细分数据
					}
				
				// 获得intraday数据
				} else if (VPIndicator.DataType == EDataType.Minute) {
					if ((PeriodType.Minute == period) ||
						(PeriodType.Day == period) ||
						(PeriodType.Week == period) ||
						(PeriodType.Month == period) ||
						(PeriodType.Year == period) ||
						(PeriodType.Range == period) ||
						(PeriodType.Volume == period)) {

						result = ProfileMath.LoadBars(bars, PeriodType.Minute, 1, start_time, end_time);

	                } else {
	                    IndicatorLoaded = true;
						return result;	//无效的/无关的细分数据
					}
				}
				
				// 调试日志
				writer.WriteLine(result);
				writer.Flush();
				writer.Close();
				writer.Dispose();
				File.Delete(path);
			} catch (Exception) {
				// logging or data access failed - return whatever we got til now
			} finally {
				if (writer != null) writer.Dispose();
			}
			
			IndicatorLoaded = true; // tell the waiting mastercode
            return result;			// return whatever we got til now
		}

        /// <summary>
        /// 返回IndicatorBars Index的列表受给定Unit Bars的Bar Index有效范围支配.
		/// </summary>
		/// <param name="_x">IndicatorBars.Count的Index</param>
		/// <returns>该方法返回一个Unit Bars Indices的列表 </returns>
		public List<int> GetUnitBarsAtX(int _x)
		{
			if ((null == IndicatorBars) ||
				(null == UnitBars) ||
				(_x < 0) || (_x >= IndicatorBars.Count)) {
                return null;
            }
			
			List<int> results = new List<int>();

			// range of time
			DateTime	_startTime	= ProfileMath.GetBarStartTime(IndicatorBars, _x);
			DateTime	startTime	= _startTime.ToUniversalTime();
			DateTime	endTime		= IndicatorBars.GetTimeEnd(_x).ToUniversalTime();
			
			// speed up implementation
			int def						= 0;
            if ((IndicatorBars.Period.Id == PeriodType.Volume) ||
				(IndicatorBars.Period.Id == PeriodType.Range)) {
				def						= Math.Max(UnitBars.GetBar(startTime.ToLocalTime().AddMilliseconds(-1)), 0);
				for (int i = def; i < UnitBars.Count; i++) {
					DateTime barTime	= UnitBars.GetTime(i).ToUniversalTime();
					if ((barTime >= startTime) && (barTime <= endTime)) {
						results.Add(i);
					}
					if (barTime > endTime) break;
				}
				return results;
			}
			
			bool inclusive				= UnitBars.Period.Id == PeriodType.Tick;
			def							= Math.Max(UnitBars.GetBar(startTime.ToLocalTime()), 0);
			for (int i = def; i < UnitBars.Count; i++) {
				DateTime barTime		= UnitBars.GetTime(i).ToUniversalTime();
				if (( inclusive && (barTime >= startTime) && (barTime <  endTime)) ||
					(!inclusive && (barTime >  startTime) && (barTime <= endTime))) {
					results.Add(i);
				}
				if ( inclusive && (barTime >= endTime)) break;
				if (!inclusive && (barTime  > endTime)) break;
			}

			return results;
		}
		#region Price Compare
		/// <summary>
        /// 便利函数包含给出的浮点数值并返回Boolean 值表明这两个数字是否相等 
        /// 
        /// 使用这个方法是因为直接比较2个浮点数字是不准确的,因为它们可能不是完美的相等，但满足精度等级.
		/// </summary>
		/// <param name="__1st">值 1</param>
		/// <param name="__2nd">值 2</param>
		/// <returns>假如该值是相等的,返回 true </returns>
		public bool IsEqualTo(double __1st, double __2nd)
		{
			return (0 == Compare(__1st, __2nd));
		}
		
        /// <summary>
        /// 便利方法通过TickSize 四舍五入一个浮点数值
        /// </summary>
        /// <param name="__val">該值被四舍/五入</param>
        /// <returns>被四舍五入的值</returns>
        public double Round(double __val)
        {
            if (null == IndicatorBars) return 0d;
            return IndicatorBars.Instrument.MasterInstrument.Round2TickSize(__val);
        }
        /// <summary>
        /// 便利方法比较2个浮点数值
        /// 
        /// 比较由IndicatorBars的主合约完成.
		/// </summary>
		/// <param name="__1st">值 1</param>
		/// <param name="__2nd">值 2</param>
		/// <returns>得到的比较 结果</returns>
        public int Compare(double __1st, double __2nd)
        {
            if (null == IndicatorBars) return 0;
            return IndicatorBars.Instrument.MasterInstrument.Compare(__1st, __2nd);
        }
        /// <summary>
        /// 格式化 string 基于IndicatorBars.Instrument.MasterInstrument.FormatPrice()取自给定浮点数值
        /// </summary>
        /// <param name="__val">该值被格式化</param>
        /// <returns>格式化的 string </returns>
        public string MidPrice(double __val)
        {
            if (null == IndicatorBars) return string.Empty;
            return IndicatorBars.Instrument.MasterInstrument.FormatPrice(__val);
        }
        /// <summary>
        /// Number of ticks between the two prices.
        /// </summary>
        public int TicksBetween(double __1st, double __2nd)
        {
            if (0 == TickSize) return 0;
            return (int)Math.Round(Math.Abs(__1st - __2nd) / TickSize);
        }
		#endregion

		#region Internal Helper
		/// <summary>
        /// 计算IndicatorBars.Instrument.MasterInstrument.TickSize尾随数
      	/// </summary>
		/// <returns>返回一个整数>不能比0小</returns>
        public int GetTickDigits()
        {
            if (null == IndicatorBars) return 0;

            string s = IndicatorBars.Instrument.MasterInstrument.TickSize.ToString();

            int pos = 0;
            if (s.Contains("E-")) {
                s = s.Substring(s .IndexOf("E-") + 2);
                pos = int .Parse(s);
            } else {
                pos = Math.Max(0, s.Length - 2);
            }

            return pos;
        }
        /// <summary>
        /// 计算用于比较的最小值
        /// </summary>
        /// <returns>返IndicatorBars.Instrument.MasterInstrument.TickSize 计算的一个值 </returns>
        public double getPrecision()
        {
            double zero			= 0.001;

            if (TickSize >= 1) {
                zero	= 0.001;
            } else if (TickSize < 1) {
                // one digit finer than the tick size
                zero	= Math.Pow(10, -(TickDigits + 1));
            }
			
			return zero;
		}
        /// <summary>
        /// Returns lower or upper price of the value cut off by using the TickDigits constant
		/// </summary>
		/// <returns>非舍入值</returns>
		public double GetLowerPrice(double __val) { return Math.Floor(Math.Round(__val * Math.Pow(10, TickDigits), 6)) * Math.Pow(10, -TickDigits); }
        public double GetUpperPrice(double __val) { return (Math.Floor(Math.Round(__val * Math.Pow(10, TickDigits), 6)) + 1) * Math.Pow(10, -TickDigits); }

        /// <summary>
        /// Returns a price string format string appropriately constructed for the given TickSize.
		/// </summary>
        private string getPriceFormat()
        {
            if (0 == TickDigits) return "0";
            if (1 == TickDigits) return "0.0";
            if (2 == TickDigits) return "0.00";
            if (3 == TickDigits) return "0.000";
            if (4 == TickDigits) return "0.0000";
            if (5 == TickDigits) return "0.00000";
            if (6 == TickDigits) return "0.000000";
            if (7 == TickDigits) return "0.0000000";

            // otherwise
            if (TickDigits >= 8) return "0.00000000";
            
            // fall-back
			return "#";
		}
		#endregion
	}
}
