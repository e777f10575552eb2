using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all geometry object properties. Use this class as storage for intermediate values.
    /// </summary>
    public class GeometryObjectProperties
    {
        /// <summary>
        /// Object type. Specify the type which stands in connection with geometric object.
        /// </summary>
        public string ObjectType;
        /// <summary>
        /// External id of the geometric object.
        /// </summary>
        public string ExternalId;
        /// <summary>
        /// Name unit of measurement.
        /// </summary>
        public string UoM;
        /// <summary>
        /// Material id.
        /// </summary>
        public string MaterialId;
        /// <summary>
        /// Name of the object.
        /// </summary>
        public string Name;
        /// <summary>
        /// If true, the object is a opening element.
        /// </summary>
        public bool? IsNegative;
        /// <summary>
        /// Id referenced of attached geometry.
        /// </summary>
        public string RefID;
    }

    /// <summary>
    /// Defines all geometry properties. Use this class as storage for intermediate values.
    /// </summary>
    public class GeometryProperties
    {
        /// <summary>
        /// Id referenced of attached geometry.
        /// </summary>
        public string RefID;
        /// <summary>
        /// Internal geometric information.
        /// </summary>
        public string GeometryXMLData;
    }
}
