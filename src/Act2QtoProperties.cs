using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all act2Qto properties. Use this class as storage for intermediate values.
    /// </summary>
    public class Act2QtoProperties
    {
        /// <summary>
        /// Id of the activity.
        /// </summary>
        public string ActID;
        /// <summary>
        /// Id of the quantity takeoff.
        /// </summary>
        public string VtID;
        /// <summary>
        /// Extra information in the act2Qto element.
        /// </summary>
        public string Data;
    }
}
