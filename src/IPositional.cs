/*
 * Declares a location given as a 3D vector, with validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface IPositional
	{
		IVector3D Pos { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
