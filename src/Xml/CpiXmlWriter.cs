/*
 * Serializes an in-memory CPI model to XML, either as a full objects document or as a basic-stream
 * document, straight to a file or through a ZIP tool for names ending in .cpi. A write runs in two
 * passes: a mapping pass walks every section the filter lets through, checks that each defining ID
 * occurs once and builds _localID, which replaces each original ID with a short number; then the
 * section writers emit elements and pass every ID and IDREF through LocalID. The table is written
 * as an IDMapping element before the sections, so a reader has every number before it meets one.
 * The object section must be written before objectDataSection, because WriteObject3D registers
 * each written 3D object in the section's cache and WriteDataSection reads that cache. The ID
 * table, uniqueness set, container set and current section are instance fields reset at the start
 * of each mapping pass, so one instance serves one write at a time.
 */
using CALBETO.Visual.Components.CPI.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Localization.Properties;

namespace CALBETO.Visual.Components.CPI.Xml
{
    /// <summary> This class implements the functions for writing CPI-files.
    /// </summary>
    public class CpiXmlWriter
    {
        #region // internal variables

        /// <summary>
        /// Original ID to local number, as a decimal string starting at "1", for the current write.
        /// LocalID falls back to the original ID for any key not found here, so IDs skipped by the
        /// filter, and every ID when DoIDMapping is off, come out unchanged.
        /// </summary>
        private Dictionary<string, string> _localID = new Dictionary<string, string>();
        /// <summary>
        /// Defining IDs met during the current mapping pass. CheckForUniqueId throws when one is
        /// seen twice, which makes uniqueness a rule across all sections of one document, not just
        /// within one section. MapIDs empties it again once the pass ends.
        /// </summary>
        private HashSet<string> _uniqueIDs = new HashSet<string>();
        /// <summary>
        /// Containers the mapping pass found non-empty and not excluded. With DoIDMapping on,
        /// WriteContainer writes only members of this set, and the object section writer consults
        /// it to decide whether a root container has anything to write; with mapping off it stays
        /// empty.
        /// </summary>
        private HashSet<IContainer> _containerDict = new HashSet<IContainer>();

        /// <summary>
        /// Represents the last called writing section obj,
        /// it's useful for writing geoObj3d and for that object that require the unit
        /// </summary>
        private ICpiSection _currentSection;

        /// <summary>
        /// Defines the model content but also certain values in a model, like Ids, that result from other values in the content
        /// </summary>
        private ModelFilter _filter = new ModelFilter();
        /// <summary>
        /// Next number handed out by AddToIDMapping. MapIDs later throws these numbers away and
        /// renumbers in key order, whereas MapIDsBS keeps them, so basic-stream numbers follow the
        /// order in which IDs were visited.
        /// </summary>
        private int _idCounter;

        #endregion

        /// <summary> Initializes a new instance of the <see cref="CpiXmlWriter"/> class. 
        /// </summary>
        public CpiXmlWriter()
        {
            // Defaults: no compressed layout, no progress wrapper and ID remapping on.
            ConfigureCompressedCpi = false;
            ProgressMonitor = null;
            DoIDMapping = true;
        }

        /// <summary> Optional monitor to control export progress.
        /// </summary>
        public ProgressMonitor ProgressMonitor { get; set; }

        /// <summary> Shows, if according to new CPI-specification a less number of CPI-files
        /// in a ZIP-file are to be exported. Default is false ( 02/09).
        /// </summary>
        public bool ConfigureCompressedCpi { get; set; }

        /// <summary> List of model content selectors like included/excluded sections or objects.
        /// </summary>
        /// <remarks> Anything assigned to it won't be backed-up when serializing the class, nor a custom's CpiZipTool.
        /// A value of null will be treated as an empty filter. </remarks>
        public ModelFilter Filter
        {
            get { return _filter; }
            set
            {
                // Assigning null gives the writer a new empty filter, so the writer always has a
                // filter object and one assigned before is left as it is.
                if (value != null)
                {
                    _filter = value;
                }
                else
                {
                    _filter = new ModelFilter();
                }
            }
        }

        /// <summary> Provides a ZIP utility to handle file reads and file writes when using compressed files.
        /// </summary>
        public ICpiZipTool CpiZipTool { get; set; }

        /// <summary> Remaps object IDs to other values. This property is 'true' by default.
        /// </summary>
        /// <remarks> This value should only be set to false if you know what you're doing. At the stage
        /// where you have the model in a cpi-objects format, Ids are in use (mPositionId etc.), but also
        /// IDREFs, referencing those Ids. If you make modifications and you don't update the IDREFs correctly,
        /// the cpi file will be invalid. The writer can remap Ids and IDREFs at the last stage to ensure a
        /// valid cpi file even if the model isn't in a consistent state, which is not uncommon with Api applications.
        /// For example: objectDataSection/object3D without an accompanying objectDataSection/data3D won't be
        /// written unless idMapping is set to false.
        /// </remarks>
        public bool DoIDMapping { get; set; }

        /// <summary> Writes cpi-objects to a specified path. For writing cpi-files asynchroniously use the class
        /// CALBETO.Visual.Components.CPI.CpiAsyncWrite.
        /// </summary>
        /// <param name="cpiObjects">The cpi-objects of the file to be exported.</param>
        /// <param name="cpiFileName">The path and name to which a file is to be written.</param>
        /// <param name="isBsFile">Specifies, if exported cpi file is bs-file (basic-stream). Default is 'false'.</param>
        public void WriteCpiFile(ICpiObjects cpiObjects, string cpiFileName, bool isBsFile)
        {
            // The context is refreshed before any output is opened, because WriteContextAttributes
            // reads it when the root element is written. This call sits outside the try, so if it
            // throws, the file info below is not updated.
            UpdateCpiContext(cpiObjects.Context);

            try
            {
                // Files ending in ".cpi" (any case, in any culture) go to the ZIP tool, and when no
                // tool is assigned nothing is written for them.
                if (cpiFileName.ToLowerInvariant().EndsWith(".cpi"))
                {
                    // The ZIP tool is handed this writer along with the objects and the bs flag.
                    // With no tool set, a .cpi target gets nothing written here, yet the finally
                    // block below still records its path.
                    if (CpiZipTool != null)
                    {
                        CpiZipTool.WriteCompressedCpiFile(cpiObjects, cpiFileName, isBsFile, this);
                    }
                }
                else
                {
                    if (ProgressMonitor != null)
                    {
                        // The file stream is wrapped so every byte written passes through the
                        // progress monitor. The inner using disposes the XML writer first,
                        // flushing its buffer through the wrapper, and only then the wrapper and
                        // the file.
                        using (var outStream = new ProgressStreamWrapper(File.Create(cpiFileName), ProgressMonitor))
                        using (var xmlTextWriter = new XmlTextWriter(outStream, Encoding.UTF8))
                        {
                            WriteCpiXml(xmlTextWriter, cpiObjects, cpiFileName, isBsFile);
                        }
                    }
                    else
                    {
                        // Without a monitor, XmlTextWriter opens the path itself, creating the
                        // file or overwriting one that exists.
                        using (var xmlTextWriter = new XmlTextWriter(cpiFileName, Encoding.UTF8))
                        {
                            WriteCpiXml(xmlTextWriter, cpiObjects, cpiFileName, isBsFile);
                        }
                    }
                }
            }
            finally
            {
                // update context and filename
                var context = cpiObjects.Context as CpiContext;
                // Runs even when writing failed. Example: a context that already names a.xml keeps
                // that path when the model is written to b.xml, but takes its LastWriteTime from
                // b.xml.
                UpdateFileInfo(context, cpiFileName);
            }
        }

        /// <summary> Exports a complete cpi-tree to a xml-file.
        /// </summary>
        /// <param name="xmlTextWriter">Controls writing xml data.</param>
        /// <param name="cpiObjects">Specifies the cpi-objects to be exported.</param>
        /// <param name="cpiFileName">Controls target path and name of the file.</param>
        /// <param name="isBsFile">Specifies, if exported cpi file is bs-file (basic-stream). Default is 'false'.</param>
        public void WriteCpiXml (XmlTextWriter xmlTextWriter, ICpiObjects cpiObjects, string cpiFileName, bool isBsFile)
        {
            try
            {
                // Indentation only changes whitespace. WriteStartDocument emits the XML
                // declaration naming the writer's encoding, which is UTF-8 when called from
                // WriteCpiFile.
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.WriteStartDocument();

                // The bs layout carries only the basic-stream section; every other section appears
                // only in the objects layout.
                if (isBsFile)
                {
                    WriteBsSection(cpiObjects, xmlTextWriter);
                }
                else
                {
                    WriteObjects(cpiObjects, xmlTextWriter);
                }
                // WriteEndDocument closes any element still open before the document ends.
                xmlTextWriter.WriteEndDocument();
            }
            catch (Exception ex)
            {
                // The failure is rethrown with the localized file name and the original message.
                // The new exception takes the caught one as its inner exception.
                var mess = string.Format(Resources.Components_TXT_WritingFileFailed, cpiFileName);
                mess += "\n\n";
                mess += Resources.Components_TXT_Details + "\n";
                mess += ex.Message;
                throw new Exception(mess, ex);
            }
        }

        /// <summary> Updates internal values in order to ensure a valid context when Writing a CPI file.
        /// </summary>
        /// <remarks> When context is serialized, certain values are not saved. For example: the treeHandler.
        /// </remarks>
        /// <param name="cpiContext">Context related to a CPI file.</param>
        public static void UpdateCpiContext (ICpiContext cpiContext)
        {
            // Only the concrete CpiContext is refreshed; any other ICpiContext implementation, or
            // null, passes through unchanged.
            var context = cpiContext as CpiContext;
            if (context != null)
            {
                context.UpdateInternalValues();
            }
        }

        /// <summary>
        /// Stores the full target path only when the context has none yet, and always refreshes
        /// LastWriteTime from what the file system reports for the target.
        /// </summary>
        private void UpdateFileInfo(CpiContext context, string fileName)
        {
            var fileInfo = new FileInfo(fileName);
            if (string.IsNullOrEmpty(context.CpiFileNameAndPath))
            {
                // FullName is absolute, so a relative file name is stored resolved against the
                // current directory.
                context.CpiFileNameAndPath = fileInfo.FullName;
            }
            // The timestamp comes from the file system, not from the clock, so it is the file's
            // own write time.
            context.LastWriteTime = fileInfo.LastWriteTime;
        }

        private bool CanWrite(ICpiSection section, Type sectionType)
        {
            // objectDataSection has no object of its own: it is the geometry of the object
            // section. Its test therefore needs an object section that contains geometry and a
            // filter that includes the data section below the object section; emptiness is not
            // checked for this case.
            if (sectionType == typeof(ICpiObjectDataSection))
            {
                var objSection = section as ICpiObjectSection;
                return (objSection != null && objSection.ContainsGeometry() &&
                        ModelFilter.IsSectionIncluded(Filter, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection)));
            }

            // Every other section is writable when present, not empty and included by the filter.
            // The content list, the mapping pass and the section bodies all call this same test,
            // so they agree on which sections appear.
            return (section != null && !section.IsEmpty() && ModelFilter.IsSectionIncluded(Filter, sectionType));
        }

