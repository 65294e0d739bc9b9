namespace MarketProfitPack.Common { public delegate void RedrawHandler(bool fromTimer); }
