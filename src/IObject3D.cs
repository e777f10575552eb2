/*
 * Declares a 3D geometry object that holds triangles, polygons, solids and faces. Each is exposed
 * as a read-only sequence with a count property, plus an obsolete count alias that callers should
 * avoid. Vertices are read-only here; the vertex Add overload is the only Add that returns a
 * value. The object also carries an optional IOOBB value and a read-only unit string.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(Persistence = true, PersistenceData = true)]
	public interface IObject3D : IGeometryObject, IObjectBase, ICpiObject
	{
		IEnumerable<ITriangle> Triangles { get; }
		[Obsolete("This property is obsolete; Use property TrianglesCount instead!!")]
		Int32 CountTriangles { get; }
		Int32 TrianglesCount { get; }

		IEnumerable<IPolygon> Polygons { get; }
		[Obsolete("This property is obsolete; Use property PolygonsCount instead!!")]
		Int32 CountPolygons { get; }
		Int32 PolygonsCount { get; }

		IEnumerable<ISolid> Solids { get; }
		[Obsolete("This property is obsolete; Use property SolidsCount instead!!")]
		Int32 CountSolids { get; }
		Int32 SolidsCount { get; }

		IEnumerable<IFace> Faces { get; }
		[Obsolete("This property is obsolete; Use property FacesCount instead!!")]
		Int32 CountFaces { get; }
		Int32 FacesCount { get; }

		// IVertices are always part of an IPolygon, thus can not be added independently
		IEnumerable<IVertex> Vertices { get; }

		/// <summary>
		/// Settable and may stay unset, matching the Opt naming used for the xy box in
		/// IGeometryObject.
		/// </summary>
		IOOBB OptOBB { get; set; }

		/// <summary>
		/// No setter is declared, so callers cannot change the unit through this interface.
		/// </summary>
		String Unit { get; }
		void Add(ITriangle t);
		void Add(IPolygon p);
		void Add(ISolid s);
		void Add(IFace s);
		/// <summary>
		/// Unlike the other Add overloads, this one returns an IVertex to the caller.
		/// </summary>
		IVertex Add(IVertex v);

		// To add vertices to the Mesh use the primitives ( ==> add to polygons)
	}
}
