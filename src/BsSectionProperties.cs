using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Describes all bs section properties.
    /// </summary>
    public class BsSectionProperties
    {
        /// <summary>
        /// Information about version control.
        /// </summary>
        public string Version;
    }
}
