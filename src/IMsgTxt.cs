/*
 * Holds the text content string of one message, with validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(false)]
	public interface IMsgTxt
	{
		string Content { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
