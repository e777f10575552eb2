using System;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Pair of geometry object ids, left and right.
	/// </summary>
	public interface IObjPair
	{
		String IDLeft { get; set; } //left geomObject
		String IDRight { get; set; } //right geomObject
	}
}
