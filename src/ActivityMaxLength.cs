namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all text element max lengths for an activity object.
    /// </summary>
    public class ActivityMaxLength
    {
        /// <summary>
        /// Maximal length of WBS property.
        /// </summary>
        public const int WBS = 50;
    }
}
