using System;
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// Application: UserDefinedProperty
    /// 
    /// PropertyComparer
    ///
    /// This class implements a the IComparer interface in order to 
    /// allow for sorting properties based on a certain property that defines the sort order.
    /// 
    /// This code is reusable.
    /// </summary>
    public class PropertyComparer : IComparer<IProperty>
    {
        private bool _compareIdAndName = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyComparer()
        {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compareIdAndName"> true if ID and name will be considered</param>
        public PropertyComparer(bool compareIdAndName)
        {
            _compareIdAndName = compareIdAndName;
        }

        /// <summary>
        /// Compare two given properties 
        /// </summary>
        /// <param name="prop1">Object 1 for comparison</param>
        /// <param name="prop2">Object 2 for comparison</param>
        public int Compare(IProperty prop1, IProperty prop2)
        {
            if (_compareIdAndName == true)
            {
                return CompareIdAndName(prop1, prop2);
            }
            // we can assume that other is not null because the call is done on a list
            // read 1st attribute value
            string val1;
            val1 = prop1.ObjID;
            if (val1 == null)
            {
                // A null ObjID sorts before any non-null one, and two nulls are equal. The binary
                // searches in Common call CompareTo on ObjID directly, so a null ObjID throws
                // there.
                return (prop2.ObjID == null) ? 0 : -1;
            }

            // read 2nd attribute value
            string val2;
            val2 = prop2.ObjID;
            if (val2 == null)
            {
                return 1;
            }

            //perform the comparison
            return val1.CompareTo(val2);
        }

        /// <summary>
        /// Compare two given properties
        /// </summary>
        /// <param name="prop1">Object 1 for comparison</param>
        /// <param name="prop2">Object 2 for comparison</param>
        private int CompareIdAndName(IProperty prop1, IProperty prop2)
        {
            // we can assume that other is not null because the call is done on a list
            // read 1st attribute value
            if (prop1.ObjID == null)
            {
                return (prop2.ObjID == null) ? 0 : -1;
            }

            // read 2nd attribute value
            if (prop2.ObjID == null)
            {
                return 1;
            }

            // first ObjID, second: Name
            int comparisonResult = prop1.ObjID.CompareTo(prop2.ObjID);
            // Properties with equal ObjIDs are ordered by Name; a null Name on the first property
            // throws NullReferenceException.
            if (comparisonResult == 0)
            {
                // compare also Name
                return prop1.Name.CompareTo(prop2.Name);
            }
            // return ObjID comparison result
            return prop1.ObjID.CompareTo(prop2.ObjID);
        }

    }
}
