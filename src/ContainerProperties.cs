namespace CALBETO.Visual.Components.CPI
{
    public class ContainerProperties
    {
        public string ExternalId;
        public string UoM;
        public string Name;
        public bool? IsComposite;
    }

    /// <summary>
    /// Unit strings longer than this will not fit the database column.
    /// </summary>
    public class ContainerMaxLength
    {
        public const int Unit = 50; //must equal to value in DB table RR_S
    }

    public class DefaultContainer
    {
        /// <summary>
        /// A container is not composite unless stated otherwise.
        /// </summary>
        public const bool ISCOMPOSITE = false;
    }
}
