/*
 * Holds one root item plus two keyed collections: item data records keyed by their ItemID, and QTO
 * instances keyed by their ID. The constructor creates only a property subsection, so the set and
 * material subsections stay null and count as empty in the inherited checks. Emptiness and
 * validation combine this section's own content with those inherited subsection checks. Validation
 * visits the base, the root item, every instance and every item data record.
 */
using System.Collections.Generic;


namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiFitSection : CpiSection, ICpiFitSection
    {
        private IItem _rootItem;
        private Dictionary<string, IItemData> _itemData = new Dictionary<string, IItemData>();
        private Dictionary<string, IQtoInstance> _qtoInstances = new Dictionary<string, IQtoInstance>();

        public CpiFitSection()
        {
            this.InitPropertySection();
        }

        #region ICpiFitSection Members

        public IItem Item
        {
            get
            {
                return _rootItem;
            }
            set
            {
                _rootItem = value;
            }
        }

        public IEnumerable<IItemData> Qto
        {
            get
            {
                return _itemData.Values;
            }
        }

        public int QtoCount
        {
            get
            {
                return _itemData.Count;
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a record with the same ItemID is already present; removal and
        /// lookup use that same key.
        /// </summary>
        public void AddQto(IItemData itemData)
        {
            _itemData.Add(itemData.ItemID, itemData);
        }

        /// <summary>
        /// Removes whatever entry is stored under the record's ItemID, even a different object with
        /// the same ID; a missing key is ignored.
        /// </summary>
        public void RemoveQto(IItemData itemData)
        {
            _itemData.Remove(itemData.ItemID);
        }

        #endregion

        #region Implementation of ICpiFitSection

        public IEnumerable<IQtoInstance> QtoInstances
        {
            get
            {
                return _qtoInstances.Values;
            }
        }

        public void AddQtoInstance(IQtoInstance instance)
        {
            _qtoInstances.Add(instance.ID, instance);
        }

        public void RemoveQtoInstance(IQtoInstance instance)
        {
            _qtoInstances.Remove(instance.ID);
        }

        #endregion

        #region CpiBaseSection implementation

        /// <summary>
        /// QTO instances are not considered here, so a section holding only instances still reports
        /// empty when its subsections are empty.
        /// </summary>
        public override bool IsEmpty()
        {
            if (_itemData.Count > 0 || _rootItem != null)
            {
                return false;
            }
            return base.IsEmpty();
        }

        #endregion

        #region CpiFitSection members

        /// <summary>
        /// The refId is matched against the ItemID keys used by AddQto; returns null when nothing
        /// matches.
        /// </summary>
        public IItemData FindQtoByRefId(string refId)
        {
            IItemData retVal = null;
            if (_itemData.TryGetValue(refId, out retVal))
            {
                return retVal;
            }
            return null;
        }

        public IQtoInstance FindQtoInstance(string id)
        {
            IQtoInstance retVal = null;
            if (_qtoInstances.TryGetValue(id, out retVal))
            {
                return retVal;
            }
            return null;
        }
        #endregion


        #region Validator Implementation
        public override bool IsValid(ValidationContext context)
        {
            // The &= operator does not short-circuit, so every child is validated and can log even
            // after an earlier one has failed.
            bool isValid = true;
            isValid &= base.IsValid(context);
            if (_rootItem != null)
            {
                isValid &= _rootItem.IsValid(context);
            }

            foreach (IQtoInstance instance in _qtoInstances.Values)
            {
                isValid &= instance.IsValid(context);
            }
            
            foreach (IItemData itemData in _itemData.Values)
            {
                isValid &= itemData.IsValid(context);
            }
            return isValid;
        }

        #endregion
    }
}
