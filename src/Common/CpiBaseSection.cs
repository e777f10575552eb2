/*
 * Abstract base for sections: it holds a version string, makes subclasses define emptiness, and
 * treats validation as passing unless a subclass overrides it.
 */
using System;

namespace CALBETO.Visual.Components.CPI.Common
{
    public abstract class CpiBaseSection : ICpiBaseSection
    {
        #region ICpiBaseSection Members

        public string Version
        {
            get;
            set;
        }

        public abstract bool IsEmpty();

        public virtual bool IsValid(ValidationContext context)
        {
            return true;
        }
        #endregion
    }
}
