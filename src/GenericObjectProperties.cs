using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all generic object properties. Use this class as storage for intermediate values.
    /// </summary>
    public class GenericObjectProperties
    {
        /// <summary>
        /// External id of the generic object.
        /// </summary>
        public string ExternalId;
        /// <summary>
        /// The object type string, in this case always 'G'.
        /// </summary>
        public string ObjectTypeString;
        /// <summary>
        /// Name of the generic object.
        /// </summary>
        public string Name;
    }
}
