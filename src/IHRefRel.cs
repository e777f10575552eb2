/*
 * Links an object id to two more id strings, HRefU and HRefL, and can validate itself.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IHRefRel
	{
		String ObjID { get; set; }
		String HRefU { get; set; }
		String HRefL { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
