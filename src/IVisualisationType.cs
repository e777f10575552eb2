using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Visualisation type; it lists the states an object may take.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IVisualisationType
	{
		String ID { get; set; }
		EVisualisationType Type { get; set; }

		// This set represents possible states of an object. A state for a certain object
		// can be chosen only if it has stated in this set
		IEnumerable<IVisualisationState> VisStates { get; }
		//if empty, just states in CurVisState
		void AddVisualisationState(IVisualisationState state);
		/// <summary>
		/// An object can only take a state that is in this set.
		/// </summary>
		void RemoveVisualisationState(IVisualisationState state);
		Boolean IsValid(ValidationContext context);
	}
}
