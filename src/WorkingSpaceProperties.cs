using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of WorkingSpace
    /// </summary>
    public class WorkingSpaceProperties{
        /// <summary>
        /// This is a reference to GUID coded within the Process Model (typically this is the GUID of the BasCode in the BasClassification that defines hte condition tye) e.g. a PPM Dangerous Good / Safety Classification. 
        /// </summary>
        public string RefId;
        /// <summary>
        /// This is the Parent ObjectID for the ObjectTypeGuid identified above and will typically be the parent of the "Zone" construct (Working space container)
        /// </summary>
        public string ParentId;
        /// <summary>
        /// workspace types
        /// </summary>
        public EWorkingSpaceType Type;
        /// <summary>
        /// Code match value
        /// </summary>
        public string Value;
    }

    /// <summary>
    /// WorkingSpaceMaxLength
    /// </summary>
    public class WorkingSpaceMaxLength
    {
        /// <summary>
        /// WorkingSpaceObjectID.
        /// </summary>
        public const int WorkingSpaceObjectID = 128;
        /// <summary>
        /// ParentID.
        /// </summary>
        public const int ParentID = 128;
    }
}
