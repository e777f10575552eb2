/*
 * Upper length for a performance factor group description: 255 characters.
 */
namespace CALBETO.Visual.Components.CPI
{
    public class PerformanceFactorGroupMaxLength
    {
        public const int Description = 255;
    }
}
