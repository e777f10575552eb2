/*
 * Exposes a property's name, data type, value and unit read-only. Only ObjID and the write-only
 * Properties setter accept input.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface IProperty
	{
		String ObjID { get; set; }
		String DataType { get; }
		String Name { get; }
		Object Value { get; }
		String Unit { get; }
		CpiPropertyProperties Properties { set; }
		Boolean IsValid(ValidationContext context);
	}
}
