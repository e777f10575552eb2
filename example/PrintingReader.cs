/*
 * Turns the default XML reader into a tracer by overriding six creation hooks. Each hook writes
 * one line to the given TextWriter, starting with the element kind followed by its IDs, its name
 * and a field or two, and then returns true. Tests match on these line prefixes, such as "object3D
 * wall-1 Wall" and "property ", so the formats have to change together with them.
 */
using System.IO;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Example
{
    /// <summary>
    /// Reads a file with nothing created and prints one line per element that its hooks receive.
    /// </summary>
    public class PrintingReader : CpiXmlReaderDefault
    {
        private readonly TextWriter _output;

        /// <summary>
        /// The base constructor is given null, and these hooks only write to _output.
        /// </summary>
        public PrintingReader(TextWriter output) : base(null)
        {
            _output = output;
        }

        protected override bool CreateMaterial(MaterialProperties prop, ICpiSection section)
        {
            _output.WriteLine("material {0} {1}", prop.ExternalId, prop.Name);
            return true;
        }

        protected override bool CreateRootContainer(RootContainerProperties prop)
        {
            _output.WriteLine("rootContainer {0} {1}", prop.ExternalId, prop.Name);
            return true;
        }

        protected override bool CreateContainer(ContainerProperties prop)
        {
            _output.WriteLine("container {0} {1} unit {2}", prop.ExternalId, prop.Name, prop.UoM);
            return true;
        }

        protected override bool CreateObject3D(GeometryObjectProperties prop)
        {
            _output.WriteLine("object3D {0} {1} material {2}", prop.ExternalId, prop.Name, prop.MaterialId);
            return true;
        }

        protected override bool CreateCPIProperty(string refID, CpiPropertyProperties prop, ICpiSection section)
        {
            // refID is printed first; it holds the owning object's ID, which is how the tests find
            // "property wall-1 Type".
            _output.WriteLine("property {0} {1} {2} {3}", refID, prop.Name, prop.DataType, prop.Value);
            return true;
        }

        protected override bool CreateData3D(GeometryProperties prop)
        {
            _output.WriteLine("data3D {0}", prop.RefID);
            return true;
        }
    }
}
