/*
 * Data holder carrying only a version string for a logging section.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
    public class LoggingSectionProperties
    {
        public string Version;
    }
}
