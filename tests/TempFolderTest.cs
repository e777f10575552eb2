using System;
using System.IO;
using System.Text.RegularExpressions;
using CALBETO.Visual.Components.CPI.Example;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Tests
{
    /// <summary> Gives each test a folder of its own, and reads files as the example does. </summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "cpitest_" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        protected string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary> Writes the text as a file and returns its path. </summary>
        protected string FileWith(string name, string text)
        {
            string file = PathOf(name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary> Reads the file with the example's reader and returns what it printed. </summary>
        protected static string Print(string file, ModelFilter filter = null)
        {
            var output = new StringWriter();
            new PrintingReader(output) { Filter = filter }.ReadCpiFile(file);
            return output.ToString();
        }

        /// <summary> The file's XML with no whitespace between elements. </summary>
        protected static string Compact(string file)
        {
            return Regex.Replace(File.ReadAllText(file), @">\s+<", "><");
        }
    }
}
