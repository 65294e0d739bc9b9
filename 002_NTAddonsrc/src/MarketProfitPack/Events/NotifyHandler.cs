namespace MarketProfitPack.Events { public delegate void NotifyHandler(); }
