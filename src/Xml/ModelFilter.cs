using System;
using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Xml
{
    /// <summary>
    /// Describes the sections of a CPI file which are written by the <see cref="ICpiWriter"/>.
    /// </summary>
    public class ModelFilter
    {
        /// <summary>
        /// Held only for the getter and setter below; no filter logic reads it.
        /// </summary>
        private string _clashReportId;
        private string _projectId;
        /// <summary>
        /// Creates a new instance of <see cref="ModelFilter"/>.
        /// </summary>
        public ModelFilter()
        {
            // Both filters start unassigned, which every query treats as "include everything".
            this.Ids = null;
            this.Sections = null;
        }

        /// <summary>
        /// The filter mode for the <see cref="Sections"/> filter.
        /// </summary>
        public enum EFilterMode
        {
            /// <summary>
            /// Include any section to <see cref="Sections"/>.
            /// </summary>
            Include,
            /// <summary>
            /// Exclude any section to <see cref="Sections"/>.
            /// </summary>
            Exclude
        }

        /// <summary>
        /// Sections to filter.
        /// </summary>
        public SectionFilter Sections { get; set; }

        /// <summary>
        /// Id to filter.
        /// </summary>
        public IdFilter Ids { get; set; }

        /// <summary>
        /// Exclude opening objects filter.
        /// </summary>
        public bool ExcludeOpenings { get; set;}

        /// <summary>
        /// Only stored here; the shown filter logic never reads it.
        /// </summary>
        public bool FilterWithReferenceObject { get; set; }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Clearing only drops the two filters; the clash report id, project id and the two
            // flags keep their values.
            Sections = null;
            Ids = null;
        }

        /// <summary>
        /// Checks if <see cref="IdFilter"/> and <see cref="SectionFilter"/> are unassigned.
        /// </summary>
        /// <returns>true if <see cref="IdFilter"/> and <see cref="SectionFilter"/> are unassigned.</returns>
        public bool IsEmpty()
        {
            // An assigned filter with no entries counts as empty, the same as a null one.
            return IsSectionFilterEmpty() && IsIdFilterEmpty();
        }

        /// <summary>
        /// Checks if <see cref="SectionFilter"/> are unassigned or is empty.
        /// </summary>
        /// <returns>true if <see cref="SectionFilter"/> are unassigned or is empty.
        /// </returns>
        public bool IsSectionFilterEmpty()
        {
            return (Sections == null || Sections.IsEmpty());
        }

        /// <summary>
        /// Checks if <see cref="IdFilter"/> are unassigned or is empty.
        /// </summary>
        /// <returns>true if <see cref="IdFilter"/> are unassigned.</returns>
        public bool IsIdFilterEmpty()
        {
            return (Ids == null || Ids.IsEmpty());
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeSection() instead")]
        public ModelFilter AddSectionFilter(Type section)
        {
            return (this.IncludeSection(section));
        }

        /// <summary>
        /// Includes the specified section to the <see cref="Sections"/> filter.
        /// </summary>
        /// <param name="section">A section which should be in the <see cref="ModelFilter"/>.</param>
        public ModelFilter IncludeSection(Type section)
        {
            // The first include call fixes the section filter in Include mode; later exclude calls
            // on this filter return without changing it.
            if(Sections == null)
            {
                Sections = new SectionFilter(EFilterMode.Include);
            }
            // An include request against an Exclude filter is ignored.
            if (Sections.Mode == EFilterMode.Exclude)
            {
                return this;
            }
            // Include Section
            Sections.Insert(section.ToString(), null, false);
            return this;
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeSection() instead")]
        public ModelFilter AddSectionFilter(Type section, Type subSection)
        {
            return (this.IncludeSection(section, subSection));
        }
        
        /// <summary>
        /// Includes the specified section and its subsection to the <see cref="Sections"/> filter.
        /// </summary>
        /// <param name="section">A section which will be included in the <see cref="ModelFilter"/>.</param>
        /// <param name="subSection">A subsection which will be included in the <see cref="ModelFilter"/>.
        /// </param>
        public ModelFilter IncludeSection(Type section, Type subSection)
        {
            if (Sections == null)
            {
                Sections = new SectionFilter(EFilterMode.Include);
            }
            // Include and exclude entries never mix in one section filter; an include request
            // against an Exclude filter is ignored.
            if (Sections.Mode == EFilterMode.Exclude)
            {
                return this;
            }
            if (subSection == null)
            {
                Sections.Insert(section.ToString(), null, false);
            }
            else
            {
                Sections.Insert(section.ToString(), subSection.ToString(), false);
            }
            return this;
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeSubSection() instead")]
        public ModelFilter AddSubSectionFilter(Type section, Type subSection)
        {
            return (this.IncludeSubSection(section, subSection));
        }

        /// <summary>
        /// Includes the specified section and its subsection to the <see cref="Sections"/> filter.
        /// </summary>
        /// <param name="section">A section which will be included in the <see cref="ModelFilter"/>.</param>
        /// <param name="subSection">A subsection which will be included in the <see cref="ModelFilter"/>.
        /// </param>
        public ModelFilter IncludeSubSection(Type section, Type subSection)
        {
            // A null argument does nothing instead of throwing, unlike IncludeSection.
            if (section == null || subSection == null)
            {
                return this;
            }
            string subSectionName = subSection.ToString();
            // The key joins the two type names with no separator, e.g. "A.Sec" + "A.Sub" gives
            // "A.SecA.Sub"; the lookups in SectionFilter try this joined key after the plain
            // section key.
            string subSectionSearch = section.ToString() + subSectionName;
            if (Sections == null)
            {
                Sections = new SectionFilter(EFilterMode.Include);
            }
            if (Sections.Mode == EFilterMode.Exclude)
            {
                return this;
            }
            Sections.Insert(subSectionSearch, subSectionName, false);
            return this;
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method ExcludeSection() instead")]
        public ModelFilter ExcludeSectionFromFilter(Type section, Type subSection)
        {
            return (this.ExcludeSection(section, subSection));
        }

        /// <summary>
        /// Excludes a section from <see cref="ModelFilter"/>.
        /// </summary>
        /// <param name="section">An section which should be excluded from the <see cref="ModelFilter"/>.
        /// </param>
        /// <param name="subSection">An subsection which should be excluded from the <see cref="ModelFilter"/>.
        /// </param>
        public ModelFilter ExcludeSection(Type section, Type subSection)
        {
            // The first exclude call fixes the section filter in Exclude mode; include calls on it
            // are then ignored.
            if (Sections == null)
            {
                Sections = new SectionFilter(EFilterMode.Exclude);
            }
            if(Sections.Mode == EFilterMode.Include)
            {
                return this;
            }
            if (subSection == null)
            {
                Sections.Insert(section.ToString(), null, true);
            }
            else
            {
                Sections.Insert(section.ToString(), subSection.ToString(), true);
            }
            return this;
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method ExcludeSubSection() instead")]
        public ModelFilter ExcludeSubSectionFromFilter(Type section, Type subSection)
        {
            return (this.ExcludeSubSection(section, subSection));
        }

        /// <summary>
        /// Excludes a subsection from <see cref="ModelFilter"/>.
        /// </summary>
        /// <param name="section">A section which should be included in the <see cref="ModelFilter"/>.</param>
        /// <param name="subSection">A subsection which should be excluded from the
        /// <see cref="ModelFilter"/>.</param>     
        public ModelFilter ExcludeSubSection(Type section, Type subSection)
        {
            // section must not be null here; ToString would throw.
            string subSectionSearch = section.ToString();
            // The subsection name is appended on every call, so each excluded subsection gets a
            // joined key of its own.
            if (subSection != null)
            {
                subSectionSearch += subSection.ToString();
            }
            if (Sections == null)
            {
                Sections = new SectionFilter(EFilterMode.Exclude);
            }
            if (Sections.Mode == EFilterMode.Include)
            {
                return this;
            }
            if (subSection == null)
            {
                Sections.Insert(subSectionSearch, null, true);
            }
            else
            {
                Sections.Insert(subSectionSearch, subSection.ToString(), true);
            }
            return this;
        }

        /// <summary>
        /// Checks if section is excluded.
        /// </summary>
        /// <param name="section">A section which should be checked.</param>
        public bool IsSectionExcluded(Type section)
        {
            return !IsSectionIncluded(section);
        }

        /// <summary>
        /// Checks if section is excluded.
        /// </summary>
        /// <param name="section">A section which should be checked.</param>
        /// <param name="subSection">A subsection which should be checked.</param>     
        public bool IsSectionExcluded(Type section, Type subSection)
        {
            return !IsSectionIncluded(section, subSection);
        }

        /// <summary>
        /// Checks if section is included.
        /// </summary>
        /// <param name="section">A section which should be checked.</param>
        public bool IsSectionIncluded(Type section)
        {
            // With no section filter every section is written.
            if (Sections == null)
            {
                return true;
            }
            return Sections.IsSectionIncluded(section.ToString());
        }
        
        /// <summary>
        /// Checks if subsection is included.
        /// </summary>
        /// <param name="section">A section which should be checked.</param>
        /// <param name="subSection">A subsection which should be checked.</param>
        public bool IsSectionIncluded(Type section, Type subSection)
        {
            if (Sections == null)
            {
                return true;
            }
            if (subSection == null)
            {
                return IsSectionIncluded(section);
            }
            if (section == null)
            {
                // A null section with a subsection searches every stored section for that
                // subsection.
                return Sections.IsSectionIncluded(null, subSection.ToString());
            }
            return Sections.IsSectionIncluded(section.ToString(), subSection.ToString());
        }

        /// <summary>
        /// Checks if subsection is included.
        /// </summary>
        /// <param name="filter">Filter which contains the include or exclude section.</param>
        /// <param name="section">A section which should be checked.</param>
        /// <param name="subSection">A subsection which should be checked.</param>
        public static bool IsSectionIncluded(ModelFilter filter, Type section, Type subSection = null)
        {
            // A null filter means no filtering, so everything is included.
            if (filter == null)
            {
                return true;
            }
            return filter.IsSectionIncluded(section, subSection);
        }

        /// <summary>
        /// Do not use! Use <see cref="IsSectionIncluded(ModelFilter, Type, Type)"/>.
        /// </summary>
        /// <param name="filter">Filter which contains the include or exclude section.</param>
        public static bool IsSectionIncluded(ModelFilter filter, string sectionName)
        {
            if (filter == null)
            {
                return true;
            }
            // The names must match the section element names exactly and are case sensitive; any
            // other name, including null, returns false.
            switch (sectionName) 
            {
                case "objectSection":
                    return filter.IsSectionIncluded(typeof(ICpiObjectSection));
                case "topologySection":
                    return filter.IsSectionIncluded(typeof(ICpiTopologySection));
                case "bsSection":
                    return filter.IsSectionIncluded(typeof(ICpiBsSection));
                case "workingSpaceSection":
                    return filter.IsSectionIncluded(typeof(ICpiWorkingSpaceSection));
                case "clashSection":
                    return filter.IsSectionIncluded(typeof(ICpiClashSection));
                case "currencySection":
                    return filter.IsSectionIncluded(typeof(ICpiCurrencySection));
                case "unitSection":
                    return filter.IsSectionIncluded(typeof(ICpiUnitSection));
                case "fitSection":
                    return filter.IsSectionIncluded(typeof(ICpiFitSection));
                case "visualisationSection":
                    return filter.IsSectionIncluded(typeof(ICpiVisualisationSection));
                case "loggingSection":
                    return filter.IsSectionIncluded(typeof(ICpiLoggingSection));
                case "sim4DSection":
                    return filter.IsSectionIncluded(typeof(ICpiSim4DSection));
                case "wbsSection":
                    return filter.IsSectionIncluded(typeof(ICpiWbsSection));
                case "performanceFactorSection":
                    return filter.IsSectionIncluded(typeof(ICpiPerformanceFactorSection));
                case "activitySection":
                    return filter.IsSectionIncluded(typeof(ICpiActivitySection));
                case "objectDataSection":
                    // The object data section is checked as a subsection of the object section.
                    return filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));
            }
            return false;
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeSectionForId() instead")]
        public void AddSectionToIdFilter(string id, Type section, Type subSection)
        {
            IncludeSectionForId(id, section, subSection);
        }
        /// <summary>
        /// Includes the section for the specified id. 
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="section">The section.</param>
        /// <param name="subSection">The sub section.</param>
        public void IncludeSectionForId(string id, Type section, Type subSection)
        {
            if(Ids == null)
            {
                // Id entries added here carry a per-id section filter in Include mode; a later
                // call that asks for Exclude on the same id is ignored by IdFilter.Add.
                Ids = new IdFilter(EFilterMode.Include);
            }
            Ids.Add(id, section, subSection, false);
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeIdForSection() instead")]
        public void AddIdToSectionFilter(string id, Type section, Type subSection)
        {
            IncludeIdForSection(section, subSection, id);
        }
        /// <summary>
        /// Include the id for reference section.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="subSection">The sub section.</param>
        /// <param name="id">The id.</param>
        public void IncludeIdForSection(Type section, Type subSection, string id)
        {
            if (Sections == null)
            {
                // A new section filter made here is in Include mode, so the id entry can be
                // stored; on an existing Exclude filter SectionFilter.Add returns without change.
                Sections = new SectionFilter(EFilterMode.Include);
            }
            if (subSection == null)
            {
                Sections.Add(section.ToString(), null, id, false);
            }
            else
            {
                Sections.Add(section.ToString(), subSection.ToString(), id, false);
            }
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method IncludeId() instead")]
        public void AddIdFilter(string id)
        {
            IncludeId(id);
        }
        /// <summary>
        /// Includes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        public void IncludeId(string id)
        {
            if (Ids == null)
            {
                Ids = new IdFilter(EFilterMode.Include);
            }
            Ids.Add(id);
        }

        internal void IncludeIdWithReferenceObject(string id, string refId)
        {
            // An id filter, when present, takes the id directly and the section filter is not
            // touched.
            if(Ids != null)
            {
                IncludeId(id);
                return;
            }

            if(Sections != null)
            {
                // The new id inherits the section entries already recorded for refId.
                Sections.IncludeIdWithReferenceObject(id, refId);
            }
        }

        /// <summary>
        /// Excludes the section for the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="section">The section.</param>
        /// <param name="subSection">The sub section.</param>
        public void ExcludeSectionFromId(string id, Type section, Type subSection)
        {
            if (Ids == null)
            {
                Ids = new IdFilter(EFilterMode.Exclude);
            }
            Ids.Add(id, section, subSection, true);
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method ExcludeIdFromSection() instead")]
        public void ExcludeIdFromSectionFilter(string id, Type section, Type subSection)
        {
            ExcludeIdFromSection(section, subSection, id);
        }
        /// <summary>
        /// Excludes the id from the reference objetc for a specific section.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="subSection">The sub section.</param>
        /// <param name="id">The id.</param>
        public void ExcludeIdFromSection(Type section, Type subSection, string id)
        {
            if (Sections == null)
            {
                // A new section filter made here is in Include mode, so the id entry can be
                // stored; on an existing Exclude filter SectionFilter.Add returns without change.
                Sections = new SectionFilter(EFilterMode.Include);
            }
            string subSectionString = (subSection != null) ? subSection.ToString() : null;
            string sectionString = (section != null) ? section.ToString() : null;
            Sections.Add(sectionString, subSectionString, id, true);
        }

        /// <summary>
        /// Obsolete
        /// </summary>
        [Obsolete("This method is obsolete: Use method ExcludeId() instead")]
        public void ExcludeIdFromFilter(string id)
        {
            ExcludeId(id);
        }
        /// <summary>
        /// Excludes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        public void ExcludeId(string id)
        {
            // A first exclude makes an Exclude-mode id list; in Include mode the id is taken off
            // the include list instead, so it drops out of the written set.
            if (Ids == null)
            {
                Ids = new IdFilter(EFilterMode.Exclude);
                Ids.Add(id);
            }
            else if(Ids.Mode == EFilterMode.Include)
            {
                Ids.Remove(id);
            }
            else
            {
                Ids.Add(id);
            }
        }

        /// <summary>
        /// Exclude all objects from filter, with every section (CpiIdType L, U and reference).
        /// </summary>
        public bool ExcludeObjFromFilter(IContainer obj, Type section)
        {
            // The container itself, then its direct 3D, 2D and generic children and sub
            // containers; objects deeper in nested containers are not visited.
            ExcludeIdFromSection(section, null, obj.ID);
            foreach (IObject3D obj3D in obj.Objects3D)
            {
                ExcludeIdFromSection(section, null, obj3D.ID);
            }
            foreach (IObject2D obj2D in obj.Objects2D)
            {
                ExcludeIdFromSection(section, null, obj2D.ID);
            }
            foreach (IGenericObject genObj in obj.GenericObjects)
            {
                ExcludeIdFromSection(section, null, genObj.ID);
            }
            foreach (IContainer cont in obj.Containers)
            {
                ExcludeIdFromSection(section, null, cont.ID);
            }
            // Always returns true.
            return true;
        }


        public bool IsIdIncludedForSection(string id, Type section, Type subSection)
        {
            // With neither section nor subsection given, this is the plain id check.
            if(section == null && subSection == null)
            {
                return IsIdIncluded(id);
            }

            bool match = true;
            // A non-empty id filter decides alone and the section filter is not consulted; an
            // empty one falls through with its result overwritten.
            if(Ids != null)
            {
                match = Ids.IsIdIncluded(id, section, subSection);
                // If ids are used alone, filter only by Ids
                if(!Ids.IsEmpty())
                {
                    return match;
                }
            }

            if(Sections != null)
            {
                string subSectionString = (subSection != null) ? subSection.ToString() : null;
                string sectionString = (section != null) ? section.ToString() : null;
                match = Sections.IsIdIncluded(sectionString, subSectionString, id);
            }
            return match;
        }

        /// <summary>
        /// Checks if is id included. 
        /// </summary>
        /// <param name="id">The id.</param>
        public bool IsIdIncluded(string id)
        {
            bool match = true;
            if(Ids != null)
            {
                match = Ids.IsIdIncluded(id);
                // If ids are used alone, filter only by Ids
                if(Ids.Contains(id))
                {
                    return match;
                }
            }
            // An Exclude-mode section filter leaves sections out, not ids, so only an Include-mode
            // one decides here.
            if(Sections != null && Sections.Mode == EFilterMode.Include)
            {
                return Sections.IsIdIncluded(id);
            }
            return match;
        }

        /// <summary>
        /// Checks if id is excluded.
        /// </summary>
        /// <param name="id">The id.</param>
        public bool IsIdExcluded(string id)
        {
            return !IsIdIncluded(id);
        }

        /// <summary>
        /// Checks if id is excluded from section (<see cref="IdFilter"/> and <see cref="SectionFilter"/>).
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="section">The section.</param>
        /// <param name="subSection">The sub section.</param>
        public bool IsIdExcludedFromSection(string id, Type section, Type subSection = null)
        {
            return !IsIdIncludedForSection(id, section, subSection);
        }

        /// <summary>
        /// Sets the clash report id.
        /// </summary>
        /// <param name="id">The clash report id.</param>
        public void SetClashReportId(string id)
        {
            _clashReportId = id;
        }

        /// <summary>
        /// Gets the clash report info.
        /// </summary>
        public string GetClashReportId()
        {
            return _clashReportId;
        }

        /// <summary>
        /// Sets the project id.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        public void SetProjectId(string projectId)
        {
            _projectId = projectId;
        }

        /// <summary>
        /// Gets the project id.
        /// </summary>
        public string GetProjectId()
        {
            return _projectId;
        }

        /// <summary>
        /// Describes the sections which is filtered by a <see cref="ModelFilter"/>.
        /// </summary>
        public class SectionFilter
        {
            /// <summary>
            /// Keys are section type names. A null value marks a section entry without ids; a
            /// non-null IdFilter lists the ids recorded for that section.
            /// </summary>
            private Dictionary<string, IdFilter> Ids = new Dictionary<string, IdFilter>();
            /// <summary>
            /// Keys are a section type name or the joined section plus subsection name; each value
            /// holds that section's subsection entries.
            /// </summary>
            private Dictionary<string, SectionFilter> SubSections = new Dictionary<string, SectionFilter>();

            /// <summary>
            /// Creates a new instance of <see cref="SectionFilter"/>.
            /// </summary>
            /// <param name="mode">Filter mode.</param>
            public SectionFilter(EFilterMode mode)
            {
                this.Mode = mode;
            }

            /// <summary>
            /// Filter mode.
            /// </summary>
            public EFilterMode Mode { get; private set; }

            internal void IncludeIdWithReferenceObject(string id, string refId)
            {
                if(SubSections != null)
                {
                    foreach(var subSection in SubSections)
                    {
                        SectionFilter filter = subSection.Value;
                        if(filter != null)
                        {
                            filter.IncludeIdWithReferenceObject(id, refId);
                        }
                    }
                }

                if(Ids != null)
                {
                    foreach(var idFilter in Ids)
                    {
                        IdFilter filter = idFilter.Value;
                        if(filter != null)
                        {
                            filter.IncludeIdWithReferenceObject(id, refId);
                        }
                    }
                }
            }

            /// <summary>
            /// A subsection entry goes into a child filter under the section key, and the child's
            /// mode is set only by the first insert; a plain section is stored with a null id
            /// filter, and repeats are ignored.
            /// </summary>
            internal void Insert(string section, string subSection, bool excludeFromSection)
            {
                if (subSection != null)
                {
                    SectionFilter sectionFilter = null;
                    if (!SubSections.TryGetValue(section, out sectionFilter))
                    {
                        EFilterMode mode = (excludeFromSection) ? EFilterMode.Exclude : EFilterMode.Include;
                        sectionFilter = new SectionFilter(mode);
                        SubSections.Add(section, sectionFilter);
                    }
                    sectionFilter.Insert(subSection, null, excludeFromSection);
                }
                else
                {
                    if (!Ids.ContainsKey(section))
                    {
                        Ids.Add(section, null);
                    }
                }
            }

            public void Add(string section, string subSection, string id, bool excludeFromSection)
            {
                // Id entries are only recorded in Include mode; on an Exclude filter the call does
                // nothing.
                if(this.Mode == EFilterMode.Exclude)
                {
                    return;
                }

                if (subSection != null)
                {
                    SectionFilter sectionFilter = null;
                    // The joined key made by IncludeSubSection is tried before the plain section
                    // key.
                    if (SubSections.TryGetValue(section+subSection, out sectionFilter))
                    {
                        sectionFilter.Add(subSection, null, id, excludeFromSection);
                        return;
                    }
                    if (!SubSections.TryGetValue(section, out sectionFilter))
                    {
                        sectionFilter = new SectionFilter(EFilterMode.Include);
                        SubSections.Add(section, sectionFilter);
                    }
                    sectionFilter.Add(subSection, null, id, excludeFromSection);
                    return;
                }

                EFilterMode mode = (excludeFromSection) ? EFilterMode.Exclude : EFilterMode.Include;
                IdFilter idFilter = null;
                if (!Ids.TryGetValue(section, out idFilter))
                {
                    idFilter = new IdFilter(mode);
                    Ids.Add(section, idFilter);
                }
                else
                {
                    // A null placeholder from Insert is replaced by a real id list in the
                    // requested mode.
                    if (idFilter == null)
                    {
                        Ids.Remove(section);
                        idFilter = new IdFilter(mode);
                        Ids.Add(section, idFilter);
                    }
                }
                // An existing id list keeps its first mode; an id added with the other mode is
                // dropped.
                if (idFilter.Mode != mode)
                {
                    return;
                }
                idFilter.Add(id);
            }

            /// <summary>
            /// Checks if section is included.
            /// </summary>
            public bool IsSectionIncluded(string section)
            {
                // A listed section follows this filter's mode; a listed subsection parent counts
                // as included whatever the mode.
                if (Ids.ContainsKey(section))
                {
                    return (Mode == EFilterMode.Include);
                }
                if (SubSections.ContainsKey(section))
                {
                    return true;
                }

                // Otherwise the first child filter that lists the name decides with its own mode.
                foreach(var subSection in SubSections)
                {
                    SectionFilter subSectionFilter = subSection.Value;
                    if(subSectionFilter.Ids.ContainsKey(section))
                    {
                        return (subSectionFilter.Mode == EFilterMode.Include);
                    }

                    if(subSectionFilter.SubSections.ContainsKey(section))
                    {
                        return (subSectionFilter.Mode == EFilterMode.Include);
                    }
                }

                // An unlisted section is included only when this filter excludes, e.g. Exclude {A}
                // includes B.
                return (Mode == EFilterMode.Exclude);
            }

            /// <summary>
            /// Checks if subSection is included.
            /// </summary>
            public bool IsSectionIncluded(string section, string subSection)
            {
                if(subSection == null)
                {
                    return IsSectionIncluded(section);
                }
                
                if (section != null)
                {
                    SectionFilter sectionFilter = null;
                    if (SubSections.TryGetValue(section, out sectionFilter))
                    {
                        return sectionFilter.IsSectionIncluded(subSection);
                    }
                    // Entries stored under the joined key are looked up after the plain section
                    // key.
                    if (subSection != null && SubSections.TryGetValue(section + subSection, out sectionFilter))
                    {
                        return sectionFilter.IsSectionIncluded(subSection);
                    }
                    return IsSectionIncluded(section);
                }

                // With no section given, any child that includes the subsection is enough.
                foreach (var sectionFilter in SubSections.Values)
                {
                    if (sectionFilter.IsSectionIncluded(subSection))
                    {
                        return true;
                    }
                }

                return (Mode == EFilterMode.Include);
            }
            
            public bool IsIdIncluded(string section, string id)
            {
                IdFilter idFilter = null;
                // A listed section with no id list includes every id; in Exclude mode a listed
                // section includes no id.
                if (Ids.TryGetValue(section, out idFilter))
                {
                    if(Mode == EFilterMode.Include)
                    {
                        if(idFilter == null)
                        {
                            return true;
                        }
                        return idFilter.IsIdIncluded(id);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if(SubSections.Count > 0)
                {       
                    foreach (var subSection in SubSections.Values)
                    {
                        if (subSection.IsIdIncluded(id))
                        {
                            return true;
                        }
                    }
                    // Unlisted section: included if any child includes the id, otherwise only when
                    // this filter is in Exclude mode.
                    return (Mode == EFilterMode.Exclude);
                }

                return true;
            }

            public bool IsIdIncluded(string section, string subSection, string id)
            {
                if (subSection == null)
                {
                    SectionFilter sectionFilter = null;
                    bool match = false;
                    if (SubSections.TryGetValue(section, out sectionFilter))
                    {
                        // Null placeholders are skipped; only real id lists count as a match.
                        foreach (var idSectionFilter in sectionFilter.Ids.Values)
                        {
                            if(idSectionFilter == null)
                            {
                                continue;
                            }
                            match = true;
                            if (sectionFilter.IsIdIncluded(id))
                            {
                                return (sectionFilter.Mode == EFilterMode.Include);
                            }
                        }
                    }
                    // With no id list for the section among the children, the plain section check
                    // decides.
                    if(!match)
                    {
                        return IsIdIncluded(section, id);
                    }
                    return (this.Mode == EFilterMode.Exclude);
                }
                else if (section != null)
                {
                    SectionFilter sectionFilter = null;
                    if (SubSections.TryGetValue(section, out sectionFilter))
                    {
                        return sectionFilter.IsIdIncluded(subSection, id);
                    }
                    if (SubSections.TryGetValue(section+subSection, out sectionFilter))
                    {
                        return sectionFilter.IsIdIncluded(subSection, id);
                    }
                    return IsIdIncluded(section, id);
                }
                else
                {
                    bool match = false;
                    foreach (var sectionFilter in SubSections.Values)
                    {
                        IdFilter idFilter = null;
                        if (sectionFilter.Ids.TryGetValue(subSection, out idFilter))
                        {
                            if(idFilter == null)
                            {
                                continue;
                            }
                            match = true;
                            if (idFilter.IsIdIncluded(id))
                            {
                                return (idFilter.Mode == EFilterMode.Include);
                            }
                        }
                    }
                    
                    if(!match)
                    {
                        return IsIdIncluded(subSection, id);
                    }
                    return (Mode == EFilterMode.Exclude);
                }
            }

            /// <summary>
            /// Checks if the specific id is included in this filter.
            /// </summary>
            /// <param name="id"></param>
            /// <returns>true if id is included.</returns>
            public bool IsIdIncluded(string id)
            {
                // An Exclude-mode section filter never includes an id through this check.
                if (Mode == EFilterMode.Exclude)
                {
                    return false;
                }            
                
                // Check if a link exists between the id of the object and the section objects.
                foreach(var idSectionFilter in Ids.Values)
                {
                    // A section entry without an id list includes every id.
                    if(idSectionFilter == null)
                    {
                        // Id found, but no obj reference
                        return true;
                    }

                    if(idSectionFilter.IsIdIncluded(id))
                    {
                        return true;
                    }
                }

                foreach(var sectionFilter in SubSections.Values)
                {
                    if(sectionFilter.IsIdIncluded(id))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Checks if <see cref="IdFilter"/> and <see cref="SubSections"/> are unassigned.
            /// </summary>
            /// <returns>true if <see cref="IdFilter"/> and <see cref="SubSections"/> are unassigned.
            /// </returns>
            public bool IsEmpty()
            {
                // The null checks never trigger; both dictionaries are created with the instance.
                if(Ids != null && Ids.Count > 0)
                {
                    return false;
                }
                if(SubSections != null && SubSections.Count > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Describes the id filter.
        /// </summary>
        public class IdFilter
        {
            /// <summary>
            /// Keys are ids; a null value matches the id in every section, a non-null SectionFilter
            /// limits the id to those sections.
            /// </summary>
            private Dictionary<string, ModelFilter.SectionFilter> FilterItems = new Dictionary<string, ModelFilter.SectionFilter>();

            /// <summary>
            /// Creates a new instance of <see cref="IdFilter"/>
            /// </summary>
            /// <param name="mode">@see EFilterMode.</param>
            public IdFilter(EFilterMode mode)
            {
                this.Mode = mode;
            }

            /// <summary>
            /// Defines the filter mode. 
            /// </summary>
            public EFilterMode Mode { get; private set; }

            /// <summary>
            /// Adds an id to the filter.
            /// </summary>
            /// <param name="id">An id to add.</param>
            public void Add(string id)
            {
                // Duplicates are ignored; an id already stored keeps its section filter.
                if (!FilterItems.ContainsKey(id))
                {
                    FilterItems.Add(id, null);
                }
            }

            /// <summary>
            /// Removes an id from the filter.
            /// </summary>
            /// <param name="id">Id.</param>
            public void Remove(string id)
            {
                if (FilterItems.ContainsKey(id))
                {
                    FilterItems.Remove(id);
                }
            }

            /// <summary>
            /// Adds an id, section filter to the filter list.
            /// </summary>
            /// <param name="id">Object id.</param>
            /// <param name="section">Section in which the id can be found.</param>
            /// <param name="subSection">Subsection in which the id can be found.</param>
            /// <param name="excludeFromSection">If true, it specifies to exclude the reference object for the specified section (the whole section).</param>
            public void Add(string id, Type section, Type subSection, bool excludeFromSection)
            {
                // Without a section the id is added for every section.
                if (section == null)
                {
                    Add(id);
                    return;
                }
                EFilterMode mode = (excludeFromSection) ? EFilterMode.Exclude : EFilterMode.Include;
                ModelFilter.SectionFilter sectionFilter = null;
                if (!FilterItems.TryGetValue(id, out sectionFilter))
                {
                    sectionFilter = new SectionFilter(mode);
                    FilterItems.Add(id, sectionFilter);
                }
                // An id keeps its first mode; a request with the other mode is ignored.
                if (sectionFilter != null && sectionFilter.Mode != mode)
                {
                    return;
                }

                if (sectionFilter != null)
                {
                    if (subSection == null)
                    {
                        sectionFilter.Insert(section.ToString(), null, excludeFromSection);
                    }
                    else
                    {
                        sectionFilter.Insert(section.ToString(), subSection.ToString(), excludeFromSection);
                    }
                }
            }

            internal void IncludeIdWithReferenceObject(string id, string refId)
            {
                SectionFilter filter = null;
                if(FilterItems.TryGetValue(refId, out filter))
                {
                    // Dictionary.Add throws when id is already present.
                    FilterItems.Add(id, filter);
                }
            }

            /// <summary>
            /// Checks if an id is in an idFilter Liste
            /// </summary>
            /// <param name="id">Id to check.</param>
            public bool Contains(string id)
            {
                return FilterItems.ContainsKey(id);
            }

            /// <summary>
            /// Checks a specified id is included in the current id filter.
            /// </summary>
            /// <param name="id">Id to check.</param>
            /// <returns>true if id is included.</returns>
            public bool IsIdIncluded(string id)
            {
                bool containsId = FilterItems.ContainsKey(id);
                if (containsId)
                {
                    // Membership alone decides here; the id's section filter is not consulted.
                    return (this.Mode == EFilterMode.Include);
                }
                return (this.Mode == EFilterMode.Exclude);
            }

            /// <summary>
            /// Checks if the specified id is included. 
            /// </summary>
            /// <param name="id">The id.</param>
            /// <param name="section">The section.</param>
            /// <param name="subSection">The sub section.</param>
            public bool IsIdIncluded(string id, Type section, Type subSection)
            {
                if(section == null && subSection == null)
                {
                    return IsIdIncluded(id);
                }
                ModelFilter.SectionFilter sectionFilter = null;
                if (FilterItems.TryGetValue(id, out sectionFilter))
                {
                    // An id stored without sections matches every section.
                    if (sectionFilter == null)
                    {
                        return (this.Mode == EFilterMode.Include);
                    }

                    if (subSection == null)
                    {
                        return sectionFilter.IsSectionIncluded(section.ToString());
                    }

                    if (section == null)
                    {
                        return sectionFilter.IsSectionIncluded(null, subSection.ToString());
                    }

                    return sectionFilter.IsSectionIncluded(section.ToString(), subSection.ToString());
                }

                // Unlisted ids are included only in Exclude mode.
                return (this.Mode == EFilterMode.Exclude);
            }

            /// <summary>
            /// Checks if id list is empty.
            /// </summary>
            /// <returns>true if the list is empty.</returns>
            public bool IsEmpty()
            {
                return (FilterItems.Count == 0);
            }
        }
    }
}
