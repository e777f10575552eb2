using System;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Id, name and unit of an initializer, without the item type.
	/// </summary>
	public interface IInitializer
	{
		/// <summary>
		/// Represents the identificator property of an Initializer<T> object. 
		/// </summary>
		/// <returns>Returns the identification value of an initializer.</returns>
		String Id { get; set; }

		/// <summary>
		/// Represents the name property of an Initializer<T> object. 
		/// </summary>
		/// <returns>Returns the name value of an initializer.</returns>
		String Name { get; set; }

		/// <summary>
		/// Represents the unit property of an Initializer<T> object. 
		/// </summary>
		/// <returns>Returns the unit value of an initializer.</returns>
		String Unit { get; set; }
	}

	/// <summary>
	/// Typed initializer; the item type is restricted to reference types.
	/// </summary>
	public interface IInitializer<T> : IInitializer where T : class {
		/// <summary>
		/// Represents the object property of an Initializer<T> object. 
		/// </summary>
		/// <returns>Returns the object value of an initializer.</returns>
		T Item { get; set; }
	}
}
