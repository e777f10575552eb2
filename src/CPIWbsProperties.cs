namespace CALBETO.Visual.Components.CPI
{
    // Business class implementation ----------------------------------------

    /// <summary>
    /// Container Properties implementation class. This is a simple data holder.
    /// </summary>
    public class CPIWbsProperties
    {
        // -----------------------------------------------------
        // Name:    Id
        // Type:    System.string
        // -----------------------------------------------------
        public string ID = null;
        // -----------------------------------------------------
        // Name:    Name
        // Type:    System.string
        // -----------------------------------------------------
        public string Name = null;
        // -----------------------------------------------------
        // Name:    data
        // Type:    System.string
        // -----------------------------------------------------
        public string Data = null;

    }
}
