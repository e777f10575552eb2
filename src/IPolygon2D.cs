using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// 2D polygon; prefer Vertex(index) to the Vertices enumerable.
	/// </summary>
	public interface IPolygon2D
	{
		int Size { get; } // Size()
		IEnumerable<ITriangle2D> Tessellation { get; } // Tessellation()

		IVertex2D Vertex(int index); // Vertex(...)
		IEnumerable<IVertex2D> Vertices { get; } // do not use this property use Vertex(int index) instead

		void AddTriangle(ITriangle2D t); // use AddTriangle
		void AppendVertex(IVertex2D v);
	}
}
