/*
 * Declares a model section that holds IAct2Qto entries, with add, remove and count operations.
 */
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiSim4DSection : ICpiSection
	{
		IEnumerable<IAct2Qto> Act2Qtoes { get; }
		void AddAct2Qto(IAct2Qto act2Qto);
		void RemoveAct2Qto(IAct2Qto act2Qto);
		int CountOfAct2Qto();
	}
}
