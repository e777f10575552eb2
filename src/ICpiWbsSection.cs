/*
 * Declares a model section that holds IWbs entries, with add, remove and count operations.
 */
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiWbsSection : ICpiSection
	{
		IEnumerable<IWbs> Wbses { get; }
		void AddWbs(IWbs wbs);
		void RemoveWbs(IWbs wbs);
		int CountOfWbs();
	}
}
