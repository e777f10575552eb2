/*
 * Pairs a reference id with a list of object id strings.
 */
using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface IList
	{
		String RefID { get; set; }
		IList<String> Objs { get; set; }
	}
}
