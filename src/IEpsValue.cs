/*
 * Pairs a double value with a unit name string.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(false)]
	public interface IEpsValue
	{
		double Value { get; set; }
		String Unit { get; set; }
	}
}
