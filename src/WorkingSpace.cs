/*
 * Describes a working space with its object given both by id and as IObject3D, and its parent
 * given both by id and as ICpiObject. It also has an optional type, six double values named for
 * the sides, and rotations about X, Y and Z.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface IWorkingSpace
	{
		string WorkingSpaceObjectID { get; set; }
		IObject3D WorkingSpaceObject { get; set; }
		string ParentID { get; set; }
		EWorkingSpaceType? Type { get; set; }
		ICpiObject Parent { get; set; }
		Double Right { get; set; }
		Double Left { get; set; }
		Double Back { get; set; }
		Double Front { get; set; }
		Double Top { get; set; }
		Double Bottom { get; set; }
		Double RotationX { get; set; }
		Double RotationY { get; set; }
		Double RotationZ { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
