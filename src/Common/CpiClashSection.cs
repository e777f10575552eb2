using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// this class is a implementation of ICpiClashSection.
    /// </summary>
    public class CpiClashSection : CpiSection, ICpiClashSection
    {
        private List<IClashReport> _clashReportList = new List<IClashReport>();

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CpiClashSection()
        {
            // Runs these base initialisers on construction so the inherited set, property and
            // material parts exist before any report is added or the section is validated.
            InitSetSection();
            InitPropertySection();
            InitMaterialSection();
        }
        #endregion

        #region ICpiClashSection Members

        /// <summary>
        /// Adds a clash report to the clash report set.
        /// </summary>
        /// <param name="report"></param>
        public void AddClashReport(IClashReport report)
        {
            _clashReportList.Add(report);
        }

        /// <summary>
        /// Removes a clash report from the clash report set.
        /// </summary>
        /// <param name="report"></param>
        public void RemoveClashReport(IClashReport report)
        {
            _clashReportList.Remove(report);
        }

        /// <summary>
        /// Returns the clash reports in the clash report set.
        /// </summary>
        public IEnumerable<IClashReport> ClashReports
        {
            get
            {
                // Exposes the live list, so enumerating while adding or removing reports throws.
                return _clashReportList;
            }
        }
        #endregion

        #region CpiSection overrides
        /// <summary>
        /// Determines wether the section is empty.
        /// </summary>
        /// <returns>Returns true if the section is empty; otherwise, false.</returns>
        public override bool IsEmpty()
        {
            // A single report makes the section non-empty; with no reports, emptiness falls to the
            // inherited parts.
            if (_clashReportList.Count > 0)
            {
                return false;
            }
            return base.IsEmpty();
        }
        /// <summary>
        /// Returns true if the section is valid;
        /// </summary>
        /// <param name="context">The validation context.</param>
        /// <returns>Returns true if the section is valid; otherwise, false.</returns>
        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            // Every report is validated even after one fails, so all problems reach the context;
            // the result is false if any check failed.
            isValid &= base.IsValid(context);
            foreach (IClashReport clashReport in ClashReports)
            {
                isValid &= clashReport.IsValid(context);
            }
            return isValid;
        }
        #endregion
    }
}
