/*
 * Round trips through the CPI XML library. Each test writes a model to its own temp folder with
 * CpiXmlWriter or the Xml.Common helpers, then reads it back through the example's PrintingReader
 * or through a CpiXmlReaderDefault subclass. The subclasses override Create hooks to record what
 * arrives, and the assertions check those printed lines or lists. Several tests edit the written
 * XML as text, compacting it, changing versions or inserting sections, to drive the reader into
 * edge cases. The static probes ReadCpiXmlContext and ReadIdList are checked against a full read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Example;
using CALBETO.Visual.Components.CPI.Xml;
using Xunit;

namespace CALBETO.Visual.Components.CPI.Tests
{
    public class WriteReadTests : TempFolderTest
    {
        /// <summary>
        /// A test can pass a configured writer; with none, a default CpiXmlWriter is used. The file
        /// name is fixed, so a second call in one test overwrites the first file.
        /// </summary>
        private string WriteSample(CpiXmlWriter writer = null)
        {
            string file = PathOf("sample.cpixml");
            (writer ?? new CpiXmlWriter()).WriteCpiFile(SampleModel.Build(), file, false);
            return file;
        }

        [Fact]
        public void WrittenModelIsReadBackThroughTheHooks()
        {
            string file = PathOf("model.cpixml");
            // Writes through the Xml.Common helper instead of a writer instance.
            Xml.Common.WriteToFile(SampleModel.Build(), file, false);

            string printed = Print(file);

            // Each printed line holds the kind, the ID, the name and then any extras. The default
            // writer stores numeric IDs in the file (a later test finds the container as ID "5"),
            // yet these lines carry the model's own IDs, so the reader maps them back.
            Assert.Contains("material mat-concrete Concrete", printed);
            Assert.Contains("material mat-wood Wood", printed);
            Assert.Contains("rootContainer root Site", printed);
            Assert.Contains("container storey-1 Storey 1 unit m", printed);
            Assert.Contains("object3D wall-1 Wall material mat-concrete", printed);
            Assert.Contains("object3D beam-1 Beam material mat-wood", printed);
            Assert.Contains("property wall-1 Type xs:string External wall", printed);
            Assert.Contains("property wall-1 Volume xs:double 2.5", printed);
            // A boolean property is printed as .NET formats a bool, so "True" with a capital
            // letter.
            Assert.Contains("property wall-1 LoadBearing xs:boolean True", printed);
            Assert.Contains("property beam-1 Length xs:double 4.25", printed);
            Assert.Contains("data3D wall-1", printed);
            Assert.Contains("data3D beam-1", printed);
        }

        [Fact]
        public void EmptyModelFeedsProgressAndIsProbed()
        {
            var model = new CpiObjects();
            ((CpiContext)model.Context).ApplicationName = "ProbeApp";
            string file = PathOf("empty.cpixml");
            new CpiXmlWriter().WriteCpiFile(model, file, false);

            ICpiContext context = new CpiContext();
            Assert.True(CpiXmlReaderBase.ReadCpiXmlContext(file, ref context));
            // The empty model's file is probed at CPI version "1.4".
            Assert.Equal("1.4", context.CPIVersion);
            // Only the application part is pinned down; whatever follows the second bracket is not
            // checked.
            Assert.StartsWith("[ProbeApp][", context.CreatedBy);

            var monitor = new ProgressMonitor();
            // A reader with no sections to read must still report the file as fully read, with
            // progress 1.0.
            new CpiXmlReaderDefault(null) { ProgressMonitor = monitor }.ReadCpiFile(file);
            Assert.Equal(1.0, monitor.Progress.ProgressOfCurrentFile);
        }

        [Fact]
        public void FileIsProbedForContextAndIds()
        {
            string file = WriteSample();

            ICpiContext context = new CpiContext();
            Assert.True(CpiXmlReaderBase.ReadCpiXmlContext(file, ref context));
            // The sample model's context makes CreatedBy exactly "[CpiExample][1.0]".
            Assert.Equal("[CpiExample][1.0]", context.CreatedBy);
            var ids = new HashSet<string>();
            Assert.True(CpiXmlReaderBase.ReadIdList(file, ids));
            // The probe returns the model's six IDs, not the numeric IDs written in the file.
            Assert.Equal(new[] { "beam-1", "mat-concrete", "mat-wood", "root", "storey-1", "wall-1" }, ids);

            // A missing file makes the probe return false instead of throwing.
            Assert.False(CpiXmlReaderBase.ReadCpiXmlContext(PathOf("missing.cpixml"), ref context));
        }

        [Fact]
        public void PropertyIsWrittenAsFragment()
        {
            var writer = new CpiXmlWriter();
            var property = new Property("wall-1", "Volume", "xs:double", 2.5);

            // The lambda calls WriteProperty on the same writer, so a single element comes out
            // with no declaration or wrapper around it. The refID stays "wall-1" because nothing
            // here maps IDs.
            string xml = writer.WriteToString(property, (source, xmlWriter) => writer.WriteProperty((IProperty)source, xmlWriter));

            Assert.Equal("<property refID=\"wall-1\" name=\"Volume\" datatype=\"xs:double\">2.5</property>", xml);
        }

        [Fact]
        public void RootContainersAreWrittenWhenTheFilterIncludesThem()
        {
            var writer = new CpiXmlWriter();
            // IncludeSection returns the filter, which allows the chained call. Root containers
            // and object data are both included, so the output holds the root, the objects and
            // their 3D data.
            writer.Filter.IncludeSection(typeof(ICpiObjectSection), typeof(IRootContainer))
                .IncludeSection(typeof(ICpiObjectSection), typeof(ICpiObjectDataSection));

            string printed = Print(WriteSample(writer));

            Assert.Contains("rootContainer root Site", printed);
            Assert.Contains("object3D wall-1 Wall", printed);
            Assert.Contains("data3D wall-1", printed);
        }

        [Fact]
        public void ModelIsWrittenAsItStandsWithoutIdMapping()
        {
            string file = WriteSample(new CpiXmlWriter { DoIDMapping = false });

            string printed = Print(file);

            // With mapping off, the file has no "<ID k=" entries, and the reader still prints the
            // same model IDs.
            Assert.DoesNotContain("<ID k=", File.ReadAllText(file));
            Assert.Contains("container storey-1 Storey 1 unit m", printed);
            Assert.Contains("object3D beam-1 Beam material mat-wood", printed);
            Assert.Contains("data3D beam-1", printed);
        }

        [Fact]
        public void FileWithoutWhitespaceIsReadWhole()
        {
            string file = WriteSample();
            string indented = Print(file);

            // Once the whitespace between elements is removed, the reader must print exactly the
            // same lines as it did for the indented file.
            string printed = Print(FileWith("compact.cpixml", Compact(file)));

            Assert.Equal(indented, printed);
            Assert.Contains("material mat-wood Wood", printed);
        }

        [Fact]
        public void SectionSkippedInACompactFileKeepsTheNextSection()
        {
            // Adds a performance factor section before the object section and lists it in content,
            // all with no whitespace between elements, so skipping that section must stop right at
            // the next start tag.
            string compact = FileWith("compact.cpixml", Compact(WriteSample()).Replace("<objectSection", "<performanceFactorSection version=\"1.4\"><perfFactorGroup ID=\"g1\" name=\"Walls\" /></performanceFactorSection><objectSection")
                .Replace("</content>", "<section name=\"performanceFactorSection\" /></content>"));
            var filter = new ModelFilter();
            filter.ExcludeSection(typeof(ICpiPerformanceFactorSection), null);

            // Equal output shows that excluding the performance section costs nothing that follows
            // it.
            Assert.Equal(Print(compact), Print(compact, filter));

            var noMaterials = new ModelFilter().ExcludeSubSection(typeof(ICpiObjectSection), typeof(ICpiMaterialSection));
            // With the material subsection excluded, the rest of the object section is still read.
            Assert.Contains("rootContainer root Site", Print(compact, noMaterials));
        }

        [Fact]
        public void UnconvertibleValueArrivesAsString()
        {
            string file = WriteSample();
            // "n/a" cannot be parsed as a double, so the value is reported as xs:string holding
            // the raw text.
            string text = File.ReadAllText(file).Replace(">4.25<", ">n/a<");

            string printed = Print(FileWith("na.cpixml", text));

            Assert.Contains("property beam-1 Length xs:string n/a", printed);
        }

        [Fact]
        public void SkippedObjectSectionLeavesNoUnitBehind()
        {
            // The first file sets the object section's unit to "mm" and adds a working space
            // section, which is listed in content and placed before the object data.
            string withUnit = FileWith("mm.cpixml", File.ReadAllText(WriteSample()).Replace("<objectSection unit=\"m\"", "<objectSection unit=\"mm\"")
                .Replace("</content>", "<section name=\"workingSpaceSection\" /></content>").Replace("<objectDataSection", "<workingSpaceSection version=\"1.4\" /><objectDataSection"));
            // The second file drops the unit and nests an inner container, ID "7", inside
            // container "5".
            string withoutUnit = FileWith("nounit.cpixml", Compact(withUnit).Replace("<objectSection unit=\"mm\"", "<objectSection").Replace("<container ID=\"5\" name=\"Storey 1\">", "<container ID=\"5\" name=\"Storey 1\"><container ID=\"7\" name=\"Inner\"/>"));
            var output = new StringWriter();
            var reader = new PrintingReader(output);

            // The object section of the first file, where "mm" is defined, is excluded; then the
            // same reader instance reads the second file with no filter.
            reader.Filter.ExcludeSection(typeof(ICpiObjectSection), null);
            reader.ReadCpiFile(withUnit);
            reader.Filter = null;
            reader.ReadCpiFile(withoutUnit);

            // The inner container prints an empty unit that ends the line, so no "mm" from the
            // earlier, skipped file carries over on the shared reader.
            Assert.Contains("container 7 Inner unit " + Environment.NewLine, output.ToString());
        }

        [Fact]
        public void TextureIsLookedUpBesideTheFile()
        {
            CpiObjects model = SampleModel.Build();
            // The texture path is absolute and points to another folder.
            model.ObjectSection.MaterialSection.FindMaterial("mat-wood").TextureFilename = @"C:\a\wood.png";
            string file = PathOf("tex.cpixml");
            new CpiXmlWriter().WriteCpiFile(model, file, false);
            var reader = new TextureReader();

            reader.ReadCpiFile(file);

            // The reader resolves the texture by its file name alone, in the folder of the file
            // being read.
            Assert.Equal(Path.Combine(Folder, "wood.png"), reader.Texture);
        }

        private class TextureReader : PrintingReader
        {
            public string Texture;

            /// <summary>
            /// TextWriter.Null discards the printed lines; only the material hook matters here.
            /// </summary>
            public TextureReader() : base(TextWriter.Null) { }

            protected override bool CreateMaterial(MaterialProperties prop, ICpiSection section)
            {
                // Keeps the last non-null texture name, so a material without a texture does not
                // erase one already seen.
                Texture = prop.TextureFileName ?? Texture;
                return true;
            }
        }

        [Fact]
        public void VersionErrorNamesTheSectionVersionAndItsLimit()
        {
            string text = File.ReadAllText(WriteSample());
            // Raises the object section to 1.5; the working space file adds a section at 1.6.
            string objectSection = FileWith("v15.cpixml", text.Replace("<objectSection unit=\"m\" version=\"1.4\"", "<objectSection unit=\"m\" version=\"1.5\""));
            string workingSpace = FileWith("ws16.cpixml", text.Replace("<objectDataSection", "<workingSpaceSection version=\"1.6\" /><objectDataSection"));

            var objectError = Assert.Throws<Exception>(() => Print(objectSection));
            var workingSpaceError = Assert.Throws<Exception>(() => Print(workingSpace));

            // Each section has its own limit: the object section allows up to 1.4 and the working
            // space section up to 1.5.
            Assert.Contains("version 1.5; versions up to 1.4", objectError.Message);
            Assert.Contains("version 1.6; versions up to 1.5", workingSpaceError.Message);
        }

        [Fact]
        public void BuildingStructureIsWrittenWithTypesItemsAndSets()
        {
            var model = new CpiObjects();
            var storeyType = new BsType("type-storey", "Storey", "storey");
            var level = new BsItem("item-l1", "Level 1", storeyType) { ContainerID = "storey-1" };
            var walls = new ObjectSet("set-walls", "Walls", "wall-1", "wall-2");
            // The set is added to the item and also to the set section, so both the item's
            // reference and the set itself are written.
            level.AddBsSet(walls);
            model.BsSection.AddBsType(storeyType);
            model.BsSection.AddBsItem(level);
            model.BsSection.SetSection.AddSet(walls);
            string file = PathOf("buildingstructure.cpixml");

            Xml.Common.WriteBuildingStructureToFile(model, file);
            var reader = new BsReader();
            reader.ReadCpiFile(file);

            // Records arrive as the type, then the item, its set reference, and last the set with
            // its element IDs in order. The item's ContainerID comes back as its reference ID.
            Assert.Equal(new[] { "bsType type-storey Storey storey", "bsItem item-l1 Level 1 type-storey storey-1",
                "bsSet set-walls", "set set-walls Walls wall-1 wall-2" }, reader.Read);

            var writer = new CpiXmlWriter();
            // The same writer writes the same file twice with mapping on, then once with it off;
            // after the last write the item keeps its model ID "item-l1".
            Xml.Common.WriteBuildingStructureToFile(writer, model, file);
            Xml.Common.WriteBuildingStructureToFile(writer, model, file);
            writer.DoIDMapping = false;
            Xml.Common.WriteBuildingStructureToFile(writer, model, file);
            Assert.Contains("<bsItem ID=\"item-l1\"", File.ReadAllText(file));
        }

        private class BsReader : CpiXmlReaderDefault
        {
            public readonly List<string> Read = new List<string>();

            public BsReader() : base(null) { }

            protected override bool CreateBsType(BsTypeProperties prop, ICpiSection section)
            {
                Read.Add(string.Join(" ", "bsType", prop.ExternalId, prop.Name, prop.Type));
                return true;
            }

            protected override bool CreateBsItem(BsItemProperties prop, ICpiSection section)
            {
                Read.Add(string.Join(" ", "bsItem", prop.ExternalId, prop.Name, prop.TypeID, prop.RefID));
                return true;
            }

            /// <summary>
            /// Only the referenced set's ID reaches this hook.
            /// </summary>
            protected override bool CreateBsSet(string refID)
            {
                Read.Add("bsSet " + refID);
                return true;
            }

            protected override bool CreateObjectSet(SetProperties prop, ICpiSection section)
            {
                Read.Add(string.Join(" ", "set", prop.ExternalId, prop.Name, string.Join(" ", prop.Ids)));
                return true;
            }
        }

        [Fact]
        public void NestedActivitiesAreMapped()
        {
            var model = new CpiObjects();
            // Three activities nested under one schedule, each inside the one before.
            model.ActivitySection.AddTimeschedule(new Schedule("plan", "Plan", new Activity("act-1", "Shell", new Activity("act-2", "Walls", new Activity("act-3", "Plaster")))));
            string file = PathOf("activities.cpixml");
            new CpiXmlWriter().WriteCpiFile(model, file, false);

            var ids = new HashSet<string>();
            CpiXmlReaderBase.ReadIdList(file, ids);

            // The probe finds the nested activities as well as the schedule.
            Assert.Equal(new[] { "act-1", "act-2", "act-3", "plan" }, ids);
            // The deepest activity is not written under its own ID, since mapping is on by
            // default.
            Assert.DoesNotContain("ID=\"act-3\"", File.ReadAllText(file));
        }

        [Fact]
        public void CurrencyCodesAreRead()
        {
            // A minimal hand-written file whose content lists only the currency section, with one
            // base and one other currency.
            string file = FileWith("currency.cpixml", "<objects cpiversion=\"1.4\"><content version=\"1.2\"><section name=\"currencySection\" /></content>"
                + "<currencySection version=\"1.4\"><baseCurr isoCode=\"978\">EUR</baseCurr><curr isoCode=\"840\" rate=\"1.1\">USD</curr></currencySection></objects>");
            var reader = new CurrencyReader();

            reader.ReadCpiFile(file);

            // The name comes first, then the ISO code; the rate is not recorded.
            Assert.Equal(new[] { "EUR 978", "USD 840" }, reader.Currencies);
        }

        private class CurrencyReader : CpiXmlReaderDefault
        {
            public readonly List<string> Currencies = new List<string>();

            public CurrencyReader() : base(null) { }

            protected override bool CreateBaseCurrency(BaseCurrencyProperties prop)
            {
                Currencies.Add(prop.Name + " " + prop.IsoCode);
                return true;
            }

            protected override bool CreateCurrency(CurrencyProperties prop)
            {
                Currencies.Add(prop.Name + " " + prop.IsoCode);
                return true;
            }
        }

        [Fact]
        public void SingleFileIsWrittenAndReadThroughTheCallersModelClasses()
        {
            var project = new Project { ApplicationName = "ProjectApp", ApplicationVersion = "2.0" };
            CpiObjects part = SampleModel.Build();
            // With the part's application name cleared, CreatedBy takes the project's name, as the
            // later assertion shows.
            part.Context.ApplicationName = null;
            string file = PathOf("single.cpixml");

            Xml.Common.WriteSingleCpiXmlFile(new ModelWriter(), part, file, project);
            var modelReader = new ModelReader();
            // Reads through ModelReader, so printed lines land in its Output while the returned
            // objects come from the model.
            ICpiObjects read = Xml.Common.ReadSingleCpiXmlFile(modelReader, file, project);

            ICpiContext context = new CpiContext();
            CpiXmlReaderBase.ReadCpiXmlContext(file, ref context);
            Assert.Equal("[ProjectApp][1.0]", context.CreatedBy);
            // The objects read back know the file they came from.
            Assert.Equal(file, read.Context.CpiFileNameAndPath);
            Assert.Contains("object3D beam-1 Beam material mat-wood", modelReader.Output.ToString());
            Assert.Contains("data3D beam-1", modelReader.Output.ToString());
        }

        [Fact]
        public void EmptyPerformanceFactorGroupEndsAtItsStart()
        {
            // g1 is self-closing, g2 contains g3, and g4 follows at top level.
            string file = FileWith("perf.cpixml", "<objects cpiversion=\"1.4\"><content version=\"1.2\"><section name=\"performanceFactorSection\" /></content>"
                + "<performanceFactorSection version=\"1.4\"><perfFactorGroup ID=\"g1\" name=\"Empty\" />"
                + "<perfFactorGroup ID=\"g2\" name=\"Walls\"><perfFactorGroup ID=\"g3\" name=\"Plaster\" /></perfFactorGroup>"
                + "<perfFactorGroup ID=\"g4\" name=\"Roofs\" /></performanceFactorSection></objects>");
            var reader = new GroupReader();

            reader.ReadCpiFile(file);

            // g1 has no parent, and neither g2 nor g4 ends up inside it, so a self-closing group
            // ends where it starts. g3 gets g2 as its parent, and g4 is top level again once g2
            // closes.
            Assert.Equal(new[] { "g1 in ", "g2 in ", "g3 in g2", "g4 in " }, reader.Groups);
        }

        private class GroupReader : CpiXmlReaderDefault
        {
            public readonly List<string> Groups = new List<string>();

            public GroupReader() : base(null) { }

            protected override IPerformanceFactorGroup CreatePerformanceFactorGroup(PerformanceFactorGroupProperties prop, IPerformanceFactorGroup parentGrp)
            {
                Groups.Add(prop.ID + " in " + (parentGrp == null ? "" : parentGrp.ID));
                // Returning a group object gives nested groups a parent whose ID can be recorded.
                return new PerfGroup(prop.ID, prop.Name);
            }
        }
    }
}
