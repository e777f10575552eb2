using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all currency properties. Use this class as storage for intermediate values.
    /// </summary>
    public class BaseCurrencyProperties
    {
        /// <summary>
        /// Basic description of the currency.
        /// </summary>
        public string Desc;
        /// <summary>
        /// Number of displayed fractional digits.
        /// </summary>
        public byte? FracDigits;
        /// <summary>
        /// Name of the currency.
        /// </summary>
        public string Name;
        /// <summary>
        /// Identity ISO4217 currency code.
        /// </summary>
        public int? IsoCode;
    }

    /// <summary>
    /// Defines all base currency max lengths. 
    /// </summary>
    public class BaseCurrencyMaxLength
    {
        /// <summary>
        /// Maximal length of base currency name.
        /// </summary>
        public const int Name = 50;
        /// <summary>
        /// Maximal length of base currency description.
        /// </summary>
        public const int Desc = 255;
    }
}
