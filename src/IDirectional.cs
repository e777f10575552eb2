/*
 * Declares a direction given as a single three-dimensional vector.
 */
namespace CALBETO.Visual.Components.CPI
{
	public interface IDirectional
	{
		IVector3D Dir { get; set; }
	}
}
