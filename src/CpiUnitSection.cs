using System.Collections.Generic;
using System;
using System.Linq;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Holds the raw fields of a unit definition.
    /// </summary>
    public class UnitProperties
    {
        public string BaseUnit = null;
        public int Dim = 0;
        public double ConvFactor;
        public string Desc = null;
        public string Name = null;
        public string RoundMode = null;
        public string DigitsMode = null;
        public byte? Digits = null;
        public string LinearBaseUnit = null;
    }

    public class DefaultUnit
    {
        public const ERoundMode ROUNDMODE = ERoundMode.NEAR;
        public const byte DIGITS = 3;
        public const EDigitsMode DIGITSMODE = EDigitsMode.DECIMAL;
    }

    public class UnitMaxLength
    {
        public const int Name = 50;
        public const int BaseUnit = 50;
        public const int LinearBaseUnit = 50;
    }
}

namespace CALBETO.Visual.Components.CPI.Common
{
    ///<Summary>
    /// Represents the Unit section
    ///</Summary>
    public class CpiUnitSection : CpiSection, ICpiUnitSection, IUnitConversion, ICpiPersistence
    {
        #region variables

        /// <summary>
        /// Default weight and time units start out as these values; the length unit has no default
        /// and starts out null.
        /// </summary>
        private string _defaultUnitWeight = "kg";
        private string _defaultUnitTime = "h";

        /// <summary>
        /// Keys are unit names in lower case, so lookups ignore case; adding two units whose names
        /// differ only in case throws.
        /// </summary>
        private Dictionary<string, IUnit> _units = new Dictionary<string, IUnit>();

        #endregion variables

        #region Constructor

        ///<Summary>
        /// Create the unit section.
        ///</Summary>
        public CpiUnitSection()
            : base()
        {
        }
        #endregion Constructor

        #region Unit & Time Attributes
        ///<summary>
        /// Get/set default length unit (defines the unit of the geometry)
        ///</summary>
        public string DefaultUnitLength
        {
            get;
            set;
        }

        /// <summary>
        /// Get/set default weight unit
        /// </summary>
        public string DefaultUnitWeight
        {
            get
            {
                return _defaultUnitWeight;
            }
            set
            {
                _defaultUnitWeight = value;
            }
        }

        /// <summary>
        /// Get/set default time unit
        /// </summary>
        public string DefaultUnitTime
        {
            get
            {
                return _defaultUnitTime;
            }
            set
            {
                _defaultUnitTime = value;
            }
        }
        #endregion Unit & Time Attributes

