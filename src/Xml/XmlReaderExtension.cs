using System;
using System.Xml;

namespace CALBETO.Visual.Components.CPI.Xml
{
    /// <summary>
    /// Wrapper class for simple reading of double, float, int etc. attributes.
    /// </summary>
    public static class XmlReaderExtension
    {
        /// <summary>
        /// Gets attribute value as double.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static double? GetAttributeAsDouble(this XmlReader xmlReader, string attrName)
        {
            // Missing attribute gives null from GetAttribute; the converter decides what null
            // yields.
            return CpiXmlConvert.ToDouble(xmlReader.GetAttribute(attrName));
        }

        /// <summary>
        /// Gets attribute value as float.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static float? GetAttributeAsFloat(this XmlReader xmlReader, string attrName)
        {
            return CpiXmlConvert.ToFloat(xmlReader.GetAttribute(attrName));
        }

        /// <summary>
        /// Gets attribute value as int32.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static int? GetAttributeAsInt32(this XmlReader xmlReader, string attrName)
        {
            return CpiXmlConvert.ToInt32(xmlReader.GetAttribute(attrName));
        }

        /// <summary>
        /// Gets attribute value as byte.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static byte? GetAttributeAsByte(this XmlReader xmlReader, string attrName)
        {
            return CpiXmlConvert.ToByte(xmlReader.GetAttribute(attrName));
        }

        /// <summary>
        /// Gets attribute value as boolean.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static bool? GetAttributeAsBoolean(this XmlReader xmlReader, string attrName)
        {
            return CpiXmlConvert.ToBoolean(xmlReader.GetAttribute(attrName));
        }

        /// <summary>
        /// Gets attribute value as date time.
        /// </summary>
        /// <param name="attrName">Name of the attribute.</param>
        public static DateTime? GetAttributeAsDateTime(this XmlReader xmlReader, string attrName)
        {
            return CpiXmlConvert.ToDateTime(xmlReader.GetAttribute(attrName));
        }
    }
}
