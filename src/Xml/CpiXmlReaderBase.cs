/*
 * Parses a CP-I-XML document in one forward pass with an XmlReader. Each recognised element
 * becomes a properties object that is handed to an abstract Create… hook, and a derived class
 * implements those hooks to build the model. ReadCpiXml walks the children of the root and
 * dispatches each section by name to a Read…Section method; that method iterates the section's
 * subtree and calls per-element readers that map IDs through the IDMapping table, apply the
 * ModelFilter and the optional ModelMerger, and leave the reader on the element's end tag. State
 * shared by these calls includes the current section, a stack of units that nested containers
 * inherit, an interned-string table, the property names already read per object, and a flag
 * telling the main loop that the reader has already moved past an element. Reset must run before
 * each read, as ReadCpiFile does, and a non-empty filter lets the loop stop early once every
 * wanted section has been read.
 */
namespace CALBETO.Visual.Components.CPI.Xml
{
	using System;
	using System.Xml;
	using System.Xml.XPath;
	using System.Text;
	using System.Xml.Schema;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using CALBETO.Visual.Components.CPI.Common;
    using System.Text.RegularExpressions;
    using CALBETO.Visual.Components.Localization.Properties;

	/// <summary>
	/// Base class for reading CP-I-XML files
	/// </summary>
	public abstract class CpiXmlReaderBase
	{
        /// <summary>
        /// Clock format for the finish message only; the start message uses its own full date-time
        /// pattern.
        /// </summary>
        private const string TIME_FORMAT = "HH:mm:ss";

	    #region Construction

		/// <summary>
		/// Append leaves the existing context alone: ReadObjects then does not call
		/// CreateCPIContext and ReadCpiFile does not stamp file name and write time. Read and
		/// Update are not told apart anywhere in this class.
		/// </summary>
		public enum EReadMode
		{
			Read,
			Update,
			Append		
		};

		/// <summary>
		/// Skip makes the reader pass over objectDataSection elements and data3D/data2D content.
		/// ReadToCache sets UseObjectCache on a created CpiObjectSection. The remaining values are
		/// not tested in this class.
		/// </summary>
		public enum EGeometryOption
		{
			ReadExpanded,
			ReadExpandedReadOnly,
			ReadCompressed,
            ReadToCache,
			Skip
		};

		/// <summary>
		/// Defaults are expanded geometry, no console output, the root container transformation
		/// flag off and no progress monitor; the factory is stored as given.
		/// </summary>
		protected CpiXmlReaderBase(ICpiModelFactory modelFactory)
		{
			ModelFactory = modelFactory;
			LogToConsole = false;
			GeometryOption = EGeometryOption.ReadExpanded;
			DoRootContainerTransformation = false;
            ProgressMonitor = null;
		}

	    #endregion

        #region Presentational Methods

        /// <summary>
        /// Unit stack entry holding the unit in force and the element that set it. Only UnitName is
        /// read back; ObjId holds a container ID or the marker "objectSection".
        /// </summary>
        private struct Unit
        {
            public Unit(string unit, string objId)
            {
                ObjId = objId;
                UnitName = unit;
            }

            public string ObjId;
            public string UnitName;
        }

        /// <summary>
        /// Hooks a derived class implements to build the model. Each Read… method fills a
        /// properties object from the current element and calls one of them. Hooks that return
        /// ICpiSection set _currentSection, which later hooks in the same section receive. Bool
        /// results usually become the reader method's result, but the main loop never checks them.
        /// </summary>
        protected abstract bool CreateCPIContext(CpiContextProperties prop);
        protected abstract ICpiSection CreateObjectSection(ObjectSectionProperties prop);
        protected abstract bool CreateMaterial(MaterialProperties prop, ICpiSection section);
        protected abstract bool CreateContainer(ContainerProperties prop);
        protected abstract bool CreateRootContainer(RootContainerProperties prop);
        protected abstract bool CreateObject3D(GeometryObjectProperties prop);
        protected abstract bool SetDataObject3D(string id, String data);
        protected abstract bool CreateObject2D(GeometryObjectProperties prop);
        protected abstract bool CreateGenericObject(GenericObjectProperties prop);
        protected abstract bool CreateData2D(GeometryProperties prop);
        protected abstract bool CreateData3D(GeometryProperties prop);
        protected abstract ICpiSection CreateObjectDataSection(ObjectDataSectionProperties prop);
        protected abstract void ResetRootContainerTransformation();
        public abstract void BuildGeometry(IObject3D object3D, GeometryProperties prop, string currUnit);
        protected abstract bool CreatePropertySection(PropertySectionProperties prop);
        protected abstract bool CreateCPIProperty(string refID, CpiPropertyProperties prop, ICpiSection section);

        protected abstract bool CreateSetSection(SetSectionProperties prop);
        protected abstract bool CreateObjectSet(SetProperties prop, ICpiSection section);
        protected abstract bool CreateSmartSet(SetProperties prop, ICpiSection section);

        protected abstract ICpiSection CreateTopologySection(TopologySectionProperties prop);
        protected abstract bool CreateIntersection(IntersectionProperties prop);
        protected abstract bool CreateIntersectionList(IntersectionListProperties prop);
        protected abstract bool CreateContact(ContactProperties prop);
        protected abstract bool CreateContactList(ContactListProperties prop);
        protected abstract bool CreateHRef(HRefProperties prop);
        protected abstract bool CreateHRefRel(HRefRelProperties prop);

        protected abstract bool CreateUnitSection(CpiUnitSectionProperties prop);
        protected abstract bool CreateUnit(UnitProperties prop);

        protected abstract bool CreateCurrencySection(CPICurrencySectionProperties prop);
        protected abstract bool CreateBaseCurrency(BaseCurrencyProperties prop);
        protected abstract bool CreateCurrency(CurrencyProperties prop);

        protected abstract bool CreateFitSection(CpiFitSectionProperties prop);
        protected abstract bool CreateItem(ItemProperties prop);
        protected abstract bool CreateItemData(ItemDataProperties prop);
        protected abstract bool CreateQtoInstance(QtoInstanceProperties prop);

        protected abstract bool CreateVisualisationSection(CpiVisualisationSectionProperties prop);
        protected abstract bool CreateView(ViewProperties prop);
        protected abstract bool CreateViewContainer(ViewContainerProperties prop);
        protected abstract bool CreateVisualisationType(VisualisationTypeProperties prop);
        protected abstract bool CreateVisualisationOptions(VisualisationOptionsProperties prop);

        protected abstract bool CreateActivitySection(ActivitySectionProperties prop);
        protected abstract bool CreateActivitySectionSchedule(ScheduleProperties prop);

        protected abstract bool CreatePerformanceFactorSection(CpiPerformanceFactorSectionProperties prop);
        protected abstract bool CreatePerformanceFactor(PerformanceFactorProperties prop);
        protected abstract bool CreatePerformanceFactorForGroup(PerformanceFactorProperties prop, IPerformanceFactorGroup group);
        protected abstract IPerformanceFactorGroup CreatePerformanceFactorGroup(PerformanceFactorGroupProperties prop, IPerformanceFactorGroup parentGrp);

        protected abstract bool CreateSim4DSection(CpiSim4DSectionProperties prop);
        protected abstract bool CreateSim4DAct2Qto(Act2QtoProperties prop);

        protected abstract bool CreateWbsSection(CpiWbsSectionProperties prop);
        protected abstract bool CreateWbsSectionWbs(CPIWbsProperties prop);

        protected abstract ICpiSection CreateBsSection(BsSectionProperties prop);
        protected abstract bool CreateBsType(BsTypeProperties prop, ICpiSection section);
        protected abstract bool CreateBsItem(BsItemProperties prop, ICpiSection section);
        protected abstract bool CreateBsSet(string refID);

        protected abstract ICpiSection CreateWorkingSpaceSection(WorkingSpaceSectionProperties prop);
        protected abstract bool CreateWorkingSpace(WorkingSpaceProperties prop);

        protected abstract ICpiSection CreateClashSection(ClashSectionProperties prop);
        protected abstract bool CreateClashReport(ClashReportProperties prop);
        protected abstract bool CreateMaterialSection(MaterialSectionProperties prop);

        protected abstract ICpiSection CreateLoggingSection(LoggingSectionProperties prop);
        protected abstract bool CreateLevelDef(LevelDefProperties prop);
        protected abstract IMsgGrp CreateMsgGrp(MsgGrpProperties prop);
        protected abstract bool CreateMsgInfo(MsgInfoProperties prop, IMsgGrp msgGroup);

        /// <summary>
        /// Each Create call for a container, bsType or bsItem is paired with one of these closes,
        /// made at the element's end tag or straight after an empty start tag. An excluded
        /// container gets neither call.
        /// </summary>
        protected abstract bool CloseElementContainer();
        protected abstract bool CloseElementBsItem();
        protected abstract bool CloseElementBsType();

        /// <summary>
        /// OnStartDocument runs before the first node. OnEndDocument runs only when the loop ends
        /// without an exception, including an early stop from StopReading.
        /// </summary>
        protected abstract void OnStartDocument();
        protected abstract void OnEndDocument();
        /// <summary>
        /// Called when the file's cpiversion text is not exactly "1.4"; returning false aborts the
        /// read with a version error.
        /// </summary>
        protected abstract bool OnVersionCheckFailed(string currentVersion);

	    #endregion

        #region Dependency Injection

        public ICpiModelFactory ModelFactory { get; set; }
        /// <summary>
        /// When set and UseOnlyMergedModel is true, the merger is asked about materials, generic
        /// and geometric objects, geometry data, properties and sets by ID, and rejected ones are
        /// dropped without error. When it is null, every element passes this check.
        /// </summary>
        public IModelMerger ModelMerger { protected get; set; }
        /// <summary>
        /// Called for each property after its value is converted and before CreateCPIProperty, with
        /// the section and this reader, so it can change the properties object before the hook sees
        /// it.
        /// </summary>
        public IContentUpgrade ContentUpgrade { protected get; set; }
        /// <summary>
        /// Used only for files ending in .cpi and handed this reader along with the file name. When
        /// it is null, ReadCpiFile reads nothing from such a file.
        /// </summary>
        public ICpiZipTool CpiZipTool { get; set; }

        #endregion

        #region Api's

        /// <summary>
        /// Maps an ID from the file through the IDMapping table. An ID that has no mapping is
        /// returned unchanged, so files without IDMapping keep their own IDs. A missing attribute
        /// passes through as null.
        /// </summary>
        protected string GetExternalID(string key)
        {
            string val = null;
            if (key == null || !_externalID.TryGetValue(key, out val))
            {
                return key;
            }
            return val;
        }

        /// <summary>
        /// Interns strings: the first instance of each distinct text is stored and handed back for
        /// every later equal text, so repeated names, units and data types share one object. For
        /// example, two separately parsed "Length" attributes both return the first string. Null
        /// returns null and is not stored, and the table grows until Reset.
        /// </summary>
        public string GetStringInstance(string key)
        {
            if (key == null)
            {
                return null;
            }

            string val = null;
            if (!_stringMap.TryGetValue(key, out val))
            {
                _stringMap.Add(key, key);
                return key;
            }
            return val;
        }

        /// <summary>
        /// Clears the per-file state so one reader can read several files: the ID map, interned
        /// strings, the record of imported properties, the section list, the three stacks and the
        /// shared hRef objects. It also sets _init so the next read starts with MoveToContent. The
        /// filter, the options, the context properties object, _currentSection and _cpiFileName are
        /// not touched here.
        /// </summary>
        public virtual void Reset()
		{
			_init = true;
			_externalID.Clear();
			_originFileName = string.Empty;
			_implicitlyClosedElement = String.Empty;
			_stringMap.Clear();
			_propertyMap.Clear();
			_sections = null;
			_unitStack.Clear();
			_itemsStack.Clear();
			_viewContainerStack.Clear();
			_hRefProp = new HRefProperties();
			_hRefRelProp = new HRefRelProperties();
		}

