using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	//obsolete, since we have an ISolidElement
	public interface ITetrahedron
	{
		/// <summary>
		/// Vertices of the tetrahedron.
		/// </summary>
		IEnumerable<IVertex> Vertices { get; }
	}
}
