namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Window color properties.
    /// </summary>
    public class WindowColorProperties
    {
    }
}
