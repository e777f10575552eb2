using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// this class is a implementation of ICpiMaterialSection.
    /// </summary>
    public class CpiMaterialSection : CpiBaseSection, ICpiMaterialSection
    {
        private Dictionary<string, IMaterial> _materialDict = new Dictionary<string, IMaterial>();

        #region ICpiMaterialSection Members
        /// <summary>
        /// MaterialSet.
        /// </summary>
        public Dictionary<string, IMaterial> MaterialSet
        {
            get
            {
                return _materialDict;
            }
        }

        /// <summary>
        /// Adds a material into the material set.
        /// </summary>
        /// <param name="material">The material to be added.</param>
        public void AddMaterial(IMaterial material)
        {
            // Materials are keyed by ID and the first one added wins; a later material with the
            // same ID is silently ignored. A null ID makes the dictionary throw.
            if (!_materialDict.ContainsKey(material.ID))
            {
                _materialDict.Add(material.ID, material);
            }
        }

        /// <summary>
        /// Removes a material from the material set.
        /// </summary>
        /// <param name="material">The material to be removed.</param>
        public void RemoveMaterial(IMaterial material)
        {
            // Removal goes by ID alone, so it drops whatever material holds that ID, even if it is
            // a different object.
            _materialDict.Remove(material.ID);
        }

        /// <summary>
        /// Finds a material object through it's Key from the section.
        /// </summary>
        /// <param name="key">The full runtime type name of the material interface.</param>
        /// <returns>The material object found; or null if the object is not found.</returns>
        public IMaterial FindMaterial(string key)
        {
            IMaterial material;
            // On a miss TryGetValue leaves the out value null, which is returned as not found. The
            // key is matched against material IDs.
            _materialDict.TryGetValue(key, out material);
            return material;
        }

        /// <summary>
        /// Shifts the ownership of the data from the section to another section.
        /// </summary>
        /// <param name="destSection">The destination section.</param>
        public void ShiftTo(ICpiMaterialSection destSection)
        {
            CpiMaterialSection dest = destSection as CpiMaterialSection;
            if (dest != null)
            {
                // Hands over the dictionary itself rather than copying entries; the destination's
                // own entries are discarded. This section then gets a fresh empty set so the two
                // never share one. A destination that is not a CpiMaterialSection is left
                // untouched and nothing moves.
                dest._materialDict = _materialDict;
                _materialDict = new Dictionary<string, IMaterial>();
            }
        }
        #endregion

        #region CpiBaseSection overrides
        /// <summary>
        /// Determines wether the section is empty.
        /// </summary>
        /// <returns>Returns true if the section is empty; otherwise, false.</returns>
        public override bool IsEmpty()
        {
            // Unlike the other sections, emptiness depends only on the materials and not on the
            // base section.
            return 0 == _materialDict.Count;
        }
        /// <summary>
        /// Returns true if the section is valid;
        /// </summary>
        /// <param name="context">The validation context.</param>
        /// <returns>Returns true if the section is valid; otherwise, false.</returns>
        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            // All materials are validated even after a failure, so every problem is reported; any
            // single failure makes the result false.
            isValid &= base.IsValid(context);
            foreach (IMaterial material in MaterialSet.Values)
            {
                isValid &= material.IsValid(context);
            }
            return isValid;
        }
        #endregion
    }
}
