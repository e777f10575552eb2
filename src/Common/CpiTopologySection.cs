using CALBETO.Visual.Components.CPI.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common {
	/// <summary>
	/// Represents the topology section of a CPI file.
	/// </summary>
	public class CpiTopologySection : CpiSection, ICpiTopologySection {
		private List<IContactList> _listOfContactLists = new List<IContactList>();

		private List<IIntersectionList> _listOfIntersectionLists = new List<IIntersectionList>();

		private List<IHRef> _hRefList = new List<IHRef>();

		private Dictionary<string, IHRefRel> _hRefRelList = new Dictionary<string, IHRefRel>();

		private string _unit_hrefs = "m";

		/// <summary>
		/// Initializes the CpiTopologySection
		/// </summary>
		public CpiTopologySection() {
		}

		public virtual string UnitHRef {
			get {
				return _unit_hrefs;
			}
			set {
				_unit_hrefs = value;
			}
		}

		/// <summary>
		/// Gets a list of all contactlists inside this section.
		/// </summary>
		public List<IContactList> ListOfContactLists {
			get {
				return _listOfContactLists;
			}
		}

		/// <summary>
		/// Gets a list of all intersectionslists inside this section.
		/// </summary>
		public List<IIntersectionList> ListOfIntersectionLists {
			get {
				return _listOfIntersectionLists;
			}
		}

		/// <summary>
		/// Gets a list of all hrefs inside this section.
		/// </summary>
		public List<IHRef> HRefList {
			get {
				return _hRefList;
			}
		}

		/// <summary>
		/// Gets an enumeration of all hrefrels inside this section.
		/// </summary>
		public IEnumerable<IHRefRel> HRefRelList {
			get {
				if (_hRefRelList.Count > 0) {
					return _hRefRelList.Values;
				}
				return new List<IHRefRel>();
			}
		}

		/// <summary>
		/// Gets the count of hrefrels.
		/// </summary>
		public int HRefRelCount {
			get {
				return _hRefRelList.Count;
			}
		}

		/// <summary>
		/// Adds an intersectionlist to this section. If an intersectionlist with the same parameter combination
		/// of Eps-Unit-Sym exists, the intersections are added to this list instead.
		/// </summary>
		/// <param name="list"></param>
		public void AddIntersectionList(IIntersectionList list) {
			// Lists merge only when Eps, Unit and Sym all match exactly; Eps is compared with ==,
			// so 0.001 and 0.0010000001 start separate lists.
			IIntersectionList l = GetIntersectionList(list.Eps, list.Unit, list.Sym);
			if (l != null) {
				foreach (IIntersection i in list.Intersections) {
					l.AddIntersection(i);
				}
			} else {
				// No match found, so the passed list itself is stored, not a copy; later changes
				// by the caller show up in this section.
				_listOfIntersectionLists.Add(list);
			}
		}

		/// <summary>
		/// Adds a contactlist to this section. If a contactlist wth the same parameter combination of Eps-Unit sym exists,
		/// the contacts are added to this list instead.
		/// </summary>
		/// <param name="list"></param>
		public void AddContactList(IContactList list) {
			// Same exact Eps, Unit and Sym match as for intersection lists; on a match the
			// contacts move into the existing list and the passed list is dropped.
			IContactList l = GetContactList(list.Eps, list.Unit, list.Sym);
			if (l != null) {
				foreach (IContact c in list.Contacts) {
					l.AddContact(c);
				}
			} else {
				_listOfContactLists.Add(list);
			}
		}

		/// <summary>
		/// Adds a HRef to this section.
		/// </summary>
		/// <param name="hRef">HRef</param>
		public void AddHRef(IHRef hRef) {
			// No duplicate check on ID; FindHRef returns the first one added, so callers must
			// check for an existing ID before adding.
			_hRefList.Add(hRef);
		}

		/// <summary>
		/// Find a hRef inside this section with the specified id.
		/// </summary>
		/// <param name="id">ID of the HRef</param>
		/// <returns>Found HRef instances.</returns>
		public IHRef FindHRef(string id) {
			foreach (IHRef href in _hRefList) {
				if (href.ID == id) {
					return href;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a HRefRelList to this section.
		/// </summary>
		/// <param name="hRefRel">HRef Relation</param>
		public void AddHRefRel(IHRefRel hRefRel) {
			// Keyed by ObjID, so adding a second relation for the same object throws; a null ObjID
			// throws as well.
			_hRefRelList.Add(hRefRel.ObjID, hRefRel);
		}

		/// <summary>
		/// Removes all references to objects with the specified ObjID (Eg. Removes all Hrefs, Contacts and Intersections referring to the object. 
		/// This method is especially used when an object is removed from a ModelPart.
		/// </summary>
		/// <param name="objID"></param>
		public void RemoveObjectReferences(string objID) {
			// The relation is dropped by ObjID, but the HRefs it points to stay in HRefList.
			if (_hRefRelList.ContainsKey(objID)) {
				_hRefRelList.Remove(objID);
			}
			foreach (IContactList contactList in ListOfContactLists) {
				contactList.RemoveContacts(objID);
			}
			foreach (IIntersectionList intsList in ListOfIntersectionLists) {
				intsList.RemoveIntersections(objID);
			}
		}

		/// <summary>
		/// Returns if this section is empty.
		/// </summary>
		/// <returns>True if the section is empty.</returns>
		public override bool IsEmpty() {
			// Any entry in the four collections makes the section non-empty before the base
			// section is asked.
			if (_listOfContactLists.Count + _listOfIntersectionLists.Count + _hRefList.Count + _hRefRelList.Count() > 0) {
				return false;
			}
			return base.IsEmpty();
		}

		/// <summary>
		/// Returns a value indicating whether this instance is valid.
		/// </summary>
		/// <param name="context">Context object for holding all messages.</param>
		/// <returns>True if the instance is valid, false all inner objects are valid.</returns>
		public override bool IsValid(ValidationContext context) {
			bool isValid = true;
			// The &= operator does not short-circuit, so every child is validated and reports its
			// messages even after an earlier failure.
			isValid &= base.IsValid(context);
			foreach (IContactList contactList in ListOfContactLists) {
				isValid &= contactList.IsValid(context);
			}
			foreach (IIntersectionList ints in ListOfIntersectionLists) {
				isValid &= ints.IsValid(context);
			}
			foreach (IHRef href in HRefList) {
				isValid &= href.IsValid(context);
			}
			foreach (IHRefRel hRefRel in HRefRelList) {
				isValid &= hRefRel.IsValid(context);
			}
			return isValid;
		}

		/// <summary>
		/// Finds the HRefRel with the given objID
		/// </summary>
		/// <param name="objID"></param>
		/// <returns>HRefRel with the given objID</returns>
		public IHRefRel FindHRefRel(string objID) {
			IHRefRel hRefRel = null;
			// A missing key yields null, not an exception; a null objID still throws.
			if (_hRefRelList.TryGetValue(objID, out hRefRel)) {
				return hRefRel;
			}
			return null;
		}

		/// <summary>
		/// Copies the HRefRel and its corresponding HRef from a modelpart.
		/// </summary>
		/// <param name="objID"></param>
		/// <param name="modelpart"></param>
		public void CopyHRefRelFrom(string objID, ICpiObjects modelpart) {
			IHRef hRefU = null;
			IHRef hRefL = null;
			IHRefRel hRefRelSrc = modelpart.TopologySection.FindHRefRel(objID);
			// Nothing is copied when the source has no relation for objID or this section already
			// has one, so the HRefs are then skipped too.
			if (hRefRelSrc != null && FindHRefRel(objID) == null) {
				// The relation is added as the same instance, not a copy; its HRefU and HRefL IDs
				// are resolved in the source section.
				hRefU = modelpart.TopologySection.FindHRef(hRefRelSrc.HRefU);
				hRefL = modelpart.TopologySection.FindHRef(hRefRelSrc.HRefL);
				AddHRefRel(hRefRelSrc);
			}
			// An HRef is added only when no HRef with its ID exists here, so shared HRefs are not
			// duplicated.
			if (hRefU != null && FindHRef(hRefU.ID) == null) {
				AddHRef(hRefU);
			}
			if (hRefL != null && FindHRef(hRefL.ID) == null) {
				AddHRef(hRefL);
			}
		}

		/// <summary>
		/// Returns the first list with an exact match, or null when none matches.
		/// </summary>
		private IContactList GetContactList(double eps, string unit, bool sym) {
			foreach (IContactList l in _listOfContactLists) {
				if (l.Eps == eps && l.Unit == unit && l.Sym == sym) {
					return l;
				}
			}
			return null;
		}

		private IIntersectionList GetIntersectionList(double eps, string unit, bool sym) {
			foreach (IIntersectionList l in _listOfIntersectionLists) {
				if (l.Eps == eps && l.Unit == unit && l.Sym == sym) {
					return l;
				}
			}
			return null;
		}
	}
}
