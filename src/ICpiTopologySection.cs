using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Section for height references, their relations to objects, and the contact and intersection
	/// lists.
	/// </summary>
	public interface ICpiTopologySection : ICpiSection
	{
		void AddContactList(IContactList list);
		void AddHRef(IHRef hRef);
		/// <summary>
		/// Looks up a height reference by its id.
		/// </summary>
		IHRef FindHRef(String id);
		void AddHRefRel(IHRefRel hRefRel);
		void AddIntersectionList(IIntersectionList list);
		/// <summary>
		/// Looks up the height relation stored for the given object id.
		/// </summary>
		IHRefRel FindHRefRel(String objID);
		/// <summary>
		/// Deletes the old object reference and copies all object references of the passed object to the 
		/// related object.
		/// </summary>
		/// <param name="objID">The reference id of the "new" related object</param>
		/// <param name="modelpart">The model of the passed object</param>
		void CopyHRefRelFrom(String objID, ICpiObjects modelpart);
		/// <summary>
		/// Drops every reference held for the given object id, so nothing points at a removed
		/// object.
		/// </summary>
		void RemoveObjectReferences(string objID);

		/// <summary>
		/// The live list is exposed, so callers can change it without going through AddHRef.
		/// </summary>
		List<IHRef> HRefList { get; }
		IEnumerable<IHRefRel> HRefRelList { get; }
		int HRefRelCount { get; }

		List<IContactList> ListOfContactLists { get; }
		List<IIntersectionList> ListOfIntersectionLists { get; }
		/// <summary>
		/// Unit in which the height reference values are given.
		/// </summary>
		String UnitHRef { get; set; }
	}
}
