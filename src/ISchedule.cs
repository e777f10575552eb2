/*
 * Describes a schedule with a reference, an optional duration, a description and start and end
 * date-time groups. It also holds a sequence of activities and AddActivity for adding a single
 * one.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface ISchedule : ICpiObject
	{
		String Ref { get; set; }
		Int32? Duration { get; set; }
		/// <summary>
		/// Settable as a whole, unlike most collections in these interfaces, which expose only add
		/// and remove.
		/// </summary>
		IEnumerable<IActivity> Activities { get; set; }
		String Desc { get; set; }
		IDateTimeGroup StartDate { get; set; }
		IDateTimeGroup EndDate { get; set; }

		void AddActivity(IActivity atv);
	}
}
