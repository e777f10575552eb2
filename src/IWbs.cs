/*
 * Declares an IWbs object that holds categories, with add, remove and count operations.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IWbs : ICpiObject
	{
		IEnumerable<ICategory> Categories { get; }
		void AddCategory(ICategory category);
		void RemoveCategory(ICategory category);
		Int32 CountOfCategory();
	}
}
