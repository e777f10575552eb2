using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all message info properties. Use this class as storage for intermediate values.
    /// </summary>
    public class MsgInfoProperties
    {
        /// <summary>
        /// Library of the object that combines this message.
        /// </summary>
        public string Module;
        /// <summary>
        /// Time stamp of message.
        /// </summary>
        public DateTime? TimeStamp;
        /// <summary>
        /// Type of message.
        /// </summary>
        public EMsgInfoType Type;
        /// <summary>
        /// Container ID.
        /// </summary>
        public string RefLevelID;
        /// <summary>
        /// Internal data of message.
        /// </summary>
        public string xmlData;
    }

    /// <summary>
    /// Defines all message info max lengths. 
    /// </summary>
    public class MsgInfoMaxLength
    {
        /// <summary>
        /// Maximal length of library of the message.
        /// </summary>
        public const int Module = 50;
    }
}
