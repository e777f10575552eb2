/*
 * Bundles the parts of one CPI document: a context plus fourteen section objects. Each part is
 * created at construction. Only Context and BsSection can be replaced, and the BsSection setter
 * ignores null, so every section getter returns an object. IsValid asks each section that is not
 * empty to validate itself against a shared ValidationContext and combines the answers. Empty
 * sections are skipped entirely.
 */
using CALBETO.Visual.Components.Localization;

namespace CALBETO.Visual.Components.CPI.Common
{
	public class CpiObjects : ICpiObjects
	{
		/// <summary>
		/// Starts as a parameterless CpiContext, whose strings are empty and whose version is
		/// "0.0".
		/// </summary>
		private ICpiContext _context = new CpiContext();

		// CPI core sections
		#region coresections

		private ICpiObjectSection _objectSection = new CpiObjectSection();

		private ICpiTopologySection _topologySection = new CpiTopologySection();

		#endregion

		// CPI coresubsections
		#region coresubsections

		private ICpiUnitSection _unitSection = new CpiUnitSection();

		private ICpiFitSection _fitSection = new CpiFitSection();

		private ICpiVisualisationSection _visualisationSection = new CpiVisualisationSection();

		private ICpiCurrencySection _currencySection = new CpiCurrencySection();

		private ICpiActivitySection _activitySection = new CpiActivitySection();

		private ICpiSim4DSection _sim4DSection = new CpiSim4DSection();

		private ICpiLoggingSection _loggingSection = new CpiLoggingSection();

		private ICpiPerformanceFactorSection _performanceFactorSection = new CpiPerformanceFactorSection();

		#endregion
		// CPI WBcore Sections
		#region WBcoresections
		private ICpiWbsSection _wbsSection = new CpiWbsSection();

		private ICpiBsSection _bsSection = new CpiBsSection();


		#endregion
		// CPI WBsubsections
		#region coresection

		private ICpiWorkingSpaceSection _workingSpaceSection = new CpiWorkingSpaceSection();

		#endregion

		private ICpiClashSection _clashSection = new CpiClashSection();

		public CpiObjects()
		{
		}

		#region interface ICpiObjects

		/// <summary>
		/// The setter stores any value, including null.
		/// </summary>
		public ICpiContext Context
		{
			get
			{
				return _context;
			}
			set
			{
				_context = value;
			}
		}


		public ICpiObjectSection ObjectSection
		{
			get
			{
				return _objectSection;
			}
		}

		public ICpiTopologySection TopologySection
		{
			get
			{
				return _topologySection;
			}
		}

		public ICpiUnitSection UnitSection
		{
			get
			{
				return _unitSection;
			}
		}

		public ICpiCurrencySection CurrencySection
		{
			get
			{
				return _currencySection;
			}
		}

		public ICpiFitSection FitSection
		{
			get
			{
				return _fitSection;
			}
		}

		public ICpiVisualisationSection VisualisationSection
		{
			get
			{
				return _visualisationSection;
			}
		}

		public ICpiActivitySection ActivitySection
		{
			get
			{
				return _activitySection;
			}
		}

		/// <summary>
		/// A null assignment is ignored, so the previous section stays in place.
		/// </summary>
		public ICpiBsSection BsSection
		{
			get
			{
				return _bsSection;
			}
			set
			{
				if (value != null)
				{
					_bsSection = value;
				}
			}
		}

		public ICpiWorkingSpaceSection WorkingSpaceSection
		{
			get
			{
				return _workingSpaceSection;
			}
		}

		public ICpiClashSection ClashSection
		{
			get
			{
				return _clashSection;
			}
		}

		public ICpiWbsSection WbsSection
		{
			get
			{
				return _wbsSection;
			}
		}

		public ICpiSim4DSection Sim4DSection
		{
			get { return _sim4DSection; }
		}

		public ICpiPerformanceFactorSection PerformanceFactorSection
		{
			get { return _performanceFactorSection; }
		}

		public ICpiLoggingSection LoggingSection
		{
			get { return _loggingSection; }
		}

		#endregion

		/// <summary>
		/// Decides emptiness from ContainsGeometry rather than from ObjectSection.IsEmpty, so it
		/// asks a different question from the one IsValid uses.
		/// </summary>
		public bool ObjectDataSectionIsEmpty()
		{
			return !ObjectSection.ContainsGeometry();
		}

		/// <summary>
		/// The &amp;= operator does not short-circuit, so every non-empty section is validated even
		/// after an earlier one has failed. For example, an invalid ObjectSection followed by a
		/// valid LoggingSection gives false, but LoggingSection.IsValid still runs. With all
		/// sections empty the result is true.
		/// </summary>
		public virtual bool IsValid(ValidationContext context)
		{
			var valid = true;

			if (!ObjectSection.IsEmpty())
			{
				valid &= ObjectSection.IsValid(context);
			}
			if (!LoggingSection.IsEmpty())
			{
				valid &= LoggingSection.IsValid(context);
			}
			if (!TopologySection.IsEmpty())
			{
				valid &= TopologySection.IsValid(context);
			}
			if (!WbsSection.IsEmpty())
			{
				valid &= WbsSection.IsValid(context);
			}
			if (!ClashSection.IsEmpty())
			{
				valid &= ClashSection.IsValid(context);
			}
			if (!BsSection.IsEmpty())
			{
				valid &= BsSection.IsValid(context);
			}
			if (!WorkingSpaceSection.IsEmpty())
			{
				valid &= WorkingSpaceSection.IsValid(context);
			}
			if (!ActivitySection.IsEmpty())
			{
				valid &= ActivitySection.IsValid(context);
			}
			if (!CurrencySection.IsEmpty())
			{
				valid &= CurrencySection.IsValid(context);
			}
			if (!PerformanceFactorSection.IsEmpty())
			{
				valid &= PerformanceFactorSection.IsValid(context);
			}
			if (!UnitSection.IsEmpty())
			{
				valid &= UnitSection.IsValid(context);
			}
			if (!Sim4DSection.IsEmpty())
			{
				valid &= Sim4DSection.IsValid(context);
			}
			if (!VisualisationSection.IsEmpty())
			{
				valid &= VisualisationSection.IsValid(context);
			}
			if (!FitSection.IsEmpty())
			{
				valid &= FitSection.IsValid(context);
			}
			return valid;
		}

	}
}
