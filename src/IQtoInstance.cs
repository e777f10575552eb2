/*
 * Records an optional Value with its unit, linked to an item id, an object id and a position id.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IQtoInstance : ICpiObject
	{
		String ItemID { get; set; }
		String ObjID { get; set; }
		String PosID { get; set; }
		Double? Value { get; set; }
		String Unit { get; set; }
	}
}
