
/*
 * Declares lookups keyed by strings that return a rounding mode, a digit count and a digits mode.
 */
namespace CALBETO.Visual.Components.CPI.Core
{
	public interface IUnitConversion
	{
		ERoundMode SearchForRoundMode(string baseUnit);
		/// <summary>
		/// The byte return type limits any digit count to 0 through 255.
		/// </summary>
		byte SearchForDigits(string baseUnit);
		EDigitsMode SearchForDigitsMode(string digitsMode);
		//Helper for derived Units
		string SearchForUnitWithLU(string inUnit, ref string outUnit);
	}
}
