/*
 * Abstract section that may own property, set and material subsections; each is created only when
 * a subclass calls the matching Init method in its constructor. A subsection that was never
 * created counts as empty and is skipped by validation. The section is therefore empty only when
 * every existing subsection is empty, and valid only when every existing one validates.
 */
namespace CALBETO.Visual.Components.CPI.Common
{
    public abstract class CpiSection : CpiBaseSection, ICpiSection
    {
        private ICpiPropertySection _propertySection;
        private CpiSetSection _setSection;
        private CpiMaterialSection _materialSection;

        #region ICpiSection Members
        /// <summary>
        /// The only subsection with a public setter, so the property subsection can be replaced or
        /// set to null from outside after construction.
        /// </summary>
        public ICpiPropertySection PropertySection
        {
            get
            {
                return _propertySection;
            }
            set
            {
                _propertySection = value;
            }
        }

        public ICpiSetSection SetSection
        {
            get
            {
                return _setSection;
            }
        }

        public ICpiMaterialSection MaterialSection
        {
            get 
            {
                return _materialSection;
            }
        }

        #endregion

        #region CpiSection members

        protected void InitPropertySection()
        {
            // Passes this section as the parent, which CpiPropertySection stores as ParentSection.
            _propertySection = new CpiPropertySection(this);
        }

        protected void InitSetSection()
        {
            _setSection = new CpiSetSection();
        }

        protected void InitMaterialSection()
        {
            _materialSection = new CpiMaterialSection();
        }

        #endregion

        #region CpiBaseSection implementation

        public override bool IsEmpty()
        {
            if (_setSection != null && !_setSection.IsEmpty()) 
            {
                return false;
            }

            if (_propertySection != null && !_propertySection.IsEmpty())
            {
                return false;
            }

            if (_materialSection != null && !_materialSection.IsEmpty())
            {
                return false;
            }
            return true;
        }

        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            // &= keeps going after a failure, so each existing subsection is still validated.
            isValid &= base.IsValid(context);
            if (_propertySection != null) 
            {
                isValid &= _propertySection.IsValid(context);
            }
            if (_setSection != null)
            {
                isValid &= _setSection.IsValid(context);
            }
            if (_materialSection != null)
            {
                isValid &= _materialSection.IsValid(context);
            }
            return isValid;
        }
        #endregion
    }
}
