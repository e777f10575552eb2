/*
 * Attaches a description and a list of formulas to an item id, and can validate itself.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface IItemData
	{
		String ItemID { get; set; }
		String Desc { get; set; }
		/// <summary>
		/// The list has a getter only, yet callers can still change its contents directly.
		/// </summary>
		List<IFormula> FormulaList { get; }
		Boolean IsValid(ValidationContext context);
	}
}
