namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of IMsgGrp
    /// </summary>
    public class MsgGrpProperties
    {
        /// <summary>
        /// PPM object id. Please pass it in when do object creation for system msggrp element.
        /// </summary>
        public string ID;

        /// <summary>
        /// The Discription.
        /// </summary>
        public string Description;
    }

    /// <summary>
    /// MsgGrpMaxLength
    /// </summary>
    public class MsgGrpMaxLength
    {
        /// <summary>
        /// Description.
        /// </summary>
        public const int Description = 255;
    }
}
