/*
 * Declares a polygon with a polyline type, an indexed vertex accessor and a vertex count. It also
 * has a tessellation into triangles and texture coordinates kept per vertex.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface IPolygon
	{
		EPolylineType Type { get; set; }
		Int32 Length { get; }
		IEnumerable<ITriangle> Tessellation { get; }
		IVertex Vertex(Int32 index);
		Int32 VertexCount { get; }
		List<IVertex> VerticesToList { get; }
		[Obsolete("This property is obsolete; use VerticesToList instead! Performance issue: On each access VerticesToList creates a new list and copies all vertices into this list (similar to Vertices)")]
		IEnumerable<IVertex> Vertices { get; }
		/// <summary>
		/// Keyed by IVertex, so lookups use the vertex type's equality; with reference equality,
		/// the same vertex instance must be used as the key.
		/// </summary>
		Dictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }
		void AddTriangle(ITriangle t);
		void AppendVertex(IVertex v);
	}
}
