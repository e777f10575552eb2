using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Decides which materials, sets, properties and geometry can be taken over from a model that
	/// is merged in.
	/// </summary>
	public interface IModelMerger
	{
		/// <summary>
		/// Determines if a material can reused the merged model.
		/// </summary>
		/// <param name="id">The values of the object id property</param>
		/// <returns>Returns true, if the material exists on the merged model, otherwise false.</returns>
		Boolean CanMergeMaterial(String id);

		/// <summary>
		/// Determines if a set can reused the merged model.
		/// </summary>
		/// <param name="id">The values of the object id property</param>
		/// <returns>Returns true, if the set exists on the merged model, otherwise false.</returns>
		Boolean CanMergeSet(String id);

		/// <summary>
		/// Determines if a property can reused the merged model.
		/// </summary>
		/// <param name="refId">The values of the reference id property</param>
		/// <param name="name">The values of the name property</param>
		/// <returns>Returns true, if the property exists on the merged model, otherwise false.</returns>
		Boolean CanMergeProperty(String refId, String name);

		/// <summary>
		/// Determines if a geometric object can reused the merged model
		/// </summary>
		/// <param name="id">The values of the object id property</param>
		/// <returns>Returns true, if the geometric object exists on the merged model, otherwise false.</returns>
		Boolean CanMergeGeometricObject(String id);

		/// <summary>
		/// Gets the material that can be reused from the merged model
		/// </summary>
		/// <param name="id">The values of the object id property</param>
		/// <returns>Returns the matching material that can be reused</returns>
		IMaterial GetMergedMaterial(String id);

		/// <summary>
		/// Gets the set that can be reused from the merged model
		/// </summary>
		/// <param name="id">The values of the object id property</param>
		/// <returns>Returns the matching set that can be reused</returns>
		ISet GetMergedSet(String id);

		/// <summary>
		/// Determines if only a part of the merged model is reused by
		/// any merged object
		/// </summary>
		Boolean UseOnlyMergedModel { get; }
	}
}
