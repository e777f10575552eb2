namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Length limit for the clash run creator field.
    /// </summary>
    public class ClashRunMaxLength
    {
        public const int CreatedBy = 50; // must equals to value in DB table RR_CLASH_RUNS

        public ClashRunMaxLength()
        {
        }
    }


    public class DefaultClashRun
    {
        /// <summary>
        /// A new clash run starts out pending until it is calculated.
        /// </summary>
        public const CalculationState CALCULATIONSTATE = CalculationState.Pending;

        public DefaultClashRun()
        {
        }
    }
}
