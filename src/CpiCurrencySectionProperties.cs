using System;

namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Properties for CPICurrencySection
	/// </summary>
	public class CPICurrencySectionProperties {
		/// <summary>
		/// Version
		/// </summary>
		public String Version;
	}
}
