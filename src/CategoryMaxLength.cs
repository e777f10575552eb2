namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// CategoryMaxLength
    /// </summary>
    public class CategoryMaxLength
    {
        /// <summary>
        /// RNoPart.
        /// </summary>
        public const int RNoPart = 50;
    }
}
