using System;

namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Properties for CpiLevelDef
	/// </summary>
	public class LevelDefProperties {
		/// <summary>
		/// XML data
		/// </summary>
		public String xmlData;
	}
}
