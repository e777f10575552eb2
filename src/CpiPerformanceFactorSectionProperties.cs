using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of CpiPerformanceFactorSectionProperties
    /// </summary>
    public class CpiPerformanceFactorSectionProperties
    {
        /// <summary>
        /// Version Property.
        /// </summary>
        public string Version;
    }
}
