using System;
using CALBETO.Visual.Components.CPI.Common;
using System.Linq;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Unit definition tied to a base unit through a conversion factor.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IUnit
	{
		String BaseUnit { get; set; } //German of "BaseUnit" - Basic Unit, i.e. meter for length "m", or kg for mass
		Int32 Dim { get; set; } //Dimension, e.g. 1 for length, for mass 2.
		/// <summary>
		/// For mass, converting from kg to g uses a factor of 1000.
		/// </summary>
		Double ConvFactor { get; set; } //Conversion factor for i.e. "feet to meter" == 3.18 (looses accuracy!) for mass 1000 (kg to g)
		String Description { get; set; } //Description for human readers
		String Name { get; set; } //like "kg" for mass default from GAEN defines conversion factor = 1 by definition. Unit definition in addidtion to default units
		ERoundMode RoundMode { get; set; } //Round mode enum. By default it is automatic
		EDigitsMode DigitsMode { get; set; } //Digits mode enum. By default it is automatic
		/// <summary>
		/// Number of digits; the default is 2.
		/// </summary>
		byte Digits { get; set; } //Digits value. By default it is 2
		String LinearBaseUnit { get; set; }

		Boolean IsValid(ValidationContext context);
	}
}
