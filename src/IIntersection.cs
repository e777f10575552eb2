/*
 * An object pair, given by left and right ids, that can validate itself.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(false)]
	public interface IIntersection : IObjPair
	{
		Boolean IsValid(ValidationContext context);
	}
}