        #region Methods
        /// <summary>
        /// Get unit by name
        /// </summary>
        public IUnit GetUnit(string name)
        {
            IUnit ret = null;
            // A null name makes ToLower throw NullReferenceException before the lookup.
            if (_units.TryGetValue(name.ToLower(), out ret))
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Checks if the section is empty
        /// </summary>
        public override bool IsEmpty()
        {
            // check members
            if (_units.Count > 0)
            {
                return false;
            }

            return base.IsEmpty();
        }
        #endregion Methods

        #region ICpiUnitSection Members

        /// <summary>
        /// Adds an unit
        /// </summary>
        public void AddUnit(IUnit unit)
        {
            string key = unit.Name.ToLower();
            // Dictionary.Add throws when a unit with the same lower-case name is already present.
            _units.Add(key, unit);
        }

        /// <summary>
        /// Removes an unit
        /// </summary>
        public void RemoveUnit(IUnit unit)
        {
            _units.Remove(unit.Name.ToLower());
        }

        /// <summary>
        /// Gets all units
        /// </summary>
        public IEnumerable<IUnit> Units
        {
            get { return _units.Values.Cast<IUnit>(); }
        }

        /// <summary>
        /// This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForRoundMode() instead!!
        /// </summary>
        [Obsolete("This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForRoundMode() instead!!")]
        public ERoundMode SearchForRoundMode(string baseUnit)
        {
            // This only round-trips the constant through its name, so the fallback is always
            // DefaultUnit.ROUNDMODE.
            ERoundMode roundMode = (ERoundMode)System.Enum.Parse(typeof(ERoundMode), DefaultUnit.ROUNDMODE.ToString());

            IUnit unit = GetUnit(baseUnit);
            if (unit != null)
            {
                return unit.RoundMode;
            }
            return roundMode;
        }

        /// <summary>
        /// This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForDigits() instead!!
        /// </summary>
        [Obsolete("This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForDigits() instead!!")]
        public byte SearchForDigits(string baseUnit)
        {
            byte digits = byte.Parse("0");

            IUnit unit = GetUnit(baseUnit);
            if (unit != null)
            {
                return unit.Digits;
            }
            return digits;
        }

        /// <summary>
        /// This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForDigitsMode() instead!!
        /// </summary>
        [Obsolete("This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForDigitsMode() instead!!")]
        public EDigitsMode SearchForDigitsMode(string baseUnit)
        {
            EDigitsMode digitMode = (EDigitsMode)System.Enum.Parse(typeof(EDigitsMode), DefaultUnit.DIGITSMODE.ToString());

            IUnit unit = GetUnit(baseUnit);
            if (unit != null)
            {
                return unit.DigitsMode;
            }
            return digitMode;
        }

        // Array caching conversion values of this section's units, keyed by unit names
        Dictionary<string, Dictionary<string, ConversionValues>> CachedConversionFactors
            = new Dictionary<string, Dictionary<string, ConversionValues>>();

        //decide if there is already an entry in cache, if it exists fill values accordingly
        //  if function returns false there is no entry so far
        private bool GetCachedConversionFactor(string sourceUnit, string destUnit, out ConversionValues existingfactor)
        {
            // Reads take the same lock as AddConversionFactorToCache, so a read never runs while
            // another thread is writing to the dictionary.
            lock (CachedConversionFactors)
            {
                existingfactor = null;
                Dictionary<string, ConversionValues> destsAndResults;
                bool sourceExists = CachedConversionFactors.TryGetValue(sourceUnit, out destsAndResults);
                if (sourceExists && destsAndResults.TryGetValue(destUnit, out existingfactor))
                {
                    return true;
                }
                return false;
            }
        }

        private void AddConversionFactorToCache(string sourceUnit, string destUnit, ConversionValues convValues)
        {
            lock (CachedConversionFactors)
            {
                Dictionary<string, ConversionValues> destsAndResults;
                if (!CachedConversionFactors.TryGetValue(sourceUnit, out destsAndResults))
                {
                    destsAndResults = new Dictionary<string, ConversionValues>();
                    CachedConversionFactors.Add(sourceUnit, destsAndResults);
                }
                ConversionValues existingValue = null;
                // The first stored value for a pair wins; later results for the same pair are
                // dropped.
                if (!destsAndResults.TryGetValue(destUnit, out existingValue))
                {
                    destsAndResults.Add(destUnit, convValues);
                }
            }
        }


        public enum EConversionResult
        {
            Ok,
            SourceUnitNotDefined,
            DestUnitNotDefined,
            NoMatchingBaseUnitFound,
            DifferentDimensions,
            UnknownError
        }

        /// <summary>
        /// Failed conversions are cached too, with a zero factor and their result code, so an
        /// undefined dimension or a missing path is not searched again.
        /// </summary>
        private class ConversionValues
        {
            public ConversionValues(EConversionResult result)
            {
                Factor = 0;
                Numerator = 0;
                Denominator = 0;
                Result = result;
            }

            public ConversionValues(double factor, double numerator, double denominator)
            {
                Factor = factor;
                Numerator = numerator;
                Denominator = denominator;
                Result = EConversionResult.Ok;
            }

            public double Factor
            {
                get;
                private set;
            }

            public double Numerator
            {
                get;
                private set;
            }

            public double Denominator
            {
                get;
                private set;
            }

            public EConversionResult Result
            {
                get;
                private set;
            }
        };

        /// <summary>
        /// This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.CalcFactorFromSourceToDest() instead!!
        /// </summary>
        [Obsolete("This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.CalcFactorFromSourceToDest() instead!!")]
        public EConversionResult CalcFactorFromSourceToDest(string sourceUnit, string destUnit, ref double factor, ref double numerator, ref double denominator)
        {
            // Null unit names throw here; all further comparisons and cache keys use the
            // lower-case forms.
            string lowerSourceUnit = sourceUnit.ToLower();
            string lowerDestUnit = destUnit.ToLower();
            //
            //if source and destination are equal its easy
            //
            if (lowerSourceUnit == lowerDestUnit)
            {
                factor = 1.0;
                numerator = 1.0;
                denominator = 1.0;
                return EConversionResult.Ok;
            }

            //
            //check if conversion function is in cache
            //
            bool inCache;
            //account for variable name not initialised warning
            ConversionValues cachedConversionValues = null;
            inCache = GetCachedConversionFactor(lowerSourceUnit, lowerDestUnit, out cachedConversionValues);
            if (inCache)
            {
                if (cachedConversionValues == null)
                {
                    // A cache entry is never stored as null, so this branch is not expected to be
                    // reached.
                    return EConversionResult.UnknownError;
                }
                if (cachedConversionValues.Result == EConversionResult.Ok)
                {
                    factor = cachedConversionValues.Factor;
                    numerator = cachedConversionValues.Numerator;
                    denominator = cachedConversionValues.Denominator;
                }
                return cachedConversionValues.Result;
            }

            //
            //read object's units
            //
            IUnit sourceIUnit = GetUnit(lowerSourceUnit);
            IUnit destIUnit = GetUnit(lowerDestUnit);

            //
            //check if both units are defined
            //
            if (sourceIUnit == null)
            {
                // Unknown units are not cached, so a unit added later can still be resolved.
                return EConversionResult.SourceUnitNotDefined;
            }
            if (destIUnit == null)
            {
                return EConversionResult.DestUnitNotDefined;
            }
            //
            //check if both units have the same dimension
            //
            if (sourceIUnit.Dim != destIUnit.Dim)
            {
                // Units of different dimensions never convert, and this result is cached.
                AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit, new ConversionValues(EConversionResult.DifferentDimensions));
                return EConversionResult.DifferentDimensions;
            }

            //
            //find conversion factor from source to destination
            //unity and linear base units have cachedFactor = 1
            factor = 1.0;
            // use numerator when conversion on target object
            numerator = 1.0;
            denominator = 1.0;
            // look for direct target from source unit when a unit chain is found
            while (sourceIUnit != null && !string.IsNullOrEmpty(sourceIUnit.BaseUnit))
            {
                factor *= sourceIUnit.ConvFactor;
                numerator *= sourceIUnit.ConvFactor;
                if (sourceIUnit.BaseUnit == lowerDestUnit)
                {
                    AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit, new ConversionValues(factor, numerator, denominator));
                    return EConversionResult.Ok;
                }
                // A unit whose base unit is itself with factor 1 is the end of the chain; stopping
                // here prevents endless looping on it.
                if (sourceIUnit.Name.ToLower() == sourceIUnit.BaseUnit && sourceIUnit.ConvFactor == 1.0)
                {
                    break;
                }
                sourceIUnit = GetUnit(sourceIUnit.BaseUnit);
            }
            // look for all units with base unit for dest:
            factor = 1.0;
            // use numerator when conversion on target object
            numerator = 1.0;
            denominator = 1.0;
            // Second strategy: search downward from the source through units whose base unit it
            // is, dividing by each factor; factor and numerator and denominator were reset first
            // so the upward product does not carry over.
            bool found = LoopUpOverAllUnitsWithBaseUnit(lowerSourceUnit, lowerDestUnit, ref factor, ref numerator, ref denominator);
            if (found)
            {
                AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit, new ConversionValues(factor, numerator, denominator));
                return EConversionResult.Ok;
            }

