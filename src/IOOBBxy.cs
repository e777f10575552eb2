using System;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Bounding box oriented in the plane, built from a plane rectangle extruded by Height.
	/// </summary>
	public interface IOOBBxy
	{
		/// <summary>
		/// Represents the origin property.
		/// </summary>
		/// <returns>Gets or sets the value of the origin property.</returns>
		IVertex Origin { get; set; }

		/// <summary>
		/// Represents the axis1 property.
		/// </summary>
		/// <returns>Gets or sets the value of the axis1 property.</returns>
		IVector2D Axis1 { get; set; }

		/// <summary>
		/// Represents the axis2 property.
		/// </summary>
		/// <returns>Gets or sets the value of the axis2 property.</returns>
		IVector2D Axis2 { get; set; }

		/// <summary>
		/// Represents the height property.
		/// </summary>
		/// <returns>Gets or sets the value of the height property.</returns>
		Double Height { get; set; }
	}
}
