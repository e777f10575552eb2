using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Message level, kept in a level definition by its ID.
	/// </summary>
	[ModelInterfaces(true)]
	public interface ILevel : ICpiObject
	{
	}
}
