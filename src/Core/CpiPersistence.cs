/*
 * Tracks persistence data for an object: integer and string keys, a version number and a state.
 * CpiPersistence forwards each member to an internal CpiPersistenceImpl, which it creates on first
 * access, getters included. MakeTransient discards that instance, so later reads start from fresh
 * defaults.
 */
using System;

namespace CALBETO.Visual.Components.CPI.Core
{
    class CpiPersistenceImpl : ICpiPersistence
    {
        #region ICpiPersistence Members

        public int PKeyInt { get; set; }
        public string PKeyStr { get; set; }
        public int Version { get; set; }
        public PersistenceState State { get; set; }
        /// <summary>
        /// Persistent when the string key is non-null and non-empty or the integer key is positive;
        /// for example, PKeyInt 0 with PKeyStr null gives false, and PKeyInt 7 gives true.
        /// </summary>
        public bool IsPersistent()
        {
            return !String.IsNullOrEmpty(PKeyStr) || PKeyInt > 0;
        }

        /// <summary>
        /// Does nothing here; resetting is done by CpiPersistence dropping the whole instance.
        /// </summary>
        public void MakeTransient()
        {
        }

        #endregion
    }

    public class CpiPersistence : ICpiPersistence
    {
        private ICpiPersistence _persistInstance = null;

        private ICpiPersistence GetPersistInstance()
        {
            if (_persistInstance == null)
            {
                _persistInstance = new CpiPersistenceImpl();
            }
            return _persistInstance;
        }

        #region ICpiPersistence Members

        public int PKeyInt
        {
            get
            {
                return this.GetPersistInstance().PKeyInt;
            }
            set
            {
                this.GetPersistInstance().PKeyInt = value;
            }
        }

        public string PKeyStr
        {
            get
            {
                return this.GetPersistInstance().PKeyStr;
            }
            set
            {
                this.GetPersistInstance().PKeyStr = value;
            }
        }

        public int Version
        {
            get
            {
                return this.GetPersistInstance().Version;
            }
            set
            {
                this.GetPersistInstance().Version = value;
            }
        }


        public PersistenceState State
        {
            get
            {
                return this.GetPersistInstance().State;
            }
            set
            {
                this.GetPersistInstance().State = value;
            }
        }

        #endregion
        #region ICpiPersistence members
        public bool IsPersistent()
        {
            return this.GetPersistInstance().IsPersistent();
        }

        /// <summary>
        /// After this, reads return 0, null and the default State until values are set again, and
        /// IsPersistent returns false.
        /// </summary>
        public void MakeTransient()
        {
            _persistInstance = null;
        }
        #endregion
    }
}
