/*
 * Declares a generic hook that takes a model of any type and returns a boolean.
 */
namespace CALBETO.Visual.Components.CPI.Core
{
	public interface ICpiPostInit
	{
		bool PostInit<T>(T theModel);
	}
}
