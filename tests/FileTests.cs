using System;
using System.IO;
using CALBETO.Visual.Components.CPI;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;
using Xunit;

namespace CALBETO.Visual.Components.CPI.Tests
{
    public class FileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cpitest_" + Guid.NewGuid().ToString("N"));

        public FileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteEmptyModel(string appName)
        {
            var model = new CpiObjects();
            ((CpiContext)model.Context).ApplicationName = appName;
            string file = Path.Combine(_dir, "empty.cpixml");
            new CpiXmlWriter().WriteCpiFile(model, file, false);
            return file;
        }

        [Fact]
        public void EmptyModelIsProbedWithVersionAndApplication()
        {
            string file = WriteEmptyModel("ProbeApp");

            ICpiContext context = new CpiContext();
            Assert.True(CpiXmlReaderBase.ReadCpiXmlContext(file, ref context));
            Assert.Equal("1.4", context.CPIVersion);
            Assert.StartsWith("[ProbeApp][", context.CreatedBy);
        }

        [Fact]
        public void ReadingFeedsProgressOfCurrentFile()
        {
            string file = WriteEmptyModel("ProgressApp");
            var monitor = new ProgressMonitor();
            var reader = new CpiXmlReaderDefault(null) { ProgressMonitor = monitor };

            reader.ReadCpiFile(file);

            Assert.Equal(1.0, monitor.Progress.ProgressOfCurrentFile);
        }
    }
}
