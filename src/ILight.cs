using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Represents the light node of the class diagram
	/// </summary>
	[ModelInterfaces(true)]
	public interface ILight
	{

		/// <summary>
		/// Checks if the current light is valid
		/// </summary>
		/// <param name="context">Validation context to return information about all validation errors and
		/// to turn off/on the validation logging</param>
		/// <returns>Returns true if the light is valid, otherwise false</returns>
		Boolean IsValid(ValidationContext context);
		/// <summary>
		/// Represents the number property. (Range: 0-15)
		/// </summary>
		/// <returns>Gets or sets the value of the number property.</returns>
		int Nr { get; set; }

		/// <summary>
		/// Represents the name property.
		/// </summary>
		/// <returns>Gets or sets the value of the name property.</returns>
		String Name { get; set; }

		/// <summary>
		/// Represents the off property.
		/// </summary>
		/// <returns>Gets or sets the value of the off property.</returns>
		Boolean Off { get; set; }

		/// <summary>
		/// Represents the diff property.
		/// </summary>
		/// <returns>Gets or sets the value of the diff property.</returns>
		IColor Diff { get; set; }

		/// <summary>
		/// Represents the spec property.
		/// </summary>
		/// <returns>Gets or sets the value of the spec property.</returns>
		IColor Spec { get; set; }

		/// <summary>
		/// Represents the amb property.
		/// </summary>
		/// <returns>Gets or sets the value of the amb property.</returns>
		IColor Amb { get; set; }

		/// <summary>
		/// Represents the spot property.
		/// </summary>
		/// <returns>Gets or sets the value of the spot property.</returns>
		ISpot Spot { get; set; }

		/// <summary>
		/// Represents the pos property.
		/// </summary>
		/// <returns>Gets or sets the value of the pos property.</returns>
		IPositional Pos { get; set; }

		/// <summary>
		/// Represents the dir property.
		/// </summary>
		/// <returns>Gets or sets the value of the dir property.</returns>
		IDirectional Dir { get; set; }
	}
}
