using System;

namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Properties for CpiClashSection
	/// </summary>
	public class ClashSectionProperties {
		/// <summary>
		/// Version
		/// </summary>
		public String Version;
	}
}
