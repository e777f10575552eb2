using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of CpiUnitSectionProperties
    /// </summary>
    public class CpiUnitSectionProperties
    {
        /// <summary>
        /// Version Property.
        /// </summary>
        public string Version;
        /// <summary>
        /// DefaultUnitLength Property.
        /// </summary>
        public string DefaultUnitLength;
        /// <summary>
        /// DefaultUnitWeight Property.
        /// </summary>
        public string DefaultUnitWeight;
        /// <summary>
        /// DefaultUnitTime Property.
        /// </summary>
        public string DefaultUnitTime;
    }

    /// <summary>
    /// DefaultCpiUnitSection default value
    /// </summary>
    public class DefaultCpiUnitSection
    {
        /// <summary>
        /// DefaultUnitWeight default value
        /// </summary>
        public const string DEFAULTUNITWEIGHT = "kg";
        /// <summary>
        /// DefaultUnitTime default value
        /// </summary>
        public const string DEFAULTUNITTIME = "h";
    }
}
