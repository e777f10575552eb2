/*
 * Holds the metadata of a CPI file: source application, project, source format, creation and
 * change stamps, format version and file location. Setting CpiFileNameAndPath resolves it to a
 * full path and derives CpiFileName from it, so the two always agree. UpdateInternalValues stamps
 * the context. The first call on a context with no CreatedBy records creator and time, and later
 * calls record ChangedBy instead. CopyFrom and Init fill the context from another context or from
 * a properties object, and both route the path through the same setter.
 */
using CALBETO.Visual.Components.CPI.Core;
using System;
using System.Diagnostics;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Common
{
	public class CpiContext : CpiPersistence, ICpiContext
	{
		private string _cpiFileName = string.Empty;
		private string _cpiFileNameAndPath = string.Empty;

		public CpiContext(IInitializer initObj)
		{

		}

		/// <summary>
		/// Every string starts empty except ChangedBy, which is null. CPIVersion stays "0.0" until
		/// UpdateInternalValues sets it to "1.4".
		/// </summary>
		public CpiContext()
		{
			CPIVersion = "0.0";
			ProjectID = String.Empty;
			SourceApp = String.Empty;
			SourceFormat = String.Empty;

			CreatedBy = String.Empty;
			CreatedTime = String.Empty;
			OriginFileName = String.Empty;
			CpiFileNameAndPath = String.Empty;
			ChangedBy = null;
			ApplicationName = String.Empty;
			ApplicationVersion = String.Empty;
		}

		#region interface ICpiContext

		public string ApplicationName { get; set; }

		public string ApplicationVersion { get; set; }

		public string ProjectID { get; set; }

		public string SourceApp { get; set; }

		public string SourceFormat { get; set; }

		public string CpiFileName
		{
			get
			{
				return _cpiFileName;
			}
		}

		public string CpiFileNameAndPath
		{
			get
			{
				return _cpiFileNameAndPath;
			}
			set
			{
				// A null or empty value clears both the full path and the derived file name.
				if (String.IsNullOrEmpty(value))
				{
					_cpiFileNameAndPath = String.Empty;
					_cpiFileName = String.Empty;
				}
				else
				{
					// GetFullPath resolves a relative value against the process working directory.
					// For example, "data\a.cpi" under C:\work becomes C:\work\data\a.cpi and
					// CpiFileName becomes "a.cpi". A malformed path makes this throw.
					_cpiFileNameAndPath = System.IO.Path.GetFullPath(value);
					// The name is taken from the already normalized path, so it matches the stored
					// full path.
					_cpiFileName = System.IO.Path.GetFileName(CpiFileNameAndPath);
				}
			}
		}

		public string OriginFileName { get; set; }

		[Obsolete("This property is not used anymore.")]
		public string SubFolder { get; set; }

		public string CreatedBy { get; private set; }

		public string CreatedTime { get; private set; }

		public string CPIVersion { get; private set; }

		public string ChangedBy { get; private set; }

		/// <summary>
		/// helps identify if cpifile was changed by another instance of a tool
		/// => check for overwrite dialog (File > Save As..)
		/// </summary>
		public DateTime? LastWriteTime { get; set; }

		internal void UpdateInternalValues()
		{
			var applicationName = ApplicationName;
			var applicationVersion = ApplicationVersion;
			// Without a name the stamp still gets a value, "unknown", rather than an empty
			// bracket.
			if (String.IsNullOrEmpty(applicationName))
			{
				applicationName = "unknown";
			}
			if (String.IsNullOrEmpty(applicationVersion))
			{
				// The fallback version is the product version of the running process's main
				// executable. If that has none, the stamp gets an empty version.
				var filePath = Process.GetCurrentProcess().MainModule.FileName;
				var versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath);
				if (versionInfo != null && versionInfo.ProductVersion != null)
				{
					applicationVersion = versionInfo.ProductVersion.ToString();
				}
				else
				{
					applicationVersion = String.Empty;
				}
			}
			// For example, ApplicationName "Tool" and version "2.1" give "[Tool][2.1]".
			var cpqString = "[" + applicationName + "][" + applicationVersion + "]";
			// Due to the fact that one must call Parser to call WriteCpiFile,
			// and that one can call CpiContext directly, CreatedBy needs to be set here.
			if (String.IsNullOrEmpty(CreatedBy))
			{
				// CreatedTime is UTC text in year-month-day order with seconds and no zone marker.
				// It is written only together with CreatedBy, so the pair is set once per context.
				CreatedTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");
				CreatedBy = cpqString;
			}
			else
			{
				// Each later call overwrites ChangedBy, so only the most recent stamper is kept.
				ChangedBy = cpqString;
			}
			// The version is raised to "1.4" on every call, whatever value was loaded.
			CPIVersion = "1.4";
			if (String.IsNullOrEmpty(SourceApp))
			{
				// An existing SourceApp is kept, and only an empty one takes the stamp.
				SourceApp = cpqString;
			}
		}

		/// <summary>
		/// Copies every property except the obsolete SubFolder. A null argument throws.
		/// </summary>
		public void CopyFrom(CpiContext c)
		{

			ApplicationName = c.ApplicationName;
			ApplicationVersion = c.ApplicationVersion;
			ChangedBy = c.ChangedBy;

			// Assigning through the setter recomputes CpiFileName from the copied path.
			CpiFileNameAndPath = c.CpiFileNameAndPath;

			CPIVersion = c.CPIVersion;
			CreatedBy = c.CreatedBy;
			CreatedTime = c.CreatedTime;
			LastWriteTime = c.LastWriteTime;
			OriginFileName = c.OriginFileName;
			ProjectID = c.ProjectID;

			SourceApp = c.SourceApp;
			SourceFormat = c.SourceFormat;
		}


		#endregion

		/// <summary>
		/// Just for convenience within a tool (eg. CpiFileOpen.Init) not to copy all the time line by line.
		/// </summary>
		public void Init(CpiContextProperties prop)
		{
			// Null and empty both become an empty string here.
			ChangedBy = String.IsNullOrEmpty(prop.ChangedBy) ? String.Empty : prop.ChangedBy;
			// The file name is normalized to a full path by the setter.
			CpiFileNameAndPath = prop.CpiFileName;
			CPIVersion = prop.CPIVersion;
			// An empty CreatedBy here makes the next UpdateInternalValues call stamp creation
			// afresh instead of ChangedBy.
			CreatedBy = prop.CreatedBy;
			CreatedTime = prop.CreatedDate;
			OriginFileName = String.IsNullOrEmpty(prop.OriginFileName) ? String.Empty : prop.OriginFileName;
			ProjectID = prop.ProjectId;
			SourceApp = prop.SourceApp;
			SourceFormat = prop.SourceFormat;
		}

	}
}
