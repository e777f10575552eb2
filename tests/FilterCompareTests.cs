/*
 * Checks that a ModelFilter leaves sections, subsections and IDs out, judged by the lines
 * PrintingReader prints. The filter is applied when writing the sample model and, as a second
 * argument to Print, when reading it back. The comparer tests build two sample models, change one
 * of them, and check Compare's result, NumberOfDifferences and the tab-separated log in the test
 * folder.
 */
using System.IO;
using System.Linq;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Example;
using CALBETO.Visual.Components.CPI.Xml;
using Xunit;

namespace CALBETO.Visual.Components.CPI.Tests
{
    public class FilterCompareTests : TempFolderTest
    {
        private string Write(ModelFilter filter)
        {
            // Every call writes to the same file name, so each write replaces the previous one.
            string file = PathOf("filtered.cpixml");
            new CpiXmlWriter { Filter = filter }.WriteCpiFile(SampleModel.Build(), file, false);
            return file;
        }

        [Fact]
        public void FilterLeavesOutSectionsAndIdsOnWritingAndReading()
        {
            // Excludes only the property subsection of the object section; objects are still
            // printed.
            var noProperties = new ModelFilter().ExcludeSubSection(typeof(ICpiObjectSection), typeof(ICpiPropertySection));
            string printed = Print(Write(noProperties));
            Assert.Contains("object3D wall-1 Wall", printed);
            Assert.DoesNotContain("property ", printed);

            var noBeam = new ModelFilter();
            noBeam.ExcludeId("beam-1");
            printed = Print(Write(noBeam));
            Assert.Contains("object3D wall-1 Wall", printed);
            Assert.DoesNotContain("beam-1", printed);

            // Here the file is written unfiltered and the filter is applied by the reader instead.
            printed = Print(Write(null), noBeam);
            Assert.Contains("property wall-1 Type", printed);
            Assert.DoesNotContain("beam-1", printed);
        }

        [Fact]
        public void SecondExcludedSubSectionKeepsTheFirstExcluded()
        {
            // The second ExcludeSubSection on the same section has to add to the first, not
            // replace it; the assertions check that both subsections stay out.
            var filter = new ModelFilter()
                .ExcludeSubSection(typeof(ICpiObjectSection), typeof(ICpiPropertySection))
                .ExcludeSubSection(typeof(ICpiObjectSection), typeof(ICpiMaterialSection));

            string printed = Print(Write(filter));

            Assert.False(filter.IsSectionIncluded(typeof(ICpiObjectSection), typeof(ICpiPropertySection)));
            Assert.DoesNotContain("property ", printed);
            Assert.DoesNotContain("material mat-concrete Concrete", printed);
            Assert.Contains("object3D wall-1 Wall", printed);
        }

        [Fact]
        public void IncludedSectionsAndIdsAreKept()
        {
            var objectsAfterExclude = new ModelFilter();
            // Excluding a different section and then including the object section keeps the
            // objects in the written file.
            objectsAfterExclude.ExcludeSection(typeof(ICpiPerformanceFactorSection), null).IncludeSection(typeof(ICpiObjectSection));
            Assert.Contains("object3D wall-1 Wall", Print(Write(objectsAfterExclude)));

            var wallProperties = new ModelFilter();
            // Only wall-1 is included for the property subsection; the test expects beam-1 to be
            // absent from every printed line, objects included.
            wallProperties.IncludeIdForSection(typeof(ICpiObjectSection), typeof(ICpiPropertySection), "wall-1");
            string printed = Print(Write(wallProperties));
            Assert.Contains("property wall-1 Type", printed);
            Assert.DoesNotContain("beam-1", printed);
        }

        [Fact]
        public void EqualCopyIsRelatedAndLogsNothing()
        {
            // Two freshly built samples compare equal, and no log file is created when there is
            // nothing to log.
            var comparer = new ModelComparer(Folder);

            Assert.True(comparer.Compare(SampleModel.Build(), SampleModel.Build()));
            Assert.Equal(0, comparer.NumberOfDifferences);
            Assert.False(File.Exists(comparer.LogFile));
        }

