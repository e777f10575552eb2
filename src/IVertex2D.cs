namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// 2D point of a 2D geometry object.
	/// </summary>
	public interface IVertex2D
	{
	}
}
