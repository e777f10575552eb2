/*
 * Holds an optional date and an optional time as separate nullable values.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IDateTimeGroup
	{
		DateTime? Date { get; set; }
		DateTime? Time { get; set; }
	}
}
