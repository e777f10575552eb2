/*
 * A line segment defined by two vertices, PointA and PointB.
 */
namespace CALBETO.Visual.Components.CPI
{
	public interface ILine
	{
		IVertex PointA { get; set; }
		IVertex PointB { get; set; }
	}
}
