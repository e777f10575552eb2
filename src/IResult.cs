/*
 * Holds a named result for an object id: its data type, an optional double value and an optional
 * integer quality, with validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface IResult
	{
		String ObjID { get; set; }
		String DataType { get; set; }
		Double? Value { get; set; }
		Int32? Quality { get; set; }
		String Name { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
