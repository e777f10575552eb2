/*
 * Plain currency data holder whose numeric fields are nullable and may stay unset.
 */
namespace CALBETO.Visual.Components.CPI
{
    public class CurrencyProperties
    {
        public double? Rate;
        public byte? FracDigits;
        public string Desc;
        public string Name;
        public int? IsoCode;
    }
}