        private void WriteObjects(ICpiObjects myObject, XmlTextWriter myXmlWriter)
        {
            // Root element of the objects layout. The schema namespace and location are written as
            // plain attributes with their prefixes spelled out in the names.
            myXmlWriter.WriteStartElement("objects");
            myXmlWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            myXmlWriter.WriteAttributeString("xsi:noNamespaceSchemaLocation", "CPI-Objects.xsd");

            WriteContextAttributes(myObject.Context, myXmlWriter);

            // The content element lists, as empty section elements, every section the body below
            // will hold, in the same order and with the same CanWrite tests. A section added in
            // one place needs the matching entry in the other list and in MapIDs.
            myXmlWriter.WriteStartElement("content");

            myXmlWriter.WriteAttributeString("version", Core.VERSION_CONTENT);

            if (CanWrite(myObject.ObjectSection, typeof(ICpiObjectSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "objectSection");
                myXmlWriter.WriteEndElement();
            }
            if (CanWrite(myObject.TopologySection, typeof(ICpiTopologySection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "topologySection");
                myXmlWriter.WriteEndElement();
            }
            if (CanWrite(myObject.FitSection, typeof(ICpiFitSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "fitSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.UnitSection, typeof(ICpiUnitSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "unitSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.CurrencySection, typeof(ICpiCurrencySection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "currencySection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.VisualisationSection, typeof(ICpiVisualisationSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "visualisationSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.ClashSection, typeof(ICpiClashSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "clashSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.ActivitySection, typeof(ICpiActivitySection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "activitySection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.PerformanceFactorSection, typeof(ICpiPerformanceFactorSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "performanceFactorSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.Sim4DSection, typeof(ICpiSim4DSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "sim4DSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.WbsSection, typeof(ICpiWbsSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "wbsSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.WorkingSpaceSection, typeof(ICpiWorkingSpaceSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "workingSpaceSection");
                myXmlWriter.WriteEndElement();
            }

            // objectDataSection is listed near the end, matching its place among the bodies; it is
            // derived from the object section rather than being a section of its own.
            if (CanWrite(myObject.ObjectSection, typeof(ICpiObjectDataSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "objectDataSection");
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(myObject.LoggingSection, typeof(ICpiLoggingSection)))
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "loggingSection");
                myXmlWriter.WriteEndElement();
            }

            // Closes content before the ID table and the section bodies, which are its siblings
            // under objects.
            myXmlWriter.WriteEndElement();

            // The mapping must be complete before any section body is written, because every body
            // passes its IDs through LocalID, which reads the table built here.
            MapIDs(myObject);
            // The table precedes the sections so a reader can resolve each number as soon as it
            // appears.
            WriteIDMapping(myXmlWriter);

            // write sections
            if (CanWrite(myObject.ObjectSection, typeof(ICpiObjectSection)))
            {
                // Writing the object section sets _currentSection and registers each written 3D
                // object in the section cache; WriteDataSection near the end reads those
                // registrations, so this call has to come first.
                WriteSection(myObject.ObjectSection, myXmlWriter);
            }
            if (CanWrite(myObject.TopologySection, typeof(ICpiTopologySection)))
            {
                WriteSection(myObject.TopologySection, myXmlWriter);
            }
            if (CanWrite(myObject.FitSection, typeof(ICpiFitSection)))
            {
                // Sections that take the context get it passed along; in these writers it is only
                // handed further down or used as a null guard in the performance factor and sim4D
                // sections.
                WriteSection(myObject.Context, myObject.FitSection, myXmlWriter);
            }
            if (CanWrite(myObject.UnitSection, typeof(ICpiUnitSection)))
            {
                WriteSection(myObject.Context, myObject.UnitSection, myXmlWriter);
            }
            if (CanWrite(myObject.CurrencySection, typeof(ICpiCurrencySection)))
            {
                WriteSection(myObject.CurrencySection, myXmlWriter);
            }
            if (CanWrite(myObject.VisualisationSection, typeof(ICpiVisualisationSection)))
            {
                WriteSection(myObject.Context, myObject.VisualisationSection, myXmlWriter);
            }
            if (CanWrite(myObject.ClashSection, typeof(ICpiClashSection)))
            {
                WriteSection(myObject.ClashSection, myXmlWriter);
            }
            if (CanWrite(myObject.ActivitySection, typeof(ICpiActivitySection)))
            {
                WriteSection(myObject.Context, myObject.ActivitySection, myXmlWriter);
            }
            if (CanWrite(myObject.PerformanceFactorSection, typeof(ICpiPerformanceFactorSection)))
            {
                WriteSection(myObject.Context, myObject.PerformanceFactorSection, myXmlWriter);
            }
            if (CanWrite(myObject.Sim4DSection, typeof(ICpiSim4DSection)))
            {
                WriteSection(myObject.Context, myObject.Sim4DSection, myXmlWriter);
            }
            if (CanWrite(myObject.WbsSection, typeof(ICpiWbsSection)))
            {
                WriteSection(myObject.WbsSection, myXmlWriter);
            }
            if (CanWrite(myObject.WorkingSpaceSection, typeof(ICpiWorkingSpaceSection)))
            {
                WriteSection(myObject.WorkingSpaceSection, myXmlWriter);
            }
            if (CanWrite(myObject.ObjectSection, typeof(ICpiObjectDataSection)))
            {
                // Geometry is written after every section that may register cached objects; only
                // the logging section follows it.
                WriteDataSection(myObject.ObjectSection, myXmlWriter);
            }
            if (CanWrite(myObject.LoggingSection, typeof(ICpiLoggingSection)))
            {
                WriteSection(myObject.LoggingSection, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary> Exports cpi-objects into bs-stream.
        /// </summary>
        /// <remarks> Only basic stream is written to a xxx.bs - file. 
        /// </remarks>		
        /// <param name="cpiobjects">The cpi-objects of the file to be exported.</param>
        /// <param name="myXmlWriter">Controls writing xml data.</param>
        public void WriteBsSection(ICpiObjects cpiobjects, XmlTextWriter myXmlWriter)
        {
            // Same root element and context attributes as the objects layout, so a bs file carries
            // the same provenance.
            myXmlWriter.WriteStartElement("objects");
            myXmlWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            myXmlWriter.WriteAttributeString("xsi:noNamespaceSchemaLocation", "CPI-Objects.xsd");

            WriteContextAttributes(cpiobjects.Context, myXmlWriter);

            myXmlWriter.WriteStartElement("content");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_CONTENT);
            // The content list names bsSection only when it holds something; the section body
            // below is written in either case.
            if (!cpiobjects.BsSection.IsEmpty())
            {
                myXmlWriter.WriteStartElement("section");
                myXmlWriter.WriteAttributeString("name", "bsSection");
                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteEndElement();

            // MapIDsBS clears the shared state the same way as MapIDs and builds the table for
            // this layout, but does not renumber in key order.
            MapIDsBS(cpiobjects);
            WriteIDMapping(myXmlWriter);
            // The bs section takes the context like the other context-aware writers and passes it
            // down to its types and items.
            WriteSection(cpiobjects.Context, cpiobjects.BsSection, myXmlWriter);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Builds one table entry per distinct ID. The checks run in this order: an ID the filter
        /// does not include is ignored altogether; a defining ID (isRefId false) must pass
        /// CheckForUniqueId, which throws on empty or repeated IDs; an empty reference is dropped;
        /// and only the first sighting of an ID gets a number. Example: definition "A" followed by
        /// reference "A" gives one entry, while two definitions of "A" throw on the second.
        /// </summary>
        private void AddToIDMapping(string id, bool isRefId)
        {
            //check if in Filter
            if (!Filter.IsIdIncluded(id))
            {
                // A filtered ID gets no number and no uniqueness check, so LocalID later writes it
                // as it is.
                return;
            }

            //check if this is a REFID
            if (isRefId == false)
            {
                // References may repeat and may point to IDs defined in other sections, so only
                // definitions are checked.
                CheckForUniqueId(id);
            }
            // return if Id ist empty
            if (string.IsNullOrEmpty(id))
            {
                // Reached only for references here, since an empty definition has already thrown.
                return;
            }

            // add it only if it is not already there 
            if (!_localID.ContainsKey(id))
            {
                // The number is the counter at first sighting; later sightings, definitions or
                // references alike, keep it.
                _localID.Add(id, _idCounter.ToString());
                _idCounter++;
            }
        }

        /// <summary>
        /// Enforces that a defining ID is non-empty and occurs once per mapping pass, across all
        /// sections. Both failures throw a plain Exception with a localized message, and the
        /// duplicate case names the ID.
        /// </summary>
        private void CheckForUniqueId(string uniqueId)
        {
            if (string.IsNullOrEmpty(uniqueId))
            {
                throw new Exception(Resources.Components_TXT_EmptyId);
            }

            if (_uniqueIDs.Contains(uniqueId))
            {
                throw new Exception(string.Format(Resources.Components_TXT_IdNotUnique, uniqueId));
            }
            else
            {
                _uniqueIDs.Add(uniqueId);
            }
        }

        private void MapIDs(ICpiObjects cpiObjects)
        {
            // All three pieces of shared state start empty for every write, so nothing from an
            // earlier write leaks into this one. The clears come before the DoIDMapping test so
            // they happen in both modes.
            _uniqueIDs.Clear();
            _containerDict.Clear();
            _localID.Clear();

            // When this returns early, _containerDict stays empty. WriteContainer then writes
            // every container that the filter does not exclude, as the model stands.
            if (!DoIDMapping)
            {
                return;
            }

            // First-pass numbers start at 1; their values matter only until the renumbering below.
            _idCounter = 1;

            // The order in which sections are walked here only decides at which of two clashing
            // definitions the exception is raised; the final numbers come from the key sort.
            if (CanWrite(cpiObjects.ObjectSection, typeof(ICpiObjectSection)))
            {
                MapIDsObjectSection(cpiObjects.ObjectSection);
            }

            if (CanWrite(cpiObjects.TopologySection, typeof(ICpiTopologySection)))
            {
                MapIDsTopologySection(cpiObjects.TopologySection);
            }

            if (CanWrite(cpiObjects.FitSection, typeof(ICpiFitSection)))
            {
                MapIDsFitSection(cpiObjects.FitSection);
            }

            if (CanWrite(cpiObjects.ClashSection, typeof(ICpiClashSection)))
            {
                MapIDsClashSection(cpiObjects.ClashSection);
            }

            if (CanWrite(cpiObjects.LoggingSection, typeof(ICpiLoggingSection)))
            {
                MapIDsLoggingSection(cpiObjects.LoggingSection);
            }

            if (CanWrite(cpiObjects.Sim4DSection, typeof(ICpiSim4DSection)))
            {
                MapIDsSim4DSection(cpiObjects.Sim4DSection);
            }

            if (CanWrite(cpiObjects.WbsSection, typeof(ICpiWbsSection)))
            {
                MapIDsWbsSection(cpiObjects.WbsSection);
            }

            if (CanWrite(cpiObjects.PerformanceFactorSection, typeof(ICpiPerformanceFactorSection)))
            {
                MapIDsPerformanceFactorSection(cpiObjects.PerformanceFactorSection);
            }

            if (CanWrite(cpiObjects.ActivitySection, typeof(ICpiActivitySection)))
            {
                MapIDsActivitySection(cpiObjects.ActivitySection);
            }

            if (CanWrite(cpiObjects.VisualisationSection, typeof(ICpiVisualisationSection)))
            {
                MapIDsVisualisationSection(cpiObjects.VisualisationSection);
            }

            if (CanWrite(cpiObjects.WorkingSpaceSection, typeof(ICpiWorkingSpaceSection)))
            {
                MapIDsWorkingSpaceSection(cpiObjects.WorkingSpaceSection);
            }

            // The uniqueness set is needed only during the pass, so it is emptied once every
            // section has been walked.
            _uniqueIDs.Clear();

            // Sort now by key, IDs are sorted alphabetically
            var idCounter = 1;
            // Keys are sorted with the default string comparer, which is culture-aware, then
            // numbered from 1. Example: first-pass entries wall-7 = 1 and door-2 = 2 become door-2
            // = "1" and wall-7 = "2", so the numbers do not depend on which section was walked
            // first.
            var locallySorted = _localID.OrderBy(ids => ids.Key).Select(ids => ids.Key);
            var locallyID = new Dictionary<string, string>();
            foreach (var id in locallySorted)
            {
                var newid = idCounter.ToString();
                locallyID.Add(id, newid);
                ++idCounter;
            }

            // The rebuilt table replaces the first-pass one; every LocalID call from here on
            // returns these numbers.
            _localID = locallyID;
        }

        /// <summary>
        /// Walks a WBS category tree depth-first: the category, its positions, then each
        /// subcategory. All of them are defining IDs, so an ID shared between a category and a
        /// position throws.
        /// </summary>
        private void UpdateWBSCategory (ICategory category)
        {
            // A null category adds nothing, just as WriteCategory writes nothing for null.
            if (category == null) return;

            AddToIDMapping(category.ID, false);

            foreach (var pos in category.Positions)
            {
                AddToIDMapping(pos.ID, false);
            }
            foreach (var cat in category.Categories)
            {
                UpdateWBSCategory(cat);
            }
        }

        /// <summary>
        /// Maps the children of a view container, not the container itself: for each child it adds
        /// the child's ID and its views' IDs, then recurses. The top-level container's own ID and
        /// views are added by MapIDsVisualisationSection.
        /// </summary>
        private void UpdateViewContainer (IViewContainer viewContainer)
        {
            foreach (var vc in viewContainer.ViewContainers)
            {
                AddToIDMapping(vc.ID, false);
                foreach (var view in vc.Views)
                {
                    AddToIDMapping(view.ID, false);
                }
                UpdateViewContainer(vc);
            }
        }

        /// <summary>
        /// Maps a performance factor group, its factors, then its subgroups to any depth, the same
        /// nesting WritePerfFactorGroup writes.
        /// </summary>
        private void MapIDsPerformanceGroup (IPerformanceFactorGroup it)
        {
            AddToIDMapping(it.ID, false);

            foreach (var perfFactor in it.PerfFactors)
            {
                AddToIDMapping(perfFactor.ID, false);
            }

            foreach (var perfFactorGroup in it.PerfFactorGroups)
            {
                MapIDsPerformanceGroup(perfFactorGroup);
            }
        }

        /// <summary>
        /// Maps the object section's materials, root containers with their container trees,
        /// properties and sets. Root container IDs are definitions and are numbered even when none
        /// of their containers holds anything.
        /// </summary>
        private void MapIDsObjectSection(ICpiObjectSection objSection)
        {
            // When the filter leaves out the whole object section, none of its IDs are numbered.
            if (!ModelFilter.IsSectionIncluded(Filter, typeof(ICpiObjectSection)))
            {
                return;
            }

            // material section
            MapIDsMaterialSection(objSection.MaterialSection);

            // rootcontainer
            if (ModelFilter.IsSectionIncluded(Filter, typeof(ICpiObjectSection), typeof(IRootContainer)))
            {
                // Root containers are numbered here and their containers through MapContainerIDs,
                // which also records the containers WriteContainer may write.
                foreach (var rootCont in objSection.RootContainers)
                {
                    AddToIDMapping(rootCont.ID, false);
                    foreach (var container in rootCont.Containers)
                    {
                        MapContainerIDs(container);
                    }
                }
            }

            // Property and set subsections are mapped even when the filter leaves root containers
            // out; the material subsection checks the filter itself.
            MapIDsPropertySection(objSection.PropertySection);

            MapIDsSetSection(objSection.SetSection);
        }

        /// <summary>
        /// Contact and intersection sides are references to objects defined elsewhere, so they are
        /// numbered without a uniqueness check; height reference IDs are definitions.
        /// </summary>
        private void MapIDsTopologySection(ICpiTopologySection topologySection)
        {
            // contactlist
            foreach (var contactlist in topologySection.ListOfContactLists)
            {
                foreach (var contact in contactlist.Contacts)
                {
                    AddToIDMapping(contact.IDLeft, true);
                    AddToIDMapping(contact.IDRight, true);
                }
            }

            // intersection
            foreach (var intersectionlist in topologySection.ListOfIntersectionLists)
            {
                foreach (var intersection in intersectionlist.Intersections)
                {
                    AddToIDMapping(intersection.IDLeft, true);
                    AddToIDMapping(intersection.IDRight, true);
                }
            }

            // href
            foreach (var hRef in topologySection.HRefList)
            {
                AddToIDMapping(hRef.ID, false);
            }
        }

        /// <summary>
        /// The root item ID is added here and MapIDsFitItem adds its descendants. Quantity data,
        /// formula results and instance links are references, while each instance's own ID is a
        /// definition.
        /// </summary>
        private void MapIDsFitSection(ICpiFitSection fitSection)
        {
            if (fitSection.Item != null)
            {
                AddToIDMapping(fitSection.Item.ID, false);
                MapIDsFitItem(fitSection.Item);
            }

            foreach (var qto in fitSection.Qto)
            {
                AddToIDMapping(qto.ItemID, true);
                foreach (var formula in qto.FormulaList)
                {
                    foreach (var result in formula.ResultList)
                    {
                        AddToIDMapping(result.ObjID, true);
                    }
                }
            }

            foreach (var qtoInstance in fitSection.QtoInstances)
            {
                AddToIDMapping(qtoInstance.ID, false);
                AddToIDMapping(qtoInstance.ObjID, true);
                AddToIDMapping(qtoInstance.PosID, true);
                AddToIDMapping(qtoInstance.ItemID, true);
            }
        }

        /// <summary>
        /// Reports, groups, runs and clashes are definitions; a group's set, the stack entries and
        /// each clash's left and right sides are references. The section's own property, material
        /// and set subsections are mapped after the reports.
        /// </summary>
        private void MapIDsClashSection(ICpiClashSection clashSection)
        {
            foreach (var clashReport in clashSection.ClashReports)
            {
                AddToIDMapping(clashReport.ID, false);

                foreach (var clashGroup in clashReport.ClashGroups)
                {
                    AddToIDMapping(clashGroup.ID, false);
                    if (clashGroup.Set != null)
                    {
                        AddToIDMapping(clashGroup.Set.ID, true);
                    }
                }

                foreach (var clashRun in clashReport.ClashRuns)
                {
                    AddToIDMapping(clashRun.ID, false);
                    foreach (var stackID in clashRun.Stack.LeftIDs)
                    {
                        AddToIDMapping(stackID, true);
                    }
                    foreach (string stackID in clashRun.Stack.RightIDs)
                    {
                        AddToIDMapping(stackID, true);
                    }
                    foreach (var clash in clashRun.Clashes)
                    {
                        AddToIDMapping(clash.ID, false);
                        //right and left are localIDs
                        AddToIDMapping(clash.IDLeft, true);
                        AddToIDMapping(clash.IDRight, true);
                    }
                }
            }

		       MapIDsPropertySection(clashSection.PropertySection);
    		   MapIDsMaterialSection(clashSection.MaterialSection);
		       MapIDsSetSection(clashSection.SetSection);
        }

        /// <summary>
        /// Level IDs and message group IDs are definitions; the nested set section is mapped with
        /// the same rules as any other set section.
        /// </summary>
        private void MapIDsLoggingSection(ICpiLoggingSection loggingSection)
        {
            if (loggingSection != null)
            {
                if (loggingSection.LevelDefinition != null && loggingSection.LevelDefinition.LevelSet != null)
                {
                    var leveldef = loggingSection.LevelDefinition.LevelSet.Values;
                    foreach (var leveldefitem in leveldef)
                    {
                        AddToIDMapping(leveldefitem.ID, false);
                    }
                }
                foreach (var messageGroup in loggingSection.MsgGrps)
                {
                    AddToIDMapping(messageGroup.ID, false);
                }
                if (loggingSection.SetSection != null)
                {
                    MapIDsSetSection(loggingSection.SetSection);
                }
            }
        }

        /// <summary>
        /// Only the activity links are numbered here, as references; the set subsection follows.
        /// </summary>
        private void MapIDsSim4DSection(ICpiSim4DSection sim4DSection)
        {
            if (sim4DSection != null)
            {
                foreach (var act2Qtoes in sim4DSection.Act2Qtoes)
                {
                    AddToIDMapping(act2Qtoes.ActID, true);
                }
            }

            if (sim4DSection.SetSection != null)
            {
                MapIDsSetSection(sim4DSection.SetSection);
            }
        }

        /// <summary>
        /// Each WBS ID is a definition; its category trees are mapped by UpdateWBSCategory.
        /// </summary>
        private void MapIDsWbsSection(ICpiWbsSection wbsSection)
        {
            if (wbsSection != null)
            {
                foreach (var wbsItem in wbsSection.Wbses)
                {
                    AddToIDMapping(wbsItem.ID, false);
                    foreach (var cat in wbsItem.Categories)
                    {
                        UpdateWBSCategory(cat);
                    }
                }
            }
        }

        /// <summary>
        /// Groups, with their nested groups and factors, are mapped before the section's top-level
        /// factors.
        /// </summary>
        private void MapIDsPerformanceFactorSection(ICpiPerformanceFactorSection performanceFactorSection)
        {
            if (performanceFactorSection != null)
            {
                foreach (var perfFactorGroup in performanceFactorSection.PerfFactorGroups)
                {
                    MapIDsPerformanceGroup(perfFactorGroup);
                }

                foreach (var perfFactor in performanceFactorSection.PerfFactors)
                {
                    AddToIDMapping(perfFactor.ID, false);
                }
            }
        }

        /// <summary>
        /// Each schedule and, through MapIDsActivity, every activity below it is a definition; the
        /// property and set subsections follow.
        /// </summary>
        private void MapIDsActivitySection(ICpiActivitySection activitySection)
        {
            if (activitySection != null)
            {
                foreach (var schedule in activitySection.Schedules)
                {
                    AddToIDMapping(schedule.ID, false);
                    foreach (var act in schedule.Activities)
                    {
                        MapIDsActivity(act);
                    }
                }

                MapIDsPropertySection(activitySection.PropertySection);
				MapIDsSetSection(activitySection.SetSection);
            }
        }

        // Activities are nested to any depth, as WriteActivity writes them.
        private void MapIDsActivity(IActivity act)
        {
            AddToIDMapping(act.ID, false);
            foreach (var sub in act.Activities)
            {
                MapIDsActivity(sub);
            }
        }

        /// <summary>
        /// View containers, their views, visualisation types and the nested object section are
        /// mapped. A visual state's material ID is a reference. The nested object section goes
        /// through the same CanWrite and filter tests as the top-level one, so its containers land
        /// in the same _containerDict.
        /// </summary>
        private void MapIDsVisualisationSection(ICpiVisualisationSection visualisationSection)
        {
            if (visualisationSection != null)
            {
                foreach (var vcontainer in visualisationSection.ViewContainers)
                {
                    UpdateViewContainer(vcontainer);
                    AddToIDMapping(vcontainer.ID, false);
                    foreach (var view in vcontainer.Views)
                    {
                        AddToIDMapping(view.ID, false);
                    }
                }

                foreach(var vistype in visualisationSection.VisualisationTypes)
                {
                    AddToIDMapping(vistype.ID, false);
                    foreach(var visstate in vistype.VisStates)
                    {
                        AddToIDMapping(visstate.MatID, true);
                    }
                }
                if (CanWrite(visualisationSection.ObjectSection, typeof(ICpiObjectSection)))
                {
                    MapIDsObjectSection(visualisationSection.ObjectSection);
                }
            }
        }

        /// <summary>
        /// Working space object and parent IDs are references to objects defined elsewhere; the
        /// property, material and set subsections are mapped afterwards.
        /// </summary>
        private void MapIDsWorkingSpaceSection(ICpiWorkingSpaceSection workingSpaceSection)
        {
            if(workingSpaceSection != null)
            {
                foreach(var ws in workingSpaceSection.WorkingSpaces)
                {
                    AddToIDMapping(ws.WorkingSpaceObjectID, true);
                    AddToIDMapping(ws.ParentID, true);
                }
            }

            MapIDsPropertySection(workingSpaceSection.PropertySection);
            MapIDsMaterialSection(workingSpaceSection.MaterialSection);
            MapIDsSetSection(workingSpaceSection.SetSection);
        }

        /// <summary>
        /// Numbers are keyed by the dictionary keys of MaterialSet, each as a definition. Nothing
        /// is numbered when the section is null or the filter excludes materials.
        /// </summary>
        private void MapIDsMaterialSection(ICpiMaterialSection materialSection)
        {
            if (materialSection == null)
            {
                return;
            }
            if (!Filter.IsSectionIncluded(null, typeof(ICpiMaterialSection)))
            {
                return;
            }
            foreach (var material in materialSection.MaterialSet)
            {
                AddToIDMapping(material.Key, false);
            }
        }

        /// <summary>
        /// Each property's owner ID is a reference. A property whose data type is xs:ID or xs:IDREF
        /// also carries an ID as its value, which is numbered too, so WriteProperty can write that
        /// value through LocalID.
        /// </summary>
        private void MapIDsPropertySection(ICpiPropertySection propSection)
        {
            if (propSection == null)
            {
                return;
            }

            foreach (var property in propSection.PropertyList)
            {
                string propertyObjId = property.ObjID;
                AddToIDMapping(propertyObjId, true);
                string dataType = property.DataType;
                if (dataType == "xs:IDREF" || dataType == "xs:ID")
                {
                    propertyObjId = property.Value.ToString();
                    AddToIDMapping(propertyObjId, true);
                }
            }
        }

        /// <summary>
        /// A set's own ID is a definition. For object sets each element ID is a reference; other
        /// sets add nothing beyond their own ID.
        /// </summary>
        private void MapIDsSetSection(ICpiSetSection setSection)
        {
            if (setSection == null)
            {
                return;
            }

            foreach (var inst in setSection.SetList)
            {
                AddToIDMapping(inst.ID, false);
                if(inst is IObjectSet)
                {
                    foreach(var elementId in inst.ElementIDs)
                    {
                        AddToIDMapping(elementId, true);
                    }
                }

            }
        }

        private void MapIDsBS(ICpiObjects cpiObjects)
        {
            // As in MapIDs, the duplicate check starts fresh, and with mapping off every ID is
            // written as it is.
            _uniqueIDs.Clear();
            _containerDict.Clear();
            _localID.Clear();
            if (!DoIDMapping)
            {
                return;
            }
            _idCounter = 1;

            // With no sort afterwards, numbers follow this walk: types depth-first, then items
            // depth-first, then sets. Example: type T1 with subtype T2 and a single item I1 give
            // T1 = 1, T2 = 2, I1 = 3.
            foreach (var bsType in cpiObjects.BsSection.BsTypes)
            {
                MapBsTypeIDs(bsType);
            }

            foreach (var bsItem in cpiObjects.BsSection.BsItems)
            {
                MapBsItemIDs(bsItem);
            }

			MapIDsSetSection(cpiObjects.BsSection.SetSection);
        }

        /// <summary>
        /// Adds the descendants of an item, not the item itself; the caller numbers the root.
        /// Recursion stops at items with no children.
        /// </summary>
        private void MapIDsFitItem(IItem item)
        {
            foreach (IItem it in item.ItemList)
            {
                AddToIDMapping(it.ID, false);

                if (it.ItemsCount > 0)
                {
                    MapIDsFitItem(it);
                }
            }
        }

        /// <summary>
        /// Returns the local number for an ID, or the ID itself when the table has no entry, which
        /// covers filtered IDs, IDs the mapping pass never met and every ID when mapping is off.
        /// The argument must not be null, since Dictionary.ContainsKey throws on a null key. The
        /// table stays as the last mapping pass left it, so public Write methods called outside a
        /// document write number IDs by the most recent write.
        /// </summary>
        private string LocalID(string gID)
        {
            if (_localID.ContainsKey(gID))
            {
                return (_localID[gID]);
            }

            return (gID);
        }

        // create container dictionary
        private void MapContainerIDs(IContainer container)
        {
            // check, if empty
            if (CPI.Common.Common.CountObjects(container) == 0 || Filter.IsIdExcluded(container.ID))
            {
                // An empty or excluded container is neither recorded nor numbered, and its
                // children are not visited, so nothing below it is written by WriteContainer
                // either.
                return;
            }

            // Recording the container is what allows WriteContainer to write it when mapping is
            // on.
            _containerDict.Add(container);

            AddToIDMapping(container.ID, false);

            foreach (IObject2D obj in container.Objects2D)
            {
                AddToIDMapping(obj.ID, false);
            }
            foreach (IObject3D obj in container.Objects3D)
            {
                AddToIDMapping(obj.ID, false);
            }
            foreach (IGenericObject obj in container.GenericObjects)
            {
                AddToIDMapping(obj.ID, false);
            }
            // Child containers pass through the same test, so each non-empty, non-excluded child
            // of a kept container is kept too.
            foreach (IContainer container2 in container.Containers)
            {
                MapContainerIDs(container2);
            }
        }

        #region section bs

        /// <summary>
        /// Type IDs are definitions, mapped for each type and its subtypes to any depth.
        /// </summary>
        private void MapBsTypeIDs(IBsType bstype)
        {
            AddToIDMapping(bstype.ID, false);

            foreach (IBsType bstype2 in bstype.SubTypes)
            {
                MapBsTypeIDs(bstype2);
            }
        }

        private void MapBsItemIDs(IBsItem bsItem)
        {
            // id ist eindeutig als attribute
            AddToIDMapping(bsItem.ID, false);

            // The container link is an optional reference; a null one is skipped, the same test
            // WriteBsItem uses before writing refID.
            if (bsItem.ContainerID != null)
            {
                AddToIDMapping(bsItem.ContainerID, true);
            }

            // Child items are mapped with the same rules, depth-first after their parent.
            foreach (IBsItem bSItems in bsItem.Children)
            {
                MapBsItemIDs(bSItems);
            }
        }
        #endregion

        /// <summary>
        /// Writes one ID element per table entry, with k the local number and v the original ID.
        /// Nothing is written when mapping is off; with mapping on but an empty table, the
        /// IDMapping element is written with no children.
        /// </summary>
        private void WriteIDMapping(XmlTextWriter myXmlWriter)
        {
            if (!DoIDMapping)
            {
                return;
            }
            
            myXmlWriter.WriteStartElement("IDMapping");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_IDMAPPING);
            foreach (KeyValuePair<string, string> idkv in _localID)
            {
                string gid = idkv.Key;
                string localid = idkv.Value;
                myXmlWriter.WriteStartElement("ID");
                    myXmlWriter.WriteAttributeString("k", localid);
                    myXmlWriter.WriteAttributeString("v", gid);
                myXmlWriter.WriteEndElement();
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The activity section writes its schedules, then the property and set subsections only
        /// when they hold something.
        /// </summary>
        private void WriteSection (ICpiContext context, ICpiActivitySection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("activitySection");
            
            myXmlWriter.WriteAttributeString("version", Core.VERSION_ACTIVITYSECTION);

            foreach (var schedule in section.Schedules)
            {
                WriteTimeschedule(context, schedule, myXmlWriter);
            }

            if (!section.PropertySection.IsEmpty())
            {
                WriteSection(section.PropertySection, myXmlWriter);
            }

            if (!section.SetSection.IsEmpty())
            {
                WriteSection(section.SetSection, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Schedule attributes that are null or empty are left out. The description is a child
        /// element rather than an attribute, followed by the start and end elements and then the
        /// activities.
        /// </summary>
        private void WriteTimeschedule (ICpiContext context, ISchedule schedule, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("schedule");
            myXmlWriter.WriteAttributeString("ID", LocalID(schedule.ID));

            if (schedule.Duration != null)
            {
                myXmlWriter.WriteAttributeString("duration", XmlConvert.ToString(schedule.Duration.Value));
            }
            if (!string.IsNullOrEmpty(schedule.Name))
            {
                myXmlWriter.WriteAttributeString("name", schedule.Name);
            }
            if (!string.IsNullOrEmpty(schedule.Ref))
            {
                myXmlWriter.WriteAttributeString("ref", schedule.Ref);
            }
            if (!string.IsNullOrEmpty(schedule.Desc))
            {
                myXmlWriter.WriteElementString("desc", schedule.Desc);
            }
            if (schedule.StartDate != null)
            {
                WriteActivityDateTimeElement(true, schedule.StartDate.Date, schedule.StartDate.Time, myXmlWriter);
            }
            if (schedule.EndDate != null)
            {
                WriteActivityDateTimeElement(false, schedule.EndDate.Date, schedule.EndDate.Time, myXmlWriter);
            }
            foreach (var act in schedule.Activities)
            {
                WriteActivity(context, act, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Activities nest to any depth. visType is left out when it is Construct, and refID goes
        /// through LocalID like every other reference.
        /// </summary>
        private void WriteActivity (ICpiContext context, IActivity activity, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("activity");
            myXmlWriter.WriteAttributeString("ID", LocalID(activity.ID));
            if (!string.IsNullOrEmpty(activity.WBS))
            {
                myXmlWriter.WriteAttributeString("wbs", activity.WBS);
            }
            if (activity.Duration != null)
            {
                myXmlWriter.WriteAttributeString("duration", XmlConvert.ToString(activity.Duration.Value));
            }
            if (!string.IsNullOrEmpty(activity.Name))
            {
                myXmlWriter.WriteAttributeString("name", activity.Name);
            }
            if (!string.IsNullOrEmpty(activity.RefID))
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(activity.RefID));
            }
            if (activity.VisType != EVisualisationType.Construct)
            {
                myXmlWriter.WriteAttributeString("visType", activity.VisType.ToString());
            }
            if (activity.StartDate != null)
            {
                WriteActivityDateTimeElement(true, activity.StartDate.Date, activity.StartDate.Time, myXmlWriter);
            }
            if (activity.EndDate != null)
            {
                WriteActivityDateTimeElement(false, activity.EndDate.Date, activity.EndDate.Time, myXmlWriter);
            }
            foreach (var sub in activity.Activities)
            {
                WriteActivity(context, sub, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a start or end element only when a date is set; the time attribute is optional.
        /// The date is formatted yyyy-MM-dd and the time HH:mm:ss, so only the date part of Date
        /// and the time part of Time are used, and a Time without a Date writes nothing.
        /// </summary>
        private void WriteActivityDateTimeElement (bool isStart, DateTime? Date, DateTime? Time, XmlTextWriter myXmlWriter)
        {
            if (!Date.HasValue) return;
            myXmlWriter.WriteStartElement(isStart ? "start": "end");
            myXmlWriter.WriteAttributeString("date", XmlConvert.ToString(Date.Value, "yyyy-MM-dd"));

            if (Time.HasValue)
            {
                myXmlWriter.WriteAttributeString("time", XmlConvert.ToString(Time.Value, "HH:mm:ss"));
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The bsTypes wrapper is always written, even with no types; items follow as its siblings,
        /// then the set subsection.
        /// </summary>
        private void WriteSection(ICpiContext context, ICpiBsSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("bsSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_BSSECTION);

            myXmlWriter.WriteStartElement("bsTypes");
            foreach (var bsType in section.BsTypes)
            {
                WriteBsType(context, bsType, myXmlWriter);
            }
            myXmlWriter.WriteEndElement();

            foreach (var bsItems in section.BsItems)
            {
                WriteBsItem(context, bsItems, myXmlWriter);
            }

            WriteSection(section.SetSection, myXmlWriter);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a type with its subtypes nested inside it. The type attribute is always written,
        /// name only when set.
        /// </summary>
        private void WriteBsType(ICpiContext context, IBsType bsType, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("bsType");
            myXmlWriter.WriteAttributeString("ID", LocalID(bsType.ID));
            if (!string.IsNullOrEmpty(bsType.Name))
            {
                myXmlWriter.WriteAttributeString("name", bsType.Name);   
            }
            myXmlWriter.WriteAttributeString("type", bsType.Type);

            foreach (var bsTypes in bsType.SubTypes)
            {
                WriteBsType(context, bsTypes, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes an item with its links, its set references and its child items nested inside it.
        /// refID names the container and typeID the item's type, each through LocalID.
        /// </summary>
        private void WriteBsItem(ICpiContext context, IBsItem bsItem, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("bsItem");
            myXmlWriter.WriteAttributeString("ID", LocalID(bsItem.ID));
            if (!string.IsNullOrEmpty(bsItem.Name))
            {
                myXmlWriter.WriteAttributeString("name", bsItem.Name);  
            }
            if (bsItem.ContainerID != null)
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(bsItem.ContainerID));
            }
            if (bsItem.Type != null)
            {
                myXmlWriter.WriteAttributeString("typeID", LocalID(bsItem.Type.ID));
            }

            foreach (var set in bsItem.BsSets)
            {
                WriteBsSet (context, set, myXmlWriter);
            }
            foreach (var bsItems in bsItem.Children)
            {
                WriteBsItem(context, bsItems, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A set reference holds only the mapped set ID; the context argument is not read, which is
        /// why WriteBsSets can pass null.
        /// </summary>
        private void WriteBsSet (ICpiContext context, ISet bsSet, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("bsSet");
            myXmlWriter.WriteAttributeString("refID", LocalID(bsSet.ID));
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public entry for writing set references on their own, for instance through
        /// WriteToString.
        /// </summary>
        public void WriteBsSets(IEnumerable<ISet> bsSets, XmlTextWriter myXmlWriter)
        {
            foreach (var bsSet in bsSets)
            {
                WriteBsSet(null, bsSet, myXmlWriter);
            }
        }

        /// <summary>
        /// Writes every working space as a workingSpace element; the section carries no other
        /// child.
        /// </summary>
        private void WriteSection(ICpiWorkingSpaceSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("workingSpaceSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_WORKINGSPACESECTION);

            foreach(var workingSpace in section.WorkingSpaces)
            {
                WriteWorkingSpace(workingSpace, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The element text is nine space-separated numbers: right, left, back, front, top and
        /// bottom extents, converted for meters, then the rotations about X, Y and Z. The type
        /// attribute is left out when it is 0.
        /// </summary>
        private void WriteWorkingSpace(IWorkingSpace ws, XmlTextWriter myXmlWriter)
        {
            string metricUnit = "m"; //Write workingspace in meter
            myXmlWriter.WriteStartElement("workingSpace");
            myXmlWriter.WriteAttributeString("refID", LocalID(ws.WorkingSpaceObjectID));
            myXmlWriter.WriteAttributeString("parentID", LocalID(ws.ParentID));
            if (ws.Type != 0)
                myXmlWriter.WriteAttributeString("type", ws.Type.ToString());
            string value = CpiXmlConvert.ToString(ws.Right, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.Left, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.Back, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.Front, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.Top, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.Bottom, metricUnit) + " "
                + CpiXmlConvert.ToString(ws.RotationX, 1) + " "
                + CpiXmlConvert.ToString(ws.RotationY, 1) + " "
                + CpiXmlConvert.ToString(ws.RotationZ, 1);
            myXmlWriter.WriteString(value);
            myXmlWriter.WriteEndElement();
        }

        #region Clash section

        /// <summary>
        /// Material subsection first, then the reports, then the set and property subsections; the
        /// material, set and property writers each return without output when their section is
        /// empty.
        /// </summary>
        private void WriteSection (ICpiClashSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("clashSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_CLASHSECTION);

        WriteSection(section.MaterialSection, myXmlWriter);

            foreach (var report in section.ClashReports)
            {
                WriteClashReport(report, myXmlWriter);
            }

			WriteSection(section.SetSection, myXmlWriter);

            WriteSection(section.PropertySection, myXmlWriter);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A report holds its runs, then a groups wrapper with its clash groups; the wrapper is
        /// written even when there are no groups.
        /// </summary>
        private void WriteClashReport (IClashReport report, XmlTextWriter myXmlWriter)
        {
            if (report == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("report");
            myXmlWriter.WriteAttributeString("ID", LocalID(report.ID));
            if (!string.IsNullOrEmpty(report.Name))
            {
                myXmlWriter.WriteAttributeString("name", report.Name);
            }
            foreach (var run in report.ClashRuns)
            {
                WriteClashRun(run, myXmlWriter);
            }

            myXmlWriter.WriteStartElement("groups");
            foreach (var grp in report.ClashGroups)
            {
                WriteClashGroup(grp, myXmlWriter);
            }
            myXmlWriter.WriteEndElement();

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Each run writes its tolerance element, its stack of left and right IDs and a clashes
        /// wrapper holding its clashes.
        /// </summary>
        private void WriteClashRun (IClashRun run, XmlTextWriter myXmlWriter)
        {
            if (run == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("run");
            myXmlWriter.WriteAttributeString("ID", LocalID(run.ID));

            if (!string.IsNullOrEmpty(run.Name))
            {
                myXmlWriter.WriteAttributeString("name", run.Name);
            }

            // A run still being calculated is saved as Pending, and Pending is the state left out,
            // so both come back with no state attribute. Every other state is written by its enum
            // name.
            var state = run.CalculationState;
            if (state == CalculationState.InProcess)
            {
                state = CalculationState.Pending;
            }
            if (state != CalculationState.Pending)
            {
                myXmlWriter.WriteAttributeString("state", state.ToString());
            }
            if (run.CalcDate.HasValue)
            {
                myXmlWriter.WriteAttribute("calcDate", run.CalcDate);
            }
            if (!string.IsNullOrEmpty(run.CreatedBy))
            {
                myXmlWriter.WriteAttributeString("createdBy", run.CreatedBy);
            }

            myXmlWriter.WriteStartElement("epsIsect");
            myXmlWriter.WriteAttribute("value", run.EpsValue.Value, 6);
            myXmlWriter.WriteAttributeString("unit", run.EpsValue.Unit);
            myXmlWriter.WriteEndElement();

            WriteClashStack(run.Stack, myXmlWriter);

            myXmlWriter.WriteStartElement("clashes");
            foreach (var clash in run.Clashes)
            {
                WriteClash(clash, myXmlWriter);
            }
            myXmlWriter.WriteEndElement();

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public so a single clash can be written on its own; IDs go through LocalID, so outside a
        /// document write it uses whatever table the last write left. The clash state is left out
        /// when New.
        /// </summary>
        public void WriteClash(IClash clash, XmlTextWriter myXmlWriter)
        {
            if (clash == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("clash");
            myXmlWriter.WriteAttributeString("ID", LocalID(clash.ID));

            if (!string.IsNullOrEmpty(clash.Key))
            {
                myXmlWriter.WriteAttributeString("key", clash.Key);
            }
            if (!string.IsNullOrEmpty(clash.Name))
            {
                myXmlWriter.WriteAttributeString("name", clash.Name);
            }
            if (clash.ClashState != EClashState.New)
            {
                myXmlWriter.WriteAttributeString("cs", clash.ClashState.ToString());
            }
            if (clash.Detected.HasValue)
            {
                myXmlWriter.WriteAttribute("detected", clash.Detected);
            }
            myXmlWriter.WriteAttributeString("L", LocalID(clash.IDLeft));
            myXmlWriter.WriteAttributeString("R", LocalID(clash.IDRight));

            WriteClashGraphicData(clash, myXmlWriter);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Clash graphics: the vertices first, then one l element per line, whose p1 and p2 are the
        /// positions of its end points in the vertex list, found with IndexOf. Example: with
        /// vertices A, B, C, a line from C to A gives p1 = 2 and p2 = 0. The points are written
        /// with unit "m".
        /// </summary>
        public void WriteClashGraphicData(IClash clash, XmlTextWriter xmlWriter)
        {
            var vertices = clash.Vertices as List<IVertex>;
            WritePoints(vertices, xmlWriter, "m");
            foreach (var line in clash.Lines)
            {
                xmlWriter.WriteStartElement("l");
                xmlWriter.WriteAttribute("p1", vertices.IndexOf(line.PointA));
                xmlWriter.WriteAttribute("p2", vertices.IndexOf(line.PointB));
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Each pixmap becomes an element whose content is a CDATA block holding its value; type
        /// and name are optional. A null sequence writes nothing, and a value containing "]]&gt;"
        /// makes WriteCData throw.
        /// </summary>
        public void WriteClashGroupPixmaps(IEnumerable<IPixmap> pixmaps, XmlTextWriter xmlWriter)
        {
            if (pixmaps == null) return;

            foreach (var pair in pixmaps)
            {
                xmlWriter.WriteStartElement("pixmap");
                if (!string.IsNullOrEmpty(pair.Type))
                {
                    xmlWriter.WriteAttributeString("type", pair.Type);
                }
                if (!string.IsNullOrEmpty(pair.Name))
                {
                    xmlWriter.WriteAttributeString("name", pair.Name);
                }
                xmlWriter.WriteCData(pair.Value);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Group attributes at their defaults are left out: priority -1, and the rs attribute at
        /// its Default value. The group's set goes out as refID. Pixmaps come before the notes;
        /// each note has its type, an optional creation time and author, and the note text as
        /// content.
        /// </summary>
        private void WriteClashGroup (IClashGroup group, XmlTextWriter myXmlWriter)
        {
            if (group == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("clashGrp");
            if (!string.IsNullOrEmpty(group.Name))
            {
                myXmlWriter.WriteAttributeString("name", group.Name);
            }
            myXmlWriter.WriteAttributeString("ID", LocalID(group.ID));
            if (group.Set != null)
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(group.Set.ID));
            }
            if (!string.IsNullOrEmpty(group.Key))
            {
                myXmlWriter.WriteAttributeString("key", group.Key);
            }
            if (group.Priority != -1)
            {
                myXmlWriter.WriteAttribute("prio", group.Priority);
            }
            if (group.ReviewState != EReviewState.Default)
            {
                myXmlWriter.WriteAttributeString("rs", group.ReviewState.ToString());
            }
            WriteClashGroupPixmaps(group.Pixmaps, myXmlWriter);
            foreach (var note in group.Notes)
            {
                myXmlWriter.WriteStartElement("note");
                myXmlWriter.WriteAttributeString("type", note.Type.ToString());

                if (note.Created.HasValue)
                {
                    myXmlWriter.WriteAttribute("created", note.Created);
                }

                if (!string.IsNullOrEmpty(note.Author))
                {
                    myXmlWriter.WriteAttributeString("author", note.Author);
                }

                myXmlWriter.WriteString(note.Text);
                myXmlWriter.WriteEndElement();
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The stack element lists every left ID as an L child and then every right ID as an R
        /// child, each through LocalID.
        /// </summary>
        public void WriteClashStack(IClashStack stack, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("stack");
            foreach (string elmLeftID in stack.LeftIDs)
            {
                myXmlWriter.WriteStartElement("L");
                myXmlWriter.WriteAttributeString("refID", LocalID(elmLeftID));
                myXmlWriter.WriteEndElement();
            }

            foreach (string elmRightID in stack.RightIDs)
            {
                myXmlWriter.WriteStartElement("R");
                myXmlWriter.WriteAttributeString("refID", LocalID(elmRightID));
                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// The base currency is written first when present, then each listed currency; the name is
        /// the element text, and optional attributes are left out when null or empty.
        /// </summary>
        private void WriteSection(ICpiCurrencySection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("currencySection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_CURRENCYSECTION);

            if (section.BaseCurrency != null)
            {
                myXmlWriter.WriteStartElement("baseCurr");
                if (!string.IsNullOrEmpty(section.BaseCurrency.Desc))
                {
                    myXmlWriter.WriteAttributeString("desc", section.BaseCurrency.Desc);
                }
                if (section.BaseCurrency.FracDigits != null)
                {
                    myXmlWriter.WriteAttribute("fracDigits", section.BaseCurrency.FracDigits.Value);
                }
                if (section.BaseCurrency.IsoCode != null)
                {
                    myXmlWriter.WriteAttribute("isoCode", section.BaseCurrency.IsoCode.Value);
                }
                myXmlWriter.WriteString(section.BaseCurrency.Name);
                myXmlWriter.WriteEndElement();
            }

            foreach (var currency in section.CurrList)
            {
                myXmlWriter.WriteStartElement("curr");
                if (currency.Rate != null)
                {
                    myXmlWriter.WriteAttribute("rate", currency.Rate.Value);
                }
                if (!string.IsNullOrEmpty(currency.Desc))
                {
                    myXmlWriter.WriteAttributeString("desc", currency.Desc);
                }
                if (currency.FracDigits != null)
                {
                    myXmlWriter.WriteAttribute("fracDigits", currency.FracDigits.Value);
                }
                if (currency.IsoCode != null)
                {
                    myXmlWriter.WriteAttribute("isoCode", currency.IsoCode.Value);
                }
                myXmlWriter.WriteString(currency.Name);

                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Items go inside an items wrapper, quantity data inside a qto wrapper sorted by item ID,
        /// and instances inside qtoInstances, which is written even when empty; the property
        /// subsection follows only when it holds something.
        /// </summary>
        private void WriteSection(ICpiContext context, ICpiFitSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("fitSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_FITSECTION);

            if (section.Item != null)
            {
                myXmlWriter.WriteStartElement("items");
                WriteItem(section.Item, myXmlWriter);
                myXmlWriter.WriteEndElement();
            }
            if (section.QtoCount > 0)
            {
                myXmlWriter.WriteStartElement("qto");

                // Sorting uses the original item IDs, not the mapped numbers, so the order is the
                // same with mapping on or off.
                var _itemData = from element in section.Qto
                                orderby element.ItemID
                                select element;
                foreach (var itemdata in _itemData)
                {
                    WriteItemData(itemdata, myXmlWriter);
                }
                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteStartElement("qtoInstances");    // write qtoInstances
            foreach (var qtoInstance in section.QtoInstances)
            {
                WriteQtoInstance(qtoInstance, myXmlWriter);
            }
            myXmlWriter.WriteEndElement();

            if (!section.PropertySection.IsEmpty())
            {
                WriteSection(section.PropertySection, myXmlWriter);
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes an item and its children, sorted by original ID, nested inside it; optional text
        /// attributes are left out when empty.
        /// </summary>
        private void WriteItem(IItem item, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("item");
            myXmlWriter.WriteAttributeString("ID", LocalID(item.ID));

            if (!string.IsNullOrEmpty(item.Name))
            {
                myXmlWriter.WriteAttributeString("name", item.Name);
            }
            if (!string.IsNullOrEmpty(item.Key))
            {
                myXmlWriter.WriteAttributeString("key", item.Key);
            }
            if (!string.IsNullOrEmpty(item.MatchKey))
            {
                myXmlWriter.WriteAttributeString("matchKey", item.MatchKey);   
            }
            if (!string.IsNullOrEmpty(item.Desc))
            {
                myXmlWriter.WriteAttributeString("desc", item.Desc);
            }

            if (item.ItemsCount > 0)
            {
                var _items = from element in item.ItemList
                             orderby element.ID
                             select element;
                foreach (var it in _items)
                {
                    WriteItem(it, myXmlWriter);
                }
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// itemData refers to its item by mapped ID and holds its formulas in list order.
        /// </summary>
        private void WriteItemData(IItemData itemData, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("itemData");
            myXmlWriter.WriteAttributeString("refID", LocalID(itemData.ItemID));
            if (!string.IsNullOrEmpty(itemData.Desc))
            {
                myXmlWriter.WriteAttributeString("desc", itemData.Desc);
            }

            if (itemData.FormulaList.Count > 0)
            {
                foreach (var itemdataFormula in itemData.FormulaList)
                {
                    WriteFormula(itemdataFormula, myXmlWriter);
                }
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// qto and orig are always written; the formula's results follow, sorted by original object
        /// ID.
        /// </summary>
        private void WriteFormula(IFormula formula, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("formula");
            myXmlWriter.WriteAttribute("qto", formula.Qto);
            myXmlWriter.WriteAttribute("orig", formula.Orig);
            if (!string.IsNullOrEmpty(formula.Text))
            {
                myXmlWriter.WriteAttributeString("text", formula.Text);
            }
            if (!string.IsNullOrEmpty(formula.Var))
            {
                myXmlWriter.WriteAttributeString("var", formula.Var);
            }

            if (formula.ResultsCount > 0)
            {
                var _formulaResult = from result in formula.ResultList
                                     orderby result.ObjID
                                     select result;
                foreach (var it in _formulaResult)
                {
                    WriteResult(it, myXmlWriter);
                }
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The instance's own ID and its item, object and position links go through LocalID; the
        /// name, when set, is written as element text.
        /// </summary>
        private void WriteQtoInstance(IQtoInstance qtoInstance, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("qtoInstance");
            myXmlWriter.WriteAttributeString("ID", LocalID(qtoInstance.ID));

            if (!string.IsNullOrEmpty(qtoInstance.ItemID))
            {
                myXmlWriter.WriteAttributeString("itemID", LocalID(qtoInstance.ItemID));
            }
            if (!string.IsNullOrEmpty(qtoInstance.ObjID))
            {
                myXmlWriter.WriteAttributeString("objID", LocalID(qtoInstance.ObjID));
            }
            if (!string.IsNullOrEmpty(qtoInstance.PosID))
            {
                myXmlWriter.WriteAttributeString("posID", LocalID(qtoInstance.PosID));
            }
            if (!string.IsNullOrEmpty(qtoInstance.Unit))
            {
                myXmlWriter.WriteAttributeString("unit", qtoInstance.Unit);
            }
            if (qtoInstance.Value != null)
            {
                myXmlWriter.WriteAttribute("value", qtoInstance.Value.Value);
            }
            if (!string.IsNullOrEmpty(qtoInstance.Name))
            {
                myXmlWriter.WriteValue(qtoInstance.Name);   
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// result names its object by mapped ID; datatype is always written, value and quality only
        /// when set, and the name is the element text.
        /// </summary>
        private void WriteResult(IResult result, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("result");
            myXmlWriter.WriteAttributeString("refID", LocalID(result.ObjID));
            myXmlWriter.WriteAttributeString("datatype", result.DataType);
            if (result.Value != null)
            {
                myXmlWriter.WriteAttribute("value", result.Value.Value);
            }
            if (result.Quality != null && result.Quality.HasValue)
            {
                myXmlWriter.WriteAttribute("quality", result.Quality.Value);
            }
            myXmlWriter.WriteString(result.Name);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// An empty material section writes nothing; otherwise each material the filter keeps for
        /// the material section is written.
        /// </summary>
        private void WriteSection(ICpiMaterialSection section, XmlTextWriter myXmlWriter)
        {
            if (section.IsEmpty())
            {
                return;
            }
            myXmlWriter.WriteStartElement("materialSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_MATERIALSECTION);

            foreach (var material in section.MaterialSet.Values)
            {
                if (!Filter.IsIdExcludedFromSection(material.ID, null, typeof(ICpiMaterialSection)))
                {
                    WriteMaterial(material, myXmlWriter);
                }
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Colors go into diff, spec and amb elements and transparency into trans. A texture is
        /// written by file name only: a texture at textures/brick.png gives file="brick.png", and a
        /// path with no file name part writes no tex element.
        /// </summary>
        private void WriteMaterial(IMaterial cpiMaterial, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("material");
            myXmlWriter.WriteAttributeString("ID", LocalID(cpiMaterial.ID));
            if (!string.IsNullOrEmpty(cpiMaterial.Name))
            {
                myXmlWriter.WriteAttributeString("name", cpiMaterial.Name);
            }
            myXmlWriter.WriteStartElement("diff");
            myXmlWriter.WriteColor(cpiMaterial.Diffuse);
            myXmlWriter.WriteEndElement();
            myXmlWriter.WriteStartElement("spec");
            myXmlWriter.WriteColor(cpiMaterial.Specular);
            myXmlWriter.WriteEndElement();
            myXmlWriter.WriteStartElement("amb");
            myXmlWriter.WriteColor(cpiMaterial.Ambient);
            myXmlWriter.WriteEndElement();

            myXmlWriter.WriteStartElement("trans");
            myXmlWriter.WriteAttribute("v", cpiMaterial.Transparency, 3);
            myXmlWriter.WriteEndElement();

            string textureFilename = cpiMaterial.TextureFilename;
            if (!string.IsNullOrEmpty(textureFilename) && textureFilename.Length > 0)
            {
                string fileName = Path.GetFileName(textureFilename);
                if (!string.IsNullOrEmpty(fileName))
                {
                    myXmlWriter.WriteStartElement("tex");
                    myXmlWriter.WriteAttributeString("file", fileName);
                    myXmlWriter.WriteEndElement();
                }
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes one object section and remembers it in _currentSection, so WriteObject3D can
        /// register objects in its cache for WriteDataSection.
        /// </summary>
        private void WriteSection(ICpiObjectSection section, XmlTextWriter myXmlWriter)
        {
            _currentSection = section;
            myXmlWriter.WriteStartElement("objectSection");
            // The unit defaults to meters when unset. Containers compare their own unit with
            // section.Unit, not with this default, when deciding whether to write a unit
            // attribute.
            string metricUnit = section.Unit;

            if (string.IsNullOrEmpty(section.Unit))
            {
                metricUnit = "m"; // default is meter
            }

            myXmlWriter.WriteAttributeString("unit", metricUnit);
            myXmlWriter.WriteAttributeString("version", Core.VERSION_OBJECTSECTION);

            // Only the concrete section type has the cache to clean up before writing.
            var xsection = section as CpiObjectSection;
            if (xsection != null)
            {
                // if using CpiCache, then take it off in container, else skip this call
                xsection.CleanUp(false);
            }

            if (Filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(ICpiMaterialSection)))
            {
                WriteSection(section.MaterialSection, myXmlWriter);
            }

            if (Filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(IRootContainer)))
            {
                foreach (IRootContainer rootContainer in section.RootContainers)
                {
                    // Empty root containers are skipped before any element is opened, so no
                    // partial element is left behind.
                    if (rootContainer.IsEmpty())
                    {
                        continue;
                    }

                    // A root is written when at least one of its containers was recorded by the
                    // mapping pass or is not excluded; a root with no containers at all counts as
                    // empty.
                    bool isRootEmpty = true;
                    foreach (IContainer c in rootContainer.Containers)
                    {
                        if (_containerDict.Contains(c))
                        {
                            isRootEmpty = false;
                            break;
                        }
                        
                        // A container not recorded still keeps the root when the filter does not
                        // exclude it; with mapping off _containerDict is empty, so only this test
                        // decides.
                        if (!Filter.IsIdExcludedFromSection(c.ID, typeof(ICpiObjectSection)))
                        {
                            isRootEmpty = false;
                            break;
                        }
                    }

                    if (isRootEmpty)
                    {
                        continue;
                    }

                    myXmlWriter.WriteStartElement("rootContainer");

                    // The root's ID goes through LocalID like every defining ID, so with mapping
                    // on it becomes its number from the table.
                    myXmlWriter.WriteAttributeString("ID", LocalID(rootContainer.ID));
                    if (!string.IsNullOrEmpty(rootContainer.Name))
                    {
                        myXmlWriter.WriteAttributeString("name", rootContainer.Name);
                    }

                    // The rotation and its default are formatted the same way and compared as
                    // text, so mRot is written only when the nine formatted values differ from the
                    // default's.
                    string rootRotation = string.Empty;
                    string defaultRotation = string.Empty;
                    for (int xr = 0; xr < 3; xr++)
                    {
                        for (int xc = 0; xc < 3; xc++)
                        {
                            double val = rootContainer.MatrixRotation[xr, xc];
                            rootRotation += CpiXmlConvert.ToString(val) + " ";

                            val = DefaultRootContainer.MATRIXROTATION[xr, xc];
                            defaultRotation += CpiXmlConvert.ToString(val) + " ";
                        }
                    }

                    if (rootRotation != defaultRotation)
                    {
                        myXmlWriter.WriteAttributeString("mRot", rootRotation);
                    }

                    // check if the translation isn't the default value
                    rootRotation = string.Empty;
                    // The same two strings are reused for the translation vector, compared the
                    // same way to decide on vTrans.
                    defaultRotation = string.Empty;

                    for (int xr = 0; xr < 3; xr++)
                    {
                        double val = rootContainer.Translation[xr];
                        rootRotation += CpiXmlConvert.ToString(val) + " ";

                        val = DefaultRootContainer.TRANSLATION[xr];
                        defaultRotation += CpiXmlConvert.ToString(val) + " ";
                    }

                    if (rootRotation != defaultRotation)
                    {
                        myXmlWriter.WriteAttributeString("vTrans", rootRotation);
                    }

                    // Containers are written with the section's unit as the parent unit, so each
                    // writes a unit attribute only when its own differs.
                    foreach (IContainer container in rootContainer.Containers)
                    {
                        WriteContainer(container, myXmlWriter, section.Unit);
                    }
                    myXmlWriter.WriteEndElement();
                }
            }

            // Set and property subsections close the object section, each subject to the filter;
            // the property writer returns early when its section is empty.
            if (section.SetSection != null && !section.SetSection.IsEmpty() && Filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(ICpiSetSection)))
            {
                WriteSection(section.SetSection, myXmlWriter);
            }

            if (Filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(ICpiPropertySection)))
            {
                WriteSection(section.PropertySection, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the geometry of 3D objects. Only the concrete CpiObjectSection has a cache, so
        /// any other implementation writes nothing here, not even the element.
        /// </summary>
        private void WriteDataSection(ICpiObjectSection section, XmlTextWriter myXmlWriter)
        {
            var objSection = section as CpiObjectSection;
            if (objSection == null)
            {
                return;
            }

            myXmlWriter.WriteStartElement("objectDataSection");
            myXmlWriter.WriteAttributeString("version", "1.4");

            // When root containers are included, geometry comes from the section's cached objects,
            // which WriteObject3D filled while the object section was being written.
            if (ModelFilter.IsSectionIncluded(Filter, typeof(ICpiObjectSection), typeof(IRootContainer)))
            {
                if (objSection.CachedObjectsCount > 0)
                {
                    // The loop walks a copy of the cache, so unregistering objects inside it does
                    // not touch the sequence being enumerated.
                    var cachedObjects = objSection.CachedObjects.ToList();
                    foreach (var obj in cachedObjects)
                    {
                        var obj3D = obj as IObject3D;
                        if (obj3D != null)
                        {
                            WriteObject3DData(obj, myXmlWriter, section.Unit);
                        }

                        // Each object is unregistered after its turn, whether it was 3D or not.
                        objSection.UnRegisterCacheObject(obj.ID);
                    }
                }
            }
            else
            {
                // When the filter leaves root containers out, geometry is taken from the container
                // trees directly, plus the cache when the section uses one.
                foreach (IRootContainer rC in section.RootContainers)
                {
                    if (!rC.IsEmpty())
                    {
                        foreach (IContainer cC in rC.Containers)
                        {
                            WriteData3D(cC, myXmlWriter, section.Unit);
                        }
                    }
                }

                if (objSection.UseObjectCache && objSection.CachedObjectsCount > 0)
                {
                    foreach (var obj in objSection.CachedObjects)
                    {
                        WriteObject3DData(obj, myXmlWriter, section.Unit);
                    }
                }
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// With ID mapping, only containers recorded by MapContainerIDs are written. These are the
        /// non-empty containers that are not excluded, so this check and the mapping pass must agree.
        /// </summary>
        private void WriteContainer(IContainer cpiContainer, XmlTextWriter myXmlWriter, string unit)
        {
            // With mapping on, only recorded containers are written; the filter is checked again
            // so that mapping off still honours exclusions.
            if (DoIDMapping && !_containerDict.Contains(cpiContainer))
                return;
            if (Filter.IsIdExcludedFromSection(cpiContainer.ID, typeof(ICpiObjectSection)))
                return;

            myXmlWriter.WriteStartElement("container");
            myXmlWriter.WriteAttributeString("ID", LocalID(cpiContainer.ID));

            if (!string.IsNullOrEmpty(cpiContainer.Name))
            {
                myXmlWriter.WriteAttributeString("name", cpiContainer.Name);
            }
            // unit is the parent's unit, so a container writes its own only when it differs; its
            // children then compare against this container's unit.
            if (cpiContainer.Unit != unit)
            {
                myXmlWriter.WriteAttributeString("unit", cpiContainer.Unit);
            }
            // composite is written only when true.
            if (cpiContainer.IsComposite) myXmlWriter.WriteAttribute("composite", cpiContainer.IsComposite);

            foreach (IObject3D cpiObject3D in cpiContainer.Objects3D)
            {
                WriteObject3D(cpiObject3D, myXmlWriter, cpiContainer.Unit);
            }

            foreach (IGenericObject item in cpiContainer.GenericObjects)
            {
                WriteGenericObject(item, myXmlWriter);
            }

            foreach (IContainer container in cpiContainer.Containers)
            {
                WriteContainer(container, myXmlWriter, cpiContainer.Unit);
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes the reference element for a 3D object, not its geometry. A negative object is
        /// also skipped when the object it refers to is excluded.
        /// </summary>
        private void WriteObject3D(IObject3D cpiObject3D, XmlTextWriter myXmlWriter, string unit)
        {
            if (Filter.IsIdExcludedFromSection(cpiObject3D.ID, typeof(ICpiObjectSection)))
                return;
            if (cpiObject3D.Negative && Filter.IsIdExcludedFromSection(cpiObject3D.RefID, typeof(ICpiObjectSection)))
                return;

            myXmlWriter.WriteStartElement("object3D");
            myXmlWriter.WriteAttributeString("ID", LocalID(cpiObject3D.ID));

            if (!string.IsNullOrEmpty(cpiObject3D.Name))
            {
                myXmlWriter.WriteAttributeString("name", cpiObject3D.Name);
            }
            if (cpiObject3D.Material != null)
            {
                // The material is referenced by mapped ID; MapIDsMaterialSection numbered
                // materials by their MaterialSet keys.
                myXmlWriter.WriteAttributeString("matID", LocalID(cpiObject3D.Material.ID));
            }
            if (cpiObject3D.Negative)
            {
                myXmlWriter.WriteAttribute("negative", cpiObject3D.Negative);
            }
            if (!string.IsNullOrEmpty(cpiObject3D.RefID))
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(cpiObject3D.RefID));
            }
            // Registration happens only for the concrete section type held in _currentSection,
            // which the object section writer sets before it writes containers.
            var cObj = _currentSection as CpiObjectSection;
            if (cObj != null)
            {
                // when using cache _cpiData is empty, so we register in CachedObjects.
                cObj.RegisterCacheObject(cpiObject3D);
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public walk of a container tree that writes the geometry of each 3D object, the
        /// container's own objects before those of its children.
        /// </summary>
        public void WriteData3D(IContainer container, XmlTextWriter myXmlWriter, String unit)
        {
            // write objects
            foreach (IObject3D obj in container.Objects3D)
            {
                WriteObject3DData(obj, myXmlWriter, unit);
            }

            // write containers
            foreach (IContainer con in container.Containers)
            {
                WriteData3D(con, myXmlWriter, unit);
            }
        }

        /// <summary>
        /// Writes with refID; the overload below can leave it out for callers that do not want the
        /// reference.
        /// </summary>
        public void WriteObject3DData(ICpiObject geoObj, XmlTextWriter myXmlWriter, string unit)
        {
            WriteObject3DData(geoObj, myXmlWriter, unit, false);
        }

        /// <summary>
        /// Writes one data3D element. Nothing is written when the filter excludes the ID from the
        /// data section, when the object is not an IObject3D, or when it has no vertices.
        /// </summary>
        public void WriteObject3DData(ICpiObject geoObj, XmlTextWriter myXmlWriter, string unit, bool skipRefId)
        {
            if (Filter.IsIdExcludedFromSection(geoObj.ID, typeof(ICpiObjectSection), typeof(ICpiObjectDataSection)))
            {
                return;
            }

            var object3d = geoObj as IObject3D;
            if (object3d == null)
            {
                return;
            }

            if (object3d.Vertices.Count() == 0)
            {
                return;
            }

            myXmlWriter.WriteStartElement("data3D");
            if (!skipRefId)
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(geoObj.ID));   // ID is already given befor
            }

            // write edges and CheckPointIndex
            var vertices = object3d.Vertices;
            // Maps each vertex to its position in the list, the same order WritePoints numbers
            // them in. Example: vertices A, B, C get 0, 1, 2, so a triangle A, B, C is written
            // p1=0 p2=1 p3=2. A vertex that appears twice, by its equality, makes Add throw.
            var checkPointIndex = new Dictionary<IVertex, int>();
            int vertIndex = 0;
            foreach (IVertex vert in vertices)
            {
                checkPointIndex.Add(vert, vertIndex);
                vertIndex++;
            }

            // Points are written before any topology that refers to them by index.
            WritePoints(vertices, myXmlWriter, unit);

            // Only one geometry form is written: solids when any exist, else faces, else loose
            // triangles and polygons together, triangles first. An object with solids therefore
            // writes none of its separate faces or triangles.
            if (object3d.Solids.Count() > 0)
            {
                WriteSolids(object3d.Solids, checkPointIndex, myXmlWriter);
            }
            else if (object3d.Faces.Count() > 0)
            {
                WriteFaces(object3d.Faces, checkPointIndex, myXmlWriter);
            }
            else
            {
                WriteTriangles(object3d.Triangles, checkPointIndex, myXmlWriter);
                WritePolygons(object3d.Polygons, checkPointIndex, myXmlWriter);
            }

            // Both bounding boxes are optional and come after the topology.
            WriteOOBBxy(object3d.OptOBBxy, myXmlWriter, unit);
            WriteOOBB(object3d.OptOBB, myXmlWriter, unit);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The oriented box is written as an origin and three axis vectors, each as three
        /// space-separated coordinates converted with the given unit.
        /// </summary>
        private void WriteOOBB(IOOBB optOBB, XmlTextWriter myXmlWriter, string unit)
        {
            if (optOBB == null) return;

            myXmlWriter.WriteStartElement("optOBB");
            string value = CpiXmlConvert.ToString(optOBB.Origin.X, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Origin.Y, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Origin.Z, unit);
            myXmlWriter.WriteAttributeString("ref", value);

            value = CpiXmlConvert.ToString(optOBB.Axis1.X, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis1.Y, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis1.Z, unit);
            myXmlWriter.WriteAttributeString("vx", value);

            value = CpiXmlConvert.ToString(optOBB.Axis2.X, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis2.Y, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis2.Z, unit);
            myXmlWriter.WriteAttributeString("vy", value);

            value = CpiXmlConvert.ToString(optOBB.Axis3.X, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis3.Y, unit) + " "
                + CpiXmlConvert.ToString(optOBB.Axis3.Z, unit);
            myXmlWriter.WriteAttributeString("vz", value);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The xy box has a 3D origin but 2D axes, plus a height written with the unit.
        /// </summary>
        private void WriteOOBBxy(IOOBBxy optOBBxy, XmlTextWriter myXmlWriter, string unit)
        {
            if (optOBBxy == null) return;

            myXmlWriter.WriteStartElement("optOBBxy");
            string value = CpiXmlConvert.ToString(optOBBxy.Origin.X, unit) + " "
                + CpiXmlConvert.ToString(optOBBxy.Origin.Y, unit) + " "
                + CpiXmlConvert.ToString(optOBBxy.Origin.Z, unit);
            myXmlWriter.WriteAttributeString("ref", value);

            value = CpiXmlConvert.ToString(optOBBxy.Axis1.X, unit) + " "
                + CpiXmlConvert.ToString(optOBBxy.Axis1.Y, unit);
            myXmlWriter.WriteAttributeString("vx", value);

            value = CpiXmlConvert.ToString(optOBBxy.Axis2.X, unit) + " "
                + CpiXmlConvert.ToString(optOBBxy.Axis2.Y, unit);
            myXmlWriter.WriteAttributeString("vy", value);

            myXmlWriter.WriteAttribute("h", optOBBxy.Height, unit);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A generic object has only an ID and an optional name.
        /// </summary>
        private void WriteGenericObject(IGenericObject cpiGenericObject, XmlTextWriter myXmlWriter)
        {
            if (Filter.IsIdExcludedFromSection(cpiGenericObject.ID, typeof(ICpiObjectSection)))
                return;

            myXmlWriter.WriteStartElement("genericObject");
            myXmlWriter.WriteAttributeString("ID", LocalID(cpiGenericObject.ID));
            if (!string.IsNullOrEmpty(cpiGenericObject.Name))
            {
                myXmlWriter.WriteAttributeString("name", cpiGenericObject.Name);
            }
            myXmlWriter.WriteEndElement();
        }

        #region Private Methods
        /// <summary>
        /// Writes one texture coordinate pair per vertex, U then V, all in one coords attribute.
        /// The walk stops when the first vertex comes round again, so a closed loop listed as v0,
        /// v1, v2, v0 gives three pairs, six numbers. Every vertex walked must have an entry in
        /// coordList; nothing is written with no coordinates or no vertices.
        /// </summary>
        private void WriteTextureCoords(Dictionary<IVertex, TextureCoordinates> coordList, List<IVertex> vertices, XmlTextWriter xmlWriter)
        {
            if (coordList == null || coordList.Count() == 0 || vertices.Count == 0)
            {
                return;
            }

            string outValue = string.Empty;
            IVertex old = null;
            foreach (var vertex in vertices)
            {
                // The comparison is by reference, since both variables are of interface type.
                if (vertex == old)
                {
                    break;
                }
                if (old == null)
                {
                    old = vertex;
                }
                outValue = outValue + CpiXmlConvert.ToString(coordList[vertex].U, 3) + " ";
                outValue = outValue + CpiXmlConvert.ToString(coordList[vertex].V, 3) + " ";
            }

            // The trailing space is trimmed; an empty result writes no element.
            outValue = outValue.TrimEnd();
            if (!string.IsNullOrEmpty(outValue))
            {
                xmlWriter.WriteStartElement("tex");
                xmlWriter.WriteAttributeString("coords", outValue);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a list of triangles
        /// </summary>
        /// <param name="triangles"></param>
        /// <param name="points">A helping dictionary containing the index of a given point</param>
        /// <param name="myXmlWriter"></param>
        private void WriteTriangles(IEnumerable<ITriangle> triangles, Dictionary<IVertex, int> points, XmlTextWriter myXmlWriter)
        {
            // Each triangle's corners are written by index into the object's point list. A corner
            // that is null or missing from the dictionary is written as the text ERROR in its
            // place.
            foreach (ITriangle it in triangles)
            {
                myXmlWriter.WriteStartElement("t");
                IVertex point1 = it[0];
                IVertex point2 = it[1];
                IVertex point3 = it[2];
                if ((point1 != null) && points.ContainsKey(point1))
                {
                    myXmlWriter.WriteAttribute("p1", points[point1]);
                }
                else
                {
                    myXmlWriter.WriteAttributeString("p1", "ERROR");
                }

                if ((point2 != null) && points.ContainsKey(point2))
                {
                    myXmlWriter.WriteAttributeString("p2", CpiXmlConvert.ToString(points[point2]));
                }
                else
                {
                    myXmlWriter.WriteAttributeString("p2", "ERROR");
                }

                if ((point3 != null) && points.ContainsKey(point3))
                {
                    myXmlWriter.WriteAttributeString("p3", CpiXmlConvert.ToString(points[point3]));
                }
                else
                {
                    myXmlWriter.WriteAttributeString("p3", "ERROR");
                }

                WriteTextureCoords(it.TextureCoords, it.VerticesToList, myXmlWriter);
                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a list of polygons
        /// </summary>
        /// <param name="polygons"></param>
        /// <param name="points">A helping dictionary containing the index of a given point</param>
        /// <param name="myXmlWriter"></param>
        private void WritePolygons(IEnumerable<IPolygon> polygons, Dictionary<IVertex, int> points, XmlTextWriter myXmlWriter)
        {
            // Each polygon writes its length and its point indices; a type other than Unknown,
            // texture coordinates and a tessellation are optional.
            foreach (IPolygon po in polygons)
            {
                string polygonPoits = string.Empty;
                polygonPoits = GetPolygonPointIndex(po, points);

                myXmlWriter.WriteStartElement("pl");
                if (po.Type != EPolylineType.Unknown)
                {
                    myXmlWriter.WriteAttributeString("type", po.Type.ToString());
                }
                myXmlWriter.WriteAttribute("length", po.Length);
                myXmlWriter.WriteAttributeString("points", polygonPoits);

                WriteTextureCoords(po.TextureCoords, po.VerticesToList, myXmlWriter);

                if (po.Tessellation != null && po.Tessellation.Count() > 0)
                {
                    myXmlWriter.WriteStartElement("tess");
                    // Tessellation triangles use the same point dictionary, so their indices refer
                    // to the object's point list, not to the polygon's own vertices.
                    WriteTriangles(po.Tessellation, points, myXmlWriter);
                    myXmlWriter.WriteEndElement();
                }

                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a list of faces
        /// </summary>
        /// <param name="faces"></param>
        /// <param name="points">A helping dictionary containing the index of a given point</param>
        /// <param name="myXmlWriter"></param>
        private void WriteFaces(IEnumerable<IFace> faces, Dictionary<IVertex, int> points, XmlTextWriter myXmlWriter)
        {
            // A face holds its triangles, then its polygons; shape is left out when Unknown.
            foreach (IFace iFace in faces)
            {
                myXmlWriter.WriteStartElement("face");
                if (iFace.Shape != EFaceShape.Unknown)
                {
                    myXmlWriter.WriteAttributeString("shape", iFace.Shape.ToString());
                }

                WriteTriangles(iFace.Triangles, points, myXmlWriter);
                WritePolygons(iFace.Polygons, points, myXmlWriter);
                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a list of solids
        /// </summary>
        /// <param name="solids"></param>
        /// <param name="points">A helping dictionary containing the index of a given point</param>
        /// <param name="myXmlWriter"></param>
        private void WriteSolids(IEnumerable<ISolid> solids, Dictionary<IVertex, int> points, XmlTextWriter myXmlWriter)
        {
            // A solid holds only its faces.
            foreach (ISolid solid in solids)
            {
                myXmlWriter.WriteStartElement("solid");
                WriteFaces(solid.Faces, points, myXmlWriter);
                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the points numbered from 0 in enumeration order; the index dictionary in
        /// WriteObject3DData relies on this same order.
        /// </summary>
        private void WritePoints(IEnumerable<IVertex> vertices, XmlTextWriter myXmlWriter, String unit)
        {
            int numVertices = 0;
            foreach (IVertex vertex in vertices)
            {
                WriteVertex(numVertices, vertex, myXmlWriter, unit);
                numVertices++;
            }
        }

        /// <summary>
        /// Each point has its number and its three coordinates, converted with the given unit.
        /// </summary>
        private void WriteVertex(int index, IVertex p, XmlTextWriter myXmlWriter, string unit)
        {
            myXmlWriter.WriteStartElement("p");
            myXmlWriter.WriteAttribute("nr", index);
            myXmlWriter.WriteAttribute("x", p.X, unit);
            myXmlWriter.WriteAttribute("y", p.Y, unit);
            myXmlWriter.WriteAttribute("z", p.Z, unit);
            myXmlWriter.WriteEndElement();
        }

        // Section Performance Factor
        private void WriteSection(ICpiContext context, ICpiPerformanceFactorSection perfFactorSection, XmlTextWriter myXmlWriter)
        {
            // Null arguments or an empty section write nothing; the context is checked here but
            // not otherwise read.
            if (context == null || perfFactorSection == null || myXmlWriter == null || perfFactorSection.IsEmpty())  // return if it's empty
            {
                return;
            }

            myXmlWriter.WriteStartElement("performanceFactorSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_PERFFACTORSECTION);

            var _perfGroup = from it in perfFactorSection.PerfFactorGroups
                             select it;
            foreach (var perfFactorGroup in _perfGroup)
            {
                WritePerfFactorGroup(context, perfFactorGroup, myXmlWriter);
            }

            foreach (var perfFactor in perfFactorSection.PerfFactors)
            {
                WritePerfFactor(context, perfFactor, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Groups nest to any depth; each writes its subgroups before its own factors.
        /// </summary>
        private void WritePerfFactorGroup (ICpiContext context, IPerformanceFactorGroup perfFactorGroup, XmlTextWriter myXmlWriter)
        {
            if (perfFactorGroup == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("perfFactorGroup");
            myXmlWriter.WriteAttributeString("ID", LocalID(perfFactorGroup.ID));
            if (!string.IsNullOrEmpty(perfFactorGroup.Name))
            {
                myXmlWriter.WriteAttributeString("name", perfFactorGroup.Name);
            }
            if (!string.IsNullOrEmpty(perfFactorGroup.Description))
            {
                myXmlWriter.WriteAttributeString("desc", perfFactorGroup.Description);
            }

            var _facGroup = from it in perfFactorGroup.PerfFactorGroups
                            select it;
            foreach (var it in _facGroup)
            {
                WritePerfFactorGroup(context, it, myXmlWriter);
            }

            foreach (var perfFactor in perfFactorGroup.PerfFactors)
            {
                WritePerfFactor (context, perfFactor, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Effort, crew size and equipment are optional children of a factor.
        /// </summary>
        private void WritePerfFactor (ICpiContext context, IPerformanceFactor perfFactor, XmlTextWriter myXmlWriter)
        {
            if (perfFactor == null || myXmlWriter == null) return;
            myXmlWriter.WriteStartElement("perfFactor");
            myXmlWriter.WriteAttributeString("ID", LocalID(perfFactor.ID));
            if (!string.IsNullOrEmpty(perfFactor.Name))
            {
                myXmlWriter.WriteAttributeString("name", perfFactor.Name);
            }
            if (!string.IsNullOrEmpty(perfFactor.Description))
            {
                myXmlWriter.WriteAttributeString("desc", perfFactor.Description);
            }
            if (!string.IsNullOrEmpty(perfFactor.Unit))
            {
                myXmlWriter.WriteAttributeString("unit", perfFactor.Unit);
            }

            if (perfFactor.Effort != null)
            {
                WriteEffort(perfFactor.Effort, myXmlWriter);
            }
            if (perfFactor.CrewSize != null)
            {
                WriteCrewSize(perfFactor.CrewSize, myXmlWriter);
            }
            if (perfFactor.Equipment != null)
            {
                WriteEquipment(perfFactor.Equipment, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public writers for effort, crew size and equipment; each writes nothing for null input,
        /// and min and max are written only when set.
        /// </summary>
        public void WriteEffort (IEffort effort, XmlTextWriter myXmlWriter)
        {
            if (effort == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("effort");
            if (effort.Min != null)
            {
                myXmlWriter.WriteAttribute("min", effort.Min.Value, 3);
            }
            if (effort.Max != null)
            {
                myXmlWriter.WriteAttribute("max", effort.Max.Value, 3);
            }
            if (!string.IsNullOrEmpty(effort.Unit))
            {
                myXmlWriter.WriteAttributeString("unit", effort.Unit);
            }

            myXmlWriter.WriteEndElement();
        }

        public void WriteCrewSize (ICrewSize crewSize, XmlTextWriter myXmlWriter)
        {
            if (crewSize == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("crewSize");
            if (crewSize.Min != null)
            {
                // Crew size and equipment values are converted to float before writing.
                myXmlWriter.WriteAttribute("min", (float)crewSize.Min.Value, 3);
            }
            if (crewSize.Max != null)
            {
                myXmlWriter.WriteAttribute("max", (float)crewSize.Max.Value, 3);
            }

            myXmlWriter.WriteEndElement();
        }

        public void WriteEquipment (IEquipment equipment, XmlTextWriter myXmlWriter)
        {
            if (equipment == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("equipment");
            if (!string.IsNullOrEmpty(equipment.Name))
            {
                myXmlWriter.WriteAttributeString("name", equipment.Name);
            }
            if (!string.IsNullOrEmpty(equipment.Description))
            {
                myXmlWriter.WriteAttributeString("desc", equipment.Description);
            }
            if (equipment.Min != null)
            {
                myXmlWriter.WriteAttribute("min", (float)equipment.Min.Value, 3);
            }
            if (equipment.Max != null)
            {
                myXmlWriter.WriteAttribute("max", (float)equipment.Max.Value, 3);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes properties in the order PropertiesToSortedList gives; an empty section writes
        /// nothing.
        /// </summary>
        private void WriteSection(ICpiPropertySection section, XmlTextWriter myXmlWriter)
        {
            if (section.IsEmpty())
            {
                return;
            }

            myXmlWriter.WriteStartElement("propertySection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_PROPERTYSECTION);

            var propertyList = section.PropertiesToSortedList;
            foreach (var property in propertyList)
            {
                WriteProperty(property, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        public void WriteProperty (IProperty cpiProperty, XmlTextWriter myXmlWriter)
        {
            WriteProperty (cpiProperty, myXmlWriter, false);
        }

        /// <summary>
        /// Converts the value by data type before opening the element, so a property that is
        /// skipped or fails conversion leaves no partial element. ID-typed values are dropped when
        /// the filter does not include the ID and written mapped otherwise; date and time types
        /// need a DateTime value and xs:double needs a boxed double, else an InvalidCastException
        /// names the property; anything else uses ToString.
        /// </summary>
        public void WriteProperty(IProperty cpiProperty, XmlTextWriter myXmlWriter, bool skipRefId)
        {
            if (Filter.IsIdExcludedFromSection(cpiProperty.ObjID, null, typeof(ICpiPropertySection)))
            {
                return;
            }

            string value = string.Empty;
            string datatype = cpiProperty.DataType;
            if (datatype == "xs:IDREF" || datatype == "xs:ID")
            {
                var refId = cpiProperty.Value.ToString();
                if (!Filter.IsIdIncluded(refId))
                {
                    return;
                }
                value = LocalID(refId);
            }
            else if (datatype == "xs:dateTime" || datatype == "xs:date" || datatype == "xs:time")
            {
                if (cpiProperty.Value is DateTime)
                {
                    value = CpiXmlConvert.ToString((DateTime)cpiProperty.Value);
                }
                else
                {
                    throw new InvalidCastException("Specified cast to 'DateTime' is not valid.[" + cpiProperty.Name + "]");
                }
            }
            else if(datatype == "xs:double")
            {
                // A boxed int or float does not pass this test, so such a value throws even though
                // it is numeric.
                if(cpiProperty.Value is double)
                {
                    value = CpiXmlConvert.ToString((double)cpiProperty.Value, cpiProperty.Unit);
                }
                else
                {
                    throw new InvalidCastException("Specified cast to 'double' is not valid.[" + cpiProperty.Name + "]");
                }
            }
            else
            {
                value = cpiProperty.Value.ToString();
            }

            myXmlWriter.WriteStartElement("property");
            // skipRefId leaves out the owner reference for callers that write a property without
            // it.
            if (!skipRefId)
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(cpiProperty.ObjID));
            }
            myXmlWriter.WriteAttributeString("name", cpiProperty.Name);
            myXmlWriter.WriteAttributeString("datatype", cpiProperty.DataType);

            // The unit is left out when empty or the literal unknown.
            if (!string.IsNullOrEmpty(cpiProperty.Unit) && cpiProperty.Unit != "unknown")
            {
                myXmlWriter.WriteAttributeString("unit", cpiProperty.Unit);
            }

            myXmlWriter.WriteString(value);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Sets are written sorted by original ID; an empty section writes nothing.
        /// </summary>
        private void WriteSection(ICpiSetSection section, XmlTextWriter myXmlWriter)
        {
            if (section.IsEmpty()) return;

            myXmlWriter.WriteStartElement("setSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_SETSECTION);

            var ids = (from element in section.SetList
                      orderby element.ID
                      select element);

            foreach (var set in ids)
            {
                WriteSet(set, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// ctype is always written. Smart sets add type="1" and write their rule as text; object
        /// sets write their element IDs and then their unused element IDs, mapped and
        /// space-separated, skipping IDs the filter excludes from the set section.
        /// </summary>
        private void WriteSet(ISet set, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("set");
            myXmlWriter.WriteAttributeString("ID", LocalID(set.ID));
            if (!string.IsNullOrEmpty(set.Name))
            {
                myXmlWriter.WriteAttributeString("name", set.Name);
            }
            myXmlWriter.WriteAttributeString("ctype", set.ContentType);
            if (set is ISmartSet)
            {
                myXmlWriter.WriteAttributeString("type", "1");
            }
            string objectIds = string.Empty;
            if (set is ISmartSet)
            {
                objectIds = (set as ISmartSet).Rule;
            }
            else
            {
                var objSet = set as IObjectSet;
                if (objSet != null)
                {
                    foreach (string objID in objSet.ElementIDs)
                    {
                        if (!Filter.IsIdExcludedFromSection(objID, null, typeof(ICpiSetSection)))
                        {
                            objectIds = objectIds + LocalID(objID) + " ";
                        }
                    }
                    foreach (string objID in objSet.UnusedElementIDs)
                    {
                        if (!Filter.IsIdExcludedFromSection(objID, null, typeof(ICpiSetSection)))
                        {
                            objectIds = objectIds + LocalID(objID) + " ";
                        }
                    }
                }
            }
            // Trim removes the trailing space. Example: elements a and b mapped to 4 and 9 give "4
            // 9".
            myXmlWriter.WriteString(objectIds.Trim());
            myXmlWriter.WriteEndElement();
        }

        // sim4D section
        private void WriteSection(ICpiContext context, ICpiSim4DSection sim4DSection, XmlTextWriter myXmlWriter)
        {
            // Null arguments or an empty section write nothing; otherwise the activity links come
            // first, then the set subsection.
            if (context == null || sim4DSection == null || myXmlWriter == null || sim4DSection.IsEmpty())  // return if it's empty
            {
                return;
            }

            myXmlWriter.WriteStartElement("sim4DSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_SIM4DSECTION);

            foreach (var act2Qto in sim4DSection.Act2Qtoes)
            {
                WriteAct2Qto(act2Qto, myXmlWriter);
            }

            WriteSection (sim4DSection.SetSection, myXmlWriter);

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// actID is always written, vtID only when set, each mapped; the set references follow.
        /// </summary>
        private void WriteAct2Qto(IAct2Qto act2qto, XmlTextWriter myXmlWriter)
        {
            if (act2qto == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("act2qto");
            myXmlWriter.WriteAttributeString("actID", LocalID(act2qto.ActID));

            if (!string.IsNullOrEmpty(act2qto.VtID))
            {
                myXmlWriter.WriteAttributeString("vtID", LocalID(act2qto.VtID));   
            }

            foreach (var setRef in act2qto.SetRefs)
            {
                WriteSetRef (setRef, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        private void WriteSetRef (ISetRef setRef, XmlTextWriter myXmlWriter)
        {
            if (setRef == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("setRef");
            myXmlWriter.WriteAttributeString("refID", LocalID(setRef.RefID));
            myXmlWriter.WriteEndElement();
        }
        #endregion
        #region Writing Topology section

        /// <summary>
        /// Returns the height reference relations in a stable order, keeping one per object.
        /// Relations whose object has a local number are sorted by that number, the others by
        /// original ID, skipping IDs the topology filter excludes. If any relation was numbered,
        /// only the numbered list is returned; the other list comes back only when nothing was
        /// numbered, and null when both are empty. Example: with mapping off, objects c and a come
        /// back as a, c.
        /// </summary>
        private List<IHRefRel> SortHRefRel(IEnumerable<IHRefRel> hRefRelList)
        {
            if (hRefRelList == null)
            {
                return null;
            }

            SortedList<int, IHRefRel> localNumber = null;
            SortedList<string, IHRefRel> globalID = null;
            foreach (IHRefRel r in hRefRelList)
            {
                var localId = LocalID(r.ObjID);
                // An unchanged result marks an ID without an entry in the table.
                if (localId == r.ObjID)
                {
                    if (!Filter.IsIdExcludedFromSection(r.ObjID, typeof(ICpiTopologySection)))
                    {
                        if (globalID == null)
                            globalID = new SortedList<string, IHRefRel>();
                        if (!globalID.ContainsKey(localId))
                            globalID.Add(localId, r);
                    }
                }
                else
                {
                    if (localNumber == null)
                        localNumber = new SortedList<int, IHRefRel>();
                    // Local numbers are decimal strings, so they parse, and sorting them as
                    // integers puts 2 before 10, which string order would not.
                    var key = Convert.ToInt32(localId);
                    if (!localNumber.ContainsKey(key))
                        localNumber.Add(key, r);
                }
            }

            if (localNumber != null)
            {
                return localNumber.Values.ToList();
            }
            if (globalID != null)
            {
                return globalID.Values.ToList();
            }
            return null;
        }

        /// <summary>
        /// Each contact and intersection list writes eps, unit and sym only where they differ from
        /// the list defaults, and pairs whose left or right ID is excluded are left out. Height
        /// references and their relations share one hRefs element, written only when there is at
        /// least one height reference.
        /// </summary>
        private void WriteSection(ICpiTopologySection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("topologySection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_TOPOLOGYSECTION);

            // contactlist
            foreach (IContactList cList in section.ListOfContactLists)
            {
                myXmlWriter.WriteStartElement("contacts");
                if (cList.Eps != DefaultContactList.EPS)
                {
                    myXmlWriter.WriteAttribute("eps", cList.Eps, cList.Unit);
                }
                if (!string.IsNullOrEmpty(cList.Unit))
                {
                    if (cList.Unit != DefaultContactList.UINT)
                    {
                        myXmlWriter.WriteAttributeString("unit", cList.Unit);
                    }
                }
                // sym is written only when false.
                if (!cList.Sym)
                {
                    myXmlWriter.WriteAttribute("sym", cList.Sym);
                }

                foreach (IContact c in cList.Contacts)
                {
                    if (Filter.IsIdExcludedFromSection(c.IDLeft, typeof(ICpiTopologySection)) ||
                        Filter.IsIdExcludedFromSection(c.IDRight, typeof(ICpiTopologySection)))
                    {
                        continue;
                    }
                    WritePair("contact", c, myXmlWriter);
                }


                myXmlWriter.WriteEndElement();
            }

            // intersectionlist
            foreach (IIntersectionList iList in section.ListOfIntersectionLists)
            {
                myXmlWriter.WriteStartElement("intersections");
                if (iList.Eps != DefaultIntersectionList.EPS)
                {
                    myXmlWriter.WriteAttribute("eps", iList.Eps, iList.Unit);
                }
                if (!string.IsNullOrEmpty(iList.Unit))
                {
                    if (iList.Unit != DefaultIntersectionList.UINT)
                    {
                        myXmlWriter.WriteAttributeString("unit", iList.Unit);
                    }
                }
                if (!iList.Sym)
                {
                    myXmlWriter.WriteAttribute("sym", iList.Sym);
                }

                foreach (IIntersection i in iList.Intersections)
                {
                    if (Filter.IsIdExcludedFromSection(i.IDLeft, typeof(ICpiTopologySection)) ||
                        Filter.IsIdExcludedFromSection(i.IDRight, typeof(ICpiTopologySection)))
                    {
                        continue;
                    }
                    WritePair("isect", i, myXmlWriter);
                }

                myXmlWriter.WriteEndElement();
            }

            // hRefs
            if (section.HRefList.Count > 0)
            {
                // The hRefs unit is always written and is also the unit for each reference's z
                // value.
                myXmlWriter.WriteStartElement("hRefs");
                myXmlWriter.WriteAttributeString("unit", section.UnitHRef.ToString());

                foreach (IHRef hRef in section.HRefList)
                {
                    if (Filter.IsIdExcludedFromSection(hRef.ID, typeof(ICpiTopologySection)))
                    {
                        continue;
                    }
                    WriteHRef(hRef, myXmlWriter, section.UnitHRef);
                }

                var references = SortHRefRel(section.HRefRelList);
                if (references != null)
                {
                    foreach (var item in references)
                    {
                        if (Filter.IsIdExcludedFromSection(item.ObjID, typeof(ICpiTopologySection)))
                        {
                            continue;
                        }
                        WriteHRefRel(item, myXmlWriter);
                    }
                }

                myXmlWriter.WriteEndElement();

            }
            myXmlWriter.WriteEndElement();
        }

        private void WriteHRef(IHRef hRef, XmlTextWriter myXmlWriter, String unit)
        {
            myXmlWriter.WriteStartElement("hRef");
            myXmlWriter.WriteAttributeString("ID", LocalID(hRef.ID));
            myXmlWriter.WriteAttribute("z", hRef.Z, unit);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// hRefL and hRefU are written only when the referenced ID has an entry in the table, so
        /// with mapping off neither is written.
        /// </summary>
        private void WriteHRefRel(IHRefRel hRefRel, XmlTextWriter myXmlWriter)
        {
            if (Filter.IsIdExcludedFromSection(hRefRel.ObjID, typeof(ICpiTopologySection)))
            {
                return;
            }

            myXmlWriter.WriteStartElement("hRefRel");
            myXmlWriter.WriteAttributeString("refID", LocalID(hRefRel.ObjID));
            if (!string.IsNullOrEmpty(hRefRel.HRefL))
            {
                if (_localID.ContainsKey(hRefRel.HRefL))
                {
                    myXmlWriter.WriteAttributeString("hRefL", LocalID(hRefRel.HRefL));
                }
            }
            if (!string.IsNullOrEmpty(hRefRel.HRefU))
            {
                if (_localID.ContainsKey(hRefRel.HRefU))
                {
                    myXmlWriter.WriteAttributeString("hRefU", LocalID(hRefRel.HRefU));
                }
            }
            myXmlWriter.WriteEndElement();
        }
        #endregion

        #region Unit
        /// <summary>
        /// Values at their defaults are left out: time unit h, weight unit kg, 3 digits, decimal
        /// digits mode and near rounding. convFactor and dim are always written, enum values are
        /// lowercased, and an unset base unit is written as m.
        /// </summary>
        private void WriteSection(ICpiContext context, ICpiUnitSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("unitSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_UNITSECTION);

            if (!string.IsNullOrEmpty(section.DefaultUnitLength))
            {
                myXmlWriter.WriteAttributeString("defaultUnitLength", section.DefaultUnitLength);
            }
            if (!string.IsNullOrEmpty(section.DefaultUnitTime))
            {
                if (section.DefaultUnitTime != "h")
                {
                    myXmlWriter.WriteAttributeString("defaultUnitTime", section.DefaultUnitTime);
                }
            }
            if (!string.IsNullOrEmpty(section.DefaultUnitWeight))
            {
                if (section.DefaultUnitWeight != "kg")
                {
                    myXmlWriter.WriteAttributeString("defaultUnitWeight", section.DefaultUnitWeight);
                }
            }

            foreach (IUnit cUnit in section.Units)
            {
                myXmlWriter.WriteStartElement("unit");

                myXmlWriter.WriteAttribute("convFactor", cUnit.ConvFactor);
                myXmlWriter.WriteAttribute("dim", cUnit.Dim);

                if (cUnit.Digits != 3)
                {
                    myXmlWriter.WriteAttribute("digits", cUnit.Digits);
                }
                if (cUnit.DigitsMode != EDigitsMode.DECIMAL)
                {
                    myXmlWriter.WriteAttributeString("digitsMode", cUnit.DigitsMode.ToString().ToLower());
                }

                if (cUnit.RoundMode != ERoundMode.NEAR)
                {
                    myXmlWriter.WriteAttributeString("roundMode", cUnit.RoundMode.ToString().ToLower());
                }

                if (!string.IsNullOrEmpty(cUnit.BaseUnit))
                {
                    myXmlWriter.WriteAttributeString("baseUnit", cUnit.BaseUnit);

                }
                else // if base undefined, then is always meter!
                {
                    myXmlWriter.WriteAttributeString("baseUnit", "m");
                }

                if (!string.IsNullOrEmpty(cUnit.Description))
                {
                    myXmlWriter.WriteAttributeString("desc", cUnit.Description);
                }
                if (!string.IsNullOrEmpty(cUnit.LinearBaseUnit))
                {
                    myXmlWriter.WriteAttributeString("linearBaseUnit", cUnit.LinearBaseUnit);
                }

                myXmlWriter.WriteString(cUnit.Name);

                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteEndElement();
        }
        #endregion

        #region Visualisation

        /// <summary>
        /// The visualisation section can hold its own object section, written with the same
        /// CanWrite tests as the top-level one; its geometry follows it, since writing the object
        /// section is what fills the cache WriteDataSection reads.
        /// </summary>
        private void WriteSection(ICpiContext context, ICpiVisualisationSection section, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("visualisationSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_VISUALISATIONSECTION);

            if (section.ViewContainers.Count() > 0)
            {
                foreach (var viewContainer in section.ViewContainers)
                {
                    WriteViewContainer(viewContainer, myXmlWriter);
                }
            }

            if (section.VisualisationTypes.Count() > 0)
            {
                myXmlWriter.WriteStartElement("visualisationTypes");
                foreach (var visualisationType in section.VisualisationTypes)
                {
                    WriteVisualisationType(visualisationType, myXmlWriter);
                }
                myXmlWriter.WriteEndElement();
            }

            if (section.VisualisationOptions.Count() > 0)
            {
                myXmlWriter.WriteStartElement("optionsContainer");
                foreach (var visualisationOption in section.VisualisationOptions)
                {
                    WriteVisualisationOptions(visualisationOption, myXmlWriter);
                }
                myXmlWriter.WriteEndElement();
            }

            if (CanWrite(section.ObjectSection, typeof(ICpiObjectSection)))
            {
                WriteSection(section.ObjectSection, myXmlWriter);
            }
            if (CanWrite(section.ObjectSection, typeof(ICpiObjectDataSection)))
            {
                WriteDataSection(section.ObjectSection, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// View containers nest, each writing its child containers before its own views.
        /// </summary>
        private void WriteViewContainer(IViewContainer viewContainer, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("viewContainer");
            myXmlWriter.WriteAttributeString("ID", LocalID(viewContainer.ID));
            if (!string.IsNullOrEmpty(viewContainer.Name))
            {
                myXmlWriter.WriteAttributeString("name", viewContainer.Name);
            }

            if (viewContainer.ViewContainers.Count() > 0)
            {
                foreach (var childViewContainer in viewContainer.ViewContainers)
                {
                    WriteViewContainer(childViewContainer, myXmlWriter);
                }
            }

            if (viewContainer.ViewsCount > 0)
            {
                foreach (var view in viewContainer.Views)
                {
                    WriteView(view, myXmlWriter);
                }
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// visible is written only when it is not true; the material of a state is a mapped
        /// reference.
        /// </summary>
        private void WriteVisualisationType (IVisualisationType visualisationType, XmlTextWriter myTextWriter)
        {
            myTextWriter.WriteStartElement("visType");

            myTextWriter.WriteAttributeString("ID", LocalID(visualisationType.ID));
            myTextWriter.WriteAttributeString("type", visualisationType.Type.ToString());

            foreach (var visualisationState in visualisationType.VisStates)
            {
                myTextWriter.WriteStartElement("visState");

                if (visualisationState.Visible != true)
                {
                    myTextWriter.WriteAttribute("visible", visualisationState.Visible);
                }

                myTextWriter.WriteAttributeString("state", visualisationState.VisState.ToString());

                if (!string.IsNullOrEmpty(visualisationState.MatID))
                {
                    myTextWriter.WriteAttributeString("matID", LocalID(visualisationState.MatID));
                }

                myTextWriter.WriteEndElement();
            }
            myTextWriter.WriteEndElement();
        }

        /// <summary>
        /// A window color is a top and a bottom color.
        /// </summary>
        private void WriteWindowColor(IWindowColor windocolor, XmlTextWriter myTextWriter)
        {
            myTextWriter.WriteStartElement("windowColor");
            myTextWriter.WriteStartElement("rgbTop");
            myTextWriter.WriteColor(windocolor.RgbTop);
            myTextWriter.WriteEndElement();

            myTextWriter.WriteStartElement("rgbBottom");
            myTextWriter.WriteColor(windocolor.RgbBottom);
            myTextWriter.WriteEndElement();

            myTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Each option becomes its own element with a value attribute, and only when it differs
        /// from its default: transparency Off, render mode Gouraud, bloom, shadow and silhouette
        /// false, show axis true, multi selection Xray, performance Laptop.
        /// </summary>
        private void WriteVisualisationOptions(IVisualisationOptions visualisationOptions, XmlTextWriter myTextWriter)
        {
            myTextWriter.WriteStartElement("visualisationOptions");
            if (!string.IsNullOrEmpty(visualisationOptions.Name))
            {
                myTextWriter.WriteAttributeString("name", visualisationOptions.Name);
            }

            if (visualisationOptions.WindowColor != null)
            {
                WriteWindowColor(visualisationOptions.WindowColor, myTextWriter);
            }

            if (visualisationOptions.Transparency != ETransparency.Off)
            {
                myTextWriter.WriteStartElement("transparency");
                myTextWriter.WriteAttributeString("value", visualisationOptions.Transparency.ToString());
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.RenderMode != ERenderMode.Gouraud)
            {
                myTextWriter.WriteStartElement("renderMode");
                myTextWriter.WriteAttributeString("value", visualisationOptions.RenderMode.ToString());
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.Bloom == true)
            {
                myTextWriter.WriteStartElement("bloom");
                myTextWriter.WriteAttribute("value", visualisationOptions.Bloom);
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.ShowAxis == false)
            {
                myTextWriter.WriteStartElement("showAxis");
                myTextWriter.WriteAttribute("value", visualisationOptions.ShowAxis);
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.Shadow == true)
            {
                myTextWriter.WriteStartElement("shadow");
                myTextWriter.WriteAttribute("value", visualisationOptions.Shadow);
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.MultiSelection != EMultiSelection.Xray)
            {
                myTextWriter.WriteStartElement("multiSelection");
                myTextWriter.WriteAttributeString("value", visualisationOptions.MultiSelection.ToString());
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.Performance != EPerformance.Laptop)
            {
                myTextWriter.WriteStartElement("performance");
                myTextWriter.WriteAttributeString("value", visualisationOptions.Performance.ToString());
                myTextWriter.WriteEndElement();
            }

            if (visualisationOptions.Silhouette == true)
            {
                myTextWriter.WriteStartElement("silhouette");
                myTextWriter.WriteAttribute("value", visualisationOptions.Silhouette);
                myTextWriter.WriteEndElement();
            }

            myTextWriter.WriteEndElement();
        }

        /// <summary>
        /// current is written only when true. The thumbnail goes out through WriteRaw, which copies
        /// the text unescaped, so it must already be valid element content.
        /// </summary>
        private void WriteView(IView view, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("view");

            myXmlWriter.WriteAttributeString("ID", LocalID(view.ID));
            if (!string.IsNullOrEmpty(view.Name))
            {
                myXmlWriter.WriteAttributeString("name", view.Name);
            }

            if (view.Current != false)
            {
                myXmlWriter.WriteAttribute("current", view.Current);
            }

            if (view.Camera != null)
            {
                WriteCamera(view.Camera, myXmlWriter);
            }

            if (view.Lights.Count() > 0)
            {
                foreach (ILight it in view.Lights)
                {
                    WriteLight(it, myXmlWriter);
                }
            }

            if (view.BgColor != null)
            {
                myXmlWriter.WriteStartElement("bgColor");
                myXmlWriter.WriteColor(view.BgColor);
                myXmlWriter.WriteEndElement();
            }

            if (view.Planes.Count() > 0)
            {
                foreach (var plane in view.Planes)
                {
                    WriteClpPlane(plane, myXmlWriter);
                }
            }

            if (!string.IsNullOrEmpty(view.Thumbnail))
            {
                myXmlWriter.WriteStartElement("thumbnail");
                myXmlWriter.WriteRaw(view.Thumbnail);
                myXmlWriter.WriteEndElement();
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// d and off are always written; the normal n is written as three space-separated numbers
        /// when set.
        /// </summary>
        private void WriteClpPlane(IClpPlane plane, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("clpPlane");
            myXmlWriter.WriteAttribute("d", plane.D);
            if (plane.N != null)
            {
                string value = CpiXmlConvert.ToString(plane.N.X) + " " +
                    CpiXmlConvert.ToString(plane.N.Y) + " " +
                    CpiXmlConvert.ToString(plane.N.Z);
                myXmlWriter.WriteAttributeString("n", value);
            }
            myXmlWriter.WriteAttribute("off", plane.Off);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Public writer that wraps planes in a clpPlanes element; WriteView writes its planes
        /// without that wrapper.
        /// </summary>
        public void WriteClpPlanes (IEnumerable<IClpPlane> planes, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("clpPlanes");

            foreach (var plane in planes)
            {
                WriteClpPlane(plane, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A light's three colors are always written; the spot, positional and directional parts
        /// are optional, and the positional part also needs its position set.
        /// </summary>
        private void WriteLight(ILight light, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("light");
            if (!string.IsNullOrEmpty(light.Name))
            {
                myXmlWriter.WriteAttributeString("name", light.Name);
            }
            myXmlWriter.WriteAttribute("nr", light.Nr);
            if (light.Off != false)
            {
                myXmlWriter.WriteAttribute("off", light.Off);
            }
            myXmlWriter.WriteStartElement("diff");
            myXmlWriter.WriteColor(light.Diff);
            myXmlWriter.WriteEndElement();

            myXmlWriter.WriteStartElement("spec");
            myXmlWriter.WriteColor(light.Spec);
            myXmlWriter.WriteEndElement();

            myXmlWriter.WriteStartElement("amb");
            myXmlWriter.WriteColor(light.Amb);
            myXmlWriter.WriteEndElement();

            if (light.Spot != null)
            {
                WriteSpot(light.Spot, myXmlWriter);
            }
            if (light.Pos != null && light.Pos.Pos != null)
            {
                WritePositional(light.Pos, myXmlWriter);
            }
            if (light.Dir != null)
            {
                WriteDirectional(light.Dir, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes nothing when the position is unset, so callers can pass a positional part without
        /// checking.
        /// </summary>
        public void WritePositional(IPositional pos, XmlTextWriter myXmlWriter)
        {
            if (pos.Pos != null)
            {
                myXmlWriter.WriteStartElement("positional");
                string value = CpiXmlConvert.ToString(pos.Pos.X) + " " +
                    CpiXmlConvert.ToString(pos.Pos.Y) + " " +
                    CpiXmlConvert.ToString(pos.Pos.Z);
                myXmlWriter.WriteAttributeString("pos", value);
                myXmlWriter.WriteEndElement();
            }
        }

        public void WriteDirectional(IDirectional dir, XmlTextWriter myXmlWriter)
        {
            if (dir.Dir != null)
            {
                myXmlWriter.WriteStartElement("directional");
                string value = CpiXmlConvert.ToString(dir.Dir.X) + " " +
                    CpiXmlConvert.ToString(dir.Dir.Y) + " " +
                    CpiXmlConvert.ToString(dir.Dir.Z);
                myXmlWriter.WriteAttributeString("dir", value);
                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// cutoff is always written; position and direction are optional.
        /// </summary>
        public void WriteSpot(ISpot iSpot, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("spot");
            if (iSpot.Pos != null)
            {
                string value = CpiXmlConvert.ToString(iSpot.Pos.X) + " " +
                    CpiXmlConvert.ToString(iSpot.Pos.Y) + " " +
                    CpiXmlConvert.ToString(iSpot.Pos.Z);
                myXmlWriter.WriteAttributeString("pos", value);
            }
            if (iSpot.Dir != null)
            {
                string value = CpiXmlConvert.ToString(iSpot.Dir.X) + " " +
                    CpiXmlConvert.ToString(iSpot.Dir.Y) + " " +
                    CpiXmlConvert.ToString(iSpot.Dir.Z);
                myXmlWriter.WriteAttributeString("dir", value);
            }

            myXmlWriter.WriteAttribute("cutoff", iSpot.Cutoff);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Eye, look-at and up vectors are optional; nearPlane and viewAngle are always written,
        /// while an aspect ratio of 1.0 and the projection type perspective are left out.
        /// </summary>
        public void WriteCamera(ICamera camera, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("camera");
            if (camera.Eye != null)
            {
                string eye = CpiXmlConvert.ToString(camera.Eye.X) + " " +
                    CpiXmlConvert.ToString(camera.Eye.Y) + " " +
                    CpiXmlConvert.ToString(camera.Eye.Z);
                myXmlWriter.WriteAttributeString("eye", eye);
            }

            if (camera.LookAt != null)
            {
                string lookat = CpiXmlConvert.ToString(camera.LookAt.X) + " " +
                    CpiXmlConvert.ToString(camera.LookAt.Y) + " " +
                    CpiXmlConvert.ToString(camera.LookAt.Z);
                myXmlWriter.WriteAttributeString("lookat", lookat);
            }

            if (camera.Up != null)
            {
                string up = CpiXmlConvert.ToString(camera.Up.X) + " " +
                    CpiXmlConvert.ToString(camera.Up.Y) + " " +
                    CpiXmlConvert.ToString(camera.Up.Z);
                myXmlWriter.WriteAttributeString("up", up);
            }
            myXmlWriter.WriteAttribute("nearPlane", camera.NearPlane);
            if (camera.FarPlane != null)
            {
                myXmlWriter.WriteAttribute("farPlane", camera.FarPlane.Value);
            }
            myXmlWriter.WriteAttribute("viewAngle", camera.ViewAngle);
            if (camera.AspectRatio != 1.0)
            {
                myXmlWriter.WriteAttribute("aspectRatio", camera.AspectRatio);
            }

            if (camera.ProjType != "perspective")
                myXmlWriter.WriteAttributeString("projType", camera.ProjType);

            myXmlWriter.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Null arguments or an empty section write nothing; each WBS is written with its
        /// categories, then the property subsection when it is not empty.
        /// </summary>
        private void WriteSection(ICpiWbsSection wbsSection, XmlTextWriter myXmlWriter)
        {
            if (wbsSection == null || myXmlWriter == null || wbsSection.IsEmpty()) return;

            // section open
            myXmlWriter.WriteStartElement("wbsSection");
            myXmlWriter.WriteAttributeString("version", Core.VERSION_WBSSECTION);

            foreach (var wbs in wbsSection.Wbses)
            {
                WriteWbs (wbs, myXmlWriter);
            }

            if (!wbsSection.PropertySection.IsEmpty())
            {
                WriteSection(wbsSection.PropertySection, myXmlWriter);
            }

            // section close
            myXmlWriter.WriteEndElement();
        }

        private void WriteWbs (IWbs wbs, XmlTextWriter myXmlWriter)
        {
            if (wbs == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("wbs");

            myXmlWriter.WriteAttributeString("ID", LocalID(wbs.ID));
            if (!string.IsNullOrEmpty(wbs.Name))
            {
                myXmlWriter.WriteAttributeString("name", wbs.Name);
            }

            foreach (var category in wbs.Categories)
            {
                WriteCategory (category, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Categories nest: subcategories first, then positions. rNoPart is always written.
        /// </summary>
        private void WriteCategory(ICategory category, XmlTextWriter myXmlWriter)
        {
            if (category == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("ctgy");

            myXmlWriter.WriteAttributeString("ID", LocalID(category.ID));
            myXmlWriter.WriteAttributeString("rNoPart", category.RNoPart);
            if (!string.IsNullOrEmpty(category.Name))
            {
                myXmlWriter.WriteAttributeString("name", category.Name);
            }

            foreach (var cat in category.Categories)
            {
                WriteCategory(cat, myXmlWriter);
            }
            foreach (var position in category.Positions)
            {
                WritePosition(position, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A position's unit price, currency and unit are each optional.
        /// </summary>
        private void WritePosition (IPosition position, XmlTextWriter myXmlWriter)
        {
            if (position == null || myXmlWriter == null) return;

            myXmlWriter.WriteStartElement("pos");

            myXmlWriter.WriteAttributeString("ID", LocalID(position.ID));
            myXmlWriter.WriteAttributeString("rNoPart", position.RNoPart);
            if (!string.IsNullOrEmpty(position.Name))
            {
                myXmlWriter.WriteAttributeString("name", position.Name);
            }
            if (position.UP != null)
            {
                myXmlWriter.WriteAttribute("UP", position.UP.Value, 3);
            }
            if (!string.IsNullOrEmpty(position.Currency))
            {
                myXmlWriter.WriteAttributeString("curr", position.Currency);
            }
            if (!string.IsNullOrEmpty(position.Unit))
            {
                myXmlWriter.WriteAttributeString("unit", position.Unit);
            }

            myXmlWriter.WriteEndElement();
        }


        /// <summary>
        /// Provenance attributes of the root element. The first five are always written, a null
        /// value giving an empty attribute; sourceFileName only when set; changedBy together with a
        /// changed time taken from the current UTC clock.
        /// </summary>
        private void WriteContextAttributes(ICpiContext context, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteAttributeString("projectID", context.ProjectID);
            myXmlWriter.WriteAttributeString("createdBy", context.CreatedBy);
            myXmlWriter.WriteAttributeString("sourceApp", context.SourceApp);
            myXmlWriter.WriteAttributeString("sourceFormat", context.SourceFormat);
            myXmlWriter.WriteAttributeString("created", context.CreatedTime);

            if (!string.IsNullOrEmpty(context.OriginFileName))
            {
                myXmlWriter.WriteAttributeString("sourceFileName", context.OriginFileName);
            }

            if (!string.IsNullOrEmpty(context.ChangedBy))
            {
                myXmlWriter.WriteAttributeString("changedBy", context.ChangedBy);
                // UpdateCpiContext sets ChangedBy for this write, so the change time is now.
                myXmlWriter.WriteAttributeString("changed", CpiXmlConvert.ToString(DateTime.UtcNow));
            }

            myXmlWriter.WriteAttributeString("cpiversion", Core.VERSION_OBJECTS);
        }

        /// <summary>
        /// Writes a pair element whose L and R are the mapped left and right IDs.
        /// </summary>
        private void WritePair(string pairName, IObjPair p, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement(pairName);
            myXmlWriter.WriteAttributeString("L", LocalID(p.IDLeft));
            myXmlWriter.WriteAttributeString("R", LocalID(p.IDRight));
            myXmlWriter.WriteEndElement();
        }

        private void WriteList(string listName, IList list, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement(listName);
            myXmlWriter.WriteAttributeString("refID", LocalID("List ID 2"));
            var listObjects = string.Empty;
            foreach (var obj in list.Objs)
            {
                listObjects = listObjects + LocalID(obj) + " ";
            }
            listObjects = listObjects.TrimEnd();
            myXmlWriter.WriteAttributeString("objs", listObjects);
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Set subsection first, then level definitions, then message groups sorted by original ID,
        /// skipping null entries.
        /// </summary>
        private void WriteSection (ICpiLoggingSection loggingSection, XmlTextWriter myXmlWriter)
        {
            if (loggingSection != null)
            {
                myXmlWriter.WriteStartElement("loggingSection");
                myXmlWriter.WriteAttributeString("version", Core.VERSION_LOGGINGSECTION);

                // Write set section
                if (loggingSection.SetSection != null)
                {
                    WriteSection(loggingSection.SetSection, myXmlWriter);
                }

                // Write levelDef
                if (loggingSection.LevelDefinition != null)
                {
                    WriteLevelDef(loggingSection.LevelDefinition, myXmlWriter);
                }

                // Write Msggroup
                var _guidContainer = from element in loggingSection.MsgGrps
                                     orderby element.ID
                                     select element;
                foreach (var item in _guidContainer)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    WriteMsgGrp(item, myXmlWriter);
                }

                myXmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Levels are sorted by original ID; null entries are skipped.
        /// </summary>
        private void WriteLevelDef(ILevelDef levelDef, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteStartElement("levelDef");

            var _justAlist = from element in levelDef.LevelSet.Values
                             orderby element.ID
                             select element;

            foreach (ILevel item in _justAlist)
            {
                if (item == null)
                {
                    continue;
                }
                WriteLevel(item, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        private void WriteLevel(ILevel level, XmlTextWriter myXmlWriter)
        {
            if (level == null)
            {
                return;
            }

            myXmlWriter.WriteStartElement("level");
            myXmlWriter.WriteAttributeString("ID", LocalID(level.ID));

            if (!string.IsNullOrEmpty(level.Name))
            {
                myXmlWriter.WriteAttributeString("name", level.Name);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// description is always written; message infos follow in list order.
        /// </summary>
        private void WriteMsgGrp (IMsgGrp msgGrp, XmlTextWriter myXmlWriter)
        {
            if (msgGrp == null)
            {
                return;
            }

            myXmlWriter.WriteStartElement("msgGrp");
            myXmlWriter.WriteAttributeString("ID", LocalID(msgGrp.ID));
            myXmlWriter.WriteAttributeString("description", msgGrp.Description);

            var _justAnIncl = msgGrp.MsgInfos;
            foreach (IMsgInfo item in _justAnIncl)
            {
                WriteMsgInfo(item, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// type and module are always written, timeStamp and levelRefID only when set; then come
        /// the message texts and set references.
        /// </summary>
        private void WriteMsgInfo (IMsgInfo msgInfo, XmlTextWriter myXmlWriter)
        {
            if (msgInfo == null)
            {
                return;
            }

            myXmlWriter.WriteStartElement("msgInfo");
            string typeName = msgInfo.Type.ToString();
            myXmlWriter.WriteAttributeString("type", typeName);
            myXmlWriter.WriteAttributeString("module", msgInfo.Module);
            if (msgInfo.TimeStamp.HasValue)
            {
                myXmlWriter.WriteAttribute("timeStamp", msgInfo.TimeStamp);
            }

            // Write level refID
            if (msgInfo.RefLevel != null)
            {
                // The level is referenced by mapped ID, matching the numbering
                // MapIDsLoggingSection gave levels.
                myXmlWriter.WriteAttributeString("levelRefID", LocalID(msgInfo.RefLevel.ID));
            }

            // Write message text
            var _mMsgTxts = msgInfo.MsgTxts;
            foreach (IMsgTxt item in _mMsgTxts)
            {
                WriteMsgTxt(item, myXmlWriter);
            }

            // Write message set
            var _mMsgSets = msgInfo.MsgSets;
            foreach (IMsgSet item in _mMsgSets)
            {
                WriteMsgSet(item, myXmlWriter);
            }

            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Message text is written as element content, escaped by the writer.
        /// </summary>
        private void WriteMsgTxt(IMsgTxt msgTxt, XmlTextWriter myXmlWriter)
        {
            myXmlWriter.WriteElementString("msgTxt", msgTxt.Content);
        }

        /// <summary>
        /// A message set without a referenced set writes an empty msgSet element.
        /// </summary>
        private void WriteMsgSet(IMsgSet msgSet, XmlTextWriter myXmlWriter)
        {
            if (msgSet == null)
            {
                return;
            }

            myXmlWriter.WriteStartElement("msgSet");
            if (msgSet.RefSet != null)
            {
                myXmlWriter.WriteAttributeString("refID", LocalID(msgSet.RefSet.ID));
            }
            myXmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Builds the space-separated point indices of a polygon for positions 0 to Length-1.
        /// Example: points at indices 4, 5 and 6 give "4 5 6", with no trailing space. A null point
        /// adds " ERROR " in its place.
        /// </summary>
        private string GetPolygonPointIndex(IPolygon polygon, Dictionary<IVertex, int> points)
        {
            int polyPoints = polygon.Length;
            string retvalue = string.Empty;

            for (int i = 0; i < polyPoints; i++)
            {
                IVertex pt = polygon.Vertex(i);
                if (pt == null)
                {
                    retvalue += " ERROR ";
                }
                else
                {
                    int index = 0;
                    points.TryGetValue(pt, out index);
                    if (i != polyPoints - 1)
                    {
                        retvalue = retvalue + CpiXmlConvert.ToString(index) + " ";
                    }
                    else
                    {
                        retvalue += CpiXmlConvert.ToString(index);
                    }
                }
            }

            return (retvalue);
        }

        /// <summary>
        /// Signature for any routine that writes one object into a given XML writer, used to write
        /// fragments into a buffer.
        /// </summary>
        public delegate void WriteXmlDelegate(object source, XmlTextWriter xmlWriter);

        /// <summary>
        /// Runs the routine against an in-memory writer and returns the bytes, encoded as UTF-8
        /// without a byte order mark. Close flushes the writer before the bytes are read, and
        /// ToArray still works on the closed stream. Example use: a routine that casts its source
        /// to IClash and calls WriteClash yields one clash element.
        /// </summary>
        public byte[] WriteToByteArray(object source, WriteXmlDelegate writeXmlDelegate)
        {
            var memoryStream = new MemoryStream();
            var memoryWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
            writeXmlDelegate.Invoke(source, memoryWriter);
            memoryWriter.Close();

            var result = memoryStream.ToArray();

            return result;
        }

        /// <summary>
        /// Same as WriteToByteArray but collects text in a StringBuilder; Close flushes the writer
        /// before the string is taken.
        /// </summary>
        public string WriteToString(object source, WriteXmlDelegate writeXmlDelegate)
        {
            var stringBuilder = new StringBuilder();
            var writer = new StringWriter(stringBuilder);
            var xmlTextWriter = new XmlTextWriter(writer);
            writeXmlDelegate.Invoke(source, xmlTextWriter);
            xmlTextWriter.Close();

            var result = stringBuilder.ToString();

            return result;
        }
    }
}
