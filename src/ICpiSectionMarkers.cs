namespace CALBETO.Visual.Components.CPI
{
	// Section types without members: the model filter keys sections and subsections by their type.

	/// <summary> Data section of the objects (data3D). </summary>
	public interface ICpiObjectDataSection { }

	/// <summary> Hyperlinks of the objects. </summary>
	public interface ICpiHRefs { }

	/// <summary> Intersections of the objects. </summary>
	public interface ICpiIntersections { }

	/// <summary> Contacts of the objects. </summary>
	public interface ICpiContacts { }
}
