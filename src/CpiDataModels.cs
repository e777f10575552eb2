using System;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.CPI.Common;


namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Plain data holders filled while reading or writing sections; fields are public and
    /// unchecked, so any value including null can be stored.
    /// </summary>
    public class TopologySectionProperties
    {
        public string Version;
    }

    public class ObjectSectionProperties
    {
        public string Version;
        /// <summary>
        /// Length unit of the object section, kept as text as read from the file.
        /// </summary>
        public string Unit;
    }

    public class ObjectDataSectionProperties
    {
        public string Version;
    }

    /// <summary>
    /// Holds the data of a HRef
    /// </summary>
    public class HRefProperties
    {
        /// <summary>
        /// The HRef object Id
        /// </summary>
        public string ID;
        /// <summary>
        /// ZValue (Current ordinate) for a planar HRef
        /// </summary>
        public double ZValue;
        /// <summary>
        /// The Unit (for ZValue) of the HRef
        /// </summary>
        public string Unit;
    }

    /// <summary>
    /// Holds the Contact data
    /// </summary>
    public class ContactProperties
    {
        /// <summary>
        /// CpiObject ID left
        /// </summary>
        public string IDLeft;
        /// <summary>
        /// CpiObject ID right
        /// </summary>
        public string IDRight;
    }

    /// <summary>
    /// CpiObjectMaxLength
    /// </summary>
    public class CpiObjectMaxLength
    {
        /// <summary>
        /// Maximaler Len. des Feldes ID
        /// </summary>
        public const int ID = 128;
        /// <summary>
        /// Maximaler Len. des Feldes Name (evtl. Dateiname)
        /// </summary>
        public const int Name = 50;
    }

    /// <summary>
    /// Carries only the section version string, like the other section property holders.
    /// </summary>
    public class WorkingSpaceSectionProperties
    {
        public string Version;
    }

    public class ItemDataProperties
    {
        /// <summary>
        /// ItemID links the data to an item; Desc is limited to ItemDataMaxLength.Desc characters.
        /// </summary>
        public string ItemID;
        public string Desc;
        public string ItemDataFragment;
    }

    /// <summary>
    /// Length limit used for descriptions of item data, in characters.
    /// </summary>
    public class ItemDataMaxLength
    {
        public const int Desc = 255;
    }

    public class ScheduleProperties
    {
        public string ID;
        public string Name;
        public string Ref;
        /// <summary>
        /// Null means no duration was given, which is distinct from a zero-length duration.
        /// </summary>
        public System.TimeSpan? Duration;
        public string Data;
    }

    /// <summary>
    /// Length limits for schedule fields in characters; Ref and Desc share the same limit of 255.
    /// </summary>
    public class ScheduleMaxLength
    {
        public const int Ref = 255;
        public const int Desc = 255;
    }
}
