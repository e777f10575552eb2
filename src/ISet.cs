/*
 * Declares a set with a content type. It exposes its members both as id strings and as objects,
 * each with its own count.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface ISet : ICpiObject
	{
		String ContentType { get; set; }
		IEnumerable<String> ElementIDs { get; }
		Int32 ElementIDsCount { get; }
		IEnumerable<ICpiObject> ElementList { get; }
		Int32 ElementListCount { get; }

	}
}
