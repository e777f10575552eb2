using System;

namespace CALBETO.Visual.Components.CPI
{
    public class BsTypeProperties
    {
        public string ExternalId;
        public string Name;
        public string Type;
    }

    /// <summary>
    /// Type strings longer than this will not fit the database column.
    /// </summary>
    public class BsTypeMaxLength
    {
        public const int Type = 50; //must equal to TYPE max lenght in Database
    }
}
