/*
 * Clash group limits and defaults: key length, priority -1, default review state.
 */
namespace CALBETO.Visual.Components.CPI
{
	public class ClashGroupMaxLength
	{
		public const int Key = 5;
	}

	public class DefaultClashGroup
	{
		public const int PRIORITY = -1;
		public const EReviewState REVIEWSTATE = EReviewState.Default;
	}
}
