/*
 * Refers to a set by its reference id, with validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface ISetRef
	{
		string RefID { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
