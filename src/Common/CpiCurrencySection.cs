using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// this class is a implementation of CpiCurrencySection.
    /// </summary>
    public class CpiCurrencySection : CpiSection, ICpiCurrencySection
    {
        #region member variables
        private IBaseCurrency _baseCurrency;

        /// <summary>
        /// Duplicates are allowed and kept in insertion order; Remove drops only the first matching
        /// entry.
        /// </summary>
        private List<ICurrency> _currencys = new List<ICurrency>();
		
        #endregion

        #region properties
        /// <summary>
        /// The base currency. </summary>
        public IBaseCurrency BaseCurrency
        {
            get
            {
                return _baseCurrency;
            }
            set
            {
                _baseCurrency = value;
            }
        }

        /// <summary>
        /// Enum all currency in the project </summary> 
        public IEnumerable<ICurrency> CurrList
        {
            get
            {
                // Returns the live list, so callers can cast it back and change it, and must not
                // add or remove currencies while enumerating it.
                return _currencys;
            }
        }
        #endregion

        #region public functions
        /// <summary>
        /// Add a currency into the currency set.
        /// </summary>
        /// <param name="currency">A currency object to add.</param>
        public void AddCurrency(ICurrency currency)
        {
            _currencys.Add(currency);
        }

        /// <summary>
        /// Remove a currency from the currency set.
        /// </summary>
        /// <param name="currency">A currency object to remove.</param>
        public void RemoveCurrency(ICurrency currency)
        {
            _currencys.Remove(currency);
        }
        #endregion  
        #region co overrides functions
        /// <summary>
        /// Determines wether the section is empty.
        /// </summary>
        /// <returns>Returns true if the section is empty; otherwise, false.</returns>
        public override bool IsEmpty()
        {
            // Any currency makes the section non-empty; with none, emptiness falls to the base
            // section, so the base currency alone does not count here.
            if (_currencys.Count > 0)
            {
                return false;
            }
            return base.IsEmpty();
        }

        /// <summary>
        /// Returns true if the section is valid;
        /// </summary>
        /// <param name="context">The validation context.</param>
        /// <returns>Returns true if the section is valid; otherwise, false.</returns>
        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            // Uses &= rather than an early return so every check runs and each invalid item can
            // report into the context; the result is false if any single check failed.
            isValid &= base.IsValid(context);
            // The base currency is optional; a null one is skipped, not counted as invalid.
            if (_baseCurrency != null)
            {
                isValid &= _baseCurrency.IsValid(context);
            }
            
            foreach (ICurrency currency in _currencys)
            {
                isValid &= currency.IsValid(context);
            }
            return isValid;
        }
        #endregion

    }
}
