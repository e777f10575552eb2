/*
 * Declares a triangle whose vertices are read and written through an integer indexer. It also
 * carries texture coordinates per vertex and a list of the vertices.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	public interface ITriangle
	{
		IVertex this[Int32 index] { get; set; }
		/// <summary>
		/// Keyed by IVertex, so lookups depend on the vertex type's equality.
		/// </summary>
		Dictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }
		List<IVertex> VerticesToList { get; }

		[Obsolete("This property is obsolete; use VerticesToList instead! Performance issue: On each access VerticesToList creates a new list and copies all vertices into this list (similar to Vertices)")]
		IEnumerable<IVertex> Vertices { get; }
	}
}