        [Fact]
        public void DifferencesAreCountedAndLogged()
        {
            CpiObjects changed = SampleModel.Build();
            IObject3D wall = changed.ObjectSection.GetGeometryObjectsWithIds()["wall-1"] as IObject3D;
            // Three changes are made: the first wall vertex moves from z 0 to 0.5, the beam's Type
            // changes from Glulam to Steel, and the wood material is removed. The test expects
            // four counted differences.
            wall.Vertices.First().Z = 0.5;
            ((Property)changed.ObjectSection.PropertySection.FindProperty("beam-1", "Type")).Properties = new CpiPropertyProperties("Type", "xs:string", "Steel");
            changed.ObjectSection.MaterialSection.RemoveMaterial(changed.ObjectSection.MaterialSection.FindMaterial("mat-wood"));
            // The second argument names the log, which is written as changes.csv in the folder.
            var comparer = new ModelComparer(Folder, "changes");

            Assert.False(comparer.Compare(SampleModel.Build(), changed));

            Assert.Equal(Path.Combine(Folder, "changes.csv"), comparer.LogFile);
            string log = File.ReadAllText(comparer.LogFile);
            Assert.Equal(4, comparer.NumberOfDifferences);
            Assert.Contains("object3D\tID\twall-1\tp", log);
            Assert.Contains("Glulam", log);
            Assert.Contains("Steel", log);
            Assert.Contains(">> missing in model 2 <<\tmaterial\tID\tmat-wood", log);
        }

        [Fact]
        public void MissingSectionsListsAndTessellationsAreCompared()
        {
            CpiObjects model1 = SampleModel.Build();
            CpiObjects model2 = SampleModel.Build();
            foreach (CpiObjects model in new[] { model1, model2 })
            {
                ((Container)model.ObjectSection.RootContainers.First().Containers.First()).AddObject3D(new PolygonObject("slab-1", "Slab"));
            }
            model2.ObjectSection.PropertySection = null;
            // Only model 1 gets a contact list, so it is logged as missing in model 2.
            model1.TopologySection.AddContactList(new ContactList { Eps = 0.5, Unit = "m" });
            var comparer = new ModelComparer(Folder);

            Assert.False(comparer.Compare(model1, model2));

            string log = File.ReadAllText(comparer.LogFile);
            Assert.Contains(">> missing in model 2 <<\tpropertySection", log);
            Assert.Contains(">> missing in model 2 <<\tcontact list", log);
            Assert.DoesNotContain("slab-1", log);

            // With both property sections null the contact list still differs, so Compare stays
            // false.
            model1.ObjectSection.PropertySection = null;
            Assert.False(new ModelComparer(Folder).Compare(model1, model2));
        }

        [Fact]
        public void SetsInAnotherOrderAreRelatedByContent()
        {
            CpiObjects model1 = SampleModel.Build();
            CpiObjects model2 = SampleModel.Build();
            model1.ObjectSection.SetSection.AddSet(new ObjectSet("set-1", "Walls", "wall-1"));
            model1.ObjectSection.SetSection.AddSet(new ObjectSet("set-2", "Beams", "beam-1"));
            model2.ObjectSection.SetSection.AddSet(new ObjectSet("set-b", "Beams", "beam-1"));
            model2.ObjectSection.SetSection.AddSet(new ObjectSet("set-a", "Walls", "wall-1"));
            // With this flag set, sets match by content, so differing IDs and order produce no
            // difference.
            var comparer = new ModelComparer(Folder) { CompareSetsOnlyByContent = true };

            Assert.True(comparer.Compare(model1, model2));
            Assert.Equal(0, comparer.NumberOfDifferences);
        }

        [Fact]
        public void MessageSetOfModel2AloneIsMissingInModel1()
        {
            var walls = new ObjectSet("set-walls", "Walls", "wall-1");
            var beams = new ObjectSet("set-beams", "Beams", "beam-1");
            CpiObjects model1 = SampleModel.Build();
            CpiObjects model2 = SampleModel.Build();
            model1.LoggingSection.AddMsgGrp(new MsgGrp("grp", "Checks", new MsgInfo("clash", walls)));
            // Model 2's message also refers to the beams set; the test expects this to be reported
            // only as missing in model 1, not as a difference.
            model2.LoggingSection.AddMsgGrp(new MsgGrp("grp", "Checks", new MsgInfo("clash", beams, walls)));
            var comparer = new ModelComparer(Folder);

            Assert.False(comparer.Compare(model1, model2));

            string log = File.ReadAllText(comparer.LogFile);
            Assert.Contains(">> missing in model 1 <<\tmsgGrp\tID\tgrp\tmsgSet ID\tset-beams", log);
            Assert.DoesNotContain(">> missing in model 2 <<", log);
            Assert.DoesNotContain(">> existing but different <<", log);
        }
    }
}
