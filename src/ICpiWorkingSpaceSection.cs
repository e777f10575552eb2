/*
 * Declares a model section that stores working spaces, with add and remove methods, and finds a
 * working space from a reference id string.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiWorkingSpaceSection : ICpiSection
	{
		void AddWorkingSpace(IWorkingSpace ws);
		IWorkingSpace FindWorkingSpaceToObject(String refId);
		void RemoveWorkingSpace(IWorkingSpace ws);
		IEnumerable<IWorkingSpace> WorkingSpaces { get; }

	}
}
