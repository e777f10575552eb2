using System;

namespace CALBETO.Visual.Components.CPI.Core
{
	/// <summary>
	/// Persistence state; Unknown is the first value and so the default.
	/// </summary>
	public enum PersistenceState
	{
		/// <summary>
		/// State unknown
		/// </summary>
		Unknown,
		/// <summary>
		/// Persistent but unmodified
		/// </summary>
		Unmodified,
		/// <summary>
		/// Persistent but modified
		/// </summary>
		Modified,
		/// <summary>
		/// Persitent but marked as deleted
		/// </summary>
		Deleted,
		/// <summary>
		/// Not persistent but locally created
		/// </summary>
		New
	}

	/// <summary>
	/// Persistence keys, data version and state of a stored object.
	/// </summary>
	public interface ICpiPersistence
	{
		/// <summary>
		/// Persistencekey as int value
		/// </summary>
		int PKeyInt { get; set; }

		/// <summary>
		/// Persistencekey as string value
		/// </summary>
		String PKeyStr { get; set; }

		/// <summary>
		/// Data version
		/// </summary>
		int Version { get; set; }

		/// <summary>
		/// Persistence state
		/// </summary>
		PersistenceState State { get; set; }

		/// <summary>
		/// Determines weather an object is persistenct or not
		/// </summary>
		/// <returns></returns>
		Boolean IsPersistent();

		/// <summary>
		/// Removes the persistence for the current cpi object
		/// </summary>
		void MakeTransient();
	}
}
