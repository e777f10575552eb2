/*
 * Stores a section's properties in a single list; each entry is tied to an object by ObjID and
 * named within it by Name. In unsorted mode, additions append and lookups scan the list. In sorted
 * mode, additions insert in place, and lookups and removals go through index helpers in Common
 * that work on the ordered list. _isListSorted records the mode and every method branches on it,
 * so anything that reorders the list has to keep that flag accurate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiPropertySection : CpiBaseSection, ICpiPropertySection
    {
        #region Members

        private bool _notified = false;
        //has _propertList been sorted
        bool _isListSorted = false;
        //Use list over IEnumerable to support List functions because of efficient inserting (IComparable)

        #endregion 
        #region Constructors
        public CpiPropertySection(ICpiSection parentSection)
        {
            // The owning section, given at construction; the setter is protected, so only this
            // class or subclasses can change it later.
            ParentSection = parentSection;
        }
        #endregion

        #region Properties


        private List<IProperty> _propertyList = new List<IProperty>();


        /// <summary>
        /// Setting true sorts by ObjID only if the list is not already marked sorted; setting false
        /// just clears the flag without reordering anything.
        /// </summary>
        public bool IsListSorted
        {
            get 
            {
                return _isListSorted;
            }
            set 
            {

                if ((value) == true)
                {
                    if (_isListSorted == false)
                    {
                        SortPropertiesByObjID();
                    }
                }
                else
                {
                    _isListSorted = false;
                }
            }
        }
        //Adding way to return interator over the sorted list
        public IEnumerable<IProperty> PropertiesToSortedList
        {
            // Re-sorts by ObjID and name on every read and hands out the live list, so callers
            // also see later changes.
            get
            {
                this.SortPropertiesByObjIDAndName();
                return _propertyList;
            }
        }

        public ICpiSection ParentSection
        {
            get;
            protected set;
        }

        #endregion
        #region Methods

        public IEnumerable<IProperty> PropertyList
        {
            get
            {
                return _propertyList;
            }
        }

        /// <summary>
        /// In sorted mode the new property goes where Common.InsertPropertySortedById puts it,
        /// keeping the order that lookups depend on. In unsorted mode it is appended, and only this
        /// append is done under a lock on the list.
        /// </summary>
        public void AddProperty(IProperty property)
        {
            if (_isListSorted)
            {
                if (_notified == false)
                {
                    _notified = true;
                }
                Common.InsertPropertySortedById(_propertyList, property);
            }
            else
            {
                lock (_propertyList)
                {
                    _propertyList.Add(property);
                }
            }
        }

        /// <summary>
        /// Groups properties by ObjID, keeping their original relative order inside each group,
        /// then orders the groups through SortedList with the default string comparer. For example,
        /// ObjIDs [B, A, B, C, A] get group slots B=0, A=1, C=2, and the list is rebuilt as A, A,
        /// B, B, C with each pair in its old order. Names are not compared, a null ObjID makes the
        /// SortedList lookup throw, and the flag is set even for an empty list.
        /// </summary>
        public void SortPropertiesByObjID()
        {
            if (_isListSorted == false)
            {
                if (_propertyList.Count > 0)
                {
                    //use a sorted by ObjID key list of original list indices 
                    //so that equal ObjIDs are not affected by the later sorting
                    SortedList<string, int> propIdsIndxes = new SortedList<string, int>();
                    //sorted list values are the keys in the following dictionary
                    //to avoid entering key-list twice
                    Dictionary<int, List<IProperty>> propertiesSortedByObjId = new Dictionary<int, List<IProperty>>();
                    int sortedListIndex = 0;
                    int sortedListValue;
                    foreach (IProperty property in _propertyList)
                    {
                        sortedListValue = -1;
                        if (propIdsIndxes.TryGetValue(property.ObjID, out sortedListValue) == false)
                        {
                            List<IProperty> properties = new List<IProperty>();
                            properties.Add(property);
                            propertiesSortedByObjId.Add(sortedListIndex, properties);
                            propIdsIndxes.Add(property.ObjID, sortedListIndex);
                            sortedListIndex++;
                        }
                        else
                        {
                            List<IProperty> propertiesList = propertiesSortedByObjId[sortedListValue];
                            propertiesList.Add(property);
                        }
                    }
                    // Clearing and refilling reuses the same list object, so references already
                    // obtained through PropertyList see the new order.
                    _propertyList.Clear();
                    foreach (int sortedListIdx in propIdsIndxes.Values)
                    {
                        _propertyList.AddRange(propertiesSortedByObjId[sortedListIdx]);
                    }
                }
                _isListSorted = true;
            }
        }

        /// <summary>
        /// Unlike SortPropertiesByObjID, this sorts on every call using PropertyComparer with true;
        /// List.Sort is not stable, so entries that compare equal may change their relative order.
        /// </summary>
        public void SortPropertiesByObjIDAndName()
        {
            if (_propertyList.Count > 0)
            {
                PropertyComparer pc = new PropertyComparer (true);
                _propertyList.Sort (pc);
            }
            _isListSorted = true;
        }

        /// <summary>
        /// In sorted mode the match is the element at the index Common.GetIndexOfProperty returns;
        /// in unsorted mode it is the first entry with both the same ObjID and Name. Returns null
        /// when nothing matches.
        /// </summary>
        public IProperty FindProperty(string objId, string name)
        {
            IProperty foundProp = null;
            if (_isListSorted == true)
            {
                int idx = -1;
                idx = Common.GetIndexOfProperty(_propertyList, objId, name);
                if (idx >= 0)
                {
                    foundProp = _propertyList[idx];
                }

            }
            else
            {
                if (_notified == false)
                {
                    _notified = true;
                }
                foreach (IProperty p in _propertyList)
                {
                    if (p.ObjID == objId)
                    {
                        if (p.Name == name)
                        {
                            foundProp = p;
                            break;
                        }
                    }
                }
            }
            return foundProp;
        }



        /// <summary>
        /// In sorted mode it starts at the index from Common.GetFirstIndexOfObjectProperties and
        /// collects consecutive entries while ObjID stays equal, which relies on one object's
        /// entries being adjacent. Unsorted mode scans the whole list. The result is a new list,
        /// empty when nothing matches.
        /// </summary>
        public IEnumerable<IProperty> FindProperties(string objId)
        {
            List<IProperty> foundProps = new List<IProperty>();

            if (_isListSorted == true)
            {
                int idx = Common.GetFirstIndexOfObjectProperties(_propertyList, objId);
                if (idx >= 0)
                {
                    IProperty itemProp = _propertyList[idx];
                    while (itemProp.ObjID == objId)
                    {
                        foundProps.Add(itemProp);
						idx++;
                        if (idx >= _propertyList.Count)
                            break;
                        itemProp = _propertyList[idx];						
                    }
                }

            }
            else
            {
                if (_notified == false)
                {
                    _notified = true;
                }
                foreach (IProperty p in _propertyList)
                {
                    if (p.ObjID == objId)
                    {
                        foundProps.Add(p);
                    }
                }

            }
            return foundProps;
        }

        /// <summary>
        /// Removes every entry with the given ObjID and Name. The sorted path asks for an index
        /// again after each removal until the helper returns -1. The unsorted path collects matches
        /// first and removes them afterwards, because removing inside foreach would fail.
        /// </summary>
        public void RemoveProperty(string objId, string name)
        {

            if (_isListSorted == true)
            {
                int idx = -1;
                //GetIndexOfProperty returns the index of the very first element 
                //found which is the desired one because they are beforehand
                //sorted by objID and name
                while ((idx = Common.GetIndexOfProperty(_propertyList, objId, name)) 
                    > -1)
                {
                    _propertyList.RemoveAt(idx);
                }
            }
            else
            {
                if (_notified == false)
                {
                    _notified = true;
                }
                List<IProperty> propertiesForDeletion = new List<IProperty>();
                foreach (IProperty p in _propertyList)
                {
                    if (p.ObjID == objId)
                    {
                        if (p.Name == name)
                        {
                            propertiesForDeletion.Add(p);
                        }
                    }
                }
                foreach (IProperty propToDelete in propertiesForDeletion)
                {
                    _propertyList.Remove(propToDelete);
                }
            }
        }

        /// <summary>
        /// Removes all entries of one object. The sorted path starts at the index
        /// Common.GetIndexOfPropertyInRange finds over the whole list, removes forward while ObjID
        /// matches, then walks backward from the entry before it.
        /// </summary>
        public void RemoveProperties(string objId)
        {

            if (_propertyList.Count == 0)
                return;

            if (_isListSorted == true)
            {
                int index = Common.GetIndexOfPropertyInRange(_propertyList, objId, 0, _propertyList.Count() - 1);
                if (index >= 0)
                {
                    //move upwards in properties list (indices increasing)
                    int i = index;
                    // RemoveAt shifts the next entry into slot i, so i stays put and the loop ends
                    // at a different ObjID or at the end of the list.
                    while (_propertyList.Count != i)
                    {
                        //first propert of current Id will be found
                        if (_propertyList[i].ObjID != objId)
                            break;
                        if (_propertyList[i].ObjID == objId)
                            _propertyList.RemoveAt(i);
                    }
                    //move downwards in properties list
                    for (i = index - 1; i >= 0; i--)
                    {
                        if (_propertyList.Count == i) //because stil tryng to delete after deleting all
                            break;
                        //reached the first property for current ID
                        if (_propertyList[i].ObjID != objId)
                            break;
                        if (_propertyList[i].ObjID == objId)
                            _propertyList.RemoveAt(i);
                    }
                }
            }
            else
            {
                if (_notified == false)
                {
                    _notified = true;
                }
                List<IProperty> propertiesForDeletion = new List<IProperty>();
                foreach (IProperty p in _propertyList)
                {
                    if (p.ObjID == objId)
                    {
                        propertiesForDeletion.Add(p);
                    }
                }
                foreach (IProperty propToDelete in propertiesForDeletion)
                {
                    _propertyList.Remove(propToDelete);
                }
            }


        }

        /// <summary>
        /// Removes entries with this Name across all objects in either mode and returns them in
        /// list order; the remaining entries keep their relative order, so the sorted flag stays
        /// valid.
        /// </summary>
        public List<IProperty> RemovePropertiesByName(string name)
        {
            List<IProperty> retVal = new List<IProperty>();
            foreach (IProperty p in _propertyList)
            {
                if (p.Name == name)
                {
                    retVal.Add(p);
                }
            }
            foreach (IProperty px in retVal)
            {
                _propertyList.Remove(px);
            }
            return retVal;
        }

        public void RemoveAllProperties()
        {
            _propertyList.Clear();

        }

        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            isValid &= base.IsValid(context);
            foreach (IProperty prop in this.PropertyList)
            {
                isValid &= prop.IsValid(context);
            }
            return isValid;
        }
        #endregion

        #region CpiBaseSection implementation

        public override bool IsEmpty()
        {
            return _propertyList.Count == 0;
        }
        #endregion

        #region CpiPropertySection members
        /// <summary>
        /// Moves rather than copies: the destination takes this list object and its sorted flag,
        /// and its own previous list is dropped. This section starts over with an empty list but
        /// keeps its old sorted flag. If the destination is not a CpiPropertySection, nothing
        /// happens.
        /// </summary>
        public void ShiftTo(ICpiPropertySection destSection)
        {
            CpiPropertySection section = destSection as CpiPropertySection;
            if (section != null)
            {
                section._propertyList = this._propertyList;
                section._isListSorted = this._isListSorted;
                _propertyList = new List<IProperty>();
            }
        }
        #endregion
    }
}
