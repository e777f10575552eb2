/*
 * Declares the visualisation section of a model. It exposes a read-only object section and keeps
 * three collections: view containers, visualisation types and visualisation options. Each
 * collection is readable as a sequence and changed only through its matching add and remove
 * methods.
 */
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiVisualisationSection : ICpiSection
	{
		ICpiObjectSection ObjectSection { get; }
		void AddViewContainer(IViewContainer viewContainer);
		void RemoveViewContainer(IViewContainer viewContainer);
		IEnumerable<IViewContainer> ViewContainers { get; }
		IEnumerable<IVisualisationType> VisualisationTypes { get; }
		void AddVisualisationType(IVisualisationType type);
		void RemoveVisualisationType(IVisualisationType type);

		IEnumerable<IVisualisationOptions> VisualisationOptions { get; }
		void AddVisualisationOptions(IVisualisationOptions visualisationOptions);
		void RemoveVisualisationOptions(IVisualisationOptions visualisationOptions);
	}
}
