/*
 * Converts between CPI XML text and .NET values, always with the invariant culture. The parsers
 * return null instead of throwing on bad input. ConvertStringToObject uses that null to fall back
 * to the raw string and rewrites the caller's dataType to "xs:string". ConvertObjectToString goes
 * the other way and throws InvalidCastException when the boxed value does not match the declared
 * type. Doubles are written with a unit-dependent number of fractional digits: 3 for "mm", 6
 * otherwise. Coordinate lists must hold whole triples and are rounded to six decimals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CALBETO.Visual.Components.CPI.Xml
{
	public static class CpiXmlConvert
	{
		public static string ToString(DateTime value)
		{
			// The sortable pattern has no fractional seconds and no zone, so sub-second parts and
			// DateTime.Kind are lost in the text.
			return value.ToString(CultureInfo.InvariantCulture.DateTimeFormat.SortableDateTimePattern, CultureInfo.InvariantCulture.DateTimeFormat);
		}

		public static DateTime? ToDateTime(string value)
		{
			DateTime? result = null;
			DateTime date;
			// Null, empty or unparsable text yields null rather than an exception.
			if (DateTime.TryParse(value, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.None, out date))
			{
				result = date;
			}
			return result;
		}

		public static string ToString(double value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static string ToString(double value, string unit)
		{
			// For example, a value in "mm" is written with up to 3 fractional digits, and any
			// other unit with up to 6.
			var fractionalDigitsCount = GetFractionalDigitsCount(unit);
			return ToString(value, fractionalDigitsCount);
		}

		public static string ToString(double value, ushort fractionalDigitsCount)
		{
			// With 3 digits the format is "0.###": 1.23456 becomes "1.235" and 2.0 becomes "2".
			// Trailing zeros and a bare decimal point are dropped.
			var formatBuilder = new StringBuilder("0.");
			formatBuilder.Append('#', fractionalDigitsCount);
			var format = formatBuilder.ToString();
			return value.ToString(format, CultureInfo.InvariantCulture);
		}

		public static double? ToDouble(string value)
		{
			double? result = null;
			double parsedValue;
			// NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
			// whitespace, but no thousands separators. So "1,5" gives null.
			if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out parsedValue))
			{
				result = parsedValue;
			}
			return result;
		}

		public static float? ToFloat(string value)
		{
			float? result = null;
			float parsedValue;
			if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out parsedValue))
			{
				result = parsedValue;
			}
			return result;
		}

		public static string ToString(float value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture.NumberFormat);
		}

		public static string ToString(float value, string unit)
		{
			// The float is widened first. For example, 0.1f widens to about 0.100000001490116, and
			// the 6-digit format turns it back into "0.1".
			return ToString((double)value, unit);
		}

		public static string ToString(float value, ushort fractionalDigitsCount)
		{
			return ToString((double)value, fractionalDigitsCount);
		}

		public static int? ToInt32(string value)
		{
			int? result = null;
			int parsedValue;
			// Only optional whitespace and a leading sign are allowed. Text outside the int range
			// gives null.
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedValue))
			{
				result = parsedValue;
			}
			return result;
		}

		public static string ToString(int value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static byte? ToByte(string value)
		{
			byte? result = null;
			byte parsedValue;
			// Text outside 0 to 255, such as "256" or "-1", gives null.
			if (byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedValue))
			{
				result = parsedValue;
			}
			return result;
		}

		public static string ToString(byte value)
		{
			return ToString((int)value);
		}

		public static string ToString(byte[] bytes, Encoding encoding)
		{
			var resultString = string.Empty;
			// Encodings are matched by EncodingName, and only UTF-8 and UTF-16 little-endian are
			// recognised. Any other encoding yields an empty string here, and null from ToBytes.
			if (encoding.EncodingName == Encoding.UTF8.EncodingName)
			{
				resultString = Encoding.UTF8.GetString(bytes);
			}
			else if (encoding.EncodingName == Encoding.Unicode.EncodingName)
			{
				resultString = Encoding.Unicode.GetString(bytes);
			}
			return resultString;
		}

		public static byte[] ToBytes(string str, Encoding encoding)
		{
			byte[] resultBytes = null;
			if (encoding.EncodingName == Encoding.UTF8.EncodingName)
			{
				resultBytes = Encoding.UTF8.GetBytes(str);
			}
			else if (encoding.EncodingName == Encoding.Unicode.EncodingName)
			{
				resultBytes = Encoding.Unicode.GetBytes(str);
			}

			return resultBytes;
		}

		public static bool? ToBoolean(string value)
		{
			bool? result = null;
			bool parsedValue;
			// bool.TryParse accepts "true" or "false" in any case. Otherwise the trimmed text "0"
			// or "1" is accepted, so " 1 " gives true while "yes" gives null.
			if (bool.TryParse(value, out parsedValue))
			{
				result = parsedValue;
			}
			else if (!string.IsNullOrEmpty(value))
			{
				value = value.Trim();
				if (value == "0")
				{
					result = false;
				}
				else if (value == "1")
				{
					result = true;
				}
			}
			return result;
		}

		public static string ToString(bool value)
		{
			// Convert gives "True" or "False", which is lowered to the XML spelling.
			return Convert.ToString(value).ToLower();
		}

		public static ushort GetFractionalDigitsCount(string unit)
		{
			// Only the exact, case-sensitive unit "mm" gets 3 digits. Null and every other unit
			// get 6.
			ushort result = 6;
			if (unit == "mm")
			{
				result = 3;
			}
			return result;
		}

		public static object ConvertStringToObject(string strValue, ref string dataType)
		{
			object value = null;
			// Unlisted types such as "xs:string" leave value null and go straight to the string
			// fallback. "xs:long" is parsed as int, so text beyond the int range also ends up as a
			// string.
			switch (dataType)
			{
				case "xs:dateTime":
				case "xs:date":
				case "xs:time":
					value = CpiXmlConvert.ToDateTime(strValue);
					break;

				case "xs:double":
					double? valueDouble = CpiXmlConvert.ToDouble(strValue);
					if (valueDouble != null)
					{
						// Only exponent notation is rounded, to 6 decimals. For example,
						// "1.23456789E-3" becomes 0.001235, while plain decimal text keeps full
						// precision.
						if (strValue.ToLower().Contains("e"))
							valueDouble = Math.Round((double)valueDouble, CpiXmlConvert.GetFractionalDigitsCount(null));
					}
					value = valueDouble;
					break;

				case "xs:long":
					value = CpiXmlConvert.ToInt32(strValue);
					break;

				case "xs:boolean":
					value = CpiXmlConvert.ToBoolean(strValue);
					break;

				case "coords3D":
					{
						string rValue;
						// A valid coordinate list is kept as its normalized string, not as
						// numbers.
						if (CpiXmlConvert.TryParseCoords3D(strValue, CultureInfo.InvariantCulture.NumberFormat, CultureInfo.InvariantCulture.NumberFormat, out rValue))
						{
							value = rValue;
						}
					}
					break;
			}

			// Any failed parse lands here. For example, "abc" declared as "xs:double" returns
			// "abc", and dataType becomes "xs:string" for the caller.
			if (value == null)
			{
				dataType = "xs:string";
				value = strValue;
			}
			return value;
		}

		public static string ConvertObjectToString(object value, string dataType, string unit)
		{
			var resultString = string.Empty;
			// Null values are written as an empty string whatever the declared type.
			if (value == null)
				return resultString;
			switch (dataType)
			{
				case "xs:dateTime":
				case "xs:date":
				case "xs:time":

					// A non-null nullable DateTime boxes as DateTime, so values produced by
					// ConvertStringToObject pass this check.
					if (value is DateTime)
					{
						resultString = CpiXmlConvert.ToString((DateTime)value);
					}
					else
					{
						throw new InvalidCastException("Specified data type 'DateTime' is not valid.");
					}
					break;
				case "xs:double":
					if (value is double)
					{
						resultString = CpiXmlConvert.ToString((double)value, unit);
					}
					else
					{
						throw new InvalidCastException("Specified data type 'double' is not valid.");
					}
					break;
				case "xs:boolean":
					if (value is bool)
					{
						resultString = CpiXmlConvert.ToString((bool)value);
					}
					else
					{
						throw new InvalidCastException("Specified data type 'boolean' is not valid.");
					}
					break;
				case "coords3D":
					string rValue;
					// The value is reparsed from its ToString text, so a string or any object
					// whose text is a valid coordinate list is accepted and normalized.
					if (CpiXmlConvert.TryParseCoords3D(value.ToString(), CultureInfo.InvariantCulture.NumberFormat, CultureInfo.InvariantCulture.NumberFormat, out rValue))
					{
						resultString = rValue;
					}
					else
					{
						throw new InvalidCastException("Specified data type 'coords3D' is not valid");
					}
					break;
				default:
					// Types not listed here, including "xs:long" and "xs:string", are written with
					// plain ToString.
					resultString = value.ToString();
					break;
			}

			return resultString;
		}

		public static bool TryParseCoords3D(String strValue, NumberFormatInfo numberFormatInputValue, NumberFormatInfo numberFormatOutputValue, out string retValue)
		{
			bool retBool = true;
			retValue = string.Empty;
			// Splits on single spaces and skips the empty pieces that repeated spaces produce. For
			// example, "1  2.0000004 3" gives "1 2 3". A null strValue throws.
			var strCoordList = strValue.Trim().Split(' ');
			int coordCounter = 0;
			foreach (string strCoord in strCoordList)
			{
				if (strCoord == string.Empty)
					continue;
				double value;
				if (double.TryParse(strCoord, NumberStyles.Float, numberFormatInputValue, out value))
				{
					value = Math.Round(value, 6);
					retValue += Convert.ToString(value, numberFormatOutputValue) + " ";
					coordCounter++;
				}
				else
				{
					retBool = false;
					break;
				}
			}
			// The count must be a multiple of three. Empty or all-space input parses zero numbers
			// and therefore succeeds with an empty string.
			if (coordCounter % 3 != 0)
				retBool = false;

			// On failure the partly built text is discarded. On success the trailing space is
			// trimmed.
			if (!retBool)
				retValue = string.Empty;
			else
				retValue = retValue.Trim();
			return retBool;
		}

		/// <summary>
		/// Same parsing rules as the string overload. On failure, retValues is not cleared and
		/// keeps the numbers parsed before the bad token.
		/// </summary>
		public static bool TryParseCoords3D(String strValue, NumberFormatInfo numberFormatInputValue, NumberFormatInfo numberFormatOutputValue, out List<double> retValues)
		{
			retValues = new List<double>();
			bool retBool = true;
			string[] strCoordList = strValue.Trim().Split(' ');
			int coordCounter = 0;
			foreach (string strCoord in strCoordList)
			{
				if (strCoord == string.Empty)
					continue;
				double value;
				if (double.TryParse(strCoord, NumberStyles.Float, numberFormatInputValue, out value))
				{
					value = Math.Round(value, 6);
					retValues.Add(value);
					coordCounter++;
				}
				else
				{
					retBool = false;
					break;
				}
			}
			if (coordCounter % 3 != 0)
				retBool = false;

			return retBool;
		}

	}
}
