/*
 * Compares two CPI models section by section and writes the differences as a tab-separated UTF-16
 * log file. Compare deletes any old log, then runs the object, topology, logging and fit comparers
 * in that order. It then writes a header, per-model element totals and the recorded rows. Each
 * comparer returns false on a difference, records rows through LogDifference into _differences
 * under one of three category keys, and adds to the per-model total fields. Most lists are paired
 * by key against a working copy of the model-2 list whose matched entries are removed, so the
 * leftovers are the entries missing in model 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Common
{
	/// <summary>
	/// One instance collects rows and totals for a Compare call; nothing resets them, so a second
	/// Compare on the same instance adds to the earlier rows and totals and appends the section
	/// names again.
	/// </summary>
	public class ModelComparer
	{
		/// <summary>
		/// Category keys of _differences; each also becomes the first column of its rows and
		/// decides which column header WriteDifferences writes above the group.
		/// </summary>
		private const string ExistingButDifferent = ">> existing but different <<";
		private const string MissingInModel1 = ">> missing in model 1 <<";
		private const string MissingInModel2 = ">> missing in model 2 <<";

		/// <summary>
		/// Full path of the .csv log, built in the constructor; Compare deletes the file, and
		/// WriteDifferences or WriteErrorMessage create it again.
		/// </summary>
		private string _logFile;

		public string LogFile
		{
			get { return _logFile; }
		}

		/// <summary>
		/// Adds the three category keys with empty lists unless they are present, so the groups
		/// exist before any row is logged; keys already present keep their rows, and the empty
		/// lists add nothing to NumberOfDifferences.
		/// </summary>
		private void InitDifferences()
		{
			// important to init the structure to assure the same column order in the log file
			List<string> l;
			if (!_differences.TryGetValue(ExistingButDifferent, out l))
			{
				l = new List<string>();
				_differences.Add(ExistingButDifferent, l);
			}

			if (!_differences.TryGetValue(MissingInModel1, out l))
			{
				l = new List<string>();
				_differences.Add(MissingInModel1, l);
			}

			if (!_differences.TryGetValue(MissingInModel2, out l))
			{
				l = new List<string>();
				_differences.Add(MissingInModel2, l);
			}
		}

		/// <summary>
		/// Appends one row under subject and creates the group on its first use; content is the
		/// tab-separated text after the category column, starting with the element name, for
		/// example container, ID, C7, name, A, B.
		/// </summary>
		private void LogDifference(string subject, string content)
		{
			List<string> l;
			if (!_differences.TryGetValue(subject, out l))
			{
				l = new List<string> {};
				_differences.Add(subject, l);
			}
			l.Add(content);
		}

		/// <summary>
		/// Sums the row counts of all groups, for example 2 rows missing in model 1 and 3 differing
		/// rows give 5; zero makes both log writers return without creating a file.
		/// </summary>
		public int NumberOfDifferences
		{
			get
			{
				int i = 0;
				foreach (KeyValuePair<string, List<string>> kvp in _differences)
				{
					i += kvp.Value.Count;
				}
				return i;
			}
		}

		/// <summary>
		/// Writes nothing when there are no rows, so after Compare the log exists exactly when rows
		/// were recorded, which Compare's console warnings check. FileMode.Create truncates an
		/// existing file, and Encoding.Unicode writes UTF-16 with a byte order mark.
		/// </summary>
		private void WriteDifferences()
		{
			if (NumberOfDifferences == 0)
				return;

			StreamWriter sw = new StreamWriter(new FileStream(_logFile, FileMode.Create), Encoding.Unicode);
			sw.AutoFlush = true;

			sw.WriteLine("Model comparison");
			sw.WriteLine("Model 1 - file name: " + _fileName1);
			sw.WriteLine("Model 2 - file name: " + _fileName2);

			sw.Write("Compared sections: ");
			// Section names appear in the order the comparers added them, each followed by a
			// semicolon and a space.
			foreach (string s in _comparedSections)
			{
				sw.Write(s + "; ");
			}
			// Ends the line with a bare line feed instead of the writer's NewLine sequence.
			sw.Write("\n");

			sw.WriteLine("Total duration: " + _timeElapsed);
			sw.WriteLine("General statistics:");
			// The statistics columns are the model 1 total, the model 2 total and model 2 minus
			// model 1; for example 10 and 12 vertices give a difference of 2.
			sw.WriteLine("Total amount" + "\t" + "Model 1" + "\t" + "Model 2" + "\t" + "Difference (Model 2 - Model 1)");
			// object section
			if (_comparedSections.Contains("objectSection"))
			{
				// Object rows appear only when the object section was non-empty in at least one
				// model.
				sw.WriteLine("rootContainer:" + "\t" + _rootContainerTotal1 + "\t" + _rootContainerTotal2 + "\t" + (_rootContainerTotal2 - _rootContainerTotal1));
				// Container totals include composites, so the composite count is subtracted to
				// print plain containers; 10 containers of which 3 are composite print 7 here and
				// 3 on the composite row.
				sw.WriteLine("container:" + "\t" + (_containerTotal1 - _compositeTotal1) + "\t" + (_containerTotal2 - _compositeTotal2) + "\t" + (_containerTotal2 - _compositeTotal2 - (_containerTotal1 - _compositeTotal1)));
				sw.WriteLine("composite:" + "\t" + _compositeTotal1 + "\t" + _compositeTotal2 + "\t" + (_compositeTotal2 - _compositeTotal1));
				sw.WriteLine("object3D:" + "\t" + _object3DTotal1 + "\t" + _object3DTotal2 + "\t" + (_object3DTotal2 - _object3DTotal1));
				sw.WriteLine("genericObject:" + "\t" + _genericObjectTotal1 + "\t" + _genericObjectTotal2 + "\t" + (_genericObjectTotal2 - _genericObjectTotal1));
				sw.WriteLine("vertex:" + "\t" + _vertexTotal1 + "\t" + _vertexTotal2 + "\t" + (_vertexTotal2 - _vertexTotal1));
				// Property totals also include the fit section's properties, because
				// ComparePropertySection adds to the same fields for both sections.
				sw.WriteLine("property:" + "\t" + _propertyTotal1 + "\t" + _propertyTotal2 + "\t" + (_propertyTotal2 - _propertyTotal1));
				sw.WriteLine("material:" + "\t" + _materialTotal1 + "\t" + _materialTotal2 + "\t" + (_materialTotal2 - _materialTotal1));
			}

			// topology section
			if (_comparedSections.Contains("topologySection"))
			{
				// Topology rows follow the same rule keyed on topologySection; loggingSection and
				// fitSection appear in the section list but have no statistics rows.
				sw.WriteLine("hRef:" + "\t" + _hRefTotal1 + "\t" + _hRefTotal2 + "\t" + (_hRefTotal2 - _hRefTotal1));
				sw.WriteLine("hRefRel:" + "\t" + _hRefRelTotal1 + "\t" + _hRefRelTotal2 + "\t" + (_hRefRelTotal2 - _hRefRelTotal1));
				sw.WriteLine("contact:" + "\t" + _contactTotal1 + "\t" + _contactTotal2 + "\t" + (_contactTotal2 - _contactTotal1));
				sw.WriteLine("intersections:" + "\t" + _intersectionTotal1 + "\t" + _intersectionTotal2 + "\t" + (_intersectionTotal2 - _intersectionTotal1));
			}

			// title holds the category of the current group and prefixes every row in it; every
			// LogDifference call here passes one of the three category keys, so each group gets a
			// header and a title.
			string title = string.Empty;
			string line;
			foreach (KeyValuePair<string, List<string>> kvp in _differences)
			{
				sw.WriteLine();
				if (kvp.Key == ExistingButDifferent)
				{
					// Header for rows that exist in both models; the row content supplies the
					// element, ID name, ID, attribute and the two values.
					sw.WriteLine("Filter" + "\t" + "Element" + "\t" + "ID-Name" + "\t" + "ID" + "\t" + "Attribute" + "\t" + "Model 1" + "\t" + "Model 2");
					title = ExistingButDifferent;
				}
				else if (kvp.Key == MissingInModel1)
				{
					// Missing rows carry a single value, taken from the model in which the element
					// exists.
					sw.WriteLine("Filter" + "\t" + "Element" + "\t" + "ID-Name" + "\t" + "ID" + "\t" + "Attribute" + "\t" + "Value 1");
					title = MissingInModel1;
				}
				else if (kvp.Key == MissingInModel2)
				{
					sw.WriteLine("Filter" + "\t" + "Element" + "\t" + "ID-Name" + "\t" + "ID" + "\t" + "Attribute" + "\t" + "Value 1");
					title = MissingInModel2;
				}

				foreach (string c in kvp.Value)
				{
					// For example, category missing in model 2 with content rootContainer, ID, R1
					// becomes the category text followed by rootContainer, ID and R1, which fill
					// the Filter, Element, ID-Name and ID columns.
					line = title + "\t" + c;
					sw.WriteLine(line);
				}
			}

			// AutoFlush has already written each line out; Close releases the file.
			sw.Close();
		}

		/// <summary>
		/// Replaces the log with the two file names and errMsg; like WriteDifferences it returns
		/// without writing when no rows have been recorded.
		/// </summary>
		public void WriteErrorMessage(string errMsg)
		{
			if (NumberOfDifferences == 0)
				return;

			StreamWriter sw = new StreamWriter(new FileStream(_logFile, FileMode.Create), Encoding.Unicode);
			sw.AutoFlush = true;

			sw.WriteLine("Model comparison");
			sw.WriteLine("Model 1 - file name: " + _fileName1);
			sw.WriteLine("Model 2 - file name: " + _fileName2);

			sw.WriteLine();
			sw.WriteLine(errMsg);

			sw.Close();
		}


		/// <summary>
		/// Paths of the compared models, taken from each model's context in Compare and written
		/// into the log header.
		/// </summary>
		private string _fileName1;
		private string _fileName2;
		/// <summary>
		/// Tolerance for coordinates, vectors, coords3D values and duplicate vertices; the checks
		/// use strict less-than, so 1.00005 and 1.0 match while 1.0002 and 1.0 do not.
		/// </summary>
		private double _epsDouble = 0.0001;
		/// <summary>
		/// Run time text such as 2.5 sec, set by Compare and written into the log header.
		/// </summary>
		private string _timeElapsed;

		/// <summary>
		/// Per-model element counts for the statistics, suffix 1 for model 1 and 2 for model 2; the
		/// compare methods add to them while walking paired elements, and CountChildren adds the
		/// contents of unpaired containers.
		/// </summary>
		private int _vertexTotal1;
		private int _vertexTotal2;
		private int _rootContainerTotal1;
		private int _rootContainerTotal2;
		private int _containerTotal1;
		private int _containerTotal2;
		private int _compositeTotal1;
		private int _compositeTotal2;
		private int _object3DTotal1;
		private int _object3DTotal2;
		private int _genericObjectTotal1;
		private int _genericObjectTotal2;
		private int _propertyTotal1;
		private int _propertyTotal2;
		private int _materialTotal1;
		private int _materialTotal2;

		/// <summary>
		/// Topology counts: hRefs and hRefRels are counted from list lengths, contacts and
		/// intersections from each list's own count property.
		/// </summary>
		private int _hRefTotal1;
		private int _hRefTotal2;
		private int _hRefRelTotal1;
		private int _hRefRelTotal2;
		private int _contactTotal1;
		private int _contactTotal2;
		private int _intersectionTotal1;
		private int _intersectionTotal2;

		/// <summary>
		/// Names of the sections that are non-empty in at least one model; WriteDifferences prints
		/// them and uses them to pick the statistics rows.
		/// </summary>
		private List<string> _comparedSections = new List<string>();
		/// <summary>
		/// Rows per category key, filled by LogDifference; the order of the groups in the log
		/// follows this dictionary's enumeration.
		/// </summary>
		private Dictionary<string, List<string>> _differences = new Dictionary<string, List<string>>();

		/// <summary>
		/// Contacts left unpaired inside paired contact lists, keyed by left ID and then right ID,
		/// model 1 in the first map and model 2 in the second; they exist only while
		/// CompareTopologySection runs, and paired intersections remove entries from them.
		/// </summary>
		Dictionary<string, Dictionary<string, IContact>> _missingContacts1;
		Dictionary<string, Dictionary<string, IContact>> _missingContacts2;

		// constructor
		public ModelComparer(string logFilePath, string logFileName)
		{
			if (string.IsNullOrEmpty(logFileName))
			{
				logFileName = "diff";
			}
			this._logFile = Path.Combine(logFilePath, logFileName + ".csv");
		}
		/// <summary>
		/// Same result as the other constructor with an empty name: the log is diff.csv inside
		/// logFilePath.
		/// </summary>
		public ModelComparer(string logFilePath)
		{
			string logFileName = "diff";
			this._logFile = Path.Combine(logFilePath, logFileName + ".csv");
		}


		/// <summary>
		/// When true, set sections are paired by name, type, rule and elements regardless of ID,
		/// and only unpaired sets are logged; when false, sets are paired by ID and their attribute
		/// and element differences are logged.
		/// </summary>
		public bool CompareSetsOnlyByContent { get; set; }


		/// <summary>
		/// Returns true only when all four section comparers return true; all four run even after
		/// an earlier one fails, so every difference reaches the log.
		/// </summary>
		public bool Compare(ICpiObjects model1, ICpiObjects model2)
		{
			bool related = true;

			// Ticks are 100-nanosecond units; the difference is turned into seconds for the log
			// header.
			long startTime = DateTime.Now.Ticks;

			// Both models must have a context; the paths only label the log.
			_fileName1 = model1.Context.CpiFileNameAndPath;
			_fileName2 = model2.Context.CpiFileNameAndPath;

			// The old log is removed first so that a run without differences leaves no file; any
			// failure here is replaced by a new exception naming the path, without the original
			// exception attached.
			try
			{
				if (File.Exists(_logFile))
				{
					File.Delete(_logFile);
				}
			}
			catch
			{
				throw new Exception(string.Format("The log file {0} cannot be deleted!", _logFile));
			}

			Console.Write("Comparing objectSection...");
			if (!CompareObjectSection(model1.ObjectSection, model2.ObjectSection))
			{
				related = false;
			}
			Console.WriteLine(" - finished");

			Console.Write("Comparing topologySection...");
			if (!CompareTopologySection(model1.TopologySection, model2.TopologySection))
			{
				related = false;
			}
			Console.WriteLine(" - finished");

			Console.Write("Comparing loggingSection...");
			if (!CompareLoggingSection(model1.LoggingSection, model2.LoggingSection))
			{
				related = false;
			}
			Console.WriteLine(" - finished");

			Console.Write("Comparing fitSection...");
			if (!CompareFitSection(model1.FitSection, model2.FitSection))
			{
				related = false;
			}
			Console.WriteLine(" - finished");

			// TotalSeconds is formatted with the current culture, so the decimal separator depends
			// on the machine.
			_timeElapsed = string.Format("{0} sec", (new TimeSpan(DateTime.Now.Ticks - startTime).TotalSeconds.ToString()));

			Console.WriteLine();
			Console.WriteLine(string.Format("Total duration: {0}", _timeElapsed));
			WriteDifferences();

			// Rows are written only when some exist, so a true result is expected with no file and
			// a false result with a file; a mismatch is only reported on the console and does not
			// change the result.
			bool fileExists = File.Exists(LogFile);
			if (related && fileExists)
			{
				Console.WriteLine("Warning: No differences detected but log file exists!");
			}
			else if ((!fileExists) && (!related))
			{
				Console.WriteLine("Warning: Differences detected but log file is missing!");
			}
			return related;
		}

		#region ObjectSection

		/// <summary>
		/// Adds the root-container totals first, so empty sections add zero; then compares the
		/// unit, pairs root containers by ID, and compares the property, set and material sections
		/// held in the object section.
		/// </summary>
		private bool CompareObjectSection(ICpiObjectSection section1, ICpiObjectSection section2)
		{
			_rootContainerTotal1 += section1.RootContainers.Count();
			_rootContainerTotal2 += section2.RootContainers.Count();

			if (!section1.IsEmpty() || !section2.IsEmpty())
			{
				_comparedSections.Add("objectSection");
			}

			bool related = true;

			// A unit mismatch is logged with objectSection as the element and unit as the
			// attribute, followed by the two units.
			if (section1.Unit != section2.Unit)
			{
				related = false;
				LogDifference(ExistingButDifferent, "objectSection" + "\t" + "unit" + "\t" + section1.Unit + "\t" + section2.Unit);
			}

			// Pairing pattern used throughout: each model-1 root takes the first model-2 root with
			// the same ID and removes it from the working list, so what remains has no partner.
			// With two model-1 roots sharing ID R and one model-2 root R, the second one is
			// reported missing in model 2.
			List<IRootContainer> r2 = section2.RootContainers.ToList();
			IRootContainer r2f;
			foreach (IRootContainer r1 in section1.RootContainers)
			{
				r2f = FindRootContainer(r1.ID, r2);
				if (r2f != null)
				{
					if (!CompareRootContainer(r1, r2f))
					{
						related = false;
					}
					r2.Remove(r2f);
				}
				else
				{
					// The compare methods never walk an unpaired subtree, so its contents are
					// counted here to keep the statistics complete; the root itself was already
					// counted above.
					CountChildren(r1, true);
					related = false;
					LogDifference(MissingInModel2, "rootContainer" + "\t" + "ID" + "\t" + r1.ID);
				}
			}
			// Any model-2 root left over is one that model 1 lacks.
			related = r2.Count > 0 ? false : related;

			foreach (IRootContainer r in r2)
			{
				CountChildren(r, false);
				LogDifference(MissingInModel1, "rootContainer" + "\t" + "ID" + "\t" + r.ID);
			}

			if (!ComparePropertySection(section1.PropertySection, section2.PropertySection))
			{
				related = false;
			}

			if (!CompareSetSection(section1.SetSection, section2.SetSection))
			{
				related = false;
			}

			if (!CompareMaterialSection(section1.MaterialSection, section2.MaterialSection))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Adds the root's direct containers and the composites among them, then lets the container
		/// overload count everything below each of them.
		/// </summary>
		private void CountChildren(IRootContainer rootContainer, bool model1)
		{
			if (model1)
			{
				_containerTotal1 += rootContainer.Containers.Count();
				_compositeTotal1 += rootContainer.Containers.Count(c => c.IsComposite);
			}
			else
			{
				_containerTotal2 += rootContainer.Containers.Count();
				_compositeTotal2 += rootContainer.Containers.Count(c => c.IsComposite);
			}

			foreach (IContainer c in rootContainer.Containers)
			{
				CountChildren(c, model1);
			}
		}

		/// <summary>
		/// Adds a container's objects, generic objects, child containers, composite children and
		/// the vertices of its objects, then recurses; the container itself is counted by its
		/// caller, so nothing is counted twice.
		/// </summary>
		private void CountChildren(IContainer container, bool model1)
		{
			if (model1)
			{
				_object3DTotal1 += container.Objects3D.Count();
				_genericObjectTotal1 += container.GenericObjects.Count();
				_containerTotal1 += container.Containers.Count();
				foreach (IContainer c in container.Containers)
				{
					if (c.IsComposite)
					{
						_compositeTotal1++;
					}
				}

				foreach (IObject3D obj in container.Objects3D)
				{
					_vertexTotal1 += obj.Vertices.Count();
				}
			}
			else
			{
				_object3DTotal2 += container.Objects3D.Count();
				_genericObjectTotal2 += container.GenericObjects.Count();
				_containerTotal2 += container.Containers.Count();
				foreach (IContainer c in container.Containers)
				{
					if (c.IsComposite)
					{
						_compositeTotal2++;
					}
				}

				foreach (IObject3D obj in container.Objects3D)
				{
					_vertexTotal2 += obj.Vertices.Count();
				}
			}

			foreach (IContainer c in container.Containers)
			{
				CountChildren(c, model1);
			}
		}

		/// <summary>
		/// Linear search for the first root container whose ID is equal as an ordinal string; null
		/// when none.
		/// </summary>
		private IRootContainer FindRootContainer(string id, IEnumerable<IRootContainer> rootContainers)
		{
			foreach (IRootContainer rc in rootContainers)
			{
				if (rc.ID == id)
				{
					return rc;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares name, translation, rotation matrix and the container tree; translation and
		/// rotation use exact equality, not _epsDouble, and each differing attribute gives one row
		/// with both full values.
		/// </summary>
		private bool CompareRootContainer(IRootContainer r1, IRootContainer r2)
		{
			bool related = true;

			if (r1.Name != r2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "rootContainer" + "\t" + "ID" + "\t" + r1.ID + "\t" + "name" + "\t" + r1.Name + "\t" + r2.Name);
			}

			bool different = false;

			// The loop walks r1's length, so r2's translation must be at least as long; extra
			// entries in r2 are not compared.
			for (int i = 0; i < r1.Translation.Length; i++)
			{
				if (r1.Translation[i] != r2.Translation[i])
				{
					different = true;
					break;
				}
			}

			if (different)
			{
				related = false;
				string trans1 = GetTranslationDescription(r1.Translation);
				string trans2 = GetTranslationDescription(r2.Translation);
				LogDifference(ExistingButDifferent, "rootContainer" + "\t" + "ID" + "\t" + r1.ID + "\t" + "translation" + "\t" + trans1 + "\t" + trans2);
			}

			different = false;

			// The 3 by 3 matrix is scanned row by row; the inner break leaves the row, and the
			// outer check ends the scan at the first differing entry.
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (r1.MatrixRotation[i, j] != r2.MatrixRotation[i, j])
					{
						different = true;
						break;
					}
				}
				if (different)
					break;
			}

			if (different)
			{
				related = false;
				string rot1 = GetMatrixRotationDescription(r1.MatrixRotation);
				string rot2 = GetMatrixRotationDescription(r2.MatrixRotation);
				LogDifference(ExistingButDifferent, "rootContainer" + "\t" + "ID" + "\t" + r1.ID + "\t" + "matrixRotation" + "\t" + rot1 + "\t" + rot2);
			}

			if (!CompareContainerList(r1.Containers, r2.Containers))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Each value is formatted by CpiXmlConvert and followed by a space, so three values give
		/// three space-terminated numbers.
		/// </summary>
		private string GetTranslationDescription(double[] t)
		{
			string desc = string.Empty;
			for (int i = 0; i < t.Length; i++)
			{
				desc += CpiXmlConvert.ToString(t[i]) + " ";
			}
			return desc;
		}

		/// <summary>
		/// Writes the nine rotation entries row by row, each followed by a space.
		/// </summary>
		private string GetMatrixRotationDescription(double[,] mr)
		{
			string desc = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					desc += CpiXmlConvert.ToString(mr[i, j]) + " ";
				}
			}
			return desc;
		}

		/// <summary>
		/// First container whose ID is equal as an ordinal string, or null.
		/// </summary>
		private IContainer FindContainer(string id, IEnumerable<IContainer> containers)
		{
			foreach (IContainer c in containers)
			{
				if (c.ID == id)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares name, composite flag, unit and parent ID, then the objects, generic objects and
		/// child containers; both containers need a parent because Parent.ID is read directly.
		/// </summary>
		private bool CompareContainer(IContainer c1, IContainer c2)
		{
			bool related = true;

			if (c1.Name != c2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "container" + "\t" + "ID" + "\t" + c1.ID + "\t" + "name" + "\t" + c1.Name + "\t" + c2.Name);
			}

			if (c1.IsComposite != c2.IsComposite)
			{
				related = false;
				LogDifference(ExistingButDifferent, "container" + "\t" + "ID" + "\t" + c1.ID + "\t" + "composite" + "\t" + c1.IsComposite + "\t" + c2.IsComposite);
			}

			if (c1.Unit != c2.Unit)
			{
				related = false;
				LogDifference(ExistingButDifferent, "container" + "\t" + "ID" + "\t" + c1.ID + "\t" + "unit" + "\t" + c1.Unit + "\t" + c2.Unit);
			}

			if (c1.Parent.ID != c2.Parent.ID)
			{
				related = false;
				LogDifference(ExistingButDifferent, "container" + "\t" + "ID" + "\t" + c1.ID + "\t" + "Parent.ID" + "\t" + c1.Parent.ID + "\t" + c2.Parent.ID);

			}

			if (!CompareObject3DList(c1.Objects3D, c2.Objects3D))
			{
				related = false;
			}

			if (!CompareGenericObjectList(c1.GenericObjects, c2.GenericObjects))
			{
				related = false;
			}

			if (!CompareContainerList(c1.Containers, c2.Containers))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Counts both lists, composites included, before pairing, so each container reached
		/// through a paired parent is counted once here; unpaired ones then count only their
		/// contents through CountChildren.
		/// </summary>
		private bool CompareContainerList(IEnumerable<IContainer> cList1, IEnumerable<IContainer> cList2)
		{
			_containerTotal1 += cList1.Count();
			_containerTotal2 += cList2.Count();
			foreach (IContainer c in cList1)
			{
				if (c.IsComposite)
				{
					_compositeTotal1++;
				}
			}
			foreach (IContainer c in cList2)
			{
				if (c.IsComposite)
				{
					_compositeTotal2++;
				}
			}

			bool related = true;

			List<IContainer> c2 = cList2.ToList();
			IContainer c2f;
			foreach (IContainer c1 in cList1)
			{
				// Pairing happens only within the lists of one parent, so a container that sits
				// under different paired parents in the two models shows up as missing in each
				// model.
				c2f = FindContainer(c1.ID, c2);
				if (c2f != null)
				{
					if (!CompareContainer(c1, c2f))
					{
						related = false;
					}
					c2.Remove(c2f);
				}
				else
				{
					CountChildren(c1, true);
					related = false;
					LogDifference(MissingInModel2, "container" + "\t" + "ID" + "\t" + c1.ID);
				}
			}
			related = c2.Count > 0 ? false : related;

			foreach (IContainer c in c2)
			{
				CountChildren(c, false);
				LogDifference(MissingInModel1, "container" + "\t" + "ID" + "\t" + c.ID);
			}

			return related;
		}

		/// <summary>
		/// Counts both object lists, pairs objects by ID, and adds the vertex counts of unpaired
		/// objects here, because CompareObject3D counts vertices only for paired objects.
		/// </summary>
		private bool CompareObject3DList(IEnumerable<IObject3D> oList1, IEnumerable<IObject3D> oList2)
		{
			_object3DTotal1 += oList1.Count();
			_object3DTotal2 += oList2.Count();

			bool related = true;

			List<IObject3D> o2 = oList2.ToList();
			IObject3D o2f;
			foreach (IObject3D o1 in oList1)
			{
				o2f = FindObject3D(o1.ID, o2);
				if (o2f != null)
				{
					if (!CompareObject3D(o1, o2f))
					{
						related = false;
					}
					o2.Remove(o2f);
				}
				else
				{
					_vertexTotal1 += o1.Vertices.Count();
					related = false;
					LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + o1.ID);
				}
			}
			related = o2.Count > 0 ? false : related;

			foreach (IObject3D o in o2)
			{
				_vertexTotal2 += o.Vertices.Count();
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + o.ID);
			}

			return related;
		}

		private IObject3D FindObject3D(string id, IEnumerable<IObject3D> objects)
		{
			foreach (IObject3D o in objects)
			{
				if (o.ID == id)
				{
					return o;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares attributes, material, parent and refID, then the vertex sets. Triangles,
		/// polygons, faces and solids are compared only when the vertex sets match, because their
		/// rows print vertex positions that would not line up otherwise. Bounding boxes are
		/// compared in either case.
		/// </summary>
		private bool CompareObject3D(IObject3D o1, IObject3D o2)
		{
			bool related = true;

			if (o1.Name != o2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "name" + "\t" + o1.Name + "\t" + o2.Name);
			}

			if (o1.Negative != o2.Negative)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "negative" + "\t" + o1.Negative + "\t" + o2.Negative);
			}

			// Both materials null means nothing to compare; exactly one null gives a missing row
			// with the present material ID; when both are set only their IDs are compared.
			if ((o1.Material != null) || (o2.Material != null))
			{
				if ((o1.Material == null && o2.Material != null) || (o1.Material != null && o2.Material == null))
				{
					related = false;
					if (o1.Material != null)
					{
						LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "matID" + "\t" + o1.Material.ID);
					}
					else
					{
						// o1 and o2 share an ID here, so o1.ID labels the row even though the
						// material comes from model 2.
						LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "matID" + "\t" + o2.Material.ID);
					}

				}
				else if (o1.Material.ID != o2.Material.ID)
				{
					related = false;
					LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "matID" + "\t" + o1.Material.ID + "\t" + o2.Material.ID);
				}
			}

			// Both objects need a parent, since Parent.ID is read directly.
			if (o1.Parent.ID != o2.Parent.ID)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "Parent.ID" + "\t" + o1.Parent.ID + "\t" + o2.Parent.ID);
			}

			if (o1.RefID != o2.RefID)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "refID" + "\t" + o1.RefID + "\t" + o2.RefID);
			}

			if (o1.Unit != o2.Unit)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "unit" + "\t" + o1.Unit + "\t" + o2.Unit);
			}

			// Vertex totals of paired objects are added here; unpaired objects are counted in
			// CompareObject3DList.
			_vertexTotal1 += o1.Vertices.Count();
			_vertexTotal2 += o2.Vertices.Count();

			// CompareVertices logs each unpaired vertex as its own missing row.
			bool vRelated = CompareVertices(o1.Vertices, o2.Vertices, o1.ID);

			if (vRelated == false)
			{
				bool vDifferent = false;
				string vertexInfo = "object3D" + "\t" + "ID" + "\t" + o1.ID;
				// A vertex count difference goes into one summary row; with equal counts the
				// unpaired vertices were already logged, and related turns false directly, so in
				// this branch the object always ends up unrelated.
				if (o1.VerticesCount != o2.VerticesCount)
				{
					vDifferent = true;
					vertexInfo = vertexInfo + "\t" + "vertex count" + "\t" + o1.VerticesCount + "\t" + o2.VerticesCount;
				}
				else
				{
					// the order of the vertices is not the same
					related = false;
				}
				{
					// for debugging test if there are no. non-merged vertices
					bool containsDuplicate = false;
					// Checks each vertex against the ones before it and stops at the first pair
					// closer than _epsDouble; (0,0,0) and (0,0,0.00005) are 0.00005 apart and flag
					// the model. The set only gathers the vertices already checked, and the cost
					// grows with the square of the vertex count.
					HashSet<IVertex> vertices = new HashSet<IVertex>();
					string vertexDuplicate = string.Empty;
					foreach (IVertex v in o1.Vertices)
					{
						foreach (IVertex pv in vertices)
						{
							if (Distance(v, pv) < _epsDouble)
							{
								containsDuplicate = true;
								vertexDuplicate = string.Format("\tmodel1: non-merged vertices found");
								break;
							}
						}

						if (containsDuplicate)
							break;

						vertices.Add(v);
					}

					if (containsDuplicate)
					{
						vDifferent = true;
						vertexInfo = vertexInfo + vertexDuplicate;
					}
				}


				{
					// for debugging test if there are no. non-merged vertices
					bool containsDuplicate = false;
					HashSet<IVertex> vertices = new HashSet<IVertex>();
					string vertexDuplicate = string.Empty;
					// Same check for model 2, which adds its own note to the summary row.
					foreach (IVertex v in o2.Vertices)
					{
						foreach (IVertex pv in vertices)
						{
							if (Distance(v, pv) < _epsDouble)
							{
								containsDuplicate = true;
								vertexDuplicate = string.Format("\tmodel2: non-merged vertices found");
								break;
							}
						}

						if (containsDuplicate)
							break;

						vertices.Add(v);
					}

					if (containsDuplicate)
					{
						vertexInfo = vertexInfo + vertexDuplicate;
						vDifferent = true;
					}
				}

				// Gives at most one row per object, for example object3D, ID, O1, vertex count, 8,
				// 9, followed by a note for each model in which duplicates were found.
				if (vDifferent)
				{
					related = false;
					LogDifference(ExistingButDifferent, vertexInfo);
				}
			}
			else
			{
				// The triangle and polygon totals are compared first, so a count change appears as
				// one row in addition to the per-item rows.
				if (!CompareNumberOfTrianglesAndPolygons(o1, o2))
				{
					related = false;
				}

				// use map of vertices -> index
				var vertexMapForModel1 = GetVertexMap(o1);
				var vertexMapForModel2 = GetVertexMap(o2);

				if (!CompareTriangles(o1.Triangles, o2.Triangles, o1.ID, vertexMapForModel1, vertexMapForModel2))
				{
					related = false;
				}

				if (!ComparePolygons(o1.Polygons, o2.Polygons, o1.ID, vertexMapForModel1, vertexMapForModel2))
				{
					related = false;
				}

				if (!CompareFaces(o1.Faces, o2.Faces, o1.ID, vertexMapForModel1, vertexMapForModel2))
				{
					related = false;
				}

				if (!CompareSolids(o1.Solids, o2.Solids, o1.ID, vertexMapForModel1, vertexMapForModel2))
				{
					related = false;
				}
			}

			// Bounding boxes are compared whether or not the vertices matched.
			if (!CompareOptOBBxy(o1, o2))
			{
				related = false;
			}

			if (!CompareOptOBB(o1, o2))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// The totals include loose triangles and polygons, those of faces and of the faces of
		/// solids, and the tessellation triangles of every polygon; each differing total gives one
		/// row.
		/// </summary>
		private bool CompareNumberOfTrianglesAndPolygons(IObject3D o1, IObject3D o2)
		{
			bool related = true;
			int tCount1 = 0;
			int pCount1 = 0;
			CountTrianglesAndPolygons(o1, out tCount1, out pCount1);

			int tCount2 = 0;
			int pCount2 = 0;
			CountTrianglesAndPolygons(o2, out tCount2, out pCount2);

			if (tCount1 != tCount2)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "number of triangles" + "\t" + tCount1 + "\t" + tCount2);
			}

			if (pCount1 != pCount2)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "number of polygons" + "\t" + pCount1 + "\t" + pCount2);
			}

			return related;
		}

		/// <summary>
		/// Positions start at 0 in enumeration order; Add throws if two entries of the vertex list
		/// are equal keys.
		/// </summary>
		private Dictionary<IVertex, int> GetVertexMap(IObject3D o)
		{
			Dictionary<IVertex, int> map = new Dictionary<IVertex, int>();
			int count = 0;
			foreach (IVertex v in o.Vertices)
			{
				map.Add(v, count);
				count++;
			}
			return map;
		}

		/// <summary>
		/// Order-independent pairing with tolerance: each model-1 vertex consumes the nearest
		/// unconsumed model-2 vertex within _epsDouble, so (0,0,0),(1,0,0) against
		/// (1,0,0.00001),(0,0,0) pairs fully. Unpaired vertices on either side are logged as
		/// missing rows.
		/// </summary>
		private bool CompareVertices(IEnumerable<IVertex> vList1, IEnumerable<IVertex> vList2, string objID)
		{
			bool related = true;

			int index = 0;
			List<IVertex> v2 = vList2.ToList();
			IVertex v2f;
			string vString;
			foreach (IVertex v1 in vList1)
			{
				v2f = FindVertex(v1, v2, out index);
				if (v2f != null)
				{
					v2.Remove(v2f);
				}
				else
				{
					related = false;
					vString = GetVertexDescription(v1);
					LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "p" + "\t" + vString);
				}
			}
			related = v2.Count > 0 ? false : related;

			string oString;
			foreach (IVertex o in v2)
			{
				oString = GetVertexDescription(o);
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "p" + "\t" + oString);
			}

			return related;
		}

		/// <summary>
		/// Formats the vertex like XML attributes, with x, y and z each quoted and the numbers
		/// formatted by CpiXmlConvert.
		/// </summary>
		private string GetVertexDescription(IVertex v)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append("x=\"");
			builder.Append(CpiXmlConvert.ToString(v.X));
			builder.Append("\" y=\"");
			builder.Append(CpiXmlConvert.ToString(v.Y));
			builder.Append("\" z=\"");
			builder.Append(CpiXmlConvert.ToString(v.Z));
			builder.Append("\"");

			return builder.ToString();
		}

		/// <summary>
		/// Collects the entries lying within _epsDouble on every axis, skipping nulls, and returns
		/// the only one or else the one nearest by Euclidean distance, with its list position in
		/// index. Null entries keep their positions, which lets the triangle and vertex-list
		/// matchers mark used slots without shifting indices.
		/// </summary>
		private IVertex FindVertex(IVertex v, IEnumerable<IVertex> vList, out int index)
		{
			Dictionary<IVertex, int> nearestPoints = new Dictionary<IVertex, int>();
			index = -1;
			foreach (IVertex a in vList)
			{
				index++;
				if (a != null &&
					Math.Abs(a.X - v.X) < _epsDouble &&
					Math.Abs(a.Y - v.Y) < _epsDouble &&
					Math.Abs(a.Z - v.Z) < _epsDouble)
				{
					// The same vertex object can occur more than once in the list; only its first
					// position is kept.
					if (!nearestPoints.ContainsKey(a))
					{
						nearestPoints.Add(a, index);
					}
				}
			}

			// When nothing is in range the result is null and index still holds the last position
			// scanned, so callers must check the result before using index.
			IVertex nearestPoint = null;
			if (nearestPoints.Count == 1)
			{
				var kvp = nearestPoints.First();
				nearestPoint = kvp.Key;
				index = kvp.Value;
			}
			else
			{
				// With several candidates the smallest distance wins; on a tie the one encountered
				// first is kept because the test is strict.
				double minDist = double.MaxValue;
				foreach (var pair in nearestPoints)
				{
					IVertex pv = pair.Key;
					double dist = Distance(v, pv);
					if (dist < minDist)
					{
						minDist = dist;
						nearestPoint = pv;
						index = pair.Value;
					}
				}
			}
			return nearestPoint;
		}

		/// <summary>
		/// Euclidean distance; (0,0,0) to (3,4,0) gives 5.
		/// </summary>
		private static double Distance(IVertex v, IVertex vertex)
		{
			double dx = vertex.X - v.X;
			double dy = vertex.Y - v.Y;
			double dz = vertex.Z - v.Z;
			double dist = Math.Sqrt(dx * dx + dy * dy + dz * dz);
			return dist;
		}

		/// <summary>
		/// Per-axis tolerance test, so it accepts points whose axis differences are each below
		/// _epsDouble even when they lie farther apart, for example 0.00009 on all three axes,
		/// about 0.000156 apart.
		/// </summary>
		private bool CompareVertex(IVertex v1, IVertex v2)
		{
			if (Math.Abs(v1.X - v2.X) >= _epsDouble)
				return false;

			if (Math.Abs(v1.Y - v2.Y) >= _epsDouble)
				return false;

			if (Math.Abs(v1.Z - v2.Z) >= _epsDouble)
				return false;

			return true;
		}

		/// <summary>
		/// Compares position by position with tolerance after a count check; lists 1,2,3 and
		/// 1.00005,2,3 are equal, while 1,2 and 1,2,3 are not.
		/// </summary>
		private bool CompareDoubles(IEnumerable<double> dList1, IEnumerable<double> dList2)
		{
			if (dList1.Count() != dList2.Count())
			{
				return false;
			}

			for (int i = 0; i < dList1.Count(); i++)
			{
				if (Math.Abs(dList1.ElementAt(i) - dList2.ElementAt(i)) >= _epsDouble)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Pairs triangles through FindAndCompareTriangle; a pair with the same corners in a
		/// different cyclic order gives one row with both descriptions, and triangles without a
		/// partner give missing rows.
		/// </summary>
		private bool CompareTriangles(IEnumerable<ITriangle> tList1, IEnumerable<ITriangle> tList2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2)
		{
			bool related = true;

			List<ITriangle> t2 = tList2.ToList();
			bool isEqual;

			string tString;
			foreach (ITriangle t1 in tList1)
			{
				isEqual = true;
				ITriangle t2f = FindAndCompareTriangle(t1, t2, out isEqual);
				if (t2f != null)
				{
					if (!isEqual)
					{
						related = false;
						string t1description = GetTriangleDescription(t1, vertexMap1);
						string t2description = GetTriangleDescription(t2f, vertexMap2);
						LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "t" + "\t" + t1description + "\t" + t2description);
					}
					t2.Remove(t2f);
				}
				else
				{
					related = false;
					tString = GetTriangleDescription(t1, vertexMap1);
					LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "t" + "\t" + tString);
				}
			}
			related = t2.Count > 0 ? false : related;

			string t2String;
			foreach (ITriangle t2l in t2)
			{
				t2String = GetTriangleDescription(t2l, vertexMap2);
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "t" + "\t" + t2String);
			}

			return related;
		}

		/// <summary>
		/// Pairs polygons through FindAndComparePolygon, which writes its own rows for order and
		/// tessellation differences; here only polygons without a partner are logged.
		/// </summary>
		private bool ComparePolygons(IEnumerable<IPolygon> pList1, IEnumerable<IPolygon> pList2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2)
		{
			bool related = true;
			bool isEqual;

			List<IPolygon> p2 = pList2.ToList();
			string pString;
			foreach (IPolygon p1 in pList1)
			{
				isEqual = true;
				IPolygon p2F = FindAndComparePolygon(p1, p2, objID, vertexMap1, vertexMap2, out isEqual);
				if (p2F != null)
				{
					if (!isEqual)
					{
						related = false;
					}
					p2.Remove(p2F);
				}
				else
				{
					related = false;
					pString = GetPolygonDescription(p1, vertexMap1);
					LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl" + "\t" + pString);
				}
			}
			related = p2.Count > 0 ? false : related;

			string p2String;
			foreach (IPolygon p2L in p2)
			{
				p2String = GetPolygonDescription(p2L, vertexMap2);
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl" + "\t" + p2String);
			}

			return related;
		}

		/// <summary>
		/// Produces for example length="4" points="0 1 2 3", preceded by a type attribute unless
		/// the type is Unknown; every polygon vertex must be in vertexMap, or the lookup throws.
		/// </summary>
		private string GetPolygonDescription(IPolygon p, Dictionary<IVertex, int> vertexMap)
		{
			StringBuilder builder = new StringBuilder();
			if (p.Type != EPolylineType.Unknown)
			{
				builder.Append("type=\"");
				builder.Append(p.Type);
				builder.Append("\" ");
			}

			builder.Append("length=\"");
			builder.Append(p.Length);
			builder.Append("\" points=\"");
			for (int i = 0; i < p.Length; i++)
			{
				builder.Append(vertexMap[p.Vertex(i)]);
				if (i < p.Length - 1)
					builder.Append(" ");
			}
			builder.Append("\"");
			return builder.ToString();
		}

		/// <summary>
		/// Writes the three corners as model-local vertex indices, for example p1="0" p2="3"
		/// p3="1".
		/// </summary>
		private string GetTriangleDescription(ITriangle t, Dictionary<IVertex, int> vertexMap)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append("p1=\"");
			builder.Append(vertexMap[t[0]]);
			builder.Append("\" p2=\"");
			builder.Append(vertexMap[t[1]]);
			builder.Append("\" p3=\"");
			builder.Append(vertexMap[t[2]]);
			builder.Append("\"");
			return builder.ToString();
		}

		/// <summary>
		/// Returns the first candidate holding all three corners of t1, found through FindVertex,
		/// and sets isEqual when they follow t1's cyclic order. For t1 (A,B,C), candidate (B,C,A)
		/// finds A at 2 and then expects B at 3 mod 3 = 0 and C at 1, so it is equal; candidate
		/// (A,C,B) finds A at 0 and expects B at 1 but finds it at 2, so it is found but not equal.
		/// With no candidate the result is null and isEqual false.
		/// </summary>
		private ITriangle FindAndCompareTriangle(ITriangle t1, IEnumerable<ITriangle> tList2, out bool isEqual)
		{
			List<IVertex> vertices2 = new List<IVertex>();
			int index = -1;
			int index2 = -1;
			foreach (ITriangle t2 in tList2)
			{
				isEqual = true;
				bool triangleFound = true;
				// Used slots are set to null so one candidate corner cannot serve two corners of
				// t1, while positions stay fixed for the order check.
				vertices2.Clear();
				for (int i = 0; i < 3; i++)
				{
					vertices2.Add(t2[i]);
				}

				// find first point
				IVertex p1 = t1[0];
				IVertex p2 = FindVertex(p1, vertices2, out index);
				if (p2 != null)
				{
					vertices2[index] = null;
					for (int i = 1; i < 3; i++)
					{
						index++;
						p1 = t1[i];
						IVertex p3 = FindVertex(p1, vertices2, out index2);

						if (p3 != null)
						{
							// index walks forward from the first match and wraps through the
							// modulo, predicting where the next corner must sit if the order is
							// kept.
							if (index % vertices2.Count != index2)
							{
								isEqual = false;
							}
							vertices2[index2] = null;
						}
						else
						{
							triangleFound = false;
							break;
						}
					}
				}
				else
				{
					triangleFound = false;
				}

				if (triangleFound)
				{
					return t2;
				}
			}
			isEqual = false;
			return null;
		}

		/// <summary>
		/// A candidate must have the same type and the same vertex set, and the first such
		/// candidate is returned. When the order also matches, its tessellation is compared, which
		/// logs its own rows; when the order differs, one row holds both polygon descriptions.
		/// </summary>
		private IPolygon FindAndComparePolygon(IPolygon p1, IEnumerable<IPolygon> pList2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2, out bool isEqual)
		{
			bool vlEqual;
			foreach (IPolygon p2 in pList2)
			{
				isEqual = true;
				if (p1.Type == p2.Type)
				{
					// CompareVertexLists sets slots of the second list it receives to null and may
					// remove that list's closing vertex.
					vlEqual = CompareVertexLists(p1.VerticesToList, p2.VerticesToList, ref isEqual);
					if (vlEqual)
					{
						if (isEqual)
						{
							if (!CompareTessellation(p1, p2, objID, vertexMap1, vertexMap2))
							{
								isEqual = false;
							}
						}
						else
						{
							string p1String = GetPolygonDescription(p1, vertexMap1);
							string p2String = GetPolygonDescription(p2, vertexMap2);
							LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl" + "\t" + p1String + "\t" + p2String);
						}
						return p2;
					}
				}
			}
			isEqual = false;
			return null;
		}

		/// <summary>
		/// Returns true when both lists hold the same vertices within tolerance, ignoring a closing
		/// vertex that repeats the first; isEqual turns false when the cyclic order differs. For
		/// [A,B,C,A] against [B,C,A,B] both closing vertices are ignored, and A is found at 2, B at
		/// 3 mod 3 = 0 and C at 1, so the order matches. Two empty lists match; one empty list does
		/// not.
		/// </summary>
		private bool CompareVertexLists(List<IVertex> vertices1, List<IVertex> vertices2, ref bool isEqual)
		{
			bool related = true;

			if (vertices1.Count() == 0 || vertices2.Count() == 0)
			{
				if (vertices1.Count() != vertices2.Count())
					return false;

				return true;
			}

			// remove trailing point
			if (vertices2.First() == vertices2.Last())
			{
				// The closing vertex is recognised by reference, because == on interface types
				// compares references; a separate vertex with the same coordinates is kept and
				// makes the counts differ.
				vertices2.RemoveAt(vertices2.Count - 1);
			}

			// polygon has to be convex --> otherwise the "trailing point" leads to wrong result
			int vCount = vertices1.Count();
			// In the first list the closing vertex is only skipped by shortening vCount; the list
			// itself is left unchanged.
			if (vertices1[0] == vertices1[vCount - 1])
			{
				vCount--;
			}
			// Different vertex counts, once closing vertices are left out, mean different
			// polygons; nothing is logged here.
			if (vCount != vertices2.Count)
			{
				return false;
			}

			if (vCount == 0)
				return true;

			int index = -1;
			int index2 = -1;

			IVertex v0 = vertices1[0];
			IVertex p2 = FindVertex(v0, vertices2, out index);
			if (p2 != null)
			{
				vertices2[index] = null;
				for (int i = 1; i < vCount; i++)
				{
					index++;
					v0 = vertices1[i];
					IVertex p3 = FindVertex(v0, vertices2, out index2);

					if (p3 != null)
					{
						if (index % vertices2.Count != index2)
						{
							isEqual = false;
						}
						vertices2[index2] = null;
					}
					else
					{
						related = false;
						break;
					}

				}
			}
			else
			{
				related = false;
			}
			return related;
		}

		/// <summary>
		/// Two null tessellations count as equal. One null or different triangle counts give a
		/// single row with both polygon descriptions; the &amp;&amp; on the count check keeps a
		/// null tessellation from being read after the null cases have set related to false.
		/// </summary>
		private bool CompareTessellation(IPolygon p1, IPolygon p2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2)
		{
			bool related = true;
			if (p1.Tessellation != null || p2.Tessellation != null)
			{
				if (p1.Tessellation == null && p2.Tessellation != null)
				{
					related = false;
				}
				if (p1.Tessellation != null && p2.Tessellation == null)
				{
					related = false;
				}

				if (related && p1.Tessellation.Count() != p2.Tessellation.Count())
				{
					related = false;
				}



				if (!related)
				{
					string p1String = GetPolygonDescription(p1, vertexMap1);
					string p2String = GetPolygonDescription(p2, vertexMap2);
					LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl tess" + "\t" + p1String + "\t" + p2String);
				}
				else
				{
					// Triangles pair as in CompareTriangles, but model-1 triangles without a
					// partner are held back and count as differences only if the outlines differ
					// too.
					List<ITriangle> t_not_found = new List<ITriangle>();
					List<ITriangle> t2 = p2.Tessellation.ToList();
					bool isEqual;
					foreach (ITriangle t1 in p1.Tessellation)
					{
						isEqual = true;
						ITriangle t2f = FindAndCompareTriangle(t1, t2, out isEqual);
						if (t2f != null)
						{
							if (!isEqual)
							{
								related = false;
								string t1description = GetTriangleDescription(t1, vertexMap1);
								string t2description = GetTriangleDescription(t2f, vertexMap2);
								LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl tess" + "\t" + t1description + "\t" + t2description);
							}
							t2.Remove(t2f);
						}
						else
						{
							t_not_found.Add(t1);
						}
					}

					if (t_not_found.Count > 0)
					{
						// The same boundary with a different triangulation is accepted: a square
						// A,B,C,D split as (A,B,C),(A,C,D) in one model and (A,B,D),(B,C,D) in the
						// other pairs no triangles, yet both outlines run A,B,C,D, so the leftover
						// model-2 triangles are dropped as well.
						if (CompareTessellationOutlines(p1, p2))
						{
							t2.Clear();
						}
						else
						{
							foreach (ITriangle t in t_not_found)
							{
								string tString = GetTriangleDescription(t, vertexMap1);
								LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl tess" + "\t" + tString);

								related = false;
							}
						}
					}

					related = t2.Count > 0 ? false : related;

					string t2String;
					foreach (ITriangle t in t2)
					{
						t2String = GetTriangleDescription(t, vertexMap2);
						LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "pl tess" + "\t" + t2String);
					}
				}
			}
			return related;
		}

		/// <summary>
		/// The outlines must hold the same vertices in the same cyclic order; a reversed outline
		/// counts as different.
		/// </summary>
		private bool CompareTessellationOutlines(IPolygon p1, IPolygon p2)
		{
			List<IVertex> o1 = GetOutline(p1);
			List<IVertex> o2 = GetOutline(p2);

			bool isEqual = true;
			bool related = CompareVertexLists(o1, o2, ref isEqual);
			if (related)
				return isEqual;
			return false;
		}

		/// <summary>
		/// Builds the boundary of the tessellation. Each triangle edge is stored as directed, and
		/// an edge met a second time in either direction is dropped, so inner edges shared by two
		/// triangles vanish and boundary edges remain. The remaining edges are then chained,
		/// starting from the first dictionary entry.
		/// </summary>
		private List<IVertex> GetOutline(IPolygon p1)
		{
			Dictionary<IVertex, HashSet<IVertex>> edges = new Dictionary<IVertex, HashSet<IVertex>>();
			for (int i = 0; i < p1.Tessellation.Count(); i++)
			{
				ITriangle triangle = p1.Tessellation.ElementAt(i);
				for (int j = 0; j < 3; j++)
				{
					IVertex iVertex = triangle[j];
					IVertex jVertex = triangle[(j + 1) % 3];

					// Repeated corners, compared by reference, would give zero-length edges and
					// are skipped.
					if (iVertex == jVertex)
						continue;

					// check if there is an edge iVertex -> jVertex
					HashSet<IVertex> edge = null;
					if (edges.TryGetValue(iVertex, out edge) && edge.Contains(jVertex))
					{
						// edge already defined in the opposite direction: make this one invalid
						edge.Remove(jVertex);
						if (edge.Count == 0)
						{
							edges.Remove(iVertex);
						}
					}
					else
					{
						// check the other way around
						HashSet<IVertex> otherEdge = null;
						if (edges.TryGetValue(jVertex, out otherEdge) && otherEdge.Contains(iVertex))
						{
							// edge already defined in the opposite direction: make this one invalid
							otherEdge.Remove(iVertex);
							if (otherEdge.Count == 0)
							{
								edges.Remove(jVertex);
							}
						}
						else
						{
							if (edge == null)
							{
								edge = new HashSet<IVertex>();
								edges.Add(iVertex, edge);
							}
							edge.Add(jVertex);
						}
					}
				}
			}

			// create correctly ordered output (implying correct orientation)
			List<IVertex> outline = new List<IVertex>();

			if (edges.Count > 0)
			{
				var firstEdge = edges.First();
				var from = firstEdge.Key;
				var to = firstEdge.Value;

				// A vertex with two outgoing boundary edges, as where two boundary loops meet in
				// one vertex, cannot be chained and throws.
				if (to.Count > 1)
				{
					throw new Exception("outline creation not possible");
				}

				var nextVertex = to.First();

				outline.Add(from);
				// Each step appends the next vertex and removes the edge just walked, and the walk
				// stops at a vertex with no outgoing edge left. A closed loop A,B,C,D ends back at
				// A, whose edge was removed first, giving A,B,C,D,A, and CompareVertexLists then
				// ignores that closing A. Edges not reachable from the start, such as a second
				// loop, stay out of the outline.
				for (; nextVertex != null; )
				{
					outline.Add(nextVertex);
					edges.Remove(from);
					from = nextVertex;
					if (!edges.TryGetValue(from, out to))
						break;
					if (to.Count > 1)
					{
						throw new Exception("outline creation not possible");
					}
					nextVertex = to.First();
				}

			}

			return outline;
		}

		/// <summary>
		/// A count difference ends the comparison with one row. Otherwise faces pair through
		/// FindAndCompareFace, which logs triangle and polygon rows itself, and faces without a
		/// partner are only counted into one summary row.
		/// </summary>
		private bool CompareFaces(IEnumerable<IFace> fList1, IEnumerable<IFace> fList2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2)
		{
			bool related = true;
			if (fList1.Count() != fList2.Count())
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "number of faces" + "\t" + fList1.Count() + "\t" + fList2.Count());

				return related;
			}

			int notFound = 0;
			List<IFace> f2 = fList2.ToList();
			bool isEqual;
			foreach (IFace f1 in fList1)
			{
				isEqual = true;
				IFace f2F = FindAndCompareFace(f1, f2, objID, vertexMap1, vertexMap2, out isEqual);
				if (f2F != null)
				{
					if (!isEqual)
					{
						related = false;
					}
					f2.Remove(f2F);

				}
				else
				{
					notFound++;
				}

			}

			if (notFound > 0)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "number of different faces" + "\t" + notFound);
			}

			return related;
		}

		/// <summary>
		/// Adds up triangles and polygons at every level: the object's own, those of its faces and
		/// those of its solids' faces, plus the tessellation triangles of every polygon found
		/// there.
		/// </summary>
		private void CountTrianglesAndPolygons(IObject3D o, out int tCount, out int pCount)
		{
			tCount = o.Triangles.Count();
			pCount = o.Polygons.Count();
			foreach (IPolygon p in o.Polygons)
			{
				// A polygon without a tessellation adds no triangles.
				tCount += p.Tessellation == null ? 0 : p.Tessellation.Count();
			}

			foreach (IFace f in o.Faces)
			{
				tCount += f.Triangles.Count();
				pCount += f.Polygons.Count();
				foreach (IPolygon p in f.Polygons)
				{
					tCount += p.Tessellation == null ? 0 : p.Tessellation.Count();
				}
			}

			foreach (ISolid s in o.Solids)
			{
				foreach (IFace f in s.Faces)
				{
					tCount += f.Triangles.Count();
					pCount += f.Polygons.Count();
					foreach (IPolygon p in f.Polygons)
					{
						tCount += p.Tessellation == null ? 0 : p.Tessellation.Count();
					}
				}
			}
		}

		/// <summary>
		/// A candidate face matches when f1's triangles pair one to one with all of its triangles
		/// and f1's polygons then pair one to one with all of its polygons; the first such
		/// candidate is returned. isEqual turns false when a paired triangle or polygon differs in
		/// vertex order or tessellation.
		/// </summary>
		private IFace FindAndCompareFace(IFace f1, IEnumerable<IFace> fList2, string objID,
			Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2, out bool isEqual)
		{
			bool related;
			List<ITriangle> t2;
			bool tEqual;
			string t1String;
			string t2String;
			foreach (IFace f2 in fList2)
			{
				related = true;
				isEqual = true;
				t2 = f2.Triangles.ToList();
				// Triangles pair through FindAndCompareTriangle, and a different corner order is
				// logged at once as a t row.
				foreach (ITriangle t1 in f1.Triangles)
				{
					tEqual = true;
					ITriangle t1F = FindAndCompareTriangle(t1, t2, out tEqual);
					if (t1F != null)
					{
						if (!tEqual)
						{
							isEqual = false;
							t1String = GetTriangleDescription(t1, vertexMap1);
							t2String = GetTriangleDescription(t1F, vertexMap2);
							LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "t" + "\t" + t1String + "\t" + t2String);
						}
						t2.Remove(t1F);
					}
					else
					{
						related = false;
						break;
					}
				}

				bool pEqual;
				// The polygon pass runs only when every candidate triangle was used, so a
				// candidate with extra triangles is rejected.
				if (related && t2.Count <= 0)
				{
					List<IPolygon> p2 = f2.Polygons.ToList();

					foreach (IPolygon p1 in f1.Polygons)
					{
						pEqual = true;
						IPolygon p2F = FindAndComparePolygon(p1, p2, objID, vertexMap1, vertexMap2, out pEqual);
						if (p2F != null)
						{
							if (!pEqual)
							{
								isEqual = false;
							}
							p2.Remove(p2F);
						}
						else
						{
							related = false;
							break;
						}

					}

					if (related && p2.Count <= 0)
					{
						return f2;
					}
				}
			}
			isEqual = false;
			return null;
		}

		/// <summary>
		/// Same scheme as CompareFaces one level up: a count check, pairing through
		/// FindAndCompareSolid, and one summary row for unpaired solids.
		/// </summary>
		private bool CompareSolids(IEnumerable<ISolid> sList1, IEnumerable<ISolid> sList2, string objID, Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2)
		{
			bool related = true;
			if (sList1.Count() != sList2.Count())
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "number of solids" + "\t" + sList1.Count() + "\t" + sList2.Count());

				return related;
			}

			int nFound = 0;
			List<ISolid> s2 = sList2.ToList();
			bool isEqual;
			foreach (ISolid s1 in sList1)
			{
				isEqual = true;
				ISolid s2F = FindAndCompareSolid(s1, s2, objID, vertexMap1, vertexMap2, out isEqual);
				if (s2F != null)
				{
					if (!isEqual)
					{
						related = false;
					}
					s2.Remove(s2F);

				}
				else
				{
					nFound++;
				}

			}

			if (nFound > 0)
			{
				related = false;
				LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + objID + "\t" + "number of different solids" + "\t" + nFound);
			}

			return related;
		}

		/// <summary>
		/// Each face of s1 must pair with a distinct face of the candidate through
		/// FindAndCompareFace; the first candidate where all of them pair is returned, and isEqual
		/// turns false when a paired face differed.
		/// </summary>
		private ISolid FindAndCompareSolid(ISolid s1, IEnumerable<ISolid> sList2, string objID,
			Dictionary<IVertex, int> vertexMap1, Dictionary<IVertex, int> vertexMap2, out bool isEqual)
		{
			bool relatedF;
			List<IFace> f2;
			bool fEqual;
			foreach (ISolid s2 in sList2)
			{
				isEqual = true;
				relatedF = true;
				f2 = s2.Faces.ToList();
				foreach (IFace f1 in s1.Faces)
				{
					fEqual = true;
					IFace f2F = FindAndCompareFace(f1, f2, objID, vertexMap1, vertexMap2, out fEqual);
					if ((f2F != null))
					{
						if (!fEqual)
						{
							isEqual = false;
						}
						f2.Remove(f2F);
					}
					else
					{
						relatedF = false;
						break;
					}
				}
				if (relatedF)
				{
					return s2;
				}
			}
			isEqual = false;
			return null;
		}

		/// <summary>
		/// Both absent means equal, and one absent gives one missing row. When both are present,
		/// the origin goes through CompareVertex, which also checks Z, and both axes through
		/// CompareVector2D, and any difference gives one row without values.
		/// </summary>
		private bool CompareOptOBBxy(IObject3D o1, IObject3D o2)
		{
			bool related = true;

			if (o1.OptOBBxy == null && o2.OptOBBxy == null)
			{
				return related;
			}

			if (o1.OptOBBxy != null && o2.OptOBBxy == null)
			{
				related = false;
				LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBBxy" + "\t");
			}
			else if (o1.OptOBBxy == null && o2.OptOBBxy != null)
			{
				related = false;
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBBxy" + "\t");
			}
			else
			{
				if (!CompareVertex(o1.OptOBBxy.Origin, o2.OptOBBxy.Origin))
					related = false;

				if (!CompareVector2D(o1.OptOBBxy.Axis1, o2.OptOBBxy.Axis1))
					related = false;

				if (!CompareVector2D(o1.OptOBBxy.Axis2, o2.OptOBBxy.Axis2))
					related = false;

				if (!related)
				{
					LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBBxy" + "\t");
				}
			}

			return related;
		}

		/// <summary>
		/// Same as CompareOptOBBxy, with three 3D axes.
		/// </summary>
		private bool CompareOptOBB(IObject3D o1, IObject3D o2)
		{
			bool related = true;

			if (o1.OptOBB == null && o2.OptOBB == null)
			{
				return related;
			}

			if (o1.OptOBB != null && o2.OptOBB == null)
			{
				related = false;
				LogDifference(MissingInModel2, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBB" + "\t");

			}
			else if (o1.OptOBB == null && o2.OptOBB != null)
			{
				related = false;
				LogDifference(MissingInModel1, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBB" + "\t");

			}
			else
			{
				if (!CompareVertex(o1.OptOBB.Origin, o2.OptOBB.Origin))
					related = false;

				if (!CompareVector3D(o1.OptOBB.Axis1, o2.OptOBB.Axis1))
					related = false;

				if (!CompareVector3D(o1.OptOBB.Axis2, o2.OptOBB.Axis2))
					related = false;

				if (!CompareVector3D(o1.OptOBB.Axis3, o2.OptOBB.Axis3))
					related = false;

				if (!related)
				{
					LogDifference(ExistingButDifferent, "object3D" + "\t" + "ID" + "\t" + o1.ID + "\t" + "optOBB" + "\t");
				}
			}

			return related;
		}



		/// <summary>
		/// Per-component tolerance test.
		/// </summary>
		private bool CompareVector2D(IVector2D v1, IVector2D v2)
		{
			if (Math.Abs(v1.X - v2.X) >= _epsDouble)
				return false;

			if (Math.Abs(v1.Y - v2.Y) >= _epsDouble)
				return false;

			return true;
		}

		private bool CompareVector3D(IVector3D v1, IVector3D v2)
		{
			if (Math.Abs(v1.X - v2.X) >= _epsDouble)
				return false;

			if (Math.Abs(v1.Y - v2.Y) >= _epsDouble)
				return false;

			if (Math.Abs(v1.Z - v2.Z) >= _epsDouble)
				return false;

			return true;
		}

		/// <summary>
		/// Counts and pairs generic objects by ID; they carry no vertices, so only the
		/// generic-object totals change.
		/// </summary>
		private bool CompareGenericObjectList(IEnumerable<IGenericObject> oList1, IEnumerable<IGenericObject> oList2)
		{
			_genericObjectTotal1 += oList1.Count();
			_genericObjectTotal2 += oList2.Count();

			bool related = true;

			List<IGenericObject> o2 = oList2.ToList();
			IGenericObject o2f;
			foreach (IGenericObject o1 in oList1)
			{
				o2f = FindGenericObject(o1.ID, o2);
				if (o2f != null)
				{
					if (!CompareGenericObject(o1, o2f))
					{
						related = false;
					}
					o2.Remove(o2f);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "genericObject" + "\t" + "ID" + "\t" + o1.ID);
				}
			}
			related = o2.Count > 0 ? false : related;

			foreach (IGenericObject o in o2)
			{
				LogDifference(MissingInModel1, "genericObject" + "\t" + "ID" + "\t" + o.ID);
			}

			return related;
		}

		private IGenericObject FindGenericObject(string id, IEnumerable<IGenericObject> objects)
		{
			foreach (IGenericObject o in objects)
			{
				if (o.ID == id)
				{
					return o;
				}
			}
			return null;
		}


		/// <summary>
		/// Only the name and parent ID are compared, and both parents must be set.
		/// </summary>
		private bool CompareGenericObject(IGenericObject o1, IGenericObject o2)
		{
			bool related = true;

			if (o1.Name != o2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "genericObject" + "\t" + "ID" + "\t" + o1.ID + "\t" + "name" + "\t" + o1.Name + "\t" + o2.Name);
			}

			if (o1.Parent.ID != o2.Parent.ID)
			{
				related = false;
				LogDifference(ExistingButDifferent, "genericObject" + "\t" + "ID" + "\t" + o1.ID + "\t" + "Parent.ID" + "\t" + o1.Parent.ID + "\t" + o2.Parent.ID);
			}
			return related;
		}


		#endregion ObjectSection

		#region MaterialSection

		/// <summary>
		/// Null sections add zero to the totals. Model-1 materials are looked up in model 2's
		/// material dictionary by ID, and the working list only tracks which model-2 materials
		/// remain unpaired.
		/// </summary>
		private bool CompareMaterialSection(ICpiMaterialSection section1, ICpiMaterialSection section2)
		{
			_materialTotal1 += section1 == null ? 0 : section1.MaterialSet.Count();
			_materialTotal2 += section2 == null ? 0 : section2.MaterialSet.Count();

			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "materialSection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "materialSection");
				return related;
			}

			List<IMaterial> materialList2 = section2.MaterialSet.Values.ToList();
			IMaterial material2;
			foreach (IMaterial mat1 in section1.MaterialSet.Values)
			{
				// TryGetValue leaves material2 null when the ID is absent, which the next check
				// relies on.
				section2.MaterialSet.TryGetValue(mat1.ID, out material2);
				if (material2 != null)
				{
					if (!CompareMaterial(mat1, material2))
					{
						related = false;
					}
					materialList2.Remove(material2);

				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "material" + "\t" + "ID" + "\t" + mat1.ID);
				}
			}

			related = materialList2.Count > 0 ? false : related;

			foreach (IMaterial mat in materialList2)
			{
				LogDifference(MissingInModel1, "material" + "\t" + "ID" + "\t" + mat.ID);
			}

			return related;
		}


		/// <summary>
		/// Name, transparency and texture file name are compared exactly; each color goes through
		/// CompareMaterialColor, which logs its own row.
		/// </summary>
		private bool CompareMaterial(IMaterial m1, IMaterial m2)
		{
			bool related = true;

			if (m1.Name != m2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "material" + "\t" + "ID" + "\t" + m1.ID + "\t" + "name" + "\t" + m1.Name + "\t" + m2.Name);
			}

			if (!CompareMaterialColor(m1.Diffuse, m2.Diffuse, "diff", m1.ID))
			{
				related = false;
			}

			if (!CompareMaterialColor(m1.Specular, m2.Specular, "spec", m1.ID))
			{
				related = false;
			}

			if (!CompareMaterialColor(m1.Ambient, m2.Ambient, "amb", m1.ID))
			{
				related = false;
			}

			if (m1.Transparency != m2.Transparency)
			{
				related = false;
				LogDifference(ExistingButDifferent, "material" + "\t" + "ID" + "\t" + m1.ID + "\t" + "trans" + "\t" + m1.Transparency + "\t" + m2.Transparency);
			}

			if (m1.TextureFilename != m2.TextureFilename)
			{
				related = false;
				LogDifference(ExistingButDifferent, "material" + "\t" + "ID" + "\t" + m1.ID + "\t" + "tex file" + "\t" + m1.TextureFilename + "\t" + m2.TextureFilename);

			}

			return related;

		}

		/// <summary>
		/// All four channels are compared exactly, and a single row carries both complete colors in
		/// r, g, b, a order, even when only one channel differs.
		/// </summary>
		private bool CompareMaterialColor(IColor c1, IColor c2, string colName, string id)
		{
			bool related = true;

			if (c1.A != c2.A)
			{
				related = false;
			}

			if (c1.R != c2.R)
			{
				related = false;
			}

			if (c1.G != c2.G)
			{
				related = false;
			}

			if (c1.B != c2.B)
			{
				related = false;
			}

			if (!related)
			{
				string c1description = GetColorDescription(c1);
				string c2description = GetColorDescription(c2);
				LogDifference(ExistingButDifferent, "material" + "\t" + "ID" + "\t" + id + "\t" + colName + "\t" + c1description + "\t" + c2description);
			}

			return related;
		}

		private string GetColorDescription(IColor c)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append("r=\"");
			builder.Append(CpiXmlConvert.ToString(c.R));
			builder.Append("\" g=\"");
			builder.Append(CpiXmlConvert.ToString(c.G));
			builder.Append("\" b=\"");
			builder.Append(CpiXmlConvert.ToString(c.B));
			builder.Append("\" a=\"");
			builder.Append(CpiXmlConvert.ToString(c.A));
			builder.Append("\"");

			return builder.ToString();
		}

		#endregion MaterialSection

		#region PropertySection

		/// <summary>
		/// Null sections add zero to the property totals, which the fit section also feeds.
		/// Properties pair on object ID plus name, first match, and a paired model-2 property
		/// leaves the working list, so it cannot serve a second model-1 property with the same
		/// pair.
		/// </summary>
		private bool ComparePropertySection(ICpiPropertySection section1, ICpiPropertySection section2)
		{
			_propertyTotal1 += section1 == null ? 0 : section1.PropertyList.Count();
			_propertyTotal2 += section2 == null ? 0 : section2.PropertyList.Count();

			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "propertySection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "propertySection");
				return related;
			}

			List<IProperty> p2list = section2.PropertyList.ToList();
			IProperty p2;
			foreach (IProperty p1 in section1.PropertyList)
			{
				p2 = FindProperty(p1, p2list);
				if (p2 != null)
				{
					if (!CompareProperty(p1, p2))
					{
						related = false;
					}
					p2list.Remove(p2);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "property" + "\t" + "refID" + "\t" + p1.ObjID + "\t" + "name" + "\t" + p1.Name);
				}

			}

			related = p2list.Count > 0 ? false : related;

			foreach (IProperty p2l in p2list)
			{
				LogDifference(MissingInModel1, "property" + "\t" + "refID" + "\t" + p2l.ObjID + "\t" + "name" + "\t" + p2l.Name);
			}

			return related;
		}

		private IProperty FindProperty(IProperty p1, IEnumerable<IProperty> properties)
		{
			foreach (IProperty p in properties)
			{
				if (p1.ObjID == p.ObjID && p1.Name == p.Name)
				{
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// Name, data type, value text and unit are compared, and one row holds both descriptions;
		/// the value texts come from ToString, so Value must be non-null on both sides.
		/// </summary>
		private bool CompareProperty(IProperty p1, IProperty p2)
		{
			bool related = true;

			if (p1.Name != p2.Name)
				related = false;

			if (p1.DataType != p2.DataType)
				related = false;

			if (p1.Value.ToString() != p2.Value.ToString())
			{
				// coords3D can be transformed in different resulting value
				if (p1.DataType == "coords3D")
				{
					List<double> p1_Coords = null;
					List<double> p2_Coords = null;
					// Differing coords3D texts count as a difference only when both parse with
					// invariant number formatting and the parsed lists differ in count or by at
					// least _epsDouble at some position; lists 1,2,3 and 1.00005,2,3 count as
					// equal.
					if (
						 CpiXmlConvert.TryParseCoords3D(p1.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out p1_Coords) &&
						 CpiXmlConvert.TryParseCoords3D(p2.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out p2_Coords) &&
						 !CompareDoubles(p1_Coords, p2_Coords)
					   )
					{
						related = false;
					}
				}
				else
				{
					related = false;
				}
			}


			if (p1.Unit != p2.Unit)
				related = false;

			if (!related)
			{
				string p1String = GetPropertyDescription(p1);
				string p2String = GetPropertyDescription(p2);
				LogDifference(ExistingButDifferent, "property" + "\t" + "refID" + "\t" + p1.ObjID + "\t" + "property" + "\t" + p1String + "\t" + p2String);
			}

			return related;
		}

		/// <summary>
		/// The value goes through CpiXmlConvert.ConvertObjectToString with data type and unit and
		/// follows an unquoted VALUE= marker; the unit attribute appears only when set.
		/// </summary>
		private string GetPropertyDescription(IProperty p)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("name=\"");
			builder.Append(p.Name);
			builder.Append("\" datatype=\"");
			builder.Append(p.DataType);
			if (!string.IsNullOrEmpty(p.Unit))
			{
				builder.Append("\" unit=\"");
				builder.Append(p.Unit);
			}
			builder.Append("\" VALUE=");
			string t = CpiXmlConvert.ConvertObjectToString(p.Value, p.DataType, p.Unit);
			builder.Append(t);
			return builder.ToString();
		}

		#endregion PropertySection

		#region LoggingSection

		/// <summary>
		/// After the null handling, compares the level definitions, the set elements and the
		/// message groups.
		/// </summary>
		private bool CompareLoggingSection(ICpiLoggingSection section1, ICpiLoggingSection section2)
		{
			if (!section1.IsEmpty() || !section2.IsEmpty())
			{
				_comparedSections.Add("loggingSection");
			}

			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "loggingSection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "loggingSection");
				return related;
			}

			if (!CompareLevelDefinition(section1.LevelDefinition, section2.LevelDefinition))
			{
				related = false;
			}

			if (!CompareMsgSetElements(section1.SetSection, section2.SetSection))
			{
				related = false;
			}

			if (!CompareMsgGrps(section1.MsgGrps, section2.MsgGrps))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Levels are looked up in model 2's level dictionary by ID, and an entry found there that
		/// is null counts as missing.
		/// </summary>
		private bool CompareLevelDefinition(ILevelDef ld1, ILevelDef ld2)
		{
			bool related = true;

			if (ld1 == null && ld2 == null)
			{
				return related;
			}

			if (ld1 == null && ld2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "levelDef");
				return related;
			}

			if (ld1 != null && ld2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "levelDef");
				return related;
			}

			List<ILevel> lList2 = ld2.LevelSet.Values.ToList();
			ILevel l2;
			foreach (ILevel l1 in ld1.LevelSet.Values)
			{
				if (ld2.LevelSet.TryGetValue(l1.ID, out l2) && l2 != null)
				{
					if (!CompareLevel(l1, l2))
					{
						related = false;
					}
					lList2.Remove(l2);

				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "level" + "\t" + "ID" + "\t" + l1.ID);
				}
			}
			related = lList2.Count > 0 ? false : related;

			foreach (ILevel l in lList2)
			{
				LogDifference(MissingInModel1, "level" + "\t" + "ID" + "\t" + l.ID);
			}

			return related;
		}

		private bool CompareLevel(ILevel l1, ILevel l2)
		{
			bool related = true;
			if (l1.Name != l2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "level" + "\t" + "ID" + "\t" + l1.ID + "\t" + "name" + "\t" + l1.Name + "\t" + l2.Name);
			}
			return related;
		}

		/// <summary>
		/// Compares the union of element IDs over all sets of each model, regardless of which set
		/// holds them or how often: sets a,b and c match a single set a,b,c. Only element rows are
		/// logged, never set names or IDs.
		/// </summary>
		private bool CompareMsgSetElements(ICpiSetSection section1, ICpiSetSection section2)
		{
			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "setSection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "setSection");
				return related;
			}

			HashSet<string> elementsSet2 = new HashSet<string>();
			foreach (ISet s2 in section2.SetList)
			{
				foreach (string elID in s2.ElementIDs)
				{
					if (!elementsSet2.Contains(elID))
					{
						elementsSet2.Add(elID);
					}
				}
			}

			bool diffElement = false;
			HashSet<string> foundIDs = new HashSet<string>();
			foreach (ISet s1 in section1.SetList)
			{
				foreach (string elID in s1.ElementIDs)
				{
					if (!foundIDs.Contains(elID))
					{
						foundIDs.Add(elID);
						if (!elementsSet2.Contains(elID))
						{
							diffElement = true;
							related = false;
							LogDifference(MissingInModel2, "msgSet: set element" + "\t" + "ID" + "\t" + elID);
						}
					}
				}
			}

			// If no model-1 ID is missing from model 2 and both unions have the same size, the
			// unions are equal; otherwise the IDs found only in model 2 are logged.
			if (elementsSet2.Count != foundIDs.Count || diffElement)
			{
				related = false;

				foreach (string id in elementsSet2)
				{
					if (!foundIDs.Contains(id))
					{
						LogDifference(MissingInModel1, "msgSet: set element" + "\t" + "ID" + "\t" + id);
					}
				}
			}

			return related;
		}

		/// <summary>
		/// Groups pair by ID; mg1 and mg2 must be both null or both non-null, since the lists are
		/// enumerated directly.
		/// </summary>
		private bool CompareMsgGrps(IEnumerable<IMsgGrp> mg1, IEnumerable<IMsgGrp> mg2)
		{
			bool related = true;

			if (mg1 == null && mg2 == null)
			{
				return related;
			}

			List<IMsgGrp> mg2List = mg2.ToList();
			IMsgGrp mg2f;
			foreach (IMsgGrp g1 in mg1)
			{
				mg2f = FindMsgGrp(g1.ID, mg2List);
				if (mg2f != null)
				{
					if (!CompareMsgGrp(g1, mg2f))
					{
						related = false;
					}
					mg2List.Remove(mg2f);

				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "msgGrp" + "\t" + "ID" + "\t" + g1.ID);
				}

			}
			related = mg2List.Count > 0 ? false : related;

			foreach (IMsgGrp g in mg2List)
			{
				LogDifference(MissingInModel1, "msgGrp" + "\t" + "ID" + "\t" + g.ID);
			}

			return related;
		}

		private IMsgGrp FindMsgGrp(string id, IEnumerable<IMsgGrp> mgroups)
		{
			foreach (IMsgGrp mg in mgroups)
			{
				if (mg.ID == id)
				{
					return mg;
				}
			}
			return null;
		}

		private bool CompareMsgGrp(IMsgGrp mg1, IMsgGrp mg2)
		{
			bool related = true;

			if (mg1.Name != mg2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "msgGrp" + "\t" + "ID" + "\t" + mg1.ID + "\t" + "name" + "\t" + mg1.Name + "\t" + mg2.Name);

			}

			if (mg1.Description != mg2.Description)
			{
				related = false;
				LogDifference(ExistingButDifferent, "msgGrp" + "\t" + "ID" + "\t" + mg1.ID + "\t" + "description" + "\t" + mg1.Description + "\t" + mg2.Description);

			}

			if (!CompareMsgInfos(mg1.MsgInfos, mg2.MsgInfos, mg1.ID))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Model-1 infos are keyed by their message texts joined with a bar, so texts A and B give
		/// A|B, with trailing bars trimmed. Each model-2 info looks under its key for a model-1
		/// info with the same type and module, a timestamp on both sides or on neither, and the
		/// same level or none; the first whose message sets match in a silent probe is consumed.
		/// </summary>
		private bool CompareMsgInfos(IEnumerable<IMsgInfo> mi1, IEnumerable<IMsgInfo> mi2, string msgGrpID)
		{
			bool related = true;

			if (mi1 == null && mi2 == null)
			{
				return related;
			}

			Dictionary<string, List<IMsgInfo>> msgTxt1Dict = new Dictionary<string, List<IMsgInfo>>();
			StringBuilder builder;
			foreach (IMsgInfo i1 in mi1)
			{
				builder = new StringBuilder();
				foreach (IMsgTxt t in i1.MsgTxts)
				{
					builder.Append(t.Content);
					builder.Append("|");
				}
				string msgTag = builder.ToString();
				msgTag = msgTag.TrimEnd('|');
				List<IMsgInfo> info = null;
				if (!msgTxt1Dict.TryGetValue(msgTag, out info))
				{
					info = new List<IMsgInfo>();
					msgTxt1Dict.Add(msgTag, info);
				}
				info.Add(i1);
			}

			IMsgInfo iFound;
			IMsgInfo ifp;

			HashSet<IMsgInfo> iMissing = new HashSet<IMsgInfo>();
			foreach (IMsgInfo i2 in mi2)
			{
				iFound = null;
				ifp = null;

				builder = new StringBuilder();
				foreach (IMsgTxt t in i2.MsgTxts)
				{
					builder.Append(t.Content);
					builder.Append("|");
				}
				string msgTag = builder.ToString();
				msgTag = msgTag.TrimEnd('|');
				List<IMsgInfo> infos = null;
				if (msgTxt1Dict.TryGetValue(msgTag, out infos))
				{
					foreach (IMsgInfo info in infos)
					{
						// Only the presence of timestamps is compared here, not their values.
						if (info.Type == i2.Type && info.Module == i2.Module &&
							((info.TimeStamp == null && i2.TimeStamp == null) || (info.TimeStamp.HasValue && i2.TimeStamp.HasValue)))
						{
							// level may be null
							if (info.RefLevel == null && i2.RefLevel == null ||
								(info.RefLevel != null && i2.RefLevel != null && info.RefLevel.ID == i2.RefLevel.ID))
							{
								// ifp keeps the last candidate that passed the attribute checks,
								// for logging when none of them matched on message sets.
								ifp = info;
								if (CompareMsgSets(info.MsgSets, i2.MsgSets, msgGrpID, false))
								{
									iFound = info;
									break;
								}

							}
						}
					}
				}

				// With a near candidate, its message sets are compared again with logging, and it
				// goes into iMissing so it is not also reported as missing in model 2; with no
				// candidate the model-2 info is reported as missing in model 1.
				if (iFound == null)
				{
					related = false;
					if (ifp != null)
					{
						if (!iMissing.Contains(ifp))
						{
							iMissing.Add(ifp);
						}
						CompareMsgSets(ifp.MsgSets, i2.MsgSets, msgGrpID, true);
					}
					else
					{
						string iDescription = GetMsgInfoDescription(i2);

						LogDifference(MissingInModel1, "msgGrp" + "\t" + "ID" + "\t" + msgGrpID + "\t" + "msgInfo" + "\t" + iDescription + "\t" + "msgTxt" + "\t" + msgTag);
					}
				}
				else
				{
					// A consumed info leaves its bucket and an empty bucket leaves the dictionary,
					// so at the end only unpaired model-1 infos remain.
					infos.Remove(iFound);
					if (infos.Count == 0)
					{
						msgTxt1Dict.Remove(msgTag);
					}

					iMissing.Remove(iFound);
				}

			}
			// Leftover model-1 infos make the result false, and those already explained through a
			// near candidate are not logged again.
			related = msgTxt1Dict.Count > 0 ? false : related;

			foreach (KeyValuePair<string, List<IMsgInfo>> kvp in msgTxt1Dict)
			{
				foreach (IMsgInfo i1l in kvp.Value)
				{
					if (!iMissing.Contains(i1l))
					{
						string i1Description = GetMsgInfoDescription(i1l);
						LogDifference(MissingInModel2, "msgGrp" + "\t" + "ID" + "\t" + msgGrpID + "\t" + "msgInfo" + "\t" + i1Description + "\t" + "msgTxt" + "\t" + kvp.Key);
					}
				}
			}

			return related;
		}

		/// <summary>
		/// Timestamp and level ID are written as empty attributes when absent.
		/// </summary>
		private string GetMsgInfoDescription(IMsgInfo m)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("type=\"");
			builder.Append(m.Type);
			builder.Append("\" module=\"");
			builder.Append(m.Module);
			builder.Append("\" timeStamp=\"");
			if (m.TimeStamp != null)
			{
				builder.Append(m.TimeStamp);
			}
			builder.Append("\" levelRefID=\"");
			if (m.RefLevel != null)
			{
				builder.Append(m.RefLevel.ID);
			}
			builder.Append("\"");
			return builder.ToString();
		}

		/// <summary>
		/// Returns the first info with the same module, the same level or none on both, and the
		/// same timestamp value and type.
		/// </summary>
		private IMsgInfo FindMsgInfo(IMsgInfo m2, IEnumerable<IMsgInfo> minfos)
		{
			foreach (IMsgInfo m1 in minfos)
			{
				if ((m1.Module == m2.Module))
				{
					if ((m1.RefLevel == null && m2.RefLevel == null) ||
						(m1.RefLevel != null && m2.RefLevel != null && m1.RefLevel.ID == m2.RefLevel.ID))
					{

						if (m1.TimeStamp == m2.TimeStamp && m1.Type == m2.Type)
						{
							return m1;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Compares module, level, timestamp and type into one row holding both descriptions, then
		/// the message texts and the message sets with logging.
		/// </summary>
		private bool CompareMsgInfo(IMsgInfo mi1, IMsgInfo mi2, string msgGrpID)
		{
			bool related = true;

			if (mi1.Module != mi2.Module)
			{
				// this condition cannot be met as an info is matched by its module
				related = false;
			}

			if (mi1.RefLevel != null || mi2.RefLevel != null)
			{
				if (mi1.RefLevel == null && mi2.RefLevel != null)
				{
					related = false;
				}

				if (mi1.RefLevel != null && mi2.RefLevel == null)
				{
					related = false;
				}

				if (mi1.RefLevel.ID != mi2.RefLevel.ID)
				{
					related = false;
				}
			}

			if (mi1.TimeStamp != mi2.TimeStamp)
			{
				related = false;
			}

			if (mi1.Type != mi2.Type)
			{
				related = false;
			}

			if (!related)
			{
				string i1 = GetMsgInfoDescription(mi1);
				string i2 = GetMsgInfoDescription(mi2);
				LogDifference(ExistingButDifferent, "msgGrp" + "\t" + "ID" + msgGrpID + "\t" + "msgInfo" + "\t" + i1 + "\t" + i2);
			}

			if (!CompareMsgTxts(mi1.MsgTxts, mi2.MsgTxts, msgGrpID))
			{
				related = false;
			}

			if (!CompareMsgSets(mi1.MsgSets, mi2.MsgSets, msgGrpID, true))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Texts pair by content one to one; each surplus text on either side gives a missing row.
		/// </summary>
		private bool CompareMsgTxts(IEnumerable<IMsgTxt> mt1, IEnumerable<IMsgTxt> mt2, string msgGrpID)
		{
			bool related = true;

			if (mt1 == null && mt2 == null)
			{
				return related;
			}

			List<IMsgTxt> mt2list = mt2.ToList();
			IMsgTxt t2;
			foreach (IMsgTxt m1 in mt1)
			{
				t2 = FindMsgTxt(m1, mt2list);
				if (t2 != null)
				{
					mt2list.Remove(t2);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "msgGrp" + "\t" + "ID" + msgGrpID + "\t" + "msgTxt" + "\t" + m1.Content);
				}
			}

			related = mt2list.Count > 0 ? false : related;

			foreach (IMsgTxt m in mt2list)
			{
				LogDifference(MissingInModel1, "msgGrp" + "\t" + "ID" + msgGrpID + "\t" + "msgTxt" + "\t" + m.Content);
			}

			return related;
		}

		private IMsgTxt FindMsgTxt(IMsgTxt m2, IEnumerable<IMsgTxt> mtexts)
		{
			foreach (IMsgTxt m1 in mtexts)
			{
				if (m1.Content == m2.Content)
				{
					return m1;
				}
			}
			return null;
		}

		/// <summary>
		/// With logError false this is a silent probe; with logError true, model-1 sets without a
		/// partner and leftover model-2 sets are logged. Pairing goes through FindMsgSet, so in
		/// probe mode the referenced sets must agree in attributes and elements, and in logging
		/// mode in attributes only.
		/// </summary>
		private bool CompareMsgSets(IEnumerable<IMsgSet> ms1, IEnumerable<IMsgSet> ms2, string msgGrpID, bool logError)
		{
			bool related = true;

			if (ms1 == null && ms2 == null)
			{
				return related;
			}

			HashSet<IMsgSet> deviationSet = new HashSet<IMsgSet>();

			// messages set reference is optional
			List<IMsgSet> ms2List = ms2.ToList();
			IMsgSet deviation;
			IMsgSet ms2f;
			foreach (IMsgSet s1 in ms1)
			{
				deviation = null;
				ms2f = FindMsgSet(s1, ms2List, logError, out deviation);
				if (ms2f != null)
				{
					ms2List.Remove(ms2f);
					// A set used as a partner is no longer held back as a deviation.
					deviationSet.Remove(ms2f);
				}
				else
				{
					related = false;
					if (logError)
					{
						if (deviation != null)
						{
							if (!deviationSet.Contains(deviation))
							{
								deviationSet.Add(deviation);
							}

							LogDifference(ExistingButDifferent, "msgGrp" + "\t" + "ID" + "\t" + msgGrpID +
													 "\t" + "msgSet ID" + "\t" + s1.RefSet.ID + "\t" + deviation.RefSet.ID);
						}
						else
						{
							LogDifference(MissingInModel2, "msgGrp" + "\t" + "ID" + "\t" + msgGrpID +
													 "\t" + "msgSet ID" + "\t" + s1.RefSet.ID + "\t" + "msgSet name" + "\t" + s1.RefSet.Name);
						}
					}
				}

			}
			// Any model-2 set left unpaired makes the result false, in probe mode as well.
			related = ms2List.Count > 0 ? false : related;

			if (logError)
			{
				foreach (IMsgSet s2 in ms2List)
				{
					if (!deviationSet.Contains(s2))
					{
						LogDifference(MissingInModel1, "msgGrp" + "\t" + "ID" + "\t" + msgGrpID +
													 "\t" + "msgSet ID" + "\t" + s2.RefSet.ID + "\t" + "msgSet name" + "\t" + s2.RefSet.Name);
					}
				}
			}
			return related;
		}

		/// <summary>
		/// Entries with no referenced set on either side pair at once, and entries where only one
		/// side has a reference never pair; otherwise the referenced sets go through CompareSet
		/// without logging.
		/// </summary>
		private IMsgSet FindMsgSet(IMsgSet m2, IEnumerable<IMsgSet> msets, bool logError, out IMsgSet found)
		{
			found = null;
			foreach (IMsgSet m1 in msets)
			{
				if (m1.RefSet != null || m2.RefSet != null)
				{
					if (m1.RefSet == null && m2.RefSet != null)
					{
						continue;
					}

					if (m1.RefSet != null && m2.RefSet == null)
					{
						continue;
					}

					bool isEqual = false;
					// When errors are not logged, the element lists are compared as well. When
					// they are logged, the elements are skipped; in that mode isEqual reflects
					// only the set attributes, which CompareSet checks before its elements. Each
					// candidate is only probed, so CompareSet logs nothing here.
					if (!CompareSet(m1.RefSet, m2.RefSet, false, !logError, out isEqual))
					{
						continue;
					}
					else
					{
						// we saw a deviation but the elements could be the same
						found = m1;
						if (!isEqual)
						{
							continue;
						}
					}
				}
				return m1;
			}
			return null;
		}

		#endregion LoggingSection

		#region SetSection




		/// <summary>
		/// Same null handling as the other sections, then one of two pairing modes chosen by
		/// CompareSetsOnlyByContent; both report unpaired sets by ID.
		/// </summary>
		private bool CompareSetSection(ICpiSetSection section1, ICpiSetSection section2)
		{
			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "setSection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "setSection");
				return related;
			}

			if (CompareSetsOnlyByContent)
			{
				// Content mode: each model-1 set takes the first model-2 set equal in name,
				// content type, rule and elements, ignoring IDs; changes inside a set are not
				// logged, so a changed set appears as missing in each model.
				List<ISet> s2List = section2.SetList.ToList();
				ISet s2f;
				foreach (ISet s1 in section1.SetList)
				{
					s2f = FindSet(s1, s2List);
					if (s2f != null)
					{
						s2List.Remove(s2f);
						continue;
					}
					else
					{
						related = false;
						LogDifference(MissingInModel2, "set" + "\t" + "ID" + "\t" + s1.ID);
					}
				}

				related = s2List.Count > 0 ? false : related;

				foreach (ISet s in s2List)
				{
					LogDifference(MissingInModel1, "set" + "\t" + "ID" + "\t" + s.ID);
				}
			}
			else
			{
				// ID mode: sets pair by ID, and CompareSet logs their attribute and element
				// differences.
				List<ISet> s2List = section2.SetList.ToList();
				ISet s2f;
				bool isEqual;
				foreach (ISet s1 in section1.SetList)
				{
					s2f = FindSet(s1.ID, s2List);
					if (s2f != null)
					{
						CompareSet(s1, s2f, true, true, out isEqual);
						// isEqual decides, not the return value, because isEqual also reflects the
						// element comparison.
						if (!isEqual)
						{
							related = false;
						}
						s2List.Remove(s2f);
						continue;
					}
					else
					{
						related = false;
						LogDifference(MissingInModel2, "set" + "\t" + "ID" + "\t" + s1.ID);
					}
				}

				related = s2List.Count > 0 ? false : related;

				foreach (ISet s in s2List)
				{
					LogDifference(MissingInModel1, "set" + "\t" + "ID" + "\t" + s.ID);
				}
			}

			return related;
		}

		private ISet FindSet(string id, IEnumerable<ISet> sets)
		{
			foreach (ISet s in sets)
			{
				if (s.ID == id)
				{
					return s;
				}
			}
			return null;
		}

		/// <summary>
		/// Silent search for the first set equal in attributes and elements.
		/// </summary>
		private ISet FindSet(ISet set, IEnumerable<ISet> sets)
		{
			foreach (ISet s in sets)
			{
				bool isEqual = false;
				if (CompareSet(set, s, false, true, out isEqual))
				{
					if (isEqual)
					{
						return s;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns whether the attributes agree: name, content type, and the rule when both are
		/// smart sets. isEqual starts from that value and also turns false when elements are
		/// compared and differ; equal names and types with elements a,b against a return true with
		/// isEqual false.
		/// </summary>
		private bool CompareSet(ISet s1, ISet s2, bool logError, bool compareSetElements, out bool isEqual)
		{
			isEqual = true;

			if (s1.Name != s2.Name)
			{
				isEqual = false;
				if (logError)
				{
					LogDifference(ExistingButDifferent, "set" + "\t" + "ID" + "\t" + s1.ID + "\t" + "name" + "\t" + s1.Name + "\t" + s2.Name);
				}
			}

			if (s1.ContentType != s2.ContentType)
			{
				isEqual = false;
				if (logError)
				{
					LogDifference(ExistingButDifferent, "set" + "\t" + "ID" + "\t" + s1.ID + "\t" + "ctype" + "\t" + s1.ContentType + "\t" + s2.ContentType);
				}
			}

			ISmartSet ss1 = s1 as ISmartSet;
			ISmartSet ss2 = s2 as ISmartSet;

			if (ss1 != null && ss2 != null)
			{
				if (ss1.Rule != ss2.Rule)
				{
					isEqual = false;
					if (logError)
					{
						LogDifference(ExistingButDifferent, "set" + "\t" + "ID" + "\t" + s1.ID + "\t" + "rule" + "\t" + ss1.Rule + "\t" + ss2.Rule);
					}
				}
			}
			else if (ss1 != ss2 && s1.ContentType == s2.ContentType)
			{
				// Exactly one of the two is a smart set while the content types agree; a content
				// type difference was already recorded above.
				isEqual = false;
				if (logError)
				{
					LogDifference(ExistingButDifferent, "set" + "\t" + "ID" + "\t" + s1.ID + "\t" + "Wrong set type!!");
				}
			}

			bool related = isEqual;
			if (related)
			{
				// Elements are compared only when the attributes agree, so a set with a changed
				// name gets no element rows.
				if (compareSetElements && !CompareSetElements(s1.ElementIDs, s2.ElementIDs, s1.ID, logError))
				{
					isEqual = false;
				}
			}

			return related;
		}

		/// <summary>
		/// Multiset comparison: each model-1 ID removes one equal ID from the working copy, so a,a
		/// against a reports the second a as missing in model 2, and a against a,a reports the
		/// extra a as missing in model 1.
		/// </summary>
		private bool CompareSetElements(IEnumerable<string> eList1, IEnumerable<string> eList2, string setID, bool logError)
		{
			bool related = true;

			List<string> eList2l = eList2.ToList();
			string e2f;
			foreach (string e1 in eList1)
			{
				e2f = FindSetElement(e1, eList2l);
				if (e2f != null)
				{
					eList2l.Remove(e2f);
				}
				else
				{
					related = false;
					if (logError)
					{
						LogDifference(MissingInModel2, "set" + "\t" + "ID" + "\t" + setID + "\t" + "element ID" + "\t" + e1);
					}
				}
			}

			related = eList2l.Count > 0 ? false : related;

			if (logError)
			{
				foreach (string e in eList2l)
				{
					LogDifference(MissingInModel1, "set" + "\t" + "ID" + "\t" + setID + "\t" + "element ID" + "\t" + e);
				}
			}

			return related;
		}

		/// <summary>
		/// Returns id itself when the list contains it, else null.
		/// </summary>
		private string FindSetElement(string id, IEnumerable<string> elements)
		{
			if (elements.Contains(id))
			{
				return id;
			}
			return null;
		}

		#endregion SetSection

		#region FitSection

		/// <summary>
		/// After the null handling, an item missing on either side ends the comparison with one
		/// row. Otherwise the items are compared even when their IDs differ, followed by the
		/// quantities, the quantity instances and the fit section's own property and set sections.
		/// </summary>
		private bool CompareFitSection(ICpiFitSection section1, ICpiFitSection section2)
		{
			if (!section1.IsEmpty() || !section2.IsEmpty())
			{
				_comparedSections.Add("fitSection");
			}

			bool related = true;

			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "fitSection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "fitSection");
				return related;
			}

			if (section1.Item == null && section2.Item == null)
			{
				return related;
			}

			if (section1.Item == null && section2.Item != null)
			{
				related = false;
				LogDifference(MissingInModel1, "fitSection" + "\t" + "item ID" + "\t" + section2.Item.ID);
				return related;
			}

			if (section1.Item != null && section2.Item == null)
			{
				related = false;
				LogDifference(MissingInModel2, "fitSection" + "\t" + "item ID" + "\t" + section1.Item.ID);
				return related;
			}

			if (section1.Item.ID != section2.Item.ID)
			{
				related = false;

				LogDifference(ExistingButDifferent, "fitSection" + "\t" + "item ID" + "\t" + section1.Item.ID + "\t" + section2.Item.ID);

			}

			if (!CompareItem(section1.Item, section2.Item))
			{
				related = false;
			}

			if (!CompareQto(section1.Qto, section2.Qto))
			{
				related = false;
			}

			if (!CompareQtoInstance(section1.QtoInstances, section2.QtoInstances))
			{
				related = false;
			}

			if (!ComparePropertySection(section1.PropertySection, section2.PropertySection))
			{
				related = false;
			}

			if (!CompareSetSection(section1.SetSection, section2.SetSection))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Compares name, description, key and match key, then recurses through the child items,
		/// pairing children by ID at each level.
		/// </summary>
		private bool CompareItem(IItem item1, IItem item2)
		{
			bool related = true;

			if (item1.Name != item2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "Item" + "\t" + "ID" + "\t" + item1.ID + "\t" + "name" + "\t" + item1.Name + "\t" + item2.Name);

			}

			if (item1.Desc != item2.Desc)
			{
				related = false;
				LogDifference(ExistingButDifferent, "Item" + "\t" + "ID" + "\t" + item1.ID + "\t" + "desc" + "\t" + item1.Desc + "\t" + item2.Desc);

			}

			if (item1.Key != item2.Key)
			{
				related = false;
				LogDifference(ExistingButDifferent, "Item" + "\t" + "ID" + "\t" + item1.ID + "\t" + "key" + "\t" + item1.Key + "\t" + item2.Key);

			}

			if (item1.MatchKey != item2.MatchKey)
			{
				related = false;
				LogDifference(ExistingButDifferent, "Item" + "\t" + "ID" + "\t" + item1.ID + "\t" + "matchKey" + "\t" + item1.MatchKey + "\t" + item2.MatchKey);

			}

			if (!CompareItemList(item1.ItemList, item2.ItemList))
			{
				related = false;
			}

			return related;
		}

		private bool CompareItemList(IEnumerable<IItem> iList1, IEnumerable<IItem> iList2)
		{
			bool related = true;
			List<IItem> i2 = iList2.ToList();
			IItem i2f;
			foreach (IItem i1 in iList1)
			{
				i2f = FindItem(i1.ID, i2);
				if (i2f != null)
				{
					if (!CompareItem(i1, i2f))
					{
						related = false;
					}
					i2.Remove(i2f);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "Item" + "\t" + "ID" + "\t" + i1.ID);

				}
			}
			related = i2.Count > 0 ? false : related;

			foreach (IItem i in i2)
			{
				LogDifference(MissingInModel1, "Item" + "\t" + "ID" + "\t" + i.ID);
			}

			return related;
		}

		private IItem FindItem(string id, IEnumerable<IItem> items)
		{
			foreach (IItem i in items)
			{
				if (i.ID == id)
				{
					return i;
				}
			}
			return null;
		}

		/// <summary>
		/// Item data pair by ItemID, first match.
		/// </summary>
		private bool CompareQto(IEnumerable<IItemData> qto1, IEnumerable<IItemData> qto2)
		{
			bool related = true;

			List<IItemData> id2 = qto2.ToList();
			IItemData id2f;
			foreach (IItemData id1 in qto1)
			{
				id2f = FindItemData(id1.ItemID, id2);
				if (id2f != null)
				{
					if (!CompareItemData(id1, id2f))
					{
						related = false;
					}
					id2.Remove(id2f);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "itemData" + "\t" + "refID" + "\t" + id1.ItemID);

				}
			}

			related = id2.Count > 0 ? false : related;

			foreach (IItemData id2l in id2)
			{
				LogDifference(MissingInModel1, "itemData" + "\t" + "refID" + "\t" + id2l.ItemID);
			}

			return related;
		}

		private IItemData FindItemData(string itemId, IEnumerable<IItemData> idList)
		{
			foreach (IItemData id in idList)
			{
				if (id.ItemID == itemId)
				{
					return id;
				}
			}
			return null;
		}

		private bool CompareItemData(IItemData id1, IItemData id2)
		{
			bool related = true;

			if (id1.Desc != id2.Desc)
			{
				related = false;
				LogDifference(ExistingButDifferent, "itemData" + "\t" + "refID" + "\t" + id1.ItemID + "\t" + "desc" + "\t" + id1.Desc + "\t" + id2.Desc);
			}

			if (!CompareFormulaList(id1.FormulaList, id2.FormulaList, id1.ItemID))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// FindFormula requires Orig, Qto, Var and Text to be equal, so a formula changed in any of
		/// these fields appears as missing in both models rather than as a differing formula.
		/// </summary>
		private bool CompareFormulaList(IEnumerable<IFormula> fList1, IEnumerable<IFormula> fList2, string idRefID)
		{
			bool related = true;
			List<IFormula> f2 = fList2.ToList();
			IFormula f2f;
			string f1String;
			foreach (IFormula f1 in fList1)
			{
				f2f = FindFormula(f1, f2);
				if (f2f != null)
				{
					if (!CompareFormula(f1, f2f, idRefID))
					{
						related = false;
					}
					f2.Remove(f2f);
				}
				else
				{
					related = false;
					f1String = GetFormulaDescription(f1);
					LogDifference(MissingInModel2, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "formula" + "\t" + f1String);
				}
			}
			related = f2.Count > 0 ? false : related;

			string f2String;
			foreach (IFormula f2l in f2)
			{
				f2String = GetFormulaDescription(f2l);
				LogDifference(MissingInModel1, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "formula" + "\t" + f2String);
			}

			return related;
		}

		private string GetFormulaDescription(IFormula f)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("qto=\"");
			builder.Append(f.Qto);
			builder.Append("\" orig=\"");
			builder.Append(f.Orig);
			builder.Append("\" text=\"");
			builder.Append(f.Text);
			builder.Append("\" var=\"");
			builder.Append(f.Var);
			builder.Append("\"");
			return builder.ToString();
		}

		/// <summary>
		/// Pairs on all four fields, first match.
		/// </summary>
		private IFormula FindFormula(IFormula f1, IEnumerable<IFormula> formulaList)
		{
			foreach (IFormula f in formulaList)
			{
				if (f1.Orig == f.Orig && f1.Qto == f.Qto && f1.Var == f.Var && f1.Text == f.Text)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// Logs one row with both descriptions when a field differs, then compares the result
		/// lists.
		/// </summary>
		private bool CompareFormula(IFormula f1, IFormula f2, string idRefID)
		{
			bool related = true;
			if (f1.Qto != f2.Qto)
			{
				related = false;
			}

			if (f1.Orig != f2.Orig)
			{
				related = false;
			}

			if (f1.Text != f2.Text)
			{
				related = false;
			}

			if (f1.Var != f2.Var)
			{
				related = false;
			}

			if (!related)
			{
				string f1String = GetFormulaDescription(f1);
				string f2String = GetFormulaDescription(f2);
				LogDifference(ExistingButDifferent, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "formula" + "\t" + f1String + "\t" + f2String);
			}

			if (!CompareResultList(f1.ResultList, f2.ResultList, idRefID))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Results pair by object ID, first match.
		/// </summary>
		private bool CompareResultList(IEnumerable<IResult> rList1, IEnumerable<IResult> rList2, string idRefID)
		{
			bool related = true;

			List<IResult> r2List = rList2.ToList();
			IResult r2;
			foreach (IResult r1 in rList1)
			{
				r2 = FindResult(r1.ObjID, r2List);
				if (r2 != null)
				{
					if (!CompareResult(r1, r2, idRefID))
					{
						related = false;
					}
					r2List.Remove(r2);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "result refID" + "\t" + r1.ObjID);
				}
			}
			related = r2List.Count > 0 ? false : related;

			foreach (IResult r in r2List)
			{
				LogDifference(MissingInModel1, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "result refID" + "\t" + r.ObjID);
			}

			return related;
		}

		private IResult FindResult(string objId, IEnumerable<IResult> resultList)
		{
			foreach (IResult r in resultList)
			{
				if (r.ObjID == objId)
				{
					return r;
				}
			}
			return null;

		}

		/// <summary>
		/// Compares object ID, name, quality, data type and value; one row holds both descriptions.
		/// </summary>
		private bool CompareResult(IResult r1, IResult r2, string idRefID)
		{
			bool related = true;

			if (r1.ObjID != r2.ObjID)
			{
				related = false;
			}

			if (r1.Name != r2.Name)
			{
				related = false;
			}

			if (r1.Quality != r2.Quality)
			{
				related = false;
			}

			if (r1.DataType != r2.DataType)
			{
				related = false;
			}

			if (r1.Value != r2.Value)
			{
				related = false;
			}

			if (!related)
			{
				string r1String = GetResultDescription(r1);
				string r2String = GetResultDescription(r2);
				LogDifference(ExistingButDifferent, "itemData" + "\t" + "refID" + "\t" + idRefID + "\t" + "result" + "\t" + r1String + "\t" + r2String);
			}

			return related;
		}

		/// <summary>
		/// Value and quality attributes are written only when non-null, and the name follows an
		/// unquoted VALUE= marker.
		/// </summary>
		private string GetResultDescription(IResult r)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("refID=\"");
			builder.Append(r.ObjID);
			builder.Append("\" datatype=\"");
			builder.Append(r.DataType);
			if (r.Value != null)
			{
				builder.Append("\" value=\"");
				builder.Append(r.Value);
			}
			if (r.Quality != null)
			{
				builder.Append("\" quality=\"");
				builder.Append(r.Quality);
			}
			builder.Append("\" VALUE=");
			builder.Append(r.Name);
			return builder.ToString();
		}

		/// <summary>
		/// Quantity instances pair by ID; the overload below compares the fields of each pair.
		/// </summary>
		private bool CompareQtoInstance(IEnumerable<IQtoInstance> qiList1, IEnumerable<IQtoInstance> qiList2)
		{
			bool related = true;
			List<IQtoInstance> qi2List = qiList2.ToList();
			IQtoInstance qi2;
			foreach (IQtoInstance qi1 in qiList1)
			{
				qi2 = FindQtoInstance(qi1.ID, qi2List);
				if (qi2 != null)
				{
					if (!CompareQtoInstance(qi1, qi2))
					{
						related = false;
					}
					qi2List.Remove(qi2);
				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "qtoInstance" + "\t" + "ID" + "\t" + qi1.ID);
				}
			}
			related = qi2List.Count > 0 ? false : related;

			foreach (IQtoInstance qi in qi2List)
			{
				LogDifference(MissingInModel1, "qtoInstance" + "\t" + "ID" + "\t" + qi.ID);
			}

			return related;
		}

		private IQtoInstance FindQtoInstance(string id, IEnumerable<IQtoInstance> qiList)
		{
			foreach (IQtoInstance qi in qiList)
			{
				if (qi.ID == id)
				{
					return qi;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares object ID, name, item ID, position ID, unit and value, with one row holding
		/// both descriptions.
		/// </summary>
		private bool CompareQtoInstance(IQtoInstance qi1, IQtoInstance qi2)
		{
			bool related = true;

			if (qi1.ObjID != qi2.ObjID)
			{
				related = false;
			}

			if (qi1.Name != qi2.Name)
			{
				related = false;
			}

			if (qi1.ItemID != qi2.ItemID)
			{
				related = false;
			}

			if (qi1.PosID != qi2.PosID)
			{
				related = false;
			}

			if (qi1.Unit != qi2.Unit)
			{
				related = false;
			}

			if (qi1.Value != qi2.Value)
			{
				related = false;
			}

			if (!related)
			{
				string qi1String = GetQtoInstanceDescription(qi1);
				string qi2String = GetQtoInstanceDescription(qi2);
				LogDifference(ExistingButDifferent, "qtoInstance" + "\t" + "ID" + "\t" + qi1.ID + "\t" + "qtoInstance" + "\t" + qi1String + "\t" + qi2String);
			}

			return related;
		}

		private string GetQtoInstanceDescription(IQtoInstance qi)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("itemID=\"");
			builder.Append(qi.ItemID);
			builder.Append("\" objID=\"");
			builder.Append(qi.ObjID);
			builder.Append("\" posID=\"");
			builder.Append(qi.PosID);
			builder.Append("\" unit=\"");
			builder.Append(qi.Unit);
			if (qi.Value != null)
			{
				builder.Append("\" value=\"");
				builder.Append(qi.Value);
			}
			builder.Append("\" VALUE=");
			builder.Append(qi.Name);
			return builder.ToString();
		}

		#endregion FitSection

		#region TopologySection

		/// <summary>
		/// Compares UnitHRef, then the contact lists, then the intersection lists, then logs the
		/// contacts still unresolved, then the hRefs and hRefRels. The contact lists must run
		/// before the intersection lists, because they fill the missing-contact maps that paired
		/// intersections then clear.
		/// </summary>
		private bool CompareTopologySection(ICpiTopologySection section1, ICpiTopologySection section2)
		{
			if (!section1.IsEmpty() || !section2.IsEmpty())
			{
				_comparedSections.Add("topologySection");
			}

			bool related = true;

			// topology section
			if (section1 == null && section2 == null)
			{
				return related;
			}

			if (section1 == null && section2 != null)
			{
				related = false;
				LogDifference(MissingInModel1, "topologySection");
				return related;
			}

			if (section1 != null && section2 == null)
			{
				related = false;
				LogDifference(MissingInModel2, "topologySection");
				return related;
			}

			if (section1.UnitHRef != section2.UnitHRef)
			{
				related = false;
				LogDifference(ExistingButDifferent, "hRefs" + "\t" + "unit" + "\t" + section1.UnitHRef + "\t" + section2.UnitHRef);

			}

			// Fresh maps for this call; they are set to null again once their rows are written.
			_missingContacts1 = new Dictionary<string, Dictionary<string, IContact>>();
			_missingContacts2 = new Dictionary<string, Dictionary<string, IContact>>();

			// The result covers the contact lists that have no partner; the contacts count toward the
			// outcome only through whatever is left in the missing collections after the
			// intersections are compared.
			if (!CompareContactLists(section1.ListOfContactLists, section2.ListOfContactLists))
			{
				related = false;
			}
			if (!CompareIntersectionLists(section1.ListOfIntersectionLists, section2.ListOfIntersectionLists))
			{
				related = false;
			}

			if (related)
			{
				// Contacts still unresolved after the intersections make the result false.
				if (_missingContacts1.Count != 0 || _missingContacts2.Count != 0)
				{
					related = false;
				}
			}

			string c1String;
			// Each unresolved contact gives one row with its L and R IDs, filed under the model
			// that lacks it.
			foreach (Dictionary<string, IContact> d1 in _missingContacts1.Values)
			{
				foreach (IContact c1 in d1.Values)
				{
					c1String = GetContactDescription(c1);
					LogDifference(MissingInModel2, "contact" + "\t" + c1String);
				}
			}
			_missingContacts1 = null;

			string c2String;
			foreach (Dictionary<string, IContact> d2 in _missingContacts2.Values)
			{
				foreach (IContact c2 in d2.Values)
				{
					c2String = GetContactDescription(c2);
					LogDifference(MissingInModel1, "contact" + "\t" + c2String);
				}
			}
			_missingContacts2 = null;


			if (!CompareHRefList(section1.HRefList, section2.HRefList))
			{
				related = false;
			}

			if (!CompareHRefRelList(section1.HRefRelList, section2.HRefRelList))
			{
				related = false;
			}

			return related;
		}

		/// <summary>
		/// Totals come from each list's ContactsCount. Lists pair on equal Eps, Sym and Unit, first
		/// match, with Eps compared exactly.
		/// </summary>
		private bool CompareContactLists(IEnumerable<IContactList> cList1, IEnumerable<IContactList> cList2)
		{
			foreach (IContactList cl in cList1)
			{
				_contactTotal1 += cl.ContactsCount;
			}

			foreach (IContactList cl in cList2)
			{
				_contactTotal2 += cl.ContactsCount;
			}

			bool related = true;

			List<IContactList> c2List = cList2.ToList();
			IContactList c2;
			string c1String;
			string c2String;
			foreach (IContactList c1 in cList1)
			{
				c2 = FindContactList(c1, c2List);
				if (c2 != null)
				{
					// The contacts count through the missing collections, which the intersections
					// may still clear, so only unpaired lists decide the result here.
					CompareContactList(c1, c2);
					c2List.Remove(c2);

				}
				else
				{
					related = false;
					c1String = GetContactListDescription(c1);
					LogDifference(MissingInModel2, "contact list" + "\t" + c1String);
				}
			}
			related = c2List.Count > 0 ? false : related;

			foreach (IContactList c in c2List)
			{
				c2String = GetContactListDescription(c);
				LogDifference(MissingInModel1, "contact list" + "\t" + c2String);
			}

			return related;
		}

		private IContactList FindContactList(IContactList c1, IEnumerable<IContactList> cLists2)
		{
			foreach (IContactList c2 in cLists2)
			{
				if (c1.Eps == c2.Eps && c1.Sym == c2.Sym && c1.Unit == c2.Unit)
				{
					return c2;
				}
			}
			return null;
		}

		/// <summary>
		/// Contacts pair through FindContact under the model-1 list's Sym flag, and unpaired ones
		/// from either side go into the missing-contact maps instead of being logged.
		/// Dictionary.Add throws if the same left and right IDs are recorded twice during one
		/// topology comparison.
		/// </summary>
		private bool CompareContactList(IContactList cl1, IContactList cl2)
		{
			bool related = true;

			List<IContact> c2List = cl2.Contacts.ToList();
			IContact c2f;
			Dictionary<string, IContact> data;
			foreach (IContact c1 in cl1.Contacts)
			{
				c2f = FindContact(c1, c2List, cl1.Sym);
				if (c2f != null)
				{
					c2List.Remove(c2f);
				}
				else
				{
					related = false;
					if (!_missingContacts1.TryGetValue(c1.IDLeft, out data))
					{
						data = new Dictionary<string, IContact>();
						_missingContacts1.Add(c1.IDLeft, data);
					}
					data.Add(c1.IDRight, c1);
				}
			}
			related = c2List.Count > 0 ? false : related;

			Dictionary<string, IContact> data2;
			foreach (IContact c2 in c2List)
			{
				if (!_missingContacts2.TryGetValue(c2.IDLeft, out data2))
				{
					data2 = new Dictionary<string, IContact>();
					_missingContacts2.Add(c2.IDLeft, data2);
				}
				data2.Add(c2.IDRight, c2);
			}

			return related;
		}

		private string GetContactListDescription(IContactList c)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("eps=\"");
			builder.Append(CpiXmlConvert.ToString(c.Eps));
			builder.Append("\" unit=\"");
			builder.Append(c.Unit);
			builder.Append("\" sym=\"");
			builder.Append(c.Sym);
			builder.Append("\"");
			return builder.ToString();
		}

		private string GetContactDescription(IContact c)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("L=\"");
			builder.Append(c.IDLeft);
			builder.Append("\" R=\"");
			builder.Append(c.IDRight);
			builder.Append("\"");
			return builder.ToString();
		}

		/// <summary>
		/// With sym the pair is unordered, so (a,b) matches (b,a); without it, left must equal left
		/// and right must equal right.
		/// </summary>
		private IContact FindContact(IContact c1, IEnumerable<IContact> cList2, bool sym)
		{
			foreach (IContact c2 in cList2)
			{
				if (sym)
				{
					if (c1.IDLeft == c2.IDLeft || c1.IDLeft == c2.IDRight)
					{
						if ((c1.IDRight == c2.IDRight) || (c1.IDRight == c2.IDLeft))
						{
							return c2;

						}
					}
				}
				else
				{
					if ((c1.IDLeft == c2.IDLeft) && (c1.IDRight == c2.IDRight))
					{
						return c2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same pairing as CompareContactLists, but intersection differences are logged here
		/// directly and decide the result.
		/// </summary>
		private bool CompareIntersectionLists(IEnumerable<IIntersectionList> iList1, IEnumerable<IIntersectionList> iList2)
		{
			foreach (IIntersectionList il in iList1)
			{
				_intersectionTotal1 += il.IntersectionsCount;
			}

			foreach (IIntersectionList il in iList2)
			{
				_intersectionTotal2 += il.IntersectionsCount;
			}

			bool related = true;

			List<IIntersectionList> i2List = iList2.ToList();
			IIntersectionList i2;
			string i1String;
			string i2String;

			foreach (IIntersectionList i1 in iList1)
			{
				i2 = FindIntersectionList(i1, i2List);
				if (i2 != null)
				{
					if (!CompareIntersectionList(i1, i2))
					{
						related = false;
					}
					i2List.Remove(i2);

				}
				else
				{
					related = false;
					i1String = GetIntersectionListDescription(i1);
					LogDifference(MissingInModel2, "intersection list" + "\t" + i1String);
				}
			}
			related = i2List.Count > 0 ? false : related;

			foreach (IIntersectionList i in i2List)
			{
				i2String = GetIntersectionListDescription(i);
				LogDifference(MissingInModel1, "intersection list" + "\t" + i2String);
			}

			return related;
		}

		private IIntersectionList FindIntersectionList(IIntersectionList i1, IEnumerable<IIntersectionList> iLists2)
		{
			foreach (IIntersectionList i2 in iLists2)
			{
				if (i1.Eps == i2.Eps && i1.Sym == i2.Sym && i1.Unit == i2.Unit)
				{
					return i2;
				}
			}
			return null;
		}

		/// <summary>
		/// Each paired intersection also clears the matching unresolved contacts through
		/// RemoveMissingContacts before its partner leaves the working list.
		/// </summary>
		private bool CompareIntersectionList(IIntersectionList il1, IIntersectionList il2)
		{
			bool related = true;

			List<IIntersection> i2List = il2.Intersections.ToList();
			IIntersection i2f;
			foreach (IIntersection i1 in il1.Intersections)
			{
				i2f = FindIntersection(i1, i2List, il1.Sym);
				if (i2f != null)
				{
					RemoveMissingContacts(i1, i2f);
					i2List.Remove(i2f);
				}
				else
				{
					related = false;
					string iString = GetIntersectionDescription(i1);
					LogDifference(MissingInModel2, "isect" + "\t" + iString);
				}
			}
			related = i2List.Count > 0 ? false : related;

			string i2String;
			foreach (IIntersection i2 in i2List)
			{
				i2String = GetIntersectionDescription(i2);
				LogDifference(MissingInModel1, "isect" + "\t" + i2String);
			}

			return related;
		}

		/// <summary>
		/// Removes i1's pair, in either order, from model 1's missing contacts and i2's pair from
		/// model 2's, dropping inner maps that become empty so the count checks in
		/// CompareTopologySection see only real leftovers. Example: model 1 holds contact (a,b)
		/// without a partner and both models hold intersection (a,b), so the contact is removed and
		/// no row is written for it.
		/// </summary>
		private void RemoveMissingContacts(IIntersection i1, IIntersection i2)
		{
			Dictionary<string, IContact> data = null;
			IContact c;
			if (_missingContacts1.TryGetValue(i1.IDLeft, out data))
			{
				c = null;
				// The inner key is already IDRight, so the extra check holds for any entry found.
				if (data.TryGetValue(i1.IDRight, out c) && (c.IDRight == i1.IDRight))
				{
					data.Remove(i1.IDRight);
				}

				if (data.Count == 0)
				{
					_missingContacts1.Remove(i1.IDLeft);
				}
			}

			// Same removal with the IDs swapped, covering a contact stored as (b,a).
			if (_missingContacts1.TryGetValue(i1.IDRight, out data))
			{
				c = null;
				if (data.TryGetValue(i1.IDLeft, out c) && (c.IDRight == i1.IDLeft))
				{
					data.Remove(i1.IDLeft);
				}

				if (data.Count == 0)
				{
					_missingContacts1.Remove(i1.IDRight);
				}
			}


			data = null;
			if (_missingContacts2.TryGetValue(i2.IDLeft, out data))
			{
				IContact c2 = null;
				if (data.TryGetValue(i2.IDRight, out c2) && (c2.IDRight == i2.IDRight))
				{
					data.Remove(i2.IDRight);
				}

				if (data.Count == 0)
				{
					_missingContacts2.Remove(i2.IDLeft);
				}
			}

			if (_missingContacts2.TryGetValue(i2.IDRight, out data))
			{
				IContact c3 = null;
				if (data.TryGetValue(i2.IDLeft, out c3) && (c3.IDRight == i2.IDLeft))
				{
					data.Remove(i2.IDLeft);
				}

				if (data.Count == 0)
				{
					_missingContacts2.Remove(i2.IDRight);
				}
			}
		}

		private string GetIntersectionListDescription(IIntersectionList i)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("eps=\"");
			builder.Append(CpiXmlConvert.ToString(i.Eps));
			builder.Append("\" unit=\"");
			builder.Append(i.Unit);
			builder.Append("\" sym=\"");
			builder.Append(i.Sym);
			builder.Append("\"");
			return builder.ToString();
		}

		private string GetIntersectionDescription(IIntersection i)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("L=\"");
			builder.Append(i.IDLeft);
			builder.Append("\" R=\"");
			builder.Append(i.IDRight);
			builder.Append("\"");
			return builder.ToString();
		}

		private IIntersection FindIntersection(IIntersection i1, IEnumerable<IIntersection> iList2, bool sym)
		{
			foreach (IIntersection i2 in iList2)
			{
				if (sym)
				{
					if (i1.IDLeft == i2.IDLeft || i1.IDLeft == i2.IDRight)
					{
						if ((i1.IDRight == i2.IDRight) || (i1.IDRight == i2.IDLeft))
						{
							return i2;
						}
					}
				}
				else
				{
					if ((i1.IDLeft == i2.IDLeft) && (i1.IDRight == i2.IDRight))
					{
						return i2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Counts both lists, then pairs hRefs by ID; name and Z are compared exactly, and Z is
		/// printed through CpiXmlConvert.
		/// </summary>
		private bool CompareHRefList(IEnumerable<IHRef> hList1, IEnumerable<IHRef> hList2)
		{
			_hRefTotal1 += hList1.Count();
			_hRefTotal2 += hList2.Count();

			bool related = true;

			List<IHRef> h2 = hList2.ToList();
			IHRef h2f;
			foreach (IHRef h1 in hList1)
			{
				h2f = FindHRef(h1.ID, h2);
				if (h2f != null)
				{
					if (!CompareHRef(h1, h2f))
					{
						related = false;
					}
					h2.Remove(h2f);

				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "hRef" + "\t" + "ID" + "\t" + h1.ID);
				}
			}

			related = h2.Count > 0 ? false : related;

			foreach (IHRef h in h2)
			{
				LogDifference(MissingInModel1, "hRef" + "\t" + "ID" + "\t" + h.ID);
			}

			return related;
		}

		private IHRef FindHRef(string id, IEnumerable<IHRef> hRefs)
		{
			foreach (IHRef hr in hRefs)
			{
				if (hr.ID == id)
				{
					return hr;
				}
			}
			return null;
		}

		private bool CompareHRef(IHRef h1, IHRef h2)
		{
			bool related = true;

			if (h1.Name != h2.Name)
			{
				related = false;
				LogDifference(ExistingButDifferent, "hRef" + "\t" + "ID" + "\t" + h1.ID + "\t" + "name" + "\t" + h1.Name + "\t" + h2.Name);

			}

			if (h1.Z != h2.Z)
			{
				related = false;
				LogDifference(ExistingButDifferent, "hRef" + "\t" + "ID" + "\t" + h1.ID + "\t" + "z" + "\t" + CpiXmlConvert.ToString(h1.Z) + "\t" + CpiXmlConvert.ToString(h2.Z));

			}

			return related;
		}

		/// <summary>
		/// Counts both lists, pairs entries by object ID, and compares HRefL and HRefU exactly, one
		/// row for each that differs.
		/// </summary>
		private bool CompareHRefRelList(IEnumerable<IHRefRel> hrList1, IEnumerable<IHRefRel> hrList2)
		{
			_hRefRelTotal1 += hrList1.Count();
			_hRefRelTotal2 += hrList2.Count();

			bool related = true;

			List<IHRefRel> hr2 = hrList2.ToList();
			IHRefRel hr2f;
			foreach (IHRefRel hr1 in hrList1)
			{
				hr2f = FindHRefRel(hr1.ObjID, hr2);
				if (hr2f != null)
				{
					if (!CompareHRefRel(hr1, hr2f))
					{
						related = false;
					}
					hr2.Remove(hr2f);

				}
				else
				{
					related = false;
					LogDifference(MissingInModel2, "hRefRel" + "\t" + "refID" + "\t" + hr1.ObjID);
				}
			}
			related = hr2.Count > 0 ? false : related;

			foreach (IHRefRel hr in hr2)
			{
				LogDifference(MissingInModel1, "hRefRel" + "\t" + "refID" + "\t" + hr.ObjID);
			}

			return related;
		}

		private IHRefRel FindHRefRel(string objID, IEnumerable<IHRefRel> hRefs)
		{
			foreach (IHRefRel hr in hRefs)
			{
				if (hr.ObjID == objID)
				{
					return hr;
				}
			}
			return null;
		}

		private bool CompareHRefRel(IHRefRel hr1, IHRefRel hr2)
		{
			bool related = true;

			if (hr1.HRefL != hr2.HRefL)
			{
				related = false;
				LogDifference(ExistingButDifferent, "hRefRel" + "\t" + "refID" + "\t" + hr1.ObjID + "\t" + "hRefL" + "\t" + hr1.HRefL + "\t" + hr2.HRefL);

			}

			if (hr1.HRefU != hr2.HRefU)
			{
				related = false;
				LogDifference(ExistingButDifferent, "hRefRel" + "\t" + "refID" + "\t" + hr1.ObjID + "\t" + "hRefU" + "\t" + hr1.HRefU + "\t" + hr2.HRefU);

			}

			return related;
		}

		#endregion TopologySection

	}
}
