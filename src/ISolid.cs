/*
 * A solid made of faces, which are read as a sequence and added one at a time.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	public interface ISolid {
		IEnumerable<IFace> Faces { get; }
		void Add(IFace f);
	}
}
