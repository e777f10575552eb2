using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// Represents the 4D-Simulation section of the CPI.
    /// </summary>
    public class CpiSim4DSection : CpiSection, ICpiSim4DSection
    {
        private List<IAct2Qto> _act2Qtoes = new List<IAct2Qto>();
        /// <summary>
        /// Cast only re-types the list; callers get a lazy view of it, not a copy.
        /// </summary>
        public IEnumerable<IAct2Qto> Act2Qtoes { get { return _act2Qtoes.Cast<IAct2Qto>(); } }
        /// <summary>
        /// Creates a new instance of <see cref="CpiSim4DSection"/>.
        /// </summary>
        public CpiSim4DSection()
            : base()
        {
            // Called from the base constructor chain; keep it as the last step so the section is
            // set up once the base is built.
            InitSetSection();
        }
        public void AddAct2Qto(IAct2Qto act2Qto)
        {
            _act2Qtoes.Add(act2Qto);
        }
        public void RemoveAct2Qto(IAct2Qto act2Qto)
        {
            _act2Qtoes.Remove(act2Qto);
        }
        public int CountOfAct2Qto()
        {
            return _act2Qtoes.Count;
        }
        /// <summary>
        /// Checks if all related sections are empty.
        /// </summary>
        /// <returns>true if all related sections are empty.</returns>
        public override bool IsEmpty()
        {
            // Any stored link makes the section non-empty, before the base checks.
            if (_act2Qtoes.Count > 0)
            {
                return false;
            }
            return base.IsEmpty();
        }

        /// <summary>
        /// Verifies if the section is valid by verifying if all <see cref="Act2Qtoes"/> are valid.
        /// </summary>
        /// <param name="context">Contains verification settings (optional).</param>
        /// <returns>True if and only if the 4D-simulation section is valid.</returns>
        public override bool IsValid(ValidationContext context)
        {
            bool valid = true;
            // &= instead of an early return, so every link is validated even after one fails.
            valid &= base.IsValid(context);

            foreach (var act2Qto in _act2Qtoes)
            {
                valid &= act2Qto.IsValid(context);
            }

            return valid;
        }
    }
}
