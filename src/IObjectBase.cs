using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Base of objects that are kept in a container.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IObjectBase : ICpiObject
	{
		// Parent
		// Will be initialized by the container, to which the object is added.
		// Neccessary e.g. to compute the unit
		IContainer Parent { get; set; }
	}
}
