using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common {
	internal class CpiWbsSection : CpiSection, ICpiWbsSection {
		///<inherit Doc />
		public IEnumerable<IWbs> Wbses {
			get {
				// Cast works lazily over the live list, so changing it while enumerating throws.
				return _wbses.Cast<IWbs>();
			}
		}

		/// <summary>
		/// Internal storage of Wbses.
		/// </summary>
		private List<IWbs> _wbses = new List<IWbs>();

		/// <summary>
		/// Initializes a new instance of CpiWbsSection.
		/// </summary>
		public CpiWbsSection()
			: base() {
			// Runs after the base constructor, so the property section is set up before any WBS is
			// added.
			InitPropertySection();
		}

		/// <summary>
		/// Internal method to add a wbs the internal storage.
		/// </summary>
		/// <param name="wbs"></param>
		public void AddWbs(IWbs wbs) {
			_wbses.Add(wbs);
		}

		/// <summary>
		/// Remove the specific WBS node
		/// </summary>
		/// <param name="wbs">the wbs node to be removed</param>
		/// <remarks>The children of the WBS node are not considered.</remarks>
		public void RemoveWbs(IWbs wbs) {
			// Only this node leaves the flat list; children that point to it are kept and may be
			// left without a parent.
			_wbses.Remove(wbs);
		}

		/// <summary>
		/// Returns the number of wbs entries.
		/// </summary>
		public int CountOfWbs() {
			return _wbses.Count;
		}

		/// <summary>
		/// Checks whether this instance is valid.
		/// </summary>
		/// <param name="context">Context object for holding all messages.</param>
		/// <returns>True if the instance is valid, false all inner objects are valid.</returns>
		public override bool IsValid(ValidationContext context) {
			bool isValid = true;
			// Base validation runs first; &= keeps checking every WBS after a failure so all
			// messages are collected.
			isValid &= base.IsValid(context);

			foreach (IWbs l in Wbses) {
				isValid &= l.IsValid(context);
			}
			return isValid;
		}

		/// <summary>
		/// Returns if this section is empty.
		/// </summary>
		/// <returns>True if the section is empty.</returns>
		public override bool IsEmpty() {
			// A single WBS makes the section non-empty without asking the base section.
			if (_wbses.Count > 0) {
				return false;
			}

			return base.IsEmpty();
		}
	}
}
