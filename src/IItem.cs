using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Catalog item with a key and a match key that are used to match items on import.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IItem : ICpiObject
	{
		// Key attribute of an item
		// Represents the key ot an item as a unique string
		// During import match can occur
		String Key { get; set; }

		// Match key attribute of an item
		// Represents the match key ot an item as a unique string
		// During import match can occur
		String MatchKey { get; set; }

		// Item
		// Represents the abstract item as a part of an ITEM catalog. 
		// The possible sub elements are of different type. 
		// The attribute Desc maybe added.
		String Desc { get; set; }

		/// <summary>
		/// Items nest; change children through AddItem and RemoveItem, not through this enumerable.
		/// </summary>
		IEnumerable<IItem> ItemList { get; } // do not use this property use AddItem(...) instead
		Int32 ItemsCount { get; } // do not use this property use AddItem(...) instead

		void AddItem(IItem item);
		void RemoveItem(IItem item);
		/// <summary>
		/// Finds a child item by its id.
		/// </summary>
		IItem FindItem(String id);

	}
}
