namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Property values whose data type defaults to an XML schema string when no type is given.
    /// </summary>
    public class CpiPropertyProperties
    {
        public string Name;
        public object Value;
        public string Unit;
        public string DataType = "xs:string";

        #region Constructors

        public CpiPropertyProperties()
        {
        }

        /// <summary>
        /// A null dataType passed here replaces the xs:string default with null.
        /// </summary>
        public CpiPropertyProperties(string name, string dataType, object value)
        {
            Name = name;
            DataType = dataType;
            Value = value;
        }
        public CpiPropertyProperties(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public CpiPropertyProperties(string name, string dataType, object value, string unit)
        {
            Name = name;
            DataType = dataType;
            Value = value;
            Unit = unit;
        }

        #endregion
    }

    /// <summary>
    /// Names, values, data types and units longer than these will not fit their database columns.
    /// </summary>
    public class PropertyMaxLength
    {
        public const int DataType = 50; //must equal to value in database table
        public const int Name = 255; //must equal value in database table;
        public const int Value = 255; //must equal value in database table;
        public const int Unit = 50; //must equal to value in DB table RR_P
    }
}
