namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Class holding all constants for max length values of Position properties.
	/// </summary>
	public class PositionMaxLength {
		/// <summary>
		/// Max length of the name.
		/// </summary>
		public const int Name = 100;
		/// <summary>
		/// Max length of the currency.
		/// </summary>
		public const int Currency = 50;
		/// <summary>
		/// Max length of the rnoPart
		/// </summary>
		public const int RNoPart = 50;
		/// <summary>
		/// Max length of the unit.
		/// </summary>
		public const int Unit = 50;
	}
}
