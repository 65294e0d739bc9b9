using System;
using System.Collections.Generic;
using System.Text;

namespace uzLbxZ
{
    public class pnmuHly
    {
        public DateTime LmRinC;
        public DateTime psiLQN;
        public int uCOPE;
        public int uGoDPR;
        public SortedList<int, long[]> XKEMmUy = new SortedList<int, long[]>();

        public SortedList<double, long[]> utyZvZ;
        public double UbieCa;
        public double XvWfqxy;
        public long[] XSMAgzy = new long[2];
        public long[] uuLHley = new long[3];
        public long[] UFVLMGy = new long[5];
        public long[] LZiCDyy = new long[2];
        public long[] UdGJwN = new long[5];

        public override string ToString()
        {
            StringBuilder sBuilder = new StringBuilder();

            sBuilder.AppendFormat(" StartTime: {0}\r\n", this.LmRinC.ToLocalTime());
            sBuilder.AppendFormat("   EndTime: {0}\r\n", this.psiLQN.ToLocalTime());
            sBuilder.AppendFormat("      Bars: {0:0}-{1:0}\r\n", this.uCOPE, this.uGoDPR);

            return sBuilder.ToString();
        }
    }

    public class qZldey
    {
        private uZeCQe settings;
        private BtXZi sessionTemplate;
        private UgPAdly indicator;
        private List<pnmuHly> sessions = new List<pnmuHly>();
        private pnmuHly currentSession;
        private UVBWQAy currentBar;
        private AugPv actionBar;
        private SortedList<int, UVBWQAy> bars = new SortedList<int, UVBWQAy>();
        private bool calculateProfiles = true;
        private bool wasRealtime;
        private DateTime lastTickTime = DateTime.MinValue;
        private int lastBarIndex = -1;
        private int lastSide = 2;
        private SortedList<double, long> tradeCounts;
        private SortedList<double, long> volumes;
        private int tickDirection;
        private double lastPrice;
        private long sideRun;
        private long[] cumulative = new long[2];
        private long[] cumulativeAtBarStart = new long[2];
        private long[] barDeltaExtremesAtBarStart = new long[2];
        private long[] levelDeltaExtremesAtBarStart = new long[2];

        public qZldey(bool calculateProfiles)
        {
            this.settings = null;
            this.sessionTemplate = null;
            this.indicator = null;
            this.calculateProfiles = calculateProfiles;
            this.XwQiOM();
        }

        public qZldey(uZeCQe settings, UgPAdly indicator, BtXZi sessionTemplate, bool calculateProfiles)
            : this(calculateProfiles)
        {
            this.settings = settings;
            this.indicator = indicator;
            this.sessionTemplate = sessionTemplate;
            this.calculateProfiles = calculateProfiles;
            if (this.settings != null && this.indicator != null && this.sessionTemplate != null)
            {
                this.tradeCounts = new SortedList<double, long>();
                this.volumes = new SortedList<double, long>();
                this.XwQiOM();
            }
        }

        public void XwQiOM()
        {
            if (this.bars != null)
                this.bars.Clear();
            if (this.sessions != null)
                this.sessions.Clear();
            if (this.tradeCounts != null)
                this.tradeCounts.Clear();
            if (this.volumes != null)
                this.volumes.Clear();
            this.currentBar = null;
            this.currentSession = null;
            this.actionBar = null;
            this.lastSide = 2;
            this.lastPrice = 0.0;
            this.tickDirection = 0;
            this.lastTickTime = DateTime.MinValue;
            this.lastBarIndex = -1;
            this.wasRealtime = false;
            this.sideRun = 0L;
            this.cumulative = new long[2];
            this.cumulativeAtBarStart = new long[2];
            this.barDeltaExtremesAtBarStart = new long[2];
            this.levelDeltaExtremesAtBarStart = new long[2];
        }