        public ProgressMonitor ProgressMonitor { get; set; }
	    public CpiContextProperties CPIContext { get { return _theFileContext; } }
		/// <summary>
		/// Assigning null clears the existing filter instead of storing null, so the getter never
		/// returns null.
		/// </summary>
		public ModelFilter Filter { get { return _filter; } set { if (value != null) { _filter = value; } else { _filter.Clear(); } } }
		public EGeometryOption GeometryOption { get; set; }
		public bool LogToConsole { get; set; }
		public bool DoRootContainerTransformation { get; set; }
		public EReadMode ReadMode { get; set; }
		protected IRootContainer RootContainer { get; set; }
        public CpiObjects CPIObjects { get; set; }

	    #endregion

        #region class vars

		/// <summary>
		/// Sections still to be read. ReadContent fills it only when the filter is non-empty, and
		/// ReadingSectionFinished removes each section as it ends; once it is empty, StopReading
		/// ends the read. Null means the whole file is read.
		/// </summary>
		private HashSet<string> _sections;
		/// <summary>
		/// Section most recently returned by a section hook. Nested hooks such as CreateMaterial,
		/// CreateObjectSet and CreateCPIProperty receive it, and CloseElement sets it back to null
		/// after each top-level element.
		/// </summary>
		protected ICpiSection _currentSection;
		/// <summary>
		/// Set by each msgGrp; every later msgInfo is attached to it, so a message belongs to the
		/// group read last before it.
		/// </summary>
		protected IMsgGrp _currentMsgGroup;

		/// <summary>
		/// Item and view container stacks are popped at each item or viewContainer end tag, or
		/// straight after an empty one. This class only clears and pops them, so their entries come
		/// from outside it, and a pop on an empty stack is ignored.
		/// </summary>
		protected Stack<IItem> _itemsStack = new Stack<IItem>();
		protected Stack<IViewContainer> _viewContainerStack = new Stack<IViewContainer>();
		/// <summary>
		/// Units for the nested objectSection and container elements; see PushUnit.
		/// </summary>
		private Stack<Unit> _unitStack = new Stack<Unit>();
		private ModelFilter _filter = new ModelFilter();
		/// <summary>
		/// IDMapping table from each ID's k attribute to its v attribute. ReadIdMapping fills it
		/// and GetExternalID uses it, so IDs read before the IDMapping element are passed through
		/// unmapped.
		/// </summary>
		private Dictionary<string, string> _externalID = new Dictionary<string, string>();
		private Dictionary<string, string> _stringMap = new Dictionary<string, string>();

		/// <summary>
		/// collection of property names per refID
		/// assumption: tuples refID/name are unique, i.e. no duplicates are allowed
		/// globally, since it takes in typically less than 100 MB until 10k objects, asumming 10 properties
		/// multiply by more than 100 for model with 100k objects
		/// </summary>
		private Dictionary<string, HashSet<string>> _propertyMap = new Dictionary<string, HashSet<string>>();
		/// <summary>
		/// One object reused for every hRef: ReadHRefs sets its Unit, and each ReadHRef overwrites
		/// ID, and ZValue when present, before passing the same instance to CreateHRef. A hRef
		/// without a z attribute therefore carries the ZValue of the previous hRef.
		/// </summary>
		private HRefProperties _hRefProp = new HRefProperties();
		/// <summary>
		/// Reused the same way for every hRefRel; a missing hRefL or hRefU sets that link to null.
		/// </summary>
		private HRefRelProperties _hRefRelProp = new HRefRelProperties();
        private CpiContextProperties _theFileContext = new CpiContextProperties();
		private string _originFileName = string.Empty;
		/// <summary>
		/// Path given to ReadCpiFile, used in version error texts and to place texture files next
		/// to the CPI file. ReadCpiXmlStream does not set it.
		/// </summary>
		private string _cpiFileName = string.Empty;
		/// <summary>
		/// Name of an element the reader has already moved past or finished. While it is set,
		/// CloseElement treats that element as closed and MoveToNextElement does not advance the
		/// reader. Empty means no such element.
		/// </summary>
		private string _implicitlyClosedElement = string.Empty;

		/// <summary>
		/// indicates whether xml reader has not been moved yet
		/// i.e. reader is positioned at fist element
		/// </summary>
		private bool _init = true;

        #endregion

        #region Xml reading Api

		/// <summary>
		/// Reads one file and returns CPIObjects. This class only reads that property and never
		/// assigns it, so the result is whatever the hooks or the caller put there. Reset runs
		/// first so state from an earlier file does not carry over.
		/// </summary>
		public CpiObjects ReadCpiFile(string cpiFileName)
		{
			long memoryStart = 0;
			DateTime startTime = DateTime.Now;
			if (LogToConsole)
			{
				memoryStart = LogMemory(0);
				Console.WriteLine(CALBETO.Visual.Components.Localization.Properties.Resources.Components_TXT_ReadingFile, cpiFileName, System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
			}

			Reset();

			_cpiFileName = cpiFileName;

			try
			{
                // The extension test ignores case, so "Model.CPI" also goes to the zip tool; any
                // other extension is parsed as plain XML.
                if (cpiFileName.ToLowerInvariant().EndsWith(".cpi"))
                {
                    if (CpiZipTool != null)
                    {
                        CpiZipTool.ReadCompressedCpiFile(cpiFileName, this);
                    }
                }
                else
                {
                    ReadCpiXmlStream(File.OpenRead(cpiFileName), cpiFileName);
                }
			}
			finally
			{
				// Runs even when reading throws. The context gets the file's full path (only if
				// none is set yet) and its last write time; in Append mode the existing context is
				// left as it is.
				if (CPIObjects != null && ReadMode != EReadMode.Append)
				{
					CpiContext context = CPIObjects.Context as CpiContext;
					SetFileInfo(context, cpiFileName);
				}

				if (LogToConsole)
				{
					FileInfo fileInfo = new FileInfo(cpiFileName);
					// Example: a file of 3,145,728 bytes prints 3.000 MB.
					double fileSizeInMB = fileInfo.Length / 1024.0 / 1024.0;
					Console.WriteLine(CALBETO.Visual.Components.Localization.Properties.Resources.Components_TXT_FileSize + ": {0:0.000} MB", fileSizeInMB);
					// LogMemory(memoryStart) prints the drop in available memory since the start;
					// for example, 8000 MB at the start and 7200 MB now prints 800 MB used.
					// LogMemory(-1) then prints what is still available.
					LogMemory(memoryStart);
					LogMemory(-1);

					TimeSpan span = DateTime.Now - startTime;
					// Hours come from TotalHours, so a span over a day keeps counting: 25 h 3 min
					// 4.5 s prints 25:03:04.500.
					string elapsed = string.Format("{0:00}:{1:00}:{2:00}.{3:000}", (int)span.TotalHours, span.Minutes, span.Seconds, span.Milliseconds);
					Console.WriteLine(CALBETO.Visual.Components.Localization.Properties.Resources.Components_TXT_ReadingFileFinishedElapsedTime, System.DateTime.Now.ToString(TIME_FORMAT), elapsed);
				}
			}

			return CPIObjects;
		}

        /// <summary>
        /// Reads an already opened stream, for example one the zip tool passes in, wrapped together
        /// with ProgressMonitor. Unlike ReadCpiFile it does not call Reset, and cpiFileName only
        /// appears in the console error message.
        /// </summary>
        public void ReadCpiXmlStream(Stream stream, string cpiFileName)
        {
            XmlTextReader xmlReader = null;
            using (ProgressStreamWrapper progessStream = new ProgressStreamWrapper(stream, ProgressMonitor))
            using (xmlReader = new XmlTextReader(progessStream))
            {
                // With no resolver, external DTDs and entities named in the document are not
                // fetched.
                xmlReader.XmlResolver = null;
                ReadCpiXml(xmlReader, cpiFileName);
            }
        }

	    #endregion

        #region xml reading specifics

		// read complete xml stream, but set filters before
		private void ReadCpiXml(XmlTextReader xmlReader, string cpiFileName)
		{
			// Main loop: each pass moves to the next node, dispatches it in ReadElement, settles
			// end tags in CloseElement, then checks StopReading. On error the details go to the
			// console when LogToConsole is set, and the exception is thrown again.
			try
			{
				// Whitespace nodes are reported. The element tests below use IsStartElement or
				// node type checks, which pass over them.
				xmlReader.WhitespaceHandling = WhitespaceHandling.All;
				OnStartDocument();

				// Only nodes at the top level reach this loop. The root objects element does not
				// consume its children, so they come through here one by one, and each section
				// reader returns with the reader on the section's end tag.
				while (MoveToNextElement(xmlReader))
				{
					ReadElement(xmlReader);
					CloseElement(xmlReader);

					if (StopReading())
					{
						break;
					}
				}

				OnEndDocument();
			}
			catch (Exception e)
			{
				if (LogToConsole)
				{
					Console.WriteLine("ERROR reading [{0}]", cpiFileName);
					Console.WriteLine(e.Message);
					Console.WriteLine("-----------------");
					Console.WriteLine(e.StackTrace);
					Console.WriteLine("-----------------");
				}

				throw e;
			}
		}

		// quick check sound xml
		public static bool ReadCpiXmlContext(string filename, ref ICpiContext context)
		{
			// Scans only up to the first objects element and copies its attributes into the given
			// context, so the header can be checked without reading the model. Returns false when
			// the file is missing, the context is null or parsing throws. A file without an
			// objects element still returns true, with the context unchanged.
			if (!File.Exists(filename) || context == null)
			{
				return false;
			}

			try
			{
				using XmlTextReader xmlReader = new XmlTextReader(filename);
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "objects")
					{
						CpiContextProperties prop = new CpiContextProperties();
						if (!ReadContext(xmlReader, filename, ref prop))
						{
							break;
						}
                        context.Init(prop);
                        break;
					}
				}

				xmlReader.Close();
			}
			catch
			{
				return false;
			}

			return true;
		}

		// quick check sound xml
		public static bool ReadIdList(string filename, HashSet<string> idList)
		{
			// Adds the mapped values (v) of the first IDMapping element to idList, which is not
			// cleared first; duplicates merge because it is a set. Returns false for a missing
			// file or a parse error, and values added before the error stay in the list.
			if (!File.Exists(filename))
			{
				return false;
			}

			try
			{
				using XmlTextReader xmlReader = new XmlTextReader(filename);
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "IDMapping")
					{
						ReadIdMapping(xmlReader, idList);
						break;
					}
				}

