namespace MarketProfitPack.Common { public delegate void UpdateHandler(); }
