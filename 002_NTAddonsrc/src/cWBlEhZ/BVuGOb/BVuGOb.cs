namespace cWBlEhZ {
	public static class BVuGOb
	{
		public const int bwKjhdZ = 0;
		public const int AXRwhcZ = 1;
		public const int BJasIw = 2;

		public const int bNuPRs = (int)EActionBarMode.Pullback;
		public const int AGQUeoZ = (int)EActionBarMode.Continuation;

		public const int bwKjhUZ = (int)EMPVolumeAtPricePlotMode.None;
		public const int cLGAUM = (int)EMPVolumeAtPricePlotMode.Histogram;
		public const int AaFNVtZ = (int)EMPVolumeAtPricePlotMode.Hologram;
		public const int bmNaze = (int)EMPVolumeAtPricePlotMode.FilledHologram;
		public const int cPnTqj = (int)EMPVolumeAtPricePlotMode.Bars;

		public const int BoCenlZ = 5;
		public const int AEHxjQ = 2;
	}}
