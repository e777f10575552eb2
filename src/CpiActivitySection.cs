using System.Collections.Generic;
using System;
using System.Linq;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
    // Business class implementation ----------------------------------------

    /// <summary>
    /// Intersection properties. This is a simple data holder.
    /// </summary>
    public class IntersectionProperties
    {
        // -----------------------------------------------------
        // Name:    IDLeft
        // Type:    System.string
        // -----------------------------------------------------
        public string IDLeft = null;
        // -----------------------------------------------------
        // Name:    IDRight
        // Type:    System.string
        // -----------------------------------------------------
        public string IDRight = null;

    }

    /// <summary>
    /// Implements default values for dafaults.
    /// </summary>
    public class DefaultObject3D
    {
        public const bool NEGATIVE = false;
    }
}



namespace CALBETO.Visual.Components.CPI.Common
{
    ///<Summary>
    /// Represents the activity section
    ///</Summary>
    public class CpiActivitySection : CpiSection, ICpiActivitySection
    {
        #region variables

        private List<ISchedule> _timeschedules;

        #endregion variables

        #region Constructor

        ///<Summary>
        /// Creates the CpiActivitySection.
        ///</Summary>
        public CpiActivitySection()
            : base()
        {
            InitPropertySection();
            InitSetSection();
            _timeschedules = new List<ISchedule>();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Adds a schedule to the activity section
        /// </summary>
        public void AddTimeschedule(ISchedule ts)
        {
            _timeschedules.Add(ts);
        }
        /// <summary>
        /// Returns a read-through view of the live list, so schedules added later show up on later
        /// enumerations.
        /// </summary>
        public IEnumerable<ISchedule> Schedules
        {
            get
            {
                return _timeschedules.AsEnumerable();
            }
        }

        #endregion Methods

        #region ICpiActivitySection Members
        public override bool IsEmpty()
        {
            // check members
            if (Schedules.Count() > 0)
            {
                return false;
            }

            return base.IsEmpty();
        }
        /// <summary>
        /// All schedules are validated even after a failure, since &amp;= does not short-circuit.
        /// </summary>
        public override bool IsValid(ValidationContext context)
        {
            // check base class members
            bool valid = true;
            valid &= base.IsValid(context);
            // ckeck timeschedules
            foreach (var ts in Schedules)
            {
                valid &= ts.IsValid(context);
            }

            return valid;
        }


        #endregion ICpiActivitySection Members
    }
}
