/*
 * Supplies a reader whose hooks all give fixed answers. Each bool hook returns a constant true or
 * false, each hook that returns a section, group or message group returns null, and the void hooks
 * do nothing. No argument is read and no state is kept, so reading a document through it builds no
 * model objects. Its only real input, the model factory, goes straight to the base constructor.
 * The pattern of true, false and null answers is the whole behaviour of this class, so changing a
 * hook means changing its constant.
 */
using System;

namespace CALBETO.Visual.Components.CPI.Xml
{
    public class CpiXmlReaderDefault : CpiXmlReaderBase
    {
        /// <summary>
        /// The factory is handed to the base reader unchanged; this class keeps no reference of its
        /// own.
        /// </summary>
        public CpiXmlReaderDefault(ICpiModelFactory modelFactory) : base(modelFactory) { }

        /// <summary>
        /// Returns true whatever the context properties hold, so the description, project and
        /// creator values go nowhere.
        /// </summary>
        protected override bool CreateCPIContext(CpiContextProperties prop) { return true; }
        
        #region Section Overloads Object, Topology, Property, Activity, Sim4D, Wbs

        /// <summary>
        /// Both section factories here return null instead of a section object, so no object or
        /// topology section instance is produced.
        /// </summary>
        protected override ICpiSection CreateObjectSection(ObjectSectionProperties prop) { return null; }
        protected override ICpiSection CreateTopologySection(TopologySectionProperties prop) { return null; }
      
        protected override bool CreatePropertySection(PropertySectionProperties prop) { return true; }
        protected override bool CreateMaterial(MaterialProperties prop, ICpiSection section) { return true; }

        protected override bool CreateActivitySection(ActivitySectionProperties prop) { return true; }
        protected override bool CreatePerformanceFactorSection(CpiPerformanceFactorSectionProperties prop) { return true; }
        protected override bool CreateSim4DSection(CpiSim4DSectionProperties prop) { return true; }
        protected override bool CreateWbsSection(CpiWbsSectionProperties prop) { return true; }
        /// <summary>
        /// Logging sections, like the other ICpiSection creators in this class, yield null.
        /// </summary>
        protected override ICpiSection CreateLoggingSection(LoggingSectionProperties prop) { return null; }
        /// <summary>
        /// From here down to the group creator the answers are false, unlike the activity, factor,
        /// Sim4D and WBS section creators, which return true. CreatePerformanceFactorGroup returns
        /// null, so this class never produces a group object that could later arrive as parentGrp
        /// or as the group argument of CreatePerformanceFactorForGroup.
        /// </summary>
        protected override bool CreateWbsSectionWbs(CPIWbsProperties prop) { return false; }
        protected override bool CreateSim4DAct2Qto(Act2QtoProperties prop) { return false; }
        protected override bool CreatePerformanceFactor(PerformanceFactorProperties prop) { return false; }
        protected override bool CreatePerformanceFactorForGroup(PerformanceFactorProperties prop, IPerformanceFactorGroup group) { return false; }
        protected override IPerformanceFactorGroup CreatePerformanceFactorGroup(PerformanceFactorGroupProperties prop, IPerformanceFactorGroup parentGrp) { return null; }

        #endregion
        /// <summary>
        /// Schedules also answer false, while the activity section itself answers true.
        /// </summary>
        protected override bool CreateActivitySectionSchedule(ScheduleProperties prop) { return false; }

        #region Containers/Objects/Data

        protected override bool CreateContainer(ContainerProperties prop) { return true; }
        protected override bool CreateObject3D(GeometryObjectProperties prop) { return true; }
        protected override bool CreateObject2D(GeometryObjectProperties prop) { return true; }
        protected override bool CreateGenericObject(GenericObjectProperties prop) { return true; }
        /// <summary>
        /// The property creator returns true for any refID and section, including null ones, since
        /// neither is read.
        /// </summary>
        protected override bool CreateCPIProperty(string refID, CpiPropertyProperties prop, ICpiSection section) { return true; }

        #endregion

        #region Document Creators: Intersection, IntersectionList, Contact, Hyperlink

        protected override bool CreateIntersection(IntersectionProperties prop) { return true; }
        protected override bool CreateIntersectionList(IntersectionListProperties prop) { return true; }
        protected override bool CreateContact(ContactProperties prop) { return true; }
        protected override bool CreateHRef(HRefProperties prop) { return true; }
        protected override bool CreateHRefRel(HRefRelProperties prop) { return true; }
        protected override bool CreateContactList(ContactListProperties prop) { return true; }

        #endregion
       
        #region Unit

