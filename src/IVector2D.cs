/*
 * A 2D vector readable by named X and Y or by integer index.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IVector2D 
	{
		Double X { get; set; }
		Double Y { get; set; }
		Double this[int index] { get; set; }
	}
}
