/*
 * Declares a Before, During and After enum and a state that pairs one of these values with a MatID
 * and a visibility flag.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public enum VisState
	{
		/// <summary>
		/// As the first member, Before has the value 0, so it is the default VisState.
		/// </summary>
		Before,
		During,
		After
	}

	[ModelInterfaces(true)]
	public interface IVisualisationState
	{
		VisState VisState { get; set; }
		String MatID { get; set; }
		Boolean Visible { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
