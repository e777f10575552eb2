/*
 * Holds a section's performance factors and factor groups in two private lists, exposes them as
 * read-only sequences, and folds both into the inherited emptiness and validity checks. Callers
 * add and remove entries through the paired methods. The counts and the overrides read those same
 * lists, so their answers follow the latest add or remove.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiPerformanceFactorSection :CpiSection, ICpiPerformanceFactorSection
    {
        /// <summary>
        /// Add accepts nulls and duplicates. Remove drops only the first equal entry and does
        /// nothing if none matches.
        /// </summary>
        private readonly List<IPerformanceFactor> _perfFactors = new List<IPerformanceFactor>();
        private readonly List<IPerformanceFactorGroup> _perfFactorGroups = new List<IPerformanceFactorGroup>();

        public IEnumerable<IPerformanceFactor> PerfFactors
        {
            get
            {
                return _perfFactors.Cast<IPerformanceFactor>();
            }
        }
    
        public IEnumerable<IPerformanceFactorGroup> PerfFactorGroups
        {
            get
            {
                return _perfFactorGroups.Cast<IPerformanceFactorGroup>();
            }
        }
    
        public void AddPerfFactor(IPerformanceFactor perfFactor)
        {
            _perfFactors.Add(perfFactor);
        }

        public void RemoveRerfFactor(IPerformanceFactor perfFactor)
        {
            _perfFactors.Remove(perfFactor);
        }

        public void AddPerfFactorGroup(IPerformanceFactorGroup perfFactorGroup)
        {
            _perfFactorGroups.Add(perfFactorGroup);
        }

        public void RemoveRerfFactorGroup(IPerformanceFactorGroup perfFactorGroup)
        {
            _perfFactorGroups.Remove(perfFactorGroup);
        }

        public int CountOfPerfFactor()
        {
            return _perfFactors.Count;
        }

        public int CountOfPerfFactorGroup()
        {
            return _perfFactorGroups.Count;
        }

        public override bool IsEmpty()
        {
            // Any single factor or group makes the section non-empty, for example 0 groups + 1
            // factor = 1 > 0. Only at 0 + 0 does the inherited check decide.
            if (_perfFactorGroups.Count+_perfFactors.Count > 0)
            {
                return false;
            }

            return base.IsEmpty();
        }

        public override bool IsValid(ValidationContext context)
        {
            var result = true;
            // &= never short-circuits, so every factor and group has IsValid called with the same
            // context even after an earlier one returned false.
            result &= base.IsValid(context);

            foreach (var item in PerfFactors)
            {
                result &= item.IsValid(context);
            }

            foreach (var item in PerfFactorGroups)
            {
                result &= item.IsValid(context);
            }

            return result;
        }
    }
}
