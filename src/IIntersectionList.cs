/*
 * Declares a collection of intersections with an Eps value, its Unit and a Sym flag. It offers
 * add, count, validation and removal by object id.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IIntersectionList
	{
		IEnumerable<IIntersection> Intersections { get; }
		void AddIntersection(IIntersection isec);
		/// <summary>
		/// Kept only for older callers; IntersectionsCount gives the same count as a property.
		/// </summary>
		[Obsolete("This method is obsolete; Use property IntersectionsCount instead!!")]
		Int32 CountIntersections();
		Int32 IntersectionsCount { get; }

		Double Eps { get; set; }
		String Unit { get; set; }
		Boolean Sym { get; set; }
		Boolean IsValid(ValidationContext context);
		void RemoveIntersections(string objID);
	}
}
