namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Allowed crew size; either bound may be left unset.
	/// </summary>
	public interface ICrewSize
	{
		uint? Min { get; set; } //The minimum crew size. Integer value > 0
		uint? Max { get; set; } //The maximum crew size. Integer value > 0
	}
}
