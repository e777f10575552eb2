/*
 * Declares the shared contract of 2D and 3D geometry objects: a material, a negative flag, a
 * reference id, an optional IOOBBxy value and a vertex count. It also offers a call that clears
 * the geometry.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;
using System.Xml.Serialization;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(Persistence = true)]
	public interface IGeometryObject : IObjectBase, ICpiObject
	{
		[Obsolete("This property is obsolete; Use property VerticesCount instead!!")]
		Int32 CountVertices { get; }
		Int32 VerticesCount { get; }

		IMaterial Material { get; set; }
		Boolean Negative { get; set; }
		String RefID { get; set; }
		IOOBBxy OptOBBxy { get; set; }
		/// <summary>
		/// Read-only here, so callers can test this flag but cannot set it.
		/// </summary>
		Boolean BelongsToCompositeContainer { get; }
		void ClearGeometry();
	}
}
