/*
 * Groups the display settings of a named option set: transparency, render, performance and
 * multi-selection modes, flags for bloom, axis, shadow and silhouette, and window colours.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
	public interface IVisualisationOptions : ICpiObject
	{
		ETransparency Transparency { get; set; }
		ERenderMode RenderMode { get; set; }
		Boolean Bloom { get; set; }
		Boolean ShowAxis { get; set; }
		Boolean Shadow { get; set; }
		EMultiSelection MultiSelection { get; set; }
		EPerformance Performance { get; set; }
		Boolean Silhouette { get; set; }
		String Name { get; set; }
		IWindowColor WindowColor { get; set; }
	}
}
