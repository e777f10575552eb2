/*
 * Describes a spot by position and direction vectors plus a cutoff value, with validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface ISpot
	{
		IVector3D Pos { get; set; }
		IVector3D Dir { get; set; }
		Double Cutoff { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
