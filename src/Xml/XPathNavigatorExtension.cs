using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace CALBETO.Visual.Components.CPI.Xml
{
    /// <summary>
    /// The extension for the XPathNavigator class.
    /// </summary>
    public static class XPathNavigatorExtension
    {
        /// <summary>
        /// Gets the attribute as the double type value from the given navigator
        /// </summary>
        /// <param name="nodeIterator">The navigator</param>
        /// <param name="name">The name of the attribute</param>
        /// <param name="nameSpaceUri">The namespace URL</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static double? GetAttributeAsDouble(this XPathNavigator nodeIterator, string name, string nameSpaceUri)
        {
            var value = nodeIterator.GetAttribute(name, nameSpaceUri);
            return CpiXmlConvert.ToDouble(value);
        }

        /// <summary>
        /// Gets the attribute as the int type value from the given navigator
        /// </summary>
        /// <param name="nodeIterator">The navigator</param>
        /// <param name="name">The name of the attribute</param>
        /// <param name="nameSpaceUri">The namespace URL</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static int? GetAttributeAsInt32(this XPathNavigator nodeIterator, string name, string nameSpaceUri)
        {
            var value = nodeIterator.GetAttribute(name, nameSpaceUri);
            return CpiXmlConvert.ToInt32(value);
        }

        /// <summary>
        /// Gets the attribute as the DateTime type value from the given navigator
        /// </summary>
        /// <param name="navigator">The navigator</param>
        /// <param name="attrName">The name of the attribute</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static DateTime? GetAttributeAsDateTime(this XPathNavigator navigator, string attrName)
        {
            // The attribute is read from the empty namespace only, unlike the other helpers, which
            // take a namespace URI.
            return CpiXmlConvert.ToDateTime(navigator.GetAttribute(attrName, ""));
        }

        /// <summary>
        /// Gets the attribute as the double array type value from the given navigator
        /// </summary>
        /// <param name="nodeIterator">The navigator</param>
        /// <param name="name">The name of the attribute</param>
        /// <param name="nameSpaceUri">The namespace URL</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static double[] GetAttributeAsDoubleArray(this XPathNavigator nodeIterator, string name, string nameSpaceUri)
        {
            // XPathNavigator.GetAttribute returns an empty string, not null, when the attribute is
            // missing, so Trim is safe here and a missing attribute yields null.
            var value = nodeIterator.GetAttribute(name, nameSpaceUri).Trim();
            double[] array = null;

            if (!string.IsNullOrEmpty(value))
            {
                // Runs of spaces are dropped, so "1  2" gives two entries; tabs and line breaks
                // are not separators and stay inside an entry.
                var splitted = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The array is sized before parsing, so an entry that does not parse leaves a
                // trailing zero: "1 x 3" gives {1, 3, 0}.
                array = new double[splitted.Length];

                int index = 0;
                double? parsed;
                foreach (var s in splitted)
                {
                    parsed = CpiXmlConvert.ToDouble(s);
                    if (parsed.HasValue)
                    {
                        // Parsed values are packed to the front in input order; skipped entries do
                        // not leave gaps between them.
                        array[index++] = parsed.Value;
                    }
                }
            }

            return array;
        }

        /// <summary>
        /// Gets the attribute as the int array (point index type) value from the given navigator
        /// </summary>
        /// <param name="nodeIterator">The navigator</param>
        /// <param name="name">The name of the attribute</param>
        /// <param name="nameSpaceUri">The namespace URL</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static int[] GetAttributeAsPointIndexArray(this XPathNavigator nodeIterator, string name, string nameSpaceUri)
        {
            var value = nodeIterator.GetAttribute(name, nameSpaceUri);
            // The null check keeps a navigator that returns null from throwing; an empty or
            // all-space value returns null below.
            value = value?.Trim();

            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Runs of spaces are dropped, as for the double array, so "0  1" gives {0, 1}.
            var splitted = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Every entry gets a slot, so each unparsed entry becomes a trailing zero, which reads
            // as index 0: "0 x 1" gives {0, 1, 0}.
            var array = new int[splitted.Length];

            int index = 0;
            int? parsed;
            foreach (var s in splitted)
            {
                parsed = CpiXmlConvert.ToInt32(s);
                if (parsed.HasValue)
                {
                    array[index++] = parsed.Value;
                }
            }

            return array;
        }

        /// <summary>
        /// Gets the attribute as the bool type value from the given navigator
        /// </summary>
        /// <param name="nodeIterator">The navigator</param>
        /// <param name="name">The name of the attribute</param>
        /// <param name="nameSpaceUri">The namespace URL</param>
        /// <returns>The attribute value. If it could not be parsed, it returns null</returns>
        public static bool? GetAttributeAsBoolean(this XPathNavigator nodeIterator, string name, string nameSpaceUri)
        {
            var value = nodeIterator.GetAttribute(name, nameSpaceUri);
            return CpiXmlConvert.ToBoolean(value);
        }

    }
}
