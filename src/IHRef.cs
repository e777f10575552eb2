/*
 * Declares an IHRef model object that carries a single Z value.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IHRef : ICpiObject
	{
		Double Z { get; set; }
	}
}
