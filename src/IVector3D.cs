/*
 * A 3D vector readable by named X, Y and Z or by integer index.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IVector3D 
	{
		Double X { get; set; }
		Double Y { get; set; }
		Double Z { get; set; }
		Double this[int index] { get; set; }
	}
}
