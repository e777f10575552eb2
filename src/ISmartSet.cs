/*
 * A set that also carries a Rule string.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface ISmartSet : ISet, ICpiObject
	{
		String Rule { get; set; }
	}
}
