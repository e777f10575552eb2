
namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Model Properties of ICpiClashSection.
    /// </summary>
    public class ClashReportProperties
    {
        /// <summary>
        /// ExternalId.<para />
        /// CommandGuid of a ClashResultData which not even has name
        /// </summary>
        public string ExternalId;

        /// <summary>
        /// Name.
        /// </summary>
        public string Name;

        /// <summary>
        /// ClashRunXmlData.<para />
        /// save the data that can be parse as CPIClashRunXmlDoc
        /// </summary>
        public string ClashRunXmlData;
    }
}
