/*
 * Keeps levels in a string-keyed dictionary, with add and remove operations and an emptiness
 * check.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(false)]
	public interface ILevelDef
	{
		/// <summary>
		/// Exposing the dictionary lets callers change it without going through AddLevel or
		/// RemoveLevel.
		/// </summary>
		IDictionary<string, ILevel> LevelSet { get; }
		void AddLevel(ILevel level);
		void RemoveLevel(ILevel level);
		Boolean IsEmpty();
	}
}
