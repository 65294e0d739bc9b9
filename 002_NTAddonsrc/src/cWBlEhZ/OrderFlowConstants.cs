/*
 * Integer copies of the action bar and volume-at-price enum values, plus a few standalone
 * integers, all declared const so they can be used where only constant expressions are allowed,
 * such as switch case labels.
 */
namespace cWBlEhZ {
	public static class OrderFlowConstants
	{
		public const int First = 0;
		public const int Second = 1;
		public const int Third = 2;

		public const int ActionBarPullback = (int)EActionBarMode.Pullback;
		public const int ActionBarContinuation = (int)EActionBarMode.Continuation;

		public const int VolumeAtPriceNone = (int)EMPVolumeAtPricePlotMode.None;
		public const int VolumeAtPriceHistogram = (int)EMPVolumeAtPricePlotMode.Histogram;
		public const int VolumeAtPriceHologram = (int)EMPVolumeAtPricePlotMode.Hologram;
		public const int VolumeAtPriceFilledHologram = (int)EMPVolumeAtPricePlotMode.FilledHologram;
		public const int VolumeAtPriceBars = (int)EMPVolumeAtPricePlotMode.Bars;

		public const int Greedy = 5;
		public const int Balanced = 2;
	}}
