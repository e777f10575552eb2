using System;
using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Example
{
    /// <summary>
    /// Writes the sample model to the file given and reads it back, printing what the reader receives.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : "sample.cpixml";

            CpiObjects model = SampleModel.Build();
            new CpiXmlWriter().WriteCpiFile(model, file, false);
            Console.WriteLine("written {0}", file);

            var reader = new PrintingReader(Console.Out);
            reader.ReadCpiFile(file);
            Console.WriteLine("cpiversion {0}", reader.CPIContext.CPIVersion);
            return 0;
        }
    }
}
