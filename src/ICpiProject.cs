/*
 * Declares the numeric enums and model interfaces that describe a CPI project's activities,
 * currencies, bitfrontsystem items and types, camera, categories, clash data, clipping planes,
 * colors, contacts and containers. Most interfaces extend ICpiObject, which supplies ID, Name and
 * IsValid; the few that don't extend it declare their own IsValid(ValidationContext). Child
 * collections are exposed read-only as IEnumerable and change only through paired Add/Remove
 * methods. Clash data nests from report to runs and groups to single clashes, and containers nest
 * through IContainerBase.Parent and Containers.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Byte-backed with explicit values 0 to 3, so a stored number keeps its meaning only while
    /// these assignments stay unchanged.
    /// </summary>
    public enum CalculationState : byte
    {
        Pending = 0,
        InProcess = 1,
        Done = 2,
        Failed = 3,
    }

    /// <summary>
    /// The values jump from 2 to 4, so a stored value of 3 is not a named member and Enum.IsDefined
    /// returns false for it.
    /// </summary>
    public enum EClashState : byte
    {
        New = 0,
        Unsolved = 1,
        Solved = 2,
        Reopened = 4,
    }

    public enum EDigitsMode
    {
        DECIMAL = 0,
        SIGNIFICANT = 1,
        INTEGER = 2,
    }

    public enum EFaceShape
    {
        Unknown = 0,
        Planar = 1,
        Curved = 2,
    }

    /// <summary>
    /// The numbers do not follow severity, since Debug is 5, so a numeric test such as "at least
    /// Error" also matches Debug.
    /// </summary>
    public enum EMsgInfoType
    {
        Info = 0,
        Warning = 1,
        Summary = 2,
        Error = 3,
        Fatal = 4,
        Debug = 5,
    }

    public enum EMultiSelection
    {
        Visible = 0,
        Xray = 1,
    }

    public enum EPerformance
    {
        CadWorkstation = 0,
        Desktop = 1,
        Laptop = 2,
        LowBandwidth = 3,
        MediumBandwidth = 4,
        Terminalserver = 5,
        WAN = 6,
    }

    public enum ERoundMode
    {
        UP = 0,
        DOWN = 1,
        NEAR = 2,
    }

    /// <summary>
    /// Byte-backed, with Unknown as the zero default that a new field or a cast of 0 yields.
    /// </summary>
    public enum EPolylineType : byte
    {
        Unknown = 0,
        Chain = 1,
        Polygon = 2,
    }

    public enum ERenderMode
    {
        Flat = 0,
        Gouraud = 1,
        Hiddenline = 2,
        Wireframe = 3,
    }

    public enum EReviewState : byte
    {
        Default = 0,
        Reviewed = 1,
    }

    public enum ETransparency
    {
        Fast = 0,
        Fine = 1,
        Off = 2,
    }

    public enum EVisualisationType
    {
        Construct = 0,
        Demolish = 1,
        Temporary = 2,
    }

    public enum EWorkingSpaceType
    {
        OptOBB = 0,
        Outline = 1,
    }

    /// <summary>
    /// No values are given, so declaration order numbers them: TooLong 0, NotNull 1, OutOfRange 2.
    /// </summary>
    public enum ErrorType { TooLong, NotNull, OutOfRange }  

    public interface IAct2Qto
    {
        string ActID { get; set; }
        string VtID { get; set; }
        IEnumerable<ISetRef> SetRefs { get; }
        void AddSetRef(ISetRef setRef);
        void RemoveSetRef(ISetRef setRef);
        int CountOfSetRef();
        bool IsValid(ValidationContext context);
    }

    //=======================================================================
    [ModelInterfaces(true)]
    public interface IActivity: ICpiObject
    {
        string WBS { get; set; }
        /// <summary>
        /// Nullable, so an activity can have no duration at all, which is distinct from a duration
        /// of 0.
        /// </summary>
        int? Duration { get; set; }
        string RefID { get; set; }
        EVisualisationType VisType { get; set; }
        /// <summary>
        /// Sub-activities nest through this sequence and AddSubActivity; the interface offers no
        /// matching remove.
        /// </summary>
        IEnumerable<IActivity> Activities { get; }
        IDateTimeGroup StartDate { get; set; }
        IDateTimeGroup EndDate { get; set; }
        void AddSubActivity(IActivity atv);
    }
    public interface IBaseCurrency
    {
        string Desc { get; set; }
        /// <summary>
        /// A byte, so at most 255 fraction digits can be stored, and null means no value is set.
        /// </summary>
        byte? FracDigits { get; set; }
        string Name { get; set; }
        int? IsoCode { get; set; }
        bool IsValid(ValidationContext context);
    }

    //=======================================================================

    [ModelInterfaces(true)]
    public interface IBsItem : ICpiObject
    {
        IBsType Type { get; set; }
        IEnumerable<ISet> BsSets { get;}
        /// <summary>
        /// The container is exposed both as an object and as the ID string on the next line.
        /// </summary>
        IContainer Container { get; set; }
        string ContainerID { get; set; }
        void AddBsSet(ISet set);
        void RemoveBsSet(ISet set);
        void AddChild(IBsItem child);
        /// <summary>
        /// Children grow only through AddChild; Parent is read-only here.
        /// </summary>
        IEnumerable<IBsItem> Children { get; }
        IBsItem Parent { get; }
    }
		
    public interface IBsSet
    {
        ISet Set { get; set; }
    }

    [ModelInterfaces(true)]
    public interface IBsType : ICpiObject
    {
        string Type { get; set; }
        IEnumerable<IBsType> SubTypes { get; }

        void AddSubType(IBsType type);
    }

    public interface ICamera
    {
        bool IsValid(ValidationContext context);
        IVector3D Eye { get; set; }
        IVector3D LookAt  { get; set; }
        IVector3D Up  { get; set; }
        double NearPlane { get; set; }
        /// <summary>
        /// Only the far plane is nullable, so a camera can lack a far plane but always has a
        /// near-plane value.
        /// </summary>
        double? FarPlane { get; set; }
        double AspectRatio { get; set; }
        string ProjType { get; set; }
        double AngleType { get; set; }
        double ViewAngle { get; set; }
    }

    [ModelInterfaces(true)]
    public interface ICategory : ICpiObject
    {
        string RNoPart { get; set; }
        IEnumerable<ICategory> Categories { get; }
        IEnumerable<IPosition> Positions { get; }
        void AddCategory(ICategory category);
        void RemoveCategory(ICategory category);
        int CountOfCategory();
        void AddPosition(IPosition position);
        void RemovePosition(IPosition position);
        int CountOfPosition();
    }
    //=======================================================================

    [ModelInterfaces(true)]
    public interface IClash : ICpiObject
    {
        string Key { get; set; }
        /// <summary>
        /// Each side of a clash is exposed both as an object and as an ID string, for left and for
        /// right.
        /// </summary>
        ICpiObject LeftObject { get; set; }
        string IDLeft { get; set; }
        ICpiObject RightObject { get; set; }
        string IDRight { get; set; }
        EClashState ClashState { get; set; }
        /// <summary>
        /// Null means no detection time is recorded.
        /// </summary>
        DateTime? Detected { get; set; }
        IEnumerable<IVertex> Vertices { get; }
        IEnumerable<ILine> Lines { get; }
        void AddLine(ILine line);
        void RemoveLine(ILine line);
        void AddVertex(IVertex vertex);
        void RemoveVertex(IVertex vertex);
    }

    //=======================================================================

    [ModelInterfaces(true)]
    public interface IClashGroup : ICpiObject
    {
        string Key { get; set; }
        int Priority { get; set; }
        /// <summary>
        /// The set has no setter; its reference ID is read and written through SetRefID and
        /// GetRefID.
        /// </summary>
        ISet Set { get; }
        void SetRefID(string id);
        string GetRefID();
        EReviewState ReviewState { get; set; }
        IEnumerable<INote> Notes { get; }
        void AddNote(INote note);
        void RemoveNote(INote note);
        IEnumerable<IPixmap> Pixmaps { get; }
        void AddPixmap(IPixmap pixmap);
        void RemovePixmap(IPixmap pixmap);
        /// <summary>
        /// Clashes can be added or removed either by ID or by object.
        /// </summary>
        void AddClashID(string id);
        void AddClash(IClash clash);
        void RemoveClashID(string id);
        void RemoveClash(IClash clash);
    }

    //=======================================================================

    [ModelInterfaces(true)]
    public interface IClashReport : ICpiObject
    {
        IEnumerable<IClashRun> ClashRuns { get; }
        void AddRun(IClashRun run);
        void RemoveRun(IClashRun run);
        IEnumerable<IClashGroup> ClashGroups { get; }
        void AddClashGroup(IClashGroup group);
        void RemoveClashGroup(IClashGroup group);
    }

    //=======================================================================

    [ModelInterfaces(true)]
    public interface IClashRun : ICpiObject
    {
        IEpsValue EpsValue { get; set; }
        DateTime? CalcDate { get; set; }
        string CreatedBy { get; set; }
        IEnumerable<IClash> Clashes { get; }
        void AddClash(IClash clash);
        void RemoveClash(IClash clash);
        IClashStack Stack { get; set; }
        /// <summary>
        /// Uses the byte-backed CalculationState, whose zero value is Pending.
        /// </summary>
        CalculationState CalculationState { get; set; }
    }

    //=======================================================================

    [ModelInterfaces(false)]
    public interface IClashStack
    {
        /// <summary>
        /// Sets and plain ID strings are kept as separate left and right sequences, each with its
        /// own add and remove pair.
        /// </summary>
        IEnumerable<ISet> RightSets { get; }
        IEnumerable<ISet> LeftSets { get; }
        void AddRightSet(ISet set);
        void RemoveRightSet(ISet set);
        void AddLeftSet(ISet set);
        void RemoveLeftSet(ISet set);
        IEnumerable<string> RightIDs { get; }
        void AddRightID(string idRight);
        void RemoveRightID(string idRight);
        IEnumerable<string> LeftIDs { get; }
        void AddLeftID(string leftId);
        void RemoveLeftID(string leftId);
    }

    //=======================================================================
    public interface IClpPlane
    {
        double D { get; set; }
        bool IsValid(ValidationContext context);
        IVector3D N { get; set; }
        bool Off { get; set; }
    }

    public interface IColor
    {
        /// <summary>
        /// R, G and B are bytes, limited to 0 to 255, while A is a float.
        /// </summary>
        byte R { get; set; }
        byte G { get; set; }
        byte B { get; set; }
        float A { get; set; }
        bool IsValid(ValidationContext context);
    }

    [ModelInterfaces(false)]
    public interface IContact : IObjPair
    {
        bool IsValid(ValidationContext context);
    }

    [ModelInterfaces(true)]
    public interface IContactList
    {
        IEnumerable<IContact> Contacts { get; }
        void AddContact(IContact c);
        /// <summary>
        /// Kept for older callers; ContactsCount gives the same count as a property.
        /// </summary>
        [Obsolete("This method is obsolete; Use property ContactsCount instead!!")]
        int CountContacts();
        int ContactsCount { get; }

        /// <summary>
        /// Gets or sets the maximal epsilon value.
        /// </summary>
        /// <value>The max epsilon value.</value>
        double Eps { get; set; }
        /// <summary>
        /// Die Längeneinheit.
        /// </summary>
        /// <value>The unit to which the epsilon value (max distance) belongs</value>
        string Unit { get; set; }
        /// <summary>
        /// Kontakt vorhanden auch im Uhrzeigersinn?
        /// </summary>
        bool Sym { get; set; }

        /// <summary>
        /// Is valid
        /// </summary>
        /// <param name="context">Müssen nicht null sein!</param>
        bool IsValid(ValidationContext context);

        /// <summary>
        /// Takes an object ID string rather than an IContact, unlike AddContact.
        /// </summary>
        void RemoveContacts(string objID);
    }

    [ModelInterfaces(true)]
    public interface IContainer : IContainerBase, ICpiObject
    {
        /// <summary>
        /// Overloads are resolved by the argument's compile-time type, so the caller's variable
        /// must be typed as IGenericObject, IObject2D or IObject3D to pick one.
        /// </summary>
        void AddGeometryObject(IGenericObject o);
        void AddGeometryObject(IObject2D o);
        void AddGeometryObject(IObject3D o);
        void RemoveGeometryObject(IGenericObject obj);
        void RemoveGeometryObject(IObject2D obj);
        void RemoveGeometryObject(IObject3D obj);

        IEnumerable<IGenericObject> GenericObjects { get; }
        /// <summary>
        /// Each geometry kind is kept in its own sequence with its own count and add method.
        /// </summary>
        int GenericObjectsCount { get; }
        void AddGenericObject(IGenericObject o);

        IEnumerable<IObject2D> Objects2D { get; }
        int Objects2DCount { get; }
        void AddObject2D(IObject2D obj);

        IEnumerable<IObject3D> Objects3D { get; }
        int Objects3DCount { get; }
        void AddObject3D(IObject3D obj);

        string Unit { get; set; }
        bool IsComposite { get; set; }
        /// <summary>
        /// Declared alongside the per-object remove overloads above.
        /// </summary>
        void RemoveAll();
        IOOBB OptOBB { get; set; }

        /// <summary>
        /// The xy variant is a separate property from OptOBB, and each one is set independently.
        /// </summary>
        IOOBBxy OptOBBxy { get; set; }
    }

    [ModelInterfaces(true)]
    public interface IContainerBase : ICpiObject
    {
        /// <summary>
        /// Settable, so nesting is built by setting Parent on a child and adding it to its parent's
        /// Containers.
        /// </summary>
        IContainerBase Parent { get; set; }
        IEnumerable<IContainer> Containers { get; }
        void AddContainer(IContainer c);
        void RemoveContainer(IContainer c);
        /// <summary>
        /// Declared on the base, so both root and nested containers answer it.
        /// </summary>
        bool IsEmpty();
    }
}
