/*
 * Keeps sets in one dictionary keyed by their ID, adds lookups by ID or by smart-set rule, and
 * adds the sets to the base section's checks. A set whose ID is already present is ignored, so the
 * first one stays. ShiftTo hands the whole dictionary to another section of this class and leaves
 * this one empty.
 */
using System.Collections.Generic;
using CALBETO.Visual.Components.Localization.Properties;


namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiSetSection : CpiBaseSection, ICpiSetSection
    {
        #region Private fields

        private Dictionary<string, ISet> _setList = new Dictionary<string, ISet>();

        #endregion

        #region Constructors

        public CpiSetSection()
            : base()
        {
        }

        #endregion

        #region ICpiSetSection Members

        /// <summary>
        /// This is the dictionary's live value collection, so adding or removing sets while
        /// enumerating it throws.
        /// </summary>
        public IEnumerable<ISet> SetList { get { return _setList.Values; } }

        public void AddSet(ISet set)
        {
            if (_setList.ContainsKey(set.ID) == false)
            {
                _setList.Add(set.ID, set);
            }
        }

        public void RemoveSet(ISet set)
        {
            _setList.Remove(set.ID);
        }

        /// <summary>
        /// Returns null when no set has this key.
        /// </summary>
        public ISet FindSet(string key)
        {
            ISet set;
            _setList.TryGetValue(key, out set);
            return set;
        }

        /// <summary>
        /// Sets that are not ISmartSet are skipped. The rule is compared with exact string
        /// equality, and no match gives an empty list.
        /// </summary>
        public List<ISmartSet> FindSmartSetsByRule(string rule)
        {
            List<ISmartSet> listOfSmartSets = new List<ISmartSet>();

            ISmartSet sset;
            foreach (ISet set in _setList.Values)
            {
                sset = set as ISmartSet;
                if (sset != null)
                {
                    if (sset.Rule == rule)
                    {
                        listOfSmartSets.Add(sset);
                    }
                }                
            }

            return listOfSmartSets;
        }

        /// <summary>
        /// The destination's own sets are dropped, not merged. A destination of another
        /// ICpiSetSection type is left unchanged, and this section keeps its sets.
        /// </summary>
        public void ShiftTo(ICpiSetSection destSection)
        {
            CpiSetSection destSetSection = destSection as CpiSetSection;

            if (destSetSection != null)
            {
                destSetSection._setList = this._setList;
                this._setList = new Dictionary<string, ISet>();
            }
        }

        #endregion

        #region ICpiSection Members

        public override bool IsEmpty()
        {
            // optimierung durch count:
            return (_setList.Count == 0);
        }

        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;

            isValid &= base.IsValid(context);

            foreach (ISet set in SetList)
            {
                // &= does not short-circuit, so every set's IsValid is still called after one
                // fails.
                isValid &= set.IsValid(context);
            }

            return isValid;
        }

        #endregion
    }
}
