/*
 * Describes a performance factor by description and unit, with optional effort, crew size and
 * equipment parts.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IPerformanceFactor : ICpiObject
	{
		// maximum 50 letters
		String Description { get; set; }

		String Unit { get; set; }
		IEffort Effort { get; set; } // 0..1
		ICrewSize CrewSize { get; set; } // min 0..1, max 0..1
		IEquipment Equipment { get; set; } // 0..1
	}
}
