namespace CALBETO.Visual.Components.CPI
{
    public class PerformanceFactorProperties
    {
        public string ID ;
        public string Name;
        public string Desc;
        public string Unit;
        public string Data;
    }

    /// <summary>
    /// Text longer than these limits will not fit the database columns.
    /// </summary>
    public class PerformanceFactorMaxLength
    {
        public const int Description = 255; //must equal to DB table RR_PF column Description length
        public const int Unit = 50; //must equal to DB table RR_PF column Unit length

    }
}