                xmlReader.Close();
			}
			catch
			{
				return false;
			}

			return true;
		}

	    #endregion

		#region cpi update specifics

		private long LogMemory(long diffTo)
		{
			// Returns available physical memory in whole MB, rounded, from the Memory/Available
			// Bytes counter. A positive diffTo also prints diffTo minus the current value as
			// memory used, a negative one prints the current value, and zero prints nothing. If
			// the counter cannot be read, 0 is returned and nothing is printed.
			long availMem = 0;
			try
			{
				using PerformanceCounter pc = new PerformanceCounter("Memory", "Available Bytes");
				availMem = System.Convert.ToInt64(pc.NextValue() / (1024.0f * 1024.0f));

				if (diffTo > 0)
				{
					Console.WriteLine(CALBETO.Visual.Components.Localization.Properties.Resources.Components_TXT_MemoryUsed + ": {0} MB", diffTo - availMem);
				}
				else if (diffTo < 0)
				{
					Console.WriteLine(CALBETO.Visual.Components.Localization.Properties.Resources.Components_TXT_MemoryAvailable + ": {0} MB", availMem);
				}
			}
			catch (Exception)
			{
				availMem = 0;
			}

			return availMem;
		}

		private void SetFileInfo(CpiContext context, string fileName)
		{
			// FullName is absolute, so a relative path given to ReadCpiFile is stored resolved
			// against the current directory.
			FileInfo info = new System.IO.FileInfo(fileName);

			if (string.IsNullOrEmpty(context.CpiFileNameAndPath))
			{
				context.CpiFileNameAndPath = info.FullName;
			}
			context.LastWriteTime = info.LastWriteTime;
		}

		#endregion

		#region specific xml reading methods

		private void CheckSectionVersion(string currentVersion)
		{
            double? cVersion = CpiXmlConvert.ToDouble(currentVersion);
            double? iVersion = CpiXmlConvert.ToDouble("1.4");
			if (cVersion > iVersion && cVersion.HasValue && iVersion.HasValue)
			{
				throw new Exception(string.Format(CALBETO.Visual.Components.Localization.Properties.Resources.Components_ERR_CpiVersionCheck, _cpiFileName, currentVersion, "1.4"));
			}
		}

        private void CheckSectionVersion(string currentVersion, Type sectionType)
        {
            // Working space sections are allowed one step further: "1.5" passes here but would
            // throw for any other section.
            if (sectionType == typeof(ICpiWorkingSpaceSection))
            {
                // Versions up to 1.4 may contain working spaces
                double? cVersion = CpiXmlConvert.ToDouble(currentVersion);
                double? iVersion = CpiXmlConvert.ToDouble("1.5");
                if (cVersion > iVersion && cVersion.HasValue && iVersion.HasValue)
                {
                    throw new Exception(string.Format(CALBETO.Visual.Components.Localization.Properties.Resources.Components_ERR_CpiVersionCheck, _cpiFileName, currentVersion, "1.5"));
                }
            }
            else
            {
                CheckSectionVersion(currentVersion);
            }
        }

        private bool MoveToNextElement(XmlReader xmlReader)
		{
			// Advances the reader one node, with two exceptions. The first call only moves onto
			// the root element with MoveToContent. After an element marked as implicitly closed,
			// the reader is already past it, so no Read is done and the mark is cleared. Returns
			// false at end of file.
			bool moveForward = true;

			// is it called by a bellow elements
			if (_implicitlyClosedElement == String.Empty)
			{
				if (_init)
				{
					_init = false;
					xmlReader.MoveToContent();
				}
				else
				{
					moveForward = xmlReader.Read();
				}
			}
			_implicitlyClosedElement = String.Empty;

			// The MoveToContent path gives no result of its own, so end of file is tested here for
			// both paths.
			if (xmlReader.EOF)
			{
				moveForward = false;
			}

			return moveForward;
		}

		private void ReadElement(XmlReader xmlReader)
		{
			// Only start tags are dispatched; end tags, text and whitespace go on to CloseElement.
			// An unknown element is not skipped, so its children still come through the main loop
			// one by one.
			if (!xmlReader.IsStartElement())
			{
                return;
			}

			switch (xmlReader.Name)
			{
				case "objects":
					ReadObjects(xmlReader);
					break;

				case "content":
					ReadContent(xmlReader);
					break;

				// Must come before the elements whose IDs it maps, since GetExternalID only sees
				// entries already read.
				case "IDMapping":
					ReadIdMapping(xmlReader);
					break;
				// model sections
				case "objectSection":
                    // The unit is pushed before the filter decides, so the pop in CloseElement
                    // always has a matching entry, even for a skipped section: Skip consumes the
                    // end tag, so the section is marked as implicitly closed. The ID slot holds
                    // the fixed marker "objectSection".
                    PushUnit(xmlReader.GetAttribute("unit"), "objectSection");
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadObjectSection(xmlReader);
					}
					else
					{
						// Skip leaves the reader on the node after the section's end tag, so the
						// mark stops MoveToNextElement from reading once more and lets
						// CloseElement treat the section as closed.
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "topologySection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadTopologySection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
                case "bsSection":
                    if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
                    {
                        ReadBsSection(xmlReader);
                    }
                    else
                    {
                        _implicitlyClosedElement = xmlReader.Name;
                        xmlReader.Skip();
                    }
                    break;
                case "workingSpaceSection":
                    if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
                    {
                        ReadWorkingSpaceSection(xmlReader);
                    }
                    else
                    {
                        _implicitlyClosedElement = xmlReader.Name;
                        xmlReader.Skip();
                    }
                    break;
                case "clashSection":
                    if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
                    {
                        ReadClashSection(xmlReader);
                    }
                    else
                    {
                        _implicitlyClosedElement = xmlReader.Name;
                        xmlReader.Skip();
                    }
                    break;
				case "currencySection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadCurrencySection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "unitSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadUnitSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "fitSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadFitSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "visualisationSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadVisualisationSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "loggingSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadLoggingSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "sim4DSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadSim4DSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "wbsSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadWbsSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "performanceFactorSection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadPerformanceFactorSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "activitySection":
					if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
					{
						ReadActivitySection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
				case "objectDataSection":
                    // Geometry data is also passed over whenever GeometryOption is Skip, whatever
                    // the filter says.
                    if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name) && GeometryOption != EGeometryOption.Skip)
					{
						ReadObjectDataSection(xmlReader);
					}
					else
					{
						_implicitlyClosedElement = xmlReader.Name;
						xmlReader.Skip();
					}
					break;
			}

			// finish of read element
			ReadingSectionFinished(xmlReader.Name);
		}

		private bool CloseElement(XmlReader xmlReader)
		{
			// because node type element & end element for empty elements is both true we have to check for emty elements
			// empty elements caused by implicit closing of bellow elements, if result is true we are placed on an element
			// we have already readed => read it to get a real end element node and count them correct
			if ((xmlReader.NodeType == XmlNodeType.EndElement) ||
				((xmlReader.NodeType == XmlNodeType.Element) && xmlReader.IsEmptyElement) ||
				(_implicitlyClosedElement != string.Empty))
			{
				string name = xmlReader.Name;
				if (_implicitlyClosedElement != string.Empty)
				{
					name = _implicitlyClosedElement;
				}

				switch (name)
				{
					// Only objectSection has a unit pushed at this level, so only it pops. Every
					// close clears _currentSection, so a section never carries over to the next
					// top-level element.
					case "objectSection":
						PopUnit();
						break;
				}

				_currentSection = null;
				return true;
			}
			return false;
		}

        private void CloseElementViewContainer()
        {
            if (_viewContainerStack.Count > 0)
            {
                _viewContainerStack.Pop();
            }
        }

        private void CloseElementItem()
        {
            if (_itemsStack.Count > 0)
            {
                _itemsStack.Pop();
            }
        }

        private bool ReadBsSection(XmlReader xmlReader)
        {
            // Walks the section's subtree. Each bsType and bsItem is paired with its close hook at
            // its end tag, or at once when empty, while bsSet and a nested setSection go to their
            // own readers. The result is that of the last child read.
            BsSectionProperties properties = new BsSectionProperties();
            properties.Version = xmlReader.GetAttribute("version");
            CheckSectionVersion(properties.Version);
            _currentSection = CreateBsSection(properties);

            bool res = false;
            XmlReader reader = xmlReader.ReadSubtree();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "bsType":
                                // Attribute readers get the outer reader, which is on the same
                                // node as the subtree reader. Readers that consume content through
                                // ReadOuterXml leave it on the element's end tag, so the subtree
                                // loop carries on after it.
                                res = ReadBsType(xmlReader);
                                if (reader.IsEmptyElement)
                                {
                                    CloseElementBsType();
                                }
                                break;
                            case "bsItem":
                                res = ReadBsItem(xmlReader);
                                if (reader.IsEmptyElement)
                                {
                                    CloseElementBsItem();
                                }
                                break;
                            case "bsSet":
                                res = ReadBsSet(xmlReader);
                                break;
                            case "setSection":
                                res = ReadSetSection(xmlReader);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "bsType":
                                CloseElementBsType();
                                break;
                            case "bsItem":
                                CloseElementBsItem();
                                break;
                        }
                        break;
                }
            }

            return res;
        }

        private bool ReadBsType(XmlReader xmlReader)
        {
            BsTypeProperties properties = new BsTypeProperties();
            properties.ExternalId = GetExternalID(xmlReader.GetAttribute("ID"));
            properties.Name = xmlReader.GetAttribute("name");
            properties.Type = xmlReader.GetAttribute("type");

            return CreateBsType(properties, _currentSection);
        }

        private bool ReadBsItem(XmlReader xmlReader)
        {
            BsItemProperties properties = new BsItemProperties();
            // refID and typeID are mapped only when present and stay null otherwise. BsSets starts
            // as null, and bsSet children are reported separately through CreateBsSet.
            properties.ExternalId = GetExternalID(xmlReader.GetAttribute("ID"));
            properties.Name = xmlReader.GetAttribute("name");
            properties.RefID = xmlReader.GetAttribute("refID");
            if (properties.RefID != null)
            {
                properties.RefID = GetExternalID(properties.RefID);
            }
            properties.TypeID = xmlReader.GetAttribute("typeID");
            if (properties.TypeID != null)
            {
                properties.TypeID = GetExternalID(properties.TypeID);
            }
            properties.BsSets = null;

            return CreateBsItem(properties, _currentSection);
        }

        private bool ReadBsSet(XmlReader xmlReader)
        {
            string refID = GetExternalID(xmlReader.GetAttribute("refID"));
            return CreateBsSet(refID);
        }

        private bool ReadWorkingSpaceSection(XmlReader xmlReader)
        {
            WorkingSpaceSectionProperties properties = new WorkingSpaceSectionProperties();
            properties.Version = xmlReader.GetAttribute("version");
            // Checked against the wider working space limit of 1.5.
            CheckSectionVersion(properties.Version, typeof(ICpiWorkingSpaceSection));
            _currentSection = CreateWorkingSpaceSection(properties);

            bool res = false;
            XmlReader reader = xmlReader.ReadSubtree();
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "workingSpace":
                                res = ReadWorkingSpace(xmlReader);
                                break;
                        }
                        break;
                }
            }

            return res;
        }

        private bool ReadWorkingSpace(XmlReader xmlReader)
        {
            WorkingSpaceProperties properties = new WorkingSpaceProperties();
            properties.RefId = GetExternalID(xmlReader.GetAttribute("refID"));
            properties.ParentId = GetExternalID(xmlReader.GetAttribute("parentID"));
            var typeString = xmlReader.GetAttribute("type");
            // Enum.IsDefined with a string matches member names exactly, case included, so an
            // unknown or differently cased type falls back to OptOBB instead of making Enum.Parse
            // throw.
            if (!string.IsNullOrEmpty(typeString) && Enum.IsDefined(typeof(EWorkingSpaceType), typeString))
            {
                properties.Type = (EWorkingSpaceType)Enum.Parse(typeof(EWorkingSpaceType), typeString);
            }
            else
            {
                properties.Type = EWorkingSpaceType.OptOBB;
            }
            // The element's text content becomes Value; ReadString stops at the first child
            // element or end tag.
            properties.Value = xmlReader.ReadString();

            return CreateWorkingSpace(properties);
        }

        private bool ReadClashSection(XmlReader xmlReader)
        {
            // Starts at true, so a clash section without children reports success.
            bool res = true;
            ClashSectionProperties properties = new ClashSectionProperties();
            properties.Version = xmlReader.GetAttribute("version");
            CheckSectionVersion(properties.Version);
            _currentSection = CreateClashSection(properties);

            XmlReader reader = xmlReader.ReadSubtree();
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "report":
                            res = ReadClashReport(xmlReader);
                            break;
                        case "setSection":
                            res = ReadSetSection(xmlReader);
                            break;
                        case "propertySection":
                            // skip, if properties are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiClashSection), typeof(ICpiPropertySection)))
                            {
                                break;    
                            }

                            res = ReadPropertySection(xmlReader);
                            break;
                        case "materialSection":
                            res = ReadMaterialSection(xmlReader);
                            break;
                    }
                }
            }
            return res;
        }

        private bool ReadClashReport(XmlReader xmlReader)
        {
            ClashReportProperties properties = new ClashReportProperties();
            properties.ExternalId = GetExternalID(xmlReader.GetAttribute("ID"));
            properties.Name = xmlReader.GetAttribute("name");
            // The whole report element, with its children, is stored as raw XML for the hook.
            properties.ClashRunXmlData = ReadOuterXml(xmlReader);

            return CreateClashReport(properties);
        }


		private bool ReadCurrencySection(XmlReader xmlReader)
		{
			bool res = false;
			CPICurrencySectionProperties properties = new CPICurrencySectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);

			// The hook's result stands only until the first child replaces it.
			res = CreateCurrencySection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "baseCurr":
							// ReadBaseCurrency returns true whatever the hook reports, so a base
							// currency never turns the result false.
							res = ReadBaseCurrency(xmlReader);
							break;

						case "curr":
							res = ReadCurrency(xmlReader);
							break;
					}
				}
			}
			return res;
		}

        private bool ReadBaseCurrency(XmlReader xmlReader)
		{
			BaseCurrencyProperties prop = new BaseCurrencyProperties();
			prop.Desc = xmlReader.GetAttribute("desc");
			// FracDigits comes from GetAttributeAsByte, so it must fit into 0 to 255 to be taken;
			// IsoCode is the three-digit numeric ISO 4217 code.
			prop.FracDigits = xmlReader.GetAttributeAsByte("fracDigits");
			prop.IsoCode = xmlReader.GetAttributeAsInt32("isoCode");
			prop.Name = xmlReader.ReadString();
			CreateBaseCurrency(prop);

			return true;
		}

        private bool ReadCurrency(XmlReader xmlReader)
		{
			CurrencyProperties prop = new CurrencyProperties();
			prop.Desc = xmlReader.GetAttribute("desc");
			prop.FracDigits = xmlReader.GetAttributeAsByte("fracDigits");
			prop.IsoCode = xmlReader.GetAttributeAsInt32("isoCode");
			// Rate takes the nullable result as it is.
			prop.Rate = xmlReader.GetAttributeAsDouble("rate");
			prop.Name = xmlReader.ReadString();
			
			return CreateCurrency(prop);
		}

        private bool ReadFitSection(XmlReader xmlReader)
		{
			// Starts at true, like the clash section. Items are paired with CloseElementItem at
			// their end tag, or at once when empty.
			bool res = true;
			CpiFitSectionProperties properties = new CpiFitSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateFitSection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						// items is only a wrapper; its children reach the cases below as the loop
						// comes to them.
						case "items":
							break;

						case "itemData":
							res = ReadItemData(xmlReader);
							break;

						case "item":
							res = ReadItem(xmlReader);
							if (reader.IsEmptyElement)
							{
								CloseElementItem();
							}
							break;

						case "qtoInstance":
							res = ReadQtoInstance(xmlReader);
							break;

                        case "propertySection":
                            // skip, if properties are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiFitSection), typeof(ICpiPropertySection)))
                            {
                                // continue leaves the element unconsumed, so its property children
                                // still come through this loop and match no case.
                                continue;
                            }

                            res = ReadPropertySection(xmlReader);
						    break;
                    }
                }
                else if (xmlReader.NodeType == XmlNodeType.EndElement)
	            {
                    switch (reader.Name)
                    {
                        case "item":
                            CloseElementItem();
                            break;
                    }	                
	            }
			}
			return res;
		}

        private bool ReadItem(XmlReader xmlReader)
		{
			ItemProperties properties = new ItemProperties();
            properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			properties.Key = xmlReader.GetAttribute("key");
			properties.MatchKey = xmlReader.GetAttribute("matchKey");
			properties.Name = xmlReader.GetAttribute("name");
			properties.Desc = xmlReader.GetAttribute("desc");
			return CreateItem(properties);
		}

        private bool ReadItemData(XmlReader xmlReader)
		{
			ItemDataProperties properties = new ItemDataProperties();
			properties.Desc = xmlReader.GetAttribute("desc");
			properties.ItemID = GetExternalID(xmlReader.GetAttribute("refID"));
			// The whole itemData element, with its children, is handed over as raw XML, and the
			// reader ends on its end tag.
			properties.ItemDataFragment = ReadOuterXml(xmlReader);
			return CreateItemData(properties);
		}

        private bool ReadQtoInstance(XmlReader xmlReader)
		{
			QtoInstanceProperties properties = new QtoInstanceProperties();
           	properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
            // Each ID is mapped only when present and non-empty and otherwise keeps its default.
            // Value likewise keeps its default when missing, and the element's text becomes Name.
            if (!string.IsNullOrEmpty(xmlReader.GetAttribute("itemID")))
            {
                properties.ItemID = GetExternalID(xmlReader.GetAttribute("itemID"));
            }
            if (!string.IsNullOrEmpty(xmlReader.GetAttribute("objID")))
            {
                properties.ObjID = GetExternalID(xmlReader.GetAttribute("objID"));
            }
            if (!string.IsNullOrEmpty(xmlReader.GetAttribute("posID")))
            {
                properties.PosID = GetExternalID(xmlReader.GetAttribute("posID"));
            }
			properties.Unit = xmlReader.GetAttribute("unit");
			double? value = xmlReader.GetAttributeAsDouble("value");
			if (value != null)
			{
				properties.Value = (double)value;
			}
			properties.Name = xmlReader.ReadString();

			return CreateQtoInstance(properties);
		}

        private bool ReadMaterialSection(XmlReader xmlReader)
		{
			// CreateMaterialSection returns bool and does not change _currentSection, so materials
			// nested in an object or clash section reach CreateMaterial with that enclosing
			// section.
			bool res = false;
			MaterialSectionProperties properties = new MaterialSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateMaterialSection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "material":
							res = ReadMaterial(xmlReader);
							break;
					}
				}
			}
			return res;
		}

        private bool ReadMaterial(XmlReader xmlReader)
		{
			string objId = GetExternalID(xmlReader.GetAttribute("ID"));
			// Rejected materials are dropped but still count as success.
			if (ModelMerger != null && ModelMerger.UseOnlyMergedModel && !ModelMerger.CanMergeMaterial(objId))
			{
				return true;
			}

			string matData = null;
			MaterialProperties properties = new MaterialProperties();
			properties.ExternalId = objId;
			properties.Name = xmlReader.GetAttribute("name");

            // The material is parsed again from its own markup with XPath, so the child lookups
            // below do not depend on the forward-only reader, which is now on the material's end
            // tag.
            matData = ReadOuterXml(xmlReader);

            XPathDocument doc = new XPathDocument(new StringReader(matData));
            XPathNavigator nav = doc.CreateNavigator();
            // Moves from the document root onto the material element, so tex, trans and the colour
            // names select its direct children.
            nav.MoveToFirstChild();

            XPathNodeIterator iter = nav.Select("tex");
            if (iter.MoveNext())
            {
                properties.TextureFileName = iter.Current.GetAttribute("file", "");
                // Only the file name of the texture is kept, and it is placed next to the CPI
                // file. For example, "C:\a\b\wood.png" in "/data/m/x.cpixml" becomes "/data/m/wood.png";
                // either separator ends the directory part of the texture path.
                properties.TextureFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_cpiFileName), System.IO.Path.GetFileName(properties.TextureFileName.Replace('\\', '/')));
            }

            iter = nav.Select("trans");
            if (iter.MoveNext())
            {
            	// Transparency is set only when ToFloat yields a value for the trans element's v
            	// attribute.
            	var v = iter.Current.GetAttribute("v", "");
                if (v != null)
                {
                    var t = CpiXmlConvert.ToFloat(v);
                    if (t != null)
                    {
                        properties.Transparency = (float)t;
                    }
                }
            }

            properties.Shininess = 0.0f;
            // Each colour becomes "r g b a " with a trailing space; for example, diff with r=1,
            // g=0.5, b=0, a=1 gives "1 0.5 0 1 ". A missing colour element gives an empty string,
            // and shininess is not read from the file.
            properties.Diffuse = ConvertRGBToString(nav, "diff", "");
            properties.Specular = ConvertRGBToString(nav, "spec", "");
            properties.Ambient = ConvertRGBToString(nav, "amb", "");

            // _currentSection == MaterialSection
            CreateMaterial(properties, _currentSection);

			return true;
		}

        private bool ReadObjectSection(XmlReader xmlReader)
		{
			// Creates the object section, then walks its subtree. Containers push their unit and
			// are paired with a close hook; object3D, object2D and genericObject create objects
			// with the unit on top of the stack; nested property, material and set sections are
			// read unless the filter excludes them. The result is that of the last child handled.
			ObjectSectionProperties properties = new ObjectSectionProperties();
			properties.Unit = xmlReader.GetAttribute("unit");
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);

			_currentSection = CreateObjectSection(properties);
            CpiObjectSection thisSection = _currentSection as CpiObjectSection;
			if (thisSection != null)
            {
                // Only a CpiObjectSection has the cache switch; any other section type returned by
                // the hook is left as it is.
                thisSection.UseObjectCache = (GeometryOption == EGeometryOption.ReadToCache);
            }

			bool res = true;
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "container":
							// The unit is pushed before the filter check so every path below pops
							// exactly once. An excluded container is skipped to its end tag, which
							// this loop then reads past, so it is popped here.
							PushUnit(xmlReader.GetAttribute("unit"), xmlReader.GetAttribute("ID"));
							res = ReadContainer(xmlReader);
							if (!res)
							{
                                SkipToEndTag(xmlReader);
							    PopUnit();
							}
							else if (reader.IsEmptyElement)
							{
								// An empty container has no end tag, so it is closed and its unit
								// popped at once.
								CloseElementContainer();
							    PopUnit();
							}
							break;
						case "object3D":
							res = ReadObject3D(xmlReader);
							break;
						case "object2D":
							res = ReadObject2D(xmlReader);
							break;
						case "rootContainer":
					        if (Filter.IsSectionExcluded(typeof(ICpiObjectSection), typeof(IRootContainer)))
					        {
					            SkipToEndTag(xmlReader);
					            break;
					        }

					        res = ReadRootContainer(xmlReader);
							break;
						case "genericObject":
							res = ReadGenericObject(xmlReader);
							break;
						// A nested objects element is read as a file header again: its version is
						// checked and, outside Append mode, a context is created.
						case "objects":
							res = ReadObjects(xmlReader);
							break;
                        case "propertySection":
                            // skip, if properties are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiObjectSection), typeof(ICpiPropertySection)))
                            {
                                SkipToEndTag(xmlReader);
                                break;    
                            }

                            res = ReadPropertySection(xmlReader);
						    break;
                        case "materialSection":
                            // skip, if materials are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiObjectSection), typeof(ICpiMaterialSection)))
                            {
                                SkipToEndTag(xmlReader);
                                break;
                            }
                            res = ReadMaterialSection(xmlReader);
                            break;
                        case "setSection":
                            // skip, if sets are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiObjectSection), typeof(ICpiSetSection)))
                            {
                                SkipToEndTag(xmlReader);
                                break;
                            }
                            res = ReadSetSection(xmlReader);
                            break;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.EndElement)
				{
					// End tag of a container that was read: close the hook and bring back the
					// outer unit.
					if (xmlReader.Name == "container")
					{
						CloseElementContainer();
					    PopUnit();
					}
				}
			}

			return res;
		}

        private bool ReadContainer(XmlReader xmlReader)
		{
			string objID = GetExternalID(xmlReader.GetAttribute("ID"));
            // Returning false tells ReadObjectSection to skip the container with all its children.
            if (Filter.IsIdExcludedFromSection(objID, typeof(ICpiObjectSection), null))
			{
				return false;
			}

			string name = xmlReader.GetAttribute("name");
			// Only the exact text "true" marks a container as composite.
			bool composite = xmlReader.GetAttribute("composite") == "true";

			ContainerProperties props = new ContainerProperties();
			props.UoM = _unitStack.Peek().UnitName;
			props.ExternalId = objID;
			props.Name = name;
			props.IsComposite = composite;

			CreateContainer(props);

			return true;
		}

        private bool ReadRootContainer(XmlReader xmlReader)
		{
            // A root container pushes no unit; it takes the unit on top of the stack.
            string[] mRotation = null;
			string[] vTranslation = null;

			string objID = GetExternalID(xmlReader.GetAttribute("ID"));
			string name = xmlReader.GetAttribute("name");

            string mRot = xmlReader.GetAttribute("mRot");
            if (mRot != null)
            {
                mRotation = xmlReader.GetAttribute("mRot").Split(' ');
            }


		    string vTrans = xmlReader.GetAttribute("vTrans");
		    if (vTrans != null)
            {
                vTranslation = xmlReader.GetAttribute("vTrans").Split(' ');
            }
            
			// Clears any element still marked as implicitly closed, so the main loop's next
			// MoveToNextElement reads on.
			_implicitlyClosedElement = string.Empty;

			RootContainerProperties prop = new RootContainerProperties();
			prop.ExternalId = objID;
			prop.Name = name;
			prop.UoM = _unitStack.Peek().UnitName;

            if (mRotation != null)
            {
                prop.mRotation = new double[3, 3];
                int i = 0;
                int j = 0;
                foreach (string entry in mRotation)
                {
                    prop.mRotation[i, j++] = CpiXmlConvert.ToDouble(entry).Value;
                    if (j == 3)
                    {
                        j = 0;
                        i++;
                    }
                    if (i == 3)
                    {
                        break;
                    }
                }
            }

			if (vTranslation != null)
			{
				// vTrans works the same way with its first three values, for example "10 20 0".
				prop.vTranslation = new double[3];
				int i = 0;
                foreach (string entry in vTranslation)
				{
                    prop.vTranslation[i++] = CpiXmlConvert.ToDouble(entry).Value;
					if (i == 3)
					{
						break;
					}
				}
			}

			CreateRootContainer(prop);

			return true;
		}

        private bool ReadObject3D(XmlReader xmlReader)
		{
			// Null means the object was filtered out or rejected by the merger; true is returned
			// so a dropped object does not count as a failure.
			GeometryObjectProperties properties = ReadPropertiesGeometryObject(xmlReader, typeof(IObject3D));
			if (properties != null)
			{
				return CreateObject3D(properties);
			}

			return true;
		}

        private bool ReadObject2D(XmlReader xmlReader)
		{
			GeometryObjectProperties properties = ReadPropertiesGeometryObject(xmlReader, typeof(IObject2D));
			if (properties != null)
			{
				return CreateObject2D(properties);
			}

			return true;
		}

        private bool ReadGenericObject(XmlReader xmlReader)
        {
            // ObjectTypeString is the element's own name, so any element routed here keeps its tag
            // as its type.
            string id = GetExternalID(xmlReader.GetAttribute("ID"));

            if (Filter.IsIdExcludedFromSection(id, typeof(ICpiObjectSection), null))
            {
                return true;
            }

            // empty model only with merged subset readed => ignore not merged objects
            if (ModelMerger != null && ModelMerger.UseOnlyMergedModel &&
                !ModelMerger.CanMergeGeometricObject(id))
            {
                return true;
            }

            GenericObjectProperties properties = new GenericObjectProperties();
            properties.ObjectTypeString = xmlReader.Name;
            properties.ExternalId = id;
            properties.Name = xmlReader.GetAttribute("name");

            CreateGenericObject(properties);

            return true;
        }

        private bool ReadData3D(XmlReader xmlReader)
		{
			// With Skip nothing is read here, and the data element is left for the section loop to
			// pass over.
			if (GeometryOption != EGeometryOption.Skip)
			{
				GeometryProperties properties = ReadPropertiesGeometry(xmlReader, typeof(IObject3D));
				if (properties == null)
				{
					return true;
				}

				return CreateData3D(properties);
			}

			return true;
		}

        private bool ReadData2D(XmlReader xmlReader)
		{
			if (GeometryOption != EGeometryOption.Skip)
			{
				GeometryProperties properties = ReadPropertiesGeometry(xmlReader, typeof(IObject2D));
				if (properties == null)
				{
					return true;
				}

				return CreateData2D(properties);
			}

			return true;
		}

        private bool ReadObjectDataSection(XmlReader xmlReader)
		{
			bool res = false;
			ObjectDataSectionProperties properties = new ObjectDataSectionProperties();
			_currentSection = CreateObjectDataSection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "data3D":
							res = ReadData3D(xmlReader);
							break;
						case "data2D":
							res = ReadData2D(xmlReader);
							break;
					}
				}
			}

            // Runs after each data section, including one nested in the visualisation section.
            ResetRootContainerTransformation();
            return res;
		}

        private GeometryProperties ReadPropertiesGeometry(XmlReader xmlReader, Type objectType)
		{
            // Geometry is dropped when the referenced object is excluded from the data section,
            // excluded from the object section as a whole, or rejected by the merger.
            string refID = GetExternalID(xmlReader.GetAttribute("refID"));

            if (Filter.IsIdExcludedFromSection(refID, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection)) ||
                Filter.IsIdExcludedFromSection(refID, typeof(ICpiObjectSection), null))
            {
                return null;
            }

            // empty model only with merged subset readed => ignore not merged objects
            if (ModelMerger != null && ModelMerger.UseOnlyMergedModel && !ModelMerger.CanMergeGeometricObject(refID))
            {
                return null;
            }

            GeometryProperties properties = new GeometryProperties();
            properties.RefID = refID;
            // GetGeometryBlob also marks the element as implicitly closed.
            properties.GeometryXMLData = GetGeometryBlob(xmlReader);

            return properties;
		}

        private GeometryObjectProperties ReadPropertiesGeometryObject(XmlReader xmlReader, Type objectType)
		{
			// Builds the properties of an object3D or object2D, or returns null to drop it.
			// Openings may be excluded, filtered objects may come back through their reference
			// object, and the merger may reject the rest.
			string id = GetExternalID(xmlReader.GetAttribute("ID"));
			string refID = xmlReader.GetAttribute("refID");
			if (refID != null)
			{
				refID = GetExternalID(refID);
			}
			bool isnegative = false;
			string negative = xmlReader.GetAttribute("negative");
			if (negative != null)
			{
				// "true" in any case or "1" marks an opening; "yes" does not. When openings are
				// excluded, the ID is passed to Filter.ExcludeId before the object is dropped.
				if (negative.ToLower() == "true" || negative == "1")
				{
					isnegative = true;
					if (Filter.ExcludeOpenings)
					{
						Filter.ExcludeId(id);
						return null;
					}
				}
			}

            // If root object is in filter, reads all children
            if (Filter.IsIdExcludedFromSection(id, typeof(ICpiObjectSection), null))
            {
                // Parents need to be included for per object selection
                if (Filter.FilterWithReferenceObject && refID != null)
                {
                    if (Filter.IsIdExcludedFromSection(refID, typeof(ICpiObjectSection), null))
                    {
                        return null;
                    }

                    Filter.IncludeIdWithReferenceObject(id, refID);
                }
                else
                {
                    return null;
                }
            }

			// empty model only with merged subset readed => ignore not merged objects
			if (ModelMerger != null && ModelMerger.UseOnlyMergedModel && !ModelMerger.CanMergeGeometricObject(id))
			{
				return null;
			}

			GeometryObjectProperties props = new GeometryObjectProperties();
			props.ExternalId = id;
			props.ObjectType = xmlReader.Name;
			// The unit is the one on top of the stack, set by the nearest enclosing container or
			// objectSection.
			props.UoM = _unitStack.Peek().UnitName;
			props.RefID = refID;

			string mat = xmlReader.GetAttribute("matID");
			if (mat != null)
			{
				mat = GetExternalID(mat);
			}
			props.MaterialId = mat;

			props.Name = xmlReader.GetAttribute("name");
			props.IsNegative = isnegative;
			return props;
		}

        private bool ReadPropertySection(XmlReader xmlReader)
		{
			PropertySectionProperties properties = new PropertySectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
		    CheckSectionVersion(properties.Version);
			// CreatePropertySection returns bool and does not change _currentSection, so the
			// properties go to the section that encloses this element.
			CreatePropertySection(properties);
			XmlReader reader = xmlReader.ReadSubtree();
			bool res = ReadCpiProperties(reader, _currentSection, null);

			// make sure, that the properties are sorted by objID to support fast lookup
			if (_currentSection != null && _currentSection.PropertySection != null)
			{
				_currentSection.PropertySection.SortPropertiesByObjID();
			}

			return res;
		}

        /// <summary>
        /// Reads every property element the given reader reaches until it ends. With a non-empty
        /// externalId all properties go to that ID and refID attributes are ignored. Returns the
        /// result of the last property, or false when there is none.
        /// </summary>
        public bool ReadCpiProperties(XmlReader xmlReader, ICpiSection currentSection, string externalId)
		{
			bool res = false;
			while (xmlReader.Read())
			{
				if (xmlReader.IsStartElement())
				{
					switch (xmlReader.Name)
					{
						case "property":
							res = ReadCpiProperty(xmlReader, currentSection, externalId);
							break;
					}
				}
			}
			return res;
		}

        private bool ReadCpiProperty(XmlReader xmlReader, ICpiSection currentSection, string externalId)
		{
			string refID = externalId;
			if (string.IsNullOrEmpty(refID))
			{
				refID = GetExternalID(xmlReader.GetAttribute("refID"));
			}

			if (Filter.IsIdExcludedFromSection(refID, null, typeof(ICpiPropertySection)))
			{
				return true;
			}

			string name = GetStringInstance(xmlReader.GetAttribute("name"));
			if (ModelMerger != null && ModelMerger.UseOnlyMergedModel && !ModelMerger.CanMergeProperty(refID, name))
			{
				return true;
			}

			// The first value wins: a second property with the same refID and name anywhere in the
			// file is dropped. For example, two Length properties on object A keep the first
			// value.
			if (IsPropertyImported(refID, name))
			{
				// ignore existing values
				return true;
			}

			// A property without a datatype is read as a string.
			string dataType = GetStringInstance(xmlReader.GetAttribute("datatype") ?? "xs:string");
			string unit = GetStringInstance(xmlReader.GetAttribute("unit"));
			string valueString = xmlReader.ReadString();
			// Normalised after the default is applied, so "XS:Double" becomes "xs:double" before
			// the conversion picks its case.
			dataType = GetNormalizedDataType(dataType);
			object value = ConvertPropertyValueToObject(valueString, ref dataType);
			CpiPropertyProperties properties = new CpiPropertyProperties(name, dataType, value, unit);

			if (ContentUpgrade != null)
			{
				// The upgrade sees the already converted value and may change it before the hook
				// stores it.
				ContentUpgrade.Upgrade(properties, currentSection, this);
			}

			CreateCPIProperty(refID, properties, currentSection);

			return true;
		}

		/// <summary>
		/// Records the refID/name pair and reports whether it was already recorded; the first call
		/// for a refID creates its name set. The map grows with every distinct pair until Reset.
		/// </summary>
		private bool IsPropertyImported(string refID, string name)
		{
			HashSet<string> properties;
			if (!_propertyMap.TryGetValue(refID, out properties))
			{
				properties = new HashSet<string>();
				_propertyMap.Add(refID, properties);
			}
			else
			{
				if (properties.Contains(name))
				{
					return true;
				}
			}

			properties.Add(name);

			return false;
		}

        protected bool ReadSetSection(XmlReader xmlReader)
        {
            // CreateSetSection returns bool and does not change _currentSection, so the set hooks
            // get the enclosing section.
            bool res = false;
            SetSectionProperties properties = new SetSectionProperties();
            properties.Version = xmlReader.GetAttribute("version");
            CheckSectionVersion(properties.Version);
            CreateSetSection(properties);

            XmlReader reader = xmlReader.ReadSubtree();
            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "set":
                            res = ReadSet(xmlReader);
                            break;
                    }
                }
            }
            return res;
        }

        protected bool ReadSet(XmlReader xmlReader)
        {
			string setId = GetExternalID(xmlReader.GetAttribute("ID"));
			if (ModelMerger != null && ModelMerger.UseOnlyMergedModel && !ModelMerger.CanMergeSet(setId))
			{
				return true;
			}

			SetProperties properties = new SetProperties();
			properties.ExternalId = setId;
			properties.Name = GetStringInstance(xmlReader.GetAttribute("name"));
			properties.ContentType = GetStringInstance(xmlReader.GetAttribute("ctype"));
			properties.Type = GetStringInstance(xmlReader.GetAttribute("type"));
			// A missing or empty type defaults to "0", a static list of IDs.
			if (string.IsNullOrEmpty(properties.Type))
			{
				properties.Type = "0";
			}
            string setElements = xmlReader.ReadString();
            switch (properties.Type)
            {
                    // static set
                case "0":
                    // The list is split on single spaces, so runs of spaces give empty tokens, and
                    // tokens whose mapped ID is empty are dropped. Filtered IDs go to UnusedIds
                    // instead of being lost.
                    string[] ids = setElements.Trim().Split(' ');
                    foreach (string i in ids)
                    {
                        string theId = GetExternalID(i);
                        if (theId.Length > 0)
                        {
                            if (Filter.IsIdExcludedFromSection(theId, null, typeof(ICpiSetSection)))
                            {
                                properties.UnusedIds.Add(theId);
                            }
                            else
                            {
                                properties.Ids.Add(theId);
                            }
                        }
                    }
                    return CreateObjectSet(properties, _currentSection);

                    // dynamic set (rule)
                case "1":
                    // The rule text is kept as read, without ID mapping.
                    properties.Rule = setElements;
                    return CreateSmartSet(properties, _currentSection);

                default:
                    // Any other type aborts the whole read through the main loop's rethrow.
                    throw new Exception(String.Format("no such set type [{0}]", properties.Type));
            }
        }

        private bool ReadTopologySection(XmlReader xmlReader)
		{
			// Topology lists are flat. hRefs, intersections and contacts only set list-level data,
			// and their hRef, isect and contact children are reached by this same loop after the
			// list element. An excluded list is skipped together with its children.
			TopologySectionProperties prop = new TopologySectionProperties();
			prop.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(prop.Version);
			_currentSection = CreateTopologySection(prop);

			bool res = false;
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "hRefs":
							if (!Filter.IsSectionExcluded(typeof(ICpiTopologySection), typeof(ICpiHRefs)))
							{
								res = ReadHRefs(xmlReader);
							}
							else
							{
								SkipToEndTag(xmlReader);
							}
							break;

						case "hRef":
							res = ReadHRef(xmlReader);
							break;

						case "hRefRel":
							res = ReadHRefRel(xmlReader);
							break;

						case "intersections":
							if (!Filter.IsSectionExcluded(typeof(ICpiTopologySection), typeof(ICpiIntersections)))
							{
								res = ReadIntersections(xmlReader);
							}
							else
							{
								SkipToEndTag(xmlReader);
							}
							break;

						case "isect":
							res = ReadIntersection(xmlReader);
							break;

						case "contact":
							res = ReadContact(xmlReader);
							break;

						case "contacts":
							if (!Filter.IsSectionExcluded(typeof(ICpiTopologySection), typeof(ICpiContacts)))
							{
								res = ReadContacts(xmlReader);
							}
							else
							{
								SkipToEndTag(xmlReader);
							}
							break;
					}
				}
			}

			return res;
		}

        private bool ReadContact(XmlReader xmlReader)
		{
			// A contact is kept only when neither side is excluded; the left side is checked first
			// and ends the read early.
			string left = GetExternalID(xmlReader.GetAttribute("L"));
            if (Filter.IsIdExcludedFromSection(left, typeof(ICpiTopologySection), null))
			{
				return true;
			}

			string right = GetExternalID(xmlReader.GetAttribute("R"));
            if (Filter.IsIdExcludedFromSection(right, typeof(ICpiTopologySection), null))
			{
				return true;
			}

			ContactProperties properties = new ContactProperties();
			properties.IDLeft = left;
			properties.IDRight = right;
			CreateContact(properties);
			return true;
		}

        private bool ReadContacts(XmlReader xmlReader)
		{
			ContactListProperties properties = new ContactListProperties();
			// Eps takes the nullable result directly, whereas ReadIntersections leaves the default
			// when it is missing.
			properties.Eps = xmlReader.GetAttributeAsDouble("eps");
			properties.Unit = xmlReader.GetAttribute("unit");

			Boolean? attribValue = xmlReader.GetAttributeAsBoolean("sym");
			if (attribValue != null)
			{
				properties.Sym = (Boolean)attribValue;
			}

			CreateContactList(properties);
			return true;
		}

        private bool ReadIntersection(XmlReader xmlReader)
		{
			string left = GetExternalID(xmlReader.GetAttribute("L"));
            if (Filter.IsIdExcludedFromSection(left, typeof(ICpiTopologySection), null))
			{
				return true;
			}

			string right = GetExternalID(xmlReader.GetAttribute("R"));
            if (Filter.IsIdExcludedFromSection(right, typeof(ICpiTopologySection), null))
			{
				return true;
			}

			IntersectionProperties properties = new IntersectionProperties();
			properties.IDLeft = left;
			properties.IDRight = right;
			CreateIntersection(properties);
			return true;
		}

        private bool ReadIntersections(XmlReader xmlReader)
		{
			IntersectionListProperties properties = new IntersectionListProperties();
			double? value = xmlReader.GetAttributeAsDouble("eps");
			if (value != null)
			{
				properties.Eps = (double)value;
			}
			properties.Unit = xmlReader.GetAttribute("unit");
			// Sym is stored as nullable, so a missing attribute stays unknown.
			properties.Sym = xmlReader.GetAttributeAsBoolean("sym");

			CreateIntersectionList(properties);
			return true;
		}

        private bool ReadHRefs(XmlReader xmlReader)
		{
			// The unit applies to every following hRef until the next hRefs element.
			_hRefProp.Unit = xmlReader.GetAttribute("unit");
			return true;
		}

        private bool ReadHRef(XmlReader xmlReader)
		{
			_hRefProp.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			double? zValue = xmlReader.GetAttributeAsDouble("z");
			if (zValue != null)
			{
				_hRefProp.ZValue = (double)zValue;
			}

			CreateHRef(_hRefProp);

			return true;
		}

        private bool ReadHRefRel(XmlReader xmlReader)
		{
			// A relation whose object is excluded from the topology section is dropped.
			string objId = GetExternalID(xmlReader.GetAttribute("refID"));
            if (Filter.IsIdExcludedFromSection(objId, typeof(ICpiTopologySection), null))
			{
				return true;
			}

			_hRefRelProp.ObjID = objId;

			string hRefL = xmlReader.GetAttribute("hRefL");
			if (hRefL != null)
			{
				hRefL = GetExternalID(hRefL);
			}
			_hRefRelProp.LowerHRef = hRefL;

			string hRefU = xmlReader.GetAttribute("hRefU");
			if (hRefU != null)
			{
				hRefU = GetExternalID(hRefU);
			}
			_hRefRelProp.UpperHRef = hRefU;

			CreateHRefRel(_hRefRelProp);

			return true;
		}

        private bool ReadUnitSection(XmlReader xmlReader)
		{
			bool res = false;
			// Missing default units become mm, kg and h. Only an absent attribute gets a default;
			// an empty value is kept as it is.
			CpiUnitSectionProperties properties = new CpiUnitSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			properties.DefaultUnitLength = xmlReader.GetAttribute("defaultUnitLength");
			if (properties.DefaultUnitLength == null)
			{
				// needed, because root container is not derived by the cpi readers
				properties.DefaultUnitLength = "mm";
			}
			properties.DefaultUnitWeight = xmlReader.GetAttribute("defaultUnitWeight");
			if (properties.DefaultUnitWeight == null)
			{
				// needed, because root container is not derived by the cpi readers
				properties.DefaultUnitWeight = "kg";
			}
            properties.DefaultUnitTime = xmlReader.GetAttribute("defaultUnitTime");
			if (properties.DefaultUnitTime == null)
			{
				// needed, because root container is not derived by the cpi readers
				properties.DefaultUnitTime = "h";
			}            

			CreateUnitSection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "unit":
							res = ReadUnit(xmlReader);
							break;
					}
				}
			}
			return res;
		}

        private bool ReadUnit(XmlReader xmlReader)
		{
			// Defaults for missing attributes are baseUnit m (an empty value also gets it),
			// convFactor 1.0 and dim 0. The element's text becomes the unit's name.
			UnitProperties properties = new UnitProperties();
			properties.RoundMode = xmlReader.GetAttribute("roundMode");
			properties.Digits = xmlReader.GetAttributeAsByte("digits");
			properties.DigitsMode = xmlReader.GetAttribute("digitsMode");

            string baseUnit = xmlReader.GetAttribute("baseUnit");
            if (!string.IsNullOrEmpty(baseUnit))
            {
                properties.BaseUnit = baseUnit;
            }
            else
            {
                properties.BaseUnit = "m";
            }

			properties.LinearBaseUnit = xmlReader.GetAttribute("linearBaseUnit");

			double? convFactor = xmlReader.GetAttributeAsDouble("convFactor");
			if (convFactor != null)
			{
				properties.ConvFactor = (double)convFactor;
			}
			else
			{
				properties.ConvFactor = 1.0;
			}

			properties.Desc = xmlReader.GetAttribute("desc");

			int? dim = xmlReader.GetAttributeAsInt32("dim");
			if (dim != null)
			{
				properties.Dim = (int)dim;
			}
			else
			{
				properties.Dim = 0;
			}

			properties.Name = xmlReader.ReadString();
			return CreateUnit(properties);
		}

		private bool ReadVisualisationSection(XmlReader xmlReader)
		{
			// Walks the visualisation subtree. View containers are paired with
			// CloseElementViewContainer like items, and nested object and data sections are routed
			// through their own readers.
			bool res = false;
			CpiVisualisationSectionProperties properties = new CpiVisualisationSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateVisualisationSection(properties);

			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "viewContainer":
							res = ReadViewContainer(xmlReader);
							if (reader.IsEmptyElement)
							{
								CloseElementViewContainer();
							}
							break;

						case "view":
							res = ReadView(xmlReader);
							break;

						case "visType":
							res = ReadVisualisationType(xmlReader);
							break;

						case "objectSection":
                            // A nested objectSection pushes its unit here. Reading or skipping it
                            // ends on its end tag, which this loop reads past, so it is popped right after.
                            PushUnit(xmlReader.GetAttribute("unit"), "objectSection");
							if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name))
							{
								// look at CpiModelFactory.CreateObjectSection(prop) to see why this is set
								_currentSection = CPIObjects.VisualisationSection;
								res = ReadObjectSection(xmlReader);
							}
							else
							{
								SkipToEndTag(xmlReader);
							}
							PopUnit();
							break;

						case "objectDataSection":
							if (ModelFilter.IsSectionIncluded(Filter, xmlReader.Name) && GeometryOption != EGeometryOption.Skip)
							{
								// look at CpiModelFactory.CreateObjectDataSection(prop) to see why this is set
								_currentSection = CPIObjects.VisualisationSection;
								res = ReadObjectDataSection(xmlReader);
							}
							else
							{
								SkipToEndTag(xmlReader);
							}
							break;

						case "visualisationOptions":
							res = ReadVisualisationOptions(xmlReader);
							break;
					}
				}
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "viewContainer":
                            CloseElementViewContainer();
                            break;
                    }
                }
			}

			return res;
		}

        private bool ReadView(XmlReader xmlReader)
		{
			ViewProperties properties = new ViewProperties();
			properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			properties.Name = xmlReader.GetAttribute("name");
			bool? current = xmlReader.GetAttributeAsBoolean("current");
			if (current != null)
			{
				properties.Current = (bool)current;
			}
			// The whole view element is stored as raw XML; Current is set only when the attribute
			// is present.
			properties.ViewData = ReadOuterXml(xmlReader);
			return CreateView(properties);
		}

        private bool ReadViewContainer(XmlReader xmlReader)
		{
			ViewContainerProperties properties = new ViewContainerProperties();
			properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			properties.Name = xmlReader.GetAttribute("name");
			CreateViewContainer(properties);
			return true;
		}

        private bool ReadVisualisationType(XmlReader xmlReader)
		{
			VisualisationTypeProperties properties = new VisualisationTypeProperties();
			properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			string typeString = xmlReader.GetAttribute("type");
			// Unlike working spaces there is no fallback: an unknown or missing type leaves Type
			// at its default.
			if (!string.IsNullOrEmpty(typeString) && Enum.IsDefined(typeof(EVisualisationType), typeString))
			{
				properties.Type = (EVisualisationType)Enum.Parse(typeof(EVisualisationType), typeString);
			}
			properties.visStateData = ReadOuterXml(xmlReader);
			return CreateVisualisationType(properties);
		}

        private bool ReadVisualisationOptions(XmlReader xmlReader)
		{
			VisualisationOptionsProperties properties = new VisualisationOptionsProperties();
			properties.Name = xmlReader.GetAttribute("name");
			properties.VisualisationData = ReadOuterXml(xmlReader);
			CreateVisualisationOptions(properties);
			return true;
		}

        private bool ReadWbsSection(XmlReader xmlReader)
		{
			CpiWbsSectionProperties properties = new CpiWbsSectionProperties();
			bool res = false;

			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateWbsSection(properties);
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "wbs":
							res = ReadWbsSectionWbs(xmlReader);
							break;
					}
				}
			}
			return res;
		}

        private bool ReadWbsSectionWbs(XmlReader xmlReader)
		{
			CPIWbsProperties prop = new CPIWbsProperties();
			// A wbs without an ID fails, and its element is left for the section loop to walk.
			if (!string.IsNullOrEmpty(xmlReader.GetAttribute("ID")))
			{
				prop.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			}
			else
			{
				return false;
			}
			prop.Name = xmlReader.GetAttribute("name");
			prop.Data = ReadOuterXml(xmlReader);

			// The whole wbs element becomes Data before the hook is called.
			return (prop.Data == null) || CreateWbsSectionWbs(prop);
		}

        private bool ReadSim4DSection(XmlReader xmlReader)
		{
			bool res = false;
			CpiSim4DSectionProperties properties = new CpiSim4DSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateSim4DSection(properties);
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "act2qto":
							res = ReadAct2Qto(xmlReader);
							break;
                        case "setSection":
					        res = ReadSetSection(xmlReader);
					        break;
					}
				}
			}
			return res;
		}

        private bool ReadAct2Qto(XmlReader xmlReader)
		{
			Act2QtoProperties properties = new Act2QtoProperties();
			// A missing actID fails; a missing vtID just leaves VtID unset.
			if (!string.IsNullOrEmpty(xmlReader.GetAttribute("actID")))
			{
				properties.ActID = GetExternalID(xmlReader.GetAttribute("actID"));
			}
			else
			{
				return false;
			}
			if (!string.IsNullOrEmpty(xmlReader.GetAttribute("vtID")))
			{
				properties.VtID = GetExternalID(xmlReader.GetAttribute("vtID"));
			}
			properties.Data = ReadOuterXml(xmlReader);

			return CreateSim4DAct2Qto(properties);
		}

        private bool ReadPerformanceFactorSection(XmlReader xmlReader)
		{
			bool res = false;
			CpiPerformanceFactorSectionProperties properties = new CpiPerformanceFactorSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreatePerformanceFactorSection(properties);
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						// Top-level groups get a null parent. Factors inside a group are consumed
						// by the group reader, so this loop only meets factors that sit directly
						// in the section.
						case "perfFactorGroup":
							res = ReadPerformanceSectionPerfactorGroup(xmlReader, null);
							break;

						case "perfFactor":
							res = ReadPerformanceSectionPerfactor(xmlReader);
							break;
					}
				}
			}
			return res;
		}

        /// <summary>
        /// Reads the group's children with the outer reader, recursing for nested groups, until its
        /// own end tag. An empty group has no children and no end tag, so it ends at its start. A
        /// null group, or a factor without an ID, returns false.
        /// </summary>
        private bool ReadPerformanceSectionPerfactorGroup(XmlReader xmlReader, IPerformanceFactorGroup parentGrp)
		{
			PerformanceFactorGroupProperties properties = new PerformanceFactorGroupProperties();
			if (!string.IsNullOrEmpty(xmlReader.GetAttribute("ID")))
			{
				properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			}
			else
			{
				return false;
			}
			properties.Name = xmlReader.GetAttribute("name");
			properties.Desc = xmlReader.GetAttribute("desc");

			IPerformanceFactorGroup theGroup = CreatePerformanceFactorGroup(properties, parentGrp);

			if (theGroup != null)
			{
				if (xmlReader.IsEmptyElement)
				{
					return true;
				}
				while (xmlReader.Read())
				{
					if (xmlReader.IsStartElement())
					{
						if (xmlReader.Name == "perfFactor")
						{
							PerformanceFactorProperties pfProperties = new PerformanceFactorProperties();
							if (!string.IsNullOrEmpty(xmlReader.GetAttribute("ID")))
							{
								pfProperties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
							}
							else
							{
								return false;
							}
							pfProperties.Name = xmlReader.GetAttribute("name");
							pfProperties.Desc = xmlReader.GetAttribute("desc");
							pfProperties.Unit = xmlReader.GetAttribute("unit");
							// The factor's whole element, with its data children, becomes Data.
							pfProperties.Data = ReadOuterXml(xmlReader);

							if (!CreatePerformanceFactorForGroup(pfProperties, theGroup))
							{
								return false;
							}
						}
						else if (xmlReader.Name == "perfFactorGroup")
						{
							// The nested group's result is not checked; the loop carries on with
							// the next node.
							ReadPerformanceSectionPerfactorGroup(xmlReader, theGroup);
						}
					}
					else if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name == "perfFactorGroup"))
					{
						return true;
					}
				}
			}

			return false;
		}

        private bool ReadPerformanceSectionPerfactor(XmlReader xmlReader)
		{
			PerformanceFactorProperties properties = new PerformanceFactorProperties();
			if (!string.IsNullOrEmpty(xmlReader.GetAttribute("ID")))
			{
				properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			}
			else
			{
				return false;
			}
			properties.Name = xmlReader.GetAttribute("name");
			properties.Desc = xmlReader.GetAttribute("desc");
			properties.Unit = xmlReader.GetAttribute("unit");
			properties.Data = ReadOuterXml(xmlReader);

			// A factor with empty Data counts as success without calling the hook.
			return string.IsNullOrEmpty(properties.Data) || CreatePerformanceFactor(properties);
		}

        private bool ReadActivitySection(XmlReader xmlReader)
		{
			bool res = false;
			ActivitySectionProperties properties = new ActivitySectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			CreateActivitySection(properties);
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
					switch (reader.Name)
					{
						case "schedule":
							res = ReadActivitySectionSchedule(xmlReader);
							break;
                        case "setSection":
                            res = ReadSetSection(xmlReader);
                            break;
                        case "propertySection":
                            // skip, if properties are filtered
                            if (Filter.IsSectionExcluded(typeof(ICpiActivitySection), typeof(ICpiPropertySection)))
                            {
                                break;
                            }
                            res = ReadPropertySection(xmlReader);
						    break;
					}
				}
			}
			return res;
		}

        private bool ReadActivitySectionSchedule(XmlReader xmlReader)
		{
			ScheduleProperties properties = new ScheduleProperties();
			properties.ID = GetExternalID(xmlReader.GetAttribute("ID"));
			// A schedule without an ID is rejected.
			if (string.IsNullOrEmpty(properties.ID))
			{
				return false;
			}
			properties.Name = xmlReader.GetAttribute("name");
			properties.Ref = xmlReader.GetAttribute("ref");
			string duration = xmlReader.GetAttribute("duration");
			if (!string.IsNullOrEmpty(duration))
			{
                // Duration is an xs:duration: "PT8H" gives 8 hours and "P1DT2H" 26 hours; a
                // malformed value makes XmlConvert throw.
                properties.Duration = new TimeSpan();
                properties.Duration = System.Xml.XmlConvert.ToTimeSpan(duration);
			}
			properties.Data = ReadOuterXml(xmlReader);
			if (!CreateActivitySectionSchedule(properties))
			{
				return false;
			}
			return true;
		}

        private bool ReadLoggingSection(XmlReader xmlReader)
		{
			LoggingSectionProperties properties = new LoggingSectionProperties();
			properties.Version = xmlReader.GetAttribute("version");
			CheckSectionVersion(properties.Version);
			// Messages and level definitions go to the section this hook returns.
			_currentSection = CreateLoggingSection(properties);

            bool res = false;
			XmlReader reader = xmlReader.ReadSubtree();
			while (reader.Read())
			{
				if (reader.IsStartElement())
				{
                    switch (reader.Name)
                    {
                        case "msgGrp":
                            res = ReadMsgGrp(xmlReader);
                            break;
                        case "levelDef":
                            res = ReadLevelDef(xmlReader);
                            break;
                        case "msgInfo":
                            res = ReadMsgInfo(xmlReader);
                            break;
                        case "setSection":
                            res = ReadSetSection(xmlReader);
                            break;
                    }
                }
			}
			return res;
		}

        private bool ReadLevelDef(XmlReader reader)
        {
            LevelDefProperties properties = new LevelDefProperties();
            // The whole level definition is handed over as raw XML.
            properties.xmlData = ReadOuterXml(reader);

            return CreateLevelDef(properties);
        }

        private bool ReadMsgGrp(XmlReader reader)
        {
            MsgGrpProperties properties = new MsgGrpProperties();
            // A group counts as read only when the hook returns one.
            properties.ID = GetExternalID(reader.GetAttribute("ID"));
            properties.Description = GetStringInstance(reader.GetAttribute("description"));
            _currentMsgGroup = CreateMsgGrp(properties);

            return _currentMsgGroup != null;
        }

        private bool ReadMsgInfo(XmlReader reader)
        {
            MsgInfoProperties properties = new MsgInfoProperties();
            properties.Module = GetStringInstance(reader.GetAttribute("module"));
            properties.RefLevelID = String.Empty;
            var levelId = reader.GetAttribute("levelRefID");
            if (!String.IsNullOrEmpty(levelId))
            {
                properties.RefLevelID = GetExternalID(levelId);
            }
            // The timestamp is kept as the nullable result of the attribute read.
            properties.TimeStamp = reader.GetAttributeAsDateTime("timeStamp");
            // Enum.Parse matches names case-sensitively: a missing type throws
            // ArgumentNullException and an unknown name throws ArgumentException, aborting the
            // read.
            properties.Type = (EMsgInfoType)Enum.Parse(typeof(EMsgInfoType), reader.GetAttribute("type"));
            properties.xmlData = ReadOuterXml(reader);

            return CreateMsgInfo(properties, _currentMsgGroup);
        }

        private bool ReadContent(XmlReader xmlReader)
		{
			// With a non-empty filter, builds the list of wanted sections from the file's content
			// list so the read can stop once they are done. Example: objectSection and unitSection
			// listed and both included with geometry not skipped gives objectSection,
			// objectDataSection and unitSection. The reader ends on the content end tag.
			if (_filter != null && !_filter.IsEmpty())
			{
				_sections = new HashSet<string>();
				XmlReader reader = xmlReader.ReadSubtree();
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						switch (reader.Name)
						{
							case "section":
								string secName = xmlReader.GetAttribute("name");
								if (ModelFilter.IsSectionIncluded(Filter, secName))
								{
									if (!_sections.Contains(secName))
									{
										_sections.Add(secName);
									}
								}

								if (secName == "objectSection")
								{
									// if ObjectDataSection is included or if ObjectSeciton included but not GeometryOption.Skip
									if (ModelFilter.IsSectionIncluded(Filter, "objectDataSection") || ( ModelFilter.IsSectionIncluded(Filter, "objectSection") && GeometryOption != EGeometryOption.Skip))
									{
										secName = "objectDataSection";
										if (!_sections.Contains(secName))
										{
											_sections.Add(secName);
										}
									}
								}
								break;
						}
					}
				}
			}
			return true;
		}

        private bool ReadObjects(XmlReader xmlReader)
		{
			// The version is compared as text, so "1.40" does not match "1.4" and goes to
			// OnVersionCheckFailed.
			ReadContext(xmlReader, _cpiFileName, ref _theFileContext);
			if (_theFileContext.CPIVersion != "1.4")
			{
				if (!OnVersionCheckFailed(_theFileContext.CPIVersion))
			    {
				    throw new Exception(String.Format(CALBETO.Visual.Components.Localization.Properties.Resources.Components_ERR_CpiVersionCheck, _cpiFileName, _theFileContext.CPIVersion, "1.4"));
			    }
			}

			// Append keeps the context already built, so the appended file's header is read and
			// checked but not applied.
			if (ReadMode != EReadMode.Append)
			{
				CreateCPIContext(_theFileContext);
			}

			return true;
		}

		private static bool ReadContext(XmlReader xmlReader, string cpiFileName, ref CpiContextProperties contextProps)
		{
			// Copies the header attributes, and missing ones become null. CpiFileName is the path
			// given by the caller, not a value from the file. Static, so ReadCpiXmlContext shares
			// it.
			contextProps.CPIVersion = xmlReader.GetAttribute("cpiversion");
			contextProps.CreatedBy = xmlReader.GetAttribute("createdBy");
			contextProps.CreatedDate = xmlReader.GetAttribute("created");
			contextProps.ProjectId = xmlReader.GetAttribute("projectID");
			contextProps.SourceApp = xmlReader.GetAttribute("sourceApp");
			contextProps.SourceFormat = xmlReader.GetAttribute("sourceFormat");

			// should be the exact name, even with upper/lower case and spaces, but without file extension
			contextProps.OriginFileName = xmlReader.GetAttribute("sourceFileName");

            contextProps.CpiFileName = cpiFileName;
			contextProps.ChangedBy = xmlReader.GetAttribute("changedBy");

            return true;
		}

        private bool ReadIdMapping(XmlReader xmlReader)
		{
			// Replaces the ID map with the entries of this element. An empty element leaves the
			// current map as it is and returns true.
			bool res = false;

			if (xmlReader.IsEmptyElement)
			{
				return true;
			}

			_externalID.Clear();
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					if (xmlReader.Name == "ID")
					{
						// Dictionary.Add throws for a repeated k or a missing k, and either aborts
						// the read.
						_externalID.Add(xmlReader.GetAttribute("k"), xmlReader.GetAttribute("v"));
					}
					else
					{
						res = false;
						break;
					}
				}
				else if (xmlReader.NodeType == XmlNodeType.EndElement)
				{
					if (xmlReader.Name != "ID")
					{
						// The first end tag that is not an ID's own is the IDMapping end tag; the
						// reader is left on it for CloseElement.
						res = true;
						break;
					}
				}
			}

			return res;
		}

		private static void ReadIdMapping(XmlReader xmlReader, HashSet<string> idList)
		{
			// Same walk as the instance version, but only the mapped values are collected and
			// nothing throws on duplicates.
			if (xmlReader.IsEmptyElement)
			{
				return;
			}

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element)
				{
                    if (xmlReader.Name == "ID")
                    {
                        idList.Add(xmlReader.GetAttribute("v"));
                    }
                    else
                    {
                        break;
                    }
                }
                else if ((xmlReader.NodeType == XmlNodeType.EndElement) && (xmlReader.Name != "ID"))
                {
                    break;
                }
            }
		}

        #endregion

        #region xml helper

        private string ReadOuterXml(XmlReader xmlReader)
        {
            // Returns the current element with its attributes and children as markup. Reading
            // through a subtree reader that is then disposed leaves the outer reader on the
            // element's end tag, or on the element itself when it is empty, so the caller's loop
            // reads on after it.
            string xmlSubData = string.Empty;
            using (XmlReader subData = xmlReader.ReadSubtree())
            {
                subData.Read();
                xmlSubData = subData.ReadOuterXml();
            }
            return xmlSubData;
        }

        /// <summary>
        /// Skips the element through a subtree reader, so the outer reader ends up on the element's
        /// end tag and the loop over the enclosing subtree reads on with the node after it.
        /// </summary>
        private static void SkipToEndTag(XmlReader xmlReader)
        {
            xmlReader.ReadSubtree().Close();
        }

		private string ReadInnerXml(XmlReader xmlReader)
		{
			_implicitlyClosedElement = xmlReader.Name;
			return xmlReader.ReadInnerXml();
		}

		private static string ConvertRGBToString(XmlReader xmlReader)
		{
			StringBuilder col = new StringBuilder(25);
			col.Append(xmlReader.GetAttribute("r") + ' ');
			col.Append(xmlReader.GetAttribute("g") + ' ');
			col.Append(xmlReader.GetAttribute("b") + ' ');
			col.Append(xmlReader.GetAttribute("a"));
			return col.ToString();
		}

		private static string ConvertRGBToString(XPathNavigator navigator, string colorTag, string uri)
		{
			XPathNodeIterator iter = navigator.Select(colorTag);
			string col = string.Empty;

			if (iter.Count > 0)
			{
				iter.MoveNext();
				col = col + iter.Current.GetAttribute("r", uri) + ' ';
				col = col + iter.Current.GetAttribute("g", uri) + ' ';
				col = col + iter.Current.GetAttribute("b", uri) + ' ';
				col = col + iter.Current.GetAttribute("a", uri) + ' ';
			}
			return col;
		}


		/// <summary>
		/// Fixes the letter case of known data type names; for example, "XS:DATETIME" or
		/// "xs:datetime" becomes "xs:dateTime". Unknown names come back unchanged, and a null
		/// argument throws in ToUpper.
		/// </summary>
		public static string GetNormalizedDataType(string dataType)
		{
			switch (dataType.ToUpper())
			{
				case "XS:STRING":
					dataType = "xs:string";
					break;
				case "XS:DOUBLE":
					dataType = "xs:double";
					break;
				case "XS:IDREF":
					dataType = "xs:IDREF";
					break;
				case "XS:ID":
					dataType = "xs:ID";
					break;
				case "XS:DATETIME":
					dataType = "xs:dateTime";
					break;
				case "XS:DATE":
					dataType = "xs:date";
					break;
				case "XS:TIME":
					dataType = "xs:time";
					break;
				case "XS:BOOLEAN":
					dataType = "xs:boolean";
					break;
				case "XS:LONG":
					dataType = "xs:long";
					break;
				case "XS:BASE64BINARY":
					dataType = "xs:base64Binary";
					break;
				case "COORDS3D":
					dataType = "coords3D";
					break;
			}
			return dataType;
		}

		private object ConvertPropertyValueToObject(string valueAsString, ref string dataType)
		{
			// Picks the value's type from the normalised name. ID and IDREF values go through the
			// ID map, base64 and unknown types are kept as interned strings, and the typed names
			// are converted by CpiXmlConvert, which may also change dataType through the ref
			// parameter. When a conversion yields null, a warning is printed and the raw text is
			// returned instead.
			object val = null;
			switch (dataType)
			{
				case "xs:IDREF":
					val = this.GetExternalID(valueAsString);
					break;

				case "xs:ID":
					val = this.GetExternalID(valueAsString);
					break;

				case "xs:base64Binary":
					val = GetStringInstance(valueAsString);
					break;

				case "xs:dateTime":
				case "xs:date":
				case "xs:time":
				case "xs:double":
				case "xs:long":
				case "xs:boolean":
				case "coords3D":
					val = CpiXmlConvert.ConvertStringToObject(valueAsString, ref dataType);
				    break;

				default:
					val = GetStringInstance(valueAsString);
					break;
			}

			if (val == null)
			{
				Console.WriteLine(string.Format("CPI-Property with wrong data type! Property value: {0}, data type: {1}", valueAsString, dataType));
			}

            if (val == null)
            {
                return valueAsString;
            }

			return val;
		}

		private string GetGeometryBlob(XmlReader xmlReader)
		{
            // The element name stays marked as implicitly closed until the main loop next calls
            // CloseElement and MoveToNextElement.
            string xmlSubData = ReadOuterXml(xmlReader);
			_implicitlyClosedElement = xmlReader.Name;
            return xmlSubData;
		}

        #endregion

        #region static service

        /// <summary>
        /// Removes the space before self-closing slashes and whitespace between tags: "&lt;a
        /// /&gt;", a line break and "&lt;b/&gt;" become "&lt;a/&gt;&lt;b/&gt;".
        /// </summary>
        protected static string CleanXmlString(string xmlstream)
        {
            // modify invalid string
            string removeHTMLStart = xmlstream.Replace(" />", "/>");
            Regex regex = new Regex(">\\s*<");
            return (regex.Replace(removeHTMLStart, "><"));
        }

        #endregion

        #region monitoring

		// no more sections to read -> stop reading
		private void ReadingSectionFinished(string sectionName)
		{
			// A section not in the list, or any name when the list is null, is ignored.
			if ((_sections != null) && _sections.Contains(sectionName))
			{
				_sections.Remove(sectionName);
			}
		}

		// check is file reading has to stop because no of interested sections has been processed
		private bool StopReading()
		{
            // Stops when the progress monitor asks to interrupt or when every wanted section has
            // been read. With no section list, only an interrupt stops the loop early.
            if (ProgressMonitor != null && ProgressMonitor.Interrupt)
			{
				return true;
			}

			if ((_sections != null) && (_sections.Count == 0))
			{
				return true;
			}

			return false;
		}

        #endregion

        #region unit handling

        private void PushUnit(string unit, string objectId)
        {
            // Interns the unit, and a null or empty unit inherits the one on top of the stack.
            // Example: objectSection with unit mm, a container without a unit gets mm, and a
            // nested container with unit m gives its objects m until its end tag pops it. With an
            // empty stack the missing unit is pushed as it is.
            unit = GetStringInstance(unit);
            string currentUnit = unit;
            if ((unit == null) || (unit.Length == 0))
            {
                // not the root container for objectSection
                if (_unitStack.Count > 0)
                {
                    currentUnit = _unitStack.Peek().UnitName;
                }
            }
            _unitStack.Push(new Unit(currentUnit, objectId));
        }

        private void PopUnit()
        {
            // Stack.Pop throws on an empty stack, so every pop must match an earlier PushUnit.
            _unitStack.Pop();
        }
        #endregion

	}
}
