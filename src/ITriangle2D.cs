/*
 * A 2D triangle whose vertices are read and written by integer index.
 */
namespace CALBETO.Visual.Components.CPI
{
	public interface ITriangle2D
	{
		IVertex2D this[int index] { get; set; }
	}
}
