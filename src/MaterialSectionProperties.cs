using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Describes all material section properties.
    /// </summary>
    public class MaterialSectionProperties
    {
        /// <summary>
        /// Information about version control.
        /// </summary>
        public string Version;
    }
}
