using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all visualisation layout properties.
    /// </summary>
    public class VisualisationOptionsProperties
    {
        /// <summary>
        /// Name of the viusalisation layout.
        /// </summary>
        public string Name;
        /// <summary>
        /// String with all visualisation layout settings.
        /// </summary>
        public string VisualisationData; 
    }

    /// <summary>
    /// The values are compile-time constants, copied into callers at build time, so a change needs
    /// callers rebuilt.
    /// </summary>
    public class DefaultVisualisationOptions
    {
        /// <summary>
        /// Default value for transparancy.
        /// </summary>
        public const ETransparency TransparencyDefault = ETransparency.Fast;
        /// <summary>
        /// Default value for render mode.
        /// </summary>
        public const ERenderMode RenderModeDefault = ERenderMode.Gouraud;
        /// <summary>
        /// Default setting for bloom rendering.
        /// </summary>
        public const bool BloomDefault = false;
        /// <summary>
        /// Default setting if axis representation should be rendered.
        /// </summary>
        public const bool ShowAxisDefault = true;
        /// <summary>
        /// Default setting if shadows are rendered.
        /// </summary>
        public const bool ShadowDefault = false;
        /// <summary>
        /// Default setting how multi-selection is represented. 
        /// </summary>
        public const EMultiSelection MultiSelectionDefault = EMultiSelection.Xray;
        /// <summary>
        /// Default setting for the visualisation system performance.
        /// </summary>
        public const EPerformance PerformanceDefault = EPerformance.Laptop;
        /// <summary>
        /// Default setting for silhouette rendering.
        /// </summary>
        public const bool SilhouetteDefault = false;
    }
}
