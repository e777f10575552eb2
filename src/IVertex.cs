namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// 3D point of a geometry object; vertices are used as dictionary keys, so equality stays by reference.
	/// </summary>
	public interface IVertex : IVector3D
	{
	}
}
