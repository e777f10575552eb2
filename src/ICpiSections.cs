using System;
using System.Xml;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Xml;
using System.Linq;
using CALBETO.Visual.Components.Localization;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
    #region interface CpiProperty

    /// <summary>
    /// The delegate to pass encrypted/encoded content for upgrading.
    /// </summary>
    public interface IContentUpgrade
    {
        /// <summary>
        /// Called while reading, with the property, the section it belongs to and the active
        /// reader, so encoded content can be converted in place.
        /// </summary>
        void Upgrade(CpiPropertyProperties property, ICpiSection parentSection, CALBETO.Visual.Components.CPI.Xml.CpiXmlReaderBase reader);
    }
    #endregion

    /// <summary>
    /// Schedules are added here but the interface offers no way to remove them.
    /// </summary>
    public interface ICpiActivitySection : ICpiSection, ICpiBaseSection
    {
        void AddTimeschedule(ISchedule ts);
        IEnumerable<ISchedule> Schedules { get; }
    }

    ///<summary>
    /// CpiSection is the base interface of all CPI sections.
    /// </summary>
    public interface ICpiBaseSection
    {
        /// <summary>
        /// the version of Property Section. (CPI only used the field in CpiPropertySection)
        /// <value>the version which is actually used</value>
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// True only when the section holds no data that needs to be written.
        /// </summary>
        bool IsEmpty();


        /// <summary>
        /// Checks whether the all data contained is valid.
        /// 
        /// </summary>
        bool IsValid(ValidationContext context);
    }

    /// <summary>
    /// Contract implemented by CpiBsSection; BsItems holds only top-level items, with children
    /// reached through each item.
    /// </summary>
    public interface ICpiBsSection : ICpiSection, ICpiBaseSection
    {
        IEnumerable<IBsType> BsTypes { get; }
        void AddBsType(IBsType bsType);
        void AddBsItem(IBsItem bsItem);
        void RemoveBsItem(IBsItem bsItem);
        IEnumerable<IBsItem> BsItems { get; }
        int BsItemsCount { get; }
        void Clear();
    }

     /// <summary>
     /// Reports can be removed again, unlike schedules in the activity section.
     /// </summary>
     [ModelInterfaces(true)]
    public interface ICpiClashSection : ICpiSection, ICpiBaseSection
    {
        void AddClashReport(IClashReport report);
        void RemoveClashReport(IClashReport report);
        IEnumerable<IClashReport> ClashReports { get; }
    }

    /// <summary>
    /// Represents the CPI Context.
    /// Existing parameters are mostly copied from the corresponding CPI context parameters.
    /// </summary>
    [ModelInterfaces(Persistence=true)]
    public interface ICpiContext
    {
        /// <summary>
        /// Name of the originating application.
        /// </summary>
        string ApplicationName { get; set; }

        /// <summary>
        /// Version of the application.
        /// </summary>
        string ApplicationVersion { get; set; }

        /// <summary>
        /// The CPI file name.
        /// </summary>
        string CpiFileName { get; }

        /// <summary>
        /// The CPI file name and path.
        /// </summary>
        string CpiFileNameAndPath { get; set; }

        /// <summary>
        /// Orginal file name (Geom-File)
        /// </summary>
        string OriginFileName { get; set; }

        /// <summary>
        /// Project ID
        /// </summary>
        string ProjectID { get; set; }

        /// <summary>
        /// The source application.
        /// </summary>
        string SourceApp { get; set; }

        /// <summary>
        /// Original File Format.
        /// </summary>
        string SourceFormat { get; set; }

        /// <summary>
        /// Kept for interface compatibility only; the property is no longer used.
        /// </summary>
        [Obsolete("This property is not used anymore.")]
        string SubFolder { get; set; }

        /// <summary>
        /// Read-only values set once through Init from the context properties.
        /// </summary>
        string CPIVersion { get; }
        void Init(CpiContextProperties prop);
        string CreatedBy { get;  }
        string CreatedTime { get;}
        string ChangedBy { get;  }
    }

    public interface ICpiCoreModel
    {
        /// <summary>
        /// Core models hook into a project once it has been set up.
        /// </summary>
        void SetUpCoreModels(ICpiProject project);
    }

    public interface ICpiCurrencySection : ICpiSection, ICpiBaseSection
    {
        void AddCurrency(ICurrency currency);
        void RemoveCurrency(ICurrency currency);
        /// <summary>
        /// The base currency is held separately from the currency list.
        /// </summary>
        IBaseCurrency BaseCurrency { get; set; }
        IEnumerable<ICurrency> CurrList { get; }
    }

    public interface ICpiFitSection:ICpiSection, ICpiBaseSection
    {
        IItem Item { get; set; }
        IEnumerable<IItemData> Qto { get; }
        /// <summary>
        /// Count of the Qto item data; matches the number of entries enumerated by Qto.
        /// </summary>
        int QtoCount { get; }
        IEnumerable<IQtoInstance> QtoInstances { get; }
        void AddQto(IItemData itemData);
        void RemoveQto(IItemData itemData);
        void AddQtoInstance(IQtoInstance instance);
        void RemoveQtoInstance(IQtoInstance instance);
        /// <summary>
        /// Lookup of item data by its reference ID and of a Qto instance by its own ID; callers
        /// should expect null when nothing matches.
        /// </summary>
        IItemData FindQtoByRefId(string refId);
        IQtoInstance FindQtoInstance(string id);
    }
    /// <summary>
    /// Geometry data provide base class for Geometry data (Triangle, Solid, Polygon, Face
    /// </summary>
    public interface ICpiGeometryData
    {
        /// <summary>
        /// Unit of measure
        /// </summary>
        string UnitOfMeasure { get; set; }
        /// <summary>
        /// Compressed XML Data
        /// </summary>
        bool IsCompressed { get; set; }
        /// <summary>
        /// XML data (Original, decompressed size)
        /// </summary>
        int XMLDataOriginSize { set; get; }
        /// <summary>
        /// XML data is Negative
        /// </summary>
        bool IsNegative { set; get; }

        /// <summary>
        /// Getter/Setter XML data
        /// </summary>
        Byte[] XMLData { get; set; }
    }

    /// <summary>
    /// StartWritingIndexedCpi must come before any WriteToDataFile call and FinishWritingIndexedCpi
    /// after the last, each with the same file name.
    /// </summary>
    public interface ICpiIndexedSerializer
    {
        void StartWritingIndexedCpi(string cpixmlFile);
        void FinishWritingIndexedCpi(string cpixmlFile);
        void WriteToDataFile(ICpiPropertySection propertySection);
        void WriteToDataFile(ICpiObjectSection objectSection);
    }

    public interface ICpiLoggingSection : ICpiSection, ICpiBaseSection
    {
        /// <summary>
        /// Adds a message group to this logging section.
        /// </summary>
        /// <param name="msgGrp">The message group to add.</param>
        void AddMsgGrp(IMsgGrp msgGrp);

        /// <summary>
        /// Can be used to remove a message group from this logging section.
        /// </summary>
        void RemoveMsgGrp(IMsgGrp msgGrp);

        /// <summary>
        /// Find the message group with the given Id.
        /// </summary>
        /// <param name="msgGrpId">The id of the message group to find.</param>
        IMsgGrp FindMsgGrp(string msgGrpId);

        /// <summary>
        /// Gets all message groups.
        /// </summary>
        IEnumerable<IMsgGrp> MsgGrps { get; }

        /// <summary>
        /// Gets or sets the level definitions.
        /// </summary>
        ILevelDef LevelDefinition { get; set; }
        /// <summary>
        /// Lookup by ID in the same way as FindMsgGrp.
        /// </summary>
        IMsgGrp FindMessageGroup(string id);
    }

    public interface ICpiMaterialSection : ICpiBaseSection
    {
        /// <summary>
        /// to add material into CpiMaterialSection
        /// </summary>
        void AddMaterial(IMaterial material);
        /// <summary>
        /// Materials are keyed by a string; FindMaterial looks one up by that key.
        /// </summary>
        void RemoveMaterial(IMaterial material);
        IMaterial FindMaterial(string key);
        Dictionary<string,IMaterial> MaterialSet { get; }
        /// <summary>
        /// Moves all materials into the destination section; this section is left without them.
        /// </summary>
        void ShiftTo(ICpiMaterialSection destSection);
    }

    public interface ICpiModel
    {
        /// <summary>
        /// Sets up the core models (models).
        /// </summary>
        /// <param name="projectPath">The path for the project where the core models has to be tested.</param>
        void SetUpCoreModels(string projectPath);
        /// <summary>
        /// Gets/sets the CpiObjects.
        /// </summary>
        /// <value>The objects.</value>
        ICpiObjects Objects { get; set; }

        /// <summary>
        /// Gets/Sets the project.
        /// </summary>
        ICpiProject Project { get; set; }
        /// <summary>
        /// Empties the model contents.
        /// </summary>
        void Clear();
    }


    /// <summary>
    /// Implement via Factory Method
    /// </summary>
    public interface ICpiModelFactory
    {
        /// <summary>
        /// One creation method per model type, so readers and core models build objects without
        /// knowing the concrete classes; objects with an ID receive it here because ICpiObject.ID
        /// has no setter.
        /// </summary>
        IProperty CreatePropertyInstance();
        IMaterial CreateMaterialInstance(string id, string name);
        IRootContainer CreateRootContainerInstance(string id, string name);
        IContainer CreateContainerInstance(string id, string name);
        IObject2D CreateObject2DInstance(string id, string name, string unit);
        IObject3D CreateObject3DInstance(string id, string name, string unit);
        IGenericObject CreateGenericObjectInstance(string id, string name);
        ICpiGeometryData CreateGeometryDataInstance();
        IVertex CreateVertexInstance();
        ILine CreateLineInstance();
        ITriangle CreateTriangleInstance();
        IPolygon CreatePolygonInstance();
        IFace CreateFaceInstance();
        ISolid CreateSolidInstance();
        IOOBBxy CreateOOBBxyInstance();
        IOOBB CreateOOBBInstance();
        IPixmap CreatePixmapInstance();
        IObjectSet CreateObjectSetInstance(string id, string name);
        ISmartSet CreateSmartSetInstance(string id, string name);
        IContact CreateContactInstance();
        IContactList CreateContactListInstance();
        IIntersection CreateIntersectionInstance();
        IIntersectionList CreateIntersectionListInstance();
        IHRef CreateHRefInstance(string id);
        IHRefRel CreateHRefRelInstance();
        IWbs CreateWbsInstance(string id, string name);
        ICategory CreateCategoryInstance(string id, string name);
        IPosition CreatePositionInstance(string id, string name);
        IPerformanceFactor CreatePerformanceFactorInstance(string id, string name);
        IPerformanceFactorGroup CreatePerformanceFactorGroupInstance(string id, string name);
        IEffort CreateEffortInstance();
        ICrewSize CreateCrewSizeInstance();
        IActivity CreateActivityInstance(string id, string name, string wbs);
        ISchedule CreateScheduleInstance(string id, string name);
        IDateTimeGroup CreateDateTimeGroupInstance();
        IBaseCurrency CreateBaseCurrencyInstance();
        ICurrency CreateCurrencyInstance();
        IUnit CreateUnitInstance();
        IAct2Qto CreateAct2QtoInstance();
        ISetRef CreateSetRefInstance();
        IClashReport CreateClashReportInstance(string id, string name);
        IClashRun CreateClashRunInstance(string id, string name);
        IClashStack CreateClashStackInstance();
        IClash CreateClashInstance(string id, string name);
        IClashGroup CreateClashGroupInstance(string id, string name);
        INote CreateNoteInstance();
        IEpsValue CreateEpsValueInstance();
        IView CreateViewInstance(string id, string name);
        IViewContainer CreateViewContainerInstance(string id, string name);
        IVisualisationType CreateVisualisationTypeInstance();
        IVisualisationState CreateVisualisationStateInstance();
        IVisualisationOptions CreateVisualisationOptionsInstance();
        IWindowColor CreateWindowColorInstance();
        ILight CreateLightInstance();
        IColor CreateColorInstance();
        ICamera CreateCameraInstance();
        ISpot CreateSpotInstance();
        IPositional CreatePositionalInstance();
        IDirectional CreateDirectionalInstance();
        IClpPlane CreateClpPlaneInstance();
        IItem CreateQtoItemInstance(string id, string name);
        IItemData CreateQtoItemDataInstance();
        IQtoInstance CreateQtoInstanceInstance(string id, string name);
        IResult CreateResultInstance();
        IFormula CreateFormulaInstance();
        IMsgGrp CreateMsgGrpInstance(string id, string name);
        ILevel CreateMsgLevelInstance(string id, string name);
        ILevelDef CreateMsgLevelDefInstance();
        IMsgInfo CreateMsgInfoInstance();
        IMsgSet CreateMsgSetInstance();
        IMsgTxt CreateMsgTxtInstance();
        IBsType CreateBsTypeInstance(string id, string name);
        IBsItem CreateBsItemInstance(string id, string name);
    }

    public interface ICpiModelReader
    {
        /// <summary>
        /// Gets or sets the project path.
        /// </summary>
        /// <value>The project path.</value>
        string ProjectPath { get; set; }
        /// <summary>
        /// Gets or sets the project sub folders.
        /// </summary>
        /// <value>The project sub folders.</value>
        string[] ProjectSubFolders { get; set; }
        /// <summary>
        /// Gets or sets the name of the CPI xml file.
        /// </summary>
        /// <value>The name of the CPI xml file.</value>
        string CpiXmlFileName { get; set; }
        /// <summary>
        /// Several files can be read in one run, as an alternative to the single CpiXmlFileName.
        /// </summary>
        IEnumerable<string> CpiXmlFileList { get; set; }

        /// <summary>
        /// Collects the names of files that are newly added.
        /// </summary>
        HashSet<string> NewFiles { get; }

        /// <summary>
        /// Gets or sets the CPI model.
        /// </summary>
        /// <value>The CPI model.</value>
        ICpiModel CpiModel { get; set; }
        /// <summary>
        /// Limits which parts of the model are read; the writer has the same kind of filter.
        /// </summary>
        ModelFilter Filter { get; set; }

        /// <summary>
        /// ReInitialize and Reset prepare the reader for another run.
        /// </summary>
        void ReInitialize();
        void Reset();
        /// <summary>
        /// Reads a cpi file.
        /// </summary>
        /// <returns>The Status with information of the read process</returns>
        int Read();
        /// <summary>
        /// Update refreshes an already loaded model and Append adds to it; both return a status
        /// code like Read.
        /// </summary>
        int Update();
        int Append();
        /// <summary>
        /// Call after reading to end the read process.
        /// </summary>
        void Finish();
    }

    public interface ICpiModelWriter
    {
        /// <summary>
        /// Writer counterpart of the reader's ReInitialize and Reset.
        /// </summary>
        void ReInitialize();
	    void Reset();
        
        /// <summary>
        /// Gets or sets the name of the CPI xml file.
        /// </summary>
        /// <value>The name of the CPI xml file.</value>
        string CpiXmlFileName { get; set; }
        /// <summary>
        /// Gets or sets the CPI model.
        /// </summary>
        /// <value>The CPI model.</value>
        ICpiModel CpiModel { get; set; }
        /// <summary>
        /// When set, object IDs are mapped while writing.
        /// </summary>
        bool DoIDMapping { get; set; }
        /// <summary>
        /// Limits which parts of the model are written.
        /// </summary>
        ModelFilter Filter { get; set; }

        /// <summary>
        /// Writes the cpi file.
        /// </summary>
        /// <returns>The Status with information of the write process</returns>
        int Write();
    }
    #region interface ICpiObject

    /// <summary>
    /// ICpiObject is th base interface of all CpiObjects.
    /// It provides the ID and the Name of CpiObject.
    /// Note: The Id of the CpiObject never change after it is created once. 
    /// </summary>
    public interface ICpiObject
    {
        /// <summary>
        /// The Id of the CpiObject.
        /// This Id should be unique in one project.
        /// After the CpiObject is created, the Id of CpiObject can no longer be changed.
        /// </summary>
        /// <value>The ID</value>
        string ID { get; }

        /// <summary>
        /// The name of the object.
        /// </summary>
        /// <value>The name should not contain a :\/, *?"' &lt;&gt; | 
        /// Cannot be <see langword="null"/>
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Checks whether this object consists of valid entries.
        /// </summary>
        /// <param name="context">Müssen nicht null sein!</param>
        bool IsValid(ValidationContext context);
    }
    #endregion interface ICpiObject
    /// <summary>
    /// The dictionary getters build a map from object ID to object; composites are included only on
    /// request.
    /// </summary>
    public interface ICpiObjectSection : ICpiSection, ICpiBaseSection
    {
        void AddRootContainer(IRootContainer rootContainer);
        IEnumerable<IRootContainer> RootContainers { get; }
        int RootContainersCount { get; }
        int CountContainers();
        int CountObjects();
        List<IGeometryObject> GetGeometryObjects();
        Dictionary<string, IGeometryObject> GetGeometryObjectsWithIds();
        /// <summary>
        /// withComposites controls whether composite containers appear alongside plain geometry
        /// objects.
        /// </summary>
        System.Collections.Generic.Dictionary<string, ICpiObject> GetGeometryObjectsWithIds(bool withComposites);
        System.Collections.Generic.Dictionary<string, ICpiObject> GetObjectsWithIds();
        /// <summary>
        /// hasAll true requires every listed ID to be present, false requires at least one.
        /// </summary>
        bool HasGeometryObjects(IEnumerable<string> objectIds, bool withComposites, bool hasAll);
        List<IContainer> GetContainers();
        /// <summary>
        /// Fills the given map with the containers, keyed by ID.
        /// </summary>
        void GetContainers(Dictionary<string, IContainer> map);
        bool ContainsGeometry();
        string Unit { get; set; }
    }
    /// <summary>
    /// One loaded CPI model: every section of a file plus its context.
    /// </summary>
    public interface ICpiObjects
    {
        ICpiActivitySection ActivitySection { get; }
        /// <summary>
        /// The only section here with a setter, so the BS section can be replaced as a whole.
        /// </summary>
        ICpiBsSection BsSection { get; set; }
        ICpiWorkingSpaceSection WorkingSpaceSection { get; }
        ICpiClashSection ClashSection { get; }
        ICpiContext Context { get; }
        ICpiCurrencySection CurrencySection { get; }
        ICpiFitSection FitSection { get; }
        ICpiObjectSection ObjectSection { get; }
        ICpiTopologySection TopologySection { get; }
        ICpiUnitSection UnitSection { get; }
        ICpiVisualisationSection VisualisationSection { get; }
        ICpiLoggingSection LoggingSection { get; }
        ICpiWbsSection WbsSection { get; }
        ICpiSim4DSection Sim4DSection { get; }
        ICpiPerformanceFactorSection PerformanceFactorSection { get; }

        /// <summary>
        /// Reports whether the object data part holds no content.
        /// </summary>
        bool ObjectDataSectionIsEmpty();
        /// <summary>
        /// Checks whether the all data contained is valid.
        /// 
        /// </summary>
        bool IsValid(ValidationContext context);
    }


    public interface ICpiPerformanceFactorSection : ICpiSection, ICpiBaseSection
    {
        IEnumerable<IPerformanceFactor> PerfFactors { get; }
        IEnumerable<IPerformanceFactorGroup> PerfFactorGroups { get; }

        void AddPerfFactor(IPerformanceFactor perfFactor);
        /// <summary>
        /// Method names are spelled this way in the contract and must be kept so for implementers.
        /// </summary>
        void RemoveRerfFactor(IPerformanceFactor perfFactor);
        void AddPerfFactorGroup(IPerformanceFactorGroup perfFactorGroup);
        void RemoveRerfFactorGroup(IPerformanceFactorGroup perfFactorGroup);

        int CountOfPerfFactor();
        int CountOfPerfFactorGroup();
    }

    public interface ICpiProject
    {
        /// <summary>
        /// the Name of the application which is actually using this.
        /// </summary>
        /// <value>A string which contain the name of application</value>
        string ApplicationName { get; set; }

        /// <summary>
        /// The version of the application which is actually using this.
        /// </summary>
        /// <value>A string which contain the version of application</value>
        string ApplicationVersion { get; set; }

        /// <summary>
        /// Use Merged Model
        /// </summary>
        bool UseMergedModel { get; set; }

        /// <summary>
        /// Use CPI Property Model
        /// </summary>
        [Obsolete("This property will soon be removed! Call UseMergedModel instead.")]
        bool UseCpiPropertyModel { get; set; }

        /// <summary>
        /// Adds the cpi object.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="cpiobjects">The cpiobjects.</param>
        void AddCpiObjects(String filename, ICpiObjects cpiobjects);

        /// <summary>
        /// Finds the Object with the given Id in the CpiObjectsMap.
        /// </summary>
        /// <returns>the ICpiObject with the given Id</returns>
        /// <param name="id">The ID of CpiObject</param>
        ICpiObject FindObject(string id);

        /// <summary>
        /// Finds the Object with the given Id in the CpiObjectsMap.
        /// </summary>
        /// <returns>the ICpiObject with the given Id</returns>
        /// <param name="id">The ID of CpiObject</param>
        T FindObject<T>(string id) where T:ICpiObject;

        /// <summary>
        /// Properties are looked up by owning object ID and property name; FindProperties returns
        /// all for one object.
        /// </summary>
        IProperty FindProperty(string objID, string name);
        IEnumerable<IProperty> FindProperties(string objID);

        /// <summary>
        /// Registration maps objects, properties and sets by ID for the Find methods; unregister
        /// before removing an object so no stale lookups remain.
        /// </summary>
        ISet FindSet(string id);

        void RegisterCpiObject(ICpiObject obj);
        void RegisterCpiProperty(IProperty prop);
        void RegisterCpiSet(ISet set);
        void UnRegisterCpiObject(ICpiObject obj);
        void UnRegisterCpiProperty(IProperty prop);
        void UnRegisterCpiSet(ISet set);

        /// <summary>
        /// Brackets a batch of changes; call EndModifications once for each StartModifications.
        /// </summary>
        void StartModifications();
        
        /// <summary>
        /// Ends the batch opened by StartModifications.
        /// </summary>
        void EndModifications();

		/// <summary>
        /// Gets or sets a value indicating whether modification notifications are enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if modification notifications are enabled; otherwise, <c>false</c>.
        /// </value>
        bool NotificationsEnabled { get; set; }

        /// <summary>
        /// Loads core models (extensions) from a given file path.
        /// </summary>
        /// <param name="modelPath">The filepath of the models.</param>
        void SetUpCoreModels(string modelPath);

        /// <summary>
        /// Gets the container which represents the merged information of all loaded cpi objects via AddCpiObjectss().
        /// </summary>
        ICpiObjects MergedModel { get; }

        /// <summary>
        /// Adds a core model (an extension).
        /// </summary>
        /// <param name="coreModel">A concrete core model.</param>
        void AddCpiCoreModel(ICpiCoreModel coreModel);

        /// <summary>
        /// Gets or sets a value indicating whether to apply the Root Container Transformation after loading the CPI model.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if transformation should be applied; otherwise, <c>false</c>.
        /// </value>
        bool DoRootContainerTransformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether logging should be done to the console.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if logging to console; otherwise, <c>false</c>.
        /// </value>
        bool LogToConsole { get; set; }

        /// <summary>
        /// Gets or sets the reader option for handling geometry data.
        /// </summary>
        CpiXmlReaderBase.EGeometryOption GeometryOption { get; set; }

        /// <summary>
        /// Gets or sets the progress monitor.
        /// </summary>
        ProgressMonitor ProgressMonitor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to keep model parts when deleting a core model (necessary when upgrading a core model).
        /// </summary>
        bool KeepModelParts { get; set; }
    }

    public interface ICpiPropertySection:ICpiBaseSection
    {
        /// <summary>
        /// The section this property section belongs to.
        /// </summary>
        ICpiSection ParentSection { get; }
        /// <summary>
        /// Gets a reference indicating whether the inner list collection is sorted
        /// </summary>
        bool IsListSorted { get; set; }
        /// <summary>
        /// The inner handling of AddProperty changes the IsListSorted flag.
        /// </summary>
        void AddProperty(IProperty property);
        /// <summary>
        /// Sorting methods that order the property list by object ID alone or by object ID and
        /// name.
        /// </summary>
        void SortPropertiesByObjID();
        void SortPropertiesByObjIDAndName();
        IProperty FindProperty(string objId,string name);
        IEnumerable<IProperty> FindProperties(string objId);
        /// <summary>
        /// RemoveProperty removes one property by owner and name, RemoveProperties all of an owner;
        /// RemovePropertiesByName returns what was removed.
        /// </summary>
        void RemoveProperty(string objId, string name);
        void RemoveProperties(string objId);
        List<IProperty> RemovePropertiesByName(string name);
        void RemoveAllProperties();
        IEnumerable<IProperty> PropertyList { get; }
        /// <summary>
        /// Enumerates the properties in sorted order.
        /// </summary>
        IEnumerable<IProperty> PropertiesToSortedList { get; }
        /// <summary>
        /// Moves all properties into the destination section, leaving this one empty.
        /// </summary>
        void ShiftTo(ICpiPropertySection destSection);
    }

     public interface ICpiSection : ICpiBaseSection
    {
        /// <summary>
        /// Each section carries its own property, set and material sections; only the property
        /// section can be replaced.
        /// </summary>
        ICpiPropertySection PropertySection { get; set; }
        ICpiSetSection SetSection { get; }
        ICpiMaterialSection MaterialSection { get; }
    }

    public interface ICpiSetSection : ICpiBaseSection
    {
        /// <summary>
        /// Adds a set to the CpiSetsSection.
        /// </summary>
        /// <param name="set">The ObjectSet (either SmartSet or ObjectSet)</param>
        void AddSet(ISet set);
        /// <summary>
        /// Sets are removed as objects and found by key.
        /// </summary>
        void RemoveSet(ISet set);
        ISet FindSet(string key);
        /// <summary>
        /// Returns only smart sets whose rule matches the given text.
        /// </summary>
        System.Collections.Generic.List<ISmartSet> FindSmartSetsByRule(string rule);
        IEnumerable<ISet> SetList { get; }
        /// <summary>
        /// Moves all sets into the destination section.
        /// </summary>
        void ShiftTo(ICpiSetSection destSection);
    }
}