        protected override bool CreateUnitSection(CpiUnitSectionProperties prop) { return true; }
        protected override bool CreateUnit(UnitProperties prop) { return true; }

        #endregion

        #region Accounting Methods

        protected override bool CreateCurrencySection(CPICurrencySectionProperties prop) { return true; }
        protected override bool CreateBaseCurrency(BaseCurrencyProperties prop) { return true; }
        protected override bool CreateCurrency(CurrencyProperties prop) { return true; }

        #endregion
       
        #region Fit

        protected override bool CreateFitSection(CpiFitSectionProperties prop) { return true; }
        protected override bool CreateItem(ItemProperties prop) { return true; }
        protected override bool CreateItemData(ItemDataProperties prop) { return true; }

        #endregion
        
        #region Visualisation

        protected override bool CreateVisualisationSection(CpiVisualisationSectionProperties prop) { return true; }
        protected override bool CreateVisualisationType(VisualisationTypeProperties prop) { return true; }
        protected override bool CreateVisualisationOptions(VisualisationOptionsProperties prop) { return true; }
        /// <summary>
        /// View properties, including the Current flag, are accepted with true and not stored.
        /// </summary>
        protected override bool CreateView(ViewProperties prop) { return true; }
        protected override bool CreateViewContainer(ViewContainerProperties prop) { return true; }
       
        #endregion
       
        #region Set Methods
        protected override bool CreateSetSection(SetSectionProperties prop) { return true; }
        protected override bool CreateSmartSet(SetProperties prop, ICpiSection section) { return true; }
        protected override bool CreateObjectSet(SetProperties prop, ICpiSection section) { return true; }
        #endregion
       
        #region Building Element catalogue

        /// <summary>
        /// The catalogue section creator returns null while its type, item and set creators return
        /// true, so those calls succeed without any section object behind them.
        /// </summary>
        protected override ICpiSection CreateBsSection(BsSectionProperties prop) { return null; }
        protected override bool CreateBsType(BsTypeProperties prop, ICpiSection section) { return true; }
        protected override bool CreateBsItem(BsItemProperties prop, ICpiSection section) { return true; }
        protected override bool CreateBsSet(string refID) { return true; }
       
        #endregion
       
        #region Working Space

        protected override ICpiSection CreateWorkingSpaceSection(WorkingSpaceSectionProperties prop) { return null; }
        protected override bool CreateWorkingSpace(WorkingSpaceProperties prop) { return true; }
       
        #endregion
       
        #region Clash and simulation

        protected override ICpiSection CreateClashSection(ClashSectionProperties prop) { return null; }
        protected override bool CreateClashReport(ClashReportProperties prop) { return true; }
        
        #endregion
        protected override bool CreateData3D(GeometryProperties prop) { return true; }
        protected override bool CreateData2D(GeometryProperties prop) { return true; }
        
        /// <summary>
        /// Public and empty: the object, geometry and unit string are left untouched, so no
        /// geometry is ever built through this reader.
        /// </summary>
        public override void BuildGeometry(IObject3D object3D, GeometryProperties prop, string currUnit) { }

        protected override bool CloseElementContainer() { return true; }
        protected override bool CloseElementBsItem() { return true; }
        protected override bool CloseElementBsType() { return true; }

        protected override void OnStartDocument() { }
        protected override void OnEndDocument() { }

        /// <summary>
        /// Returns true for any currentVersion value.
        /// </summary>
        protected override bool OnVersionCheckFailed(string currentVersion) { return true; }
        /// <summary>
        /// Root container creation answers false, as do CreateMsgInfo and the schedule, factor and
        /// WBS entry creators; the transformation reset below is empty.
        /// </summary>
        protected override bool CreateRootContainer(RootContainerProperties prop) { return false; }
        protected override bool SetDataObject3D(string id, string data) { return true; }
        protected override ICpiSection CreateObjectDataSection(ObjectDataSectionProperties prop) { return null; }
        protected override void ResetRootContainerTransformation() { }
        protected override bool CreateMaterialSection(MaterialSectionProperties prop) { return true; }
        protected override bool CreateQtoInstance(QtoInstanceProperties prop) { return true; }
        protected override bool CreateLevelDef(LevelDefProperties prop) { return true; }
        /// <summary>
        /// Returns null, so this class never produces a message group for CreateMsgInfo to receive.
        /// </summary>
        protected override IMsgGrp CreateMsgGrp(MsgGrpProperties prop) { return null; }
        protected override bool CreateMsgInfo(MsgInfoProperties prop, IMsgGrp msgGrp) { return false; }
    }
}
