/*
 * Extends a set so members can be added by id, by id with an unused flag, or by object. It also
 * exposes a sequence of unused element ids.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface IObjectSet : ISet, ICpiObject
	{
		void AddElementID(String id);
		void AddElementID(String id, Boolean unused);
		void AddElement(ICpiObject obj);
		IEnumerable<String> UnusedElementIDs { get; }
	}
}
