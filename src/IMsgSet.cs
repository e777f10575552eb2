/*
 * Points a message at a referenced set, and can validate itself.
 */
using System.Collections.Generic;
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(false)]
	public interface IMsgSet
	{
		ISet RefSet { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
