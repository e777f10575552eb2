using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Effort range of a performance factor, in manhours.
	/// </summary>
	public interface IEffort
	{
		Double? Min { get; set; } //minimum effort of this factor in manhours. Double value >= 0
		Double? Max { get; set; } //maximum effort of this factor in manhours. Double value >= 0
		String Unit { get; set; } //multiplies minimum and maximum effort
		/// <summary>
		/// Reports problems through the given context.
		/// </summary>
		Boolean IsValid(ValidationContext context);
	}
}
