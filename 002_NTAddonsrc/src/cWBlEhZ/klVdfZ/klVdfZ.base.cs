using System;
using System.Collections.Generic;

namespace cWBlEhZ {
	public class klVdfZ {
		private blfIyf settings;
		private KJAlp sessionTimes;
		private BaMidVZ indicator;
		private ceqbsVZ currentSession;
		private BYKTyiZ currentBar;
		private ibaMr actionBar;
		private SortedList<double, long> tradesByPrice;
		private SortedList<double, long> volumeByPrice;
		private int tickDirection;
		private double lastPrice;
		private DateTime lastTime = DateTime.MinValue;
		private int lastBarIndex = -1;
		private bool isRealtime = false;
		private long runVolume = 0L;
		private SortedList<int, BYKTyiZ> bars = new SortedList<int, BYKTyiZ>();
		private List<ceqbsVZ> sessions = new List<ceqbsVZ>();
		private int lastSide = 2;
		private long[] cumulative = new long[2] { 0L, 0L };
		private long[] cumulativeAtBarStart = new long[2] { 0L, 0L };
		private long[] barDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		private long[] priceDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		public klVdfZ() {
			this.settings = null;
			this.sessionTimes = null;
			this.indicator = null;
			this.APypHG();
		}
		public klVdfZ(blfIyf settings, BaMidVZ indicator, KJAlp sessionTimes)
			: this() {
			this.settings = settings;
			this.indicator = indicator;
			this.sessionTimes = sessionTimes;
			if(((this.settings != null) && (this.indicator != null)) && (this.sessionTimes != null)) {
				this.tradesByPrice = new SortedList<double, long>(new AwVzCLZ(this.indicator.TickSize * 0.1));
				this.volumeByPrice = new SortedList<double, long>(new AwVzCLZ(this.indicator.TickSize * 0.1));
				this.APypHG();
			}
		}
		public void APypHG() {
			if(this.bars != null) {
				this.bars.Clear();
			}
			if(this.sessions != null) {
				this.sessions.Clear();
			}
			if(this.tradesByPrice != null) {
				this.tradesByPrice.Clear();
			}
			if(this.volumeByPrice != null) {
				this.volumeByPrice.Clear();
			}
			this.currentBar = null;
			this.currentSession = null;
			this.actionBar = null;
			this.lastSide = 2;
			this.lastPrice = 0.0;
			this.tickDirection = 0;
			this.lastTime = DateTime.MinValue;
			this.lastBarIndex = -1;
			this.isRealtime = false;
			this.runVolume = 0L;
			this.cumulative = new long[2] { 0L, 0L };
			this.cumulativeAtBarStart = new long[2] { 0L, 0L };
			this.barDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
			this.priceDeltaExtremesAtBarStart = new long[2] { 0L, 0L };
		}
		public int AfcJlbZ(int barIndex) {
			if(this.sessions != null && this.sessions.Count != 0) {
				for(int index = 0; index < this.sessions.Count; index++) {
					if(this.sessions[index].bIHMO <= barIndex && barIndex <= this.sessions[index].bRhwMm) {
						return index;
					}
				}
				return -1;
			}
			return -1;
		}
		public ceqbsVZ bxODHGZ(int barIndex) {
			int index = this.AfcJlbZ(barIndex);
			if(index >= 0) {
				return this.sessions[index];
			}
			return null;
		}
		public ibaMr pNaEt() {
			return this.actionBar;
		}
		public BYKTyiZ AAspCu(int barIndex) {
			if(this.bars != null && this.bars.Count != 0) {
				BYKTyiZ bar;
				this.bars.TryGetValue(barIndex, out bar);
				return bar;
			}
			return null;
		}
		public void AiSWBj(BzclLXZ tick) {
			if(this.bars != null && this.sessions != null && tick != null) {
				if(tick.ChBMiR >= this.lastBarIndex) {
					bool becameRealtime = (!this.isRealtime) && !tick.MOMoxZ;
					this.isRealtime = !tick.MOMoxZ;
					try {
						if((tick.MOMoxZ && tick.CjSzoR) || becameRealtime) {
							this.UpdateValueArea(this.lastBarIndex);
						}
						if(this.sessions.Count == 0 || tick.crFujaZ) {
							this.currentSession = this.StartSession(tick.ChBMiR);
						}
						if(this.currentSession != null) {
							double low = tick.BYnLeq;
							double high = tick.frGChZ;
							double price = 0.0;
							if(!this.bars.ContainsKey(tick.ChBMiR)) {
								if(((tick.ChBMiR - this.lastBarIndex) > 1) && (this.bars.Count > 0) && (!tick.crFujaZ)) {
									int index = this.lastBarIndex;
									bool carryValues = this.lastBarIndex >= this.currentSession.bIHMO;
									while((index = index + 1) < tick.ChBMiR) {
										if(!this.bars.ContainsKey(index)) {
											BYKTyiZ filler = new BYKTyiZ();
											if(filler != null) {
												if(carryValues && this.bars.ContainsKey(this.lastBarIndex)) {
													filler.CPTRFL[0] = this.bars[this.lastBarIndex].CPTRFL[0];
													filler.CPTRFL[1] = this.bars[this.lastBarIndex].CPTRFL[1];
													filler.CPTRFL[2] = this.bars[this.lastBarIndex].CPTRFL[2];
													filler.CPTRFL[3] = this.bars[this.lastBarIndex].CPTRFL[3];
													filler.CPTRFL[4] = this.bars[this.lastBarIndex].CPTRFL[4];
												}
												this.bars.Add(index, filler);
											}
										}
										if(!this.currentSession.AXOGqBZ.ContainsKey(index)) {
											this.currentSession.AXOGqBZ.Add(index, new long[] { this.cumulative[0], this.cumulative[1] });
										}
										this.lastBarIndex = index;
									}
								}
								BYKTyiZ bar = new BYKTyiZ();
								if(bar == null) {
									return;
								}
								bar.CCvdNH = new SortedList<double, long[]>(new AwVzCLZ(this.indicator.TickSize * 0.1));
								this.bars.Add(tick.ChBMiR, bar);
								this.currentBar = bar;
								if(!this.currentSession.AXOGqBZ.ContainsKey(tick.ChBMiR)) {
									this.currentSession.AXOGqBZ.Add(tick.ChBMiR, new long[] { this.cumulative[0], this.cumulative[1] });
								}
								this.runVolume = 0L;
								this.cumulativeAtBarStart = new long[] { this.cumulative[0], this.cumulative[1] };
								this.barDeltaExtremesAtBarStart = new long[] { this.currentSession.ClpIwZZ[0], this.currentSession.ClpIwZZ[1] };
								this.priceDeltaExtremesAtBarStart = new long[] { this.currentSession.BdRDPj[3], this.currentSession.BdRDPj[4] };
							}
							if((this.bars.Count != 0) && this.bars.ContainsKey(tick.ChBMiR) && (this.currentBar != null)) {
								this.currentSession.bRhwMm = tick.ChBMiR;
								this.lastBarIndex = tick.ChBMiR;
								this.lastTime = tick.bfNxSZZ;
								price = this.indicator.clQvSUZ(low);
								while(price <= high + this.indicator.TickSize * 0.5) {
									if(!this.currentBar.CCvdNH.ContainsKey(price)) {
										this.currentBar.CCvdNH.Add(price, new long[2] { 0L, 0L });
									}
									price = this.indicator.clQvSUZ(price + this.indicator.TickSize);
								}
								if((low < this.currentSession.BnpfIt) || (high > this.currentSession.ArTxkvZ)) {
									this.currentSession.BnpfIt = Math.Min(this.currentSession.BnpfIt, low);
									this.currentSession.ArTxkvZ = Math.Max(this.currentSession.ArTxkvZ, high);
									price = this.indicator.clQvSUZ(this.currentSession.BnpfIt);
									while(price <= this.currentSession.ArTxkvZ + this.indicator.TickSize * 0.5) {
										if(!this.currentSession.bJZlrl.ContainsKey(price)) {
											this.currentSession.bJZlrl.Add(price, new long[2] { 0L, 0L });
										}
										if(!this.tradesByPrice.ContainsKey(price)) {
											this.tradesByPrice.Add(price, 0L);
										}
										if(!this.volumeByPrice.ContainsKey(price)) {
											this.volumeByPrice.Add(price, 0L);
										}
										price = this.indicator.clQvSUZ(price + this.indicator.TickSize);
									}
								}
								EDeltaCalculationMode deltaMode = this.settings.DeltaCalcMode;
								if(tick.MOMoxZ && this.settings.DeltaCalcMode == EDeltaCalculationMode.BidAsk) {
									deltaMode = EDeltaCalculationMode.UpDownTick;
								}
								int side = bQAQSBZ.XSWreZ(deltaMode, 
									                          tick.CdhhmBZ, 
									                          tick.xmQSF, 
									                          tick.BChQsRZ, 
									                          ref this.lastPrice, 
									                          ref this.tickDirection);
								if((tick.AdivYmZ > 0L) && (this.settings.DeltaCalcMode == EDeltaCalculationMode.TicksCount)) {
									tick.AdivYmZ = Math.Min(1L, tick.AdivYmZ);
								}
								if(side != 2) {	// a neutral tick has no side to count its volume on
									this.currentBar.AdivYmZ[side] += tick.AdivYmZ;
									this.currentBar.CCvdNH[tick.CdhhmBZ][side] += tick.AdivYmZ;
									this.currentSession.bJZlrl[tick.CdhhmBZ][side] += tick.AdivYmZ;
								}
								if(tick.CjSzoR || (side != 2 && side != this.lastSide)) {
									this.runVolume = 0L;
								}
								if(side == 0 || side == 1) {
									this.runVolume += tick.AdivYmZ;
									this.currentBar.AUMxnuZ[side] = Math.Max(this.currentBar.AUMxnuZ[side], this.runVolume);
									this.lastSide = side;
								}
								this.lastPrice = tick.CdhhmBZ;
								this.UpdateStatistics(this.currentSession, 
									            this.currentBar, 
									            tick.CdhhmBZ, 
									            tick.ChBMiR);
								this.UpdateActionBar(tick.ChBMiR, 
									            tick.CdhhmBZ, 
									            tick.AdivYmZ, 
									            side, 
									            tick.CjSzoR);
								if(tick.AdivYmZ > 0L) {
									this.volumeByPrice[tick.CdhhmBZ] = this.volumeByPrice[tick.CdhhmBZ] + tick.AdivYmZ;
									this.tradesByPrice[tick.CdhhmBZ] = this.tradesByPrice[tick.CdhhmBZ] + 1L;
								}
								if((!tick.MOMoxZ) || (tick.MOMoxZ && (tick.ChBMiR == (this.indicator.IndicatorBars.Count - 1)))) {
									this.UpdateValueArea(tick.ChBMiR);
								}
							}
						}
					} catch(Exception) {
						throw;	// a tick half applied leaves the bar, session and cumulative values wrong: the host reports it
					}
				}
			}
		}
		private ceqbsVZ StartSession(int barIndex) {
			if((this.settings != null) && (this.sessionTimes != null) && (this.indicator != null) && (barIndex >= 0) && (barIndex < this.indicator.IndicatorBars.Count)) {
				ceqbsVZ session = null;
				DateTime sessionBegin;
				DateTime sessionEnd;
				this.sessionTimes.CGnMkcZ(this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime(), out sessionBegin, out sessionEnd);
				if(this.sessions.Count > 0) {
					ceqbsVZ previous = this.sessions[this.sessions.Count - 1];
					if(previous != null) {
						while((barIndex - 1) > previous.bRhwMm) {
							int index = previous.bRhwMm + 1;
							DateTime universalTime = this.indicator.IndicatorBars.GetTime(index).ToUniversalTime();
							if(universalTime > previous.cUpCyj) {
								break;
							}
							if(!this.bars.ContainsKey(index)) {
								BYKTyiZ filler = new BYKTyiZ();
								if(filler != null) {
									filler.CCvdNH = new SortedList<double, long[]>(new AwVzCLZ(this.indicator.TickSize * 0.1));
									if(this.bars.ContainsKey(previous.bRhwMm)) {
										filler.CPTRFL[0] = this.bars[previous.bRhwMm].CPTRFL[0];
										filler.CPTRFL[1] = this.bars[previous.bRhwMm].CPTRFL[1];
										filler.CPTRFL[2] = this.bars[previous.bRhwMm].CPTRFL[2];
										filler.CPTRFL[3] = this.bars[previous.bRhwMm].CPTRFL[3];
										filler.CPTRFL[4] = this.bars[previous.bRhwMm].CPTRFL[4];
									}
									this.bars.Add(index, filler);
								}
							}
							if(!previous.AXOGqBZ.ContainsKey(index)) {
								previous.AXOGqBZ.Add(index, new long[] { this.cumulative[0], this.cumulative[1] });
							}
							previous.bRhwMm = previous.bRhwMm + 1;
							this.UpdateValueArea(previous.bRhwMm - 1);
						}
						this.UpdateValueArea(previous.bRhwMm);
					}
				}
				this.tradesByPrice.Clear();
				this.volumeByPrice.Clear();
				this.runVolume = 0L;
				this.cumulative = new long[] { 0L, 0L };
				this.cumulativeAtBarStart = new long[] { 0L, 0L };
				this.barDeltaExtremesAtBarStart = new long[] { 0L, 0L };
				this.priceDeltaExtremesAtBarStart = new long[] { 0L, 0L };
				this.lastSide = 2;
				this.tickDirection = 0;
				this.lastPrice = 0.0;
				session = new ceqbsVZ();
				if(session != null) {
					session.CqmpeI = sessionBegin;
					session.cUpCyj = sessionEnd;
					session.bIHMO = barIndex;
					session.bRhwMm = barIndex;
					session.bJZlrl = new SortedList<double, long[]>(new AwVzCLZ(this.indicator.TickSize * 0.1));
					session.BnpfIt = double.MaxValue;
					session.ArTxkvZ = double.MinValue;
					this.sessions.Add(session);
				}
				return session;
			}
			return null;
		}
		private void UpdateValueArea(int barIndex) {
			if(((this.indicator != null) && (this.indicator.IndicatorBars != null)) && (barIndex >= 0) && (barIndex < this.indicator.IndicatorBars.Count)) {
				if(!this.bars.ContainsKey(barIndex)) {
					return;
				}
				double poc = this.indicator.clQvSUZ(bQAQSBZ.dVMEw(this.indicator, 
									this.settings.VACalculation, this.volumeByPrice, 
									this.tradesByPrice));
				double[] valueArea = bQAQSBZ.ClhhXN(
										this.indicator, 
										this.settings.VACalculation, 
										this.settings.VASize, 
										this.settings.VA2Size, 
										this.settings.VAAlgorithm, 
										poc, 
										this.volumeByPrice, 
										this.tradesByPrice);
				if(poc > 0.0) {
					this.bars[barIndex].CPTRFL[0] = poc;
				}
				if((valueArea != null) && (valueArea[0] > 0.0) && (valueArea[1] > 0.0) && (valueArea[2] > 0.0) && (valueArea[3] > 0.0)) {
					this.bars[barIndex].CPTRFL[1] = valueArea[0];
					this.bars[barIndex].CPTRFL[2] = valueArea[1];
					this.bars[barIndex].CPTRFL[3] = valueArea[2];
					this.bars[barIndex].CPTRFL[4] = valueArea[3];
				}
				return;
			}
		}
		private void UpdateStatistics(ceqbsVZ session, BYKTyiZ bar, double price, int barIndex) {
			if((session != null) && (bar != null)) {
				long barSell = bar.AdivYmZ[0];
				long barBuy = bar.AdivYmZ[1];
				long barVolume = barBuy + barSell;
				long barDelta = barBuy - barSell;
				long priceSell = bar.CCvdNH[price][0];
				long priceBuy = bar.CCvdNH[price][1];
				long priceVolume = priceBuy + priceSell;
				bar.AobsbnZ = new long[6] { 0L, 0L, 0L, 0L, 0L, 0L };
				foreach(double key in bar.CCvdNH.Keys) {
					double level = (double)key;
					long levelSell = bar.CCvdNH[level][0];
					long levelBuy = bar.CCvdNH[level][1];
					long levelVolume = levelBuy + levelSell;
					long levelDelta = levelBuy - levelSell;
					bar.AobsbnZ[0] = Math.Max(bar.AobsbnZ[0], levelSell);
					bar.AobsbnZ[1] = Math.Max(bar.AobsbnZ[1], levelBuy);
					bar.AobsbnZ[2] = Math.Max(bar.AobsbnZ[2], levelVolume);
					bar.AobsbnZ[3] = Math.Min(bar.AobsbnZ[3], levelDelta);
					bar.AobsbnZ[4] = Math.Max(bar.AobsbnZ[4], levelDelta);
					bar.AobsbnZ[5] = Math.Max(bar.AobsbnZ[5], Math.Abs(levelDelta));
				}
				long sessionSell = session.bJZlrl[price][0];
				long sessionBuy = session.bJZlrl[price][1];
				long sessionVolume = sessionBuy + sessionSell;
				session.bbCsVfZ[0] = Math.Max(session.bbCsVfZ[0], sessionSell);
				session.bbCsVfZ[1] = Math.Max(session.bbCsVfZ[1], sessionBuy);
				session.bbCsVfZ[2] = Math.Max(session.bbCsVfZ[2], sessionVolume);
				session.BoYCGRZ[0] = Math.Max(session.BoYCGRZ[0], barSell);
				session.BoYCGRZ[1] = Math.Max(session.BoYCGRZ[1], barBuy);
				session.BoYCGRZ[2] = Math.Max(session.BoYCGRZ[2], barVolume);
				session.BoYCGRZ[3] = Math.Max(session.BoYCGRZ[3], bar.AUMxnuZ[0]);
				session.BoYCGRZ[4] = Math.Max(session.BoYCGRZ[4], bar.AUMxnuZ[1]);
				session.BdRDPj[0] = Math.Max(session.BdRDPj[0], priceSell);
				session.BdRDPj[1] = Math.Max(session.BdRDPj[1], priceBuy);
				session.BdRDPj[2] = Math.Max(session.BdRDPj[2], priceVolume);
				session.BdRDPj[3] = Math.Min(this.priceDeltaExtremesAtBarStart[0], bar.AobsbnZ[3]);
				session.BdRDPj[4] = Math.Max(this.priceDeltaExtremesAtBarStart[1], bar.AobsbnZ[4]);
				this.cumulative[0] = this.cumulativeAtBarStart[0] + barDelta;
				session.AXOGqBZ[barIndex][0] = this.cumulative[0];
				this.cumulative[1] = this.cumulativeAtBarStart[1] + barVolume;
				session.AXOGqBZ[barIndex][1] = this.cumulative[1];
				if(this.cumulative[0] < 0L) {
					session.ANGiaLZ[0] = Math.Min(session.ANGiaLZ[0], this.cumulative[0]);
				} else if(this.cumulative[0] > 0L) {
					session.ANGiaLZ[1] = Math.Max(session.ANGiaLZ[1], this.cumulative[0]);
				}
				if(barDelta < 0L) {
					session.ClpIwZZ[0] = Math.Min(this.barDeltaExtremesAtBarStart[0], barDelta);
					return;
				}
				if(barDelta > 0L) {
					session.ClpIwZZ[1] = Math.Max(this.barDeltaExtremesAtBarStart[1], barDelta);
					return;
				}
				return;
			}
			return;
		}
		private void ResetActionBar(double low, double high, double open, double close) {
			if(this.indicator == null) {
				return;
			}
			this.actionBar = new ibaMr();
			if(this.actionBar == null) {
				return;
			}
			this.actionBar.Nbjil = open;
			this.actionBar.BioFbnZ = close;
			this.actionBar.BYnLeq = low;
			this.actionBar.frGChZ = high;
			this.actionBar.CCvdNH = new SortedList<double, long[]>(new AwVzCLZ(this.indicator.TickSize * 0.1));
			for(double price = this.indicator.clQvSUZ(low); price <= high + this.indicator.TickSize * 0.5; price = this.indicator.clQvSUZ(price + this.indicator.TickSize)) {
				if(!this.actionBar.CCvdNH.ContainsKey(price)) {
					this.actionBar.CCvdNH.Add(price, new long[2] { 0L, 0L });
				}
			}
		}
		private void UpdateActionBar(int barIndex, double price, long volume, int side, bool newBar) {
			if(((this.settings != null) && (this.indicator != null)) && ((this.indicator.IndicatorBars != null) && (barIndex >= 0)) && (barIndex < this.indicator.IndicatorBars.Count)) {
				if((price > 0.0) && (volume >= 0L)) {
					if(this.settings.ActionBarMode == EActionBarMode.Pullback) {
						if(this.settings.HistoricalData) {
							return;
						}
						double low = this.indicator.IndicatorBars.GetLow(barIndex);
						double high = this.indicator.IndicatorBars.GetHigh(barIndex);
						double open = this.indicator.IndicatorBars.GetOpen(barIndex);
						double close = this.indicator.IndicatorBars.GetClose(barIndex);
						if(this.actionBar == null || newBar) {
							this.ResetActionBar(low, high, open, close);
						}
						if(this.actionBar == null) {
							return;
						}
						if(((low < this.actionBar.BYnLeq) || (high > this.actionBar.frGChZ))) {
							this.ResetActionBar(low, high, open, close);
						}
						if(this.actionBar == null) {
							return;
						}
					} else if(this.settings.ActionBarMode == EActionBarMode.Continuation) {
						if(this.actionBar == null) {
							this.ResetActionBar(price, price, 0.0, 0.0);
							if(this.actionBar == null) {
								return;
							}
						}
						double oldLow = this.actionBar.BYnLeq;
						double oldHigh = this.actionBar.frGChZ;
						int ticks = 0;
						int size = 0;
						if(price > this.actionBar.frGChZ) {
							ticks = (int)(this.indicator.clQvSUZ(Math.Abs(price - this.actionBar.frGChZ)) / this.indicator.TickSize);
							size = this.actionBar.CCvdNH.Count + ticks;
							if(size > this.settings.ActionBarContinuationBarSize) {
								this.actionBar.BYnLeq += (size - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
							}
							this.actionBar.frGChZ = price;
						} else if(price < this.actionBar.BYnLeq) {
							ticks = (int)(this.indicator.clQvSUZ(Math.Abs(price - this.actionBar.BYnLeq)) / this.indicator.TickSize);
							size = this.actionBar.CCvdNH.Count + ticks;
							this.actionBar.BYnLeq = price;
							if(size > this.settings.ActionBarContinuationBarSize) {
								this.actionBar.frGChZ -= (size - this.settings.ActionBarContinuationBarSize) * this.indicator.TickSize;
							}
						}
						double from = Math.Min(oldLow, this.actionBar.BYnLeq);
						double to = Math.Max(oldHigh, this.actionBar.frGChZ);
						for(double level = from; level <= this.indicator.clQvSUZ(to + this.indicator.TickSize * 0.5); level = this.indicator.clQvSUZ(level + this.indicator.TickSize)) {
							if(((level < this.actionBar.BYnLeq) || (level > this.actionBar.frGChZ)) && this.actionBar.CCvdNH.ContainsKey(level)) {
								this.actionBar.CCvdNH.Remove(level);
							}
							if(((level >= this.actionBar.BYnLeq) && (level <= this.actionBar.frGChZ)) && !this.actionBar.CCvdNH.ContainsKey(level)) {
								this.actionBar.CCvdNH.Add(level, new long[2] { 0L, 0L });
							}
						}
					}
					if(side != 2) {
						this.actionBar.CCvdNH[price][side] += volume;
					}
					this.actionBar.AdivYmZ = new long[2] { 0L, 0L };
					this.actionBar.AobsbnZ = new long[6] { 0L, 0L, 0L, 0L, 0L, 0L };
					foreach(double key in this.actionBar.CCvdNH.Keys) {
						double level = (double)key;
						long sell = this.actionBar.CCvdNH[level][0];
						long buy = this.actionBar.CCvdNH[level][1];
						long total = buy + sell;
						long delta = buy - sell;
						this.actionBar.AobsbnZ[0] = Math.Max(this.actionBar.AobsbnZ[0], sell);
						this.actionBar.AobsbnZ[1] = Math.Max(this.actionBar.AobsbnZ[1], buy);
						this.actionBar.AobsbnZ[2] = Math.Max(this.actionBar.AobsbnZ[2], total);
						this.actionBar.AobsbnZ[3] = Math.Min(this.actionBar.AobsbnZ[3], delta);
						this.actionBar.AobsbnZ[4] = Math.Max(this.actionBar.AobsbnZ[4], delta);
						this.actionBar.AobsbnZ[5] = Math.Max(this.actionBar.AobsbnZ[5], Math.Abs(delta));
						this.actionBar.AdivYmZ[0] += sell;
						this.actionBar.AdivYmZ[1] += buy;
					}
					return;
				}
				return;
			}
			return;
		}
	}
}