        public int XeptZuy(int barIndex)
        {
            if (this.sessions != null && this.sessions.Count != 0)
            {
                DateTime utcTime = this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime();
                for (int index = 0; index < this.sessions.Count; ++index)
                {
                    if ((this.sessions[index].uCOPE <= barIndex && barIndex <= this.sessions[index].uGoDPR) || (this.sessions[index].LmRinC <= utcTime && utcTime < this.sessions[index].psiLQN))
                        return index;
                }
            }
            return -1;
        }

        public pnmuHly ufEJOMy(int barIndex)
        {
            int sessionIndex = this.XeptZuy(barIndex);
            if (sessionIndex < 0)
                return null;
            return this.sessions[sessionIndex];
        }

        public AugPv iSgIa()
        {
            if (!this.calculateProfiles)
                return null;
            return this.actionBar;
        }

        public UVBWQAy XXHiLc(int barIndex)
        {
            if (this.bars == null || this.bars.Count == 0)
                return null;
            UVBWQAy baBarData = null;
            this.bars.TryGetValue(barIndex, out baBarData);
            return baBarData;
        }

        public void XArYUN(UkpZzKy tick)
        {
            if (this.bars == null || this.sessions == null || tick == null || tick.LoUPAG < this.lastBarIndex)
                return;

            bool isNewBar = (!this.wasRealtime && !tick.PEPFfy);
            this.wasRealtime = !tick.PEPFfy;

            try
            {
                if ((tick.PEPFfy && tick.LNrkFG) || isNewBar)
                    this.UpdateValueArea(this.lastBarIndex);
                if (this.sessions.Count == 0 || tick.pvhcNgy)
                    this.currentSession = this.StartSession(tick.LoUPAG);
                if (this.currentSession != null)
                {
                    double low = tick.UVbznm;
                    double high = tick.evMLoy;
                    double price = 0.0;

                    if (!this.bars.ContainsKey(tick.LoUPAG))
                    {
                        if (tick.LoUPAG - this.lastBarIndex > 1 && this.bars.Count > 0 && !tick.pvhcNgy)
                        {
                            int gapIndex = this.lastBarIndex;
                            bool copyValueArea = this.lastBarIndex >= this.currentSession.uCOPE;
                            while (++gapIndex < tick.LoUPAG)
                            {
                                if (!this.bars.ContainsKey(gapIndex))
                                {
                                    UVBWQAy gapBar = new UVBWQAy();
                                    if (gapBar != null)
                                    {
                                        if (copyValueArea)
                                        {
                                            if (this.bars.ContainsKey(this.lastBarIndex))
                                            {
                                                gapBar.LwWGhz[0] = this.bars[this.lastBarIndex].LwWGhz[0];
                                                gapBar.LwWGhz[1] = this.bars[this.lastBarIndex].LwWGhz[1];
                                                gapBar.LwWGhz[2] = this.bars[this.lastBarIndex].LwWGhz[2];
                                                gapBar.LwWGhz[3] = this.bars[this.lastBarIndex].LwWGhz[3];
                                                gapBar.LwWGhz[4] = this.bars[this.lastBarIndex].LwWGhz[4];
                                            }
                                        }
                                        this.bars.Add(gapIndex, gapBar);
                                    }
                                }
                                if (!this.currentSession.XKEMmUy.ContainsKey(gapIndex))
                                    this.currentSession.XKEMmUy.Add(gapIndex, new long[] { this.cumulative[0], this.cumulative[1] });
                                this.lastBarIndex = gapIndex;
                            }
                        }
                        UVBWQAy newBar = new UVBWQAy();
                        if (newBar != null)
                        {
                            newBar.LLxdSO = new SortedList<double, long[]>();
                            this.bars.Add(tick.LoUPAG, newBar);
                            this.currentBar = newBar;
                            if (!this.currentSession.XKEMmUy.ContainsKey(tick.LoUPAG))
                                this.currentSession.XKEMmUy.Add(tick.LoUPAG, new long[] { this.cumulative[0], this.cumulative[1] });
                            this.sideRun = 0L;
                            this.cumulativeAtBarStart = new long[] { this.cumulative[0], this.cumulative[1] };
                            if (this.calculateProfiles)
                            {
                                this.barDeltaExtremesAtBarStart = new long[] { this.currentSession.LZiCDyy[0], this.currentSession.LZiCDyy[1] };
                                this.levelDeltaExtremesAtBarStart = new long[] { this.currentSession.UdGJwN[3], this.currentSession.UdGJwN[4] };
                            }
                        }
                    }

                    if (this.bars.Count != 0 && this.bars.ContainsKey(tick.LoUPAG) && this.currentBar != null)
                    {
                        this.currentSession.uGoDPR = tick.LoUPAG;
                        this.lastBarIndex = tick.LoUPAG;
                        this.lastTickTime = tick.ueSfryy;

                        if (this.calculateProfiles)
                        {
                            price = this.indicator.pZTxrsy(low);
                            for (; price <= high + (double)this.indicator.TickSize * 0.5; price = this.indicator.pZTxrsy(price + (double)this.indicator.TickSize))
                            {
                                if (!this.currentBar.LLxdSO.ContainsKey(price))
                                    this.currentBar.LLxdSO.Add(price, new long[2]);
                            }
                            if (low < this.currentSession.UbieCa || high > this.currentSession.XvWfqxy)
                            {
                                this.currentSession.UbieCa = Math.Min(this.currentSession.UbieCa, low);
                                this.currentSession.XvWfqxy = Math.Max(this.currentSession.XvWfqxy, high);
                                price = this.indicator.pZTxrsy(this.currentSession.UbieCa);
                                for (; price <= this.currentSession.XvWfqxy + (double)this.indicator.TickSize * 0.5; price = this.indicator.pZTxrsy(price + (double)this.indicator.TickSize))
                                {
                                    if (!this.currentSession.utyZvZ.ContainsKey(price))
                                        this.currentSession.utyZvZ.Add(price, new long[2]);
                                    if (!this.tradeCounts.ContainsKey(price))
                                        this.tradeCounts.Add(price, 0L);
                                    if (!this.volumes.ContainsKey(price))
                                        this.volumes.Add(price, 0L);
                                }
                            }
                        }

                        EDeltaCalculationMode deltaCalcMode = this.settings.DeltaCalcMode;
                        if (tick.PEPFfy && this.settings.DeltaCalcMode == EDeltaCalculationMode.BidAsk)
                            deltaCalcMode = EDeltaCalculationMode.UpDownTick;
                        int sideNumber = uTXTrUy.KrYvny(deltaCalcMode, tick.LdooRUy, tick.fRTrh, tick.ULoTHGy, ref this.lastPrice, ref this.tickDirection);

                        if (this.settings.DeltaCalcMode == EDeltaCalculationMode.TicksCount)
                            tick.XdAxVRy = Math.Min(1L, tick.XdAxVRy);
                        this.currentBar.XdAxVRy[sideNumber] += tick.XdAxVRy;
                        if (this.calculateProfiles)
                        {
                            this.currentBar.LLxdSO[tick.LdooRUy][sideNumber] += tick.XdAxVRy;
                            this.currentSession.utyZvZ[tick.LdooRUy][sideNumber] += tick.XdAxVRy;
                        }

                        if (tick.LNrkFG || (sideNumber != 2 && sideNumber != this.lastSide))
                            this.sideRun = 0L;
                        if (sideNumber == 0 || sideNumber == 1)
                        {
                            this.sideRun += tick.XdAxVRy;
                            this.currentBar.XsPfbcy[sideNumber] = Math.Max(this.currentBar.XsPfbcy[sideNumber], this.sideRun);
                            this.lastSide = sideNumber;
                        }

                        this.lastPrice = tick.LdooRUy;
                        this.UpdateStatistics(this.currentSession, this.currentBar, tick.LdooRUy, tick.LoUPAG);

                        this.UpdateActionBar(tick.LoUPAG, tick.LdooRUy, tick.XdAxVRy, sideNumber, tick.LNrkFG);

                        if (this.calculateProfiles)
                        {
                            if (tick.XdAxVRy > 0L)
                            {
                                this.volumes[tick.LdooRUy] += tick.XdAxVRy;
                                this.tradeCounts[tick.LdooRUy] += 1L;
                            }
                            if (!tick.PEPFfy || (tick.PEPFfy && tick.LoUPAG == this.indicator.IndicatorBars.Count - 1))
                                this.UpdateValueArea(tick.LoUPAG);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private pnmuHly StartSession(int barIndex)
        {
            if (this.settings == null || this.sessionTemplate == null || (this.indicator == null || barIndex < 0) || barIndex >= this.indicator.IndicatorBars.Count)
                return null;

            pnmuHly prevSub = null;
            DateTime utcTime1;
            DateTime utcTime2;
            this.sessionTemplate.LMbPqpy(this.indicator.IndicatorBars.GetTime(barIndex).ToUniversalTime(), out utcTime1, out utcTime2, true);

            if (this.sessions.Count > 0)
            {
                pnmuHly baSessionData = this.sessions[this.sessions.Count - 1];
                if (baSessionData != null)
                {
                    while (barIndex - 1 > baSessionData.uGoDPR)
                    {
                        int nextBar = baSessionData.uGoDPR + 1;
                        DateTime utcTime3 = this.indicator.IndicatorBars.GetTime(nextBar).ToUniversalTime();
                        if (utcTime3 > baSessionData.psiLQN)
                            break;
                        if (!this.bars.ContainsKey(nextBar))
                        {
                            UVBWQAy subUvbwqay = new UVBWQAy();
                            if (subUvbwqay != null)
                            {
                                subUvbwqay.LLxdSO = new SortedList<double, long[]>();
                                if (this.bars.ContainsKey(baSessionData.uGoDPR))
                                {
                                    subUvbwqay.LwWGhz[0] = this.bars[baSessionData.uGoDPR].LwWGhz[0];
                                    subUvbwqay.LwWGhz[1] = this.bars[baSessionData.uGoDPR].LwWGhz[1];
                                    subUvbwqay.LwWGhz[2] = this.bars[baSessionData.uGoDPR].LwWGhz[2];
                                    subUvbwqay.LwWGhz[3] = this.bars[baSessionData.uGoDPR].LwWGhz[3];
                                    subUvbwqay.LwWGhz[4] = this.bars[baSessionData.uGoDPR].LwWGhz[4];
                                }
                                this.bars.Add(nextBar, subUvbwqay);
                            }
                        }
                        if (!baSessionData.XKEMmUy.ContainsKey(nextBar))
                            baSessionData.XKEMmUy.Add(nextBar, new long[] { this.cumulative[0], this.cumulative[1] });
                        int lastBar = baSessionData.uGoDPR;
                        baSessionData.uGoDPR = lastBar + 1;
                        this.UpdateValueArea(lastBar);
                    }
                    this.UpdateValueArea(baSessionData.uGoDPR);
                }
            }

            this.tradeCounts.Clear();
            this.volumes.Clear();
            this.sideRun = 0L;
            this.cumulative = new long[2];
            this.cumulativeAtBarStart = new long[2];
            this.barDeltaExtremesAtBarStart = new long[2];
            this.levelDeltaExtremesAtBarStart = new long[2];
            this.lastSide = 2;
            this.tickDirection = 0;
            this.lastPrice = 0.0;

            prevSub = new pnmuHly();
            if (prevSub != null)
            {
                prevSub.LmRinC = utcTime1;
                prevSub.psiLQN = utcTime2;
                prevSub.uCOPE = barIndex;
                prevSub.uGoDPR = barIndex;

                prevSub.utyZvZ = new SortedList<double, long[]>();
                prevSub.UbieCa = double.MaxValue;
                prevSub.XvWfqxy = double.MinValue;

                this.sessions.Add(prevSub);
            }

            return prevSub;

        }

        private void UpdateValueArea(int barIndex)
        {
            if (this.indicator == null || this.indicator.IndicatorBars == null || (barIndex < 0 || barIndex >= this.indicator.IndicatorBars.Count))
                return;
            if (!this.bars.ContainsKey(barIndex))
                return;
            pnmuHly baSessionData = this.ufEJOMy(barIndex);
            if (baSessionData == null)
                return;
            if (!this.calculateProfiles)
                return;
            Ulvjs profile = new Ulvjs(baSessionData.UbieCa, baSessionData.XvWfqxy, this.tradeCounts, this.volumes);
            double pointOfControl = this.indicator.pZTxrsy(uTXTrUy.dlPID(this.indicator, this.settings.VACalculation, profile));
            double[] valueArea = uTXTrUy.LZooKS(this.indicator, this.settings.VACalculation, this.settings.VASize, this.settings.VA2Size, this.settings.VAAlgorithm, pointOfControl, profile);

            if (pointOfControl > 0.0)
                this.bars[barIndex].LwWGhz[0] = pointOfControl;
            if (valueArea != null && valueArea[0] > 0.0 && (valueArea[1] > 0.0 && valueArea[2] > 0.0) && valueArea[3] > 0.0)
            {
                this.bars[barIndex].LwWGhz[1] = valueArea[0];
                this.bars[barIndex].LwWGhz[2] = valueArea[1];
                this.bars[barIndex].LwWGhz[3] = valueArea[2];
                this.bars[barIndex].LwWGhz[4] = valueArea[3];
            }
        }

        private void UpdateStatistics(pnmuHly session, UVBWQAy bar, double price, int barIndex)
        {
            if (session == null || bar == null)
                return;

            long barSell = bar.XdAxVRy[0];
            long barBuy = bar.XdAxVRy[1];
            long barVolume = barBuy + barSell;
            long barDelta = barBuy - barSell;
            if (this.calculateProfiles)
            {
                bar.XFuHuby = new long[6];
                foreach (double key in bar.LLxdSO.Keys)
                {
                    long levelSell = bar.LLxdSO[key][0];
                    long levelBuy = bar.LLxdSO[key][1];
                    long levelVolume = levelBuy + levelSell;
                    long levelDelta = levelBuy - levelSell;
                    bar.XFuHuby[0] = Math.Max(bar.XFuHuby[0], levelSell);
                    bar.XFuHuby[1] = Math.Max(bar.XFuHuby[1], levelBuy);
                    bar.XFuHuby[2] = Math.Max(bar.XFuHuby[2], levelVolume);
                    bar.XFuHuby[3] = Math.Min(bar.XFuHuby[3], levelDelta);
                    bar.XFuHuby[4] = Math.Max(bar.XFuHuby[4], levelDelta);
                    bar.XFuHuby[5] = Math.Max(bar.XFuHuby[5], Math.Abs(levelDelta));
                }
                long sessionSell = session.utyZvZ[price][0];
                long sessionBuy = session.utyZvZ[price][1];
                long sessionVolume = sessionBuy + sessionSell;
                session.uuLHley[0] = Math.Max(session.uuLHley[0], sessionSell);
                session.uuLHley[1] = Math.Max(session.uuLHley[1], sessionBuy);
                session.uuLHley[2] = Math.Max(session.uuLHley[2], sessionVolume);
                session.UFVLMGy[0] = Math.Max(session.UFVLMGy[0], barSell);
                session.UFVLMGy[1] = Math.Max(session.UFVLMGy[1], barBuy);
                session.UFVLMGy[2] = Math.Max(session.UFVLMGy[2], barVolume);
                session.UFVLMGy[3] = Math.Max(session.UFVLMGy[3], bar.XsPfbcy[0]);
                session.UFVLMGy[4] = Math.Max(session.UFVLMGy[4], bar.XsPfbcy[1]);
                long barLevelSell = bar.LLxdSO[price][0];
                long barLevelBuy = bar.LLxdSO[price][1];
                long barLevelVolume = barLevelBuy + barLevelSell;
                session.UdGJwN[0] = Math.Max(session.UdGJwN[0], barLevelSell);
                session.UdGJwN[1] = Math.Max(session.UdGJwN[1], barLevelBuy);
                session.UdGJwN[2] = Math.Max(session.UdGJwN[2], barLevelVolume);
                session.UdGJwN[3] = Math.Min(this.levelDeltaExtremesAtBarStart[0], bar.XFuHuby[3]);
                session.UdGJwN[4] = Math.Max(this.levelDeltaExtremesAtBarStart[1], bar.XFuHuby[4]);
            }
            this.cumulative[0] = this.cumulativeAtBarStart[0] + barDelta;
            session.XKEMmUy[barIndex][0] = this.cumulative[0];
            this.cumulative[1] = this.cumulativeAtBarStart[1] + barVolume;
            session.XKEMmUy[barIndex][1] = this.cumulative[1];
            if (this.calculateProfiles)
            {
                if (this.cumulative[0] < 0L)
                {
                    session.XSMAgzy[0] = Math.Min(session.XSMAgzy[0], this.cumulative[0]);
                }
                else if (this.cumulative[0] > 0L)
                {
                    session.XSMAgzy[1] = Math.Max(session.XSMAgzy[1], this.cumulative[0]);
                }
                if (barDelta < 0L)
                {
                    session.LZiCDyy[0] = Math.Min(this.barDeltaExtremesAtBarStart[0], barDelta);
                }
                else
                {
                    if (barDelta <= 0L)
                        return;
                    session.LZiCDyy[1] = Math.Max(this.barDeltaExtremesAtBarStart[1], barDelta);
                }
            }
        }

        private void ResetActionBar(double low, double high, double open, double close)
        {
            if (this.indicator == null)
                return;
            this.actionBar = new AugPv();
            if (this.actionBar == null)
                return;
            this.actionBar.SuNAZ = open;
            this.actionBar.UAFhuby = close;
            this.actionBar.UVbznm = low;
            this.actionBar.evMLoy = high;
            this.actionBar.LLxdSO = new SortedList<double, long[]>();
            for (double key = this.indicator.pZTxrsy(low); key <= high + (double)this.indicator.TickSize * 0.5; key = this.indicator.pZTxrsy(key + (double)this.indicator.TickSize))
            {
                if (!this.actionBar.LLxdSO.ContainsKey(key))
                    this.actionBar.LLxdSO.Add(key, new long[2]);
            }
        }

        private void UpdateActionBar(int barIndex, double price, long volume, int side, bool firstTickOfBar)
        {
            if (this.settings == null || this.indicator == null || (this.indicator.IndicatorBars == null || barIndex < 0) || (barIndex >= this.indicator.IndicatorBars.Count || price <= 0.0 || volume < 0L))
                return;
            if (!this.calculateProfiles)
                return;
            if (this.settings.ActionBarMode == EOFCActionBarMode.Traditional)
            {
                if (this.settings.HistoricalData)
                    return;
                double currentLow = this.indicator.IndicatorBars.GetLow(barIndex);
                double currentHigh = this.indicator.IndicatorBars.GetHigh(barIndex);
                double currentOpen = this.indicator.IndicatorBars.GetOpen(barIndex);
                double currentClose = this.indicator.IndicatorBars.GetClose(barIndex);
                if (this.actionBar == null || firstTickOfBar)
                    this.ResetActionBar(currentLow, currentHigh, currentOpen, currentClose);
                if (this.actionBar == null)
                    return;
                if (currentLow < this.actionBar.UVbznm || currentHigh > this.actionBar.evMLoy)
                    this.ResetActionBar(currentLow, currentHigh, currentOpen, currentClose);
                if (this.actionBar == null)
                    return;
            }
            else if (this.settings.ActionBarMode == EOFCActionBarMode.Continuation)
            {
                if (this.actionBar == null)
                {
                    this.ResetActionBar(price, price, 0.0, 0.0);
                    if (this.actionBar == null)
                        return;
                }
                double previousLow = this.actionBar.UVbznm;
                double previousHigh = this.actionBar.evMLoy;
                int ticksBeyond = 0;
                int levelCount = 0;
                if (price > this.actionBar.evMLoy)
                {
                    ticksBeyond = (int)(this.indicator.pZTxrsy(Math.Abs(price - this.actionBar.evMLoy)) / (double)this.indicator.TickSize);
                    levelCount = this.actionBar.LLxdSO.Count + ticksBeyond;
                    if (levelCount > this.settings.ActionBarContinuationBarSize)
                        this.actionBar.UVbznm += (double)(levelCount - this.settings.ActionBarContinuationBarSize) * (double)this.indicator.TickSize;
                    this.actionBar.evMLoy = price;
                }
                else if (price < this.actionBar.UVbznm)
                {
                    ticksBeyond = (int)(this.indicator.pZTxrsy(Math.Abs(price - this.actionBar.UVbznm)) / (double)this.indicator.TickSize);
                    levelCount = this.actionBar.LLxdSO.Count + ticksBeyond;
                    this.actionBar.UVbznm = price;
                    if (levelCount > this.settings.ActionBarContinuationBarSize)
                        this.actionBar.evMLoy -= (double)(levelCount - this.settings.ActionBarContinuationBarSize) * (double)this.indicator.TickSize;
                }
                double rangeLow = Math.Min(previousLow, this.actionBar.UVbznm);
                double rangeHigh = Math.Max(previousHigh, this.actionBar.evMLoy);
                for (double level = rangeLow; level <= this.indicator.pZTxrsy(rangeHigh + (double)this.indicator.TickSize * 0.5); level = this.indicator.pZTxrsy(level + (double)this.indicator.TickSize))
                {
                    if ((level < this.actionBar.UVbznm || level > this.actionBar.evMLoy) && this.actionBar.LLxdSO.ContainsKey(level))
                        this.actionBar.LLxdSO.Remove(level);
                    if (level >= this.actionBar.UVbznm && level <= this.actionBar.evMLoy && !this.actionBar.LLxdSO.ContainsKey(level))
                        this.actionBar.LLxdSO.Add(level, new long[2]);
                }
            }

            this.actionBar.LLxdSO[price][side] += volume;
            this.actionBar.XdAxVRy = new long[2];
            this.actionBar.XFuHuby = new long[6];
            foreach (double key in this.actionBar.LLxdSO.Keys)
            {
                long levelSell = this.actionBar.LLxdSO[key][0];
                long levelBuy = this.actionBar.LLxdSO[key][1];
                long levelVolume = levelBuy + levelSell;
                long levelDelta = levelBuy - levelSell;
                this.actionBar.XFuHuby[0] = Math.Max(this.actionBar.XFuHuby[0], levelSell);
                this.actionBar.XFuHuby[1] = Math.Max(this.actionBar.XFuHuby[1], levelBuy);
                this.actionBar.XFuHuby[2] = Math.Max(this.actionBar.XFuHuby[2], levelVolume);
                this.actionBar.XFuHuby[3] = Math.Min(this.actionBar.XFuHuby[3], levelDelta);
                this.actionBar.XFuHuby[4] = Math.Max(this.actionBar.XFuHuby[4], levelDelta);
                this.actionBar.XFuHuby[5] = Math.Max(this.actionBar.XFuHuby[5], Math.Abs(levelDelta));
                this.actionBar.XdAxVRy[0] += levelSell;
                this.actionBar.XdAxVRy[1] += levelBuy;
            }
        }
    }
}
