/*
 * Holds the options for building profiles: the session definition, data and volume types, value
 * area sizes, action bar, delta and trade filter modes, and the template and license folders.
 * Numeric setters clamp their input instead of rejecting it. Defaults come from the field
 * initialisers.
 */
namespace uzLbxZ
{
	public class ProfileSettings
	{
		public bool UseSessionTimes
		{
			get { return useSessionTimes;			}
			set { useSessionTimes = value;			}
		}

		public System.TimeSpan SessionStartTime
		{
			get { return sessionStartTime;			}
			set { sessionStartTime = value;			}
		}

		public System.TimeSpan SessionEndTime
		{
			get { return sessionEndTime;			}
			set { sessionEndTime = value;			}
		}

		public ESessionType SessionType
		{
			get { return sessionType;			}
			set { sessionType = value;			}
		}

		public int SessionValue
		{
			get { return sessionValue;			}
			// The lower bound of 1 matters to SessionManager, which steps by this value in
			// minutes, days, weeks, months or years and takes a remainder by it.
			set { sessionValue = System.Math.Max(1, value);			}
		}

		public string SessionSplitMergeTemplate
		{
			get { return sessionSplitMergeTemplate;			}
			set { sessionSplitMergeTemplate = value;			}
		}

		public bool HistoricalData
		{
			get { return historicalData;			}
			set { historicalData = value;			}
		}

		public int LengthOR
		{
			get { return lengthOR;			}
			set { lengthOR = System.Math.Max(1, value);			}
		}

		public int LengthIB
		{
			get { return lengthIB;			}
			set { lengthIB = System.Math.Max(1, value);			}
		}

		public int LengthTPO
		{
			get { return lengthTPO;			}
			set { lengthTPO = System.Math.Max(1, value);			}
		}

		public EDataType DataType
		{
			get { return dataType;				}
			set { dataType = value;				}
		}

		public EVolumeType VolumeType
		{
			get { return volumeType;				}
			set { volumeType = value;				}
		}

		public int VASize
		{
			get { return vaSize;				}
			// Clamped to 1 through 100, so 120 becomes 100 and 0 becomes 1.
			set { vaSize = System.Math.Max(1, System.Math.Min(100, value));				}
		}

		public int VA2Size
		{
			get { return va2Size;						}
			// Kept above VASize: with VASize at 68, setting 50 stores 69 and setting 150 stores
			// 100. The bound uses VASize at the time of the call, so VASize should be set first;
			// raising VASize later does not move this value.
			set { va2Size = System.Math.Max(VASize + 1, System.Math.Min(100, value));			}
		}

		public EVACalculation VACalculation
		{
			get { return vaCalculation;					}
			set { vaCalculation = value;					}
		}

		public EVAAlgorithm VAAlgorithm
		{
			get { return vaAlgorithm;						}
			set { vaAlgorithm = value;						}
		}

		public EOFCActionBarMode ActionBarMode
		{
			get { return actionBarMode;						}
			set { actionBarMode = value;						}
		}

		public int ActionBarContinuationBarSize
		{
			get { return actionBarContinuationBarSize;									}
			// At least one bar.
			set { actionBarContinuationBarSize = System.Math.Max(value, 1);			}
		}

		public EDeltaCalculationMode DeltaCalcMode
		{
			get { return deltaCalcMode;					}
			set { deltaCalcMode = value;					}
		}

		public ETradeFilterMode TradeFilterMode
		{
			get { return tradeFilterMode;					}
			set { tradeFilterMode = value;					}
		}

		public int TradeFilterSize
		{
			get { return tradeFilterSize;									}
			// Zero is allowed, and negative values become 0.
			set { tradeFilterSize = System.Math.Max(value, 0);			}
		}

		public string DirTemplates
		{
			get { return dirTemplates;									}
			set { dirTemplates = value;									}
		}

		public string DirLicense
		{
			get { return dirLicense;									}
			set { dirLicense = value;									}
		}

		public bool ShowBars
		{
			get { return showBars;									}
			set { showBars = value;									}
		}

		public bool UseUnitBars
		{
			get { return useUnitBars;									}
			set { useUnitBars = value;									}
		}

		public int DisplayTimeOffset
		{
			get { return displayTimeOffset;										}
			// Hours, clamped to -23 through 23.
			set { displayTimeOffset = System.Math.Max(-23, System.Math.Min(23, value));			}
		}

		private bool							useSessionTimes;
		/// <summary>
		/// The default session runs from 9:30 to 15:15. SessionManager applies these as local clock
		/// times on the day of the timestamp.
		/// </summary>
		private System.TimeSpan					sessionStartTime = new System.TimeSpan(0, 9, 30, 0);
		private System.TimeSpan					sessionEndTime = new System.TimeSpan(0, 15, 15, 0);
		private ESessionType					sessionType = ESessionType.Day;
		private int								sessionValue = 1;
		private string							sessionSplitMergeTemplate;
		private bool							historicalData = true;
		private int								lengthOR = 2;
		private int								lengthIB = 2;
		private int								lengthTPO = 30;
		private EDataType						dataType = EDataType.Minute;
		private EVolumeType						volumeType = EVolumeType.VWTPO;
		private int								vaSize = 68;
		private int								va2Size = 95;
		private EVACalculation					vaCalculation;
		private EVAAlgorithm					vaAlgorithm = EVAAlgorithm.Balanced;
		private EOFCActionBarMode				actionBarMode;
		private int								actionBarContinuationBarSize = 5;
		private EDeltaCalculationMode			deltaCalcMode = EDeltaCalculationMode.BidAsk;
		private ETradeFilterMode				tradeFilterMode;
		private int								tradeFilterSize = 50;
		/// <summary>
		/// Built by plain concatenation, so the path is correct only when UserDataDir ends in a
		/// separator.
		/// </summary>
		private string							dirTemplates = NinjaTrader.Cbi.Core.UserDataDir + @"templates\TPOChart";
		private string							dirLicense = NinjaTrader.Cbi.Core.UserDataDir;
		private bool							showBars;
		private bool							useUnitBars = true;	// Use Unit Bars
		private int								displayTimeOffset;			// Display time zone offset
	}
}
