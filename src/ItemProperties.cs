namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of ICpiBaseSection
    /// </summary>
    public class ItemProperties
    {
        /// <summary>
        /// Item ID
        /// </summary>
        public string ID;
        /// <summary>
        /// key
        /// </summary>
        public string Key;
        /// <summary>
        /// name
        /// </summary>
        public string Name;
        /// <summary>
        /// Primary Key
        /// </summary>
        public string MatchKey;
        /// <summary>
        /// Item Description
        /// </summary>
        public string Desc;
    }

    /// <summary>
    /// ItemMaxLength
    /// </summary>
    public class ItemMaxLength
    {
        /// <summary>
        /// Name.
        /// </summary>
        public const int Name = 100;
        /// <summary>
        /// Key.
        /// </summary>
        public const int Key = 50;
        /// <summary>
        /// MatchKey.
        /// </summary>
        public const int MatchKey = 50;
        /// <summary>
        /// Desc.
        /// </summary>
        public const int Desc = 255;
    }
}
