/*
 * Declares a 2D geometry object. Its triangles, polygons and vertices are each exposed as a
 * read-only sequence and filled through Add overloads chosen by argument type.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(Persistence = true, PersistenceData = true)]
	public interface IObject2D : IGeometryObject, IObjectBase, ICpiObject
	{
		IEnumerable<ITriangle2D> Triangles { get; }
		void Add(ITriangle2D t);
		IEnumerable<IPolygon2D> Polygons { get; }
		void Add(IPolygon2D p);
		IEnumerable<IVertex2D> Vertices { get; }
		void Add(IVertex2D v);
	}
}
