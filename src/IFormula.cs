/*
 * Declares a formula with text, a variable name and two flags. It holds a list of results that can
 * be added, removed and found by object id, and it can validate itself.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IFormula
	{
		Boolean Orig { get; set; }
		Boolean Qto { get; set; }
		String Text { get; set; }
		String Var { get; set; }
		IEnumerable<IResult> ResultList { get; }
		int ResultsCount { get; }
		void AddResult(IResult result);
		void RemoveResult(IResult result);
		IResult FindResult(String objId);
		Boolean IsValid(ValidationContext context);
	}
}
