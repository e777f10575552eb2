/*
 * Declares a position with a currency, a unit, an RNoPart string and an optional double UP.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IPosition : ICpiObject
	{
		String Currency { get; set; }
		String RNoPart { get; set; }
		String Unit { get; set; }
		Double? UP { get; set; }
	}
}
