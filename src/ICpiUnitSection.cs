/*
 * Declares a model section that stores unit definitions and also serves as the unit-conversion
 * lookup, because it inherits IUnitConversion. It also keeps default unit names for length, weight
 * and time.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Core;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiUnitSection : ICpiSection, IUnitConversion
	{
		void AddUnit(IUnit unit);
		/// <summary>
		/// Looks a unit up by its name string.
		/// </summary>
		IUnit GetUnit(string name);
		void RemoveUnit(IUnit unit);
		IEnumerable<IUnit> Units { get; }

		string DefaultUnitLength { get; set; }
		string DefaultUnitWeight { get; set; }
		string DefaultUnitTime { get; set; }
	}
}
