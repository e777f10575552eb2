namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Oriented bounding box given by an origin and three axis vectors.
	/// </summary>
	public interface IOOBB
	{
		/// <summary>
		/// Represents the origin property.
		/// </summary>
		/// <returns>Gets the value of the origin property.</returns>
		IVertex Origin { get; }

		/// <summary>
		/// Represents the axis1 property.
		/// </summary>
		/// <returns>Gets the value of the axis1 property.</returns>
		IVector3D Axis1 { get; }

		/// <summary>
		/// Represents the axis2 property.
		/// </summary>
		/// <returns>Gets the value of the axis2 property.</returns>
		IVector3D Axis2 { get; }

		/// <summary>
		/// Represents the axis3 property.
		/// </summary>
		/// <returns>Gets the value of the axis3 property.</returns>
		IVector3D Axis3 { get; }
	}
}
