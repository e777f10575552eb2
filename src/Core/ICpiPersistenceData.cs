namespace CALBETO.Visual.Components.CPI.Core
{
	/// <summary>
	/// Lazily loaded data of a stored object.
	/// </summary>
	public interface ICpiPersistenceData
	{
		/// <summary>
		/// Persistence data that can be  retrieve by lazy-loading
		/// </summary>
		object Data { get; set; }
	}
}
