/*
 * Supplies plain in-memory implementations of the library's model interfaces: points, triangles,
 * colors, materials, properties, 3D objects, containers and a root container. Objects form a tree
 * through the containers, whose AddContainer and AddObject3D set the child's Parent. Object3D
 * reads its Unit and composite flag back through that link. Each Object3D keeps its triangles in
 * insertion order, plus a separate list of distinct vertex instances that fills as triangles are
 * added. Every IsValid here returns true, so these entities never fail validation themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Example
{
    // The caller's part: the smallest model entities that the writer and the reader need.
    // Members that the library never calls hold their value or return empty.

    public class Vertex : IVertex
    {
        public Vertex(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Index 0 is X and 1 is Y; every other index, including 3 or -1, reads and writes Z, so an
        /// out-of-range index never throws.
        /// </summary>
        public double this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : Z; }
            set { if (index == 0) X = value; else if (index == 1) Y = value; else Z = value; }
        }
    }

    public class Triangle : ITriangle
    {
        /// <summary>
        /// Always exactly three slots; the indexer inherits the array's bounds check, so index 3
        /// throws IndexOutOfRangeException.
        /// </summary>
        private readonly IVertex[] _vertices = new IVertex[3];

        public Triangle(IVertex p1, IVertex p2, IVertex p3)
        {
            _vertices[0] = p1;
            _vertices[1] = p2;
            _vertices[2] = p3;
        }

        public IVertex this[int index]
        {
            get { return _vertices[index]; }
            set { _vertices[index] = value; }
        }

        public Dictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }
        /// <summary>
        /// Builds a new List on every call, so adding to or clearing the result leaves the
        /// triangle's own three vertices unchanged.
        /// </summary>
        public List<IVertex> VerticesToList { get { return _vertices.ToList(); } }
        public IEnumerable<IVertex> Vertices { get { return _vertices; } }
    }

    public class Color : IColor
    {
        public Color(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            // Alpha is a float starting at 1, while the three channels are bytes from 0 to 255.
            A = 1;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public float A { get; set; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    public class Material : IMaterial
    {
        public Material(string id, string name, IColor diffuse)
        {
            ID = id;
            Name = name;
            Diffuse = diffuse;
            // Ambient gets the same color instance as Diffuse, so changing R, G or B through one
            // also changes the other; Specular starts as its own white color with all channels at
            // 255.
            Ambient = diffuse;
            Specular = new Color(255, 255, 255);
        }

        public string ID { get; private set; }
        public string Name { get; set; }
        public IColor Ambient { get; set; }
        public IColor Diffuse { get; set; }
        public IColor Specular { get; set; }
        /// <summary>
        /// Transparency and Shininess stay 0 and TextureFilename stays null unless they are set
        /// after construction.
        /// </summary>
        public float Transparency { get; set; }
        public float Shininess { get; set; }
        public string TextureFilename { get; set; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    public class Property : IProperty
    {
        public Property(string objId, string name, string dataType, object value)
        {
            ObjID = objId;
            // The constructor routes name, data type and value through the Properties setter, so
            // those members are filled in one place only.
            Properties = new CpiPropertyProperties(name, dataType, value);
        }

        public string ObjID { get; set; }
        public string DataType { get; private set; }
        public string Name { get; private set; }
        public object Value { get; private set; }
        public string Unit { get; private set; }

        /// <summary>
        /// Write-only: assigning a CpiPropertyProperties copies its Name, DataType, Value and Unit
        /// into the private-set members, and this is the only way to change them after
        /// construction.
        /// </summary>
        public CpiPropertyProperties Properties
        {
            set
            {
                Name = value.Name;
                DataType = value.DataType;
                Value = value.Value;
                Unit = value.Unit;
            }
        }

        public bool IsValid(ValidationContext context) { return true; }
    }

    public class Object3D : IObject3D
    {
        private readonly List<ITriangle> _triangles = new List<ITriangle>();
        private readonly List<IVertex> _vertices = new List<IVertex>();

        public Object3D(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; private set; }
        public string Name { get; set; }
        public IContainer Parent { get; set; }
        public IMaterial Material { get; set; }
        public bool Negative { get; set; }
        public string RefID { get; set; }
        public IOOBBxy OptOBBxy { get; set; }
        public IOOBB OptOBB { get; set; }
        /// <summary>
        /// False while the object has no parent; true only once it is inside a container whose
        /// IsComposite is set.
        /// </summary>
        public bool BelongsToCompositeContainer { get { return Parent != null && Parent.IsComposite; } }
        /// <summary>
        /// Null until the object is added to a container; afterwards it follows the parent's Unit,
        /// so changing the container's unit changes it here too.
        /// </summary>
        public string Unit { get { return Parent == null ? null : Parent.Unit; } }

        public IEnumerable<ITriangle> Triangles { get { return _triangles; } }
        /// <summary>
        /// Two names for the same count, both reading the triangle list, just as the two vertex
        /// counts below both read the vertex list.
        /// </summary>
        public int CountTriangles { get { return _triangles.Count; } }
        public int TrianglesCount { get { return _triangles.Count; } }
        public IEnumerable<IVertex> Vertices { get { return _vertices; } }
        public int CountVertices { get { return _vertices.Count; } }
        public int VerticesCount { get { return _vertices.Count; } }

        public IEnumerable<IPolygon> Polygons { get { return Enumerable.Empty<IPolygon>(); } }
        public int CountPolygons { get { return 0; } }
        public int PolygonsCount { get { return 0; } }
        public IEnumerable<ISolid> Solids { get { return Enumerable.Empty<ISolid>(); } }
        public int CountSolids { get { return 0; } }
        public int SolidsCount { get { return 0; } }
        public IEnumerable<IFace> Faces { get { return Enumerable.Empty<IFace>(); } }
        public int CountFaces { get { return 0; } }
        public int FacesCount { get { return 0; } }

        /// <summary> Adds the triangle and those of its vertices that the object does not hold yet. </summary>
        public void Add(ITriangle t)
        {
            // Triangles are not checked for duplicates, so adding the same triangle twice lists it
            // twice while its vertices are still stored once.
            _triangles.Add(t);
            for (int i = 0; i < 3; i++)
            {
                Add(t[i]);
            }
        }

        public IVertex Add(IVertex v)
        {
            // List.Contains uses Equals, which Vertex does not override, so this compares
            // references: two Vertex instances with equal coordinates are both kept, while a
            // shared instance is kept once. For example, the triangles (a,b,c) and (a,c,d) give
            // six references but four stored vertices.
            if (!_vertices.Contains(v))
            {
                _vertices.Add(v);
            }
            // Returns the argument whether or not it was new; when it was already present, it is
            // the same reference that is stored.
            return v;
        }

        public void Add(IPolygon p) { }
        public void Add(ISolid s) { }
        public void Add(IFace s) { }

        public void ClearGeometry()
        {
            // Only geometry is removed; ID, name, parent, material and the bounding box options
            // stay as they are.
            _triangles.Clear();
            _vertices.Clear();
        }

        public bool IsValid(ValidationContext context) { return true; }
    }

    public class Container : IContainer
    {
        private readonly List<IContainer> _containers = new List<IContainer>();
        private readonly List<IObject3D> _objects3D = new List<IObject3D>();

        public Container(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; private set; }
        public string Name { get; set; }
        public IContainerBase Parent { get; set; }
        public string Unit { get; set; }
        public bool IsComposite { get; set; }
        public IOOBB OptOBB { get; set; }
        public IOOBBxy OptOBBxy { get; set; }

        public IEnumerable<IContainer> Containers { get { return _containers; } }
        public IEnumerable<IObject3D> Objects3D { get { return _objects3D; } }
        public int Objects3DCount { get { return _objects3D.Count; } }
        public IEnumerable<IObject2D> Objects2D { get { return Enumerable.Empty<IObject2D>(); } }
        public int Objects2DCount { get { return 0; } }
        public IEnumerable<IGenericObject> GenericObjects { get { return Enumerable.Empty<IGenericObject>(); } }
        public int GenericObjectsCount { get { return 0; } }

        public void AddContainer(IContainer c)
        {
            // The child's Parent is overwritten before the child is listed; a container already
            // listed under another parent also stays in that parent's list.
            c.Parent = this;
            _containers.Add(c);
        }

        /// <summary>
        /// Removing leaves the child's Parent pointing at this container.
        /// </summary>
        public void RemoveContainer(IContainer c) { _containers.Remove(c); }

        public void AddObject3D(IObject3D obj)
        {
            obj.Parent = this;
            _objects3D.Add(obj);
        }

        /// <summary>
        /// Goes through AddObject3D, so the object's Parent is set just as when it is added
        /// directly.
        /// </summary>
        public void AddGeometryObject(IObject3D o) { AddObject3D(o); }
        /// <summary>
        /// Removing leaves obj.Parent set, so an Object3D taken out still reads its Unit and
        /// composite flag from this container.
        /// </summary>
        public void RemoveGeometryObject(IObject3D obj) { _objects3D.Remove(obj); }
        public void AddGeometryObject(IGenericObject o) { }
        public void AddGeometryObject(IObject2D o) { }
        public void RemoveGeometryObject(IGenericObject obj) { }
        public void RemoveGeometryObject(IObject2D obj) { }
        public void AddGenericObject(IGenericObject o) { }
        public void AddObject2D(IObject2D obj) { }

        public void RemoveAll()
        {
            _containers.Clear();
            _objects3D.Clear();
        }

        /// <summary>
        /// Counts only child containers and 3D objects; the 2D and generic collections are always
        /// empty here.
        /// </summary>
        public bool IsEmpty() { return _containers.Count == 0 && _objects3D.Count == 0; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    public class RootContainer : IRootContainer
    {
        private readonly List<IContainer> _containers = new List<IContainer>();

        public RootContainer(string id, string name)
        {
            ID = id;
            Name = name;
            // Clones the default rotation matrix and translation, so changing one root's arrays
            // leaves the shared defaults and other root containers untouched.
            MatrixRotation = (double[,])DefaultRootContainer.MATRIXROTATION.Clone();
            Translation = (double[])DefaultRootContainer.TRANSLATION.Clone();
        }

        public string ID { get; private set; }
        public string Name { get; set; }
        public IContainerBase Parent { get; set; }
        public double[,] MatrixRotation { get; set; }
        public double[] Translation { get; set; }
        public IEnumerable<IContainer> Containers { get { return _containers; } }
        public int ContainersCount { get { return _containers.Count; } }
        public int CountContainers() { return _containers.Count; }

        public void AddContainer(IContainer c)
        {
            c.Parent = this;
            _containers.Add(c);
        }

        public void RemoveContainer(IContainer c) { _containers.Remove(c); }
        public bool IsEmpty() { return _containers.Count == 0; }
        public bool IsValid(ValidationContext context) { return true; }
    }
}
