/*
 * Hand-built implementations of the library's model interfaces, for the tests to fill in and pass
 * to the writer, or to plug in as the model, project, reader and writer roles. Most entities
 * derive from Entity, which fixes the ID at construction and lets the name change. Child
 * collections live in private lists, exposed only as IEnumerable and grown through the Add
 * methods. Collections that a test never needs always come back empty, and their Add methods
 * change nothing. ModelReader and ModelWriter route the library's single-file helpers to the
 * example's PrintingReader and the library's CpiXmlWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Example;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Tests
{
    // Test-only caller classes for the jobs that need more than the example's entities.

    public abstract class Entity : ICpiObject
    {
        /// <summary>
        /// ID can only be set here because its setter is private; Name keeps a public setter and
        /// can be renamed later.
        /// </summary>
        protected Entity(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; private set; }
        public string Name { get; set; }
        /// <summary>
        /// Virtual, so a derived entity can add its own check; as it stands every entity passes
        /// validation for any context.
        /// </summary>
        public virtual bool IsValid(ValidationContext context) { return true; }
    }

    /// <summary>
    /// Sub types are kept in the order they were added, and duplicates are allowed.
    /// </summary>
    public class BsType : Entity, IBsType
    {
        private readonly List<IBsType> _subTypes = new List<IBsType>();

        public BsType(string id, string name, string type) : base(id, name) { Type = type; }

        public string Type { get; set; }
        public IEnumerable<IBsType> SubTypes { get { return _subTypes; } }
        public void AddSubType(IBsType type) { _subTypes.Add(type); }
    }

    /// <summary>
    /// Sets and children keep insertion order. Nothing in this class assigns Parent, so it stays
    /// null, and AddChild only appends to Children.
    /// </summary>
    public class BsItem : Entity, IBsItem
    {
        private readonly List<ISet> _sets = new List<ISet>();
        private readonly List<IBsItem> _children = new List<IBsItem>();

        public BsItem(string id, string name, IBsType type) : base(id, name) { Type = type; }

        public IBsType Type { get; set; }
        public IEnumerable<ISet> BsSets { get { return _sets; } }
        public IContainer Container { get; set; }
        /// <summary>
        /// The building-structure test sets this to "storey-1" and expects it back as the item's
        /// reference ID when the file is read.
        /// </summary>
        public string ContainerID { get; set; }
        public IBsItem Parent { get; private set; }
        public IEnumerable<IBsItem> Children { get { return _children; } }
        public void AddBsSet(ISet set) { _sets.Add(set); }
        /// <summary>
        /// List.Remove drops only the first matching set and does nothing if the set is absent.
        /// </summary>
        public void RemoveBsSet(ISet set) { _sets.Remove(set); }
        public void AddChild(IBsItem child) { _children.Add(child); }
    }

    /// <summary>
    /// ContentType starts as "object". Element IDs keep their order and may repeat. With no IDs
    /// passed, the set starts empty, and ElementList and UnusedElementIDs are always empty.
    /// </summary>
    public class ObjectSet : Entity, IObjectSet
    {
        private readonly List<string> _ids = new List<string>();

        public ObjectSet(string id, string name, params string[] elementIds) : base(id, name)
        {
            ContentType = "object";
            _ids.AddRange(elementIds);
        }

        public string ContentType { get; set; }
        public IEnumerable<string> ElementIDs { get { return _ids; } }
        public int ElementIDsCount { get { return _ids.Count; } }
        public IEnumerable<string> UnusedElementIDs { get { return Enumerable.Empty<string>(); } }
        public IEnumerable<ICpiObject> ElementList { get { return Enumerable.Empty<ICpiObject>(); } }
        public int ElementListCount { get { return 0; } }
        public void AddElementID(string id) { _ids.Add(id); }
        public void AddElementID(string id, bool unused) { _ids.Add(id); }
        /// <summary>
        /// Only the object's ID is stored, so the set never holds the object itself.
        /// </summary>
        public void AddElement(ICpiObject obj) { _ids.Add(obj.ID); }
    }

    /// <summary>
    /// Holds no factors or sub-groups: the counts are always 0 and the add and remove calls change
    /// nothing. A reader can still return it so that nested groups see it as their parent.
    /// </summary>
    public class PerfGroup : Entity, IPerformanceFactorGroup
    {
        public PerfGroup(string id, string name) : base(id, name) { }

        public string Description { get; set; }
        public IEnumerable<IPerformanceFactor> PerfFactors { get { return Enumerable.Empty<IPerformanceFactor>(); } }
        public IEnumerable<IPerformanceFactorGroup> PerfFactorGroups { get { return Enumerable.Empty<IPerformanceFactorGroup>(); } }
        public int CountOfPerfFactor() { return 0; }
        public int CountOfPerfFactorGroup() { return 0; }
        public void AddPerfFactor(IPerformanceFactor perfFactor) { }
        public void RemoveRerfFactor(IPerformanceFactor perfFactor) { }
        public void AddPerfFactorGroup(IPerformanceFactorGroup perfFactorGroup) { }
        public void RemoveRerfFactorGroup(IPerformanceFactorGroup perfFactorGroup) { }
    }

    public class MsgGrp : Entity, IMsgGrp
    {
        private readonly List<IMsgInfo> _infos = new List<IMsgInfo>();

        public MsgGrp(string id, string name, params IMsgInfo[] infos) : base(id, name) { _infos.AddRange(infos); }

        public string Description { get; set; }
        public IEnumerable<IMsgInfo> MsgInfos { get { return _infos; } }
        public void AddMsgInfo(IMsgInfo msgInfo) { _infos.Add(msgInfo); }
        public void RemoveInfo(IMsgInfo msgInfo) { _infos.Remove(msgInfo); }
        /// <summary>
        /// Returns the first info whose type and module both match, or null when none does, because
        /// null is the default for a reference type.
        /// </summary>
        public IMsgInfo FindMsgInfo(EMsgInfoType type, string module) { return _infos.FirstOrDefault(i => i.Type == type && i.Module == module); }
    }

    /// <summary> A message info with one text, whose message sets refer to the sets given. </summary>
    public class MsgInfo : IMsgInfo, IMsgTxt
    {
        /// <summary>
        /// Filled by the constructor with one MsgSet per set passed, in the same order.
        /// </summary>
        private readonly List<IMsgSet> _sets = new List<IMsgSet>();

        public MsgInfo(string text, params ISet[] sets)
        {
            Content = text;
            // Every info starts in the "checker" module; FindMsgInfo on MsgGrp matches against
            // this value.
            Module = "checker";
            // The cast lets the new MsgSet objects be added to a list of IMsgSet.
            _sets.AddRange(sets.Select(set => (IMsgSet)new MsgSet { RefSet = set }));
        }

        public string Content { get; set; }
        public string Module { get; set; }
        public EMsgInfoType Type { get; set; }
        public ILevel RefLevel { get; set; }
        public DateTime? TimeStamp { get; set; }
        /// <summary>
        /// The info serves as its own single text, so each call returns a new one-element array
        /// holding this object. AddMsgTxt and RemoveMsgTxt leave it unchanged.
        /// </summary>
        public IEnumerable<IMsgTxt> MsgTxts { get { return new IMsgTxt[] { this }; } }
        public IEnumerable<IMsgSet> MsgSets { get { return _sets; } }
        public void AddMsgTxt(IMsgTxt msgTxt) { }
        public void RemoveMsgTxt(IMsgTxt msgTxt) { }
        public void AddMsgSet(IMsgSet msgSet) { _sets.Add(msgSet); }
        public void RemoveMsgSet(IMsgSet msgSet) { _sets.Remove(msgSet); }
        public bool IsValid(ValidationContext context) { return true; }
    }

    public class MsgSet : IMsgSet
    {
        public ISet RefSet { get; set; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    /// <summary>
    /// Activities passed to the constructor are the top level of the schedule; an activity's own
    /// nested activities stay inside that activity.
    /// </summary>
    public class Schedule : Entity, ISchedule
    {
        private readonly List<IActivity> _activities = new List<IActivity>();

        public Schedule(string id, string name, params IActivity[] activities) : base(id, name) { _activities.AddRange(activities); }

        public string Ref { get; set; }
        public int? Duration { get; set; }
        public IEnumerable<IActivity> Activities { get { return _activities; } set { } }
        public string Desc { get; set; }
        public IDateTimeGroup StartDate { get; set; }
        public IDateTimeGroup EndDate { get; set; }
        public void AddActivity(IActivity atv) { _activities.Add(atv); }
    }

    public class Activity : Entity, IActivity
    {
        private readonly List<IActivity> _activities = new List<IActivity>();

        /// <summary>
        /// Nesting is built through the params array. For example, Activity("act-1", "Shell",
        /// Activity("act-2", ...)) gives a chain in which each level holds the next.
        /// </summary>
        public Activity(string id, string name, params IActivity[] activities) : base(id, name) { _activities.AddRange(activities); }

        public string WBS { get; set; }
        public int? Duration { get; set; }
        public string RefID { get; set; }
        public EVisualisationType VisType { get; set; }
        public IEnumerable<IActivity> Activities { get { return _activities; } }
        public IDateTimeGroup StartDate { get; set; }
        public IDateTimeGroup EndDate { get; set; }
        public void AddSubActivity(IActivity atv) { _activities.Add(atv); }
    }

    /// <summary> A contact list without contacts. </summary>
    public class ContactList : IContactList
    {
        /// <summary>
        /// Always empty, and AddContact and RemoveContacts change nothing, so CountContacts and
        /// ContactsCount are always 0.
        /// </summary>
        public IEnumerable<IContact> Contacts { get { return Enumerable.Empty<IContact>(); } }
        public void AddContact(IContact c) { }
        public void RemoveContacts(string objID) { }
        public int CountContacts() { return 0; }
        public int ContactsCount { get { return 0; } }
        public double Eps { get; set; }
        public string Unit { get; set; }
        public bool Sym { get; set; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    /// <summary> A 3D object of the example's kind that holds one polygon without a tessellation. </summary>
    public class PolygonObject : Object3D, IObject3D
    {
        public PolygonObject(string id, string name) : base(id, name) { }

        /// <summary>
        /// Because the class lists IObject3D again, the interface's Polygons maps to this hiding
        /// property. Code that holds an Object3D reference still sees the base member. Each call
        /// returns one new Polygon.
        /// </summary>
        public new IEnumerable<IPolygon> Polygons { get { return new IPolygon[] { new Polygon() }; } }
    }

    public class Polygon : IPolygon
    {
        public EPolylineType Type { get; set; }
        public int Length { get { return 0; } }
        /// <summary>
        /// Returns null, not an empty sequence: the polygon has no tessellation at all.
        /// </summary>
        public IEnumerable<ITriangle> Tessellation { get { return null; } }
        public IVertex Vertex(int index) { return null; }
        public int VertexCount { get { return 0; } }
        public List<IVertex> VerticesToList { get { return new List<IVertex>(); } }
        /// <summary>
        /// Each call builds a new empty list, so adding to it has no effect on the polygon.
        /// </summary>
        public IEnumerable<IVertex> Vertices { get { return VerticesToList; } }
        public Dictionary<IVertex, TextureCoordinates> TextureCoords { get; set; }
        public void AddTriangle(ITriangle t) { }
        public void AppendVertex(IVertex v) { }
    }

    public class Unit : IUnit
    {
        /// <summary>
        /// Only the name, base unit, conversion factor and dimension are set here; rounding and
        /// digit settings keep their defaults.
        /// </summary>
        public Unit(string name, string baseUnit, double convFactor, int dim)
        {
            Name = name;
            BaseUnit = baseUnit;
            ConvFactor = convFactor;
            Dim = dim;
        }

        public string BaseUnit { get; set; }
        public int Dim { get; set; }
        public double ConvFactor { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public ERoundMode RoundMode { get; set; }
        public EDigitsMode DigitsMode { get; set; }
        public byte Digits { get; set; }
        public string LinearBaseUnit { get; set; }
        public bool IsValid(ValidationContext context) { return true; }
    }

    /// <summary>
    /// Every lookup returns null, a default value or an empty sequence, and every register and
    /// modification call does nothing. Only the plain settings properties hold values, such as the
    /// application name and version that the single-file test reads back.
    /// </summary>
    public class Project : ICpiProject
    {
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public bool UseMergedModel { get; set; }
        public bool UseCpiPropertyModel { get; set; }
        public bool NotificationsEnabled { get; set; }
        /// <summary>
        /// Always null, whatever UseMergedModel is set to.
        /// </summary>
        public ICpiObjects MergedModel { get { return null; } }
        public bool DoRootContainerTransformation { get; set; }
        public bool LogToConsole { get; set; }
        public CpiXmlReaderBase.EGeometryOption GeometryOption { get; set; }
        public ProgressMonitor ProgressMonitor { get; set; }
        public bool KeepModelParts { get; set; }
        public void AddCpiObjects(string filename, ICpiObjects cpiobjects) { }
        public ICpiObject FindObject(string id) { return null; }
        public T FindObject<T>(string id) where T : ICpiObject { return default(T); }
        public IProperty FindProperty(string objID, string name) { return null; }
        public IEnumerable<IProperty> FindProperties(string objID) { return Enumerable.Empty<IProperty>(); }
        public ISet FindSet(string id) { return null; }
        public void RegisterCpiObject(ICpiObject obj) { }
        public void RegisterCpiProperty(IProperty prop) { }
        public void RegisterCpiSet(ISet set) { }
        public void UnRegisterCpiObject(ICpiObject obj) { }
        public void UnRegisterCpiProperty(IProperty prop) { }
        public void UnRegisterCpiSet(ISet set) { }
        public void StartModifications() { }
        public void EndModifications() { }
        public void SetUpCoreModels(string modelPath) { }
        public void AddCpiCoreModel(ICpiCoreModel coreModel) { }
    }

    public class Model : ICpiModel
    {
        public ICpiObjects Objects { get; set; }
        public ICpiProject Project { get; set; }
        public void SetUpCoreModels(string projectPath) { }
        /// <summary>
        /// Drops the objects only; Project stays assigned.
        /// </summary>
        public void Clear() { Objects = null; }
    }

    /// <summary> Reads a file with the example's reader, printing to Output. </summary>
    public class ModelReader : ICpiModelReader
    {
        /// <summary>
        /// Collects the output of every Read, Update and Append on this instance, because it is
        /// never cleared.
        /// </summary>
        public readonly StringWriter Output = new StringWriter();

        public string ProjectPath { get; set; }
        public string[] ProjectSubFolders { get; set; }
        public string CpiXmlFileName { get; set; }
        public IEnumerable<string> CpiXmlFileList { get; set; }
        /// <summary>
        /// A new empty set on every get, so adding to it has no effect.
        /// </summary>
        public HashSet<string> NewFiles { get { return new HashSet<string>(); } }
        public ICpiModel CpiModel { get; set; }
        public ModelFilter Filter { get; set; }

        /// <summary>
        /// The new Model has no Project, and Read reads Project.GeometryOption, so Project must be
        /// assigned before any read.
        /// </summary>
        public void ReInitialize() { CpiModel = new Model(); }
        public void Reset() { }
        /// <summary>
        /// Update and Append both read the whole file again through Read.
        /// </summary>
        public int Update() { return Read(); }
        public int Append() { return Read(); }
        public void Finish() { }

        public int Read()
        {
            // A new CpiObjects for each read, so objects from an earlier read never mix into this
            // one.
            var reader = new PrintingReader(Output) { Filter = Filter, CPIObjects = new CpiObjects() };
            // The geometry option comes from the project, so Read needs CpiModel and its Project
            // to be set.
            reader.GeometryOption = CpiModel.Project.GeometryOption;
            reader.ReadCpiFile(CpiXmlFileName);
            // Replaces the model's objects with what this read produced. The return value is
            // always 0.
            CpiModel.Objects = reader.CPIObjects;
            return 0;
        }
    }

    /// <summary> Writes the model's objects with the library's writer. </summary>
    public class ModelWriter : ICpiModelWriter
    {
        public string CpiXmlFileName { get; set; }
        public ICpiModel CpiModel { get; set; }
        public bool DoIDMapping { get; set; }
        public ModelFilter Filter { get; set; }

        /// <summary>
        /// Mapping starts on after each reinitialization, whatever it was set to before.
        /// </summary>
        public void ReInitialize() { CpiModel = new Model(); DoIDMapping = true; }
        public void Reset() { }

        public int Write()
        {
            // The filter is handed on as is, and null is passed through unchanged.
            new CpiXmlWriter { DoIDMapping = DoIDMapping, Filter = Filter }.WriteCpiFile(CpiModel.Objects, CpiXmlFileName, false);
            return 0;
        }
    }
}
