/*
 * Declares a group that holds performance factors and further nested groups. Each kind has its own
 * sequence, count, add and remove methods.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface IPerformanceFactorGroup : ICpiObject
	{
		String Description { get; set; }
		IEnumerable<IPerformanceFactor> PerfFactors { get; }
		/// <summary>
		/// Groups can contain groups of the same interface, which allows nesting to any depth.
		/// </summary>
		IEnumerable<IPerformanceFactorGroup> PerfFactorGroups { get; }
		Int32 CountOfPerfFactor();
		Int32 CountOfPerfFactorGroup();
		void AddPerfFactor(IPerformanceFactor perfFactor);
		void RemoveRerfFactor(IPerformanceFactor perfFactor);
		void AddPerfFactorGroup(IPerformanceFactorGroup perfFactorGroup);
		void RemoveRerfFactorGroup(IPerformanceFactorGroup perfFactorGroup);

	}
}
