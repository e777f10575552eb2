/*
 * Describes equipment by name and description, with optional unsigned minimum and maximum values.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IEquipment
	{
		String Description { get; set; }
		String Name { get; set; }
		uint? Min { get; set; }
		uint? Max { get; set; }
	}
}