            // look for each base unit on the source unit way for conversion from a found base unit to dest
            // per iteration we have always to reset this targets
            factor = 1.0;
            // use numerator when conversion on target object
            numerator = 1.0;
            denominator = 1.0;

            // reset the source unit for next check
            sourceIUnit = GetUnit(lowerSourceUnit);

            while (sourceIUnit != null && !string.IsNullOrEmpty(sourceIUnit.BaseUnit))
            {
                // Here the end-of-chain test comes before multiplying, unlike the first loop, so
                // the terminal unit's own factor is never applied.
                if (sourceIUnit.Name.ToLower() == sourceIUnit.BaseUnit && sourceIUnit.ConvFactor == 1.0)
                {
                    break;
                }
                factor *= sourceIUnit.ConvFactor;
                numerator *= sourceIUnit.ConvFactor;
                string baseUnit = sourceIUnit.BaseUnit;
                if (baseUnit == lowerDestUnit)
                {
                    AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit, new ConversionValues(factor, numerator, denominator));
                    return EConversionResult.Ok;
                }
                // Saved so that a failed downward search, which may partly change the values, does
                // not corrupt the product for the next level up.
                double cachedFactor = factor;
                double cashedNumerator = numerator;
                double cashedDenominator = denominator;
                found = LoopUpOverAllUnitsWithBaseUnit(baseUnit, lowerDestUnit, ref factor, ref numerator, ref denominator);
                if (found)
                {
                    AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit, new ConversionValues(factor, numerator, denominator));
                    return EConversionResult.Ok;
                }
                factor = cachedFactor;
                numerator = cashedNumerator;
                denominator = cashedDenominator;
                // next source unit
                sourceIUnit = GetUnit(baseUnit);
            }
            AddConversionFactorToCache(lowerSourceUnit, lowerDestUnit,
                                       new ConversionValues(EConversionResult.NoMatchingBaseUnitFound));
            return EConversionResult.NoMatchingBaseUnitFound;
        }

        /// <summary>
        /// This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForUnitWithLU() instead!!
        /// </summary>
        [Obsolete("This method is obsolete; Use method DALLALIA.Model.UnitSection.UnitConversion.SearchForUnitWithLU() instead!!")]
        public string SearchForUnitWithLU(string inUnit, ref string outUnit)
        {
            // this function should called only with an lower unit name
            string lowerInUnit = inUnit.ToLower();
            // read object's unit from list
            IUnit objUnit = GetUnit(lowerInUnit);

            // Walks up the base-unit chain and returns the first linear base unit found there,
            // setting outUnit to the unit that defines it; the starting unit's own linear base
            // unit is not checked.
            while (objUnit != null && !string.IsNullOrEmpty(objUnit.BaseUnit))
            {
                // change from outer unit to linear unit
                objUnit = GetUnit(objUnit.BaseUnit);

                // GetUnit returns null for a base unit that is not defined; the chain ends there.
                if (objUnit == null)
                {
                    break;
                }
                if (!string.IsNullOrEmpty(objUnit.LinearBaseUnit))
                {
                    outUnit = objUnit.Name.ToLower();
                    return objUnit.LinearBaseUnit.ToLower();
                }
                if (objUnit.Name.ToLower() == objUnit.BaseUnit && objUnit.ConvFactor == 1.0)
                {
                    break;
                }
            }

            // check in all from lowerInUnit may using base unit(s) definitions
            // for a linear base unit
            // otherwise basisUnit is NO longer handled as unity base unit
            string outLinBaseUnit = LoopUpAndSearchForUnitWithLU(lowerInUnit, ref outUnit);
            if (!string.IsNullOrEmpty(outLinBaseUnit))
            {
                return outLinBaseUnit;
            }

            // reset the object unit
            objUnit = GetUnit(lowerInUnit);

            // A unit that is not defined has no linear base unit.
            if (objUnit == null)
            {
                return "";
            }
            string basisUnit = objUnit.BaseUnit;

            // reset the object unit
            objUnit = GetUnit(basisUnit);
            while (objUnit != null)
            {
                // check linear base unit
                outLinBaseUnit = objUnit.LinearBaseUnit;
                if (!string.IsNullOrEmpty(outLinBaseUnit))
                {
                    outUnit = basisUnit;
                    return outLinBaseUnit;
                }
                // when not found check in all from basisUnit may using base unit(s) definitions
                // for a linear base unit
                // otherwise basisUnit is NO longer handled as unity base unit
                outLinBaseUnit = LoopUpAndSearchForUnitWithLU(basisUnit, ref outUnit);
                if (!string.IsNullOrEmpty(outLinBaseUnit))
                {
                    return outLinBaseUnit;
                }
                if (objUnit.Name.ToLower() == objUnit.BaseUnit && objUnit.ConvFactor == 1.0)
                {
                    break;
                }
                // change to outer unit 
                basisUnit = objUnit.BaseUnit;
                objUnit = GetUnit(basisUnit);
            }
            return "";
        }

        /// <summary>
        /// Depth-first search downward through the units derived from inUnit for one that defines a
        /// linear base unit. Direct children are checked before any deeper level is visited.
        /// </summary>
        private string LoopUpAndSearchForUnitWithLU(string inUnit, ref string outUnit)
        {
            IUnit objUnit;
            List<string> units = new List<string>();

            // this function should called only with an lower unit name
            string lowerInUnit = inUnit.ToLower();

            foreach (IUnit unit in Units)
            {
                if (unit.BaseUnit == lowerInUnit)
                {
                    string linBaseUnit = unit.LinearBaseUnit;
                    if (!string.IsNullOrEmpty(linBaseUnit))
                    {
                        outUnit = unit.Name;
                        return linBaseUnit;
                    }
                    units.Add(unit.Name.ToLower());
                }
            }
            if (units.Count == 0)
            {
                // no unit found
                return "";
            }
            foreach (string unit in units)
            {
                string lowerUnit = unit.ToLower();
                // read object's unit from list
                objUnit = GetUnit(lowerUnit);
                // Skipping the unit that is its own base unit keeps the recursion from calling
                // itself on the same name forever; longer cycles are not guarded.
                if (objUnit != null && objUnit.Name.ToLower() != lowerInUnit)
                {
                    string outLinBaseUnit = LoopUpAndSearchForUnitWithLU(lowerUnit, ref outUnit);
                    if (!string.IsNullOrEmpty(outLinBaseUnit))
                    {
                        return outLinBaseUnit;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Searches downward from inBaseUnit for inDestUnit. Each step divides factor by the
        /// derived unit's ConvFactor and multiplies denominator by it, while numerator stays
        /// unchanged. With cm defined as 0.01 m, m to cm gives a factor of 100.
        /// </summary>
        private bool LoopUpOverAllUnitsWithBaseUnit(string inBaseUnit,
                                                          string inDestUnit,
                                                          ref double factor,
                                                          ref double numerator,
                                                          ref double denominator)
        {
            bool recFound;
            IUnit iUnit;
            // search for all unit names witch used using the inBaseUnit 
            List<string> baseUnits = new List<string>();

            // These are the values on entry; they are restored after each branch that fails, so
            // sibling branches all start from the same product.
            double cachedFactor = factor;
            double cachedNumerator = numerator;
            double cashedDenominator = denominator;

            // this function should called only with an lower unit names
            string lowerInBaseUnit = inBaseUnit.ToLower();
            string lowerInDestUnit = inDestUnit.ToLower();

            foreach (IUnit unit in Units)
            {
                if (unit.BaseUnit == lowerInBaseUnit)
                {
                    baseUnits.Add(unit.Name.ToLower());
                }
            }
            if (baseUnits.Count == 0)
            {
                return false;
            }

            foreach (string unit in baseUnits)
            {
                // read object's unit from list
                iUnit = GetUnit(unit.ToLower());
                if (iUnit != null)
                {
                    string lowerName = iUnit.Name.ToLower();
                    if (lowerName != lowerInBaseUnit)
                    {
                        // A zero ConvFactor gives an infinite factor here.
                        factor *= 1.0 / iUnit.ConvFactor;
                        // use numerator when conversion on target object
                        denominator *= iUnit.ConvFactor;
                        if (lowerName == lowerInDestUnit)
                        {
                            return true;
                        }
                        recFound = LoopUpOverAllUnitsWithBaseUnit(lowerName, lowerInDestUnit, ref factor, ref numerator, ref denominator);
                        if (recFound)
                        {
                            return true;
                        }
                        // reset
                        factor = cachedFactor;
                        numerator = cachedNumerator;
                        denominator = cashedDenominator;
                    }
                }
            }
            return false;
        }

        #region IPersistentable Members

        public int PKeyInt { get; set; }

        public string PKeyStr { get; set; }

        int ICpiPersistence.Version { get; set; }

        public PersistenceState State { get; set; }

        public bool IsPersistent()
        {
            // An entity counts as persistent when it has either a non-empty string key or a
            // positive integer key.
            return (this.PKeyStr != null && this.PKeyStr.Length > 0) || this.PKeyInt > 0;
        }
        public void MakeTransient()
        {
            this.PKeyStr = null;
            this.PKeyInt = 0;
            this.State = PersistenceState.Unknown;
            ((ICpiPersistence)this).Version = 0;
        }

        public override bool IsValid(ValidationContext context)
        {
            bool valid = true;
            valid &= base.IsValid(context);
            // Every unit is validated even after one fails, because &= does not short-circuit, so
            // all units report their problems.
            foreach(var unit in _units.Values)
            {
                valid &= unit.IsValid(context);
            }
            return valid;
        }
        #endregion IPersistentable Members

        #endregion ICpiUnitSection Members
    }
}
