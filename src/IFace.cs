/*
 * Declares a face built from triangles and polygons, each exposed as a read-only sequence with a
 * count property, plus a settable shape.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	public interface IFace
	{
		IEnumerable<ITriangle> Triangles { get; }
		[Obsolete("This property is obsolete; Use property TrianglesCount instead!!")]
		Int32 CountTriangles { get; }
		Int32 TrianglesCount { get; }

		IEnumerable<IPolygon> Polygons { get; }
		[Obsolete("This property is obsolete; Use property PolygonsCount instead!!")]
		Int32 CountPolygons { get; }
		Int32 PolygonsCount { get; }
		EFaceShape Shape { get; set; }
		/// <summary>
		/// The two Add overloads are chosen by the static type of the argument, so a triangle and a
		/// polygon each reach their own method.
		/// </summary>
		void Add(ITriangle t);
		void Add(IPolygon p);
	}
}
