using System;

namespace CALBETO.Visual.Components.CPI
{
    // Business class implementation ----------------------------------------

    /// <summary>
    /// Visualisation section properties. This is a simple data holder.
    /// </summary>
    public class CpiVisualisationSectionProperties
    {
        // -----------------------------------------------------
        // Name:    Version
        // Type:    System.string
        // Desc:    Version of the file that created this one
        // -----------------------------------------------------
        public string Version;
    }
}
