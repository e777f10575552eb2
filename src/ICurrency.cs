using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// A currency with its rate against the project currency.
	/// </summary>
	[ModelInterfaces(true)]
	public interface ICurrency : IBaseCurrency
	{
		Double? Rate { get; set; } //the conversation factor to the project currency
	}
}
