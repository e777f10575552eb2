using System;

namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Properties for CpiWbsSection
	/// </summary>
	public class CpiWbsSectionProperties {
		/// <summary>
		/// Version
		/// </summary>
		public String Version;
	}
}
