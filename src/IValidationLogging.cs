/*
 * Declares a validation log that writes entries and lines, formats text, and can be flushed and
 * closed.
 */
namespace CALBETO.Visual.Components.CPI
{
	public interface IValidationLogging
	{
		void Write(object validatedObject, string propName, object propValue, string errorMsg);
		string Format(string format, params object[] args);
		void WriteLine(string log);
		void Flush();
		void Close();
	}
}
