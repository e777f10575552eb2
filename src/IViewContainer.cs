using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Container of views; sub-containers can be nested but are seldom shown.
	/// </summary>
	[ModelInterfaces(true)]
	public interface IViewContainer : ICpiObject
	{
		IEnumerable<IView> Views { get; }

		[Obsolete("This method is obsolete; Use property ViewsCount instead!!")]
		Int32 CountViews();
		Int32 ViewsCount { get; }

		void AddView(IView view);

		// Very few versions of this implementation can visualize sub-viewcontainers
		// Therefore sub-viewcontainers are not yet used or are invisible
		// Use "names" or ids in order to distinguish between the different viewcontainers
		// Only return the "top-level" viewcontainers for visualization
		IEnumerable<IViewContainer> ViewContainers { get; }
		void AddViewContainer(IViewContainer container);
		void RemoveViewContainer(IViewContainer container);
	}
}
