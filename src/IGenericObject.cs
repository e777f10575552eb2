using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Object in a container that has no geometry.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IGenericObject : IObjectBase, ICpiObject
	{
	}
}
