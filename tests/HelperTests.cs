/*
 * Exercises the library's helpers, one area per test: unit conversion and lookup, the indexed data
 * file, progress reporting and interruption, value and attribute conversion, text compression,
 * property lookup and container traversal, validation and context stamping. Tests that touch files
 * write under the temporary test folder. Several reuse the sample model and PrintingReader from
 * the example.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Example;
using CALBETO.Visual.Components.CPI.Xml;
using Xunit;

#pragma warning disable 618 // the unit section's conversion methods are marked obsolete

namespace CALBETO.Visual.Components.CPI.Tests
{
    public class HelperTests : TempFolderTest
    {
        [Fact]
        public void UnitsConvertWithinTheSection()
        {
            var units = new CpiUnitSection();
            // The fourth argument is 1 for the length units and 2 for kg; the kg-to-m case below
            // shows that differing values give DifferentDimensions.
            units.AddUnit(new Unit("m", "m", 1.0, 1));
            units.AddUnit(new Unit("mm", "m", 0.001, 1) { RoundMode = ERoundMode.UP, Digits = 4, DigitsMode = EDigitsMode.INTEGER });
            units.AddUnit(new Unit("ft", "ft", 1.0, 1) { LinearBaseUnit = "m" });
            units.AddUnit(new Unit("in", "ft", 1.0 / 12, 1));
            units.AddUnit(new Unit("kg", "kg", 1.0, 2));
            double factor = 0, numerator = 0, denominator = 0;

            // Lookups ignore case: "MM" returns the same instance as "mm".
            Assert.Same(units.GetUnit("mm"), units.GetUnit("MM"));
            // mm has base m and factor 0.001, so mm to m gives 0.001 and m to mm gives its
            // inverse, 1000.
            Assert.Equal(CpiUnitSection.EConversionResult.Ok, units.CalcFactorFromSourceToDest("mm", "m", ref factor, ref numerator, ref denominator));
            Assert.Equal(0.001, factor, 12);
            Assert.Equal(CpiUnitSection.EConversionResult.Ok, units.CalcFactorFromSourceToDest("m", "mm", ref factor, ref numerator, ref denominator));
            Assert.Equal(1000, factor, 9);
            Assert.Equal(CpiUnitSection.EConversionResult.SourceUnitNotDefined, units.CalcFactorFromSourceToDest("yd", "m", ref factor, ref numerator, ref denominator));
            Assert.Equal(CpiUnitSection.EConversionResult.DifferentDimensions, units.CalcFactorFromSourceToDest("kg", "m", ref factor, ref numerator, ref denominator));
            // in has base ft and mm has base m; although ft names m as its linear base unit, the
            // test expects no conversion between them.
            Assert.Equal(CpiUnitSection.EConversionResult.NoMatchingBaseUnitFound, units.CalcFactorFromSourceToDest("in", "mm", ref factor, ref numerator, ref denominator));

            Assert.Equal(ERoundMode.UP, units.SearchForRoundMode("mm"));
            // An undefined unit falls back to the default round mode.
            Assert.Equal(DefaultUnit.ROUNDMODE, units.SearchForRoundMode("yd"));
            Assert.Equal(4, units.SearchForDigits("mm"));
            Assert.Equal(EDigitsMode.INTEGER, units.SearchForDigitsMode("mm"));
            string outUnit = null;
            // in leads to its base ft, whose linear base unit is m, so the result is m and outUnit
            // receives ft.
            Assert.Equal("m", units.SearchForUnitWithLU("in", ref outUnit));
            Assert.Equal("ft", outUnit);
            Assert.Equal("", units.SearchForUnitWithLU("yd", ref outUnit));
            units.AddUnit(new Unit("chain", "rod", 4.0, 1));
            // chain names the base rod, which is not defined, so the lookup gives an empty string,
            // as it does for an unknown unit.
            Assert.Equal("", units.SearchForUnitWithLU("chain", ref outUnit));

            var otherUnits = new CpiUnitSection();
            otherUnits.AddUnit(new Unit("m", "m", 1.0, 1));
            // A second section with its own factor for mm shows that factors come from the section
            // asked, here 0.01.
            otherUnits.AddUnit(new Unit("mm", "m", 0.01, 1));
            Assert.Equal(CpiUnitSection.EConversionResult.Ok, otherUnits.CalcFactorFromSourceToDest("mm", "m", ref factor, ref numerator, ref denominator));
            Assert.Equal(0.01, factor, 12);
        }

        [Fact]
        public void IndexedEntriesAreReadBackThroughTheIndexFile()
        {
            string index = PathOf("data.idx"), data = PathOf("data.dat");
            var writer = new IndexedSerializer(index, data);
            writer.StartDataAccess();
            // Entries are keyed by ID and section: b appears under two sections, and d is written
            // before c, yet the reads below succeed in a different order.
            writer.SerializeEntry("a", "first", "alpha");
            writer.SerializeEntry("b", "second", "bravo");
            writer.SerializeEntry("b", "first", "beta");
            // A dictionary value is stored as well; reading it back as a string gives the
            // header-plus-values text asserted below.
            writer.SerializeEntry("d", "second", new Dictionary<string, string> { { "x", "one" }, { "y", "two" } });
            writer.SerializeEntry("c", "third", "charlie");
            writer.EndDataAccess();

            var reader = new IndexedSerializer(index, data);
            reader.StartDataAccess();
            string a, b, beta, c, d, missing;
            reader.DeserializeEntry("a", "first", out a);
            reader.DeserializeEntry("b", "second", out b);
            reader.DeserializeEntry("b", "first", out beta);
            reader.DeserializeEntry("c", "third", out c);
            reader.DeserializeEntry("d", "second", out d);
            // An unknown ID and a known ID with an unknown section give different errors.
            var idError = reader.DeserializeEntry("z", "first", out missing);
            var sectionError = reader.DeserializeEntry("a", "fourth", out missing);
            reader.EndDataAccess();

            Assert.Equal("alpha", a);
            Assert.Equal("bravo", b);
            Assert.Equal("beta", beta);
            Assert.Equal("charlie", c);
            // The header lists each key with its length and its offset into the values that
            // follow: x has length 3 at offset 0, y has length 3 at offset 3, then comes onetwo.
            Assert.Equal("<idx n=\"x\"l=\"3\"o=\"0\"n=\"y\"l=\"3\"o=\"3\"/>onetwo", d);
            Assert.Equal(IndexedSerializer.EError.IdMissingInIndex, idError);
            Assert.Equal(IndexedSerializer.EError.SectionMissingInIndex, sectionError);
        }

        [Fact]
        public void FixedLengthUnicodeEntriesAreReadBack()
        {
            string index = PathOf("unicode.idx"), data = PathOf("unicode.dat");
            // The reader below uses the same UTF-16 encoding and fixed line length as this writer,
            // and a non-ASCII letter round-trips.
            var writer = new IndexedSerializer(index, data, System.Text.Encoding.Unicode) { UseFixLineLengthForDataFile = true };
            writer.StartDataAccess();
            writer.SerializeEntry("a", "first", "Säule");
            writer.EndDataAccess();

            var reader = new IndexedSerializer(index, data, System.Text.Encoding.Unicode) { UseFixLineLengthForDataFile = true };
            reader.StartDataAccess();
            string a;
            reader.DeserializeEntry("a", "first", out a);
            reader.EndDataAccess();

            Assert.Equal("Säule", a);
        }

        [Fact]
        public void ProgressIsDispatchedAndInterruptStopsTheReader()
        {
            string file = PathOf("sample.cpixml");
            new CpiXmlWriter().WriteCpiFile(SampleModel.Build(), file, false);
            var monitor = new ProgressMonitor();
            // Two files are counted and this is the current one; after it is read completely, the
            // test expects the last dispatched value to be 0.5.
            monitor.Progress.TotalFileCount = 2;
            monitor.Progress.CurrentFile = file;
            double dispatched = -1;
            monitor.DispatchProgress += info => dispatched = info.ProgressValue;

            new CpiXmlReaderDefault(null) { ProgressMonitor = monitor }.ReadCpiFile(file);
            monitor.PauseMonitoring();
            Assert.Equal(0.5, dispatched);

            var output = new StringWriter();
            // This reader sets Interrupt in its first material hook; the test expects object lines
            // to still be printed but no data3D line.
            new InterruptingReader(output, new ProgressMonitor()).ReadCpiFile(file);
            Assert.Contains("object3D beam-1", output.ToString());
            Assert.DoesNotContain("data3D", output.ToString());
        }

        private class InterruptingReader : PrintingReader
        {
            public InterruptingReader(TextWriter output, ProgressMonitor monitor) : base(output)
            {
                ProgressMonitor = monitor;
            }

            protected override bool CreateMaterial(MaterialProperties prop, ICpiSection section)
            {
                // Interrupt is set before the base hook runs, so the material line itself is still
                // printed.
                ProgressMonitor.Interrupt = true;
                return base.CreateMaterial(prop, section);
            }
        }

        [Fact]
        public void ValuesAreWrittenAndReadBackAsTheWriterWritesThem()
        {
            var date = new DateTime(2026, 12, 13, 8, 30, 15);
            string dataType = "xs:double";
            // 1.23456 written with unit mm comes back as 1.235.
            Assert.Equal(1.235, CpiXmlConvert.ConvertStringToObject(CpiXmlConvert.ConvertObjectToString(1.23456, dataType, "mm"), ref dataType));
            dataType = "xs:boolean";
            Assert.Equal(true, CpiXmlConvert.ConvertStringToObject(CpiXmlConvert.ConvertObjectToString(true, dataType, null), ref dataType));
            dataType = "xs:dateTime";
            Assert.Equal(date, CpiXmlConvert.ConvertStringToObject(CpiXmlConvert.ConvertObjectToString(date, dataType, null), ref dataType));
            dataType = "coords3D";
            // The double space in the coordinates comes back as a single space, and the coords3D
            // type is kept.
            Assert.Equal("1 2.5 3", CpiXmlConvert.ConvertStringToObject(CpiXmlConvert.ConvertObjectToString("1  2.5 3", dataType, null), ref dataType));
            Assert.Equal("coords3D", dataType);

            Assert.Null(CpiXmlConvert.ToDouble("1,5x"));
            dataType = "xs:double";
            Assert.Equal("1,5x", CpiXmlConvert.ConvertStringToObject("1,5x", ref dataType));
            Assert.Equal("xs:string", dataType);

            var text = new StringWriter();
            using (var xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                xml.WriteStartElement("p");
                // 0.0004 written with unit mm is read back as 0.0, while 2.5 with unit m stays
                // 2.5.
                xml.WriteAttribute("x", 0.0004, "mm");
                xml.WriteAttribute("y", 2.5, "m");
                xml.WriteAttribute("on", true);
                xml.WriteEndElement();
            }
            var reader = XmlReader.Create(new StringReader(text.ToString()));
            reader.MoveToContent();
            Assert.Equal(0.0, reader.GetAttributeAsDouble("x"));
            Assert.Equal(2.5, reader.GetAttributeAsDouble("y"));
            Assert.Equal(true, reader.GetAttributeAsBoolean("on"));
            // A missing attribute gives null rather than 0.
            Assert.Null(reader.GetAttributeAsDouble("missing"));

            var navigator = new System.Xml.XPath.XPathDocument(new StringReader("<pl i=\"0  1 2\"/>")).CreateNavigator();
            navigator.MoveToFirstChild();
            // Indexes separated by a double space still parse to 0, 1, 2.
            Assert.Equal(new[] { 0, 1, 2 }, navigator.GetAttributeAsPointIndexArray("i", ""));
        }

        [Fact]
        public void TextIsCompressedAndDecompressed()
        {
            string text = "<data3D refID=\"6\"><p nr=\"0\" x=\"0\" y=\"0\" z=\"0\" /></data3D> Übergang Säule";

            byte[] compressed = Common.Common.Compress(text);

            Assert.NotEqual(text.Length, compressed.Length);
            Assert.Equal(text, Common.Common.DecompressToString(compressed));
            // The second round trip goes through CompressToString, whose result is Base64 and is
            // decoded back to bytes before decompressing.
            Assert.Equal(text, Common.Common.DecompressToString(Convert.FromBase64String(Common.Common.CompressToString(text))));
        }

        [Fact]
        public void PropertiesAreFoundAndContainerTreesAreWalked()
        {
            var section = new CpiPropertySection(null);
            section.AddProperty(new Property("b", "Width", "xs:double", 2.0));
            section.AddProperty(new Property("a", "Name", "xs:string", "A"));
            section.AddProperty(new Property("b", "Height", "xs:double", 3.0));
            // Depth for a is added after sorting, and the test expects FindProperty to find it
            // anyway.
            section.SortPropertiesByObjID();
            section.AddProperty(new Property("a", "Depth", "xs:double", 1.0));

            Assert.Equal(3.0, section.FindProperty("b", "Height").Value);
            Assert.Equal(1.0, section.FindProperty("a", "Depth").Value);
            Assert.Null(section.FindProperty("c", "Name"));
            Assert.Equal(2, System.Linq.Enumerable.Count(section.FindProperties("a")));

            var outer = new Container("outer", "Outer");
            var inner = new Container("inner", "Inner");
            outer.AddContainer(inner);
            outer.AddObject3D(new Object3D("o1", "One"));
            inner.AddObject3D(new Object3D("o2", "Two"));
            var objects = new List<IGeometryObject>();
            // GetGeometryObjects fills the given list; the test expects the inner container's o2
            // before the outer container's own o1.
            Common.Common.GetGeometryObjects(outer, objects);

            Assert.Equal(2, Common.Common.CountObjects(outer));
            // CountObjects counts o1 and o2 across the nesting; CountContainers gives 1, counting
            // inner but not outer itself.
            Assert.Equal(1, Common.Common.CountContainers(outer));
            Assert.Equal(new[] { "o2", "o1" }, objects.ConvertAll(o => o.ID));
            Assert.Equal(new[] { "beam-1", "wall-1" }, new SortedSet<string>(SampleModel.Build().ObjectSection.GetGeometryObjectsWithIds().Keys));
        }

        [Fact]
        public void InvalidEntityMakesTheModelInvalid()
        {
            CpiObjects model = SampleModel.Build();
            Assert.True(model.IsValid(new ValidationContext()));

            model.ObjectSection.MaterialSection.AddMaterial(new InvalidMaterial());

            Assert.False(model.IsValid(new ValidationContext()));
        }

        /// <summary>
        /// Lists IMaterial again so that this class re-implements the interface: IsValid hides
        /// Material's method with new, and calls through IMaterial reach this method instead of the
        /// base one.
        /// </summary>
        private class InvalidMaterial : Material, IMaterial
        {
            public InvalidMaterial() : base("mat-bad", "Bad", new Color(0, 0, 0)) { }

            public new bool IsValid(ValidationContext context) { return false; }
        }

        [Fact]
        public void ContextIsStampedOnFirstAndLaterWrites()
        {
            var context = new CpiContext { ApplicationName = "Stamp", ApplicationVersion = "3.1" };

            // The first call sets CreatedBy from the application name and version in brackets,
            // sets a creation time, and leaves ChangedBy null.
            CpiXmlWriter.UpdateCpiContext(context);
            Assert.Equal("[Stamp][3.1]", context.CreatedBy);
            Assert.False(string.IsNullOrEmpty(context.CreatedTime));
            Assert.Null(context.ChangedBy);

            context.ApplicationName = "Editor";
            // A later call keeps CreatedBy, writes the current name into ChangedBy, and CPIVersion
            // reads 1.4.
            CpiXmlWriter.UpdateCpiContext(context);
            Assert.Equal("[Stamp][3.1]", context.CreatedBy);
            Assert.Equal("[Editor][3.1]", context.ChangedBy);
            Assert.Equal("1.4", context.CPIVersion);
        }
    }
}
