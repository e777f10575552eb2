/*
 * Carries settings shared by the IsValid calls of a validation run: an optional logging provider
 * and a hierarchy-check flag. Both are plain get-set properties that default to null and false.
 */
namespace CALBETO.Visual.Components.CPI.Common
{
    public class ValidationContext
    {
        #region constructors

        public ValidationContext()
        {
        }
        #endregion
        #region ValidationContext members

        private IValidationLogging _log;

        public IValidationLogging LoggingProvider
        {
            get
            {
                return _log;
            }
            set 
            {
                _log = value;
            }
        }

        private bool _checkHierachy;

        public bool CanCheckHierachy
        {
            get
            {
                return _checkHierachy;
            }
            set
            {
                _checkHierachy = value;
            }
        }
        #endregion
    }
}
