/*
 * Declares a top-level container that carries a rotation matrix, a translation array and a count
 * of containers.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IRootContainer : IContainerBase, ICpiObject {
		/// <summary>
		/// A rectangular double[,] array; the type itself does not fix its dimensions.
		/// </summary>
		double[,] MatrixRotation { get; set; }
		double[] Translation { get; set; }

		[Obsolete("This method is obsolete; Use property ContainersCount instead!!")]
		Int32 CountContainers();
		Int32 ContainersCount { get; }

		// Loc (obsolte ==> Offset)
	}
}
