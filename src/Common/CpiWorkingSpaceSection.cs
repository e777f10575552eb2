/*
 * Keeps working spaces in insertion order on top of the base section's content. The section counts
 * as empty only when the list is empty and the base reports empty. Validation combines the base
 * check with each working space's check.
 */
using System.Collections.Generic;
namespace CALBETO.Visual.Components.CPI.Common
{
	public class CpiWorkingSpaceSection : CpiSection, ICpiWorkingSpaceSection
	{
		public System.Collections.Generic.IEnumerable<IWorkingSpace> WorkingSpaces
		{
			get
			{
				return _workingSpaceList;
			}
		}


		List<IWorkingSpace> _workingSpaceList = new List<IWorkingSpace>();

		public void AddWorkingSpace(IWorkingSpace ws)
		{
			_workingSpaceList.Add(ws);
		}

		/// <summary>
		/// Linear search by WorkingSpaceObjectID. Duplicates are allowed, so the earliest added
		/// match wins, and null is returned when nothing matches.
		/// </summary>
		public IWorkingSpace FindWorkingSpaceToObject(string refId)
		{
			foreach (IWorkingSpace ws in _workingSpaceList)
			{
				if (ws.WorkingSpaceObjectID == refId)
					return ws;
			}
			return null;
		}

		/// <summary>
		/// Removes only the first occurrence, and does nothing if the item is absent.
		/// </summary>
		public void RemoveWorkingSpace(IWorkingSpace ws)
		{
			_workingSpaceList.Remove(ws);
		}


		public override bool IsEmpty()
		{
			if (_workingSpaceList.Count > 0)
				return false;
			return base.IsEmpty();
		}

		public override bool IsValid(ValidationContext context)
		{
			var valid = true;
			valid &= base.IsValid(context);
			// Uses &= so every working space is validated even after one fails.
			foreach (var wbitem in _workingSpaceList)
			{
				valid &= wbitem.IsValid(context);
			}
			return valid;
		}
	}
}
