using System.Collections.Generic;
using CALBETO.Visual.Components.Localization;
using CALBETO.Visual.Components.CPI.Xml;

namespace CALBETO.Visual.Components.CPI.Common
{
    #region class CpiBsSection

    /// <summary>
    /// CpiBsSection holds the bitfrontsystem items and types of CPI.
    /// </summary>
    public class CpiBsSection : CpiSection, ICpiBsSection
    {		
        #region Construction or Destruction

        /// <summary>
        /// The constructor of the class CpiBsSection
        /// </summary>
        public CpiBsSection()
            : base()
        {
            // Runs the base set-section setup before any item or type is added, so the inherited
            // set and material parts exist from construction on.
            InitSetSection();
        }

        #endregion
		
        #region Public Methods

        /// <summary>
        /// Add a new bitfrontsystem item to CpiBsSection.
        /// </summary>
        /// <param name="bsItem">The bitfrontsystem item you want to add.</param>
        public void AddBsItem(IBsItem bsItem)
        {
            // Adds without a duplicate or null check, so the same item can appear twice and then
            // counts twice in BsItemsCount and is validated twice.
            _bsItemList.Add(bsItem);
        }

        /// <summary>
        /// Linear search by ID over items in insertion order; returns the first match, or null when
        /// no item has that ID. Nested children are not searched, only top-level items added here.
        /// </summary>
        public IBsItem FindBsItem(string id)
        {
            foreach (IBsItem item in _bsItemList)
            {
                // Ordinal string comparison; a null id matches only items whose ID is also null.
                if (item.ID == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Remove the bitfrontsystem item from CpiBsSection.
        /// </summary>
        /// <param name="bsItem">The bitfrontsystem item you want to remove.</param>
        public void RemoveBsItem(IBsItem bsItem)
        {
            // Removes only the first occurrence if the item was added more than once; an item not
            // in the list is ignored.
            _bsItemList.Remove(bsItem);
        }

        /// <summary>
        /// Returns the list of BsTypes this section contains.
        /// </summary>
        public IEnumerable<IBsType> BsTypes
        {
            // Exposes the live list, so a caller enumerating it must not add or remove types at
            // the same time.
            get { return _bsTypeList; }
        }
        
        /// <summary>
        /// Add a new bitfrontsystem type to CpiBsSection.
        /// </summary>
        /// <param name="bst">The bitfrontsystem type you want to add.</param>
        public void AddBsType(IBsType bst)
        {
            _bsTypeList.Add(bst);
        }

        /// <summary>
        /// Empties only the item and type lists; the inherited property, set and material content
        /// stays, so IsEmpty can still return false afterwards.
        /// </summary>
        public void Clear()
        {
            _bsTypeList.Clear();
            _bsItemList.Clear();
        }

        /// <summary>
        /// Returns the list of BsItems this BitSection contains.
        /// </summary>
        public IEnumerable<IBsItem> BsItems 
        {
            get { return _bsItemList; } 
        }

        public int BsItemsCount
        {
            get { return _bsItemList.Count; }
        }

        /// <summary>
        /// Is the section empty
        /// </summary>
        /// <returns>If it is empty return true otherwise false</returns>
        public override bool IsEmpty()
        {
            // Any item or type makes the section non-empty without asking the base; only when both
            // lists are empty does the inherited content decide.
            if (_bsItemList.Count + _bsTypeList.Count > 0)
                return false;

            return base.IsEmpty();
        }

        /// <summary>
        /// Checks if this object consists of valid entries.
        /// </summary>
        /// <param name="context">Must not be null!</param>
        public override bool IsValid(ValidationContext context)
        {
            // Uses non-short-circuit &= so every item and type is still validated after the first
            // failure, letting the context collect all errors in one pass.
            bool valid = true;

            valid &= base.IsValid(context);

            foreach (var item in BsItems)
            {
                valid &= item.IsValid(context);
            }

            foreach (var type in BsTypes)
            {
                valid &= type.IsValid(context);
            }

            return valid; 
        }

        #endregion
		
        #region Private or Protected Members

        /// <summary>
        /// Both lists are created at field initialisation and never replaced, so the properties
        /// never return null.
        /// </summary>
        private System.Collections.Generic.List<IBsItem> _bsItemList = new List<IBsItem>();
        private System.Collections.Generic.List<IBsType> _bsTypeList = new List<IBsType>();

        #endregion
    }

    #endregion
}
