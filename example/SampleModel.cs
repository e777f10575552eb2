/*
 * Builds a fresh sample model on each call. It holds the context's application name and version,
 * unit m, two materials, one root containing one storey container with a wall and a beam, and five
 * properties linked to the two objects by ID. Because every call creates new instances, tests can
 * alter one copy and compare it with another. The tests rely on the IDs and values used here.
 */
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Example
{
    /// <summary>
    /// A root container holding a container with two 3D objects, two materials and properties.
    /// </summary>
    public static class SampleModel
    {
        public static CpiObjects Build()
        {
            var model = new CpiObjects();
            ((CpiContext)model.Context).ApplicationName = "CpiExample";
            ((CpiContext)model.Context).ApplicationVersion = "1.0";
            ICpiObjectSection objects = model.ObjectSection;
            objects.Unit = "m";

            var concrete = new Material("mat-concrete", "Concrete", new Color(180, 180, 180));
            var wood = new Material("mat-wood", "Wood", new Color(150, 100, 50));
            objects.MaterialSection.AddMaterial(concrete);
            objects.MaterialSection.AddMaterial(wood);

            var root = new RootContainer("root", "Site");
            var storey = new Container("storey-1", "Storey 1") { Unit = "m" };
            root.AddContainer(storey);
            storey.AddObject3D(Box("wall-1", "Wall", concrete, 0));
            // The beam lies at height 3 and the wall at 0, so their vertices differ even though
            // both are unit squares.
            storey.AddObject3D(Box("beam-1", "Beam", wood, 3));
            objects.AddRootContainer(root);

            // Properties point at objects only through these ID strings, which match the Object3D
            // IDs above.
            objects.PropertySection.AddProperty(new Property("wall-1", "Type", "xs:string", "External wall"));
            objects.PropertySection.AddProperty(new Property("wall-1", "Volume", "xs:double", 2.5));
            objects.PropertySection.AddProperty(new Property("wall-1", "LoadBearing", "xs:boolean", true));
            objects.PropertySection.AddProperty(new Property("beam-1", "Type", "xs:string", "Glulam"));
            objects.PropertySection.AddProperty(new Property("beam-1", "Length", "xs:double", 4.25));
            return model;
        }

        /// <summary> Two triangles of a unit square at height z. </summary>
        private static Object3D Box(string id, string name, IMaterial material, double z)
        {
            var obj = new Object3D(id, name) { Material = material };
            var a = new Vertex(0, 0, z);
            var b = new Vertex(1, 0, z);
            var c = new Vertex(1, 1, z);
            var d = new Vertex(0, 1, z);
            // Both triangles share the instances a and c, so the object ends up with two triangles
            // and four vertices.
            obj.Add(new Triangle(a, b, c));
            obj.Add(new Triangle(a, c, d));
            return obj;
        }
    }
}
