namespace MarketProfitPack.Common { public delegate void RefreshHandler(); }
