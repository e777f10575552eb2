using System;
using System.Xml;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Xml {
	/// <summary>
	/// Provides extension methods for convenient writing of attributes using the CpiXmlConvert class.
	/// </summary>
	public static class XmlWriterExtension {
		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, Double value) {
			// All number formatting goes through CpiXmlConvert, so written values follow its
			// rules, not the writer's culture.
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value));
		}


		/// <summary>
		/// Writes all attributes of the given color.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="color"></param>
		public static void WriteColor(this XmlWriter xmlWriter, IColor color) {
			xmlWriter.WriteAttribute("r", color.R);
			xmlWriter.WriteAttribute("g", color.G);
			xmlWriter.WriteAttribute("b", color.B);
			// Alpha uses its own ToString overload, while R, G and B go through the double
			// WriteAttribute overload.
			xmlWriter.WriteAttributeString("a", CpiXmlConvert.ToString(color.A));
		}

		/// <summary>
		/// Writes the attribute with a unit.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		/// <param name="unit">Unit.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, Double value, String unit) {
			// The unit is passed to CpiXmlConvert together with the value.
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value, unit));
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		/// <param name="fractionalDigitsCount">Fractional digits count.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, Double value, UInt16 fractionalDigitsCount) {
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value, fractionalDigitsCount));
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, float value) {
			// A float with no fraction count is passed with an empty unit, so it reaches the same
			// ToString overload as a value with a unit.
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value, ""));
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		/// <param name="fractionalDigitsCount">Fractional digits count.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, float value, UInt16 fractionalDigitsCount) {
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value, fractionalDigitsCount));
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="name">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String name, DateTime? value) {
			// A null date writes no attribute at all rather than an empty one, so readers must
			// treat a missing attribute as null.
			if (value.HasValue == true) {
				xmlWriter.WriteAttributeString(name, CpiXmlConvert.ToString(value.Value));
			}
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, int value) {
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value));
		}

		/// <summary>
		/// Write attribute
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName"></param>
		/// <param name="value"></param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, byte value) {
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value));
		}

		/// <summary>
		/// Writes the attribute.
		/// </summary>
		/// <param name="xmlWriter"></param>
		/// <param name="attrName">Name of the attribute.</param>
		/// <param name="value">Value.</param>
		public static void WriteAttribute(this XmlWriter xmlWriter, String attrName, bool value) {
			xmlWriter.WriteAttributeString(attrName, CpiXmlConvert.ToString(value));
		}
	}
}
