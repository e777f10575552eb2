using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all href-rel properties. Use this class as storage for intermediate values.
    /// </summary>
    public class HRefRelProperties
    {
        /// <summary>
        /// ID of the object.
        /// </summary>
        public string ObjID;
        /// <summary>
        /// HRef of the model (smallest lod).
        /// </summary>
        public string LowerHRef;
        /// <summary>
        /// HRef of the object (highest lod).
        /// </summary>
        public string UpperHRef;
    }
}
